/*
 * Loads textures and downloads for the UI. Coroutines using WWW fetch URLs, local files and
 * avatars, and asset bundles supply each instrument's level splashes and share images. Awake sets
 * Instance for static access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager :MiraElement{

	

	public enum Origin{
		Server = 0,
		Local = 1
	};

	public static ResourceManager Instance;
	[HideInInspector]
	public bool isLevelImageLoaded = false;
	[HideInInspector]
	public Texture levelSplashTex;

	void Awake(){
		Instance = this;
	}

	void Update(){
	}
		

	public void LoadRes(string path, Origin origin, Action<WWW> callback)
	{
		StartCoroutine(loadResCoro(path,origin,callback));
	}

	IEnumerator loadResCoro(string path, Origin origin, Action<WWW> callback)
	{
		if (origin == Origin.Local && !path.StartsWith("file"))
			path = "file:///" + path;
		WWW www = new WWW(path);
		// Server loads show the splash keyed by their path, so concurrent downloads each hold
		// their own key.
		if (origin == Origin.Server)
			app.canvasManager.SetLoadingSplash(true, path);
		yield return www;
		if (origin == Origin.Server)
			app.canvasManager.SetLoadingSplash(false, path);
		// The callback runs only on success; a failed load only logs an error.
		if (www.error == null && www.bytes != null)
		{
			if(callback!=null)
				callback(www);
		}
		else
		{
			Debug.LogError("下载图片失败");
		}
	}

	public void LoadLevelSplash(int levelOrder)
	{
		// Level 3 loads the asset "levelSplash-3" from the current instrument's levelsplashes
		// bundle. The flag lets other code poll for the texture, and the bundle is unloaded
		// afterwards.
		string splashName = "levelSplash-"+levelOrder;
                AssetBundle bundle = ResLoader.LoadBundle (GlobalData.CurrInstrument + "/levelsplashes");
		levelSplashTex = bundle.LoadAsset (splashName) as Texture;
		isLevelImageLoaded = true;
		MiraResLoader.UnloadBundle (bundle);
	}

	public void LoadShareImageFromLocal(int shareImageType, UnityEngine.Events.UnityAction<Texture> call)
	{
        AssetBundle shareImages = ResLoader.LoadBundle(GlobalData.CurrInstrument + "/shareimage" + shareImageType);
		string[] shareImageNames = shareImages.GetAllAssetNames ();
		// Picks one asset at random. The integer Range excludes its upper bound, so every index
		// from 0 to Length-1 can be chosen.
		string targetImageName = shareImageNames [UnityEngine.Random.Range (0, shareImageNames.Length)];
        call(shareImages.LoadAsset(targetImageName) as Texture);
	}

	public void LoadAvatar(string url)
	{
		StartCoroutine (LoadAvatarAsync(url));
	}
	IEnumerator LoadAvatarAsync(string url)
	{
		// An empty URL leaves the current avatar unchanged.
		if(string.IsNullOrEmpty(url))
			yield break;
		WWW www = new WWW (url);
		yield return www;
		app.userManager.me.AvatarTex = www.texture;
	}
}
