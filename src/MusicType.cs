/// <summary>
/// What MusicPool holds under a key: an audio clip or a MusicXML score.
/// </summary>
public enum MusicType
{
    AudioClip,
    MusicXML
}
