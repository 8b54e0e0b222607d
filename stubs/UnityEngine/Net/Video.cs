// Stand-in for UnityEngine.Video's VideoPlayer and VideoClip (the engine is not rebuilt): nothing is decoded or drawn; playback time runs with Time.deltaTime and ends at the clip's length.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        /// <summary>
        /// A clip gets a fixed 2 s at 30 fps, so frameCount is 60, where Unity reads these values
        /// from the imported video.
        /// </summary>
        public double length { get; set; } = 2;
        public double frameRate { get; set; } = 30;
        public ulong frameCount => (ulong)(length * frameRate);
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;

        private VideoClip playClip;

        public VideoClip clip
        {
            get => playClip;
            set
            {
                playClip = value;
                time = 0;
                isPrepared = false;
            }
        }

        public string url { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }
        public double time { get; set; }
        public double length => clip != null ? clip.length : 2;
        public long frame => (long)(time * (clip != null ? clip.frameRate : 30));

        public void Prepare()
        {
            if (!isPrepared && (clip != null || !string.IsNullOrEmpty(url)))
            {
                isPrepared = true;
                // Fires inside Prepare here, whereas Unity raises prepareCompleted later, once
                // preparation has finished.
                prepareCompleted?.Invoke(this);
            }
        }

        public void Play()
        {
            Prepare();
            isPlaying = isPrepared;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        private void Awake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime;
            if (time >= length)
            {
                loopPointReached?.Invoke(this);
                if (isLooping)
                {
                    time -= length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
