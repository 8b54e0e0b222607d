/*
 * A singleton network front end. Request objects supply a URL, a GET/POST choice and public
 * fields, and each public entry point starts coroTransferData to send them. GET requests put the
 * fields into a query string; POST requests put them into a form with an optional binary
 * attachment. Every request carries a device-parameter header, fetched once through JNI. Network
 * errors retry after a delay up to a limit, and HTTP errors go to the request's own handler or a
 * default message box. Successful responses are decoded by data type and passed to DataRecieved.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using MiraClient;

public class ServerInterface: MiraElement
{
	private static ServerInterface _instance = null;


    protected string serverIP;
    protected string logServerIp;
    /// <summary>
    /// Handles for the latest text and audio downloads; starting another download overwrites the
    /// handle.
    /// </summary>
    private Coroutine xmlCoroutine;
    private Coroutine mp3Coroutine;
	private string _commonParams;
    /// <summary>
    /// Trace: the first call raises repeatTime to 2, and retries run with 3, 4 and 5. The failure
    /// at 5 exceeds 4 and is reported, so a request is sent at most four times, with a 3-second
    /// wait before each retry.
    /// </summary>
    private int maxRepeatRequestTime = 4;
    private float RepeatRequestInterval = 3.0f;

    public static ServerInterface Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Server addresses are read before the singleton check. A duplicate destroys only its own
	/// component, leaving its GameObject in place.
	/// </summary>
	private void Awake()
	{
        SimpleJson.JsonNode serverAddress = UConfig.GetServerConfig();
        serverIP = (string)serverAddress["GameServer"];
        logServerIp = (string)serverAddress["LogServer"];
        if ( _instance != null && _instance != this )
        {
            Destroy ( this );
        }
        else
	    {
		   	 _instance = this;
	    }
    
    }
    public void TransferData<T,S>(T httpOp ) where T : HttpOperate<S>
    {
        // The loading splash appears only for non-log requests that wait for data. The coroutine
        // hides it on error, or on HTTPData success.
        if (null != app && httpOp.needToWaitReturnData &&httpOp.isLogAPI == false)
        {
            app.canvasManager.SetLoadingSplash(true, httpOp.URL, true);
        }
        StartCoroutine(coroTransferData<T,S>(httpOp, EDataType.HTTPData));
    }

	public void GetTextFile<T>(T httpOp) where T : HttpOperate<string>
	{
		xmlCoroutine = StartCoroutine(coroTransferData<T,string>(httpOp, EDataType.TextFile ));
	}

    public void GetAudioData<T>(T httpOp) where T : HttpOperate<string>
    {
        mp3Coroutine = StartCoroutine(coroTransferData<T,string>(httpOp, EDataType.AudioClip));
    }
    
    /// <summary>
    /// The AudioClip branch wraps the raw response bytes in a BinaryData, which matches S here.
    /// </summary>
    public void GetAudioDataBytes<T>(T httpOp) where T : HttpOperate<BinaryData>
    {
        mp3Coroutine = StartCoroutine(coroTransferData<T, BinaryData>(httpOp, EDataType.AudioClip));
    }


    /// <summary>
    /// Stops only the tracked coroutines. Retries are started from inside the coroutine as new
    /// coroutines, so they are not stored in these handles.
    /// </summary>
    public void StopXmlAndMp3Coooutine()
    {
        if(xmlCoroutine!=null) StopCoroutine(xmlCoroutine);
        if(mp3Coroutine!=null) StopCoroutine(mp3Coroutine);
    }

	public void GetVideoClip<T>(T httpOp) where T : HttpOperate<byte[]> {
	}

	/// <summary>
	/// Fetched lazily through JNI using the current Android activity, then cached; later reads
	/// return the same string.
	/// </summary>
	public string commonParams {
		get {
			if (_commonParams == null) {
				AndroidJavaClass player = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject activity = player.GetStatic<AndroidJavaObject> ("currentActivity");

				AndroidJavaClass jcAppRun = new AndroidJavaClass ("com.zenvarel.milulib.Utils");
				_commonParams = jcAppRun.CallStatic<string> ("getComParam", activity);
			}
			return _commonParams;
		}
	}

    /// <summary>
    /// Selects how coroTransferData decodes a successful response. Video has an empty case, and
    /// BinaryData and none have no case at all.
    /// </summary>
    protected enum EDataType
    {
        HTTPData,
        TextFile,
        AudioClip,
        Video,
        BinaryData,
        none
    }

    /// <summary>
    /// repeatTime counts attempts and is raised on entry. Each retry is a new coroutine that
    /// rebuilds the URL, parameters and request.
    /// </summary>
    protected IEnumerator coroTransferData<T,S>(T httpOp, EDataType dataType, int repeatTime = 1 ) where T : HttpOperate<S>
    {
        DateTime startTime = DateTime.Now; 
        repeatTime ++;
        float coefficient = 1f;
        // Audio progress is scaled by 0.999, so even the final report reads 0.999. Other types end
        // at exactly 1.
        if (dataType == EDataType.AudioClip)
        {
            coefficient = 0.999f;
        }

        String dataURL = getURL(httpOp);
        UnityWebRequest www;
        if (httpOp.isPost)
        {
            WWWForm form = generatePostWWWForm(httpOp);
            www = UnityWebRequest.Post(dataURL, form);
        }
        else
        {
            // For GET, the fields travel in the query string that generateParamString builds.
            dataURL += generateParamString(httpOp);
            www = UnityWebRequest.Get(dataURL);                
        }
		// Every request, retries included, sends the cached device parameters as a header. The
		// first request triggers the JNI lookup.
		www.SetRequestHeader ("commonParameters", commonParams);
		UnityWebRequestAsyncOperation requestOP = www.SendWebRequest();
        while (!requestOP.isDone)
        {
			httpOp.Progressing ( requestOP.progress * coefficient );
            yield return null;
        }
		httpOp.Progressing (1f * coefficient );
		yield return null;

		  
        // Log API requests skip both error branches and fall through to the success path, even
        // when they failed.
        if (www.isHttpError && httpOp.isLogAPI == false)
        {			
			// A request with its own HTTP error handler receives the error instead of the default
			// message box and log entry.
			if ( !httpOp.HasHttpErrorHandle() )
			{
                notifyHttpError(www.error);
                Logger.Error("net", "Error:" + getURL(httpOp));
			}
			else
			{
				httpOp.HttpErrorReceived(www.error);
			}

            app.canvasManager.SetLoadingSplash(false, httpOp.URL, false);
        }
        else if (www.isNetworkError && httpOp.isLogAPI == false)
        {
            
            if (repeatTime > maxRepeatRequestTime)
            {
                notifyNetError(www.error);
                app.canvasManager.SetLoadingSplash(false, httpOp.URL, false);
                yield break;
            }
            // Waits three seconds and starts a new coroutine with the current count. This
            // coroutine then ends at once.
            yield return new WaitForSeconds(RepeatRequestInterval);
            StartCoroutine(coroTransferData<T,S>(httpOp, dataType, repeatTime));
            yield break;

        }
        else
        {
            Logger.Log("net", "End time:" + (DateTime.Now - startTime).TotalSeconds + " request:" + getURL(httpOp));

            switch (dataType)
            {
                case EDataType.HTTPData:
                    //json转换数据传出
		            if(httpOp.needToWaitReturnData && null != app){
			            app.canvasManager.SetLoadingSplash(false,httpOp.URL, false);
		            }

		            Logger.Log("net" ," api  url  =  " + httpOp.URL);
                    PackedData<S> packedData;
                    // Parses the body as a PackedData envelope. The payload is delivered when
                    // error is missing or true; a false error drops the response with no callback.
                    packedData = UnityEngine.JsonUtility.FromJson<PackedData<S>>(www.downloadHandler.text);
                    if (packedData.error == null || packedData.error == true)
                    {
                        httpOp.DataRecieved(packedData.payload);
                    }
                    break;
                case EDataType.TextFile:
                    // The double cast through object lets the text be returned as S, which
                    // succeeds only when S is string.
                    httpOp.DataRecieved((S)(object)www.downloadHandler.text);
                    break;
                case EDataType.AudioClip:
                    httpOp.DataRecieved((S)(object)new BinaryData(www.downloadHandler.data));
                    break;
                case EDataType.Video:
                    break;
            }
            // Frees unreferenced assets after each response that reaches this branch.
            Resources.UnloadUnusedAssets();
        }

        yield return null;

    }



    /// <summary>
    /// Both helpers show the blue default message box with a fixed hint and button label.
    /// </summary>
    public void notifyNetError(String error)
	{
		DefaultHttpErrorRecieve (error, "网络错误，请检查", "确     定");
	}
	public void notifyHttpError(String error)
	{
		DefaultHttpErrorRecieve (error,"未知错误，请重试","好     的");
	}

    protected string getURL<S>(HttpOperate<S> op)
    {
        if (op.URL.Contains("https://"))
        {
            return op.URL;
        }
        else if (op.isLogAPI)
        {
            return logServerIp + "/" + op.URL;
        }
        return serverIP + "/" + op.URL;
    }

    /// <summary>
    /// Uses reflection to build "?name=value&amp;..." from each public field except one named
    /// callBack, then removes the last character. If visitorId "v1" were the only field,
    /// "?visitorId=v1&amp;" becomes "?visitorId=v1". With no fields, the result is empty.
    /// </summary>
    protected string generateParamString<S>(HttpOperate<S> httpOp)
    {
        string postString = "?";
        Type T = httpOp.GetType();

        FieldInfo[] allProps = T.GetFields();
        for (int i = 0; i < allProps.Length; i++)
        {

            Logger.Log("net", "name=" + allProps[i].Name + ";type=" + allProps[i].FieldType);
            if ("callBack" != allProps[i].Name)
            {
                postString += allProps[i].Name + "=" + allProps[i].GetValue(httpOp) + "&";
            }
        }
        postString = postString.Remove(postString.Length - 1);
        return postString;
    }

    protected WWWForm generatePostWWWForm<S>(HttpOperate<S> httpOp)
    {
        WWWForm form = new WWWForm();
        Type T = httpOp.GetType();

        FieldInfo[] allProps = T.GetFields();
		// Requests deriving from Http_WithUserId also send the current user's id, ahead of their
		// own fields.
		if (httpOp is Http_WithUserId<S>) {
			form.AddField ("userId", MiraApplication.getInstance ().userManager.me.id);
		}
        for (int i = 0; i < allProps.Length; i++)
        {

            Debug.Log("name=" + allProps[i].Name + ";type=" + allProps[i].FieldType + "<br />");
            if ("callBack" != allProps[i].Name)
            {
                // A public field holding null is sent as an empty string.
                form.AddField(allProps[i].Name, Convert.ToString(allProps[i].GetValue(httpOp)));
            }
        }
        // An attached BinaryData is added as a file part, using its own field name, file name and
        // MIME type.
        if (httpOp.binaryData != null)
        {
            BinaryData binaryData = httpOp.binaryData;
            form.AddBinaryData(binaryData.fieldName, binaryData.contents, binaryData.fileName, binaryData.mimeType);
        }

        Logger.Log("refund", "form:" + form.ToString());

        return form;
    }

	/// <summary>
	/// Shows the message box with the given hint and button text; eMsg does not appear in the box.
	/// </summary>
	private void DefaultHttpErrorRecieve(string eMsg, string hint, string btnText)
    {
		MessageBox.Instance.Show (true).Set (hint, btnText, MessageBoxPanel.Style.Blue);
    }
}
