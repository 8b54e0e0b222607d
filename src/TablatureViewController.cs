/*
 * Scrolls a tablature score in time with audio playback and scores how the player does.
 * LoadSongXml parses the MusicXML, sizes quarter-note, beat and measure widths, and builds a small
 * set of measure backgrounds that are reused as the score moves. OnAudioReady derives the scroll
 * speed from the song length. MoveScore then shifts three containers to -time × speed on every
 * frame, and UpdateView creates rolls (note bars) and arcs of locus balls lazily, forward or
 * backward, keeping rollList sorted by noteId. A note ball follows a sine arc toward the next
 * roll, and per-note scores feed a loss ratio that changes the background and can end practice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TablatureViewController : MiraElement
{
    public Sprite miss;
    public Sprite ok;
    public Sprite good;
    public Sprite perfect;

    /// <summary>
    /// Base quarter-note width in UI units. LoadSongXml multiplies the current value, so Clear has
    /// to restore 150 before another song is loaded.
    /// </summary>
    float quarterNoteWidth = 150;
    private RectTransform rectRTF;

    PracticeModelScore practiceModelScore;
    /// <summary>
    /// The measure, broken-chord and roll containers are always moved together by SetBgsPos, so
    /// they share one horizontal coordinate space, called roll space below.
    /// </summary>
    private RectTransform measures_bgsRTF;
    private RectTransform brokenChordBgRTF;
    [HideInInspector]
    public RectTransform measures_rollsRTF;
    private RectTransform timeLineRTF;
    private NoteBall noteBall;
    private RectTransform locusOriginRTF;
    private Capo capo;
    private PracticeManager practiceM;
    Image bgMaskImage;

    /// <summary>
    /// Fixed x of the timeline, read once in Awake. Every note x adds this offset, so a note at
    /// song position 0 sits under the timeline when the containers are at 0.
    /// </summary>
    private float timeLinePosX;

    private int measure_index;
    private float songLengthInSeconds;

    /// <summary>
    /// Vertical range of locus arcs and of the note ball. The arc height is scaled by min(sixteenth
    /// count, multiple)/multiple, so gaps of 8 sixteenths or more reach locusBallMaxY, and a
    /// quarter-note gap (4) reaches halfway.
    /// </summary>
    float locusBallMinY = 295;
    float locusBallMaxY = 377.5f;
    float multiple = 8;

    [HideInInspector]
    
    public float beatWidth;

    [HideInInspector]
    public float measureWidth;

    /// <summary>
    /// Fixed pool of measure backgrounds, one more than needed to cover the view width. Each frame
    /// UpdateView reassigns them slots.
    /// </summary>
    private Measure[] measure_bgsArray;

    //乐曲总长度
    private float musicWidth;
    [HideInInspector]

    public MusicXML musicData;

    [HideInInspector]
    public float measureValueInMusicWidth;
    [HideInInspector]

    public float beatValueInMusicWidth;

    /// <summary>
    /// Live rolls, kept in ascending noteId order by AddOne. Direction logic reads the first and
    /// last entries as the edges of what has been created.
    /// </summary>
    List<Roll> rollList = new List<Roll>();

    List<LocusBall> locusBallList = new List<LocusBall>();

    /// <summary>
    /// Allowed drift in seconds between locally advanced playedTime and the audio time before the
    /// score snaps to the audio time.
    /// </summary>
    double threshold = 0.1;

    [HideInInspector]
    public float speed;

    List<BrokenChord> brokenChordList = new List<BrokenChord>();

    /// <summary>
    /// Playback time advanced locally each frame so that motion stays smooth between audio time
    /// updates.
    /// </summary>
    private float playedTime;
    private Dictionary<string, GameObject> _name2Prefab = new Dictionary<string, GameObject>();
    /// <summary>
    /// One score per note id. Practising a note again replaces its entry rather than adding
    /// another.
    /// </summary>
    Dictionary<int, NoteScore> notesScoreDic = new Dictionary<int, NoteScore>();
    /// <summary>
    /// Floor for the loss-ratio denominator, so a few early misses do not reach the game-over ratio
    /// at once. LoadSongXml caps it at the song's note count.
    /// </summary>
    int minCheckNoteCount = 15;
    /// <summary>
    /// Running sum of per-note losses, where a loss is 1 minus the hit-type factor.
    /// </summary>
    float lossScore;
    /// <summary>
    /// Credit per hit type in GetScore. A miss or any other type earns 0 and loses 1.
    /// </summary>
    private float perfectFactor = 1;
    private float okFactor = 0.8f;
    private float goodFactor = 0.95f;
    public Sprite[] bgSprites;
    /// <summary>
    /// lossScore at the last background update. It lets SetPracticeBGImageByLossScore skip work
    /// when nothing changed.
    /// </summary>
    float lastFrameScore;

    private float pitch;
    private float rhythm;
    /// <summary>
    /// Latest audio time passed to MoveScore. A smaller new value means playback moved backward,
    /// and GetProgress divides it by the song length.
    /// </summary>
    private float audioTime;
    [HideInInspector]
    public bool isShowNoteName;
    [HideInInspector]
    public float precision = 0.2f;
    [HideInInspector]
    public float precisionWidth;
    [HideInInspector]
    public float startDetectPosX;
    [HideInInspector]
    public float endDetectPosX;

    // 时间线--改为教学的各种值--------------
    [HideInInspector]
    public float timeLineToRollPosX;
    [HideInInspector]
    public float leftScreenToRollPosX;
    [HideInInspector]
    public float leftBorderToRollPosX;
    [HideInInspector]
    public float rightBorderToRollPosX;
    /// <summary>
    /// Roll-space x limits of the section being played, set from times in SetStartPosX/SetEndPosX.
    /// Rolls are only created inside them.
    /// </summary>
    [HideInInspector]
    public float startPosX;
    [HideInInspector]
    public float endPosX;
    // -----------------------

    private void Awake()
    {
        // Resolves child parts by fixed names once. All later methods use these references without
        // checking them.
        practiceM = PracticeManager.getInstance();
        rectRTF = GetComponent<RectTransform>();
        practiceModelScore = TransformHelper.FindChild<Transform>(rectRTF, "_Practice_Score").GetComponent<PracticeModelScore>();
        measures_bgsRTF = TransformHelper.FindChild<RectTransform>(rectRTF, "_Measures_bgs");
        brokenChordBgRTF = TransformHelper.FindChild<RectTransform>(rectRTF, "_BrokenChordBgs");
        measures_rollsRTF = TransformHelper.FindChild<RectTransform>(rectRTF, "_Measures_rolls");
        timeLineRTF = TransformHelper.FindChild<RectTransform>(rectRTF, "_TimeLine");
        locusOriginRTF = TransformHelper.FindChild<RectTransform>(measures_rollsRTF, "_OriginLocus");
        timeLinePosX = timeLineRTF.anchoredPosition3D.x;
        noteBall = TransformHelper.FindChild<Transform>(transform, "_NoteBall").GetComponent<NoteBall>();
        capo = TransformHelper.FindChild<Transform>(transform, "_CAPO").GetComponent<Capo>();
        bgMaskImage = TransformHelper.FindChild<Image>(transform, "_BgMask");
    }

    public void LoadSongXml(string xmlContent, string tablatureId)
    {
        // Resets the mask to the first background sprite and restarts the local clock for the new
        // song.
        SetColorOnLossScore(bgSprites[0]);
        playedTime = 0;

        musicData = new MusicXML(xmlContent);
        if (musicData.capo != 0)
        {
            capo.SetCapo(musicData.capo);
        }

        // Takes the smaller of 15 and the song's note count, so a 9-note song divides losses by at
        // least 9 instead of 15.
        minCheckNoteCount = 15 < musicData.noteTotalCount ? 15 : musicData.noteTotalCount;

        DurationType dType = musicData.minNoteType;
        // Scales width for songs with short notes. If the minimum type's enum value is 60, rate is
        // 2 and quarterNoteWidth goes from 150 to 300. A value of 240 gives 0.5, which leaves the
        // width unchanged.
        float rate = 120f / (int)dType;
        if (rate <= 1)
        {
            quarterNoteWidth *= 1f;
        }
        else
        {
            quarterNoteWidth *= rate;
        }

        // Must run after quarterNoteWidth is final, because beat and measure widths are derived
        // from it.
        InitMeasures();

        Debug.Log("*******************-----------------------------------------音符总数   =   " + musicData.noteTotalCount);
        practiceM.practiceProccessSliderC.CreateThumbnail(musicData);

    }

    /*
        1、根据屏幕像素长度初始化小节，重点是每个音符的宽度和每小节的xml都存好
        2、再根据演奏时间计算总的谱子长度和索引数组
        3、随时间变化移动谱子背景，修改滑动条指针位置
    */
    private void InitMeasures()
    {
        //谱子音符宽度和小节宽度
        beatWidth = quarterNoteWidth * 4 / musicData.beatType;
        // With quarterNoteWidth 150 and 4/4 time, beatWidth is 150 × 4 / 4 = 150 and measureWidth
        // is 600. In 6/8, beatWidth is 75 and measureWidth is 450.
        measureWidth = musicData.beats * beatWidth;

        //计算谱子总时长
        musicWidth = musicData.GetMeasureCount() * measureWidth;
        //每个小节的平均时间圆的移动距离
        measureValueInMusicWidth = measureWidth / musicWidth;
        //每个拍的平均时间圆的移动距离
        beatValueInMusicWidth = beatWidth / musicWidth;

        int measurecount = 0;
        // Counts measures until they cover the view. For a width of 1920 and measureWidth 600, the
        // checks at 0, 600, 1200 and 1800 pass, so the count is 4, and the array gets 5
        // backgrounds.
        while (measurecount * measureWidth <= rectRTF.rect.width) {
            measurecount++;
        }

        measure_bgsArray = new Measure[measurecount + 1];

        //创建谱子背景
        for (int i = 0; i < measure_bgsArray.Length; i++)
        {
            Measure go = CracteObject(measures_bgsRTF, "Measure_bg").GetComponent<Measure>();
            go.name = "Measure_bg" + i;
            go.rectRTF.sizeDelta = new Vector2(measureWidth, 0);
            // Background i starts at slot i-1, so the first one sits one measure to the left of
            // the timeline and covers the area already scrolled past.
            SetOriginRect(go.rectRTF, measureWidth * (i - 1) + timeLinePosX);
            go.Init(measureWidth * -1, measureWidth * (measure_bgsArray.Length - 1), timeLinePosX, measures_rollsRTF);

            //显示拍子竖线背景
            for (int j = 0; j < musicData.beats; j++)
            {
                RectTransform line;
                    // The first line in each measure is the measure boundary. The others are beat
                    // lines placed beatWidth apart.
                    if(j == 0)
                    {
                        line = CracteObject(go.rectRTF, "Boundary_line").GetComponent<RectTransform>();
                        line.name = "Boundary_line" + i;
                    }
                    else
                    {
                        line = CracteObject(go.rectRTF, "Line").GetComponent<RectTransform>();
                        line.name = "Line" + i;
                    }
                SetOriginRect(line, beatWidth * j);
            }
            measure_bgsArray[i] = go;
        }

    }
    /// <summary>
    /// 外部调用，歌曲谱子虚拟大小就定完了
    /// </summary>
    /// <param name="timeLength"></param>
    public void OnAudioReady(float timeLength)
    {
        // Must be called after LoadSongXml, because speed needs musicWidth. For 40 measures of 600
        // over 120 s, speed is 200 units per second.
        songLengthInSeconds = timeLength;
        speed = musicWidth / songLengthInSeconds;

        string nn = PlayerPrefs.GetString("NoteNameToggle");
        if (string.IsNullOrEmpty(nn))
        {
            isShowNoteName = false;
        }
        else
        {
            // The stored value is written by SetIsShowNoteName as a bool string. bool.Parse throws
            // on any other text.
            isShowNoteName = bool.Parse(nn);
        }

        SetNoteNameShow();
    }
    /// <summary>
    /// 外部调用，会根据演奏时间移动谱子bg
    /// </summary>
    /// <param name="refPlaybackTime"></param>
    public void MoveScore(float refPlaybackTime, bool isStartTime)
    {
        // A seek or start rebuilds everything: it places the containers absolutely, clears all
        // rolls and arcs, resets both borders from the empty list, creates forward from the new
        // position and resets the loss background.
        if (isStartTime)
        {
            playedTime = refPlaybackTime;
            audioTime = refPlaybackTime;
            SetBgsPos(-refPlaybackTime * speed);
            UpdatePosXData();
            ClearNotes();
            SetLeftBorderToRollPosX();
            SetRightBorderToRollPosX();
            UpdateView(true);
            SetPracticeBGImageByLossScore(false);
        }
        else
        {
            // Normal frame: advance local time by frame time × playback-speed factor. If it drifts
            // more than threshold from the audio time, jump to the audio time, otherwise move by
            // the same increment for smooth scrolling.
            playedTime += Time.deltaTime * practiceM.vriableSpeed;
            if (Mathf.Abs(playedTime - refPlaybackTime) > threshold)
            {
                playedTime = refPlaybackTime;
                SetBgsPos(-refPlaybackTime * speed);
            }
            else
            {
                SetBgsPos(measures_bgsRTF.anchoredPosition3D.x - Time.deltaTime * practiceM.vriableSpeed * speed);
            }
            UpdatePosXData();
            // Forward creation is used unless the audio time went backward since the last frame,
            // for example after a rewind.
            UpdateView(audioTime <= refPlaybackTime);
            audioTime = refPlaybackTime;
        }


    }

    //移动谱子:谱子背景所有东西移动位置speed距离
    private void SetBgsPos(float posX)
    {
        // The same offset goes to all three containers, so backgrounds, chord shading and rolls
        // stay aligned.
        Vector2 temp = new Vector2(posX, 0);
        measures_bgsRTF.anchoredPosition = temp;
        brokenChordBgRTF.anchoredPosition = temp;
        measures_rollsRTF.anchoredPosition = temp;
    }

    private void UpdateView(bool isForward)
    {
        // Outside the practice range (with half a measure of lead before the start), every roll
        // and arc is dropped.
        if(timeLineToRollPosX < startPosX - measureWidth/2||timeLineToRollPosX > endPosX)
        {
            ClearNotes();
        }
         
        // Integer division of the negated container x by the measure width. At x = -1300 with
        // width 600, -1300 / 600 truncates to -2, giving index 2.
        measure_index = (int)measures_rollsRTF.anchoredPosition3D.x / (int)measureWidth * -1;
        // The capo is shown only while the first measure is at the timeline and the song declares
        // a capo.
        if (measure_index < 1 && musicData.capo != 0)
        {
            capo.gameObject.SetActive(true);
        }
        else
        {
            capo.gameObject.SetActive(false);
        }

        for (int i = 0; i < measure_bgsArray.Length; i++)
        {
            // Backgrounds take consecutive slots starting one measure before the current one,
            // which matches the layout made in InitMeasures.
            measure_bgsArray[i].SetLocalPosition(measure_index + i - 1);
        }

        //根据时间轴获取前后的小节，该显示的就显示，该隐藏的就隐藏
        if (isForward)
        {
            DetectNextNote();
        }
        else
        {
           DetecLastNote();
        }
        UpdateNoteBallPosAndShowHarmony();
    }

    /// <summary>
    /// Creates rolls from the note after the last live roll, left to right, until the last roll
    /// passes the right edge of the view or the section end is reached.
    /// </summary>
    void DetectNextNote()
    {
     
        int nextNoteIndex;
        if (rollList.Count > 0)
        {
            nextNoteIndex = rollList[rollList.Count - 1].note.noteId + 1;
        }
        else
        {
            nextNoteIndex = 0;
        }
        if (nextNoteIndex < musicData.GetNoteCount())
        {
            //先获取第一个音符
            Note_Node nextNote = musicData.GetNote(nextNoteIndex);
            // The note's roll-space x. For measure 2, xOffset 1.5, measureWidth 600, beatWidth 150
            // and timeline 300, it is 1200 + 225 + 300 = 1725.
            float nextNotePosX = nextNote.measureId * measureWidth + nextNote.xOffset * beatWidth + timeLinePosX;
            float nextNoteWidth = beatWidth * nextNote.GetNoteWidth();

            // 创建条件必须是小节标志位>0 或者 rollList.Count>0
            while (rollList.Count <= 0 || rollList[rollList.Count - 1].rollImageRTF.anchoredPosition.x < leftScreenToRollPosX + rectRTF.rect.width)
            {
                //1、前面的条件要清空所有音符
                //2、左边（close）的快创建，右边（far）的太远不创建
                if (nextNotePosX > endPosX)
                {
                    break;
                }
                // A next note left of the view means the list is stale, for example after a jump
                // forward, so everything is cleared and creation restarts from here.
                if (nextNotePosX < leftScreenToRollPosX)
                {
                    ClearNotes();
                }
                else if (nextNotePosX >= startPosX)
                {
                    Roll preRoll = null;
                    if (rollList.Count > 0)
                    {
                        preRoll = rollList[rollList.Count - 1];
                    }
                    // Records the right edge of the newest roll created on this pass.
                    rightBorderToRollPosX = nextNotePosX + nextNoteWidth;
                    Roll nextRoll = CreateRoll(nextNote, nextNoteWidth, nextNotePosX);
                    if (preRoll != null)
                    {
                        // Draws the arc from the previous roll to this one. Its end dot is left
                        // for the next arc's first dot.
                        CreatLocusBall(preRoll.rollImageRTF.anchoredPosition.x, nextRoll.rollImageRTF.anchoredPosition.x, false);
                    }
                    if (nextRoll.note.noteId == musicData.GetNoteCount() - 1)
                    {
                        // The song's final note gets an extra closing arc across its own width.
                        // Its last dot is drawn because isLast is true.
                        CreatLocusBall(nextRoll.rollImageRTF.anchoredPosition.x, nextRoll.rollImageRTF.anchoredPosition.x + nextRoll.rollImageRTF.rect.width, true);
                    }
                }
                nextNoteIndex = nextNote.noteId + 1;
                if (nextNoteIndex >= musicData.GetNoteCount())
                {
                    break;
                }
                nextNote = musicData.GetNote(nextNoteIndex);
                nextNotePosX = nextNote.measureId * measureWidth + nextNote.xOffset * beatWidth + timeLinePosX;
                nextNoteWidth = beatWidth * nextNote.GetNoteWidth();


                // When the following note lies past the section end, an arc is still drawn toward
                // its position so the path leaves the last roll. The loop then breaks on the next
                // pass.
                if (nextNotePosX > endPosX&& rollList.Count >0)
                {
                    CreatLocusBall(rollList[rollList.Count - 1].rollImageRTF.anchoredPosition.x, nextNotePosX, false);
                }
            }
        }

        SetLeftBorderToRollPosX();
    }

    /// <summary>
    /// Mirrors DetectNextNote while playback runs backward. It walks down from the note before the
    /// first live roll (or from the song's last note) and prepends rolls while they still reach
    /// into the view.
    /// </summary>
    void DetecLastNote()
    {
        int nextNoteIndex;
        if (rollList.Count > 0)
        {
            nextNoteIndex = rollList[0].note.noteId - 1;
        }
        else
        {
            nextNoteIndex = musicData.GetNoteCount() - 1;
        }
        if (nextNoteIndex >= 0)
        {
            //先获取第一个音符
            Note_Node nextNote = musicData.GetNote(nextNoteIndex);
            float nextNotePosX = nextNote.measureId * measureWidth + nextNote.xOffset * beatWidth + timeLinePosX;
            float nextNoteWidth = beatWidth * nextNote.GetNoteWidth();

            // 创建条件必须是小节标志位>0 或者 rollList.Count>0
            while (rollList.Count <= 0 || nextNotePosX > leftScreenToRollPosX - nextNoteWidth)
            {
                //1、前面的条件就是不15sec的显示完就不要再显示音符了，越往前越好
                //2、后面的条件就是往前走，创建左边（far）的，右边（close）的不要创建，不然会重复创建
                if (nextNotePosX < startPosX)
                {
                    break;
                }
                // A note beyond the right edge of the area already covered means the list is
                // stale, so it is cleared and rebuilt from here.
                if (nextNotePosX > leftBorderToRollPosX + rectRTF.rect.width)
                {
                    ClearNotes();
                }
                else if (nextNotePosX <= endPosX)
                {
                    Roll nextRoll = CreateRoll(nextNote, nextNoteWidth, nextNotePosX);
                    if (nextNote.noteId == 0)
                    {
                        // For the first note the left border snaps to 0. Otherwise it moves to one
                        // note width before the new roll.
                        leftBorderToRollPosX = 0;
                    }
                    else
                    {
                        leftBorderToRollPosX = nextNotePosX - nextNoteWidth;
                    }
                    if (rollList.Count > 1)
                    {
                        // AddOne put the new roll at index 0, so index 1 is the roll that was
                        // first before. The arc joins them.
                        CreatLocusBall(nextRoll.rollImageRTF.anchoredPosition.x, rollList[1].rollImageRTF.anchoredPosition.x, false);
                    }
                    if (nextRoll.note.noteId == 0)
                    {
                        // Before note 0 the arc starts at the origin marker, matching the ball's
                        // approach from the song start.
                        CreatLocusBall(locusOriginRTF.anchoredPosition.x, nextRoll.rollImageRTF.anchoredPosition.x, false);
                    }
                }
                nextNoteIndex--;
                if (nextNoteIndex < 0)
                {
                    break;
                }
                nextNote = musicData.GetNote(nextNoteIndex);
                nextNotePosX = nextNote.measureId * measureWidth + nextNote.xOffset * beatWidth + timeLinePosX;
                nextNoteWidth = beatWidth * nextNote.GetNoteWidth();

                // Mirrors the forward case: an earlier note outside the section still gets an arc
                // into the first roll before the loop stops.
                if (nextNotePosX < startPosX&& rollList.Count > 0)
                {
                    CreatLocusBall(nextNotePosX, rollList[0].rollImageRTF.anchoredPosition.x, false);
                }
            }
        }

        SetRightBorderToRollPosX();
    }

    public Roll CreateRoll(Note_Node note, float noteWidth, float notePosX)
    {
        // Reuses a pooled roll when there is one and instantiates from the prefab only otherwise.
        GameObject go = GameObjectPool.Instance.GetFromPool("roll");
        if (go == null)
        {
            go = CracteObject(measures_rollsRTF, "roll");
        }

        Roll roll = go.GetComponent<Roll>();
        roll.Init(note, noteWidth, notePosX, musicData.minNoteType);

        // Only rolls with a non-negative id go into the sorted list and get chord or mode shading.
        if (note.noteId >= 0)
        {
            AddOne(roll);
            ShowRollBg(note,notePosX,noteWidth);
        }
        return roll;
    }

    void ShowRollBg(Note_Node note, float notePosX, float noteWidth)
    {

        //创建背景颜色扇形
        //只有音符和和弦才有相应的扇形背景
        if (note.isBrokenChord)
        {
            // Notes of one broken chord share one background per harmonyId, so later notes of the
            // chord extend the existing one instead of adding another.
            BrokenChord bc = ArrayHelper.SelectOne(brokenChordList.ToArray(), (p) => {
                return p.harmonyId == note.harmonyId;
            });
            if (bc != null)
            {
                bc.SetBrokenChord(notePosX, noteWidth, musicData.harmonyList[note.harmonyId], note.harmonyId,practiceM.ModelType == ModelType.Performance);
            }
            else
            {
                GameObject go = CracteObject(brokenChordBgRTF, "BrokenChord");
                bc = go.GetComponent<BrokenChord>();
                bc.SetBrokenChord(notePosX, noteWidth, musicData.harmonyList[note.harmonyId], note.harmonyId, practiceM.ModelType == ModelType.Performance);
                brokenChordList.Add(bc);
            }

        }
        else if (!string.IsNullOrEmpty(note.modeName))
        {
            // Mode shading is shared by measure and mode name. These backgrounds are kept in
            // brokenChordList and destroyed only by Clear.
            BrokenChord bc = ArrayHelper.SelectOne(brokenChordList.ToArray(), (p) => {

                return (p.measureId == note.measureId) && p.modeName.Equals(note.modeName);
            });
            if (bc != null)
            {
                bc.SetMode(notePosX, noteWidth, note.measureId, note.modeName, practiceM.ModelType == ModelType.Performance);
            }
            else
            {
                GameObject go = CracteObject(brokenChordBgRTF, "BrokenChord");
                bc = go.GetComponent<BrokenChord>();
                bc.SetMode(notePosX, noteWidth, note.measureId, note.modeName, practiceM.ModelType == ModelType.Performance);
                brokenChordList.Add(bc);
            }
        }

    }

    void CreatLocusBall(float startX, float endX, bool isLast)
    {
        float width = endX - startX;
        //根据长度是调节点密度
        int touchPointIncrement = Mathf.RoundToInt(width / quarterNoteWidth * 4);

        // Dot count grows with the gap: (8 + 1) × 2 = 18 segments of 300 / 18 ≈ 16.7 units. value
        // makes i run from sin(0) up to sin(π/2) at the middle dot.
        float rateBaseonWidth = (touchPointIncrement + 1) * 2;
        float singleSpaceWidth = width / rateBaseonWidth;

        float value = 1 / rateBaseonWidth;

        if (isLast == true)
        {
            // Adds one dot after value was fixed, so the final dot lands exactly on endX at sin(π)
            // = 0. Without it the end is left to the next arc.
            rateBaseonWidth += 1;
        }

        float x;
        float y;

        for (float i = 0; i < rateBaseonWidth; i++)
        {
            x = startX + i * singleSpaceWidth;
            // The peak height is scaled by min(gap, multiple)/multiple. With 8 sixteenths the
            // middle dot reaches 377.5, and with 4 it reaches 295 + 82.5 × 0.5 = 336.25.
            y = locusBallMinY + (locusBallMaxY - locusBallMinY) * (touchPointIncrement > multiple ? multiple : touchPointIncrement) / multiple * Mathf.Sin(Mathf.PI * i * value);

            GameObject go = GameObjectPool.Instance.GetFromPool("LocusBall");
            if (go == null)
            {
                go = CracteObject(measures_rollsRTF, "LocusBall");
            }
            go.transform.SetParent(measures_rollsRTF);
            LocusBall lb = go.GetComponent<LocusBall>();
            lb.rectRTF.anchoredPosition3D = new Vector3(x, y, 0);
            // Endpoints are drawn at full size and opacity to mark notes. Intermediate dots are
            // half-size and half-transparent.
            if (i == 0 || (isLast && i == rateBaseonWidth - 1))
            {
                lb.image.color = Color.white;
                lb.rectRTF.localScale = Vector3.one;
            }
            else
            {
                lb.image.color = new Color(1, 1, 1, 0.5f);
                lb.rectRTF.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }

            lb.Init();
            locusBallList.Add(lb);

        }

    }

    /// <summary>
    /// Loads each prefab from the practice UI resources once and caches it by name. Each instance
    /// is named exactly after its prefab.
    /// </summary>
    public GameObject CracteObject(Transform parectTf, string prefabName)
    {
        GameObject obj = null;
        if (_name2Prefab.ContainsKey(prefabName))
        {
            obj = _name2Prefab[prefabName];
        }
        else
        {
            _name2Prefab.Add(prefabName, MiraResLoader.LoadOneObject_Base("Prefabs/UI/Practice/" + prefabName) as GameObject);
        }
        GameObject go = Instantiate(_name2Prefab[prefabName], Vector3.zero, Quaternion.identity, parectTf);
        go.name = prefabName;

        return go;
    }

    /*-------------------------------------工具方法------------------------------------------*/


    //设置节点在原点
    private void SetOriginRect(RectTransform rect, float posX)
    {
        rect.localScale = Vector3.one;
        rect.anchoredPosition3D = new Vector3(posX, 0, 0);
    }
    public void Clear()
    {
        // Restores the base width so that the multiplying scale in LoadSongXml starts from 150
        // again.
        quarterNoteWidth = 150;
        ResetRollsCount();
        ClearNotes();
        if (measure_bgsArray != null)
        {
            for (int i = 0; i < measure_bgsArray.Length; i++)
            {
                Destroy(measure_bgsArray[i].gameObject);
            }
            measure_bgsArray = null;
        }

        // Chord backgrounds are not pooled, so they are destroyed here and the list is emptied.
        while (brokenChordList.Count > 0)
        {
            Destroy(brokenChordList[0].gameObject);
            brokenChordList.RemoveAt(0);
        }

        SetBgsPos(0);
    }

    private void ClearNotes()
    {
        // These loops end only if each Destroy call removes its element from the list, as
        // RemoveOne does. Otherwise index 0 would never change.
        while (rollList.Count > 0)
        { 
            rollList[0].Destroy();
        }

        while (locusBallList.Count > 0)
        {
            locusBallList[0].Destroy();
        }
    }

    public void ClearNoteResult()
    {
        for (int i = 0; i < rollList.Count; i++)
        {
            rollList[i].DisableResult();
        }
    }

    public void RemoveOne(Roll roll)
    {
        rollList.Remove(roll);
    }

    /// <summary>
    /// Keeps rollList ascending by noteId. Lower ids are prepended, higher ones appended, and
    /// others go before the first larger id: adding 6 to [3, 5, 7] inserts it at index 2.
    /// </summary>
    public void AddOne(Roll roll)
    {
        if (rollList.Count == 0)
        {
            rollList.Add(roll);
        }
        else
        {
            if (roll.note.noteId < rollList[0].note.noteId)
            {
                rollList.Insert(0, roll);
            }
            else if (roll.note.noteId > rollList[rollList.Count - 1].note.noteId)
            {
                rollList.Add(roll);
            }
            else
            {
                int i = rollList.FindIndex(p => p.note.noteId > roll.note.noteId);
                rollList.Insert(i, roll);
            }
        }

    }

    public void RemoveOne(LocusBall locusBall)
    {
        locusBallList.Remove(locusBall);
    }

    /// <summary>
    /// Linear search over the live rolls only. A note that has not been created yet is not found.
    /// </summary>
    public Roll GetRollByShowId(int showId)
    {
        return ArrayHelper.SelectOne(rollList.ToArray(), (p) => { return p.note.noteId == showId; });
    }

    public GameObject GetNoteBall()
    {
        Debug.Log(GetComponentInChildren<NoteBall>().gameObject.name);
        return GetComponentInChildren<NoteBall>().gameObject;
    }

    public GameObject GetTimeLine()
    {
        Debug.Log(GetComponentInChildren<TimeLine>().gameObject.name);
        return GetComponentInChildren<TimeLine>().gameObject ;
    }

    /// <summary>
    /// The target is the first real roll right of the timeline. The ball's height comes from how
    /// far the timeline is across the gap between that roll's note and the previous note.
    /// </summary>
    void UpdateNoteBallPosAndShowHarmony()
    {
        // 移动时间轴上的小球和显示和弦
        //应该演奏的音符滚过时间轴时的距离就是小球的Y偏移值，每个音符的长度和时间轴 算一个sin，给小球设位置
        int i = rollList.FindIndex(p => p.rollImageRTF.anchoredPosition3D.x > timeLineToRollPosX && p.note.noteId >= 0);
        Roll r = null;
        float noteWidth = 0;
        float noteMultiple = 0;
        float lineX = 0;
        if (i >= 0)
        {
            r = rollList[i];
            lineX = r.rollImageRTF.anchoredPosition.x - timeLineToRollPosX;
            int id = r.note.noteId;
            // For note 0 the gap is measured from the song origin, which is the note's x without
            // the timeline offset.
            if (id == 0)//当id是0是，timeLine小于起始位置
            {
                Note_Node prev = musicData.GetNote(id);
                noteWidth = prev.measureId * measureWidth + prev.xOffset * beatWidth;
            }
            else if (id > 0)//大于0，用当前减前一位
            {
                Note_Node prev = musicData.GetNote(r.note.noteId - 1);
                Note_Node current = musicData.GetNote(r.note.noteId);
                noteWidth = (current.measureId - prev.measureId) * measureWidth + (current.xOffset - prev.xOffset) * beatWidth;
            }
            // Truncated here, while CreatLocusBall rounds. The cap at multiple matches the arc
            // scaling.
            noteMultiple = (int)(noteWidth / quarterNoteWidth * 4);
            noteMultiple = noteMultiple < multiple ? noteMultiple : multiple;
        }
        else if (rollList.Count > 0)
        {
            //当time的位置到了最后一个roll的right但是还没到结尾，如果当前是最后一个，则读当前的width，如果不是，读后一个与当前的差
            if (rollList[rollList.Count - 1].note.noteId >= musicData.GetNoteCount() - 1)
            {
                noteWidth = rollList[rollList.Count - 1].rollImageRTF.rect.width;
                lineX = rollList[rollList.Count - 1].rollImageRTF.anchoredPosition.x + rollList[rollList.Count - 1].rollImageRTF.rect.width - timeLineToRollPosX;
            }
            else
            {
                Note_Node next = musicData.GetNote(rollList[rollList.Count - 1].note.noteId + 1);
                noteWidth = next.measureId * measureWidth + next.xOffset * beatWidth + timeLinePosX - rollList[rollList.Count - 1].rollImageRTF.anchoredPosition.x;
                lineX = next.measureId * measureWidth + next.xOffset * beatWidth + timeLinePosX - timeLineToRollPosX;
            }
            noteMultiple = (int)(noteWidth / quarterNoteWidth * 4);
            noteMultiple = noteMultiple < multiple ? noteMultiple : multiple;
        }
        else//当没有音符的时候
        {
            noteMultiple = 0;
            lineX = -1;
        }

        // sin（当timeLine距离当前音符起始的位置得出的时间/这个音符要走的时间）
        float yValue = Mathf.Sin(Mathf.PI * lineX / noteWidth);
        float sinValue = locusBallMinY + (locusBallMaxY - locusBallMinY) * noteMultiple / multiple * yValue;
        // Outside the current gap the ball rests at the bottom of the range.
        if (lineX > noteWidth || lineX < 0)
        {
            sinValue = locusBallMinY;
        }
        if (rollList.Count > 0)
        {
            // The third argument is true only when the final note's roll is live and the timeline
            // has passed the end of its arc.
            noteBall.SetPos(new Vector3(0, sinValue, 0), yValue, (rollList[rollList.Count - 1].note.noteId) == musicData.GetNoteCount() - 1 && lineX < 0);
        }
        else
        {
            // With no rolls the ball is parked at the minimum height.
            noteBall.SetPos(new Vector3(0, locusBallMinY, 0), 0, false);
        }

        // Chords appear only in Practice mode, where the chord charts are shown, while playing, when
        // the song has harmonies and a target roll exists.
        if (musicData.harmonyList.Count <= 0 || practiceM.ModelType == ModelType.Performance || r == null || !practiceM.IsPlaying()) { return; }

        //显示和弦的时候，上限是2个
        int harmonyCount = 0;
        // Scans from the target roll onward, up to three quarters of the view width, and shows at
        // most two chords.
        for (int j = i /*从音符要清空变色的第一个开始*/; j < rollList.Count; j++)
        {
            //轴线起始位置半个节拍显示和弦
            //超过范围进入新的一首曲子，和弦不显示
            if (rollList[j].rollImageRTF.anchoredPosition.x > leftScreenToRollPosX + rectRTF.rect.width * 3 / 4)
            {
                break;
            }
            // Only rolls more than 18 units beyond timeLinePosX are considered.
            if (rollList[j].rollImageRTF.anchoredPosition.x > timeLinePosX + 18)
                if (rollList[j].note.harmonyId >= 0)//当和弦存在的时候显示和弦   下一个音符的低音是当前音符的低音数据
                {
                    // For a broken chord only its first note shows the chord. Plain chord notes
                    // each ask. A shown chord counts only when ShowChord returns true.
                    if (!rollList[j].note.isBrokenChord || (rollList[j].note.isBrokenChord && rollList[j].note.noteId ==  musicData.harmonyList[rollList[j].note.harmonyId].firstNoteId))
                    {
                        if (practiceM.chordC.ShowChord(musicData.harmonyList[rollList[j].note.harmonyId], rollList[j].note.noteId))
                        {
                            harmonyCount++;
                        }
                    }
                }

            if (harmonyCount >= 2)
            {
                break;
            }
        }

    }

    public void AddNoteScore(NoteScore noteScore)
    {
        //更新标记：eg 重复练习，则更改相应位置的标记统计，而非所有练习都计算进去
        if (notesScoreDic.ContainsKey(noteScore.noteId))
        {
            // When a note is rescored, its old loss is removed first. GetLossScore then adds the
            // new one, so each note counts once.
            lossScore -= GetMissScoreByHitType(notesScoreDic[noteScore.noteId].hitType);
            notesScoreDic[noteScore.noteId] = noteScore;
        }
        else
        {
            notesScoreDic.Add(noteScore.noteId, noteScore);
        }

        //判定是否游戏结束
        if (GetLossScore(noteScore) > 0.4f && practiceM.ModelType == ModelType.Practice)
        {
            practiceM.GameOver();
            lossScore = 0;
        }

        if (practiceM.ModelType == ModelType.Practice)
        {
            SetPracticeBGImageByLossScore(true);
        }
    }
    // 外部输入note-ID
    public NoteScore GetNoteScore(int noteShowId)
    {
        // Unscored ids get a default NoteScore, never null.
        if (notesScoreDic.ContainsKey(noteShowId))
        {
            return notesScoreDic[noteShowId];
        }
        else
        {
            return new NoteScore();
        }
    }

    float GetLossScore(NoteScore noteScore)
    {
        // The denominator is the larger of the scored count and minCheckNoteCount.
        int num = notesScoreDic.Count > minCheckNoteCount ? notesScoreDic.Count : minCheckNoteCount;
        lossScore += GetMissScoreByHitType(noteScore.hitType);
        float lossValue = lossScore / num;

        return lossValue;
    }

    /// <summary>
    /// Loss per hit type: Perfect 0, Good about 0.05, Ok about 0.2, and anything else 1.
    /// </summary>
    float GetMissScoreByHitType(HitType type)
    {
        float lossS = 0;
        switch (type)
        {
            case HitType.Perfect:
                lossS = 1 - perfectFactor;
                break;
            case HitType.Good:
                lossS = 1 - goodFactor;
                break;
            case HitType.Ok:
                lossS = 1 - okFactor;
                break;
            default:
                lossS = 1;
                break;
        }

        return lossS;
    }

    public void SetPracticeBGImageByLossScore(bool isFromRoll)
    {
        // A reset, as on seek, shows the first sprite and zeroes the loss sums.
        if (!isFromRoll)
        {
            SetColorOnLossScore(bgSprites[0]);
            lossScore = 0;
            lastFrameScore = 0;
        }
        else
        {
            // Updates only in Practice mode and only when the loss changed. The ratio picks one of
            // the four sprites in bands of 0.1, so bgSprites needs at least four entries. For
            // example, a loss of 3 over 15 gives 0.2, which is index 2.
            if (lossScore != lastFrameScore && practiceM.ModelType == ModelType.Practice)
            {
                float lossVal = 0.0f;
                int num = notesScoreDic.Count > minCheckNoteCount ? notesScoreDic.Count : minCheckNoteCount;

                lossVal = lossScore / num;
                int index = 0;
                if (lossVal < 0.1f)
                {
                    index = 0;
                }
                else if (lossVal < 0.2f)
                {
                    index = 1;
                }
                else if (lossVal < 0.3f)
                {
                    index = 2;
                }
                else
                {
                    index = 3;
                }
                
                SetColorOnLossScore(bgSprites[index]);

                lastFrameScore = lossScore;
            }
        }

    }

    void SetColorOnLossScore(Sprite sprite)
    {
        bgMaskImage.sprite = sprite;
    }

    public bool IsSend()
    {
        return notesScoreDic.Count != 0;
    }

    public float GetPitch()
    {

        // Hits divided by the song's total note count, not the scored count. With 20 of 50 notes
        // hit, pitch is 0.4 however many were scored.
        pitch = 0;
        if (notesScoreDic.Count != 0)
        {
            float i = 0;
            foreach (int tmp in notesScoreDic.Keys)
            {
                if (notesScoreDic[tmp].isHit)
                {
                    i++;
                }
            }
            pitch = (float)i / (float)musicData.noteTotalCount;
        }

        return pitch;
    }

    public float GetRhythm()
    {
        int RhythmIdealNum = 0;
        rhythm = 0;
        if (notesScoreDic.Count != 0)
        {
            float i = 0;
            foreach (int tmp in notesScoreDic.Keys)
            {
                // Negative rhythm values are left out of both the sum and the count.
                if (notesScoreDic[tmp].rhythm >= 0)
                {
                    i += notesScoreDic[tmp].rhythm;
                    RhythmIdealNum++;
                }
            }
            if (RhythmIdealNum != 0)
            {
                rhythm = (float)i / (float)RhythmIdealNum;
            }
        }
        return rhythm;
    }

    public float GetProgress()
    {
        // Depends on songLengthInSeconds, which is set in OnAudioReady.
        return (float)audioTime / songLengthInSeconds;
    }

    /// <summary>
    /// Sums the hit-type credits over the song's total note count. Five Perfect and five Good in a
    /// 10-note song give (5 + 4.75)/10 = 0.975.
    /// </summary>
    public float GetScore()
    {
        float score = 0;
        if (notesScoreDic.Count != 0)
        {
            foreach (int tmp in notesScoreDic.Keys)
            {
                if (notesScoreDic[tmp].hitType == HitType.Perfect)
                {
                    score += perfectFactor;
                }
                else if (notesScoreDic[tmp].hitType == HitType.Good)
                {
                    score += goodFactor;
                }
                else if (notesScoreDic[tmp].hitType == HitType.Ok)
                {
                    score += okFactor;
                }
            }
            score = score / musicData.noteTotalCount;
        }
        return score;
    }

    /// <summary>
    /// Clears only the per-note scores. Loss sums are reset separately through
    /// SetPracticeBGImageByLossScore(false).
    /// </summary>
    public void ResetRollsCount()
    {
        notesScoreDic.Clear();
    }

    public void ShowPracticeScore()
    {
        // Converts the ratios to whole percentages by flooring, so 0.975 becomes 97.
        practiceModelScore.ShowPracticeScore(Mathf.FloorToInt(GetPitch() * 100), Mathf.FloorToInt(GetRhythm() * 100), Mathf.FloorToInt(GetScore() * 100));
    }

    public void DisablePracticeScore()
    {
        practiceModelScore.DisablePracticeScore();
    }

    public void InitPracticeScoreRtf(bool isPerformance)
    {
        // Passes the roll-space x where the song ends, minus 6.
        practiceModelScore.InitRtf(isPerformance, musicWidth + timeLinePosX - 6);
    }

    //练习/演奏-保险柜-音名标注--————————》点击
    public void SetIsShowNoteName()
    {
        // Records the click, flips the flag, logs the new state to the server and saves it as the
        // "True"/"False" string that OnAudioReady parses.
        UmengSender.Send_Click("通用-学习/练习/演奏-音名标注");
        isShowNoteName = !isShowNoteName;
        Http_PracticeLogEvent.LogEventToServer(practiceM.practice.mp3Id, "notation-" + (isShowNoteName ? "on" : "off"));
        PlayerPrefs.SetString("NoteNameToggle", isShowNoteName.ToString());
        SetNoteNameShow();
    }
    //显示音名标注
    void SetNoteNameShow()
    {
        practiceM.playToggle.SetNoteNameBtnShow(isShowNoteName);
    }

    public void CalculatePrecisionWidth(float vriableSpeed)
    {
        // Converts the time tolerance to roll-space width. With speed 200, precision 0.2 and
        // factor 1, it is 40 units on each side of the timeline.
        precisionWidth = speed * precision * vriableSpeed;
    }

    /// <summary>
    /// Must run after SetBgsPos and before UpdateView. With the timeline at 300 and the containers
    /// at -1000, the timeline is at 1300 in roll space and the view's left edge is at 1000.
    /// </summary>
    private void UpdatePosXData()
    {
        //时间轴的位置是1－measure－2－measure。。。。－最后一个measure，x坐标是从右向左增加的，可以为负
        timeLineToRollPosX =
            timeLineRTF.anchoredPosition.x - measures_rollsRTF.anchoredPosition.x;
        // The detection window starts ahead of the timeline (larger x) and ends behind it.
        startDetectPosX = timeLineToRollPosX + precisionWidth;
        endDetectPosX = timeLineToRollPosX - precisionWidth;
        // 初始是0
        leftScreenToRollPosX = -measures_rollsRTF.anchoredPosition.x;
    }
    /// <summary>
    /// Scans from the leftmost roll while rolls start left of the view. The border is taken from
    /// the last such roll: its x minus its width. If no roll starts left of the view, the border is
    /// unchanged.
    /// </summary>
    private void SetLeftBorderToRollPosX()
    {
        if(rollList.Count <= 0)
        {
            leftBorderToRollPosX = leftScreenToRollPosX;
            
        }
        else
        {
            // 滚当前屏最左侧滚子的rect.right
            for (int i = 0; i < rollList.Count; i++)
            {
                if(rollList[i].rollImageRTF.anchoredPosition.x < leftScreenToRollPosX)
                {
                    leftBorderToRollPosX = rollList[i].rollImageRTF.anchoredPosition.x - rollList[i].rollImageRTF.rect.width;
                }
                else
                {
                    break;
                }
            }
        }
        
    }

    /// <summary>
    /// Scans from the rightmost roll while rolls start beyond the view's right edge. The border
    /// ends as the x plus width of the leftmost such roll, and is unchanged if none do.
    /// </summary>
    private void SetRightBorderToRollPosX()
    {
        if (rollList.Count <= 0)
        {
            rightBorderToRollPosX = leftScreenToRollPosX + rectRTF.rect.width;
        }
        else
        {
            // 滚最右边-1的right
            for (int i = rollList.Count - 1; i >= 0; i--)
            {
                if(rollList[i].rollImageRTF.anchoredPosition.x > leftScreenToRollPosX + rectRTF.rect.width)
                {
                    rightBorderToRollPosX = rollList[i].rollImageRTF.anchoredPosition.x + rollList[i].rollImageRTF.sizeDelta.x;
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Converts a start time to roll-space x. It needs speed from OnAudioReady, otherwise it only
    /// gives timeLinePosX.
    /// </summary>
    public void SetStartPosX(float startTime)
    {
        startPosX = startTime * speed + timeLinePosX;
    }

    public void SetEndPosX(float endTime)
    {
        endPosX = endTime * speed + timeLinePosX;
    }

}
