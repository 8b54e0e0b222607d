/* Stand-in for the phone's audio device under the native audio_player library: the clock and the microphone that its parts share. */
#ifndef AUDIO_PLAYER_DEVICE_H
#define AUDIO_PLAYER_DEVICE_H

/*
 * The clock: the engine stand-in calls AudioPlayer_Tick(dt) once a frame with the frame's game
 * time (stubs/audio_player/AudioPlayerClock.cs), so every run is repeatable.
 *
 * The microphone hears what the text file named by the setting MIRA_MIC_FILE says, or silence
 * when the setting is empty or the file is missing. One heard note a line:
 *
 *     TIME PITCH [DURATION]
 *
 *   TIME      seconds: for a practice, of the song's playback position (the same file scores the
 *             same at any speed and on every pass of a loop); for a listener that plays nothing
 *             (tuner, chord trainer), of listening since it started
 *   PITCH     a MIDI note number (60 = C4, 64.3 = E4 thirty cents sharp), or a frequency with
 *             the suffix Hz (82.4Hz)
 *   DURATION  seconds the note sounds (default 0.5)
 *
 * Blank lines and lines starting with # are skipped; a chord is several lines with one TIME.
 */

typedef struct
{
    double start;    /* seconds, as TIME above */
    double duration; /* seconds */
    double midi;     /* MIDI pitch, fractional */
} mic_note;

/* Seconds that the device has run: the sum of the ticks since the start or the last reset. */
double device_now(void);

/* The notes of the microphone file (read again when the setting or the file changed); returns
   how many, and points *notes at them (sorted by start). */
int device_mic_notes(const mic_note **notes);

/* The loudest note sounding at time t (start <= t < start + duration), or 0 when silent. */
const mic_note *device_mic_sounding(double t);

double device_hz_to_midi(double hz);
double device_midi_to_hz(double midi);

/* A part that runs with the clock registers a function called on each tick, after the clock
   advanced by dt; and one called when the device is reset (a new run). */
typedef void (*device_tick_fn)(double dt);
typedef void (*device_reset_fn)(void);
void device_on_tick(device_tick_fn fn);
void device_on_reset(device_reset_fn fn);

/* A setting handed down by the engine stand-in (AudioPlayer_Setting), else the environment. */
const char *device_setting(const char *name);

/* The device log (standard error), as the phone's logcat. */
void device_log(const char *format, ...);

/* Writes a silent MP3 (MPEG-2 layer III, 8 kbit/s, 16 kHz, mono) of the given length; 0 on
   success. Recordings come out as such placeholders: the device hears pitches, not sound. */
int device_write_silent_mp3(const char *path, double seconds);

/* The length in seconds of an MP3 file, from its frame headers (no decoding); 0 if none. */
double device_mp3_seconds(const char *path);

#endif
