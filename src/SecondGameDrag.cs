/*
 * Handles dragging for the second game's card toward its one target, AudioImage_2. The target
 * shrinks while the card overlaps it. On a drop within reach, the card reports itself through
 * SetSelectedResultNum and hides.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SecondGameDrag : Drag
{
	private SecondMiniGamePanel secondMiniGamePanel;
	private RectTransform targetRTF;

	private void Awake()
	{
		base.Awake ();
		if (!isCanMove) {
			return;
		}
		secondMiniGamePanel = transform.parent.parent.GetComponent<SecondMiniGamePanel> ();
		targetRTF = TransformHelper.FindChild<RectTransform> (secondMiniGamePanel.transform, "AudioImage_2");
	}

	public override void OnDrag (PointerEventData eventData)
	{
		if (!isCanMove) {
			return;
		}
		base.OnDrag (eventData);
		// The reach is the sum of the two half widths of the card and the target.
		if (Vector2.Distance (thisRTF.anchoredPosition, targetRTF.anchoredPosition) <= targetRTF.rect.width / 2 + thisRTF.rect.width / 2) {
			targetRTF.localScale = imgReduceScale;
		} else {
			targetRTF.localScale = imgNormalScale;
		}
	}

	public override void OnEndDrag (PointerEventData eventData)
	{
		if (!isCanMove) {
			return;
		}
		targetRTF.localScale = imgNormalScale;
		if (Vector2.Distance (thisRTF.anchoredPosition, targetRTF.anchoredPosition) <= targetRTF.rect.width / 2 + thisRTF.rect.width / 2) {
			secondMiniGamePanel.SetSelectedResultNum (this);
			SetActive (false);
		}
	}
}
