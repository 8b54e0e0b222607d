/*
 * Shows one daily quest card and lets the player claim its reward or swap the quest.
 * DailyQuestPanel creates the card and must call ShowQuest first, since that call supplies the
 * panel reference, the coin widget target and the AudioSource used later. Claiming sends a redeem
 * request, and a non-null reply starts a coroutine that flies a coin image to the panel's coin
 * widget and then stores the new coin total. Swapping sends a replace request whose reply is the
 * whole quest list, which the panel uses to rebuild every card. While the claim button is active,
 * its image keeps pulsing between two sizes.
 */
using UnityEngine;
using UnityEngine.UI;
using Classroom.PanelModule;
using System.Collections;
using System.Globalization;

public class DailyQuest : MiraElement
{
    private Transform unfinishedTf;
    private Transform completeTf;
    private Transform bottomTf;

    private Button receiveButton;
    private RectTransform receiveBtnImageRtf;
    private Transform resultImageRtf;

    private Text upTitleText;
    private Text titleText;
    private Text describeText;
    private Text rewardText;
    private Text resultRewardText;

    private Slider progress;
    private Text currentText;
    private Text targetText;

    private Button refreshButton;

    private RectTransform moveCoinImageRtf;
    private RectTransform unfinished_circleRtf;


    private Image type_0;
    private Image type_1;
    private Image type_2;
    private Image type_3;
    private Image type_4;
    private RectTransform typeImageRtf;
    private RectTransform pickCoinbuttonRTF;
    private AudioSource audioSource;
    [HideInInspector]
    public bool isFinished;
    [HideInInspector]
    public string questId;
    [HideInInspector]
    public bool replaceability;

    private DailyQuestPanel dailyQuestPanel;

    /// <summary>
    /// Pulse settings: the Lerp factor per second and the two square sizes the claim image swings
    /// between; moveSpeedForEffect below is coin flight progress per second.
    /// </summary>
    private float zoomSpeed = 5f;
    private float moveSpeedForEffect = 2f;
    private bool isMinToMax;
    private Vector2 minSize = new Vector2(100, 100);
    private Vector2 maxSize = new Vector2(200, 200);

    /// <summary>
    /// Caches child references by name, so the prefab hierarchy must hold each named child.
    /// </summary>
    void Awake()
    {
        unfinishedTf = transform.Find("unfinished");
        completeTf = transform.Find("complete");
        bottomTf = transform.Find("bottom");

        moveCoinImageRtf = completeTf.FindChild<RectTransform>("MoveCoinImage");

        receiveButton = completeTf.FindChild<Button>("ReceiveButton");
        receiveBtnImageRtf = receiveButton.transform.FindChild<RectTransform>("Image");

        resultImageRtf = completeTf.FindChild<RectTransform>("ResultImage");
        titleText = unfinishedTf.FindChild<RectTransform>("TitleText").GetComponent<Text>();
        describeText = unfinishedTf.FindChild<RectTransform>("DescirbeText").GetComponent<Text>();
        rewardText = unfinishedTf.FindChild<RectTransform>("RewardText").GetComponent<Text>();

        upTitleText = completeTf.FindChild<RectTransform>("UpTitleText").GetComponent<Text>();
        resultRewardText = completeTf.FindChild<RectTransform>("RewardText").GetComponent<Text>();

        progress = bottomTf.FindChild<Slider>("Progress");
        currentText = progress.transform.FindChild<RectTransform>("current").GetComponent<Text>();
        targetText = progress.transform.FindChild<RectTransform>("target").GetComponent<Text>();

        refreshButton = bottomTf.FindChild<Button>("RefreshButton");

        unfinished_circleRtf = transform.FindChild<RectTransform>("unfinished_circle");
        typeImageRtf = bottomTf.FindChild<RectTransform>("TypeImage");

        type_0 = unfinished_circleRtf.GetChild(0).GetComponent<Image>();
        type_1 = completeTf.FindChild<Transform>("Image_0")
            .GetChild(0).GetComponent<Image>();
        type_2 = completeTf.FindChild<Transform>("Image_1").
            GetChild(0).GetComponent<Image>();
        type_3 = completeTf.FindChild<Transform>("Image_2").
            GetChild(0).GetComponent<Image>();
        type_4 = typeImageRtf.GetChild(0).GetComponent<Image>();
    }

