using System.IO;
using Xunit;

/// <summary>The MusicXML rules that the roll is laid out from (src/MusicXML.cs).</summary>
public class MusicXmlTests
{
    static string Note(string step, int octave, string type, int str, int fret, string extra = "", string inNote = "")
    {
        return "<note>" + inNote + "<pitch><step>" + step + "</step>" + extra + "<octave>" + octave + "</octave></pitch><duration>1</duration><voice>1</voice><type>" + type
            + "</type><notations><technical><string>" + str + "</string><fret>" + fret + "</fret></technical></notations></note>";
    }

    static MusicXML Parse(string measures)
    {
        return new MusicXML("<score-partwise><work><work-title>T</work-title></work><part id=\"P1\">" + measures + "</part></score-partwise>");
    }

    [Fact]
    public void TheServedTablatureGivesOneNoteABeatWithItsStringFretAndTempo()
    {
        string xml = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Data", "files", "guitar_tab.xml"));
        MusicXML music = new MusicXML(xml);
        Assert.Equal("C Major Walk", music.songName);
        Assert.Equal((4, 4, 80, 3, 12), (music.beats, music.beatType, music.per_minute, music.GetMeasureCount(), music.noteTotalCount));
        Assert.Equal(DurationType.Duration_quarter, music.minNoteType);
        Note_Node first = music.GetNote(0), second = music.GetNote(1), fifth = music.GetNote(4);
        Assert.Equal(("C", 3, 5, 3, 0f), (first.step, first.octave, first._string, first.fret, first.xOffset));
        Assert.Equal(1f, second.xOffset);
        Assert.Equal((1, 0f), (fifth.measureId, fifth.xOffset));
    }

    [Fact]
    public void ChordNotesShareTheFirstNotesPlaceAndAccidentalsHoldForTheMeasure()
    {
        MusicXML music = Parse("<measure number=\"1\"><attributes><divisions>1</divisions><time><beats>4</beats><beat-type>4</beat-type></time></attributes>"
            + "<note><rest/><duration>1</duration><voice>1</voice><type>quarter</type></note>"
            + Note("F", 3, "quarter", 4, 3, "", "") + Note("A", 3, "quarter", 3, 2, "", "<chord/>")
            + "<note><pitch><step>C</step><octave>4</octave></pitch><duration>1</duration><voice>1</voice><type>eighth</type><accidental>sharp</accidental><dot/><notations><technical><string>2</string><fret>2</fret></technical></notations></note>"
            + Note("C", 4, "eighth", 2, 2) + "</measure>"
            + "<measure number=\"2\">" + Note("C", 4, "half", 2, 1) + "</measure>");

        // The rest before any note is kept as a reset note; the chord's A joins F and counts once.
        Assert.True(music.GetNote(0).isResets);
        Assert.Equal(4, music.noteTotalCount);
        Note_Node f = music.GetNote(1);
        Assert.Equal("A", Assert.Single(f.samePosXNoteList).step);
        // A sharp holds for the same step and octave to the end of the measure, not after it.
        Assert.Equal(("C#", "C#", "C"), (music.GetNote(2).step, music.GetNote(3).step, music.GetNote(4).step));
        // The dotted eighth (0.5 + 0.25 beat) moves the next note on by 0.75 beat.
        Assert.Equal(0.75f, music.GetNote(3).xOffset - music.GetNote(2).xOffset);
        Assert.Equal(DurationType.Duration_eighth, music.minNoteType);
    }
}
