/* Stand-in for the waveOut functions of coredll.dll (Windows CE) that TDA-9's WaveOutPlayer calls.
 * The sound device here is a file: waveOutOpen starts waveOut.wav beside the program (the folder of
 * this library), and each buffer written is played into it at the rate of its format, in slices of
 * 1/100 s, so the file always holds what has been heard so far. A buffer that is played out, or
 * returned by waveOutReset, is reported done with MM_WOM_DONE: with CALLBACK_WINDOW the callback
 * handle is a window of the Microsoft.WindowsCE.Forms stand-in, whose handle is the address of its
 * window procedure, so it is called as one. The thread that plays runs only while buffers are
 * queued: Mono takes in a thread that calls managed code and waits for it when the program exits,
 * so an idle device holds no thread. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define MMSYSERR_NOERROR 0
#define MMSYSERR_ERROR 1
#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_NOMEM 7
#define MMSYSERR_INVALFLAG 10
#define WAVERR_BADFORMAT 32
#define WAVERR_STILLPLAYING 33
#define WAVERR_UNPREPARED 34

#define WAVE_MAPPER (-1)
#define WAVE_FORMAT_PCM 1
#define CALLBACK_TYPEMASK 0x00070000
#define CALLBACK_NULL 0x00000000
#define CALLBACK_WINDOW 0x00010000
#define MM_WOM_DONE 0x3BD

#define WHDR_DONE 0x01
#define WHDR_PREPARED 0x02
#define WHDR_INQUEUE 0x10

typedef struct {
    uint16_t wFormatTag;
    uint16_t nChannels;
    uint32_t nSamplesPerSec;
    uint32_t nAvgBytesPerSec;
    uint16_t nBlockAlign;
    uint16_t wBitsPerSample;
    uint16_t cbSize;
} WAVEFORMATEX;

/* Only the fields up to dwLoops are touched: the caller's header block may end there. */
typedef struct {
    char *lpData;
    uint32_t dwBufferLength;
    uint32_t dwBytesRecorded;
    uintptr_t dwUser;
    uint32_t dwFlags;
    uint32_t dwLoops;
} WAVEHDR;

typedef intptr_t (*WNDPROC)(void *hWnd, int msg, void *wParam, void *lParam);

typedef struct QUEUED {
    WAVEHDR *hdr;
    struct QUEUED *next;
} QUEUED;

typedef struct {
    WAVEFORMATEX fmt;
    WNDPROC proc;
    int fd;
    uint32_t data_bytes;   /* samples in the file so far */
    pthread_t thread;
    int playing;           /* the thread runs; one that has ended is joined before the next */
    pthread_mutex_t lock;
    pthread_cond_t cond;
    QUEUED *first, *last;
    unsigned reset_count;  /* a buffer being played is dropped when this changes */
    int quit;
    struct timespec ends;  /* when what has been played so far ends sounding */
} WAVEOUT;

static void put_le32(unsigned char *p, uint32_t v)
{
    p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24;
}

/* Rewrites the RIFF header for the samples written so far. */
static void write_header(WAVEOUT *wo)
{
    unsigned char h[44];

    memcpy(h, "RIFF", 4);
    put_le32(h + 4, 36 + wo->data_bytes);
    memcpy(h + 8, "WAVEfmt ", 8);
    put_le32(h + 16, 16);
    memcpy(h + 20, &wo->fmt, 16);   /* PCM format: WAVEFORMATEX without cbSize, little-endian */
    memcpy(h + 36, "data", 4);
    put_le32(h + 40, wo->data_bytes);
    pwrite(wo->fd, h, sizeof h, 0);
}

static void send_done(WAVEOUT *wo, WAVEHDR *hdr)
{
    hdr->dwFlags = (hdr->dwFlags & ~WHDR_INQUEUE) | WHDR_DONE;
    if (wo->proc)
        wo->proc((void *)wo->proc, MM_WOM_DONE, wo, hdr);
}

