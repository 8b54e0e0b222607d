/*
 * Declares an HTTP operation against the tuner page duration endpoint as a POST log call that does
 * not wait for returned data, with user, log and flag values as its public fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class Http_log_tunerPageDuration : HttpOperate<Json_log_tunerPageDuration> {
    public string userId;
    public string logId;
    public string flag;

    public Http_log_tunerPageDuration() : base() { }

    public override string URL {
        get {
            return "duration/tunerPageDuration";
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
    /// <summary>
    /// Paired with the false needToWaitReturnData above, this class marks a fire-and-forget logging
    /// request.
    /// </summary>
    public override bool isLogAPI {
        get {
            return true;
        }
    }
}
