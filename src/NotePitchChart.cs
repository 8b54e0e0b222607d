/*
 * Provides a lazily created lookup table between note names such as "C#4", MIDI numbers 0 to 127
 * and equal-tempered frequencies, built once in the constructor.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotePitchChart
{

    private static NotePitchChart instance;
    public static NotePitchChart Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new NotePitchChart();
            }

            return instance;
        }
    }

    private Dictionary<string, MidiFreq> name2MidiFreq;
    private Dictionary<int, string> midi2Name;

    struct MidiFreq
    {
        public int midiNote;
        public float frequency;

    }

    public NotePitchChart()
    {
        name2MidiFreq = new Dictionary<string, MidiFreq>();
        midi2Name = new Dictionary<int, string>();

        string[] names = "C C# Db D D# Eb E F F# Gb G G# Ab A A# Bb B".Split(' ');
        // A 0 marks a sharp that shares its MIDI number with the flat after it, so both spellings
        // map to one number and midi does not advance.
        int[] increments = { 1, 0, 1, 1, 0, 1, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1 };
        int numInCycle = names.Length;

        int midi = 0;
        int index = 0;

        while (midi <= 127)
        {
            MidiFreq mf = new MidiFreq();
            mf.midiNote = midi;
            // Computes 440 · 2^((midi − 69)/12): MIDI 69 is 440 Hz and MIDI 60 is about 261.63 Hz.
            mf.frequency = (float)(System.Math.Pow(2, 1d * (midi - 69) / 12) * 440);
            int noteIndex = index % numInCycle;
            // There are seventeen spellings per octave, starting at octave −1: MIDI 0 is C-1, MIDI
            // 60 is C4 and MIDI 127 is G9.
            int octave = (int)((index / numInCycle) - 1);
            string name = names[noteIndex] + octave;
            name2MidiFreq.Add(name, mf);

            // Only spellings with increment 1 are kept for reverse lookup, so black keys come back
            // as flats, e.g. 61 gives Db4.
            if (increments[noteIndex] == 1)
            {
                midi2Name.Add(mf.midiNote, name);
            }

            midi += increments[noteIndex];
            index++;
        }


    }

    /// <summary>
    /// An unknown name throws KeyNotFoundException from the dictionary indexer.
    /// </summary>
    public int GetMidiFromName(string name)
    {
        return name2MidiFreq[name].midiNote;
    }

    public float GetFrequencyFromName(string name)
    {
        return name2MidiFreq[name].frequency;
    }

    public string GetNameFromMidi(int midiNote)
    {
        if (midi2Name.ContainsKey(midiNote))
        {
            return midi2Name[midiNote];
        }
        else
        {
            return null;
        }
    }

    public void PrintChart()
    {
        foreach (string name in name2MidiFreq.Keys)
        {
            Debug.Log(this.name2MidiFreq[name].midiNote + ": " + name + " " + name2MidiFreq[name].frequency);
        }
    }
}
