/*
 * Loads UI prefabs by a path relative to Prefabs/UI, instantiates them under a parent and returns
 * a requested component. Each helper builds on the previous one.
 */
using UnityEngine;

/// <summary>
/// 因为所有资源目前都放在Resources路径以下,这个类用来简化加载
/// </summary>
public class LoadHelper : MonoBehaviour {
	
	/// <summary>
    /// 加载所有的UI资源用这个
	/// </summary>
	/// <returns>The prefab.</returns>
	/// <param name="relativePath">Relative path.</param>
	public static GameObject GetPrefab(string relativePath)
	{
		string path = "Prefabs/UI";
		// "Dialog/Alert" becomes "Prefabs/UI/Dialog/Alert". The result is null if the loaded
		// object is not a GameObject.
		GameObject prefab = MiraResLoader.LoadOneObject_Base(path+"/"+relativePath) as GameObject;
		return prefab;
	}
	
	public static GameObject GetGameObjectInstance(string relativePath,Transform parent)
	{
		GameObject prefab = GetPrefab(relativePath);
		
		GameObject instance = GameObject.Instantiate(prefab,parent) as GameObject;
		// Removes the "(Clone)" suffix so the instance name matches the prefab path's last
		// segment.
		instance.name = instance.name.Replace("(Clone)",string.Empty);
		return instance;
	}
	
	public static T LoadGameObjectAndGetScript<T>(string relativePath,Transform parent) where T : MonoBehaviour
	{
		GameObject instance = GetGameObjectInstance(relativePath,parent);
		// Returns null when the prefab root has no component of type T.
		return instance.GetComponent<T>();
	}
	
	
}
