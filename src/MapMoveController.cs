/*
 * Pans a map RectTransform inside the canvas, either instantly or by easing toward a target with
 * SmoothDamp in FixedUpdate. Awake collects the RectTransforms under _Pivots in child order, and a
 * course order is an index into that array. A course's target is its pivot's anchored position
 * negated, which brings that point to the map's anchor. SetLimit derives position bounds from the
 * map size, its current scale, the canvas size and four serialized margins, and every move passes
 * through CheckLimit to clamp to them. The bounds depend on scale, so SetLimit must run again
 * whenever the map is zoomed.
 */
using UnityEngine;

public class MapMoveController : MiraElement {
    
    /// <summary>
    /// Indexed by child position under _Pivots; the course order looks up its pivot here.
    /// </summary>
    private RectTransform[] coursesRect;

    [SerializeField]
    private float scope_right;
    [SerializeField]
    private float scope_left;
    [SerializeField]
    private float scope_bottom;
    [SerializeField]
    private float scope_top;
    /// <summary>
    /// Bounds on anchoredPosition, recomputed by SetLimit and enforced by CheckLimit.
    /// </summary>
    private float leftX;
    private float rightX;
    private float topY;
    private float bottomY;

    private Vector2 currentVelocity;
    private Vector2 targetPos;

    private RectTransform mapRect;

    /// <summary>
    /// While true, FixedUpdate eases the map toward targetPos on each physics step; StopMove and
    /// both immediate moves clear it.
    /// </summary>
    private bool isAutoMove;
    private float maxSpeed = 10000;
    private float smoothTime = 0.3f;

    #region Unity API

    private void Awake()
    {
        Transform _pivots = transform.Find("_Pivots");
        coursesRect = new RectTransform[_pivots.childCount];

        for (int i = 0; i < _pivots.childCount; i++)
        {
            Transform pivot = _pivots.GetChild(i);
            int order = int.Parse(pivot.name);
            coursesRect[i] = pivot.GetComponent<RectTransform>();
        }
        mapRect = GetComponent<RectTransform>();
    }

    public void Init()
    {
        SetLimit();

        int currCourseOrder = app.playgroundManager.GetCourseData().order;

        // Passing 0 for y keeps the vertical position computed from the course pivot.
        MoveToTargetPosImmediate(currCourseOrder, 0); //初始化时把地图移动到上次播放的Course的位置
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Unity reports Time.deltaTime as the fixed step, so AutoMove advances
        // in fixed increments.
        if (isAutoMove)
            AutoMove();
    }

    #endregion

    #region API
    public void SetLimit() {
        // The x scale is used for both axes, so the map is expected to be scaled uniformly.
        float currScale = mapRect.localScale.x;
        // Example: a map 4000 wide at scale 0.5 on a 1920-wide canvas with scope_right 100 gives
        // leftX = -1000 + 960 + 50 = 10.
        RectTransform canvas = app.canvasManager.canvasRtf;
        //左边界的限制如下
        leftX = -mapRect.sizeDelta.x * currScale / 2 + canvas.rect.width / 2 + scope_right * currScale;
        //右边界
        rightX = mapRect.sizeDelta.x * currScale / 2 - canvas.rect.width / 2 - scope_left * currScale;
        //上边界
        topY = mapRect.sizeDelta.y * currScale / 2 - canvas.rect.height / 2 - scope_bottom * currScale;
        //下边界
        bottomY = -mapRect.sizeDelta.y * currScale / 2 + canvas.rect.height / 2 + scope_top * currScale;
        //修正位置
        CheckLimit();
    }

