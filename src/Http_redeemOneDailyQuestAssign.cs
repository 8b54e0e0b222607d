/*
 * Declares request descriptors and the serializable reply types paired with them. Each Http_ class
 * derives from HttpOperate with its reply type as the type argument and overrides URL with a fixed
 * relative path. It also sets isPost, needToWaitReturnData and, for some classes, isLogAPI, and
 * its public string fields hold the values the caller fills in. The duration and event classes are
 * posts flagged as log APIs that do not wait for data. The daily quest, avatar, feedback, mail and
 * level classes wait for a reply. Reply classes are marked Serializable and hold only public
 * fields.
 */
using System;
using UnityEngine;

#region 获得图包任务数据  ----  dailyQuest/redeemOneDailyQuestAssign
/// <summary>
/// Posts to redeem one daily quest assignment and waits for the reply, which carries a
/// Json_UserAssetsInfo.
/// </summary>
public class Http_redeemOneDailyQuestAssign : HttpOperate<Json_redeemOneDailyQuestAssign>
{
    public string userId;
    public string dailyQuestAssignId;
    public override string URL
    {
        get
        {
            return "dailyQuest/redeemOneDailyQuestAssign";
        }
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
            return true;
        }
    }
}


[Serializable]
public class Json_redeemOneDailyQuestAssign
{
    public Json_UserAssetsInfo userAssetsInfo;
}
#endregion

#region  时长日志相关  -----  duration/

/// <summary>
/// Duration log for app running time. Like every duration class here, it posts, does not wait for
/// data and is flagged as a log API; it carries userId and logId.
/// </summary>
public class Http_log_appRunningDuration : HttpOperate<Json_log_appRunningDuration>
{
    public string userId;
    public string logId;

