/*
 * Pairs an AudioClip with a sample count that the constructor leaves at zero.
 */
using UnityEngine;

public class MyAudio
{
    public AudioClip audioClip;
    public int actualSamples;

    public MyAudio(AudioClip audioClip)
    {
        this.audioClip = audioClip;
    }
}