    /// <summary>
    /// Every value arrives as a string. Progress is parsed with the invariant culture, and
    /// bool.Parse accepts only "true" or "false" in any letter case; anything else throws.
    /// </summary>
    public void ShowQuest(string id, string title, string describe, string reward,
        string currentProgress, string targetProgress, string replaceability, DailyQuestPanel dailyQuestPanel, Sprite typeSprite)
    {
        audioSource = this.GetComponent<AudioSource>();
        questId = id;
        upTitleText.text = titleText.text = title;
        describeText.text = describe;
        rewardText.text = "+" + reward;
        currentText.text = currentProgress;
        targetText.text = targetProgress;
        this.replaceability = bool.Parse(replaceability);
        this.dailyQuestPanel = dailyQuestPanel;
        pickCoinbuttonRTF = dailyQuestPanel.pickCoinbuttonRTF;
        // Progress is the ratio of the two counts: "3" and "5" give 0.6 and an unfinished card,
        // while "5" and "5" give 1 and a finished one.
        progress.value = float.Parse(currentProgress, CultureInfo.InvariantCulture)/ float.Parse(targetProgress, CultureInfo.InvariantCulture);
        if(progress.value >= 1)
        {
            isFinished = true;
            // An overshooting count is shown as the target, so 7 of 5 reads 5.
            currentText.text = targetProgress;
        }
        else
        {
            isFinished = false;
        }

        // Refresh is offered only for replaceable quests, and the finished branch below hides it
        // again.
        refreshButton.gameObject.SetActive(this.replaceability);

        if (isFinished)
        {
            unfinished_circleRtf.gameObject.SetActive(false);
            unfinishedTf.gameObject.SetActive(false);
            completeTf.gameObject.SetActive(true);
            receiveButton.gameObject.SetActive(true);
            upTitleText.gameObject.SetActive(true);
            refreshButton.gameObject.SetActive(false);
        }

        // The category icon takes the refresh button's place. Because activeInHierarchy also
        // reflects the parents, the icon also shows when a parent of the button is inactive.
        typeImageRtf.gameObject.SetActive(!refreshButton.gameObject.activeInHierarchy);

        type_0.sprite = typeSprite;
        type_1.sprite = typeSprite;
        type_2.sprite = typeSprite;
        type_3.sprite = typeSprite;
        type_4.sprite = typeSprite;
        type_0.SetNativeSize();
        type_1.SetNativeSize();
        type_2.SetNativeSize();
        type_3.SetNativeSize();
        type_4.SetNativeSize();
    }

    private void Update()
    {
        if (receiveButton.gameObject.activeInHierarchy)
        {
            ZoomEffect();
        }
    }

    /// <summary>
    /// Each frame closes zoomSpeed * deltaTime of the gap to the current goal, about 0.083 of it at
    /// 60 fps, so the size eases in. Within 1 unit of the goal the direction flips, which gives a
    /// continuous grow and shrink.
    /// </summary>
    private void ZoomEffect()
    {
        if (isMinToMax)
        {
            receiveBtnImageRtf.sizeDelta = Vector2.Lerp(receiveBtnImageRtf.sizeDelta, maxSize, zoomSpeed * Time.deltaTime);
            if (Vector2.Distance(receiveBtnImageRtf.sizeDelta, maxSize) < 1)
            {
                isMinToMax = false;
            }
        }
        else
        {
            receiveBtnImageRtf.sizeDelta = Vector2.Lerp(receiveBtnImageRtf.sizeDelta, minSize, zoomSpeed * Time.deltaTime);
            if (Vector2.Distance(receiveBtnImageRtf.sizeDelta, minSize) < 1)
            {
                isMinToMax = transform;
            }
        }
    }