static void add_ns(struct timespec *t, long long ns)
{
    ns += t->tv_nsec;
    t->tv_sec += ns / 1000000000;
    t->tv_nsec = ns % 1000000000;
}

static void *play(void *arg)
{
    WAVEOUT *wo = arg;
    uint32_t slice = wo->fmt.nAvgBytesPerSec / 100 / wo->fmt.nBlockAlign * wo->fmt.nBlockAlign;

    if (slice == 0)
        slice = wo->fmt.nBlockAlign;
    pthread_mutex_lock(&wo->lock);
    for (;;) {
        WAVEHDR *hdr;
        QUEUED *q;
        unsigned resets;
        struct timespec now;
        uint32_t done;

        if (wo->quit || !wo->first)
            break;
        hdr = wo->first->hdr;
        resets = wo->reset_count;
        /* After a pause the next buffer starts sounding now. */
        clock_gettime(CLOCK_MONOTONIC, &now);
        if (wo->ends.tv_sec < now.tv_sec || (wo->ends.tv_sec == now.tv_sec && wo->ends.tv_nsec < now.tv_nsec))
            wo->ends = now;
        for (done = 0; done < hdr->dwBufferLength && resets == wo->reset_count && !wo->quit;) {
            uint32_t n = hdr->dwBufferLength - done < slice ? hdr->dwBufferLength - done : slice;

            pwrite(wo->fd, hdr->lpData + done, n, 44 + wo->data_bytes);
            wo->data_bytes += n;
            write_header(wo);
            done += n;
            add_ns(&wo->ends, (long long)n * 1000000000 / wo->fmt.nAvgBytesPerSec);
            while (resets == wo->reset_count && !wo->quit &&
                   pthread_cond_timedwait(&wo->cond, &wo->lock, &wo->ends) != ETIMEDOUT)
                ;
        }
        if (resets != wo->reset_count || wo->quit)
            continue;   /* waveOutReset has returned it */
        q = wo->first;
        wo->first = q->next;
        pthread_mutex_unlock(&wo->lock);
        free(q);
        send_done(wo, hdr);
        pthread_mutex_lock(&wo->lock);
    }
    wo->playing = 0;
    pthread_mutex_unlock(&wo->lock);
    return NULL;
}

/* The folder of this library, which is the program's folder. */
static void wav_path(char *path, size_t size)
{
    Dl_info info;
    const char *slash;

    path[0] = 0;
    if (dladdr((void *)wav_path, &info) && info.dli_fname && (slash = strrchr(info.dli_fname, '/'))) {
        size_t n = (size_t)(slash - info.dli_fname + 1);
        if (n < size) {
            memcpy(path, info.dli_fname, n);
            path[n] = 0;
        }
    }
    strncat(path, "waveOut.wav", size - strlen(path) - 1);
}

int waveOutOpen(void **phwo, int uDeviceID, const WAVEFORMATEX *pwfx, void *dwCallback,
                uint32_t dwInstance, uint32_t fdwOpen)
{
    WAVEOUT *wo;
    pthread_condattr_t ca;
    char path[4096];

    if (uDeviceID != WAVE_MAPPER && uDeviceID != 0)
        return MMSYSERR_BADDEVICEID;
    if (pwfx->wFormatTag != WAVE_FORMAT_PCM || pwfx->nBlockAlign == 0 || pwfx->nAvgBytesPerSec == 0)
        return WAVERR_BADFORMAT;
    if ((fdwOpen & CALLBACK_TYPEMASK) != CALLBACK_WINDOW && (fdwOpen & CALLBACK_TYPEMASK) != CALLBACK_NULL)
        return MMSYSERR_INVALFLAG;
    wo = calloc(1, sizeof *wo);
    if (!wo)
        return MMSYSERR_NOMEM;
    wo->fmt = *pwfx;
    if ((fdwOpen & CALLBACK_TYPEMASK) == CALLBACK_WINDOW)
        wo->proc = (WNDPROC)dwCallback;
    wav_path(path, sizeof path);
    wo->fd = open(path, O_RDWR | O_CREAT | O_TRUNC | O_CLOEXEC, 0666);
    if (wo->fd < 0) {
        free(wo);
        return MMSYSERR_ERROR;
    }
    write_header(wo);
    pthread_mutex_init(&wo->lock, NULL);
    pthread_condattr_init(&ca);
    pthread_condattr_setclock(&ca, CLOCK_MONOTONIC);
    pthread_cond_init(&wo->cond, &ca);
    pthread_condattr_destroy(&ca);
    *phwo = wo;
    return MMSYSERR_NOERROR;
}

