/*
 * Fills one purchasable gift-bag card from a Json_giftBagProduct and forwards its buy click to the
 * GiftBagPanel. Init looks up the child widgets once through InitAwake, treating a null
 * giftBagPanel as the not-yet-done marker. It then writes each field through SetText, which skips
 * widgets the layout lacks. When the card has an instrument section, Update pulses the details
 * button image between two sizes every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GiftBagProduct : MiraElement {
    private GiftBagPanel giftBagPanel;
    private Text dailyMinutes;
    private Text studyPlanDuration;
    private Text studyPlanTargetPractice;
    private Text studyPlanDescription;

    private Text cardOne;
    private Text cardTwo;
    private Text cardFour;

    private Text originPrice;
    private Text price;

    private Text guitarBrand;
    private Text guitarModel;
    private Text guitarDescription;
    private Text guitarPromotion;

    private RectTransform detailsImageRtf;

    private Text cardThreeTitle;
    private Text cardThreeText;
    private Image touXiangKuangImage;

    public string productId;

    /// <summary>
    /// Starts false, so the pulse first shrinks the image toward minSize.
    /// </summary>
    private bool isMinToMax;
    private float zoomSpeed = 5f;
    private Vector2 minSize = new Vector2(78f, 78f);
    private Vector2 maxSize = new Vector2(156f, 156f);

    private void InitAwake() {
        giftBagPanel = TransformHelper.FindChild<GiftBagPanel>(app.canvasManager.transform, "GiftBagPanel");

        Transform copyBtn = TransformHelper.FindChild<Transform>(transform, "CopyWXID_btn");
        // The copy button gets its CopyTxtBtn at runtime, with the text to copy, the label to
        // change and the text shown after copying.
        CopyTxtBtn copyTxtBtn = copyBtn.gameObject.AddComponent<CopyTxtBtn>();
        Text copyTxtLabel = TransformHelper.FindChild<Transform>(copyBtn, "Label").GetComponent<Text>();
        copyTxtBtn.init("sample_service_account", copyTxtLabel, "已复制");

        dailyMinutes = TransformHelper.FindChild<Transform>(transform, "dailyMinutes").GetComponent<Text>();
        studyPlanDuration = TransformHelper.FindChild<Transform>(dailyMinutes.transform, "studyPlanDuration").GetComponent<Text>();
        studyPlanTargetPractice = TransformHelper.FindChild<Transform>(studyPlanDuration.transform, "studyPlanTargetPractice").GetComponent<Text>();
        studyPlanDescription = TransformHelper.FindChild<Transform>(transform, "studyPlanDescription").GetComponent<Text>();

        // GetChild(2) relies on the card's child order: the third child of each card holds its
        // text.
        cardOne = TransformHelper.FindChild<Transform>(transform, "cardOne").GetChild(2).GetComponent<Text>();
        cardTwo = TransformHelper.FindChild<Transform>(transform, "cardTwo").GetChild(2).GetComponent<Text>();
        cardFour = TransformHelper.FindChild<Transform>(transform, "cardFour").GetChild(2).GetComponent<Text>();

        Transform cardThree = TransformHelper.FindChild<Transform>(transform, "cardThree");
        cardThreeTitle = cardThree.GetChild(1).GetComponentInChildren<Text>();
        cardThreeText = cardThree.GetChild(3).GetComponent<Text>();
        touXiangKuangImage = cardThree.GetChild(2).GetChild(0).GetComponent<Image>();

        originPrice = TransformHelper.FindChild<Transform>(transform, "originPrice").GetComponent<Text>();
        price = TransformHelper.FindChild<Transform>(transform, "price").GetComponent<Text>();

        // Optional section: without an instrument child, the guitar fields and detailsImageRtf
        // stay null, so SetText ignores them and Update never zooms.
        Transform instrumentTrans = TransformHelper.FindChild<Transform>(transform, "instrument");
        if (instrumentTrans != null) {
            guitarBrand = TransformHelper.FindChild<Transform>(instrumentTrans, "brand").GetComponent<Text>();
            guitarModel = TransformHelper.FindChild<Transform>(instrumentTrans, "model").GetComponent<Text>();
            guitarDescription = TransformHelper.FindChild<Transform>(instrumentTrans, "description").GetComponent<Text>(); 
            guitarPromotion = TransformHelper.FindChild<Transform>(transform, "guitarPromotion").GetComponent<Text>();

            Transform detailsBtn = TransformHelper.FindChild<Transform>(transform, "detailsBtn");
            detailsImageRtf = detailsBtn.GetChild(0).GetComponent<RectTransform>();
            detailsBtn.GetComponent<Button>().onClick.AddListener(giftBagPanel.OnClickDetails);
        }
        copyBtn.gameObject.SetActive(true);
    }

    public void Init(Json_giftBagProduct data) {
        // Init can run again for another product; the lookups happen only on the first call.
        if (giftBagPanel == null) {
            InitAwake();
        }
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        productId = data.productId;

        SetText(dailyMinutes, data.instrumentInfo.dailyMinutes);

        SetText(studyPlanDuration, data.instrumentInfo.studyPlanDurationInDays);
        SetText(studyPlanTargetPractice, data.instrumentInfo.studyPlanTargetPractice + "!");
        SetText(studyPlanDescription, data.instrumentInfo.studyPlanDescription);

        SetText(guitarBrand, data.instrumentInfo.instrumentDetail.brand);
        SetText(guitarModel, data.instrumentInfo.instrumentDetail.model);
        SetText(guitarDescription, data.instrumentInfo.instrumentDetail.description);
        SetText(guitarPromotion, data.instrumentInfo.instrumentDetail.guitarPromotion);

        // Spaces become non-breaking spaces so the Text does not wrap inside a phrase, and ^ marks
        // a line break; "A B^C" shows A and B on one line and C on the next.
        SetText(cardOne, data.instrumentInfo.cardOne.Replace(" ", "\xa0").Replace("^", "\n") + "\n(价值" + data.instrumentInfo.pickCoinWorth + "个拨片币)");
        SetText(cardTwo, "赠送" + data.rewardAmount + "个拨片币\n" + data.instrumentInfo.cardTwo.Replace(" ", "\xa0").Replace("^", "\n"));
        SetText(cardFour, data.instrumentInfo.cardFour.Replace(" ", "\xa0").Replace("^", "\n"));

        SetText(originPrice, "原价" + ParseHelper.RemoveTrim(data.originPrice) + "元");
        SetText(price, "限时价: " + ParseHelper.RemoveTrim(data.price) + "元");

        // avatarFrame arrives as a string and must be an integer or int.Parse throws; frame 6 also
        // replaces card three's title and text, while any other value keeps the layout's own.
        if (int.Parse(data.avatarFrame) == 6) {
            SetText(cardThreeTitle, "升级头像框\n\"" + data.avatarFrameName + "\"");
            SetText(cardThreeText, "双琴升级");
        }
        touXiangKuangImage.sprite = app.userManager.GetAvatarFrameByOrder(int.Parse(data.avatarFrame));
    }
    
    public void OnClickBuy() {
        // productId holds the value from the last Init and is null before Init runs.
        giftBagPanel.BuyProduct(productId);
    }

    public void SetText(Text text, string str) {
        if (text != null) {
            text.text = str;
        }
    }

    public void Update() {
        // activeInHierarchy stops the pulse while the card or any parent is hidden.
        if (detailsImageRtf != null && detailsImageRtf.gameObject.activeInHierarchy) {
            ZoomEffect();
        }
    }

    /// <summary>
    /// Each frame moves the size by the fraction zoomSpeed*deltaTime of the remaining gap, easing
    /// out. At 60 fps that is about 0.083, so a first step from 156 toward 78 lands near 149.5.
    /// Within 1 unit of the goal the direction flips. A frame longer than 0.2 s makes Lerp's
    /// clamped t equal 1, so the size reaches the goal in one step.
    /// </summary>
    private void ZoomEffect() {
        if (isMinToMax) {
            detailsImageRtf.sizeDelta = Vector2.Lerp(detailsImageRtf.sizeDelta, maxSize, zoomSpeed * Time.deltaTime);
            if (Vector2.Distance(detailsImageRtf.sizeDelta, maxSize) < 1f) {
                isMinToMax = false;
            }
        }
        else {
            detailsImageRtf.sizeDelta = Vector2.Lerp(detailsImageRtf.sizeDelta, minSize, zoomSpeed * Time.deltaTime);
            if (Vector2.Distance(detailsImageRtf.sizeDelta, minSize) < 1f) {
                isMinToMax = true;
            }
        }
    }
}
