/*
 * Describes a non-waiting, non-log GET call to staticFile/createOneLog; its reply type NullData_K
 * holds a single lodId string.
 */
using System;
using UnityEngine;

public class Http_GetEnK : HttpOperate<NullData_K>
{
    public Http_GetEnK() { }
    public override bool isPost
    {
        get
        {
            return false;
        }
    }
    public override bool isLogAPI
    {
        get
        {
            return false;
        }
    }
    public override bool needToWaitReturnData
    {
        get
        {
            return false;
        }
    }
    public override string URL
    {
        get
        {
            return "staticFile/createOneLog";
        }
    }
}
[System.Serializable]
public class NullData_K
{
    public string lodId;
}
