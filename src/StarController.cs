using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A row of StarItem children showing a star level, e.g. level 2 of 3 lights the first two.
/// </summary>
public class StarController : MonoBehaviour
{
    private StarItem[] stars;

    private StarItem[] Stars
    {
        get
        {
            if (stars == null)
            {
                stars = GetComponentsInChildren<StarItem>(true);
            }
            return stars;
        }
    }

    public void SetViewImmediate(int starLevel)
    {
        StopAllCoroutines();
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].SetViewImmediate(i < starLevel);
        }
    }

    /// <summary>
    /// Clears the stars, waits delay seconds, then lights one star every interval seconds and calls
    /// onComplete after the last one.
    /// </summary>
    public void SetViewWithAnim(float delay, float interval, int starLevel, Action onComplete = null)
    {
        StopAllCoroutines();
        StartCoroutine(PlayStars(delay, interval, starLevel, onComplete));
    }

    private IEnumerator PlayStars(float delay, float interval, int starLevel, Action onComplete)
    {
        foreach (StarItem star in Stars)
        {
            star.ResetStar();
        }
        yield return new WaitForSeconds(delay);
        for (int i = 0; i < starLevel && i < Stars.Length; i++)
        {
            Stars[i].SetViewWithAnim(true);
            yield return new WaitForSeconds(interval);
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
