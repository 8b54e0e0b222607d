/*
 * An iOS order POST whose URL is an empty string and which shares the vendor order reply type.
 * Unlike its siblings, it leaves needToWaitReturnData to HttpOperate.
 */
using UnityEngine;

public class Http_buildOrder_IOS : HttpOperate<Json_buildOrder_other>
{
    public string userId;
    public string productId;


    #region implemented abstract members of HttpOperate

    public override string URL
    {
        get
        {
            return string.Empty;
        }
    }
    public override bool isPost
    {
        get
        {
            return true;
        }
    }

    #endregion

}
