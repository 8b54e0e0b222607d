/*
 * Handles dragging for the fourth game's cards. A choice card (isChoice) is dropped onto gap
 * AudioImage_2 or AudioImage_3, which marks that gap as holding audio and reports the gap's
 * resultNum to the panel. The card then returns home and hides. A filled gap card (isHasAudio) can
 * be dragged back onto the same choice card to empty the gap. While a card is dragged, the nearest
 * target in reach is shrunk as a cue.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FourthGameDrag : Drag
{
	private FourthMiniGamePanel fourthMiniGamePanel;
	private RectTransform[] targetRTFs = new RectTransform[2];
	[HideInInspector]
	public FourthGameDrag targetFourthGameDrag;
	private RectTransform targetRTF;
	public bool isChoice;
	public bool isHasAudio;

	private void Awake()
	{
		base.Awake ();
		// Cards that cannot move skip finding the panel and the targets, and every handler returns
		// early for them.
		if (!isCanMove) {
			return;
		}
		fourthMiniGamePanel = transform.parent.parent.GetComponent<FourthMiniGamePanel> ();
		targetRTFs [0] = TransformHelper.FindChild<RectTransform> (fourthMiniGamePanel.transform, "AudioImage_2");
		targetRTFs [1] = TransformHelper.FindChild<RectTransform> (fourthMiniGamePanel.transform, "AudioImage_3");
	}

	public override void OnDrag (PointerEventData eventData)
	{
		if (!isCanMove || (!isHasAudio && !isChoice)) {
			return;
		}
		parentRTF.SetAsLastSibling ();
		base.OnDrag (eventData);
		// The reach is the sum of the two half widths; for cards 200 and 160 wide it is 180.
		float distance = targetRTFs [0].rect.width / 2 + thisRTF.rect.width / 2;
		// Choice cards aim at the gaps; a filled gap card aims at the choice card that filled it.
		RectTransform[] targets = isChoice ? targetRTFs : (targetFourthGameDrag != null ? new RectTransform[] { targetFourthGameDrag.GetComponent<RectTransform> () } : new RectTransform[0]);
		for (int i = 0; i < targets.Length; i++) {
			if (Vector2.Distance (thisRTF.anchoredPosition, targets [i].anchoredPosition) <= distance) {
				if (targetRTF != null) {
					targetRTF.localScale = imgNormalScale;
				}
				targets [i].localScale = imgReduceScale;
				targetRTF = targets [i];
				// Tightening the reach to this distance means a later target wins only if it is
				// closer.
				distance = Vector2.Distance (thisRTF.anchoredPosition, targets [i].anchoredPosition);
			} else {
				targets [i].localScale = imgNormalScale;
			}
		}
	}

	public override void OnEndDrag (PointerEventData eventData)
	{
		if (!isCanMove) {
			return;
		}
		if (targetRTF != null) {
			if (isChoice) {
				targetRTF.localScale = imgNormalScale;
				if (Vector2.Distance (thisRTF.anchoredPosition, targetRTF.anchoredPosition) <= targetRTF.rect.width / 2 + thisRTF.rect.width / 2) {
					targetRTF.GetComponent<FourthGameDrag> ().isHasAudio = true;
					isHasAudio = false;
					// The panel uses the gap's resultNum as the gap's index in its slot array, so
					// the two gaps need 1 and 2.
					fourthMiniGamePanel.SetSelectedResultNum (this, targetRTF.GetComponent<FourthGameDrag> ().resultNum);
					ResetAchoredPosition ();
					SetActive (false);
				}
			}
			else {
				targetRTF.localScale = imgNormalScale;
				// The drop counts only on the exact choice card recorded as this gap's filler;
				// that card is shown again, and the gap loses its clip, image and label.
				if (Vector2.Distance (thisRTF.anchoredPosition, targetRTF.anchoredPosition) <= targetRTF.rect.width / 2 + thisRTF.rect.width / 2 && targetRTF.GetComponent<FourthGameDrag>().Equals (this.targetFourthGameDrag)) {
					targetRTF.gameObject.SetActive (true);
					audioPlay.SetAudioClip (null);
					DisableImage ();
					childText.text = null;
					ResetAchoredPosition ();
					targetFourthGameDrag = null;
				}
			}
		}		
	}
}
