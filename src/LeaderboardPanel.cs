/*
 * Shows the leaderboard for the current lesson around the player's location. Opening asks for
 * location permission. On success it uses a stored location, or else starts the device location
 * service, then sends the coordinates, lesson id and instrument to the server. The reply fills the
 * title, the player's own row from local lesson state, and one copied row per entry, with avatars
 * taken from a texture pool or downloaded by coroutine. A denied permission closes the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using System.Globalization;

public class LeaderboardPanel : Panel {
    private GameObject hintImageGo;
    private Text hintText;

    private RectTransform messageBgRTF;
    private RectTransform leaderboardRTF;

    private RectTransform miluRTF;
    private RectTransform bg_triangleRTF;
    private RectTransform bg_squareRtf;

    private RectTransform contentRTF;
    private LeaderboardItem ownRankItem;
    private TextSizeByContent DescribeMessage;
    public Font font;
    private float miluOriginWidth;

    private LessonState lessonState;
    private MiraLesson lessonData;

    /// <summary>
    /// The hint and the leaderboard both start hidden; the hint appears while loading and the list
    /// only when the reply arrives.
    /// </summary>
    void Awake()
    {
        hintImageGo = TransformHelper.FindChild<Transform>(transform, "HintImage").gameObject;
        hintImageGo.SetActive(false);
        hintText = hintImageGo.transform.GetChild(0).GetComponent<Text>();
        messageBgRTF = TransformHelper.FindChild<RectTransform>(transform, "MessageBg");
        leaderboardRTF = TransformHelper.FindChild<RectTransform>(transform, "Leaderboard");
        leaderboardRTF.gameObject.SetActive(false);
        miluRTF = TransformHelper.FindChild<RectTransform>(messageBgRTF, "Milu");
        bg_triangleRTF = TransformHelper.FindChild<RectTransform>(messageBgRTF, "bg_triangle");
        bg_squareRtf = TransformHelper.FindChild<RectTransform>(messageBgRTF, "bg_square");
        contentRTF = TransformHelper.FindChild<RectTransform>(leaderboardRTF, "Content");
        ownRankItem = TransformHelper.FindChild<Transform>(leaderboardRTF, "OwnRank").GetComponent<LeaderboardItem>();
        DescribeMessage = TransformHelper.FindChild<Transform>(messageBgRTF, "DescribeMessage").GetComponent<TextSizeByContent>();
    }

    public override void OnClose()
    {

    }

    /// <summary>
    /// A location already stored on the user skips GPS entirely; otherwise StartGPS is started by
    /// name.
    /// </summary>
    public void absOpen()
    {
        if (app.userManager.me.location != null)
        {
            hintImageGo.SetActive(true);
            hintText.text = "正在获取排行榜...";
            Init(app.userManager.me.location.Latitude, app.userManager.me.location.Longitude);
        }
        else
        {
            StartCoroutine("StartGPS");
        }
    }

    public override void OnOpen()
    {
        // The title bubble stays hidden until data arrives. The permission request passes this
        // object's name and the callback method name as strings, so renaming locationCallback can
        // break the link without a compile error.
        DescribeMessage.transform.parent.gameObject.SetActive(false);
        PermissionUtils.AskPermission(name, "locationCallback", 0);
    }

    public void locationCallback(string state)
    {
        // Any state other than SUCCESS closes the panel.
        if (state.Equals(PermissionUtils.SUCCESS))
        {
            absOpen();
        }
        else
        {
            ReturnBack();
        }
    }

    IEnumerator StartGPS()
    {
        hintImageGo.SetActive(true);
        hintText.text = "正在获取排行榜...";
        // Start takes the desired accuracy and update distance in metres. The loop below allows up
        // to 20 one-second waits while the service is still initializing.
        Input.location.Start(10, 10);
        int maxWait = 20;
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }
        if (maxWait < 1)
        {
            Debug.Log("Init GPS service time out");
            hintImageGo.SetActive(true);
            hintText.text = "GPS服务请求超时";
            StopCoroutine("StartGPS");
            yield return null;
        }
        // On success the location is stored on the user, so later openings skip GPS. The service
        // is stopped two seconds after the request is sent.
        if (Input.location.status == LocationServiceStatus.Failed)
        {
            Debug.Log("Unable to determine device location");
            hintImageGo.SetActive(true);
            hintText.text = "无法确定设备位置";
        }
        else
        {
            Debug.Log("N:" + Input.location.lastData.latitude + " E:" + Input.location.lastData.longitude);
            Debug.Log("字1970年以来的第几秒 Time:" + Input.location.lastData.timestamp);
            app.userManager.me.SetLocation(Input.location.lastData.latitude, Input.location.lastData.longitude);
            Init(Input.location.lastData.latitude, Input.location.lastData.longitude);
            yield return new WaitForSeconds(2f);
            StopGPS();
        }
    }

    void StopGPS()
    {
        Input.location.Stop();
    }

    /// <summary>
    /// Stores lesson data and state in fields that OnGetLeaderboard reads, so Init must run before
    /// the reply is handled. Invariant culture keeps the decimal point a dot, e.g. "31.5" rather
    /// than "31,5".
    /// </summary>
    public void Init(float latitude, float longitude)
    {
        lessonData=app.playgroundManager.GetLessonData();
        lessonState = app.playgroundManager.GetLessonState();
        Http_leaderboardOfOnePractice http = new Http_leaderboardOfOnePractice();
        http.userId = app.userManager.me.id;
        http.practiceId = lessonData.id;
        http.latitude = latitude.ToString(CultureInfo.InvariantCulture);
        http.longitude = longitude.ToString(CultureInfo.InvariantCulture);
        http.instrumentName = GlobalData.CurrInstrument.ToString();
        http.SetRecieveHandle(OnGetLeaderboard);
        app.server.TransferData<Http_leaderboardOfOnePractice, Json_leaderboardOfOnePractice>(http);
    }

    void OnGetLeaderboard(Json_leaderboardOfOnePractice data)
    {
        // Unity's equality treats a destroyed object as null. The reply can arrive after the panel
        // is gone, and returning here avoids touching destroyed UI.
        if (this == null)
        {
            return;
        }
        hintImageGo.SetActive(false);
        leaderboardRTF.gameObject.SetActive(true);
        DescribeMessage.transform.parent.gameObject.SetActive(true);
        // Row height comes from the first content child, the template that CreateRank copies.
        float height = contentRTF.GetChild(0).GetComponent<RectTransform>().rect.height;
        // The place name falls back from city to province to a fixed unknown-region label.
        string placeName = data.locationInfo.city;
        if (string.IsNullOrEmpty(placeName))
        {
            placeName = data.locationInfo.province;
        }
        if (string.IsNullOrEmpty(placeName))
        {
            placeName = "未知地区";
        }
        // Spaces become non-breaking spaces so multi-word names do not wrap in the Text component.
        DescribeMessage.SetText("《" + lessonData.chineseName.Replace(" ","\u00A0") + "》" + placeName + "排行榜");

        string ownRank;
        // The rank arrives as text. Zero or below means the player is not ranked: a text label is
        // shown instead, using the panel's font at a larger size.
        if (int.Parse(data.currentUserRankingInfo.rank) <= 0)
        {
            ownRank = "未上榜";
            ownRankItem.SetFontSize(font);
        }
        else
        {
            ownRank = data.currentUserRankingInfo.rank;
        }

        Texture2D overAvatarTex = app.userManager.me.AvatarTex;
        float score = 0;
        // The own score comes from local lesson state, cast by lesson type; any other type leaves
        // it 0. Scores are multiplied by 100 and shown with two decimals, e.g. 0.8734 becomes
        // "87.34".
        if (lessonData.type == LessonType.Practice)
        {
            score = (lessonState as PracticeState).score;
        }
        else if (lessonData.type == LessonType.Game)
        {
            score = (lessonState as GameState).score;
        }
        ownRankItem.SetRankMessage(ownRank, app.userManager.me.NickName.Replace(" ", "\u00A0"), app.userManager.me.myLevel.chineseName, (score * 100).ToString("f2"), app.userManager.GetAvatarFrameByOrder(app.userManager.me.avatarFrameOrder));
        ownRankItem.SetAvatar(overAvatarTex);

        CreateRank(data, height);
    }

    void CreateRank(Json_leaderboardOfOnePractice data, float height)
    {
        // Content height is entries × (row height + 20); for example 10 entries of height 120 give
        // 1400. A width delta of 0 keeps the anchored width.
        contentRTF.sizeDelta = new Vector2(0, data.leaderboardInfo.Length * (height + 20));
        // One copy of the child named "0" is taken per entry, and each copy's scale is reset to
        // one.
        Transform[] everyRank = TransformExtension.CopyChild(contentRTF, "0", data.leaderboardInfo.Length);
        for (int i = 0; i < data.leaderboardInfo.Length; i++)
        {
            GameObject go = everyRank[i].gameObject;
            RectTransform everyRankRTF = go.GetComponent<RectTransform>();
            everyRankRTF.localScale = Vector3.one;
            LeaderboardItem everyRankItem = everyRankRTF.GetComponent<LeaderboardItem>();
            // The server score text is parsed with invariant culture and scaled like the own
            // score; the avatar frame order is also parsed from text.
            everyRankItem.SetRankMessage(data.leaderboardInfo[i].rank, data.leaderboardInfo[i].nickname.Replace(" ", "\u00A0"), data.leaderboardInfo[i].levelInfo.chineseName, (float.Parse(data.leaderboardInfo[i].score, CultureInfo.InvariantCulture) * 100).ToString("f2"), app.userManager.GetAvatarFrameByOrder(int.Parse(data.leaderboardInfo[i].avatarFrame)));
            // An empty avatar URL keeps the row's default image. A pooled texture is used
            // directly; otherwise the avatar is downloaded.
            if (!string.IsNullOrEmpty(data.leaderboardInfo[i].avatar))
            {
                Texture th = GameObjectPool.Instance.GetTextureFromPool(data.leaderboardInfo[i].avatar);
                if (th == null)
                {
                    StartCoroutine(DownLoadAvatar(data.leaderboardInfo[i].avatar, everyRankItem));
                }
                else
                {
                    everyRankItem.SetAvatar(th);
                }
            }
        }
    }

    IEnumerator DownLoadAvatar(string avatarUrl, LeaderboardItem leaderboardItem)
    {
        WWW www = new WWW(avatarUrl);
        // Waits for the request, hands the texture to the row and disposes the request.
        yield return www;
        leaderboardItem.SetAvatar(www.texture);
        www.Dispose();
    }

    public void ReturnBack()
    {
		// Closes this panel through the canvas manager; used for the back action and for a denied
		// permission.
		app.canvasManager.PopPanel(MiraPanel.LeaderboardPanel);
    }
}
