/*
 * Shows one of two guide dialogs at a time: the map guide slides a half-dark panel up from below,
 * and the tuner-and-practice guide fades its image and first two texts in with DOTween. Both show
 * paths write the texts and hide the last text line, and after activeTouchScreenTextTime seconds
 * ActiveTouchScreenText shows that line again. Hide reverses whichever guide is active, chosen by
 * whether the map image is active. Start must run before the first show, because it records the
 * panel's shown and hidden positions.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogBox : MonoBehaviour {
    public Image guideMap;
    public Image guideTunerAndPractice;

    public Text guideMap_text1;
    public Text guideMap_text2;

    public Text guideTunerAndPractice_text1;
    public Text guideTunerAndPractice_text2;
    public Text guideTunerAndPractice_text3;

    public RectTransform halfDarkRect;
    /// <summary>
    /// Recorded in Start; the half-dark panel tweens between these two anchored positions.
    /// </summary>
    Vector2 showPos;
    Vector2 hidePos;
    private float animDurition = 0.8f;

    private float activeTouchScreenTextTime = 1.2f;

    void Start() {
        showPos = halfDarkRect.anchoredPosition;
        // The hidden position is one panel height lower; for example, a panel 300 high shown at
        // (0, 0) hides at (0, -300).
        hidePos = halfDarkRect.anchoredPosition + halfDarkRect.sizeDelta.y * Vector2.down;
        halfDarkRect.anchoredPosition = hidePos;
    }

    public void ShowGuideMapBox(string text1, string text2) {
        guideMap.gameObject.SetActive(true);
        guideTunerAndPractice.gameObject.SetActive(false);

        UpdateGuideMapText(text1, text2);
        // The third argument snaps the tweened position to whole numbers.
        halfDarkRect.DOAnchorPos(showPos, animDurition, true);
    }
    public void ShowTunerAndPracticeBox(string text1, string text2, string text3) {
        guideMap.gameObject.SetActive(false);
        guideTunerAndPractice.gameObject.SetActive(true);

        UpdateTunerAndPracticeText(text1, text2, text3);
        guideTunerAndPractice.DOColor(Color.white, animDurition);
    }
    public void Hide() {
        if (guideMap.gameObject.activeSelf) {
            halfDarkRect.DOAnchorPos(hidePos, animDurition, true);

            // The delayed line is turned off at once instead of sliding out with the panel.
            guideMap_text2.gameObject.SetActive(false);
        } else {
            guideTunerAndPractice_text3.gameObject.SetActive(false);

            // Only the first two texts and the image fade to transparent; the third line is
            // deactivated above instead.
            guideTunerAndPractice_text1.DOColor(new Color(1, 1, 1, 0), animDurition);
            guideTunerAndPractice_text2.DOColor(new Color(1, 1, 1, 0), animDurition);
            guideTunerAndPractice.DOColor(new Color(1, 1, 1, 0), animDurition);
        }
    }
    public void UpdateGuideMapText(string text1, string text2) {
        guideMap_text2.gameObject.SetActive(false);
        guideMap_text1.text = text1;
        guideMap_text2.text = text2;
        // Invoke is called by method name; each update schedules its own call, and calls queued
        // earlier stay in place.
        Invoke("ActiveTouchScreenText", activeTouchScreenTextTime);
    }
    public void UpdateTunerAndPracticeText(string text1, string text2, string text3) {
        guideTunerAndPractice_text3.gameObject.SetActive(false);
        guideTunerAndPractice_text1.text = text1;
        guideTunerAndPractice_text2.text = text2;
        guideTunerAndPractice_text3.text = text3;
        // Alpha is set to zero first, so each update fades the texts in from transparent even if
        // they were already showing.
        guideTunerAndPractice_text1.color = new Color(1, 1, 1, 0);
        guideTunerAndPractice_text2.color = new Color(1, 1, 1, 0);
        guideTunerAndPractice_text1.DOColor(Color.white, animDurition);
        guideTunerAndPractice_text2.DOColor(Color.white, animDurition);

        Invoke("ActiveTouchScreenText", activeTouchScreenTextTime);
    }

    void ActiveTouchScreenText() {
        // Both guides' last lines are turned on, whichever guide is showing.
        guideMap_text2.gameObject.SetActive(true);
        guideTunerAndPractice_text3.gameObject.SetActive(true);
    }
}
