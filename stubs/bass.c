/*
 * Stand-in for the BASS audio engine (bass.dll) and a sound device, for running the program
 * under Mono. It answers the calls that InstantElevatorMusic.Audio.Bass declares, keeps each
 * stream's state, volume and volume slides, and plays nothing aloud: every call that changes
 * what a listener would hear (play, volume, slide, stop, end, free) writes one line to the file
 * named by the environment variable IEM_BASS_LOG, with the stream's file and volume.
 *
 * A stream's length comes from its WAV header, or for any other file from its size at
 * 128 kbit/s. A stream that doesn't loop stops at its end and fires its BASS_SYNC_END syncs;
 * a looping one starts again. When IEM_NO_SOUND_DEVICE is set, BASS_Init fails with
 * BASS_ERROR_DEVICE. No plug-in loads.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define BASS_OK 0
#define BASS_ERROR_MEM 1
#define BASS_ERROR_FILEOPEN 2
#define BASS_ERROR_HANDLE 5
#define BASS_ERROR_INIT 8
#define BASS_ERROR_ALREADY 14
#define BASS_ERROR_ILLTYPE 19
#define BASS_ERROR_DEVICE 23
#define BASS_ERROR_FILEFORM 41
#define BASS_SAMPLE_LOOP 4
#define BASS_STREAM_AUTOFREE 0x40000
#define BASS_SYNC_END 2
#define BASS_ATTRIB_VOL 2

#define MAX_CHANNELS 64
#define MAX_SYNCS 8
#define HEADER_SIZE 65536

typedef void (*SYNCPROC)(uint32_t handle, uint32_t channel, uint32_t data, void *user);

typedef struct {
    uint32_t handle;
    SYNCPROC proc;
    void *user;
} Sync;

typedef struct {
    uint32_t handle; /* 0 for a free slot */
    char name[512];
    uint32_t flags;
    double length, position; /* seconds */
    int playing;
    float volume;
    int sliding;
    float slide_from, slide_to;
    double slide_start, slide_time;
    Sync syncs[MAX_SYNCS];
    int sync_count;
} Channel;

typedef struct {
    Sync sync;
    uint32_t channel;
} Fired;

