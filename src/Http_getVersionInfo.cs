/*
 * Declares a GET request for server version information; the response deserializes into
 * Json_getVersionInfo. That holds the current app version, a download link and an array of version
 * and description pairs. Its URL is absolute, unlike the relative paths of the other requests
 * here, and needToWaitReturnData is false.
 */
using System;
using LitJson;

/// <summary>
/// @description 获取服务端版本信息
/// return Json_getVersionInfo
/// </summary>
public class Http_getVersionInfo : HttpOperate<Json_getVersionInfo>
{
	public Http_getVersionInfo () : base ()
	{
	}
	
	public override string URL 
	{
		get 
		{
			return "https://api.versionhost.example/versionServer/getVersionInfo";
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
            return false;
        }
    }
}

[Serializable]
public class Json_getVersionInfo
{
	//currentAppVersion
	public string currentAppVersion;
	//downloadLink
	public string downloadLink;
	//offlineAppVersion
	public Json_offlineAppVersion[] offlineAppVersion;
}

[Serializable]
public class Json_offlineAppVersion
{
	//version
	public string version;
	//description
	public string description;
}
