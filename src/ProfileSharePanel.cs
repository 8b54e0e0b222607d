/*
 * Builds a portrait share card showing the user's practice time, either this week or lifetime as
 * chosen by canvasManager.profileShareType, then captures the card from the screen into a PNG and
 * hands off to Share. OnOpen switches the canvas to portrait and fills the view. OnClose must
 * follow it, because restoring landscape uses the CanvasScaler and resolution cached on open. The
 * share button starts CaptureAsync, which raises isShareButtonClicked; Update clears it after
 * shareWaitTime, and clicks within that window start no second capture.
 */
using UnityEngine;
using UnityEngine.UI;
using cn.sharesdk.unity3d;
using System.IO;
using System.Collections;
using UnityEngine.Events;

public partial class ProfileSharePanel : Panel {

	public RawImage bg;
	public Text nickNameText;

	public Text practiceTypeText;
	public Text practiceTimeText;
	public Text isRank100Text;
	public Text beyondText;

	public Button backButton;
	public Button shareButton;

	private CanvasScaler canvasScaler;
	private Vector2 normalResolution;
	private bool isShareButtonClicked = false;
	private float timer = 0f;
	private float shareWaitTime = 1f;

	public override void OnClose() {
		ScreenOrientationToNormal ();
	}

	public override void OnOpen() {
		ScreenOrientationToPortrait ();
		InitView ();

		// Assigning replaces any handler set earlier, so the result of the next share is reported
		// to this panel.
		app.shareSDK.shareHandler = OnShareComplete;
	}
	 
	private void InitView()
	{
		// Shrinks the card to 75% when width/height is at most 1.7. CaptureAsync scales its crop
		// by the same 0.75 under its own height/width test.
		if ((float)Screen.width * 1.0f / (float)Screen.height <= 1.7f) {
			RectTransform r = bg.GetComponent<RectTransform> ();
			r.localScale = r.localScale * 0.75f;
		}
			
		MiraUser u = app.userManager.me;
		nickNameText.text = u.EncodeNickName;
		int h;
		int m;
		// Both branches differ only in the background key, the label and the user fields they
		// read. The time is split into hours and leftover minutes, so 135 shows as 2h15min.
		if (app.canvasManager.profileShareType == ProfileShareType.PracticeTimeThisWeek) {
			app.resourceManager.LoadShareImageFromLocal (10, SetBgTexture);
			practiceTypeText.text = "本周练习";
			h = u.practiceTimeThisWeek / 60;
			m = u.practiceTimeThisWeek % 60;
			practiceTimeText.text = string.Format ("<size=84>{0}</size>h<size=84>{1}</size>min", h, m);
			// Only ranks up to 100 show the percentage, floored, so 0.876 becomes 87.
			if (u.practiceTimeThisWeekRank <= 100) {
				isRank100Text.text = "进入黑马音雄百人榜";
				beyondText.text = "超越" + Mathf.FloorToInt (u.practiceTimeBetterThanPercentageThisWeek * 100) + "%的迷鹿音雄";
			} 
			else {
				isRank100Text.text = "再忙也要陪陪我的吉他";
				beyondText.text = "需要更努力才能上榜哦";
			}
		}
		else {
			app.resourceManager.LoadShareImageFromLocal (20, SetBgTexture);
			practiceTypeText.text = "累计练习";
			h = u.practiceTimeLifetime / 60;
			m = u.practiceTimeLifetime % 60;
			practiceTimeText.text = string.Format ("<size=84>{0}</size>h<size=84>{1}</size>min", h, m);
			if (u.practiceTimeLifetimeRank <= 100) {
				isRank100Text.text = "进入黑马音雄百人榜";
				beyondText.text = "超越" + Mathf.FloorToInt (u.practiceTimeBetterThanPercentageLifeTime * 100) + "%的迷鹿音雄";
			}
			else {
				isRank100Text.text = "再忙也要陪陪我的吉他";
				beyondText.text = "需要更努力才能上榜哦";
			}
		}

		// The guard ignores clicks while a capture is pending.
		shareButton.onClick.AddListener (() => {
			if (!isShareButtonClicked) {
				StartCoroutine ("CaptureAsync");
			}
		});

		backButton.onClick.AddListener (PopMe);
	}

	/// <summary>
	/// A null texture from the loader leaves the current background in place.
	/// </summary>
	private void SetBgTexture(Texture t) {
		if (t != null) {
			bg.texture = t;
		}
	}

