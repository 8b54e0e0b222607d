/*
 * Runs the step-by-step guides as coroutines named Guide_0 to Guide_3, each started by index
 * through StartGuide. A guide masks or highlights UI, shows dialog boxes, and waits for taps or
 * for app state such as the top panel. It then saves a navigation progress value ("1" to "4"),
 * resets guideState to -1, and deactivates or destroys this object. The practice guide is driven
 * from outside. PracticeStartPlay must store a PracticeManager first, FirstNoteNear starts guide
 * 2, and FirstNoteHit releases its wait on the player's first note.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MiraElement
{
    /// <summary>
    /// Index of the running guide, or -1 when none is running. Each guide sets it on entry and
    /// resets it on completion or early exit.
    /// </summary>
    public int guideState = -1;
    public GameObject mapMask;
    public Image[] mapMaskImages;
    public Image blackMask;
    public DialogBox dialogBox;
    public Transform trans_GlowBoard;
    public Transform trans_EntryItemParent;
    public GameObject go_E;
    public Image image_Pointer;
    public GameObject hand;
    public GameObject rayCastMask;
    public PracticeManager practiceManager;
    public Sprite halfDarkMaskSprite;
    public Sprite fullDarkMaskSprite;
    public Sprite pointerDown;
    public Sprite pointerUp;
    public Sprite pointerHori;
    private Image timeLineImage;
    private Image rollFillImage;
    private Image expressionImage;
    private Text rollNumText;
    private Roll roll;
    /// <summary>
    /// The original materials are saved so Guide_2 can put them back after swapping in newMaterial
    /// as a highlight.
    /// </summary>
    private Material timeLineOldMaterial;
    private Material rollFillOldMaterial;
    private Material rollNumOldMaterial;
    private Material expressionOldMaterial;
    public Material newMaterial;
    /// <summary>
    /// Pause after showing or hiding a dialog box. Taps are polled only after it ends, and
    /// GetMouseButtonDown is true only in the frame of the press, so a tap during the pause is not
    /// counted.
    /// </summary>
    private float DialogBoxWaitTime = 1.2f;
    private ExpressionType exp;
    /// <summary>
    /// Set by FirstNoteHit. Guide_2 waits on it.
    /// </summary>
    private bool isFirstNoteHit;

    /// <summary>
    /// Makes FirstNoteNear start guide 2 only once for this component.
    /// </summary>
    private bool isFirstNoteNear;

    /// <summary>
    /// The object is activated first because Unity cannot start a coroutine on an inactive
    /// GameObject. The coroutine is looked up by name, so index must match an existing Guide_
    /// method.
    /// </summary>
    public void StartGuide(int index)
    {
        gameObject.SetActive(true);
        StartCoroutine("Guide_" + index);
    }

    /// <summary>
    /// Guides end by deactivating this object, which also stops any running coroutine. Resetting
    /// here keeps guideState at -1 after a guide is cut off midway.
    /// </summary>
    private void OnDisable()
    {
        guideState = -1;
    }

    private void Awake()
    {
        // Users whose progress is above 0 get the black mask and the map mask turned off, since
        // Guide_0 is the guide that uses them.
        if (app.userManager.me.navigationProgress > 0)
        {
            blackMask.gameObject.SetActive(false);
            mapMask.SetActive(false);
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// 地图界面
    /// </summary>
    /// <returns></returns>
    private IEnumerator Guide_0()
    {
        // Reports this guide with a "_false" suffix at the start and a "_true" suffix at
        // completion.
        UmengSender.Send_TutorialInfo("0_false");
        guideState = 0;
        rayCastMask.SetActive(true);
        // The black mask fades out over 2 s while the guitar map zooms to 0.35 and centres over 4
        // s. The first box appears at 3.5 s, before the zoom finishes.
        blackMask.DOColor(Color.clear, 2f);
        MapPanel map = GameObject.FindGameObjectWithTag("MapPanel").GetComponent<MapPanel>();
        RectTransform guitarMapRect = map.transform.FindChild<RectTransform>("GuitarMap");
        map.UpdateCourseItems(MapPanel.UpdateCourseItemState.AllLock, false);
        guitarMapRect.DOScale(0.35f * Vector3.one, 4f);
        guitarMapRect.DOAnchorPos(Vector2.zero, 4f);
        yield return new WaitForSeconds(3.5f);
        dialogBox.ShowGuideMapBox("欢迎来到悦音音乐城市", string.Empty);
        yield return new WaitForSeconds(3f);
        dialogBox.Hide();
        yield return new WaitForSeconds(DialogBoxWaitTime);
        dialogBox.ShowGuideMapBox("在城市中心，你可以学习吉他技能和乐理知识", "点 击 屏 幕 继 续");
        map.UpdateCourseItems(MapPanel.UpdateCourseItemState.AllNormalCourseEnable, true);
        // Each highlight step hides one of the three mask images and shows the other two. Index 0
        // is hidden for the centre courses, 1 for the play island and 2 for the practice island.
        mapMaskImages[0].gameObject.SetActive(false);
        mapMaskImages[1].gameObject.SetActive(true);
        mapMaskImages[2].gameObject.SetActive(true);
        yield return new WaitForSeconds(DialogBoxWaitTime);
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        dialogBox.Hide();
        yield return new WaitForSeconds(DialogBoxWaitTime);
        map.UpdateCourseItems(MapPanel.UpdateCourseItemState.AllPlayIslandEnable, true);
        mapMaskImages[0].gameObject.SetActive(true);
        mapMaskImages[1].gameObject.SetActive(false);
        mapMaskImages[2].gameObject.SetActive(true);
        dialogBox.ShowGuideMapBox("在「曲风岛」，你可以尝试演奏多种风格的歌曲", "点 击 屏 幕 继 续");
        yield return new WaitForSeconds(DialogBoxWaitTime);
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        dialogBox.Hide();
        yield return new WaitForSeconds(DialogBoxWaitTime);
        map.UpdateCourseItems(MapPanel.UpdateCourseItemState.AllPracticeIslandEnable, true);
        mapMaskImages[0].gameObject.SetActive(true);
        mapMaskImages[1].gameObject.SetActive(true);
        mapMaskImages[2].gameObject.SetActive(false);
        dialogBox.ShowGuideMapBox("在「练习岛」，有各种专项训练等着你", "点 击 屏 幕 继 续");
        yield return new WaitForSeconds(DialogBoxWaitTime);
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        dialogBox.Hide();
        // After the last tap, everything is unlocked and all masks are removed. The map is then
        // scaled back to 1 and moved to (1720, 408) over 2 s.
        map.UpdateCourseItems(MapPanel.UpdateCourseItemState.AllEnable, true);
        mapMaskImages[0].gameObject.SetActive(false);
        mapMaskImages[1].gameObject.SetActive(false);
        mapMaskImages[2].gameObject.SetActive(false);
        yield return new WaitForSeconds(2f);
        mapMask.SetActive(false);
        guitarMapRect.DOScale(Vector3.one, 2f);
        guitarMapRect.DOAnchorPos(new Vector2(1720, 408), 2f);
        yield return new WaitForSeconds(2f);
        // 现在，拿起你的吉他，开始音乐之旅吧
        dialogBox.ShowGuideMapBox("现在，拿起你的吉他，开始音乐之旅吧", string.Empty);
        AudioManager.Instance.PlayLevelSound(0);
        // A copy of Course1 is placed under the glow board at the same world position. A click on
        // the copy only sets a local flag that the lambda captures, and the coroutine polls that
        // flag.
        GameObject course1 = transform.parent.FindChild<Transform>("Course1").gameObject;
        GameObject course1_Clone = UnityEngine.Object.Instantiate<GameObject>(course1, this.trans_GlowBoard);
        course1_Clone.transform.position = course1.transform.position;
        var isClickFirstCourseButton = false;

        course1_Clone.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            isClickFirstCourseButton = true;
        });
        // As first sibling, the copy is drawn beneath the board's later children, such as Glow.
        course1_Clone.transform.SetAsFirstSibling();
        GameObject glow = trans_GlowBoard.Find("Glow").gameObject;
        glow.SetActive(true);
        yield return new WaitUntil(() => isClickFirstCourseButton == true);
        glow.gameObject.SetActive(false);
        course1_Clone.SetActive(false);
        dialogBox.Hide();
        dialogBox.gameObject.SetActive(false);
        // Waits for the study course panel to reach the top, plus 0.5 s, before reading the
        // current course and lesson state.
        yield return new WaitUntil(() => app.canvasManager.CheckTopPanel(MiraPanel.StudyCoursePanel));
        yield return new WaitForSeconds(0.5f);
        int courseOrder = app.playgroundManager.GetCourseData().order;
        int lessonIdx = app.playgroundManager.GetCourseState().latestLessonIdx;
        // The lesson walkthrough runs only for course order 0 with latest lesson 0. Otherwise the
        // guide finishes here with the same progress value and report as the full path.
        if (courseOrder != 0 || lessonIdx != 0)
        {
            dialogBox.gameObject.SetActive(true);
            gameObject.SetActive(false);
            
            app.userManager.SetUserNavigationProgress("1");//Tutorial_1

            guideState = -1;
            UmengSender.Send_TutorialInfo("0_true");
            yield break;
        }
        // Lesson 1 is marked not enabled before its entry item is copied below.
        app.playgroundManager.GetCourseState().GetLessonState(1).isEnabled = false;
        dialogBox.gameObject.SetActive(true);
        dialogBox.ShowGuideMapBox("先观看视频，学习能通关本站所必须的秘籍", string.Empty);
        StudyLessonParent studyLessonParent = UnityEngine.Object.FindObjectOfType<StudyLessonParent>();
        GameObject lesson0EntryItem = studyLessonParent.GetShowLessonItem().transform.Find("EntryItem").gameObject;
        GameObject lesson0EntryItem_Clone = UnityEngine.Object.Instantiate<GameObject>(lesson0EntryItem, this.trans_EntryItemParent);
        lesson0EntryItem_Clone.transform.position = lesson0EntryItem.transform.position;
        lesson0EntryItem_Clone.GetComponent<StudyCourseEntryItem>().SetLesson(app.playgroundManager.GetLessonData(), app.playgroundManager.GetLessonState());
        // Each copied entry item gets a FollowGameObject component whose target is the original
        // item.
        FollowGameObject follow0 = lesson0EntryItem_Clone.AddComponent<FollowGameObject>();
        follow0.SetTarget(lesson0EntryItem);
        // Polls the name of the displayed lesson item and continues once it is "lesson1".
        yield return new WaitUntil(() => studyLessonParent.GetShowLessonItem().gameObject.name == "lesson1");
        lesson0EntryItem_Clone.SetActive(false);
        dialogBox.ShowGuideMapBox("拿起吉他，准备表演吧！", string.Empty);
        GameObject lesson1EntryItem = studyLessonParent.GetShowLessonItem().transform.Find("EntryItem").gameObject;
        GameObject lesson1EntryItem_Clone = UnityEngine.Object.Instantiate<GameObject>(lesson1EntryItem, this.trans_EntryItemParent);
        lesson1EntryItem_Clone.transform.position = lesson1EntryItem.transform.position;
        lesson1EntryItem_Clone.GetComponent<StudyCourseEntryItem>().SetLesson(app.playgroundManager.GetLessonData(), app.playgroundManager.GetLessonState());
        FollowGameObject follow1 = lesson1EntryItem_Clone.AddComponent<FollowGameObject>();
        follow1.SetTarget(lesson1EntryItem);
        bool isClickLesson1EntryItem = false;
        Button lockButton = lesson1EntryItem_Clone.transform.Find("Lock").GetComponent<Button>();
        // The copy's Lock button gets a listener that forwards the click to the original item's
        // OnLockButtonClick and sets the flag the coroutine waits on.
        lockButton.onClick.RemoveAllListeners();
        lockButton.onClick.AddListener(() =>
        {
            lesson1EntryItem.GetComponent<StudyCourseEntryItem>().OnLockButtonClick();
            isClickLesson1EntryItem = true;
        });
        yield return new WaitUntil(() => isClickLesson1EntryItem == true);
        lesson1EntryItem_Clone.SetActive(false);
        dialogBox.Hide();
        // The raycast mask is dropped here, so the next screen can take input normally.
        rayCastMask.SetActive(false);
        yield return new WaitForSeconds(DialogBoxWaitTime);
        gameObject.SetActive(false);
        app.userManager.SetUserNavigationProgress("1");//Tutorial_1

        guideState = -1;
        UmengSender.Send_TutorialInfo("0_true");
    }

    /// <summary>
    /// 調音节拍器界面
    /// </summary>
    /// <returns></returns>
    private IEnumerator Guide_1()
    {
        // Tuner walkthrough: five boxes, each waiting for a tap. The pointer image switches to the
        // down, up and horizontal sprites to match the text. It ends with progress "2".
        UmengSender.Send_TutorialInfo("1_false");
        this.guideState = 1;
        rayCastMask.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        dialogBox.ShowTunerAndPracticeBox("随意拨动一根弦", "对应的弦钮会高亮", "点 击 屏 幕 继 续");
        this.go_E.SetActive(true);
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        dialogBox.Hide();
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        this.go_E.SetActive(false);
        dialogBox.ShowTunerAndPracticeBox("指针代表音高", "向上音高偏高，向下音高偏低", "点 击 屏 幕 继 续");
        this.image_Pointer.gameObject.SetActive(true);
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        dialogBox.Hide();
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        dialogBox.ShowTunerAndPracticeBox("向下偏请把弦钮拧紧一点", "先拨响弦，再缓缓拧琴钮", "点 击 屏 幕 继 续");
        this.image_Pointer.sprite = this.pointerDown;
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        dialogBox.Hide();
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        dialogBox.ShowTunerAndPracticeBox("向上偏请把弦钮调松一点", "先拨响弦，再缓缓拧琴钮", "点 击 屏 幕 继 续");
        this.image_Pointer.sprite = this.pointerUp;
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        dialogBox.Hide();
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        dialogBox.ShowTunerAndPracticeBox("完美！", "像这样把六根弦都调完美吧", "点 击 屏 幕 继 续");
        this.image_Pointer.sprite = this.pointerHori;
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        dialogBox.Hide();
        this.image_Pointer.DOColor(new Color(1f, 1f, 1f, 0f), 0.8f);
        this.image_Pointer.gameObject.SetActive(false);
        gameObject.SetActive(false);
        app.userManager.SetUserNavigationProgress("2");
        guideState = -1;
        UmengSender.Send_TutorialInfo("1_true");
    }

    /// <summary>
    /// 練習界面
    /// </summary>
    /// <returns></returns>
    private IEnumerator Guide_2()
    {
        UmengSender.Send_TutorialInfo("2_false");
        // Ends at once when PracticeStartPlay has not stored a manager, which happens only while
        // progress is below 3.
        if (practiceManager == null)
        {
            yield break;
        }
        guideState = 2;
        rayCastMask.SetActive(true);
        // Finds the timeline, its expression image, and the fill and fret parts of the stored
        // roll. It saves their materials and puts newMaterial on the timeline, fill and fret text
        // for the first explanation.
        timeLineImage = transform.parent.FindChild<Image>("TimeLine"); 
        expressionImage = timeLineImage.transform.FindChild<Image>("1_Expression");
        rollFillImage = roll.transform.FindChild<Image>("roll_fill");
        rollNumText = roll.transform.FindChild<Text>("fret");
        timeLineOldMaterial = timeLineImage.material;
        rollFillOldMaterial = rollFillImage.material;
        // The practice manager is toggled off during the explanations and toggled on before
        // waiting for the first hit.
        practiceManager.ToggleOff();
        rollNumOldMaterial = rollNumText.material;

        timeLineImage.material = newMaterial;
        rollFillImage.material = newMaterial;
        rollNumText.material = newMaterial;

        dialogBox.ShowTunerAndPracticeBox("当音符撞杆时，拨动1弦空弦", "听着鼓点打节奏很有帮助哦！", "点 击 屏 幕 继 续");
        // A copy of the roll is placed on this object at the roll's position. Its fill gets a red
        // colour gradient and later its fret text gets a transparency gradient. Both are stopped
        // before the copy is destroyed.
        GameObject rollClone = UnityEngine.Object.Instantiate<GameObject>(roll.gameObject, transform);
        rollClone.transform.position = roll.transform.position;
        MaskableGraphic rollFill = rollClone.transform.FindChild<MaskableGraphic>("roll_fill");
        GradientOfColor gradientRollFill = rollFill.gameObject.AddComponent<GradientOfColor>();
        gradientRollFill.SetColor(Color.red);
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        gradientRollFill.Stop();
        // The timeline and fill materials are restored after the first tap.
        timeLineImage.material = timeLineOldMaterial;
        rollFillImage.material = rollFillOldMaterial;
        dialogBox.UpdateTunerAndPracticeText("数字0代表空弦", "数字代表对应琴弦的第几品", "点 击 屏 幕 继 续");
        Text fret = rollClone.transform.Find("fret").GetComponent<Text>();
        GradientOfTransparence gradientFret = fret.gameObject.AddComponent<GradientOfTransparence>();
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        gradientFret.Stop();
        UnityEngine.Object.Destroy(rollClone);
        dialogBox.Hide();
        practiceManager.ToggleOn();
        // Resumes once FirstNoteHit has recorded the expression of the first note.
        yield return new WaitUntil(() => isFirstNoteHit);
        practiceManager.ToggleOff();
        expressionOldMaterial = expressionImage.material;
        expressionImage.material = newMaterial;

        // perfect and miss each get their own message. Any other expression type gets the "OK"
        // message.
        switch (exp)
        {
            case ExpressionType.perfect:
                dialogBox.ShowTunerAndPracticeBox("完美!", "按照指示把这首好听的曲子弹出来吧", "点 击 屏 幕 继 续");
                break;
            case ExpressionType.miss:
                dialogBox.ShowTunerAndPracticeBox("Miss!", "检查一下是不是拨到其他弦上了？", "点 击 屏 幕 继 续");
                break;
            default:
                dialogBox.ShowTunerAndPracticeBox("OK！", "如果节奏卡的准一点就更好了", "点 击 屏 幕 继 续");
                break;
        }
        yield return new WaitForSeconds(this.DialogBoxWaitTime);
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
        expressionImage.material = expressionOldMaterial;
        practiceManager.ToggleOn();

        dialogBox.Hide();
        gameObject.SetActive(false);
        // Progress 3 also stops PracticeStartPlay and FirstNoteNear from acting again, since both
        // check for progress below 3.
        app.userManager.SetUserNavigationProgress("3");
        guideState = -1;
        UmengSender.Send_TutorialInfo("2_true");
    }

    private IEnumerator Guide_3()
    {
        UmengSender.Send_TutorialInfo("3_false");
        guideState = 3;
        // No raycast mask is used here, so the user can work the panels freely while the guide
        // watches them.
        rayCastMask.SetActive(false);

        // Skips one frame before polling panel state.
        yield return null;
        yield return new WaitUntil(() => app.canvasManager.CheckTopPanel(MiraPanel.StudyCoursePanel) == false);
        // If leaving the study course panel led to the practice panel, the guide stops without
        // saving progress.
        if (app.canvasManager.CheckTopPanel(MiraPanel.PracticePanel))
        {
            guideState = -1;
            yield break;
        }
        // Waits until no newly enabled courses are pending and the map is on top. It then pushes
        // the attendance panel and waits for it to show, and for the map to return to the top,
        // before pushing the quest panel.
        yield return new WaitUntil(() => app.playgroundManager.newEnabledCourses == null || app.playgroundManager.newEnabledCourses.Length == 0);
        yield return new WaitUntil(() => app.canvasManager.CheckTopPanel(MiraPanel.MapPanel));
        app.canvasManager.PushPanel(MiraPanel.DailyAttendancePanel);
        yield return new WaitUntil(() => app.canvasManager.CheckTopPanel(MiraPanel.DailyAttendancePanel));
        yield return new WaitUntil(() => app.canvasManager.CheckTopPanel(MiraPanel.MapPanel));
        app.canvasManager.PushPanel(MiraPanel.DailyQuestPanel);
        app.userManager.SetUserNavigationProgress("4");//Tutorial_3
        guideState = -1;
        UmengSender.Send_TutorialInfo("3_true");
        // After the last guide, this object is destroyed and unused assets are unloaded.
        Destroy(this.gameObject);
        Resources.UnloadUnusedAssets();
    }



    /// <summary>
    /// Stores the manager only while progress is below 3, which is what Guide_2 checks for.
    /// </summary>
    public void PracticeStartPlay(PracticeManager practiceManager)
    {
        if (app.userManager.me.navigationProgress < 3)
        {
            this.practiceManager = practiceManager;
        }
    }

    /// <summary>
    /// Ignored while this object is inactive, so the flag is set only while a guide can be waiting
    /// on it.
    /// </summary>
    public void FirstNoteHit(ExpressionType exp)
    {
        if (gameObject.activeSelf)
        {
            this.exp = exp;
            isFirstNoteHit = true;
        }
    }

    /// <summary>
    /// The first call while progress is below 3 stores the roll and starts guide 2. Later calls are
    /// ignored by the flag, and a different roll returns early. For example, if roll A is stored, a
    /// call with roll B does nothing.
    /// </summary>
    public void FirstNoteNear(Roll roll)
    {
        if (this.roll != null && roll != this.roll) {
            return;
          }
        if (app.userManager.me.navigationProgress < 3 && isFirstNoteNear != true)
        {
            isFirstNoteNear = true;
            this.roll = roll;
            StartGuide(2);// 引导练习界面
        }
    }
}
