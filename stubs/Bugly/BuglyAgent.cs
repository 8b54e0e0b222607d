// Stand-in for Tencent Bugly's BuglyAgent (crash reporting): the calls do nothing.
public static class BuglyAgent
{
    public static void InitWithAppId(string appId)
    {
    }

    public static void EnableExceptionHandler()
    {
    }
}
