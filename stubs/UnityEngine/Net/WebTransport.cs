// Stand-in for the engine's web transport behind WWW and UnityWebRequest (the engine is not rebuilt): real HTTP through one shared HttpClient; files and file:// URLs read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal class WebResponse
    {
        public long code;
        public byte[] data = new byte[0];
        public string error;
        public bool networkError;
    }

    internal static class WebTransport
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
        private static readonly List<Task> pending = new List<Task>();

        // Called before each frame: requests in flight finish before game time moves on, so a reply
        // takes no game time and runs are repeatable.
        internal static void AwaitPending()
        {
            Task[] tasks;
            lock (pending)
            {
                tasks = pending.ToArray();
                pending.Clear();
            }
            Task.WaitAll(tasks, TimeSpan.FromSeconds(30));
        }

        public static Task<WebResponse> Send(string method, string url, byte[] body, Dictionary<string, string> headers)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task<WebResponse> task = Fetch(method, url, body, headers);
                lock (pending)
                {
                    pending.Add(task);
                }
                return task;
            }
            try
            {
                return Task.FromResult(new WebResponse { code = 200, data = File.ReadAllBytes(ToPath(url)) });
            }
            catch (Exception e)
            {
                return Task.FromResult(new WebResponse { error = e.Message, networkError = true });
            }
        }

        private static async Task<WebResponse> Fetch(string method, string url, byte[] body, Dictionary<string, string> headers)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                    }
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            {
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                        }
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        WebResponse r = new WebResponse { code = (long)response.StatusCode };
                        r.data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (r.code >= 400)
                        {
                            r.error = r.code + " " + response.ReasonPhrase;
                        }
                        return r;
                    }
                }
            }
            catch (Exception e)
            {
                return new WebResponse { error = e.Message, networkError = true };
            }
        }

        // "file:///a/b", "file:////a/b" and a plain "/a/b" all name the file /a/b.
        private static string ToPath(string url)
        {
            if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            string p = url.Substring(5).TrimStart('/');
            return p.Length > 1 && p[1] == ':' ? p : "/" + p;
        }

        public static string Text(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, bom, data.Length - bom);
        }
    }
}
