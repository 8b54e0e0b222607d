/*
 * Declares an empty active-time reply and a course entry shape with type, order and description.
 * It also declares a POST that logs practice times for a target without waiting for return data.
 */
using UnityEngine;
using System;


[Serializable]
public class Json_createOneActiveTime
{
}

#region 随堂课程 
[Serializable]
public class Json_courses
{
    public string type;
    public string order;
    public string description;
}
#endregion



//update练习时长
public class Http_PracticeTimesLog : HttpOperate<Json_PracticeTimesLog>
{
    public string userId;
    public string targetType;
    public string targetId;
    /// <summary>
    /// count is a string like every other field here, so numbers must be converted before they are
    /// assigned.
    /// </summary>
    public string count;

    public override string URL
    {
        get { return "practiceTimesLog/createOne"; }
    }

    public override bool isPost
    {
        get
        {
            return true;
        }
    }

    public override bool needToWaitReturnData
    {
        get
        {
            return false;
        }
    }
}

[Serializable]
public class Json_PracticeTimesLog
{
}
