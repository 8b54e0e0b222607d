/*
 * Nudges a RectTransform's pivot: PivotSmoothTopRight starts a coroutine that moves it from (0.5,
 * 0.5) by 0.001 each frame toward (0.505, 0.505), then sets that end value exactly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VideoRawImage : MonoBehaviour {

	private RectTransform rect;
	private Vector2 targetPivot;
	private Vector2 currentVelocity = Vector2.zero;
	private float speed = 1f;
	private float time = 0.3f;
	private void Awake() {
		rect = GetComponent<RectTransform>();
		targetPivot = rect.pivot;
	}

	private void Update () {
	}

	public void PivotSmoothTopRight() {
		StartCoroutine(smooth());
	}

	private IEnumerator smooth() {
		float p = 0.5f;
		while(p < 0.505f ) {
			p += 0.001f;
			rect.pivot = new Vector2(p, p);
			yield return null;
		}
		rect.pivot = new Vector2(0.505f, 0.505f);
	}
}
