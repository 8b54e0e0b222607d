// Stand-in for ShareSDK's bundled MiniJSON (cn.sharesdk.unity3d.MiniJSON): JSON text of the result tables, by the same encoder as the IAP MiniJson stand-in.
namespace cn.sharesdk.unity3d
{
    public static class MiniJSON
    {
        public static string jsonEncode(object value)
        {
            return UnityEngine.Purchasing.MiniJson.JsonEncode(value);
        }
    }
}
