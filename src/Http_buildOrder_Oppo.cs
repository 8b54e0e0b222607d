/*
 * Same shape as the other vendor order requests, differing only in endpoint path: a POST for
 * userId and productId that does not wait and reuses Json_buildOrder_other.
 */
using UnityEngine;
//OPPO

public class Http_buildOrder_oppo : HttpOperate<Json_buildOrder_other>
{
    public string userId;
    public string productId;


    #region implemented abstract members of HttpOperate

    public override string URL
    {
        get
        {
            return "order/oppo/buildOrderInfo";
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
