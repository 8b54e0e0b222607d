using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using DragonBones;

public class LoginPanel : Panel {
	
	/// <summary>
	/// Set in Awake and read through GetInstance, which LoginBoard calls on login failure. It is
	/// null before any LoginPanel has woken.
	/// </summary>
	static LoginPanel _instance;

	public LoginBoard loginBoard;
	public CheckVersion checkVersion;
	public GameObject mandatoryGo;
	public GameObject optionalGo;
	[HideInInspector]
	public string downloadLink;
	

	private Transform _contentT;
	private Transform _guitarAnimParent;
	private GameObject _bgAnim;
	private Animator _guitar2Anim;
	private const string DefaultAnimName = "animation0";

	bool readyToCheckVersion = false;

	/// <summary>
	/// 返回面板实例
	/// </summary>
	/// <returns></returns>
	public static LoginPanel GetInstance() {
		return _instance;
	}

	#region UI生命周期
	void Awake () {
		_instance = this;

        _contentT = transform.Find("_content");
        _contentT.gameObject.SetActive(true);
        _guitarAnimParent = _contentT.Find("_login/_anims");
		_bgAnim = _contentT.Find("_login/_bk").gameObject;
        _bgAnim.SetActive(false);
        // Every child of _content starts hidden, and later steps show one section at a time with
        // ActiveOnly ("_instruments", "_download", "_login").
        _contentT.HideAllChildren();

        checkVersion.gameObject.SetActive(false);

        CheckVersion();
	}

	public override void OnOpen () {
		app.canvasManager.isFirstTimeEnteringTopPanel = true;

		// The request is sent only while EncryptTool.k is null or empty, and the decrypted
		// "payload"/"lodId" value from the response is stored there. An error leaves it empty, so
		// the next OnOpen sends the request again.
		if (string.IsNullOrEmpty(EncryptTool.k))
		{
			var request = new HttpRequest();
			request
				.setUrl("gameServer", "staticFile/createOneLog")
				.setMethod("GET")
				.setOnResponse(json => {
					EncryptTool.k = AESDecyptor.DecryptHexString2String((string)json["payload"]["lodId"]);
				})
				.setOnError(errMsg => {
					Logger.Log("http", "Get k logid error");
					ServerInterface.Instance.notifyHttpError(errMsg);
				});
			request.send();
		}
	}

	public override void OnClose () {

	}
	#endregion

	private void CheckVersion() {
        
		// The flag is raised before the request is sent, so the CheckVersionInfo wait loop ends at
		// once when the response arrives.
		readyToCheckVersion = true;
		Http_CheckVersion http_CheckVersion = new Http_CheckVersion();
		http_CheckVersion.SetRecieveHandle((data) => {
			// The coroutine is started by its name as a string with the response as its argument,
			// so renaming CheckVersionInfo needs this string changed too.
			StartCoroutine("CheckVersionInfo", data);
		});
		app.server.TransferData<Http_CheckVersion, Json_CheckVersion>(http_CheckVersion);
	}

	public void OnAppUpdateFinished() {
		
        checkVersion.gameObject.SetActive(false);

        if (GlobalData.CurrInstrument == Instrument.Null)
        {
            // With no stored instrument, only the instrument choice is shown and the flow waits
            // for a click. The choice is written to prefs before the download starts, so later
            // runs skip this step.
            _contentT.ActiveOnly("_instruments");
            Button guitarBtn = _contentT.Find("_instruments/Guitar").GetComponent<Button>();
            Button ukuleleBtn = _contentT.Find("_instruments/Ukulele").GetComponent<Button>();

            guitarBtn.onClick.AddListener(() =>
            {
                GlobalData.CurrInstrument = Instrument.Guitar;
                GlobalData.WritePrefs();
                ToDownloadUI();
            });

            ukuleleBtn.onClick.AddListener(() =>
            {
                GlobalData.CurrInstrument = Instrument.Ukulele;
                GlobalData.WritePrefs();
                ToDownloadUI();
            });
        }
        else
        {
            ToDownloadUI();
        }
	}

	public void OnBundleUpdateFinished() {
		StartCoroutine(ToLoginUI());
		
	}

