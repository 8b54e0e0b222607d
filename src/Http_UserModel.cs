/*
 * Serializable reply shapes for user statistics: performance averages with a profile extra, weekly
 * and lifetime practice time with ranks and better-than percentages, active time per date, radar
 * scores, and a nickname. Also declares a POST that sets the user's navigation progress without
 * waiting for return data.
 */
using UnityEngine;
using System;


[Serializable]
public class Json_myPerformance
{///myPerformance
    public Json_profileExtra profileExtra;
    public string pitchAvg;
    public string rhythmAvg;
}



[Serializable]
public class Json_profileExtra
{
    public string musicCellThisWeek;
    public string musicCellToNextLevel;
    public string practiceTimeThisWeek;
    public string practiceTimeThisWeekRank;
    public string practiceTimeLifetime;
    public string practiceTimeLifetimeRank;
    /// <summary>
    /// One percentage type serves both the weekly and the lifetime rank, each holding worse and
    /// better counts, the total and a percentage.
    /// </summary>
    public Json_practiceTimeRankBetterThanOtherUsersPercentage practiceTimeThisWeekRankBetterThanOtherUsersPercentage;
    public Json_practiceTimeRankBetterThanOtherUsersPercentage practiceTimeLifetimeRankBetterThanOtherUsersPercentage;

}

[Serializable]
public class Json_practiceTimeRankBetterThanOtherUsersPercentage
{
    public string worseThanMeCount;
    public string betterThanMeCount;
    public string totalCount;
    public string betterThanPercentage;
}


[Serializable]
public class Json_activeTimeByDay
{
    public string date;
    public string activeTime;
}

[Serializable]
public class Json_radar
{
    /// <summary>
    /// Six traits, each with a this-week value and a history value, all strings.
    /// </summary>
    public string hardworkingThisWeek;
    public string hardworkingHistory;
    public string pitchThisWeek;
    public string pitchHistory;
    public string choreThisWeek;
    public string choreHistory;
    public string rhythmThisWeek;
    public string rhythmHistory;
    public string stabilityThisWeek;
    public string stabilityHistory;
    public string speedThisWeek;
    public string speedHistory;
}

/// <summary>
/// The reply carries only the nickname.
/// </summary>
[Serializable]
public class Json_updateNicknameById
{
    public string nickname;
}
//用户挖宝指引等级
public class Http_setUserNavigationProgressArray : HttpOperate<Json_setUserNavigationProgressArray>
{
    public string userId;
    /// <summary>
    /// The progress array is held in one string field rather than an array.
    /// </summary>
    public string navigationProgress;

    public override string URL
    {
        get { return "user/setUserNavigationProgressArray"; }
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
//不返回数据 直接是0
[Serializable]
public class Json_setUserNavigationProgressArray
{
}
