/*
 * Drives a four-slot chord sequence game. Each round fills slots 0 and 3 from audios1 and audios4,
 * empties and hides the slots listed in missingNums, and loads the two choice cards. Drops from
 * FourthGameDrag call SetSelectedResultNum, which copies a choice into a slot. Once every missing
 * slot holds a clip, the full sequence plays and the submit button appears. OnClickSubmit runs
 * PlayProcess, which judges the card in slot 1, shows the result and, on a wrong answer, swaps in
 * the other order and replays before advancing or ending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FourthMiniGamePanel : GamePanel 
{
	private RectTransform BGImageRTF;
	private RectTransform sliderImageRTF;
	private Text sliderText;
	private Text scoreText;

	private Image chordsAudioImageBGImgae;

	/// <summary>
	/// Elements 0 to 3 are AudioImage_1 to AudioImage_4, and SetSelectedResultNum indexes this
	/// array directly.
	/// </summary>
	private FourthGameDrag[] chordsAudioDrags = new FourthGameDrag[4];
	private FourthGameDrag[] choiceAudioDrags = new FourthGameDrag[2];

	public Sprite rightSprite;
	public Sprite errorSprite;
	public Color rightColor;
	public Color errorColor;
	public AudioClip[] audios1;
	public AudioClip[] audios4;
	public AudioClip[] choiceAudios1;
	public AudioClip[] choiceAudios2;
	public int[] resultNums;
	public string[] audio1Names;
	public string[] audio4Names;
	public string[] choiceAudio1Names;
	public string[] choiceAudio2Names;
	private AudioSource resultAudioSource;

	private AudioSource audioSource;
	private Image resultImage;
	private GameObject submitBtnGo;
	private GameObject choicesGo;
	private GameObject choicesBgGo;

	/// <summary>
	/// These are indexes into chordsAudioDrags for the slots the player must fill each round.
	/// </summary>
	public int[] missingNums;
	private float width;

	/// <summary>
	/// This holds the card placed in slot 1, whose resultNum PlayProcess compares with
	/// resultNums[index].
	/// </summary>
	private FourthGameDrag selectedFourthGameDrag;

	private void Awake()
	{
		base.Awake();
		BGImageRTF = TransformHelper.FindChild<RectTransform> (transform, "BgImage");
		sliderImageRTF = TransformHelper.FindChild<RectTransform> (transform, "SliderImage");
		sliderText = TransformHelper.FindChild<Transform> (transform, "SliderText").GetComponent<Text> ();
		scoreText = TransformHelper.FindChild<Transform> (transform, "ScoreText").GetComponent<Text> ();
		chordsAudioImageBGImgae = TransformHelper.FindChild<Image> (transform, "ChordsAudioImageBG");
		resultImage = TransformHelper.FindChild<Image> (transform, "ResultImage");
		submitBtnGo = TransformHelper.FindChild<Transform> (transform, "SubmitButton").gameObject;
		choicesGo = TransformHelper.FindChild<Transform> (transform, "Choices").gameObject;
		choicesBgGo = TransformHelper.FindChild<Transform> (transform, "ChoiceAudioImageBg").gameObject;

		chordsAudioDrags [0] = TransformHelper.FindChild<Transform> (chordsAudioImageBGImgae.transform, "AudioImage_1").GetComponent<FourthGameDrag> ();
		chordsAudioDrags [1] = TransformHelper.FindChild<Transform> (chordsAudioImageBGImgae.transform, "AudioImage_2").GetComponent<FourthGameDrag> ();
		chordsAudioDrags [2] = TransformHelper.FindChild<Transform> (chordsAudioImageBGImgae.transform, "AudioImage_3").GetComponent<FourthGameDrag> ();
		chordsAudioDrags [3] = TransformHelper.FindChild<Transform> (chordsAudioImageBGImgae.transform, "AudioImage_4").GetComponent<FourthGameDrag> ();

		choiceAudioDrags [0] = TransformHelper.FindChild<Transform> (choicesGo.transform, "ChoiceAudioImage_1").GetComponent<FourthGameDrag> ();
		choiceAudioDrags [1] = TransformHelper.FindChild<Transform> (choicesGo.transform, "ChoiceAudioImage_2").GetComponent<FourthGameDrag> ();
	}

	public override void OnOpen ()
	{
		audioSource = GetComponent<AudioSource> ();
		resultAudioSource = resultImage.GetComponent<AudioSource> ();
		width = sliderImageRTF.parent.GetComponent<RectTransform> ().rect.width;

		// RefreshView relies on the width and the audio sources set just above.
		RefreshView ();
	}

	public override void RefreshView ()
	{
		//当前总分
		scoreText.text = scoreStr + score.ToString("0.##");
		//当前任务
		sliderText.text = (index+1) + sliderStr + resultNums.Length;
		//进度条长度
		sliderImageRTF.sizeDelta = new Vector2 (width * (index+1) / resultNums.Length, sliderImageRTF.rect.height);

		// Every per-round array is read at index, so each needs at least resultNums.Length
		// entries.
		chordsAudioDrags[0].audioPlay.SetAudioClip (audios1[index]);
		chordsAudioDrags[3].audioPlay.SetAudioClip (audios4[index]);
		chordsAudioDrags [0].childText.text = audio1Names[index];
		chordsAudioDrags [3].childText.text = audio4Names[index];

		// The unlink and flag reset stop a hidden slot from still pointing at last round's choice
		// card.
		for (int i = 0; i < missingNums.Length; i++) {
			chordsAudioDrags[missingNums[i]].audioPlay.SetAudioClip(null);
			chordsAudioDrags [missingNums [i]].childText.text = string.Empty;
			chordsAudioDrags [missingNums [i]].targetFourthGameDrag = null;
			chordsAudioDrags [missingNums [i]].isHasAudio = false;
			chordsAudioDrags[missingNums[i]].gameObject.SetActive (false);
		}

		choiceAudioDrags [0].audioPlay.SetAudioClip (choiceAudios1 [index]);
		choiceAudioDrags [1].audioPlay.SetAudioClip (choiceAudios2 [index]);


		// Both choice cards are shown again at their home positions.
		for (int i = 0; i < choiceAudioDrags.Length; i++) {
			choiceAudioDrags [i].SetActive (true);
			choiceAudioDrags [i].ResetAchoredPosition ();
		}


		// The background keeps errorColor until a right answer or the reveal after a wrong one.
		chordsAudioImageBGImgae.color = errorColor;
		submitBtnGo.SetActive (false);
		choicesGo.SetActive (true);
		choicesBgGo.SetActive (true);

			resultImage.gameObject.SetActive (false);

		selectedFourthGameDrag = null;
	}

	public override void OnClose ()
	{
	}

	/// <summary>
	/// If the slot already holds a card, that card is moved to the slot's position and shown again,
	/// which puts it back in play before the slot takes the new clip and label.
	/// </summary>
	public void SetSelectedResultNum(FourthGameDrag fourthGameDrag, int selectedIndex)
	{
		if (chordsAudioDrags [selectedIndex].targetFourthGameDrag != null) {
			chordsAudioDrags [selectedIndex].targetFourthGameDrag.thisRTF.anchoredPosition = chordsAudioDrags [selectedIndex].thisRTF.anchoredPosition;
			chordsAudioDrags [selectedIndex].targetFourthGameDrag.SetActive (true);
			chordsAudioDrags [selectedIndex].targetFourthGameDrag = null;
		}
		chordsAudioDrags [selectedIndex].audioPlay.SetAudioClip (fourthGameDrag.audioPlay.GetAudioClip ());
		chordsAudioDrags[selectedIndex].childText.text = fourthGameDrag.childText.text;
		chordsAudioDrags [selectedIndex].targetFourthGameDrag = fourthGameDrag;

		// The slot's child 1 and that child's first child are recoloured here, and PlayProcess
		// reverses these two colours on slots 1 and 2.
		chordsAudioDrags [selectedIndex].transform.GetChild (1).GetComponent<Image> ().color = Color.white;
		chordsAudioDrags[selectedIndex].transform.GetChild(1).GetChild(0).GetComponent<Image>().color = rightColor;
		chordsAudioDrags[selectedIndex].gameObject.SetActive (true);

		// The method stops while any missing slot is still empty. With missingNums {1, 2} and only
		// slot 1 filled, nothing plays yet.
		for (int i = 0; i < missingNums.Length; i++) {
			if (chordsAudioDrags [missingNums [i]].audioPlay.GetAudioClip () == null) {
				return;
			}
		}

		// Only slot 1's card is judged, whatever missingNums lists.
		selectedFourthGameDrag = chordsAudioDrags [1].targetFourthGameDrag;
				
		// Restarting by name keeps a repeated completion from overlapping an earlier playback.
		StopCoroutine ("ProcessAfterSelected");
		StartCoroutine ("ProcessAfterSelected");

		submitBtnGo.SetActive (true);
	}
		
	private IEnumerator ProcessAfterSelected()
	{
		// The four slots play in order, each one waiting until the previous one has stopped.
		for (int i = 0; i < chordsAudioDrags.Length; i++) {
			chordsAudioDrags [i].audioPlay.Play ();
			yield return null;
			while (chordsAudioDrags [i].audioPlay.GetIsPlaying()) {
				yield return null;
			}
		}
	}

	public void OnClickSubmit()
	{
		// Stopping the preview sequence keeps it from overlapping the result sound.
		StopCoroutine ("ProcessAfterSelected");
		StopCoroutine ("PlayProcess");
		StartCoroutine ("PlayProcess");
	}

	private IEnumerator PlayProcess()
	{
		chordsAudioDrags [1].gameObject.SetActive (true);
		chordsAudioDrags [1].transform.GetChild (1).GetComponent<Image> ().color = errorColor;
		chordsAudioDrags[1].transform.GetChild(1).GetChild(0).GetComponent<Image>().color = Color.white;
		chordsAudioDrags [2].gameObject.SetActive (true);
		chordsAudioDrags [2].transform.GetChild (1).GetComponent<Image> ().color = errorColor;
		chordsAudioDrags[2].transform.GetChild(1).GetChild(0).GetComponent<Image>().color = Color.white;
		// The labels follow the pick: resultNum 1 in slot 1 puts name 1 in slot 1 and name 2 in
		// slot 2, and any other value swaps them.
		if (selectedFourthGameDrag.resultNum == 1) {
			chordsAudioDrags [1].childText.text = choiceAudio1Names [index];
			chordsAudioDrags [2].childText.text = choiceAudio2Names [index];
		} else {
			chordsAudioDrags [1].childText.text = choiceAudio2Names [index];
			chordsAudioDrags [2].childText.text = choiceAudio1Names [index];
		}
			
		// A right answer adds 100 divided by the number of rounds; with 5 rounds that is 20 per
		// round.
		bool result = selectedFourthGameDrag.resultNum == resultNums [index];
		if (result) {
			score += 100f / resultNums.Length;
			resultImage.color = rightColor;
			Image image = resultImage.transform.GetChild (0).GetComponent<Image> ();
			image.sprite = rightSprite;
			image.SetNativeSize ();
			chordsAudioImageBGImgae.color = rightColor;
			resultAudioSource.clip = rightClip;
		}
		else {
			resultImage.color = errorColor;
			Image image = resultImage.transform.GetChild (0).GetComponent<Image> ();
			image.sprite = errorSprite;
			image.SetNativeSize ();
			resultAudioSource.clip = errorClip;
		}
		choicesGo.SetActive (false);
		choicesBgGo.SetActive (false);
		submitBtnGo.SetActive (false);
		resultImage.gameObject.SetActive (true);
		resultAudioSource.Play ();

		yield return null;
		while (resultAudioSource.isPlaying) {
			yield return null;
		}
		// On a wrong answer, slots 1 and 2 get the clips in the order opposite to the pick. The
		// result image is hidden, and the whole sequence replays so the player hears the other
		// order.
		if (!result) {
			if (selectedFourthGameDrag.resultNum == 1) {
				chordsAudioDrags [1].audioPlay.SetAudioClip (choiceAudios2[index]);
				chordsAudioDrags [1].childText.text = choiceAudio2Names [index];

				chordsAudioDrags [2].audioPlay.SetAudioClip (choiceAudios1[index]);
				chordsAudioDrags [2].childText.text = choiceAudio1Names [index];
			} else {
				chordsAudioDrags [1].audioPlay.SetAudioClip (choiceAudios1[index]);
				chordsAudioDrags [1].childText.text = choiceAudio1Names [index];

				chordsAudioDrags [2].audioPlay.SetAudioClip (choiceAudios2[index]);
				chordsAudioDrags [2].childText.text = choiceAudio2Names [index];
			}
			resultImage.gameObject.SetActive (false);
			chordsAudioImageBGImgae.color = rightColor;
			yield return new WaitForSeconds (0.2f);

			for (int i = 0; i < chordsAudioDrags.Length; i++) {
				chordsAudioDrags [i].audioPlay.Play ();
				yield return null;
				while (chordsAudioDrags [i].audioPlay.GetIsPlaying()) {
					yield return null;
				}
			}
		}

		// After the last round, index is left equal to resultNums.Length, the score is sent and
		// shown with up to two decimals, and the score panel opens.
		index++;
		if (index >= resultNums.Length) {
			Debug.Log ("*******************open score panel");
			SendGameScore();
			scoreText.text = scoreStr + score.ToString("0.##");
			OpenScorePanel ();
		} else {
			RefreshView ();
		}
	}


}
