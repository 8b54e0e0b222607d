/*
 * Declares the version check as a GET that waits for its reply. The serializable reply holds
 * offline state, forced and recommended update flags with their descriptions, and a download link.
 */
using System;
using UnityEngine;

public class Http_CheckVersion : HttpOperate<Json_CheckVersion>
{
    /// <summary>
    /// Relative like the other requests, so the host is the GameServer base from Config.
    /// </summary>
    private const string URL_PROD = "versionServer/getVersionInfoV2";

    public override string URL
    {
        get
        {
            return URL_PROD;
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
/// <summary>
/// Each case has its own description string, so offline, forced and recommended texts are kept
/// separate.
/// </summary>
[Serializable]
public class Json_CheckVersion
{
    public bool isOffline;
    public string offlineDescription;
    public string forcedUpdateDescription;
    public string recommendedUpdateDescription;
    public bool recommendedUpdate;
    public bool forcedUpdate;
    public string downloadLink;
}