    /// <summary>
    /// Refresh is hidden before the request goes out, so it stays hidden while the claim is
    /// pending.
    /// </summary>
    public void OnClickReceive()
    {
        refreshButton.gameObject.SetActive(false);
        Http_redeemOneDailyQuestAssign http = new Http_redeemOneDailyQuestAssign();
        http.userId = app.userManager.me.id;
        http.dailyQuestAssignId = questId;
        http.SetRecieveHandle(OnReceiveReward);
        ServerInterface.Instance.TransferData<Http_redeemOneDailyQuestAssign, Json_redeemOneDailyQuestAssign>(http);
    }

    /// <summary>
    /// On a null reply the card keeps its claim button visible and its refresh button hidden.
    /// </summary>
    private void OnReceiveReward(Json_redeemOneDailyQuestAssign data)
    {
        if(data!=null)
        {
            StartCoroutine("RefreshCoinProcess", data);
        }
    }

    /// <summary>
    /// The coin reaches the widget before the server's coin total is written.
    /// </summary>
    private IEnumerator RefreshCoinProcess(Json_redeemOneDailyQuestAssign data)
    {
        receiveButton.gameObject.SetActive(false);
        resultImageRtf.gameObject.SetActive(true);
        moveCoinImageRtf.gameObject.SetActive(true);

        yield return null;
        RectTransform targetRTF = pickCoinbuttonRTF;

        Vector2 p1 = moveCoinImageRtf.anchoredPosition;
        // The widget's world position is converted into this card's local space to become the
        // flight end point.
        Vector2 p3 = GetComponent<RectTransform>().InverseTransformPoint(targetRTF.position);
        // The control point takes the start's x and the end's y, so the path bends like a rounded
        // corner.
        Vector2 p2 = new Vector2(p1.x, p3.y);
        float time = 0;
        // The end size is a square of the widget's height: a widget 60 high ends the coin at 60 by
        // 60.
        Vector2 targetSize = new Vector2(targetRTF.sizeDelta.y, targetRTF.sizeDelta.y);
        Vector2 originSize = moveCoinImageRtf.sizeDelta;
        audioSource.Play();
        yield return null;
        while (Vector2.Distance(moveCoinImageRtf.anchoredPosition, p3) > 0.01f)
        {
            // The nested Lerps evaluate a quadratic Bezier curve. Time grows by deltaTime * 2, so
            // the flight lasts about half a second.
            Vector2 pos = Vector2.Lerp(
                           Vector2.Lerp(p1, p2, time),
                           Vector2.Lerp(p2, p3, time),
                           time);
            moveCoinImageRtf.anchoredPosition = pos;
            moveCoinImageRtf.sizeDelta = Vector2.Lerp(originSize, targetSize, time);
            time += Time.deltaTime * moveSpeedForEffect;
            // Clamping to 1 lands the last frame exactly on p3, which is what lets the distance
            // check end the loop.
            if (time > 1)
            {
                time = 1;
            }
            yield return null;
        }

        moveCoinImageRtf.gameObject.SetActive(false);
        // int.Parse throws if the reply's coin value is not a whole number, and the result text is
        // then never set.
        app.userManager.me.pickCoin = int.Parse(data.userAssetsInfo.pickCoin);
        yield return null;
        resultImageRtf.transform.GetChild(0).gameObject.SetActive(true);
        resultRewardText.text = rewardText.text;
    }

    public void OnClickRefresh()
    {
        RefreshQuest(questId);
    }

    /// <summary>
    /// The reply type is the full quest list, not a single replacement quest.
    /// </summary>
    public void RefreshQuest(string questId)
    {
        Http_replaceOneDailyQuest http = new Http_replaceOneDailyQuest();
        http.userId = app.userManager.me.id;
        http.dailyQuestAssignId = questId;
        http.instrumentName = GlobalData.CurrInstrument.ToString();
        http.SetRecieveHandle(OnRefreshQuest);
        ServerInterface.Instance.TransferData<Http_replaceOneDailyQuest, Json_listCurrentDailyQuestsByUserId>(http);
    }

    /// <summary>
    /// The panel destroys and recreates every card, this one included.
    /// </summary>
    private void OnRefreshQuest(Json_listCurrentDailyQuestsByUserId data)
    {
        if(data != null)
        {
            dailyQuestPanel.OnGetDailyQuests(data);
        }
    }
}
