/*
 * One day of a study plan: SetData reads the day number, a single status and the check-in flag,
 * then builds its lessons and sorts them by order within the course. The other methods mark all
 * lessons passed or pick the first unpassed and the last lesson from that sorted list.
 */
using System;
using System.Collections.Generic;

public class MiraPlanDay
{
	public int order;
	public Status status;
    public List<MiraPlanLesson> lessons;
    public bool isCheckIn;
    public MiraPlanDay()
    {           
    }

    public void SetData(Json_DayContent data)
    {
		order = int.Parse(data.day);
        // Flags are checked in precedence Pending, Finished, Current; a day with none set becomes
        // None and logs. Boolean.Parse throws on text other than true or false.
        if (Boolean.Parse(data.isPending))
        {
            status = Status.Pending;
        }
        else if (Boolean.Parse(data.isFinished))
        {
            status = Status.Finished;
        }
        else if (Boolean.Parse(data.isCurrent))
        {
            status = Status.Current;
        }
        else
        {
            status = Status.None;
            UnityEngine.Debug.LogError("状态有误");
        }
        isCheckIn = Boolean.Parse(data.isCheckIn);

        lessons = new List<MiraPlanLesson>();
        for (int i = 0; i < data.contents.Length; i++)
        {
            MiraPlanLesson lesson = new MiraPlanLesson(this);

            lesson.SetData(data.contents[i]);
            lessons.Add(lesson);
        }

        // Sorting makes the last lesson the one with the highest contentOrderInCourse; orders 3,
        // 1, 2 become 1, 2, 3.
        lessons.Sort((x, y) => x.contentOrderInCourse.CompareTo(y.contentOrderInCourse));
    }

    public void SetAllLessonsPass()
    {
        for (int i = 0; i < lessons.Count; i++)
        {
            lessons[i].isPassed = true;
        }
    }

    /// <summary>
    /// Returns null and logs when every lesson is passed or the list is empty.
    /// </summary>
    public MiraPlanLesson GetFirstUnPassedLesson()
    {
        for (int i = 0; i < lessons.Count; i++)
        {
            if (!lessons[i].isPassed)
            {
                return lessons[i];
            }
        }
        UnityEngine.Debug.LogError("无未通过课程");
        return null;
    }

    public string GetLastLessonId()
    {
        string ret = string.Empty;
        for (int i = 0; i < lessons.Count; i++)
        {
            ret = lessons[i].contentId;
        }
        return ret;
    }

	public MiraPlanLesson GetLastLesson()
	{
		MiraPlanLesson ret = null;

		for (int i = 0; i < lessons.Count; i++)
		{
            ret = lessons[i];
		}

		return ret;
	}

    public enum Status
    {
        None,
        Pending,
        Finished,
        Current
    }
}
