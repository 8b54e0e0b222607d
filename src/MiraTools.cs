/*
 * Draws a tab thumbnail texture from a MusicXML score and holds helpers for colours and scores.
 * CalcTabThumbnail sets the shared string count and creates a transparent texture 1800 pixels
 * wide. It then paints each note or chord as a rounded block through SetPixel, which places the
 * block by measure and offset and takes its shape from GetRoundRect. Note colours come from
 * GetNoteColor through LeftHandColors, and chords use GetChordColor on their root.
 * ScoreToStarLevel and StringToMidi are separate conversions.
 */
using SimpleJson;
using UnityEngine;

public class MiraTools {
    public static Texture2D CalcTabThumbnail(MusicXML xml) {
        if (GlobalData.CurrInstrument == Instrument.Guitar) {
            // _stringCount must be set here, before SetPixel runs, because SetPixel reads it to
            // place rows: 6 for guitar, 4 for any other instrument.
            _stringCount = 6;
        }
        else {
            _stringCount = 4;
        }

        //设定贴图宽高Tex
        int texHeight = 216;//高
        // Integer division, so a minNoteType of 16 gives 60.
        float beatWidth = 960 / (int)xml.minNoteType;//四分音符的宽度
        float texWidth = xml.GetMeasureCount() * xml.beats * beatWidth;//长度
        
        int tempfactor = 1;
        // Scales the width up until it reaches 800, but the next lines divide by the scaled width,
        // so the factor cancels and beatWidth ends as 1800 over the total beats. For 2 measures of
        // 4 beats: 480 wide, factor 2 gives 960, then 120 * 1800 / 960 = 225.
        while(texWidth*tempfactor < 800) {
            tempfactor += 1;
        }
        texWidth = texWidth * tempfactor;
        beatWidth = beatWidth * tempfactor;

        beatWidth = (beatWidth * 1800) / texWidth;
        texWidth = 1800;
        //画底色
        Color texBaseColor = new Color(1, 1, 1, 0);
        Texture2D texThumbnail = new Texture2D((int)texWidth, texHeight, TextureFormat.RGBA32, false);
        texThumbnail.wrapMode = TextureWrapMode.Clamp;
        // Every pixel starts fully transparent, so only the painted notes show.
        for (int i = 0; i < texWidth; i++) {
            for (int j = 0; j < texHeight; j++) {
                texThumbnail.SetPixel(i, j, texBaseColor);
            }
        }

        //取note，往上设定缩略图某点的颜色

        int noteCount = xml.GetNoteCount();

        Note_Node samePosNote = null;
        int minString, maxString;
        // Rows per string: 216 / 6 = 36 for guitar, 216 / 4 = 54 otherwise.
        int stringHeight = texHeight / _stringCount;
        for (int noteId = 0; noteId < noteCount; noteId++) {
            Note_Node showedNote = xml.GetNote(noteId);
            // Skips entries with a negative noteId and entries flagged isResets.
            if (showedNote.noteId < 0 || showedNote.isResets) {
                continue;
            }
            Color noteColor = GetNoteColor(showedNote);
            minString = showedNote._string;
            maxString = showedNote._string;
            // Chord members that share this x position widen the string range and switch the block
            // colour to the chord root's colour. Other notes at the same position are painted at
            // once as blocks one string high.
            for (int sameNoteId = 0; sameNoteId < showedNote.samePosXNoteList.Count; sameNoteId++) {
                samePosNote = showedNote.samePosXNoteList[sameNoteId];
                if (samePosNote.IsPartOfChord) {
                    noteColor = GetChordColor(xml.harmonyList[samePosNote.harmonyId].root_step);
                    if (samePosNote._string < minString) {
                        minString = samePosNote._string;
                    }
                    if (samePosNote._string > maxString) {
                        maxString = samePosNote._string;
                    }
                }
                else {
                    SetPixel(xml, samePosNote, samePosNote._string, beatWidth, texHeight, texThumbnail, stringHeight, GetNoteColor(samePosNote));
                }
            }
            // One block covers minString through maxString, so on guitar, strings 1 to 3 give a
            // block 3 * 36 = 108 pixels high, anchored at string 3.
            SetPixel(xml, showedNote, maxString, beatWidth, texHeight, texThumbnail, stringHeight * (maxString - minString + 1), noteColor);
        }
        texThumbnail.Apply();
        return texThumbnail;
    }

