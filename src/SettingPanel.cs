/*
 * Runs the settings screen: account and version labels, music and effect toggles, rating and
 * latency-test calls into Android Java classes, a problem feedback form and coupon redemption.
 * Awake caches the Graphic of each SettingList child so that InitItemList can reactivate entries
 * by index. OnOpen refreshes the labels, closes every popup, resizes the scroll area and syncs the
 * audio toggles. Update polls the latency-test status every two seconds, and the about and
 * exchange popups each show bouncedGo alongside their own panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJson;
using UnityEngine.Events;

public class SettingPanel : Panel
{
    public GameObject bouncedGo;
    public GameObject aboutGo;
    public GameObject exchangeGo;
    public GameObject resultGo;
    public RectTransform scrollRectRTF;

    public Text detectionDescribeText;
    public Text accountTitle;
    public Text accountDescribe;
    public Text versionDescribeText;
    public Text versionText;

    public Text inputText;
    public Text faildResultText;
    public Text successResultText;

    public Toggle sfxToggle;
    public Toggle musicToggle;

    /// <summary>
    /// Graphic of each direct child of ScrollView/SettingList, in child order; the entry is null
    /// for a child without a Graphic.
    /// </summary>
    private Graphic[] items = null;

    public GameObject problemFeedback;
    public GameObject commitButton;
    public Toggle playProblem;
    public Toggle toneProblem;
    public Toggle breakdownProblem;
    public Toggle videoProblem;
    public Toggle otherProblem;
    public InputField describeText;
    public InputField contactText;
    public GameObject CommitSucceedBack;

    /// <summary>
    /// Created by field initialisers when the component is instantiated, so these Android Java
    /// lookups happen before Awake; they serve rating, the latency test and its status query.
    /// </summary>
    AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    AndroidJavaObject androidUtils = new AndroidJavaClass("com.zenvarel.milulib.Utils");

    private string describe = string.Empty;
    private string contact = string.Empty;

    /// <summary>
    /// Next Time.time at which Update polls the latency status; starting at 0 makes the first frame
    /// poll at once.
    /// </summary>
    float appTime = 0.0f;
    float timeInterval = 2f;

    void Awake()
    {
        // Find returns null if this path is missing, and the childCount read would then throw.
        Transform scrollViewContent = this.transform.Find("ScrollView/SettingList");
        items = new Graphic[scrollViewContent.childCount];
        for (int i = 0; i < scrollViewContent.childCount; i++)
        {
            items[i] = scrollViewContent.GetChild(i).GetComponent<Graphic>();
        }
    }

    public override void OnOpen()
    {
        versionText.text = Application.version;
        versionDescribeText.text = Application.version;
        accountTitle.text = app.userManager.me.NickName;
        // Maps the login type saved in PlayerPrefs to a display label; a missing key returns an
        // empty string, which, like any unknown type, clears the label.
        string loginType = PlayerPrefs.GetString("loginType");
        if (loginType.Equals("visitor"))
        {
            accountDescribe.text = "游客登录";
        }
        else if (loginType.Equals("QQ"))
        {
            accountDescribe.text = "QQ登录";
        }
        else if (loginType.Equals("wechat"))
        {
            accountDescribe.text = "微信登录";
        }
        else if (loginType.Equals("phone"))
        {
            accountDescribe.text = "手机登录";
        }
        else if (loginType.Equals("mira_huawei"))
        {
            accountDescribe.text = "华为登录";
        }
        else
        {
            accountDescribe.text = string.Empty;
        }

        DisableBounced();
        InitItemList();
        InitAudio();
    }

    public override void OnClose()
    {
    }

    /// <summary>
    /// 点击返回，回到上一界面
    /// </summary>
    public void OnClickReturnBtn()
    {
        app.canvasManager.SwitchToLastSwitchedPanel();
    }

    public void LogOut()
    {
        UmengSender.Send_Click("设置-退出账号");

        // A channel-specific logout through a Java helper runs before the local user state is
        // reset.
        if (app.channelType.Equals("mira_huawei"))
        {
            AndroidJavaObject activity_ = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject thirdLogin = new AndroidJavaClass("com.zenvarel.milulib.ThirdUniteLogin");
            thirdLogin.CallStatic("huaweiLogout", activity_);
        }

        app.userManager.LogOutReset();
    }

    public void Evaluate()
    {
        UmengSender.Send_Click("设置-支持");
        androidUtils.CallStatic("toMark", activity);
    }

    public void ProblemEvaluate()
    {
        UmengSender.Send_Click("设置-反馈");
        problemFeedback.SetActive(true);
    }

    public void ProblemBackButton()
    {
        ResetInputUI();
        problemFeedback.SetActive(false);
    }

    public void OnDescribeEndEdit()
    {
        describe = describeText.text;
    }

    public void OnContactEndEdit()
    {
        contact = contactText.text;
    }

    public void OnToggleValueChagne()
    {
        // Commit is enabled and fully opaque only while at least one problem toggle is on;
        // otherwise it is disabled and faded to 15% alpha.
        if (playProblem.isOn || toneProblem.isOn || breakdownProblem.isOn || videoProblem.isOn || otherProblem.isOn)
        {
            commitButton.GetComponent<Button>().interactable = true;
            commitButton.GetComponent<Image>().color = new Color(1, 1, 1, 1f);
            commitButton.transform.GetChild(0).GetComponent<Text>().color = new Color(1, 1, 1, 1f);
        }
        else
        {
            commitButton.GetComponent<Button>().interactable = false;
            commitButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.15f);
            commitButton.transform.GetChild(0).GetComponent<Text>().color = new Color(1, 1, 1, 0.15f);
        }
    }

    public void CommitButton()
    {
        string issues = string.Empty;

        string playToggle = "弹奏识别不准,";
        string toneToggle = "调音无法识别,";
        string breakdownToggle = "闪退、崩溃,";
        string videoToggle = "视频播放卡顿,";
        string otherToggle = "其他,";

        if (playProblem.isOn)
        {
            issues = string.Format("{0}{1}", issues, playToggle);
        }
        if (toneProblem.isOn)
        {
            issues = string.Format("{0}{1}", issues, toneToggle);
        }
        if (breakdownProblem.isOn)
        {
            issues = string.Format("{0}{1}", issues, breakdownToggle);
        }
        if (videoProblem.isOn)
        {
            issues = string.Format("{0}{1}", issues, videoToggle);
        }
        if (otherProblem.isOn)
        {
            issues = string.Format("{0}{1}", issues, otherToggle);
        }

        // Every selected label ends in a comma, so the last character is dropped; with nothing
        // selected, issues stays empty and is sent as it is.
        if (issues.Length > 2)
        {
            issues = issues.Remove(issues.Length - 1, 1);
        }

        Http_UploadProblem httpUploadProblem = new Http_UploadProblem();
        httpUploadProblem.userId = app.userManager.me.id;
        httpUploadProblem.issues = issues;
        httpUploadProblem.description = describe;
        httpUploadProblem.contact = contact;
        httpUploadProblem.SetRecieveHandle(UploadProblemCallback);
        // The reply is routed to UploadProblemCallback, which is also called straight away below,
        // so the form closes and the success popup appears without waiting for the server.
        app.server.TransferData<Http_UploadProblem, Json_UploadProblem>(httpUploadProblem);

        UploadProblemCallback(null);
    }

    void UploadProblemCallback(Json_UploadProblem data)
    {
        ResetInputUI();
        problemFeedback.SetActive(false);
        CommitSucceedBack.SetActive(true);
        Debug.Log("UploadProblemCallback");
    }

    public void ConfirmSucceedButton()
    {
        CommitSucceedBack.SetActive(false);
        problemFeedback.SetActive(false);
    }

    void ResetInputUI()
    {
        playProblem.isOn = false;
        toneProblem.isOn = false;
        breakdownProblem.isOn = false;
        videoProblem.isOn = false;
        otherProblem.isOn = false;

        describeText.text = string.Empty;
        contactText.text = string.Empty;
    }

    public void About()
    {
        UmengSender.Send_Click("设置-关于我们");
        bouncedGo.SetActive(true);
        aboutGo.SetActive(true);
    }

    public void Exchange()
    {
        bouncedGo.SetActive(true);
        exchangeGo.SetActive(true);
    }

    public void StartExchange()
    {
        faildResultText.text = string.Empty;

        // Surrounding whitespace is trimmed from the code before it is sent; ShowResult handles
        // the reply.
        string input = inputText.text.Trim();

        Debug.Log("****************************** input  =  " + input);

        Http_RedeemOneCoupon httpMakeCoupon = new Http_RedeemOneCoupon();
        httpMakeCoupon.userId = app.userManager.me.id;
        httpMakeCoupon.code = input;
        httpMakeCoupon.SetRecieveHandle(ShowResult);
        ServerInterface.Instance.TransferData<Http_RedeemOneCoupon, Json_RedeemOneCoupon>(httpMakeCoupon);
    }

    private void ShowResult(Json_RedeemOneCoupon data)
    {
        // Any non-empty errMsg shows the invalid-or-expired message and keeps the exchange popup
        // open.
        if (!string.IsNullOrEmpty(data.errMsg))
        {
            this.faildResultText.text = "兑换码输入有误或已失效";
        }
        else
        {
            // Coins gained are the new balance minus the old, parsed from strings: 10 before and
            // 60 after gives 50, which is shown and added to the local user. int.Parse throws on a
            // non-numeric value.
            var diff = int.Parse(data.userAssetsInfo.pickCoin) - int.Parse(data.oldUserAssetsInfo.pickCoin);
            exchangeGo.SetActive(false);
            resultGo.SetActive(true);
            this.successResultText.text = "获得" + diff + "个拨片币";

            app.userManager.me.pickCoin += diff;
        }
    }

    /// <summary>
    /// Hides the backdrop and all three popups; OnOpen also runs this each time the screen opens.
    /// </summary>
    public void DisableBounced()
    {
        bouncedGo.SetActive(false);
        aboutGo.SetActive(false);
        exchangeGo.SetActive(false);
        resultGo.SetActive(false);
    }

    public void StartDetect()
    {
        // Opens the latency test activity; its result is picked up later by the Update poll.
        androidUtils.CallStatic("toLatencyActivity", activity, string.Empty);
    }

    void SetDetectionText()
    {
        // Asks the Java helper whether latency has already been measured.
        bool isDetectionFinish = androidUtils.CallStatic<bool>("isLatencyMeasure", activity);
        if (isDetectionFinish)
        {
            detectionDescribeText.text = "已检测";
        }
        else
        {
            detectionDescribeText.text = "未检测";
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Polls at most once per timeInterval: with an interval of 2, a poll at 10.3 s sets the
        // next one for 12.3 s.
        if (appTime <= Time.time)
        {
            SetDetectionText();
            appTime = Time.time + timeInterval;
        }
    }

    public void MusicToggle(bool isOn)
    {
        UmengSender.Send_Click("设置-音效设置-音乐");
        if (isOn)
        {
            app.audioManager.MusicMute = false;
        }
        else
        {
            app.audioManager.MusicMute = true;
        }
        // Stored as the bool's string form, True or False.
        PlayerPrefs.SetString("MusicToggle", isOn.ToString());
    }

    public void SFXToggle(bool isOn)
    {
        UmengSender.Send_Click("设置-音效设置-音效");
        if (isOn)
        {
            app.audioManager.SFXMute = false;
        }
        else
        {
            app.audioManager.SFXMute = true;
        }
        PlayerPrefs.SetString("SfxToggle", isOn.ToString());
    }

    public void InitAudio()
    {
        musicToggle.onValueChanged.AddListener(MusicToggle);
        sfxToggle.onValueChanged.AddListener(SFXToggle);

        // Setting isOn fires onValueChanged when the value changes, so syncing with the mute state
        // can call MusicToggle and SFXToggle, which log a click and rewrite PlayerPrefs.
        musicToggle.isOn = !app.audioManager.MusicMute;
        sfxToggle.isOn = !app.audioManager.SFXMute;
    }

    public void InitItemList()
    {
        float height = GameObject.FindGameObjectWithTag("Canvas").GetComponent<RectTransform>().rect.height;
        // Sets the list height to the canvas height plus the anchored y offset: a 1080 canvas with
        // y -120 gives 960.
        scrollRectRTF.sizeDelta = new Vector2(scrollRectRTF.sizeDelta.x, height + scrollRectRTF.anchoredPosition.y);

        // Needs at least six SettingList children; entries 4 and 5 are switched on each time the
        // screen opens.
        items[4].gameObject.SetActive(true);
        items[5].gameObject.SetActive(true);
    }
}
