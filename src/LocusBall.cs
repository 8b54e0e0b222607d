/*
 * A pooled marker on the tablature view. After Init, each frame it checks its anchored x against
 * the tablature controller's roll borders and visible range, and returns itself to the pool once
 * outside either.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocusBall : MonoBehaviour
{
    [HideInInspector]
    public RectTransform rectRTF;
    [HideInInspector]
    public Image image;

    private bool isInit;
    private TablatureViewController tablatureVC;
    private Color showColor;

	private void Awake () 
    {
        rectRTF = GetComponent<RectTransform>();
        image = GetComponent<Image>();
	}
	
    /// <summary>
    /// 初始化白色物体实例
    /// </summary>
    public void Init()
    {
        isInit = true;
        // Update does nothing until this runs, because it reads the controller's borders.
        tablatureVC = PracticeManager.getInstance().tablatureVC;
    }

    private void Update()
    {
        if(!isInit)
        {
            return;
        }

        // The left border is inclusive, so a marker exactly on it is removed; the right border is
        // exclusive.
        if (rectRTF.anchoredPosition.x <= tablatureVC.leftBorderToRollPosX || rectRTF.anchoredPosition.x > tablatureVC.rightBorderToRollPosX)
        {
            Destroy();
            return;
        }       

        if(rectRTF.anchoredPosition.x < tablatureVC.startPosX || rectRTF.anchoredPosition.x > tablatureVC.endPosX)  // 判断是否超过显示指板视图范围
        {
            Destroy();
            return;
        }

    }

    public void Destroy()
    {
        // Removes itself from the controller's list before returning to the pool under its object
        // name; clearing isInit stops Update until the next Init.
        tablatureVC.RemoveOne(this);
        GameObjectPool.Instance.ReturnToPool(name, gameObject);
        isInit = false;
    }

}
