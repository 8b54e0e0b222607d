using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily check-in (每日签到). Shows this week's seven days, Monday first, with each day's reward and
/// whether it was attended, and lets the player check in for today once. The week is asked again on
/// open; a check-in adds the reward the server returns to pickCoin and marks today in
/// MiraUser.weeklyHistory, which the menus' attendance dot reads.
/// </summary>
public class DailyAttendancePanel : Panel
{
    private Text[] rewardTexts = new Text[7];
    private Text[] stateTexts = new Text[7];
    private Button attendButton;
    private CanvasGroup canvasGroup;

    private void Awake()
    {
        Transform daysTf = transform.Find("Days");
        for (int i = 0; i < 7; i++)
        {
            Transform dayTf = daysTf.Find("Day" + (i + 1));
            rewardTexts[i] = dayTf.Find("RewardText").GetComponent<Text>();
            stateTexts[i] = dayTf.Find("StateText").GetComponent<Text>();
        }
        attendButton = transform.Find("AttendButton").GetComponent<Button>();
        attendButton.onClick.AddListener(OnClickAttend);
        canvasGroup = GetComponent<CanvasGroup>();
        // Invisible until the week arrives, as in DailyQuestPanel.
        canvasGroup.alpha = 0;
    }

    public override void OnOpen()
    {
        Http_listWeeklyHistoryByUserId http = new Http_listWeeklyHistoryByUserId();
        http.userId = app.userManager.me.id;
        http.year = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        http.week = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        http.SetRecieveHandle(OnGetWeeklyHistory);
        ServerInterface.Instance.TransferData<Http_listWeeklyHistoryByUserId, Json_listWeeklyHistoryByUserId>(http);
    }

    private void OnGetWeeklyHistory(Json_listWeeklyHistoryByUserId data)
    {
        // A reply that arrives after the panel is gone is dropped.
        if (this == null)
            return;
        app.userManager.me.SetData(data);
        ShowWeek();
    }

    private void ShowWeek()
    {
        canvasGroup.alpha = 1;
        WeeklyHistory week = app.userManager.me.weeklyHistory;
        // dayOfWeek is 1-based: Monday is 1.
        int today = week.dayOfWeek - 1;
        for (int i = 0; i < 7; i++)
        {
            rewardTexts[i].text = "+" + week.dailyHistorys[i].rewardAmount;
            if (week.dailyHistorys[i].isAttended)
            {
                stateTexts[i].text = "已签到";
            }
            else
            {
                stateTexts[i].text = i == today ? "今天" : (i < today ? "未签到" : "");
            }
        }
        attendButton.gameObject.SetActive(!week.dailyHistorys[today].isAttended);
    }

    private void OnClickAttend()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        // Hidden at once, so a second tap can't send a second check-in while this one is pending.
        attendButton.gameObject.SetActive(false);
        Http_createOne_attendance http = new Http_createOne_attendance();
        http.userId = app.userManager.me.id;
        http.targetTimestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString();
        http.SetRecieveHandle(OnAttend);
        ServerInterface.Instance.TransferData<Http_createOne_attendance, Json_createOne_attendance>(http);
    }

    private void OnAttend(Json_createOne_attendance data)
    {
        if (data == null)
            return;
        WeeklyHistory week = app.userManager.me.weeklyHistory;
        week.dailyHistorys[week.dayOfWeek - 1].isAttended = true;
        app.userManager.me.pickCoin += int.Parse(data.reward);

        Http_log_redeemAttendanceRewardEvent http = new Http_log_redeemAttendanceRewardEvent();
        http.userId = app.userManager.me.id;
        ServerInterface.Instance.TransferData<Http_log_redeemAttendanceRewardEvent, Json_log_redeemAttendanceRewardEvent>(http);

        if (this != null)
        {
            ShowWeek();
        }
    }

    public void OnClickClose()
    {
        PopMe();
    }

    public override void OnClose()
    {
    }
}
