/*
 * Drives the app-update screen. With no update it hands control straight back to the login panel.
 * Otherwise it downloads a package from the login panel's download link, shows progress on a
 * slider, saves the package under the persistent data path and asks an Android helper class to
 * install it. The download runs as a coroutine that moves the slider each frame and stops with a
 * failure message on an error or an empty body. ShowDescription and Quit serve the message view,
 * whose offline object carries the quit option.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CheckVersion : MiraElement
{
    public LoginPanel loginPanel;
    public Text messageText;
    public GameObject offLineGo;
    public GameObject hintGo;
    public Slider progressSlider;
    public Text hintText;

    /// <summary>
    /// Used when no update is needed; returns control to the login panel at once.
    /// </summary>
    public void NoUpdateVersion()
    {
        loginPanel.OnAppUpdateFinished();
    }

    /// <summary>
    /// Swaps the hint for the progress bar, then downloads only when a link is set. With an empty
    /// link it finishes the update step and hides this object instead. The argument is not read.
    /// </summary>
    public  void UpdateVersion(int num)
    {
        hintGo.SetActive(false);
        progressSlider.gameObject.SetActive(true);
        Debug.Log("*****************loginPanel.downloadLink  = " + loginPanel.downloadLink);
        if (!string.IsNullOrEmpty(loginPanel.downloadLink))
        {
            // Started by method name as a string, so renaming DownApkOnAndroid breaks this call
            // without a compile error.
            StartCoroutine("DownApkOnAndroid");
        }
        else
        {
            loginPanel.OnAppUpdateFinished();
            gameObject.SetActive(false);
        }
        Debug.Log("*****************PC端暂不支持更新下载");
    }

    IEnumerator DownApkOnAndroid()
    {
        Debug.Log("***********开始下载  "+ loginPanel.downloadLink);
        hintText.text = "安装包下载中...";
        progressSlider.value = 0;
        WWW www = new WWW(loginPanel.downloadLink);
        // Polls once per frame until done. Progress is divided by 0.9 so the bar looks full once
        // reported progress reaches 0.9; for example 0.45 shows as 0.5.
        while (!www.isDone)
        {
            yield return null;
            progressSlider.value = www.progress / 0.9f;
        }
        // Error text, missing bytes or a zero-length body all count as failure; the coroutine ends
        // and the bar stays where it stopped.
        if (!string.IsNullOrEmpty(www.error) || www.bytes == null || www.bytes.Length == 0)
        {
            Debug.Log("***********下载失败  " + www.error);
            hintText.text = "安装包下载失败";
            yield break;
        }
        hintText.text = "正在准备安装...";
        // Every download goes to the same file name, and WriteAllBytes replaces any earlier
        // content.
        string apkPath = Application.persistentDataPath + "/miluApp.apk";
        if (!File.Exists(apkPath))
        {
            File.Delete(apkPath);
        }
        byte[] resultData = www.bytes;
        File.WriteAllBytes(apkPath, resultData);
        Debug.Log("***********下载完成");
        hintText.text = "开始安装...";
        // Gets the current Unity activity through JNI and passes it, with the file path, to the
        // helper's static install method; this path only works in an Android player.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass androidUtils = new AndroidJavaClass("com.zenvarel.milulib.Utils");
        androidUtils.CallStatic("install", activity, apkPath);
    }

    public void ShowDescription(string message, bool enableQuitBtn)
    {
        messageText.text = message;
        // enableQuitBtn decides whether the offline object, with its quit option, is visible.
        offLineGo.SetActive(enableQuitBtn);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
