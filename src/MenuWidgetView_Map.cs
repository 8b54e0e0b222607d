/*
 * Runs the bottom menu bar on the map. The bar slides between one full height below its resting
 * point and zero, and it wires six buttons to click sounds and panel changes. It also keeps three
 * red dots for mail, attendance and daily quests. Init sets the attendance dot from the user's
 * weekly history at once, while mail and quests are requested from the server. The mail reply only
 * updates user data, and Update polls that data every frame to drive the mail dot; the daily quest
 * reply sets its dot directly.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Globalization;

public class MenuWidgetView_Map : WidgetViewBase {

    RectTransform bgRect;

    Button button_cd;
    Button button_tuner;
    Button button_setting;
    Button button_dailyAttendance;
    Button button_dailyQuest;
    Button button_announcement;
    [SerializeField]
    GameObject attendanceRedDot;
    [SerializeField]
    GameObject dailyQuestRedDot;
    [SerializeField]
    GameObject mailRedDot;

    Vector2 HideAnchorPos;
    Vector2 ShowAnchorPos;
    float duration = 0.3f;

    Tweener tweener;

    protected override void Init()
    {
        // The hidden offset uses the rect height as it is at Init time, moving the bar down by
        // exactly its own height.
        HideAnchorPos = new Vector2(0, -rtf.rect.height);
        ShowAnchorPos = Vector2.zero;

        InitButton();

        CheckHasNewHint();

        // Hidden positioning comes after the hint requests are sent, so the bar starts out of view
        // whatever the replies do.
        rtf.anchoredPosition = this.HideAnchorPos;
    }

    public override void Show()
    {
        // Killing a running tween lets Show or Hide reverse an animation midway, starting from the
        // current position.
        if (this.tweener != null)
        {
            this.tweener.Kill();
            this.tweener = null;
        }
        this.tweener = rtf.DOAnchorPos(ShowAnchorPos, duration);
    }

    public override void Hide()
    {
        if (this.tweener != null)
        {
            this.tweener.Kill();
            this.tweener = null;
        }
        this.tweener = rtf.DOAnchorPos(HideAnchorPos, duration);
    }

    public override void UpdateView()
    {        
    }

    void InitButton()
    {
        button_cd = this.transform.Find("CD").GetComponent<Button>();
        button_tuner = this.transform.Find("TunerButton").GetComponent<Button>();
        button_setting = this.transform.Find("SettingButton").GetComponent<Button>();
        button_dailyAttendance = this.transform.Find("AttendanceButton").GetComponent<Button>();
        button_dailyQuest = this.transform.Find("DailyQuestButton").GetComponent<Button>();
        button_announcement = this.transform.Find("MailButton").GetComponent<Button>();

        button_cd.onClick.AddListener(OnCDClick);
        button_tuner.onClick.AddListener(OnTunerButtonClick);
        button_setting.onClick.AddListener(OnSettingButtonClick);
        button_dailyAttendance.onClick.AddListener(OnAttendanceButtonClick);
        button_dailyQuest.onClick.AddListener(OnDailyQuestButtonClick);
        button_announcement.onClick.AddListener(OnMailButtonClick);
    }

    public void CheckHasNewHint()
    {
        CheckMail();
        CheckAttendance();
        CheckDailyQuests();
    }

    public void CheckMail()
    {
        LoadAllUnreadAnnouncements();
    }

    public void LoadAllUnreadAnnouncements()
    {
        Http_listAllUnreadAnnouncementsByUserId op = new Http_listAllUnreadAnnouncementsByUserId();
        op.userId = app.userManager.me.id;
        op.instrumentName = GlobalData.CurrInstrument.ToString();
        op.SetRecieveHandle(OnLoadAllUnreadAnnouncements);
        ServerInterface.Instance.TransferData<Http_listAllUnreadAnnouncementsByUserId, Json_listAllUnreadAnnouncementsByUserId>(op);
    }

    void OnLoadAllUnreadAnnouncements(Json_listAllUnreadAnnouncementsByUserId data) {
        app.userManager.me.SetData(data);
    }

    void Update() {
        // The mail dot shows while any announcement in the user's list has isRead false; FindIndex
        // returns -1 when none does.
        int i = Array.FindIndex(app.userManager.me.allUnreadAnnouncements.announcements, (p) => !p.isRead);
        mailRedDot.SetActive(i >= 0);
    }

    public void CheckAttendance()
    {
        // dayOfWeek is treated as 1-based, so a value of 1 reads dailyHistorys[0]; the dot is lit
        // when that day is not yet attended.
        attendanceRedDot.SetActive(!app.userManager.me.weeklyHistory.dailyHistorys[app.userManager.me.weeklyHistory.dayOfWeek - 1].isAttended);
    }

    public void CheckDailyQuests()
    {
        var op = new Http_listCurrentDailyQuestsByUserId();
        op.userId = app.userManager.me.id;
        // The flag is sent as the string "true".
        op.shouldAssignNewDailyQuest = "true";
        op.instrumentName = GlobalData.CurrInstrument.ToString();
        op.SetRecieveHandle(OnGetDailyQuests);
        ServerInterface.Instance.TransferData<Http_listCurrentDailyQuestsByUserId, Json_listCurrentDailyQuestsByUserId>(op);
    }

    void OnGetDailyQuests(Json_listCurrentDailyQuestsByUserId data) {
		if (dailyQuestRedDot != null) {
			// Clearing the dot first means a reply with no claimable quest turns off a dot lit by
			// an earlier reply.
			dailyQuestRedDot.SetActive (false);
		}
        if (data.currentDailyQuests.Length > 0)
        {
            for (int i = 0; i < data.currentDailyQuests.Length; i++)
            {
                // A quest counts as claimable when its completed field, once trimmed, is "false"
                // and its current progress reaches the target, for example "3" against "3".
                // Invariant culture makes "2.5" parse the same under any device locale, and the
                // loop stops at the first match.
                if (data.currentDailyQuests[i].completed.Trim().Equals("false") && float.Parse(data.currentDailyQuests[i].currentProgress, CultureInfo.InvariantCulture) >= float.Parse(data.currentDailyQuests[i].targetProgress, CultureInfo.InvariantCulture))
                {
                    dailyQuestRedDot.SetActive(true);
                    break;
                }
            }
        }
    }

    void OnAttendanceButtonClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        app.canvasManager.PushPanel(MiraPanel.DailyAttendancePanel);
        // The attendance and quest dots are cleared on click, while the mail dot is left to
        // Update.
        attendanceRedDot.SetActive(false);
    }

    void OnMailButtonClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        app.canvasManager.PushPanel(MiraPanel.AnnouncementPanel);
    }

    void OnDailyQuestButtonClick() {
        app.audioManager.PlaySFXOnClickFunItem();
        app.canvasManager.PushPanel(MiraPanel.DailyQuestPanel);
        dailyQuestRedDot.SetActive(false);
    }

    void OnTunerButtonClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        app.canvasManager.SwitchPanel(MiraPanel.TunerPanel);
    }

    void OnSettingButtonClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        app.canvasManager.SwitchPanel(MiraPanel.SettingPanel);
    }

    void OnCDClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        app.canvasManager.SwitchPanel(MiraPanel.TopPanel);
    }
}
