/*
 * Wraps a Unity WWW request for one URL; Start must run first, since every other member reads the
 * request it creates, and Redownload replaces that request with a fresh one for the stored URL.
 */
using UnityEngine;

public class Downloader
{
    string _url;
    WWW _www;

    public bool isFinished
    {
        get
        {
            return _www.isDone && string.IsNullOrEmpty(_www.error);
        }
    }

    public void Start(string url)
    {
        _url = url;
        _www = new WWW(_url);
        Logger.Log("hotupdate", "DownLoad:" + url);
    }

    public void Redownload()
    {
        _www = new WWW(_url);
    }

    public float GetDownloaded()
    {
        return _www.bytesDownloaded;
    }

    public bool isError
    {
        get
        {
            bool result = !string.IsNullOrEmpty(_www.error);
            return result;
        }
    }

    public WWW GetWWW()
    {
        return _www;
    }
}
