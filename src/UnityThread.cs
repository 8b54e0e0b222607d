using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from other threads (native audio callbacks, share and upload results) on
/// the main thread, in the next Update.
/// </summary>
public class UnityThread : MonoBehaviour
{
    private static UnityThread instance;
    private static readonly List<Action> queue = new List<Action>();

    /// <summary>
    /// Creates the dispatcher object once; it lives until the app ends. visible only decided whether
    /// the editor's hierarchy lists it, and there is no editor.
    /// </summary>
    public static void initUnityThread(bool visible = false)
    {
        if (instance != null)
        {
            return;
        }
        GameObject go = new GameObject("UnityThread");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<UnityThread>();
    }

    /// <summary>
    /// Safe from any thread.
    /// </summary>
    public static void executeInUpdate(Action action)
    {
        lock (queue)
        {
            queue.Add(action);
        }
    }

    private void Update()
    {
        Action[] actions;
        lock (queue)
        {
            actions = queue.ToArray();
            queue.Clear();
        }
        foreach (Action action in actions)
        {
            action();
        }
    }
}
