/*
 * Makes a Button non-interactable from drag start to drag end and lets callers replace its click
 * handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class DraggableButton: MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler{
    Button button;

    private void Awake() {
        button = GetComponent<Button>();
    }

	/// <summary>
	/// Clears earlier listeners, so onClick is the only one left.
	/// </summary>
	public void SetOnClick(UnityAction onClick){
		button.onClick.RemoveAllListeners();
        button.onClick.AddListener(onClick);
	}

    public void OnBeginDrag(PointerEventData eventData){
        button.interactable = false;
    }

    public void OnEndDrag(PointerEventData eventData){
        button.interactable = true;
    }

    /// <summary>
    /// Unity picks the drag target by IDragHandler, so this empty method is what routes begin and
    /// end drag events here.
    /// </summary>
    public void OnDrag(PointerEventData eventData){
        // Do Nothing.
    }
}
