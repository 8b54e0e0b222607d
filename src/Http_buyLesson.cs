//购买体系课
using System;
using UnityEngine;

/// <summary>
/// A POST that buys one practice for a user and waits for its reply, whose only field is the user's
/// asset info.
/// </summary>
public class Http_purchaseOnePractice : HttpOperate<Json_purchaseOnePractice>
{
    public string userId;
    public string practiceId;

    #region implemented abstract members of HttpOperate

    public override string URL
    {
        get
        {
            return "practice/purchaseOne";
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
            return true;
        }
    }

    #endregion

}


/// <summary>
/// The reply reuses Json_UserAssetsInfo, as coupon redemption and order status do.
/// </summary>
[Serializable]
public class Json_purchaseOnePractice
{
    public Json_UserAssetsInfo userAssetsInfo;
}
