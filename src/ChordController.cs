/*
 * Shows at most two chord diagrams side by side: the current one in slot 0 (pos1/size1) and the
 * next one in slot 1 (pos2/size2). ShowChord builds a pooled ChordChart for a newer harmony and
 * plays a two-phase grow-in animation. When the slot-0 chart's note is hit, DisableChord slides
 * the next chart into the first slot, or fades the old chart out if there is none, then pools the
 * old chart. Clear stops both animations, pools every chart and resets harmonId. The file also
 * holds per-chord finger tables used by ChordChart to color its dots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChordController : MonoBehaviour {

    /// <summary>
    /// The id of the last harmony accepted; ShowChord ignores any harmony whose id is not greater
    /// than this.
    /// </summary>
    public int harmonId = -1;

    /// <summary>
    /// The number of frames in each animation phase, one step per frame.
    /// </summary>
    private const float fixedFrame = 10;
    /// <summary>
    /// Shared by both coroutines; each phase resets count to fixedFrame before it starts.
    /// </summary>
    private float count;
    private float scale;
    /// <summary>
    /// Slot layouts: slot 0 is larger and further left, and slot 1 is narrower to its right.
    /// </summary>
    private Vector2 pos1 = new Vector2(386.5f, 0);
    private Vector2 size1 = new Vector2(400f, 178f);
    private Vector2 pos2 = new Vector2(727.5f, 0);
    private Vector2 size2 = new Vector2(310f, 178f);
    private ChordChart[] charts = new ChordChart[2];

    /// <summary>
    /// Holds the chart being retired while OnDisbleChord animates it out, so Clear can still pool
    /// it if that animation is stopped.
    /// </summary>
    private ChordChart lastChart;

    /// <summary>
    /// Returns true only when a new chart is created and animated in.
    /// </summary>
    public bool ShowChord(Harmony_Node harmony, int noteId) {
        // With both slots already filled, nothing new is accepted.
        if (charts[1] != null) {
            return false;
        }
        // If the current chart already shows this chord name, it is kept and retargeted to the new
        // note instead of being built again.
        if (charts[0] != null && charts[0].chordName.Equals(harmony.GetName())) {
            charts[0].noteId = noteId;
            this.harmonId = harmony.id;
            return false;
        }

        if (charts[1] != null && charts[1].chordName.Equals(harmony.GetName())) {
            charts[1].noteId = noteId;
            this.harmonId = harmony.id;
            return false;
        }

        // Stale or repeated harmony ids are ignored. For example, with harmonId 5, ids 5 and 4 are
        // rejected and 6 is accepted.
        if (harmony.id <= this.harmonId) {
            return false;
        }
        this.harmonId = harmony.id;

        Vector2 pos, size;
        // An empty slot 0 means this chart becomes the current one; otherwise it goes into the
        // next slot.
        if (charts[0] == null) {
            pos = this.pos1;
            size = this.size1;
        } else {
            pos = this.pos2;
            size = this.size2;
        }

        ChordChart chordChart;
        GameObject go = GameObjectPool.Instance.GetFromPool("_chart");
        if (go == null) {
            chordChart = CreateChild("_chart", transform).GetComponent<ChordChart>();
        } else {
            go.transform.SetParent(transform);
            chordChart = go.GetComponent<ChordChart>();
        }

        // Puts the chart second to last among the children, so the child that was already last
        // stays drawn on top.
        chordChart.transform.SetSiblingIndex(transform.childCount - 2);

        chordChart.name = "_chart";
        chordChart.rectRtf.anchoredPosition3D = pos;
        chordChart.rectRtf.sizeDelta = size;
        // Content is zeroed before CreateChart and width after it; rect sizes ignore localScale,
        // so CreateChart's layout still uses the full size.
        chordChart.contentRtf.localScale = new Vector3(0f, 0f, 1f);
        chordChart.CreateChart(harmony, this, noteId);
        chordChart.rectRtf.localScale = new Vector3(0, 1f, 1f);

        if (charts[0] == null) {
            charts[0] = chordChart;
        } else if (charts[1] == null) {
            charts[1] = chordChart;
        }
        // Started by name so that Clear can stop it with StopCoroutine("OnShowChord").
        this.StartCoroutine("OnShowChord", chordChart);
        return true;
    }

    /// <summary>
    /// Phase one grows the chart's width over 10 frames, with scale 0.1, 0.2 and so on up to 1.0.
    /// After one idle frame, phase two grows the content in both axes the same way.
    /// </summary>
    private System.Collections.IEnumerator OnShowChord(ChordChart chordChart) {
        count = fixedFrame;
        while (count > 0) {
            count--;
            scale = (fixedFrame - count)/fixedFrame;
            chordChart.rectRtf.localScale = new Vector3(scale, 1f, 1f);
            yield return null;
        }
        chordChart.rectRtf.localScale = Vector3.one;

        yield return null;
        count = fixedFrame;
        while (count > 0) {
            count--;
            scale = (fixedFrame - count)/fixedFrame;
            chordChart.contentRtf.localScale = new Vector3(scale, scale, 1f);
            yield return null;
        }
        chordChart.contentRtf.localScale = Vector3.one;
    }

    /// <summary>
    /// Only the chart in slot 0 can be retired; a hit for the slot-1 chart does nothing.
    /// </summary>
    public void DisableChord(ChordChart chart) {
        if (this.charts[0].Equals(chart)) {
            this.StartCoroutine("OnDisbleChord");
        }
    }

    /// <summary>
    /// Shifts the slots first, so slot 1 becomes slot 0 and slot 1 is freed before the animation.
    /// If a next chart exists, it slides and resizes from slot 1 to slot 0 over 10 frames, and the
    /// old chart is hidden at the end. Otherwise the old chart fades out over 10 frames.
    /// </summary>
    private System.Collections.IEnumerator OnDisbleChord() {
        this.lastChart = charts[0];
        charts[0] = charts[1];
        charts[1] = null;

        if (charts[0] != null) {
            count = fixedFrame;
            while (count > 0) {
                count--;
                scale = (fixedFrame - count)/fixedFrame;
                charts[0].rectRtf.anchoredPosition = Vector2.Lerp(pos2, pos1, scale);
                charts[0].rectRtf.sizeDelta = Vector2.Lerp(size2, size1, scale);
                yield return null;
            }
            charts[0].rectRtf.anchoredPosition = pos1;
            charts[0].rectRtf.sizeDelta = size1;
            this.lastChart.canvasGroup.alpha = 0f;
        } else {
            count = fixedFrame;
            while (count > 0) {
                count--;
                scale = (fixedFrame - count)/fixedFrame;
                this.lastChart.canvasGroup.alpha = 1f - scale;
                yield return null;
            }
            this.lastChart.canvasGroup.alpha = 0f;
        }
        // The retired chart is cleared and pooled once it is invisible.
        this.Clear(this.lastChart);
        this.lastChart = null;
    }

    /// <summary>
    /// Instantiates the named prefab under the given parent through the practice manager's
    /// tablature view.
    /// </summary>
    public GameObject CreateChild(string prefabName, Transform parentTF) {
        return PracticeManager.getInstance().tablatureVC.CracteObject(parentTF, prefabName);
    }

    /// <summary>
    /// Stops both named coroutines first so none of them touches a chart after it is pooled.
    /// Resetting harmonId lets any harmony id be shown again.
    /// </summary>
    public void Clear() {
        this.StopCoroutine("OnShowChord");
        this.StopCoroutine("OnDisbleChord");
        harmonId = -1;
        if (this.lastChart != null) {
            this.Clear(this.lastChart);
            this.lastChart = null;
        }
        for (int i = 0; i < this.charts.Length; i++) {
            if (this.charts[i] != null) {
                this.Clear(this.charts[i]);
                this.charts[i] = null;
            }
        }
    }

    /// <summary>
    /// Clears the chart's children and subscription before pooling the chart under its object name
    /// "_chart".
    /// </summary>
    private void Clear(ChordChart chordChart) {
        chordChart.Clear();
        GameObjectPool.Instance.ReturnToPool(chordChart.name, chordChart.gameObject);
    }

    private static Dictionary<string, int> ke;

    private static Dictionary<string, int> kf;

    /// <summary>
    /// Returns six finger numbers, one per frame_notes index; ChordChart stores each as a dot's
    /// finger and uses it to index LeftHandColors. Entries that are not set stay 0, and unlisted
    /// names return all zeros.
    /// </summary>
    public int[] GetChordStringHand(string chordName) {
        int[] strings = new int[6];
        switch (chordName) {
            case "A":
                strings[1] = 3;
                strings[2] = 2;
                strings[3] = 1;
                break;
            // Sharp and flat spellings are stacked case labels that share one entry. Matching is
            // exact and case-sensitive.
            case "#A":
            case "bB":
                strings[0] = 1;
                strings[1] = 4;
                strings[2] = 3;
                strings[3] = 2;
                strings[4] = 1;
                break;
            case "Am":
                strings[1] = 1;
                strings[2] = 3;
                strings[3] = 2;
                break;
            case "#Am":
            case "bBm":
                strings[0] = 1;
                strings[1] = 2;
                strings[2] = 4;
                strings[3] = 3;
                strings[4] = 1;
                break;
            case "B":
                strings[0] = 1;
                strings[1] = 4;
                strings[2] = 3;
                strings[3] = 2;
                strings[4] = 1;
                break;
            case "Bm":
                strings[0] = 1;
                strings[1] = 2;
                strings[2] = 4;
                strings[3] = 3;
                strings[4] = 1;
                break;
            case "C":
                strings[1] = 1;
                strings[3] = 2;
                strings[4] = 3;
                break;
            case "#C":
            case "bD":
                strings[0] = 1;
                strings[1] = 4;
                strings[2] = 3;
                strings[3] = 2;
                strings[4] = 1;
                break;
            case "Cm":
                strings[0] = 1;
                strings[1] = 2;
                strings[2] = 4;
                strings[3] = 3;
                strings[4] = 1;
                break;
            case "#Cm":
            case "bDm":
                strings[0] = 1;
                strings[1] = 2;
                strings[2] = 4;
                strings[3] = 3;
                strings[4] = 1;
                break;
            case "D":
                strings[0] = 2;
                strings[1] = 3;
                strings[2] = 1;
                break;
            case "#D":
            case "bE":
                strings[0] = 1;
                strings[1] = 4;
                strings[2] = 3;
                strings[3] = 2;
                strings[4] = 1;
                break;
            case "Dm":
                strings[0] = 1;
                strings[1] = 3;
                strings[2] = 2;
                break;
            case "#Dm":
            case "bEm":
                strings[0] = 1;
                strings[1] = 2;
                strings[2] = 4;
                strings[3] = 3;
                strings[4] = 1;
                break;
            case "E":
                strings[2] = 1;
                strings[3] = 3;
                strings[4] = 2;
                break;
            case "Em":
                strings[3] = 3;
                strings[4] = 2;
                break;
            case "F":
                strings[0] = 1;
                strings[1] = 1;
                strings[2] = 2;
                strings[3] = 3;
                break;
            case "#F":
                strings[0] = 1;
                strings[1] = 1;
                strings[2] = 2;
                strings[3] = 4;
                break;
            case "bG":
                strings[0] = 1;
                strings[1] = 1;
                strings[2] = 2;
                strings[3] = 4;
                strings[4] = 3;
                strings[5] = 1;
                break;
            case "Fm":
                strings[0] = 1;
                strings[1] = 1;
                strings[2] = 1;
                strings[3] = 4;
                strings[4] = 3;
                strings[5] = 1;
                break;
            case "#Fm":
            case "bGm":
                strings[0] = 1;
                strings[1] = 1;
                strings[2] = 1;
                strings[3] = 4;
                strings[4] = 3;
                strings[5] = 1;
                break;
            case "Fmaj7":
                strings[1] = 1;
                strings[2] = 2;
                strings[3] = 3;
                break;
            case "G":
                strings[0] = 4;
                strings[1] = 3;
                strings[4] = 1;
                strings[5] = 2;
                break;
            case "#G":
            case "bA":
                strings[0] = 1;
                strings[1] = 1;
                strings[2] = 2;
                strings[3] = 4;
                strings[4] = 3;
                strings[5] = 1;
                break;
            case "Gm":
                strings[0] = 1;
                strings[1] = 1;
                strings[2] = 1;
                strings[3] = 4;
                strings[4] = 3;
                strings[5] = 1;
                break;
            case "#Gm":
            case "bAm":
                strings[0] = 1;
                strings[1] = 1;
                strings[2] = 1;
                strings[3] = 4;
                strings[4] = 3;
                strings[5] = 1;
                break;
            // Any unlisted chord name falls through to the all-zero array.
            default:
                break;
        }
        return strings;
    }

    /// <summary>
    /// The four-string version of the finger table, using the same 0-default and exact-name rules
    /// but with its own, smaller set of chords.
    /// </summary>
    public int[] GetChordStringHandUKLL(string chordName) {
        int[] strings = new int[4];
        switch (chordName) {
            case "Am":
                strings[3] = 2;
                break;
            case "bB":
                strings[0] = 1;
                strings[1] = 1;
                strings[2] = 2;
                strings[3] = 3;
                break;
            case "Bm":
                strings[0] = 1;
                strings[1] = 1;
                strings[2] = 1;
                strings[3] = 3;
                break;
            case "C":
                strings[0] = 3;
                break;
            case "D":
                strings[1] = 3;
                strings[2] = 2;
                strings[3] = 1;
                break;
            case "Dm":
                strings[1] = 1;
                strings[2] = 3;
                strings[3] = 2;
                break;
            case "E":
                strings[0] = 1;
                strings[1] = 4;
                strings[2] = 3;
                strings[3] = 2;
                break;
            case "Em":
                strings[0] = 1;
                strings[1] = 2;
                strings[2] = 3;
                break;
            case "F":
                strings[1] = 1;
                strings[3] = 2;
                break;
            case "G":
                strings[0] = 2;
                strings[1] = 3;
                strings[2] = 1;
                break;
            case "Gm":
                strings[0] = 1;
                strings[1] = 3;
                strings[2] = 2;
                break;
            default:
                break;
        }
        return strings;
    }
}
