// Stand-in for UnityEngine's AudioClip, AudioSource, AudioSettings and Microphone (the engine is not rebuilt): clips hold samples, sources keep play time on the game clock; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float[] data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => samples / (float)frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = this.data.Length == 0 ? 0 : this.data[(offsetSamples * channels + i) % this.data.Length];
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length && this.data.Length > 0; i++)
            {
                this.data[(offsetSamples * channels + i) % this.data.Length] = data[i];
            }
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        private float startPos;
        private float startedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1;

        /// <summary>
        /// Play position follows scaled game time and ignores pitch. Unity's playback is unaffected
        /// by Time.timeScale and runs faster at a higher pitch.
        /// </summary>
        private float Position => playing ? startPos + Time.time - startedAt : startPos;

        public bool isPlaying => playing && clip != null && (loop || Position < clip.length);

        public float time
        {
            get
            {
                if (clip == null || clip.length <= 0)
                {
                    return 0;
                }
                if (playing && !isPlaying)
                {
                    return 0;
                }
                return Position % clip.length;
            }
            set
            {
                startPos = value;
                startedAt = Time.time;
            }
        }

        public void Play()
        {
            if (playing)
            {
                startPos = 0;
            }
            playing = true;
            paused = false;
            startedAt = Time.time;
        }

        public void Pause()
        {
            if (playing)
            {
                startPos = time;
                playing = false;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                Play();
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            startPos = 0;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Unity reports the output device's actual rate. This stub always answers 44100.
        /// </summary>
        public static int outputSampleRate => 44100;
    }

    public static class Microphone
    {
        public static void End(string deviceName)
        {
        }

        /// <summary>
        /// Unity reports live recording state and sample position. This stub never records, so
        /// these give false and 0 for any device.
        /// </summary>
        public static bool IsRecording(string deviceName) => false;

        public static int GetPosition(string deviceName) => 0;
    }
}
