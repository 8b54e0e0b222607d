/// <summary>
/// A login request sent as GET. ServerInterface turns its public fields into query parameters and
/// parses the response payload as a token.
/// </summary>
public class Http_AndriodWechat : HttpOperate<ZenvarelToken> {
	public string wechatUnionId;
	public string nickname;
	public string avatar;
	public string province;
	public string sex;

	public override string URL {
		get {
			return "user/login/androidWechat";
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