static Channel channels[MAX_CHANNELS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int initialized, clock_started;
static uint32_t next_handle = 0x10001;
static double started;
static FILE *log_file;
static __thread int error;

static double now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static int fail(int code)
{
    error = code;
    return 0;
}

static int succeed(int result)
{
    error = BASS_OK;
    return result;
}

/* Called with the lock held. */
static void note(const char *event, Channel *c, const char *extra)
{
    if (!log_file)
        return;
    fprintf(log_file, "%.3f %s %s volume=%.2f%s\n", now() - started, event, c->name, c->volume, extra ? extra : "");
    fflush(log_file);
}

static Channel *find(uint32_t handle)
{
    for (int i = 0; handle && i < MAX_CHANNELS; i++)
        if (channels[i].handle == handle)
            return &channels[i];
    return NULL;
}

static uint32_t le32(const unsigned char *p)
{
    return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24;
}

/* Seconds of sound from a WAV header, or the size at 128 kbit/s for any other file. */
static double stream_length(const unsigned char *head, size_t head_size, uint64_t size)
{
    uint32_t byte_rate = 0, data_size = 0;
    if (head_size >= 12 && !memcmp(head, "RIFF", 4) && !memcmp(head + 8, "WAVE", 4)) {
        for (size_t at = 12; at + 8 <= head_size; at += 8 + ((le32(head + at + 4) + 1) & ~1u)) {
            if (!memcmp(head + at, "fmt ", 4) && at + 20 <= head_size)
                byte_rate = le32(head + at + 16);
            else if (!memcmp(head + at, "data", 4))
                data_size = le32(head + at + 4);
        }
        if (byte_rate && data_size)
            return (double)data_size / byte_rate;
    }
    return size * 8.0 / 128000.0;
}

static void *clock_loop(void *arg)
{
    double last = now();
    for (;;) {
        Fired fired[MAX_CHANNELS * MAX_SYNCS];
        int fired_count = 0;
        usleep(20000);
        pthread_mutex_lock(&lock);
        double t = now(), elapsed = t - last;
        last = t;
        for (int i = 0; i < MAX_CHANNELS; i++) {
            Channel *c = &channels[i];
            if (!c->handle)
                continue;
            if (c->sliding) {
                double done = c->slide_time > 0 ? (t - c->slide_start) / c->slide_time : 1;
                float target = c->slide_to < 0 ? 0 : c->slide_to;
                if (done >= 1) {
                    c->sliding = 0;
                    c->volume = target;
                    /* A slide to -1 fades out and then stops the channel. */
                    if (c->slide_to < 0 && c->playing) {
                        c->playing = 0;
                        note("stop", c, NULL);
                    }
                } else {
                    c->volume = c->slide_from + (target - c->slide_from) * done;
                }
            }
            if (!c->playing)
                continue;
            c->position += elapsed;
            if (c->position < c->length)
                continue;
            if (c->flags & BASS_SAMPLE_LOOP) {
                c->position = 0;
                continue;
            }
            c->playing = 0;
            c->position = c->length;
            note("end", c, NULL);
            for (int s = 0; s < c->sync_count; s++) {
                fired[fired_count].sync = c->syncs[s];
                fired[fired_count++].channel = c->handle;
            }
            if (c->flags & BASS_STREAM_AUTOFREE) {
                note("free", c, NULL);
                memset(c, 0, sizeof *c);
            }
        }
        pthread_mutex_unlock(&lock);
        /* Syncs run without the lock: they may call back into this library. */
        for (int f = 0; f < fired_count; f++)
            fired[f].sync.proc(fired[f].sync.handle, fired[f].channel, 0, fired[f].sync.user);
    }
    return arg;
}

int BASS_Init(int device, uint32_t freq, uint32_t flags, void *win, void *dsguid)
{
    pthread_t thread;
    if (getenv("IEM_NO_SOUND_DEVICE"))
        return fail(BASS_ERROR_DEVICE);
    pthread_mutex_lock(&lock);
    if (initialized) {
        pthread_mutex_unlock(&lock);
        return fail(BASS_ERROR_ALREADY);
    }
    initialized = 1;
    started = now();
    if (!log_file && getenv("IEM_BASS_LOG"))
        log_file = fopen(getenv("IEM_BASS_LOG"), "a");
    if (!clock_started && pthread_create(&thread, NULL, clock_loop, NULL) == 0) {
        pthread_detach(thread);
        clock_started = 1;
    }
    pthread_mutex_unlock(&lock);
    return succeed(1);
}

int BASS_Free(void)
{
    pthread_mutex_lock(&lock);
    if (!initialized) {
        pthread_mutex_unlock(&lock);
        return fail(BASS_ERROR_INIT);
    }
    for (int i = 0; i < MAX_CHANNELS; i++) {
        if (channels[i].handle) {
            note("free", &channels[i], NULL);
            memset(&channels[i], 0, sizeof channels[i]);
        }
    }
    initialized = 0;
    pthread_mutex_unlock(&lock);
    return succeed(1);
}

int BASS_ErrorGetCode(void)
{
    return error;
}

uint32_t BASS_GetVersion(void)
{
    return 0x02040000;
}

uint32_t BASS_PluginLoad(const char *file, uint32_t flags)
{
    return fail(BASS_ERROR_FILEFORM);
}

void *BASS_PluginGetInfo(uint32_t handle)
{
    fail(BASS_ERROR_HANDLE);
    return NULL;
}

int BASS_PluginFree(uint32_t handle)
{
    return fail(BASS_ERROR_HANDLE);
}

/* With mem set, file points to length bytes of memory; otherwise it is a file's path. */
uint32_t BASS_StreamCreateFile(int mem, const void *file, uint64_t offset, uint64_t length, uint32_t flags)
{
    static unsigned char head[HEADER_SIZE];
    uint64_t size;
    size_t head_size;
    Channel *c = NULL;
    pthread_mutex_lock(&lock);
    if (!initialized) {
        pthread_mutex_unlock(&lock);
        return fail(BASS_ERROR_INIT);
    }
    if (mem) {
        size = length;
        head_size = size < HEADER_SIZE ? size : HEADER_SIZE;
        memcpy(head, file, head_size);
    } else {
        FILE *f = fopen((const char *)file, "rb");
        if (!f) {
            pthread_mutex_unlock(&lock);
            return fail(BASS_ERROR_FILEOPEN);
        }
        fseek(f, 0, SEEK_END);
        size = ftell(f);
        rewind(f);
        head_size = fread(head, 1, HEADER_SIZE, f);
        fclose(f);
    }
    if (size == 0) {
        pthread_mutex_unlock(&lock);
        return fail(BASS_ERROR_FILEFORM);
    }
    for (int i = 0; i < MAX_CHANNELS && !c; i++)
        if (!channels[i].handle)
            c = &channels[i];
    if (!c) {
        pthread_mutex_unlock(&lock);
        return fail(BASS_ERROR_MEM);
    }
    memset(c, 0, sizeof *c);
    c->handle = next_handle++;
    if (mem)
        snprintf(c->name, sizeof c->name, "(memory:%llu bytes)", (unsigned long long)size);
    else
        snprintf(c->name, sizeof c->name, "%s", (const char *)file);
    c->flags = flags;
    c->volume = 1;
    c->length = stream_length(head, head_size, size);
    pthread_mutex_unlock(&lock);
    return succeed(c->handle);
}

int BASS_StreamFree(uint32_t handle)
{
    pthread_mutex_lock(&lock);
    Channel *c = find(handle);
    if (c) {
        note("free", c, NULL);
        memset(c, 0, sizeof *c);
    }
    pthread_mutex_unlock(&lock);
    return c ? succeed(1) : fail(BASS_ERROR_HANDLE);
}

int BASS_ChannelPlay(uint32_t handle, int restart)
{
    pthread_mutex_lock(&lock);
    Channel *c = find(handle);
    if (c) {
        if (restart)
            c->position = 0;
        c->playing = 1;
        note("play", c, NULL);
    }
    pthread_mutex_unlock(&lock);
    return c ? succeed(1) : fail(BASS_ERROR_HANDLE);
}

/* Setting the volume ends a slide of it. */
int BASS_ChannelSetAttribute(uint32_t handle, uint32_t attrib, float value)
{
    pthread_mutex_lock(&lock);
    Channel *c = find(handle);
    if (c && attrib == BASS_ATTRIB_VOL) {
        c->sliding = 0;
        c->volume = value;
        note("volume", c, NULL);
    }
    pthread_mutex_unlock(&lock);
    return c ? succeed(1) : fail(BASS_ERROR_HANDLE);
}

int BASS_ChannelSlideAttribute(uint32_t handle, uint32_t attrib, float value, uint32_t time)
{
    char extra[64];
    pthread_mutex_lock(&lock);
    Channel *c = find(handle);
    if (c && attrib == BASS_ATTRIB_VOL) {
        c->sliding = 1;
        c->slide_from = c->volume;
        c->slide_to = value;
        c->slide_start = now();
        c->slide_time = time / 1000.0;
        snprintf(extra, sizeof extra, " to=%.2f in=%ums", value, time);
        note("slide", c, extra);
    }
    pthread_mutex_unlock(&lock);
    return c ? succeed(1) : fail(BASS_ERROR_HANDLE);
}

uint32_t BASS_ChannelSetSync(uint32_t handle, uint32_t type, uint64_t param, SYNCPROC proc, void *user)
{
    uint32_t sync = 0;
    pthread_mutex_lock(&lock);
    Channel *c = find(handle);
    if (c && (type & 0xFFFFFF) == BASS_SYNC_END && c->sync_count < MAX_SYNCS) {
        sync = next_handle++;
        c->syncs[c->sync_count].handle = sync;
        c->syncs[c->sync_count].proc = proc;
        c->syncs[c->sync_count++].user = user;
    }
    pthread_mutex_unlock(&lock);
    return sync ? succeed(sync) : fail(c ? BASS_ERROR_ILLTYPE : BASS_ERROR_HANDLE);
}
