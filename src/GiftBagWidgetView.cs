/*
 * Shows a gift bag button whose side panel expands to reveal a hint and collapses again. Show and
 * Hide share one tween field, so each cancels the other's running animation. A click logs an
 * event, collapses the panel and pushes the gift bag panel. The widget starts inactive, and either
 * Show or Hide reactivates it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GiftBagWidgetView : WidgetViewBase
{
    Button bagButton;
    RectTransform extendImageRtf;
    Text text;

    Tweener t;

    float widthBeforeExtend = 10f;
    float widthAfterExtend = 452f;
    float duration = 0.4f;

	Vector2 initAnchorPos = new Vector2(-568f, -76f);

    protected override void Init()
    {
        bagButton = this.GetComponent<Button>();
        extendImageRtf = this.transform.Find("Extend") as RectTransform;
        text = this.transform.Find("Text").GetComponent<Text>();

        rtf.anchoredPosition = initAnchorPos;
        bagButton.onClick.AddListener(OnButtonClick);
        // The text starts fully transparent and the panel collapsed to 10 units wide, so nothing
        // shows until Show expands it.
        text.color = new Color(1f, 1f, 1f, 0f);
        extendImageRtf.sizeDelta = new Vector2(this.widthBeforeExtend, extendImageRtf.sizeDelta.y);

        this.gameObject.SetActive(false);
    }

    void OnButtonClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        // The logged event records which panel was on top when the bag was clicked.
        Http_LogEvent.LogEventToServer("enterPackagePurchasePanel", app.canvasManager.ReturnTopPanel().ToString());
        Hide();
        app.canvasManager.PushPanel(MiraPanel.GiftBagPanel);
    }

    public override void Show()
    {
		if (!this.gameObject.activeSelf) {
			this.gameObject.SetActive (true);
		}

        // Instruments other than guitar and ukulele keep whatever text was last set.
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            text.text = "点击礼包，\n开启30天的妥妥地安排好的学习吧！";
        }
        else if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            text.text = "点击礼包，\n开启两周的妥妥地安排好的学习吧！";
        }
        text.raycastTarget = true;
        // Users who have bought the study plan get an active button but no expansion.
        if (app.userManager.me.isStudyPlanProductPurchased)
        {
            return;
        }

        if (t != null)
        {
            t.Kill();
            t = null;
        }
        Vector2 targetVec = new Vector2(this.widthAfterExtend, extendImageRtf.sizeDelta.y);

        t = extendImageRtf.DOSizeDelta(targetVec, this.duration);

        // The fade-in replaces t once the widening finishes, so a later Hide also cancels a fade
        // that is still running.
        t.OnComplete(() =>
        {
            t = text.DOColor(Color.white, this.duration);
        });

    }

    public override void Hide()
    {
		if (!this.gameObject.activeSelf) {
			this.gameObject.SetActive (true);
		}
        // The text stops catching raycasts while collapsing, and its alpha drops to 0 at once
        // rather than fading.
        text.raycastTarget = false;

        if (t != null)
        {
            t.Kill();
            t = null;
        }
        Vector2 targetVec = new Vector2(this.widthBeforeExtend, extendImageRtf.sizeDelta.y);

        t = extendImageRtf.DOSizeDelta(targetVec, this.duration);
        text.color = new Color(255f, 255f, 255f, 0f);
    }

    public override void UpdateView()
    {
    
    }
}
