using UnityEngine;
using cn.sharesdk.unity3d;
using SimpleJson;

public partial class SharePanel {

	// Page that /audioShare/createOneFromLink made for the uploaded recording and card.
	private string shareLink = string.Empty;

	/// <summary>
	/// Shares the page of the recording uploaded earlier from this panel; with none yet, the card
	/// is captured and the recording uploaded first.
	/// </summary>
	private void AgainFileLink() {
		if (string.IsNullOrEmpty (shareLink)) {
			audioGameobject.SetActive (false);
			StartCoroutine ("CaptureAsync");
			return;
		}
		ShareContent content = new ShareContent ();
		content.SetTitle (GetShareTitle ());
		content.SetText (beyondText.text);
		content.SetImageUrl (imageDownloadLink);
		content.SetUrl (shareLink);
		content.SetShareType (ContentType.Webpage);
		app.shareSDK.ShareContent (PlatformType.WeChatMoments, content);
	}

	/// <summary>
	/// Shares the captured card alone, without the recording.
	/// </summary>
	private void ImageShare() {
		shareButton.interactable = true;
		ShareContent content = new ShareContent ();
		content.SetTitle (GetShareTitle ());
		content.SetText (beyondText.text);
		content.SetImageUrl (PracticeManager.getInstance ().imagePath);
		app.shareSDK.ShareContent (PlatformType.WeChatMoments, content);
	}

	/// <summary>
	/// Takes the payload of /audioShare/createOneFromLink: its link is the page that plays the
	/// recording under the card, shared as a web page.
	/// </summary>
	private void ShareFileLink(JsonObject payload) {
		app.canvasManager.SetLoadingSplash (false);
		PracticeManager.getInstance ().uploadState = UploadState.uploaded;
		shareLink = (string)payload ["link"];
		AgainFileLink ();
	}

	private string GetShareTitle() {
		return "我在迷鹿音乐弹了《" + _chineseName + "》，得了" + Mathf.FloorToInt (_score * 100f) + "分";
	}
}
