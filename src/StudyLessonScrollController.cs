/*
 * Snaps a horizontal ScrollRect so one lesson card is centered at a time and reports the focused
 * index to the manager. Adapt pads the grid so the first and last cards can be centered, waits a
 * frame, then derives unit, the normalized scroll per card. Drags, roll calls and
 * MoveByLessonOrder only change the target; FixedUpdate eases the view toward it while isAutoMove
 * is set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StudyLessonScrollController : MiraElement, IBeginDragHandler, IEndDragHandler {
    [HideInInspector]
    public StudyCourseManager manager;

    [SerializeField] ScrollRect scrollRect;
    [SerializeField] GridLayoutGroup gridLayout;
    [SerializeField] RectTransform gridLayoutRect;

    float currentVelocity;
    float smoothTime = 0.1f;
    float targetHorizontalNormalizedPosition;
    /// <summary>
    /// Minimum horizontal drag, in screen pixels, that counts as a swipe to a neighbour card.
    /// </summary>
    float responseDis = 200f;
    bool isAutoMove;
    float unit;
    int lessonCount;
    Vector2 beginDragPos;


    public void Init(StudyCourseManager manager) {
        this.manager = manager;
        lessonCount = manager.itemList.Count;
        Touchable = true;
        StartCoroutine(Adapt());
    }

    IEnumerator Adapt() {
        RectTransform scrollRectRTF = scrollRect.GetComponent<RectTransform>();

        // Half the view width minus half a card, e.g. view 800 and card 300 give padding 250.
        int padding = (int)(0.5f * scrollRectRTF.rect.width - 0.5f * gridLayout.cellSize.x);
        gridLayout.padding.right = gridLayout.padding.left = padding;

        gridLayout.cellSize = new Vector2(gridLayout.cellSize.x, gridLayout.cellSize.y + 1);

        scrollRect.horizontalNormalizedPosition = 0;
        // Waits one frame so the grid's width read below reflects the new padding and cell size.
        yield return 0;

        // Normalized distance per card: for card 300, spacing 20, grid 2000 and view 800, unit is
        // 320 / 1200, about 0.267. If the grid fits in the view, unit is 1.
        unit = gridLayoutRect.rect.width <= scrollRectRTF.rect.width ? 1f : (gridLayout.cellSize.x + gridLayout.spacing.x) / (gridLayoutRect.rect.width - scrollRectRTF.rect.width);
        targetHorizontalNormalizedPosition = 0;
        isAutoMove = true;
        MoveByLessonOrder(manager.courseState.latestLessonIdx);
    }

    /// <summary>
    /// When false, drag handlers ignore input; PlayStarAnim uses it to block swipes during the star
    /// animation.
    /// </summary>
    public bool Touchable {
        get;
        set;
    }
    /// <summary>
    /// SmoothDamp with smoothTime 0.1 eases the position; the target is clamped to 0..1 here every
    /// step.
    /// </summary>
    void FixedUpdate() {
        if (isAutoMove) {
            targetHorizontalNormalizedPosition = Mathf.Clamp(targetHorizontalNormalizedPosition, 0f, 1f);
            scrollRect.horizontalNormalizedPosition = Mathf.SmoothDamp(scrollRect.horizontalNormalizedPosition,
                targetHorizontalNormalizedPosition, ref currentVelocity, smoothTime);
        }
    }

    /// <summary>
    /// The flag is cleared before playing so the animation runs only once per request.
    /// </summary>
    public void CheckStarAnim() {
        if (manager.CurrentShowLessonItem.lessonState.isPlayStarAnim) {
            manager.CurrentShowLessonItem.lessonState.isPlayStarAnim = false;
            manager.CurrentShowLessonItem.PlayStarAnim();
        }
    }

    /// <summary>
    /// E.g. order 3 with unit 0.267 targets 0.8.
    /// </summary>
    public void MoveByLessonOrder(int lessonOrder) {
        targetHorizontalNormalizedPosition = unit * lessonOrder;

        isAutoMove = true;

    OnCurrentShowItemChanged();
    }

    public void RollLeft() {
        targetHorizontalNormalizedPosition -= unit;
        targetHorizontalNormalizedPosition = Mathf.Clamp(targetHorizontalNormalizedPosition, 0f, 1f);

        isAutoMove = true;

        OnCurrentShowItemChanged();
    }

    public void RollRight() {
        targetHorizontalNormalizedPosition += unit;
        targetHorizontalNormalizedPosition = Mathf.Clamp(targetHorizontalNormalizedPosition, 0f, 1f);

        isAutoMove = true;

        OnCurrentShowItemChanged();
    }

    /// <summary>
    /// Stops the automatic easing so it does not fight the user's drag.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        if (Touchable) {
            isAutoMove = false;
            beginDragPos = eventData.position;
            manager.panel.SetGearRotateState(true);
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (Touchable) {
            // A positive difference is a drag to the right, which moves to the previous card; e.g.
            // from x 500 to 760 is 260, beyond 200, so the target drops by one unit.
            float toSub = (eventData.position - beginDragPos).x;
            if (toSub > responseDis) {
                targetHorizontalNormalizedPosition -= unit;
            } else if (toSub < -responseDis) {
                targetHorizontalNormalizedPosition += unit;
            }

            targetHorizontalNormalizedPosition = Mathf.Clamp(targetHorizontalNormalizedPosition, 0f, 1f);

            isAutoMove = true;

            OnCurrentShowItemChanged();
        }
    }

    /// <summary>
    /// Rounds target / unit to the card index, e.g. 0.8 / 0.267 gives 3; a single lesson always
    /// reports 0.
    /// </summary>
    private void OnCurrentShowItemChanged() {
        int currentlyFocusedCourseIndex;
        if (lessonCount == 1) {
            currentlyFocusedCourseIndex = 0;
        } else {
            currentlyFocusedCourseIndex = Mathf.RoundToInt(targetHorizontalNormalizedPosition / unit);
        }
        manager.OnCurrentShowItemChanged(currentlyFocusedCourseIndex);
    }
}
