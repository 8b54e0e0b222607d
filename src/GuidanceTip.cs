/*
 * Shows a guide tip made of text, a tinted mask and two buttons; a click on either plays the
 * lesson-item sound and sets guideFlag on the guide manager's current guide item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GuidanceTip : MiraElement {
    [SerializeField] private GameObject guideClickButton;
    [SerializeField] private Button button_cd;
    [SerializeField] private Button button_bb;
    [SerializeField] private Text tipText;
    [SerializeField] private Image mask;

    private void Awake() {
        button_cd.onClick.AddListener(OnButtonClick);
        button_bb.onClick.AddListener(OnButtonClick);
    }

    public void Show() {
        guideClickButton.SetActive(true);
        this.gameObject.SetActive(true);
    }
    public void Hide() {
        guideClickButton.SetActive(false);
        this.gameObject.SetActive(false);
    }
    public void UpdateText(string str,bool isButtonInteractable,Color maskColor) {
        Show();
        button_cd.interactable = isButtonInteractable;
        // Clearing and then re-adding leaves button_cd with one runtime OnButtonClick listener,
        // however often this runs; button_bb keeps the listener it got in Awake.
        button_cd.onClick.RemoveAllListeners();
        button_cd.onClick.AddListener(OnButtonClick);
        button_bb.interactable = isButtonInteractable;
        tipText.text = str;
        SetMaskColor(maskColor);
    }

    public void OnButtonClick() {
        Debug.Log("点击了");
        app.audioManager.PlaySFXOnClickLessonItem();
        app.guideManager.guideItem.guideFlag = true;
    }

    public void SetMaskColor(Color color) {
        mask.color = color;
    }
}
