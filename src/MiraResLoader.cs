/*
 * Turns paths relative to the base package into lower-case "base/..." paths and forwards loading,
 * instantiating and unloading to ResLoader.
 */
using UnityEngine;

public class MiraResLoader
{
    private static string GetBaseResPath(string bundle)
    {
        // A leading slash is kept as the separator, so "/ui/a" becomes "base/ui/a", while
        // "Prefabs/UI/X" becomes "base/prefabs/ui/x" after lower-casing.
        bundle = bundle.StartsWith("/") ? ("base" + bundle) : ("base/" + bundle);
        bundle = bundle.ToLower();
        return bundle;
    }

    /// <summary>
    /// 实例化出底包资源
    /// </summary>
    public static Transform LoadAndInstantiate_Base(string bundle, Transform parent = null)
    {
        return ResLoader.LoadAndInstantiate(GetBaseResPath(bundle), parent);
    }

    /// <summary>
    /// 载入底包的资源
    /// </summary>
    public static Object LoadOneObject_Base(string bundle)
    {
        var go = ResLoader.LoadSync(GetBaseResPath(bundle));
        // Loaded GameObjects get a ResetShader component before they are returned.
        if (go is GameObject)
            (go as GameObject).AddComponent<ResetShader>();
        return go;
    }

    /// <summary>
    /// 卸载bundle, 可能随后要profiler看数据， 延迟一帧
    /// </summary>
    public static void UnloadBundle(AssetBundle ab)
    {
        ResLoader.UnloadBundleLater(ab);
    }
}
