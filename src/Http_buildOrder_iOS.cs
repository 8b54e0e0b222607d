/*
 * Records an in-app purchase as a POST for a user, optionally with the raw receipt, without
 * waiting for return data. The reply carries a pickCoin value as a string.
 */
using System;
using UnityEngine;


[Serializable]
public class Json_FromIAPPurchase
{
    public string pickCoin;
}

public class Http_AddTransactionFromIAPPurchase : HttpOperate<Json_FromIAPPurchase>
{
    public string receiptData;   //可选 原始票据数据,如果API端无法找到相应的交易数据,会要求客户端发送本字段
    public string userId;


    #region implemented abstract members of HttpOperate

    public override string URL
    {
        get
        {
            return "transaction/addTransactionFromIAPPurchase";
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
