/*
 * Runs the end-of-level score screen. Show turns the 0–1 scores into whole percentages, derives
 * the star level, sets widget visibility, the score colour and the left and right actions, then
 * starts StartShow. That coroutine plays the pass or fail effect, runs the counters, the star
 * animation and a fade, and waits up to ten seconds for ranking data. It then enables the buttons,
 * may push a share panel, and plays follow-up music unless the panel has closed. Ranking data
 * comes through SendProgressEvent, which OnOpen subscribes and OnClose unsubscribes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using System.Globalization;
/// <summary>
/// 分数面板
/// </summary>
public class ScorePanel : Panel
{
    #region 数据
    //音准分
    private int _pitch;

    //节奏分
    private int _rhythm;

    //最高分
    private int _highestScore;

    //综合分
    private int _score;

    //星级
    private int _stars;

    //地图名称
    private string _mapName;

    //课程类型
    private CourseType _courseType;

    //课类型
    private LessonType _lessonType;
    #endregion

    #region 界面UI
    private Text scoreText;
    private Text finishText;

    private Button backButton;

    private Button leftButton;
    private Text leftButtonText;
    private MiraRotate leftRotate;

    private Button rightButton;
    private Text rightButtonText;
    private MiraRotate rightRotate;

    private Button shareButton;
    private Text shareButtonText;

    private Button rankButton;

    private ScoreDataAnim scoreAnim;
    private ScoreDataAnim pitchAnim;
    private ScoreDataAnim rhythmAnim;
    private ScoreDataAnim highestScoreAnim;

    private StarController starController;

    // The bullet-comment board on the score screen (MessageBoard_ScorePanel).
    private MessageBoard_ScorePanel messageBoard;

    public AudioSource audioSource;

    //娱乐模式的音乐
    public AudioClip winClip;
    public AudioClip loseClip;

    //教学和表演模式的音乐
    public AudioClip winClipFollowUp;
    public AudioClip loseClipFollowUp;

    public GameObject passEffect;
    public GameObject unPassEffect;

    public CanvasGroup main;
    #endregion

    /// <summary>
    /// Set in Awake, so GetInstance returns null before any ScorePanel has awakened, and the latest
    /// awakened one after that.
    /// </summary>
    private static ScorePanel _instance;

    /// <summary>
    /// 获取单例
    /// </summary>
    /// <returns></returns>
    public static ScorePanel GetInstance()
    {
        return _instance;
    }

    private void Awake()
    {
        _instance = this;

        backButton = TransformHelper.FindChild<Button>(transform, "_BackButton");

        leftButton = TransformHelper.FindChild<Button>(transform, "_LeftButton");
        leftButtonText = TransformHelper.FindChild<Text>(transform, "_LeftButtonText");
        leftRotate = leftButton.GetComponent<MiraRotate>();
        rightButton = TransformHelper.FindChild<Button>(transform, "_RightButton");
        rightButtonText = TransformHelper.FindChild<Text>(transform, "_RightButtonText");
        rightRotate = rightButton.GetComponent<MiraRotate>();

        shareButton = TransformHelper.FindChild<Button>(transform, "_ShareButton");
        // Looks for the label on the share button's own GameObject; GetComponent returns null if
        // no Text is there.
        shareButtonText = shareButton.GetComponent<Text>();
        rankButton = TransformHelper.FindChild<Button>(transform, "_RankButton");

        scoreAnim = TransformHelper.FindChild<ScoreDataAnim>(transform, "_Score");
        pitchAnim = TransformHelper.FindChild<ScoreDataAnim>(transform, "_Pitch");
        rhythmAnim = TransformHelper.FindChild<ScoreDataAnim>(transform, "_Rhythm");
        highestScoreAnim = TransformHelper.FindChild<ScoreDataAnim>(transform, "_HighestScore");
        starController = TransformHelper.FindChild<StarController>(transform, "_Stars");
        messageBoard = TransformHelper.FindChild<MessageBoard_ScorePanel>(transform, "_MessageBoard");
        finishText = TransformHelper.FindChild<Text>(transform, "_FinishText");
        // The first Text found under _Score, the object itself included; InitTextColor recolours
        // it by the star result.
        scoreText = scoreAnim.GetComponentInChildren<Text>();
    }

    //是否被关闭
    private bool isClose = false;

    public override void OnOpen()
    {
        isClose = false;
        // The handler stays subscribed while the panel is open, so a reply that arrives after
        // StartShow's ten-second wait still fills finishText.
        app.playgroundManager.SendProgressEvent += OnPracticeDataReturn;
    }

    public override void OnClose()
    {
        app.playgroundManager.SendProgressEvent -= OnPracticeDataReturn;
        app.audioManager.StopMusic();
        // StartShow checks this after its last wait, so music is not started for a panel that has
        // closed.
        isClose = true;
    }

    public override void OnFrozen()
    {
        base.OnFrozen();
        passEffect.SetActive(false);
        unPassEffect.SetActive(false);

        // Cancels the delayed call OnResume schedules, so a panel frozen within that second does
        // not switch to auto-rotation.
        CancelInvoke("SetOrientation");
    }

    public override void OnResume()
    {
        base.OnResume();
        // Invoke finds SetOrientation by name one second later; CancelInvoke in OnFrozen must use
        // the same string.
        Invoke("SetOrientation", 1);
    }

    private void SetOrientation()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
    }
    /// <summary>
    /// 根据星数来播放效果和声音
    /// </summary>
    /// <param name="stars"></param>
    private void PlayEffects(int stars)
    {
        // Any star counts as a pass; zero stars gives the fail effect and sound.
        if (stars > 0)
        {
            passEffect.SetActive(true);
            app.audioManager.PlaySFX(winClip);
        }
        else
        {
            unPassEffect.SetActive(true);
            app.audioManager.PlaySFX(loseClip);
        }
    }

    /// <summary>
    /// 展示数据
    /// </summary>
    /// <param name="score"></param>
    /// <param name="pitch"></param>
    /// <param name="rhythm"></param>
    /// <param name="highestScore"></param>
    /// <param name="mapName"></param>
    /// <param name="courseType"></param>
    public void Show(float score, float pitch, float rhythm, float highestScore, string mapName, CourseType courseType, LessonType lessonType)
    {
        // Scores arrive as fractions and are floored to whole percentages, so 0.876 becomes 87.
        // The star level below uses the unfloored score.
        _score = Mathf.FloorToInt(score * 100);
        _pitch = Mathf.FloorToInt(pitch * 100);
        _rhythm = Mathf.FloorToInt(rhythm * 100);
        _highestScore = Mathf.FloorToInt(highestScore * 100);
        _mapName = mapName;
        _courseType = courseType;
        _lessonType = lessonType;

        _stars = MiraTools.ScoreToStarLevel(score);

        InitActiveState();

        InitTextColor();

        InitButton();

        // Started by its name, so the string must match the method. The coroutine runs during this
        // call up to its first wait, so the effects and counters start at once.
        StartCoroutine("StartShow");
    }
    IEnumerator StartShow()
    {
        PlayEffects(_stars);

        bool isScoreAnimComplete = false;
        bool isHitAnimComplete = false;
        bool isPerfectAnimComplete = false;
        bool isHighestScoreAnimComplete = false;

        // Each callback only flips a local flag, and the waits below poll those flags every frame.
        scoreAnim.StartAnim(_score, () => isScoreAnimComplete = true);
        pitchAnim.StartAnim(_pitch, () => isHitAnimComplete = true);
        rhythmAnim.StartAnim(_rhythm, () => isPerfectAnimComplete = true);
        highestScoreAnim.StartAnim(_highestScore, () => isHighestScoreAnimComplete = true);

        if (_lessonType == LessonType.Practice)
        {
            // Practice waits for all four counters and for the panel's own audioSource to fall
            // silent. In other lesson types InitActiveState deactivates the pitch and rhythm
            // objects, so their Update never runs and their callbacks never fire; the other branch
            // leaves them out so its wait can end.
            yield return new WaitUntil(() => isScoreAnimComplete && isHitAnimComplete && isPerfectAnimComplete && isHighestScoreAnimComplete && !audioSource.isPlaying);
        }
        else
        {
            //game里面关卡没有音准和节奏
            yield return new WaitUntil(() => isScoreAnimComplete && isHighestScoreAnimComplete && !audioSource.isPlaying);
        }

        bool isStarAnimComplete = false;
        // Starts the star animation toward _stars and continues at once; the fade runs alongside
        // it.
        starController.SetViewWithAnim(0, 0, _stars, () => isStarAnimComplete = true);

        //每一级展示完之后都要触发淡入动画
        ShortcutExtensions46.DOFade(main, 1.0f, 3.0f);

        // The DOTween fade brings main's alpha to 1 over three seconds and is not awaited; only
        // the star callback gates this wait.
        yield return new WaitUntil(() => isStarAnimComplete);

        //等待排名信息返回
        float maxWaitTime = 10f;
        float waitTimer = 0f;

        // Polls once per frame for up to ten seconds of scaled time. OnPracticeDataReturn sets the
        // flag and nothing in this class clears it, so if data arrived during an earlier Show, a
        // later Show does not wait.
        while(!hasPracticeDataReturned && waitTimer < maxWaitTime)
        {
            waitTimer += Time.deltaTime;
            yield return 0;
        }

        if(!hasPracticeDataReturned)
        {
            // On timeout this message replaces the ranking text; a reply that comes later still
            // overwrites it through the subscribed handler.
            finishText.text = "读取排名信息失败";
        }

        if (_lessonType == LessonType.Practice)
        {

            // The share label changes only for practice levels: the check-in label first,
            // otherwise a label chosen by pass or fail.
            if (IsClockInPractice())
            {
                
                shareButtonText.text = "今日打卡";
                
            }
            else
            {
                if (_stars > 0)
                {
                    shareButtonText.text = "炫耀一下";
                }
                else
                {
                    shareButtonText.text = "吐槽一下";
                }
            }



        }

        leftButton.interactable = true;
        // Only the alpha is raised to 1; the label's colour channels are kept.
        leftButtonText.color = new Color(leftButtonText.color.r, leftButtonText.color.g, leftButtonText.color.b, 1.0f);
        rightButton.interactable = true;
        rightButtonText.color = new Color(rightButtonText.color.r, rightButtonText.color.g, rightButtonText.color.b, 1.0f);
        rankButton.interactable = true;
        shareButton.interactable = true;
        leftRotate.SetRotate(true);
        rightRotate.SetRotate(true);

        //娱乐模式不能退出
        if (_lessonType != LessonType.Game)
        {
            // In Game lessons this is skipped, so the back button keeps whatever state it had.
            backButton.interactable = true;
        }



        // The campaign check takes precedence over the study-plan check. Either way, a UI mask
        // blocks input for one second before the share panel is pushed. Otherwise the coroutine
        // just waits, so every path spends 1.5 seconds before the music step.
        if (app.campaignManager.IsMeet_20180501SharePromote())
        {
            //开启 uialpha 界面不让点击
            app.canvasManager.SetUIMask(true);
            yield return new WaitForSeconds(1.0f);

            //关闭 可以点击
            app.canvasManager.SetUIMask(false);
            app.canvasManager.PushPanel(MiraPanel.SharePanel);
            yield return new WaitForSeconds(0.5f);

        }
        else if (app.userManager.plan.isJustPassedOneStudyPlanDay)
        {

            //开启 uialpha 界面不让点击
            app.canvasManager.SetUIMask(true);
            yield return new WaitForSeconds(1.0f);

            //关闭 可以点击
            app.canvasManager.SetUIMask(false);
            app.canvasManager.PushPanel(MiraPanel.ClockInSharePanel);
            yield return new WaitForSeconds(0.5f);

        }
        else
        {
           yield return new WaitForSeconds(1.5f);
        }

        // Stops here if OnClose ran during any of the waits above.
        if (isClose)
        {
            yield break;
        }

        if (_stars > 0)
        {
            // Follow-up music is chosen by pass or fail and goes through the audio manager, which
            // OnClose stops.
            app.audioManager.PlayMusic(winClipFollowUp);
        }
        else
        {
            app.audioManager.PlayMusic(loseClipFollowUp);
        }
    }

    /// <summary>
    /// 初始化文字颜色
    /// </summary>
    private void InitTextColor()
    {
        if (_stars > 0)
        {
            scoreText.color = new Color(225f / 255, 85f / 255, 82f / 255, 1f);
        }
        else
        {
            scoreText.color = new Color(29f / 255, 36f / 255, 82f / 255, 1f);
        }
    }

    /// <summary>
    /// 初始化活动状态
    /// </summary>
    private void InitActiveState()
    {
        // Pitch, rhythm and the ranking text appear only for practice, matching the waits in
        // StartShow.
        pitchAnim.gameObject.SetActive(_lessonType == LessonType.Practice);
        rhythmAnim.gameObject.SetActive(_lessonType == LessonType.Practice);
        finishText.gameObject.SetActive(_lessonType == LessonType.Practice);
        // The board posts for a practice only; it starts unsent, coloured by the result.
        messageBoard.gameObject.SetActive(_lessonType == LessonType.Practice);
        // Resets the board on every Show: its colours follow stars > 0 and its view returns to
        // BeforeSend.
        messageBoard.SetStatus(_stars > 0, LastWordSendStatus.BeforeSend);
    }

    /// <summary>
    /// 初始化按钮点击
    /// </summary>
    private void InitButton()
    {
        backButton.onClick.AddListener(() => PopMe());
        shareButton.onClick.AddListener(() => OnShareButtonClick());
        rankButton.onClick.AddListener(() => OnRankButtonClick());

        // The left and right buttons are cleared before one listener is added, so repeated calls
        // leave a single handler each. A course type outside both branches, or one of the first
        // three course types with another lesson type, keeps the previous text and handlers.
        if (_courseType == CourseType.Performance || _courseType == CourseType.Theory || _courseType == CourseType.Seminar)
        {
            //自由和学习的课
            if (_lessonType == LessonType.Practice)
            {
                if (_stars > 0)
                {
                    leftButtonText.text = "重玩";
                    leftButton.onClick.RemoveAllListeners();
                    leftButton.onClick.AddListener(Replay);

                    rightButtonText.text = "前进";
                    rightButton.onClick.RemoveAllListeners();
                    rightButton.onClick.AddListener(Exit);
                }
                else
                {
                    leftButtonText.text = "重玩";
                    leftButton.onClick.RemoveAllListeners();
                    leftButton.onClick.AddListener(Replay);

                    rightButtonText.text = "练习";
                    rightButton.onClick.RemoveAllListeners();
                    rightButton.onClick.AddListener(Repractice);
                }
            }
            else if (_lessonType == LessonType.Game)
            {
                if (_stars > 0)
                {
                    leftButtonText.text = "重玩";
                    leftButton.onClick.RemoveAllListeners();
                    leftButton.onClick.AddListener(Replay);

                    rightButtonText.text = "前进";
                    rightButton.onClick.RemoveAllListeners();
                    rightButton.onClick.AddListener(Exit);
                }
                else
                {
                    // A failed game swaps the sides: Exit goes on the left and Replay on the
                    // right.
                    leftButtonText.text = "退出";
                    leftButton.onClick.RemoveAllListeners();
                    leftButton.onClick.AddListener(Exit);

                    rightButtonText.text = "重玩";
                    rightButton.onClick.RemoveAllListeners();
                    rightButton.onClick.AddListener(Replay);
                }
            }
        }
        else if (_courseType == CourseType.PlayIsland || _courseType == CourseType.PracticeIsland)
        {
            if (_stars > 0)
            {
                leftButtonText.text = "重玩";
                leftButton.onClick.RemoveAllListeners();
                leftButton.onClick.AddListener(Replay);

                rightButtonText.text = "完成";
                rightButton.onClick.RemoveAllListeners();
                rightButton.onClick.AddListener(Exit);
            }
            else
            {
                leftButtonText.text = "重玩";
                leftButton.onClick.RemoveAllListeners();
                leftButton.onClick.AddListener(Replay);

                rightButtonText.text = "练习";
                rightButton.onClick.RemoveAllListeners();
                rightButton.onClick.AddListener(Repractice);
            }
        }
    }

    /// <summary>
    /// 退出
    /// </summary>
    private void Exit()
    {
        app.canvasManager.SwitchToCoursePanel();
    }

    /// <summary>
    /// 再来一次
    /// </summary>
    private void Replay()
    {
        // The panel pops itself before restarting; lesson types other than Practice and Game only
        // pop.
        PopMe();
        if (_lessonType == LessonType.Practice)
        {
            PlayToggle.GetInstance().Again();
        }
        else if (_lessonType == LessonType.Game)
        {
            GamePanel.GetInstance().Again();
        }
    }

    /// <summary>
    /// 重练
    /// </summary>
    private void Repractice()
    {
        PopMe();
        // Pops, then calls OnClickModel on the PlayToggle singleton; this path does not check the
        // lesson type.
        PlayToggle.GetInstance().OnClickModel();
    }

    /// <summary>
    /// 分享按钮点击
    /// </summary>
    public void OnShareButtonClick()
    {
        // Uses the check-in share panel for the day's check-in practice and the general share
        // panel otherwise.
        if (IsClockInPractice())
        {
            app.canvasManager.PushPanel(MiraPanel.ClockInSharePanel);
        }
        else
        {
            app.canvasManager.PushPanel(MiraPanel.SharePanel);
        }
    }

    /// <summary>
    /// 是否是打卡表演关卡
    /// </summary>
    /// <returns></returns>
    private bool IsClockInPractice()
    {
        // True only for a study map and a practice lesson whose non-empty id equals the plan's
        // check-in lesson id.
        if (!MapName.IsStudyMap(_mapName))
        {
            return false;
        }

        //练习关卡
        if (_lessonType == LessonType.Practice)
        {
            MiraStudyPlan studyPlan = app.userManager.plan;
            MiraPractice practice = app.playgroundManager.GetLessonData() as MiraPractice;

            if (studyPlan.GetCheckInLessonId() == practice.id && !string.IsNullOrEmpty(practice.id))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 按钮点击查看排行
    /// </summary>
    public void OnRankButtonClick()
    {
        app.canvasManager.PushPanel(MiraPanel.LeaderboardPanel);
    }

    //是否返回信息
    private bool hasPracticeDataReturned = false;

    public void OnPracticeDataReturn(Json_progress data)
    {
        // This is the flag StartShow polls after the star animation.
        hasPracticeDataReturned = true;

        // The percentage arrives as a fraction string, is parsed with invariant culture and is
        // shown times 100, so 0.5 gives 50%. A null or non-numeric value makes float.Parse throw.
        finishText.text = "超越本关" + float.Parse(data.practiceScoreBetterThanOtherUsersPercentage, CultureInfo.InvariantCulture) * 100 + "%的练习生";
    }
}
