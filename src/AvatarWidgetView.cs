/*
 * Drives a sliding avatar badge that shows the current user's nickname and level. Init caches the
 * child widgets, fills them through UpdateView and parks the badge at its hidden offset. Show and
 * Hide then tween the anchored position between the two stored offsets. UpdateView also wires the
 * click that opens the profile panel, and it starts a coroutine that, at end of frame, stretches
 * the background and the widget's own rect to fit the name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class AvatarWidgetView : WidgetViewBase
{
    RectTransform bgRect;
    RectTransform userNameRect;
    Text nickNameText;
    Text levelText;
    Button button;
    Tweener tweener;

	/// <summary>
	/// A name width at or below textMinLength adds nothing, so the background never gets narrower
	/// than bgWidthMinLength.
	/// </summary>
	float textMinLength = 50f;
	float bgWidthMinLength = 320f;
	Vector2 HideAnchorPos = new Vector2(0f, 234f);
    Vector2 ShowAnchorPos = new Vector2(0f, 0f);
    float duration = 0.3f;

    protected override void Init()
    {
        bgRect = transform.Find("Main/Bg").GetComponent<RectTransform>();
        userNameRect = transform.Find("Main/UserName").GetComponent<RectTransform>();
        nickNameText = userNameRect.GetComponent<Text>();
        levelText = TransformHelper.FindChild<Text>(transform, "LevelText");
        button = transform.Find("Main").GetComponent<Button>();

        UpdateView();
        // The badge starts 234 units above its shown position, ready for Show to slide it in.
        rtf.anchoredPosition = this.HideAnchorPos;
    }

    void Update()
    {
        
    }

    public override void Show()
    {
        // Killing any running tween first lets a Show issued mid-Hide take over from wherever the
        // badge currently is.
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
        MiraUser user = app.userManager.me;
        nickNameText.text = user.NickName;
        // The level number is wrapped in a rich-text size tag so it renders at size 45 beside the
        // "Lv." prefix.
        levelText.text = string.Format("Lv.<size=45>{0}</size>", user.myLevel.LevelNum);
		button.onClick.AddListener(OnClick);
		SetSuitableBgWidth();
    }
		
	private void SetSuitableBgWidth() {
		StartCoroutine(SetSuitableBgWidthAsync());
	}

	private IEnumerator SetSuitableBgWidthAsync() {
		// Waits until end of frame so the name's rect width reflects the text just assigned once
		// layout has run.
		yield return new WaitForEndOfFrame ();
		// Example: a name width of 130 gives a delta of 80 and a background width of 400; a width
		// of 30 clamps the delta to 0, giving 320.
		float textLengthDelta = userNameRect.rect.width - textMinLength;
		if (textLengthDelta < 0f) {
			textLengthDelta = 0f;
		}
		bgRect.sizeDelta = new Vector2 (bgWidthMinLength + textLengthDelta, bgRect.sizeDelta.y);
		// The widget's own rect copies the background size so its bounds match what is drawn.
		rtf.sizeDelta = bgRect.sizeDelta;
	}


    void OnClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        app.canvasManager.SwitchPanel(MiraPanel.ProfilePanel);
    }
}