int waveOutPrepareHeader(void *hwo, WAVEHDR *pwh, uint32_t cbwh)
{
    pwh->dwFlags |= WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

int waveOutUnprepareHeader(void *hwo, WAVEHDR *pwh, uint32_t cbwh)
{
    if (pwh->dwFlags & WHDR_INQUEUE)
        return WAVERR_STILLPLAYING;
    pwh->dwFlags &= ~WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

int waveOutWrite(void *hwo, WAVEHDR *pwh, uint32_t cbwh)
{
    WAVEOUT *wo = hwo;
    QUEUED *q;

    if (!(pwh->dwFlags & WHDR_PREPARED))
        return WAVERR_UNPREPARED;
    if (pwh->dwFlags & WHDR_INQUEUE)
        return WAVERR_STILLPLAYING;
    q = calloc(1, sizeof *q);
    if (!q)
        return MMSYSERR_NOMEM;
    q->hdr = pwh;
    pwh->dwFlags = (pwh->dwFlags & ~WHDR_DONE) | WHDR_INQUEUE;
    pthread_mutex_lock(&wo->lock);
    if (wo->first)
        wo->last->next = q;
    else
        wo->first = q;
    wo->last = q;
    if (!wo->playing) {
        if (wo->thread)
            pthread_join(wo->thread, NULL);
        wo->thread = 0;
        if (pthread_create(&wo->thread, NULL, play, wo) != 0) {
            wo->first = wo->last = NULL;
            pthread_mutex_unlock(&wo->lock);
            free(q);
            pwh->dwFlags &= ~WHDR_INQUEUE;
            return MMSYSERR_NOMEM;
        }
        wo->playing = 1;
    }
    pthread_cond_broadcast(&wo->cond);
    pthread_mutex_unlock(&wo->lock);
    return MMSYSERR_NOERROR;
}

/* Stops playing and returns every queued buffer, in order, as done. */
int waveOutReset(void *hwo)
{
    WAVEOUT *wo = hwo;
    QUEUED *q;

    pthread_mutex_lock(&wo->lock);
    q = wo->first;
    wo->first = wo->last = NULL;
    wo->reset_count++;
    wo->ends.tv_sec = wo->ends.tv_nsec = 0;
    pthread_cond_broadcast(&wo->cond);
    pthread_mutex_unlock(&wo->lock);
    while (q) {
        QUEUED *next = q->next;
        send_done(wo, q->hdr);
        free(q);
        q = next;
    }
    return MMSYSERR_NOERROR;
}

int waveOutClose(void *hwo)
{
    WAVEOUT *wo = hwo;

    pthread_mutex_lock(&wo->lock);
    if (wo->first) {
        pthread_mutex_unlock(&wo->lock);
        return WAVERR_STILLPLAYING;
    }
    wo->quit = 1;
    pthread_cond_broadcast(&wo->cond);
    pthread_mutex_unlock(&wo->lock);
    if (wo->thread)
        pthread_join(wo->thread, NULL);
    close(wo->fd);
    pthread_mutex_destroy(&wo->lock);
    pthread_cond_destroy(&wo->cond);
    free(wo);
    return MMSYSERR_NOERROR;
}
