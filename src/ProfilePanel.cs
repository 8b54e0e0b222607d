/*
 * Profile screen that shows the current user's level, currencies, pitch and rhythm averages,
 * weekly rank and practice time, lets the user change nickname, and switches between guitar and
 * ukulele. Awake looks up the child controls, wires the refund button and builds the two
 * instrument buttons. Each OnOpen asks the server whether the refund button should show, plays
 * background music, wires the buttons, requests performance data and sends a page-duration log.
 * Picking an instrument first downloads that instrument's bundles through HotUpdater behind a
 * progress bar. It then switches GlobalData.CurrInstrument, reloads profile and performance for
 * it, animates both InstrumentBtn components and rebuilds the background.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProfilePanel : Panel
{
    // References
    private Button btn_back;
    private Button btn_weekRank;
    private Button btn_totalRank;

    private Button btn_changeName;
    private InputField input_changeName;
    private Text txt_userName;
    private Text txt_userLevel;

    private Button btn_musicCell;
    private Text txt_musicCell;

    private Image img_pitch;
    private Text txt_pitch;

	private Image img_rhythm;
    private Text txt_rhythm;

    private Button btn_pickCoin;
    private Text txt_pickCoin;

    private Text txt_rank;
    private Text txt_practiceTime;
    private Text txt_beyond;

    [SerializeField]
    private AudioClip clip_bg;
	/// <summary>
	/// Instrument active when the panel opened; the back button compares against it to decide
	/// between a plain return and a full map reload.
	/// </summary>
	private Instrument _instrumentOnEnter;

	/// <summary>
	/// The two instrument toggles; the selected one sits larger and in front, the other smaller and
	/// offset.
	/// </summary>
	private InstrumentBtn _guitarBtn, _ukuleleBtn;

    void Awake()
    {

		GetComponentsOnAwake ();


        //获取内测退款按钮
        transform.Find("_refundBtn").gameObject.SetActive(false);
        transform.Find("_refundBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The click fetches the latest cashout request status; only once the reply arrives is
            // a RefundPanel cloned, placed under this panel's parent with unit scale, zero
            // position and rotation and zero sizeDelta, and initialised with the raw reply.
            new HttpRequest().setUrl("gameServer", "/referralCashoutRequest/listLatestOneStatus").setMethod("GET").
                set("userId", MiraApplication.getInstance().userManager.me.id).
                setMask(true).
                setOnResponse((jo) =>{
                    RefundPanel panel = RefundPanel.GetClone();
                    RectTransform rt = panel.GetComponent<RectTransform>();
                    rt.SetParent(transform.parent);
                    rt.localScale = Vector3.one;
                    rt.localPosition = Vector3.zero;
                    rt.localRotation = Quaternion.identity;
                    rt.sizeDelta = Vector2.zero;

                    panel.init(jo);


                }).send();
            
        });

		initInstruments ();
    }

    public override void OnOpen()
    {
		_instrumentOnEnter = GlobalData.CurrInstrument;
        // The click event is sent only when TopPanel is among the canvas manager's panels.
        if (app.canvasManager.Contains(MiraPanel.TopPanel)) {
            UmengSender.Send_Click("首页-账户-打开");
        }

        new HttpRequest().setUrl("gameServer", "/referral/isEligible").setMethod("GET").
            set("userId", MiraApplication.getInstance().userManager.me.id).
            setMask(true).
            setOnResponse((jo) =>{
                // The reply's payload.eligible flag directly drives the refund button's visibility
                // on every open.
                bool data = (bool)jo["payload"]["eligible"];
                transform.Find("_refundBtn").gameObject.SetActive(data);
            }).send();
        app.audioManager.PlayMusic(clip_bg);
        Init();
        SendLog();
       
    }

    public override void OnClose()
    {
        app.audioManager.StopMusic();
        // logId starts as a placeholder and is replaced by the id the server returns to OnSendLog,
        // so the closing log refers to the entry created on open.
        if (!Http_Field.IsNullOrEmpty(logId))
        {
            SendLog();
        }
    }

    public override void OnFrozen()
    {
        base.OnFrozen();
        // Drops a pending orientation change while another panel covers this one.
        CancelInvoke("SetOrientation");
    }

    public override void OnResume()
    {
        base.OnResume();
        // Invoke looks the method up by name, so renaming SetOrientation silently breaks both this
        // and the CancelInvoke above.
        Invoke("SetOrientation", 1.0f);
    }

    private void SetOrientation()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
    }


	/// <summary>
	/// Every control is found by child name; a renamed child in the hierarchy breaks the lookup.
	/// </summary>
	void GetComponentsOnAwake() {
		btn_back = TransformHelper.FindChild<Button>(transform, "_BackButton");
		btn_weekRank = TransformHelper.FindChild<Button>(transform, "_RankWeekly");
		btn_totalRank = TransformHelper.FindChild<Button>(transform, "_RankTotal");
		btn_changeName = TransformHelper.FindChild<Button>(transform, "_ChangeNameButton");
		input_changeName = TransformHelper.FindChild<InputField>(transform, "_ChangeNameInput");
		txt_userName = TransformHelper.FindChild<Text>(transform, "_UserNameText");
		txt_userLevel = TransformHelper.FindChild<Text>(transform, "_UserLevelText");
		btn_musicCell = TransformHelper.FindChild<Button>(transform, "_MusicCellButton");
		txt_musicCell = TransformHelper.FindChild<Text>(transform, "_MusicCellCount");
		img_pitch = TransformHelper.FindChild<Image>(transform, "_PitchFrontImage");
		txt_pitch = TransformHelper.FindChild<Text>(transform, "_PitchText");
		img_rhythm = TransformHelper.FindChild<Image>(transform, "_RhythmFrontImage");
		txt_rhythm = TransformHelper.FindChild<Text>(transform, "_RhythmText");
		btn_pickCoin = TransformHelper.FindChild<Button>(transform, "_PickCoinButton");
		txt_pickCoin = TransformHelper.FindChild<Text>(transform, "_PickCoinCount");
		txt_rank = TransformHelper.FindChild<Text>(transform, "_RankText");
		txt_practiceTime = TransformHelper.FindChild<Text>(transform, "_TimeText");
		txt_beyond = TransformHelper.FindChild<Text>(transform, "_BeyondText");
	}

    private void Init()
    {
        LoadUserPerformance();

		// If the instrument changed while the panel was open, all maps are reloaded before going
		// to TopPanel; otherwise the previous panel is restored directly.
		btn_back.onClick.AddListener(() =>{
			if(_instrumentOnEnter == GlobalData.CurrInstrument) {
				app.canvasManager.SwitchToLastSwitchedPanel();
			}else{
				app.playgroundManager.LoadAllMap(() => {
					app.canvasManager.SwitchPanel(MiraPanel.TopPanel);
				});
			}
        });

        btn_pickCoin.onClick.AddListener(OnPickCoinButtonClick);
        btn_musicCell.onClick.AddListener(OnMusicCellButtonClick);

        btn_weekRank.onClick.AddListener(OnThisWeekPracticeButtonClick);
        btn_totalRank.onClick.AddListener(OnTotalPracticeButtonClick);

        btn_changeName.onClick.AddListener(OnChangeNameButtonClick);
        input_changeName.onEndEdit.AddListener(ChangeNameInputComplete);

        txt_userName.text = app.userManager.me.NickName;

        UpdateView();

        
    }

    /// <summary>
    /// Refreshes every stat from userManager.me; called once from Init and again each time
    /// performance data arrives.
    /// </summary>
    private void UpdateView()
    {
        MiraUser user = app.userManager.me;

        txt_userLevel.text = "Level " + user.myLevel.LevelNum;

        txt_musicCell.text = user.musicCell.ToString();
        txt_pickCoin.text = user.pickCoin.ToString();

        // pitchAvg and rhythmAvg are fractions used as image fill; the text shows them floored to
        // a percentage, e.g. 0.876 gives 87.
        img_pitch.fillAmount = user.pitchAvg;
        txt_pitch.text = Mathf.FloorToInt(user.pitchAvg * 100).ToString();

        img_rhythm.fillAmount = user.rhythmAvg;
        txt_rhythm.text = Mathf.FloorToInt(user.rhythmAvg * 100).ToString();

        // Ranks up to 100 show their number; anything larger shows the not-ranked text.
        txt_rank.text = user.practiceTimeThisWeekRank <= 100 ?
            string.Format("第  <size=74>{0}</size>  名", user.practiceTimeThisWeekRank)
            : "<size=74>未上榜</size>";

        // practiceTimeLifetime is split as minutes, e.g. 135 gives 2h 15min.
        int practiceTimeHour = user.practiceTimeLifetime / 60;
        int practiceTimeMinute = user.practiceTimeLifetime % 60;
        txt_practiceTime.text = string.Format("<size=74>{0}</size>h<size=74>{1}</size>min",
            practiceTimeHour, practiceTimeMinute);

        txt_beyond.text = "超越了" + Mathf.FloorToInt(user.practiceTimeBetterThanPercentageLifeTime * 100) + "%的音雄";



        // The placeholder states the renames left today as 3 minus the renames already made, e.g.
        // 1 used shows 2.
        input_changeName.placeholder.GetComponent<Text>().text =
            "请输入你的新昵称（今日剩余改名" +
            (3 - app.userManager.me.NicknameUpdatedTimesToday) +
            "次）";
    }

    /// <summary>
    /// Toggles between the name label with its edit button and the input field, so exactly one of
    /// the two is visible.
    /// </summary>
    private void SetEditable(bool isEditable)
    {
        btn_changeName.gameObject.SetActive(!isEditable);
        txt_userName.gameObject.SetActive(!isEditable);
        input_changeName.gameObject.SetActive(isEditable);
    }

    private void OnChangeNameButtonClick()
    {
        SetEditable(true);

        input_changeName.text = string.Empty;
        input_changeName.ActivateInputField();
    }

    private void ChangeNameInputComplete(string str)
    {
        // Empty input or an unchanged name sends nothing and leaves the input field showing.
        if (Http_Field.IsNullOrEmpty(str) ||
            str == app.userManager.me.NickName)
            return;

        UmengSender.Send_Click("账户-修改名称");

        Http_updateNicknameById http_u = new Http_updateNicknameById();
        http_u.userId = app.userManager.me.id;
        // The rename request carries the current instrument name along with the new nickname.
        http_u.instrumentName = GlobalData.CurrInstrument.ToString();
        http_u.nickname = str;
        http_u.SetRecieveHandle(OnChangeNameSuccess);
        http_u.SetHttpErrorHandle(OnChangeNameFail);
        app.server.TransferData<Http_updateNicknameById, Json_updateNicknameById>(http_u);
    }
    /// <summary>
    /// Any rename error is shown as the daily-limit message, whatever eMsg holds.
    /// </summary>
    protected void OnChangeNameFail(string eMsg)
    {
        SetEditable(false);

        MessageBox.Instance.Show(true).Set("已达到今日改名上限",
                                      "好     的",
                                      MessageBoxPanel.Style.Blue);
    }
    private void OnChangeNameSuccess(Json_updateNicknameById data)
    {
        // A null reply changes nothing but still leaves edit mode below; a reply counts one rename
        // and adopts the server's nickname rather than the typed one.
        if (data != null)
        {
            app.userManager.me.NicknameUpdatedTimesToday++;
            input_changeName.placeholder.GetComponent<Text>().text =
            "请输入你的新昵称（今日剩余改名" + 
                (3 - app.userManager.me.NicknameUpdatedTimesToday) +
                "次）";

            app.userManager.me.NickName = data.nickname;
            txt_userName.text = app.userManager.me.NickName;
        }
        SetEditable(false);
    }

    private void OnThisWeekPracticeButtonClick()
    {
        UmengSender.Send_Click("账户-本周时长");
        // The share type is stored on the canvas manager before the share panel is pushed; the two
        // practice buttons differ only in this type and their click event.
        app.canvasManager.profileShareType = ProfileShareType.ThisWeek;
        app.canvasManager.PushPanel(MiraPanel.ProfileSharePanel);
    }

    private void OnTotalPracticeButtonClick()
    {
        UmengSender.Send_Click("账户-总时长");
        app.canvasManager.profileShareType = ProfileShareType.Total;
        app.canvasManager.PushPanel(MiraPanel.ProfileSharePanel);
    }

    private void OnPickCoinButtonClick()
    {
        UmengSender.Send_Click("账户-拨片币-打开");
        app.canvasManager.PushPanel(MiraPanel.KryptonGoldPanel);
    }

    private void OnMusicCellButtonClick()
    {
        // The intro panel is cloned under this panel with unit scale and zero sizeDelta.
        RectTransform rt = MusicCellIntroPanel.getClone().GetComponent<RectTransform>();
        rt.SetParent(this.transform);
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector3.zero;
    }

    private void LoadUserPerformance()
    {
        Debug.Log("用户表现请求");
        Http_myPerformance http_p = new Http_myPerformance();
        http_p.userId = app.userManager.me.id;
        http_p.instrumentName = GlobalData.CurrInstrument.ToString();
        http_p.days = "-1";
        // The reply goes to OnLoadUserPerformance, which stores it on the user and redraws the
        // view.
        http_p.SetRecieveHandle(OnLoadUserPerformance);
        app.server.TransferData<Http_myPerformance, Json_myPerformance>(http_p);
    }
    protected void OnLoadUserPerformance(Json_myPerformance data)
    {
        app.userManager.me.SetData(data);

        Debug.Log("当前用户表现已读取");

        UpdateView();
    }

    string logId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
    public void SendLog()
    {
        string userId = app.userManager.me.id;
        Http_log_profilePageDuration http_p = new Http_log_profilePageDuration();
        http_p.userId = userId;
        http_p.logId = logId;
        http_p.SetRecieveHandle(OnSendLog);
        app.server.TransferData<Http_log_profilePageDuration, Json_log_profilePageDuration>(http_p);
    }
    public void OnSendLog(Json_log_profilePageDuration data)
    {
        logId = data.logId;
    }



	private void initInstruments(){
		
		// The progress bar's starting width is kept as its full length, then the bar is collapsed
		// to zero so progress can grow it back.
		download = transform.Find ("_download");
		progressRT = download.Find ("_fk").GetComponent<RectTransform> ();
		_imgLength = progressRT.sizeDelta.x;
		progressRT.sizeDelta = new Vector2 (0, progressRT.sizeDelta.y);

		download.gameObject.SetActive (false);

		// InstrumentBtn components are added at runtime to both buttons and set without animation
		// to match the current instrument.
		_guitarBtn = transform.Find ("_instruments/guitarBtn").gameObject.AddComponent<InstrumentBtn> ();
		_guitarBtn.GetComponent<Button> ().onClick.AddListener (guitarBtn_Click);
		_ukuleleBtn = transform.Find ("_instruments/ukuleleBtn").gameObject.AddComponent<InstrumentBtn> ();
		_ukuleleBtn.GetComponent<Button> ().onClick.AddListener (ukuleleBtn_Click);

		_guitarBtn.SetStateImmediately (GlobalData.CurrInstrument == Instrument.Guitar);
		_ukuleleBtn.SetStateImmediately (GlobalData.CurrInstrument == Instrument.Ukulele);

        // This disables only the InstrumentBtn component on the guitar button, not its Button.
        _guitarBtn.enabled = false;
    }

	private void initBk() {
		Transform container = transform.Find ("Bg/instrumentBk");
		for (int i = 0; i < container.childCount; i++) {
			// Destroy takes effect at the end of the frame, so the old children still exist while
			// the ThemeIniters below run.
			Destroy (container.GetChild (i).gameObject);
		}
		var themeIniters = GetComponents<ThemeIniter> ();
		for (int i = 0; i < themeIniters.Length; i++) {
			themeIniters [i].InitByCurrInstrument();
		}
	}

	private void guitarBtn_Click() {
        DownloadAndSwitchBg (Instrument.Guitar, () => {
		    SelectInstrument(Instrument.Guitar);
        });        
    }

	private void ukuleleBtn_Click() {
        DownloadAndSwitchBg (Instrument.Ukulele, () => {
		    SelectInstrument(Instrument.Ukulele);
        });

    }

    /// <summary>
    /// CurrInstrument is set before GetUserProfile and LoadUserPerformance because both read it for
    /// their instrumentName; WritePrefs then saves it.
    /// </summary>
    private void SelectInstrument(Instrument instrument) {
        app.playgroundManager.resetCourseIdx();
        app.userManager.plan.needRefresh = true;
		GlobalData.CurrInstrument = instrument;
        GetUserProfile();
        LoadUserPerformance ();
        GlobalData.WritePrefs();
		// initBk runs only as the guitar button's finish callback, so the background is rebuilt
		// once per switch, after the move animation.
		_guitarBtn.SetStateWithAnimation(instrument == Instrument.Guitar,initBk);
		_ukuleleBtn.SetStateWithAnimation(instrument == Instrument.Ukulele);
    }
    protected void OnLoadUserProfile(Json_UserProfile data)
    {
        // A reply with an empty _id is ignored; bool.Parse throws if the purchase flag isn't a
        // true or false string.
        if (!String.IsNullOrEmpty(data._id))
        {
            app.userManager.me.isStudyPlanProductPurchased = bool.Parse(data.isStudyPlanProductPurchased);
            Debug.Log("****************更新当前乐器礼包的购买状态");
        }
    }
    public void GetUserProfile()
    {
        // The stored login token is sent with the current instrument name.
        string token = PlayerPrefs.GetString("zenvaRelToken");
        Http_profile http_p = new Http_profile();
        http_p.token = token;
        http_p.instrumentName = GlobalData.CurrInstrument.ToString();
        http_p.SetRecieveHandle(OnLoadUserProfile);
        app.server.TransferData<Http_profile, Json_UserProfile>(http_p);
    }

    void DownloadAndSwitchBg(Instrument todownload, Action onComplete){
		// Resets and hides the progress bar before each download attempt.
		progressRT.sizeDelta = new Vector2 (0, progressRT.sizeDelta.y);
		download.gameObject.SetActive (false);

        string bundlePlatform = UConfig.BundlesPlatform;

        Logger.Log("debug", "---------------EnableUpdate:" + UConfig.EnableUpdate);

        // With updates enabled, bundles come from the configured remote root plus the platform
        // folder; otherwise from the streaming assets URL, each with its own info text.
        if (UConfig.EnableUpdate) {
            string bundleRemote = (string)UConfig.BundleConfig ["Remote"] + "/" + UConfig.BundlesPlatform;
            StartDownload (bundleRemote, StrRes.getText(31),todownload,onComplete);
        } else {
            string bundleStream = UConfig.GetStreamingAssetsURL ();
            StartDownload (bundleStream, StrRes.getText(33),todownload,onComplete);
        }
        
	}


	private HotUpdater hotUpdater;
	private Transform download;
	private RectTransform progressRT;
	private float _imgLength;
	void StartDownload(string bundleServer,string infoString,Instrument todownload,Action onComplete)
	{
		// Modules requested: base, common and the lowercase instrument name, e.g. "ukulele".
		string[] modules = new string[] {"base","common",todownload.ToString().ToLower()};
		hotUpdater = new HotUpdater ();
		hotUpdater.SetLocal (UConfig.BundlesFolder)
			.SetServer (bundleServer)
			.SetModules (modules)
			.SetOnError ((string err) => {
				Logger.Log ("hotupdate", "down load error:" + err);
				// Errors are logged and the same updater is resumed with 2f.
				hotUpdater.Resume (2f);
			})
			.SetOnTotalSize ((int size) => {
				// The bar appears only when the total size is positive.
				if (size > 0) {
					download.gameObject.SetActive (true);
					download.Find ("Text").GetComponent<Text> ().text = size > 0 ? infoString : string.Empty;
				}
			})
			.SetOnComplete (() => {
                download.gameObject.SetActive(false);
                // The bar is hidden before the caller's step runs, which for the instrument
                // buttons is SelectInstrument.
                onComplete.Invoke();
			})
			.SetOnProgress ((float p) => {
				// Progress is clamped to 0..1 and scales the bar width, e.g. 0.5 with a 300-wide
				// bar gives 150.
				float _p = Mathf.Clamp01 (p);
				progressRT.sizeDelta = new Vector2 (_p * _imgLength, progressRT.sizeDelta.y);
				Logger.Log ("hotupdate", "progress:" + p);
			})
			.Start ();
	}

	private class InstrumentBtn : MonoBehaviour {

		/// <summary>
		/// Assigned from Vector2, so z is 0 in both positions.
		/// </summary>
		private static Vector3 ActivePos = new Vector2 (-4f,-5f),DeactivePos =  new Vector2 (170f, -171f);
		private static Vector3 ActiveScale = Vector3.one, DeactiveScale = 0.516f * Vector3.one;

		private static float ActiveCircleAlpha = 0.6f, DeactiveCircleAlpha = 1f;
		private static Vector3 ActiveSpriteScale = Vector3.one, DeactiveSpriteScale = 1.134f * Vector3.one;

		private UnityEngine.UI.Graphic _circle;
		private Transform _spriteT;
		private Button btn;

		private void Awake () {
			_circle  = transform.Find ("circle").GetComponent<UnityEngine.UI.Graphic> ();
			_spriteT = transform.Find ("sprite").GetComponent<Transform> ();
			btn = GetComponent<Button> ();
		}

		public void SetStateWithAnimation (bool active,Action onFinish = null){
			setState (active, 0.2f,onFinish);
		}

		public void SetStateImmediately (bool active) {
			setState (active, 0);
		}

		/// <summary>
		/// Disables the Button for the whole animation; after the move completes, onFinish runs,
		/// and the Button is re-enabled only when inactive, so the selected instrument can't be
		/// clicked again. SetStateImmediately passes a duration of 0.
		/// </summary>
		void setState (bool active,float AnimDuration, Action onFinish = null){

			btn.enabled = false;

			Vector3 scale = active ? ActiveScale : DeactiveScale;
			Vector3 pos = active ? ActivePos : DeactivePos;
			float circleAlpha = active ? ActiveCircleAlpha : DeactiveCircleAlpha;
			Vector3 spriteScale = active ? ActiveSpriteScale : DeactiveSpriteScale;

            transform.DOLocalMove (pos, AnimDuration).OnComplete (()=>{
				if (onFinish != null) 
					onFinish ();
				if (!active)
					btn.enabled = true;
			});

			transform.DOScale (scale,AnimDuration);

			transform.Find ("circle").GetComponent<Image> ().DOFade (circleAlpha, AnimDuration);

			transform.Find ("sprite").DOScale (spriteScale, AnimDuration);
		}

	}


}
