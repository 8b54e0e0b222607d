/*
 * Decides when a stream of pitch readings has settled on a note. A sudden rise in salience arms
 * it; then it needs 15 calls in a row with strong or -1 salience and pitch within 0.2 of the call
 * before. It reports true once and disarms.
 */
using UnityEngine;

public class MidiPitchHelper
{
    private float lastmidiPitch = 0;
    private bool trigger1 = false;
    private int matchCounter = 0;
    private float lastSalience = 0;
    private float targetMidi = 0;
    private float targetSalienc = 5;

    /// <summary>
    /// Needs 15 steady calls in a row; at one call per frame that is a quarter second at 60 fps.
    /// </summary>
    private int minCounterSteps = 15;

    public MidiPitchHelper(float targetMidi)
    {
        this.targetMidi = targetMidi;
    }

    public bool JudgeMatchStatus(float midiPitch, float salience)
    {
        bool isMatch = false;
        float previousPitch = lastmidiPitch;
        lastmidiPitch = midiPitch;

        // Arms only with no count running and a known earlier reading. The ratio must exceed 2:
        // salience 3 followed by 7 (ratio 2.33) arms it, while 3 followed by 6 does not.
        if (matchCounter == 0 && lastSalience != 0 && salience / lastSalience > 2 && trigger1 == false)
        {
            trigger1 = true;
        }
        lastSalience = salience;

        if (trigger1 == true)
        {
            // A salience of -1 passes this check just like a value above 5.
            if (salience > targetSalienc ||salience == -1)
            {
                // The comparison is against the pitch of the previous call, and
                // targetMidi is not used here.
                if (Mathf.Abs(previousPitch - midiPitch) < 0.2f)
                {
                    matchCounter += 1;

                    if (matchCounter >= minCounterSteps)
                    {
                        matchCounter = 0;
                        trigger1 = false;
                        isMatch = true;
                    }
                    return isMatch;
                }
            }

            // A weak reading or a pitch jump while armed resets the count but leaves the trigger
            // armed.
            matchCounter = 0;
        }

        return isMatch;
    }
}
