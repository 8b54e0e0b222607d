/*
 * Stretches its own height from the canvas size, then scrolls a vertical lesson list so that the
 * latest lesson is in view. Start finds the item whose practice order matches the course state's
 * latest lesson index and turns its position into a normalized scroll target. It then plays that
 * item's star animation once if the state asks for it. Update eases the ScrollRect toward the
 * target until it is close, and a drag cancels the easing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PracticeIslandLessonParent : MiraElement, IBeginDragHandler, IEndDragHandler
{
    public PracticeIslandPanel practiceIslandPanel;
    private float unit;
    private int lessonCount;
    public ScrollRect sr;
    private int currentItemOrder;
    private int currentLessonOrder;
    private float lerpSpeed = 4f;
    private bool isAutoMove;
    private float targetVerticalNormalizedPosition;
    private RectTransform rect;

    private void Start()
    {
        rect = transform.GetComponent<RectTransform>();
        float screenHeight = GameObject.FindGameObjectWithTag("Canvas").GetComponent<RectTransform>().rect.height;
        // Half the height of the Canvas-tagged object plus this object's anchored y: a height of
        // 1920 and y 100 give 1060.
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, screenHeight * 0.5f+rect.anchoredPosition.y);
        
        
        sr.verticalNormalizedPosition = 1f;
        lessonCount = app.playgroundManager.GetCourseData().GetLessonCount();
        // Step per item: with 6 lessons unit is 1/4, so item 2 targets 0.5; with 2 or fewer
        // lessons it is 1.
        unit = lessonCount > 2 ? 1f / (lessonCount - 2) : 1f;
        currentLessonOrder = app.playgroundManager.GetCourseState().latestLessonIdx;
        // If no item matches, currentItemOrder stays 0.
        for (int i = 0; i < practiceIslandPanel.itemList.Count; i++)
        {
            if (practiceIslandPanel.itemList[i].practice.order == currentLessonOrder)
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
            // Clamped because late items give targets below 0, such as item 5 of 6 giving -0.25.
            if (targetVerticalNormalizedPosition < 0)
            {
                targetVerticalNormalizedPosition = 0f;
            }
            if (targetVerticalNormalizedPosition > 1)
            {
                targetVerticalNormalizedPosition = 1f;
            }
            // Lerp slows near the target without reaching it, so the 0.001 snap below ends the
            // motion.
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
        // Tests the lesson order, not the item index; order 0 stays at the top without easing.
        if (currentLessonOrder == 0)
        {
            targetVerticalNormalizedPosition = 1f;
            return;
        }
        targetVerticalNormalizedPosition = 1f - order * unit;
        isAutoMove = true;
    }

    private PracticeIslandLessonItem GetCurrentShowItem()
    {
        return practiceIslandPanel.itemList[currentItemOrder];
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Only Start enables easing, so after a drag it does not resume.
        isAutoMove = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }
}
