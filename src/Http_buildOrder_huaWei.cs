/*
 * Builds a vendor order as a non-waiting POST and defines the reply shared by the vendor and iOS
 * order requests. That reply is an order id plus the new order's product id, price, name,
 * description, platform and short product id.
 */
using System;
using UnityEngine;
//华为

public class Http_buildOrder_huaWei : HttpOperate<Json_buildOrder_other>
{
    public string userId;
    public string productId;


    #region implemented abstract members of HttpOperate

    public override string URL
    {
        get
        {
            return "order/huawei/buildOrderInfo";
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
public class Json_buildOrder_other
{
    public string orderId;
    public Json_orderInfo_other newOrder;
}

[Serializable]
public class Json_orderInfo_other
{
    public string productId;
    public string price;
    public string productName;
    public string productDescribe;
    public string platform;
    public string shortProductId;
}
