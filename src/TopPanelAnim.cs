/*
 * Intro for the top panel. Init hides every element or moves it off its final spot. StartAnim
 * builds one DOTween sequence that brings them back in stages: the study panel and character slide
 * in, the practice and play blocks fade, widen and scale up, then the arrows, words and pin arrive
 * together. Init has to run first, because each tween animates from the current value.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TopPanelAnim : MonoBehaviour
{

    [SerializeField] RectTransform studyRtf, studyArrorRtf, characterRtf;
    [SerializeField] RectTransform practiceInnerCircleRtf, practiceOutCircleRtf, practiceArrorRtf;
    [SerializeField] CanvasGroup practiceCg;
    [SerializeField] RectTransform playInnerCircleRtf, playOutCircleRtf, playArrorRtf, playBg1Rtf, playBg2Rtf;
    [SerializeField] Image studyWordsImage, practiceWordsImage, playWordsImage;
    [SerializeField] Image pinImage;
    [SerializeField] RectTransform pinRtf;

    public void Init()
    {
        // Both start 2000 units to the left and slide in to x -590 and -135.
        studyRtf.anchoredPosition = new Vector2(-2000, 10);
        characterRtf.anchoredPosition = new Vector2(-2000, 10);
        practiceCg.alpha = 0;
        practiceInnerCircleRtf.localScale = Vector3.zero;
        practiceOutCircleRtf.localScale = Vector3.zero;
        // The play backgrounds start with zero width and widen to 594 and 118, at a fixed height
        // of 513.
        playBg1Rtf.sizeDelta = new Vector2(0, 513);
        playBg2Rtf.sizeDelta = new Vector2(0, 513);
        playInnerCircleRtf.localScale = Vector3.zero;
        playOutCircleRtf.localScale = Vector3.zero;
        studyArrorRtf.localScale = Vector2.zero;
        practiceArrorRtf.localScale = Vector2.zero;
        playArrorRtf.localScale = Vector2.zero;
        studyWordsImage.color = new Color(1, 1, 1, 0);
        practiceWordsImage.color = new Color(1, 1, 1, 0);
        playWordsImage.color = new Color(1, 1, 1, 0);
        pinImage.color = new Color(1, 1, 1, 0);
        // The pin starts turned -45 degrees and rotates back to 0 while it fades in.
        pinRtf.localRotation = Quaternion.Euler(0, 0, -45);
    }

    /// <summary>
    /// Every time and duration is divided by speed, so speed 2 halves the whole intro.
    /// beforeEndCallback fires with the last stage, at (delay + 1.6) / speed. endCallback is
    /// appended after the longest tweens; the two pin tweens end at (delay + 2.6) / speed, which
    /// with delay 0 and speed 2.2 is about 1.18 s.
    /// </summary>
    public void StartAnim(float delay, float speed, TweenCallback beforeEndCallback, TweenCallback endCallback)
    {
        Sequence sequence = DOTween.Sequence();
        sequence.SetDelay(delay / speed);

        Tween studyRtfTween = studyRtf.DOAnchorPos(new Vector2(-590, 10), 0.4f / speed);
        Tween characterRtfTween = characterRtf.DOAnchorPos(new Vector2(-120 - 11 - 4, 10), 0.4f / speed);
        Tween practiceCgTween = practiceCg.DOFade(1, 1.0f / speed);
        Tween practiceInnerCircleRtfTween = practiceInnerCircleRtf.DOScale(Vector3.one, 0.3f / speed);
        Tween practiceOutCircleRtfTween = practiceOutCircleRtf.DOScale(Vector3.one, 0.4f / speed);
        Tween playBg1RtfTween = playBg1Rtf.DOSizeDelta(new Vector2(594, 513), 0.5f / speed);
        Tween playBg2RtfTween = playBg2Rtf.DOSizeDelta(new Vector2(118, 513), 0.1f / speed);
        Tween playInnerCircleRtfTween = playInnerCircleRtf.DOScale(Vector3.one, 0.3f / speed);
        Tween playOutCircleRtfTween = playOutCircleRtf.DOScale(Vector3.one, 0.8f / speed);
        Tween studyArrorRtfTween = studyArrorRtf.DOScale(Vector2.one, 0.3f / speed);
        Tween practiceArrorRtfTween = practiceArrorRtf.DOScale(Vector2.one, 0.2f / speed);
        Tween playArrorRtfTween = playArrorRtf.DOScale(Vector2.one, 0.3f / speed);
        Tween studyWordsTween = studyWordsImage.DOColor(Color.white, 0.3f / speed);
        Tween practiceWordsTween = practiceWordsImage.DOColor(Color.white, 0.3f / speed);
        Tween playWordsTween = playWordsImage.DOColor(Color.white, 0.3f / speed);
        Tween pinTween = pinImage.DOColor(Color.white, 1.0f / speed);
        Tween pinRtfTween = pinRtf.DORotate(Vector3.zero, 1.0f / speed);

        // Stage starts in unscaled seconds: 0 for the study panel, 0.2 for the character, 0.6 for
        // the practice fade and play backgrounds, 0.8 for the practice circles, 1.0 for the play
        // circles, and 1.6 for the arrows, words and pin.
        sequence.Insert(delay / speed, studyRtfTween);
        sequence.Insert((delay + 0.2f) / speed, characterRtfTween);
        sequence.Insert((delay + 0.6f) / speed, practiceCgTween);
        sequence.Insert((delay + 0.6f) / speed, playBg1RtfTween);
        sequence.Insert((delay + 0.6f) / speed, playBg2RtfTween);
        sequence.Insert((delay + 0.8f) / speed, practiceInnerCircleRtfTween);
        sequence.Insert((delay + 0.8f) / speed, practiceOutCircleRtfTween);
        sequence.Insert((delay + 1.0f) / speed, playInnerCircleRtfTween);
        sequence.Insert((delay + 1.0f) / speed, playOutCircleRtfTween);
        sequence.Insert((delay + 1.6f) / speed, studyArrorRtfTween);
        sequence.Insert((delay + 1.6f) / speed, practiceArrorRtfTween);
        sequence.Insert((delay + 1.6f) / speed, playArrorRtfTween);
        sequence.Insert((delay + 1.6f) / speed, studyWordsTween);
        sequence.Insert((delay + 1.6f) / speed, practiceWordsTween);
        sequence.Insert((delay + 1.6f) / speed, playWordsTween);
        sequence.Insert((delay + 1.6f) / speed, pinTween);
        sequence.Insert((delay + 1.6f) / speed, pinRtfTween);



        sequence.InsertCallback((delay + 1.6f) / speed, beforeEndCallback);
        sequence.AppendCallback(endCallback);
        sequence.PlayForward();
    }
}
