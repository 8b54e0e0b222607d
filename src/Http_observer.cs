/*
 * Adds a transaction for a user under a campaign name, as a POST that does not wait for return
 * data. The reply type is empty.
 */
using UnityEngine;
using System;

public class Http_AddTransactionByCampaign : HttpOperate<Json_AddTransactionByCampaign>
{
    public string userId;
    public string campaignName;

    public override string URL
    {
        get { return "transaction/addTransactionByCampaign"; }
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
}
[Serializable]
public class Json_AddTransactionByCampaign
{
}
