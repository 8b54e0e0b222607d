/*
 * Declares a GET request to user/setUserPaidStatus with userId and paid strings. Unlike the
 * neighbouring requests it sets needToWaitReturnData to true. The response echoes a paid string.
 */
using System;
using LitJson;

/// <summary>
/// @description 设置付费状态
/// @param userId
/// @param paid
/// @return
/// </summary>
public class Http_setUserPaidStatus : HttpOperate<Json_setUserPaidStatus>
{
	public string userId;
	public string paid;
	
	public Http_setUserPaidStatus () : base ()
	{
	}
	
	public override string URL 
	{
		get 
		{
			return "user/setUserPaidStatus";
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
public class Json_setUserPaidStatus
{
	//paid
	public string paid;
}
