/*
 * Builds an order for one product and user through its own vendor path, as a POST that does not
 * wait for return data and reuses the shared order reply type.
 */
using UnityEngine;
//VIVO

public class Http_buildOrder_vivo : HttpOperate<Json_buildOrder_other>
{
    public string userId;
    public string productId;


    #region implemented abstract members of HttpOperate

    public override string URL
    {
        get
        {
            return "order/vivo/buildOrderInfo";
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
