/*
 * A tab toggle for the purchased gift-bag view that sets its target page, checkmark and label
 * position from its on state, without any reporting.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftBagToggle_Purchased : Toggle {
    private GameObject target;

    private GameObject checkMarkGo;
    private Text text;

    protected override void Awake() {
        base.Awake();
        text = GetComponentInChildren<Text>();
        checkMarkGo = transform.GetChild(0).gameObject;
        onValueChanged.AddListener(OnValueChanged);
        // Called by hand so the first look matches isOn.
        OnValueChanged(isOn);
    }

    public void Init(GameObject target) {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        this.target = target;
        OnValueChanged(isOn);
    }

    public void SetText(string str) {
        if (text != null) {
            text.text = str;
        }
    }


    private void OnValueChanged(bool isOn) {
        // The label sits 8 units higher when selected: -12 against -20.
        text.GetComponent<RectTransform>().anchoredPosition = isOn ? new Vector2(0f, -12f) : new Vector2(0f, -20f);
        checkMarkGo.SetActive(isOn);
        if (target) {
            target.SetActive(isOn);
        }
        // The label is recolored only for ukulele and not on the promotion tab; otherwise its
        // color stays as laid out.
        if(GlobalData.CurrInstrument == Instrument.Ukulele && !gameObject.name.Equals("_PromotionToggleAP")) {
            if (isOn) {
                text.color = new Color(0x00 / 255f, 0x58 / 255f, 0x48 / 255f, 1);
            } else {
                text.color = Color.white;
            }
        }
    }
}
