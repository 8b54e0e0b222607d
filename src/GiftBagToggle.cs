/*
 * A tab toggle for the gift-bag panel that sets its checkmark, label tint and an assigned target
 * page from its on state. Switching a tab on also reports it to the log server and, for known
 * toggle names, to Umeng.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftBagToggle : Toggle {
    [SerializeField]
    private Color selectTextColor;
    private Color unSelectTextColor;
    private GameObject target;

    private GameObject checkMarkGo;
    private Text text;

    protected override void Awake() {
        // The unselected label color depends on the current instrument; the selected color comes
        // from the inspector.
        if (GlobalData.CurrInstrument == Instrument.Guitar) {
            unSelectTextColor = new Color(0x2f / 255f, 0x4a / 255f, 0x96 / 255f, 1);
        } else {
            unSelectTextColor = new Color(0x00 / 255f, 0x58 / 255f, 0x48 / 255f, 1);
        }
        base.Awake();
        checkMarkGo = transform.Find("CheckMark").gameObject;
        text = transform.Find ("Text").GetComponent<Text> ();

        onValueChanged.AddListener(OnValueChanged);
        // Applies the initial state by hand because onValueChanged fires only on later changes.
        checkMarkGo.SetActive(isOn);
        text.color = isOn ? selectTextColor : unSelectTextColor;
    }

    private void OnValueChanged(bool isOn) {
        if (isOn) {
            SendSwitchTab(gameObject.name);
        }

        if (target) {
            target.SetActive(isOn);
        }
        checkMarkGo.SetActive(isOn);
        text.color = isOn ? selectTextColor : unSelectTextColor;
    }

    public void Init(GameObject target) {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        this.target = target;
        // Synced here for the same reason: the target must match isOn before the first change.
        this.target.SetActive(isOn);
    }

    public void SetText(string str) {
        if (text != null) {
            text.text = str;
        }
    }

    private void SendSwitchTab(string toggleName) {
        // No target means Init has not run, so earlier switches are not reported.
        if (target == null) {
            return;
        }
        string typeName = string.Empty;
        string umengId = string.Empty;
        // The reported value depends on the GameObject name: the promotion tab sends its label,
        // the course and guitar tabs send the productId of the GiftBagProduct on their target; any
        // other name sends an empty target and skips Umeng.
        if (toggleName.Equals("_PromotionToggleBP")) {
            typeName = text.text;
            umengId = "礼包-活动";
        } else if (toggleName.Equals("_CourseToggleBP")) {
            typeName = target.GetComponent<GiftBagProduct>().productId;
            umengId = "礼包-课程礼包";
        } else if (toggleName.Equals("_GuitarToggleBP")) {
            typeName = target.GetComponent<GiftBagProduct>().productId;
            umengId = "礼包-乐器礼包";
        }

        Debug.Log(" ************ 切换tab 到  " + umengId + "      typeName = " + typeName);

        new HttpRequest()
            .setUrl("logServer", "event/switchPurchaseItemTab")
            .setMethod("POST")
            .set("userId", MiraApplication.getInstance().userManager.me.id)
            .set("target", typeName)
            .setMask(false)
            .send();

        if (umengId.Length > 0) {             
            UmengSender.Send_Click(umengId);
        }
    }
}
