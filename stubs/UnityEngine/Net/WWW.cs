// Stand-in for UnityEngine's WWW (the engine is not rebuilt): a real download (HTTP or file) that a coroutine can yield on until it is done.
using System.IO;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private readonly Task<WebResponse> task;
        private Texture2D tex;

        public WWW(string url)
        {
            this.url = url;
            task = WebTransport.Send("GET", url, null, null);
        }

        public string url { get; }

        public bool isDone => task.IsCompleted;

        public override bool keepWaiting => !isDone;

        public float progress => isDone ? 1f : 0f;

        public string error => isDone ? task.Result.error : null;

        public byte[] bytes => isDone ? task.Result.data : new byte[0];

        public int bytesDownloaded => bytes.Length;

        public string text => WebTransport.Text(bytes);

        public Texture2D texture
        {
            get
            {
                if (tex == null && isDone)
                {
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(bytes);
                }
                return tex;
            }
        }

        // Decodes no audio: the clip only gets a length, as if the bytes were 128 kbit/s MP3.
        public AudioClip GetAudioClip()
        {
            return AudioClip.Create(Path.GetFileNameWithoutExtension(url), 44100 * System.Math.Max(1, bytes.Length / 16000), 1, 44100, false);
        }

        public void Dispose()
        {
            tex = null;
        }
    }
}
