/*
 * Places one measure's rectangle along the roll by measure index; Init must supply the offset
 * first.
 */
using UnityEngine;

/// <summary>
/// 小节
/// </summary>
public class Measure : MonoBehaviour
{
    [HideInInspector]
    public RectTransform rectRTF;

    private RectTransform measures_rolls;

    
    private float xMin;
    private float xMax;
    private float Xoffset;
 

    void Awake()
    {
        rectRTF = GetComponent<RectTransform>();
    }

    public void Init(float xMin, float xMax, float Xoffset, RectTransform measures_rolls)
    {
        this.xMin = xMin;
        this.xMax = xMax;
        this.Xoffset = Xoffset;
        this.measures_rolls = measures_rolls;
    }

    public void SetLocalPosition(int index)
    {
        // x is the rect width times the index plus Xoffset: width 200, index 3 and Xoffset 50 give
        // x = 650.
        SetAnchoredPosition3D(new Vector3(rectRTF.rect.width * index + Xoffset, 0, 0));
    }


    private void SetAnchoredPosition3D(Vector3 anchoredPositon)
    {
        rectRTF.anchoredPosition3D = anchoredPositon;
    }
}
