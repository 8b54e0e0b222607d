/*
 * Slides a map menu element between a hidden and a shown anchored position. Show and Hide only set
 * flags; FixedUpdate does the movement at a constant speed, so a full trip takes moveTime. Start
 * begins a slide into view. FixedUpdate does nothing while CheckNavigation(PROGRESS_FLOW1) is true
 * or newly enabled courses are pending, and it snaps the item to its hidden position while the
 * loading splash is active.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MapMenuItem : MiraElement
{
    public Vector2 hide_AnchorPos;
    public Vector2 showPos_AnchorPos;

    private RectTransform rect;

    private bool isShow = false;
    private bool isMove = false;
    private float moveDistance;
    private float moveTime = 0.5f;//MapPanel打开的时候出现该element

    void Start()
    {
        rect = GetComponent<RectTransform>();
        moveDistance = Vector2.Distance(hide_AnchorPos, showPos_AnchorPos);

        isShow = true;
        isMove = true; 
    }

    public void Hide()
    {
        isShow = false;
        isMove = true;
    }

    public void Show()
    {
        isShow = true;
        isMove = true;
    }

    void FixedUpdate()
    {
        if (app.userManager.me.CheckNavigation(NavigationProgressDefine.PROGRESS_FLOW1) || (app.playgroundManager.newEnabledCourses != null && app.playgroundManager.newEnabledCourses.Length > 0))
        {//不是刚登陆进来并且也没有新课程开放的时候，四个他选择显示出来
            return;
        }
        if (isMove)
        {
            if (app.canvasManager.IsLoadingSplashActive())//当背景图放大  UIinMapPanel要快速隐藏
            {
                // isMove stays set here, so the slide resumes once the splash is gone.
                rect.anchoredPosition = hide_AnchorPos;
                return;
            }

            Vector2 targetPos = isShow ? showPos_AnchorPos : hide_AnchorPos;


            // Within 0.1 units the item snaps to the target and isMove is cleared, so it stays
            // still until Show or Hide is called again.
            if (Vector2.Distance(rect.anchoredPosition, targetPos) > 0.1f)
            {
                // Speed is moveDistance / moveTime per second. For example, positions 200 apart
                // give 400 units/s, a 0.5 s trip. Time.deltaTime read inside FixedUpdate is the
                // fixed timestep.
                rect.anchoredPosition = Vector2.MoveTowards(rect.anchoredPosition, targetPos, moveDistance / moveTime * Time.deltaTime);
            }
            else
            {
                rect.anchoredPosition = targetPos;
                isMove = false;
            }
        }
    }
}
