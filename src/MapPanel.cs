/*
 * Drives the main map panel. On open it sets red dots and may auto-push daily attendance, then
 * loads or reuses the Beginner map. OnMapIsLoaded then sets course lock states, starts guides,
 * runs the new-course unlock sequence and enables background music. OnFrozen and OnResume hide and
 * restore the menu items, the move and touch controllers, the pick-coin button and the gift bag.
 * canvasManager.isFirstTimeEnteringTopPanel decides whether attendance auto-opens and whether
 * LoadMap is called, and OnMapIsLoaded clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using MiraDataTable;
using System.Globalization;

public class MapPanel : Panel
{
    #region Members

    public AudioSource audioSource;
    public AudioClip[] audioClips;
    public RectTransform[] coursesButtonRects;
    public MapMoveController mapMoveController;
    public MapTouchController mapTouchController;
    public AudioSource menuButtonClickAudioSource;

    public MapMenuItem[] mapMenuItems;

    public PickCoinButton pickCoinButton;
    public GameObject bigBagGo;

    /// <summary>
    /// Stays false until OnMapIsLoaded, so Update starts no music before the map is ready.
    /// </summary>
    private bool needPlayBgAudio = false;

    /// <summary>
    /// Index of the next clip to play. It is 0 on a first entry and set to 1 on later entries.
    /// </summary>
    private int clipIndex;
    #endregion

    public override void OnOpen()
    {
        SetBigBagActive();
        StartCoroutine("LoadedMapAfterDailyAttendanceBox");
    }

    public override void OnFrozen()
    {
        base.OnFrozen();
        // Menu items slide out and map input is disabled, so the map cannot be dragged while
        // another panel is on top.
        for (int i = 0; i < mapMenuItems.Length; i++)
        {
            mapMenuItems[i].Hide();
        }
        mapMoveController.enabled = false;
        mapTouchController.enabled = false;
        pickCoinButton.DisableSelf();
        bigBagGo.SetActive(false);
    }

    public override void OnResume()
    {
        base.OnResume();
        for (int i = 0; i < mapMenuItems.Length; i++)
        {
            mapMenuItems[i].Show();
        }

        mapMoveController.enabled = true;
        mapTouchController.enabled = true;
        pickCoinButton.ActiveSelf();

        // Re-evaluated on resume because purchase and navigation state can change while another
        // panel is open.
        SetBigBagActive();
    }

    public void SetBigBagActive()
    {
        // The gift bag shows only when the study plan is not purchased, navigation progress is
        // above 0, and the login type is not visitor.
        bigBagGo.SetActive(!app.userManager.me.isStudyPlanProductPurchased && app.userManager.me.navigationProgress > 0 && !PlayerPrefs.GetString("loginType").Equals("visitor"));
    }

    IEnumerator LoadedMapAfterDailyAttendanceBox()
    {
        // Visitor logins skip both the red dots and the automatic attendance panel.
        if (!PlayerPrefs.GetString("loginType").Equals("visitor"))
        {
            CheckHasNewHint();//显示红点判断：邮箱，每日签到，大任务挑战 

            #region DailyAttendance
            bool attendancePanelOpened = false;
            // Attendance opens automatically only when guide progress is at least 4, this is the
            // first entry, and today is unattended. dayOfWeek is 1-based, so dayOfWeek 1 reads
            // index 0.
            if (app.userManager.me.navigationProgress >= 4 && app.canvasManager.isFirstTimeEnteringTopPanel && 
                !app.userManager.me.weeklyHistory.dailyHistorys[app.userManager.me.weeklyHistory.dayOfWeek - 1].isAttended)
            {
                app.canvasManager.PushPanel(MiraPanel.DailyAttendancePanel);
                attendancePanelOpened = true;
                yield return null;
            }
            // Waits while the attendance panel is on top, whether it was pushed here or was
            // already open.
            while (app.canvasManager.CheckTopPanel(MiraPanel.DailyAttendancePanel))
            {
                yield return null;
            }

            if (attendancePanelOpened)
                attendanceRedDot.SetActive(false);
            #endregion
        }

        // Later entries call OnMapIsLoaded directly, with music starting at the second clip. The
        // first entry loads the Beginner map and gets OnMapIsLoaded as the load callback.
        if (!app.canvasManager.isFirstTimeEnteringTopPanel)
        {
            clipIndex = 1;
            OnMapIsLoaded();
        }
        else
        {
            app.playgroundManager.LoadMap(MapType.Beginner, new Action(OnMapIsLoaded));
        }
    }

    public override void OnClose()
    {

    }

    /// <summary>
    /// 当前音轨播放完后自动播放下一个音轨
    /// </summary>
    void Update()
    {
        // Whenever the source is idle, music is not muted and the map has loaded, the next clip
        // starts.
        if (!audioSource.isPlaying && !app.audioManager.MusicMute && needPlayBgAudio)
            PlayNextMusic();
    }

    private void PlayNextMusic()
    {
        audioSource.clip = audioClips[clipIndex];
        audioSource.Play();
        // The index advances but is clamped to the last clip. With 3 clips the order is 0, 1, 2,
        // 2, 2…, so the final clip repeats.
        clipIndex = Mathf.Min(clipIndex + 1, audioClips.Length - 1);
    }

    public void OnMapIsLoaded()
    {
        UpdateCourseItems(UpdateCourseItemState.AccordingToData);
        // Guide 0 starts only when progress is below 1 and the tutor exists with guideState -1.
        if (app.userManager.me.navigationProgress < 1 && app.canvasManager.tutor != null && app.canvasManager.tutor.guideState == -1)
        {
            app.canvasManager.tutor.StartGuide(0);
        }

        // At progress 3, visitors have progress set to 4 instead of running guide 3.
        if (app.userManager.me.navigationProgress == 3 && app.canvasManager.tutor != null && app.canvasManager.tutor.guideState == -1)
        {
            if (PlayerPrefs.GetString("loginType").Equals("visitor"))//游客登录
                app.userManager.SetUserNavigationProgress("4");//如果是游客的话隐藏最后一步的引导
            else
                app.canvasManager.tutor.StartGuide(3);
        }

        // When courses were newly enabled, the unlock sequence replaces the move back to the
        // origin position.
        if (app.playgroundManager.newEnabledCourses != null && app.playgroundManager.newEnabledCourses.Length > 0)
        {
            UnlockCourseEffect();
        }
        else
        {
            mapMoveController.MoveToOriginPosition();
        }

        needPlayBgAudio = true;
        app.canvasManager.isFirstTimeEnteringTopPanel = false;
    }

    public enum UpdateCourseItemState
    {
        AccordingToData,
        AllEnable,
        AllLock,
        AllNormalCourseEnable,
        AllPracticeIslandEnable,
        AllPlayIslandEnable
    }

    /// <summary>
    /// 更新所有课程的点亮状态
    /// </summary>
    /// <param name="updateCourseItemState">
    /// AccordingToData: 根据个人数据来设定点亮状态，
    /// AllEnable: 所有课程都点亮, 
    /// AllLock: 所有课程都熄灭,
    /// defatult : 根据个人数据来设定点亮状态
    /// </param>
    public void UpdateCourseItems
    (UpdateCourseItemState updateCourseItemState = UpdateCourseItemState.AccordingToData, bool isAnim = false)
    {
        // Each index i maps to child CourseN, where N is i + 1. The loop stops at the first
        // missing child, leaving any later courses untouched.
        int curseCount = app.playgroundManager.GetCourseCount();
        for (int i = 0; i < curseCount; i++)
        {

            Transform item = transform.Find("GuitarMap/Courses/Course" + (i + 1));

            if (item == null)
            {
                return;
            }

            CourseItem courseItem = item.GetComponent<CourseItem>();
            MiraCourse courseData = app.playgroundManager.GetCourseData(MapType.Beginner, i);
            CourseState courseState = app.playgroundManager.GetCourseState(MapType.Beginner, i);

            // order stores the 0-based index used by GetCourseData and GetCourseState.
            courseItem.order = i;

            switch (updateCourseItemState)
            {
                case UpdateCourseItemState.AccordingToData:
                    courseItem.SetLockState(courseState.isEnabled, isAnim);
                    break;
                case UpdateCourseItemState.AllEnable:
                    courseItem.SetLockState(true, isAnim);
                    break;
                case UpdateCourseItemState.AllLock:
                    courseItem.SetLockState(false, isAnim);
                    break;
                case UpdateCourseItemState.AllNormalCourseEnable:
                    // AllNormalCourseEnable lights Performance and Theory courses and locks every
                    // other type. The two island modes below light only their own island type.
                    if (courseData.type == CourseType.Performance || courseData.type == CourseType.Theory)
                    {
                        courseItem.SetLockState(true, isAnim);
                    }
                    else
                    {
                        courseItem.SetLockState(false, isAnim);
                    }

                    break;
                case UpdateCourseItemState.AllPracticeIslandEnable:
                    if (courseData.type == CourseType.PracticeIsland)
                    {
                        courseItem.SetLockState(true, isAnim);
                    }
                    else
                    {
                        courseItem.SetLockState(false, isAnim);
                    }
                    break;
                case UpdateCourseItemState.AllPlayIslandEnable:
                    if (courseData.type == CourseType.PlayIsland)
                    {
                        courseItem.SetLockState(true, isAnim);
                    }
                    else
                    {
                        courseItem.SetLockState(false, isAnim);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 						全新课程解锁特效演示 
    /// </summary>

    public void UnlockCourseEffect()
    {
        StartCoroutine("UnlockCourseEffectAsync");
    }

    IEnumerator UnlockCourseEffectAsync()
    {// 好几个课程同时 先开放
        // Locks each new course's button first. Unless isLastestPracticeChallenge is set, it then
        // waits for another panel to cover the map. It then waits for the map to be top again and
        // shows LevelSplash if a new level was reached. Finally, under a UI mask, it moves to,
        // lights and animates each course in turn.
        Json_courses[] newCourses = app.playgroundManager.newEnabledCourses;

        // An empty array only logs; the loops below then run zero times.
        if (newCourses.Length == 0)
            Debug.LogError("无新解锁课程");

        for (int i = 0; i < newCourses.Length; i++)
        {
            // order arrives as a string and indexes coursesButtonRects directly; the CourseItem
            // sits on that rect's parent.
            int order = int.Parse(newCourses[i].order);
            CourseItem courseItem = coursesButtonRects[order].transform.parent.GetComponent<CourseItem>();

            // Locked without animation here so the later unlock animation starts from a locked
            // state.
            courseItem.SetLockState(false);
        }

        if (!app.playgroundManager.isLastestPracticeChallenge) //如果不是练习98
        {
            yield return new WaitUntil(() => { return (app.canvasManager.CheckTopPanel(MiraPanel.MapPanel) == false); });
        }

        //等待本界面处于最上层
        yield return new WaitUntil(() => { return (app.canvasManager.CheckTopPanel(MiraPanel.MapPanel) == true); });

        //播放升级状态
        if (app.userManager.me.isReachedNewLevel)
        {
            // The splash waits for the level image to load, and the flag is cleared so the splash
            // shows once.
            yield return new WaitUntil(() => { return (ResourceManager.Instance.isLevelImageLoaded == true); });
            app.userManager.me.isReachedNewLevel = false;
            yield return new WaitForSeconds(0.5f);
            app.canvasManager.PushPanel(MiraPanel.LevelSplash);
            yield return new WaitUntil(() => { return (app.canvasManager.CheckTopPanel(MiraPanel.LevelSplash) == false); });//到这里都是升级status，下面过关贴图
        }
        app.canvasManager.SetUIMask(true);
        for (int i = 0; i < newCourses.Length; i++)
        {
            yield return new WaitForSeconds(0.5f);
            int order = int.Parse(newCourses[i].order);
            mapMoveController.MoveToTargetPos(order);

            yield return new WaitForSeconds(1f);

            // The particle is placed at the course button's world x and y with z -1 before
            // playing.
            ParticleSystem particle = transform.Find("UnlockParticle").GetComponent<ParticleSystem>();
            particle.GetComponent<RectTransform>().position = new Vector3
            (coursesButtonRects[order].position.x, coursesButtonRects[order].position.y, -1f);
            particle.Play();
            AudioManager.Instance.PlayLevelSound(order);

            CourseItem courseItem = coursesButtonRects[order].transform.parent.GetComponent<CourseItem>();
            courseItem.SetLockState(true, true);
            yield return new WaitForSeconds(courseItem.animDuration);

            // A course's description is shown only when exactly one course unlocked. It is passed
            // through setParam before PushPanel, which is where MessageTip.OnOpen reads it.
            if (newCourses.Length == 1)
            {
                app.canvasManager.setParam(newCourses[i].description);
                app.canvasManager.PushPanel(MiraPanel.MessageTip);
            }

            yield return new WaitForSeconds(2.5f);
        }

        // Clearing newEnabledCourses after the tip closes lets MapMenuItem resume moving and keeps
        // a later OnMapIsLoaded from replaying the sequence.
        yield return new WaitUntil(() => { return (app.canvasManager.CheckTopPanel(MiraPanel.MessageTip) == false); });
        app.playgroundManager.newEnabledCourses = null;

        //结束
        app.canvasManager.SetUIMask(false);

    }


    /// <summary>
    /// Visitors get a message box whose right button calls LogOutReset, and the attendance panel is
    /// not opened.
    /// </summary>
    public void OnAttendanceButtonClick()
    {
        //检测是否为游客
        if (PlayerPrefs.GetString("loginType").Equals("visitor"))
        {
            //打开询问框 返回主界面
            MessageBox.Instance.Show().Set("游客登录不支持该操作，请以其它方式登录", "重新登录").SetRightButtonAction(new UnityAction(app.userManager.LogOutReset));
            return;
        }
        menuButtonClickAudioSource.Play();
        app.canvasManager.PushPanel(MiraPanel.DailyAttendancePanel);

        attendanceRedDot.SetActive(false);

    }

    public void OnMailButtonClick()
    {
        menuButtonClickAudioSource.Play();
        app.canvasManager.PushPanel(MiraPanel.AnnouncementPanel);

        mailRedDot.SetActive(false);

    }

    public void OnDailyQuestButtonClick()
    {
        if (PlayerPrefs.GetString("loginType").Equals("visitor"))
        {
            //打开询问框 返回主界面
            MessageBox.Instance.Show().Set("游客登录不支持该操作，请以其它方式登录", "重新登录").SetRightButtonAction(new UnityAction(app.userManager.LogOutReset));
            return;
        }
        menuButtonClickAudioSource.Play();
        app.canvasManager.PushPanel(MiraPanel.DailyQuestPanel);

        dailyQuestRedDot.SetActive(false);
    }

    public GameObject attendanceRedDot;
    public GameObject dailyQuestRedDot;
    public GameObject mailRedDot;

    void CheckHasNewHint()
    {
        CheckMail();
        CheckAttendance();
        CheckDailyQuests();
    }

    void CheckMail()
    {
        // FindIndex returns -1 when every announcement is read, so the mail dot shows only if at
        // least one is unread.
        int index = Array.FindIndex<Announcement>(app.userManager.me.allUnreadAnnouncements.announcements, p => !p.isRead);
        mailRedDot.SetActive(index >= 0 ? true : false);

    }

    void CheckAttendance()
    {
        // Uses the same dayOfWeek - 1 indexing as the automatic attendance check.
        attendanceRedDot.SetActive(!app.userManager.me.weeklyHistory.dailyHistorys[app.userManager.me.weeklyHistory.dayOfWeek - 1].isAttended);
    }

    /// <summary>
    /// 	           任务挑战验证有无数大红点       
    /// </summary>
    void CheckDailyQuests()
    {
        // The answer arrives later in OnGetDailyQuests; shouldAssignNewDailyQuest is sent as the
        // string "true".
        Http_listCurrentDailyQuestsByUserId request = new Http_listCurrentDailyQuestsByUserId();
        request.userId = app.userManager.me.id;
        request.shouldAssignNewDailyQuest = "true";

        request.SetRecieveHandle(OnGetDailyQuests);
        ServerInterface.Instance.TransferData<Http_listCurrentDailyQuestsByUserId, Json_listCurrentDailyQuestsByUserId>(request);
    }


    /// <summary>
    /// 任务挑战验证有无数大红点:PART2
    /// </summary>
    /// <param name="data"></param>
    void OnGetDailyQuests(Json_listCurrentDailyQuestsByUserId data)
    {
        // The dot is hidden first and shown only for a quest that is not completed but has reached
        // its target. For example, completed "false" with progress "5" and target "5" shows it.
        // Invariant culture makes "2.5" parse the same on any device locale.
        if (dailyQuestRedDot != null)
        {
            dailyQuestRedDot.SetActive(false);
        }

        if (data.currentDailyQuests.Length > 0)
        {
            for (int i = 0; i < data.currentDailyQuests.Length; i++)
            {
                if (data.currentDailyQuests[i].completed.Trim().Equals("false") && 
                    float.Parse(data.currentDailyQuests[i].currentProgress, CultureInfo.InvariantCulture) >= float.Parse(data.currentDailyQuests[i].targetProgress, CultureInfo.InvariantCulture))
                {
                    dailyQuestRedDot.SetActive(true);
                    break;
                }
            }
        }

    }

    public void OnTunerButtonClick()
    {
        menuButtonClickAudioSource.Play();
        app.canvasManager.SwitchPanel(MiraPanel.TunerPanel);
    }

    public void OnPlayIslandButtonClick()
    {
        menuButtonClickAudioSource.Play();
        mapMoveController.MoveToTargetPos(16);
    }

    public void OnCrazyIslandButtonClick()
    {
        menuButtonClickAudioSource.Play();
        mapMoveController.MoveToTargetPos(15);
    }

    public void OnAvatarClick()
    {
        if (PlayerPrefs.GetString("loginType").Equals("visitor"))
        {
            MessageBox.Instance.Show().Set("游客登录不支持该操作，请以其它方式登录", "重新登录").SetRightButtonAction(new UnityAction(app.userManager.LogOutReset));
            return;
        }
        menuButtonClickAudioSource.Play();
        app.canvasManager.SwitchPanel(MiraPanel.ProfilePanel);
    }

    public void OnClickBigBag()
    {
        app.canvasManager.PushPanel(MiraPanel.GiftBagPanel);
    }

}
