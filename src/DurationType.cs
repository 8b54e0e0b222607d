/// <summary>
/// A note's written length, parsed by MusicXML as "Duration_" + the note's &lt;type&gt;. The value is
/// the length in 1/240 of a quarter note, so shorter notes compare smaller, e.g. Duration_eighth
/// &lt; Duration_quarter, and value / 240 is the length in quarters.
/// </summary>
public enum DurationType
{
    Duration_64th = 15,
    Duration_32nd = 30,
    Duration_16th = 60,
    Duration_eighth = 120,
    Duration_quarter = 240,
    Duration_half = 480,
    Duration_whole = 960,
    Quarter = Duration_quarter
}
