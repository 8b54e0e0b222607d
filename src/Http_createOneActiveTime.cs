/*
 * Describes one request as an HttpOperate subclass: a POST to the relative path
 * activeTime/createOneActiveTime, typed to Json_createOneActiveTime, with needToWaitReturnData
 * false.
 */
using UnityEngine;

public class Http_createOneActiveTime: HttpOperate<Json_createOneActiveTime> {    
    public string userId;
    public string targetId;
    public string started;
    public string duration;
    public string instrumentName;
    public override string URL {
        get {
            return "activeTime/createOneActiveTime";
        }
    }

    public override bool isPost {
        get {
            return true;
        }
    }
    public override bool needToWaitReturnData {
        get {
            return false;
        }
    }
}
