/// <summary>
/// Describes a non-POST request to user/profile whose awaited reply is typed as Json_UserProfile.
/// </summary>
public class Http_profile : HttpOperate<Json_UserProfile>
{
    public string token;
    public string instrumentName;

    public override string URL
    {
        get { return "user/profile"; }
    }

    public override bool isPost => false;
    public override bool needToWaitReturnData => true;
}
