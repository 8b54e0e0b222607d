/*
 * Turns a random sharing-image response into typed fields. The constructor copies the link and
 * parses each string field of customizedPayload into text, a Color, ints and floats. The two
 * private helpers split the content into two language texts and read an "r,g,b,a" string as a
 * Color. sprite is not filled here.
 */
using Api;
using System.Globalization;
using UnityEngine;

public class ShareImage
{
    public string link;
    public string content_en;
    public string content_cn;
    public Color color;
    public int contentTextAlign;
    public string artistName;
    public float artistNameXAxis;
    public float artistNameYAxis;
    public int imageType;
    public int artistFontsize;
    public Sprite sprite;

    public ShareImage()
    {

    }

    /// <summary>
    /// int.Parse and float.Parse throw on malformed text, so a bad payload makes construction fail
    /// rather than fall back to defaults. The axis values use the invariant culture, so "1.5" reads
    /// the same under any device locale.
    /// </summary>
    public ShareImage(Json_ReturnRandomSharingImage data)
    {
        link = data.link;
        ConvertStrTo2TypeofContent(data.customizedPayload.contentPayload,out content_en,out content_cn);
        color = ConvertStrToColor(data.customizedPayload.color);
        contentTextAlign = int.Parse(data.customizedPayload.contentTextAlign);
        artistName = data.customizedPayload.artistName;
        artistNameXAxis = float.Parse(data.customizedPayload.artistNameXAxis, CultureInfo.InvariantCulture);
        artistNameYAxis = float.Parse(data.customizedPayload.artistNameYAxis, CultureInfo.InvariantCulture);
        artistFontsize = int.Parse(data.customizedPayload.artistNameFontSize);
        imageType = int.Parse(data.customizedPayload.imageType);
    }

    /// <summary>
    /// Expects four comma-separated parts: RGB on a 0–255 scale and alpha already on 0–1. For
    /// example, "255,128,0,0.5" gives (1, 0.502, 0, 0.5). Any other part count returns white.
    /// </summary>
    private Color ConvertStrToColor(string str)
    {
        string[] arr_str = str.Split(',');
        if (arr_str.Length != 4) {return Color.white;}

        Color color = new Color(
            float.Parse(arr_str[0], CultureInfo.InvariantCulture) / 255f,
            float.Parse(arr_str[1], CultureInfo.InvariantCulture) / 255f,
            float.Parse(arr_str[2], CultureInfo.InvariantCulture) / 255f,
            float.Parse(arr_str[3], CultureInfo.InvariantCulture));
        return color;
    }

    /// <summary>
    /// The content is split on '|'. "Hi|你好" gives en "Hi" and cn "你好". A text with no '|' fills
    /// only en. Three or more parts set both to null, and null or empty input sets both to null and
    /// logs a warning.
    /// </summary>
    private void ConvertStrTo2TypeofContent(string str, out string en, out string cn)
    {
        if (string.IsNullOrEmpty(str))
        {
            en = null;
            cn = null;
            Debug.LogWarning("分享图Content为空");
            return; 
        }
        string[] arr_str = str.Split('|');
        if (arr_str.Length == 2)
        {
            en = arr_str[0];
            cn = arr_str[1];
        }
        else if(arr_str.Length == 1)
        {
            en = arr_str[0];
            cn = null;
        }
        else
        {
            en = null;
            cn = null;
        }
    }
}
