/*
 * Builds the study course screen. OnOpen subscribes to plan loads and calls manager.Init, which
 * calls back into Init here. Init clones one lesson card and one lesson point per lesson, pairs
 * them and registers each card with the manager. Guide flow "flow1" starts either right away or,
 * when the plan needs refreshing, after OnLoadPlan has stored the new plan and redrawn the cards.
 * OnClose removes the subscription.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StudyCoursePanel : Panel
{
	[HideInInspector]
	public StudyCourseManager manager;

	[SerializeField]
	private Button button_back;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text lessonPointText;

	[SerializeField]
	private Transform lessonParentTrans;

	[SerializeField]
	private MiraRotate[] gearRotateArr;

	private PickCoinWidgetView pickCoinWidget;

	public StudyCoursePanel()
	{
	}

	public override void OnOpen()
	{
		this.pickCoinWidget = LoadHelper.LoadGameObjectAndGetScript<PickCoinWidgetView>("Widget/PickCoinWidget", base.transform);
		app.userManager.OnLoadPlan += new HttpOperate<Json_ListOneStudyPlanbyNameAndUserId>.onDataRecieved(this.OnLoadPlan);
		this.manager = base.GetComponent<StudyCourseManager>();
		this.manager.Init();
	}

	public override void OnClose()
	{
		// Removing a newly built delegate works because two delegates compare equal when they wrap
		// the same method on the same instance.
		app.userManager.OnLoadPlan -= new HttpOperate<Json_ListOneStudyPlanbyNameAndUserId>.onDataRecieved(this.OnLoadPlan);
	}

	public void Init()
	{
		this.button_back.onClick.AddListener(new UnityAction(app.canvasManager.SwitchToMapPanel));
		MiraCourse courseData = this.manager.courseData;
		CourseState courseState = this.manager.courseState;
		this.titleText.text = courseData.chineseName;
		int lessonCount = courseData.GetLessonCount();
		Transform parent = base.transform.Find("Lessons/Layout");
		Transform[] array = TransformExtension.CopyChildren(parent, 0, lessonCount);
		Transform parent2 = base.transform.Find("LessonPoints");
		Transform[] array2 = TransformExtension.CopyChild(parent2, "0", lessonCount);
		for (int i = 0; i < lessonCount; i++)
		{
			Transform obj = array[i];
			// Cards are named "lesson0", "lesson1" and so on, and card i is paired with point i by
			// index.
			obj.name = "lesson" + i;
			obj.localScale = Vector3.one;
			StudyLessonItem item = obj.GetComponent<StudyLessonItem>();
			Transform obj2 = array2[i];
			obj2.localPosition = Vector3.zero;
			item.lessonPoint = obj2.GetComponent<StudyLessonPoint>();
			item.InitView(this.manager, courseData.GetLessonData(i), courseState.GetLessonState(i));
			this.manager.itemList.Add(item);
		}
		// When a reload is started, the guide is left to OnLoadPlan, so it runs after the
		// refreshed plan is stored.
		if (app.userManager.plan.needRefresh)
		{
			app.userManager.LoadPlan();
		}
		else if (app.userManager.me.CheckNavigation("flow1"))
		{
			app.guideManager.guideItem.StudyCoursePanelFlowGuide(this.manager);
		}
	}

	private void OnLoadPlan(Json_ListOneStudyPlanbyNameAndUserId data)
	{
		app.userManager.plan.SetData(data);
		this.manager.UpdateAllLessonItemsView();
		this.manager.scrollController.CheckStarAnim();
		if (app.userManager.me.CheckNavigation("flow1"))
		{
			app.guideManager.guideItem.StudyCoursePanelFlowGuide(this.manager);
		}
	}

	public void SetGearRotateState(bool isRotate)
	{
		for (int i = 0; i < this.gearRotateArr.Length; i++)
		{
			this.gearRotateArr[i].SetRotate(isRotate);
		}
	}

	public void UpdateLessonPointText()
	{
		// Shows a one-based position: order 0 of 12 items reads "1/12".
		this.lessonPointText.text = string.Concat(new object[]
		{
			this.manager.currentShowLessonOrder + 1,
			"/",
			this.manager.itemList.Count
		});
	}
}
