/*
 * Sizes this RectTransform to a 1920x1080 reference, keeping the screen's aspect ratio.
 */
using UnityEngine;

public class ScreenFitter : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        var rect = this.GetComponent<RectTransform>();
        float screenRate = (float)Screen.width / Screen.height;
        // Narrower than about 16:9 keeps height 1080, e.g. 4:3 gives 1440x1080; wider keeps width
        // 1920.
        if (screenRate < 1.778f)
        {
            rect.sizeDelta = new Vector2((screenRate * 1080), 1080);
        }
        else
        {
            rect.sizeDelta = new Vector2(1920, 1920 / screenRate);
        }
    }
}
