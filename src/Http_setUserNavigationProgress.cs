/*
 * Declares a POST request to user/setUserNavigationProgress carrying userId and navigationProgress
 * as strings. Its response class has no fields, so nothing is read back from the reply, and
 * needToWaitReturnData is false.
 */
using System;
using LitJson;

/// <summary>
/// @description 更新用户引导进度 
/// @param userId
/// @param navigationProgress
/// @return
/// </summary>
public class Http_setUserNavigationProgress : HttpOperate<Json_setUserNavigationProgress>
{
	public string userId;
	public string navigationProgress;
	
	public Http_setUserNavigationProgress () : base ()
	{
	}
	
	public override string URL 
	{
		get 
		{
			return "user/setUserNavigationProgress";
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
public class Json_setUserNavigationProgress
{
}
