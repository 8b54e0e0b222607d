/*
 * One parsed note, filled in by the MusicXML parser: pitch, tab position, notation flags, layout
 * offset and width, and links to its tied note and to notes at the same x position.
 */
using System.Collections.Generic;
using UnityEngine;


public class Note_Node
{
    public string modeName = string.Empty;
    public int measureId = 0;
    public bool isChord = false;
    public bool isBrokenChord = false;
    public bool mayBeMore = false;
    /// <summary>
    /// -1 means no chord symbol; otherwise an index into the parser's harmonyList.
    /// </summary>
    public int harmonyId = -1;
    public int voice = 1;
    public float duration = 0;

    public DurationType type;//时值-音符类型

    public bool hasDot = false;//是否附点音符

    public string step = null;//音名

    public int octave;//八度

    public bool isTieStart = false;//连线开始

    public bool isTieStop = false;//连线结束

    /// <summary>
    /// -1 means no tab string; the parser keeps only notes with a positive string.
    /// </summary>
    public int _string = -1;//弦

    public int fret = -1;//品
    
    public Note_Node tieNote = null;

    public int noteId = -1;
    
    /// <summary>
    /// Notes at the same x offset as this one in the same measure; they are not in the parser's
    /// main note list.
    /// </summary>
    public List<Note_Node> samePosXNoteList = new List<Note_Node>();

    public int idInTotalCount = -1;

    public float xOffset;

    float _width;

    /// <summary>
    /// 1 is only the default; isHasFirngering tells when the score gave a fingering.
    /// </summary>
    public int fingering = 1;

    public bool isResets = false;

    public bool isArpeggiate;//指示音符连成分解和弦

    public bool isMute = false;

    public bool isHasFirngering = false;

    public Direction direction;

    public Note_Node()
    {

    }

    /// <summary>
    /// 获取音符本身宽度或者附点的宽度
    /// </summary>
    /// <returns></returns>
    public float GetNoteWidth()
    {
        // Follows the tie chain recursively: width 1.0 tied to a note of width 0.5 gives 1.5.
        if (tieNote == null)
        {
            return _width;
        }
        else
        {
            float width = _width + tieNote.GetNoteWidth();
            return width;
        }
    }

    /// <summary>
    /// 是否是属于和弦的一部分
    /// </summary>
    public bool IsPartOfChord
    {
        get 
        {
            // Broken-chord and may-be-more notes never count as chord parts, even when marked as
            // chord notes.
            if(isBrokenChord || mayBeMore)
            {
                return false;
            }
            else
            {
                return isChord && harmonyId >= 0;
            }
        }
    }

    public float width
    {
        set
        {
            // Write-only; the stored value is read back through GetNoteWidth.
            _width = value;
        }
    }
}
