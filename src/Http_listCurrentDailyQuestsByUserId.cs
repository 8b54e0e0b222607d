/*
 * A POST that lists a user's current daily quests as an array of entries.
 */
using System;
using UnityEngine;

//请求数据
public class Http_listCurrentDailyQuestsByUserId : HttpOperate<Json_listCurrentDailyQuestsByUserId>
{
    public string userId;
    public string shouldAssignNewDailyQuest;
    public string instrumentName;

    public override string URL
    {
        get
        {
            return "dailyQuest/listCurrentDailyQuestsByUserId";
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
            // Waits only when no new quest is being assigned. bool.Parse ignores case, so "True"
            // yields false and "false" yields true; null or any other text throws.
            return !bool.Parse(shouldAssignNewDailyQuest);
        }
    }
}


#region Json

[Serializable]
public class Json_listCurrentDailyQuestsByUserId
{
    public Json_currentDailyQuest[] currentDailyQuests;
}

#endregion
