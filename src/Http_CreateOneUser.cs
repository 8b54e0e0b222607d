/*
 * Three user-account POST requests: adding a flag to a user, creating a phone user, and checking
 * an SMS code. Each pairs an endpoint path with a reply type, and none waits for return data.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

//创建user
public class Http_AddOneFlagToUser : HttpOperate<Json_AddOneFlagToUser>
{
    public string userId;
    public string flagType;

    public string payload;

    public override string URL
    {
        get { return "user/addFlagToUser"; }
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


/// <summary>
/// Empty reply class, so this request declares no response fields to read.
/// </summary>
[Serializable]
public class Json_AddOneFlagToUser
{
}

public class Http_CreatePhoneUser : HttpOperate<Json_CreatePhoneUser>
{
    public string areaCode;
    public string phone;

    public override string URL
    {
        get { return "user/createPhoneUser"; }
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
public class Json_CreatePhoneUser
{
}

public class Http_checkSMSCode : HttpOperate<Json_checkSMSCode>
{
    public string areaCode;
    public string phone;
    /// <summary>
    /// Carries the same areaCode and phone pair as the phone-user request, plus the code itself.
    /// </summary>
    public string smsCode;

    public override string URL
    {
        get { return "user/checkSMSCode"; }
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
public class Json_checkSMSCode
{
    /// <summary>
    /// token is the only reply field among these three requests.
    /// </summary>
    public string token;
}
