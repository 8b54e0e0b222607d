/*
 * Runs a two-choice listening quiz panel where each round plays the clip askAudio[index] and the
 * player picks bar 1 or bar 2, judged against resultsNum[index]. OnOpen moves both bars off
 * screen, and Update eases them back; once they settle, the first clip starts. SelectResult locks
 * the round through isAnswered and starts ProcessAfterSelectResult. That coroutine marks the pick,
 * scores it and waits out the feedback sound, then advances index into RefreshView or, after the
 * last round, the score panel. ShowResult only tints a candidate bar, without committing an
 * answer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FirstMiniGamePanel : GamePanel
{
	private Text scoreText;
	private Text sliderText;

	private RectTransform sliderImageRTF;
	private RectTransform bigChordsImageRTF;
	private RectTransform smallChordsImageRTF;
	private RectTransform audioImageRTF;
	private RectTransform BGImageRTF;

	/// <summary>
	/// Element 0 belongs to the big chords bar and element 1 to the small one, so a choice value r
	/// always maps to element r - 1.
	/// </summary>
	private Image[] selectedImages = new Image[2];
	private Image[] resultImages = new Image[2];

	public Sprite rightSprite;
	public Sprite errorSptite;

	public AudioClip[] askAudio;
	public int[] resultsNum;


	private AudioPlay audioPlay;

	private Vector2 bigChordsOriginPos;
	private Vector2 smallChordsOriginPos;
	private float width;

	private AudioSource audioSource;

	private int selectedResult;

	private bool isAnswered;

	/// <summary>
	/// Both tints are partly transparent, with alpha below 1; once an answer is committed the same
	/// RGB is reapplied with alpha 1.
	/// </summary>
	private Color rightColor = new Color (0.92941177f, 0.7137255f, 0.1764706f, 0.5882353f);	
	private Color errorColor = new Color (0.19215687f, 0.29411766f, 0.47843137f, 0.5882353f);

	private void Awake()
	{
		base.Awake();
		scoreText = TransformHelper.FindChild<Transform> (transform,"ScoreText").GetComponent<Text> ();
		sliderText = TransformHelper.FindChild<Transform> (transform, "SliderText").GetComponent<Text> ();

		sliderImageRTF = TransformHelper.FindChild<RectTransform> (transform, "SliderImage");	
		bigChordsImageRTF = TransformHelper.FindChild<RectTransform> (transform, "BigChordsImage");
		smallChordsImageRTF = TransformHelper.FindChild<RectTransform> (transform, "SmallChordsImage");
		audioImageRTF= TransformHelper.FindChild<RectTransform> (transform, "AudioImage");

		BGImageRTF = TransformHelper.FindChild<RectTransform> (transform, "BgImage");

		selectedImages [0] = TransformHelper.FindChild<Image>(bigChordsImageRTF, "SelectedImage");
		resultImages [0] = TransformHelper.FindChild<Image>(bigChordsImageRTF, "ResultImage");
		selectedImages [1] = TransformHelper.FindChild<Image>(smallChordsImageRTF, "SelectedImage");
		resultImages [1] = TransformHelper.FindChild<Image>(smallChordsImageRTF, "ResultImage");
	}

	public override void OnOpen ()
	{
		audioSource = GetComponent<AudioSource> ();
		audioPlay = audioImageRTF.GetComponent<AudioPlay> ();
		audioPlay.gameObject.SetActive (false);
		// The slider's parent width is the full length of the progress bar, and RefreshView scales
		// the slider against it.
		width = sliderImageRTF.parent.GetComponent<RectTransform> ().rect.width;

		// The resting positions are captured before the bars are moved away, so that Update has a
		// target to ease back to.
		bigChordsOriginPos = bigChordsImageRTF.anchoredPosition;
		smallChordsOriginPos = smallChordsImageRTF.anchoredPosition;
		isMove = true;
		// The big bar starts 660 units to the left and the small bar 660 units to the right.
		bigChordsImageRTF.anchoredPosition = new Vector2 (-660, 0);
		smallChordsImageRTF.anchoredPosition = new Vector2 (660, 0);
		RefreshView ();
	}

	/// <summary>
	/// This flag stays true while the bars slide in, and RefreshView reads it to hold the first
	/// clip back until Update starts it.
	/// </summary>
	private bool isMove = true;

	void Update()
	{
		if (isMove) {
			// Each frame covers 10% of the remaining gap. From -660 to a resting x of 0, that
			// leaves 594 after one frame and under 1 unit after about 62 frames, so the timing
			// depends on the frame rate.
			bigChordsImageRTF.anchoredPosition = Vector2.Lerp (bigChordsImageRTF.anchoredPosition, bigChordsOriginPos, 0.1f);
			smallChordsImageRTF.anchoredPosition = Vector2.Lerp (smallChordsImageRTF.anchoredPosition, smallChordsOriginPos, 0.1f);
			// Only the big bar's x is tested, and both bars are then snapped exactly into place,
			// so the Lerp never has to reach them.
			if (bigChordsImageRTF.anchoredPosition.x >=  bigChordsOriginPos.x - 1f) {
				bigChordsImageRTF.anchoredPosition =  bigChordsOriginPos;
				smallChordsImageRTF.anchoredPosition = smallChordsOriginPos;
				audioImageRTF.gameObject.SetActive (true);
				audioPlay.Play ();
				isMove = false;
			}
		}
	}


	public override void OnClose ()
	{
	}
		
	/// <summary>
	///  进度条显示以及当前总分显示
	/// </summary>
	public override void RefreshView()
	{
		// Each round shown, the first one of a replay too, takes one answer.
		isAnswered = false;
		//当前总分
		scoreText.text = scoreStr + score;
		//当前任务
		sliderText.text = (index+1) + sliderStr + askAudio.Length;
		//进度条长度
		sliderImageRTF.sizeDelta = new Vector2 (width * (index+1) / askAudio.Length, sliderImageRTF.rect.height);

		audioPlay.SetAudioClip (askAudio [index]);

		// In later rounds the bars have already settled, so the clip starts here; in the first
		// round Update starts it.
		if (!isMove) {
			audioPlay.gameObject.SetActive (true);
			audioPlay.Play ();
		}

		// This hides the highlight and the mark from the previous round on both bars.
		for (int i = 0; i < selectedImages.Length; i++) {
			selectedImages [i].gameObject.SetActive (false);
			resultImages [i].gameObject.SetActive (false);
		}
	}

	public void ShowResult(int result)
	{
		// A value of 0 means nothing is picked, so no bar is touched.
		if (result == 0) {
			return;
		}
		selectedImages [result - 1].gameObject.SetActive (true);
		// resultsNum uses the same 1-based numbering as the choice value.
		if (resultsNum [index] == result) {
			selectedImages [result - 1].color = rightColor;
		}
		else {
			selectedImages [result - 1].color = errorColor;	
		}
	}

	/// <summary>
	/// 柱子选中，触发选中结果
	/// </summary>
	/// <param name="result">Result.</param>
	public void SelectResult(int result)
	{
		if (isAnswered) {
			return;
		}
		isAnswered = true;
		// The choice is kept in a field because a coroutine started by name takes no argument.
		selectedResult = result;
		// A selection made while the previous answer is still being handled, or after the last
		// round, is ignored.
		StopCoroutine ("ProcessAfterSelectResult");
		StartCoroutine ("ProcessAfterSelectResult");
	}

	private IEnumerator ProcessAfterSelectResult()
	{
		// This check keeps resultsNum[index] and the array accesses below within range.
		if (index < askAudio.Length)
		{
			audioPlay.gameObject.SetActive (false);
			if (resultsNum [index] == selectedResult) {
				// Each right answer adds 100 divided by the number of rounds. With 3 rounds that
				// is 33.33, so a perfect run totals about 100.
				score += 100f / askAudio.Length;
				selectedImages [selectedResult - 1].color = new Color (rightColor.r, rightColor.g, rightColor.b, 1);
				resultImages [selectedResult - 1].sprite = rightSprite;
				resultImages [selectedResult - 1].SetNativeSize ();
				resultImages [selectedResult - 1].gameObject.SetActive (true);
				audioSource.clip = rightClip;
				audioSource.Play ();
				// The coroutine skips one frame, then polls isPlaying every frame until the
				// feedback sound ends.
				yield return null;
				while (audioSource.isPlaying) {
					yield return null;
				}
			}
			else {
				Debug.Log ("*******************result = " + selectedResult);
				selectedImages [selectedResult - 1].color = new Color (errorColor.r, errorColor.g, errorColor.b, 1);
				resultImages [selectedResult - 1].sprite = errorSptite;
				resultImages [selectedResult - 1].SetNativeSize ();
				resultImages [selectedResult - 1].gameObject.SetActive (true);
				audioSource.clip = errorClip;
				audioSource.Play ();

				yield return null;
				while (audioSource.isPlaying) {
					yield return null;
				}
			} 
			// With no clip assigned nothing plays, so a fixed 0.5 s pause keeps the mark on
			// screen.
			if (audioSource.clip == null) {
				yield return new WaitForSeconds (0.5f);
			}
			//当前任务下标自加
			index++;
			// Index is pulled back to the last round, so any later ShowResult call still reads
			// within resultsNum. The score is shown with up to two decimals.
			if (index >= resultsNum.Length) {
				selectedImages [selectedResult - 1].gameObject.SetActive (false);
                SendGameScore();
                scoreText.text = scoreStr + score.ToString("0.##");
				index = resultsNum.Length - 1;
                OpenScorePanel();
			} else {
				RefreshView ();
			}
		}
	}
}
