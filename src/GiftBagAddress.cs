/*
 * Collects a shipping address for a gift-bag order and submits it. Init shows the form, fills in
 * any saved address and sets whether the form is locked. Submitting checks the required fields,
 * posts them with the order id, and locks the form on success. While locked, the inputs are
 * read-only, and a click on a field or on the button shakes a hint.
 */
using System;
using Classroom.PanelModule;
using SimpleJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GiftBagAddress : MiraElement
{
    private InputField nameInput;
    private InputField wechatidInput;
    private InputField detailAddressInput;
    private InputField phoneInput;
    private Button summitButton;

    private bool isFrozen;
    private string orderId;

    void Awake()
    {
        nameInput = transform.Find("_NameInput").GetComponent<InputField>();
        wechatidInput = transform.Find("_WeChatIdInput").GetComponent<InputField>();
        detailAddressInput = transform.Find("_DetailAddressInput").GetComponent<InputField>();
        phoneInput = transform.Find("_PhoneInput").GetComponent<InputField>();

        summitButton = transform.Find("_SummitButton").GetComponent<Button>();
        summitButton.onClick.AddListener(OnSummitButtonClick);

        // One shared entry is added to all five objects, so each needs an EventTrigger component
        // and all of them call the same handler.
        EventTrigger.Entry entryClick = new EventTrigger.Entry();
        entryClick.eventID = EventTriggerType.PointerClick;
        entryClick.callback.AddListener((data) => { OnInputFieldOrButtonClick(); });
        nameInput.GetComponent<EventTrigger>().triggers.Add(entryClick);
        wechatidInput.GetComponent<EventTrigger>().triggers.Add(entryClick);
        detailAddressInput.GetComponent<EventTrigger>().triggers.Add(entryClick);
        phoneInput.GetComponent<EventTrigger>().triggers.Add(entryClick);
        summitButton.GetComponent<EventTrigger>().triggers.Add(entryClick);
    }

    /// <summary>
    /// A null addressInfo leaves whatever text the fields already hold.
    /// </summary>
    public void Init(bool isFrozen, string orderId, Json_AddressInfo addressInfo)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        this.orderId = orderId;

        this.isFrozen = isFrozen;

        if (addressInfo != null)
        {
            nameInput.text = addressInfo.name;
            wechatidInput.text = addressInfo.wechatId;
            detailAddressInput.text = addressInfo.address;
            phoneInput.text = addressInfo.phone;
        }

        SetState(isFrozen);
    }

    void OnSummitButtonClick()
    {
        // Name, address and phone are required and checked in that order. The first blank one
        // shakes and stops the submit; wechatid may stay blank.
        if (string.IsNullOrEmpty(nameInput.text.Trim()))
        {
            nameInput.GetComponent<Shake>().BeginShake();
            return;
        }
        if (string.IsNullOrEmpty(detailAddressInput.text.Trim()))
        {
            detailAddressInput.GetComponent<Shake>().BeginShake();
            return;
        }
        if (string.IsNullOrEmpty(phoneInput.text.Trim()))
        {
            phoneInput.GetComponent<Shake>().BeginShake();
            return;
        }

        // Every value is trimmed before sending. The failure handler only shows a message, so the
        // form stays editable for another try.
        new HttpRequest()
            .setUrl("gameServer", "/address/createOne").setMethod("POST")
            .set("userId", app.userManager.me.id)
            .set("orderId", orderId)
            .set("name", nameInput.text.Trim())
            .set("wechatId", wechatidInput.text.Trim())
            .set("address", detailAddressInput.text.Trim())
            .set("phone", phoneInput.text.Trim())
            .set("instrumentName", GlobalData.CurrInstrument.ToString())
            .setOnResponse(OnSendAddressSuccess)
            .setOnError(OnSendAddressFail)
            .setMask(true)
            .send();
    }

    /// <summary>
    /// The response body is not read; success only locks the form.
    /// </summary>
    void OnSendAddressSuccess(JsonNode jo)
    {
        SetState(true);
    }

    void OnSendAddressFail(string msg)
    {
        MessageBox.Instance.Show(true).Set("发送地址失败", "好     的", MessageBoxPanel.Style.Blue);
    }


    void SetState(bool isFrozen)
    {
        this.isFrozen = isFrozen;
        summitButton.interactable = !isFrozen;
        // 0-255 RGB values are divided down to Unity's 0-1 range: a warm yellow for active and a
        // mid grey for frozen.
        Color colorActive = new Color(243f / 255, 198f / 255, 65f / 255);
        Color colorFrozen = new Color(193f / 255, 193f / 255, 193f / 255);
        summitButton.transform.Find("_ColorBg").GetComponent<Image>().color = isFrozen ? colorFrozen : colorActive;
        summitButton.transform.Find("_Text").GetComponent<Text>().text = isFrozen ? "已   提   交" : "确   认   提   交";
        nameInput.readOnly = isFrozen;
        wechatidInput.readOnly = isFrozen;
        detailAddressInput.readOnly = isFrozen;
        phoneInput.readOnly = isFrozen;
    }

    /// <summary>
    /// Clicks on an editable form do nothing here.
    /// </summary>
    void OnInputFieldOrButtonClick()
    {
        if (isFrozen == false)
        {
            return;
        }

        transform.Find("_Hint").GetComponent<Shake>().BeginShake();
    }

}
