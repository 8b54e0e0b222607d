/*
 * Fills a quote card from a ShareImage record and lays it out. SetText copies the background
 * colour, both texts with '^' turned into line breaks, and the artist label's text, position and
 * size, then starts SetView. SetView waits until the end of the frame before reading the text
 * rects' sizes. It then sizes the background to wrap both text blocks with padding and stacks the
 * Chinese text under the English. Finally it pins the background's top edge to the canvas's left,
 * centre or right according to alignType.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Quote : MiraElement
{
    public Image bg = default;
    public Text textEn = default;
    public Text textCn = default;
    public Text textArtistName = default;
    public RectTransform textEnRect = default;
    public RectTransform textCnRect = default;
    public RectTransform bgRect = default;
    public RectTransform artistNameRect = default;
    ContentSizeFitter csf = default;
    float bg_Y_axis = -172f;
    float bottomSpace = 40f;
    float topSpace = 80f;
    float textSpace = 20f;
    float sideSpace = 30f;

    public void SetText(ShareImage shareImage)
    {
        bg.color = shareImage.color;
        textEn.text = shareImage.content_en.Replace('^', '\n');
        // An empty translation clears the Chinese text.
        if (!string.IsNullOrEmpty(shareImage.content_cn))
        {
            textCn.text = shareImage.content_cn.Replace('^', '\n');
        }
        else
        {
            textCn.text = string.Empty;
        }
        textArtistName.text = shareImage.artistName;
        artistNameRect.anchoredPosition = new Vector2(shareImage.artistNameXAxis, shareImage.artistNameYAxis);
        // The record's font size is tripled, e.g. 12 becomes 36.
        textArtistName.fontSize = shareImage.artistFontsize * 3;
        // Started by name, so alignType goes in as the coroutine's single argument; each SetText
        // call starts another coroutine.
        StartCoroutine("SetView", shareImage.contentTextAlign);
    }

    IEnumerator SetView(int alignType)
    {
        yield return new WaitForEndOfFrame();
        RectTransform canvasRect = app.GetComponent<Canvas>().GetComponent<RectTransform>();
        // Width is the wider text plus sideSpace on both sides, e.g. English 400 and Chinese 300
        // give 400 + 60 = 460.
        float bg_width = textEnRect.sizeDelta.x > textCnRect.sizeDelta.x ? textEnRect.sizeDelta.x + sideSpace * 2 : textCnRect.sizeDelta.x + sideSpace * 2;
        // Height stacks both texts with the top, bottom and middle gaps, e.g. 100 + 50 + 40 + 80 +
        // 20 = 290.
        float bg_height = textEnRect.sizeDelta.y + textCnRect.sizeDelta.y + bottomSpace + topSpace + textSpace;

        // With a height of 290, the English text sits at y = 145 - 80 = 65.
        textEnRect.anchoredPosition = new Vector2(0, bg_height / 2 - topSpace);
        // The Chinese text goes below by the English height plus textSpace, e.g. 65 - 100 - 20 =
        // -55.
        textCnRect.anchoredPosition = new Vector2(0, textEnRect.anchoredPosition.y - textEnRect.sizeDelta.y - textSpace);
        bgRect.sizeDelta = new Vector2(bg_width, bg_height);
        // 0 means left and 1 means centre; any other value means right. The pivot's y stays at 1,
        // and the vertical position is kept.
        if (alignType == 0)
        {
            bgRect.pivot = new Vector2(0, 1);
            // With the pivot on the card's left edge, that edge is placed at minus half the canvas
            // width.
            bgRect.anchoredPosition = new Vector2(-canvasRect.sizeDelta.x / 2, bgRect.anchoredPosition.y);
        }
        else if (alignType == 1)
        {
            bgRect.pivot = new Vector2(0.5f, 1);
            bgRect.anchoredPosition = new Vector2(0, bgRect.anchoredPosition.y);
        }
        else
        {
            bgRect.pivot = new Vector2(1, 1);
            bgRect.anchoredPosition = new Vector2(canvasRect.sizeDelta.x / 2, bgRect.anchoredPosition.y);
        }
    }
}
