/*
 * Scrolls the practice lesson grid toward the most recently opened lesson and replays that
 * lesson's star animation once. Init jumps to the top and stores the lesson count that the formula
 * in MoveByLessonOrder needs, then sets a scroll target. While isAutoMove is set, FixedUpdate
 * eases the scroll position toward that target on each physics step. Update clears the flag on any
 * mouse press or touch, so the user's drag takes over.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PracticeLessonScrollController : MiraElement
{
	[HideInInspector]
	public PracticeCourseManager manager;

	[Header("适配")]
	private ScrollRect scrollRect;

	[SerializeField]
	private GridLayoutGroup gridLayout;

	[SerializeField]
	private RectTransform gridLayoutRect;

	private float currentVelocity;

	private float smoothTime = 0.2f;

	private int lessonCount;

	private float unit;

	private float targetVerticalNormalizedPosition;

	private bool isAutoMove;

	public PracticeLessonScrollController()
	{
	}

	private void Awake()
	{
		this.scrollRect = base.GetComponentInChildren<ScrollRect>();
	}

	public void Init(PracticeCourseManager manager)
	{
		this.manager = manager;
		this.scrollRect.verticalNormalizedPosition = 1f;
		this.lessonCount = app.playgroundManager.GetCourseData().GetLessonCount();
		int latestLessonIdx = manager.courseState.latestLessonIdx;
		this.MoveByLessonOrder(latestLessonIdx);
		if (manager.itemList.Count <= latestLessonIdx)
		{
			Debug.LogError("下标越界");
			return;
		}
		PracticeLessonItem practiceLessonItem = manager.itemList[latestLessonIdx];
		// The flag is cleared before playing, so the animation runs only once each time the flag
		// is set.
		if (practiceLessonItem.practiceState != null && practiceLessonItem.practiceState.isPlayStarAnim)
		{
			practiceLessonItem.practiceState.isPlayStarAnim = false;
			practiceLessonItem.PlayStarAnim();
		}
	}

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			this.isAutoMove = false;
		}
		if (Input.touchCount > 0)
		{
			this.isAutoMove = false;
		}
	}

	private void FixedUpdate()
	{
		if (this.isAutoMove)
		{
			this.targetVerticalNormalizedPosition = Mathf.Clamp(this.targetVerticalNormalizedPosition, 0f, 1f);
			// SmoothDamp keeps currentVelocity between steps and reaches the target in about
			// smoothTime (0.2 s). The flag stays on after arrival until input clears it.
			this.scrollRect.verticalNormalizedPosition = Mathf.SmoothDamp(this.scrollRect.verticalNormalizedPosition, this.targetVerticalNormalizedPosition, ref this.currentVelocity, this.smoothTime);
		}
	}

	public void MoveByLessonOrder(int order)
	{
		// The grid holds three items per row, and 1 is the top. For example, order 6 with 12
		// lessons gives 1 - 2 / (4 + 1) = 0.6. The +1 row of padding keeps the value above 0. The
		// clamp in FixedUpdate limits the result to the range 0 to 1.
		this.targetVerticalNormalizedPosition = 1f - (float)order / 3f / ((float)this.lessonCount / 3f + 1f);
		this.isAutoMove = true;
	}
}
