/*
 * Shows a splash logo that grows slowly, and on the first launch of each build copies the files
 * listed in a streaming-assets manifest into the local bundles folder. After the splash time is
 * used up, it loads the main application prefab and destroys itself. The current build GUID is
 * stored in PlayerPrefs only when every copy succeeds, so any failed copy makes the next launch
 * try again.
 */
using DG.Tweening;
using DragonBones;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 启动项
/// </summary>
public class AppStart : MonoBehaviour
{
	RawImage logo;
	const float SplashTime = 1.8f;
	private void Awake()
	{
		// The config value is cast to int, so a fractional setting is truncated.
		Application.targetFrameRate = (int)UConfig.Config["TargetFPS"];
		GlobalData.ReadPrefs();
		
		string logoName = "miluLogo";
		// This Android Java call runs on every launch, so this path depends on an Android player.
		AndroidJavaObject activity = ((AndroidJavaObject)new AndroidJavaClass("com.unity3d.player.UnityPlayer")).GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject jb = new AndroidJavaClass("com.zenvarel.milulib.Utils");
		string channelName = jb.CallStatic<string>("getChannel", activity);
		// Only this one channel swaps in a different logo resource.
		if (channelName == "mira_meizu")
		{
			logoName = "meizu";
		}
		logo = transform.Find("Canvas/Logo/_logo").GetComponent<RawImage>();
		logo.texture = Resources.Load("Logo/" + logoName) as Texture;
		logo.enabled = true;
		logo.transform.localScale = Vector3.one * 0.8f;
		// The scale goes from 0.8 to 0.9 over SplashTime, which is the same span Start waits for
		// in total.
		logo.transform.DOScale(0.9f, SplashTime);

	}
	IEnumerator Start()
	{
		yield return 0;

		float splashScreenTime = 0;

		Logger.Log("debug", "----guid;" + Application.buildGUID);

		float startTime = Time.time;
		
		string buildId = "_BuildId_minimalCopied";

		
		// The copy runs when no GUID is stored or the stored one belongs to another build.
		if (!PlayerPrefs.HasKey(buildId) || PlayerPrefs.GetString(buildId) != Application.buildGUID)
		{
			var www = new WWW(UConfig.GetStreamingAssetsURL() + "/__minimalload.json");
			while (!www.isDone)
				yield return 0;
			string minimal = www.text;
			var jo = SimpleJson.JsonNode.Parse(www.text);
			var jr = jo["files"] as SimpleJson.JsonArray ;
			Logger.Log("debug", "minimals count:" + jr.Count);
			bool copyFailed = false;

			for(int i=0;i< jr.Count;i++)
			{
				string path = (string)jr[i]["path"];
				// The same relative manifest path names both the streaming source and the local
				// destination.
				string f = UConfig.BundlesFolder + path ;
				IOTools.MakeFolderForFile(f);

				string url = UConfig.GetStreamingAssetsURL() + path;
				www = new WWW(url);
				while (!www.isDone)
					yield return 0;

				Logger.Log("debug", path + " bytes size:" + www.bytes.Length);
				if (!string.IsNullOrEmpty(www.error))
				{
					// A failed file is recorded, but the loop goes on copying the rest.
					copyFailed = true;
				}
				else
				{
					System.IO.File.WriteAllBytes(f, www.bytes);
				}
				Logger.Log("debug", "load error(null is fine):" + (string.IsNullOrEmpty(www.error)?"null":www.error));

			}

			string fileListPath = UConfig.GetLocalFileListPath();
			// An existing file list is kept, so an updated one is not overwritten by the manifest.
			if (!System.IO.File.Exists(fileListPath))
			{
				System.IO.File.WriteAllText(fileListPath, minimal);
			}
			if (!copyFailed)
			{
				PlayerPrefs.SetString(buildId, Application.buildGUID);
			}
		}
		// Copying time is subtracted from the splash; for example, 0.5s of copying leaves 1.3s of
		// waiting.
		splashScreenTime = SplashTime - (Time.time - startTime);
		yield return new WaitForSeconds(splashScreenTime);
        LoadAndEndter();
	}

	private void LoadAndEndter()
	{
		string ender = "prefabs/miraapplication";
		MiraResLoader.LoadAndInstantiate_Base(ender, null);
		Destroy(gameObject);
	}
}