    public override string URL
    {
        get
        {
            return "duration/appRunningDuration";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_appRunningDuration
{
    public string logId;
}

/// <summary>
/// Same settings and fields as the app running duration call, for the profile page path.
/// </summary>
public class Http_log_profilePageDuration : HttpOperate<Json_log_profilePageDuration>
{
    public string userId;
    public string logId;

    public override string URL
    {
        get
        {
            return "duration/profilePageDuration";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_profilePageDuration
{
    public string logId;
}

/// <summary>
/// Carries only logId, with no userId field, unlike the duration classes around it.
/// </summary>
public class Http_log_localResourcesLoadingDuration : HttpOperate<Json_log_localResourcesLoadingDuration>
{
    public string logId;

    public override string URL
    {
        get
        {
            return "duration/localResourcesLoadingDuration";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_localResourcesLoadingDuration
{
    public string logId;
}

/// <summary>
/// Adds a target string to the userId and logId pair.
/// </summary>
public class Http_log_onePracticeLoadingDuration : HttpOperate<Json_log_onePracticeLoadingDuration>
{
    public string userId;
    public string logId;
    public string target;

    public override string URL
    {
        get
        {
            return "duration/onePracticeLoadingDuration";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_onePracticeLoadingDuration
{
    public string logId;
}

/// <summary>
/// Carries logId and userId, the same pair of fields as the app running duration class.
/// </summary>
public class Http_log_userLoginLoadingDuration : HttpOperate<Json_log_userLoginLoadingDuration>
{
    public string logId;
    public string userId;

    public override string URL
    {
        get
        {
            return "duration/userLoginLoadingDuration";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_userLoginLoadingDuration
{
    public string logId;
}

/// <summary>
/// Besides userId, logId and target, it carries repeat, held as a string like every other field
/// here.
/// </summary>
public class Http_log_onePracticePracticeModeDuration : HttpOperate<Json_log_onePracticePracticeModeDuration>
{
    public string userId;
    public string logId;
    public string target;
    public string repeat;

    public override string URL
    {
        get
        {
            return "duration/onePracticePracticeModeDuration";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_onePracticePracticeModeDuration
{
    public string logId;
}

/// <summary>
/// Carries score where the practice-mode class carries repeat; its other fields and flags match.
/// </summary>
public class Http_log_onePracticePerformanceModeDuration : HttpOperate<Json_log_onePracticePerformanceModeDuration>
{
    public string userId;
    public string logId;
    public string target;
    public string score;

    public override string URL
    {
        get
        {
            return "duration/onePracticePerformanceModeDuration";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_onePracticePerformanceModeDuration
{
    public string logId;
}

[Serializable]
public class Json_log_tunerPageDuration
{
    public string logId;
}

/// <summary>
/// Tuner duration log with index, duration and flag strings. Unlike the other duration requests, it
/// has no logId field.
/// </summary>
public class Http_log_tunerSingleDuration : HttpOperate<Json_log_tunerSingleDuration>
{
    public string userId;
    public string index;
    public string duration;
    public string flag;

    public override string URL
    {
        get
        {
            return "duration/tunerSingleDuration";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_tunerSingleDuration
{
    public string logId;
}

#endregion

#region 日志  --  log
/// <summary>
/// Event log posted to event/finishOnePurchaseViaPurchagePage. Like most event classes here, it
/// carries userId and target, posts, waits for nothing and is flagged as a log API.
/// </summary>
public class Http_log_finishOnePurchaseViaPurchagePage : HttpOperate<Json_log_finishOnePurchaseViaPurchagePage>
{
    public string userId;
    public string target;

    public override string URL
    {
        get
        {
            return "event/finishOnePurchaseViaPurchagePage";
        }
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


    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_finishOnePurchaseViaPurchagePage
{
    public string logId;
}
/// <summary>
/// Same fields and flags as the purchase event, for the share path.
/// </summary>
public class Http_log_finishOneShare : HttpOperate<Json_log_finishOneShare>
{
    public string userId;
    public string target;

    public override string URL
    {
        get
        {
            return "event/finishOneShare";
        }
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


    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_finishOneShare
{
    public string logId;
}

/// <summary>
/// Its reply type declares no fields, so no reply data can be read back through it.
/// </summary>
public class Http_log_reactToIfGuitarOwner : HttpOperate<Json_log_reactToIfGuitarOwner>
{
    public string userId;
    public string target;

    public override string URL
    {
        get
        {
            return "event/reactToIfGuitarOwner";
        }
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


    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

/// <summary>
/// Has no fields to receive reply data.
/// </summary>
[Serializable]
public class Json_log_reactToIfGuitarOwner
{
}

/// <summary>
/// Same fields and flags as the other target-carrying event classes, for the questionnaire path.
/// </summary>
public class Http_log_reactToQuestionnaire : HttpOperate<Json_log_reactToQuestionnaire>
{
    public string userId;
    public string target;

    public override string URL
    {
        get
        {
            return "event/reactToQuestionnaire";
        }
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


    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_reactToQuestionnaire
{
    public string logId;
}

/// <summary>
/// Carries only userId, with no target.
/// </summary>
public class Http_log_redeemAttendanceRewardEvent : HttpOperate<Json_log_redeemAttendanceRewardEvent>
{
    public string userId;

    public override string URL
    {
        get
        {
            return "event/redeemAttendanceRewardEvent";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_redeemAttendanceRewardEvent
{
    public string logId;
}

/// <summary>
/// Carries only userId, like the attendance event.
/// </summary>
public class Http_log_enterDailyQuestPage : HttpOperate<Json_log_enterDailyQuestPage>
{
    public string userId;

    public override string URL
    {
        get
        {
            return "event/enterDailyQuestPage";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_enterDailyQuestPage
{
    public string logId;
}

/// <summary>
/// Carries only userId, like the daily quest page event.
/// </summary>
public class Http_log_enterAnnouncementPage : HttpOperate<Json_log_enterAnnouncementPage>
{
    public string userId;

    public override string URL
    {
        get
        {
            return "event/enterAnnouncementPage";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_enterAnnouncementPage
{
    public string logId;
}

/// <summary>
/// Carries userId and target, like the purchase event.
/// </summary>
public class Http_log_switchPurchaseItemTab : HttpOperate<Json_log_switchPurchaseItemTab>
{
    public string userId;
    public string target;

    public override string URL
    {
        get
        {
            return "event/switchPurchaseItemTab";
        }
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

    public override bool isLogAPI
    {
        get
        {
            return true;
        }
    }
}

[Serializable]
public class Json_log_switchPurchaseItemTab
{
    public string logId;
}

#endregion

#region  -- 上传头像

/// <summary>
/// 上传图片
/// </summary>
public class Http_UploadImage : HttpOperate<Json_UploadImage>
{
    public string userId;

    /// <summary>
    /// Posts and waits for a reply. Besides userId, the inherited binaryData property is the only
    /// other data slot on this class.
    /// </summary>
    public override string URL
    {
        get
        {
            return "user/uploadAvatarById";
        }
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
            return true;
        }
    }
}

[Serializable]
public class Json_UploadImage
{
    /// <summary>
    /// The only value read back from the upload reply.
    /// </summary>
    public string avatar;
}

#endregion

#region  -- 留言板  lastWord

/// <summary>
/// Posts a last-word entry without waiting for data and, unlike the log classes, keeps the default
/// isLogAPI of false.
/// </summary>
public class Http_createOneLastWord : HttpOperate<Json_createOneLastWord>
{
    public string userId;
    public string practiceId;
    public string practiceProgress;
    public string lastWordType;
    public string payload;

    public override string URL
    {
        get
        {
            return "lastWord/createOne";
        }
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

/// <summary>
/// Two arrays of Json_fake entries, one for the success group and one for the fail group.
/// </summary>
[Serializable]
public class Json_listByPracticeId
{
    public Json_fake[] successLastWord;
    public Json_fake[] failLastWord;
}

[Serializable]
public class Json_fake
{
    public string userId;
    public string userAvatar;
    public string practiceProgress;
    public string lastWordType;
    public string payload;
    /// <summary>
    /// A new instance starts with avatarFrame "0", while the other fields start null.
    /// </summary>
    public string avatarFrame = "0";
}

#endregion

#region 问题上传
/// <summary>
/// Feedback post that both waits for data and is flagged as a log API, the only class in this file
/// with that combination.
/// </summary>
public class Http_UploadProblem : HttpOperate<Json_UploadProblem>
{
    public string userId;
    public string issues;
    public string description;
    public string contact;

    public override string URL
    {
        get
        {
            return "feedback/createOne";
        }
    }

    public override bool isPost
    {
        get
        {
            return true;
        }
    }

    public override bool isLogAPI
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
            return true;
        }
    }
}

/// <summary>
/// The reply mirrors the four request fields.
/// </summary>
[Serializable]
public class Json_UploadProblem
{
    public string userId;
    public string issues;
    public string description;
    public string contact;
}
#endregion

#region 领取金币  ----mail/
/// <summary>
/// Posts to redeem one mail and waits; the reply gives userAssetsInfo, amount and transactionType.
/// </summary>
public class Http_ReceiveCoinInAnnouncement : HttpOperate<Json_ReceiveCoinInAnnouncement>
{
    public string userId;
    public string mailId;
    //post
    public override string URL
    {
        get
        {
            return "mail/redeemOneMail";
        }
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
            return true;
        }
    }
}




[Serializable]
public class Json_ReceiveCoinInAnnouncement
{
    public Json_UserAssetsInfo userAssetsInfo;
    public string amount;
    public string transactionType;
}


#endregion

#region  ----level/
/// <summary>
/// 关卡列表
/// </summary>
public class Http_Levels : HttpOperate<Json_Levels>
{
    public string instrumentName;

    /// <summary>
    /// A GET that waits for the level list; instrumentName is its only field.
    /// </summary>
    public override string URL
    {
        get
        {
            return "level/list";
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
public class Json_Levels
{
    /// <summary>
    /// Array of levels, and each level lists its courses.
    /// </summary>
    public Json_Level[] levels;
}

[Serializable]
public class Json_Level
{
    /// <summary>
    /// Every field, weight, __v and created included, is a string, so any numeric or date use needs
    /// parsing by the caller.
    /// </summary>
    public string _id;
    public string name;
    public string __v;
    public Json_LevelCourses[] courses;
    public string weight;
    public string description;
    public string chineseName;
    public string created;
}

[Serializable]
public class Json_LevelCourses
{
    public string courseId;
    public string name;
    /// <summary>
    /// order is a string as well, so it must be parsed before sorting: as text, "10" sorts before
    /// "2".
    /// </summary>
    public string order;
    public string _id;
    public string chineseName;
}
#endregion
