/*
 * A waiting GET for a user's attendance in one week of one year. The reply gives a dayOfWeek value
 * and, for each day Monday through Sunday, whether it was attended and its reward amount.
 */
using System;
using UnityEngine;

//返回上一周的数据  或者返回当前周
public class Http_listWeeklyHistoryByUserId : HttpOperate<Json_listWeeklyHistoryByUserId>
{
    public string userId;
    public string week;
    public string year;

    public override string URL
    {
        get
        {
            return "attendance/listWeeklyHistoryByUserId";
        }
    }

    public override bool isPost
    {
        get
        {
            return false;
        }
    }

    public override bool needToWaitReturnData
    {
        get
        {
            return true;
        }
    }
}


[Serializable]
public class Json_listWeeklyHistoryByUserId
{
    public Json_weeklyHistory weeklyHistory;
    public string dayOfWeek;
}

[Serializable]
public class Json_weeklyHistory
{
    /// <summary>
    /// Seven named fields rather than an array, so lookups by day index need a mapping.
    /// </summary>
    public Json_daily monday;
    public Json_daily tuesday;
    public Json_daily wednesday;
    public Json_daily thursday;
    public Json_daily friday;
    public Json_daily saturday;
    public Json_daily sunday;
}

[Serializable]
public class Json_daily
{
    public string isAttended;
    public string rewardAmount;
}
