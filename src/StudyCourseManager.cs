/*
 * Holds the study course's lesson items and which one is shown, as a scene-wide instance set in
 * Awake, so GetInstance returns null before then. Init creates the item list before panel.Init
 * fills it, and only then starts the scroll controller, which reads those items.
 * OnCurrentShowItemChanged records the order both here and in the shared course state, turns on
 * that lesson's point and refreshes the counter text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StudyCourseManager : MiraElement
{
	public StudyCoursePanel panel;

	public StudyLessonScrollController scrollController;

	[HideInInspector]
	public List<StudyLessonItem> itemList;

	[HideInInspector]
	public int currentShowLessonOrder;

	[HideInInspector]
	public MiraCourse courseData;

	[HideInInspector]
	public CourseState courseState;

	private static StudyCourseManager instance;

	public StudyLessonItem CurrentShowLessonItem
	{
		get
		{
			if (this.currentShowLessonOrder >= this.itemList.Count)
			{
				Debug.LogError("下标越界");
				return null;
			}
			return this.itemList[this.currentShowLessonOrder];
		}
	}

	public StudyCourseManager()
	{
	}

	public static StudyCourseManager GetInstance()
	{
		return StudyCourseManager.instance;
	}

	private void Awake()
	{
		StudyCourseManager.instance = this;
	}

	public void Init()
	{
		this.itemList = new List<StudyLessonItem>();
		this.courseData = app.playgroundManager.GetCourseData();
		this.courseState = app.playgroundManager.GetCourseState();
		this.panel.Init();
		this.scrollController.Init(this);
	}

	public void UpdateAllLessonItemsView()
	{
		for (int i = 0; i < this.itemList.Count; i++)
		{
			this.itemList[i].UpdateView();
		}
	}

	public void OnCurrentShowItemChanged(int order)
	{
		if (order >= this.itemList.Count)
		{
			Debug.LogError("下标越界");
		}
		this.currentShowLessonOrder = order;
		this.itemList[order].lessonPoint.SetToggleState(true);
		app.playgroundManager.GetCourseState().latestLessonIdx = order;
		this.panel.UpdateLessonPointText();
	}
}
