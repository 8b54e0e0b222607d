/*
 * Runs the practice screen's play/pause toggle, which also hosts the replay, tuner, mode-switch
 * and note-name buttons and shows the score when a run ends. Awake stores itself as the static
 * instance and wires every button. Toggling on resumes PracticeManager and hides the menu and play
 * icon; toggling off pauses and shows them. ShowScorePanel chooses between a short in-place
 * practice score and the full score panel, during which this control is hidden until the panel
 * closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayToggle : MiraElement {
    private PracticeManager practiceM;
    private Toggle toggle;
    private CanvasGroup canvasGroup;
    private GameObject menuGo;

    private Button againBtn;
    private Button tunerBtn;
    private Button modelBtn;
    private Button noteNameBtn;

    private Image noteBg;
    private Text noteText;

    private Image playImage;
    private Image modelImage;
    private Text modelText;

    private static PlayToggle instance;

    //计数
    private int practiceCount = 1;
    public Sprite practiceModelSprite;
    public Sprite performanceModelSprite;
    private string practiceModelStr = "练  习";
    private string performanceModelStr = "演  奏";

    public static PlayToggle GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Gates the server log on resume. It starts false, and SetValue clears it while changing the
    /// value so code-driven changes are not logged.
    /// </summary>
    [HideInInspector]
    public bool logEnabled = false;

    void Awake() {
        instance = this;
        practiceM = PracticeManager.getInstance ();
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(OnValueChange);
        canvasGroup = GetComponent<CanvasGroup>();
        menuGo = TransformHelper.FindChild<Transform>(transform, "_MenuBg").gameObject;

        againBtn = TransformHelper.FindChild<Button>(transform, "_Again");
        againBtn.onClick.AddListener(Again);

        tunerBtn = TransformHelper.FindChild<Button>(transform, "_Tuner");
        tunerBtn.onClick.AddListener(OnClickTuner);

        modelBtn = TransformHelper.FindChild<Button>(transform, "_Model");
        modelBtn.onClick.AddListener(OnClickModel);
        modelImage = TransformHelper.FindChild<Image>(modelBtn.transform, "_modelImage");
        modelText = TransformHelper.FindChild<Transform>(modelBtn.transform, "_modelText").GetComponent<Text>();

        noteNameBtn = TransformHelper.FindChild<Button>(transform, "_NoteName");
        noteNameBtn.onClick.AddListener(OnClickNoteName);
        noteBg = TransformHelper.FindChild<Image>(noteNameBtn.transform, "_noteBg");
        noteText = TransformHelper.FindChild<Transform>(noteNameBtn.transform, "_noteText").GetComponent<Text>();

        playImage = TransformHelper.FindChild<Image>(transform, "_Play");
    }

    public void OnValueChange(bool isOn) {
        // Ignores changes until PracticeManager has finished initializing.
        if (!this.practiceM.isInit) {
            return;
        }
        // The menu and the play icon are both visible only while paused.
        menuGo.SetActive(!toggle.isOn);
        if (toggle.isOn) { //开始
			if (logEnabled) {
				#region 添加日志
				Http_PracticeLogEvent.LogEventToServer(practiceM.practice.mp3Id, "pause");
				#endregion
			}
            practiceM.ToggleOn();
        } else { //暂停
            UmengSender.Send_Click("通用-学习/练习/演奏-暂停按钮");
            practiceM.ToggleOff();
        }
        playImage.enabled = !toggle.isOn;
    }

    //修改是否外部接口
    public void SetValue(bool toggleValue) {
        // Setting isOn raises onValueChanged synchronously, so OnValueChange runs while logEnabled
        // is false; an unchanged value returns before that.
        if (toggleValue == toggle.isOn) return;
		logEnabled = false;
        toggle.isOn = toggleValue;
		logEnabled = true;
    }


	//显示错误（错音个数，节奏正确率N%） / 显示分数面板（显示星星和具体数值）
	public void ShowScorePanel() {
		// Practice mode shows a short inline result and resumes; other modes open the score panel
		// only when tablatureVC.IsSend() allows it.
		if (practiceM.ModelType == ModelType.Practice) {
			StartCoroutine ("ShowPracticeScore");
		} else {
            if (!practiceM.tablatureVC.IsSend()) return;

			StopCoroutine ("SendScore");
			StartCoroutine ("SendScore");
		}
	}

	/// <summary>
	/// Shows the result for two seconds, resets roll counts, then resumes after one more frame.
	/// </summary>
	private IEnumerator ShowPracticeScore() {
		practiceM.tablatureVC.ShowPracticeScore ();
		yield return new WaitForSeconds (2);
		practiceM.tablatureVC.DisablePracticeScore ();
		practiceM.tablatureVC.ResetRollsCount ();
		yield return null;
		practiceM.ToggleOn ();
	}

    /// <summary>
    /// Scores are copied into practiceState first, then the lesson is finished and roll counts are
    /// reset.
    /// </summary>
    private IEnumerator SendScore() {
        practiceM.practiceState.score = practiceM.tablatureVC.GetScore();
        practiceM.practiceState.pitchScore = practiceM.tablatureVC.GetPitch();
        practiceM.practiceState.rhythmScore = practiceM.tablatureVC.GetRhythm();
        practiceM.practiceState.progress = practiceM.tablatureVC.GetProgress();

        app.playgroundManager.FinishCurrentLesson();

        practiceM.tablatureVC.ResetRollsCount();

        // Hides this control and blocks input to it while the score panel is up; OnEnable restores
        // it if disabling cuts the coroutine off.
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        yield return null;

        OpenScorePanel();
        //send level value
        string levelID;
        // The level id uses one-based course and lesson order, e.g. orders 0 and 2 give "1_3";
        // scores below 0.6 count as a failed level.
        levelID = (app.playgroundManager.GetCourseData().order + 1) + "_" + (app.playgroundManager.GetLessonData().order + 1);
        if (practiceM.practiceState.score < 0.6) {
            Umeng.GA.FailLevel(levelID);
        } else {
            Umeng.GA.FinishLevel(levelID);
        }
        // After one frame, polls every frame until ScorePanel is no longer the top panel, then
        // shows the control again.
        yield return null;
        //等待OpenScorePanel关闭
        while (app.canvasManager.CheckTopPanel (MiraPanel.ScorePanel)) {
            yield return null;
        }
        //重置canvasGroup状态
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// Restores the visibility that SendScore may have left hidden.
    /// </summary>
    void OnEnable() {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    void OnDestroy() {
		StopCoroutine ("SendScore");
		StopCoroutine ("ShowPracticeScore");
    }

    //重进重置
    public void Again() {
		#region 添加日志
		Http_PracticeLogEvent.LogEventToServer(practiceM.practice.mp3Id, "replay");
		#endregion
        replay();
    }

    /// <summary>
    /// Restarts playback from position 0 and resets roll counts.
    /// </summary>
    private void replay() {
        UmengSender.Send_Click("通用-学习/练习/演奏-重来");
        // Practice replays increment the count; any other mode resets it to 0.
        if (practiceM.ModelType == ModelType.Practice)
        {
            this.practiceCount++;
        }
        else
        {
            this.practiceCount = 0;
        }
        practiceM.SliderFinishedDragging(0);
        practiceM.tablatureVC.ResetRollsCount();
    }

    //进入调音设备
    void OnClickTuner() {
        UmengSender.Send_Click("通用-学习/练习/演奏-调音(从PracticePanel进入TunerPanel)");
		#region 添加日志
		Http_PracticeLogEvent.LogEventToServer(practiceM.practice.mp3Id, "tuner");
		#endregion
        app.canvasManager.SwitchPanel (MiraPanel.TunerPanel);
    }

    /// <summary>
    /// Shows the sprite and label of the other mode: in performance mode the button shows the
    /// practice ones.
    /// </summary>
    public void OnSwitchModel(bool isPerformance)
    {
        if (isPerformance)
        {
            modelImage.sprite = practiceModelSprite;
            modelImage.SetNativeSize();
            
            modelText.text = practiceModelStr;
        }
        else
        {
            modelImage.sprite = performanceModelSprite;
            modelImage.SetNativeSize();
            
            modelText.text = performanceModelStr;
        }
    }
    //切换模式
    public void OnClickModel() {
        string mp3Id = practiceM.practice.mp3Id;
        // Order matters: switching to performance reports the count before replay sees the new
        // mode and resets it. Example: starting at 1, two replays send "3", then the count becomes
        // 0; switching back to practice makes it 1.
        if (this.practiceM.ModelType == ModelType.Practice)
        {
            UmengSender.Send_Click("通用-学习/练习/演奏-表演模式");
            this.practiceM.SetModelType(ModelType.Performance);
            #region 添加日志
            Http_PracticeLogEvent.LogEventToServer(mp3Id, "performanceMode");
            #endregion
            //发送练习次数
            this.SendPracticeTimes();
        }
        else
        {
            UmengSender.Send_Click("通用-学习/练习/演奏-练习模式");
            this.practiceM.SetModelType(ModelType.Practice);
            #region 添加日志
            Http_PracticeLogEvent.LogEventToServer(mp3Id, "practiceMode");
            #endregion
        }
        replay();
 
    }

    //音名提示
    void OnClickNoteName() {
        //更改PracticeManager中的TabulatureVC单键提示
        practiceM.tablatureVC.SetIsShowNoteName();
    }

    /// <summary>
    /// When on, the background takes the color the text has when off, and the text turns white.
    /// </summary>
    public void SetNoteNameBtnShow(bool isShowNoteName) {
        if (isShowNoteName) {
            noteBg.color = new Color(243f / 255, 198f / 255, 65f / 255);
            noteText.color = Color.white;
        } else {
            noteBg.color = new Color(30f / 255, 36f / 255, 82f / 255);
            noteText.color = new Color(243f / 255, 198f / 255, 65f / 255);
        }
    }

    //发送练习次数
    private void SendPracticeTimes()
    {
        // The count is sent as a string, and the response handler does nothing.
        Http_PracticeTimesLog httpObj = new Http_PracticeTimesLog();
        httpObj.userId = this.app.userManager.me.id;
        httpObj.targetType = "practice";
        httpObj.targetId = this.app.playgroundManager.GetLessonData().id;
        httpObj.count = this.practiceCount.ToString();
        httpObj.SetRecieveHandle(OnSendPracticeTimes);
        ServerInterface.Instance.TransferData<Http_PracticeTimesLog, Json_PracticeTimesLog>(httpObj);
    }

    private void OnSendPracticeTimes(Json_PracticeTimesLog data)
    {
    }

    //显示分数面板
    private void OpenScorePanel() {
        // Pushes ScorePanel, then reads the scores from the lesson state held by the playground
        // manager and fills the panel through its singleton.
        PlaygroundManager playgroundM = app.playgroundManager;
        PracticeState practiceState = playgroundM.GetLessonState() as PracticeState;
        app.canvasManager.PushPanel(MiraPanel.ScorePanel);

        float score = practiceState.score;
        float pitachScore = practiceState.pitchScore;
        float rhythmScore = practiceState.rhythmScore;
        string mapName = playgroundM.GetMapData().mapName;
        CourseType courseType = playgroundM.GetCourseData().type;
        LessonType lessonType = playgroundM.GetLessonData().type;
        float highScore = practiceState.highestScore;
        ScorePanel.GetInstance().Show(score, pitachScore, rhythmScore, highScore, mapName, courseType, lessonType);
    }
}
