/*
 * Runs the lesson loading screen: a stepped spinner, a percent label, and hint text taken from the
 * lesson's loading description split on '^'. Awake finds the child widgets and calls Init, which
 * picks one of two modes. In normal mode Update cycles and fades the hints itself. In level mode,
 * marked by a first entry such as "level3", Update starts the ShowLod coroutine for each entry
 * from index 2 on, and ShowLod can load a picture from persistent storage. SetPercent records
 * progress, and CheckReady uses that progress and isCompletedShowDescribe to swap the spinner for
 * the start button and maybe hide the screen; OnClear resets for the next load.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

public class LoadingImage : MiraElement
{

    Button               startBtn;
    Text                 startBtnText;
    GameObject           turnedAround;
    RectTransform        descirbeRTF;                                   // 加载提示RTF
    Text                 describeHighProfileText;                       // 提示文本
    RawImage             lodRawImage;                                   // 左右手图
    RectTransform        circleImageRTF;                                // 转圈图RTF
    Text                 percentText;                                   // 进度文本

    float                angle;                                         // 设置转圈的角度
    float                zAngle;
    /// <summary>
    /// In level mode ShowLod overwrites this for each entry, so it then holds the display time of
    /// the current entry.
    /// </summary>
    float                durationTime = 3f;                             // 一种提示和一种图显示3秒钟
    /// <summary>
    /// Holds the '^'-separated entries. In level mode index 0 is the level name, index 1 the
    /// display seconds, and hints start at index 2.
    /// </summary>
    string[]             describes;                                     // 格式化提示
    private bool         isHasLodImage;                                 // 按格式有进度图
    private float        lodDurationTime;                               // 左右手图显示的时间
    private float        showTime;                                      // 显示的时间
    private int          hintIndex;                                     // 提示索引
    /// <summary>
    /// CheckReady leaves the screen up until this is set, so the hints are seen at least once.
    /// </summary>
    private bool         isCompletedShowDescribe;                       // 是否完成提示展示
    private Color        highColor;                                     // 高亮颜色
    /// <summary>
    /// Stays true while ShowLod waits on a file load across frames, so Update starts no second
    /// copy.
    /// </summary>
    private bool         isExecutingCoroutine;                          // 是否执行协程
    private Texture2D    tex;
    private WWW          www;
    private float        percent;
    /// <summary>
    /// Latches at 100%; after that SetPercent ignores calls until OnClear.
    /// </summary>
    private bool         isPracticeLoaded;
    string               startPlayStr = "开始播放";
    string               startSkipStr = "跳过";
    /// <summary>
    /// Makes the new-movie panel appear at most once per load; OnClear resets it.
    /// </summary>
    bool hasShowNewMovie = false;
    GameObject newMovieGameObject;

    // 返回按钮点击事件
    public void OnClickBackBtn()
    {
        // The coroutine is stopped by name, which works because it is started by name in Update.
        ServerInterface.Instance.StopXmlAndMp3Coooutine();
        StopCoroutine("ShowLod");
    }

    private void Awake()
    {

        // Init reads these widgets, so all lookups must finish before it runs.
        startBtn                 = TransformHelper.FindChild<Button>     (transform, "_startBtn");
        startBtnText             = TransformHelper.FindChild<Transform>  (startBtn.transform, "_Text").GetComponent<Text>();
        turnedAround             = TransformHelper.FindChild<Transform>  (transform, "_TurnedAround").gameObject;
        descirbeRTF              = TransformHelper.FindChild<RectTransform>(transform, "_DescribeBG");
        describeHighProfileText  = TransformHelper.FindChild<Transform>  (descirbeRTF, "_DescribeHighProfileText").GetComponent<Text>();
        lodRawImage              = TransformHelper.FindChild<RawImage>   (transform, "_LodImage");
        circleImageRTF           = TransformHelper.FindChild<RectTransform>(transform, "_CircleImage");
        percentText              = TransformHelper.FindChild<Transform>  (turnedAround.transform, "_PrecentText").GetComponent<Text>();

        Init();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        describeHighProfileText.text = string.Empty;
        string theDescribes          = ((MiraPractice)app.playgroundManager.GetLessonData()).loadingDescription;  // 用来显示正常提示数据
        Debug.Log("***************************************loading description = " + theDescribes);

        // The original text colour is captured before the null check, so the fade in Update always
        // has a base colour.
        highColor = describeHighProfileText.color;
        if (theDescribes == null)
        {
            return;
        }
        // Example: "level3^4^Hold the neck#left^Strum" gives name "level3", 4 seconds per entry,
        // and hints at indices 2 and 3.
        describes = theDescribes.Split(new char[] { '^' });
        string name = describes[0].Trim();
        // Drops the last character of the first entry before comparing, so "level3" and "level7"
        // both count as level mode.
        if (!string.IsNullOrEmpty(theDescribes) && name.Substring(0, name.Length - 1).Equals("level"))
        {
            hintIndex = 2;
            isHasLodImage = true;
            // Invariant culture makes "1.5" parse as 1.5 on devices whose locale uses a comma for
            // decimals.
            lodDurationTime = float.Parse(describes[1], CultureInfo.InvariantCulture);           
        }

    }

    /// <summary>
    /// 动态转圈
    /// </summary>
    private void Update()
    {
        if (!isHasLodImage)
        {
            // The spinner turns in 30-degree jumps. angle grows 180 degrees a second and passes
            // the next 30-degree mark every 1/6 second, so one full turn takes two seconds.
            angle += 180 * Time.deltaTime;
            if ((int)angle >= zAngle)
            {
                zAngle += 30;
                circleImageRTF.localRotation = Quaternion.AngleAxis(zAngle, -Vector3.forward);
            }
            // With no description the hint box is hidden and counted as already shown.
            if (describes == null || describes.Length <= 0)
            {
                descirbeRTF.gameObject.SetActive(false);
                isCompletedShowDescribe = true;
            }
            else if (describes.Length == 1)
            {
                // A single hint is shown for as long as loading lasts; non-breaking spaces stop
                // the Text component from wrapping at them.
                descirbeRTF.gameObject.SetActive(true);
                describeHighProfileText.text = describes[0].Replace(" ", "\u00A0");
                isCompletedShowDescribe = true;
            }
            else
            {
                // With two or more hints, they rotate every durationTime seconds until progress
                // passes 95%.
                if (percent <= 0.95f)
                {
                    if (showTime + durationTime <= Time.time)
                    {
                        descirbeRTF.gameObject.SetActive(true);
                        describeHighProfileText.text = describes[hintIndex].Replace(" ", "\u00A0");
                        showTime = Time.time;
                        // Wraps to 0 after the last entry, so hintIndex 0 here means the last hint
                        // is the one on screen.
                        hintIndex = (hintIndex + 1 >= describes.Length) ? 0 : hintIndex + 1;
                    }
                    else
                    {
                        // t = | 显示时间 + 显示总时间的一半 - 当前时间 | / 显示总时间
                        float t = Mathf.Abs(showTime + durationTime / 2 - Time.time) / durationTime;
                        // 处理*值, 减少 1/6 的显示时间一定透明度
                        if (t <= 1 / 6f)
                        {
                            t = 0;
                        }
                        else
                        {
                            t -= 1 / 3f;
                        }
                        // Alpha follows elapsed time in the 3-second window: 0 at the start, 0.5
                        // after 0.25 s, at least 1 from 0.5 s to 2.5 s, and back to 0 at 3 s.
                        // Example: elapsed 0.25 gives t = 1.25/3 = 0.4167, minus 1/3 is 0.0833, so
                        // alpha is 1 - 0.5 = 0.5.
                        describeHighProfileText.color = new Color(highColor.r, highColor.g, highColor.b, 1 - t * 6);

                        // Once the last hint has faded below 0.1 alpha, every hint has been shown.
                        if (hintIndex == 0)
                        {
                            if (describeHighProfileText.color.a <= 0.1f)
                            { 
                                isCompletedShowDescribe = true;
                            }
                        }
                    }
                }
                else if (percent > 0.95f)
                {
                    // Near the end of loading the fade stops at full colour and the hints count as
                    // done.
                    describeHighProfileText.color = highColor;
                    isCompletedShowDescribe = true;

                }
            }
        }
        else
        {
            // hintIndex past Length is the final state, reached one display period after the last
            // entry started.
            if (hintIndex > describes.Length)
            {
                isCompletedShowDescribe = true;
                return;
            }
            // After the last entry has had its full time, one extra increment moves to the final
            // state on the next frame.
            if (hintIndex == describes.Length && showTime + durationTime <= Time.time)
            {
                hintIndex++;
                return;
            }
            // Each entry starts only after the previous one's time has run out and no load is
            // pending.
            if (showTime + durationTime <= Time.time && !isExecutingCoroutine)
            {
                isExecutingCoroutine = true;
                StartCoroutine("ShowLod");
            }
        }
    }

    /// <summary>
    /// 显示左右手和文本
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowLod()
    {
        // Cleared so the Dispose check at the end only sees a request made on this run.
        www = null;
        // An entry "text#image" shows text with a picture; an entry without '#' shows text only.
        string[] showStrs = (describes[hintIndex]).Split(new char[] { '#' });
        if (showStrs.Length > 1)
        {
            // Looks first for a level-specific file, then a shared one. For describes[0] "level3"
            // and image "left" it tries "level3-left.png" and then "left.png" under
            // persistentDataPath.
            string lodImagePath = Application.persistentDataPath + "/" + describes[0].Trim() + "-" + showStrs[1].Trim() + ".png";
            if (!File.Exists(lodImagePath))
            {
                lodImagePath = Application.persistentDataPath + "/" + showStrs[1].Trim() + ".png";
            }
            if (File.Exists(lodImagePath))
            {
                // Loading waits across frames; isExecutingCoroutine keeps Update from starting
                // another run meanwhile.
                www = new WWW("file:///" + lodImagePath);
                yield return www;
                tex = www.texture;
                lodRawImage.gameObject.SetActive(true);
                lodRawImage.texture = tex;
                // The picture is shown at the texture's own pixel size.
                lodRawImage.rectTransform.sizeDelta = new Vector2(tex.width, tex.height);
            }
            describeHighProfileText.text = showStrs[0].Replace(" ", "\u00A0");
            // Raises the text by a third of the texture's height so it sits above the picture.
            describeHighProfileText.rectTransform.anchoredPosition = new Vector2(0, tex != null ? tex.height / 3 : 0);
            durationTime = lodDurationTime;
        }
        else
        {
            lodRawImage.gameObject.SetActive(false);
            describeHighProfileText.text = describes[hintIndex].Replace(" ", "\u00A0");
            describeHighProfileText.rectTransform.anchoredPosition = new Vector2(0, 0);
            // Text-only entries stay on screen for three quarters of the level's display time.
            durationTime = lodDurationTime * 0.75f;
        }
        // Recording the time here starts the next wait in Update; hintIndex moves on only after
        // the entry is on screen.
        showTime = Time.time;
        isExecutingCoroutine = false;
        hintIndex++;
        if (www != null)
        {
            www.Dispose();
        }
    }


    public void SetPercent(float percent)
    {
        // Calls are ignored while the screen is inactive, so progress made while hidden is not
        // recorded.
        if (!gameObject.activeSelf || isPracticeLoaded)
        {
            return;
        }
        this.percent = percent;
        percentText.text = Mathf.Floor(percent * 100).ToString() + "%";
        // Uses the floored percent: 0.999 shows "99%" and does not latch, and 1.0 latches.
        isPracticeLoaded = (Mathf.Floor(percent * 100) >= 100) ? true : false;
    }

    public void CheckReady()
    {
        // Checks in stages, and each stage returns early: loading must be complete, then the hints
        // must be done, then no new-movie panel may be open.
        if (!isPracticeLoaded)
        {
            return;
        }
        // While the hints finish, the button says "skip" so the user can leave early.
        turnedAround.SetActive(false);
        startBtn.gameObject.SetActive(true);
        startBtnText.text = startSkipStr;

        if (!isCompletedShowDescribe)
        {
            return;
        }

        // Shows the new-movie panel once when the current map matches these arguments.
        if (app.playgroundManager.IsMatch("GuitarStudyMap", 0, 1) && !hasShowNewMovie)
        {
            ShowNewMovie();
            hasShowNewMovie = true;
        }

        // newMovieGameObject is never cleared here, so this keeps returning until the panel object
        // is destroyed, which Unity treats as equal to null.
        if(newMovieGameObject != null)
        {
            return;
        }

        startBtnText.text = startPlayStr;

        // Normal mode hides itself. Level mode stays open with the "start" label until the button
        // is pressed.
        if (!isHasLodImage)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnClickStartBtn()
    {
        // Stops any pending picture load before the screen is hidden.
        StopCoroutine("ShowLod");
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 提供外部禁用加载详情
    /// </summary>
    public void DisableLoadingImage()
    {
        // Level-mode screens ignore this, so the user still has to press the start button.
        if (!isHasLodImage)
        {
            gameObject.SetActive(false);
        }
    }


    public void ShowNewMovie()
    {
        // The panel is a sibling under this screen's parent, so it stays visible after this object
        // is deactivated.
        GameObject obj = NewMoviePanel.getClone();
        RectTransform transform = obj.GetComponent<RectTransform>();
        transform.SetParent(this.transform.parent);
        transform.localScale = Vector3.one;
        // A zero sizeDelta makes the panel exactly fill its parent when its anchors stretch.
        transform.sizeDelta = Vector3.zero;
        newMovieGameObject = obj;
    }

    public void OnClear()
    {
        // Init is not called here, so describes stays null and the hint box stays hidden until
        // Init runs again; hintIndex, showTime and newMovieGameObject keep their old values.
        isPracticeLoaded = false;
        hasShowNewMovie = false;
        isCompletedShowDescribe = false;
        percentText.text = string.Empty;
        describes = null;
        isHasLodImage = false;
        turnedAround.gameObject.SetActive(true);
        startBtn.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        StopCoroutine("ShowLod");
    }
}
