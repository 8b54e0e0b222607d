/*
 * Stretches this background by half of the amount the canvas height exceeds 1080. A 600-high
 * background on a 1280-high canvas becomes 700, and a canvas shorter than 1080 shrinks it.
 */
using UnityEngine;

public class StudyCoursePanelBgSizeFitter : MiraElement
{
	private float defaultHeight;

	private float defaultScreenHeight = 1080f;

	public StudyCoursePanelBgSizeFitter()
	{
	}

	private void Awake()
	{
		RectTransform component = GameObject.FindGameObjectWithTag("Canvas").GetComponent<RectTransform>();
		RectTransform component2 = base.GetComponent<RectTransform>();
		this.defaultHeight = component2.rect.height;
		float num = component.rect.height - this.defaultScreenHeight;
		component2.sizeDelta = new Vector2(component2.sizeDelta.x, this.defaultHeight + 0.5f * num);
	}
}
