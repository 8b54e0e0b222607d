/// <summary>
/// A login request sent as GET. Its public fields become query parameters, and the response payload
/// is parsed into a token.
/// </summary>
public class Http_HuaWei : HttpOperate<ZenvarelToken> {
	public string openid;
	public string nickname;
	public string avatar;
	public string sex;

	public override string URL {
		get {
			return "/user/login/huawei";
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
