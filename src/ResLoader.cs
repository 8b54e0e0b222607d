/*
 * Loads AssetBundles from UConfig.BundlesFolder and keeps a static, reference-counted table of
 * them, so repeated loads share one AssetBundle. LoadBundle loads a bundle plus every dependency
 * listed in the platform manifest. UnloadBundle decrements the count and, on reaching zero,
 * releases dependencies whose counts also reach zero, then the bundle itself. The one-argument
 * LoadSync takes the first asset and schedules the release 0.1 seconds later via a coroutine on a
 * lazily created singleton GameObject. The manifest is loaded on the first dependency lookup and
 * then kept.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 资源加载，如果是AssetBundle加载需要注意Bundle要依次卸载；
/// 同时有加载，依赖和真实代码的引用计数
/// </summary>
public class ResLoader : MonoBehaviour
{
    /// <summary>
    /// Set only in LoadDependencies; UnloadBundle reads it directly, which works because every
    /// table entry is added by a path that has already called LoadDependencies.
    /// </summary>
    static private AssetBundleManifest manifest = null;
    /// <summary>
    /// Keys are the normalized names built in LoadBundle (lower-cased, "#" replaced) or dependency
    /// names from the manifest.
    /// </summary>
    static private Dictionary<string, BundleWrap> _name2Bundle = new Dictionary<string, BundleWrap>();
    static ResLoader _instance;
    private class BundleWrap
    {
        public string bundlePath;
        public AssetBundle bundle;
        /// <summary>
        /// Counts LoadBundle calls for this bundle plus one for each loaded bundle that depends on
        /// it.
        /// </summary>
        public int refCount = 0;
    }
    /// <summary>
    /// 载入Bundle依赖
    /// </summary>
    private static void LoadDependencies(string bundleName)
    {
        if (manifest == null)
        {
            // The manifest bundle is the file named after the platform in the bundles folder; it
            // is not entered in the table and is never unloaded here.
            AssetBundle manifestBundle = AssetBundle.LoadFromFile(UConfig.BundlesFolder + "/" + UConfig.BundlesPlatform);
            manifest = manifestBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        }
        // GetAllDependencies returns the transitive list, so each dependency is counted directly
        // without recursing.
        string[] allDependencies = manifest.GetAllDependencies(bundleName);
        if (allDependencies != null)
        {
            foreach (string dependentBundleName in allDependencies)
            {
                if (!_name2Bundle.ContainsKey(dependentBundleName))
                {
                    AssetBundle bundle = AssetBundle.LoadFromFile(UConfig.BundlesFolder + "/" + dependentBundleName);
                    BundleWrap bw = new BundleWrap();
                    bw.bundlePath = dependentBundleName;
                    bw.bundle = bundle;
                    bw.refCount = 1;
                    _name2Bundle.Add(dependentBundleName, bw);
                }
                else
                {
                    _name2Bundle[dependentBundleName].refCount++;
                }
            }
        }

    }
    public static AssetBundle LoadBundle(string relapath)
    {
        // For example "UI/Main#1" becomes "ui/main_sharp_1", which is both the file name and the
        // table key.
        string bundleName = relapath.ToLower().Replace("#", "_sharp_");
        // A repeat load only bumps this bundle's count; dependencies were counted once at first
        // load, matching the single decrement UnloadBundle applies when the count finally reaches
        // zero.
        if (_name2Bundle.ContainsKey(bundleName))
        {
            BundleWrap bw = _name2Bundle[bundleName];

            bw.refCount++;
            return bw.bundle;
        }
        string path = UConfig.BundlesFolder + "/" + bundleName;

        // A missing file returns null without touching any counts.
        if (!File.Exists(path))
        {
            return null;
        }
        AssetBundle ret = AssetBundle.LoadFromFile(path);

        LoadDependencies(bundleName);
        BundleWrap bw2 = new BundleWrap();
        bw2.bundle = ret;
        bw2.refCount = 1;

        // If the name is already registered, the existing entry is kept and bw2 is discarded.
        if (!_name2Bundle.ContainsKey(bundleName))
        {
            _name2Bundle.Add(bundleName, bw2);
        }
        return ret;
    }
    public static void UnloadBundleLater(AssetBundle bundle)
    {
        GetInstance().UnloadLater(bundle);
    }
    public static void UnloadBundle(AssetBundle bundle)
    {
        if (bundle == null)
        {
            return;
        }
         
        string tbundlePath = null;
        // Reverse lookup from the AssetBundle object to its key by a linear scan of the table.
        foreach (string bundlePath in _name2Bundle.Keys)
        {
            if (_name2Bundle[bundlePath].bundle == bundle)
            {
                tbundlePath = bundlePath;
                break;
            }
          
        }
        // While other references remain, the call only decrements; an untracked bundle skips
        // straight to Resources.UnloadUnusedAssets.
        if (tbundlePath != null && --_name2Bundle[tbundlePath].refCount > 0)
        {
            return;
        }
        if (tbundlePath != null)
        {
            string[] allDependencies = manifest.GetAllDependencies(tbundlePath);
            if (allDependencies != null)
            {
                foreach (string dependentBundleName in allDependencies)
                {
                    if (_name2Bundle.ContainsKey(dependentBundleName))
                    {
                        BundleWrap bw = _name2Bundle[dependentBundleName];
                        bw.refCount--;
                        if (bw.refCount == 0)
                        {
                            // Unload(false) frees the bundle but keeps assets already loaded from
                            // it alive.
                            bw.bundle.Unload(false);
                            _name2Bundle.Remove(dependentBundleName);
                        }
                    }
                }
            }

            BundleWrap bw2 = _name2Bundle[tbundlePath];
            bw2.bundle.Unload(false);
            _name2Bundle.Remove(tbundlePath);
        }
        //bundle卸载丢失资源
        Resources.UnloadUnusedAssets();
    }
    public static Object LoadSync(string bundle)
    {
        AssetBundle bundleObject = LoadBundle(bundle);
        
        // Loads the first name from GetAllAssetNames, then releases the bundle 0.1 seconds later;
        // the returned asset survives because the release uses Unload(false).
        Object ret = bundleObject.LoadAsset(bundleObject.GetAllAssetNames()[0]);
        
        UnloadBundleLater(bundleObject);
        return ret;
    }
    /// <summary>
    /// 同步加载Assetbundle
    /// </summary>
    public static Object LoadSync(string bundle, string assetName)
    {
        // No release is scheduled here, so the caller owns this reference and must call
        // UnloadBundle.
        AssetBundle bundleObject = LoadBundle(bundle);
        return bundleObject.LoadAsset(assetName);
    }
    /// <summary>
    /// Instantiates the first asset of the bundle, resets its local transform and restores the
    /// prefab's name, dropping the "(Clone)" suffix Instantiate adds.
    /// </summary>
    public static Transform LoadAndInstantiate(string bundle, Transform parent = null)
    {
        GameObject bundleObject = LoadSync(bundle) as GameObject;
        Transform tf = GameObject.Instantiate(bundleObject, parent).GetComponent<Transform>();
        tf.localRotation = Quaternion.identity;
        tf.localScale = Vector3.one;
        tf.localPosition = Vector3.zero;
        tf.name = bundleObject.name;
        var rect = tf.GetComponent<RectTransform>();
        if (rect != null)
        {
            // A zero sizeDelta makes a RectTransform with stretched anchors fill its parent
            // exactly.
            rect.sizeDelta = Vector2.zero;
        }
        return tf;
    }
    /// <summary>
    /// 获取单例
    /// </summary>
    public static ResLoader GetInstance()
    {
        // A destroyed Unity component compares equal to null, so a destroyed singleton is
        // recreated on the next call.
        if (_instance == null)
        {
            GameObject res = new GameObject("ResLoaderService");
            _instance = res.AddComponent<ResLoader>();
        }
        return _instance;
    }

    /// <summary>
    /// 延迟卸载，每个Bundle卸载最好都间隔0.1秒
    /// </summary>
    private void UnloadLater(AssetBundle bundle)
    {
        if (bundle == null)
        {
            return;
        }
        StartCoroutine(co_unloadLater(bundle));
    }
    IEnumerator co_unloadLater(AssetBundle bundle)
    {
        // WaitForSeconds uses scaled time, so the delay stretches with Time.timeScale and does not
        // finish while it is 0.
        yield return new WaitForSeconds(0.1f);
        UnloadBundle(bundle);
    }
}
