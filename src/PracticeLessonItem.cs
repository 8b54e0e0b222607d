/*
 * Shows one practice-course lesson as a tappable card with its name, description, star rating and
 * a background picked by lesson type. The owning manager calls Init per card with the lesson and
 * its practice state. Init fills the view, attaches the nested press-visual component to the
 * "_group" child and routes clicks to OnButtonClick. OnButtonClick writes the lesson order into
 * the shared course state and then loads the lesson. PlayStarAnim is called separately to animate
 * the stars from the stored highest score.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PracticeLessonItem : MiraElement
{
	/// <summary>
	/// Passes "_pressed" to ActiveOnly on pointer down. Update passes "_unpressed" whenever there
	/// are no touches or the one touch has ended or been canceled, and does nothing while any other
	/// touch is active.
	/// </summary>
	private class Bk : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IEventSystemHandler
	{
		private UnityEngine.Transform _target;

		public Bk()
		{
		}

		public void SetTarget(UnityEngine.Transform target)
		{
			this._target = target;
			TransformExtension.ActiveOnly(this._target, "_unpressed");
		}

		public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
		{
			TransformExtension.ActiveOnly(this._target, "_pressed");
		}

		private void Update()
		{
			if (UnityEngine.Input.touchCount != 0 && (UnityEngine.Input.touchCount != 1 || UnityEngine.Input.GetTouch(0).phase != UnityEngine.TouchPhase.Ended && UnityEngine.Input.GetTouch(0).phase != UnityEngine.TouchPhase.Canceled))
			{
				return;
			}
			TransformExtension.ActiveOnly(this._target, "_unpressed");
		}
	}

	[HideInInspector]
	public PracticeCourseManager manager;

	[HideInInspector]
	public MiraLesson lesson;

	[HideInInspector]
	public PracticeState practiceState;

	[SerializeField]
	private Text lessonNameText;

	[SerializeField]
	private Text lessonDescriptionText;

	[SerializeField]
	private Button entryButton;

	[SerializeField]
	private StarController starController;

	[SerializeField]
	private GameObject group;

	[SerializeField]
	private GameObject stars;

	[Header("难度等级")]
	[SerializeField]
	private Text hardnessText;

	public PracticeLessonItem()
	{
	}

	public void Init(PracticeCourseManager manager, MiraLesson lesson, PracticeState practiceState)
	{
		this.manager = manager;
		this.lesson = lesson;
		this.practiceState = practiceState;
		// Star visibility must be set before UpdateView, which fills in the stars only when this
		// object is active.
		this.starController.gameObject.SetActive(lesson.type == LessonType.Practice);
		this.UpdateView();
		base.gameObject.AddComponent<PracticeLessonItem.Bk>().SetTarget(base.transform.Find("_group"));
		base.gameObject.GetComponent<Button>().onClick.AddListener(new UnityAction(this.OnButtonClick));
		ObjectLoader component = base.GetComponent<ObjectLoader>();
		Image image = base.transform.Find("_Bgs/_Image").GetComponent<Image>();
		if (lesson.type == LessonType.Practice)
		{
			// A practice lesson that was never practiced (practiceTimes 0 or less) gets the
			// "practice_new" sprite and hidden stars. A lesson whose type is neither Practice nor
			// Video keeps its existing sprite.
			image.sprite = (component.GetObject((practiceState.practiceTimes <= 0) ? "practice_new" : "practice_old") as Sprite);
			this.stars.SetActive(practiceState.practiceTimes > 0);
		}
		if (lesson.type == LessonType.Video)
		{
			image.sprite = (component.GetObject("video") as Sprite);
			this.stars.SetActive(false);
		}
	}

	public void UpdateView()
	{
		this.lessonNameText.text = this.lesson.chineseName;
		this.lessonDescriptionText.text = this.lesson.description;
		this.hardnessText.text = string.Empty;
		if (this.starController.gameObject.activeSelf)
		{
			int starLevel = MiraTools.ScoreToStarLevel(this.practiceState.highestScore);
			this.starController.SetViewImmediate(starLevel);
		}
	}

	public void PlayStarAnim()
	{
		int starLevel = MiraTools.ScoreToStarLevel(this.practiceState.highestScore);
		this.starController.SetViewWithAnim(0.5f, 0.5f, starLevel, null);
	}

	public void OnButtonClick()
	{
		app.playgroundManager.GetCourseState().latestLessonIdx = this.lesson.order;
		app.playgroundManager.LoadLesson();
	}
}