	IEnumerator CaptureAsync() {
		isShareButtonClicked = true;

		// ReadPixels copies from the frame being rendered, so waiting for end of frame ensures the
		// card is fully drawn before it is read.
		yield return new WaitForEndOfFrame ();

		// The crop is the card's layout size scaled by Screen.width/946. On a 1080x1920 screen,
		// height/width is 1.78, so nothing shrinks: width is ceil(1080*826/946)=943, height is
		// ceil(1080*1468/946)=1676, x starts at 0.5*(1080-943)≈68.5 and y at
		// 960-(734+68)*1.14≈44.4.
		float defaultcardWidth = 826f;
		float defaultcardHeight = 1468f;
		float defaultScreenWidth = 946f;
		float cardPivotToScreenPivot = 68f;
		float scale = (float)Screen.height * 1f / Screen.width;
		if (scale <= 1.7f) {
			defaultcardWidth = defaultcardWidth * 0.75f;
			defaultcardHeight = defaultcardHeight * 0.75f;
			cardPivotToScreenPivot = cardPivotToScreenPivot * 0.75f;
		}

		float ratio_Card_Screen = defaultcardWidth / defaultScreenWidth;
		float ratio_Width_Height = defaultcardWidth / defaultcardHeight;
		float ratio_Screen = Screen.width * 1f / defaultScreenWidth;

		int texWidth = Mathf.CeilToInt (Screen.width * ratio_Card_Screen);
		int texHeight = Mathf.CeilToInt (Screen.width * ratio_Card_Screen / ratio_Width_Height);

		var tex = new Texture2D (texWidth, texHeight, TextureFormat.RGBA32, false);
		// Read screen contents into the texture
		tex.ReadPixels (new Rect(0.5f * (Screen.width - defaultcardWidth * ratio_Screen), 0.5f * Screen.height - (0.5f * defaultcardHeight + cardPivotToScreenPivot) * ratio_Screen, 
			texWidth, texHeight), 0, 0, false);
		tex.Apply ();

		// Encode texture into PNG
		var bytes = tex.EncodeToPNG ();
		// Each capture overwrites the same file, and Share runs only after a further shareWaitTime
		// seconds.
		File.WriteAllBytes (Application.persistentDataPath + "/ScreenShot.png", bytes);

		yield return new WaitForSeconds (shareWaitTime);

		Share ();
	}
		
	/// <summary>
	/// Restores landscape and the reference resolution saved by ScreenOrientationToPortrait.
	/// matchWidthOrHeight becomes 1 only when height/width exceeds 1.7; otherwise it keeps the 0
	/// set for portrait.
	/// </summary>
	void ScreenOrientationToNormal()
	{
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		canvasScaler.referenceResolution = new Vector2 (normalResolution.x, normalResolution.y);
		if ((float)Screen.height * 1.0f / (float)Screen.width <= 1.7f) {
			return;
		}
		canvasScaler.matchWidthOrHeight = 1f;
	}

	void ScreenOrientationToPortrait()
	{
		// Caches the tagged canvas scaler and its resolution, then swaps x and y, so a 1920x1080
		// reference becomes 1080x1920 for portrait.
		canvasScaler = GameObject.FindGameObjectWithTag ("Canvas").GetComponent<CanvasScaler> ();
		normalResolution = canvasScaler.referenceResolution;
		canvasScaler.referenceResolution = new Vector2 (normalResolution.y, normalResolution.x);
		Screen.orientation = ScreenOrientation.Portrait;
		canvasScaler.matchWidthOrHeight = 0f;
	}

	/// <summary>
	/// Only Success records anything; fail and cancel are just logged.
	/// </summary>
	void OnShareComplete(int reqID, ResponseState state, PlatformType type, Hashtable data) {
		switch (state) {
		case ResponseState.Success:
			CreateOneShareActivity ();
			SendLog ();
			Debug.Log ("Share Success");
			break;
		case ResponseState.Fail:
			Debug.Log ("Share Fail");
			break;
		case ResponseState.Cancel:
			Debug.Log ("Share Cancel");
			break;
		default:
			break;
		}
	}

	void Update()
	{
		// Counts frame time from the capture start, and after shareWaitTime (1 second) the share
		// button works again.
		if (isShareButtonClicked) {
			timer = timer + Time.deltaTime;
			if (timer >= shareWaitTime) {
				isShareButtonClicked = false;
				timer = 0f;
			}
		}
	}
		
	/// <summary>
	/// The destination string is picked by the same share type that chose the view, and SendLog
	/// uses the identical mapping.
	/// </summary>
	private void CreateOneShareActivity() {
		Http_createOneShareActivity http_createOneShareActivity = new Http_createOneShareActivity ();
		http_createOneShareActivity.userId = app.userManager.me.id;
		http_createOneShareActivity.targetId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";

		if (app.canvasManager.profileShareType == ProfileShareType.PracticeTimeThisWeek) {
			http_createOneShareActivity.targetDestination = "practiceTimeThisWeekFromProfile";
		}
		else {
			http_createOneShareActivity.targetDestination = "practiceTimeTotalFromProfile";
		}

		app.server.TransferData<Http_createOneShareActivity, Json_createOneShareActivity> (http_createOneShareActivity);
	}

	private void SendLog() {
		Http_log_finishOneShare log = new Http_log_finishOneShare ();
		log.userId = app.userManager.me.id;
		if (app.canvasManager.profileShareType == ProfileShareType.PracticeTimeThisWeek) {
			log.target = "practiceTimeThisWeekFromProfile";
		} else {
			log.target = "practiceTimeTotalFromProfile";
		}
		app.server.TransferData<Http_log_finishOneShare, Json_log_finishOneShare> (log);
	}
}