    /// <summary>
    /// If a pair of bounds crosses, for example leftX above rightX, the second check in each pair
    /// wins, leaving the map at rightX or bottomY.
    /// </summary>
    private void CheckLimit() {
        if (mapRect.anchoredPosition.x < leftX)
            //检查左限
            mapRect.anchoredPosition = new Vector2(leftX, mapRect.anchoredPosition.y);
        if (mapRect.anchoredPosition.x > rightX)
            //检查右限
            mapRect.anchoredPosition = new Vector2(rightX, mapRect.anchoredPosition.y);
        if (mapRect.anchoredPosition.y > topY)
            //检查上限
            mapRect.anchoredPosition = new Vector2(mapRect.anchoredPosition.x, topY);
        if (mapRect.anchoredPosition.y < bottomY)
            //检查下限
            mapRect.anchoredPosition = new Vector2(mapRect.anchoredPosition.x, bottomY);
    }
    private void AutoMove() {
        float currScale = mapRect.localScale.x;
        // targetPos is stored unscaled and multiplied by the current scale on each step, so a zoom
        // during the glide still lands on the same map point. The velocity carries over between
        // steps in currentVelocity.
        mapRect.anchoredPosition = Vector2.SmoothDamp(mapRect.anchoredPosition, targetPos * currScale, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
        // Clamping on every step means a target outside the bounds is approached only as far as
        // the bound.
        CheckLimit();
    }

    public void StopMove()
    {
        isAutoMove = false;
    }



    /// <summary>
    /// 以自动移动的方式运镜到课程原始位置
    /// </summary>
    public void MoveToOriginPosition()
    {
        // An order at or past the pivot count is logged and the call does nothing.
        if(app.playgroundManager.GetCourseData().order>=coursesRect.Length)
        {
            Debug.LogError("Order越界");
            return;
        }
        // The value is left unscaled here because AutoMove applies the scale on each step.
        Vector3 localPos = -coursesRect[app.playgroundManager.GetCourseData().order].anchoredPosition;
        targetPos = localPos;
        isAutoMove = true;
    }

    /// <summary>
    /// 以自动移动的方式运镜到你输入的课程位置
    /// </summary>
    /// <param name="courseOrder">要移动到的课程Order</param>
    public void MoveToTargetPos(int courseOrder)
    {
        if (courseOrder >= coursesRect.Length)
        {
            Debug.LogError("Order越界");
            return;
        }
        targetPos = -coursesRect[courseOrder].anchoredPosition;
        isAutoMove = true;
    }

    /// <summary>
    /// 以自动移动的方式运镜到指定的相对画布的锚点（就是拿当前地图和画布的重叠位置以自动运镜的方式校正）
    /// </summary>
    /// <param name="anchorPos"></param>
    public void MoveToTargetPos(Vector2 anchorPos)
    {
        targetPos = anchorPos;
        isAutoMove = true;
    }
    /// <summary>
    /// 把运镜直接移动到指定课程位置
    /// </summary>
    /// <param name="courseOrder">要移动到的课程Order</param>
    public void MoveToTargetPosImmediate(int courseOrder, float y)
    {
        if (courseOrder >= coursesRect.Length)
        {
            Debug.LogError("Order越界");
            return;
        }
        float currScale = mapRect.localScale.x;
        // This path writes anchoredPosition directly instead of going through AutoMove, so it
        // applies the scale itself.
        mapRect.anchoredPosition = -coursesRect[courseOrder].anchoredPosition * currScale;
        if (y != 0)
        {
            // A non-zero y overrides the vertical position with 70% of it, in localPosition terms;
            // for example, y 500 gives 350. CheckLimit can still clamp the result.
            mapRect.localPosition = new Vector3(mapRect.localPosition.x, y*0.7f, mapRect.localPosition.z);
        }
        
        // Cancels any glide so that FixedUpdate does not pull the map away from the new position.
        isAutoMove = false;
        CheckLimit();
    }

    /// <summary>
    /// 按偏移量直接移动运镜
    /// </summary>
    /// <param name="deltaPos">移动的偏移量</param>
    public void MoveToTargetPosImmediateByDeltaPos(Vector2 deltaPos)
    {
        // Used for finger drags; deltaPos is in canvas units and is not multiplied by the map
        // scale.
        mapRect.anchoredPosition = mapRect.anchoredPosition + deltaPos;
        isAutoMove = false;
        CheckLimit();
    }

    #endregion
}
