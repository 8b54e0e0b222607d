using System.Collections.Generic;

/// <summary>
/// Parsed measure; firstNoteId to lastNoteId is the range of notes in the MusicXML notes list.
/// </summary>
public class Measure_Node
{
    public int measureId = -1;
    public int firstNoteId = -1;
    public int lastNoteId = -1;
    public int divisions = 1;
    public int noteCount = -1;
    public bool nextIsBrokenChord = false;
    public bool nextMayBeMore = false;
    public bool isTuplet = false;
    public string modeName = string.Empty;
    /// <summary>
    /// Both note lists start empty, never null, until something reassigns them.
    /// Entries are step plus octave, e.g. "F4", used to carry accidentals within the measure.
    /// </summary>
    public List<string> sharpNoteLisst = new List<string>();
    public List<string> flatNoteLisst  = new List<string>();

    public Measure_Node()
    {
    }
}
