using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The loading overlay. Each caller shows it under its own key (a request URL, a resource path) and
/// hides that key again; the overlay stays up while any key is held. A delayed show appears only if
/// its key is still held after a short wait, so quick loads do not flash it.
/// </summary>
public class LoadingSplash : MiraElement
{
    private const float showDelay = 0.5f;
    private readonly HashSet<string> keys = new HashSet<string>();

    private void Awake()
    {
        // Hidden until the first key is shown.
        gameObject.SetActive(keys.Count > 0);
    }

    public void Show(string key, bool isDelayLoading)
    {
        keys.Add(key);
        if (isDelayLoading)
        {
            // Runs on the canvas, which stays active while this object is hidden.
            app.canvasManager.StartCoroutine(ShowLater(key));
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    private IEnumerator ShowLater(string key)
    {
        yield return new WaitForSeconds(showDelay);
        if (keys.Contains(key))
        {
            gameObject.SetActive(true);
        }
    }

    public void Hide(string key)
    {
        keys.Remove(key);
        if (keys.Count == 0)
        {
            gameObject.SetActive(false);
        }
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }
}
