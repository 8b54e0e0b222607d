    /*
     * Animated profile widgets and an in-game survey. ProfileSlider raises a Slider toward a
     * target at a fixed rate, and ProfileTimeCount counts a Text up toward a target, one step per
     * frame; a single Start call begins each of them. Questionnaire moves through its Pre, Ques
     * and Post child stages. Each QuestionnaireButton shows one answer and reports its click to
     * the Questionnaire four levels above it. That Questionnaire records the answer and moves to
     * the next question; after the last one it reports the results and grants coins.
     */
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class ProfileSlider : MonoBehaviour
{
    private Slider slider;

    private bool isStart;
    private float maxValue;
    /// <summary>
    /// Units added to the slider value per second; at 1, filling from 0 to a target of 0.8 takes
    /// about 0.8 seconds.
    /// </summary>
    private float speed = 1f;

    private void Awake()
    {
        slider = this.GetComponent<Slider>();
        slider.value = 0;
    }

    private void Update()
    {
        // Nothing moves until StartMove sets isStart.
        if (isStart)
        {
            if (slider.value < maxValue)
            {
                slider.value += Time.deltaTime * speed;
            }
        }

        // Clamps the last frame's overshoot back to the target and stops; this also snaps the
        // value down if StartMove is given a target below the current value.
        if (slider.value > maxValue)
        {
            slider.value = maxValue;
            isStart = false;
        }
    }

    public void StartMove(float maxValue)
    {
        this.maxValue = maxValue;
        isStart = true;
    }
}



public class ProfileTimeCount : MonoBehaviour
{
    private Text text;

    private bool isStart;
    private int nowValue;
    private int maxValue;
    private float timer = 0;
    private float time = 1;

    private void Awake()
    {
        text = this.GetComponent<Text>();
        text.text = "00";
    }

    private void Update()
    {
        // timer grows by one per Update call rather than by elapsed time, so with time at 1 the
        // count advances once per frame.
        timer++;

        if (timer >= time)
        {
            timer = 0;
        }
        else
        {
            return;
        }

        if (isStart)
        {
            if (maxValue > nowValue)
            {
                nowValue++;
                // Pads to two digits, e.g. 7 shows as "07" and 12 as "12".
                text.text = nowValue < 10 ? "0" + nowValue : nowValue.ToString();
            }
        }

        if (maxValue < nowValue)
        {
            text.text = nowValue < 10 ? "0" + maxValue : maxValue.ToString();
        }
    }

    public void StartCount(int maxValue)
    {
        this.maxValue = maxValue;
        isStart = true;
    }
}




public class Questionnaire : MiraElement
{
    private GameObject pre;
    private GameObject ques;
    private GameObject post;

    private Dictionary<string, string> eventDic;

    public RectTransform mainRect;

    public Questionnaire()
    {
    }

    private string quesEventId = "001";
    private int index;

    private RectTransform rect;

    private string allContentStr;
    private string[] perContentStr;

    private string allAnswerStr;
    private string[] perAnswerStr;

    public Text content;
    public Text progressText;
    public QuestionnaireButton[] buttons;

    private void Awake()
    {
        float time = 0.35f;
        mainRect.localScale = Vector3.zero;
        // Pop-in effect: the panel scales from nothing to full size over 0.35 seconds through
        // DOTween.
        mainRect.DOScale(Vector3.one, time);

        eventDic = new Dictionary<string, string>();

        index = 0;

        // Seven question texts separated by '|'; their count drives the progress text and decides
        // when the survey ends.
        allContentStr = "1.之前有学过吉他吗？|2.是否完全明白游戏的操作？|3.视频有更好地帮助你学习吉他和练习吗？|4.是否会用我们的软件进行辅助每天的吉他练习？|5.觉得我们的游戏难吗？|6.你会推荐我们这款游戏给其他学习吉他的朋友吗？|7.你目前是";
        perContentStr = allContentStr.Split('|');

        // One entry per question, in the same order, with ',' separating the options of one
        // question; the first and last questions have three options and the rest two, so buttons
        // must hold at least three.
        allAnswerStr = "纯 小 白,老 司 机,有 基 础|No,Yes|No,Yes|No,Yes|No,Yes|No,Yes|已 工 作,人家还小,大 学 生|";
        perAnswerStr = allAnswerStr.Split('|');

        // The three stages are found by child name, and only one of them is active at a time.
        pre = TransformHelper.FindChild<Transform>(this.transform, "Pre").gameObject;
        ques = TransformHelper.FindChild<Transform>(this.transform, "Ques").gameObject;
        post = TransformHelper.FindChild<Transform>(this.transform, "Post").gameObject;

        pre.SetActive(true);
        ques.SetActive(false);
        post.SetActive(false);

        rect = this.GetComponent<RectTransform>();
    }

