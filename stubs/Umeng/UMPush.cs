// Stand-in for the Umeng Push SDK's UMPush (tags and aliases): calls are recorded in Umeng.Analytics.Calls and never answered.
public static class UMPush
{
    public delegate void AliasDelegate(int stCode);

    public delegate void RemainDelegate(int stCode, int remain);

    public delegate void TagsDelegate(string[] tags);

    public static void AddTag(string tag, RemainDelegate callback)
    {
        Umeng.Analytics.Calls.Add("AddTag " + tag);
    }

    public static void DelTag(string tag, RemainDelegate callback)
    {
        Umeng.Analytics.Calls.Add("DelTag " + tag);
    }

    public static void GetTag(TagsDelegate callback)
    {
        Umeng.Analytics.Calls.Add("GetTag");
    }

    public static void AddAlias(string alias, string type, AliasDelegate callback)
    {
        Umeng.Analytics.Calls.Add("AddAlias " + alias + " " + type);
    }

    public static void SetAlias(string alias, string type, AliasDelegate callback)
    {
        Umeng.Analytics.Calls.Add("SetAlias " + alias + " " + type);
    }

    public static void DelAlias(string alias, string type, AliasDelegate callback)
    {
        Umeng.Analytics.Calls.Add("DelAlias " + alias + " " + type);
    }
}
