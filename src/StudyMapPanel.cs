/*
 * Study-map screen driven by a per-frame state machine. OnOpen sizes the map content to
 * 12000×4096, loads the widgets, moves the My Plan button onto the avatar widget and computes
 * one-shot flags. In Normal state, Update handles one of level unlock, course unlock, flow guide
 * or study-map guide per frame, clearing its flag and switching state. Failing all four, it pushes
 * the study plan and/or gift bag panels. Unlocks return to Normal through the SetStatusToNormal
 * callback, and pushed panels return once this panel is on top again. The guide states have no
 * Update case, so only an outside SetStatusToNormal call leaves them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StudyMapPanel : Panel
{
    [HideInInspector]
    public StudyMapManager manager;
    [SerializeField]
    private AudioClip bgClip;

    private PickCoinWidgetView pickCoinWidget;
    private GiftBagWidgetView giftBagWidget;
    private AvatarWidgetView avatarWidget;
    private MenuWidgetView_Map menuWidget;
    private Button myPlanButton;


    public override void OnOpen()
    {
        // The map content is found through the StudyCourseUnlockController in the children;
        // StudyMapManager.Init takes its controllers from this same object.
        RectTransform svrt = GetComponentInChildren<StudyCourseUnlockController>().GetComponent<RectTransform>();
        svrt.sizeDelta = new Vector2(12000, 4096);
        Init();
        manager = GetComponent<StudyMapManager>();
        manager.Init(svrt.gameObject);
    }

    public override void OnFrozen()
    {
        base.OnFrozen();
        // Map input stays off while another panel is on top.
        manager.DisableMapControl();
        avatarWidget.Hide();
        menuWidget.Hide();
    }

    public override void OnResume()
    {
        base.OnResume();
        manager.EnableMapControl();
        avatarWidget.Show();
        menuWidget.Show();
        giftBagWidget.Show();
    }

    public override void OnClose()
    {
        //停止背景音乐
        app.audioManager.StopMusic();
    }

    private void Init()
    {
        //播放背景音乐
        app.audioManager.PlayMusic(bgClip);

        avatarWidget = LoadHelper.LoadGameObjectAndGetScript<AvatarWidgetView>("Widget/AvatarWidget", this.transform);
        pickCoinWidget = LoadHelper.LoadGameObjectAndGetScript<PickCoinWidgetView>("Widget/PickCoinWidget", this.transform);
        giftBagWidget = LoadHelper.LoadGameObjectAndGetScript<GiftBagWidgetView>("Widget/GiftBagWidget", this.transform);
        menuWidget = LoadHelper.LoadGameObjectAndGetScript<MenuWidgetView_Map>("Widget/MenuWidget_Map", this.transform);
        avatarWidget.Show();
        pickCoinWidget.Show();
        giftBagWidget.Show();
        menuWidget.Show();

        myPlanButton = transform.Find("MyPlanButton").GetComponent<Button>();
        myPlanButton.onClick.AddListener(OnMyPlanButtonClick);
        // The button now moves with the avatar widget, placed at (83, 35) relative to it.
        myPlanButton.transform.parent = avatarWidget.transform;
        myPlanButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(83f, 35f);

        // A level unlock also needs a newly enabled course, because UnlockNewLevel reads
        // newEnabledCourses[0].
        needUnlockLevel = app.userManager.me.isReachedNewLevel && app.playgroundManager.newEnabledCourses != null && app.playgroundManager.newEnabledCourses.Length > 0;
        needUnlockCourse = app.playgroundManager.newEnabledCourses != null && app.playgroundManager.newEnabledCourses.Length > 0;
        needGuide_flow1 = app.userManager.me.CheckNavigation("flow1");
        needGuide_studyMap1 = app.userManager.me.CheckNavigation("studymap1");
        // Pushed at most once per calendar day, tracked by the short date string stored in
        // PlayerPrefs, and only when neither guide is pending.
        needPushStudyPlanPanel = !app.userManager.me.CheckNavigation("flow1") && !app.userManager.me.CheckNavigation("studymap1") 
            && PlayerPrefs.GetString("PushPlanPanelDate") != System.DateTime.Now.ToShortDateString();
        // needUnlockCourse short-circuits before index 0 is read; the gift bag shows only for a
        // first course whose order is "1", and only without the study-plan purchase.
        needPushGiftBagPanel = !needGuide_flow1 && !needGuide_studyMap1 && needUnlockCourse 
            && app.playgroundManager.newEnabledCourses[0].order == "1" && !app.userManager.me.isStudyPlanProductPurchased;
    }

    /// <summary>
    /// Starts as Normal, the enum's first value.
    /// </summary>
    private StudyMapPanelState state;
    public enum StudyMapPanelState
    {
        Normal,
        UnlockingLevel,
        UnlockingCourse,
        Guiding_Flow1,
        Guiding_StudyMap1,
        InGiftPanel,
        InStudyPlanPanel
    }

    bool needUnlockLevel = false;
    bool needUnlockCourse = false;
    bool needGuide_flow1 = false;
    bool needGuide_studyMap1 = false;
    bool needPushStudyPlanPanel = false;
    bool needPushGiftBagPanel = false;
    AssetBundle mapBundle;
    void Update()
    {
        switch (state)
        {
            case StudyMapPanelState.Normal:
                // needUnlockLevel implies needUnlockCourse, so once a level unlock returns to
                // Normal, the course unlock runs on the next frame.
                if (needUnlockLevel)
                {
                    needUnlockLevel = false;
                    // Set before the call because UnlockNewLevel can call SetStatusToNormal at
                    // once on its failure path; setting it afterwards would overwrite that Normal.
                    state = StudyMapPanelState.UnlockingLevel;
                    UnlockNewLevel();
                }
                else if (needUnlockCourse)
                {
                    needUnlockCourse = false;
                    UnlockNewCourse();
                    state = StudyMapPanelState.UnlockingCourse;
                }
                else if (needGuide_flow1)
                {
                    needGuide_flow1 = false;
                    app.guideManager.guideItem.StudyMapPanelFlowGuide(manager);
                    state = StudyMapPanelState.Guiding_Flow1;
                }
                else if (needGuide_studyMap1)
                {
                    needGuide_studyMap1 = false;
                    app.guideManager.guideItem.StudyMapPanelGuide1();
                    state = StudyMapPanelState.Guiding_StudyMap1;
                } else {
                    // Both panels can be pushed in one frame; the gift bag is then on top and the
                    // state ends as InGiftPanel.
                    if (needPushStudyPlanPanel)
                    {
                        needPushStudyPlanPanel = false;
                        app.canvasManager.PushPanel(MiraPanel.StudyPlanPanel);
                        PlayerPrefs.SetString("PushPlanPanelDate",System.DateTime.Now.ToShortDateString());
                        state = StudyMapPanelState.InStudyPlanPanel;
                    }
                    if (needPushGiftBagPanel)
                    {
                        needPushGiftBagPanel = false;
                        app.canvasManager.PushPanel(MiraPanel.GiftBagPanel);
                        state = StudyMapPanelState.InGiftPanel;
                    }
                }
                break;
            case StudyMapPanelState.InGiftPanel:
                // Waits for the pushed panel to close, which leaves this panel on top again.
                if (app.canvasManager.CheckTopPanel(MiraPanel.StudyMapPanel))
                {
                    SetStatusToNormal();
                }
                break;
            case StudyMapPanelState.InStudyPlanPanel:
                if (app.canvasManager.CheckTopPanel(MiraPanel.StudyMapPanel))
                {
                    SetStatusToNormal();
                }
                break;
        }
    }

    public void SetStatusToNormal()
    {
        state = StudyMapPanelState.Normal;
    }

    private void UnlockNewLevel()
    {
        // Without the level image, it logs an error and goes straight back to Normal; the
        // course-unlock flag is still set, so that step follows.
        if (ResourceManager.Instance.isLevelImageLoaded) {
            int levelOrder = app.userManager.me.myLevel.LevelNum;
            int courseOrder = int.Parse(app.playgroundManager.newEnabledCourses[0].order);
            // The course loads first, and the level animation runs in the load callback, returning
            // to Normal when it finishes.
            app.playgroundManager.LoadCourse(courseOrder, delegate
            {
                manager.unlockController.UnlockLevel(levelOrder, courseOrder, SetStatusToNormal);
            });
        } else
        {
            Debug.LogError("LoadingLevelImageFail");
            SetStatusToNormal();
        }
    }

    private void UnlockNewCourse()
    {
        // int.Parse throws on a non-numeric order string.
        int courseOrder = int.Parse(app.playgroundManager.newEnabledCourses[0].order);
        manager.unlockController.UnlockCourse(courseOrder, SetStatusToNormal);
    }

    private void OnMyPlanButtonClick()
    {
        app.audioManager.PlaySFXOnClickFunItem();
        app.canvasManager.PushPanel(MiraPanel.StudyPlanPanel);
    }
}
