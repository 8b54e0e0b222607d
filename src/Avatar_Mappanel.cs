/*
 * Shows the signed-in user's nickname and level on the map avatar, then widens a background so it
 * fits the name. Start fills both texts and starts a coroutine that waits until the end of the
 * frame, so the name rect's width reflects the new text before the background is sized.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Avatar_Mappanel : MiraElement
{
    public RectTransform bgRect;
    public RectTransform userNameRect;
    public Text nickName;
    public Text level;

    private float textMinLength = 50f;
    private float bgWidthMinLength = 320f;

    void Start()
    {
        MiraUser me = app.userManager.me;
        nickName.text = me.NickName;
        level.text = string.Format("Lv.<size=45>{0}</size>", me.myLevel.LevelNum);
        SetSuitableBgWidth();
    }

    /// <summary>
    /// 根据名称长度设置合适的背景宽度
    /// </summary>
    public void SetSuitableBgWidth()
    {
        StartCoroutine(SetSuitableBgWidthAsync());
    }

    IEnumerator SetSuitableBgWidthAsync()
    {
        yield return new WaitForEndOfFrame();
        // The background is the minimum width plus whatever the name exceeds 50 by. For example, a
        // name 130 wide gives 320 + 80 = 400, and a name 40 wide clamps to 0 and gives 320.
        float textLengthDelta = userNameRect.rect.width - textMinLength;

        if (textLengthDelta < 0f)
        {
            textLengthDelta = 0f;
        }
        bgRect.sizeDelta = new Vector2(bgWidthMinLength + textLengthDelta, bgRect.sizeDelta.y);
    }
}
