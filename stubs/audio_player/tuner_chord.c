/* Stand-in for the native audio_player library's tuner and chord recognition: they report, once a tick, what the microphone file (device.h) sounds, timed from when listening started. */
/*
 * Tuner (Android_MiMuAU_InitTuner): the callback gets the pitch heard as a fractional MIDI number
 * (440 Hz gives 69.00, 430 Hz 68.60; 0 in silence), its salience (1 for a clear tone, 0 in
 * silence) and the microphone's RMS level, which decays over the note as a plucked string does
 * (0.3 at the pluck, down to 0 at the end of its duration).
 *
 * Chord recognition (Android_GarnoVikAU_InitChordRec, SetChordPithes): the expected MIDI pitch of
 * each string is set (-1 or 0 for a string not played); each tick the callback gets, per string,
 * 1 when a sounding note is within half a semitone of that string's pitch and 0 otherwise, and the
 * number of notes sounding. The app's ChordCaculator counts these hits over the ticks.
 */
#include "device.h"

#include <math.h>
#include <string.h>

typedef int (*tuner_fn)(float midiPitch, float salience, float volume);
typedef int (*chord_fn)(int p0, int p1, int p2, int p3, int p4, int p5, int noteNum);

#define STRINGS 6

static tuner_fn tuner;
static double tuner_start;
static chord_fn chord;
static double chord_start;
static int chord_pitches[STRINGS];

static void tune(void)
{
    double t = device_now() - tuner_start;
    const mic_note *n = device_mic_sounding(t);
    if (!n)
    {
        tuner(0, 0, 0);
        return;
    }
    double left = 1 - (t - n->start) / n->duration;
    tuner((float)n->midi, 1, (float)(0.3 * left));
}

static void recognise(void)
{
    const mic_note *notes;
    int count = device_mic_notes(&notes), heard[STRINGS] = { 0 }, sounding = 0;
    double t = device_now() - chord_start;
    for (int k = 0; k < count && notes[k].start <= t; k++)
    {
        if (t >= notes[k].start + notes[k].duration) continue;
        sounding++;
        for (int s = 0; s < STRINGS; s++)
            if (chord_pitches[s] > 0 && fabs(notes[k].midi - chord_pitches[s]) < 0.5) heard[s] = 1;
    }
    chord(heard[0], heard[1], heard[2], heard[3], heard[4], heard[5], sounding);
}

static void tick(double dt)
{
    if (tuner) tune();
    if (chord) recognise();
}

static void reset(void)
{
    tuner = NULL;
    chord = NULL;
    memset(chord_pitches, 0, sizeof chord_pitches);
}

__attribute__((constructor)) static void init(void)
{
    device_on_tick(tick);
    device_on_reset(reset);
}

int Android_MiMuAU_InitTuner(int bufferSize, tuner_fn callback, int tunerType)
{
    tuner = callback;
    tuner_start = device_now();
    device_log("InitTuner (buffer %d, instrument %d)", bufferSize, tunerType);
    return 0;
}

int Android_MiMuAU_EndTuner(void)
{
    tuner = NULL;
    return 0;
}

int Android_GarnoVikAU_InitChordRec(int bufferSize, chord_fn callback, int instrumentType)
{
    chord = callback;
    chord_start = device_now();
    memset(chord_pitches, 0, sizeof chord_pitches);
    device_log("InitChordRec (buffer %d, instrument %d)", bufferSize, instrumentType);
    return 0;
}

/* The chord now expected, string 1 first; listening goes on, so the file's times still count
   from InitChordRec. */
int Android_GarnoVikAU_SetChordPithes(const int *pitches, int count)
{
    memset(chord_pitches, 0, sizeof chord_pitches);
    for (int s = 0; s < count && s < STRINGS; s++) chord_pitches[s] = pitches[s];
    return 0;
}

int Android_GarnoVikAU_InitChordEnd(void)
{
    chord = NULL;
    return 0;
}
