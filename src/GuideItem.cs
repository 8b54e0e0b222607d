/*
 * Runs the app's first-time tutorials as coroutines, one per screen (top menu, study map, course,
 * practice, tuner, practice map, play map), all on a single GuideItem object. Each public entry
 * method only starts its coroutine. Every coroutine turns on rayCastMask, then repeats one
 * pattern: set guideFlag to false, show a tip or a click target, and wait until guideFlag becomes
 * true. Click callbacks, dialog handlers and message listeners in this class set the flag, and
 * outside code can too, since the field is public. Most flows end by saving a progress key through
 * SetUserNavigationProgress, hiding the mask and destroying this object; practice flows 2 to 6 do
 * not destroy it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

/// <summary>
/// Uses app and getChild but does not declare them, so they come from MiraElement.
/// </summary>
public class GuideItem : MiraElement
{  
    //引导UI元素
    public GameObject rayCastMask;
    /// <summary>
    /// Shows the step text through UpdateText(text, flag, colour) and clears it with Hide; every
    /// flow hides it before finishing.
    /// </summary>
    public GuidanceTip guidanceTip;
    /// <summary>
    /// Show takes a world position, a size and a callback; every callback in this class sets
    /// guideFlag to true, which is what moves the waiting coroutine on.
    /// </summary>
    public GuideClickButton guideClickButton;
    public GameObject ChordButtonGo; //引导显示Chord按钮的动画图
    public GameObject ghand; //调弦界面引导显示吉他的图
    public GameObject uhand; //调弦界面引导显示尤克里里的图
    /// <summary>
    /// Moved onto nearRoll's fret position in practice flow 1 and hidden again after the next
    /// click.
    /// </summary>
    public GameObject rollCircle;//练习界面引导选中第一个Roll的动画图
    /// <summary>
    /// Set in Start from the "Canvas" tag; each FindChild lookup below searches under it, so a flow
    /// that finds buttons needs Start to have run first.
    /// </summary>
    private GameObject canvasGo;

    /// <summary>
    /// The handshake between a waiting coroutine and whatever ends the current step. It must be
    /// reset to false before each wait, or a stale true would skip the step.
    /// </summary>
    public bool guideFlag;//过程控制器

    /// <summary>
    /// Child names passed to getChild; the pointer methods below keep at most one of the three
    /// icons active.
    /// </summary>
    private const string UP = "_up"; //调弦界面引导音高偏高的图标
    private const string HO = "_ho"; //调弦界面引导到达标准音高的图标
    private const string DOWN = "_down"; //调弦界面引导音高偏低的图标
    
     //练习界面参数
    public bool isForcedForward;
    /// <summary>
    /// Incremented in the practice flow 1 loop each time it handles a raised flag while a roll is
    /// being forced forward.
    /// </summary>
    private float jccs;
    /// <summary>
    /// The roll from the latest NoteHit call; the practice flow 1 loop removes its highlight when
    /// the user moves on.
    /// </summary>
    private Roll hitRoll;
    private GameObject noteBall;//（练习界面）下落球
    private GameObject timeLine;//（练习界面）计时线
    /// <summary>
    /// Written only by OnFirstNoteNearTimeLineMessage. Once set, messages about any other roll are
    /// ignored, so the first roll to come near is the one taught.
    /// </summary>
    private Roll nearRoll;  //记录距离判定线最近的Roll

    void Start()
    {
        canvasGo = GameObject.FindGameObjectWithTag("Canvas");
        // Hides all three pitch icons so the tuner flow starts with none shown.
        ClosePointer();
    }

    //顶层界面引导
    public void TopPanelFlowGuide()
    {
        // The entry methods below do nothing else. Calling one while another flow runs starts a
        // second coroutine that shares guideFlag and the tip.
        StartCoroutine(TopPanelGuideFlowCoro());
    }

    //总谱界面引导
    public void StudyMapPanelFlowGuide(StudyMapManager studyMapManager)
    {
        StartCoroutine(StudyMapPanelFlowGuideCoro(studyMapManager));
    }

    //关卡内界面引导
    public void StudyCoursePanelFlowGuide(StudyCourseManager studyCourseManager)
    {
        StartCoroutine(StudyCoursePanelFlowGuideCoro(studyCourseManager));
    }
    
    //练习界面引导（第一首歌，初始加载时，引导老师的用意）
    public void PracticePanelGuide1(PracticeManager practiceManager)
    {
        StartCoroutine(PracticePanelGuide1Coro(practiceManager));
    }

    //练习界面引导（第一首歌，按指法练习）
    public void PracticePanelGuide2(PracticeManager practiceManager)
    {
        StartCoroutine(PracticePanelGuide2Coro(practiceManager));
    }

    //练习界面引导（第二首歌，练习模式显示和弦指法）
    public void PracticePanelGuide3(PracticeManager practiceManager)     
    {
        StartCoroutine(PracticePanelGuide3Coro(practiceManager));
    }

    //练习界面引导（第四首歌,掌声，看谱练习上下扫弦）
    public void PracticePanelGuide4(PracticeManager practiceManager)
    {
        StartCoroutine(PracticePanelGuide4Coro(practiceManager));
    }
    
    //练习界面引导（第三首歌,一拨一弹，分离和弦练习）
    public void PracticePanelGuide5(PracticeManager practiceManager)
    {
        StartCoroutine(PracticePanelGuide5Coro(practiceManager));
    }
    
    //练习界面引导（第四首歌，掌声,琶音练习）
    public void PracticePanelGuide6(PracticeManager practiceManager)
    {
        StartCoroutine(PracticePanelGuide6Coro(practiceManager));
    }

    //享受之旅界面引导
    public void StudyMapPanelGuide1()
    {
        StartCoroutine(StudyMapPanelGuideCoro1());
    }

    //调弦界面引导
    public void TunerPanelGuide1()  
    {
        StartCoroutine(TunerPanelGuide1Coro());
    }

    //练习总谱界面第一波引导流程
    public void PracticeMapPanelGuide1(PracticeMapManager practiceMapManager)
    {
        StartCoroutine(PracticeMapPanelGuide1Coro(practiceMapManager));
    }

    //游戏总谱界面第一波引导流程
    public void PlayMapPanelGuide1(PlayMapPanel playMapPanel)
    {
        StartCoroutine(PlayMapPanelGuide1Coro(playMapPanel));
    }

    /*--以下都是流程Coro代码--*/

    // 音乐世界
    IEnumerator TopPanelGuideFlowCoro()
    {
        rayCastMask.SetActive(true);
        // Reset before the first wait so a true value left by an earlier flow cannot skip this
        // step.
        guideFlag = false;


        guidanceTip.UpdateText("欢迎来到星河世界!\n点击左侧唱片继续~", true, Color.white);
        // No code in this method sets the flag for the two text-only steps, so something outside
        // it must end them.
        yield return new WaitUntil(() => guideFlag == true);


        guideFlag = false;
        guidanceTip.UpdateText("这里有<学习>, <练习>,\n<进击>三大主题乐园", true, Color.white);
        yield return new WaitUntil(() => guideFlag == true);


        guideFlag = false;
        guidanceTip.UpdateText("走吧, 去逛逛<学习>乐园!", false, Color.clear);
        // Looked up after the text step so the button is placed over the StudyWords element as it
        // is laid out now.
        RectTransform studyWordsRtf = TransformHelper.FindChild<RectTransform>(canvasGo.transform, "StudyWords");
        // The guitar and ukulele cases each register their own callback. For any other instrument
        // no button appears and the wait below never ends.
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            guideClickButton.Show(studyWordsRtf.position, 380f, () =>
            {
                //跳转GuitarStudyMap
                string mapName = null;
                if (GlobalData.CurrInstrument == Instrument.Guitar)
                {
                    mapName = "GuitarStudyMap";
                }
                else if (GlobalData.CurrInstrument == Instrument.Ukulele)
                {
                    mapName = "UkuleleStudyMap";
                }
                else
                {
                    Debug.LogError("null mapName!");
                }
                // Starts the map load before raising the flag, so the coroutine resumes after the
                // load has begun.
                app.playgroundManager.LoadMap(mapName, null);

                guideFlag = true;
            });
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            guideClickButton.Show(studyWordsRtf.position, 380f, () =>
            {
                //跳转UkuleleStudyMap
                app.playgroundManager.LoadMap("UkuleleStudyMap", null);

                guideFlag = true;
            });
        }
        
        yield return new WaitUntil(() => guideFlag == true);

        guidanceTip.Hide();
        // This flow saves no progress key and keeps this object alive; later flows on the map
        // reuse it.
        rayCastMask.SetActive(false);
    }

    /// <summary>
    /// Places the study map on the character, then walks through two text steps and a click on
    /// course button "0", which loads course 0.
    /// </summary>
    IEnumerator StudyMapPanelFlowGuideCoro(StudyMapManager studyMapManager)
    {
        rayCastMask.SetActive(true);
        guideFlag = false;

        // The immediate scale and move run before any wait, so the map has already jumped into
        // place when the guided zoom starts.
        studyMapManager.mapScaleController.ScaleImmediate(0.5f); //地图缩放到0.5倍，露出音雄
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            studyMapManager.mapMoveController.MoveToTargetPosImmediate(0, 360.67f);//地图移动到音雄处
            studyMapManager.mapScaleController.ScaleForGuidance(1, 1.2f);//地图放大到1.2倍，显示音雄
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            studyMapManager.mapMoveController.MoveToTargetPosImmediate(0, 166f);//地图移动到音雄处
            studyMapManager.mapScaleController.ScaleForGuidance(0.6f, 1.2f);//地图放大到0.6倍，显示音雄
        }

        // The first wait comes before any tip is shown; nothing in this method raises the flag at
        // this point.
        yield return new WaitUntil(() => guideFlag == true);
        guideFlag = false;
        guidanceTip.UpdateText("在这里，\n你可以学习" + GetInstrumentName() + "\"技能\"和\"乐理\"", true, Color.white);
        yield return new WaitUntil(() => guideFlag == true);

        guideFlag = false;
        guidanceTip.UpdateText("那么我们来认识一下你手中的" + GetInstrumentName() + "!", false, Color.clear);
        // The course button is the child named "0" under the "_Pivots" object.
        RectTransform course0ButtonRtf = TransformHelper.FindChild<Transform>(canvasGo.transform, "_Pivots").Find("0").GetComponent<RectTransform>();
        guideClickButton.Show(course0ButtonRtf.position, 200f, () =>
        {
            //跳转第一关
            app.playgroundManager.LoadCourse(0, null);

            guideFlag = true;
        });
        // After course 0 loads, this flow ends without saving progress or destroying the object,
        // leaving it for the course-screen flow.
        yield return new WaitUntil(() => guideFlag == true);

        guidanceTip.Hide();
        rayCastMask.SetActive(false);
    }

    /// <summary>
    /// Guides the user through opening the first lesson entries and then the first song, asks
    /// whether they own the instrument, opens that song, saves "flow1" and destroys this object.
    /// </summary>
    IEnumerator StudyCoursePanelFlowGuideCoro(StudyCourseManager studyCourseManager)
    {
        rayCastMask.SetActive(true);
        // Waits one frame before the lesson lookups below.
        yield return 0;

        guideFlag = false;
        guidanceTip.UpdateText("先听听老师的讲解~", false, Color.clear);
        
        yield return new WaitForSeconds(1f);

        // The target is the "EntryItem" child of the "lesson0" object.
        RectTransform Lesson0EntryButtonRtf = TransformHelper.FindChild<Transform>(canvasGo.transform, "lesson0").Find("EntryItem").GetComponent<RectTransform>();
        guideClickButton.Show(Lesson0EntryButtonRtf.position, 520f, () =>
        {
            app.playgroundManager.LoadLesson();

            guideFlag = true;
        });
        yield return new WaitUntil(() => guideFlag == true);

        // Assigned in both branches below before it is used after the final wait.
        StudyLessonEntryItem Lesson1EntryItem;
        //第一关第二部分，此乃尤克里里特有
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            guideFlag = false;
            yield return new WaitForSeconds(1f);
            // The position is read after this scroll and a one-second wait, so the click target
            // follows the list's new offset.
            studyCourseManager.scrollController.MoveByLessonOrder(1);

            guidanceTip.UpdateText("还有练琴的Tips!", false, Color.clear);
    
            yield return new WaitForSeconds(1f);
            RectTransform Lesson0EntryButtonRtf1 = TransformHelper.FindChild<Transform>(canvasGo.transform, "lesson1").Find("EntryItem").GetComponent<RectTransform>();
            guideClickButton.Show(Lesson0EntryButtonRtf1.position, 520f, () =>
            {
                app.playgroundManager.LoadLesson();

                guideFlag = true;
            });
            yield return new WaitUntil(() => guideFlag == true);

            //第二关
            guideFlag = false;
            yield return new WaitForSeconds(1f);
            studyCourseManager.scrollController.MoveByLessonOrder(2);

            yield return new WaitForSeconds(1f);
            guidanceTip.UpdateText("尝试弹奏第一首歌吧!", false, Color.clear);
            // On ukulele, lesson order 1 is the tips lesson, so the first song is entry 2; the
            // guitar branch uses entry 1.
            Lesson1EntryItem = studyCourseManager.itemList[2].entryItem;
            guideClickButton.Show(Lesson1EntryItem.transform.position, 520f, () =>
            {
                guidanceTip.Hide();
                // The dialog ends the step in either case. "Have" raises guideFlag at once; "don't
                // have" shows a second dialog and raises it only when that one is confirmed.
                MessageBox.Instance.Show(true).Set("我们为你准备了一些拨片币, 用于开启课程.\n此时, 你的手里有一把" + GetInstrumentName() + ", 对吗?", "没     有", "有", MessageBoxPanel.Style.Blue).SetLeftButtonAction(DontHaveGuitarHandler).SetRightButtonAction(HaveGuitarHandler);
            });
        } 
        else
        {
            guideFlag = false;
            yield return new WaitForSeconds(1f);
            studyCourseManager.scrollController.MoveByLessonOrder(1);

            yield return new WaitForSeconds(1f);
            guidanceTip.UpdateText("尝试弹奏第一首歌吧!", false, Color.clear);
            Lesson1EntryItem = studyCourseManager.itemList[1].entryItem;
            guideClickButton.Show(Lesson1EntryItem.transform.position, 520f, () =>
            {
                guidanceTip.Hide();
                MessageBox.Instance.Show(true).Set("我们为你准备了一些拨片币, 用于开启课程.\n此时, 你的手里有一把" + GetInstrumentName() + ", 对吗?", "没     有", "有", MessageBoxPanel.Style.Blue).SetLeftButtonAction(DontHaveGuitarHandler).SetRightButtonAction(HaveGuitarHandler);
            });
        }

        yield return new WaitUntil(() => guideFlag == true);
        // Opens the song entry the user was shown, after the dialog has been answered.
        Lesson1EntryItem.OnButtonClick();

        app.userManager.SetUserNavigationProgress("flow1"); 
        rayCastMask.SetActive(false);
        Destroy(this.gameObject);
    }

    /*--以下为练习界面-指引流程1--*/
    IEnumerator PracticePanelGuide1Coro(PracticeManager practiceManager)
    {
        // Teaches the first practice song. It may offer tuning first, then waits for a roll to
        // near the time line, pauses and explains it, then keeps watching hit messages until the
        // score panel appears.
        rayCastMask.SetActive(true);
        yield return 0;

        //调弦界面
        if (app.userManager.me.CheckNavigation("tuner1"))
        {
            guideFlag = false;
            practiceManager.PauseAudio(); //暂停练习音乐（仅有该UI状态，练习界面其他UI状态音乐继续播放）
            MessageBox.Instance.Show(true).Set(GetInstrumentName() + "需要调弦吗？", "不 用", "需 要", MessageBoxPanel.Style.Blue)
                .SetLeftButtonAction(() =>
                {
                    guideFlag = true;
                    // Only the "no" path restarts the music here, because the "yes" path leaves
                    // for the tuner panel.
                    practiceManager.PlayAudio(); //“不用”，调用PlayAudio开始游戏音乐(“不用”由于没有将界面切换至调弦界面，所以要在此代码里开始游戏）
                }).SetRightButtonAction(() =>
                {
                    guideFlag = true;
                    app.canvasManager.SwitchPanel(MiraPanel.TunerPanel);
                });
            yield return new WaitUntil(() => guideFlag == true);
            // If the user went to tune, this flow stops here without saving progress, hiding the
            // mask or destroying the object.
            if (app.canvasManager.CheckTopPanel(MiraPanel.TunerPanel))
            {
                yield break; //去调弦；节点结束
            }
        }
        
        //找到Roll对应的UI组件
        timeLine = practiceManager.tablatureVC.GetTimeLine();
        noteBall = practiceManager.tablatureVC.GetNoteBall();
        // From here on OnFirstNoteNearTimeLineMessage records nearRoll and raises guideFlag; it is
        // removed after the explanation steps.
        MessageManager.RegisterMessage(typeof(RollNearTimeLineMessage), OnFirstNoteNearTimeLineMessage);
        
        //等待Roll落下
        guideFlag = false;
        yield return new WaitUntil(() => guideFlag == true);
        // This covers the flag arriving with no roll recorded. The flow then saves "practice1" and
        // stops without teaching a note.
        if (nearRoll == null)
        {
            //若无音符靠近播放流程结束
            guideFlag = false;
            app.userManager.SetUserNavigationProgress("practice1");
            rayCastMask.SetActive(false);
            yield break; 
        }
        
        //Roll停留在Timeline附近
        guideFlag = false;
        practiceManager.PauseAudio(); //暂停练习音乐（仅有该UI状态，练习界面其他UI状态音乐继续播放）
        rollCircle.transform.position = nearRoll.fretRTF.position; //缩法指引圆圈移动音符上
        rollCircle.gameObject.SetActive(true);//选中音符（当前音符）显示圆圈
        // HighLight gives the roll its own sorting canvas so it draws above the mask, while the
        // rest of the practice view stays behind it.
        HighLight(nearRoll.gameObject);
        guidanceTip.UpdateText("数字0代表空弦, 左手不用按任何\n位置。点击唱片继续~", true, Color.white);
        // While this listener is still registered, every new near message for the recorded roll
        // sets guideFlag again.
        yield return new WaitUntil(() => guideFlag == true);
        
        //点击唱片继续，高亮显示计时线和球,停止高亮显示音符（当前音符）
        rollCircle.gameObject.SetActive(false);//取消圆圈
        guideFlag = false;
        guidanceTip.UpdateText("当音符撞击到杆上时, 拨弦!\n准备好了就开始吧~", true, Color.white);
        HighLight(timeLine);
        HighLight(noteBall);
        yield return new WaitUntil(() => guideFlag == true);
        
        //取消高亮计时线和球，当前roll移除回调方法
        CancelHighLight(timeLine);
        CancelHighLight(noteBall);
        // Explanation is over, so all three highlights are removed before the music resumes.
        CancelHighLight(nearRoll.gameObject);
        guidanceTip.Hide();
        practiceManager.PlayAudio(); //开启练习音乐
        MessageManager.RemoveMessage(typeof(RollNearTimeLineMessage), OnFirstNoteNearTimeLineMessage);
        // Listeners are swapped: near-line messages stop mattering, and each hit message now goes
        // to OnRollHitTimeLineMessage.
        MessageManager.RegisterMessage(typeof(RollHitMessage), OnRollHitTimeLineMessage);

        //等待Roll被弹到
        guideFlag = false;
        
        // Polled once per frame until the score panel is on top, which is how the song's end is
        // detected.
        while (!app.canvasManager.CheckTopPanel(MiraPanel.ScorePanel))
        {
            // A raised flag here means the user dismissed a retry tip. Setting isForcedForward
            // makes the next hit message resume play instead of pausing again.
            if (guideFlag)
            {
                isForcedForward = true;
                // hitRoll is the roll from the last NoteHit call.
                CancelHighLight(hitRoll.gameObject);
                CancelHighLight(timeLine);
                CancelHighLight(noteBall);
                guidanceTip.Hide();
                jccs++;
                guideFlag = false;
            }

            yield return null;
        }
        
        

        app.userManager.SetUserNavigationProgress("practice1");
        // The hit listener is removed only after the song ends, so any miss before then can still
        // pause play.
        MessageManager.RemoveMessage(typeof(RollHitMessage), OnRollHitTimeLineMessage);
        rayCastMask.SetActive(false);
        Destroy(this.gameObject);
    }

    /*--以下为练习界面-指引流程2--*/
    IEnumerator PracticePanelGuide2Coro(PracticeManager practiceManager)
    {
        rayCastMask.SetActive(true);
        yield return 0;
        // Flows 2 to 6 share this shape: one tip, a HandHintPanel opened for the instrument, one
        // wait, then close and save a key.
        guideFlag = false;

        //展示吉他指法
        guidanceTip.UpdateText("初学者请按指法练习.\n点击唱片继续~", true, Color.clear); //引导提示
        // A fresh panel clone is made on each run and closed after the wait.
        HandHintPanel handHintPanel = HandHintPanel.getClone().GetComponent<HandHintPanel>();
        if (GlobalData.CurrInstrument == Instrument.Guitar)
            handHintPanel.Open(true, HandHintPanel.DirectionType.HandColor, practiceManager); //弹出吉他左右手颜色提示
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
            handHintPanel.Open(true, HandHintPanel.DirectionType.UHandColor, practiceManager); //弹出尤克里里左右手颜色提示

        yield return new WaitUntil(() => guideFlag == true);

        handHintPanel.Close(); //取消指法
        guidanceTip.Hide();

        // Guitar and ukulele save separate keys ("practice2" and "upractice2"), so each
        // instrument's progress is tracked on its own.
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            app.userManager.SetUserNavigationProgress("practice2");
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            app.userManager.SetUserNavigationProgress("upractice2");
        }
        // Unlike flow 1, this flow keeps the GuideItem alive, so later practice flows can run on
        // it.
        rayCastMask.SetActive(false);
    }

    /*--以下为练习界面-指引流程3--*/
    IEnumerator PracticePanelGuide3Coro(PracticeManager practiceManager)
    {
        rayCastMask.SetActive(true);
        yield return 0;
        guideFlag = false;

        //展示吉他和弦指法
        guidanceTip.UpdateText("练习模式显示和弦指法.\n点击唱片继续~", true, Color.clear);
        HandHintPanel handHintPanel = HandHintPanel.getClone().GetComponent<HandHintPanel>();
        // Opens the hint with the instrument's own chord-set type; for other instruments nothing
        // opens, but Close is still called.
        if (GlobalData.CurrInstrument == Instrument.Guitar)
            handHintPanel.Open(true, HandHintPanel.DirectionType.EM_E_AM_A, practiceManager);
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
            handHintPanel.Open(true, HandHintPanel.DirectionType.UEM_E_AM_A, practiceManager);

        yield return new WaitUntil(() => guideFlag == true);

        handHintPanel.Close();
        guidanceTip.Hide();
        
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            app.userManager.SetUserNavigationProgress("practice3");
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            app.userManager.SetUserNavigationProgress("upractice3");
        }
        rayCastMask.SetActive(false);
    }

    /*--以下为练习界面-指引流程4--*/
    IEnumerator PracticePanelGuide4Coro(PracticeManager practiceManager)
    {
        rayCastMask.SetActive(true);
        yield return 0;
        guideFlag = false;

        //展示扫弦
        guidanceTip.UpdateText("看谱来练习上下扫弦哦.\n点击唱片继续~", true, Color.clear);
        HandHintPanel handHintPanel = HandHintPanel.getClone().GetComponent<HandHintPanel>();
        // Strumming uses one hint type for both instruments; only the saved key differs.
        handHintPanel.Open(true, HandHintPanel.DirectionType.Strum, practiceManager);

        yield return new WaitUntil(() => guideFlag == true);

        handHintPanel.Close();
        guidanceTip.Hide();
        
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            app.userManager.SetUserNavigationProgress("practice4");
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            app.userManager.SetUserNavigationProgress("upractice4");
        }
        rayCastMask.SetActive(false);
    }

    /*--以下为练习界面-指引流程5--*/
    IEnumerator PracticePanelGuide5Coro(PracticeManager practiceManager)
    {
        rayCastMask.SetActive(true);
        yield return 0;
        guideFlag = false;

        //展示琶音区域
        guidanceTip.UpdateText("这种区域表示分解和弦.\n点击唱片继续~", true, Color.clear);
        HandHintPanel handHintPanel = HandHintPanel.getClone().GetComponent<HandHintPanel>();
        // Broken-chord areas also use one hint type for both instruments.
        handHintPanel.Open(true, HandHintPanel.DirectionType.Arpeggiando, practiceManager);

        yield return new WaitUntil(() => guideFlag == true);

        handHintPanel.Close();
        guidanceTip.Hide();
        
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            app.userManager.SetUserNavigationProgress("practice5");
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            app.userManager.SetUserNavigationProgress("upractice5");
        }
        rayCastMask.SetActive(false);
    }

    /*--以下为练习界面-指引流程6--*/
    IEnumerator PracticePanelGuide6Coro(PracticeManager practiceManager)
    {
        rayCastMask.SetActive(true);
        yield return 0;
        guideFlag = false;

        //展示琶音符号
        HandHintPanel handHintPanel = HandHintPanel.getClone().GetComponent<HandHintPanel>();
        // Guitar and ukulele get different tip text and hint types here, matching the different
        // symbol each teaches.
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            guidanceTip.UpdateText("这个小波浪代表琶音哦.\n点击唱片继续~", true, Color.clear);
            handHintPanel.Open(true, HandHintPanel.DirectionType.Arpeggio, practiceManager);
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            guidanceTip.UpdateText("这个交叉波浪代表切音哦.\n点击唱片继续~", true, Color.clear);
            handHintPanel.Open(true, HandHintPanel.DirectionType.UArpeggio, practiceManager);
        }

        yield return new WaitUntil(() => guideFlag == true);

        handHintPanel.Close();
        guidanceTip.Hide();
        
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            app.userManager.SetUserNavigationProgress("practice6");
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            app.userManager.SetUserNavigationProgress("upractice6");
        }
        rayCastMask.SetActive(false);
    }

    // 享受之旅界面
    IEnumerator StudyMapPanelGuideCoro1()
    {
        //每日点到功能弹出引导
        app.canvasManager.PushPanel(MiraPanel.DailyAttendancePanel);   //弹出每日签到界面
        // After each pushed panel, the flow waits until the study map is on top again, which is
        // how it knows that panel was closed.
        yield return new WaitUntil(() => app.canvasManager.CheckTopPanel(MiraPanel.StudyMapPanel));   //等待界面跳转到学习界面
        app.canvasManager.PushPanel(MiraPanel.DailyQuestPanel);    //弹出每日任务界面
        yield return new WaitUntil(() => app.canvasManager.CheckTopPanel(MiraPanel.StudyMapPanel));   //等待界面跳转到学习界面
        app.canvasManager.PushPanel(MiraPanel.StudyPlanPanel); //弹出计划学习的界面
        // This wait ends as soon as the plan panel is no longer on top, whatever panel replaced
        // it.
        yield return new WaitUntil(() => !app.canvasManager.CheckTopPanel(MiraPanel.StudyPlanPanel));  //等待计划学习的界面退出
        // If the user left the study map instead of returning to it, the exit-button step is
        // skipped and no progress is saved.
        if (app.canvasManager.ReturnTopPanel().panelTag != MiraPanel.StudyMapPanel)
        {
            yield break;
        }
        
        
        //退出按钮引导
        rayCastMask.SetActive(true);
        guideFlag = false;
        
        // The mask is on for a full second before the tip and target appear.
        yield return new WaitForSeconds(1);

        guidanceTip.UpdateText("这里可以带你返回星河世界入口.", false, Color.clear);
        RectTransform cdButtonRtf = TransformHelper.FindChild<RectTransform>(canvasGo.transform, "CD");
        // The callback switches to the top panel and raises the flag, so the flow ends on the new
        // screen.
        guideClickButton.Show(cdButtonRtf.position, 150f, () =>
        {
            app.canvasManager.SwitchPanel(MiraPanel.TopPanel);

            guideFlag = true;
        });
        yield return new WaitUntil(() => guideFlag == true);

        guidanceTip.Hide();

        app.userManager.SetUserNavigationProgress("studymap1");
        
        rayCastMask.SetActive(false);
        Destroy(this.gameObject);
    }
    
    /// <summary>
    /// Walks through the tuner screen: auto mode, then the up, down and level pointer icons in
    /// turn, then manual mode and a warning about the thinnest string. Each step waits on
    /// guideFlag. It saves "tuner1", the key that practice flow 1 checks before offering tuning.
    /// </summary>
    IEnumerator TunerPanelGuide1Coro()
    {
        rayCastMask.SetActive(true);
        guideFlag = false;

        // The auto-mode picture and the chord-button animation stay visible through all four
        // pointer steps.
        ShowAutoGo();
        ShowChordButtonGo();
        guidanceTip.UpdateText("随意拨动一根弦, 相应的旋钮\n会亮起. 点击唱片继续～", true, Color.white);
        yield return new WaitUntil(() => guideFlag == true);

        guideFlag = false;
        // Each pointer step shows exactly one of the three icons, so moving from one step to the
        // next never leaves two shown at once.
        ShowPointerUp();
        guidanceTip.UpdateText("指针上偏, 音高偏高, 请把弦\n拧松一些。", true, Color.white);
        yield return new WaitUntil(() => guideFlag == true);

        guideFlag = false;
        ShowPointerDown();
        guidanceTip.UpdateText("指针下偏, 音高偏低, 请把弦\n拧紧一些。", true, Color.white);
        yield return new WaitUntil(() => guideFlag == true);

        guideFlag = false;
        ShowPointerHori();
        guidanceTip.UpdateText("指针在中间, 音就调好啦~", true, Color.white);
        yield return new WaitUntil(() => guideFlag == true);

        // Auto mode and the pointer icons are cleared before the manual-mode pictures appear, so
        // the two modes never show together.
        CloseAutoGo();
        ClosePointer();
        guideFlag = false;
        ShowHandGo();
        ShowManualGo();
        guidanceTip.UpdateText("若切换到手动模式, 先选中旋\n钮, 再拨弦, 按反馈调音。", true, Color.white);
        yield return new WaitUntil(() => guideFlag == true);

        guideFlag = false;
        guidanceTip.UpdateText("最细的一弦, 调弦的时候一定要小心拧旋钮, 不要把弦调断了。", true, Color.white);
        yield return new WaitUntil(() => guideFlag == true);

        // Every picture this flow turned on is turned off before the object is destroyed.
        CloseChordButtonGo();
        CloseHandGo();
        CloseManualGo();
        guidanceTip.Hide();

        app.userManager.SetUserNavigationProgress("tuner1");
        rayCastMask.SetActive(false);
        Destroy(this.gameObject);
    }

    IEnumerator PracticeMapPanelGuide1Coro(PracticeMapManager practiceMapManager)
    {
        rayCastMask.SetActive(true);
        yield return 0;
        guideFlag = false;

        Debug.Log("--------------进入练习界面");
        // The flow then waits 6 seconds, the same value passed as the second argument, before
        // showing the first tip.
        practiceMapManager.moveControl.MoveToTargetY(0, 6f);
        yield return new WaitForSeconds(6f);

        guideFlag = false;
        guidanceTip.UpdateText("在这里你可以强化" + GetInstrumentName() + "的专项技能,\n需要提高技能的音雄请常来~", true, Color.white);
        yield return new WaitUntil(() => guideFlag == true);

        guideFlag = false;
        guidanceTip.UpdateText("点击站牌进去练一练吧!", false, Color.clear);
        RectTransform targetImageRtf = TransformHelper.FindChild<Transform>(canvasGo.transform, "0").GetComponent<RectTransform>();
        // Keeps x and z but moves the target to 30% of the element's world y. For example, y =
        // 1000 gives 1000 - 700 = 300, so the click ring sits well below the element.
        Vector3 targetAdjust = new Vector3(targetImageRtf.position.x, targetImageRtf.position.y - (targetImageRtf.position.y * 0.7f), targetImageRtf.position.z);
        guideClickButton.Show(targetAdjust, 350f, () =>
        {
            //跳转专项练习第一关
            app.playgroundManager.LoadCourse(0, null);

            // Raised after LoadCourse(0) is called, so progress "practicemap1" is saved once the
            // first drill has been requested.
            guideFlag = true;
        });
        yield return new WaitUntil(() => guideFlag == true);

        guidanceTip.Hide();
        
        app.userManager.SetUserNavigationProgress("practicemap1");
        rayCastMask.SetActive(false);
        Destroy(this.gameObject);
    }
    
    /// <summary>
    /// Same sequence as the practice-map flow: scroll, one text step, a click target below sign "0"
    /// that loads course 0, then save "playmap1" and destroy this object.
    /// </summary>
    IEnumerator PlayMapPanelGuide1Coro(PlayMapPanel playMapPanel)
    {
        rayCastMask.SetActive(true);
        yield return 0;
        guideFlag = false;

        // The 2-second wait below matches this call's second argument, just as the practice-map
        // flow pairs 6 with 6.
        playMapPanel.playMapMoveControl.MoveToTargetY(0, 2f);
        yield return new WaitForSeconds(2f);

        guideFlag = false;
        guidanceTip.UpdateText("在这里你可以尝试多种风格的编曲,\n以及为您精心制作的专栏内容", true, Color.white);
        yield return new WaitUntil(() => guideFlag == true);

        guideFlag = false;
        guidanceTip.UpdateText("点击站牌进去练一练吧!", false, Color.clear);
        RectTransform targetImageRtf = TransformHelper.FindChild<Transform>(canvasGo.transform, "0").GetComponent<RectTransform>();
        // Same 30% placement as the practice map: a sign at y = 800 gives a target at y = 240.
        Vector3 targetAdjust = new Vector3(targetImageRtf.position.x, targetImageRtf.position.y - (targetImageRtf.position.y * 0.7f), targetImageRtf.position.z);
        guideClickButton.Show(targetAdjust, 350f, () =>
        {
            //跳转第一关
            app.playgroundManager.LoadCourse(0, null);

            guideFlag = true;
        });
        yield return new WaitUntil(() => guideFlag == true);

        guidanceTip.Hide();
        
        app.userManager.SetUserNavigationProgress("playmap1");
        rayCastMask.SetActive(false);
        Destroy(this.gameObject);
    }

    /*--以下都是辅助方法--*/

    private void DontHaveGuitarHandler()
    {
        // Reports the answer to the server before showing the follow-up dialog; the two handlers
        // differ only in target and in when the flag is raised.
        Http_log_reactToIfGuitarOwner http = new Http_log_reactToIfGuitarOwner();
        http.userId = app.userManager.me.id;
        http.target = "false";
        app.server.TransferData<Http_log_reactToIfGuitarOwner, Json_log_reactToIfGuitarOwner>(http);

        // guideFlag is raised only when this second dialog is confirmed, so the course flow keeps
        // waiting until then.
        MessageBox.Instance.Show(false).Set("如果你没有"+ GetInstrumentName() +", 可以购买星河的"+ GetInstrumentName() +"礼包, 开始你的"+ GetInstrumentName() +"学习之旅哦!", "好     的", MessageBoxPanel.Style.Blue).SetRightButtonAction(() =>
        {
            guideFlag = true;
        });
    }

    /// <summary>
    /// Sends target "true" and raises guideFlag at once, so the course flow opens the song straight
    /// away.
    /// </summary>
    private void HaveGuitarHandler()
    {
        Http_log_reactToIfGuitarOwner http = new Http_log_reactToIfGuitarOwner();
        http.userId = app.userManager.me.id;
        http.target = "true";
        app.server.TransferData<Http_log_reactToIfGuitarOwner, Json_log_reactToIfGuitarOwner>(http);
        
        guideFlag = true;
    }

    /// <summary>
    /// Adds a Canvas with overrideSorting and sortingOrder 1 to lift the object above the mask. If
    /// the object already has a Canvas, that Canvas is left as it is and nothing is added.
    /// </summary>
    void HighLight(GameObject highLightGo)
    {
        Canvas highLightTimeLineC = highLightGo.GetComponent<Canvas>();
        if (highLightTimeLineC == null)
        {
            highLightTimeLineC = highLightGo.AddComponent<Canvas>();
            highLightTimeLineC.overrideSorting = true;
            highLightTimeLineC.sortingOrder = 1;
        }
    }

    /// <summary>
    /// Destroys whatever Canvas the object has, including one that HighLight did not add.
    /// </summary>
    void CancelHighLight(GameObject highLightGo)
    {
        Canvas highLightGoC = highLightGo.GetComponent<Canvas>();
        if (highLightGoC != null)
        {
            Destroy(highLightGoC);
        }
    }

    public bool IsMaskActive()
    {
        // activeSelf reads only the mask's own flag, not whether its parents are active.
        return rayCastMask.activeSelf;
    }

    /// <summary>
    /// The three pointer methods each turn on one icon and turn off the other two.
    /// </summary>
    public void ShowPointerUp()
    {
        getChild(UP).gameObject.SetActive(true);
        getChild(HO).gameObject.SetActive(false);
        getChild(DOWN).gameObject.SetActive(false);
    }

    public void ShowPointerDown()
    {
        getChild(UP).gameObject.SetActive(false);
        getChild(HO).gameObject.SetActive(false);
        getChild(DOWN).gameObject.SetActive(true);
    }

    public void ShowPointerHori()
    {
        getChild(UP).gameObject.SetActive(false);
        getChild(HO).gameObject.SetActive(true);
        getChild(DOWN).gameObject.SetActive(false);
    }

    /// <summary>
    /// Also called from Start, so the icons are hidden from the first frame.
    /// </summary>
    public void ClosePointer()
    {
        getChild(UP).gameObject.SetActive(false);
        getChild(HO).gameObject.SetActive(false);
        getChild(DOWN).gameObject.SetActive(false);
    }
    public void ShowChordButtonGo()
    {
        ChordButtonGo.SetActive(true);
    }

    public void CloseChordButtonGo()
    {
        ChordButtonGo.SetActive(false);
    }

    public void ShowAutoGo()
    {
        getChild("_Auto").gameObject.SetActive(true);
    }

    public void CloseAutoGo()
    {
        getChild("_Auto").gameObject.SetActive(false);
    }

    public void ShowManualGo()
    {
        getChild("_Manual").gameObject.SetActive(true);
    }

    public void CloseManualGo()
    {
        getChild("_Manual").gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows only the current instrument's hand picture; CloseHandGo hides both, whatever the
    /// instrument.
    /// </summary>
    public void ShowHandGo()
    {
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            ghand.SetActive(true);
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            uhand.SetActive(true);
        }
    }

    public void CloseHandGo()
    {
        ghand.SetActive(false);
        uhand.SetActive(false);
    }

    /// <summary>
    /// （引导）监听Roll的踩中事件
    /// </summary>
    /// <param name="message"></param>
    private void OnRollHitTimeLineMessage(Message message)
    {
        // Two early exits depend on the instrument, the "practice1" navigation check and IsMatch
        // on the map and indices; when either applies, the message is ignored entirely.
        if (GlobalData.CurrInstrument == Instrument.Guitar && app.userManager.me.CheckNavigation("practice1") && !app.playgroundManager.IsMatch("GuitarStudyMap", 0, 1))
        {
            Debug.Log("-------------进入吉他练习页面");
            return;
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele && app.userManager.me.CheckNavigation("practice1") && app.playgroundManager.IsMatch("GuitarStudyMap", 0, 1))
        {
            Debug.Log("-------------退出尤克里里练习页面");
            return;
        }
        
        RollHitMessage roll = message as RollHitMessage;
        // The note id is taken before any changes so the matching roll can be found in the
        // tablature view afterwards.
        int rollTargetId = roll.hitRoll.note.noteId;
        PracticeManager practiceManager = PracticeManager.GetInstance();
        // When not forcing, a missed roll stops its detection, hides its result and pauses play at
        // its hit time; a hit roll lets play continue from that time.
        if (!isForcedForward)
        {
            if (!roll.hitRoll.isHit)
            {
                Debug.Log("----------进入");

                roll.hitRoll.EndDetectNotes(); //拨弦没成功，调用EndDetectNotes移除当前roll的判定回调
                roll.hitRoll.NotShowResultOnGuide(); //不显示拨弦结果
                // Pausing at playedTimeOnHit keeps the song where the miss happened, so the retry
                // tip can point at the same note.
                practiceManager.PauseForGuide(roll.hitRoll.playedTimeOnHit); //PracticeManager暂停播放
                Debug.Log("当前音符检测结束");
            }
            else
            {
                Debug.Log("----错误");
                practiceManager.PlayForGuide(roll.hitRoll.playedTimeOnHit); //PracticeManager继续播放
            }

        }
        else
        {
            Debug.Log("强制前进：" + isForcedForward);
            // A forced pass always resumes play, whether or not the roll was hit.
            practiceManager.PlayForGuide(roll.hitRoll.playedTimeOnHit); //PracticeManager继续播放
            Debug.Log("强制前行结束");
        }
        
        Roll newRoll = practiceManager.tablatureVC.GetRollByShowId(rollTargetId);
        // NoteHit runs only when not forcing. Example: a missed note while isForcedForward is
        // false pauses play and shows the retry tip; the user clicks, the flow 1 loop sets
        // isForcedForward, and the next message resumes play and skips NoteHit.
        if (newRoll != null && !isForcedForward)
        {
            NoteHit(newRoll, roll.hitRoll.isHit);
        }
        // Reset after every message that gets past the early exits, whatever NoteHit set, so a
        // forced pass covers exactly one hit message.
        isForcedForward = false;
    }
    
    public void NoteHit(Roll roll, bool isHit)
    {
        // Kept so the practice flow 1 loop can remove this roll's highlight when the user moves
        // on.
        hitRoll = roll;
        // A hit removes all highlights and the tip; a miss lifts the time line, ball and roll
        // above the mask and shows the retry tip.
        if (isHit)
        {
            CancelHighLight(timeLine);
            CancelHighLight(noteBall);
            CancelHighLight(roll.gameObject);
            guidanceTip.Hide();
            isForcedForward = true;
        }
        else
        {
            HighLight(timeLine);
            HighLight(noteBall);
            HighLight(roll.gameObject);
            string content = string.Empty;
            content = string.Format(GetInstrumentName() + "拨对弦了吗？没关系，卡准节奏\n再试几次~", roll.note._string);
            guidanceTip.UpdateText(content, true, Color.white); //提示
        }
    }
    
    /// <summary>
    /// （引导）监听当前roll是否靠近时间线
    /// </summary>
    /// <param name="message"></param>
    private void OnFirstNoteNearTimeLineMessage(Message message)
    {
        //当前不在引导环节不监听靠近时间线的事件
        if (!app.guideManager.IsGuideItemExist && !app.playgroundManager.IsMatch("GuitarStudyMap", 0, 1))
        {
            // Ignored only when no guide item exists and the IsMatch check also fails; if either
            // one holds, the message is handled.
            return;
        }

        // The as-cast gives null for any other message type; only RollNearTimeLineMessage is
        // registered to this handler.
        RollNearTimeLineMessage nl = message as RollNearTimeLineMessage;
        
        //当存在更近的Roll时不监听这次多余的靠近时间线的事件
        if (nearRoll != null && nl.roll != nearRoll)
        {
            return;
        }

        nearRoll = nl.roll; //记录临近的Roll
        // Raising the flag here ends the practice flow 1 wait for a roll to fall.
        guideFlag = true;
    }

    /// <summary>
    /// Used inside every tip that names the instrument; any instrument other than guitar or ukulele
    /// gets an empty string, so those tips simply leave the name out.
    /// </summary>
    private string GetInstrumentName()
    {
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            return "吉他";
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            return "尤克里里";
        }

        return string.Empty;
    }
}
