/*
 * Shows details for the level whose index is stored in PlayerPrefs under "levelNum": its name, its
 * courses' names joined into one line, and its description. OnOpen takes the level list cached on
 * playgroundManager, or requests it from the server; both paths reach OnGetLevels, which also
 * caches the list for later opens. A level above the player's current level number gets the
 * preview background, which a coroutine grows from 391.4 to panelMaxLength before the eye
 * animation, description and gift button appear. A reached level gets the pass background, filled
 * at once. The gift button shows only when the spoiler purchase switch is on and the study plan
 * product is not yet bought.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class LevelSpoilerPanel : Panel
{
    private RectTransform bgRect;
    private Text stationText;
    private Text titleText;
    private Text descriptionText;
    private BlinkEye blinkEye;

    private RectTransform passBgRect;
    private Text pass_stationText;
    private Text pass_titleText;
    private Text pass_descriptionText;

    private GameObject giftGo;

    /// <summary>
    /// Final height of the preview background; PullDownWindowAnim grows bgRect up to this value and
    /// then snaps to it exactly.
    /// </summary>
    private float panelMaxLength = 818.5f;
    #region Unity API
    private void Awake()
    {
        // All three child objects start hidden so that OnGetLevels turns on only the layout that
        // fits the player's progress.
        transform.Find("bg").gameObject.SetActive(false);
        transform.Find("passBg").gameObject.SetActive(false);
        transform.Find("Gift").gameObject.SetActive(false);
        // Relies on child order: index 0 must be the preview background and index 1 the pass
        // background, so reordering the children swaps the two layouts.
        bgRect = transform.GetChild(0).GetComponent<RectTransform>();
        blinkEye = bgRect.FindChild<Transform>("EyesImage").GetComponent<BlinkEye>();
        stationText = bgRect.FindChild<Transform>("StationText").GetComponent<Text>();
        titleText = bgRect.FindChild<Transform>("TitleText").GetComponent<Text>();
        descriptionText = bgRect.FindChild<Transform>("Description").GetComponent<Text>();

        passBgRect = transform.GetChild(1).GetComponent<RectTransform>();
        pass_stationText = passBgRect.FindChild<Transform>("StationText").GetComponent<Text>();
        pass_titleText = passBgRect.FindChild<Transform>("TitleText").GetComponent<Text>();
        pass_descriptionText = passBgRect.FindChild<Transform>("Description").GetComponent<Text>();

        giftGo = transform.FindChild<Transform>("Gift").gameObject;
    }
    #endregion



    #region API

    public override void OnOpen()
    {
        // A non-null cached list skips the server request entirely.
        if (app.playgroundManager.GetLevels() != null)
        {
            OnGetLevels(app.playgroundManager.GetLevels());
        }
        else
        {
            Http_Levels request = new Http_Levels();
            request.SetRecieveHandle(OnGetLevels);
            // The level list is requested for the instrument currently selected in GlobalData.
            request.instrumentName = GlobalData.CurrInstrument.ToString();
            request.SetHttpErrorHandle(OnHttpError);
            ServerInterface.Instance.TransferData<Http_Levels, Json_Levels>(request);
        }
    }


    #endregion

    #region 按钮事件

    public void OnClickGift()
    {
        PopMe();
        app.canvasManager.PushPanel(MiraPanel.GiftBagPanel);
    }
    #endregion

    #region 网络回调
    private void OnHttpError(string msg)
    {
        // The panel closes itself before the message box shows, so no empty panel stays open after
        // a failed request.
        PopMe();
        MessageBox.Instance.Show(true)
            .Set("Level信息获取失败", "好     的", MessageBoxPanel.Style.Blue);
    }

    private void OnGetLevels(Json_Levels data)
    {
        app.playgroundManager.SetLevels(data);
        // PlayerPrefs returns 0 for a key that was never saved, so the first level is shown by
        // default.
        int levelNum = PlayerPrefs.GetInt("levelNum");
        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        // Puts an enumeration comma before every name but the first; for courses A, B and C the
        // title reads A、B、C.
        for (int i = 0; i < data.levels[levelNum].courses.Length; i++)
        {
            if (i != 0)
                builder.Append("、");
            builder.Append(data.levels[levelNum].courses[i].chineseName);
        }
        
        // Only a strictly lower player level means the level is not reached yet; an equal or
        // higher level uses the pass layout.
        if (app.userManager.me.myLevel.LevelNum < levelNum)
        {
            //概览
            bgRect.gameObject.SetActive(true);
            // Resets to the collapsed height so the pull-down animation starts from 391.4 rather
            // than from a height left by an earlier run.
            bgRect.sizeDelta = new Vector2(bgRect.sizeDelta.x, 391.4f);
            stationText.text = data.levels[levelNum].chineseName;
            titleText.text = builder.ToString();
            // Descriptions use '^' as their line-break marker, and each one becomes a newline
            // here.
            descriptionText.text = data.levels[levelNum].description.Replace('^', '\n');
            
            PullDownWindow();
        }
        else
        {
            passBgRect.gameObject.SetActive(true);
            pass_stationText.text = data.levels[levelNum].chineseName;
            pass_titleText.text = builder.ToString();
            pass_descriptionText.text = data.levels[levelNum].description.Replace('^', '\n');
            pass_descriptionText.transform.parent.gameObject.SetActive(true);
            if (app.userManager.me.spoilerPurchaseSwitch && !app.userManager.me.isStudyPlanProductPurchased)
            {
                giftGo.SetActive(true);
            }
            else
            {
                giftGo.SetActive(false);
            }
        }
    }
    #endregion

    public override void OnClose()
    {
        
    }

    public void PullDownWindow() {
        // Started by name, so StopCoroutine with the same string can stop it.
        StartCoroutine("PullDownWindowAnim");
    }

    System.Collections.IEnumerator PullDownWindowAnim() {

        // Waits 0.3 s before growing; at 1500 units per second, growing from 391.4 to 818.5 takes
        // about 0.28 s.
        yield return new WaitForSeconds(0.3f);
        float speed = 1500;
        while (bgRect.sizeDelta.y < panelMaxLength) {
            bgRect.sizeDelta = new Vector2(bgRect.sizeDelta.x, bgRect.sizeDelta.y + Time.deltaTime * speed);
            yield return 0;
        }
        
        // The last frame's step usually overshoots the limit, so the height is clamped back to
        // exactly panelMaxLength.
        bgRect.sizeDelta = new Vector2(bgRect.sizeDelta.x, panelMaxLength);
        // The eye animation, description and gift button appear only once the window is fully
        // open.
        blinkEye.StartEye();
        descriptionText.gameObject.SetActive(true);
        if (app.userManager.me.spoilerPurchaseSwitch && !app.userManager.me.isStudyPlanProductPurchased)
        {
            giftGo.SetActive(true);
        }
        else
        {
            giftGo.SetActive(false);
        }
    }
}
