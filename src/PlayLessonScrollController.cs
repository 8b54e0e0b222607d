/*
 * Scrolls the course list toward a lesson: Init finds the item whose order matches
 * courseState.latestLessonIdx, sets a target position and may play that item's star animation
 * once; FixedUpdate then eases the ScrollRect toward the target until a drag starts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayLessonScrollController : MiraElement, IBeginDragHandler, IEndDragHandler{
    [HideInInspector]
    public PlayCourseManager manager;

    [Header("适配")]
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private GridLayoutGroup gridLayout;
    [SerializeField]
    private RectTransform gridLayoutRect;

    private float currentVelocity = 0f;
    private int lessonCount;
    private float unit;             // 单位
    private float targetVerticalNormalizedPosition;
    private bool isAutoMove;        // 事件触发导致的自动移动

    private float smoothTime = 0.2f;

    public void Init(PlayCourseManager manager){
        this.manager = manager;

		// 定位到最后一个练习过的练习页
		int lessonOrder = manager.courseState.latestLessonIdx;
		var idx = 0;
		PlayLessonItem tempItem = null;
		for (int i = 0; i < manager.itemList.Count; i++){
			tempItem = manager.itemList[i];
			if(tempItem.practiceData.order == lessonOrder){
				idx = i;
				break;
			}
		}

		MoveByLessonOrder(idx);

		if (tempItem != null && tempItem.practiceState.isPlayStarAnim) {
            // Cleared before playing so the animation runs only once per flag set.
            tempItem.practiceState.isPlayStarAnim = false;
            tempItem.PlayStarAnim();
		}
    }


    private void FixedUpdate() {
        if (isAutoMove){
            // The target is clamped to [0,1]; SmoothDamp with smoothTime 0.2 s and currentVelocity
            // carried between frames eases toward it.
            targetVerticalNormalizedPosition = Mathf.Clamp(targetVerticalNormalizedPosition, 0f, 1f);
            scrollRect.verticalNormalizedPosition = Mathf.SmoothDamp(scrollRect.verticalNormalizedPosition, targetVerticalNormalizedPosition, ref currentVelocity, smoothTime);
        }
    }
    
    public void MoveByLessonOrder(int order){
        // 1 is the top of a vertical ScrollRect, so each step down the list lowers the target by
        // unit.
        targetVerticalNormalizedPosition = 1f - order * unit;
        isAutoMove = true;
    }

    public void OnBeginDrag(PointerEventData eventData){
        // A user drag cancels easing; only MoveByLessonOrder turns it back on.
        isAutoMove = false;
    }

    public void OnEndDrag(PointerEventData eventData){
    }
}
