/*
 * Typed to Json_leaderboardOfOnePractice, this POST to practice/leaderboardOfOnePractice holds the
 * user, the practice and a location given as latitude and longitude strings.
 */
using UnityEngine;

public class Http_leaderboardOfOnePractice: HttpOperate<Json_leaderboardOfOnePractice> {

    public string userId;
    public string practiceId;
    public string latitude;
    public string longitude;
    public string instrumentName;

    public override string URL {
        get {
            return "practice/leaderboardOfOnePractice";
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
