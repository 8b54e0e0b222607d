/*
 * Holds the current user and study plan, and runs login as a chain of server requests: the
 * profile, then unread announcements, then weekly history. Each success handler sends the next
 * request, and the last one sends the end-of-login log and calls the success callback. Errors on
 * those three requests go to OnLoginFail, which shows a box whose right button leads to
 * LogOutReset. After the profile loads, a running-duration log id is requested, and Update tries
 * to send a running-duration log every sendLogInterval seconds. Practice progress from the
 * playground manager is copied into both the user and the plan.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class UserManager : MiraElement {
    public Sprite[] avatarFrameSprites;
    public MiraUser me;                                  //当前User
    public MiraStudyPlan plan;                              //当前plan
    private Action loginCompleteCallback;               //登录成功后的回调方法
    private Action loginFailCallback;                   //登录失败后的回调方法
    /// <summary>
    /// Replaced by the id returned for the start-of-login log; SendLoginEndLog sends that id back.
    /// </summary>
    private string loginLogId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";    //登录的记录id

    /// <summary>
    /// Seconds since the last running-duration log attempt or timer reset.
    /// </summary>
    private float sendLogTimer;                         //登录后到退出游戏前的时间间隔
    private float sendLogInterval = 120f;               //记录间隔
    private void Awake() {
        me = new MiraUser();
        plan = new MiraStudyPlan();
        // Subscribed here and removed in OnDestroy, so practice progress reaches me and plan while
        // this object exists.
        app.playgroundManager.SendProgressEvent += OnPracticeProgressDataReturn;
    }
    private void OnDestroy() {
        app.playgroundManager.SendProgressEvent -= OnPracticeProgressDataReturn;
    }
    public void Login(string token, Action loginCompleteCallback, Action loginFailCallback) {
        // Each login gets a new MiraUser, so profile, announcement and history data from an
        // earlier session are not kept.
        me = new MiraUser();
        me.zenvaRelToken = token;
        this.loginCompleteCallback = loginCompleteCallback;
        this.loginFailCallback = loginFailCallback;
        // The start log and the profile request are both sent from here; neither waits for the
        // other's reply.
        SendLoginStartLog();
        LoadUserProfile(token);
    }
    public void LogOutReset() {
        PlayerPrefs.SetString("loginType", string.Empty);
        PlayerPrefs.SetString("zenvaRelToken", string.Empty);
        this.loginCompleteCallback = null;
        app.playgroundManager.ResetData();
        app.guideManager.Reset();
        app.canvasManager.SwitchPanel(MiraPanel.LoginPanel);
        plan.needRefresh = true;
        // With me null, the running-duration log and progress updates skip the user until the next
        // Login.
        me = null;
    }
    public event HttpOperate<Json_ListOneStudyPlanbyNameAndUserId>.onDataRecieved OnLoadPlan;
    public void LoadPlan() {
        Http_ListOneStudyPlanbyNameAndUserId httpBuilder = new Http_ListOneStudyPlanbyNameAndUserId();
        httpBuilder.name = GlobalData.StudyPlanName;
        httpBuilder.userId = app.userManager.me.id;
        // If nothing subscribes to OnLoadPlan, the request is sent with no receive handler set.
        if (OnLoadPlan != null) {
            httpBuilder.SetRecieveHandle(OnLoadPlan);
        }
        app.server.TransferData<Http_ListOneStudyPlanbyNameAndUserId, Json_ListOneStudyPlanbyNameAndUserId>(httpBuilder);
    }
    private void Update() {
        sendLogTimer += Time.deltaTime;
        // At 60 fps a 120-second interval is about 7200 frames; the timer resets after every
        // attempt, even when SendRunningDurationLog returns early.
        if (sendLogTimer >= sendLogInterval) {
            SendRunningDurationLog();
            ResetSendLogTimer();
        }
    }
    public void ResetSendLogTimer() {
        sendLogTimer = 0;
    }

    #region AvatarFrame
    public Sprite GetAvatarFrameByOrder(int order) {
        // An empty array gives null, and an order past the end falls back to the first frame; for
        // example, order 5 with 3 sprites returns index 0.
        if (avatarFrameSprites.Length <= 0) {
            return null;
        }
        if (order >= avatarFrameSprites.Length) {
            return avatarFrameSprites[0];
        }
        return avatarFrameSprites[order];
    }
    #endregion
    private void OnPracticeProgressDataReturn(Json_progress data) {
        if (me != null) {
            me.SetData(data);
        }
        if (plan != null) {
            plan.SetData(data);
        }
    }
    public void SetUserNavigationProgress(string navigationProgress) {
        // For visitor logins, navigation progress is stored neither in me nor on the server.
        if (PlayerPrefs.GetString("loginType").Equals("visitor")) {
            return;
        }
        me.AddNavigationProgressToList(navigationProgress);
        Http_setUserNavigationProgressArray httpBuilder = new Http_setUserNavigationProgressArray();
        httpBuilder.userId = me.id;
        httpBuilder.navigationProgress = navigationProgress.ToString();
        app.server.TransferData<Http_setUserNavigationProgressArray, Json_setUserNavigationProgressArray>(httpBuilder);
    }
    private void LoadUserProfile(string zenvaRelToken) {
        Http_profile httpBuilder = new Http_profile();
        httpBuilder.token = zenvaRelToken;
        httpBuilder.instrumentName = GlobalData.CurrInstrument.ToString();
        httpBuilder.SetRecieveHandle(OnLoadUserProfile);
        httpBuilder.SetHttpErrorHandle(OnLoginFail);
        app.server.TransferData<Http_profile, Json_UserProfile>(httpBuilder);
        Debug.Log("用户信息请求");
    }
    protected void OnLoadUserProfile(Json_UserProfile data) {
        // An empty _id is handled as a failed login through OnLoginFail, the same as a request
        // error.
        if (!string.IsNullOrEmpty(data._id)) {
            app.userManager.me.SetData(data);
            // The reply to this request is passed to me.SetData and resets the duration timer; the
            // login chain goes on without waiting for it.
            CreateLogIdForRunningDuration();
            app.resourceManager.LoadAvatar(data.avatar);

            Debug.Log("当前用户信息（表现未读取）");
            LoadAllUnreadAnnouncements();
        } else {
            OnLoginFail("用户信息获取失败");
        }
    }
    private void LoadAllUnreadAnnouncements() {
        Http_listAllUnreadAnnouncementsByUserId httpBuilder = new Http_listAllUnreadAnnouncementsByUserId();
        httpBuilder.userId = app.userManager.me.id;
        httpBuilder.instrumentName = GlobalData.CurrInstrument.ToString();
        httpBuilder.SetRecieveHandle(OnLoadAllUnreadAnnouncements);
        httpBuilder.SetHttpErrorHandle(OnLoginFail);
        ServerInterface.Instance.TransferData<Http_listAllUnreadAnnouncementsByUserId, Json_listAllUnreadAnnouncementsByUserId>(httpBuilder);
    }
    private void OnLoadAllUnreadAnnouncements(Json_listAllUnreadAnnouncementsByUserId data) {
        app.userManager.me.SetData(data);

        Debug.Log("当前用户未读系统邮件信息");
        LoadWeeklyHistory();
    }
    private void LoadWeeklyHistory() {
        Http_listWeeklyHistoryByUserId httpBuilder = new Http_listWeeklyHistoryByUserId();
        httpBuilder.userId = app.userManager.me.id;
        httpBuilder.year = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        httpBuilder.week = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        httpBuilder.SetRecieveHandle(OnLoadWeeklyHistory);
        httpBuilder.SetHttpErrorHandle(OnLoginFail);
        ServerInterface.Instance.TransferData<Http_listWeeklyHistoryByUserId, Json_listWeeklyHistoryByUserId>(httpBuilder);
    }
    private void OnLoadWeeklyHistory(Json_listWeeklyHistoryByUserId data) {
        app.userManager.me.SetData(data);
        // Login counts as complete only after the profile, announcement and history requests have
        // all succeeded.
        SendLoginEndLog();
        if (this.loginCompleteCallback != null) {
            this.loginCompleteCallback();
        }
    }
    #region OnFail
    protected void OnLoginFail(string eMsg) {
        // The right button goes to LogOutReset, and the fail callback is called after the box has
        // been set up.
        MessageBox.Instance.Show(true).Set("登录失败", "重新登录", MessageBoxPanel.Style.Blue)
            .SetRightButtonAction(app.userManager.LogOutReset);
        if (this.loginFailCallback != null) {
            this.loginFailCallback();
        }
    }
    #endregion
    #region Log
    private void SendLoginStartLog() {
        Http_log_userLoginLoadingDuration httpBuilder = new Http_log_userLoginLoadingDuration();
        httpBuilder.logId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        httpBuilder.userId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        httpBuilder.SetRecieveHandle(OnGetLoginLogId);

        app.server.TransferData<Http_log_userLoginLoadingDuration, Json_log_userLoginLoadingDuration>(httpBuilder);
        Debug.Log("发送开始登录log");
    }
    private void OnGetLoginLogId(Json_log_userLoginLoadingDuration data) {
        // Kept for SendLoginEndLog; if the login chain ends before this reply arrives, loginLogId
        // still holds its initial value.
        loginLogId = data.logId;
    }
    private void SendLoginEndLog() {
        if (!Http_Field.IsNullOrEmpty(loginLogId)) {
            Http_log_userLoginLoadingDuration httpBuilder = new Http_log_userLoginLoadingDuration();
            httpBuilder.logId = loginLogId;
            httpBuilder.userId = app.userManager.me.id;
            app.server.TransferData<Http_log_userLoginLoadingDuration, Json_log_userLoginLoadingDuration>(httpBuilder);
            Debug.Log("发送结束登录log");
        }
    }
    private void CreateLogIdForRunningDuration() {
        Http_log_appRunningDuration httpBuilder = new Http_log_appRunningDuration();
        httpBuilder.userId = app.userManager.me.id;
        httpBuilder.logId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        httpBuilder.SetRecieveHandle(OnGetUserLogIdForRunningDuration);
        app.server.TransferData<Http_log_appRunningDuration, Json_log_appRunningDuration>(httpBuilder);
    }
    private void OnGetUserLogIdForRunningDuration(Json_log_appRunningDuration data) {
        app.userManager.me.SetData(data);
        // Counting starts again once the log id reply arrives, so the first periodic log comes a
        // full interval later.
        app.userManager.ResetSendLogTimer();
    }

    private void SendRunningDurationLog() {
        // Returns early when logged out, or when me.logId fails the IsNullOrEmpty check.
        if (me == null || Http_Field.IsNullOrEmpty(me.logId)) {
            return;
        }
        Debug.Log("用户日志(end)发送");
        Http_log_appRunningDuration httpBuilder = new Http_log_appRunningDuration();
        httpBuilder.userId = me.id;
        httpBuilder.logId = me.logId;
        app.server.TransferData<Http_log_appRunningDuration, Json_log_appRunningDuration>(httpBuilder);
    }
    #endregion
}
