/*
 * One lesson entry in a list. UpdateView fills name, play count, difficulty sprite, price and
 * stars from practice and state. A lesson is playable when it is unpaid or already purchased, and
 * the button then loads it. Otherwise a zero price buys the lesson at once and any other price
 * first asks for confirmation. PurchasePractice checks the coin balance, subscribes
 * OnPurchasePractice to the success event and requests the purchase. The handler unsubscribes
 * itself, so each subscription handles one success event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ConstData;

public class PlayIslandLessonItem : MiraElement
{
    [HideInInspector]
    public MiraPractice practice;

    [HideInInspector]
    public PracticeState state;

    public Sprite[] hardnessSprite;

    public Button itemButton;

    public Text lessonNameText;

    public Text practiceTimesText;

    public Text pickCoinRequirementText;

    public HorizontalLayoutGroup horizontalLayout;

    public StarController starController;

    public GameObject pickCoinTextGo;

    public GameObject freeTextGo;

    private void Start()
    {
        itemButton.onClick.AddListener(() =>
        {
            // Stored on every click, before either branch runs.
            app.playgroundManager.GetCourseState().latestLessonIdx = practice.order;
            if (!state.isPaid || state.isPurchased)
            {
                app.playgroundManager.LoadLesson();
            }
            else
            {
                if (practice.pickCoinRequirement == 0)//免费课程
                    PurchasePractice();
                else
                    OpenHint();
            }

        });
    }

    public void UpdateView()
    {
        // hardness is used directly as an index; larger values keep the previous sprite and log a
        // warning.
        if (practice.hardness < hardnessSprite.Length)
        {
            itemButton.image.sprite = hardnessSprite[practice.hardness];
        }
        else
        {
            Debug.LogWarning("缺少曲风岛难度图片资源");
        }

        lessonNameText.text = practice.chineseName;
        practiceTimesText.text = state.practiceTimes.ToString();

        pickCoinRequirementText.text = practice.pickCoinRequirement.ToString();

        // True for playable lessons: the price is hidden and the stars are shown.
        bool binder = !state.isPaid || state.isPurchased;

        pickCoinRequirementText.transform.parent.gameObject.SetActive(!binder);
        bool isFree = practice.pickCoinRequirement == 0;
        pickCoinTextGo.SetActive(!isFree);
        freeTextGo.SetActive(isFree);

        starController.gameObject.SetActive(binder);
        if (binder)
            starController.SetViewImmediate(MiraTools.ScoreToStarLevel(state.highestScore));


        // Toggles between an integer and that integer plus 0.1 (10 becomes 10.1, then 10 again),
        // so the value always changes; a changed value marks the layout for rebuild, and the same
        // value would not.
        horizontalLayout.spacing =
            horizontalLayout.spacing == Mathf.FloorToInt(horizontalLayout.spacing) ?
            horizontalLayout.spacing + 0.1f : Mathf.FloorToInt(horizontalLayout.spacing);
    }

    public void PlayStarAnim()
    {
        if (state.isEnabled)
        {
            // Only enabled lessons animate, up to the level derived from highestScore.
            starController.SetViewWithAnim(0.5f, 0.5f, MiraTools.ScoreToStarLevel(state.highestScore));
        }
    }

    public void PurchasePractice()
    {
        // Compares the price of the lesson the playground manager reports, not this item's
        // practice field.
        if (app.playgroundManager.GetLessonData().pickCoinRequirement > app.userManager.me.pickCoin)
        {
            MessageBox.Instance.Show().Set("拨片币不够啦..", "好     的").SetRightButtonAction(OpenPromotionPanel);
        }
        else
        {
            // Subscribed just before the request; if no success event arrives, the handler stays
            // attached.
            MessageCenter.PurchasePracticeSuccessEvent += OnPurchasePractice;
            app.playgroundManager.PurchasePractice();
        }
    }

    public void OnPurchasePractice(object sender, System.EventArgs e)
    {
        MessageCenter.PurchasePracticeSuccessEvent -= OnPurchasePractice;
        // Priced lessons confirm and wait for the player; free ones load at once.
        if (practice.pickCoinRequirement > 0)
        {
            AudioManager.Instance.PlaySFXOnClickFunItem();
            MessageBox.Instance.Show().Set("购买成功，开始弹奏这首歌吧！", "稍     后", "开     始").SetRightButtonAction(() =>
               {
                   app.playgroundManager.LoadLesson();
               });
            UpdateView();
        }
        else
        {
            app.playgroundManager.LoadLesson();
        }
    }

    private void OpenPromotionPanel()
    {
        // The package panel is skipped once isStudyPlanProductPurchased is set; the box has closed
        // itself either way.
        if (!app.userManager.me.isStudyPlanProductPurchased)
        {
            app.canvasManager.PushPanel(MiraPanel.GiftBagPanel);
        }
    }

    public void OpenHint()
    {
        // The right button calls PurchasePractice, which checks the coins again.
        MessageBox.Instance.Show().Set("购买本首歌需支付" +
            app.playgroundManager.GetLessonData().pickCoinRequirement + "个拨片币",
            "稍     后", "好     的").SetRightButtonAction(PurchasePractice);
    }

}
