// Stand-in for the Java class com.zenvarel.milulib.Utils: channel, common parameters, notification type, audio buffer, volume and latency from settings (MIRA_* environment variables); photo picking and the latency activity answer by UnitySendMessage.
using System.IO;

namespace JavaStandIns
{
    public class MiluUtilsJava : JavaClass
    {
        // The latency the device has (MIRA_LATENCY_MS, -1 for "not measured yet"), or the one measured since, which the
        // Java side keeps with the app's data as its preferences.
        private static string MeasuredFile => Path.Combine(UnityEngine.Application.persistentDataPath, "latency_measured");

        private static int latency => File.Exists(MeasuredFile) ? int.Parse(File.ReadAllText(MeasuredFile)) : int.Parse(Setting("MIRA_LATENCY_MS", "120"));

        public static string Channel => Setting("MIRA_CHANNEL", "mira_official");

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "getChannel":
                    return Channel;
                case "getComParam":
                    return Setting("MIRA_COMMON_PARAMS", "{\"channel\":\"" + Channel + "\"}");
                case "getNotificationType":
                    return Setting("MIRA_NOTIFICATION_TYPE", string.Empty);
                case "getAudioBufferSize":
                    return int.Parse(Setting("MIRA_AUDIO_BUFFER_SIZE", "256"));
                case "getLatency":
                    return latency;
                case "isLatencyMeasure":
                    return latency != -1;
                case "alertVolumeDialog":
                    // The media volume in percent (MIRA_VOLUME_PERCENT); the Java side alerts over 60.
                    return int.Parse(Setting("MIRA_VOLUME_PERCENT", "50")) > 60;
                case "toLatencyActivity":
                    // MIRA_LATENCY_MS=-1 means "not measured yet"; measuring then finds 120 ms.
                    File.WriteAllText(MeasuredFile, (latency == -1 ? 120 : latency).ToString());
                    if (!string.IsNullOrEmpty(args[1] as string))
                    {
                        SendMessage((string)args[1], "getLatencySuccess", latency.ToString());
                    }
                    return null;
                case "getPhoto":
                    string photo = Setting("MIRA_PHOTO_FILE", null);
                    if (photo == null)
                    {
                        return base.Call(method, args);
                    }
                    SendMessage((string)args[1], (string)args[2], photo);
                    return null;
                default:
                    return base.Call(method, args);
            }
        }
    }
}
