/*
 * Holds the current course's data, saved state and item list; Init loads data and state from
 * playgroundManager, starts an empty itemList that PlayCoursePanel fills, then initialises the
 * child scroll controller.
 */
using System.Collections.Generic;

using UnityEngine;

public class PlayCourseManager : MiraElement{
	[HideInInspector]
	public MiraCourse courseData;
	[HideInInspector]
	public CourseState courseState;
	[HideInInspector]
	public List<PlayLessonItem> itemList;

	public void Init() {
		courseData = app.playgroundManager.GetCourseData();
		courseState = app.playgroundManager.GetCourseState();

		itemList = new List<PlayLessonItem>();

        var scrollController = GetComponentInChildren<PlayLessonScrollController>();
        scrollController.Init(this);
	}
}
