/*
 * Parses a MusicXML string into song header values, a list of chord symbols, one Measure_Node per
 * measure, and a flat list of playable notes. Only the first part element is read. Its measures
 * are walked in order: harmony children append to harmonyList, direction rehearsal marks flag the
 * next note or name a mode, and each note gets pitch, carried accidentals, tab string and fret,
 * notations, and an x offset built from the previous note's length. A note that shares the
 * previous kept note's offset joins that note's samePosXNoteList instead of the main list. Tie
 * stops are linked to the oldest open tie start.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;
using UnityEngine;

public class MusicXML
{
    public string xmlId = null;
    public string songName;
    public string performer;
    public int beats;
    public int beatType;
    public int per_minute = 120;
    public int capo;
    public int noteTotalCount = 0;
    public int actualSamples = 0;          // 伴奏滚动句子的总数
    /// <summary>
    /// Holds the smallest DurationType value seen among kept notes; 0 means nothing has been
    /// recorded yet.
    /// </summary>
    public DurationType minNoteType;

    /// <summary>
    /// Open tie starts, oldest first. The list is not cleared per measure, so a tie can span a
    /// barline.
    /// </summary>
    List<Note_Node>    tieieNoteList = new List<Note_Node>();
    List<Measure_Node> measures = new List<Measure_Node>();
    /// <summary>
    /// A note's noteId equals its index here, because both adding paths increment noteIdIndex and
    /// then add the note.
    /// </summary>
    List<Note_Node>    notes    = new List<Note_Node>();
    public List<Harmony_Node> harmonyList = new List<Harmony_Node>();

    public MusicXML(string xmlContent)
    {
        // Parsing happens at construction, so the getters work right away.
        ParseMusicXMLFile(xmlContent);
    }

    public void AddHarmony(Harmony_Node harmony)
    {
        harmonyList.Add(harmony);
    }

    public void ParseMusicXMLFile(string xmlContent)
    {
        bool isHasNote = false;

        xmlContent = xmlContent.Replace("<?GP7 <root>", string.Empty);
        xmlContent = xmlContent.Replace("</root>?>", string.Empty);
        
        SecurityParser mysp = new SecurityParser();
        mysp.LoadXml(xmlContent);
        SecurityElement mynsp = mysp.ToXml();
        // SearchForTextOfTag searches the whole tree and takes the first match, so the header
        // values come from the first occurrence in the score.
        songName = mynsp.SearchForTextOfTag("work-title");
        performer = mynsp.SearchForTextOfTag("credit-words");

        string tempString = mynsp.SearchForTextOfTag("per-minute");
        if (tempString != null)
        {
            // Tags that are missing leave defaults: 120 per minute, and 0 beats and beat type.
            per_minute = int.Parse(tempString);
        }
        
        tempString = mynsp.SearchForTextOfTag("beats");
        if (tempString != null)
        {
            beats = int.Parse(tempString);
        }
        
        tempString = mynsp.SearchForTextOfTag("beat-type");
        if (tempString != null)
        {
            beatType = int.Parse(tempString);
        }

        // SearchForChildByTag checks only direct children, so only the first part under the root
        // is read.
        SecurityElement part = mynsp.SearchForChildByTag("part");
        int divisions = 0;
        float noteWidth_total = 0;
        float duration = 0;
        float lastFirstOneX = -1f;
        int noteIdIndex = 0;

        for (int i = 0; i < part.Children.Count; i++)
        {
            SecurityElement measure = part.Children[i] as SecurityElement;
            if ("measure" != measure.Tag)
            {
                continue;
            }

            Measure_Node theMeasure = new Measure_Node();
            // This is the child's index in the part, so skipped non-measure children still advance
            // it.
            theMeasure.measureId = i;

            tempString = measure.SearchForTextOfTag("divisions");
            if (tempString != null)
            {
                // Divisions and capo carry over from earlier measures when a measure does not
                // restate them.
                divisions = int.Parse(tempString);
            }
            theMeasure.divisions = divisions;
            // Points at the index the next kept note will get.
            theMeasure.firstNoteId = notes.Count;
            tempString = measure.SearchForTextOfTag("capo");
            if (tempString != null)
            {
                capo = int.Parse(tempString);
            }

            // Offsets restart at 0 in each measure, and so does the same-position check.
            noteWidth_total = 0;
            duration = 0;
            lastFirstOneX = -1f;

            for (int j = 0; j < measure.Children.Count; j++)
            {
                SecurityElement ObjcObj = measure.Children[j] as SecurityElement;
                if (ObjcObj.Tag.Equals("harmony"))
                {
                    Harmony_Node harmony = new Harmony_Node();
                    // The chord's id is its index in harmonyList, and firstNoteId is the index of
                    // the next kept note.
                    harmony.id = harmonyList.Count;
                    harmony.firstNoteId = notes.Count;
                    harmony.root_step = ObjcObj.SearchForTextOfTag("root-step");

                    harmony.root_alter = ObjcObj.SearchForTextOfTag("root-alter");

                    if ("1".Equals(harmony.root_alter))
                    {
                        harmony.root_alter = "#";
                    }
                    else if ("-1".Equals(harmony.root_alter))
                    {
                        harmony.root_alter = "b";
                    }
                    else
                    {
                        harmony.root_alter = string.Empty;
                    }

                    harmony.kind = ObjcObj.SearchForTextOfTag("kind");
                     
                    // These frame values are parsed without null checks, so every harmony element
                    // needs them.
                    harmony.frame_strings = int.Parse(ObjcObj.SearchForTextOfTag("frame-strings"));
                    harmony.frame_frets = int.Parse(ObjcObj.SearchForTextOfTag("frame-frets"));
                    harmony.first_frets = int.Parse(ObjcObj.SearchForTextOfTag("first-fret"));

                    SecurityElement frameElement = ObjcObj.SearchForChildByTag("frame");
                    if (frameElement != null)
                    {
                        for (int k = 0; k < frameElement.Children.Count; k++)
                        {
                            SecurityElement note = frameElement.Children[k] as SecurityElement;
                            if (note.Tag == "frame-note")
                            {
                                int frame_string = int.Parse(note.SearchForTextOfTag("string"));
                                int frame_fret = int.Parse(note.SearchForTextOfTag("fret"));
                                // Example: string 6 at fret 0 stores 1 in frame_notes[5].
                                harmony.frame_notes[frame_string - 1] = frame_fret + 1;
                            }
                        }
                    }

                    AddHarmony(harmony);               
                }
                else if (ObjcObj.Tag == "direction")
                {
                    tempString = ObjcObj.SearchForTextOfTag("rehearsal");
                    if (tempString != null)
                    {
                        tempString = tempString == null ? tempString : tempString.Trim();

                        // "BC" and "MA" set one-shot flags that the next note consumes; any other
                        // text becomes the mode name for the rest of this measure.
                        if (tempString.Equals("BC"))
                        {
                            theMeasure.nextIsBrokenChord = true;
                        }
                        else if (tempString.Equals("MA"))
                        {
                            theMeasure.nextMayBeMore = true;
                        }
                        else
                        {
                            theMeasure.modeName = tempString;
                        }
                    }
                }
                else if (ObjcObj.Tag == "note")
                {
                    Note_Node note = new Note_Node();
                    // A chord note sounds with the previous note and does not advance the offset.
                    note.isChord = ObjcObj.SearchForChildByTag("chord") == null ? false : true;
                    note.voice = int.Parse(ObjcObj.SearchForTextOfTag("voice"));
                    string durationString = ObjcObj.SearchForTextOfTag("duration");
                    if (durationString != null)
                    {
                        note.duration = int.Parse(durationString);
                    }
                    string noteType = ObjcObj.SearchForTextOfTag("type");
                    // The type text picks the enum member by name: "quarter" gives
                    // Duration_quarter.
                    note.type = (DurationType)System.Enum.Parse(typeof(DurationType), "Duration_" + noteType);
                    note.hasDot = ObjcObj.SearchForChildByTag("dot") == null ? false : true;
                    
                    note.step = ObjcObj.SearchForTextOfTag("step");

                    string octaveString = ObjcObj.SearchForTextOfTag("octave");
                    if (octaveString != null)
                    {
                        note.octave = int.Parse(octaveString);
                    }

                    string accidentalString = ObjcObj.SearchForTextOfTag("accidental");
                    // An accidental is recorded as step plus octave (for example "F4"), so later
                    // plain F4 notes in this measure also get the sign; the lists are new for each
                    // measure.
                    if (accidentalString == "sharp")
                    {
                        theMeasure.sharpNoteLisst.Add(note.step + note.octave);
                        note.step = note.step + "#";
                    }
                    else if (accidentalString == "flat")
                    {
                        theMeasure.flatNoteLisst.Add(note.step + note.octave);
                        note.step = note.step + "b";
                    }
                    else if (accidentalString == "natural")
                    {
                        // A natural cancels the carried sign for that step and octave and leaves
                        // the step unchanged.
                        theMeasure.sharpNoteLisst.RemoveAll(delegate (string p) { return p.Equals(note.step + note.octave); });
                        theMeasure.flatNoteLisst.RemoveAll(delegate (string p) { return p.Equals(note.step + note.octave); });
                    }
                    else
                    {
                        // A plain note gets a sign only when its step and octave were marked
                        // earlier in this measure.
                        if (theMeasure.sharpNoteLisst.Count > 0)
                        {
                            int index = theMeasure.sharpNoteLisst.FindIndex(delegate (string p) { return p.Equals(note.step + note.octave); });
                            note.step = index >= 0 ? note.step + "#" : note.step;
                        }

                        if (theMeasure.flatNoteLisst.Count > 0)
                        {
                            int index = theMeasure.flatNoteLisst.FindIndex(delegate (string p) { return p.Equals(note.step + note.octave); });
                            note.step = index >= 0 ? note.step + "b" : note.step;
                        }
                    }

                    string stringString = ObjcObj.SearchForTextOfTag("string");
                    if (stringString != null)
                    {
                        note._string = int.Parse(stringString);
                    }

                    string fretString = ObjcObj.SearchForTextOfTag("fret");
                    if (fretString != null)
                    {
                        note.fret = int.Parse(fretString);
                    }

                    string fingeringString = ObjcObj.SearchForTextOfTag("fingering");
                    if (fingeringString != null)
                    {
                        note.fingering = int.Parse(fingeringString);
                        note.isHasFirngering = true;
                    }

                    bool isTupletStop = false;
                    SecurityElement notationElement = ObjcObj.SearchForChildByTag("notations");
                    if (notationElement != null)
                    {
                        for (int k = 0; k < notationElement.Children.Count; k++)
                        {
                            SecurityElement ObjcChildObj = notationElement.Children[k] as SecurityElement;
                            if (ObjcChildObj.Tag == "tied")
                            {
                                if (ObjcChildObj.Attribute("type") == "stop")
                                {
                                    note.isTieStop = true;
                                }
                                else if (ObjcChildObj.Attribute("type") == "start")
                                {
                                    note.isTieStart = true;
                                    tieieNoteList.Add(note);
                                }
                            }
                            else if (ObjcChildObj.Tag == "brush")
                            {
                                if (ObjcChildObj.Attribute("type") == "down")
                                {
                                    note.direction = Direction.down;
                                }
                                else if (ObjcChildObj.Attribute("type") == "up")
                                {
                                    note.direction = Direction.up;
                                }
                            }
                            else if (ObjcChildObj.Tag == "arpeggiate")
                            {
                                if (ObjcChildObj.Attribute("direction") == "up")
                                {
                                    note.isArpeggiate = true;
                                    note.direction = Direction.down;
                                }
                                else if (ObjcChildObj.Attribute("direction") == "down")
                                {
                                    note.isArpeggiate = true;
                                    note.direction = Direction.up;
                                }
                            }
                            else if (ObjcChildObj.Tag == "tuplet")
                            {
                                if (ObjcChildObj.Attribute("type") == "start")
                                {
                                    theMeasure.isTuplet = true;
                                }
                                else if (ObjcChildObj.Attribute("type") == "stop")
                                {
                                    isTupletStop = true;
                                }
                            }
                        }
                    }

                    note.isMute = ObjcObj.SearchForTextOfTag("mute") == null ? false : true;

                    // Each non-chord note starts where the previous note ended, because duration
                    // still holds the previous note's length. The first note of a measure sits at
                    // 0.
                    if (!note.isChord)
                    { 
                        noteWidth_total += duration;
                    }
                    else
                    {
                        // Chord notes point at the most recent harmony, even one parsed in an
                        // earlier measure.
                        note.harmonyId = harmonyList.Count - 1;
                    }
                    note.xOffset = noteWidth_total;

                    // The rehearsal flags apply to exactly one note and are cleared once used.
                    if (theMeasure.nextIsBrokenChord == true)
                    {
                        note.isBrokenChord = true;
                        note.harmonyId = harmonyList.Count - 1;
                        theMeasure.nextIsBrokenChord = false;
                    }
                    else if (theMeasure.nextMayBeMore == true)
                    {
                        note.mayBeMore = true;
                        note.harmonyId = -1;
                        theMeasure.nextMayBeMore = false;
                    }
                    // Width is the note's duration in quarter notes, scaled by beatType/4:
                    // duration 480 with divisions 480 gives 1.0 when beatType is 4 and 2.0 when it
                    // is 8.
                    note.width = (float)(note.duration * 1.0 / divisions * beatType / 4);
                    if (theMeasure.isTuplet == true)
                    {
                        // Inside a tuplet the width from duration sets the advance. A tie start's
                        // tieNote is linked only when its stop arrives, so this is still the
                        // note's own width.
                        duration = note.GetNoteWidth();
                        if (isTupletStop)
                        {
                            theMeasure.isTuplet = false;
                        }
                    }
                    else
                    {
                        // Outside tuplets the advance comes from the note type's enum value, not
                        // from the duration.
                        duration = ((int)note.type / 240f) * beatType / 4f;
                    }

                    if (note.hasDot)
                    {
                        // A dot adds half: an advance of 1.0 becomes 1.5.
                        duration += duration / 2f;
                    }
                    

                    if (note.isTieStop)
                    {
                        // Ties pair up first in, first out; a stop with no open start is left
                        // unlinked.
                        if (tieieNoteList.Count != 0)
                        {
                            tieieNoteList[0].tieNote = note;
                            tieieNoteList.RemoveAt(0);
                        }
                    }
                    // Rests, which have no octave, are kept only before the first pitched note of
                    // the whole score. They get a noteId but no idInTotalCount.
                    if (octaveString == null && !isHasNote)
                    {
                        note.noteId = noteIdIndex;
                        noteIdIndex++;
                        note.isResets = true;
                        AddNote(note);
                    }
                    else if (!note.isTieStop && note._string > 0)
                    {
                        // Same offset as the last kept note in this measure means the notes sound
                        // together, so this note is nested, not listed.
                        if(lastFirstOneX == note.xOffset)
                        {
                            notes[notes.Count - 1].samePosXNoteList.Add(note);
                            if (note.IsPartOfChord)
                            {
                                // notes[noteIdIndex - 1] is the last kept note, which takes on the
                                // chord's harmony id.
                                notes[noteIdIndex - 1].harmonyId = note.harmonyId;
                            }
                        }
                        else
                        {
                            {
                                // Only notes kept here get idInTotalCount. Tie stops and notes
                                // with no tab string are never kept, but they still advance the
                                // offset.
                                note.noteId = noteIdIndex;
                                noteIdIndex++;
                                note.idInTotalCount = noteTotalCount;
                                noteTotalCount++;
                                lastFirstOneX = note.xOffset;
                                
                                // Keeps the smallest type value; 0 counts as unset.
                                if (note.type < minNoteType || minNoteType == 0)
                                {
                                    minNoteType = note.type;
                                }
                                AddNote(note);
                            }
                        }
                        isHasNote = true;
                    }

                    // Mode name and measure id are set on every parsed note, including ones not
                    // kept.
                    if (!string.IsNullOrEmpty(theMeasure.modeName))
                    {
                        note.modeName = theMeasure.modeName;
                    }

                    note.measureId = i;
                }
            }

            // A measure with no kept notes gets noteCount 0 and lastNoteId one less than
            // firstNoteId.
            theMeasure.lastNoteId = this.notes.Count - 1;
            theMeasure.noteCount = notes.Count - theMeasure.firstNoteId;
            AddMeasure(theMeasure);
        }
    }

    private void AddMeasure(Measure_Node measure)
    {
        measures.Add(measure);
    }

    private void AddNote(Note_Node note)
    {
        notes.Add(note);
    }

    /// <summary>
    /// These index the lists directly; an index out of range throws.
    /// </summary>
    public Measure_Node GetMeasure(int measureIndex)
    {
        return measures[measureIndex];
    }

    public int GetMeasureCount()
    {
        return measures.Count;
    }

    public Note_Node GetNote(int noteId)
    {
        return notes[noteId];
    }

    public int GetNoteCount()
    {
        return notes.Count;
    }

}
