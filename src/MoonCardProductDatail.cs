/*
 * Controls one subscription card inside its parent MoonCard. Init fills either the offer view or,
 * when a card is already held, the purchased view; the buy button forwards the product id to
 * MoonCard. After a purchase callback, a coroutine flies a coin image along a curve to the gold
 * panel's coin counter. It then switches to the purchased view and writes the new coin count,
 * avatar frame and subscription expiry. Cards share state through the parent's kryptonGoldPanel
 * data, and Update keeps each card's view in step with the current subscription.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class MoonCardProductDatail : MiraElement
{
    private MoonCard moonCard;

    private Text shuLiangText;
    private Text dakaText;
    private Text shuLiang_right_Text;
    private Text daka_right_Text;
    private Text touXiangText;
    private Text miaoShuText;
    private Text priceText;
    private RectTransform moveImageRTF;

    //购买成功后显示
    private Text get_shuLiangText;
    private Text get_daKaText;
    private Text hintText;

    private RectTransform moonCardRTF;//背景
    private RectTransform moonCard_yiGouRTF;
    private RectTransform bojinRTF;//背景
    private RectTransform bojin_yiGouRTF;

    private Text buttonText;//钻石月卡购买按钮上的文字

    private MoonCardProductDatail zuanShiMoonCard;

    public AudioClip addPickAudio;

    void Awake()
    {
        // The parent must carry MoonCard; the sibling lookups below go through it.
        moonCard = transform.parent.GetComponent<MoonCard>();
        moonCardRTF = GetComponent<RectTransform>();

        shuLiangText = TransformHelper.FindChild<Transform>(moonCardRTF, "boPianBiCount").GetComponent<Text>();
        dakaText = TransformHelper.FindChild<Transform>(moonCardRTF, "dakaCount").GetComponent<Text>();
        shuLiang_right_Text = TransformHelper.FindChild<Transform>(moonCardRTF, "count_right").GetComponent<Text>();
        daka_right_Text = TransformHelper.FindChild<Transform>(moonCardRTF, "dakaCount_right").GetComponent<Text>();
        touXiangText = TransformHelper.FindChild<Transform>(moonCardRTF, "touXiang_right").GetComponent<Text>();
        miaoShuText = TransformHelper.FindChild<Transform>(moonCardRTF, "hintText").GetComponent<Text>();
        priceText = TransformHelper.FindChild<Transform>(moonCardRTF, "price").GetComponent<Text>();
        moveImageRTF = TransformHelper.FindChild<RectTransform>(moonCardRTF, "boPianBi_move");

        // The object name picks the role. The ZuanShi card finds the BoJin views and its own
        // button label. The other card finds the ZuanShi card's component, to refresh it later,
        // and uses BoJin_yiGou as its purchased panel.
        if (this.name.Contains("ZuanShi"))
        {
            bojinRTF = TransformHelper.FindChild<RectTransform>(moonCard.transform, "BoJin");
            bojin_yiGouRTF = TransformHelper.FindChild<RectTransform>(moonCard.transform, "BoJin_yiGou");

            buttonText = TransformHelper.FindChild<Transform>(moonCardRTF, "BuyButton").GetChild(0).GetComponent<Text>();
            moonCard_yiGouRTF = TransformHelper.FindChild<RectTransform>(moonCard.transform, "ZuanShi_yiGou");
        }
        else
        {
            zuanShiMoonCard = TransformHelper.FindChild<RectTransform>(moonCard.transform, "ZuanShi").GetComponent<MoonCardProductDatail>();
            moonCard_yiGouRTF = TransformHelper.FindChild<RectTransform>(moonCard.transform, "BoJin_yiGou");
        }

        get_shuLiangText = TransformHelper.FindChild<Transform>(moonCard_yiGouRTF, "boPianBiCount").GetComponent<Text>();
        get_daKaText = TransformHelper.FindChild<Transform>(moonCard_yiGouRTF, "dakaCount").GetComponent<Text>();
        hintText = TransformHelper.FindChild<Transform>(moonCard_yiGouRTF, "dateHint").GetComponent<Text>();
    }

    private Json_product data;
    private string productId;

    /// <summary>
    /// Returns early on null data or a destroyed object. The data and productId stored here are
    /// later used by the buy button, ShowResult and Update.
    /// </summary>
    public void Init(Json_product data,bool hasCurrentMoonCard)
    {
        if (data == null || this == null)
        {
            return;
        }
        this.data = data;
        productId = data.productId;
        if (!hasCurrentMoonCard)
        {
            shuLiangText.text = "+" + data.rewardAmount;
            dakaText.text = "+" + data.attendanceExtraReward;
            shuLiang_right_Text.text = "+" + data.rewardAmount;
            daka_right_Text.text = "+" + data.attendanceExtraReward;
            touXiangText.text = "\"" + data.avatarFrameName + "\"头像框";
            miaoShuText.text = data.description;
            priceText.text = data.price + "元";
        }
        else
        {
            // For a held card, the offer view is scaled to zero and ShowYiGou copies that zero
            // onto BoJin when this is the diamond card. The shown reward is a sum, e.g. 300 + 100
            // gives "+400". The expiry comes from the current subscription.
            moonCardRTF.localScale = Vector3.zero;
            ShowYiGou();
            moonCard_yiGouRTF.localScale = Vector3.one;

            get_shuLiangText.text = "+" + (int.Parse(data.rewardAmount) + int.Parse(data.rewardExtraAmount));
            get_daKaText.text = "+" + data.attendanceExtraReward;
            hintText.text = "有效期至" + DateTime.Parse(moonCard.kryptonGoldPanel.data.currentSubscription.expired).ToString("yyyy年MM月dd日");
        }
    }
    
    public void OnClickBuyButton()
    {
        // productId stays null until Init, so clicks before that are ignored.
        if (productId != null)
        {
            moonCard.BuyProductId(productId,this);
        }
    }

    string orderId;
    /// <summary>
    /// Keeps the order id and hands it, with the order info, to the platform payment request.
    /// </summary>
    void BuidOrderInfoForBuy(Json_buildOrderInfo data)
    {
        Debug.Log(string.Format("[U] orderInfo:{0} orderId:{1}", data.orderInfo, data.orderId));
        if (data != null)
        {
            orderId = data.orderId;
            PlatformCommunication.getInstance().requestIOS_Ali_Pay(data.orderInfo, orderId);
        }
        else
        {
            //订单详情返回为空了
        }
    }

    public void OnBuyCallBack(string coinCount)
    {
        // Started by name with coinCount as its argument.
        StartCoroutine("AddCoinProcess", coinCount);
    }

    /// <summary>
    /// isProcessStart is true while the coin flies, which pauses the view swap in Update.
    /// </summary>
    bool isProcessStart;
    Transform moveImageParentTF;
    Vector2 moveImageOriginPos;
    Vector2 moveImageOriginSize;
    float moveSpeedForEffect = 2f;

    IEnumerator AddCoinProcess(string coinCount)
    {
        isProcessStart = true;
        // The UI mask blocks input for the whole animation, which starts after a one-second pause.
        app.canvasManager.SetUIMask(true);
        yield return new WaitForSeconds(1f);
        RectTransform targetRTF = moonCard.kryptonGoldPanel.pickCoinRTF;
        // The target is a square whose side equals the counter's height.
        Vector2 targetSize = new Vector2(targetRTF.sizeDelta.y, targetRTF.sizeDelta.y);

        moveImageParentTF = moveImageRTF.parent;
        moveImageOriginPos = moveImageRTF.anchoredPosition;
        moveImageOriginSize=moveImageRTF.sizeDelta;
        // Reparented to this card so its anchoredPosition and the converted target share one
        // space; the saved parent, position and size are restored afterwards.
        moveImageRTF.SetParent(transform);
        Vector2 p1 = moveImageRTF.anchoredPosition;
        Vector2 p3 = moveImageRTF.parent.InverseTransformPoint(targetRTF.position);
        Vector2 p2 = new Vector2(p1.x, p3.y);
        float time = 0;
        AudioManager.Instance.PlaySFX(addPickAudio);
        while (Vector2.Distance(moveImageRTF.anchoredPosition, p3) > 0.01f)
        {
            yield return null;
            // Nested lerps trace a quadratic Bézier whose control point has the start's x and the
            // target's y. time grows 2 per second, so the flight takes about 0.5 s; it is clamped
            // at 1 so the loop ends within 0.01 of the target.
            Vector2 pos = Vector2.Lerp(Vector2.Lerp(p1, p2, time), Vector2.Lerp(p2, p3, time), time);
            moveImageRTF.anchoredPosition = pos;
            moveImageRTF.sizeDelta = Vector2.Lerp(moveImageOriginSize, targetSize, time);
            time += Time.deltaTime * moveSpeedForEffect;
            if (time > 1)
            {
                time = 1f;
            }
        }

        // The scale must be zeroed before ShowYiGou, because ShowYiGou copies this scale.
        moonCardRTF.localScale = Vector3.zero;
        ShowYiGou();
        moonCard_yiGouRTF.localScale = Vector3.one;

        moveImageRTF.SetParent(moveImageParentTF);
        moveImageRTF.SetAsFirstSibling();
        moveImageRTF.anchoredPosition = moveImageOriginPos;
        moveImageRTF.sizeDelta = moveImageOriginSize;

        // The coin count is replaced by the parsed callback value, not added to.
        app.userManager.me.pickCoin = int.Parse(coinCount);
        ShowResult();

        app.canvasManager.SetUIMask(false);

        isProcessStart = false;
    }

    void ShowResult()
    {
        app.userManager.me.SetNewAvatarFrame(int.Parse(data.avatarFrame));
        get_shuLiangText.text = "+" + (int.Parse(data.rewardAmount) + int.Parse(data.rewardExtraAmount));
        get_daKaText.text = "+" + data.attendanceExtraReward;
        // If there is no current product name, the expiry shown is 30 days from now; otherwise it
        // is the existing expiry.
        if (string.IsNullOrEmpty(moonCard.kryptonGoldPanel.data.currentSubscription.productName))
        {
            hintText.text = "有效期至" + DateTime.Now.AddDays(30).ToString("yyyy年MM月dd日");
        }
        else
        {
            hintText.text = "有效期至" + DateTime.Parse(moonCard.kryptonGoldPanel.data.currentSubscription.expired).ToString("yyyy年MM月dd日");
        }
        if (moonCard.kryptonGoldPanel.data.currentSubscription == null || string.IsNullOrEmpty(moonCard.kryptonGoldPanel.data.currentSubscription.productName))
        {
            moonCard.kryptonGoldPanel.SetCurrentSubscriptionOnBuyCallBack(data.name, DateTime.Now.AddDays(30));
        }
        else
        {
            moonCard.kryptonGoldPanel.SetCurrentSubscriptionOnBuyCallBack(data.name, DateTime.Parse(moonCard.kryptonGoldPanel.data.currentSubscription.expired));
        }

        //购买成功，刷新钻石月卡信息
        if (data.Equals(moonCard.data.products[0]))
        {
            // After the first product is bought, the diamond card is refilled from the third
            // product as an offer and its button relabelled.
            zuanShiMoonCard.Init(moonCard.data.products[2], false);
            zuanShiMoonCard.SetButtonText();
        }
    }

    /// <summary>
    /// Runs every frame except during the coin animation. The purchased panel's scale check lets
    /// the swap happen only while that panel is still hidden.
    /// </summary>
    void Update()
    {
        if (!isProcessStart)
        {
            if (data != null && data.name.Equals(moonCard.kryptonGoldPanel.data.currentSubscription.productName))
            {
                //此月卡已经购买并生效

                if (moonCard_yiGouRTF.localScale.x < 1)
                {
                    moonCardRTF.localScale = Vector3.zero;
                    moonCard_yiGouRTF.localScale = Vector3.one;
                    hintText.text = "有效期至" + DateTime.Parse(moonCard.kryptonGoldPanel.data.currentSubscription.expired).ToString("yyyy年MM月dd日");
                    ShowYiGou();
                }
            }
        }
    }

    void ShowYiGou()
    {
        // Only the diamond card with both BoJin references does this. Copying its own scale means
        // a hidden diamond offer also hides the BoJin offer and the BoJin purchased panel.
        if (data.name.Equals("钻石月卡") && bojinRTF != null && bojin_yiGouRTF != null)
        {
            bojin_yiGouRTF.localScale = moonCardRTF.localScale;
            bojinRTF.localScale = moonCardRTF.localScale;
        }
    }

    public void SetButtonText()
    {
        // Only the diamond card has a button label; on other cards this does nothing.
        if (buttonText != null)
        {
            buttonText.text = "升级月卡";
        }
    }
}
