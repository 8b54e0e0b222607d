/*
 * One tunable string button: it counts calls whose detected pitch falls near its own midiPitch,
 * turns matched after enough of them, and on its first match plays its sound and reports to
 * TunerManager.logEmitor. It finds its string graphic under its grandparent and the TunerManager
 * four levels up, and forwards clicks to TunerManager.OnClickNote.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Note : MonoBehaviour {
	GameObject _stringGo;
	Text noteNameText;
	Image knobImage;
	Transform scaleT;
	public int _string_Num=0;
	[HideInInspector]
	public float getPitch = 0;//用于记录前一次弹奏的音高 midi
	public float midiPitch;
	int originFontSize = 72;
	private bool isMatched = false;
	private bool isFirstPlaying = true;
	public Sprite matchSprite;

	Sprite originSprite;

	static Color c1 = new Color(243f / 255f, 203f / 255f, 65f / 255f);
	static Color c2 = new Color(1f, 1f, 1f);
	Color matchColor = new Color(251f / 255f, 176f / 255f, 59f / 255f);

	RectTransform thisRTF;
	TunerManager tunerM;
	int matchedNum = 0;
	Graphic _ring;
	Graphic _circle;
	Graphic _nameTxt;

	void Awake(){
		_stringGo = TransformHelper.FindChild<Transform>(transform.parent.parent, "string"+_string_Num).gameObject;
		noteNameText = TransformHelper.FindChild<Transform>(transform,"NameText").GetComponent<Text>();
		knobImage = TransformHelper.FindChild<Image> (transform,"Knob");

		scaleT = transform.Find ("0");
		_circle = scaleT.Find ("circle").GetComponent<Graphic>();
		_ring = scaleT.Find ("ring").GetComponent<Graphic>();
		_nameTxt = scaleT.Find ("NameText").GetComponent<Graphic>();

	}

	void Start () {
		isMatched = false;
		DisplayMatchState (false);
		thisRTF = GetComponent<RectTransform> ();
		originSprite = knobImage.sprite;
		RenderNote (1f, originFontSize, false, false,originSprite);
		tunerM = transform.parent.parent.parent.parent.GetComponent<TunerManager>();
		GetComponent<Button> ().onClick.AddListener (OnClick);
	}

	void OnClick(){
		tunerM.OnClickNote (this);
	}

	void Update(){
		DisplayMatchState (isMatched);
		// Once the note is back at normal scale and unmatched, the count restarts.
		if (scaleT.localScale.x == 1f && !isMatched) {
			matchedNum = 0;
		}
	}

	public void EvalMatch(float pitch,float accuracy,int loopNum) {
		// loopNum 0 starts a new count. With accuracy 0 the difference test can never pass, which
		// is how callers just reset the count and show the enlarged look with the string visible.
		if (loopNum == 0) {
			matchedNum = 0;
		}
		string s = "checkMute";
		if (Mathf.Abs(midiPitch - pitch) < accuracy) {
			matchedNum++;
			DisplayMatchState (true);
			// If GuitarHeadVC.maxNum were 10, the sixth close pitch would set isMatched.
			if (matchedNum >= GuitarHeadVC.maxNum - 4) {
				isMatched = true;
			}
		}
		// isFirstPlaying limits the sound and the true report to the first match until ResetNote
		// runs.
		if (isMatched && isFirstPlaying && matchedNum >= GuitarHeadVC.maxNum - 4) {
			matchedNum = 0;
			GetComponent<AudioSource> ().Play ();
			isFirstPlaying = false;
			tunerM.logEmitor (this,true);
		}
		RenderNote (1.2f, originFontSize + 20, isMatched, true, matchSprite);
	}

	IEnumerator checkMute() {
		yield return new WaitForSeconds (0.1f);
		DisplayMatchState (false);
	}

	public float GetProgress(){
		if (!isFirstPlaying)
			return 1;
		// Fraction of the needed count, e.g. 3 of 6 gives 0.5; after the first match it stays 1.
		return (matchedNum/(float)(GuitarHeadVC.maxNum-4));
	}

	public bool GetIsMatched() {
		return isMatched;
	}

	public void ResetNote(){
		RenderNote (1.0f,originFontSize,isMatched,false,originSprite);
		matchedNum = 0;
		isFirstPlaying = true;
	}

	void RenderNote(float scale,int fontSize,bool matchShow,bool gtrString,Sprite knobSprite){
		scaleT.localScale = Vector3.one * scale;
		noteNameText.fontSize = fontSize;
		_stringGo.SetActive (gtrString);
		knobImage.sprite = knobSprite;
	}

	void DisplayMatchState(bool match) {
		if (match) {
			_ring.color = c2;
			_nameTxt.color = c2;
			_circle.color = c1;
		} else {
			_ring.color = c1;
			_nameTxt.color = c1;
			_circle.color = c2;
		}
	}
}
