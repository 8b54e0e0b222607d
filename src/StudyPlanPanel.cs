/*
 * Panel that lists a study plan's days. OnOpen subscribes to userManager.OnLoadPlan, lays out the
 * view for the purchase state, and either asks userManager to reload a stale plan or builds at
 * once; OnClose drops the subscription. Init builds one StudyPlanDayItem per plan day, writes the
 * current day's lesson summary and initialises the entry button, which reads the plan back through
 * this panel.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class StudyPlanPanel : Panel {
    public StudyPlanEntryItem entryItem;

    [SerializeField] private Text lessonNamesText;
    [SerializeField] private Transform itemsParent;
    [SerializeField] private Button backButton;
    [SerializeField] private Button bigBagButton;
    [Header("购买前和购买后的不同显示")] [SerializeField] private RectTransform yellowBg;

    [SerializeField] private float yellowBgHeightBeforePurchase;
    [SerializeField] private float yellowBgHeightAfterPurchase;
    [SerializeField] private RectTransform boardRtf;
    [SerializeField] private GameObject purchaseAdviceRtf;
    [SerializeField] private Vector2 boardAnchorPosBeforePurchase;
    [SerializeField] private Vector2 boardAnchorPosAfterPurchase;


    /// <summary>
    /// Day items from the last Init, destroyed before the next build.
    /// </summary>
    [HideInInspector] public List<StudyPlanDayItem> planLessonItemList;
    [HideInInspector] public MiraStudyPlan plan;

    public override void OnOpen() {
        if (app.canvasManager.Contains(MiraPanel.TopPanel)) {
            UmengSender.Send_Click("首页-今日课程-打开");
        }

        // Subscribed before LoadPlan so the handler is in place for a reload requested there.
        // OnClose must remove it, or a closed panel would still rebuild when a plan loads.
        app.userManager.OnLoadPlan += OnLoadPlan;
        Http_LogEvent.LogEventToServer("enterStudyPlanPanel");
        SetViewByWhetherPurchased();
        LoadPlan();
    }

    public override void OnClose() {
        app.userManager.OnLoadPlan -= OnLoadPlan;
    }

    private void SetViewByWhetherPurchased() {
        // Only yellowBg's height changes; its width is kept. The purchase advice is hidden once
        // the product has been bought.
        if (app.userManager.me.isStudyPlanProductPurchased) {
            yellowBg.sizeDelta = new Vector2(yellowBg.sizeDelta.x, yellowBgHeightAfterPurchase);
            boardRtf.anchoredPosition = this.boardAnchorPosAfterPurchase;
            purchaseAdviceRtf.SetActive(false);
        }
        else {
            yellowBg.sizeDelta = new Vector2(yellowBg.sizeDelta.x, yellowBgHeightBeforePurchase);
            boardRtf.anchoredPosition = this.boardAnchorPosBeforePurchase;
            purchaseAdviceRtf.SetActive(true);
        }
    }

    private void LoadPlan() {
        plan = app.userManager.plan;

        // A stale plan is reloaded and Init waits for OnLoadPlan; otherwise the cached plan is
        // shown at once.
        if (plan.needRefresh) {
            app.userManager.LoadPlan();
        }
        else {
            Init();
        }
    }

    private void OnLoadPlan(Json_ListOneStudyPlanbyNameAndUserId data) {
        // Writes into the same plan object that the entry item later reads through panel.plan.
        plan.SetData(data);
        Init();
    }

    /// <summary>
    /// Adds button listeners and day items, replacing those added by an earlier call.
    /// </summary>
    private void Init() {
        this.backButton.onClick.RemoveListener(this.PopMe);
        this.bigBagButton.onClick.RemoveListener(OnBigBagClick);
        this.backButton.onClick.AddListener(this.PopMe);
        this.bigBagButton.onClick.AddListener(OnBigBagClick);
        if (planLessonItemList != null) {
            foreach (StudyPlanDayItem oldItem in planLessonItemList) {
                if (oldItem != null) Destroy(oldItem.gameObject);
            }
        }
        planLessonItemList = new List<StudyPlanDayItem>();

        for (int i = 0; i < plan.planDaysList.Count; i++) {
            // The prefab is fetched through LoadOneObject_Base on each pass, once per day.
            GameObject studyPlanLesson = MiraResLoader.LoadOneObject_Base("Prefabs/UI/StudyPlan/StudyPlanDayItem") as GameObject;
            GameObject studyPlanDayItem = Instantiate(studyPlanLesson, itemsParent);

            StudyPlanDayItem itemScript = studyPlanDayItem.GetComponent<StudyPlanDayItem>();
            MiraPlanDay planDay = plan.planDaysList[i];

            // Reference comparison: only the day object that is plan.targetPlanDay gets the target
            // marker.
            bool isTargetDay = planDay == plan.targetPlanDay;
            itemScript.Init(this, planDay, isTargetDay);
            planLessonItemList.Add(itemScript);
        }

        UpdateLessonsNameText(plan.currentPlanDay);
        entryItem.Init(this);
    }

    private void UpdateLessonsNameText(MiraPlanDay planDay) {
        StringBuilder builder = new StringBuilder();

        List<MiraPlanLesson> lesson = planDay.lessons;
        for (int i = 0; i < lesson.Count; i++) {
            // The type is compared case-insensitively: video gives "视频", practice gives "歌" and
            // game gives "听音". Other types get no prefix but still show their bracketed name, so
            // two lessons read "视频[A], 歌[B]", and a day with no lessons gives empty text.
            if (lesson[i].type.ToLower().Equals("video")) {
                builder.Append("视频");
            }
            else if (lesson[i].type.ToLower().Equals("practice")) {
                builder.Append("歌");
            }
            else if (lesson[i].type.ToLower().Equals("game")) {
                builder.Append("听音");
            }

            builder.Append("[" + lesson[i].chineseName + "]");

            if (i < lesson.Count - 1) {
                builder.Append(", ");
            }
        }

        lessonNamesText.text = builder.ToString();
    }

    private void OnBigBagClick() {
        // Closes this panel before the gift bag panel is pushed.
        PopMe();
        app.canvasManager.PushPanel(MiraPanel.GiftBagPanel);
    }
}
