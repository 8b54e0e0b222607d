/*
 * Keeps one scene-wide audio player with two sources, one for music and one for one-shot effects,
 * reached through the static Instance. Awake registers the first copy and restores both mute flags
 * from PlayerPrefs. Every named click or level method routes its serialized clip through PlaySFX,
 * so muting the effects source silences them all.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class AudioManager : MonoBehaviour {

    [SerializeField]
    AudioClip course_item_click;
    [SerializeField]
    AudioClip fun_item_click;
    [SerializeField]
    AudioClip audioClip_loginGuitarClip;
    [SerializeField]
    AudioClip map_item_click;
    [SerializeField]
    AudioClip lesson_item_click;
    /// <summary>
    /// One clip per course of the old single map, indexed by course order.
    /// </summary>
    [SerializeField]
    AudioClip[] level_sounds;
    [SerializeField]
    AudioSource musicSource;
    [SerializeField]
    AudioSource sfxSource;

    /// <summary>
    /// Set by the first Awake to run; a later copy destroys its own GameObject, so Instance keeps
    /// pointing at the first.
    /// </summary>
    static AudioManager _instance = null;
    public static AudioManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool MusicMute
    {
        set
        {
            musicSource.mute = value;
        }
        get
        {
            return musicSource.mute;
        }
    }

    public bool SFXMute
    {
        set
        {
            sfxSource.mute = value;
        }
        get
        {
            return sfxSource.mute;
        }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
        }
        // A missing key reads as an empty string and counts as not muted; any other stored value
        // must parse as a bool, so "False" mutes the music.
        if (PlayerPrefs.GetString("MusicToggle").Equals("") || bool.Parse(PlayerPrefs.GetString("MusicToggle")))
        {
            MusicMute = false;
        }
        else
        {
            MusicMute = true;
        }
        if (PlayerPrefs.GetString("SfxToggle").Equals("") || bool.Parse(PlayerPrefs.GetString("SfxToggle")))
        {
            SFXMute = false;
        }
        else
        {
            SFXMute = true;
        }
    }

    public void PlayMusic()
    {
        // Guarded so a repeat call does not restart the current clip from its start.
        if(!musicSource.isPlaying)
        {
            musicSource.Play();
        }
    }

    public void PlayMusic(AudioClip clip)
    {
        // Replaces the current clip and restarts playback, even when it is the same clip.
        musicSource.clip = clip;
        musicSource.Play();
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }


    public void PlaySFX(AudioClip clip)
    {
        // PlayOneShot lets effects overlap on the one source instead of cutting each other off.
        sfxSource.PlayOneShot(clip);
    }

    public void PlaySFXOnClickFunItem() {
        PlaySFX(fun_item_click);
    }

    public void PlaySFXOnClickCourseItem()
    {
        PlaySFX(course_item_click);
    }

    public void PlaySFXOnClickLessonItem()
    {
        PlaySFX(lesson_item_click);
    }

    public void PlaySFXOnClickMapItem()
    {
        PlaySFX(map_item_click);
    }

    public void PlayLoginGuitarSound() {
        PlaySFX(audioClip_loginGuitarClip);
    }

    /// <summary>
    /// Plays the sound of the course with this order on the old single map.
    /// </summary>
    public void PlayLevelSound(int order)
    {
        // order indexes the array directly, so it must lie in 0..level_sounds.Length-1 or the
        // lookup throws.
        PlaySFX(level_sounds[order]);
    }

}
