/*
 * Shows a portrait clock-in card for the current lesson, plays back the practice recording, and
 * shares it either as an image or as an uploaded audio-plus-image pair. OnOpen switches the canvas
 * to portrait, fills the card texts from the user's plan and course, and routes share SDK results
 * to OnShareComplete; OnClose restores landscape from the resolution saved on open. A share click
 * captures the card region of the screen to a JPG. It then either shares the image directly or
 * uploads the mp3 and then the image, and posts both links to the game server. Upload callbacks
 * run through UnityThread.executeInUpdate, and each failure path hides the loading splash,
 * re-enables sharing and shows the failure dialog, whose retry calls ResetUploadFile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using COSXML.Model;
using COSXML.Auth;
using COSXML.CosException;
using COSXML;
using COSXML.Utils;
using COSXML.Transfer;
using COSXML.Model.Tag;
using COSXML.Network;
using cn.sharesdk.unity3d;
using COSXML.Callback;
using COSXML.Model.Object;
using SimpleJson;

public partial class ClockInSharePanel : Panel
{
    [SerializeField] private Text userNameText;
    [SerializeField] private Text courseOrderDacadeText;
    [SerializeField] private Text courseOrderUnitText;
    [SerializeField] private Text courseNameText;
    [SerializeField] private Text lessonCountText;
    [SerializeField] private Text courseNameInCardText;
    [SerializeField] private Button shareButton;
    [SerializeField] private Button backButton;
    [SerializeField] private Button playAudioButton;
    [SerializeField] private Slider playTimeSlider;
    [SerializeField] private RectTransform bgRtf;

    /// <summary>
    /// Failure dialog shown by each upload and server error path below, and hidden again by
    /// ResetUploadFile.
    /// </summary>
    public GameObject failure;

    /// <summary>
    /// Path of the practice recording, taken from PracticeManager in LoadAudioClip and reused as
    /// the source of the mp3 upload.
    /// </summary>
    private string mp3Path = string.Empty;

    public GameObject audioMask;
    public GameObject audioGameObject;
    public Text instrumentPromptText;

    /// <summary>
    /// Links returned by UploadSignUtils.UploadFile at the moment each upload is started; both are
    /// read together in ImageUploadSuccess once the image upload finishes.
    /// </summary>
    private string imageDownloadLink = string.Empty;
    private string audioDownloadLink = string.Empty;

    /// <summary>
    /// Byte size of the recording, set only when LoadAudioClip loads it without error; it stays 0
    /// otherwise and is what the mp3 upload is given.
    /// </summary>
    private long mp3Length = 0;

    private SelectShareMusic shareMusic;

    private AudioSource audioSource;

    private CanvasScaler canvasScaler;

    /// <summary>
    /// Reference resolution the canvas had before ScreenOrientationToPortrait swapped it, restored
    /// by ScreenOrientationToNormal.
    /// </summary>
    private Vector2 normalResolution;

    /// <summary>
    /// Set when a capture starts and cleared by Update once shareWaitTime seconds have passed.
    /// </summary>
    private bool isShareButtonClicked = false;

    private float timer = 0f;
    /// <summary>
    /// Seconds CaptureAsync waits after saving the JPG before uploading or sharing, and also the
    /// span after which Update clears isShareButtonClicked.
    /// </summary>
    private float shareWaitTime = 1.0f;

    void Awake()
    {
        // Loading starts as soon as the panel exists; see LoadAudioClip for its one-second delay.
        StartCoroutine("LoadAudioClip");
        transform.position = Vector3.zero;
    }

    public override void OnClose()
    {
        // Relies on OnOpen having run first, because canvasScaler and normalResolution are only
        // set in ScreenOrientationToPortrait.
        ScreenOrientationToNormal();
    }

    public override void OnOpen()
    {
        ScreenOrientationToPortrait();
        InitView();
        // While this panel is open, share SDK results go to OnShareComplete.
        app.shareSDK.shareHandler = OnShareComplete;
    }

    private void InitView()
    {
        // Width over height: 1080x1920 gives 0.56 and 1920x1080 gives 1.78, so the background is
        // shrunk to 75% only when the screen is no wider than 1.7:1.
        float screenScale = Screen.width*1.0f / Screen.height;
        if (screenScale <= 1.7f)
        {
            bgRtf.localScale *= 0.75f;
        }

        // Both components are read from this panel's own GameObject.
        shareMusic = GetComponent<SelectShareMusic>();
        audioSource = GetComponent<AudioSource>();

        MiraStudyPlan userPlan = app.userManager.plan;
        shareButton.onClick.AddListener(() =>
        {
            ResetAudioPlayControl();
            // With nothing uploaded yet a fresh capture and upload starts; otherwise a finished mp3
            // upload only re-shares the existing links, and without mp3 the card is captured again.
            if (PracticeManager.getInstance().uploadState == UploadState.noupload)
            {
                // The audio widget is hidden so that it is left out of the captured card;
                // CaptureAsync shows it again after reading the pixels.
                audioGameObject.SetActive(false);
                // Stays disabled during the first capture and upload; the upload success and
                // failure callbacks turn it back on.
                shareButton.interactable = false;
                StartCoroutine("CaptureAsync");
            }
            else 
            {
                if (shareMusic.isUploadMp3)
                {
                    AgainFileLink();
                }
                else
                {
                    audioGameObject.SetActive(false);
                    StartCoroutine("CaptureAsync");
                }
                shareButton.interactable = true;
            }
        });
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            instrumentPromptText.text = "这是我弹吉他的                课";
        }
        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            instrumentPromptText.text = "这是我弹尤克里里的                      课";
        }
        backButton.onClick.AddListener(PopMe);
        playAudioButton.onClick.AddListener(PlayAudioButtonClick);
        playTimeSlider.onValueChanged.AddListener(PlayAudioTimeChanged);
        userNameText.text = app.userManager.me.EncodeNickName;
        MiraCourse course = app.playgroundManager.GetCourseData();
        int unit = 0;
        int orderInPlan = 0;
        // GetPlanDay fills unit and orderInPlan by reference for the current lesson id; both stay
        // 0 if it leaves them untouched.
        userPlan.GetPlanDay(app.playgroundManager.GetLessonData().id, ref unit, ref orderInPlan);
        int order = unit + 1;
        // The displayed order is split into a tens digit and a units digit: unit 11 gives order
        // 12, shown as 1 and 2. An order of 100 or more puts two digits into the tens text.
        courseOrderDacadeText.text = ((order) / 10).ToString();
        courseOrderUnitText.text = ((order) % 10).ToString();
        courseNameText.text = "[" + course.chineseName + "]";
        lessonCountText.text = orderInPlan.ToString();
        courseNameInCardText.text = course.chineseName;
        TextInit();
    }

    /// <summary>
    /// Tilts the in-card course name by -4 degrees for guitar, and for ukulele enlarges it to 1.2x
    /// and tilts it slightly less; other instruments keep the prefab transform.
    /// </summary>
    void TextInit()
    {
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            courseNameInCardText.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0f, 0f, 356f);
        }
        else if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            courseNameInCardText.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 0.0f);
            courseNameInCardText.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0f, 0f, 358.72f);
        }
    }

    //截图
    IEnumerator CaptureAsync()
    {
        isShareButtonClicked = true;
        // ReadPixels must run after the frame is rendered, so the capture waits for end of frame,
        // by which point the hidden audio widget is no longer drawn.
        yield return new WaitForEndOfFrame();
        float defaultcardWidth = 944;  //卡片宽度
        float defaultcardHeight = 1678; //卡片高度 
        float defaultScreenWidth = 1080;
        float cardPivotToScreenPivot = 77f;
        float screenScale = Screen.height *1.0f / Screen.width;
        // On screens no taller than 1.7:1 the card size is cut to 75%, so 944x1678 becomes
        // 708x1258.5, mirroring the background scale in InitView.
        if (screenScale <= 1.7f)
        {
            defaultcardWidth *= 0.75f;
            defaultcardHeight *= 0.75f;
        }
        // Worked example on a 1080x1920 screen: ratio_Card_Screen is about 0.874,
        // ratio_Width_Height about 0.563 and ratio_Screen 1. That gives a texture of about
        // 944x1678 and a read rectangle starting at x 68 and y 960 - (839 + 77) = 44.
        float ratio_Card_Screen = defaultcardWidth / defaultScreenWidth;
        float ratio_Width_Height = defaultcardWidth / defaultcardHeight;
        float ratio_Screen = Screen.width * 1.0f / defaultScreenWidth;

        int texWidth = Mathf.CeilToInt(Screen.width * ratio_Card_Screen);
        int texHeight = Mathf.CeilToInt(Screen.width * ratio_Card_Screen / ratio_Width_Height);
        Texture2D tex = new Texture2D(texWidth, texHeight, TextureFormat.RGB24, false);
        // Copies from the current render target into the texture at 0,0. The rectangle centres the
        // card horizontally and shifts it vertically by cardPivotToScreenPivot, with everything
        // scaled by screen width relative to 1080.
        tex.ReadPixels(new Rect(0.5f * (Screen.width - defaultcardWidth * ratio_Screen), 0.5f * Screen.height - (0.5f * defaultcardHeight + cardPivotToScreenPivot) * ratio_Screen, texWidth, texHeight), 0, 0, false);
        tex.Apply();
        // Encoded at quality 100 and written to one fixed file, so each capture overwrites the
        // previous one.
        byte[] bytes = tex.EncodeToJPG(100);
        File.WriteAllBytes(getFilePath(), bytes);

        audioGameObject.SetActive(true);

        PracticeManager.getInstance().imagePath = getFilePath();
        // The file is read back only to record its byte size, which the image upload needs.
        PracticeManager.getInstance().imageLength = File.ReadAllBytes(PracticeManager.getInstance().imagePath).Length;
        yield return new WaitForSeconds(shareWaitTime);

        // With an mp3 selected, the chain continues in Mp3UploadSuccess, which starts the image
        // upload; otherwise the captured image is shared directly.
        if (shareMusic.isUploadMp3) 
        {
            audioDownloadLink = UploadSignUtils.UploadFile(mp3Path, mp3Length, ".mp3", Mp3UploadProgress, Mp3UploadSuccess, Mp3UploadFailed);
        }
        else
        {
            ImageShare();
        }
    }

    private string getFilePath()
    {
        return Application.persistentDataPath + "/screenShot.jpg";
    }

    private void ScreenOrientationToNormal()
    {
        Screen.orientation = ScreenOrientation.Landscape;
        canvasScaler.referenceResolution = new Vector2(normalResolution.x, normalResolution.y);
        float screenScale = Screen.height*1.0f / Screen.width;
        // Width matching from portrait mode is kept unless the screen is taller than 1.7:1; in
        // that case matching switches fully to height.
        if (screenScale <= 1.7f)
        {
            return;
        }
        canvasScaler.matchWidthOrHeight = 1f;
    }

    private void ScreenOrientationToPortrait()
    {
        // Requires a GameObject tagged Canvas that carries a CanvasScaler. Its reference
        // resolution is saved and swapped, so 1920x1080 becomes 1080x1920 in portrait.
        canvasScaler = GameObject.FindGameObjectWithTag("Canvas").GetComponent<CanvasScaler>();
        normalResolution = canvasScaler.referenceResolution;
        canvasScaler.referenceResolution = new Vector2(normalResolution.y, normalResolution.x);
        Screen.orientation = ScreenOrientation.Portrait;
        canvasScaler.matchWidthOrHeight = 0f;
    }

    void OnShareComplete(int reqID, ResponseState state, PlatformType type, Hashtable data)
    {
        // Only a successful share reports a share activity for the current plan day to the server;
        // failure and cancel are only logged.
        switch (state)
        {
            case ResponseState.Success:
                {
                    Http_CreateOneShareActivityofStudyPlan httpCreatedOneData = new Http_CreateOneShareActivityofStudyPlan();
                    httpCreatedOneData.day = app.userManager.plan.currentPlanDay.order.ToString();
                    httpCreatedOneData.studyPlanName = GlobalData.StudyPlanName;
                    app.server.TransferData<Http_CreateOneShareActivityofStudyPlan, NullData>(httpCreatedOneData);
                    Debug.Log("Share Success" );
                }
                break;
            case ResponseState.Fail:
                {
                    Debug.Log("Share Fail");
                }
                break;
            case ResponseState.Cancel:
                {
                    Debug.Log("Share Cancel");
                }
                break;
            default:
                break;
        }
    }

    private void Update()
    {
        ShowAudioTimeSlider();
        if (isShareButtonClicked)
        { 
            timer += Time.deltaTime;
            if (timer >= shareWaitTime)
            {
                isShareButtonClicked = false;
                timer = 0f;
            }
        }
        
    }

    private void ShowAudioTimeSlider()
    {
        // The slider position is the playback fraction, so 15 s into a 60 s clip gives 0.25.
        // Setting it from code fires onValueChanged, so PlayAudioTimeChanged writes the same time
        // back each frame.
        if (audioSource != null && audioSource.clip != null)
        {
            playTimeSlider.value = audioSource.time / audioSource.clip.length;
        }
        if (audioSource.isPlaying)  //动画控制
        {
            // Child 1 of the play button holds the playing-state images. They are forced fully
            // opaque and shown only while the clip plays.
            Image[] imgs = playAudioButton.transform.GetChild(1).GetComponentsInChildren<Image>();

            for (int i = 0; i < imgs.Length; i++)
            {
                Color tmp = imgs[i].color;
                tmp.a = 1;
                imgs[i].color = tmp;
            }
            playAudioButton.transform.GetChild(1).gameObject.SetActive(true);

        }
        else //动画控制
        {
            // While the clip is not playing, background music is asked to play every frame, so
            // PlayAudioButtonClick stops it before playing the clip.
            playAudioButton.transform.GetChild(1).gameObject.SetActive(false);
            app.audioManager.PlayMusic();
        }
    }

    private void PlayAudioButtonClick()
    {
        // Toggles between play and pause; with no clip loaded, for example after LoadAudioClip got
        // an error, the button does nothing.
        if (audioSource.clip != null)
        {
            if (!audioSource.isPlaying)
            {
                app.audioManager.StopMusic();
                audioSource.Play();
            }
            else
            {
                audioSource.Pause();
            }
        }
    }

    private void PlayAudioTimeChanged(float value)
    {
        if (audioSource.clip != null)
        {
            // Maps the 0 to 1 slider value back to seconds, so 0.5 on a 40 s clip seeks to 20 s.
            audioSource.time = value * audioSource.clip.length;
        }
    }

    IEnumerator LoadAudioClip()
    {
        mp3Path = PracticeManager.getInstance().recordPath;
        yield return new WaitForSeconds(1f);
        // Loads the recording from local storage through a file URL; on error, neither mp3Length
        // nor the clip is set.
        WWW ww = new WWW("file:///" + mp3Path);
        yield return ww;
        Debug.Log("www类错误检查：" + ww.error);
        if (string.IsNullOrEmpty(ww.error))
        {
            mp3Length = File.ReadAllBytes(mp3Path).Length;
            // audioSource is assigned in InitView, so this assumes OnOpen has run by the time the
            // file finishes loading.
            audioSource.clip = ww.GetAudioClip();
        }
    }

    #region 资源上传回调

    public void ImageUploadSuccess(CosResult cosResult)  //图片上传成功的回调
    {
        // COSXML callbacks are queued onto Unity's update loop before they touch UI or start
        // requests, because Unity objects are only usable from the main thread.
        UnityThread.executeInUpdate(() =>
        {
            MobileLogUtils.Log("上传成功 download link = " + audioDownloadLink);
            shareButton.interactable = true;

            // Posts the audio and image links to the game server. On success the payload goes to
            // ShareFileLink; on a transport error or a non-null errorFlag the splash is hidden and
            // the failure dialog shown.
            new HttpRequest()
                .setUrl("gameServer", "/audioShare/createOneFromLink")
                .setMethod("POST")
                .set("userId", MiraApplication.getInstance().userManager.me.id)
                .set("audioLink", audioDownloadLink)
                .set("imageLink", imageDownloadLink)
                .set("courseId", app.playgroundManager.GetCourseData().id)
                .set("practiceId", app.playgroundManager.GetLessonData().id)
                .set("userId", app.userManager.me.id)
                .setOnError((error) =>
                {
                    Debug.Log("错误回调：" + error);
                    app.canvasManager.SetLoadingSplash(false, "default", false);
                    shareButton.interactable = true;
                    failure.SetActive(true);
                    return;
                })
                .setOnResponse((jo) =>
                {
                    // A missing errorFlag is read as success.
                    var errorFlag = (string)jo["errorFlag"];
                    if (errorFlag == null)
                    {
                        var jsonObject = jo["payload"] as JsonObject;
                        ShareFileLink(jsonObject);
                    }
                    else
                    {
                        MobileLogUtils.Log("服务器回调失败！！！");
                        app.canvasManager.SetLoadingSplash(false, "default", false);
                        shareButton.interactable = true;
                        failure.SetActive(true);
                    }
                }).send();
        });
    }

    public void ImageUploadProgress(long completed, long total) //图片上传过程中的回调
    {
        // Each progress report shows the loading splash again; the failure paths are where it gets
        // hidden.
        UnityThread.executeInUpdate(() =>
        {
            MobileLogUtils.Log("等待图片上传");
            app.canvasManager.SetLoadingSplash(true, "default", false);
        });
    }

    public void ImageUploadFailed(COSXML.CosException.CosClientException clientEx, COSXML.CosException.CosServerException serverEx)  //图片上传失败的回调
    {
        UnityThread.executeInUpdate(() =>
        {
            MobileLogUtils.Log("上传失败！！！");
            app.canvasManager.SetLoadingSplash(false, "default", false);
            shareButton.interactable = true;
            failure.SetActive(true);
        });
    }

    public void Mp3UploadSuccess(CosResult cosResult)  //音频上传成功的回调
    {
        UnityThread.executeInUpdate(() =>
        {
            // Second upload in the chain: the image upload starts only after the mp3 has
            // succeeded, and its callbacks lead to ImageUploadSuccess.
            imageDownloadLink = UploadSignUtils.UploadFile(PracticeManager.getInstance().imagePath, PracticeManager.getInstance().imageLength, ".png", ImageUploadProgress, ImageUploadSuccess, ImageUploadFailed);
        });
    }

    public void Mp3UploadFailed(COSXML.CosException.CosClientException clientEx, COSXML.CosException.CosServerException serverEx)  //音频上传失败的回调
    {
        UnityThread.executeInUpdate(() =>
        {
            MobileLogUtils.Log("上传失败！！！");
            app.canvasManager.SetLoadingSplash(false, "default", false);
            shareButton.interactable = true;
            failure.SetActive(true);
        });
    }

    public void Mp3UploadProgress(long completed, long total)  //音频上传过程中的回调
    {
        UnityThread.executeInUpdate(() =>
        {
            MobileLogUtils.Log("等待MP3上传");
            app.canvasManager.SetLoadingSplash(true, "default", false);
        });
    }

    #endregion

    public void ResetUploadFile() //打卡界面上传失败弹框中，左侧确认键的监听方法：用于重新再传一遍音频
    {
        ResetAudioPlayControl();
        audioGameObject.SetActive(false);
        // Unlike the share button, this always hides the audio widget first. It then makes the
        // same noupload, mp3 or capture choice and closes the failure dialog.
        if (PracticeManager.getInstance().uploadState == UploadState.noupload)
        {
            shareButton.interactable = false;
            StartCoroutine("CaptureAsync");
        }
        else
        {
            if (shareMusic.isUploadMp3)
            {
                AgainFileLink();
            }
            else
            {
                StartCoroutine("CaptureAsync");
            }
            shareButton.interactable = true;
        }
        failure.SetActive(false);
    }

    private void ResetAudioPlayControl()
    {
        audioSource.Pause();
    }

    /// <summary>
    /// Returns an empty string for any instrument other than guitar and ukulele.
    /// </summary>
    private string GetInstrumentName()
    {
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            return "吉他";
        }
        else if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            return "尤克里里";
        }
        else return string.Empty;
    }
}
