/*
 * Declares a POST log event recording one finished purchase made through the 198 package page.
 * Besides userId it carries a target string. Like the other event/ requests, it sets isLogAPI to
 * true and needToWaitReturnData to false, and it reads back a logId.
 */
using System;
using LitJson;

/// <summary>
/// @description 完成1次精品2.0付款
/// @api finishOnePurchaseVia198PackagePage
/// @param userId
/// @param target
/// @return logId
/// </summary>
public class Http_log_finishOnePurchaseVia198PackagePage : HttpOperate<Json_log_finishOnePurchaseVia198PackagePage>
{
	public string userId;
	public string target;
	
	public Http_log_finishOnePurchaseVia198PackagePage () : base ()
	{
	}
	
	public override string URL 
	{
		get 
		{
			return "event/finishOnePurchaseVia198PackagePage";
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
public class Json_log_finishOnePurchaseVia198PackagePage
{
	//logId
	public string logId;
}
