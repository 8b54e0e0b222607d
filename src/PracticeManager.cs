/*
 * Runs one song's practice screen on Android: it loads the song's encrypted tablature and audio
 * from a local cache or by download, decrypts them, and passes the tablature text to the tablature
 * view and the audio file path to a native player through P/Invoke. After loading, Update runs a
 * per-frame state machine (Downloading, Initializing, Seeking, Playing, Ending) that reads the
 * elapsed time from the native player and moves the sliders and the score. Performance mode always
 * plays the whole song and starts an MP3 recording when playback seeks to zero; practice mode
 * loops over a start/end window. Duration logs go out in pairs: a begin request stores the id the
 * server returns, and the matching end request sends that id. Init must run after Awake, because
 * the instrument-specific strings, colours and cache paths are only set up there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;

/// <summary>
/// Only the latest instance is kept in _Instance; when a new one wakes, the GameObject of the
/// previous one is destroyed.
/// </summary>
public class PracticeManager : MiraElement
{
    /// <summary>
    /// Entry points in the native audio_player library; the code compares GetElapsedFrames' result
    /// directly with songLengthInSeconds and the practice window, so it is used in the same unit.
    /// </summary>
    [DllImport("audio_player")] public static extern int Android_MiMuAU_EndExercise();
    [DllImport("audio_player")] public static extern float Android_MiMuAU_GetElapsedFrames();
    [DllImport("audio_player")] public static extern void Android_MiMuAU_Stop();
    [DllImport("audio_player")] public static extern void Android_MiMuAU_PlayOffRecordOn();

        [DllImport("audio_player")]private static extern void Android_MiMuAU_SeekPlay(float seek);
        [DllImport("audio_player")]private static extern void Android_MiMuAU_Play();
        [DllImport("audio_player")]private static extern void Android_MiMuAU_SetRatio(float ratio);
        /// <summary>
        /// Gives the native player a file path, the device buffer size and latency, the status
        /// callback and the current instrument as an int; SetAudioData is the only caller.
        /// </summary>
        [DllImport("audio_player")]private static extern int Android_MiMuAU_SetData_Path(string path, int jbufferSize, int measureLatency, OnPlaybackStatusChangedDelegate callbackDelegate,int instrumentType);
        [DllImport("audio_player")]private static extern float Android_MiMuAU_GetDuration();

        /// <summary>
        /// Both Java handles are created when the field initialisers run; the activity object is
        /// passed to every static call on the Utils class.
        /// </summary>
        AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject androidUtils = new AndroidJavaClass("com.zenvarel.milulib.Utils");

        /// <summary>
        /// Signature of the native status callback; the handler must be static and carry
        /// MonoPInvokeCallback so it can be called from native code under AOT.
        /// </summary>
        public delegate int OnPlaybackStatusChangedDelegate(int status);

    [HideInInspector]
    public UploadState uploadState;

    /// <summary>
    /// Number of frames SetAudioData spends easing the audio progress towards full once the audio
    /// has been handed to the native player.
    /// </summary>
    public const float FixedFrame = 10f;
    private static PracticeManager _Instance;
    //模式设定
    ModelType _modelType;
    [HideInInspector]
    public ModelType ModelType
    {
        get { return _modelType; }
    }

    public static PracticeManager getInstance()
    {
        return _Instance;
    }

    public static PracticeManager GetInstance()
    {
        return _Instance;
    }


    /// <summary>
    /// 谱子
    /// </summary>
    [HideInInspector]
    public TablatureViewController tablatureVC;

    /// <summary>
    /// 演奏进度条的Slider
    /// </summary>
    Slider performProccessSlider;

    /// <summary>
    /// 练习音频进度条的Slider
    /// </summary>
    [HideInInspector]
    public SliderController practiceProccessSliderC;

    /// <summary>
    /// 播放按钮
    /// </summary>
    [HideInInspector]
    public PlayToggle playToggle;

    /// <summary>
    /// loadingItem
    /// </summary>
    LoadingImage loadingImage;

    /// <summary>
    /// 演奏界面的歌名
    /// </summary>
    TextSizeByContent songNameText;

    VariableSpeed variableSpeed;

    /// <summary>
    /// 下载url
    /// </summary>
    [HideInInspector]
    public string pageUrl = string.Empty;

    /// <summary>
    /// 跳转分享参数
    /// </summary>
    [HideInInspector]
    public string title = string.Empty;
    [HideInInspector]
    public string msg = string.Empty;
    [HideInInspector]
    public string imgUrl = string.Empty;
    [HideInInspector]
    public string imagePath = string.Empty;

    /// <summary>
    /// 练习界面的晚名
    /// </summary>
    TextSizeByContent practiceSongName;
    Text clefAndBeatType;
    [HideInInspector]
    public string recordPath;

    Button backBtn;
    Button performHandBtn;
    Image image;
    Image tablatureVCBg;
    Transform practiceModelBgTf;
    /// <summary>
    /// 和弦
    /// </summary>
    [HideInInspector]
    public ChordController chordC;

    GameObject performEffectsGo;

    Transform stringTf;

    /// <summary>
    /// 发送log
    /// </summary>
    [HideInInspector]
    public long imageLength;
    //临时头像帮助
    Transform helpBtn;
    Image helpImage;
    public Sprite guitarHelpSprite;
    public Sprite ukllHelpSprite;


    #region Awake过程组件，颜色，资源赋值

    private RectTransform _string;

    Color performanceColor;
    Color practiceColor;
    //演奏界面的暖色进度条
    Image performanProcessSliderFillImage;
    Color practiceModelBgColor;
    /// <summary>
    /// Holds the delegate passed to native code in a field, so it stays referenced for as long as
    /// this object lives rather than being a temporary.
    /// </summary>
    OnPlaybackStatusChangedDelegate callbackDelegate;
    /// <summary>
    /// Caches child components by their hierarchy names, wires the back and hand buttons, and hides
    /// the practice-only slider and speed control so the screen starts in its performance layout.
    /// Instrument-specific setup is deferred to InitOnAwake, which Init calls.
    /// </summary>
    void Awake()
    {
        if (_Instance != null && _Instance != this)
        {
            Destroy(_Instance.gameObject);
        }
        _Instance = this;

        image = GetComponent<Image>();

        practiceModelBgTf = TransformHelper.FindChild<Transform>(transform, "_practiceModelBg");

        backBtn = TransformHelper.FindChild<Button>(transform, "_BackBtn");
        backBtn.onClick.AddListener(ReturnBack);
        songNameText = TransformHelper.FindChild<Transform>(transform,"_SongName").GetComponent<TextSizeByContent>();
        practiceSongName = TransformHelper.FindChild<Transform>(transform, "_PracticeSongName").GetComponent<TextSizeByContent>();
        clefAndBeatType = TransformHelper.FindChild<Transform>(practiceSongName.transform.parent, "_clefAndBeatType").GetComponent<Text>();
        performHandBtn = TransformHelper.FindChild<Button>(transform, "_Perfrom_hand");
        performHandBtn.onClick.AddListener(OnClickHandOnPerformModel);
        loadingImage = TransformHelper.FindChild<Transform>(transform, "_LoadingImage").GetComponent<LoadingImage>();
        loadingImage.gameObject.SetActive(true);
        tablatureVC = TransformHelper.FindChild<TablatureViewController>(transform, "TablatureView");
        tablatureVCBg = TransformHelper.FindChild<Image>(tablatureVC.transform, "_bg");

        performProccessSlider = TransformHelper.FindChild<Transform>(transform,"_PerformProccessSlider").GetComponent<Slider>();
        performanProcessSliderFillImage = TransformHelper.FindChild<Image>(performProccessSlider.transform, "Fill");
        practiceProccessSliderC = TransformHelper.FindChild<Transform>(transform,"_PracticeProccessSlider").GetComponent<SliderController>();
        practiceProccessSliderC.gameObject.SetActive(false);
        playToggle = TransformHelper.FindChild<PlayToggle>(transform,"PlayToggle");
        variableSpeed = TransformHelper.FindChild<Transform>(transform, "_VariableSpeed").GetComponent<VariableSpeed>();
        variableSpeed.gameObject.SetActive(false);


        chordC = TransformHelper.FindChild<Transform>(transform, "_ChordChart").GetComponent<ChordController>();
        performEffectsGo = TransformHelper.FindChild<Transform>(transform, "_performEffects").gameObject;


        stringTf = TransformHelper.FindChild<Transform>(tablatureVC.transform,"_string");
        helpBtn = TransformHelper.FindChild<Transform>(transform, "__helpBtn");
        helpImage = TransformHelper.FindChild<Image>(helpBtn, "yellow");


        callbackDelegate = OnPlaybackStatuschanged;
        // Prepares the main-thread dispatcher that OnPlaybackStatuschanged uses to move native
        // callbacks into Update.
        UnityThread.initUnityThread(false);
    }

   

    /// <summary>
    /// Instantiates the guitar or ukulele string overlay under the tablature and picks that
    /// instrument's colours and help sprite; any instrument other than Guitar takes the ukulele
    /// branch. CleanUp destroys the overlay, so Init runs this again for each song.
    /// </summary>
    void InitOnAwake()
    {
        songNameText.thisText.text = string.Empty;
        practiceSongName.thisText.text = string.Empty;



        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            GameObject Prefab = MiraResLoader.LoadOneObject_Base("Prefabs/UI/Practice/_stringGuitar") as GameObject;
            GameObject bed = Instantiate(Prefab, Vector3.zero, Quaternion.identity, stringTf);
            bed.name = "_stringGuitar";
            _string = bed.GetComponent<RectTransform>();
            performanceColor = new Color(30f / 255, 36f / 255, 82f / 255, 1f);
            practiceColor = new Color(164f / 255, 199f / 255, 226f / 255, 1f);
            performanProcessSliderFillImage.color = new Color(238f / 255, 196f / 255, 53f / 255, 0.5f);
            helpImage.sprite = guitarHelpSprite;
            practiceModelBgColor = new Color(186f / 255, 216f / 255, 235f / 255, 1f);

        }
        else
        {
            GameObject Prefab = MiraResLoader.LoadOneObject_Base("Prefabs/UI/Practice/_stringUKLL") as GameObject;
            GameObject bed = Instantiate(Prefab, Vector3.zero, Quaternion.identity, stringTf);
            bed.name = "_stringUKLL";
            _string = bed.GetComponent<RectTransform>();
            performanceColor = new Color(0f, 88f / 255, 72f / 255, 1f);
            practiceColor = new Color(176f / 255, 207f / 255, 200f / 255, 1f);
            performanProcessSliderFillImage.color = new Color(255f / 255, 221f / 255, 191f / 255, 204f / 255);
            helpImage.sprite = ukllHelpSprite;
            practiceModelBgColor = new Color(124f / 255, 191f / 255, 165f / 255, 1f);
        }

        // Resets the new overlay to the parent's anchor after instantiation.
        _string.anchoredPosition = Vector3.zero;
    }

    #endregion

    /// <summary>
    /// 因为玩法地图的数据已经在进入曲谱面板时获得，所以直接从玩法数据中获取部分信息用于谱子下载
    /// </summary>
    public MiraPractice practice
    {
        get
        {
            return app.playgroundManager.GetLessonData() as MiraPractice;
        }
    }

    //加载完成标示符
    [HideInInspector]
    public float songLengthInSeconds;
    private bool xmlLoadReady;
    private bool mp3ClipReady;
    /// <summary>
    /// Both progress values run from 0 to 1 and are combined in OnDownloading using XML_WEIGHT and
    /// MP3_WEIGHT.
    /// </summary>
    private float xmlDownloadProgress;
    private float mp3DownloadProgress;
    [HideInInspector]
    public bool isInit = false;

    public PracticeState practiceState
    {
        get
        {
            PlaygroundManager playgroundManager = app.playgroundManager;
            return playgroundManager.GetLessonState() as PracticeState;
        }
    }

    /// <summary>
    /// May be called on a native thread, so the state change is posted to the Unity main thread
    /// instead of being made here. Status 1 moves playback to Ending; other values are ignored, and
    /// 0 is always returned to the caller.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(OnPlaybackStatusChangedDelegate))]
    private static int OnPlaybackStatuschanged(int status)
    {
        UnityThread.executeInUpdate(() =>
        {
            if (status == 1)
            {
                _Instance.state = E_States.Ending;
            }
        });
        return 0;
    }

    //自定义习时段：Practice模式下的时间段
    float startTimeForPracticeModel;

    float endTimeForPracticeModel;

    [HideInInspector]
    public E_States state = E_States.Stopped;

    float playTime;

    /// <summary>
    /// 暂停计数器
    /// </summary>
    int pauseCount = 0;

    /// <summary>
    /// State captured by the first pause of a nested series and restored when the last matching
    /// resume arrives.
    /// </summary>
    E_States originState;

    /// <summary>
    /// True while an MP3 recording started by SeekToTime is running; every path that ends the
    /// recording clears it.
    /// </summary>
    bool isRecordOn = false;
    /// <summary>
    /// UI层自己使用
    /// </summary>
    float seekToTime;
    #region 播放状态机

    #region Test
    string sourceFilePath;
    string mp3Path;
    string xmlPath;
    string decreptedPath;
    /// <summary>
    /// The loading bar shows a weighted sum whose weights add to 1: for example, a finished
    /// tablature (1) and half-loaded audio (0.5) give 0.1 + 0.45 = 0.55.
    /// </summary>
    const float XML_WEIGHT = 0.1f;
    const float MP3_WEIGHT = 0.9f;
    #endregion

    /// <summary>
    /// Builds the instrument UI, sets up the cache paths and enters Downloading, then loads each of
    /// the two files independently. A cached file is read straight from disk; a missing one is
    /// requested from the server, and its callback saves it. Both routes end in the same
    /// DecryptAndSet method, so cached files hold the bytes as received and are decrypted on every
    /// load.
    /// </summary>
    public void Init()
    {
        InitOnAwake();

        sourceFilePath = Application.persistentDataPath + "/caches";
        if (!Directory.Exists(sourceFilePath))
        {
            Directory.CreateDirectory(sourceFilePath);
        }

        mp3Path = sourceFilePath + "/" + practice.mp3Id + ".dat";
        xmlPath = sourceFilePath + "/" + practice.tablatureId + ".txt";
        // A single fixed file name shared by every song; SetAudioData overwrites it each time new
        // audio is set.
        decreptedPath = sourceFilePath + "/9bacc878fbbaccdaffe1330.dat";

        state = E_States.Downloading;

        SendLoadingLog();

        Debug.Log("this practice id = " + practice.id);

        // The paths and the loading log above already read practice members before this check.
        if (practice == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(practice.tablatureId))
        {
            Debug.LogError("谱子id为空");
        }

        if (!File.Exists(xmlPath))
        {
            Http_downloadEncoded httpFile = new Http_downloadEncoded();
            httpFile.staticFileId = practice.tablatureId;
            httpFile.SetRecieveHandle(OnFileRecieved);
            httpFile.SetProgressHandle(OnFileDownloadProgress);
            app.server.GetAudioDataBytes(httpFile);
        }
        else
        {
            DecryptAndSetXML(File.ReadAllBytes(xmlPath));
        }
        if (!File.Exists(mp3Path))
        {
                
            Http_downloadEncoded httpFile = new Http_downloadEncoded();
            httpFile.staticFileId = practice.mp3Id;
            httpFile.SetRecieveHandle(OnAudioRecieved);
            httpFile.SetProgressHandle(OnAudioDownloadProgress);
            app.server.GetAudioDataBytes(httpFile);
        }
        else
        {
            
            byte[] Mp3Bytes = File.ReadAllBytes(mp3Path);
            DecryptAndSetBytes(Mp3Bytes);
        }
    }

    /// <summary>
    /// Writes the string as Encoding.Default bytes, and only if the file does not yet exist; an
    /// existing file is left unchanged.
    /// </summary>
    private void SaveFile(string str, string path)
    {
        if (!Directory.Exists(sourceFilePath))
        {
            Directory.CreateDirectory(sourceFilePath);
        }
        if (!File.Exists(path))
        {
            FileStream MyFs = File.OpenWrite(path);
            byte[] bytes = System.Text.Encoding.Default.GetBytes(str);
            MyFs.Write(bytes, 0, bytes.Length);
            MyFs.Close();
        }

    }

    /// <summary>
    /// Reads the whole file into one buffer and decodes it with Encoding.Default, the same encoding
    /// SaveFile uses.
    /// </summary>
    private string ReadFile(string path)
    {
        FileStream MyFs = new FileStream(path, FileMode.Open, FileAccess.Read);
        int length = (int)MyFs.Length;
        Byte[] bByte = new Byte[length];
        int result = MyFs.Read(bByte, 0, length);
        MyFs.Close();
        return System.Text.Encoding.Default.GetString(bByte, 0, length);
    }

    void OnFileDownloadProgress(float downloadProgress)
    {
        xmlDownloadProgress = downloadProgress;
    }

    /// <summary>
    /// Unity's overloaded equality makes "this == null" true once the component has been destroyed,
    /// so a download that finishes after teardown is dropped.
    /// </summary>
    void OnFileRecieved(BinaryData XMLData)
    {
        if (this == null)
        {
            return;
        }

        // Saved before DecryptAndSetXML uses the array, so the cache gets the bytes as received,
        // which matches the cached branch in Init that decrypts after reading.
        File.WriteAllBytes(xmlPath, XMLData.contents);

        DecryptAndSetXML(XMLData.contents);
    }

    private void DecryptAndSetXML(byte[] bytes)
    {
        // The return value of Decrypt is not used; the same array is decoded on the next line.
        EncryptTool.Decrypt(bytes);
        string xml = System.Text.Encoding.Default.GetString(bytes);

        tablatureVC.LoadSongXml(xml, practice.tablatureId);
        xmlLoadReady = true;
        // Also marks the download as complete, so a cached file counts fully towards the loading
        // bar.
        xmlDownloadProgress = 1f;
    }

    void OnAudioDownloadProgress(float downloadProgress)
    {
        mp3DownloadProgress = downloadProgress;
    }

    void OnAudioRecieved(BinaryData data)
    {
        if (this == null)
        {
            return;
        }
        File.WriteAllBytes(mp3Path, data.contents);
        DecryptAndSetBytes(data.contents);
    }

    

    private void DecryptAndSetBytes(byte[] bytes)
    {
        EncryptTool.Decrypt(bytes);
        SetAudioBytes(bytes);
    }

    

    /// <summary>
    /// Resetting the length to 0 makes the loop in SetAudioData wait for the new song's duration.
    /// The coroutine is started by name so CleanUp can stop it by the same name.
    /// </summary>
    void SetAudioBytes(byte[] audioBytes)
    {
        songLengthInSeconds = 0f;
        StartCoroutine("SetAudioData", audioBytes);
    }

    /// <summary>
    /// Waits one frame, asks the Java side for the buffer size and latency, writes the decrypted
    /// audio to the fixed path and hands that path to the native player. It then eases the audio
    /// progress over the next frames and sets mp3ClipReady only after the tablature is ready too,
    /// so OnDownloading sees both flags only when both are usable.
    /// </summary>
    IEnumerator SetAudioData(byte[] audioDataBytes)
    {
        yield return null;

        int bufferSize = androidUtils.CallStatic<int>("getAudioBufferSize", activity);
        int latency = androidUtils.CallStatic<int>("getLatency", activity);
        File.WriteAllBytes(decreptedPath, audioDataBytes);
        Android_MiMuAU_SetData_Path(decreptedPath, bufferSize, latency, callbackDelegate,(int)GlobalData.CurrInstrument);
        float originProgress = mp3DownloadProgress;//这两步是为了使得下载的时间留给头当mp3下载完马上瞬间刷新过去，中间添加一个过程。
        float progressCount = 0f;

        // Keeps going until the duration is positive and at least FixedFrame - 1 frames have
        // passed. With originProgress 0.6 and FixedFrame 10, frame 1 shows 0.6 + 0.4 * 1/10 =
        // 0.64; the count stops at 9, so the bar holds at 0.96 until the duration arrives.
        while (songLengthInSeconds <= 0f || progressCount < FixedFrame - 1)
        {
            progressCount++;
            if (progressCount >= FixedFrame - 1)
            {
                progressCount = FixedFrame - 1;
            }
            //原本100%的50%等于第一个百分比，而后要到第二个百分比
            mp3DownloadProgress = originProgress + (1 - originProgress) * progressCount / FixedFrame;
            if (songLengthInSeconds <= 0f)
            {
                songLengthInSeconds = Android_MiMuAU_GetDuration();
            }
            yield return null;
        }
        while (!xmlLoadReady)
        {
            yield return null;
        }
        mp3ClipReady = true;
        mp3DownloadProgress = 1f;
    }

    //Practice模式起始位计算
   
    public void SetStartTimeForPracticeModel(float value)
    {
        // value is a 0..1 position in the score. Half of the measure width, in the same fraction
        // units, is taken off so playback starts a little early, while the marker uses the
        // unshifted position. Example: value 0.5, width 0.04, length 200 gives (0.5 - 0.02) * 200
        // = 96 for playback and 100 for the marker; value 0 gives a negative time, which is
        // clamped to 0.
        startTimeForPracticeModel = (value - (tablatureVC.measureValueInMusicWidth / 2)) * songLengthInSeconds;
        if (startTimeForPracticeModel < 0)
        { startTimeForPracticeModel = 0; }

        tablatureVC.SetStartPosX(value * songLengthInSeconds);
    }

    public void SetEndTimeForPracticeModel(float value)
    {
        // SetModelType passes 1, which makes the window end at the full song length.
        endTimeForPracticeModel = value * songLengthInSeconds;
        tablatureVC.SetEndPosX(value * songLengthInSeconds);
    }


    /// <summary>
    /// Pause and Stopped have no per-frame work, and Empty, the state used by the guide, falls to
    /// the default case, so the sliders and score freeze in all three.
    /// </summary>
    public void Update()
    {
        switch(state)
        {
            case E_States.Downloading:
            {
                OnDownloading();
                break;
            }
            case E_States.Initializing:
            {
                OnInitializing();
                break;
            }
            case E_States.Playing:
            {
                OnPlaying();
                break;
            }
            case E_States.Pause:
            {
                break;
            }
            case E_States.Seeking:
            {
                OnSeeking();
                break;
            }
            case E_States.Ending:
            {
                OnEnding();
                break;
            }
            case E_States.Stopped:
            {
                break;
            }
            default:
                break;

        }
    }

    /// <summary>
    /// Updates the loading bar, initialises once both files are ready, then waits until the loading
    /// image has hidden itself before moving to Initializing. If more than a second has passed
    /// since the first loading log and the log id looks set, the loading log is sent again with
    /// that id.
    /// </summary>
    private void OnDownloading()
    {
        loadingImage.SetPercent(xmlDownloadProgress * XML_WEIGHT + mp3DownloadProgress * MP3_WEIGHT);
        if (xmlLoadReady && mp3ClipReady && !isInit)
        {
            InitAndPlaySong();
        }
        loadingImage.CheckReady();
        if (isInit && !loadingImage.gameObject.activeSelf)
        {
            if (Time.time - startSendTime > 1f && !Http_Field.IsNullOrEmpty(loadingLogId))
            {
                SendLoadingLog();
            }
            state = E_States.Initializing;
        }
       

    }

    /// <summary>
    /// Despite its name, this does not start audio: it gives the tablature the song length, marks
    /// the screen initialised and enters performance mode. The isInit guard makes repeat calls do
    /// nothing.
    /// </summary>
    void InitAndPlaySong()
    {
        if (isInit)
        {
            return;
        }

        tablatureVC.OnAudioReady(songLengthInSeconds);
        isInit = true;
        SetModelType(ModelType.Performance);
    }

    /// <summary>
    /// Waits until the practice panel is the top panel. ToggleOn then moves the state from
    /// Initializing to Seeking, so this block runs only once per load.
    /// </summary>
    private void OnInitializing()
    {
        if (app.canvasManager.CheckTopPanel(MiraPanel.PracticePanel))
        {
            playToggle.logEnabled = false;
            ToggleOn();
            CheckGuide();
        }
    }

    /// <summary>
    /// Reads the native playback time each frame and turns it into slider fractions; the second
    /// MoveScore argument is true only when the time exactly equals the practice start. In practice
    /// mode, reaching the window end moves the state to Ending.
    /// </summary>
    private void OnPlaying()
    {
        playTime = GetReferenceTime();
        if (state != E_States.Playing) { return; }
        performProccessSlider.value = playTime / songLengthInSeconds;
        practiceProccessSliderC.UpdateValue(playTime / songLengthInSeconds);
        tablatureVC.MoveScore(playTime, playTime == startTimeForPracticeModel);

        if (ModelType == ModelType.Practice)
        {
            if (playTime >= endTimeForPracticeModel)
            {
                state = E_States.Ending;
            }
        }
    }

    /// <summary>
    /// SeekToTime sets the state to Playing, so Seeking lasts a single call. Chords are cleared
    /// because the score is jumping to a new position.
    /// </summary>
    void OnSeeking()
    {
        if (state != E_States.Seeking) { return; }
        SeekToTime(seekToTime);
        performProccessSlider.value = seekToTime / songLengthInSeconds;
        practiceProccessSliderC.UpdateValue(seekToTime / songLengthInSeconds);
        chordC.Clear();
        tablatureVC.MoveScore(seekToTime, seekToTime == startTimeForPracticeModel);
        playToggle.SetValue(true);
    }

    /// <summary>
    /// In practice mode, a window that is narrower than the whole song loops: it seeks back to the
    /// start instead of ending. For example, with length 180 and a window of 30 to 60, reaching 60
    /// seeks back to 30, while a window of 0 to 180 falls through. Performance mode turns the
    /// toggle off and closes its log; practice mode stops (Ending becomes Stopped) and counts one
    /// more repeat. Both then show the score panel.
    /// </summary>
    private void OnEnding()
    {
        if (state != E_States.Ending) { return; }
        if (ModelType == ModelType.Practice)
        {
            if (songLengthInSeconds != endTimeForPracticeModel || startTimeForPracticeModel != 0)
            {
                seekToTime = startTimeForPracticeModel;
                state = E_States.Seeking;
                return;
            }
        }
        if (ModelType == ModelType.Performance)
        {
            playToggle.SetValue(false);

            SendInPerformanceModeLog(false);
        }
        else
        {
            ToggleOff();
            repeatTime++;
        }

        playToggle.ShowScorePanel();
        tablatureVC.ClearNoteResult();
    }

    /// <summary>
    /// Empty, the guide's frozen playback state, also counts as playing.
    /// </summary>
    public bool IsPlaying()
    {
        return (state == E_States.Playing  || state == E_States.Empty);
    }

    public float GetReferenceTime()
    {
		
        float time = Android_MiMuAU_GetElapsedFrames();
        return time;
    }

    /// <summary>
    /// Undoes one PauseAudio. Example: two pauses bring pauseCount to 2; the first resume only
    /// lowers it to 1, and the second restores originState and restarts audio, but only if that
    /// state was Playing. A resume with no pause pending does nothing.
    /// </summary>
    public void PlayAudio()
    {
		if (pauseCount == 0)
		{
			return;
		}
		pauseCount--;

		if (pauseCount > 0)
		{
			return;
		}
		state = originState;
		if (state != E_States.Playing)
		{
			return;
		}


		PlayOnFloor();
	}

	/// <summary>
	/// The state is recorded only on the first pause of a series, so later pauses cannot overwrite
	/// it with Pause. Audio is stopped only if it was actually playing.
	/// </summary>
	public void PauseAudio()
	{
		if (pauseCount == 0)
		{
			originState = state;
		}
		pauseCount++;
		if (state!=E_States.Playing)
		{
			return;
		}
		

		StopOnFloor();

		state = E_States.Pause;
	}
    #endregion
    /// <summary>
    /// 不管什么时候调用，这个方法只负责打开播放
    /// </summary>
    private void PlayOnFloor()
	{
		Android_MiMuAU_Play();
	}

    /// <summary>
    /// 放到指定节点播放,单位SEEK
    /// </summary>
    public void SeekToTime(float time)
    {
		if (time == 0)
		{
            if (ModelType == ModelType.Performance)
            {

                //统计运用时间
                string name = (app.playgroundManager.GetCourseData().order + 1 ) + "_" + (practice.order + 1);
                Umeng.GA.StartLevel(name);
                SendInPracticeModeLog(false);
                SendInPerformanceModeLog(true);
                if (isRecordOn)
                {
                    MobileBridgUtils.EndMp3Record();
                }
                Debug.Log("************************************* 开始录制");
                recordPath = sourceFilePath + "/record.mp3";
                int outCome = MobileBridgUtils.StartMp3Record(recordPath);
                // uploadState is set to noupload whether or not the recording started; only the
                // log message differs.
                if (outCome == 0)
                {
                    uploadState = UploadState.noupload;
                    Debug.Log("开启成功");
                }
                else
                {
                    uploadState = UploadState.noupload;
                    Debug.Log("开启失败");
                }
                isRecordOn = true;
            }
            else
            {
                SendInPerformanceModeLog(false);
                SendInPracticeModeLog(true);
            }
        }
        
        Android_MiMuAU_SeekPlay(time);
        state = E_States.Playing;
	}

    /// <summary>
    /// Ends the recording only when the current state is Ending. ToggleOff calls this before it
    /// changes the state, so a stop at the end of the song closes the recording, while an ordinary
    /// pause keeps it running.
    /// </summary>
    private void StopOnFloor()
    {
		Android_MiMuAU_Stop();
        if (state == E_States.Ending)
        {
            if (isRecordOn)
            {
                Debug.Log("************************************* 结束录制 stop play");
                MobileBridgUtils.EndMp3Record();
                isRecordOn = false;
            }
        }
    }

    /// <summary>
    /// 播放指定时间位置，停留在指定时间位置
    /// </summary>
    /// <param name="time"></param>
    public void PauseForGuide(float time)
    {
        if (state == E_States.Empty)
        {
            return;
        }
        Android_MiMuAU_SeekPlay(time);
        Android_MiMuAU_PlayOffRecordOn();
        performProccessSlider.value = time / songLengthInSeconds;
        practiceProccessSliderC.UpdateValue(time / songLengthInSeconds);
        tablatureVC.MoveScore(time, time == startTimeForPracticeModel);

        state = E_States.Empty;
    }
    /// <summary>
    /// 使用了pause函数功能的play，不能直接使用ToggleOn
    /// </summary>
    /// <param name="time"></param>
    public void PlayForGuide(float time)
    {
        if(state !=E_States.Empty)
        {
            return;
        }
        Android_MiMuAU_Play();
        state = E_States.Playing;
    }

    #region 开启，暂停，清除

    /// <summary>
    /// From Initializing or Stopped it starts a fresh run by seeking to the practice window start,
    /// or to 0 in performance mode (which starts a recording in SeekToTime). From any other state
    /// except Playing it resumes in place.
    /// </summary>
    public void ToggleOn()
    {
        if (state == E_States.Playing) { return; }

        if (state == E_States.Initializing || state == E_States.Stopped)
        {
            if (ModelType == ModelType.Practice)
            {
                seekToTime = startTimeForPracticeModel;
            }
            else
            {
                seekToTime = 0f;
            }
            state = E_States.Seeking;

        }
        else
        {
            PlayOnFloor();
            state = E_States.Playing;
        }
    }

    /// <summary>
    /// 手动按暂停时执行
    /// </summary>
    public void ToggleOff()
    {
        if (state == E_States.Stopped || state == E_States.Pause) { return; }
        StopOnFloor();

        if (state == E_States.Ending)
        {
            state = E_States.Stopped;
        }
        else
        {
            state = E_States.Pause;
        }
    }

    /// <summary>
    /// position is a 0..1 slider value, so 0.25 on a 200-long song seeks to 50. In practice mode, 0
    /// snaps to the window start instead. OnSeeking is called directly so the jump happens now
    /// rather than on the next Update.
    /// </summary>
    public void SliderFinishedDragging(float position)
    {
        if (ModelType == ModelType.Practice && position == 0)
        {
            seekToTime = startTimeForPracticeModel;
        }
        else
        {
            seekToTime = position * songLengthInSeconds;
        }
        state = E_States.Seeking;
        OnSeeking();
    }

    /// <summary>
    /// 从练习起始时间点播放
    /// </summary>
    public void PlayOnStartTime()
    {
        // OnSeeking is called directly, so the jump to the window start happens immediately.
        seekToTime = startTimeForPracticeModel;
        state = E_States.Seeking;
        OnSeeking();
    }

    /// <summary>
    /// 经常在弹出界面中播放，播放前失去焦点，播放后得到焦点，需要把状态修正到Stop，以防止报分弹出界面步进时间
    /// </summary>
    public void PracticeDragToSeekTimeOnPause()
    {
        state = E_States.Stopped;
    }

    /// <summary>
    /// App pause and resume go through the same counter as other pauses, so resuming the app cannot
    /// override a pause that is still held elsewhere.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            PauseAudio();
        }
        else
        {
            PlayAudio();
        }
    }

    /// <summary>
    /// 报分Dialog中评价调用
    /// </summary>
    public void GameOver()
    {
        state = E_States.Ending;
    }

    #endregion


    /// <summary>
    /// 清理
    /// </summary>
    public void CleanUp()
    {
        playToggle.SetValue(true);

        songLengthInSeconds = 0f;
        mp3DownloadProgress = 0f;
        xmlDownloadProgress = 0f;
        mp3ClipReady = false;
        xmlLoadReady = false;

        loadingImage.OnClear();
        this.StopCoroutine("SetAudioData");
        this.StopCoroutine("SetName");

        tablatureVC.Clear();
        chordC.Clear();
        practiceProccessSliderC.ClearThumbnailItem();

        if (_string != null)
        {
            Destroy(_string.gameObject);
        }

        if (!isInit)
        {
            return;
        }
        isInit = false;
        if (ModelType == ModelType.Performance)
        {
            SendInPerformanceModeLog(false);
        }
        else if (ModelType == ModelType.Practice)
        {
            SendInPracticeModeLog(false);
        }

        if(isRecordOn)
        {
            Debug.Log("************************************* 结束录制 clear");
            MobileBridgUtils.EndMp3Record();
            isRecordOn = false;
        }

        Android_MiMuAU_EndExercise();
        performProccessSlider.value = 0;
        practiceProccessSliderC.UpdateValue(0);
        pauseCount = 0;
        state = E_States.Stopped;
    }

    /// <summary>
    /// Sends a click event and an exit event for this song's audio id, notifies the loading image,
    /// then switches back to the course panel.
    /// </summary>
    public void ReturnBack()
    {
        UmengSender.Send_Click("通用-学习/练习/演奏-返回");

        Http_PracticeLogEvent.LogEventToServer(practice.mp3Id, "exit");
        loadingImage.OnClickBackBtn();

        app.canvasManager.SwitchToCoursePanel();
    }

    #region 设定演奏模式和练习模式显示区域

    /// <summary>
    /// 切换演奏情况下练习情况下分别需要隐藏的信息
    /// </summary>
    /// <param name="modelType"></param>
    public void SetModelType(ModelType modelType)
    {
        _modelType = modelType;
        bool isPerformanceModel = modelType == ModelType.Performance;
        performHandBtn.gameObject.SetActive(isPerformanceModel);
        variableSpeed.gameObject.SetActive(!isPerformanceModel);
        practiceModelBgTf.gameObject.SetActive(!isPerformanceModel);
        performProccessSlider.gameObject.SetActive(isPerformanceModel);
        practiceProccessSliderC.gameObject.SetActive(!isPerformanceModel);
        songNameText.transform.parent.gameObject.SetActive(isPerformanceModel);
        practiceSongName.transform.parent.gameObject.SetActive(!isPerformanceModel);
        chordC.gameObject.SetActive(!isPerformanceModel);
        performEffectsGo.SetActive(isPerformanceModel);
        if (isPerformanceModel)
        {
            image.color = performanceColor;
            tablatureVCBg.color = performanceColor;
            SetPerformanceName();

            chordC.Clear();
        }
        else
        {
            image.color = practiceColor;
            tablatureVCBg.color = practiceColor;
            SetPracticeName();
            practiceProccessSliderC.OnPracticeModel();
        }


        SetStartTimeForPracticeModel(0);
        SetEndTimeForPracticeModel(1f);
        tablatureVC.InitPracticeScoreRtf(isPerformanceModel);
        tablatureVC.SetPracticeBGImageByLossScore(false);
        playToggle.OnSwitchModel(isPerformanceModel);

        GetComponent<PracticePanel>().onChangeMode(isPerformanceModel);


        AdjustSpeed(1);
        if (!isPerformanceModel)
        {
            for (int i = 0; i < practiceModelBgTf.childCount; i++)
            {
                // Every child of the practice background is expected to have an Image component.
                practiceModelBgTf.GetChild(i).GetComponent<Image>().color = practiceModelBgColor;
            }
        }

        if (!isPerformanceModel && isRecordOn)
        {
            Debug.Log("************************************* 结束录制 switch model type");
            MobileBridgUtils.EndMp3Record();
            isRecordOn = false;
        }
    }

    /// <summary>
    /// 设置练习界面的歌名
    /// </summary>
    /// <returns></returns>
    private void SetPracticeName()
    {
        if (!string.IsNullOrEmpty(practiceSongName.thisText.text))
        {
            return;
        }
        string name = practice.chineseName.Replace(" ", "\u00A0");
        byte[] nameBytes = System.Text.Encoding.Default.GetBytes(name);
        byte[] engBytes = System.Text.Encoding.Default.GetBytes("夜空中最亮的");
        bool add3Dot = false;//需要添加省略号
        if (nameBytes.Length > engBytes.Length)
        {
            add3Dot = true;
        }

        while (nameBytes.Length > engBytes.Length)
        {
            name = name.Substring(0, name.Length - 1);
            nameBytes = System.Text.Encoding.Default.GetBytes(name);
        }

        if (add3Dot)
        {
            name += "...";
        }

        practiceSongName.SetText(name);
        // Shows the time signature, for example beats 3 and beatType 4 give "3/4拍".
        clefAndBeatType.text = tablatureVC.musicData.beats + "/" + tablatureVC.musicData.beatType + "拍";
    }

    string str1;
    string str2;
    /// <summary>
    /// If a title is already shown, it is replaced with the song name without animation. Otherwise
    /// the song name and time signature are stored for SetName, and the typing animation starts.
    /// </summary>
    private void SetPerformanceName()
    {
        StopCoroutine("SetName");

        if (!string.IsNullOrEmpty(songNameText.thisText.text))
        {
            songNameText.SetText(practice.chineseName.Replace(" ", "\u00A0"));
            return;
        }

        str1 =practice.chineseName.Replace(" ", "\u00A0");
        str2 = tablatureVC.musicData.beats + "/" + tablatureVC.musicData.beatType+"拍";
        StartCoroutine("SetName");
    }

    StringBuilder str = new StringBuilder();
    /// <summary>
    /// Types the song name one character per frame, holds it for a second, types the time signature
    /// the same way, holds again, and ends by typing the name once more. One StringBuilder is
    /// cleared before each phase.
    /// </summary>
    IEnumerator SetName()
    {
        str.Remove(0, str.Length);
        for (int i = 0; i < str1.Length; i++)
        {
            str.Append(str1[i]);
            songNameText.SetText(str.ToString());
            yield return null;
        }
        songNameText.SetText(str1);

        yield return new WaitForSeconds(1);

        str.Remove(0, str.Length);
        songNameText.SetText(string.Empty);
        for (int i = 0; i < str2.Length; i++)
        {
            str.Append(str2[i]);
            songNameText.SetText(str.ToString());
            yield return null;
        }
        songNameText.SetText(str2);

        yield return new WaitForSeconds(1);

        str.Remove(0, str.Length);
        songNameText.SetText(string.Empty);
        for (int i = 0; i < str1.Length; i++)
        {
            str.Append(str1[i]);
            songNameText.SetText(str.ToString());
            yield return null;
        }
        songNameText.SetText(str1);
    }

    #endregion


    /// <summary>
    /// 变速
    /// </summary>
    [HideInInspector]
    public float vriableSpeed;

    /// <summary>
    /// Sends the ratio to the native player, then stores it and recalculates the tablature width.
    /// If either call throws, a warning is logged and SetModelType continues; vriableSpeed changes
    /// only if SetRatio returned normally.
    /// </summary>
    public void AdjustSpeed(float speed)
    {
        try
        {
            Android_MiMuAU_SetRatio(speed);
            vriableSpeed = speed;
            tablatureVC.CalculatePrecisionWidth(vriableSpeed);
        }
        catch (Exception)
        {
            Debug.LogWarning("*********************变速的库调用出错");
        }
    }

    #region log

    /// <summary>
    /// Starts as a fixed marker string and is replaced by the id the server returns in
    /// OnSendLoadingLog.
    /// </summary>
    private string loadingLogId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
    private float startSendTime = 0;
    /// <summary>
    /// Notes when the request was sent, which OnDownloading uses for its one-second check, and
    /// sends the current log id. The reply overwrites the stored id.
    /// </summary>
    private void SendLoadingLog()
    {
        this.startSendTime = Time.time;

        Http_log_onePracticeLoadingDuration httpLoad = new Http_log_onePracticeLoadingDuration();
        httpLoad.userId = app.userManager.me.id;
        httpLoad.logId = this.loadingLogId;
        httpLoad.target = practice.id;
        httpLoad.SetRecieveHandle(OnSendLoadingLog);
        app.server.TransferData<Http_log_onePracticeLoadingDuration, Json_log_onePracticeLoadingDuration>(httpLoad);
    }

    private void OnSendLoadingLog(Json_log_onePracticeLoadingDuration data)
    {
        this.loadingLogId = data.logId;
    }

    private string practiceModeLogId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
    /// <summary>
    /// Starts at 1, goes up each time a full-song practice run ends, and goes back to 1 after the
    /// end log is sent.
    /// </summary>
    private int repeatTime = 1;
    /// <summary>
    /// 在学习/练习歌曲时的自由练习模式下的行为时间
    /// </summary>
    private void SendInPracticeModeLog(bool isBegin)
    {
        if (Http_Field.IsNullOrEmpty(this.practiceModeLogId) && !isBegin)
        {
            return;
        }
        Http_log_onePracticePracticeModeDuration httpPractice = new Http_log_onePracticePracticeModeDuration();
        httpPractice.userId = app.userManager.me.id;
        httpPractice.target = practice.id;
        if (isBegin)
        {
            httpPractice.logId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
            httpPractice.repeat = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
            httpPractice.SetRecieveHandle(OnSendInPracticeModeLog);
        }
        else
        {
            httpPractice.logId = this.practiceModeLogId;
            httpPractice.repeat = repeatTime.ToString();
        }
        app.server.TransferData<Http_log_onePracticePracticeModeDuration, Json_log_onePracticePracticeModeDuration>(httpPractice);

        if (!isBegin)
        {
            this.practiceModeLogId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
            repeatTime = 1;
        }
    }

    private void OnSendInPracticeModeLog(Json_log_onePracticePracticeModeDuration data)
    {
        this.practiceModeLogId = data.logId;
    }

    private string performanceModeLogId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
    /// <summary>
    /// 在学习/练习歌曲时的演奏模式下的行为时间
    /// </summary>
    private void SendInPerformanceModeLog(bool isBegin)
    {
        if (Http_Field.IsNullOrEmpty(this.performanceModeLogId) && !isBegin)
        {
            return;
        }

        Http_log_onePracticePerformanceModeDuration httpPerformance = new Http_log_onePracticePerformanceModeDuration();
        httpPerformance.userId = app.userManager.me.id;
        httpPerformance.target = practice.id;

        if (isBegin)
        {
            httpPerformance.logId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
            httpPerformance.score = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
            httpPerformance.SetRecieveHandle(OnSendInPerformanceModeLog);
        }
        else
        {
            httpPerformance.logId = this.performanceModeLogId;
            httpPerformance.score = tablatureVC.GetScore().ToString(CultureInfo.InvariantCulture);
        }
        app.server.TransferData<Http_log_onePracticePerformanceModeDuration, Json_log_onePracticePerformanceModeDuration>(httpPerformance);

        if (!isBegin)
        {
            this.performanceModeLogId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        }
    }

    private void OnSendInPerformanceModeLog(Json_log_onePracticePerformanceModeDuration data)
    {
        this.performanceModeLogId = data.logId;
    }

    #endregion

    /// <summary>
    /// Opens the hand hint with the guitar or ukulele direction type; for any other instrument the
    /// clone is still fetched but nothing is opened.
    /// </summary>
    public void OnClickHandOnPerformModel()
    {
        HandHintPanel clone = HandHintPanel.getClone().GetComponent<HandHintPanel>();
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            clone.Open(false, HandHintPanel.DirectionType.HandColor, this);
        }

        if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            clone.Open(false, HandHintPanel.DirectionType.UHandColor, this);
        }

    }

    /// <summary>
    /// Works out every guide condition from a navigation flag and a map position, then opens only
    /// the first match for the current instrument. Only when no guide matches does it check the
    /// device volume. The first ukulele guide uses the same "practice1" flag as the first guitar
    /// guide.
    /// </summary>
    private void CheckGuide()
    {

        Debug.Log("****************************************开启一次");

        bool guitarPracticeGuide1 = app.userManager.me.CheckNavigation("practice1") &&
            app.playgroundManager.IsMatch("GuitarStudyMap", 0, 1);

        bool guitarPracticeGuide2 = app.userManager.me.CheckNavigation("practice2") &&
            app.playgroundManager.IsMatch("GuitarStudyMap", 3, 1);

        bool guitarPracticeGuide3 = app.userManager.me.CheckNavigation("practice3") &&
            app.playgroundManager.IsMatch("GuitarStudyMap", 13, 2);

        bool guitarPracticeGuide4 = app.userManager.me.CheckNavigation("practice4") &&
            app.playgroundManager.IsMatch("GuitarStudyMap", 13, 5);

        bool guitarPracticeGuide5 = app.userManager.me.CheckNavigation("practice5") &&
            app.playgroundManager.IsMatch("GuitarStudyMap", 14, 2);

        bool guitarPracticeGuide6 = app.userManager.me.CheckNavigation("practice6") &&
            app.playgroundManager.IsMatch("GuitarStudyMap", 16, 5);


        bool ukllPracticeGuide1 = app.userManager.me.CheckNavigation("practice1") &&
            app.playgroundManager.IsMatch("UkuleleStudyMap", 0, 2);

        bool ukllPracticeGuide2 = app.userManager.me.CheckNavigation("upractice2") &&
            app.playgroundManager.IsMatch("UkuleleStudyMap", 2, 1);

        bool ukllPracticeGuide3 = app.userManager.me.CheckNavigation("upractice3") &&
            app.playgroundManager.IsMatch("UkuleleStudyMap", 3, 1);

        bool ukllPracticeGuide4 = app.userManager.me.CheckNavigation("upractice4") &&
            app.playgroundManager.IsMatch("UkuleleStudyMap", 5, 1);

        bool ukllPracticeGuide5 = app.userManager.me.CheckNavigation("upractice5") &&
            app.playgroundManager.IsMatch("UkuleleStudyMap", 7, 1);

        bool ukllPracticeGuide6 = app.userManager.me.CheckNavigation("upractice6") &&
            app.playgroundManager.IsMatch("UkuleleStudyMap", 6, 1);

        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            if (guitarPracticeGuide1)
            {
                app.guideManager.guideItem.PracticePanelGuide1(this);
            }
            else if (guitarPracticeGuide2)
            {
                app.guideManager.guideItem.PracticePanelGuide2(this);
            }
            else if (guitarPracticeGuide3)
            {
                app.guideManager.guideItem.PracticePanelGuide3(this);
            }
            else if (guitarPracticeGuide4)
            {
                app.guideManager.guideItem.PracticePanelGuide4(this);
            }
            else if (guitarPracticeGuide5)
            {
                app.guideManager.guideItem.PracticePanelGuide5(this);
            }
            else if (guitarPracticeGuide6)
            {
                app.guideManager.guideItem.PracticePanelGuide6(this);
            }
            else if (IsAndriodOverVolume())
            {
                ShowHintOnAndriodOverVolume();
            }
        }
        else if (GlobalData.CurrInstrument == Instrument.Ukulele)
        {
            if (ukllPracticeGuide1)
            {
                app.guideManager.guideItem.PracticePanelGuide1(this);
            }
            else if (ukllPracticeGuide2)
            {
                app.guideManager.guideItem.PracticePanelGuide2(this);
            }
            else if (ukllPracticeGuide3)
            {
                app.guideManager.guideItem.PracticePanelGuide3(this);
            }
            else if (ukllPracticeGuide4)
            {
                app.guideManager.guideItem.PracticePanelGuide4(this);
            }
            else if (ukllPracticeGuide5)
            {
                app.guideManager.guideItem.PracticePanelGuide5(this);
               
            }
            else if (ukllPracticeGuide6)
            {
                app.guideManager.guideItem.PracticePanelGuide6(this);
                
            }
            else if (IsAndriodOverVolume())
            {
                ShowHintOnAndriodOverVolume();
            }
        }
    }

    /// <summary>
    /// The result comes straight from a static call to alertVolumeDialog on the Java Utils class.
    /// </summary>
    private bool IsAndriodOverVolume()
    {
        bool isOverVolume = false;
        isOverVolume = androidUtils.CallStatic<bool>("alertVolumeDialog", activity);
        return isOverVolume;
    }

    /// <summary>
    /// Pauses playback through the toggle while the warning is shown; the button on the message
    /// resumes it.
    /// </summary>
    private void ShowHintOnAndriodOverVolume()
    {
        playToggle.SetValue(false);
        MessageBox.Instance.Show(true).Set(
            "监测到当前音量超过60 %！为提高识别率，请将音量调至50 % 以下或者戴耳机",
            "好     的", MessageBoxPanel.Style.Blue).SetRightButtonAction(
            delegate { playToggle.SetValue(true); });
    }
}
