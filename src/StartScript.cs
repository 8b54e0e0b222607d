/*
 * Runs the startup screen. It plays an intro clip, then a second clip with a progress bar, while
 * it fetches a resource list from the server, downloads changed images into persistent storage,
 * sends a logging request and preloads MainScene. The video and download coroutines share
 * isSceneLoaded and isEnterNextScene. The download coroutine sets isSceneLoaded once the scene
 * reaches 0.9 progress, then waits for isEnterNextScene, which the video coroutines set when a
 * clip has stopped with the scene ready. So activation happens only at the end of a clip. Image
 * downloads fill the first 90% of the bar, and scene loading fills the rest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class StartScript : MonoBehaviour
{
    public GameObject progressGo;
    public RectTransform progressMaskRTF = default, progressBg = default;
    public Text progressText = default;

    public VideoPlayer videoPlayer;
    public VideoClip[] videoClips = default;

    public bool enableDebug = false;
    bool isSceneLoaded = false, isEnterNextScene = false;
    /// <summary>
    /// Placeholders until Start reads the real bar sizes.
    /// </summary>
    float height = 1, width = 1;
    string logId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
    /// <summary>
    /// The two shares add up to the full bar width.
    /// </summary>
    float loadImageRatio = 0.9f, asyncRatio = 0.1f;

    void Awake()
    {
        Application.targetFrameRate = 60;
        Debug.unityLogger.logEnabled = enableDebug;
    }

    void Start()
    {

        StartCoroutine("Clip0Playing");
        progressText.text = string.Empty;
        // Must run before width is read below, so the bar fills the scaled width.
        SetProgressInitPosAndWidth();

        width = progressBg.rect.width;
        height = progressMaskRTF.rect.height;
        LoadResources();
        // After five seconds, a bar still at zero width triggers the network hint.
        Invoke("HintOnNoInternet", 5);
    }

    private void PlayVideo(VideoClip clip, bool isLoop)
    {
        videoPlayer.clip = clip;
        videoPlayer.isLooping = isLoop;
        videoPlayer.Play();
    }

    System.Collections.IEnumerator Clip0Playing()
    {
        PlayVideo(videoClips[0], false);

        // Gives playback time to start before isPlaying is polled, so the loop does not end at
        // once.
        yield return new WaitForSeconds(0.5f);
        while (videoPlayer.isPlaying)
        {
            yield return 0;
        }

        // If the scene is ready, this clip's end enters it; otherwise the second clip takes over.
        if (isSceneLoaded)
        {
            isEnterNextScene = true;
        }
        else
        {
            StartCoroutine("Clip1Playing");
        }
    }

    System.Collections.IEnumerator Clip1Playing()
    {

        PlayVideo(videoClips[1], false);
        yield return new WaitForSeconds(0.5f);
        progressGo.SetActive(true);
        // Because isLooping is false, the clip is restarted by hand until the scene is ready.
        // After that, the flag is set on each frame the clip is stopped.
        while (true)
        {
            if (!videoPlayer.isPlaying)
            {
                if (isSceneLoaded)
                {
                    isEnterNextScene = true;
                }
                else
                {
                    videoPlayer.Play();
                }
            }
            yield return 0;
        }
    }

    void HintOnNoInternet()
    {
        if (progressMaskRTF.rect.width <= 0)
        {
            progressText.text = "网络开小差啦，请检查网络";
        }
    }

    void LoadResources()
    {
        Http_localResources http_LocalResources = new Http_localResources();
        http_LocalResources.SetRecieveHandle(OnLodImageData);
        ServerInterface si = GetComponent<ServerInterface>();
        si.TransferData<Http_localResources, Json_localResources>(http_LocalResources);

        Http_log_localResourcesLoadingDuration http_log_LocalResources = new Http_log_localResourcesLoadingDuration();
        http_log_LocalResources.logId = "ZENVAREL_MIRAMUSIC_UNITY_NULL";
        // The returned logId is kept for the second log request sent after the downloads.
        http_log_LocalResources.SetRecieveHandle(OnGetLogId);
        si.TransferData<Http_log_localResourcesLoadingDuration, Json_log_localResourcesLoadingDuration>(http_log_LocalResources);

    }

    void OnLodImageData(Json_localResources data)
    {
        StartCoroutine(DownloadImages(data));
    }

    void OnGetLogId(Json_log_localResourcesLoadingDuration data)
    {
        this.logId = data.logId;
    }

    System.Collections.IEnumerator DownloadImages(Json_localResources data)
    {
        progressText.text = "努力加载中...";
        if (data != null)
        {
            for (int i = 0; i < data.localResources.Length; i++)
            {
                progressText.text = "努力加载中...";
                string path = Application.persistentDataPath + "/" + data.localResources[i].filename + ".png";
                // Skips entries whose filename resolves outside persistent storage, e.g. one
                // containing "../".
                if (!IsInsideFolder(Application.persistentDataPath, path))
                {
                    continue;
                }
                // Skips the download when the file exists and the PlayerPrefs value stored under
                // the filename matches the entry's updated value.
                if (System.IO.File.Exists(path) && PlayerPrefs.GetString(data.localResources[i].filename).Equals(data.localResources[i].updated))
                {
                    continue;
                }
                // The stale file is removed first. If the download then fails, neither the file
                // nor its PlayerPrefs value is written, so a later run retries.
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                WWW www = new WWW(data.localResources[i].link);
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    continue;
                }
                byte[] b = www.bytes;
                System.IO.File.WriteAllBytes(path, b);

                PlayerPrefs.SetString(data.localResources[i].filename, data.localResources[i].updated);

                // Skipped entries leave the bar unchanged. For example, with 10 entries, i = 4 and
                // width 600, the width becomes 0.9 × 0.4 × 600 = 216.
                progressMaskRTF.sizeDelta = new Vector2(loadImageRatio * ((float)i / (float)(data.localResources.Length)) * width, height);
                yield return null;
            }
        }

        if (!Http_Field.IsNullOrEmpty(logId))
        {
            Http_log_localResourcesLoadingDuration http_log_localResourcesLoadingDuration = new Http_log_localResourcesLoadingDuration();
            http_log_localResourcesLoadingDuration.logId = logId;
            ServerInterface si = GetComponent<ServerInterface>();
            si.TransferData<Http_log_localResourcesLoadingDuration, Json_log_localResourcesLoadingDuration>(http_log_localResourcesLoadingDuration);
        }
        AsyncOperation async = SceneManager.LoadSceneAsync("MainScene");
        // Holds activation so load progress stops at 0.9 until the intro hands over.
        async.allowSceneActivation = false;
        while (!async.isDone)
        {
            progressText.text = "努力加载中...";
            // Dividing by 0.9 maps the 0–0.9 load progress onto the last 10%, e.g. 0.45 gives 0.9
            // + 0.05 = 0.95 of the width.
            progressMaskRTF.sizeDelta = new Vector2((loadImageRatio + asyncRatio * async.progress / 0.9f) * width, height);
            if (async.progress >= 0.9f && !async.allowSceneActivation)
            {
                progressText.text = "加载完毕，祝你玩得开心！";
                isSceneLoaded = true;
                // Blocks here until a video coroutine sets isEnterNextScene.
                while (!isEnterNextScene)
                {
                    yield return 0;
                }
                progressGo.SetActive(false);
                async.allowSceneActivation = true;
            }
            yield return null;
        }
    }

    private static bool IsInsideFolder(string baseFolder, string path)
    {
        // Exactly one trailing separator is appended, so a base of "/data/app" does not also match
        // "/data/apple/x".
        string root = System.IO.Path.GetFullPath(baseFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
        string full = System.IO.Path.GetFullPath(path);
        return full.StartsWith(root, System.StringComparison.Ordinal);
    }

    float GetProgressMaskRTFInitXPos()
    {
        float x = progressMaskRTF.anchoredPosition.x;
        // The x position is rescaled by this object's rect height, e.g. x 108 with height 1920
        // gives 108 / 1080 × 1920 = 192.
        float p = x / 1080f;
        float a = this.GetComponent<RectTransform>().rect.height;
        float xo = p * a;
        return xo;
    }

    float GetProgressBgInitWidth()
    {
        float w = progressBg.rect.width;
        float p = w / 1080f;
        float a = this.GetComponent<RectTransform>().rect.height;
        float wo = p * a;
        return wo;
    }

    void SetProgressInitPosAndWidth()
    {
        progressMaskRTF.anchoredPosition = new Vector2(GetProgressMaskRTFInitXPos(), progressMaskRTF.anchoredPosition.y);
        // The background width is rescaled the same way, and its height is kept.
        progressBg.sizeDelta = new Vector2(GetProgressBgInitWidth(), progressBg.rect.height);
    }
}
