/*
 * Holds the reply shape for the unread-announcement list and a POST that marks one mail read. That
 * POST does not wait for its return data, and its reply carries a mailId.
 */
using System;
using UnityEngine;

#region Json

[Serializable]
public class Json_listAllUnreadAnnouncementsByUserId
{
    public Json_announcement[] announcements;
}

#endregion


//已读请求数据
public class Http_readOneMail : HttpOperate<Json_readOneMail>
{
    public string userId;
    public string mailId;

    public override string URL
    {
        get
        {
            return "mail/readOneMail";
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

[Serializable]
public class Json_readOneMail
{
    public string mailId;
}
