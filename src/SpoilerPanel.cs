/*
 * Course preview window. On open it shows the gift button only when the spoiler purchase switch is
 * on and the study-plan product is not bought. It fills the station, title and description from
 * the current course data. After 0.3 s the background grows from 391.4 to 818.5 units tall at 1500
 * units per second. Then the eyes start blinking and the description appears. Tapping the gift
 * replaces this panel with the gift bag panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SpoilerPanel : Panel
{
    RectTransform bgRect;
    BlinkEye blinkEye;
    Text stationText;
    Text titleText;
    Text descriptionText;
    GameObject giftGo;
    private float panelMaxLength = 818.5f;

    void Awake()
    {
        // Hidden from the start so the description appears only when the pull-down finishes.
        transform.Find("bg/Content/Description").gameObject.SetActive(false);

        bgRect = transform.GetChild(0).GetComponent<RectTransform>();
        blinkEye = bgRect.FindChild<Transform>("EyesImage").GetComponent<BlinkEye>();
        stationText = bgRect.FindChild<Transform>("StationText").GetComponent<Text>();
        titleText = bgRect.FindChild<Transform>("TitleText").GetComponent<Text>();
        descriptionText = bgRect.FindChild<Transform>("Description").GetComponent<Text>();
        giftGo = descriptionText.transform.FindChild<Transform>("Gift").gameObject;
    }

    public override void OnOpen()
    {
        if(app.userManager.me.spoilerPurchaseSwitch && !app.userManager.me.isStudyPlanProductPurchased)
        {
            giftGo.SetActive(true);
        }
        else
        {
            giftGo.SetActive(false);
        }
        // Collapses the background on every open so the animation replays from the same height.
        bgRect.sizeDelta = new Vector2(bgRect.sizeDelta.x, 391.4f);
        MiraCourse data = app.playgroundManager.GetCourseData();
        CourseState state = app.playgroundManager.GetCourseState();
        stationText.text = app.playgroundManager.GetCourseData().chineseName;
        titleText.text = app.playgroundManager.GetCourseData().spoilerTitle;
        // A '^' in the course data marks a line break.
        descriptionText.text = app.playgroundManager.GetCourseData().spoilerDescription.Replace('^', '\n');
        PullDownWindow();

        Http_LogEvent.LogEventToServer("enterSpoilerPanel", "ZENVAREL_MIRAMUSIC_UNITY_NULL");
        
    }
    public override void OnClose()
    {
    }

    public void OnClickGift()
    {
        PopMe();
        app.canvasManager.PushPanel(MiraPanel.GiftBagPanel);
    }

    public void PullDownWindow()
    {
        // Started by method name; each call starts another run.
        StartCoroutine("PullDownWindowAnim");
    }

    #region Coroutine
    private IEnumerator PullDownWindowAnim()
    {
        yield return new WaitForSeconds(0.3f);
        float speed = 1500.0f;
        // The growth from 391.4 to 818.5 at 1500 units per second takes about 0.28 s. The last
        // step can overshoot, which the line after the loop clamps.
        while (bgRect.sizeDelta.y < panelMaxLength)
        {
            bgRect.sizeDelta = new Vector2(bgRect.sizeDelta.x, bgRect.sizeDelta.y + Time.deltaTime * speed);
            // Yielding 0 waits a single frame.
            yield return 0;
        }
        bgRect.sizeDelta = new Vector2(bgRect.sizeDelta.x, panelMaxLength);
        blinkEye.StartEye();
        descriptionText.gameObject.SetActive(true);
    }

    #endregion

}