    public void UpdateQuestion()
    {
        // Shows the 1-based position, e.g. index 2 of 7 gives "3/7".
        progressText.text = (index + 1) + "/" + perContentStr.Length;
        content.text = perContentStr[index];

        // Hides every button first, so a two-option question doesn't leave the third button of a
        // three-option question visible.
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActive(false);
        }

        string[] answers = perAnswerStr[index].Split(',');

        for (int i = 0; i < answers.Length; i++)
        {
            buttons[i].gameObject.SetActive(true);
            buttons[i].UpdateButton(index, answers[i]);
        }
    }

    public void FinishOneQuestion(string answerIndex, string v)
    {
        string eventType = "第" + answerIndex + "题";

        // Dictionary.Add throws on a repeated key, so each question number must be reported only
        // once; index advancing after every answer keeps the keys distinct.
        eventDic.Add(eventType, v);

        index++;

        // After the last question the Post stage is shown, the collected answers are sent, a
        // campaign transaction is requested and the coin reward is added to the local user's
        // pickCoin.
        if (index < perContentStr.Length)
        {
            Debug.LogWarning(index + "  " + v);
            UpdateQuestion();
        }
        else
        {
            pre.SetActive(false);
            ques.SetActive(false);
            post.SetActive(true);

            //发送每个问题的答案
            UmengSender.Send_Questionnaire("001", eventDic);

            #region
            Http_AddTransactionByCampaign http_a = new Http_AddTransactionByCampaign();
            http_a.userId = app.userManager.me.id;
            http_a.campaignName = "20180501Survey";
            app.server.TransferData<Http_AddTransactionByCampaign, Json_AddTransactionByCampaign>(http_a);

            app.userManager.me.pickCoin += app.campaignManager._20180501_Survey_pickCoinAmount;
            #endregion
        }
    }

    public void OnStartQuesButton()
    {
        Http_log_reactToQuestionnaire http_l = new Http_log_reactToQuestionnaire();
        http_l.userId = app.userManager.me.id;
        // "true" marks the survey as accepted; OnCancelQuesButton sends "false" instead.
        http_l.target = "true";
        app.server.TransferData<Http_log_reactToQuestionnaire, Json_log_reactToQuestionnaire>(http_l);

        pre.SetActive(false);
        ques.SetActive(true);
        post.SetActive(false);
        
        UpdateQuestion();
    }

    public void OnFinishQuesButton()
    {
        // Both closing paths load the lesson before destroying the survey object.
        app.playgroundManager.LoadLesson();
        Destroy(this.gameObject);
    }

    public void OnCancelQuesButton()
    {
        Http_log_reactToQuestionnaire http_l = new Http_log_reactToQuestionnaire();
        http_l.userId = app.userManager.me.id;
        http_l.target = "false";
        app.server.TransferData<Http_log_reactToQuestionnaire, Json_log_reactToQuestionnaire>(http_l);
        
        app.playgroundManager.LoadLesson();
        Destroy(this.gameObject);
    }
}



public class QuestionnaireButton : Button
{
    private Questionnaire questionnaire;
    private int index;
    private new Text text;

    protected override void Awake()
    {
        // Each button registers its own click handler; the Questionnaire only fills in index and
        // label through UpdateButton.
        this.onClick.AddListener(OnClick);
        // The label must be the first child.
        text = this.transform.GetChild(0).GetComponent<Text>();
        // This lookup works only while the button sits exactly four levels below the Questionnaire
        // in the hierarchy.
        questionnaire = transform.parent.parent.parent.parent.GetComponent<Questionnaire>();
    }

    public void UpdateButton(int index, string text)
    {
        this.index = index;
        this.text.text = text;
    }

    private void OnClick()
    {
        // Sends the 1-based question number and the shown label, so the recorded answer is the
        // option text, not its position.
        questionnaire.FinishOneQuestion((index + 1).ToString(), text.text);
    }
}
