/*
 * Study plan built from the plan JSON: SetData creates one MiraPlanDay per entry, records the
 * target and current day, indexes every lesson by content id, and sorts days by order. Progress
 * data later marks the current day passed and sets needRefresh so the plan is reloaded. Lookups
 * then find a day by content id, a check-in lesson, or a count of passed practices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MiraStudyPlan
{
    public List<MiraPlanDay> planDaysList;
    public Dictionary<string, MiraPlanLesson> allPlanLessonDict;

    public MiraPlanDay targetPlanDay;
    public MiraPlanDay currentPlanDay;

    int currPlayDayIdx;

    public bool isJustPassedOneStudyPlanDay;

    public bool needRefresh;

    public MiraStudyPlan()
    {
        needRefresh = true;
    }

    public void SetData(Json_ListOneStudyPlanbyNameAndUserId data)
    {
        // Null input logs and leaves the previous plan and needRefresh untouched.
        if (data == null || data.contents == null)
        {
            Debug.LogError("data为空");
            return;
        }

        //将数据源关到List里
        planDaysList = new List<MiraPlanDay>();

        allPlanLessonDict = new Dictionary<string, MiraPlanLesson>();

        for (int i = 0; i < data.contents.Length; i++)
        {
            MiraPlanDay planDay = new MiraPlanDay();
            planDay.SetData(data.contents[i]);
            planDaysList.Add(planDay);

            if (System.Boolean.Parse(data.contents[i].isTarget))
            {
                targetPlanDay = planDay;
            }
            if (System.Boolean.Parse(data.contents[i].isCurrent))
            {
                currentPlanDay = planDay;
                currPlayDayIdx = i;
            }

            // These MiraPlanLesson objects are separate from the ones inside each day's lessons
            // list, so changes to one set, such as SetAllLessonsPass, do not reach the other; a
            // repeated content id keeps the later entry.
            for (int j = 0; j < data.contents[i].contents.Length; j++)
            {
                string s = data.contents[i].contents[j].contentId;
                MiraPlanLesson lesson = new MiraPlanLesson(planDay);

                lesson.SetData(data.contents[i].contents[j]);
                allPlanLessonDict[s] = lesson;
            }
        }

        planDaysList.Sort((x, y) => x.order.CompareTo(y.order));
        needRefresh = false;
    }

    public void SetData(Json_progress data)
    {
        isJustPassedOneStudyPlanDay = Boolean.Parse(data.isJustPassedOneStudyPlanDay);
        if (isJustPassedOneStudyPlanDay)
        {
            // currentPlanDay must already be set by the plan SetData.
            currentPlanDay.SetAllLessonsPass();
        }
        needRefresh = true;
    }



    public MiraPlanDay GetPlanDayByContentId(string contentId)
    {
        if (String.IsNullOrEmpty(contentId))
        {
            return null;
        }

        if (allPlanLessonDict == null || allPlanLessonDict.Count == 0)
        {
            return null;
        }

        return allPlanLessonDict.ContainsKey(contentId) ? allPlanLessonDict[contentId].planDay : null;
    }


    /// <summary>
    /// Walks backward from index currentPlanDay.order − 1 to 0 over the sorted days and takes the
    /// first whose last lesson is passed; with order 3 it checks 2, 1, 0. Returns an empty string
    /// if none qualifies.
    /// </summary>
    public string GetCheckInLessonId()
    {
        MiraPlanDay planDayToShowCheckIn = null;
        for (int i = currentPlanDay.order - 1; i >= 0; i--)
        {
            if (planDaysList[i].GetLastLesson().isPassed)
            {
                planDayToShowCheckIn = planDaysList[i];
                break;
            }
        }
        if (planDayToShowCheckIn == null)
        {
            return String.Empty;
        }

        return planDayToShowCheckIn.GetLastLessonId();
    }

    public void GetPlanDay(string songId, ref int currDayIdx, ref int practicedCount)
    {
        //计算出当前处于的学习日
        int planIdx = 0;
        // The inner break leaves only the current day, so the last day containing songId wins;
        // with no match the index stays 0.
        for (int i = 0; i < planDaysList.Count; i++)
        {
            MiraPlanDay planDay = planDaysList[i];
            for (int j = 0; j < planDay.lessons.Count; j++)
            {
                MiraPlanLesson lesson = planDay.lessons[j];
                if (lesson.contentId == songId)
                {
                    planIdx = i;
                    break;
                }
            }
        }

        currDayIdx = planIdx;

        int finishCount = 0;
        // Counts passed practice lessons on every day up to and including that one; two on day 0
        // and one on day 1 give 3.
        for (int i = 0; i <= planIdx; i++)
        {
            MiraPlanDay planDay = planDaysList[i];
            for (int j = 0; j < planDay.lessons.Count; j++)
            {
                MiraPlanLesson lesson = planDay.lessons[j];
                if (lesson.isPassed&& lesson.type == "practice")
                {
                    finishCount++;
                }
            }
        }

        practicedCount = finishCount;

    }
}
