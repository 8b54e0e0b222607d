using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes this object sideways for a moment to point at a wrong input, then puts it back.
/// </summary>
public class Shake : MonoBehaviour
{
    private const float duration = 0.4f;
    private const float strength = 10f;
    private bool isShaking;

    public void BeginShake()
    {
        if (!isShaking)
        {
            StartCoroutine(ShakeCoro());
        }
    }

    private IEnumerator ShakeCoro()
    {
        isShaking = true;
        Vector3 origin = transform.localPosition;
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            transform.localPosition = origin + new Vector3(Mathf.Sin(t * 50f) * strength * (1 - t / duration), 0, 0);
            yield return null;
        }
        transform.localPosition = origin;
        isShaking = false;
    }
}
