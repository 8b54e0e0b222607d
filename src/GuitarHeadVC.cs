/*
 * Turns a stream of detected pitches (MIDI numbers plus a salience value) into a decision about
 * which child Note is being played. getCurrentPitch snaps a pitch to the nearest Note.
 * JudgeMatchStatus waits for a few steady frames before locking on. The two MatchNotes overloads
 * then follow the locked note, scoring good frames through Note.EvalMatch and allowing a limited
 * number of bad frames before the lock is released. inLoop, lastNote, lastmidiPitch and the
 * counters carry over between calls, so MatchNotes is meant to be called once per detected frame,
 * in order.
 */
using UnityEngine;

public class GuitarHeadVC : MonoBehaviour
{
    /// <summary>
    /// Every Note component under this object, gathered once in Start; array order decides which
    /// notes count as the first and the last.
    /// </summary>
    private Note[] notes;
    private int notesCount;
    private Note lastNote = null;
    /// <summary>
    /// Shared by all instances; Start sets it to 30 for the guitar and to 20 otherwise.
    /// </summary>
    public static float maxNum = 30;
    private int lastIndex;

    // 误差允许范围
    private float accuracy = 0.15f;

    /// <summary>
    /// Consecutive steady frames seen by JudgeMatchStatus; reaching minCounterSteps locks onto a
    /// note.
    /// </summary>
    private int matchCounter = 0;
    /// <summary>
    /// Largest frame-to-frame pitch change, in MIDI units, accepted while locked; bigger steps
    /// count as outliers.
    /// </summary>
    private float deltaMidi = 0.3f;

    private int minCounterSteps = 3;

    private void Start()
    {
        notes = GetComponentsInChildren<Note>();
        notesCount = notes.Length;
        if (GlobalData.CurrInstrument == Instrument.Guitar)
        {
            maxNum = 30;
        }
        else
        {
            maxNum = 20;
        }
    }

