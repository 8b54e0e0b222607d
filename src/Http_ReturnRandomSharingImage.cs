/*
 * Describes a GET request to the random sharing-background-image endpoint that waits for a reply,
 * together with the serializable classes the JSON reply maps onto: an image link plus a customized
 * payload of layout settings.
 */
using System;

[Serializable]
public class Http_ReturnRandomSharingImage : HttpOperate<Json_ReturnRandomSharingImage>
{
    public string imageType;        //Plain(统一v2.0之前的分享图作为typelei预留值);Classic,Gold,Diamond,Shape,Classichine

    public override string URL
    {
        get { return "sharingBackgroundImage/listOneRandom"; }
    }

    public override bool isPost
    {
        get { return false; }
    }

    public override bool needToWaitReturnData
    {
        get { return true; }
    }
}

//从服务器返回的Json数据对应到C#中的类模型
[Serializable]
public class Json_ReturnRandomSharingImage
{
    public string link;
    /// <summary>
    /// Holds the text, colour, alignment and artist-name placement for the image, all as strings.
    /// </summary>
    public Json_CustomizedPayload customizedPayload;
}

[Serializable]
public class Json_CustomizedPayload
{
    public string contentPayload;
    public string color;
    public string contentTextAlign;
    public string artistName;
    /// <summary>
    /// The axis positions and the font size are strings like every other payload field, so any
    /// numeric use of them needs parsing first.
    /// </summary>
    public string artistNameXAxis;
    public string artistNameYAxis;
    public string imageType;
    public string artistNameFontSize;
}
