/*
 * Plays the attached AudioSource's clip and gives this RectTransform a 10% x/y scale-up as visual
 * feedback, which Update later puts back to the Awake-time scale. There are two independent
 * triggers. Play enlarges until the clip stops or passes 0.3 s. ZoomScale enlarges for 0.5 s of
 * game time and, while active, takes over the reset. The clip can be swapped and later restored to
 * the one present at Awake.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioPlay : MonoBehaviour
{
    AudioSource audioSource;
    AudioClip originClip;
    RectTransform thisRTF;
    Vector3 originScale;
    bool isPlaying = false;
    float zoomTime = 0f;
    bool isZoom = false;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        // Captured once, so ResetAudioClip can undo any SetAudioClip.
        originClip = audioSource.clip;
        thisRTF = GetComponent<RectTransform>();
        originScale = thisRTF.localScale;
    }

    public void Play()
    {
        if (audioSource.clip != null)
        {
            audioSource.Play();
            thisRTF.localScale = new Vector3(originScale.x * 1.1f, originScale.y * 1.1f, originScale.z);
            isPlaying = true;
        }
    }

    public bool GetIsPlaying()
    {
        // Reads the AudioSource itself, not the isPlaying field, which only tracks a pending scale
        // reset.
        return audioSource.isPlaying;
    }

    public void SetAudioClip(AudioClip clip)
    {
        audioSource.clip = clip;
    }

    public AudioClip GetAudioClip()
    {
        return audioSource.clip;
    }

    public void ResetAudioClip()
    {
        audioSource.clip = originClip;
    }

    void Update()
    {
        if (isPlaying)
            if (!audioSource.isPlaying || audioSource.time >= 0.3f)
            {
                // While a zoom is active the timer below owns the reset, so isPlaying stays true
                // and this check repeats each frame.
                if (!isZoom)
                {
                    if (thisRTF.localScale.x > originScale.x)
                        thisRTF.localScale = originScale;
                    isPlaying = false;
                }
            }
        // A zoomTime of zero means no timer is running; for example, ZoomScale at 10.0 s resets on
        // the first frame after 10.5 s.
        if (isZoom && zoomTime != 0 && zoomTime < Time.time)
        {
            if (thisRTF.localScale.x > originScale.x)
                thisRTF.localScale = originScale;
            isZoom = false;
            zoomTime = 0f;
        }
    }
    public void ZoomScale()
    {
        thisRTF.localScale = new Vector3(originScale.x * 1.1f, originScale.y * 1.1f, originScale.z);
        isZoom = true;
        zoomTime = Time.time + 0.5f;
    }
}
