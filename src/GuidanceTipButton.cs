/*
 * A button that stops the MiraRotate on its own object while pressed and restarts it on release,
 * but only when it is interactable and has a MiraRotate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class GuidanceTipButton : Button {
	private MiraRotate miraRotate;

	protected override void Start()
	{
		base.Start();
		miraRotate = GetComponent<MiraRotate>();
	}



	public override void OnPointerDown(PointerEventData eventData) {
		if (IsInteractable() && miraRotate) {
			miraRotate.SetRotate(false);
		}
	}

	public override void OnPointerUp(PointerEventData eventData) {
		if (IsInteractable() && miraRotate) {
			miraRotate.SetRotate(true);
		}
	}
}
