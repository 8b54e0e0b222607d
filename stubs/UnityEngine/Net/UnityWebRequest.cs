// Stand-in for UnityEngine.Networking's UnityWebRequest, its async operation and DownloadHandler (the engine is not rebuilt): real HTTP (or a file read) running as a Task.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private byte[] body;
        private Task<WebResponse> task;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri, downloadHandler = new DownloadHandler() };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest { url = uri, method = "POST", body = formData.data, downloadHandler = new DownloadHandler() };
            foreach (KeyValuePair<string, string> h in formData.headers)
            {
                request.headers[h.Key] = h.Value;
            }
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        /// <summary>
        /// A second call starts a new request here, whereas Unity throws because a request can be
        /// sent only once.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = WebTransport.Send(method, url, body, headers).ContinueWith(t =>
            {
                if (downloadHandler != null)
                {
                    downloadHandler.data = t.Result.data;
                }
                return t.Result;
            });
            return new UnityWebRequestAsyncOperation(this);
        }

        public bool isDone => task != null && task.IsCompleted;

        public long responseCode => isDone ? task.Result.code : 0;

        public bool isNetworkError => isDone && task.Result.networkError;

        public bool isHttpError => isDone && !task.Result.networkError && task.Result.code >= 400;

        public string error => isDone ? task.Result.error : null;

        /// <summary>
        /// Jumps from 0 to 1 on completion, where Unity reports fractional progress during the
        /// download.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }

        public override bool isDone => webRequest.isDone;

        public override float progress => webRequest.isDone ? 1f : 0f;
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text => WebTransport.Text(data);
    }
}
