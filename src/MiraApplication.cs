/*
 * Root application component that wires the app's managers together and routes Android
 * notification jumps to screens. Awake publishes the single instance, looks up the share, canvas,
 * audio and user components, finds or creates the video manager, adds the remaining managers as
 * components, and reads the channel from an Android plugin. LocateTo maps a jump type to a panel
 * switch, a map load or a coroutine that waits for the play map before opening a course.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MiraApplication : MonoBehaviour
{
    [HideInInspector]
    public ServerInterface server;

    [HideInInspector]
    public cn.sharesdk.unity3d.ShareSDK shareSDK;

    /// <summary> 资源管理器 </summary>
    [HideInInspector]
    public ResourceManager resourceManager;

    [HideInInspector]
    public PlaygroundManager playgroundManager;

    [HideInInspector]
    public UserManager userManager;

    [HideInInspector]
    public CanvasManager canvasManager;

    [HideInInspector]
    public CampaignManager campaignManager;

    [HideInInspector]
    public AudioManager audioManager;

    [HideInInspector]
    public VideoManager videoManager;

    [HideInInspector]
    public GuideManager guideManager;

    /// <summary>
    /// 渠道编码
    /// </summary>
    public string channelType = "default";
    public bool enableDebug;
    
    /// <summary>
    /// Set in Awake; getInstance returns null until then, and a later Awake replaces it.
    /// </summary>
    static MiraApplication instance;
    public static MiraApplication getInstance()
    {
        return instance;
    }

    void Awake()
    {
        // Strips the suffix Unity adds to instantiated copies, so the object keeps its prefab
        // name.
        name = name.Replace("(Clone)", string.Empty);
        instance = this;

        shareSDK = GetComponent<cn.sharesdk.unity3d.ShareSDK>();
        canvasManager = GetComponentInChildren< CanvasManager >();
        audioManager = GetComponentInChildren<AudioManager>();
        userManager = GetComponent<UserManager>();
        // A video manager tagged in the scene is reused; otherwise one is built from the Resources
        // prefab and reparented beside the audio manager, so audioManager must be found before
        // this point.
        GameObject videoManagerGO = GameObject.FindGameObjectWithTag("VideoManager");
        if (videoManagerGO == null)
        {
            videoManagerGO = (Instantiate(Resources.Load("VideoManager")) as GameObject);
            videoManagerGO.name = "VideoManager";
        }
        videoManager = videoManagerGO.GetComponent<VideoManager>();
        videoManager.transform.parent = audioManager.transform.parent;

        server = gameObject.AddComponent<ServerInterface>();
        resourceManager = gameObject.AddComponent<ResourceManager>();
        playgroundManager = gameObject.AddComponent<PlaygroundManager>();
        campaignManager = gameObject.AddComponent<CampaignManager>();
        guideManager = gameObject.AddComponent<GuideManager>();

        // The unboxing cast throws unless the config entry holds a boxed bool.
        Debug.unityLogger.logEnabled = (bool)UConfig.Config["EnableLog"];
        Umeng.Analytics.Start();

        // The JNI bridge needs an Android player; the plugin's channel string overwrites the
        // default value.
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass androidLibraryPluginClass = new AndroidJavaClass("com.zenvarel.milulib.Utils");

        channelType = androidLibraryPluginClass.CallStatic<string>("getChannel", currentActivity);
    }

    /// <summary>
    /// Asks the plugin which notification opened the app and forwards it to LocateTo, which ignores
    /// null or empty results.
    /// </summary>
    public void CheckwhetherLocateTo()
    {
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass androidLibraryPluginClass = new AndroidJavaClass("com.zenvarel.milulib.Utils");

        string notificationType = androidLibraryPluginClass.CallStatic<string>("getNotificationType", currentActivity);

        LocateTo(notificationType);
        Debug.LogError("belronor notification type = " + notificationType);
    }

    public void LocateTo(string locationType)
    {
        // Jumps are skipped when there is no type, no user id yet, or while the canvas still
        // reports a first-time entry to the top panel.
        if (string.IsNullOrEmpty(locationType)|| string.IsNullOrEmpty(userManager.me.id) || canvasManager.isFirstTimeEnteringTopPanel)
        {
            return;
        }

        switch (locationType.Trim())
        {
            case "locateToTopPanel":
                LocateToTopPanel();
                break;
            case "locateToPlayMapPanel":
                LocateToPlayMapPanel();
                break;
            // Course jumps start the coroutine by name with the course order as its single
            // argument; this case opens order 0.
            case "locateToZuiReLiuXing":
                StartCoroutine("LocateToPlayCoursePanel", 0);
                break;
            case "locateToYingShiGeQu":
                StartCoroutine("LocateToPlayCoursePanel", 4);
                break;
            case "locateToPinWeiGuDian":
                StartCoroutine("LocateToPlayCoursePanel", 1);
                break;
            case "locateToQinXingMinYao":
                StartCoroutine("LocateToPlayCoursePanel", 3);
                break;
            case "locateToWanZhuanYaoGun":
                StartCoroutine("LocateToPlayCoursePanel", 2);
                break;
            case "locateToGiftBagPanel":
                StartCoroutine("LocateToGiftBagPanel");
                break;
            default:
                Debug.Log("belronor 没有这个跳转类型");
                break;
        }
    }

    /// <summary>
    /// Makes the gift bag panel end on top: from any other panel it first switches to the top
    /// panel, waits one frame, then pushes the gift bag unless it is already on top.
    /// </summary>
    IEnumerator LocateToGiftBagPanel()
    {
        if (!canvasManager.CheckTopPanel(MiraPanel.TopPanel)
            && !canvasManager.CheckTopPanel(MiraPanel.GiftBagPanel))
        {
            canvasManager.SwitchPanel(MiraPanel.TopPanel);
        }
        yield return null;
        if (!canvasManager.CheckTopPanel(MiraPanel.GiftBagPanel))
        {
            canvasManager.PushPanel(MiraPanel.GiftBagPanel);
        }

    }

    void LocateToTopPanel()
    {
        if (!canvasManager.CheckTopPanel(MiraPanel.TopPanel))
        {
            canvasManager.SwitchPanel(MiraPanel.TopPanel);
        }
    }

    void LocateToPlayMapPanel()
    {
        playgroundManager.LoadMap(MapName.PlayMap, null);
    }

    /// <summary>
    /// If the play map is not showing, loads it and polls every frame until its panel is on top,
    /// then opens the course only when the user's "playmap1" navigation check returns false; if the
    /// map is already on top, the course opens at once.
    /// </summary>
    IEnumerator LocateToPlayCoursePanel(int order)
    {
        if (!canvasManager.CheckTopPanel(MiraPanel.PlayMapPanel))
        {
            playgroundManager.LoadMap(MapName.PlayMap, null);
            while (!canvasManager.CheckTopPanel(MiraPanel.PlayMapPanel))
            {
                yield return null;
            }
            if (!userManager.me.CheckNavigation("playmap1"))
            {
                playgroundManager.LoadCourse(order, (System.Action)null);
            }  
        }
        else
        {
            playgroundManager.LoadCourse(order, (System.Action)null);
        }
    }
}
