/*
 * Shows the score card for the lesson just finished, lets the user preview the recorded take, and
 * shares the card with or without that recording. Awake copies scores from the practice or game
 * state and starts loading the recording; OnOpen switches to portrait and fills the view. A share
 * click captures the card to a PNG whose path and size go into PracticeManager. If audio was
 * chosen, the mp3 is uploaded first, then on its success the image, then on that success both
 * links are posted to the game server and the returned payload goes to ShareFileLink. Any failure
 * hides the loading splash, re-enables sharing and shows the failure panel, from which
 * ResetUploadMp3 retries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using cn.sharesdk.unity3d;
using System.IO;
using System.Collections;
using UnityEngine.Events;

public partial class SharePanel : Panel {

	public GameObject maskCode;
	public RawImage bg;
	public Text practiceNameText;
	public Text ScoreText;
	public Text rhythmText;
	public Image rhythmImage;
	public Text hitText;
	public Image hitImage;
	public Text nameText;
	public Text beyondText;
	public Button backButton;
	public Button shareButton;
	public Button playAudioButton;
	public Slider playTimeSlider;
	public GameObject _0501promoteGameObject;
	public GameObject hitGo;
	public GameObject rhythmGo;
	public GameObject failure;

	public GameObject audioMask;
	public GameObject audioGameobject;

	/// <summary>
	/// Fetched in InitView; its isUploadMp3 decides between the audio upload chain and an
	/// image-only share.
	/// </summary>
	private SelectShareMusic shareMusic;
	private AudioSource audioSource;

	private CanvasScaler canvasScaler;
	private Vector2 normalResolution;

	private MiraPractice curPracticeData;
	private PracticeState curPracticeState;

	private MiraGame curGameData;
	private GameState curGameState;

	/// <summary>
	/// Copied in Awake. For a game lesson only score, name and star level are set, so pitch, rhythm
	/// and percentage stay 0.
	/// </summary>
	private float _score;
	private float _pitchScore;
	private float _rhythmScore;
	private float _betterThanOther;
	private string _chineseName;
	private int _starLevel;

	/// <summary>
	/// Filled by LoadAudioClip; mp3Length stays 0 if the recording fails to load.
	/// </summary>
	private string mp3Path = string.Empty;
	private long mp3Length;
	/// <summary>
	/// Assigned from UploadFile's return value when each upload starts, and read later by
	/// ImageUploadSuccess for the server post.
	/// </summary>
	private string imageDownloadLink = string.Empty;
	private string audioDownloadLink = string.Empty;


	private bool isShareButtonClicked = false;
	private float timer = 0f;
	private float shareWaitTime = 1f;

	void Awake() {
		Debug.Log(app.playgroundManager.GetCourseData().chineseName);
		Debug.Log(app.playgroundManager.GetLessonData().chineseName);
		Debug.Log(app.userManager.me.id);
		playAudioButton.onClick.AddListener(PlayAudioButtonClick);
		playTimeSlider.onValueChanged.AddListener(PlayAudioTimeChanged);
		audioSource = GetComponent<AudioSource>();
		StartCoroutine ("LoadAudioClip");
		if (app.playgroundManager.GetLessonData ().type == LessonType.Practice) {
			//练习曲
			curPracticeData = app.playgroundManager.GetLessonData() as MiraPractice;
			curPracticeState = app.playgroundManager.GetLessonState() as PracticeState;

			_score = curPracticeState.score;
			_pitchScore = curPracticeState.pitchScore;
			_rhythmScore = curPracticeState.rhythmScore;
			_betterThanOther = curPracticeState.betterThanOtherUsersPercentage;
			_chineseName = curPracticeData.chineseName;
			_starLevel = MiraTools.ScoreToStarLevel(_score);
		} else if (app.playgroundManager.GetLessonData ().type == LessonType.Game) {
			//游戏曲
			curGameData = app.playgroundManager.GetLessonData() as MiraGame;
			curGameState = app.playgroundManager.GetLessonState() as GameState;

			_score = curGameState.score;
			_chineseName = curGameData.chineseName;
			_starLevel = MiraTools.ScoreToStarLevel(_score);
		}
		// Sets up the dispatcher that the upload callbacks use through executeInUpdate to run
		// their UI work in Update.
		UnityThread.initUnityThread (false);
	}
		
	public override void OnClose() {
		ScreenOrientationToNormal ();
	}

	public override void OnOpen() {
		ScreenOrientationToPortrait ();
		InitView ();

		app.shareSDK.shareHandler = OnShareComplete;
	}

	private void InitView()
	{
		if ((float)Screen.width * 1.0f / (float)Screen.height <= 1.7f) {
			RectTransform r = bg.GetComponent<RectTransform> ();
			r.localScale = r.localScale * 0.75f;
		}

		// The star level from Awake is the key for the background image.
		app.resourceManager.LoadShareImageFromLocal(_starLevel, SetBgTexture);

		if (app.campaignManager.IsMeet_20180501SharePromote()) {
			_0501promoteGameObject.SetActive(true);
		}

		shareMusic = GetComponent<SelectShareMusic> ();

		practiceNameText.text = _chineseName;
		// Scores are fractions in 0..1: 0.876 shows as 87 and fills its bar to 87.6%.
		ScoreText.text = Mathf.FloorToInt(_score * 100f).ToString();
		rhythmText.text = (Mathf.Floor(_rhythmScore * 100f)).ToString();
		rhythmImage.fillAmount = _rhythmScore;
		hitText.text = (Mathf.Floor(_pitchScore * 100f)).ToString();
		hitImage.fillAmount = _pitchScore;
		nameText.text = app.userManager.me.EncodeNickName;
		beyondText.text = "带着TA的" + GetInstrumentName() + "，超过了" + (Mathf.Floor(_betterThanOther * 100f)).ToString() + "%的练习者";

		shareButton.onClick.AddListener (()=>{
			// With the upload state uploaded, the card is captured with the audio widget hidden
			// (audio chosen) or masked (image only). The button stays disabled until an upload
			// callback re-enables it.
			ResetAudioPlayControl();
			// When the recording is not uploaded yet and audio is chosen, the audio link is
			// requested again instead of capturing.
			if(PracticeManager.getInstance().uploadState == UploadState.uploaded) {
				if(shareMusic.isUploadMp3){
					audioGameobject.SetActive(false);
				}
				else {
					audioMask.transform.parent.GetChild(0).gameObject.SetActive(false);
					audioMask.SetActive(true);
				}
				StartCoroutine ("CaptureAsync");
				shareButton.interactable = false;
			}
			else {
				if(shareMusic.isUploadMp3){
					AgainFileLink();
				}
				else {
					audioMask.transform.parent.GetChild(0).gameObject.SetActive(false);
					audioMask.SetActive(true);
					StartCoroutine("CaptureAsync");
				}
				shareButton.interactable = true;
			}
		});

		backButton.onClick.AddListener (PopMe);
	}

	/// <summary>
	/// Runs every frame from Update. At 12 s of a 48 s clip the slider gets 0.25, and since
	/// assigning it raises onValueChanged, PlayAudioTimeChanged writes that position back.
	/// </summary>
	private void ShowAudioTimeSlider()
	{
		if (audioSource != null && audioSource.clip != null) {
			playTimeSlider.value = audioSource.time / audioSource.clip.length;
		}
		if(audioSource.isPlaying){
			Image[] btnImages = playAudioButton.transform.GetChild(1).GetComponentsInChildren<Image> ();
			for (int i = 0; i < btnImages.Length; i++) {
				Color color = btnImages [i].color;
				color.a = 1f;
				btnImages [i].color = color;
			}
			playAudioButton.transform.GetChild (1).gameObject.SetActive(true);
		}
		else {
			// While the preview is not playing, the playing indicator is hidden and the app's
			// music is resumed. PlayAudioButtonClick stops that music before playing.
			playAudioButton.transform.GetChild(1).gameObject.SetActive(false);
			app.audioManager.PlayMusic();
		}
    }

    private void PlayAudioTimeChanged(float value)
    {
        if (audioSource.clip != null)
            audioSource.time = value * audioSource.clip.length;
    }

    private void PlayAudioButtonClick()
    {
        // Does nothing until LoadAudioClip has set a clip, so before loading or after a failed
        // load the button is inert.
        if (audioSource.clip != null)
        {
            if (audioSource.isPlaying == false)
            {
                app.audioManager.StopMusic();
                audioSource.Play();
            }
            else
            {
                audioSource.Pause();
            }
        }
    }

	private void SetBgTexture(Texture t) {
		if (t != null) {
			bg.texture = t;
		}
	}

	IEnumerator CaptureAsync() {
		isShareButtonClicked = true;

		// ReadPixels needs the finished frame, so the capture waits for end of frame.
		yield return new WaitForEndOfFrame ();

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

		// Same crop as the profile card, trimmed by 15 pixels in width and 10 in height and
		// shifted 10 right. On a 1080x1920 screen it reads 928x1666 pixels from x≈78.5, y≈44.4.
		var tex = new Texture2D (texWidth - 15, texHeight - 10, TextureFormat.RGBA32, false);
		// Read screen contents into the texture
        tex.ReadPixels (new Rect(0.5f * (Screen.width - defaultcardWidth * ratio_Screen) + 10, 
                                 0.5f * Screen.height - (0.5f * defaultcardHeight + cardPivotToScreenPivot) * ratio_Screen, 
                                 texWidth - 15, texHeight - 10), 0, 0, false);
 		tex.Apply ();

		// Encode texture into PNG
		var bytes = tex.EncodeToPNG ();
		File.WriteAllBytes (Application.persistentDataPath + "/ScreenShot.png", bytes);

		// The audio widgets hidden or masked by the click handler are restored only after the
		// pixels are read, so they never appear in the image.
		audioMask.transform.parent.GetChild (0).gameObject.SetActive (true);
		audioMask.SetActive (false);

		// The upload chain reads the image through PracticeManager, so its path and byte length
		// are stored before any upload starts.
		PracticeManager.getInstance ().imagePath = Application.persistentDataPath + "/ScreenShot.png";
		PracticeManager.getInstance ().imageLength = File.ReadAllBytes (PracticeManager.getInstance ().imagePath).Length;

		yield return new WaitForSeconds (shareWaitTime);

		// Choosing audio starts the mp3 upload, whose success callback then uploads this image;
		// otherwise ImageShare handles an image-only share.
		if(shareMusic.isUploadMp3){
			audioDownloadLink = UploadSignUtils.UploadFile (mp3Path, mp3Length, ".mp3", Mp3UploadProgress, Mp3UploadSuccess, Mp3UploadFailed);
		}
		else {
			ImageShare();
		}
		audioGameobject.SetActive(true);
	}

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
		canvasScaler = GameObject.FindGameObjectWithTag ("Canvas").GetComponent<CanvasScaler> ();
		normalResolution = canvasScaler.referenceResolution;
		canvasScaler.referenceResolution = new Vector2 (normalResolution.y, normalResolution.x);
		Screen.orientation = ScreenOrientation.Portrait;
		canvasScaler.matchWidthOrHeight = 0f;
	}

	void OnShareComplete(int reqID, ResponseState state, PlatformType type, Hashtable data) {
		switch (state) {
		case ResponseState.Success:
			// On success a qualifying campaign promotion is redeemed first, then the share is
			// recorded against the lesson id.
			if (app.campaignManager.IsMeet_20180501SharePromote()) {
				app.campaignManager.Redeem_20180501SharePromote();
			}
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
		ShowAudioTimeSlider ();
		if (isShareButtonClicked) {
			timer = timer + Time.deltaTime;
			if (timer >= shareWaitTime) {
				isShareButtonClicked = false;
				timer = 0f;
			}
		}
	}

	private void CreateOneShareActivity() {
		Http_createOneShareActivity http_createOneShareActivity = new Http_createOneShareActivity ();
		http_createOneShareActivity.userId = app.userManager.me.id;
		http_createOneShareActivity.targetId = app.playgroundManager.GetLessonData().id;
		http_createOneShareActivity.targetDestination = "practiceScore";

		app.server.TransferData<Http_createOneShareActivity, Json_createOneShareActivity> (http_createOneShareActivity);
	}

	private void SendLog() {
		Http_log_finishOneShare log = new Http_log_finishOneShare ();
		log.userId = app.userManager.me.id;
		log.target = "practiceScore";
		app.server.TransferData<Http_log_finishOneShare, Json_log_finishOneShare> (log);
	}

	/// <summary>
	/// Last step of the audio chain: posts both links with the course and lesson ids. A response
	/// without errorFlag passes its payload to ShareFileLink, while a request error or an errorFlag
	/// shows the failure panel.
	/// </summary>
	public void ImageUploadSuccess(COSXML.Model.CosResult cosResult)
	{
		UnityThread.executeInUpdate (() => {
			MobileLogUtils.Log("上传成功 download link = " + audioDownloadLink);
			shareButton.interactable = true;
			new HttpRequest()
				.setUrl("gameServer","/audioShare/createOneFromLink")
				.setMethod("POST")
				.set("userId", MiraApplication.getInstance().userManager.me.id)
				.set("audioLink", audioDownloadLink)
				.set("imageLink", imageDownloadLink)//图片路径
				.set("courseId", app.playgroundManager.GetCourseData().id)//还是音频所属课程id
				.set("practiceId", app.playgroundManager.GetLessonData().id)
				.set("userId", app.userManager.me.id)
				.setOnError((string s) => { 
					Debug.Log("错误回调：" + s);
					app.canvasManager.SetLoadingSplash(false);
					shareButton.interactable = true;
					failure.SetActive(true);
				})
				.setOnResponse((SimpleJson.JsonNode jo) => {
					string flag = (string)jo["errorFlag"];
					if (flag == null) 
					{
						SimpleJson.JsonObject payload = jo["payload"] as SimpleJson.JsonObject;
						ShareFileLink(payload);
					}
					else 
					{
						MobileLogUtils.Log("服务器回调失败！！！");
						app.canvasManager.SetLoadingSplash(false);
						shareButton.interactable = true;
						failure.SetActive(true);
					}
				})
				.send();
		});
	}

	/// <summary>
	/// Called on each progress report; it logs and keeps the loading splash shown.
	/// </summary>
	public void ImageUploadProgress(long completed, long total)
	{
		UnityThread.executeInUpdate (() => {
			MobileLogUtils.Log("等待图片上传");
			app.canvasManager.SetLoadingSplash(true);
		});
	}

	public void ImageUploadFailed(COSXML.CosException.CosClientException clientEx, COSXML.CosException.CosServerException serverEx)
	{
		UnityThread.executeInUpdate (() => {
			MobileLogUtils.Log("上传失败！！！");
			app.canvasManager.SetLoadingSplash(false);
			shareButton.interactable = true;
			failure.SetActive(true);
		});
	}

	/// <summary>
	/// The image upload starts only after the mp3 succeeded, so ImageUploadSuccess can post both
	/// links.
	/// </summary>
	public void Mp3UploadSuccess(COSXML.Model.CosResult cosResult)
	{
		UnityThread.executeInUpdate (()=>{
			imageDownloadLink = UploadSignUtils.UploadFile (PracticeManager.getInstance ().imagePath, PracticeManager.getInstance ().imageLength, ".png", ImageUploadProgress, ImageUploadSuccess, ImageUploadFailed);
		});
	}

	public void Mp3UploadFailed(COSXML.CosException.CosClientException clientEx, COSXML.CosException.CosServerException serverEx)
	{
		UnityThread.executeInUpdate (() => {
			MobileLogUtils.Log("上传失败！！！");
			app.canvasManager.SetLoadingSplash(false);
			shareButton.interactable = true;
			failure.SetActive(true);
		});
	}

	public void Mp3UploadProgress(long completed, long total)
	{
		UnityThread.executeInUpdate (() => {
			MobileLogUtils.Log("等待MP3上传");
			app.canvasManager.SetLoadingSplash(true);
		});
	}

	IEnumerator LoadAudioClip()
	{
		mp3Path = PracticeManager.getInstance().recordPath;
		yield return new WaitForSeconds (1f);
		WWW ww = new WWW ("file:///" + mp3Path);
		yield return ww;
		Debug.Log ("文件长度：" + mp3Length);
		if (string.IsNullOrEmpty (ww.error)) {
			mp3Length = File.ReadAllBytes (mp3Path).Length;
			audioSource.clip = ww.GetAudioClip ();
		}
	}

	/// <summary>
	/// Retry entry behind the failure panel: repeats the share click logic, then hides that panel.
	/// </summary>
	public void ResetUploadMp3()
	{
		ResetAudioPlayControl ();
		if (PracticeManager.getInstance ().uploadState == UploadState.uploaded) {
			if(shareMusic.isUploadMp3){
				audioGameobject.SetActive(false);
			}
			else {
				audioMask.transform.parent.GetChild(0).gameObject.SetActive(false);
				audioMask.SetActive(true);
			}
			StartCoroutine ("CaptureAsync");
			shareButton.interactable = false;
		} else {
			if(shareMusic.isUploadMp3){
				AgainFileLink();
			}
			else {
				audioMask.transform.parent.GetChild(0).gameObject.SetActive(false);
				audioMask.SetActive(true);
				StartCoroutine("CaptureAsync");
			}
			shareButton.interactable = true;
		}
		failure.SetActive(false);
	}

	private void ResetAudioPlayControl()
	{
		// Stops the preview before a capture or upload begins.
		audioSource.Pause ();
	}

	/// <summary>
	/// Supplies the instrument word for beyondText. Any instrument other than guitar or ukulele
	/// gives an empty string, so the sentence simply leaves it out.
	/// </summary>
	private string GetInstrumentName() {
		if (GlobalData.CurrInstrument == Instrument.Guitar) {
			return "吉他";
		} else if (GlobalData.CurrInstrument == Instrument.Ukulele) {
			return "尤克里里";
		} else {
			return string.Empty;
		}
	}
}