	////////////
	private IEnumerator ToLoginUI() {
        _contentT.ActiveOnly("_login");
        _guitarAnimParent.HideAllChildren();

		Transform guitar1T = _guitarAnimParent.GetChild(0);
		// The intro scales with screen height against 1080 but never shrinks: a 720-pixel height
		// gives 0.67, which is clamped to 1, while 1440 gives 1.33.
		float ratio = (float)Screen.height / 1080;
		if(ratio < 1) {
			ratio = 1f;
		}
		
		Vector3 scale = ratio * Vector3.one;
		guitar1T.localScale = scale;
		UnityArmatureComponent guitar1 = guitar1T.GetComponentInChildren<UnityArmatureComponent>();

		Transform guitar2T = _guitarAnimParent.GetChild(1);
		guitar2T.localScale = scale;
        _guitar2Anim = guitar2T.GetComponent<Animator>();

		// The wait ends 0.2 s before the first animation's total time, so the next step starts
		// just ahead of its end.
		float time = guitar1.animation.GetState(DefaultAnimName).totalTime - 0.2f;
        // The stored token is read up front, and whether it is present decides below between
        // automatic login and showing the board.
        string zenvaRelToken = PlayerPrefs.GetString("zenvaRelToken");
        yield return null;

		_guitarAnimParent.ActiveOnly(0);
		guitar1.animation.GotoAndPlayByTime(DefaultAnimName, 0.0f, 1);

		CanvasScaler scaler = app.canvasManager.GetComponent<CanvasScaler>();
		float lastMatch = scaler.matchWidthOrHeight;
		// The canvas matches height only while the intro plays. The earlier match value is
		// restored in whichever delayed callback runs.
		scaler.matchWidthOrHeight = 1;
        StartCoroutine("AddSFX");
        if (!string.IsNullOrEmpty(zenvaRelToken)) {
			CallLater(time, () => {
				scaler.matchWidthOrHeight = lastMatch;
				_bgAnim.gameObject.SetActive(true);
				loginBoard.Login(zenvaRelToken);
			});
		} else {
			CallLater(time, () => {
				scaler.matchWidthOrHeight = lastMatch;
				_guitarAnimParent.ActiveOnly(1);
				_bgAnim.gameObject.SetActive(true);

                // The login board is enabled 0.1 s before the second animator's first clip ends.
                float loginAnimTime = _guitar2Anim.runtimeAnimatorController.animationClips[0].length - 0.1f;
                CallLater(loginAnimTime, EnableLoginUI);

                _guitar2Anim.Play(DefaultAnimName);
				
				
			});
		}
	}

	private IEnumerator CheckVersionInfo(Json_CheckVersion data) {
		while(!readyToCheckVersion) {
			yield return 0;
		}

		downloadLink = data.downloadLink;
		// Flags are checked in priority order: offline wins over a forced update, which wins over
		// a recommended update. Only a response with none of them set continues to
		// OnAppUpdateFinished here, and the offline case passes true to ShowDescription and ends
		// the coroutine.
		if (data.isOffline)
		{
			checkVersion.gameObject.SetActive(true);
			checkVersion.ShowDescription(data.offlineDescription, true);
			yield break;
		} else if(data.forcedUpdate) {
			checkVersion.gameObject.SetActive(true);
			checkVersion.ShowDescription(data.forcedUpdateDescription, false);
			mandatoryGo.SetActive(true);
		} else if(data.recommendedUpdate) {
			checkVersion.gameObject.SetActive(true);
			checkVersion.ShowDescription(data.recommendedUpdateDescription, false);
			optionalGo.SetActive(true);
		} else {
			OnAppUpdateFinished();
		}
	}

    IEnumerator AddSFX()
    {
        yield return new WaitForSeconds(1f);
        app.audioManager.PlayLoginGuitarSound();
    }

    private void ShowLogo() {
        // Used after a failed automatic login: the clip is set to loop, and playback jumps to 99%
        // of it on layer 0, so the logo shows without replaying the intro.
        AnimationClip clip = _guitar2Anim.runtimeAnimatorController.animationClips[0];
        clip.wrapMode = WrapMode.Loop;

        if (!_bgAnim.gameObject.activeSelf)
        {
            _bgAnim.gameObject.SetActive(true);
        }
        _guitar2Anim.Play(DefaultAnimName, 0, 0.99f);
    }

	/// <summary>
	/// 激活login UI
	/// </summary>
	public void EnableLoginUI() {
		
		loginBoard.gameObject.SetActive(true);
        loginBoard.OpenAndInit(this);
	}

