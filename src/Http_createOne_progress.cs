/*
 * Sets up a POST to progress/createOne whose twelve string fields hold user, target, score, plan
 * and course values, and declares Json_progress and Json_NewLevelInfo, the shapes it is typed to
 * return.
 */
using System;
using UnityEngine;

public class Http_createOne_progress: HttpOperate<Json_progress> {

    public string userId;
    public string targetType;
    public string targetId;
    public string pitch;
    public string rhythm;
    public string progress;
    public string score;
    public string studyPlanName;
    public string musicCell;
    /// <summary>
    /// Even yes/no values such as isFromChallenge are strings here, like every other field in the
    /// request.
    /// </summary>
    public string isFromChallenge;
    public string instrumentName;
    public string courseId;

    public override string URL {
        get {
            return "progress/createOne";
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


[Serializable]
public class Json_progress {
    public string targetType;
    /// <summary>
    /// Flags and the percentage are strings, so they need parsing before use as a bool or a number.
    /// </summary>
    public string isFirstTimePassingThisPractice;
    public string practiceScoreBetterThanOtherUsersPercentage;
    public string musicCellChange;
    public Json_NewLevelInfo newLevelInfo;
    public string isReachedNewLevel;
    public Json_courses[] enabledCourses;
    public string isJustPassedOneStudyPlanDay;
}

[Serializable]
public class Json_NewLevelInfo {
    public string _id;
    public string name;
    public string description;
    public int weight;
    public Json_courses[] courses;
    public string chineseName;
}
