/*
 * A non-waiting POST that builds a WeChat Pay order for a user and product. Unlike the Alipay
 * reply, orderInfo here is an object holding app id, partner id, prepay id, package, nonce,
 * timestamp and signature strings.
 */
using System;
using UnityEngine;

//微信

public class Http_buildOrderInfo_weiXin : HttpOperate<Json_buildOrderInfo_weiXin>
{
    public string userId;
    public string productId;
	

    #region implemented abstract members of HttpOperate

    public override string URL
    {
        get
        {
            return "order/wechat/buildOrderInfo";
        }
    }
    public override bool isPost
    {
        get{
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

    #endregion

}
[Serializable]
public class Json_buildOrderInfo_weiXin
{
 
    public Json_orderInfo_weiXin orderInfo;
    public string orderId;
}

[Serializable]
public class Json_orderInfo_weiXin
{
    public string appid;
    public string partnerid;
    public string prepayid;
    public string package;
    public string noncestr;
    public string timestamp;
    public string sign;
}
