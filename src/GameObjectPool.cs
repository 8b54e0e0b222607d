using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses objects that are made often (rolls, chord charts, fake messages...) and caches
/// downloaded avatar textures by URL. Callers make a new object themselves when GetFromPool gives
/// null. Returned objects are hidden and parked under the pool until taken again.
/// </summary>
public class GameObjectPool : MonoBehaviour
{
    private static GameObjectPool instance;
    private readonly Dictionary<string, Stack<GameObject>> pools = new Dictionary<string, Stack<GameObject>>();
    private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

    public static GameObjectPool Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("GameObjectPool").AddComponent<GameObjectPool>();
            }
            return instance;
        }
    }

    /// <summary>
    /// A parked object of that name, active again, or null when there is none.
    /// </summary>
    public GameObject GetFromPool(string name)
    {
        Stack<GameObject> pool;
        if (!pools.TryGetValue(name, out pool))
        {
            return null;
        }
        while (pool.Count > 0)
        {
            GameObject go = pool.Pop();
            // Skips objects destroyed with a parent after they were parked elsewhere.
            if (go != null)
            {
                go.SetActive(true);
                return go;
            }
        }
        return null;
    }

    public void ReturnToPool(string name, GameObject go)
    {
        Stack<GameObject> pool;
        if (!pools.TryGetValue(name, out pool))
        {
            pool = new Stack<GameObject>();
            pools.Add(name, pool);
        }
        go.SetActive(false);
        go.transform.SetParent(transform);
        pool.Push(go);
    }

    public void AddTextureToPool(string url, Texture texture)
    {
        textures[url] = texture;
    }

    public Texture GetTextureFromPool(string url)
    {
        Texture texture;
        textures.TryGetValue(url, out texture);
        return texture;
    }
}
