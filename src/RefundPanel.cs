/*
 * Runs a referral cash-out screen with two tabs, invitations and rules, and an Alipay account form
 * that replaces them. Awake finds controls by name and wires the buttons. init then fills counts,
 * balances, rules and share data from a server status payload. Withdrawing with a positive balance
 * opens the account form. Its submit posts a cash-out request, and the response triggers a new
 * status fetch that goes back through init. The share buttons pass the payload's wechatShare
 * object to PlatformCommunication.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
public class RefundPanel : MonoBehaviour
{
    Transform _trans;
    Text _cashTxt;
    float _cashTxtInitLength;
    Transform _statusT;
    int _cashAvailable;

    //子面板序号
    const int SubPanel_Invitation = 0;
    const int SubPanel_Rules = 1;
    const int SubPanel_Ali = 2;
    /// <summary>
    /// Starts at 0, the invitation tab, and changes on each switch to a non-Alipay index, so cancel
    /// and init return to the tab last shown.
    /// </summary>
    int _lastNonAliSubPanel;//记住上一个非支付宝子面板,以便返回

    
    string _shareLink;

    DateTime _nextRequestLinkTime;//间隔获取链接的最短时间

    JsonObject _wxShareData;
    /// <summary>
    /// Passed to StartCoroutine by name, so it must match the showWithdraw method name exactly, or
    /// the timed button swap stops working.
    /// </summary>
    const string co_showWithdraw = "showWithdraw";

    #region Unity UI 组件初始化
    void Awake()
    {
        _trans = transform;
        _trans.Find("_panels").gameObject.SetActive(true);

        // Passing true includes inactive children, so controls on hidden sub-panels are found too;
        // matching is by exact GameObject name.
        foreach (var t in GetComponentsInChildren<Transform>(true))
        {
            switch (t.name)
            {
                case "_withdrawBtn":
                    t.GetComponent<Button>().onClick.AddListener(withdrawBtn_Click);
                    break;
                case "_wxShareToOneBtn":
                    t.GetComponent<Button>().onClick.AddListener(wxShareToOneBtn_Click);
                    break;
                case "_wxShareToFriendsZoneBtn":
                    t.GetComponent<Button>().onClick.AddListener(wxShareToFriendsZoneBtn_Click);
                    break;
                case "_invitationBtn":
                    t.GetComponent<Button>().onClick.AddListener(btn0_Click);
                    break;
                case "_rulesBtn":
                    t.GetComponent<Button>().onClick.AddListener(btn1_Click);
                    break;
                case "_closeBtn":
                    t.GetComponent<Button>().onClick.AddListener(closeBtn_Click);
                    break;
                case "_cashTxt":
                    _cashTxt = t.GetComponent<Text>();
                    break;
                case "_status":
                    _statusT = t;
                    break;
                case "_aliCancelBtn":
                    t.GetComponent<Button>().onClick.AddListener(aliSubPanelCancelBtn_Click);
                    break;
                case "_withdrawNowBtn":
                    t.GetComponent<Button>().onClick.AddListener(aliSubPanelWithdrawBtn_Click);
                    break;
                case "_aliAccount":
                    _aliAcc = t.GetComponent<InputField>();
                    break;
            }
        }
        _cashTxtInitLength = _cashTxt.preferredWidth;//获取初始文字宽度
        showSubPanel(SubPanel_Invitation);
    }
    /// <summary>
    /// Expects a payload with status, referralCount, amountInWaiting, amountInReviewing, an
    /// alipayAccount flag, referralRules and wechatShare; requestStatus routes its response here.
    /// </summary>
    public void init(JsonNode jo)
    {
        Logger.Log("refund", "Response:" + jo.ToString());
        var payload = jo["payload"] as JsonObject;
        string status = (string)payload["status"];

        int invitationCount = (int)payload["referralCount"];
        _cashAvailable = (int)payload["amountInWaiting"];
        int cashInReviewing = (int)payload["amountInReviewing"];
        bool isAlipayAccountExisted = (bool)payload["alipayAccount"];

        var rulesPayload = payload["referralRules"] as JsonArray;
        InitRulesDisplay(rulesPayload);

        bool isReviewing = status == "reviewing";

        var numberText = _statusT.Find("_share/_numberTxt").GetComponent<Text>();
        Vector3 oldPos = numberText.rectTransform.localPosition;
        // Counts below 10 get a leading zero, so 7 shows as "07" and 12 as "12".
        numberText.text = invitationCount < 10 ? "0" + invitationCount : invitationCount.ToString();
        Text unitText = _statusT.Find("_share/_unitTxt").GetComponent<Text>();
        float newPosX = oldPos.x + numberText.preferredWidth + 8;
        Logger.Log("refund", "newPosX:" + newPosX);
        // The unit label sits 8 units past the end of the number, capped at 68: a number at x 0
        // with width 40 puts it at 48, while width 70 gives 78, which is clamped to 68.
        unitText.transform.localPosition = new Vector3(newPosX > 68 ? 68 : newPosX, oldPos.y);

        _wxShareData = payload["wechatShare"] as JsonObject;

        _statusT.Find("_withdraw/_inviteBtn").gameObject.SetActive(false);
        // A zero balance still shows the withdraw area; only a negative amount hides it.
        _statusT.Find("_withdraw").gameObject.SetActive(_cashAvailable >= 0);

        if (_cashAvailable > 0)
        {
            InitTxtStyleWhenCashAvailable(_cashAvailable);
        }

        _statusT.Find("_reviewing").gameObject.SetActive(isReviewing);

        if (isReviewing)
        {
            InitTxtStyleWhenReviewing(_cashAvailable, cashInReviewing);            
        }

        // After a submit from the account form, the refreshed status appears on the tab the user
        // came from.
        showSubPanel(_lastNonAliSubPanel);
    }

    private void requestStatus()
    {
        var req = new HttpRequest()
            .setUrl("gameServer", "/referralCashoutRequest/listLatestOneStatus")
            .setMethod("GET")
            .set("userId", MiraApplication.getInstance().userManager.me.id);
        req.setOnResponse(init);
        req.send();
    }
    private void InitTxtStyleWhenCashAvailable(int availableCashOut)
    {
        //提现按钮前的文字                    
        _cashTxt.text = string.Format("帐户余额:{0}元", availableCashOut);

        //仅限一次的txt宽度调整(4位数是106px,下限406px,无须考虑缩小)
        var cashTxtRect = _cashTxt.rectTransform;
        cashTxtRect.sizeDelta = new Vector2(Mathf.Clamp(cashTxtRect.sizeDelta.x, 406, 600), cashTxtRect.sizeDelta.y);

        // Text wider than 406 takes the extra width from the withdraw button, which never shrinks
        // below 210; more than 194 extra, meaning text wider than 600, makes the text wrap. For
        // example, a preferred width of 450 gives deltaX 44, so a 300-wide button becomes 256,
        // while a 240-wide button would drop to 196 and is held at 210.
        float deltaX = _cashTxt.preferredWidth - 406;
        _cashTxt.horizontalOverflow = deltaX > 194 ? HorizontalWrapMode.Wrap : HorizontalWrapMode.Overflow;//文字换行
        if (deltaX > 0)
        {
            var withdrawBtnRect = _statusT.Find("_withdraw/_withdrawBtn").GetComponent<RectTransform>();
            float newWidth = withdrawBtnRect.sizeDelta.x - deltaX;
            if (newWidth < 210)
            {
                newWidth = 210;
            }

            withdrawBtnRect.sizeDelta = new Vector2(newWidth, withdrawBtnRect.sizeDelta.y);
        }
    }
    private void InitTxtStyleWhenReviewing(int cashBalance,int cashReviewing)
    {
        _statusT.Find("_reviewing/_availableTxt").GetComponent<Text>().text = string.Format("帐户余额:{0}元", cashBalance);
        _statusT.Find("_reviewing/_refundingTxt").GetComponent<Text>().text = string.Format("正在提现:{0}元", cashReviewing);
    }
    void InitRulesDisplay(JsonArray strs)
    {
        var subPanel = _trans.Find("_panels/_noneAliPanel/_rulesPanel");
        var ruleText = subPanel.Find("_ruleTxt").GetComponent<Text>();
        // Min and max are both 33 with best fit on, so the text uses size 33 until the loop below
        // lowers the minimum.
        ruleText.resizeTextMinSize = 33;
        ruleText.resizeTextMaxSize = 33;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < strs.Count; i++)
        {
            sb.AppendLine((string)strs[i]);
        }
        ruleText.resizeTextForBestFit = true;
        string text = sb.ToString();
        ruleText.text = text;
        // Each pass lowers the minimum best-fit size by one until the preferred height is 436 or
        // less; the final minimum is reused below as a line offset.
        while (ruleText.preferredHeight > 436)//调整到字体正适应Text高度
        {
            Logger.Log("refund", string.Format("Height:{0} fontSize:{1}", ruleText.preferredHeight, ruleText.resizeTextMinSize));
            ruleText.text = text;
            ruleText.resizeTextMinSize--;
        }

        Transform pDotT = subPanel.Find("_pDot");
        // Integer division: at size 33 the first dot sits 16 below the text's y.
        pDotT.localPosition = new Vector3(pDotT.localPosition.x, ruleText.rectTransform.localPosition.y - ruleText.resizeTextMinSize / 2);
        sb = new StringBuilder();
        sb.AppendLine((string)strs[0]);
        // Reads strs[0] first, so at least one rule is needed. For each later rule, a clone of the
        // dot is placed below the first dot by the height of the rules before it, minus one font
        // size, which lines it up with that rule's first line.
        for (int i = 0; i < strs.Count - 1; i++)
        {
            var clone = Instantiate(pDotT, subPanel).GetComponent<RectTransform>();
            ruleText.text = sb.ToString();
            clone.localPosition = new Vector3(pDotT.localPosition.x,
                pDotT.localPosition.y - ruleText.preferredHeight + ruleText.resizeTextMinSize, pDotT.localPosition.z);
            sb.AppendLine((string)strs[i + 1]);
        }

        ruleText.text = text;
    }
    #endregion
    #region 工厂方法
    /// <summary>
    /// Adds RefundPanel only if the prefab lacks it, so the returned clone always has the
    /// component.
    /// </summary>
    public static RefundPanel GetClone()
    {
        GameObject clone = Instantiate(MiraResLoader.LoadOneObject_Base("Prefabs/UI/Panels/RefundPanel") as GameObject);
        RefundPanel panel = clone.GetComponent<RefundPanel>();
        if (panel == null)
        {
            panel = clone.AddComponent<RefundPanel>();
        }
        return panel;
    }
    #endregion
    #region "子界面显示"    
    /// <summary>
    /// 切换子界面(所有子界面都始终处于开启状态,以方便获取数据,只是部分在Screen中会被遮挡)
    /// </summary>
    /// <param name="subPanelIdx"></param>
    void showSubPanel(int subPanelIdx)
    {
        // Index 2 shows only the Alipay form; then neither tab toggle is on, and both tab panels
        // inside the hidden group are deactivated.
        if (subPanelIdx != SubPanel_Ali)
        {
            _lastNonAliSubPanel = subPanelIdx;
        }
        var toggles = transform.Find("_toggles");
        var subPanels = transform.Find("_panels");

        subPanels.Find("_noneAliPanel").gameObject.SetActive(subPanelIdx != SubPanel_Ali);
        subPanels.Find("_aliPanel").gameObject.SetActive(subPanelIdx == SubPanel_Ali);

        // The names follow the indices of SubPanel_Invitation and SubPanel_Rules and build the
        // paths of each tab's on/off images and panel.
        string[] tnames = { "_invitation", "_rules" };
        for (int i = 0; i < 2; i++)
        {
            bool isOn = subPanelIdx == i;
            toggles.Find(string.Format("{0}Btn/_on", tnames[i])).gameObject.SetActive(isOn);
            toggles.Find(string.Format("{0}Btn/_off", tnames[i])).gameObject.SetActive(!isOn);

            subPanels.Find(string.Format("_noneAliPanel/{0}Panel", tnames[i])).gameObject.SetActive(i == subPanelIdx);
        }
    }

    void btn0_Click()
    {
        showSubPanel(SubPanel_Invitation);
    }

    void btn1_Click()
    {
        showSubPanel(SubPanel_Rules);
    }

    void btn2_Click()
    {
        showSubPanel(SubPanel_Ali);
    }

    void closeBtn_Click()
    {
        Destroy(gameObject);
    }
    #endregion

    #region 分享 
    void wxShareToOneBtn_Click()
    {
        PlatformCommunication.getInstance().wxShareToOne(_wxShareData);
    }

    void wxShareToFriendsZoneBtn_Click()
    {
        PlatformCommunication.getInstance().wxShareToFriendsZone(_wxShareData);
    }
    
    #endregion

    #region 提现
    void withdrawBtn_Click()
    {
        // With a zero or negative balance, the withdraw button gives way to the invite button for
        // two seconds and showWithdraw then restores it.
        if (_cashAvailable > 0)
        {
            //转向绑定支付宝账户子界面
            showSubPanel(SubPanel_Ali);
        }
        else
        {
            _statusT.Find("_withdraw/_withdrawBtn").gameObject.SetActive(false);
            _statusT.Find("_withdraw/_inviteBtn").gameObject.SetActive(true);
            StartCoroutine(co_showWithdraw);
        }
    }
    IEnumerator showWithdraw()
    {
        yield return new WaitForSeconds(2f);
        _statusT.Find("_withdraw/_withdrawBtn").gameObject.SetActive(true);
        _statusT.Find("_withdraw/_inviteBtn").gameObject.SetActive(false);
    }
    #endregion

    #region 支付宝账户绑定
    InputField _aliAcc;
    void aliSubPanelCancelBtn_Click()
    {
        showSubPanel(_lastNonAliSubPanel);
    }

    void aliSubPanelWithdrawBtn_Click()
    {
        // An empty account field is ignored with no feedback; otherwise the user id and account
        // are posted, and any response starts a fresh status fetch.
        if (string.IsNullOrEmpty(_aliAcc.text))
            return;
        new HttpRequest().setUrl("gameServer", "/referralCashoutRequest/createOne")
            .setMethod("POST")
            .set("userId", MiraApplication.getInstance().userManager.me.id)
            .set("alipayAccount", _aliAcc.text)
            .setOnResponse((JsonNode jo) =>
            {
                requestStatus();
            })
            .send();
    }
    #endregion
}
