/*
 * Horizontal carousel that snaps a ScrollRect of lesson items so one item sits centred. Start pads
 * the grid so the end cells can centre, waits a frame for layout, derives unit (the normalized
 * scroll distance per item) and moves to the course's saved lesson. Update eases the scroll toward
 * targetHorizontalNormalizedPosition while isAutoMove is set; drags, RollLeft and RollRight step
 * that target by one unit. Each move recomputes the shown item index, switches on its point toggle
 * and stores it as the course's latestLessonIdx.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections;

public class StudyLessonParent : MiraElement, IBeginDragHandler, IEndDragHandler
{
    public StudyCoursePanel studyCoursePanel;
    public ScrollRect sr;
    public GridLayoutGroup gridLayout;
	public RectTransform gridLayoutRect;
	private RectTransform canvas;
    private CourseState courseState;


    /// <summary>
    /// Index of the item that the current target position snaps to.
    /// </summary>
    int currentShowItemOrder;

    /// <summary>
    /// Normalized target in 0..1 that Update eases the scroll position toward.
    /// </summary>
    private float targetHorizontalNormalizedPosition;
    private bool isAutoMove;
    /// <summary>
    /// Minimum horizontal drag in pixels to change item, and the easing rate per second.
    /// </summary>
    private float responseDis = 200f;
    private float lerpSpeed = 10f;

    /// <summary>
    /// Example: cells 400 wide with 100 spacing, a 1000-wide canvas and four items give content
    /// 2500 wide, so unit = 500/1500 ≈ 0.333 and the items sit at 0, 0.333, 0.667 and 1.
    /// </summary>
    private float unit;

    private StudyLessonItem[] lessonItems;
    private int lessonCount;

    private Vector2 beginDragPos;

    

    void Start()
    {
        canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<RectTransform>();
		var togglePoints = transform.parent.GetComponentsInChildren  <Toggle_StudyLessonPoint>();
       
		lessonItems = GetComponentsInChildren<StudyLessonItem>();
        lessonCount = lessonItems.Length;

      
		// Half the canvas minus half a cell on each side, e.g. (1000 − 400)/2 = 300, lets the
		// first and last cells reach the canvas centre.
		int padding = (int)(0.5f * canvas.sizeDelta.x - 0.5f * gridLayout.cellSize.x);
        gridLayout.padding.left = gridLayout.padding.right = padding;

        gridLayout.cellSize = new Vector2(gridLayout.cellSize.x, gridLayout.cellSize.y + 1);
        sr.horizontalNormalizedPosition = 0f;

        StartCoroutine(UpdateArgsAfterResetGridLayOutLength());
    }

    IEnumerator UpdateArgsAfterResetGridLayOutLength()
    {
        //等一帧，让Unity更新UI，从而更新GridLayout的Rect长度
        yield return 0;

        // When the content is no wider than the canvas there is no scroll range, so unit falls
        // back to 1.
        unit = gridLayoutRect.rect.width <= canvas.rect.width ? 1 : (gridLayout.cellSize.x + gridLayout.spacing.x) / (gridLayoutRect.rect.width - canvas.rect.width);
        targetHorizontalNormalizedPosition = 0f;
        isAutoMove = true;

        courseState = app.playgroundManager.GetCourseState();
        // Eases to the saved lesson instead of jumping, since isAutoMove was just set.
        MoveByLessonOrder(courseState.latestLessonIdx);

        // Clearing the flag before playing makes the star animation play only once for that
        // lesson.
        if(GetShowLessonItem().lessonState.isPlayStarAnim)
        {
            GetShowLessonItem().lessonState.isPlayStarAnim = false;
            GetShowLessonItem().PlayStarAnim();
        }
    }
    void Update()
    {
        if (isAutoMove)
        {
            // Each frame closes lerpSpeed × deltaTime of the remaining gap, about 1/6 at 60 fps;
            // within 0.0001 it snaps exactly, stops, and tells the panel to stop the gear.
            sr.horizontalNormalizedPosition = Mathf.Lerp(sr.horizontalNormalizedPosition, targetHorizontalNormalizedPosition, lerpSpeed * Time.deltaTime);
            if (Mathf.Abs(sr.horizontalNormalizedPosition - targetHorizontalNormalizedPosition) < 0.0001f)
            {
                sr.horizontalNormalizedPosition = targetHorizontalNormalizedPosition;
                isAutoMove = false;
                studyCoursePanel.SetGearRotateState(false);

            }
        }
    }

    //OnDrag时无法直接用Vector2.Distance来判断拖拽方向与1/2个屏幕宽度相比谁大
    //采用Vector2的减法来获取，Vector2的减法得到的是矢量，带有方向
    //而Vector2.Distance得到的是两个点的距离，必正
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Stopping the auto move lets the ScrollRect follow the finger without Update pulling it
        // back.
        isAutoMove = false;
        beginDragPos = eventData.position;
        app.playgroundManager.isNewPracticeEnabled = false;
        studyCoursePanel.SetGearRotateState(true);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // A positive deviation means the finger moved right, which shows the previous item; drags
        // within ±200 px keep the old target and snap back to it.
        float deviation = eventData.position.x - beginDragPos.x;
        if (deviation > responseDis)
        {
            targetHorizontalNormalizedPosition -= unit;
        }
        else if (deviation < -responseDis)
        {
            targetHorizontalNormalizedPosition += unit;
        }
        // Clamping keeps a swipe past either end from pushing the target outside the scroll range.
        targetHorizontalNormalizedPosition = Mathf.Clamp(targetHorizontalNormalizedPosition, 0, 1);


        isAutoMove = true;
        UpdateLatestLesson();
        app.playgroundManager.isNewPracticeEnabled = false;
        
    }

    public void MoveByLessonOrder(int lessonOrder)
    {
        // Unlike the swipe and roll paths, this sets the target without clamping.
        targetHorizontalNormalizedPosition = unit * lessonOrder;
        isAutoMove = true;
        UpdateLatestLesson();
    }

    public StudyLessonItem GetShowLessonItem()
    {
        // A single item always counts as shown, whatever the scroll position.
        if (lessonCount == 1)
        {
            return lessonItems[0];
        }
        else
        {
            return lessonItems[currentShowItemOrder];
        }
    }

    /// <summary>
    /// RollLeft and RollRight step one item like a swipe, but with no distance threshold.
    /// </summary>
    public void RollLeft()
    {
        targetHorizontalNormalizedPosition -= unit;
        targetHorizontalNormalizedPosition = Mathf.Clamp(targetHorizontalNormalizedPosition, 0, 1);

        isAutoMove = true;
        UpdateLatestLesson();
        app.playgroundManager.isNewPracticeEnabled = false;
    }
    public void RollRight()
    {
        targetHorizontalNormalizedPosition += unit;
        targetHorizontalNormalizedPosition = Mathf.Clamp(targetHorizontalNormalizedPosition, 0, 1);

        isAutoMove = true;
        UpdateLatestLesson();
        app.playgroundManager.isNewPracticeEnabled = false;
    }

    private void UpdateLatestLesson()
    {
        if (lessonCount == 1)
        {
            currentShowItemOrder = 0;
        }
        else
        {
            // Rounds target/unit to the nearest item, e.g. 0.667 / 0.333 → 2.
            currentShowItemOrder = (int)Mathf.Round(targetHorizontalNormalizedPosition / unit);
        }
        GetShowLessonItem().lessonPoint.SetToggleState(true);
        // Written back to the course state so that Start returns to this lesson next time.
        app.playgroundManager.GetCourseState().latestLessonIdx = currentShowItemOrder;
    }

    public void UpdateAllLessonItemsLockState()
    {
        for (int i = 0; i < lessonItems.Length; i++)
        {
            lessonItems[i].UpdateView();
        }
    }
}
