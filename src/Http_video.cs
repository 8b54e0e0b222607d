//视频
using UnityEngine;
using System;

/// <summary>
/// A waiting GET for a protected video URL for one static file, with an expiry value; the reply
/// holds that URL.
/// </summary>
public class Http_videoWithProtectedURL : HttpOperate<Json_videoWithProtectedURL>
{
    public string staticFileId;//视频iD
    public string expTime;

    public override string URL
    {
        get { return "staticFile/videoWithProtectedURL"; }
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
public class Json_videoWithProtectedURL
{
    public string protectedUrl;  //oss视频地址
}
