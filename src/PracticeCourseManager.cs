/*
 * Holds the practice course's data, saved state and item list; Init loads data and state from
 * playgroundManager, lets the panel create and fill itemList, then initialises the scroll
 * controller with the filled list.
 */
using System.Collections.Generic;

using UnityEngine;

public class PracticeCourseManager : MiraElement
{
	public PracticeCoursePanel panel;
	public PracticeLessonScrollController scrollController;

	[HideInInspector]
	public MiraCourse courseData;
	[HideInInspector]
	public CourseState courseState;
	[HideInInspector]
	public List<PracticeLessonItem> itemList;

	public void Init()
	{
		courseData = app.playgroundManager.GetCourseData();
		courseState = app.playgroundManager.GetCourseState();

		itemList = new List<PracticeLessonItem>();

		panel.Init();
		scrollController.Init(this);
	}
}
