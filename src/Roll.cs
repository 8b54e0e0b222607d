/*
 * Drives one note or chord bar on a scrolling tablature. Init places and colors the bar from a
 * Note_Node. Chord notes are folded into this bar, and other notes at the same x get linked rolls
 * of their own. Each frame Update compares the bar's x with the view controller's borders,
 * detection window and timeline: it shrinks the note fill, sends hit and near messages, and starts
 * pitch detection through a native call. The native callback finds the roll through a shared
 * four-slot static table, grades the onset offset, shows a result badge and stores a NoteScore.
 * Destroy hands the roll, its linked rolls and its connector dots back to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class Roll : MiraElement
{
    [HideInInspector]
    public Image rollImage;

	[HideInInspector]
    public RectTransform rollImageRTF;

    private CanvasGroup canvasGroup;

    [HideInInspector]
    public Image noteImage;

    [HideInInspector]
    public RectTransform fretRTF;

    private Text noteNameText;

    private Image directionImage;
    private Image arpeggioImage;

    public Sprite rollNoteSptire;
    public Sprite noteSprite;
    public Sprite chordNoteSprite;
    public Sprite chordNoteSpriteDown;
    public Sprite chordDirectionUp;
    public Sprite chordDirectionDown;
    public Sprite arpeggioSprite;
    public Sprite muteSprite;

    /// <summary>
    /// Vertical spacing between strings. Init resets it for each instrument, so a pooled roll never
    /// keeps the previous value.
    /// </summary>
    private float heightDistance = 89f;

    /// <summary>
    /// Slot in cbRolls that this roll took for its latest detection request; the same index is
    /// passed to the native call.
    /// </summary>
    private int currentIdx;
    /// <summary>
    /// Keeps the callback delegate referenced by the instance for as long as native code may call
    /// it.
    /// </summary>
    private OnAnalysisReadyDelegate callbackDelegate;

    private UnityEngine.UI.Mask noteMask;

    [HideInInspector]
    public NoteScore noteScore;

    private Image resultImage;
    public Sprite circleSprite;
    public Sprite chordHitSprite;
    public Sprite chordHitColorSprite;
    private Image rollHitImage;
    private CanvasGroup rollHitCanvasGroup;
    private Image hitColorImage;
    private Text hitText;
    private RectTransform pointRtf;
    /// <summary>
    /// Color applied to the roll, its linked rolls and its connector dots when the result is a
    /// miss.
    /// </summary>
    private Color missColor = new Color(30 / 255f, 36 / 255f, 82 / 255f, 1f);

    /// <summary>
    /// Connector dots drawn between linked rolls. They come from the pool and go back to it in
    /// Destroy.
    /// </summary>
    private List<RollPoint> pointImags = new List<RollPoint>();

    [HideInInspector]
    public Note_Node note;
    private bool isInitialized = false;
    private TablatureViewController tablatureVC;
    /// <summary>
    /// Height of a single-string bar. The note fill is always this much taller than the roll bar.
    /// </summary>
    private const float rollHeight = 38f;
    private const float heightOffest = 38f;
    /// <summary>
    /// Anchored y of string 1. Each higher string number sits heightDistance lower.
    /// </summary>
    private const float heightMax = 224f;
    private int midiNote;
    /// <summary>
    /// One MIDI pitch per string, indexed by string number minus one. Strings that are not used
    /// stay 0, and Destroy clears the array so a pooled roll starts empty.
    /// </summary>
    private int[] midiNotes = new int[6];
    private string noteStep;
    /// <summary>
    /// Range of strings this bar covers. SetChord widens it, and the bar height and centre are
    /// derived from it.
    /// </summary>
    private int minString;
    private int maxString;
    /// <summary>
    /// Smallest string span at which the arpeggio or mute mark is drawn.
    /// </summary>
    private int minStringCount = 3;
    /// <summary>
    /// True for a roll spawned by another roll's Init. Such a roll never starts or ends detection
    /// on its own.
    /// </summary>
    private bool isPartOfMoreRoll;

    /// <summary>
    /// Armed while the roll is right of the timeline, and cleared once the hit message has been
    /// sent, so each pass sends only one.
    /// </summary>
    private bool isSendHitMsg = false;
    private bool isNear = false;

    public List<Roll> moreRollList = new List<Roll>();

    private bool isDetected = false;

    private bool hasRecordingTime = false;

    [HideInInspector]
    public float playedTimeOnHit;

    private int indexTest = 0;

    private bool isNotShowResult = false;

    [HideInInspector]
    public bool isHit;

    private const float hitHeightOffest = 15f;

    private float count;
    private float scale;

    /// <summary>
    /// Ring of four slots that maps the callback index from native code back to a roll. A fifth
    /// detection reuses slot 0. Destroy nulls this roll's slots, so a late callback for it does
    /// nothing.
    /// </summary>
    private static Roll[] cbRolls = new Roll[4];
    private static int cbIdx = 0;

    private void Awake()
	{
        rollImage = GetComponent<Image>();
        rollImageRTF = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();

        // Every child is looked up by its fixed name, so the prefab has to keep these names.
        noteImage = TransformHelper.FindChild<Image>(transform, "_noteImage");
        noteMask = noteImage.GetComponent<UnityEngine.UI.Mask>();

        directionImage = TransformHelper.FindChild<Image>(noteImage.transform, "_directionImage");

        arpeggioImage = TransformHelper.FindChild<Image>(directionImage.transform, "_arpeggio");

        fretRTF = TransformHelper.FindChild<RectTransform>(transform, "_fret");
        noteNameText = TransformHelper.FindChild<Transform>(fretRTF.transform, "_noteName").GetComponent<Text>();

        resultImage = TransformHelper.FindChild<Image>(transform, "_result");

        rollHitImage = TransformHelper.FindChild<Image>(transform, "_rollHit");
        rollHitCanvasGroup = rollHitImage.GetComponent<CanvasGroup>();
        hitColorImage = TransformHelper.FindChild<Image>(rollHitImage.rectTransform, "_hitColor");

        hitText = TransformHelper.FindChild<Transform>(rollHitImage.rectTransform, "_hitText").GetComponent< Text>();

        pointRtf = TransformHelper.FindChild<RectTransform>(transform, "_point");

        // Must run before OnAnalysisReady queues work through UnityThread.executeInUpdate.
        UnityThread.initUnityThread(false);
        callbackDelegate = new OnAnalysisReadyDelegate(OnAnalysisReady);
    }

    /// <summary>
    /// Lays out a pooled roll for one note; it must come before Update does anything. Chord members
    /// stretch this bar, while other notes at the same x get linked rolls whose pitches are added
    /// to this roll's midiNotes.
    /// </summary>
    public void Init(Note_Node note, float noteWidth, float notePosX, DurationType minNoteType)
	{
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            heightDistance = 89f;
            minStringCount = 2;
        }
        else
        {
            heightDistance = 148f;
            minStringCount = 1;
        }

        rollHitCanvasGroup.alpha = 0f;
        tablatureVC = PracticeManager.getInstance().tablatureVC;
        directionImage.gameObject.SetActive(false);
        noteMask.enabled = false;
        transform.SetParent(tablatureVC.measures_rollsRTF);
		isInitialized = true;
		this.note = note;
		minString = note._string;
		maxString = note._string;
        // Example: on guitar, string 3 gives 224 - 89 * 2 = 46.
        float notePosY = heightMax - heightDistance * (note._string - 1);
        SetRtf(noteWidth, rollHeight, notePosX, notePosY);

        if (!note.isHasFirngering)
        {
            // Fret numbers cycle through five left-hand colors; fret 7 picks index 2. Rests use
            // index 0. With fingering set, the finger number minus one is used instead.
            int v = note.fret % 5;
            if (note.isResets)
                v = 0;
            noteImage.color = MiraTools.LeftHandColors[v];
        } else
        {
            noteImage.color = MiraTools.LeftHandColors[note.fingering - 1];
        }

        SetNote();
        // Names are shown when the shortest duration in the piece is Quarter or later in the
        // DurationType order, or when this note is not of that shortest type.
        bool isShowNoteName = minNoteType >= DurationType.Quarter || note.type != minNoteType;

        SetFret(isShowNoteName, note.fret.ToString());

        if (note.samePosXNoteList.Count > 0)
        {
            for (int i = 0; i < note.samePosXNoteList.Count; i++)
            {
                Note_Node chordNote = note.samePosXNoteList[i];
                if (chordNote.IsPartOfChord)
                {
                    SetChord(chordNote, tablatureVC.musicData.harmonyList[chordNote.harmonyId], tablatureVC.musicData.minNoteType);
                }
                else
                {
                    // The new roll is created at the same x. AddMoreRoll marks it as linked, so
                    // only this roll drives detection.
                    Roll roll = tablatureVC.CreateRoll(chordNote, noteWidth, notePosX);
                    AddMoreRoll(roll);
                }
            }
            if (moreRollList.Count > 0)
            {
                // Builds the group of linked rolls plus this one, ordered by anchored y. Dots are
                // then drawn between each neighbouring pair, and the mean y is found so the result
                // badge sits at the group's centre.
                Roll[] arr = new Roll[moreRollList.Count + 1];
                for (int i = 0; i < moreRollList.Count; i++)
                {
                    arr[i] = moreRollList[i];
                }
                arr[arr.Length - 1] = this;
                ArrayHelper.Sort(arr, (Roll a, Roll b) => { return a.rollImageRTF.anchoredPosition.y < b.rollImageRTF.anchoredPosition.y; });

                float centerY = 0f;
                for (int i = 0; i < arr.Length; i++)
                {
                    centerY += arr[i].rollImageRTF.anchoredPosition3D.y;
                    if (i != 0)
                        CreateMoreRollPoint(arr[i - 1], arr[i]);
                }

                // Converts the mean to an offset from this roll's own y, because the badge is a
                // child of this roll.
                centerY = centerY / arr.Length - rollImageRTF.anchoredPosition.y;

                resultImage.rectTransform.anchoredPosition = new Vector2(-rollImageRTF.rect.width + 57.5f, centerY);
            }
        }

        // A score whose noteId matches means this note was already graded: a hit shows white and a
        // miss repaints the miss badge. Otherwise the bar takes the note fill color.
        noteScore = tablatureVC.GetNoteScore(note.noteId);
        if (noteScore.noteId == note.noteId)
        {
            if (noteScore.isHit)
                rollImage.color = Color.white;
            else
                ShowRessult(HitType.Miss);
        }
        else
        {
            rollImage.color = noteImage.color;
        }

        hitColorImage.color = noteImage.color;

        hitText.text = string.Empty;
        // Example: a single note has a fill 76 high, giving (76 - 38 - 38) / 2 = 0. A chord over
        // strings 2 to 4 on guitar has a fill 254 high, giving 89.
        hitText.rectTransform.anchoredPosition = new Vector2(0, (noteImage.rectTransform.rect.height - rollHeight - heightOffest) / 2f);
        rollHitImage.rectTransform.sizeDelta = new Vector2(rollHeight * 2, noteImage.rectTransform.rect.height);
    }

    /// <summary>
    /// Draws dots between two linked rolls every quarter of heightDistance, 22.25 on guitar.
    /// Nothing is drawn when they are on adjacent strings or closer. Dots within half the fill
    /// height of either end are skipped, so they never overlap a bar.
    /// </summary>
    private void CreateMoreRollPoint(Roll startRoll, Roll endRoll)
    {
        if (Mathf.Abs(startRoll.rollImageRTF.anchoredPosition.y - endRoll.rollImageRTF.anchoredPosition.y) <= heightDistance)
            return;
        float posOffset = heightDistance / 4f;
        float startPosY = startRoll.rollImageRTF.anchoredPosition.y;
        float endPosY = endRoll.rollImageRTF.anchoredPosition.y;
        if (startPosY > endPosY)
        {
            for (float i = startPosY; i > endPosY; i -= posOffset)
            {
                if (i >= startPosY - noteImage.rectTransform.rect.height / 2f || i <= endPosY + noteImage.rectTransform.rect.height / 2f)
                    continue;
                RollPoint point = CreateOnePoint(pointRtf);
                // Dot y is stored relative to this roll, because pointRtf is a child of it.
                point.image.rectTransform.anchoredPosition3D = new Vector3(0, i - rollImageRTF.anchoredPosition.y, 0);
                point.InitColor(Color.white);
                pointImags.Add(point);
            }
        } else
        {
            for (float i = startPosY; i < endPosY; i += posOffset)
            {
                if (i <= startPosY + noteImage.rectTransform.rect.height / 2f || i >= endPosY - noteImage.rectTransform.rect.height / 2f)
                    continue;
                RollPoint point = CreateOnePoint(pointRtf);
                point.image.rectTransform.anchoredPosition3D = new Vector3(0, i - rollImageRTF.anchoredPosition.y, 0);
                point.InitColor(Color.white);
                pointImags.Add(point);
            }
        }
    }

    /// <summary>
    /// Reuses a pooled "rollPoint" if one is available and creates one otherwise. The name is reset
    /// so that Destroy can return it under the same pool key.
    /// </summary>
    private RollPoint CreateOnePoint(Transform parentTf)
    {
        RollPoint point;
        GameObject go = GameObjectPool.Instance.GetFromPool("rollPoint");
        if (go == null)
        {
            GameObject temp = tablatureVC.CracteObject(parentTf, "rollPoint");
            point = temp.GetComponent<RollPoint>();
        }
        else
        {
            go.transform.SetParent(parentTf);
            point = go.GetComponent<RollPoint>();
        }
        point.name = "rollPoint";
        point.image.rectTransform.localScale = Vector3.one;
        return point;
    }

    /// <summary>
    /// Sets the bar size and position and makes the note fill rollHeight taller. It also moves the
    /// result badge near the left edge and hides it.
    /// </summary>
    private void SetRtf(float noteWidth, float height, float x, float y)
    {
        rollImageRTF.sizeDelta = new Vector2(noteWidth, height);
        rollImageRTF.anchoredPosition3D = new Vector3(x, y, 0);
        rollImageRTF.localScale = Vector3.one;

        noteImage.rectTransform.sizeDelta = new Vector2(noteWidth, height + rollHeight);
        resultImage.rectTransform.anchoredPosition = new Vector2(-noteWidth + 57.5f, 0);
        resultImage.enabled = false;
    }

    /// <summary>
    /// Rests are hidden through the group alpha and get no pitch. For other notes, the single-note
    /// sprites are restored because a pooled roll may still hold chord sprites.
    /// </summary>
    private void SetNote()
    {
        if (note.isResets)
        {
            canvasGroup.alpha = 0f;
            return;
        }
        else
        {
            noteImage.sprite = noteSprite;
            rollImage.sprite = rollNoteSptire;
            rollHitImage.sprite = circleSprite;
            rollHitImage.type = Image.Type.Simple;
            hitColorImage.sprite = circleSprite;
            hitColorImage.type = Image.Type.Simple;
        }

        // The pitch is looked up from the step and octave joined together, for example step "E"
        // with octave 4 gives "E4".
        midiNote = NotePitchChart.Instance.GetMidiFromName(note.step + note.octave);
        midiNotes[note._string - 1] = midiNote;

        MatchingEffect();
    }

    /// <summary>
    /// Writes str as the fret label. When names are shown, the name is nudged further right for
    /// two-character labels.
    /// </summary>
    private void SetFret(bool isShowName, string str)
    {
        string fretStr = note.fret.ToString();
        fretRTF.GetComponent<Text>().text = str;
        if (isShowName)
        {
            noteStep = note.step;

            if (str.Length > 1)
                noteNameText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, -5);
            else
                noteNameText.GetComponent<RectTransform>().anchoredPosition = new Vector2(35, -5);
        } else
        {
            noteStep = string.Empty;
        }
    }

    /// <summary>
    /// Widens the bar to cover the chord note's string. Example on guitar: strings 2 to 4 give
    /// height 38 + 89 * 2 = 216 and y = 224 - 267 + 89 = 46, which centres the bar on string 3. The
    /// bar takes the harmony's root color and may show a strum direction and an arpeggio or mute
    /// mark.
    /// </summary>
    private void SetChord(Note_Node chordNote, Harmony_Node harmony, DurationType minNoteType)
    {
        minString = minString < chordNote._string ? minString : chordNote._string;
        maxString = maxString > chordNote._string ? maxString : chordNote._string;
        float height = rollHeight + heightDistance * (maxString - minString);
        float notePosY = heightMax - heightDistance * (maxString - 1) + (height - rollHeight) / 2f;
        SetRtf(rollImageRTF.rect.width, height, rollImageRTF.anchoredPosition.x, notePosY);
        bool isShowName = false;
        SetFret(isShowName, harmony.GetName());
        Color chordColor = MiraTools.GetChordColor(harmony.root_step);
        // The bar is recolored only when it still matches the fill, so a white hit or the miss
        // color set earlier in Init is kept.
        if (rollImage.color == noteImage.color)
            rollImage.color = chordColor;

        noteImage.color = chordColor;
        noteNameText.text = string.Empty;

        AddMidiNotes(chordNote);

        if (chordNote.direction != Direction.NoDirection)
        {
            directionImage.gameObject.SetActive(true);
            RectTransform directionRTF = directionImage.GetComponent<RectTransform>();
            directionRTF.sizeDelta = new Vector2(rollImageRTF.rect.width + 3, 0);
            if (chordNote.direction == Direction.up)
            {
                directionImage.sprite = chordDirectionUp;
                noteImage.sprite = chordNoteSprite;
            }
            else
            {
                directionImage.sprite = chordDirectionDown;
            }

            // With minStringCount 2 on guitar, the mark needs a span of at least two strings, for
            // example strings 1 to 3.
            if ((chordNote.isArpeggiate || chordNote.isMute) && maxString - minString >= minStringCount)
            {
                if (chordNote.isMute)
                    arpeggioImage.sprite = muteSprite;
                else
                    arpeggioImage.sprite = arpeggioSprite;

                arpeggioImage.SetNativeSize();

                arpeggioImage.gameObject.SetActive(true);
            } else
            {
                arpeggioImage.gameObject.SetActive(false);
            }

            // Enables the fill mask only for directed chords, so the direction graphics are
            // clipped to the fill. Init turns it off again.
            noteMask.enabled = true;
        }
        else
        {
            directionImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Switches to the chord sprites and to Filled hit images, and records the chord note's pitch
    /// on its string.
    /// </summary>
    private void AddMidiNotes(Note_Node chordNote)
    {
        noteImage.sprite = chordNoteSpriteDown;
        rollImage.sprite = chordNoteSprite;
        rollHitImage.type = Image.Type.Filled;
        rollHitImage.sprite = chordHitSprite;
        hitColorImage.type = Image.Type.Filled;
        hitColorImage.sprite = chordHitColorSprite;
        int midi = NotePitchChart.Instance.GetMidiFromName(chordNote.step + chordNote.octave);
        midiNotes[chordNote._string - 1] = midi;
    }

    /// <summary>
    /// A later note on the same string overwrites the earlier pitch in midiNotes.
    /// </summary>
    private void AddMoreRoll(Roll roll)
    {
        roll.isPartOfMoreRoll = true;
        moreRollList.Add(roll);
        int midi = NotePitchChart.Instance.GetMidiFromName(roll.note.step + roll.note.octave);
        midiNotes[roll.note._string - 1] = midi;
    }

    /// <summary>
    /// Linked rolls and rests never drive detection, since the host roll already submits all
    /// pitches of the group.
    /// </summary>
    private bool isSkip()
    {
        return isPartOfMoreRoll || note.isResets;
    }

    /// <summary>
    /// Runs the per-frame state machine on x: it first removes rolls outside the view, then re-arms
    /// the hit message while the roll is right of the timeline, and within the detection window it
    /// starts detection once and sends one hit message. Rests only send the hit message.
    /// </summary>
    private void Update()
	{
		if ( !isInitialized )
			return;
        float rollPosX = rollImageRTF.anchoredPosition.x;
        if (tablatureVC.leftBorderToRollPosX - rollPosX >= 0 || tablatureVC.rightBorderToRollPosX - rollPosX <= 0)
        {
            Destroy();
            return;
        }

        // A second culling test against the playable range, separate from the view borders above.
        if ( rollPosX < tablatureVC.startPosX || rollPosX > tablatureVC.endPosX )
		{
            Destroy();
            return;
		}

        if (rollPosX > tablatureVC.timeLineToRollPosX + 18f)
        {
            isSendHitMsg = true;
            resultImage.enabled = false;
            rollHitCanvasGroup.alpha = 0f;
        }

        if ( !note.isResets )
		{
            // A precision width of zero skips all detection and effects for this frame.
            if (tablatureVC.precisionWidth == 0)
                return;

            MatchingEffect();

            // Right of the window start: detection is not due yet, so a white highlight from an
            // earlier pass is undone and detection is ended.
            if (rollPosX > tablatureVC.startDetectPosX)
            {
                if (rollImage.color != noteImage.color)
                {
                    rollImage.color = noteImage.color;
                    for (int i = 0; i < pointImags.Count; i++)
                    {
                        pointImags[i].ResetColor();
                    }
                }
                EndDetectNotes();
            } else
            {
                if (PracticeManager.getInstance().IsPlaying() && rollPosX <= tablatureVC.startDetectPosX && rollPosX >= tablatureVC.endDetectPosX)
                {
                    if (!isDetected)
                    {
                        StartDetectNotes();
                    }

                    if (rollPosX <= tablatureVC.timeLineToRollPosX + 18f && isSendHitMsg)
                    {
                        new HitMsg(this);
                        OnRollHitTimeLine();
                        isSendHitMsg = false;
                        if (!hasRecordingTime)
                        {
                            // Recorded only on the first hit in the roll's life, with 0.1 added to
                            // the reference time. Destroy clears the flag.
                            playedTimeOnHit = PracticeManager.getInstance().GetReferenceTime() + 0.1f;
                            hasRecordingTime = true;
                        }
                    }
                }
                else if (rollPosX + rollImageRTF.rect.width < tablatureVC.timeLineToRollPosX)
                {
                    EndDetectNotes();
                }
            }


            // Sent once, when the roll comes within 1.25 measure widths of the timeline.
            if (rollPosX > tablatureVC.endDetectPosX && rollPosX <= tablatureVC.timeLineToRollPosX + tablatureVC.measureWidth * 1.25f && !isNear)
            {
                new RollNearTimeLineMessage(this);
                isNear = true;
            }

            if (tablatureVC != null && tablatureVC.isShowNoteName && note != null)
            {
                noteNameText.text = noteStep;
            }
            else
            {
                noteNameText.text = string.Empty;
            }
		} else
        {
            if (PracticeManager.getInstance().IsPlaying() && rollPosX <= tablatureVC.startDetectPosX && rollPosX >= tablatureVC.endDetectPosX)
            {
                if (rollPosX <= tablatureVC.timeLineToRollPosX + 18f && isSendHitMsg)
                {
                    new HitMsg(this);
                    isSendHitMsg = false;
                }
            }
        }

    }

    /// <summary>
    /// Shrinks the note fill as the timeline crosses the bar. Example: timeline 500, bar x 400,
    /// width 200 gives 1 - (500 - 17 - 400) / 200 = 0.585. The scale is clamped to 0..1, and the
    /// fret label shows only at full width.
    /// </summary>
    private void MatchingEffect()
    {
        float widthScale = 1f - (tablatureVC.timeLineToRollPosX - 17f - rollImageRTF.anchoredPosition.x) / rollImageRTF.rect.width;
        rollHitImage.rectTransform.anchoredPosition = new Vector2(tablatureVC.timeLineToRollPosX - rollImageRTF.anchoredPosition.x, 0);
        if (widthScale < 0)
        {
            widthScale = 0;
        }
        else if (widthScale > 1)
            widthScale = 1;
        noteImage.rectTransform.sizeDelta = new Vector2( rollImageRTF.rect.width * widthScale, rollImageRTF.rect.height + rollHeight);

        fretRTF.gameObject.SetActive(widthScale >= 1);

        if (widthScale == 0)
        {
            rollHitCanvasGroup.alpha = 0f;
            hitText.text = string.Empty;
        }
        else if (widthScale != 1)
        {
            rollHitCanvasGroup.alpha = 1f;
            hitText.text = fretRTF.GetComponent<Text>().text;
            if (noteImage.rectTransform.rect.width == rollImageRTF.rect.width)
            {
                if (note.noteId >= 0)
                    rollImageRTF.SetAsLastSibling();
                else
                {
                    // Rolls with negative noteId go one place below the top of the sibling list
                    // instead of to the top.
                    rollImageRTF.SetSiblingIndex(rollImageRTF.parent.childCount - 2);
                }
            }
        }
    }

    /// <summary>
    /// Claims the next callback slot and asks the native detector to match this roll's string
    /// pitches at the controller's precision. The bar turns white while it waits.
    /// </summary>
    private void StartDetectNotes()
    {
        if (isSkip())
            return;
        isDetected = true;
        isNotShowResult = false;
        int timeLengthM4Step = (int)note.type / 30;
        cbRolls[cbIdx] = this;
        currentIdx = cbIdx;
        cbIdx = (cbIdx + 1) % cbRolls.Length;

        Android_MiMuAU_TryNotes(midiNotes, 1, tablatureVC.precision, currentIdx, callbackDelegate);
        rollImage.color = Color.white;
    }

    private void TestForPC()
    {

        OnAnalysisReady(UnityEngine.Random.Range(200, 205), true, indexTest);
    }

    /// <summary>
    /// Only clears the detection flag; nothing is sent to native code.
    /// </summary>
    public void EndDetectNotes()
    {
        if (isSkip())
            return;
        isDetected = false;
    }

    /// <summary>
    /// Stops the callback from showing the result badge and writing a score, though RollHitMessage
    /// is still sent.
    /// </summary>
    public void NotShowResultOnGuide()
    {
        isNotShowResult = true;
    }

    [DllImport("audio_player", EntryPoint = "Android_MiMuAU_TryNotes")]
    public static extern int Android_MiMuAU_TryNotes(int[] pitches, int pitchCount, float precision, int cbIdx, OnAnalysisReadyDelegate fp);

    /// <summary>
    /// Must match the native signature. The MonoPInvokeCallback attribute lets a static method be
    /// called from native code under AOT compilation.
    /// </summary>
    public delegate int OnAnalysisReadyDelegate(float onsetDiff, bool isPitchMatched, int cbIdx);
    [AOT.MonoPInvokeCallback(typeof(OnAnalysisReadyDelegate))]
    private static int OnAnalysisReady(float onsetDiff, bool isPitchMatched, int cbIdx)
	{
        // The roll is taken from the slot now and captured in the closure, so later reuse of the
        // slot does not redirect this result.
        Roll r = cbRolls[cbIdx];
        if (r == null)
            return 0;

        UnityThread.executeInUpdate(() =>
        {
            r.isHit = false;
            HitType hitType = HitType.Miss;

            // Grades by onset offset when the pitch matches and the absolute offset is under 200.
            // Example: -120 gives Good with 0.8, 50 gives Perfect with 1, 160 gives Ok with 0.6. A
            // matched pitch outside the window is a Miss with rhythm 0, and an unmatched pitch is
            // a Miss with -1.
            float rhythm = isPitchMatched ? 0 : -1;
            if (Math.Abs(onsetDiff) < 200f
                && isPitchMatched)
            {
                rhythm = 0f;
                if (onsetDiff < -150f)
                {
                    hitType = HitType.Ok;
                    rhythm = .6f;
                }
                else if (onsetDiff < -100f)
                {
                    hitType = HitType.Good;
                    rhythm = .8f;
                }
                else if (onsetDiff < 100f)
                {
                    hitType = HitType.Perfect;
                    rhythm = 1f;
                }
                else if (onsetDiff < 150f)
                {
                    hitType = HitType.Good;
                    rhythm = .8f;
                }
                else
                {
                    hitType = HitType.Ok;
                    rhythm = .6f;
                }
                r.isHit = true;
            }
            new RollHitMessage(r);


            // A null note means the roll was destroyed before the queued work ran, so no score is
            // written.
            if (!r.isNotShowResult && r.note != null)
            {
                r.ShowRessult(hitType);

                // Writes the result into the shared NoteScore, which Init reads to restore this
                // state if the note is shown again.
                r.noteScore.noteId = r.note.noteId;
                r.noteScore.isHit = r.isHit;
                r.noteScore.hitType = hitType;
                r.noteScore.rhythm = rhythm;
                r.tablatureVC.AddNoteScore(r.noteScore);
            }
        });

        return 0;
    }

    /// <summary>
    /// On a miss, the bar, linked rolls and dots are recolored. The badge is set to its sprite at
    /// two thirds of native size and started at zero scale, and its animation is restarted so a
    /// second result replaces the first.
    /// </summary>
    private void ShowRessult(HitType hitType)
    {
        if (hitType == HitType.Miss)
        {
            rollImage.color = missColor;
            for (int i = 0; i < moreRollList.Count; i++)
            {
                moreRollList[i].rollImage.color = missColor;
            }
            for (int i = 0; i < pointImags.Count; i++)
            {
                pointImags[i].image.color = missColor;
            }
        } else
        {
            rollImage.color = Color.white;
        }
        resultImage.sprite = GetResultSprite(hitType);
        resultImage.SetNativeSize();
        resultImage.rectTransform.SetAsLastSibling();
        resultImage.rectTransform.sizeDelta = resultImage.rectTransform.sizeDelta / 1.5f;
        resultImage.rectTransform.localScale = new Vector3(0, 0, 1);
        resultImage.enabled = true;
        resultImage.color = Color.white;

        // Coroutines started by name can be stopped by the same name, which is why both calls use
        // the string form.
        StopCoroutine("ShowResult");
        StartCoroutine("ShowResult");
    }

    /// <summary>
    /// Pops the badge up over two frames, then holds it for as long as the bar takes to scroll its
    /// own width, counting only while playing. It then fades out over five frames.
    /// </summary>
    public IEnumerator ShowResult()
    {
        resultImage.rectTransform.localScale = new Vector3(.4f, .6f, 1);
        yield return null;
        resultImage.rectTransform.localScale = new Vector3(.6f, .6f, 1);
        yield return null;
        resultImage.rectTransform.localScale = Vector3.one;
        float time = rollImageRTF.rect.width / tablatureVC.speed;
        while (time > 0)
        {
            if (PracticeManager.getInstance().IsPlaying())
                time -= Time.deltaTime;
            yield return null;
        }
        count = 5f;
        while (count > 0)
        {
            count--;
            resultImage.color = new Color(1f, 1f, 1f, count / 5f);
            yield return null;
        }
        resultImage.enabled = false;
    }

    /// <summary>
    /// Maps each hit grade to the controller's sprite; Miss and any other value use the miss
    /// sprite.
    /// </summary>
    private Sprite GetResultSprite(HitType hitType)
    {
        Sprite sprite;
        switch (hitType)
        {
            case HitType.Ok:
                sprite = tablatureVC.ok;
                break;
            case HitType.Good:
                sprite = tablatureVC.good;
                break;
            case HitType.Perfect:
                sprite = tablatureVC.perfect;
                break;
            default:
                sprite = tablatureVC.miss;
                break;
        }
        return sprite;
    }

    /// <summary>
    /// Returns the roll to the pool and resets its per-use state. Callback slots are freed first so
    /// a late native result is ignored. Linked rolls are destroyed recursively, and note is cleared
    /// last because it is read above.
    /// </summary>
    public void Destroy()
    {
        for (int i = 0; i < cbRolls.Length; i++)
        {
            if (cbRolls[i] == this)
                cbRolls[i] = null;
        }
        StopCoroutine("ShowResult");
        StopCoroutine("OnRollHitTL");
        while (pointImags.Count > 0)
        {
            GameObjectPool.Instance.ReturnToPool(pointImags[0].name, pointImags[0].gameObject);
            pointImags.RemoveAt(0);
        }
        noteStep = string.Empty;
        noteNameText.text = noteStep;
        isDetected = false;
        hasRecordingTime = false;
        isNear = false;
        minString = 0;
        maxString = 0;
        arpeggioImage.gameObject.SetActive(false);
        isPartOfMoreRoll = false;
        canvasGroup.alpha = 1f;
        Array.Clear(midiNotes, 0, midiNotes.Length);
        if (note.noteId >= 0)
            tablatureVC.RemoveOne(this);
        EndDetectNotes();
        while (moreRollList.Count > 0)
        {
            moreRollList[0].Destroy();
            moreRollList.RemoveAt(0);
        }
        GameObjectPool.Instance.ReturnToPool(name, gameObject);
		isInitialized = false;
		note = null;
    }

    /// <summary>
    /// Raises the bar using the same sibling rule as MatchingEffect, then restarts the pulse.
    /// </summary>
    public void OnRollHitTimeLine()
    {
        if (note.noteId >= 0)
            rollImageRTF.SetAsLastSibling();
        else
        {
            rollImageRTF.SetSiblingIndex(rollImageRTF.parent.childCount - 2);
        }

        StopCoroutine("OnRollHitTL");
        StartCoroutine("OnRollHitTL");
    }

    /// <summary>
    /// Pulses the hit overlay: it grows in two frames, shrinks back over ten frames while the
    /// fill's extra height eases from 15 to 0, and then shows the fret label again. A square
    /// overlay, as on a single note, gets a larger growth.
    /// </summary>
    private IEnumerator OnRollHitTL()
    {
        rollHitCanvasGroup.alpha = 1f;

        hitText.text = string.Empty;
        float width = rollHeight * 2;
        float noteWidth = noteImage.rectTransform.rect.width;
        float height = noteImage.rectTransform.rect.height;
        float targetHitght = height + hitHeightOffest;
        Vector2 targetSize;
        if (height == width)
        {
            targetSize = new Vector2(width + 45f, height + 45f);
            rollHitImage.rectTransform.sizeDelta = new Vector2(width + 22.5f, height + 22.5f);
        }
        else
        {
            targetSize = new Vector2(width, height + 30f);
            rollHitImage.rectTransform.sizeDelta = new Vector2(width, height + hitHeightOffest);
        }
        Vector2 originSize = new Vector2(width, height);
        noteImage.rectTransform.sizeDelta = new Vector2(noteWidth, height + 7.5f);


        yield return null;

        rollHitImage.rectTransform.sizeDelta = targetSize;
        noteImage.rectTransform.sizeDelta = new Vector2(noteWidth, targetHitght);

        yield return null;

        count = 10f;
        while (count > 0)
        {
            count--;

            noteImage.rectTransform.sizeDelta = new Vector2(noteWidth, height + (count / 10f) * hitHeightOffest);
            rollHitImage.rectTransform.sizeDelta = Vector2.Lerp(targetSize, originSize, 1f - (count / 10f));

            yield return null;
        }

        noteImage.rectTransform.sizeDelta = new Vector2(noteWidth, height);
        rollHitImage.rectTransform.sizeDelta = originSize;

        yield return null;

        yield return null;
        hitText.text = fretRTF.GetComponent<Text>().text;
    }

    /// <summary>
    /// Hides the hit overlay and badge on this roll and its linked rolls without changing any
    /// score.
    /// </summary>
    public void DisableResult()
    {
        rollHitCanvasGroup.alpha = 0f;
        hitText.text = string.Empty;
        resultImage.enabled = false;
        for (int i = 0; i < moreRollList.Count; i++)
        {
            moreRollList[i].rollHitCanvasGroup.alpha = 0f;
            moreRollList[i].resultImage.enabled = false;
        }
    }
}
