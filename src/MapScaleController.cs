/*
 * Zooms the map RectTransform by multiplying its localScale, clamped to serialized minimum and
 * maximum values. The same map point stays at the anchor because the position is divided by the
 * old x scale before the change and multiplied by the new one after. Init raises the minimum so
 * the scaled map covers the canvas on both axes, then applies initScale. ScaleForGuidance eases
 * toward a target scale in a coroutine and sets the guide flag when it is close enough.
 */
using System.Collections;
using UnityEngine;

public class MapScaleController : MiraElement
{
    private RectTransform mapRect;

    [SerializeField]
    private float minScaleValue;
    [SerializeField]
    private float maxScaleValue;
    [SerializeField]
    private float initScale;



    #region Unity API

    private void Awake()
    {
        mapRect = GetComponent<RectTransform>();
    }

    #endregion

    #region API

    public void Init()
    {
        /**************************
         * 要保证当前地图在CANVAS范围内
         * 通过地图的宽度计算出 最小缩放值是多少
        ***************************/
        Rect canvasRect = GameObject.FindGameObjectWithTag("Canvas").GetComponent<RectTransform>().rect;
        float scaleValueW = canvasRect.width / mapRect.rect.width;
        float scaleValueH = canvasRect.height / mapRect.rect.height;
        // Example: a 1920x1080 canvas over a 3840x1440 map gives 0.5 and 0.75, so the minimum
        // becomes at least 0.75 and the map still fills the canvas height.
        minScaleValue = Mathf.Max(minScaleValue, scaleValueW, scaleValueH);
        // initScale is applied relative to the scale the map already has, and the result is
        // clamped by the raised minimum.
        ScaleImmediate(initScale); //初始化时按初始缩放倍数缩放
    }

    /// <summary>
    /// 缩放地图
    /// </summary>
    /// <param name="scaleMagnification">缩放倍数</param>
    public void ScaleImmediate(float scaleMagnification)
    {
        // Example: a position of (200,0) at scale 2 is (100,0) unscaled; after a 0.5 factor the
        // scale is 1 and the position becomes (100,0).
        Vector2 posBeforeScale = mapRect.anchoredPosition / mapRect.localScale.x;

        // Multiplies rather than sets, so ScaleToMinValueImmediate passes the factor that reaches
        // the min value, not a target scale.
        mapRect.localScale *= scaleMagnification;//放缩
        mapRect.localScale = new Vector3(
            Mathf.Clamp(mapRect.localScale.x, minScaleValue, maxScaleValue),
            Mathf.Clamp(mapRect.localScale.y, minScaleValue, maxScaleValue),
            1);

        mapRect.anchoredPosition = posBeforeScale * mapRect.localScale.x;

        
    }

    /// <summary>
    /// 缩放到最小值
    /// </summary>
    public void ScaleToMinValueImmediate()
    {
        ScaleImmediate(minScaleValue / mapRect.localScale.x);
    }

    /// <summary>
    /// 缩放到最大值
    /// </summary>
    public void ScaleToMaxValueImmediate()
    {
        ScaleImmediate(maxScaleValue / mapRect.localScale.x);
    }


    public void ScaleForGuidance(float targetLocalScale, float scaleTime)
    {
        // Stops any ease already running, so a new call replaces an earlier one instead of
        // competing with it.
        StopAllCoroutines();
        StartCoroutine(ScaleForGuidanceCoro(targetLocalScale, scaleTime));
    }

    private IEnumerator ScaleForGuidanceCoro(float targetLocalScale, float scaleTime)
    {
        Vector3 currentVelocity = Vector3.zero;

        targetLocalScale = Mathf.Clamp(targetLocalScale, minScaleValue, maxScaleValue);
        Vector3 targetScale = new Vector3(targetLocalScale, targetLocalScale, 1);

        float distance = Vector3.Distance(mapRect.localScale, targetScale);

        // Ends within 0.02 of the target instead of waiting out SmoothDamp's slow final approach,
        // and only then sets the guide flag.
        while (Vector3.Distance(mapRect.localScale, targetScale) > 0.02f)
        {
            Vector2 posBeforeScale = mapRect.anchoredPosition / mapRect.localScale.x;
            mapRect.localScale = Vector3.SmoothDamp(mapRect.localScale, targetScale, ref currentVelocity, scaleTime);
            mapRect.anchoredPosition = posBeforeScale * mapRect.localScale.x;

            yield return 0;
        }

        app.guideManager.guideItem.guideFlag = true;
    }

    #endregion
}
