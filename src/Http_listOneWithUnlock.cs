/*
 * Two waiting GETs with unlock data: one lists courses by map and user, the other fetches one
 * course for a user. The single-course reply gives the course's id, names, type and spoiler texts
 * plus its contents. Each content entry carries enabled, paid and purchased flags, order, score,
 * video length, hardness, payload, practice count and coin requirement, all as strings.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Http_listByMapIdWithUnlock : HttpOperate<Json_listByMapIdWithUnlock>
{
    public string mapId;
    public string userId;

    public override string URL
    {
        // This path ends in a slash; the single-course path below does not.
        get { return "course/listByMapIdWithUnlock/"; }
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
public class Http_listOneWithUnlock : HttpOperate<Json_listOneWithUnlock>
{
    public string courseId;
    public string userId;

    public override string URL
    {
        get { return "course/listOneWithUnlock"; }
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

//教程 课程
[Serializable]
public class Json_listOneWithUnlock
{
    public string _id;
    public string name;
    public string chineseName;
    public string type;

    public Json_lessonsWithUnlock[] contents;
    public string spoilerTitle;
    public string spoilerDescription;   
}

[Serializable]
public class Json_lessonsWithUnlock
{
    public string _id;
    public string name;
    public string chineseName;
    public string isEnabled;
    public string contentType;
    public string order;
    public string description;
    public string highestScore;
    public string videoLength;
    public string isPurchased;
    public string isPaid;
    public string hardness;
    public string payload;
    public string practiceTimes;
    /// <summary>
    /// Kept as a string, so a numeric comparison needs parsing first.
    /// </summary>
    public string pickCoinRequirement;
}
