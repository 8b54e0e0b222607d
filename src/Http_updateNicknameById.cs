/*
 * Sets up a POST to user/updateNicknameById that holds the nickname with userId and
 * instrumentName, typed to Json_updateNicknameById, with needToWaitReturnData true.
 */
using UnityEngine;



public class Http_updateNicknameById: HttpOperate<Json_updateNicknameById> {


    public string userId;
    public string nickname;
    public string instrumentName;

    public override string URL {
        get {
            return "user/updateNicknameById";
        }
    }

    public override bool isPost {
        get {
            return true;
        }
    }
     
    public override bool needToWaitReturnData {
        get {
            return true;
        }
    }
}
