/*
 * Runs the tuner screen on top of a native pitch tracker. Start asks for record permission; on
 * success the native tuner starts with an Android buffer size and the current instrument, and it
 * calls the static UpdateTuner with pitch, salience and volume. UpdateTuner queues its work onto
 * Unity's update loop, where it drives the mic meter, matches the pitch to a string through
 * GuitarHeadVC, updates MatchVC and feeds logEmitor, which times each string's match and sends the
 * duration to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using System;
using DG.Tweening;

public class TunerManager : MiraElement
{
	//单例模式，便于其他脚本调用
	private static TunerManager instance = null;

	//非静态部分
	private GuitarHeadVC guitarHead;
	private MatchVC  matchView;
	private MicStatus micStatus;

	private long pitchStartTime =0;



	private Text resultText;//!<琴弦匹配结果
	private Text hintText;
	private Toggle switchToggle;
	private Text toggleLable;
	private Image toggleImage;

	private float volume;
	float matchDuration = 0.5f;
	float matchTimer;
	int matchCounter;

	MicAnalyzer micAnalyzer;
	bool isInit;
	/// <summary>
	/// Number of tuner callbacks skipped after each reported match.
	/// </summary>
	const int maxPassTime = 50;
	int passTime =0;

	public delegate int DummyDelegate();

	public delegate int OnTunerUpdateDelegate (float midiPitch, float salience,float volume);
	private OnTunerUpdateDelegate tunercbDelegate;

	AndroidJavaObject activity = (new AndroidJavaClass ("com.unity3d.player.UnityPlayer")).GetStatic<AndroidJavaObject> ("currentActivity");
	AndroidJavaObject androidUtils = new AndroidJavaClass ("com.zenvarel.milulib.Utils");
	int lastIndex = -1;
	/// <summary>
	/// One flag per string, set when that string's match time is logged; TunerPanel reads it on
	/// close.
	/// </summary>
	public bool[] logMatchPitch = new bool[6];

	Note manualNote = null;
	bool isAutomatic = true;
	/// <summary>
	/// Seconds of frame time during which callbacks are dropped; set to 1 on every mode switch.
	/// </summary>
	float showTime = 0.5f;
	Note note;


	[DllImport("audio_player")]
	static extern int Android_MiMuAU_InitTuner(int buffersize,OnTunerUpdateDelegate UpdateTunerDelegate,int tunerType);
	[DllImport("audio_player")]
	static extern int Android_MiMuAU_EndTuner();
	// Use this for initialization
	void Awake () {
        // UpdateTuner always acts on the first instance stored here.
        if (instance == null)
            instance = this;
        // Holding the delegate in a field keeps it reachable for as long as this component lives,
        // while native code holds a pointer to it.
        tunercbDelegate = UpdateTuner;
		for (int i=0; i<logMatchPitch.Length; i++) {
			logMatchPitch [i] = false;
		}
		pitchStartTime = 0;
		lastIndex = -1;
		matchView =  TransformHelper.FindChild<Transform>(transform,"MatchView").GetComponent<MatchVC> ();
		micStatus = TransformHelper.FindChild<Transform>(transform,"MicStatus").GetComponent<MicStatus> ();
		resultText = TransformHelper.FindChild<Transform>(transform,"ResultText").GetComponent<Text> ();
		hintText = TransformHelper.FindChild<Transform>(transform,"HintText").GetComponent<Text> ();
		switchToggle = TransformHelper.FindChild<Transform>(transform,"Switch").GetComponent<Toggle> ();
		toggleLable = TransformHelper.FindChild<Transform>(switchToggle.transform,"Label").GetComponent<Text> ();
		toggleImage = TransformHelper.FindChild<Image> (switchToggle.transform,"bg_image");
		UnityThread.initUnityThread ();

	}

	void Start() {
		guitarHead = transform.Find("InstrumentMt").GetChild(0).GetComponent<GuitarHeadVC>();
		hintText.text = "现在是自动模式,请拨动琴弦";
		micAnalyzer = GetComponent<MicAnalyzer> ();
		matchTimer = matchDuration;
		isInit = false;
		PermissionUtils.AskPermission (this.name,"RecordPermissionCallback");
	}

	public long getTimeMills(){
		// Milliseconds since the Unix epoch in UTC.
		TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
		long ms = Convert.ToInt64(ts.TotalMilliseconds);
		return ms;
	}


	public void RecordPermissionCallback(string state){
		if(state.Equals(PermissionUtils.SUCCESS)){

			// isInit gates both UpdateTuner's work and the native shutdown in OnDestroy.
			int bufferSize = androidUtils.CallStatic<int> ("getAudioBufferSize",activity);
			Android_MiMuAU_InitTuner(bufferSize,tunercbDelegate,(int)GlobalData.CurrInstrument);
			isInit = true;
		}else{
			returnBack ();
		}
	}

	public void returnBack(){
		GetComponent<TunerPanel>().OnBackButtonClick();
	}


	public void OnSwitchToggleValueChange(){
		guitarHead.Reset ();
		matchView.Reset ();
		showTime = 1;
		matchView.isStartTuner = false;
		if (switchToggle.isOn) {
			toggleImage.color = new Color (190 / 255f, 60 / 255f, 56 / 255f);
			toggleImage.transform.GetChild (0).GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-25, 0);
			toggleLable.text = "自 动";
			hintText.text = "现在是自动模式,请拨动琴弦";

		} else {
			toggleImage.color = new Color (47 / 255f, 74 / 255f, 150 / 255f);
			toggleImage.transform.GetChild (0).GetComponent<RectTransform> ().anchoredPosition = new Vector2 (25, 0);
			toggleLable.text = "手 动";
			hintText.text = "现在是手动模式,请先选择需要调的弦扭";
		}
		manualNote = null;
		// Manual mode starts with no selected string until one is clicked.
		isAutomatic = switchToggle.isOn;
	}

	public void OnClickNote(Note note){
		if (isAutomatic)
			return;
		if (manualNote != null) {
			manualNote.ResetNote ();
		}
		manualNote = note;
		// Accuracy 0 never matches, so this only restarts the note's count and shows it selected.
		manualNote.EvalMatch (manualNote.midiPitch, 0, 0);
	}

	//重播log显示指引内容
	public void OnClickShowNavigation(){		
		app.guideManager.guideItem.TunerPanelGuide1();
	}

	public void logEmitor(Note note,bool isMatched){
		if (isMatched) {
			passTime = maxPassTime;
		}
		long time = getTimeMills ();
		int index = note._string_Num;
		// The first report only starts the clock; a report for a different string restarts it for
		// that string.
		if (pitchStartTime == 0 || lastIndex == -1) {
			lastIndex = index;
			pitchStartTime = time;
			return;
		}
		if (index != lastIndex) {
			pitchStartTime = time;
			lastIndex = index;
		} else if (note.GetIsMatched() && isMatched) {
			long log = time - pitchStartTime;                                       
			logMatchPitch[index -1] = true;
			MobileLogUtils.Log ("match my Log = " + log+";;; index = "+index);
			Http_log_tunerSingleDuration httpData = new Http_log_tunerSingleDuration();
            httpData.userId = app.userManager.me.id;
            httpData.index = index.ToString();
            httpData.duration = log.ToString();
            httpData.flag = isAutomatic.ToString();

            app.server.TransferData<Http_log_tunerSingleDuration, Json_log_tunerSingleDuration>(httpData);

			// Zeroing the start time makes the next report start a new clock.
			pitchStartTime = 0;
			index = -1;
		}


	}



    private void OnDestroy() {
		if (!isInit)
			return;
		Android_MiMuAU_EndTuner ();
	}

	//回调更新函数
    [AOT.MonoPInvokeCallback(typeof(OnTunerUpdateDelegate))]
    public static int UpdateTuner(float midiPitch, float salience, float volume)
    {
		
		// The work is queued through UnityThread to run during Update rather than on the calling
		// thread.
		UnityThread.executeInUpdate (()=>{
			if(!instance.isInit)
				return;
			if (instance.showTime > 0) {
				instance.showTime -= Time.deltaTime;
				return;
			}
			if (instance.guitarHead.GetTunerResult () && !instance.resultText.gameObject.activeSelf) {
				instance.resultText.gameObject.SetActive (true);
			}
			instance.micStatus.SetMicStatus (volume);

			// After a match, the next 50 callbacks only update the meter and result text.
			if (instance.passTime > 0) {
				MobileLogUtils.Log ("instance.passTime ");
				instance.passTime--;
				return;
			}

			if (instance.isAutomatic) {
				instance.note = instance.guitarHead.MatchNotes (midiPitch, salience);
			} else {
				instance.note = instance.guitarHead.MatchNotes (instance.manualNote, midiPitch, salience);
			}
			if (instance.note != null) {
				if (instance.isAutomatic) {
					instance.matchView.EvalMatch (instance.note,instance.note);
					instance.logEmitor (instance.note,false);
				} else {
					instance.matchView.EvalMatch (instance.manualNote, instance.note);
					instance.logEmitor (instance.manualNote,false);
				}
				instance.matchTimer = instance.matchDuration;
			} else {
				// Views reset once no note has been found for 0.5 s of frame time; the guitar head
				// resets only in automatic mode.
				if (instance.matchTimer > 0) {
					instance.matchTimer -= Time.deltaTime;
					if (instance.matchTimer <= 0) {
						if (instance.isAutomatic) {
							instance.guitarHead.Reset ();
						}
						instance.matchView.Reset ();
					}
				}
				// In manual mode each callback without a note clears the selected note's count and
				// redraws it as selected.
				if (!instance.isAutomatic) {
                    if(instance.manualNote != null) {
					    instance.manualNote.ResetNote ();
					    instance.manualNote.EvalMatch (0f, 0f, 0);
                    }
				}
			}
		});
        return 0;
	}
}
