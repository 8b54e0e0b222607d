/// <summary>
/// A GET login request passing an access token and an openid as query parameters, answered with a
/// token.
/// </summary>
public class Http_wechat : HttpOperate<ZenvarelToken> {
	public string access_token;
	public string openid;

	public override string URL {
		get {
			return "user/login/wechat";
		}
	}

	public override bool isPost {
		get {
			return false;
		}
	}

	public override bool needToWaitReturnData
	{
		get
		{
			return true;
		}
	}
}