    /// <summary>
    /// Finds the child Note whose midiPitch is closest to the input, keeping the earlier one on
    /// ties, stores the input on it as getPitch and returns it. Notes at either end of the array
    /// are returned at any distance, the others only within 2.5. Example with notes 40, 45, 50, 55:
    /// 47.5 ties 45 and 50 and keeps 45, and 2.5 is not under 2.5, so the result is null. A pitch
    /// of 0 returns null at once.
    /// </summary>
    public Note getCurrentPitch(float midiPitch)
    {
        if (midiPitch == 0)
            return null;
        Note note = null;

        float temp = 0, delta;
        foreach (Note item in notes)
        {
            delta = Mathf.Abs(item.midiPitch - midiPitch);
            if (delta < temp || note == null)
            {
                note = item;
                temp = delta;
            }
        }

        if (note == notes[0] || note == notes[notesCount - 1])
        {
            note.getPitch = midiPitch;
            return note;
        }
        if (Mathf.Abs(note.midiPitch - midiPitch) < 2.5f)
        {
            note.getPitch = midiPitch;
            return note;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Frames accepted for the locked note; passed to EvalMatch and cleared when the lock is
    /// released.
    /// </summary>
    int loopNum;
    bool inLoop;
    /// <summary>
    /// Outliers and mismatches since the lock began; good frames leave it unchanged, and reaching
    /// maxOutLoopNum ends the lock.
    /// </summary>
    int outLoopNum;
    int maxOutLoopNum = 6;
    /// <summary>
    /// Last accepted pitch; it is the reference for the jump correction, the outlier test and the
    /// steadiness test.
    /// </summary>
    float lastmidiPitch;
    /// <summary>
    /// Counts one rejected frame: returns lastNote while under the limit, otherwise clears the lock
    /// and returns null.
    /// </summary>
    private Note outLoopDo(Note note)
    {
        Note nowNote = null;
        outLoopNum++;
        if (outLoopNum >= maxOutLoopNum)
        {
            loopNum = 0;
            inLoop = false;
            nowNote = null;
        }
        else
        {
            nowNote = lastNote;
        }
        return nowNote;
    }
    /// <summary>
    /// Tracking against an expected target note: a frame counts only if it snaps to the same note
    /// as lastNote and that note is the target. A null target returns null and changes no state.
    /// </summary>
    public Note MatchNotes(Note note, float midiPitch, float salience)
    {
        if (note == null)
        {
            return null;
        }
        Note nowNote = null;
        if (inLoop)
        {
            // When the pitch jumps more than 5 from the last accepted pitch, it is tested against
            // fixed offsets of 24, 19.02 and 12 in either direction, and a pitch within 0.3 of one
            // is shifted back by it. Example: last 52, detected 40.1; |52 - 12 - 40.1| = 0.1, so
            // the pitch becomes 52.1.
            if (Mathf.Abs(lastmidiPitch - midiPitch) > 5)
            {
                if (Mathf.Abs(lastmidiPitch - 24 - midiPitch) < 0.3f)
                {
                    midiPitch = midiPitch + 24;
                }
                if (Mathf.Abs(lastmidiPitch - 19.02f - midiPitch) < 0.3f)
                {
                    midiPitch = midiPitch + 19.02f;
                }
                if (Mathf.Abs(lastmidiPitch - 12 - midiPitch) < 0.3f)
                {
                    midiPitch = midiPitch + 12;
                }
                if (Mathf.Abs(lastmidiPitch + 12 - midiPitch) < 0.3f)
                {
                    midiPitch = midiPitch - 12;
                }
                if (Mathf.Abs(lastmidiPitch + 19.02f - midiPitch) < 0.3f)
                {
                    midiPitch = midiPitch - 19.02f;
                }
            }
            Note matchedNote = getCurrentPitch(midiPitch);
            if (matchedNote != null)
            {
                if (lastNote != null && lastNote.midiPitch == matchedNote.midiPitch)
                {
                    loopNum++;
                    if (note.midiPitch == matchedNote.midiPitch)
                    {
                        float deltaPitch = Mathf.Abs(midiPitch - lastmidiPitch);
                        // The step from the last accepted pitch is too big, so the frame is
                        // reported as lastNote at the previous pitch. lastmidiPitch is kept, so
                        // later frames are compared with the same reference.
                        if (deltaPitch > deltaMidi)
                        {
                            lastNote.getPitch = lastmidiPitch;
                            nowNote = lastNote;
                            MobileLogUtils.Log("out of bounds  match getPitch = " + midiPitch + "&& lastgetpitch = " + lastmidiPitch + "&& loopnum = " +
                             loopNum + "&&salience = " + salience + "&& deltapitch = " + deltaPitch
                             );
                            outLoopNum++;
                            if (outLoopNum >= maxOutLoopNum)
                            {
                                loopNum = 0;
                                inLoop = false;
                            }
                        }
                        else
                        {
                            // Only accepted frames score the target and move lastmidiPitch, so the
                            // reference can drift by at most 0.3 per frame.
                            note.EvalMatch(midiPitch, accuracy, loopNum);
                            MobileLogUtils.Log("midiPitch = " + midiPitch + ";; accuracy = " + accuracy);
                            lastNote = matchedNote;
                            nowNote = matchedNote;
                            lastmidiPitch = midiPitch;
                        }
                    }
                    else
                    {
                        lastNote = matchedNote;
                        MobileLogUtils.Log("error pitch match targetMidi=" + note.midiPitch + "&&match getPitch = " + matchedNote.getPitch + "&& loopnum = " +
                        loopNum
                        );
                        // The snapped note is not the target, so the target is cleared and scored
                        // with zeros, while lastNote follows the snapped note.
                        note.ResetNote();
                        note.EvalMatch(0, 0, 0);
                        lastNote.getPitch = lastmidiPitch;
                        nowNote = lastNote;
                        outLoopNum++;
                        if (outLoopNum >= maxOutLoopNum)
                        {
                            loopNum = 0;
                            inLoop = false;
                        }
                    }
                }
                else
                {
                    nowNote = outLoopDo(note);
                }
            }
            else
            {
                nowNote = outLoopDo(note);
            }
        }
        else
        {
            Note judgeNote = JudgeMatchStatus(midiPitch, salience);
            nowNote = judgeNote;
            lastmidiPitch = midiPitch;
        }

        return nowNote;
    }

    /// <summary>
    /// Tracking with no target: the locked note is scored while the detected pitch stays steady on
    /// it. A mismatch returns lastNote, or null if there is none, until the limit is reached; at
    /// the limit it returns null.
    /// </summary>
    public Note MatchNotes(float midiPitch, float salience)
    {
        Note nowNote = null;
        if (inLoop)
        {
            if (Mathf.Abs(lastmidiPitch - midiPitch) > 5)
            {
                if (Mathf.Abs(lastmidiPitch - 24 - midiPitch) < 0.3f)
                {
                    midiPitch = midiPitch + 24;
                }
                if (Mathf.Abs(lastmidiPitch - 19.02f - midiPitch) < 0.3f)
                {
                    midiPitch = midiPitch + 19.02f;
                }
                if (Mathf.Abs(lastmidiPitch - 12 - midiPitch) < 0.3f)
                {
                    midiPitch = midiPitch + 12;
                }
                if (Mathf.Abs(lastmidiPitch + 12 - midiPitch) < 0.3f)
                {
                    midiPitch = midiPitch - 12;
                }
                if (Mathf.Abs(lastmidiPitch + 19.02f - midiPitch) < 0.3f)
                {
                    midiPitch = midiPitch - 19.02f;
                }
            }
            Note matchedNote = getCurrentPitch(midiPitch);
            if (matchedNote != null)
            {
                if (lastNote != null && lastNote.midiPitch == matchedNote.midiPitch)
                {
                    loopNum++;
                    float deltaPitch = Mathf.Abs(midiPitch - lastmidiPitch);
                    if (deltaPitch > deltaMidi)
                    {
                        MobileLogUtils.Log("out of bounds  match getPitch = " + midiPitch + "&& lastgetpitch = " + lastmidiPitch + "&& loopnum = " + loopNum + "&&salience = " + salience + "&& deltapitch = " + deltaPitch
                        );
                        lastNote.getPitch = lastmidiPitch;
                        nowNote = lastNote;
                        outLoopNum++;
                        if (outLoopNum >= maxOutLoopNum)
                        {
                            loopNum = 0;
                            inLoop = false;
                        }
                    }
                    else
                    {
                        MobileLogUtils.Log(" match getPitch = " + midiPitch + "&& lastgetpitch = " + lastmidiPitch + "&& loopnum = " + loopNum + "&&salience = " + salience + "&& deltapitch = " + deltaPitch
                        );
                        nowNote = matchedNote;
                        nowNote.EvalMatch(midiPitch, accuracy, loopNum);
                        lastNote = matchedNote;
                        nowNote = matchedNote;
                        lastmidiPitch = midiPitch;
                    }
                }
                else
                {
                    outLoopNum++;
                    MobileLogUtils.Log("error pitch match getPitch = " + midiPitch + "&& lastgetpitch = " + lastmidiPitch + "&& loopnum = " + loopNum + "&&salience = " + salience
                    );
                    if (outLoopNum >= maxOutLoopNum)
                    {
                        loopNum = 0;
                        inLoop = false;
                    }
                    else if (lastNote != null)
                    {
                        lastNote.getPitch = lastmidiPitch;
                        nowNote = lastNote;
                    }
                }
            }
        }
        else
        {
            Note judgeNote = JudgeMatchStatus(midiPitch, salience);
            nowNote = judgeNote;
            lastmidiPitch = midiPitch;
        }

        return nowNote;
    }

    /// <summary>
    /// Locks on after minCounterSteps consecutive calls that each snap to a note and stay within
    /// 0.2 of the previous pitch; any other call resets the count. Example: after 45.00, the calls
    /// 45.05, 45.10 and 45.12 raise the count to 1, 2 and 3, and the last of them returns the note.
    /// Returns null until then.
    /// </summary>
    public Note JudgeMatchStatus(float midiPitch, float salience)
    {
        Note nowNote = null;
        Note matchedNote = getCurrentPitch(midiPitch);
        if (matchedNote != null && Mathf.Abs(lastmidiPitch - midiPitch) < 0.2f && midiPitch != 0)
        {
            matchCounter++;
            if (matchCounter >= minCounterSteps)
            {
                matchCounter = 0;
                inLoop = true;
                loopNum = 0;
                outLoopNum = 0;
                nowNote = matchedNote;
                lastNote = matchedNote;
                MobileLogUtils.Log("judge success midiPitch = " + midiPitch + "&& single midiPitch = " + matchedNote.midiPitch + "&& salience = " + salience
                    + "&& matchcounter = " + matchCounter);
            }

        }
        else
        {
            matchCounter = 0;
        }

        return nowNote;
    }

    /// <summary>
    /// Clears the lock candidate and every Note's progress. inLoop and the loop counters keep their
    /// values, so while a lock is held the next frames take the rejected path, because lastNote is
    /// null.
    /// </summary>
    public void Reset()
    {
        lastNote = null;
        matchCounter = 0;
        foreach (Note item in notes)
        {
            item.ResetNote();
        }

    }

    /// <summary>
    /// True only when every Note reports itself matched, and also when there are no notes.
    /// </summary>
    public bool GetTunerResult()
    {
        foreach (Note item in notes)
        {
            if (!item.GetIsMatched())
            {
                return false;
            }
        }
        return true;
    }


}
