/// <summary>
/// A GET login request whose public fields become query parameters. The server's response payload
/// is parsed into a token.
/// </summary>
public class Http_QQ : HttpOperate<ZenvarelToken> {
	public string openid;
	public string nickname;
	public string avatar;
	public string province;
	public string sex;

	public override string URL {
		get {
			return "user/login/qq";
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
