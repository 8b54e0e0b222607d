/*
 * Sets up user/myPerformance as a non-POST request typed to Json_myPerformance, with
 * needToWaitReturnData false; days is held as a string.
 */
using UnityEngine;

public class Http_myPerformance: HttpOperate<Json_myPerformance> {

    public string userId;
    public string days;
    public string instrumentName;
    public override string URL {
        get {
            return "user/myPerformance";
        }
    }

    public override bool isPost {
        get {
            return false;
        }
    }

    public override bool needToWaitReturnData {
        get {
            return false;
        }
    }
}
