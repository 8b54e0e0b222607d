/*
 * Holds one chord symbol read from a MusicXML harmony element, with its root, kind and fretboard
 * frame, and builds a short display name from them.
 */
using UnityEngine;


public class Harmony_Node
{
    public int id = 0;         // 和弦谱数据对象在槽位中的索引
    public int firstNoteId;    // 和弦谱对应的音符首索引
    public int lastNoteId;     // 和弦谱对应的音符末索引
    public string root_step;
    public string root_alter;
    string _kind;
    public int frame_strings;
    public int frame_frets;
    public int first_frets;
    /// <summary>
    /// One slot per string, indexed by string number minus one; the parser stores fret plus one, so
    /// 0 means no frame note and 1 means an open string.
    /// </summary>
    public int[] frame_notes = new int[] { 0, 0, 0, 0, 0, 0 };

    public string kind
    {
        set
        {
            this._kind = value;
        }
    }

    /// <summary>
    /// Alteration comes before the step, so alter "#", step "F" and kind "minor" give "#Fm"; kind
    /// must have been set first.
    /// </summary>
    public string GetName()
    {
        return root_alter + root_step + GetKind();
    }



    /// <summary>
    /// Only "minor" and "major-seventh" have suffixes; any other kind gives an empty suffix.
    /// </summary>
    private string GetKind()
    {
        if (_kind.Equals("minor"))
        {
            return "m";
        }
        else if (_kind.Equals("major-seventh"))
        {
            return "maj7";
        }

        return string.Empty;
    }
}
