/*
 * Declares a POST log event for entering the pick-coin 198 package page. The caller sets userId
 * and the response carries a logId. The request overrides isLogAPI to true and
 * needToWaitReturnData to false; how those flags are acted on is decided in HttpOperate.
 */
using System;
using LitJson;

/// <summary>
/// @description 进入捡金币精品2.0界面
/// @api enterPickCoin198PackagePage
/// @param userId
/// @return logId
/// </summary>
public class Http_log_enterPickCoin198PackagePage : HttpOperate<Json_log_enterPickCoin198PackagePage>
{
	public string userId;
	
	public Http_log_enterPickCoin198PackagePage () : base ()
	{
	}
	
	public override string URL 
	{
		get 
		{
			return "event/enterPickCoin198PackagePage";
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
public class Json_log_enterPickCoin198PackagePage
{
	//logId
	public string logId;
}
