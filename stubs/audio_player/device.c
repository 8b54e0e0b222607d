/* Stand-in for the phone's audio device under the native audio_player library: clock, settings, microphone file, MP3 headers (see device.h). */
#include "device.h"

#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define MAX_HOOKS 8
#define MAX_SETTINGS 8

static double now_seconds;
static device_tick_fn tick_fns[MAX_HOOKS];
static int tick_count;
static device_reset_fn reset_fns[MAX_HOOKS];
static int reset_count;

static struct { char name[64]; char *value; } settings[MAX_SETTINGS];
static int setting_count;

static mic_note *mic;
static int mic_count;
static char mic_path[1024];
static long long mic_stamp = -1;

double device_now(void) { return now_seconds; }

void device_on_tick(device_tick_fn fn) { if (tick_count < MAX_HOOKS) tick_fns[tick_count++] = fn; }

void device_on_reset(device_reset_fn fn) { if (reset_count < MAX_HOOKS) reset_fns[reset_count++] = fn; }

void device_log(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    fputs("[audio_player] ", stderr);
    vfprintf(stderr, format, args);
    fputc('\n', stderr);
    va_end(args);
}

/* Called by the engine stand-in once a frame. */
void AudioPlayer_Tick(float dt)
{
    if (dt <= 0) return;
    now_seconds += dt;
    for (int i = 0; i < tick_count; i++) tick_fns[i](dt);
}

/* Called by the engine stand-in when it starts a new run (tests reset the engine). */
void AudioPlayer_Reset(void)
{
    now_seconds = 0;
    for (int i = 0; i < reset_count; i++) reset_fns[i]();
}

void AudioPlayer_Setting(const char *name, const char *value)
{
    int i;
    for (i = 0; i < setting_count && strcmp(settings[i].name, name) != 0; i++) {}
    if (i == setting_count)
    {
        if (setting_count == MAX_SETTINGS) return;
        snprintf(settings[i].name, sizeof settings[i].name, "%s", name);
        setting_count++;
    }
    free(settings[i].value);
    settings[i].value = strdup(value ? value : "");
}

const char *device_setting(const char *name)
{
    for (int i = 0; i < setting_count; i++)
        if (strcmp(settings[i].name, name) == 0) return settings[i].value;
    const char *env = getenv(name);
    return env ? env : "";
}

double device_hz_to_midi(double hz) { return hz > 0 ? 69 + 12 * log2(hz / 440.0) : 0; }

double device_midi_to_hz(double midi) { return 440.0 * pow(2, (midi - 69) / 12.0); }

static int by_start(const void *a, const void *b)
{
    double d = ((const mic_note *)a)->start - ((const mic_note *)b)->start;
    return d < 0 ? -1 : d > 0;
}

static void load_mic(void)
{
    const char *path = device_setting("MIRA_MIC_FILE");
    struct stat st;
    long long stamp = (path[0] && stat(path, &st) == 0) ? (long long)st.st_mtime * 1000003LL + st.st_size : -2;
    if (stamp == mic_stamp && strcmp(path, mic_path) == 0) return;
    mic_stamp = stamp;
    snprintf(mic_path, sizeof mic_path, "%s", path);
    mic_count = 0;
    FILE *f = stamp == -2 ? NULL : fopen(path, "r");
    if (!f) return;
    int capacity = 0;
    char line[256];
    while (fgets(line, sizeof line, f))
    {
        char pitch[64];
        mic_note n = { 0, 0.5, 0 };
        char *p = line + strspn(line, " \t");
        if (*p == '#' || sscanf(p, "%lf %63s %lf", &n.start, pitch, &n.duration) < 2) continue;
        char *end;
        double v = strtod(pitch, &end);
        n.midi = (end[0] == 'H' || end[0] == 'h') ? device_hz_to_midi(v) : v;
        if (n.midi <= 0 || n.duration <= 0) continue;
        if (mic_count == capacity)
        {
            capacity = capacity ? capacity * 2 : 64;
            mic = realloc(mic, capacity * sizeof *mic);
        }
        mic[mic_count++] = n;
    }
    fclose(f);
    qsort(mic, mic_count, sizeof *mic, by_start);
    device_log("microphone file %s: %d notes", path, mic_count);
}

int device_mic_notes(const mic_note **notes)
{
    load_mic();
    *notes = mic;
    return mic_count;
}

const mic_note *device_mic_sounding(double t)
{
    const mic_note *notes, *found = NULL;
    int n = device_mic_notes(&notes);
    for (int i = 0; i < n && notes[i].start <= t; i++)
        if (t < notes[i].start + notes[i].duration && (!found || notes[i].start >= found->start)) found = &notes[i];
    return found;
}

/* MPEG audio frame header: bitrates (kbit/s) by [version is MPEG-1][layer-1][index]. */
static const int bitrates[2][3][16] = {
    { { 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256, 0 },
      { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 },
      { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 } },
    { { 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448, 0 },
      { 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384, 0 },
      { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 } } };
static const int rates[3] = { 44100, 48000, 32000 };

/* Frame length in bytes and samples of the header at p, or 0 when p holds no header. */
static int frame_at(const unsigned char *p, int *samples, int *rate)
{
    if (p[0] != 0xFF || (p[1] & 0xE0) != 0xE0) return 0;
    int version = (p[1] >> 3) & 3, layer = 4 - ((p[1] >> 1) & 3);
    int bi = p[2] >> 4, ri = (p[2] >> 2) & 3, pad = (p[2] >> 1) & 1;
    if (version == 1 || layer == 4 || bi == 0 || bi == 15 || ri == 3) return 0;
    int mpeg1 = version == 3;
    int sr = rates[ri] >> (mpeg1 ? 0 : version == 2 ? 1 : 2);
    int br = bitrates[mpeg1][layer - 1][bi] * 1000;
    *rate = sr;
    if (layer == 1)
    {
        *samples = 384;
        return (12 * br / sr + pad) * 4;
    }
    *samples = (layer == 3 && !mpeg1) ? 576 : 1152;
    return (*samples / 8) * br / sr + pad;
}

double device_mp3_seconds(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *data = malloc(size + 4);
    size = (long)fread(data, 1, size, f);
    fclose(f);
    memset(data + size, 0, 4);
    long at = 0;
    if (size >= 10 && memcmp(data, "ID3", 3) == 0)
        at = 10 + ((data[6] & 0x7F) << 21 | (data[7] & 0x7F) << 14 | (data[8] & 0x7F) << 7 | (data[9] & 0x7F));
    double seconds = 0;
    while (at + 4 <= size)
    {
        int samples, rate, length = frame_at(data + at, &samples, &rate);
        if (length <= 0 || at + length > size)
        {
            at++;
            continue;
        }
        seconds += (double)samples / rate;
        at += length;
    }
    free(data);
    return seconds;
}

int device_write_silent_mp3(const char *path, double seconds)
{
    FILE *f = fopen(path, "wb");
    if (!f) return -1;
    /* MPEG-2 layer III, no CRC, 8 kbit/s, 16 kHz, mono: 36-byte frames of 36 ms; zeroed side
       information is silence. */
    unsigned char frame[36] = { 0xFF, 0xF3, 0x18, 0xC0 };
    for (int i = 0; i * 0.036 < seconds; i++) fwrite(frame, 1, sizeof frame, f);
    fclose(f);
    return 0;
}
