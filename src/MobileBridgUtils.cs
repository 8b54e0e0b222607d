/*
 * Bridges Unity to Android. Java objects are used for video playback, and the native audio_player
 * library is used for chord detection and MP3 recording. Chord detection runs in order: InitChord
 * registers the callback, SetChordPithes supplies target pitches and creates a fresh calculator,
 * and EndChord stops it. StartMp3Record and EndMp3Record form a separate pair around a recording.
 */
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// 调用Andriod的工具类（单包采用默认方式代理）
/// </summary>
public class MobileBridgUtils  {

    /// <summary>
    /// The static initializers run the first time the class is used and resolve the current
    /// activity plus two helper Java classes.
    /// </summary>
    private static AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    private static AndroidJavaObject permissionUtils = new AndroidJavaClass("com.zenvarel.milulib.PermissionUtils");
    private static AndroidJavaObject androidUtils = new AndroidJavaClass("com.zenvarel.milulib.Utils");

    private static ChordCaculator caculator;

    #region 和音频相关的部分
    [DllImport("audio_player")]
    private static extern int Android_GarnoVikAU_InitChordRec(int buffersize, ChordTrainerPanel.OnChordUpdateDelegate UpdateTunerDelegate, int instrumentType);

    [DllImport("audio_player")]
    private static extern int Android_GarnoVikAU_InitChordEnd();
    
    [DllImport("audio_player")]
    private static extern int Android_GarnoVikAU_SetChordPithes(int[] pitches,int count);
    #endregion

    #region GetUserMedia

    [DllImport("audio_player")]
    private static extern int Android_GarnoVikAU_StartMp3Record(string mp3Path);

    [DllImport("audio_player")]
    private static extern int Android_GarnoVikAU_EndMp3Record();

    #endregion



    /// <summary>
    /// 播放视频
    /// </summary>
    /// <param name="url"></param>
    public static void PlayVideo(string url)
    {
        // Calls the static Java method playVideo, passing the activity as context.
        androidUtils.CallStatic("playVideo",activity,url);
    }


    /// <summary>
    /// 初始化和弦
    /// </summary>
    /// <param name="buffersize">录音buffer大小</param>
    /// <param name="cudelegate">音名检测完回调函数</param>
    /// <param name="instrumentType">乐器类型0为ukulele，1为guitar</param>
    public static void InitChord(int buffersize, ChordTrainerPanel.OnChordUpdateDelegate cudelegate,int instrumentType)
    {
        // The delegate is marshaled to a native function pointer. The managed delegate must stay
        // referenced for as long as native code may call it.
        Android_GarnoVikAU_InitChordRec(buffersize, cudelegate, instrumentType);
    }

    /// <summary>
    /// Returns null until SetChordPithes has run once. After that it returns the calculator from
    /// the latest call.
    /// </summary>
    public static ChordCaculator GetCaculator()
    {
        return caculator;
    }

    /// <summary>
    /// 设置和弦相关的midi，数组长度为6
    /// </summary>
    /// <param name="pitches"></param>
    public static void SetChordPithes(int[] pitches) {
        for (int i = 0; i < pitches.Length; ++i)
            Logger.Log("debug", string.Format("idx:{0} midi:{1}", i, pitches[i]));
        // Each call discards the previous calculator, so state gathered for the old pitches is not
        // carried over.
        caculator = new ChordCaculator();
        // The array length is sent explicitly, because native code gets only a pointer to the
        // elements.
        Android_GarnoVikAU_SetChordPithes(pitches, pitches.Length);
    }

    /// <summary>
    /// 结束和弦检测
    /// </summary>
    public static void EndChord() {
        Android_GarnoVikAU_InitChordEnd();
    }

    /// <summary>
    /// 开始mp3录音
    /// </summary>
    /// <param name="mp3Path">录音文件路径</param>
    /// <returns></returns>
    public static int StartMp3Record(string mp3Path)
    {
        int result = -1;
        // Returns the native status code unchanged, so callers interpret its meaning.
        result = Android_GarnoVikAU_StartMp3Record(mp3Path);
        return result;
    }

    /// <summary>
    /// 结束mp3录音
    /// </summary>
    public static void EndMp3Record()
    {
        Android_GarnoVikAU_EndMp3Record();
    }

}
