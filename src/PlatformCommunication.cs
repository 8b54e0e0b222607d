/*
 * Bridges the game to Android and to WeChat sharing through a lazily created singleton that
 * survives scene loads. Clipboard and toast calls run static methods on a Java utility class and
 * pass the current Unity activity. The share calls build a webpage ShareContent from a JSON object
 * and send it through ShareSDK.
 */
using UnityEngine;
using cn.sharesdk.unity3d;
using SimpleJson;

public class PlatformCommunication : MonoBehaviour
{
    static PlatformCommunication _instance = null;
    #region Unity通信
    /// <summary>
    /// These initializers run when the component is added in getInstance, so they need the Android
    /// Java bridge; the activity is read from UnityPlayer's static currentActivity field.
    /// </summary>
    private AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    private AndroidJavaObject androidUtils = new AndroidJavaClass("com.zenvarel.ixmefen.Utils");

    public static PlatformCommunication getInstance()
    {
        if(_instance == null)
        {
            _instance = new GameObject("__PlatformCommunication").AddComponent<PlatformCommunication>();
        }
        return _instance;
    }
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    public void requestIOS_Ali_Pay(string orderInfo, string orderId)
    {
        
    }

    public void copy2ClipBoard(string txt2Copy)
    {
        androidUtils.CallStatic("copyToClipboard", activity, txt2Copy);
    }

    public void alert(string title, string msg, string oneBtnTxt)
    {
        androidUtils.CallStatic("showToast", activity, msg);
    }

    public void wxShareToOne(JsonObject data)
    {
        ShareContent content = new ShareContent();
        // The data must hold imgUrl, pageUrl, title and msg; wxShareToFriendsZone reads the same
        // keys and differs only by targeting WeChat Moments.
        content.SetImageUrl((string)data["imgUrl"]);
        content.SetUrl((string)data["pageUrl"]);
        content.SetTitle((string)data["title"]);
        content.SetText((string)data["msg"]);
        content.SetShareType(ContentType.Webpage);    //分享Web页面
        ShareSDK.getInstance().ShareContent(PlatformType.WeChat, content);
    }
    public void wxShareToFriendsZone(JsonObject data)
    {
        ShareContent content = new ShareContent();
        content.SetImageUrl((string)data["imgUrl"]);
        content.SetUrl((string)data["pageUrl"]);
        content.SetTitle((string)data["title"]);
        content.SetText((string)data["msg"]);
        content.SetShareType(ContentType.Webpage);    //分享Web页面
        ShareSDK.getInstance().ShareContent(PlatformType.WeChatMoments, content);
    }
    #endregion
}
