/*
 * Keeps the app's screens as a stack of Panel objects, each built from a prefab under mainViews,
 * and every screen change goes through it. SwitchPanel closes and destroys the whole stack,
 * remembering the tag of the last panel it removed, then pushes one new panel. PushPanel freezes
 * the current top and opens the new panel above it, and PopPanel closes the top and resumes the
 * panel beneath. Awake creates the stack, so it must run before any switch; Start then opens the
 * login panel. The class also fronts the loading splash and UI mask, and picks the map or course
 * panel from PlaygroundManager's current map and course data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using SimpleJson;

public class CanvasManager : MiraElement
{
    public RectTransform canvasRtf;
    public RectTransform mainViews;
    /// <summary>
    /// The top of the stack is the visible panel. Panels below it are frozen, not destroyed.
    /// </summary>
    Stack<Panel> panelStack;
    public LoadingSplash loadingSplash;
    public UIMask uiMask;
	[HideInInspector]
	public bool isFirstTimeEnteringTopPanel = true;

    [HideInInspector]
    public Vector2 referenceResolution = Vector2.zero;
    [HideInInspector]
    public float screenScale;
    [HideInInspector]
    public ProfileShareType profileShareType;
    /// <summary>
    /// The old single map's guide; MapPanel starts its steps only while this is set, and nothing in
    /// this version sets it.
    /// </summary>
    [HideInInspector]
    public Tutorial tutor;

    /// <summary>
    /// SwitchPanel's unwind loop overwrites this with each panel it pops, so it ends as the bottom
    /// panel's tag. For a stack of Map (bottom), Course, Practice (top), it ends as Map.
    /// </summary>
    MiraPanel lastSwitchPanel;
    /// <summary>
    /// A JSON payload that a caller stores before switching, for the opened panel to read through
    /// getParam. The chord trainer's game data is passed this way.
    /// </summary>
    JsonNode _param;

	void Awake () {

        StartCrashReport();
        referenceResolution = GetComponent<CanvasScaler>().referenceResolution;
        // The ratio of screen width to design width. A 1920-pixel screen with a 1280 reference
        // width gives 1.5.
        screenScale =  (float)Screen.width / referenceResolution.x;
        float screenAspectRatio = (float) Screen.width*1f / Screen.height;
        // Screens at 1.7 or narrower (16:10 is 1.6, 4:3 is 1.33) match width fully so the layout
        // fits across. A 16:9 screen (about 1.78) keeps the scaler's inspector setting.
        if (screenAspectRatio <= 1.7f)
                GetComponent<CanvasScaler>().matchWidthOrHeight =0f;                        
            
        panelStack = new Stack<Panel>();

    }

    void Start()
    {
        SwitchPanel(MiraPanel.LoginPanel);
    }
    private void StartCrashReport(){
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
        BuglyAgent.EnableExceptionHandler();
    }


    void Update()
    {
        // Escape, which is the Android back key, asks for quit confirmation. It is skipped while a
        // message box is already showing, so boxes don't stack.
        if (Input.GetKeyDown(KeyCode.Escape) && ! MessageBox.Instance.IsShow)
        {
            MessageBox.Instance.Show().Set("确定退出迷鹿音乐吗", "取     消", "确     定", MessageBoxPanel.Style.Blue).SetRightButtonAction(Application.Quit);
        }
    }

    public void SwitchPanel(MiraPanel targetPanel)
    {
        // Switching to the panel already on top does nothing, so that panel is not destroyed and
        // rebuilt.
        if (CheckTopPanel(targetPanel))
        {
            return;
        }

        Panel tmpPanel = null;
        // Panels are closed from the top down, and each gets OnClose before its object is
        // destroyed.
        while (panelStack.Count > 0)
        {
            tmpPanel = panelStack.Peek();
            lastSwitchPanel = tmpPanel.panelTag;
            tmpPanel.OnClose();
            UnityEngine.Object.Destroy(tmpPanel.gameObject);
            panelStack.Pop();
        }

        tmpPanel = null;
        // Once every panel is gone, unused assets are unloaded and the heap is collected before
        // the next prefab loads.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        PushPanel(targetPanel);

    }

    public void PushPanel(MiraPanel targetPanel)
    {
        // The old top is frozen rather than closed, so it stays on the stack for PopPanel to
        // resume.
        if (panelStack.Count > 0)
        {
            Panel panel = panelStack.Peek();
            panel.OnFrozen();
        }
        Panel targetPanelObject = null;

        // The prefab path comes from the enum name, so each MiraPanel value opened here needs a
        // prefab of the same name under prefabs/ui/panels.
        Transform panelTransform = MiraResLoader.LoadAndInstantiate_Base("prefabs/ui/panels/"+targetPanel.ToString(), mainViews);
        targetPanelObject = panelTransform.GetComponent<Panel>();
        // For any component on the new panel, this calls a method named InitOn followed by the
        // current instrument's name. DontRequireReceiver makes that method optional.
        panelTransform.SendMessage("InitOn" + GlobalData.CurrInstrument,SendMessageOptions.DontRequireReceiver);

        // If the prefab has no Panel component, nothing is pushed or opened.
        if (targetPanelObject == null)
        {
            return;
        }
        
        targetPanelObject.name = targetPanel.ToString();
        // Resets position and scale so the panel sits exactly on the mainViews origin.
        targetPanelObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
        targetPanelObject.GetComponent<RectTransform>().localScale = Vector3.one;
        targetPanelObject.panelTag = targetPanel;
        panelStack.Push(targetPanelObject);
        targetPanelObject.OnOpen();

    }

    /// <summary>
    /// Acts only when the given tag is the top panel's tag; any other tag is ignored.
    /// </summary>
    public void PopPanel(MiraPanel targetPanel)
    {
        Panel tmpPanel = panelStack.Peek();
        if (tmpPanel == null || tmpPanel.panelTag != targetPanel)
        {
            return;
        }
        tmpPanel.OnClose();
        Destroy(tmpPanel.gameObject);
        panelStack.Pop();
        Panel newTopPanel = panelStack.Peek();
        newTopPanel.OnResume();
        Resources.UnloadUnusedAssets();
    }

    public bool CheckTopPanel(MiraPanel panelTag)
    {
        if (panelStack.Count > 0)
        {
            return panelStack.Peek().panelTag == panelTag;
        }
        else
        {
            return false;
        }
    }

    public Panel ReturnTopPanel()
    {
        if (panelStack.Count > 0)
        {
            return panelStack.Peek();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Searches the whole stack, not only the top.
    /// </summary>
    public bool Contains(MiraPanel panelTag)
    {
        foreach (var panel in panelStack)
        {
            if (panel.panelTag == panelTag)
            {
                return true;
            }
        }

        return false;
    }

    public int GetPanelCount()
    {
        return panelStack.Count;
    }
    /// <summary>
    /// The key lets each caller show and hide the splash on its own. ResourceManager uses the
    /// download path as the key, and video playback uses "PlayVideoLoading".
    /// </summary>
    public void SetLoadingSplash(bool isActive, string key="default", bool isDelayLoading = false)
    {
        if (isActive)
            loadingSplash.Show(key, isDelayLoading);
        else
            loadingSplash.Hide(key);
    }

    public void SetUIMask(bool isActive)
    {
        uiMask.SetStatus(isActive);
    }

    public bool IsLoadingSplashActive()
    {
        return loadingSplash.IsActive();
    }

    /// <summary>
    /// True if any of three things blocks input: the UI mask, the loading splash, or an existing
    /// guide item whose mask is active.
    /// </summary>
    public bool HasMask()
    {
        bool active1 = uiMask.IsActive();
        bool active2 = IsLoadingSplashActive();
        bool active3 = app.guideManager.IsGuideItemExist && app.guideManager.guideItem.IsMaskActive();
        return active1 || active2 || active3;
    }

    public void SwitchToMapPanel()
    {
        string mapName = app.playgroundManager.GetMapData().mapName;
        MiraPanel mapPanel = MiraPanel.NullPanel;

        // Names are tested by substring in this order, so a name containing both StudyMap and
        // PlayMap opens the study map. An unmatched name logs an error and switches to NullPanel.
        if (mapName.Contains("StudyMap")){
            mapPanel = MiraPanel.StudyMapPanel;
        }
        else if (mapName.Contains("PracticeMap")){
            mapPanel = MiraPanel.PracticeMapPanel;
        }
        else if (mapName.Contains("PlayMap")){
            mapPanel = MiraPanel.PlayMapPanel;
        }
        else{
            Debug.LogError("No Panel Maps Map:"+mapName);
        }

        app.canvasManager.SwitchPanel(mapPanel);
    }

    public void SwitchToCoursePanel()
    {
		switch (app.playgroundManager.GetCourseData().type)
        {
			// Performance and Theory courses share the study course panel. Seminar uses the same
			// panel as PlayIsland.
			case CourseType.Performance:
			case CourseType.Theory:
				app.canvasManager.SwitchPanel (MiraPanel.StudyCoursePanel);
                break;
            case CourseType.PracticeIsland:
                app.canvasManager.SwitchPanel(MiraPanel.PracticeCoursePanel);
                break;
            case CourseType.PlayIsland:
                app.canvasManager.SwitchPanel(MiraPanel.PlayCoursePanel);
                break;
            case CourseType.Seminar:
                app.canvasManager.SwitchPanel(MiraPanel.PlayCoursePanel);
                break;
            default:
                Debug.LogError("CourseType Error!");
                break;
        }
	}

    /// <summary>
    /// Reopens the root panel that the most recent SwitchPanel removed.
    /// </summary>
    public void SwitchToLastSwitchedPanel()
    {
        SwitchPanel(lastSwitchPanel);
    }

    public void setParam(JsonNode param) {
        _param = param;
    }
    public JsonNode getParam() {
        return _param;
    }
}
