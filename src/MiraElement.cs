/*
 * Base behaviour whose app property returns MiraApplication.getInstance() on every read, and whose
 * getChild finds descendants, including inactive ones, whose names start with an underscore.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiraElement : MonoBehaviour {
	private MiraApplication _app;
	protected MiraApplication app
	{
		get{ return MiraApplication.getInstance(); }
	}


    private Dictionary<string, Transform> children;//缓存以"_"开头的子物体
    public Transform getChild(string name)
    {
        if (children == null)
        {
            children = new Dictionary<string, Transform>();
            Transform[] transs = GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < transs.Length; i++)
            {
                // The cache is built once on first lookup, so later children are never found; with
                // duplicate names the first one scanned wins.
                if (transs[i].name.StartsWith("_") && !children.ContainsKey(transs[i].name))
                {
                    children.Add(transs[i].name, transs[i]);
                }
            }
        }
        return children.ContainsKey(name) ? children[name] : null;
    }
}
