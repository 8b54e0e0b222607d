/// <summary>
/// Describes event-log calls that post to event paths, are flagged as log APIs and do not wait for
/// return data. Each class's static LogEventToServer builds a fresh instance, fills its fields,
/// registers a receive handler and passes it to the application server's TransferData. Because
/// every call uses a new instance, the handler is registered once per request. Replies are read as
/// NullData, which holds one logId string.
/// </summary>
[System.Serializable]
public class NullData
{
    public string logId;
}

/// <summary>
/// Adds nothing to HttpOperate; it is the common base of the three event classes below.
/// </summary>
public class Http_WithUserId<T> : HttpOperate<T>
{
}

/// <summary>
/// [主动日志上传] 无UserId
/// </summary>
public class Http_LogEvent : Http_WithUserId<NullData>
{
    private string _page;
    public string target;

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
            return false;
        }
    }
    public override string URL
    {
        get
        {
            // The page name is appended as is: page "home" gives "event/home", and a null page
            // gives "event/".
            return "event/" + _page;
        }
    }


    /// <summary>
    /// 主动日志上传
    /// </summary>
    /// <param name="page">当前页面名称</param>
    public static void LogEventToServer(string page , string targetId = "ZENVAREL_MIRAMUSIC_UNITY_NULL")
    {
        Http_LogEvent httpLogEvent = new Http_LogEvent();
        httpLogEvent._page = page;
        // target holds the caller's id, or the default string from the signature when none is
        // passed.
        httpLogEvent.target = targetId;
        httpLogEvent.SetRecieveHandle(printLogId);

        MiraApplication.getInstance().server.TransferData<Http_LogEvent, NullData>(httpLogEvent);
    }

    /// <summary>
    /// Registered as the receive handler, but it ignores the reply.
    /// </summary>
    private static void printLogId(NullData data)
    {
    }
}

public class Http_PracticeLogEvent : Http_WithUserId<NullData>
{
    public string targetId;
    public string action;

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
            return false;
        }
    }
    /// <summary>
    /// Unlike Http_LogEvent, the path is fixed, and the practice id and action are carried on
    /// fields.
    /// </summary>
    public override string URL
    {
        get
        {
            return "event/clickPracticePanelActionButton";
        }
    }


    /// <summary>
    /// 主动日志上传
    /// </summary>
    public static void LogEventToServer(string mp3Id , string action)
    {
        Http_PracticeLogEvent httpLogEvent = new Http_PracticeLogEvent();
        httpLogEvent.targetId = mp3Id;
        httpLogEvent.action = action;
        httpLogEvent.SetRecieveHandle(printLogId);

        MiraApplication.getInstance().server.TransferData
            <Http_PracticeLogEvent, NullData>(httpLogEvent);
    }

    private static void printLogId(NullData data)
    {
        // Logs the logId from the reply; a null data argument would throw here.
        UnityEngine.Debug.Log("logId:" + data.logId);
    }
}

/// <summary>
/// Uses the same page-based path as Http_LogEvent but has no target field.
/// </summary>
public class Http_LogEvent_ArgUserId : Http_WithUserId<NullData>
{
    private string _page;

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
            return false;
        }
    }
    public override string URL
    {
        get
        {
            return "event/" + _page;
        }
    }


    /// <summary>
    /// 主动日志上传
    /// </summary>
    /// <param name="page">当前页面名称</param>
    public static void LogEventToServer(string page)
    {
        Http_LogEvent_ArgUserId httpLogEventServer = new Http_LogEvent_ArgUserId();
        httpLogEventServer._page = page;
        httpLogEventServer.SetRecieveHandle(printLogId);

        MiraApplication.getInstance().server.TransferData<Http_LogEvent_ArgUserId, NullData>(httpLogEventServer);
    }

    private static void printLogId(NullData data)
    {
    }
}
