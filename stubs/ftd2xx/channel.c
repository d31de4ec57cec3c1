/*
 * Part of the stand-in for the TDA-9 analyzer box (see ftd2xx.c): a channel between two running
 * copies of the program on this machine, as two analyzers at the two ends of one line. It is
 * not part of the analyzer or of the FTDI driver.
 *
 * The setting TDA9_CHANNEL names a file that both copies use (the same name in both). Without it
 * the box loops its generator back into its meter, as one unit alone.
 *
 * The file holds two sides, A and B, one for each unit. The first copy that runs its sample
 * stream claims side A, the next side B (a lock on byte 0 or 1 of the file, which the system drops
 * when the copy ends); a third copy finds no side and loops back. A side is
 *   int64  start        the first line slot the unit has sent since it last fell silent
 *   int64  written      the slot after the last one it has sent
 *   byte   exchange[64] the unit's line as the telephone exchange keeps it (exchange.c)
 *   int16  line[RING]   what the unit sends, eight seconds of it: slot n is the sample sent at
 *                       CLOCK_MONOTONIC time n / RATE seconds, kept at index n % RING
 * in the machine's byte order. A unit holds each sample of its codec on the line for the slots of
 * that tick (RATE is a multiple of the codec rates 8000 and 12800 Hz) and takes, as its ADC sample,
 * the other side's slot of DELAY seconds before, which the line on its jack (line.c) brings to the
 * meter in the meter's input range, also while its generator is off the line. A slot outside the
 * other side's start..written (that unit was not running) is silence: the meter hears the line's
 * noise floor.
 *
 * The line has an echo path: each end's hybrid returns into the line a part of what reaches it,
 * ECHO_DB below (its echo return loss), so a unit puts on the line what it sends plus that part of
 * what it receives. What a unit sends comes back to it from the far end 2 DELAY later, ECHO_DB
 * down (the talker's echo), and reaches the far meter once more after another round trip, twice
 * ECHO_DB down (the listener's echo, which the echo between two units measures).
 *
 * A box's codec runs on its own: while it is on a channel, a thread brings its stream up to now
 * every two milliseconds, also while the program does not poll it, so the line carries what the
 * DAC plays when it plays it and DELAY covers the thread's step. The thread ends with the
 * program.
 */
#define _GNU_SOURCE
#include <fcntl.h>
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#define RATE 64000                  /* line slots a second */
#define RING (8 * RATE)             /* line slots a side keeps */
#define DELAY 0.1                   /* seconds from one side's line to the other's meter */
#define ECHO_DB 30.0                /* echo return loss of each end's hybrid */

typedef struct { int64_t start, written; unsigned char exchange[64]; int16_t line[RING]; } side;

static char path[4096];
static int fd = -1;
static side *sides, *own, *far;
static pthread_t codec_clock;
static int clock_stop;

uint32_t FT_GetStatus(uint32_t h, uint32_t *rx, uint32_t *tx, uint32_t *ev);

/* The stream (handle 2 of ftd2xx.c) brought up to now, as its host's status query does. */
static void *codec_run(void *arg)
{
    uint32_t rx, tx, ev;
    while (!__atomic_load_n(&clock_stop, __ATOMIC_ACQUIRE)) {
        if (__atomic_load_n(&sides, __ATOMIC_RELAXED)) FT_GetStatus(2, &rx, &tx, &ev);
        usleep(2000);
    }
    return arg;
}

/* The clock ends with its host: when the process exits or the library is unloaded, before its
   code and data go. */
__attribute__((destructor)) static void codec_end(void)
{
    if (!codec_clock) return;
    __atomic_store_n(&clock_stop, 1, __ATOMIC_RELEASE);
    pthread_join(codec_clock, NULL);
}

static void leave(void)
{
    if (sides) munmap(sides, 2 * sizeof(side));
    if (fd >= 0) close(fd);
    sides = NULL; fd = -1; path[0] = 0;
}

/* Joins the channel that TDA9_CHANNEL names, or leaves the one it no longer names. */
static void join(void)
{
    const char *name = getenv("TDA9_CHANNEL");
    if (!name) name = "";
    if (!strcmp(name, path)) return;
    leave();
    if (!*name || strlen(name) >= sizeof path) return;
    strcpy(path, name);
    fd = open(name, O_RDWR | O_CREAT, 0666);
    if (fd < 0) return;
    if (ftruncate(fd, 2 * sizeof(side)) == 0)
        for (int i = 0; i < 2; i++) {
            struct flock l = { .l_type = F_WRLCK, .l_whence = SEEK_SET, .l_start = i, .l_len = 1 };
            if (fcntl(fd, F_SETLK, &l) == 0) {
                side *map = mmap(NULL, 2 * sizeof(side), PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
                if (map == MAP_FAILED) break;
                own = &map[i]; far = &map[1 - i];
                sides = map;
                if (!codec_clock) pthread_create(&codec_clock, NULL, codec_run, NULL);
                return;
            }
        }
    close(fd); fd = -1;                 /* no side: the name stays, so it is not tried again */
}

static int16_t clip(double v) { return v >= 32767 ? 32767 : v <= -32768 ? -32768 : (int16_t)lrint(v); }

/* The codec tick at time t (seconds) with sample *s, at fs ticks a second. On a channel the sample
   goes on the line with the echo of what arrives, and *s becomes what the other unit sent; returns
   1 when that is silence, 0 otherwise. Without a channel *s stays and -1 is returned. Called with
   ftd2xx.c's lock held. */
int channel_line(double t, double fs, int16_t *s)
{
    join();
    if (!sides) return -1;
    int64_t slot = (int64_t)((t - DELAY) * RATE), written = __atomic_load_n(&far->written, __ATOMIC_ACQUIRE);
    int silent = slot >= written || slot < written - RING || slot < far->start;
    double in = silent ? 0 : far->line[slot % RING];

    int64_t from = (int64_t)(t * RATE), to = (int64_t)((t + 1 / fs) * RATE);
    if (own->written < from - RATE / fs) own->start = from;  /* silent for more than a tick */
    double out = *s + in * pow(10.0, -ECHO_DB / 20);
    for (int64_t n = from; n < to; n++) own->line[n % RING] = clip(out);
    __atomic_store_n(&own->written, to, __ATOMIC_RELEASE);

    if (silent) return 1;
    *s = far->line[slot % RING];
    return 0;
}

/* The bytes that the exchange (exchange.c) keeps for this unit's line (far 0) or the other unit's
   (far 1), at time t: NULL off a channel, and for the other unit while it has sent nothing for a
   second. */
void *channel_exchange(double t, int far_side)
{
    if (!sides) return NULL;
    if (!far_side) return own->exchange;
    return __atomic_load_n(&far->written, __ATOMIC_ACQUIRE) >= (int64_t)((t - 1) * RATE) ? far->exchange : NULL;
}
