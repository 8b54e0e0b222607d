/*
 * Builds a scrollable detail popup from a prefab and makes its back button destroy the whole
 * popup. A copy button inside the scroll content is set to copy a fixed ID. The button's press,
 * drag and release events are forwarded to the ScrollRect, so a drag that starts on the button
 * still scrolls the content.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GuitarDetailPanel : MonoBehaviour
{
    Text _text;
    ScrollRect _scrollRect;
    #region 工厂方法
    public static GameObject getClone()
    {
        GameObject clone = Instantiate(MiraResLoader.LoadOneObject_Base("Prefabs/UI/PopUpPanels/DetailPanel")) as GameObject;
        // On an active clone, adding the component runs Awake at once, and Awake finds children by
        // fixed path, so the prefab must contain _backBtn, _ScrollView and the _content5 subtree.
        clone.AddComponent<GuitarDetailPanel>();
        return clone;
    }
    #endregion

    void Awake()
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.Find("_backBtn").GetComponent<Button>().onClick.AddListener(() => { Destroy(gameObject); });
        _scrollRect = rt.Find("_ScrollView").GetComponent<ScrollRect>();

        var _content5 = rt.Find("_ScrollView/_Viewport/_Content/_content5");
        _text = _content5.Find("_copyWX/_Text").GetComponent<Text>();
        var cpBtn = _content5.Find("_copyWXIDBtn").GetComponent<Button>();
        // The prefab's button must already carry a CopyTxtBtn; this two-argument init keeps the
        // Label set on the prefab.
        cpBtn.gameObject.GetComponent<CopyTxtBtn>().init("demo_wechat_id", "已复制");
        var trigger = cpBtn.gameObject.AddComponent<EventTrigger>();
        if (trigger.triggers == null)
        {
            trigger.triggers = new List<EventTrigger.Entry>();
        }
        EventTrigger.Entry down = new EventTrigger.Entry();
        down.eventID = EventTriggerType.PointerDown;
        down.callback = new EventTrigger.TriggerEvent();
        down.callback.AddListener(cpBtn_Down);
        trigger.triggers.Add(down);

        EventTrigger.Entry drag = new EventTrigger.Entry();
        drag.eventID = EventTriggerType.Drag;
        drag.callback = new EventTrigger.TriggerEvent();
        drag.callback.AddListener(cpBtn_Drag);
        trigger.triggers.Add(drag);

        EventTrigger.Entry up = new EventTrigger.Entry();
        up.eventID = EventTriggerType.PointerUp;
        up.callback = new EventTrigger.TriggerEvent();
        // Release ends the forwarded drag, pairing with OnBeginDrag on pointer down and OnDrag in
        // between.
        up.callback.AddListener(d => _scrollRect.OnEndDrag(d as PointerEventData));
        trigger.triggers.Add(up);
    }
    void cpBtn_Drag(BaseEventData data)
    {
        Logger.Log("drag event type:" + data.GetType());
        PointerEventData peData = data as PointerEventData;
        _scrollRect.OnDrag(peData);
    }
    void cpBtn_Down(BaseEventData data)
    {
        PointerEventData peData = data as PointerEventData;
        _scrollRect.OnBeginDrag(peData);
    }
}