    /// <summary>
    /// 设定像素
    /// </summary>
    private static void SetPixel(MusicXML xml, Note_Node note, int maxString, float beatWidth, int texHeight, Texture2D texThumb, int height, Color color) {
        // The left edge is (measureId * beats + xOffset) * beatWidth, so measure 1, 4 beats,
        // offset 2 and beatWidth 225 give 900 + 450 = 1350.
        int _x = (int)((note.measureId * xml.beats * beatWidth) + (note.xOffset * beatWidth));
        int width = (int)(note.GetNoteWidth() * beatWidth);
        // Odd widths grow by one. With an even width, GetRoundRect's halfW + smallW equals width
        // minus the radius, so the right-hand corners land in the last columns.
        width = width % 2 == 1 ? width + 1 : width;
        Color[,] colorLimit = GetRoundRect(color, width, height, 15);
        // Texture y grows upward, so higher string numbers sit lower. With 6 strings and maxString
        // 1, the block starts at 216 - 36 = 180 and fills the top band.
        int _y = (texHeight - (texHeight / _stringCount) * maxString);
        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                texThumb.SetPixel(_x + i, _y + j, colorLimit[i, j]);
            }
        }
    }

    /// <summary>
    /// Static, so each CalcTabThumbnail call overwrites it before SetPixel reads it.
    /// </summary>
    private static int _stringCount;

    public static Color GetNoteColor(Note_Node note) {
        Color forNote = Color.white;
        // With explicit fingering, finger n uses LeftHandColors[n - 1]. Otherwise the fret modulo
        // 5 picks the colour, so fret 7 uses index 2, and reset notes use index 0.
        if (note.isHasFirngering) {
            forNote = LeftHandColors[note.fingering - 1];
        }
        else {
            int fretTo = note.fret % 5;// 指位,默认第五品再次绑定手型
            if (note.isResets) {
                fretTo = 0;
            }
            forNote = LeftHandColors[fretTo];
        }
        return forNote;
    }

    public static Color GetChordColor(string name) {
        if (string.IsNullOrEmpty(name))
            return Color.gray;
        Color result;
        // Only the first letter of the root is checked, so "F#" and "F" share a colour; an empty
        // name or a letter outside A to G gives grey.
        switch (name[0])
        {
            case 'A':
                result = new Color(230 / 255f, 125 / 255f, 44 / 255f,1);
                break;
            case 'B':
                result = new Color(222 / 255f, 100 / 255f, 183 / 255f,1);
                break;
            case 'C':
                result = new Color(54 / 255f, 184 / 255f, 217 / 255f,1);
                break;
            case 'D':
                result = new Color(63 / 255f, 108 / 255f, 242 / 255f,1);
                break;
            case 'E':
                result = new Color(244 / 255f, 120 / 255f, 128 / 255f,1);
                break;
            case 'F':
                result = new Color(204 / 255f, 65 / 255f, 65 / 255f,1);
                break;
            case 'G':
                result = new Color(252 / 255f, 190 / 255f, 47 / 255f,1);
                break;
            default:
                result = Color.gray;
                break;
        }
        return result;
    }

    /// <summary>
    /// Five entries indexed by GetNoteColor; index 0 is the grey given to reset notes.
    /// </summary>
    public static Color[] LeftHandColors = {
        new Color(178 / 255f, 178 / 255f, 178 / 255f),
        new Color(24 / 255f, 116 / 255f, 1f),
        new Color(1f, 204 / 255f, 38 / 255f),
        new Color(1f, 85 / 255f, 51 / 255f),
        new Color(191 / 255f, 117 / 255f, 1f)
    };


    public static int ScoreToStarLevel(float score) {
        // Below 0.6 gives 0 stars, below 0.75 gives one, below 0.85 gives two, and anything else
        // gives three, so 0.8 gives 2.
        if (score < 0.6f) {
            return 0;
        }
        else if (score < 0.75f) {
            return 1;
        }
        else if (score < 0.85f) {
            return 2;
        }
        else {
            return 3;
        }
    }

    public static int StringToMidi(JsonNode BASE, int strIdx, int fret)
    {
        // A -1 string or fret returns -1. Otherwise the fret is added to the value at
        // BASE[strIdx], so 40 with fret 3 gives 43.
        if (strIdx == -1 || fret == -1)
        {
            return -1;
        }
        return (int)BASE[strIdx] + fret;
    }

    public static Color[,] GetRoundRect(Color c, int width, int height, int RoundRect = 15) {
        // A radius of 3 or less gives a plain filled rectangle, which also ends the recursion
        // below.
        if (RoundRect <= 3) {
            Color[,] colors = new Color[width, height];
            for (int i = 0; i < width; i++) {
                for (int j = 0; j < height; j++) {
                    colors[i, j] = c;
                }
            }
            return colors;
        }
        int sqRadius = RoundRect * RoundRect;
        int halfW = width / 2, smallW = halfW - RoundRect;
        int halfH = height / 2, smallH = halfH - RoundRect;
        
        // Rounded corners need each side longer than twice the radius. Otherwise the radius drops
        // by one and the call retries, so width 20 with height 36 shrinks the radius from 15 to 9.
        bool hasLWRect = width > RoundRect * 2;
        bool hasLHRect = height > RoundRect * 2;
        if (hasLWRect && hasLHRect) {
            Color[,] colors = new Color[width, height];
            //左右的矩形
            for (int i = 0; i < RoundRect; i++) {
                for (int j = RoundRect; j < height - RoundRect; j++) {
                    colors[i, j] = c;
                }
            }
            //上下的矩形
            for (int i = RoundRect; i < width-RoundRect; i++) {
                for (int j = 0; j < height; j++) {
                    colors[i, j] = c;
                }
            }
            for (int i = width- RoundRect; i < width; i++) {
                for (int j = RoundRect; j < height - RoundRect; j++) {
                    colors[i, j] = c;
                }
            }
            //四个角落
            for (int i = 0; i < RoundRect; i++) {
                for (int j = 0; j < RoundRect; j++) {
                    // A corner cell is filled when its distance from the arc's inner centre is
                    // under the radius. i and j count outward, and the mirrored indices copy the
                    // quarter circle into all four corners.
                    float tempRectLength = i * i + j * j;
                    if (tempRectLength < sqRadius)
                    {
                        colors[i + halfW + smallW, j + halfH + smallH] = c;
                        colors[-i + RoundRect - 1, j + halfH + smallH] = c;
                        colors[-i + RoundRect - 1, -j + RoundRect - 1] = c;
                        colors[i + halfW + smallW, -j + RoundRect - 1] = c;
                    }
                }
            }
            return colors;
        }
        return GetRoundRect(c, width, height, RoundRect - 1);
    }
}
