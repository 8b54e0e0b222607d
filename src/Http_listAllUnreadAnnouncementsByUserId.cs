/*
 * A waiting GET for a user's unread announcements, given a user id and instrument name. Its reply
 * wraps an array of announcements, each with id, payload, title, read flag, mail type and reward
 * type as strings.
 */
using System;
using UnityEngine;


public class Http_listAllUnreadAnnouncementsByUserId: HttpOperate<Json_listAllUnreadAnnouncementsByUserId> {

    public string userId;
    public string instrumentName;

    public override string URL {
        get {
            return "mail/listAllUnreadAnnouncementsByUserId";
        }
    }

    public override bool isPost {
        get {
            return false;
        }
    }
    public override bool needToWaitReturnData {
        get {
            return true;
        }
    }
}


[Serializable]
public class Json_announcement {
    public string _id;
    public string payload;
    public string title;
    public string isRead;
    public string mailType;
    public string rewardType;


}
