/*
 * Declares a POST log event for entering the pick-coin purchase page. It has the same shape as the
 * other event/ requests: the caller sets userId, isLogAPI is true, needToWaitReturnData is false,
 * and the response carries only a logId.
 */
using System;
using LitJson;

/// <summary>
/// @description 进入捡金币精品购买界面
/// @api enterPickCoinPurchasePage
/// @param userId
/// @return logId
/// </summary>
public class Http_log_enterPickCoinPurchasePage : HttpOperate<Json_log_enterPickCoinPurchasePage>
{
	public string userId;
	
	public Http_log_enterPickCoinPurchasePage () : base ()
	{
	}
	
	public override string URL 
	{
		get 
		{
			return "event/enterPickCoinPurchasePage";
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
public class Json_log_enterPickCoinPurchasePage
{
	//logId
	public string logId;
}
