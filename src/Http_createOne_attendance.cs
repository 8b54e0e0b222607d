/*
 * Creates an attendance record for a user at a given timestamp, as a POST that waits for its
 * reply. That reply carries the reward as a string.
 */
using System;
using UnityEngine;
//签单

public class Http_createOne_attendance : HttpOperate<Json_createOne_attendance>
{
    public string userId;
    public string targetTimestamp;   //签单的时间

    public override string URL
    {
        get
        {
            return "attendance/createOne";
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
}

[Serializable]
public class Json_createOne_attendance
{
    public string reward;
}
