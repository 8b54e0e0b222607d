/// <summary>
/// A GET login request carrying a visitor identifier as a query parameter, answered with a token.
/// </summary>
public class Http_Visitor : HttpOperate<ZenvarelToken> {

	public string visitorId;

	public override string URL {
		get {
			return "user/login/visitor";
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
