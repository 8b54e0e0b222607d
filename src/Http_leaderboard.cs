/*
 * Reply shape for one practice's leaderboard: location info, the current user's rank, and an array
 * of entries. Each entry has score, nickname, rank, avatar, level info and an avatarFrame starting
 * at "0".
 */
using UnityEngine;
using System;

/// <summary>
/// 排行榜  listOneLeaderboardByPractice
/// </summary>

[Serializable]
public class Json_leaderboardOfOnePractice
{
    public Json_locationInfo locationInfo;
    public Json_currentUserRankingInfo currentUserRankingInfo;

    public Json_leaderboardInfo[] leaderboardInfo;
}
[Serializable]
public class Json_locationInfo
{
    public string province;
    public string city;
    public string district;
}
[Serializable]
public class Json_currentUserRankingInfo
{
    public string rank;
}
[Serializable]
public class Json_leaderboardInfo
{
    public string score;
    public string nickname;
    public string rank; //名次
    public string avatar; //头像
    public Json_NewLevelInfo levelInfo;

    public string avatarFrame = "0";
}
