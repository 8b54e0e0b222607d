using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists the current practice-island course's songs, one PracticeIslandLessonItem per lesson in
/// lesson order; PracticeIslandLessonParent scrolls the list to the latest one.
/// </summary>
public class PracticeIslandPanel : Panel
{
    [HideInInspector]
    public List<PracticeIslandLessonItem> itemList = new List<PracticeIslandLessonItem>();

    public override void OnOpen()
    {
        MiraCourse courseData = app.playgroundManager.GetCourseData();
        CourseState courseState = app.playgroundManager.GetCourseState();
        Transform lessonParent = TransformHelper.FindChild<Transform>(transform, "LessonContainer");
        GameObject lessonPrototype = Resources.Load<GameObject>("Prefabs/UI/Course/PracticeIslandLessonItem");
        for (int i = 0; i < courseData.GetLessonCount(); i++)
        {
            PracticeIslandLessonItem item = Instantiate(lessonPrototype, lessonParent).GetComponent<PracticeIslandLessonItem>();
            item.practice = courseData.GetLessonData(i) as MiraPractice;
            item.state = courseState.GetLessonState(i) as PracticeState;
            item.UpdateView();
            itemList.Add(item);
        }
    }
}
