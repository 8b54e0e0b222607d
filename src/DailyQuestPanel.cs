/*
 * Shows the player's unfinished daily quests as a horizontal row of cards. Opening the panel logs
 * the visit and requests the current list. That reply, or a later replace reply forwarded by a
 * card, goes to OnGetDailyQuests, which destroys the existing cards and builds one DailyQuest per
 * incomplete entry. The panel stays transparent until the first reply arrives. It also owns the
 * coin widget that the cards animate toward.
 */
using UnityEngine;
using Classroom.PanelModule;

public class DailyQuestPanel : Panel
{
    private RectTransform showViewRTF;
    private RectTransform dailyQuestParentRTF;
    private GameObject noQuestGO;
    [HideInInspector]
    public RectTransform pickCoinbuttonRTF;
    public Sprite[] typeSprites;

    private CanvasGroup canvasGroup;
    private DailyQuest[] dailyQuests;

    /// <summary>
    /// The coin widget is created here so that pickCoinbuttonRTF is set before any card reads it in
    /// ShowQuest.
    /// </summary>
    private void Awake()
    {
        showViewRTF = TransformHelper.FindChild<RectTransform>(transform, "ShowView");
        dailyQuestParentRTF = TransformHelper.FindChild<RectTransform>(showViewRTF, "QuestList");
        noQuestGO = showViewRTF.Find("NoQuest").gameObject;
        GameObject pickCoin = Instantiate(MiraResLoader.LoadOneObject_Base("Prefabs/UI/Widget/PickCoinWidget") as GameObject, transform);
        pickCoin.name = "PickCoinWidget";
        pickCoinbuttonRTF = pickCoin.GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
    }

    /// <summary>
    /// The click event is sent only when the top panel is present in the canvas manager; the log
    /// and list requests always go out.
    /// </summary>
    public override void OnOpen()
    {
        if (app.canvasManager.Contains(MiraPanel.TopPanel))
        {

            UmengSender.Send_Click("首页-任务-打开");
        }
        Http_log_enterDailyQuestPage http = new Http_log_enterDailyQuestPage();
        http.userId = app.userManager.me.id;
        ServerInterface.Instance.TransferData<Http_log_enterDailyQuestPage, Json_log_enterDailyQuestPage>(http);
        GetDailyQuests();
    }

    private void GetDailyQuests()
    {
        Http_listCurrentDailyQuestsByUserId http = new Http_listCurrentDailyQuestsByUserId();
        http.userId = app.userManager.me.id;
        // Asks for the existing quests without having new ones assigned.
        http.shouldAssignNewDailyQuest = "false";
        http.instrumentName = GlobalData.CurrInstrument.ToString();
        http.SetRecieveHandle(OnGetDailyQuests);
        ServerInterface.Instance.TransferData<Http_listCurrentDailyQuestsByUserId, Json_listCurrentDailyQuestsByUserId>(http);
    }

    public void OnGetDailyQuests(Json_listCurrentDailyQuestsByUserId data)
    {
        // A destroyed Unity object compares equal to null, so a reply arriving after the panel is
        // gone is ignored.
        if (this == null)
            return;
        canvasGroup.alpha = 1;
        // This path returns before the old cards are destroyed.
        if (data == null|| data.currentDailyQuests == null || data.currentDailyQuests.Length <= 0)
        {
            noQuestGO.SetActive(true);
            return;
        }
        noQuestGO.SetActive(false);
        if (dailyQuests != null)
        {
            for (int i = 0; i < dailyQuests.Length; i++)
            {
                Destroy(dailyQuests[i].gameObject);
            }
            dailyQuests = null;
        }

        int dailyQuestLength = 0;

        if(data.currentDailyQuests.Length > 0)
        {
            for (int i = 0; i < data.currentDailyQuests.Length; i++)
            {
                // Only entries whose completed field trims to exactly "false" count as open; any
                // other value, including "False", is treated as done.
                if (data.currentDailyQuests[i].completed.Trim().Equals("false"))
                {
                    dailyQuestLength++;
                }
            }

            if (dailyQuestLength == 0)
            {
                noQuestGO.SetActive(true);
                return;
            }

            // The content width grows 480 per extra card: 3 cards give 820 + 960 = 1780.
            float targetWidth = 820 + 480 * (dailyQuestLength - 1);
            showViewRTF.sizeDelta = new Vector2(targetWidth, showViewRTF.rect.height);
            dailyQuests = new DailyQuest[dailyQuestLength];      

            int num = 0;
            // An even count shifts the row 290 to the right. For 3 cards n/2 is 1, so x is -572, 8
            // and 588; for 2 cards x is -282 and 298.
            int alpha = dailyQuestLength % 2;
            float method3Width = 0;
            if(alpha == 0)
            {
                method3Width = 290;
            }

            GameObject dq = MiraResLoader.LoadOneObject_Base("Prefabs/UI/DailyQuest/DailyQuest") as GameObject;
            for (int i = 0; i < data.currentDailyQuests.Length; i++)
            {
                if (data.currentDailyQuests[i].completed.Trim().Equals("false"))
                {
                    dailyQuests[num] = GameObject.Instantiate(dq, Vector2.zero, Quaternion.identity, dailyQuestParentRTF)
                                        .GetComponent<DailyQuest>();
                    Json_currentDailyQuest d = data.currentDailyQuests[i];

                    // typeSprites needs at least four entries, since GetSpriteIndex returns
                    // indices up to 3.
                    int index = GetSpriteIndex(d.dailyQuest.dailyQuestCategory);

                    dailyQuests[num].ShowQuest(d._id, d.dailyQuest.title, d.dailyQuest.description, d.dailyQuest.rewardAmount,
                       d.currentProgress, d.targetProgress, d.replaceability, this, typeSprites[index]);
                    RectTransform dqRtf = dailyQuests[num].GetComponent<RectTransform>();
                    dqRtf.anchoredPosition = new Vector2(method3Width + 8 + (num - dailyQuestLength / 2) * 580, 0);
                    num++;
                }
            }
        }
    }

    /// <summary>
    /// Unknown names fall back to 0, the same as activeTimePerDay; a null name throws on Trim.
    /// </summary>
    private int GetSpriteIndex(string type)
    {
        int spriteIndex;

        switch (type.Trim())
        {
            case "activeTimePerDay":
                spriteIndex = 0;
                break;
            case "musicCellIncrementPerDay":
                spriteIndex = 1;
                break;
            case "initOneShareActivity":
                spriteIndex = 2;
                break;
            case "finishPracticesWithRequirement":
                spriteIndex = 3;
                break;
            default:
                spriteIndex = 0;
                break;
        }

        return spriteIndex;
    }

    public override void OnClose()
    {
    }
}
