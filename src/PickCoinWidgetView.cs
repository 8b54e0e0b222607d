/*
 * Shows the user's pick coin count as a button that opens the coin purchase panel. The count comes
 * from user data in Init and UpdateView, or from the value carried by a RefreshPickCoinMessage.
 * The message handler registered in Init is removed in OnDestroy. For the "visitor" login type the
 * widget is hidden and Show does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class PickCoinWidgetView : WidgetViewBase
{
    Button button;
    Text text;
    Vector2 initAnchorPos = new Vector2(-283, -85);
    /// <summary>
    /// The pivot sits at the left middle, so the fixed anchored position places the widget's left
    /// edge.
    /// </summary>
    Vector2 initPivot = new Vector2(0, 0.5f);
    protected override void Init()
    {
        button = GetComponent<Button>();
        text = GetComponentInChildren<Text>();
        button.onClick.AddListener(() => OnClick());
        RefreshPickCoin();
        MessageManager.RegisterMessage(typeof(RefreshPickCoinMessage),RefreshPickCoin);
        rtf.pivot = initPivot;
        rtf.anchoredPosition = initAnchorPos;

        if (PlayerPrefs.GetString("loginType").Equals("visitor"))
        {
            Hide();
        }
    }

    public override void Show()
    {
        if (PlayerPrefs.GetString("loginType").Equals("visitor"))
        {
            return;
        }
        this.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public override void UpdateView()
    {
        RefreshPickCoin();
    }

    private void RefreshPickCoin()
    {
        text.text = app.userManager.me.pickCoin.ToString();
    }

    private void RefreshPickCoin(Message rpMessage)
    {
        RefreshPickCoinMessage rpMsg = (RefreshPickCoinMessage)rpMessage;
        text.text = rpMsg.currentPickCoinCount.ToString();
    }

    private void OnDestroy()
    {
        MessageManager.RemoveMessage(typeof(RefreshPickCoinMessage), RefreshPickCoin);
    }

    private void OnClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        CanvasManager cm = app.canvasManager;
        // At most one of these two panels is popped, and only when it is on top.
        if (cm.CheckTopPanel(MiraPanel.DailyAttendancePanel))
        {
            cm.PopPanel(MiraPanel.DailyAttendancePanel);
        }
        else if (cm.CheckTopPanel(MiraPanel.DailyQuestPanel))
        {
            cm.PopPanel(MiraPanel.DailyQuestPanel);
        }

        // Pushing only when the purchase panel isn't already on top avoids stacking it twice. The
        // log records the panel on top after any pop, as the entry point.
        if (!cm.CheckTopPanel(MiraPanel.KryptonGoldPanel))
        {
            Http_LogEvent.LogEventToServer(
                "enterPickCoinPurchasePage",
                app.canvasManager.ReturnTopPanel().ToString()
            );
            cm.PushPanel(MiraPanel.KryptonGoldPanel);
        }
    }
}
