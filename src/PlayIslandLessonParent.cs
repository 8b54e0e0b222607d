/*
 * Scrolls a vertical lesson list so that the latest lesson is in view when the panel opens. Start
 * finds the item whose practice order matches the course state's latest lesson index and turns its
 * position into a normalized scroll target. It then plays that item's star animation once if the
 * state asks for it. Update eases the ScrollRect toward the target until it is close, and a drag
 * cancels the easing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayIslandLessonParent : MiraElement, IBeginDragHandler, IEndDragHandler
{
    public MusicPlayIslandPanel islandPanel;
    private float unit;
    private int lessonCount;
    public ScrollRect sr;
    private int currentItemOrder;
    private int currentLessonOrder;
    private float lerpSpeed = 4f;
    private bool isAutoMove;
    private float targetVerticalNormalizedPosition;


    private void Start()
    {
        sr.verticalNormalizedPosition = 1f;

        lessonCount = app.playgroundManager.GetCourseData().GetLessonCount();
        // Step per item: with 10 lessons unit is 1/6, so item 3 targets 1 - 3/6 = 0.5; with 4 or
        // fewer lessons it is 1.
        unit = lessonCount > 4 ? 1f / (lessonCount - 4) : 1f;
        currentLessonOrder = app.playgroundManager.GetCourseState().latestLessonIdx;
        // If no item matches, currentItemOrder stays 0, the first item.
        for (int i = 0; i < islandPanel.itemList.Count; i++)
        {
            if (islandPanel.itemList[i].practice.order == currentLessonOrder)
            {
                currentItemOrder = i;
                break;
            }
        }
        MoveByLessonOrder(currentItemOrder);
        if (GetCurrentShowItem().state.isPlayStarAnim)
        {
            GetCurrentShowItem().state.isPlayStarAnim = false;
            GetCurrentShowItem().PlayStarAnim();
        }

    }

    private void Update()
    {
        if (isAutoMove)
        {
            // Clamped because late items overshoot; item 8 of 10 gives 1 - 8/6, below 0.
            if (targetVerticalNormalizedPosition < 0)
            {
                targetVerticalNormalizedPosition = 0f;
            }
            if (targetVerticalNormalizedPosition > 1)
            {
                targetVerticalNormalizedPosition = 1f;
            }
            // Lerp with a per-frame factor slows near the target and never quite reaches it, so
            // the 0.001 snap below ends the motion.
            sr.verticalNormalizedPosition = Mathf.Lerp(sr.verticalNormalizedPosition, targetVerticalNormalizedPosition, lerpSpeed * Time.deltaTime);
            if (Mathf.Abs(sr.verticalNormalizedPosition - targetVerticalNormalizedPosition) < 0.001f)
            {
                sr.verticalNormalizedPosition = targetVerticalNormalizedPosition;
                isAutoMove = false;
            }
        }
    }

    private void MoveByLessonOrder(int order)
    {
        // Tests the lesson order, not the item index passed in; order 0 keeps the list at the top
        // without easing.
        if (currentLessonOrder == 0)
        {
            targetVerticalNormalizedPosition = 1f;
            return;
        }
        targetVerticalNormalizedPosition = 1f - order * unit;
        isAutoMove = true;
    }

    private PlayIslandLessonItem GetCurrentShowItem()
    {
        return islandPanel.itemList[currentItemOrder];
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isAutoMove = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }
}
