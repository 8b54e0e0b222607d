/*
 * Sends a log string to the native audio_player library. Log is a thin wrapper over that entry
 * point.
 */
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// 打印安卓Log的工具类
/// </summary>
public class MobileLogUtils {

    [DllImport("audio_player")]
    public static extern void Android_GarnoVikAU_UnityLog(string log);

    public static void Log(string log) {
        Android_GarnoVikAU_UnityLog(log);
    }

}
