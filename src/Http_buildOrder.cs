/*
 * A POST that builds an Alipay order for a user and product without waiting for return data. Its
 * reply holds the order info as one string, plus the order id.
 */
using System;
using UnityEngine;
//支付宝

public class Http_buildOrderInfo : HttpOperate<Json_buildOrderInfo>
{
    public string userId;
    public string productId;
    /// <summary>
    /// Starts as "Android" unless a caller assigns another value.
    /// </summary>
    public string systemOS = "Android";


    #region implemented abstract members of HttpOperate

    public override string URL
    {
        get
        {
            return "order/alipay/buildOrderInfo";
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

    #endregion

}
[Serializable]
public class Json_buildOrderInfo
{
    public string orderInfo;
    public string orderId;
}
