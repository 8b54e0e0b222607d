/*
 * Draws a tinted bar over a run of notes that share one harmony (SetBrokenChord) or one measure's
 * mode (SetMode), with a mark sprite and a caption. The first call on an instance is detected by
 * harmonyId or measureId still being -1. That call sets the background, the mark, the caption and
 * the start position. Later calls only widen the bar to the left or right to take in the new note.
 * Both setters then recolor the bar and resize it to run from the leftmost note to the rightmost
 * note plus that note's width. Awake must have found the child images first.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class BrokenChord : MonoBehaviour {

    private Image bgImage, image;
    public Sprite spriteOnChord;
    private Image markImage;
    public Sprite spriteOnMark;
    private TextSizeByContent markTextByContent;
    [HideInInspector]
    public string modeName;

    /// <summary>
    /// Bar extent: startPosX is the leftmost note x, endPosX is the rightmost note x, and
    /// lastNoteWidth is the width of the note at endPosX.
    /// </summary>
    private float startPosX;
    private float endPosX;
    private float lastNoteWidth;
    [HideInInspector]
    public int harmonyId = -1;
    [HideInInspector]
    public int measureId = -1;

    /// <summary>
    /// These are passed to GetSprite, which loads the atlas from the practiceImg folder whenever
    /// the value it receives is null.
    /// </summary>
    private static SpriteAtlas chord, major, minor;

    private void Awake() {
        image = GetComponent<Image>();
        bgImage = transform.FindChild<Image>("_bg");
        markImage = transform.FindChild<Image>("_mark");
        markTextByContent = transform.FindChild<TextSizeByContent>("_markText");

    }

    public void SetBrokenChord(float posX, float width, Harmony_Node harmony, int harmonyId, bool isPerformance) {
        // -1 means this bar has not yet been set up for a harmony, so this branch runs once and
        // later calls only extend the bar.
        if (this.harmonyId == -1) {
            bgImage.sprite = spriteOnChord;
            bgImage.rectTransform.sizeDelta = new Vector2(131, 56);
            image.rectTransform.anchoredPosition3D = new Vector3(posX, 0f, 0f);

            // The sprite name is "chord_" plus the harmony name, for example "chord_Am".
            var sprite = GetSprite(chord, "chord", "chord_" + harmony.GetName());
            markImage.sprite = sprite;

            markTextByContent.SetOriginSize(-1, 56);
            // If the atlas has no sprite for this chord, the caption is blanked so no label shows
            // without its mark.
            if (sprite == null) {
                markTextByContent.SetText(string.Empty);
            } else {
                markTextByContent.SetText("和弦");
            }

            this.startPosX = posX;
            this.endPosX = posX;
            this.lastNoteWidth = width;
            this.harmonyId = harmonyId;
        } else {
            // Only one side moves per call, and a note that falls between the two ends changes
            // nothing. For example, with start 100 and end 300, a note at 50 moves the anchor and
            // start to 50.
            if (this.startPosX > posX) {
                image.rectTransform.anchoredPosition3D = new Vector3(posX, 0f, 0f);
                this.startPosX = posX;
            } else if (this.endPosX < posX) {
                this.endPosX = posX;
                this.lastNoteWidth = width;
            }
        }

        // Moves the bar after its siblings so it draws on top of them.
        image.rectTransform.SetAsLastSibling();

        var color = MiraTools.GetChordColor(harmony.root_step);
        // In performance mode the bar gets 30% of the chord color's alpha, otherwise 50%. The mark
        // and caption keep the full color.
        if (isPerformance) {
            image.color = new Color(color.r, color.g, color.b, color.a*0.3f);
        } else {
            image.color = new Color(color.r, color.g, color.b, color.a*0.5f);
        }
        markImage.color = color;
        markTextByContent.GetComponent<Text>().color = color;

        // The width covers from the first note to the end of the last one. For example, start 50,
        // end 300 and lastNoteWidth 40 give 300 - 50 + 40 = 290.
        image.rectTransform.sizeDelta = new Vector2(this.endPosX - this.startPosX + lastNoteWidth, image.rectTransform.rect.height);
    }

    public void SetMode(float posX, float width, int measureId, string modeName, bool isPerformance) {
        if (this.measureId == -1) {
            bgImage.sprite = spriteOnMark;
            bgImage.rectTransform.sizeDelta = new Vector2(131, 38);
            image.rectTransform.anchoredPosition3D = new Vector3(posX, 0f, 0f);

            this.modeName = modeName;
            // Any uppercase A-Z letter in the mode name selects the major atlas and caption;
            // otherwise the minor ones are used.
            var isMajor = System.Text.RegularExpressions.Regex.IsMatch(modeName, "[A-Z]");
            Sprite sprite;
            if (isMajor) {
                sprite = GetSprite(major, "major", "mark_" + modeName);
            } else {
                sprite = GetSprite(minor, "minor", "mark_" + modeName);
            }
            markImage.sprite = sprite;

            markTextByContent.SetOriginSize(-1, 38);
            if (sprite == null) {
                markTextByContent.SetText(string.Empty);
            } else {
                if (isMajor) {
                    markTextByContent.SetText("自然大调");
                } else {
                    markTextByContent.SetText("自然小调");
                }
            }

            this.startPosX = posX;
            this.endPosX = posX;
            this.lastNoteWidth = width;
            this.measureId = measureId;
        } else {
            if (this.startPosX > posX) {
                image.rectTransform.anchoredPosition3D = new Vector3(posX, 0f, 0f);
                this.startPosX = posX;
            } else if (this.endPosX < posX) {
                this.endPosX = posX;
                this.lastNoteWidth = width;
            }
        }

        image.rectTransform.SetAsLastSibling();

        // The color is keyed by the mode name's last character, uppercased, so "a" and "A" get the
        // same color.
        var color = MiraTools.GetChordColor(modeName.ToUpper().Substring(modeName.Length - 1));
        if (isPerformance) {
            image.color = new Color(color.r, color.g, color.b, color.a*0.3f);
        } else {
            image.color = new Color(color.r, color.g, color.b, color.a*0.5f);
        }
        markImage.color = color;
        markTextByContent.GetComponent<Text>().color = color;

        image.rectTransform.sizeDelta = new Vector2(this.endPosX - this.startPosX + lastNoteWidth, image.rectTransform.rect.height);
    }

    /// <summary>
    /// Looks the sprite up by name in the atlas, loading the atlas by name when the one passed in
    /// is null.
    /// </summary>
    private Sprite GetSprite(SpriteAtlas atlas, string atlasName, string spriteName) {
        if (atlas == null) {
            atlas = MiraResLoader.LoadOneObject_Base("practiceImg/" + atlasName) as SpriteAtlas;
        }
        var sprite = atlas.GetSprite(spriteName);
        return sprite;
    }
}
