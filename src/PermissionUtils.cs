using UnityEngine;

/// <summary>
/// Asks Android for a permission through the Java PermissionUtils. The answer comes back by
/// UnitySendMessage: the method callbackName of the GameObject named gameObjectName receives
/// SUCCESS when granted, any other string when denied.
/// </summary>
public static class PermissionUtils
{
    public const string SUCCESS = "success";

    private static AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    private static AndroidJavaObject permissionUtils = new AndroidJavaClass("com.zenvarel.milulib.PermissionUtils");

    /// <summary>
    /// type: 0 location, 1 camera, 2 record audio, 3 storage.
    /// </summary>
    public static void AskPermission(string gameObjectName, string callbackName, int type = 2)
    {
        permissionUtils.CallStatic("askPermission", activity, gameObjectName, callbackName, type);
    }
}
