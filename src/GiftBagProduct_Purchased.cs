/*
 * Fills the card for an already bought gift bag from the same Json_giftBagProduct as the purchase
 * card, but splits each benefit into separate content and count labels. Init resolves the child
 * widgets once through InitAwake, keyed on giftBagPanel being null. SetText skips any widget the
 * layout does not have.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftBagProduct_Purchased : MiraElement {
    private GiftBagPanel giftBagPanel;
    private Text cardGuitar;
    private Text cardGuitarContent;
    private Text cardGuitarCount;
    private Text cardOneContent;
    private Text cardOneCount;
    private Text cardTwoContent;
    private Text cardTwoCount;
    private Text cardFourContent;
    private Text cardThreeText;
    private Text cardThreeContentText;

    private void InitAwake() {
        giftBagPanel = TransformHelper.FindChild<GiftBagPanel>(app.canvasManager.transform, "GiftBagPanel");

        Transform cardGuitarTrans = TransformHelper.FindChild<Transform>(transform, "cardGuitar");
        // The guitar card is optional; when it is absent its three fields stay null and their
        // SetText calls do nothing.
        if (cardGuitarTrans != null) {
            cardGuitar = cardGuitarTrans.GetComponent<Text>();
            // Child indexes follow the card layout: child 1 holds the content text, and the first
            // child of child 2 holds the count text.
            cardGuitarContent = cardGuitarTrans.GetChild(1).GetComponent<Text>();
            cardGuitarCount = cardGuitarTrans.GetChild(2).GetChild(0).GetComponent<Text>();
        }

        Transform cardOneTrans = TransformHelper.FindChild<Transform>(transform, "cardOne");
        cardOneContent = cardOneTrans.GetChild(1).GetComponent<Text>();
        cardOneCount = cardOneTrans.GetChild(2).GetChild(0).GetComponent<Text>();

        Transform cardTwoTrans = TransformHelper.FindChild<Transform>(transform, "cardTwo");
        cardTwoContent = cardTwoTrans.GetChild(1).GetComponent<Text>();
        cardTwoCount = cardTwoTrans.GetChild(2).GetChild(0).GetComponent<Text>();

        Transform cardFourTrans = TransformHelper.FindChild<Transform>(transform, "cardFour");
        cardFourContent = cardFourTrans.GetChild(1).GetComponent<Text>();

        Transform cardThreeTrans = TransformHelper.FindChild<Transform>(transform, "cardThree");
        cardThreeText = cardThreeTrans.GetComponent<Text>();
        cardThreeContentText = cardThreeTrans.GetChild(1).GetComponent<Text>();
    }

    public void Init(Json_giftBagProduct data) {
        if (giftBagPanel == null) {
            InitAwake();
        }
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        // Brand and model are joined with no separator, so "X" and "100" show as "X100".
        SetText(cardGuitar, data.instrumentInfo.instrumentDetail.brand + data.instrumentInfo.instrumentDetail.model);
        SetText(cardGuitarContent, data.instrumentInfo.instrumentDetail.guitarPromotion);
        SetText(cardGuitarCount, data.instrumentInfo.instrumentDetail.description);

        SetText(cardOneContent, data.instrumentInfo.cardOne.Replace(" ", "\xa0").Replace("^", "\n"));
        SetText(cardOneCount, "(价值" + data.instrumentInfo.pickCoinWorth + "个拨片币)");

        SetText(cardTwoContent, data.instrumentInfo.cardTwo.Replace(" ", "\xa0").Replace("^", "\n"));
        SetText(cardTwoCount, "赠送" + data.rewardAmount + "个拨片币");

        SetText(cardFourContent, data.instrumentInfo.cardFour.Replace(" ", "\xa0").Replace("^", "\n"));

        // int.Parse throws if avatarFrame is not an integer; only frame 6 changes card three, and
        // other values leave its layout text in place.
        if (int.Parse(data.avatarFrame) == 6) {
            SetText(cardThreeText, "升级头像框:");
            SetText(cardThreeContentText, "\"" + data.avatarFrameName + "\",为学习双琴的你特别设计升级,永久使用");
        }
    }

    public void SetText(Text text, string str) {
        if (text != null) {
            text.text = str;
        }
    }
}
