/*
 * Shows a bullet-comment box on the score screen, tinted by pass or fail, and posts its text to
 * the server. The owner calls SetStatus to set the pass colours and which one of three send-state
 * objects is shown. The submit button runs PostLastWord, which switches to Sending and sends an
 * Http_createOneLastWord whose reply arrives in OnPostLastWord. A rejected reply runs a
 * three-second countdown that falls back to BeforeSend. Every edit passes through WordsLimit,
 * which trims the input to a weighted ten-character budget and updates the count text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Text;
using System.Globalization;
/// <summary>
/// 写分数UI脚本
/// </summary>
public class MessageBoard_ScorePanel : MiraElement
{
    [SerializeField]
    private GameObject beforeSendGo;    //发送前GO
    [SerializeField]
    private GameObject afterSendGo;    //发送后GO
    [SerializeField]
    private GameObject sendingGo;   //正在发送GO;
    [SerializeField]
    private Image leftImage;    //左图
    [SerializeField]
    private Image rightImage;    //右图
    [SerializeField]
    private Text inputShowText;   //输入展示文本
    [SerializeField]
    private Text inputPlaceholderText;   //输入占位文本
    [SerializeField]
    private InputField inputField;  //输入框
    [SerializeField]
    private Button summitButton;    //提交按钮
    [SerializeField]
    private Text WordCountText;    //字数统计文本
    [SerializeField]
    private Text afterText;       //发送后文本

    [SerializeField]
    private Sprite passSprite;  //通过精灵
    [SerializeField]
    private Sprite unpassSprite;    //未通过精灵
    /// <summary>
    /// Channels are written as 0–255 values over 255 because Color takes 0–1 floats; SetPassStatus
    /// applies this to both images and all the texts.
    /// </summary>
    private Color passColor = new Color(243.0f / 255, 198.0f / 255, 65.0f / 255);   //通过颜色
    private Color unpassColor = Color.white;    //未通过颜色
    private Image summitImage;  //提交按钮上Image的组件
    public Sprite fakeWriteSprite;  //另外两张按钮的样子
    public Sprite fakeSendSprite;

    /// <summary>
    /// Byte length of a ten-character sample under Encoding.Default; WordsLimit treats it as the
    /// whole budget and a tenth of it as one character. Under a UTF-8 default each of these
    /// characters is 3 bytes, giving 30.
    /// </summary>
    private int bytesLimit = Encoding.Default.GetBytes("这是十个汉字长度限制").Length;   //限制的字节数
    private bool isPass;    //是不是PASS了
    /// <summary>
    /// The rejection countdown overwrites afterText, so the scene's text is kept here for an
    /// approved reply to restore.
    /// </summary>
    private string afterSendText;   //发送后文本的初始内容

    void Awake()
    {
        summitImage = summitButton.GetComponent<Image>();   //一开始赋值
        afterSendText = afterText.text;
        //初始状态
        beforeSendGo.SetActive(false);
        afterSendGo.SetActive(false);
        //订阅事件
        inputField.onEndEdit.AddListener(OnEndEdit);
        inputField.onValueChanged.AddListener(OnValueChanged);
        summitButton.onClick.AddListener(PostLastWord);
    }
    /// <summary>
    /// 设置状态 1,是否PASS 2,目前的发送状态
    /// </summary>
    /// <param name="isPass"></param>
    /// <param name="status"></param>
    public void SetStatus(bool isPass, LastWordSendStatus status)
    {
        // The pass flag is stored first; PostLastWord later reads isPass to choose the success or
        // fail type.
        SetPassStatus(isPass);
        SetSendStatus(status);
    }
    /// <summary>
    /// 设置是否通过 文字和颜色
    /// </summary>
    /// <param name="isPass"></param>
    private void SetPassStatus(bool isPass)
    {
        this.isPass = isPass;
        if (isPass)
        {
            //如果Pass
            leftImage.color = passColor;
            leftImage.sprite = passSprite;
            rightImage.color = passColor;
            inputShowText.color = passColor;
            inputPlaceholderText.text = "胜利者的你发条弹幕吧";
            inputPlaceholderText.color = passColor;
            WordCountText.color = passColor;
            afterText.color = passColor;
        }
        else
        {
            //如果没通过
            leftImage.color = unpassColor;
            leftImage.sprite = unpassSprite;
            rightImage.color = unpassColor;
            inputShowText.color = unpassColor;
            inputPlaceholderText.text = "摔倒的地儿发条弹幕吧";
            inputPlaceholderText.color = unpassColor;
            WordCountText.color = unpassColor;
            afterText.color = unpassColor;
        }
    }
    /// <summary>
    /// 设置发送状态
    /// </summary>
    /// <param name="status"></param>
    private void SetSendStatus(LastWordSendStatus status)
    {
        // A known status leaves exactly one of the three objects active; any other value changes
        // nothing.
        switch (status)
        {
            case LastWordSendStatus.BeforeSend:
                beforeSendGo.SetActive(true);
                sendingGo.SetActive(false);
                afterSendGo.SetActive(false);
                break;
            case LastWordSendStatus.Sending:
                beforeSendGo.SetActive(false);
                sendingGo.SetActive(true);
                afterSendGo.SetActive(false);
                break;
            case LastWordSendStatus.AfterSend:
                beforeSendGo.SetActive(false);
                sendingGo.SetActive(false);
                afterSendGo.SetActive(true);
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// 发送线上弹幕
    /// </summary>
    private void PostLastWord()
    {
        string str = inputField.text;    //弹幕的内容
        // Empty input returns before any state change, so submitting an empty box does nothing.
        if (string.IsNullOrEmpty(str))    //如果是空的就直接return
        {
            return;
        }
        // Sending is shown before the request goes out and stays until OnPostLastWord replaces it.
        SetSendStatus(LastWordSendStatus.Sending);  //设置发送状态
        // Both casts are used without a null check, so this assumes the current lesson is a
        // MiraPractice with a PracticeState.
        MiraPractice lessonData = app.playgroundManager.GetLessonData() as MiraPractice;    //课程数据
        PracticeState practiceState = app.playgroundManager.GetLessonState() as PracticeState;
        Http_createOneLastWord msg = new Http_createOneLastWord();
        msg.userId = app.userManager.me.id;
        msg.practiceId = lessonData.id;
        // Invariant culture keeps the progress text the same whatever the device locale, for
        // example with a comma decimal separator.
        msg.practiceProgress = practiceState.progress.ToString(CultureInfo.InvariantCulture);
        msg.lastWordType = isPass ? "success" : "fail";
        msg.payload = str;
        msg.SetRecieveHandle(OnPostLastWord);
        app.server.TransferData<Http_createOneLastWord, Json_createOneLastWord>(msg);
    }
    /// <summary>
    /// 提交之后服务器返回后响应
    /// </summary>
    /// <param name="data"></param>
    private void OnPostLastWord(Json_createOneLastWord data)
    {
        // Only the exact string true counts as approved; any other value, null included, starts
        // the countdown. AfterSend is shown in both cases, so a rejection shows its countdown
        // inside the after-send view.
        if (data.approved != "true")
        {
            //如果是违规的文字
            StartCoroutine("NotPassApprovalDuration");
        }
        else
        {
            afterText.text = afterSendText;
        }
        SetSendStatus(LastWordSendStatus.AfterSend);    //设置发送状态
    }
    /// <summary>
    /// 审核未通过时的倒计时
    /// </summary>
    IEnumerator NotPassApprovalDuration()
    {

        // Started by its name as a string, so renaming this method breaks that call without a
        // compile error. It counts 3, 2, 1 over three seconds, then reopens BeforeSend so the
        // player can post again.
        afterText.text = "抱歉，审核未通过（3）";
        yield return new WaitForSeconds(1);
        afterText.text = "抱歉，审核未通过（2）";
        yield return new WaitForSeconds(1);
        afterText.text = "抱歉，审核未通过（1）";
        yield return new WaitForSeconds(1);
        SetSendStatus(LastWordSendStatus.BeforeSend);    //设置发送状态
    }
    /// <summary>
    /// 限制输入文字
    /// </summary>
    /// <param name="str"></param>
    private void WordsLimit(string str)
    {
        //计算每个字的字节值
        int perWordByte = bytesLimit / 10;
        //计算emoji的字节值
        int emojiByte = Mathf.Max(1, Encoding.Default.GetBytes("弹").Length - 1);
        //计算emoji的数量
        int emojiNumber = (Encoding.Default.GetBytes(str).Length - str.Length) / emojiByte;
        //计数器 -- 记录每一条弹幕所用的字节数
        int bytesCounter = Mathf.CeilToInt(((str.Length - emojiNumber) * bytesLimit / 20f)) + emojiNumber * (emojiByte + 1);

        //当字节数超出最大值时执行while循环，逐步剪短字符串，直到长度正确
        while (bytesCounter > bytesLimit)
        {
            // Drops one trailing character per pass and recounts, ending at the longest prefix
            // that fits. Extra bytes beyond one per character, divided by emojiByte, give
            // emojiNumber; each costs emojiByte+1, and every other character costs bytesLimit/20.
            // Under UTF-8 (limit 30, emojiByte 2), 21 Latin letters cost ceil(31.5)=32 > 30, so
            // one is dropped and 20 cost 30; four CJK characters give (12−4)/2 = 4 and cost 4×3 =
            // 12.
            str = str.Substring(0, str.Length - 1);
            //重新计算emoji数量
            emojiNumber = (Encoding.Default.GetBytes(str).Length - str.Length) / emojiByte;
            //重新计算弹幕长度
            bytesCounter = Mathf.CeilToInt(((str.Length - emojiNumber) * bytesLimit / 20f)) + emojiNumber * (emojiByte + 1);
        }
        inputField.text = str;
        // Integer division floors the shown count: under UTF-8, 5 Latin letters cost ceil(7.5) =
        // 8, and 8/3 shows 2/10.
        WordCountText.text = bytesCounter / perWordByte + "/10";
    }
    /// <summary>
    /// 当结束编辑时
    /// </summary>
    /// <param name="str"></param>
    void OnEndEdit(string str)
    {
        WordsLimit(str);
    }
    /// <summary>
    /// 当编辑发送变化时
    /// </summary>
    /// <param name="str"></param>
    void OnValueChanged(string str)
    {
        WordsLimit(str);
        // The sprite follows the text as typed, not the trimmed text; empty shows the write look,
        // anything else the send look.
        if (string.IsNullOrEmpty(str))  //设置另外两张按钮的样子
        {
            summitImage.sprite = fakeWriteSprite;
        }
        else
        {
            summitImage.sprite = fakeSendSprite;
        }

    }
}
