/*
 * Drives the login board: each login path (visitor or the "mira_huawei" channel, WeChat, QQ, or
 * phone with an SMS code) writes a "loginType" to PlayerPrefs and obtains a token, and every
 * successful route ends in Login. Token requests go through app.server.TransferData with
 * OnGetZenvaRelToken or OnCheckSMSCode as the receive handler, and WeChat and QQ first pass
 * through ShareSDK authorization callbacks. Login stores the token, reports the stored loginType
 * through UmengSender and asks app.userManager to log in. On success it moves to the top panel
 * after all maps load, and on failure it falls back to LoginPanel. OpenAndInit must run before any
 * button is used, because it sets the loginPanel that every path checks for accepted terms.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using cn.sharesdk.unity3d;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine.Events;
using Umeng;
using SimpleJson;

public class LoginBoard : MiraElement {
	
	public Image visitorBtnImage;
	public Sprite visitorSprite;
	public Sprite huaWeiSprite;

	public InputField input_phoneNum;
	public InputField input_smsCode;
	public Shake errorShake_phoneNum;
	public Shake errorShake_smsCode;
	public Button button_getSMSCode;
	public Text Text_smsCodeMask;

	public Button button_visitorLogin;
	public Button button_wechatLogin;
	public Button button_qqLogin;
	public Button button_phoneLogin;

    private Button btn_HuaWei;

    /// <summary>
    /// The board starts hidden, and LoginPanel activates it through EnableLoginUI. The HuaWei
    /// button is found by path under this transform and stays hidden until ChannelType runs.
    /// </summary>
    void Awake () {
        gameObject.SetActive(false);
        btn_HuaWei = transform
               .Find("ThirdParty/button_HuaWei")
               .GetComponent<UnityEngine.UI.Button>();
        btn_HuaWei.gameObject.SetActive(false);
	}

    private void ChannelType()
    {
        // Only the exact channel string "mira_huawei" shows the HuaWei button, and then it
        // replaces the visitor button. Both buttons call LoginUserByVisitor, which checks the
        // channel again.
        bool b = app.channelType.Equals("mira_huawei");
        btn_HuaWei.gameObject.SetActive(b);
        button_visitorLogin.gameObject.SetActive(!b);
    }

    LoginPanel loginPanel;
	/// <summary>
	/// 打开面板并且初始化
	/// </summary>
	public void OpenAndInit(LoginPanel loginPanel) {
        // Button visibility is set before the board is shown, and loginPanel is stored before the
        // listeners are attached so each handler can reach CheckUserTermsToggle.
        ChannelType();
		gameObject.SetActive(true);
		this.loginPanel = loginPanel;

		button_visitorLogin.onClick.AddListener(() => {
			LoginUserByVisitor();
		});
        btn_HuaWei.onClick.AddListener(() => {
            LoginUserByVisitor();
        });

        button_wechatLogin.onClick.AddListener(() => {
			LoginUserByWeChat();
		});

		button_qqLogin.onClick.AddListener(() => {
			LoginUserByQQ();
		});

		button_phoneLogin.onClick.AddListener(() => {
			LoginUserByPhone();
		});

		button_getSMSCode.onClick.AddListener(() => {
			GetSMSCode();
		});
        
        // ShareSDK reports its results through these handlers, so WeChat and QQ results arrive in
        // OnSDKAuthComplete and OnGetUserInfo rather than as return values of Authorize.
        app.shareSDK.authHandler = new cn.sharesdk.unity3d.ShareSDK.EventHandler(OnSDKAuthComplete);
		app.shareSDK.showUserHandler = new cn.sharesdk.unity3d.ShareSDK.EventHandler(OnGetUserInfo);
	}

	public void LoginUserByWeChat() {
		if(!loginPanel.CheckUserTermsToggle()) {
			return;
		}

		Debug.Log("Start Wechat login...");
		// loginType is written before authorization starts, so it stays set even if the user
		// cancels. SendLoginDataToUmeng later reports whichever value was written last.
		PlayerPrefs.SetString("loginType", "wechat");
		app.shareSDK.Authorize(PlatformType.WeChat);
	}

	private void LoginUserByQQ() {
		if(!loginPanel.CheckUserTermsToggle()) {
			return;
		}

		Debug.Log("Start QQ login...");
		PlayerPrefs.SetString("loginType", "QQ");
		app.shareSDK.Authorize(PlatformType.QQ);
	}

	/// <summary>
	/// A successful QQ authorization sets this, and OnGetUserInfo reuses it because that callback
	/// gets no openid of its own. Before any QQ success it is string.Empty.
	/// </summary>
	string qqOpenId = string.Empty;
	/// <summary>
	/// On Success, this reads fixed keys from the result table and requests a server token. A key
	/// missing from the Hashtable yields null, and the ToString call on it throws. Fail and Cancel
	/// are only logged, so the board stays as it is.
	/// </summary>
	private void OnSDKAuthComplete(int reqId, cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable result) {
		Debug.Log("auth result:" + MiniJSON.jsonEncode(result));
		switch (state) {
			case cn.sharesdk.unity3d.ResponseState.Success:
				{
					if (type == cn.sharesdk.unity3d.PlatformType.WeChat)
					{
                        Debug.Log("==================" + MiniJSON.jsonEncode(result) + "===============");
                        string wechat_unionid = result["unionid"].ToString();
                        string wechat_nickname = result["nickname"].ToString();
                        string wechat_avatar= result["icon"].ToString();
                        string wechat_province = result["province"].ToString();
                        string wechat_sex = result["gender"].ToString();
                        GetZenvarelTokenByAndriodWechat(wechat_unionid, wechat_nickname, wechat_avatar, wechat_province, wechat_sex);
                    }

					if (type == cn.sharesdk.unity3d.PlatformType.QQ) {
						qqOpenId = result["userID"].ToString();
						string qq_nickname = result["nickname"].ToString();
						string qq_avatar = result["icon"].ToString();
						// No province is read from the QQ auth result, so a fixed text is sent in
						// its place.
						string qq_province = "暂无";
						string qq_sex = result["gender"].ToString();
						GetZenvarelTokenByQQ(qqOpenId, qq_nickname, qq_avatar, qq_province, qq_sex);
					}
				}
				break;
			case cn.sharesdk.unity3d.ResponseState.Fail:
				Debug.Log("AuthFail");
				break;
			case cn.sharesdk.unity3d.ResponseState.Cancel:
				Debug.Log("AuthCancel");
				break;
		}
	}

	/// <summary>
	/// Only QQ user info is handled here; other platforms and non-success states send no request.
	/// </summary>
	private void OnGetUserInfo(int reqId, cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable result) {
		Debug.Log("userinfo result:" + MiniJSON.jsonEncode(result));
		switch (state) {
			case cn.sharesdk.unity3d.ResponseState.Success:
				{
					if(type == cn.sharesdk.unity3d.PlatformType.QQ) {
						string qq_nickname = result["nickname"].ToString();
						string qq_avatar = result["figureurl_2"].ToString();
						string qq_province = result["province"].ToString();
						string qq_sex = result["gender"].ToString();
						// Maps the QQ gender text to a code: "女" gives "0", "男" gives "1", and any
						// other value, including an empty one, gives "2".
						string intSex = "";
						if(qq_sex == "女") {
							intSex = "0";
						} else if(qq_sex == "男") {
							intSex = "1";
						} else {
							intSex = "2";
						}

						GetZenvarelTokenByQQ(qqOpenId, Regex.Unescape(qq_nickname), qq_avatar, Regex.Unescape(qq_province), intSex);
					}	
				}
				break;
			case cn.sharesdk.unity3d.ResponseState.Fail:
				Debug.Log("GetUserInfoFail");
				break;
			case cn.sharesdk.unity3d.ResponseState.Cancel:
				Debug.Log("GetUserInfoCancel");
				break;
		}
	}

	/// <summary>
	/// Unlike the other token requests, this one sends an access_token and openid pair instead of
	/// profile fields. Its response goes to the same OnGetZenvaRelToken.
	/// </summary>
	protected void GetZenvarelTokenByWechat(string access_token, string openid) {
		Http_wechat http_wechat = new Http_wechat();
		http_wechat.access_token = access_token;
		http_wechat.openid = openid;
		http_wechat.SetRecieveHandle(OnGetZenvaRelToken);
		app.server.TransferData<Http_wechat, ZenvarelToken>(http_wechat);
	}

	protected void GetZenvarelTokenByAndriodWechat(string wechatUnionId, string nickname, string avatar, string province, string sex)
	{
		Http_AndriodWechat http_wechat = new Http_AndriodWechat();
        http_wechat.wechatUnionId = wechatUnionId;
        http_wechat.nickname = nickname;
        http_wechat.avatar = avatar;
        http_wechat.province = province;
        http_wechat.sex = sex;
        http_wechat.SetRecieveHandle(OnGetZenvaRelToken);
		app.server.TransferData<Http_AndriodWechat, ZenvarelToken>(http_wechat);
	}

	protected void GetZenvarelTokenByQQ(string openid, string nickname, string avatar, string province, string sex) {
        Logger.Log("debug", "Request QQToken");
		Http_QQ http_QQ = new Http_QQ();
		http_QQ.openid = openid;
		http_QQ.nickname = nickname;
		http_QQ.avatar = avatar;
		http_QQ.province = province;
		http_QQ.sex = sex;
		http_QQ.SetRecieveHandle(OnGetZenvaRelToken);
		app.server.TransferData<Http_QQ, ZenvarelToken>(http_QQ);
	}

	/// <summary>
	/// This is the shared receive handler for every social and visitor token request. A null or
	/// empty token is dealt with inside Login.
	/// </summary>
	protected void OnGetZenvaRelToken(ZenvarelToken data) {
		Logger.Log("debug", "OnGetZenvaRelToken");
        Login(data.token);
	}

	private void GetSMSCode() {
		// Only the length is checked, so any 11-character text passes. A 5-character entry such as
		// "12345" shakes the field and sends nothing.
		if(input_phoneNum.text.Length != 11) {
			errorShake_phoneNum.BeginShake();
			return;
		}

		// The button is hidden and the mask text shown before the request, so the button cannot be
		// tapped again while the mask is up.
		button_getSMSCode.gameObject.SetActive(false);
		Text_smsCodeMask.gameObject.SetActive(true);
		CreatePhoneUser(input_phoneNum.text);
	}

	private void CreatePhoneUser(string phone) {
		Http_CreatePhoneUser http_CreatePhoneUser = new Http_CreatePhoneUser();
		// The area code is fixed at "+86" here and in CheckSMSCode.
		http_CreatePhoneUser.areaCode = "+86";
		http_CreatePhoneUser.phone = phone;
		http_CreatePhoneUser.SetRecieveHandle(OnCreatePhoneUser);
		app.server.TransferData<Http_CreatePhoneUser, Json_CreatePhoneUser>(http_CreatePhoneUser);
	}

	private void OnCreatePhoneUser(Json_CreatePhoneUser data) {

	}

	public void LoginUserByPhone() {
		if(!loginPanel.CheckUserTermsToggle()) {
			return;
		}

		// loginType is set before the length check, so a rejected number still overwrites the
		// stored type.
		PlayerPrefs.SetString("loginType", "phone");
		if (input_phoneNum.text.Length != 11) {
            errorShake_phoneNum.BeginShake();
			return;
		}

		// The SMS code is not validated locally. An HTTP error or a null response shakes the code
		// field, and only a non-null response reaches Login.
		CheckSMSCode(input_phoneNum.text, input_smsCode.text);
	}

	private void CheckSMSCode(string phone, string code) {
		Http_checkSMSCode http_checkSMSCode = new Http_checkSMSCode();
		http_checkSMSCode.areaCode = "+86";
		http_checkSMSCode.phone = phone;
		http_checkSMSCode.smsCode = code;
		http_checkSMSCode.SetRecieveHandle(OnCheckSMSCode);
		http_checkSMSCode.SetHttpErrorHandle(OnCheckSMSCodeHttpError);
		app.server.TransferData<Http_checkSMSCode, Json_checkSMSCode>(http_checkSMSCode);
	}

	private void OnCheckSMSCodeHttpError(string eMsg) {
		errorShake_smsCode.BeginShake();
	}

	private void OnCheckSMSCode(Json_checkSMSCode data) {
		if(data == null) {
			errorShake_smsCode.BeginShake();
			return;
		} else {
			Debug.Log("token received");
			Login(data.token);
		}
	}

	/// <summary>
	/// 游客登录
	/// </summary>
	private void LoginUserByVisitor() {
		// Visitor login is also gated on the terms toggle; with the toggle off, nothing is stored
		// or sent.
		if(!loginPanel.CheckUserTermsToggle()) {
			return;
		}

        if (app.channelType.Equals("mira_huawei"))
        {
            // On the "mira_huawei" channel, no token request is made here. Instead a static Java
            // method receives the current Android activity and this GameObject's name, and
            // OtherThirdSignIn is the entry point that takes a comma-separated sign-in result.
            AndroidJavaObject mCurActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject jo1 = new AndroidJavaClass("com.zenvarel.milulib.ThirdUniteLogin");
            jo1.CallStatic("huaweiLogin", mCurActivity, this.name);
            PlayerPrefs.SetString("loginType", "mira_huawei");
        }else
        {
            // On other channels, SystemInfo.deviceUniqueIdentifier is sent as the visitorId.
            string unique_id = SystemInfo.deviceUniqueIdentifier;
            print("*******************************************" + unique_id);
            PlayerPrefs.SetString("loginType", "visitor");
            Http_Visitor http_Visitor = new Http_Visitor();
            http_Visitor.visitorId = unique_id;
            http_Visitor.SetRecieveHandle(OnGetZenvaRelToken);
            app.server.TransferData<Http_Visitor, ZenvarelToken>(http_Visitor);
        }
	}

	#region -----test
	/// <summary>
	/// 登录Andriod版本
	/// </summary>
	private void OnAndriodTest()
	{
        string token = "TEST_TOKEN_PLACEHOLDER_1";
        Login(token);
	}
    /// <summary>
    /// 登录Andriod版本
    /// </summary>
    private void OnAndriodTest2()
    {
        string token = "TEST_TOKEN_PLACEHOLDER_2";   
        Login(token);
    }
    #endregion

    public void Login(string token)
    {
        // A null or empty token goes straight to OnLoginFail without touching PlayerPrefs or the
        // server.
        if (string.IsNullOrEmpty(token))
        {
            Logger.Log("debug", "Get Null Token!");
            OnLoginFail();
            return;
        }
        // The token is saved before the server accepts it. LoginPanel.ToLoginUI reads
        // "zenvaRelToken" on later starts and logs in automatically when it is non-empty.
        PlayerPrefs.SetString("zenvaRelToken", token);

        SendLoginDataToUmeng();
        // On success, all maps are loaded before switching to the top panel. On failure,
        // OnLoginFail reopens this board through LoginPanel.
        app.userManager.Login(token, () =>
        {
            ToTopPanel();
        }, OnLoginFail);
    }

    private void ToTopPanel()
    {
        app.playgroundManager.LoadAllMap(()=> {
            app.canvasManager.SwitchPanel(MiraPanel.TopPanel);
        });
    }

    #region 验证登录
    //第三方登录
    public void OtherThirdSignIn(string result)
    {
        if(result.Equals(string.Empty))
        {
            return; 
        }
        // Needs at least five comma-separated fields: field 0 is the nickname, 1 the openid, 3 the
        // avatar URL and 4 the sex, and field 2 is skipped. For "name,id,x,url,1" the request gets
        // nickname "name" and avatar "url". Fewer than five fields throws
        // IndexOutOfRangeException.
        string[] results = result.Split(',');

        string nickname = results[0];
        string openid = results[1];
        string headimgurl = results[3];
        string usersex = results[4];
        Http_HuaWei http_Huawei = new Http_HuaWei();
        http_Huawei.openid = openid;
        http_Huawei.nickname = nickname;
        http_Huawei.avatar = headimgurl;
        http_Huawei.sex = usersex;
        http_Huawei.SetRecieveHandle(OnGetZenvaRelToken);
        app.server.TransferData<Http_HuaWei, ZenvarelToken>(http_Huawei);
    }

	/// <summary>
	/// Serves both a rejected stored token during automatic login and a failed interactive login.
	/// LoginPanel.onAutoLoginFail shows the logo and runs EnableLoginUI before this board is
	/// activated.
	/// </summary>
	private void OnLoginFail()
	{
        LoginPanel.GetInstance().onAutoLoginFail();
        gameObject.SetActive(true);
    }
    #endregion

    private void SendLoginDataToUmeng()
    {
        // Reads the type written by the login path that ran. If none was ever written, GetString
        // returns an empty string.
        string loginType = PlayerPrefs.GetString("loginType");
        UmengSender.Send_Login(loginType);
    }
}