    public void onAutoLoginFail()
    {
        _guitarAnimParent.ActiveOnly(1);

        ShowLogo();
        EnableLoginUI();
    }

    private void ToDownloadUI() {
        Logger.Log("debug", "---------------EnableUpdate:" + UConfig.EnableUpdate);
        if (UConfig.EnableUpdate)
        {
            // With updates enabled, bundles come from the configured "Remote" address plus "/" and
            // the platform folder. Otherwise they come from the StreamingAssets URL, with
            // different text resources for the messages.
            string url = (string)UConfig.BundleConfig["Remote"] + "/" + UConfig.BundlesPlatform;
            StartDownload(url, StrRes.getText(31), StrRes.getText(32));
        }
        else
        {
            string url = UConfig.GetStreamingAssetsURL();
            StartDownload(url, StrRes.getText(33), StrRes.getText(34));
        }
    }

	private RectTransform progressRT;
	private void StartDownload(string bundleServer, string infoString, string completeString) {
		progressRT = _contentT.Find("_download/progress").GetComponent<RectTransform>();
		// The bar's designed width is read once as its full length, and then the bar is collapsed
		// to zero. Progress p scales that length, so p = 0.25 on a 400-wide bar gives 100.
		float progressLength = progressRT.sizeDelta.x;
        progressRT.sizeDelta = new Vector2(0, progressRT.sizeDelta.y);
        progressRT.gameObject.SetActive(true);
		float height = progressRT.sizeDelta.y;
		string[] modules = GlobalData.installedModules.ToArray();
		HotUpdater hotUpdater = new HotUpdater();
        int totalSize = 0;

		Text infoTxt = _contentT.Find("_download/_text").GetComponent<Text>();
		infoTxt.text = string.Empty;
		hotUpdater
		.SetLocal(UConfig.BundlesFolder)
		.SetServer(bundleServer)
		.SetModules(modules)
		.SetOnError(err=> {
			Logger.Log("hotupdate", "download error:" + err);
			// Download errors are logged, and the updater is resumed instead of ending the flow.
			hotUpdater.Resume(2);
		})
		.SetOnTotalSize(size=> {
            Logger.Log("debug", "totalSize:" + size);
			totalSize = size;
            // The download screen and info text appear only when there is something to fetch; a
            // total size of 0 keeps the current screen.
            if (totalSize > 0) {
				infoTxt.text = infoString;
				_contentT.ActiveOnly("_download");
			}
        })
		.SetOnStartOne(file=> {
			Logger.Log("debug", "StartOne:" + file);
		})
		.SetOnProgress(p=> {
			progressRT.sizeDelta = new Vector2(p * progressLength, height);
		})
		.SetOnComplete(()=> {
            progressRT.sizeDelta = new Vector2(progressLength, height);

            // If data was downloaded, the completion text shows for one second before moving on
            // through Invoke by method name. If nothing was downloaded, the login UI starts at
            // once.
            if (totalSize > 0) {
				_contentT.Find("_download/_text").GetComponent<Text>().text = completeString;
				Invoke("OnBundleUpdateFinished", 1);
			} else {
				OnBundleUpdateFinished();
			}
		})
		.Start();
	}

	#region user terms
	public void OpenUserTerms() {
		userTermsGo.SetActive(true);
	}

	public void CloseUserTerms() {
		userTermsGo.SetActive(false);
	}

	public Toggle toggle;
	public GameObject userTermsGo;
	public GameObject userTermsHintGo;
	public bool CheckUserTermsToggle() {
		// Every LoginBoard login path calls this first. With the toggle off, it shows the hint and
		// the login is dropped, not queued.
		if (!toggle.isOn) {
			userTermsHintGo.SetActive(true);
			return false;
		}
		return true;
	}

	public void CloseUserTermsHint() {
		userTermsHintGo.SetActive(false);
	}
	#endregion

    private void OnDestroy()
    {
        // Stops both players held by app.videoManager when this panel is destroyed.
        app.videoManager.StopVideoPlayer();
    }

    private void CallLater (float time, Action callback) {
		StartCoroutine(coCallLater(time, callback));
	}

	private IEnumerator coCallLater(float time, Action callback) {
		// WaitForSeconds uses scaled time, and the callback never runs if this object is
		// deactivated or destroyed before the delay ends, because its coroutines stop then.
		yield return new WaitForSeconds(time);
		callback();
	}
}
