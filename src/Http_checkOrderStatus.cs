//充值

using UnityEngine;
using System;
using UnityEngine.UI;

///检查一个订单的状态
public class Http_checkOrderStatus : HttpOperate<Json_checkOrderStatus>
{
    public string userId;
    public string orderId;

    public override string URL
    {
        get { return "order/checkOrderStatus"; }
    }

    /// <summary>
    /// A GET that does not wait for return data; its reply pairs the order's status with the user's
    /// asset info.
    /// </summary>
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
public class Json_checkOrderStatus
{
    public Json_order order;
    public Json_UserAssetsInfo userAssetsInfo;

}

[Serializable]
public class Json_order
{
    /// <summary>
    /// The status arrives as a string, not an enum.
    /// </summary>
    public string orderStatus;
}
