/*
 * Course model and per-course progress state, both filled from server JSON. MiraCourse keeps
 * course metadata and, after the detail call, a dictionary of lessons keyed by their parsed order,
 * building a video, practice or game lesson per content type. CourseState mirrors this with one
 * LessonState per content keyed the same way, so the two dictionaries line up by order.
 * EnableNextLesson unlocks the lesson right after latestLessonIdx.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiraCourse
{
    public Dictionary<int, MiraLesson> Lessons { get; private set; }

    public string id;
    public string chineseName;
    public int order;

    public CourseType type;

    public bool isDetail;

    public int musicCellRequirementToEnableThisCourse;
    public int musicCellToEnableThisCourse;

    public int pickCoinToEnableThisCourse;

    public string spoilerTitle;//bianJu
    public string spoilerDescription;//jianJie

    public bool isPaid;
    public int pickCoinPrice;
    public bool isPurchased;

    public MiraCourse()
    {
        Lessons = new Dictionary<int, MiraLesson>();
    }

    /// <summary>
    /// Unknown strings are logged and map to CourseType.Null_Invalid instead of throwing.
    /// </summary>
    CourseType GetCourseType(string typeStr)
    {
        switch (typeStr)
        {
            case "performance":
                return CourseType.Performance;
            case "theory":
                return CourseType.Theory;
            case "island":
                return CourseType.PlayIsland;
            case "practiceIsland":
                return CourseType.PracticeIsland;
            case "senimar":
                return CourseType.Seminar;
            default:
                Debug.LogError("无此课程类型:" + typeStr);
                return CourseType.Null_Invalid;
        }
    }

    /// <summary>
    /// Summary-level fill from a map listing; order must be an integer string or int.Parse throws.
    /// </summary>
    public void SetData(Json_coursesWithUnlock data)
    {
        id = data._id;
        chineseName = data.chineseName;
        order = int.Parse(data.order);
        type = GetCourseType(data.type);
        pickCoinPrice = data.pickCoinRequirement;
        isPurchased = data.isPurchased;
        isPaid = data.isPaid;
    }
    /// <summary>
    /// Detail-level fill: replaces the lesson dictionary and sets isDetail. An unknown content type
    /// logs and returns early, keeping the lessons built so far; a repeated order makes Add throw.
    /// </summary>
    public void SetData(Json_listOneWithUnlock data)
    {
        id = data._id;
        chineseName = data.chineseName;
        
        type = GetCourseType(data.type);
        spoilerTitle = data.spoilerTitle;
        spoilerDescription = data.spoilerDescription;

        isDetail = true;

        if (Lessons.Count > 0)
        {
            Lessons.Clear();
        }

        for (int i = 0; i < data.contents.Length; i++)
        {
            MiraLesson lesson = null;

            var l = data.contents[i];
            switch (l.contentType)
            {
                case "video":
                    lesson = new MiraVideo();
                    break;
                case "practice":
                    lesson = new MiraPractice();
                    break;
                case "game":
                    lesson = new MiraGame();
                    break;
                default:
                    Debug.LogError("type error!");
                    return;
            }
            lesson.SetData(l);
            Lessons.Add(int.Parse(l.order), lesson);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an order that was not loaded.
    /// </summary>
    public MiraLesson GetLessonData(int idx)
    {
        if (Lessons == null)
        {
            return null;
        }
        return Lessons[idx];
    }

    public int GetLessonCount()
    {
        return Lessons.Count;
    }
}


public class CourseState
{
    public bool isEnabled;

    public float progress;

    public int latestLessonIdx;

    Dictionary<int, LessonState> lessonStates;

    public CourseState()
    {
        lessonStates = new Dictionary<int, LessonState>();
        latestLessonIdx = 0;
    }

    /// <summary>
    /// Only the enabled flag comes from the summary data; lesson states need the detail overload.
    /// </summary>
    public void SetState(Json_coursesWithUnlock data)
    {
        isEnabled = ParseHelper.ToBool(data.isEnabled);
    }

    /// <summary>
    /// Rebuilds lesson states the same way MiraCourse builds lessons: same type switch, early
    /// return on an unknown type, and keys from parsed order, so duplicate orders throw.
    /// </summary>
    public void SetState(Json_listOneWithUnlock data)
    {
        if (lessonStates.Count > 0)
        {
            lessonStates.Clear();
        }

        for (int i = 0; i < data.contents.Length; i++)
        {
            LessonState lessonState = null;

            var l = data.contents[i];
            switch (l.contentType)
            {
                case "video":
                    lessonState = new VideoState();
                    break;
                case "game":
                    lessonState = new GameState();
                    break;
                case "practice":
                    lessonState = new PracticeState();
                    break;
                default:
                    Debug.LogError("type error!");
                    return;
            }

            lessonState.SetState(l);
            lessonStates.Add(int.Parse(l.order), lessonState);
        }
    }

    public LessonState GetLessonState(int idx)
    {
        if (lessonStates == null)
        {
            return null;
        }
        return lessonStates[idx];
    }

    /// <summary>
    /// Unlocks the lesson keyed latestLessonIdx + 1 and reports whether anything changed: with
    /// latestLessonIdx 0, lesson 1 is enabled and true returned; if it is missing or already
    /// enabled, false. latestLessonIdx itself is not advanced here.
    /// </summary>
    public bool EnableNextLesson()
    {
        if (!lessonStates.ContainsKey(latestLessonIdx + 1))
        {
            return false;
        }
        LessonState latestLesson = lessonStates[latestLessonIdx + 1];
        if (latestLesson.isEnabled)
        {
            return false;
        }
        latestLesson.isEnabled = true;
        return true;
    }
}
