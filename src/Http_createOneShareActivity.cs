/*
 * Records a share of a target to a destination for a user, as a POST that does not wait for return
 * data. Its reply type has no fields.
 */
using System;
using UnityEngine;

//创建分享行为 apiCreateOneShareActivity

public class Http_createOneShareActivity : HttpOperate<Json_createOneShareActivity>
{
    public string userId;
    public string targetId;
    public string targetDestination;

    #region implemented abstract members of HttpOperate

    public override string URL
    {
        get
        {
            return "shareActivity/createOneShareActivity";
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
public class Json_createOneShareActivity
{
  
}
