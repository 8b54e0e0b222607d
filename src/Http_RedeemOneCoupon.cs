/*
 * A POST that redeems a coupon code for a user and waits for its reply. The reply carries an error
 * message plus two asset info objects, old and current.
 */
using System;
using UnityEngine;
/// <summary>
/// 兑换券的
/// </summary>
public class Http_RedeemOneCoupon : HttpOperate<Json_RedeemOneCoupon>
{
    public string userId;
    public string code;

    public override string URL
    {
        get { return "coupon/redeem"; }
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
}

[Serializable]
public class Json_RedeemOneCoupon
{
    public string errMsg;
    public Json_UserAssetsInfo oldUserAssetsInfo;
    public Json_UserAssetsInfo userAssetsInfo;
}
