/*
 * Runs the top menu bar: it slides the bar in and out with DOTween, sends its five buttons to
 * panel navigation, and drives three red-dot hints. Init, which the base Awake calls, works out
 * the two slide positions and starts the bar hidden, so Show and Hide need it to have run first.
 * The mail dot is checked again every frame against the user's announcement data, which a server
 * request fills in. The attendance dot reads the local weekly history, and the daily quest dot is
 * set from a server reply.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Networking;
using BestHTTP;
using RaldeTec.layout;
using System.Globalization;


public class MenuWidgetView_Top : WidgetViewBase
{
    [SerializeField]
    Button button_tuner;
    [SerializeField]
    Button button_setting;
    [SerializeField]
    Button button_dailyAttendance;
    [SerializeField]
    Button button_dailyQuest;
    [SerializeField]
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
        // Hidden means moved down by the bar's own height, e.g. a height of 120 gives (0, -120).
        HideAnchorPos = new Vector2(0, -this.rtf.rect.height);
        ShowAnchorPos = Vector2.zero;

        InitButton();
        CheckHasNewHint();

        // The bar starts hidden, so only Show brings it into view.
        this.rtf.anchoredPosition = HideAnchorPos;
    }

    public override void Show()
    {
        // The running tween is killed so a Show that interrupts a Hide doesn't fight it; the new
        // tween starts from the current position and always lasts the full duration.
        if (tweener != null)
        {
            tweener.Kill();
            tweener = null;
        }
        tweener = this.rtf.DOAnchorPos(ShowAnchorPos, duration);
    }

    public override void Hide()
    {
        if (tweener != null)
        {
            tweener.Kill();
            tweener = null;
        }
        tweener = this.rtf.DOAnchorPos(HideAnchorPos, duration);
    }

    public override void UpdateView()
    {

    }

    void InitButton()
    {
        button_tuner.onClick.AddListener(OnTunerButtonClick);
        button_setting.onClick.AddListener(OnSettingButtonClick);

        button_dailyAttendance.onClick.AddListener(OnAttendanceButtonClick);
        button_dailyQuest.onClick.AddListener(OnDailyQuestButtonClick);
        button_announcement.onClick.AddListener(OnMailButtonClick);
    }

    /// <summary>
    /// Mail and daily quests are asynchronous server requests, so their dots change later, while
    /// attendance is set at once from local data.
    /// </summary>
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
        Http_listAllUnreadAnnouncementsByUserId http_listAllUnreadAnnouncementsByUserId = new Http_listAllUnreadAnnouncementsByUserId();
        http_listAllUnreadAnnouncementsByUserId.userId = app.userManager.me.id;
        http_listAllUnreadAnnouncementsByUserId.instrumentName = GlobalData.CurrInstrument.ToString();
        http_listAllUnreadAnnouncementsByUserId.SetRecieveHandle(OnLoadAllUnreadAnnouncements);
        ServerInterface.Instance.TransferData<Http_listAllUnreadAnnouncementsByUserId, Json_listAllUnreadAnnouncementsByUserId>(http_listAllUnreadAnnouncementsByUserId);
    }

    /// <summary>
    /// Only stores the reply on the user; the mail dot follows from it in Update.
    /// </summary>
    private void OnLoadAllUnreadAnnouncements(Json_listAllUnreadAnnouncementsByUserId data)
    {
        app.userManager.me.SetData(data);
    }

    void Update()
    {
        // FindIndex gives -1 when the array is empty or every announcement is read, which hides
        // the dot.
        int idx = Array.FindIndex(app.userManager.me.allUnreadAnnouncements.announcements, p => !p.isRead);
        mailRedDot.SetActive(idx >= 0);
    }

    public void CheckAttendance()
    {
        // dayOfWeek is used as a 1-based index, e.g. dayOfWeek 3 reads element 2.
        attendanceRedDot.SetActive(
            !app.userManager.me.weeklyHistory.dailyHistorys[app.userManager.me.weeklyHistory.dayOfWeek - 1].isAttended);
    }

    public void CheckDailyQuests()
    {
        Http_listCurrentDailyQuestsByUserId http_listCurrentDailyQuestsByUserId = new Http_listCurrentDailyQuestsByUserId();
        http_listCurrentDailyQuestsByUserId.userId = app.userManager.me.id;
        // The flag is sent as the text "true".
        http_listCurrentDailyQuestsByUserId.shouldAssignNewDailyQuest = "true";
        http_listCurrentDailyQuestsByUserId.instrumentName = GlobalData.CurrInstrument.ToString();
        http_listCurrentDailyQuestsByUserId.SetRecieveHandle(OnGetDailyQuests);
        ServerInterface.Instance.TransferData<Http_listCurrentDailyQuestsByUserId, Json_listCurrentDailyQuestsByUserId>(http_listCurrentDailyQuestsByUserId);
    }

    void OnGetDailyQuests(Json_listCurrentDailyQuestsByUserId data)
    {
        // Clearing first means a reply with no qualifying quest removes an earlier dot.
        if (dailyQuestRedDot != null) { dailyQuestRedDot.SetActive(false); }
        if (data.currentDailyQuests.Length > 0)
        {
            for (int i = 0; i < data.currentDailyQuests.Length; ++i)
            {
                // A quest qualifies when its trimmed completed text is exactly "false" and its
                // progress has reached the target, e.g. "5" of "5". Both numbers are parsed with
                // the invariant culture, so "2.5" reads the same on any device locale. One match
                // is enough to show the dot.
                if (data.currentDailyQuests[i].completed.Trim().Equals("false") &&
                    float.Parse(data.currentDailyQuests[i].currentProgress, CultureInfo.InvariantCulture) >= float.Parse(data.currentDailyQuests[i].targetProgress, CultureInfo.InvariantCulture))
                {
                    dailyQuestRedDot.SetActive(true);
                    break;
                }
            }
        }
    }


    #region Events
    void OnAttendanceButtonClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        app.canvasManager.PushPanel(MiraPanel.DailyAttendancePanel);
        // The dot is cleared locally when the panel opens, without asking the server again.
        attendanceRedDot.SetActive(false);
    }
    void OnMailButtonClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        app.canvasManager.PushPanel(MiraPanel.AnnouncementPanel);
    }

    void OnDailyQuestButtonClick()
    {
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
    #endregion

}
