/*
 * Lets the user replace their avatar. Tapping the avatar slides a select board into view, and its
 * camera or album button starts a chain of Android permission requests whose results come back as
 * string callbacks named on this GameObject. On success a native picker is called with a mode flag
 * (0 on the camera path, 1 on the album path) and reports the chosen file path to
 * PhotoPickerCallback. That method reads the file and uploads it, and the server's reply leads to
 * downloading the returned avatar URL into the current user's texture and the texture pool. The
 * flags isSelectBoardShow and isSelectDoingTween gate the board tweens so only one runs at a time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.IO;

public class AvatarWidgetView_Profile : WidgetViewBase{

    RectTransform selectBoardRtf; //底部选择框
    Button avatarButton;          //更换头像按钮

    Image avatarImage;

    Button cameraButton;          //拍照按钮
    Button albumButton;           //从相册选择按钮

    /// <summary>
    /// Handles to the current Unity Android activity and to the native helper class whose static
    /// getPhoto opens the picker.
    /// </summary>
    AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    AndroidJavaObject photoUtils = new AndroidJavaClass("com.zenvarel.milulib.Utils");

	/// <summary>
	/// These Y offsets match the literals used in ShowSelectBoard (-355) and HideSelectBoard
	/// (-220).
	/// </summary>
	float selectBoardShowAnchorPosY = -355f;
	float selectBoardHideAnchorPosY = -220f;

    bool isSelectBoardShow; //选择框是否显示
    bool isSelectDoingTween; //选择框正往目标位置移动

    string photoPath;
    byte[] buffur;

    protected override void Init()
    {
        selectBoardRtf = this.transform.Find("SelectBoard") as RectTransform;
        avatarButton = this.transform.Find("Avatar").GetComponent<Button>();

        cameraButton = selectBoardRtf.Find("Camera").GetComponent<Button>();
        albumButton = selectBoardRtf.Find("Album").GetComponent<Button>();

        avatarImage = this.avatarButton.GetComponent<Image>();

        avatarButton.onClick.AddListener(OnAvatarClick);
        cameraButton.onClick.AddListener(OnCameraButtonClick);
        albumButton.onClick.AddListener(OnAlbumButtonClick);

        selectBoardRtf.anchoredPosition = new Vector2(selectBoardRtf.anchoredPosition.x, this.selectBoardHideAnchorPosY);
        isSelectBoardShow = false;
        isSelectDoingTween = false;
    }

    void Update()
    {
        // Any release of the primary button or touch while the board is fully shown starts a hide,
        // including the release of a tap on the camera or album button.
        if (isSelectBoardShow && Input.GetMouseButtonUp(0))
        {
            HideSelectBoard();
        }
    }

    public override void Show()
    {

    }

    public override void Hide()
    {

    }

    public override void UpdateView()
    {

    }

    void OnAvatarClick()
    {
        // Clicks during a tween are ignored, and a click while the board is already shown does
        // nothing here because Update hides it instead.
        if (isSelectDoingTween)
            return;

        if (!isSelectBoardShow)
        {
            ShowSelectBoard();
        }
    }

    void ShowSelectBoard()
    {
        if (isSelectDoingTween)
            return;
        // The click event is sent only when the canvas manager reports the profile panel as
        // present.
        if (app.canvasManager.Contains(MiraPanel.ProfilePanel))
        {
            UmengSender.Send_Click("账户-头像");
        }
        isSelectDoingTween = true;

        // isSelectBoardShow flips only when the tween completes, so Update cannot start a hide
        // while the board is still sliding in.
        this.selectBoardRtf.DOAnchorPosY(-355, 0.4f).OnComplete(() =>{
            isSelectDoingTween = false;
            isSelectBoardShow = true;
        });


    }
    
    void HideSelectBoard()
    {
        if (isSelectDoingTween)
            return;


        isSelectDoingTween = true;

        this.selectBoardRtf.DOAnchorPosY(-220, 0.4f).OnComplete(() =>
        {
            isSelectDoingTween = false;
            isSelectBoardShow = false;
        });
    }

    public void OnCameraButtonClick()
    {
        Debug.Log("调用拍照接口");
        // Each permission request names this GameObject and a method, and the result arrives later
        // as a string passed to that method.
        PermissionUtils.AskPermission(base.name, "androidCameraRWPermissionCallback", 3);
    }


    public void OnAlbumButtonClick()
    {
        Debug.Log("调用相册接口");
        PermissionUtils.AskPermission(base.name, "androidAblumeRWPermissinCallback", 3);
    }

    public void androidCameraRWPermissionCallback(string state) {
        // The camera path needs two grants: this callback asks for a second permission, and
        // cameraPermissed then opens the picker in mode 0.
        if (state.Equals(PermissionUtils.SUCCESS))
            PermissionUtils.AskPermission(base.name, "cameraPermissed", 1);
        else
            this.PhotoPickerCallback(string.Empty);
    }

    public void androidAblumeRWPermissinCallback(string state) {
        if (state.Equals(PermissionUtils.SUCCESS))
            photoUtils.CallStatic("getPhoto", activity, base.name, "PhotoPickerCallback",1);
        else
            this.PhotoPickerCallback(string.Empty);
    }

    public void cameraPermissed(string state) {
        if (state.Equals(PermissionUtils.SUCCESS))
            photoUtils.CallStatic("getPhoto", activity, base.name, "PhotoPickerCallback",0);
        else
            this.PhotoPickerCallback(string.Empty);
    }
    private void PhotoPickerCallback(string photoPath)
    {
        // A null path logs a failure, an empty string returns silently, and only a non-empty path
        // starts the upload.
        if (photoPath != null)
        {
            if (photoPath.Length != 0)
            {
                StartCoroutine(PhotoUpLoad(photoPath));
            }
        }
        else {
            Debug.Log("调用相册失败");
        }
    }
    private IEnumerator PhotoUpLoad(string photoPath)
    {
        buffur = null;
        // The whole file is read synchronously into buffur before the coroutine yields one frame.
        FileStream fs = new FileStream(photoPath, FileMode.Open, FileAccess.Read);
        buffur = new byte[fs.Length];
        fs.Read(buffur, 0, buffur.Length);
        fs.Close();

        yield return null;
        Debug.LogError("packll byte lenght = " + buffur.Length);
        var op = new Http_UploadImage();
        op.userId = app.userManager.me.id;
        // The bytes are sent as an "image" form field named "avatar", alongside the current user's
        // id.
        op.binaryData = new BinaryData("image", buffur, "avatar", "multipart/form-data");
        op.SetRecieveHandle(UploadImageCallback);
        app.server.TransferData<Http_UploadImage, Json_UploadImage>(op);
    }

    private void UploadImageCallback(Json_UploadImage data) {
        Debug.Log("uploadImageCallback");
        // The server's reply carries the stored avatar URL, which is fetched back rather than
        // reusing the local bytes.
        DownloadAvatarImage(data.avatar);
    }

    public void DownloadAvatarImage(string url)
    {
        StartCoroutine(LoadAvatarAsync(url));
    }

    IEnumerator LoadAvatarAsync(string url)
    {
        // A null or empty URL ends the coroutine without touching the user's texture.
        if (string.IsNullOrEmpty(url))
            yield break;

        WWW www = new WWW(url);
        yield return www;

        app.userManager.me.AvatarTex = www.texture;
        // The downloaded texture is also cached in the pool under its URL.
        GameObjectPool.Instance.AddTextureToPool(url, www.texture);
    }
}
