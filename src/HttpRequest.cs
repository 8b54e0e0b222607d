/*
 * Builds and sends HTTP requests through a fluent API. Each setter stores one piece of state on
 * the HttpRequest and returns it, and send hands the request to a hidden singleton MonoBehaviour
 * that runs the exchange in a coroutine. Fields added with set become query parameters for GET or
 * form fields for POST. The coroutine can show a loading splash and reports progress every frame.
 * It retries network errors after a pause, and at the end calls the error callback or the response
 * callbacks. Server base URLs are cached in static fields on the first setUrl(server, tail) call
 * and are shared by all instances.
 */
using System;
using SimpleJson;
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class HttpRequest
{
    public const string Method_Post = "POST";
    public const string Method_Get = "GET";

    public const string GameServer = "gameServer";
    public const string LogServer = "logServer";

    private JsonObject _jo;
    private Action<float> _onProgress;
    private Action<JsonNode> _cbJson;
    private Action<byte[]> _cbBytes;
    private Action<string> _onError;
    private string _fullUrl;
    private string _method;
    /// <summary>
    /// When true, the coroutine shows the loading splash for this request and hides it once the
    /// request finishes.
    /// </summary>
    private bool _mask;

    /// <summary>
    /// Filled lazily by setUrl from the server config and then kept for the life of the process;
    /// every HttpRequest shares them.
    /// </summary>
    private static string GameServerHead = null;
    private static string LogServerHead;

    /// <summary>
    /// Counts the sends of this instance, including retries. It is only ever incremented, so
    /// reusing an instance after failed attempts leaves it fewer retries.
    /// </summary>
    private int _sendTime = 0;

    public HttpRequest() { }

    public HttpRequest setMethod(string method)
    {
        _method = method;
        return this;
    }
    public HttpRequest setOnResponse(Action<JsonNode> callback)
    {
        _cbJson = callback;
        return this;
    }
    public HttpRequest setOnResponse(Action<byte[]> callback)
    {
        _cbBytes = callback;
        return this;
    }
    public HttpRequest setOnProgress(Action<float> onProgress)
    {
        _onProgress = onProgress;
        return this;
    }
    public HttpRequest setOnError(Action<string> onError)
    {
        _onError = onError;
        return this;
    }

    /// <summary>
    /// Each head is fetched only while it is still null. A slash is added only when tailUrl lacks a
    /// leading one, so head "h" with "/user" or with "user" gives "h/user". A server name other
    /// than the two constants leaves _fullUrl as it was.
    /// </summary>
    public HttpRequest setUrl(string server, string tailUrl)
    {
        var globalConfig = UConfig.GetServerConfig();
        if (GameServerHead == null)
        {
            GameServerHead = (string)globalConfig["GameServer"];
        }
        if (LogServerHead == null)
        {
            LogServerHead = (string)globalConfig["LogServer"];
        }
        if (server == HttpRequest.GameServer)
        {
            _fullUrl = (tailUrl.StartsWith("/")) ? GameServerHead + tailUrl : GameServerHead + "/" + tailUrl;
        }
        else if (server == HttpRequest.LogServer)
        {
            _fullUrl = (tailUrl.StartsWith("/")) ? LogServerHead + tailUrl : LogServerHead + "/" + tailUrl;
        }

        return this;
    }

    public HttpRequest setUrl(string fullUrl)
    {
        _fullUrl = fullUrl;
        return this;
    }

    public HttpRequest setMask(bool mask)
    {
        _mask = mask;
        return this;
    }

    /// <summary>
    /// Creates the JSON object on first use and stores the value as its ToString() text, so a null
    /// fieldValue throws here and numbers are kept as their string form.
    /// </summary>
    public HttpRequest set(string fieldName, object fieldValue)
    {
        if (_jo == null)
        {
            _jo = new JsonObject();
        }
        _jo.Add(fieldName, fieldValue.ToString());
        return this;
    }

    /// <summary>
    /// The URL is checked before the method, so when both are missing only the URL error is logged.
    /// </summary>
    private bool checkParams()
    {
        if (_fullUrl == null)
        {
            Debug.LogError("[U] Url is Null!");
            return false;
        }
        else if (_method == null)
        {
            Debug.LogError("[U] Method is Null!");
            return false;
        }
        return true;
    }

    /// <summary>
    /// If validation fails, the request is dropped after the log line and no error callback runs.
    /// </summary>
    public void send()
    {
        if (checkParams())
            Server.GetInstance().send(this);
    }

    /// <summary>
    /// Singleton MonoBehaviour that owns the send coroutines; it lives on a GameObject created on
    /// first use.
    /// </summary>
    class Server : MonoBehaviour
    {
        const float SEND_INTERVAL = 3f;
        /// <summary>
        /// Counts the first send too, so with 4 a request is tried at most four times, three of
        /// them retries.
        /// </summary>
        const int MAX_SEND_TIMES = 4;

        static Server instance;

        public static Server GetInstance()
        {
            if (instance == null)
            {
                instance = new GameObject("NewHttpServer").AddComponent<Server>();
            }
            return instance;
        }

        public void send(HttpRequest msg)
        {
            // Incremented before the coroutine starts, so the first send sees 1 and the retry
            // check compares against the attempts already made.
            msg._sendTime++;
            Debug.Log(string.Format("[U] Send {0} {1} times", msg._fullUrl, msg._sendTime));
            StartCoroutine(co_send(msg));
        }

        IEnumerator co_send(HttpRequest msg)
        {
            if (msg._mask)
            {
                MiraApplication.getInstance().canvasManager.SetLoadingSplash(true, msg._fullUrl, true);
            }
            UnityWebRequest web = new UnityWebRequest();
            var jo = msg._jo;
            if (msg._method == HttpRequest.Method_Get)
            {
                string str = string.Empty;
                if (jo != null && jo.Count >= 1)
                {
                    int i = 0;
                    foreach (string key in jo.Keys)
                    {
                        if (i == 0)
                        {
                            // Keys and values are added to the URL escaped; the first pair
                            // starts with ?, the rest with &.
                            str += string.Format("?{0}={1}", Uri.EscapeDataString(key), Uri.EscapeDataString(jo[key].Value));
                        }
                        else
                        {
                            str += string.Format("&{0}={1}", Uri.EscapeDataString(key), Uri.EscapeDataString(jo[key].Value));
                        }
                        i++;
                    }
                }
                // With fields a=1 and b="x y", the request goes to base + "?a=1&b=x%20y"; with no
                // fields, the base URL is used unchanged.
                web = UnityWebRequest.Get(msg._fullUrl + str);
            }
            else if (msg._method == HttpRequest.Method_Post)
            {
                // Every stored field becomes a form field; with no fields, an empty form is
                // posted.
                WWWForm form = new WWWForm();
                if (jo != null)
                {
                    foreach (string key in jo.Keys)
                    {
                        form.AddField(key, jo[key].Value);
                        Logger.Log("refund", "post add field:" + key + " v:" + jo[key].ToString());
                    }
                }
                web = UnityWebRequest.Post(msg._fullUrl, form);
            }

            // Every request carries the shared common parameters in this header, whatever the
            // method.
            web.SetRequestHeader("commonParameters", ServerInterface.Instance.commonParams);
            UnityWebRequestAsyncOperation requestOP = web.SendWebRequest();
            // Polls once per frame until the request is done, reporting progress each frame while
            // a progress callback is set.
            while(!requestOP.isDone)
            {
                if (msg._onProgress != null)
                    msg._onProgress(requestOP.progress);
                yield return null;
            }

            // An HTTP error status goes straight to the error callback; this path does not retry.
            if (web.isHttpError)
            {
                Debug.Log("[U] HttpError:" + web.error);
                if (msg._onError != null)
                    msg._onError(web.error);
                if (msg._mask)
                {
                    MiraApplication.getInstance().canvasManager.SetLoadingSplash(false, msg._fullUrl, false);
                }
            }
            else if (web.isNetworkError)
            {
                // Trace: attempts 1 to 3 fail, wait 3 seconds and resend. After attempt 4 fails,
                // _sendTime is 4, so the error goes to ServerInterface instead. On that path the
                // error callback is not called, and the splash is hidden whether or not masking
                // was requested.
                if (msg._sendTime < MAX_SEND_TIMES)
                {
                    // 网络请求断开，重连
                    yield return new WaitForSeconds(SEND_INTERVAL);
                    // Resending starts a fresh coroutine, which increments _sendTime and shows the
                    // splash again when masked.
                    this.send(msg);
                }
                else
                {
                    Debug.Log("[U] NetError:" + web.error);
                    ServerInterface.Instance.notifyNetError(web.error);
                    MiraApplication.getInstance().canvasManager.SetLoadingSplash(false, msg._fullUrl, false);
                }
            }
            else
            {
                // On success, both response callbacks run when set, JSON first; the text is parsed
                // only when a JSON callback exists.
                if (msg._cbJson != null)
                    msg._cbJson(JsonNode.Parse(web.downloadHandler.text));
                if (msg._cbBytes != null)
                    msg._cbBytes(web.downloadHandler.data);
                if (msg._mask)
                {
                    MiraApplication.getInstance().canvasManager.SetLoadingSplash(false, msg._fullUrl, false);
                }
            }
        }
    }
}
