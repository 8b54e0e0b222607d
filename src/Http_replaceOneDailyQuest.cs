/*
 * Sets up a POST to dailyQuest/replaceOneDailyQuest that names one dailyQuestAssignId, typed to
 * Json_listCurrentDailyQuestsByUserId, with needToWaitReturnData true.
 */
using UnityEngine;


public class Http_replaceOneDailyQuest : HttpOperate<Json_listCurrentDailyQuestsByUserId>
{

    public string userId;
    public string dailyQuestAssignId;
    public string instrumentName;

    public override string URL
    {
        get
        {
            return "dailyQuest/replaceOneDailyQuest";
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
