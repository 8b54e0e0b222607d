/* Stand-in for the native audio_player library (libaudio_player.so on the phone): song playback on the device clock, note checks against the microphone, the take's recording, the log. */
/*
 * It decodes no audio: a song's length comes from its MP3 frame headers, playback is a position
 * that runs with the clock (times the speed ratio), and the microphone is the file that the
 * setting MIRA_MIC_FILE names (format in device.h; its times are song positions here).
 *
 * Android_MiMuAU_TryNotes(pitches, count, precision, idx, callback): pitches holds count groups
 * of six MIDI numbers, one a string (string 1 first, 0 = not played). The check is called as a
 * note enters its window, precision seconds ahead of its time, so the note is expected at the
 * position of the call plus precision (times the ratio); a note already inside its window when
 * playback started (the first one, at the song's start) is called at that start, so it is expected
 * anywhere from there to the call plus precision. When the window (precision either side) has
 * passed, callback(onsetDiff, matched, idx) reports: matched when every played string's pitch
 * started to sound in the window (within half a semitone), onsetDiff the milliseconds from the
 * expected time to the earliest such start (or to the nearest sound heard, or precision when
 * nothing was heard).
 * The playback callback gets status 1 when the song reaches its end.
 */
#include "device.h"

#include <math.h>
#include <stdio.h>
#include <string.h>

typedef int (*status_fn)(int status);
typedef int (*analysis_fn)(float onsetDiff, int isPitchMatched, int cbIdx);

#define MAX_TRIES 16

static struct
{
    int loaded, playing, recording;
    double duration, position, ratio, started;
    status_fn status;
    char record_path[1024];
    double record_start;
} song = { 0, 0, 0, 0, 0, 1 };

static struct
{
    int used, idx, pitches[6];
    double from, expected, window;
    analysis_fn callback;
} tries[MAX_TRIES];

static void drop_tries(void) { memset(tries, 0, sizeof tries); }

static void end_record(void)
{
    if (!song.recording) return;
    song.recording = 0;
    device_write_silent_mp3(song.record_path, device_now() - song.record_start);
}

static void check(int i)
{
    const mic_note *notes;
    int n = device_mic_notes(&notes), matched = 1, played = 0;
    double ratio = song.ratio > 0 ? song.ratio : 1;
    double earliest = INFINITY, nearest = INFINITY;
    for (int s = 0; s < 6; s++)
    {
        if (tries[i].pitches[s] <= 0) continue;
        played++;
        double found = INFINITY;
        for (int k = 0; k < n; k++)
        {
            double d = notes[k].start - fmax(tries[i].from, fmin(notes[k].start, tries[i].expected));
            if (fabs(d) > tries[i].window) continue;
            if (fabs(d) < fabs(nearest)) nearest = d;
            if (fabs(notes[k].midi - tries[i].pitches[s]) < 0.5 && d < found) found = d;
        }
        if (found == INFINITY) matched = 0;
        else if (found < earliest) earliest = found;
    }
    matched = matched && played > 0;
    double diff = matched ? earliest : nearest != INFINITY ? nearest : tries[i].window;
    analysis_fn callback = tries[i].callback;
    int idx = tries[i].idx;
    tries[i].used = 0;
    callback((float)(diff / ratio * 1000), matched, idx);
}

static void tick(double dt)
{
    if (song.loaded && song.playing)
    {
        song.position += dt * song.ratio;
        if (song.position >= song.duration)
        {
            song.position = song.duration;
            song.playing = 0;
            if (song.status) song.status(1);
        }
    }
    for (int i = 0; i < MAX_TRIES; i++)
        if (tries[i].used && (song.position >= tries[i].expected + tries[i].window || (!song.playing && song.position >= song.duration))) check(i);
}

static void reset(void)
{
    drop_tries();
    end_record();
    memset(&song, 0, sizeof song);
    song.ratio = 1;
}

__attribute__((constructor)) static void init(void)
{
    device_on_tick(tick);
    device_on_reset(reset);
}

int Android_MiMuAU_SetData_Path(const char *path, int bufferSize, int latency, status_fn callback, int instrumentType)
{
    drop_tries();
    song.duration = device_mp3_seconds(path);
    song.loaded = song.duration > 0;
    song.position = 0;
    song.playing = 0;
    song.ratio = 1;
    song.status = callback;
    device_log("SetData_Path %s: %.2f s (buffer %d, latency %d ms, instrument %d)", path, song.duration, bufferSize, latency, instrumentType);
    return song.loaded ? 0 : -1;
}

float Android_MiMuAU_GetDuration(void) { return song.loaded ? (float)song.duration : 0; }

float Android_MiMuAU_GetElapsedFrames(void) { return (float)song.position; }

void Android_MiMuAU_SeekPlay(float seek)
{
    drop_tries();
    song.position = seek < 0 ? 0 : seek > song.duration ? song.duration : seek;
    song.started = song.position;
    song.playing = song.loaded;
}

void Android_MiMuAU_Play(void)
{
    song.started = song.position;
    song.playing = song.loaded && song.position < song.duration;
}

void Android_MiMuAU_Stop(void) { song.playing = 0; }

/* Playback holds still while the microphone keeps listening (a guide's pause). */
void Android_MiMuAU_PlayOffRecordOn(void) { song.playing = 0; }

void Android_MiMuAU_SetRatio(float ratio) { if (ratio > 0) song.ratio = ratio; }

int Android_MiMuAU_EndExercise(void)
{
    drop_tries();
    end_record();
    song.playing = 0;
    song.loaded = 0;
    song.status = NULL;
    return 0;
}

int Android_MiMuAU_TryNotes(const int *pitches, int count, float precision, int cbIdx, analysis_fn callback)
{
    for (int i = 0; i < MAX_TRIES; i++)
    {
        if (tries[i].used) continue;
        memset(tries[i].pitches, 0, sizeof tries[i].pitches);
        for (int g = 0; g < count; g++)
            for (int s = 0; s < 6; s++)
                if (pitches[g * 6 + s] > 0) tries[i].pitches[s] = pitches[g * 6 + s];
        tries[i].window = precision * (song.ratio > 0 ? song.ratio : 1);
        tries[i].expected = song.position + tries[i].window;
        tries[i].from = song.position - song.started < tries[i].window ? song.started : tries[i].expected;
        tries[i].idx = cbIdx;
        tries[i].callback = callback;
        tries[i].used = 1;
        return 0;
    }
    return -1;
}

int Android_GarnoVikAU_StartMp3Record(const char *mp3Path)
{
    end_record();
    FILE *f = fopen(mp3Path, "wb");
    if (!f) return -1;
    fclose(f);
    snprintf(song.record_path, sizeof song.record_path, "%s", mp3Path);
    song.record_start = device_now();
    song.recording = 1;
    return 0;
}

int Android_GarnoVikAU_EndMp3Record(void)
{
    end_record();
    return 0;
}

void Android_GarnoVikAU_UnityLog(const char *log) { device_log("%s", log); }
