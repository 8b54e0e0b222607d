using UnityEngine;
using cn.sharesdk.unity3d;

public partial class ProfileSharePanel {

	/// <summary>
	/// Shares the card that CaptureAsync saved as ScreenShot.png.
	/// </summary>
	private void Share() {
		ShareContent content = new ShareContent ();
		content.SetTitle (practiceTypeText.text + "：" + isRank100Text.text);
		content.SetText (beyondText.text);
		content.SetImageUrl (Application.persistentDataPath + "/ScreenShot.png");
		app.shareSDK.ShareContent (PlatformType.WeChatMoments, content);
	}
}
