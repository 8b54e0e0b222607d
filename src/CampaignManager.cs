/*
 * Decides when two one-off campaign rewards apply and grants them: a share promotion that adds
 * pick coins, and a survey that opens a questionnaire. Each check tests a playground position
 * through IsMatch plus a flag. Granting sets that flag locally first and then reports it to the
 * server, so later checks fail.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CampaignManager : MiraElement {

    /// <summary>
    /// Kept only on this component; nothing here reads it back from the user or the server.
    /// </summary>
    public bool _is20180501campignShared = false;
    public int _20180501_SharePromote_pickCoinAmount = 10;
    public int _20180501_Survey_pickCoinAmount = 20;

    public bool IsMeet_20180501SharePromote() {
        CourseState courseState = app.playgroundManager.GetCourseState();
        PracticeState practiceState = courseState.GetLessonState(courseState.latestLessonIdx) as PracticeState;

        return app.playgroundManager.IsMatch("GuitarStudyMap", 0, 1) && !_is20180501campignShared;
    }

    public void Redeem_20180501SharePromote() {
        _is20180501campignShared = true;
        // Coins are added to the local user at once; the server request follows and its result is
        // not checked here.
        app.userManager.me.pickCoin += _20180501_SharePromote_pickCoinAmount;

        Http_AddTransactionByCampaign http = new Http_AddTransactionByCampaign();
        http.userId = app.userManager.me.id;
        http.campaignName = "20180501SharePromotion";
        app.server.TransferData<Http_AddTransactionByCampaign, Json_AddTransactionByCampaign>(http);
    }

    public bool IsMeet_20180501Survey() {
        MiraUser me = app.userManager.me;

        return 
            app.playgroundManager.IsMatch("GuitarStudyMap", 1, 2)&&
            !me.is20180501Survey;
    }

    public void Check_20180501Survey() {
        if (!IsMeet_20180501Survey()) {
            return;
        }

        // Needs an object tagged Canvas in the scene; the questionnaire is parented under it.
        Transform canvas = GameObject.FindGameObjectWithTag("Canvas").transform;
        GameObject prefab = MiraResLoader.LoadOneObject_Base("Prefabs/UI/Course/Questionnaire") as GameObject;
        RectTransform rect = Instantiate(prefab, canvas).GetComponent<RectTransform>();

        rect.GetComponent<RectTransform>().localScale = Vector3.one;
        rect.GetComponent<RectTransform>().localPosition = Vector3.one;

        // Marked before the server call, so IsMeet_20180501Survey turns false at once and a second
        // call opens no second questionnaire.
        app.userManager.me.is20180501Survey = true;
        Http_AddOneFlagToUser http = new Http_AddOneFlagToUser();
        http.userId = app.userManager.me.id;
        http.flagType = "20180501Survey";
        http.payload = "true";
        app.server.TransferData<Http_AddOneFlagToUser, Json_AddOneFlagToUser>(http);
    }
}
