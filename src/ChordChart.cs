/*
 * Builds one chord diagram from a Harmony_Node: fret lines, string lines, markers for notes valued
 * 0, and colored finger dots. Each element is taken from GameObjectPool, or created through
 * ChordController, under its parent's name. CreateChart subscribes to HitMsg, so the chart asks
 * its controller to retire it when the roll for its noteId is hit. Clear returns every generated
 * child to the pool, forgets the dots and unsubscribes, and must run before a pooled chart is
 * built again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChordChart : MonoBehaviour {

    private List<ChordPoint> chordPointList = new List<ChordPoint>();

    [HideInInspector]
    public CanvasGroup canvasGroup;
    private ChordController chordC;
    [HideInInspector]
    public RectTransform contentRtf;
    private RectTransform fretRtf;
    [HideInInspector]
    public RectTransform rectRtf;
    private Transform stringTf, ballTf, statusTf;
    private Text firstFretText;
    private Image nameBgImage;
    private Text chordNameText;
    public int harmonyId;
    /// <summary>
    /// Subtracted from the cell size so a dot is slightly smaller than its cell, and added back
    /// into each dot's x position.
    /// </summary>
    private float ballWidthOffest = 2.2f;

    public int noteId;
    public string chordName;

    void Awake() {
        rectRtf = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        contentRtf = transform.FindChild<RectTransform>("_content");
        fretRtf = transform.FindChild<RectTransform>("_fret");
        stringTf = transform.FindChild<Transform>("_string");
        ballTf = transform.FindChild<Transform>("_ball");
        statusTf = transform.FindChild<Transform>("_status");
        firstFretText = transform.FindChild<Transform>("_FirstFret").GetComponent<Text>();
        nameBgImage = transform.FindChild<Image>("_nameBg");
        chordNameText = nameBgImage.rectTransform.FindChild<Transform>("_Name").GetComponent<Text>();
    }

    public void CreateChart(Harmony_Node harmony, ChordController chordC, int noteId) {
        canvasGroup.alpha = 1f;
        this.chordC = chordC;
        this.harmonyId = harmony.id;
        this.noteId = noteId;

        this.chordName = harmony.GetName();
        chordNameText.text = this.chordName;
        nameBgImage.color = MiraTools.GetChordColor(harmony.root_step);

        // The first-fret label shows only when the diagram does not start at fret 1.
        if (harmony.first_frets != 1) {
            firstFretText.text = harmony.first_frets.ToString();
        } else {
            firstFretText.text = string.Empty;
        }

        // Draws frame_frets - 1 evenly spaced inner lines. For example, width 200 with 5 frets
        // puts lines at 40, 80, 120 and 160.
        for (int i = 0; i < harmony.frame_frets - 1; i++) {
            var fret = this.CreateOne(fretRtf);
            fret.anchoredPosition3D = new Vector3(fretRtf.rect.width/harmony.frame_frets*(i + 1), 0f);
        }

        // Skips the first and last index, so with 6 strings the lines land at gaps 1 to 4 of 5
        // equal gaps down the content height.
        for (int i = 1; i < harmony.frame_strings - 1; i++) {
            var fret = this.CreateOne(stringTf);
            fret.anchoredPosition3D = new Vector3(0f, -(contentRtf.rect.height/(harmony.frame_strings - 1)*i));
        }

        int[] strings;
        int len;
        // Guitar uses every frame_notes entry with the six-entry finger table; otherwise exactly
        // four entries and the four-entry table are used.
        if (GlobalData.CurrInstrument == Instrument.Guitar) {
            len = harmony.frame_notes.Length;
            strings = this.chordC.GetChordStringHand(chordName);
        } else {
            strings = this.chordC.GetChordStringHandUKLL(chordName);
            len = 4;
        }

        float upWidth = fretRtf.rect.width/harmony.frame_frets;
        float downWidth = contentRtf.rect.height/(harmony.frame_strings - 1);

        // The dot diameter is the smaller of the cell width and the string gap, minus the offset.
        float allWidth = Mathf.Min(upWidth, downWidth) - this.ballWidthOffest;
        for (int i = 0; i < len; i++) {
            // A frame_notes value of 0 places a status marker on that string row, 1 places
            // nothing, and any other value places a dot at that fret.
            if (harmony.frame_notes[i] == 0) {
                var status = CreateOne(statusTf);
                status.anchoredPosition3D = new Vector3(0f, -(contentRtf.rect.height/(harmony.frame_strings - 1)*i));
            } else if (harmony.frame_notes[i] == 1) {
                continue;
            } else {
                var ballRtf = CreateOne(ballTf);
                ChordPoint chordPoint = ballRtf.GetComponent<ChordPoint>();
                chordPoint.rectRtf.sizeDelta = new Vector2(allWidth, allWidth);
                // x = upWidth * (fret - 1 - first_frets) + offset + 3. For example, upWidth 40,
                // fret 4 and first_frets 1 give 80 + 2.2 + 3 = 85.2. y puts the dot on row i.
                chordPoint.rectRtf.anchoredPosition3D = new Vector3(upWidth*(harmony.frame_notes[i] - 1 - harmony.first_frets) + this.ballWidthOffest + 3f, -(contentRtf.rect.height/(harmony.frame_strings - 1)*i) + 0.5f*allWidth - 2);

                // The finger number from the table indexes LeftHandColors, so each finger gets its
                // own color.
                chordPoint.thisImage.color = MiraTools.LeftHandColors[strings[i]];

                this.chordPointList.Add(chordPoint);
                chordPoint._string = i;
                chordPoint._fret = harmony.frame_notes[i];
                chordPoint.finger = strings[i];

                // Looks for an earlier dot at the same fret, pressed by the same finger on a
                // different string.
                ChordPoint lhPoint = this.chordPointList.ToArray().SelectOne(p => p._fret == chordPoint._fret && p.finger == chordPoint.finger && p._string != chordPoint._string);
                if (lhPoint != null) {
                    bool canLink = true;
                    // The new dot, last in the list, is left out of this check. The link is
                    // refused if any earlier dot sits on a higher string index than the partner
                    // but at a lower fret.
                    for (int j = 0; j < this.chordPointList.Count - 1; j++) {
                        if (this.chordPointList[j]._string > lhPoint._string && this.chordPointList[j]._fret < chordPoint._fret) {
                            canLink = false;
                        }
                    }
                    if (canLink) {
                        // Stretches the new dot to cover every string gap between the two strings,
                        // then moves it onto the partner's position.
                        chordPoint.rectRtf.sizeDelta = new Vector2(allWidth, allWidth + Mathf.Abs(chordPoint._string - lhPoint._string)*downWidth);
                        chordPoint.rectRtf.anchoredPosition = lhPoint.rectRtf.anchoredPosition;
                    }
                }
            }
        }
        MessageManager.RegisterMessage(typeof(HitMsg), OnChordRollHitTimeLine);
    }

    private RectTransform CreateOne(Transform parentTf) {
        RectTransform rtf;
        GameObject go = GameObjectPool.Instance.GetFromPool(parentTf.name);
        if (go == null) {
            rtf = chordC.CreateChild("Chord" + parentTf.name, parentTf).GetComponent<RectTransform>();
        } else {
            go.transform.SetParent(parentTf);
            rtf = go.GetComponent<RectTransform>();
        }
        rtf.localScale = Vector3.one;
        return rtf;
    }

    private void OnChordRollHitTimeLine(Message msg) {
        HitMsg msg1 = msg as HitMsg;
        // Matches on noteId, which ShowChord may retarget, so a chart that is reused for a
        // repeated chord retires on the later note.
        if (msg1.roll.note.noteId == noteId) {
            chordC.DisableChord(this);
        }
    }

    public void Clear() {
        ClearChilds(fretRtf);
        ClearChilds(stringTf);
        ClearChilds(statusTf);
        ClearChilds(ballTf);
        this.chordPointList.Clear();
        MessageManager.RemoveMessage(typeof(HitMsg), OnChordRollHitTimeLine);
    }

    /// <summary>
    /// Loops on child 0 until none are left, so ReturnToPool must take the object out of this
    /// parent or the loop never ends.
    /// </summary>
    private void ClearChilds(Transform parentTf) {
        while (parentTf.childCount > 0) {
            GameObjectPool.Instance.ReturnToPool(parentTf.name, parentTf.GetChild(0).gameObject);
        }
    }
}
