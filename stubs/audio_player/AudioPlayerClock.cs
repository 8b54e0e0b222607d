// Stand-in for the phone's audio clock: the engine stand-in hands each frame's game time, and the microphone setting, to the native audio_player stand-in (stubs/audio_player, device.h).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    internal static class AudioPlayerClock
    {
        [DllImport("audio_player")] private static extern void AudioPlayer_Tick(float dt);
        [DllImport("audio_player")] private static extern void AudioPlayer_Reset();
        [DllImport("audio_player")] private static extern void AudioPlayer_Setting(string name, string value);

        private static bool absent;
        private static string micFile;

        /// <summary>Once a frame; nothing when the library is absent.</summary>
        internal static void Tick(float dt)
        {
            Call(() =>
            {
                // The setting is read here, since the native side does not see a variable that
                // the process set after it started.
                string file = Environment.GetEnvironmentVariable("MIRA_MIC_FILE") ?? "";
                if (file != micFile)
                {
                    AudioPlayer_Setting("MIRA_MIC_FILE", file);
                    micFile = file;
                }
                AudioPlayer_Tick(dt);
            });
        }

        internal static void Reset() => Call(AudioPlayer_Reset);

        private static void Call(Action call)
        {
            if (absent)
            {
                return;
            }
            try
            {
                call();
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                absent = true;
            }
        }
    }
}
