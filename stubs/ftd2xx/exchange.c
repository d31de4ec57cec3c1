/*
 * Part of the stand-in for the TDA-9 analyzer box (see ftd2xx.c): a plain telephone exchange at
 * the other end of the box's line, which is then a subscriber line of the telephone network, for
 * the tests of the line and of calls. It is not part of the analyzer or of the FTDI driver.
 *
 * It is on while the setting TDA9_EXCHANGE, read when the device opens, holds the number of this
 * unit's line and, after a comma, a number that the exchange has as busy, e.g.
 * TDA9_EXCHANGE=201,299. Without it the line is what ftd2xx.c and channel.c make it. With it:
 *   - On hook (PSTN module register 40 bit 0x10 clear) the meter hears the line's noise floor and
 *     the module measures the exchange's battery (ftd2xx.c: 48 V; off hook 8 V and 30 mA).
 *   - Off hook the exchange sends dial tone until the first digit. It takes the digits that the
 *     unit dials: the module's pulse dialling (writing register 46, the count of digits held two
 *     to a byte, low nibble first, in registers 48 on, starts it: before each digit the pause of
 *     register 45 in 10 ms, then a pulse of registers 43 + 44 ms per unit of the digit, 10 for 0;
 *     register 47 reads 1 until the last digit is sent, then 0), or the DTMF that the generator
 *     sends, decoded from its samples.
 *   - The number is complete when the digits dialled end with a number the exchange knows (a
 *     code dialled before it selects nothing), or when no digit has come for 2 s. This line's own
 *     number or the busy number gets busy tone. The number of the other unit on the channel
 *     (TDA9_CHANNEL, whose TDA9_EXCHANGE names its own number) rings that unit, or gets busy tone
 *     while its line is off hook; the caller hears ringback until it answers, then the two units
 *     hear each other, and when one hangs up the other hears busy tone. Any other number gets
 *     ringback and no answer.
 *   - A line that is rung hears the ringing on its meter's input and its module measures the
 *     ringing voltage during the bursts; module register 41 (line status) reads 1 while the call
 *     rings, else 0. Going off hook answers. With register 42 at n > 0 the module answers by itself
 *     (sets bit 0x10 of register 40) at the end of the n-th burst.
 * The tones are the ones the meters detect: 425 Hz at -10 dBm, dial tone continuous, ringback 1 s
 * on and 4 s off, busy 0.35 s on and 0.35 s off; the ringing is 25 Hz, 90 V rms, 1 s on and 4 s
 * off, and reaches the meter's input 26.55 dB down (the meters of the incoming call add it back).
 *
 * The two units' exchange keeps the state of each line in that unit's part of the channel file
 * (channel.c), written by that unit only: its number, whether it is off hook, the number it calls
 * and whether that call rings, whether it answered the other unit's call.
 */
#define _GNU_SOURCE
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define TONE_HZ 425.0
#define TONE_DBM -10.0
#define BUSY_S 0.35                 /* busy tone: on and off */
#define CADENCE_S 5.0               /* ringback and ringing: 1 s on in every 5 s */
#define RING_HZ 25.0
#define RING_V 90.0
#define RING_PATH_DB 26.55          /* from the line to the meter's input */
#define DIGIT_TIMEOUT_S 2.0

typedef struct {                    /* a line, in its unit's part of the channel file */
    char number[16];                /* its own number */
    char calling[16];               /* the number it dialled, once complete */
    int32_t off_hook;
    int32_t ring;                   /* its call rings the other unit */
    int32_t answered;               /* it answered the other unit's call */
    double since;                   /* when its call was complete (s, CLOCK_MONOTONIC) */
} line_state;

enum { IDLE, DIAL, DIGITS, CALL, ANSWERED };
enum { OTHER, BUSY, FAR };

static int on, state, kind, talked;
static char busy_number[16], dialled[32];
static double last_digit;
static uint8_t *pstn;               /* the PSTN module's registers (ftd2xx.c) */
static line_state me;
/* pulse dialling: the digits and the time each is sent */
static char pulse_digit[32];
static double pulse_done[32];
static int pulse_n, pulse_next;
/* DTMF detection: Goertzel filters over blocks of 25.6 ms */
static const double dtmf_hz[8] = { 697, 770, 852, 941, 1209, 1336, 1477, 1633 };
static double q1[8], q2[8], energy;
static int block_n;
static char held;

void *channel_exchange(double t, int far_side);
double line_tone_peak(double level_dBm, int range);
int16_t line_noise(void);

static double now(void)
{
    struct timespec n;
    clock_gettime(CLOCK_MONOTONIC, &n);
    return n.tv_sec + n.tv_nsec / 1e9;
}

static int ends_with(const char *s, const char *tail)
{
    size_t a = strlen(s), b = strlen(tail);
    return b && a >= b && !strcmp(s + a - b, tail);
}

/* Reads the setting; called when the device opens, with the module's registers. */
void exchange_open(uint8_t *pstn_regs)
{
    const char *s = getenv("TDA9_EXCHANGE");
    pstn = pstn_regs;
    on = s && *s;
    memset(&me, 0, sizeof me);
    busy_number[0] = 0;
    if (on) {
        size_t n = strcspn(s, ",");
        if (n >= sizeof me.number) n = sizeof me.number - 1;
        memcpy(me.number, s, n);
        if (s[n]) strncpy(busy_number, s + n + 1, sizeof busy_number - 1);
    }
    state = IDLE;
    pulse_n = pulse_next = 0;
}

static line_state *far_line(double t) { return on ? channel_exchange(t, 1) : NULL; }

/* The other unit's call rings this line. */
static int rung(line_state *far) { return far && far->ring && far->off_hook && ends_with(far->calling, me.number); }

static int burst(double since, double t) { return fmod(t - since, CADENCE_S) < 1.0; }

static void complete(double t, int how)
{
    strcpy(me.calling, dialled);
    kind = how;
    talked = 0;
    me.since = t;
    state = CALL;
}

/* A digit reaches the exchange. */
static void digit(char c, double t, line_state *far)
{
    if (state != DIAL && state != DIGITS) return;
    size_t n = strlen(dialled);
    if (n + 1 < sizeof me.calling) dialled[n] = c, dialled[n + 1] = 0;
    state = DIGITS;
    last_digit = t;
    if (ends_with(dialled, me.number) || ends_with(dialled, busy_number)) complete(t, BUSY);
    else if (far && ends_with(dialled, far->number)) complete(t, far->off_hook ? BUSY : FAR);
}

/* A register of the PSTN module written: 46 starts the pulse dialling of its digits. */
void exchange_write(int reg, uint8_t v)
{
    static const char keys[] = "D1234567890*#ABC";
    if (!on || reg != 46) return;
    double t = now();
    pulse_n = pulse_next = 0;
    for (int k = 0; k < v && k < 32; k++) {
        int code = pstn[48 + k / 2] >> (k % 2 * 4) & 15, pulses = code >= 1 && code <= 10 ? code : 0;
        t += pstn[45] * 0.01 + pulses * (pstn[43] + pstn[44]) / 1000.0;
        pulse_digit[pulse_n] = keys[code];
        pulse_done[pulse_n++] = t;
    }
    pstn[47] = pulse_n > 0;
}

/* The DTMF that the unit sends, one sample x at a time. */
static void dtmf(int16_t x, double fs, double t, line_state *far)
{
    static const char keys[] = "123A456B789C*0#D";
    int size = (int)(fs * 0.0256), r = 0, c = 4;
    double p[8];
    for (int k = 0; k < 8; k++) {
        double q0 = 2 * cos(2 * M_PI * dtmf_hz[k] / fs) * q1[k] - q2[k] + x;
        q2[k] = q1[k];
        q1[k] = q0;
    }
    energy += (double)x * x;
    if (++block_n < size) return;
    for (int k = 0; k < 8; k++) {
        p[k] = (q1[k] * q1[k] + q2[k] * q2[k] - 2 * cos(2 * M_PI * dtmf_hz[k] / fs) * q1[k] * q2[k]) * 2 / size;
        if (k < 4 && p[k] > p[r]) r = k;
        if (k >= 4 && p[k] > p[c]) c = k;
        q1[k] = q2[k] = 0;
    }
    char key = 0;
    /* a pair, one tone of each group well above the others, that holds most of the power */
    if (energy > size * 5000.0 && p[r] + p[c] > 0.6 * energy) {
        key = keys[r * 4 + c - 4];
        for (int k = 0; k < 8; k++)
            if (k != r && k != c && p[k] * 4 > (k < 4 ? p[r] : p[c])) key = 0;
    }
    if (key && key != held) digit(key, t, far);
    held = key;
    energy = 0;
    block_n = 0;
}

/* The state of the line at time t. */
static void update(double t, line_state *far)
{
    int hook = (pstn[40] & 0x10) != 0;
    if (!hook && pstn[42] && rung(far) && t - far->since >= (pstn[42] - 1) * CADENCE_S + 1) {
        pstn[40] |= 0x10;
        hook = 1;
    }
    if (hook != me.off_hook) {
        state = !hook ? IDLE : rung(far) ? ANSWERED : DIAL;
        dialled[0] = me.calling[0] = 0;
        me.ring = 0;
        me.answered = state == ANSWERED;
        me.off_hook = hook;
        held = 0;
        block_n = 0;
        energy = 0;
        memset(q1, 0, sizeof q1);
        memset(q2, 0, sizeof q2);
        if (!hook) pulse_n = pulse_next = 0;
    }
    pstn[41] = !hook && rung(far);
    while (pulse_next < pulse_n && pulse_done[pulse_next] <= t) digit(pulse_digit[pulse_next++], t, far);
    pstn[47] = pulse_next < pulse_n;
    if (state == DIGITS && t - last_digit >= DIGIT_TIMEOUT_S) complete(t, OTHER);
    /* the other unit joined the channel after the call was complete */
    if (state == CALL && kind == OTHER && far && ends_with(me.calling, far->number)) {
        kind = far->off_hook ? BUSY : FAR;
        me.since = t;
    }
    if (state == CALL && kind == FAR) {
        if (far && far->answered && far->off_hook) talked = 1;
        me.ring = !talked;
    }
    line_state *shared = channel_exchange(t, 0);
    if (shared) memcpy(shared, &me, sizeof me);
}

/* The codec tick at time t (s) at fs ticks a second: sent is what the unit sends, heard what the
   line brings back from the other unit (or the unit's own sample, off a channel). Returns what the
   meter takes, in ADC counts of the meter's range (0: +20 dBm, 1: 0 dBm, 2: -10 dBm); heard
   itself while the exchange is off. */
int16_t exchange_line(double t, double fs, int16_t sent, int16_t heard, int range)
{
    if (!on || fs <= 0) return heard;
    line_state *far = far_line(t);
    update(t, far);
    double s = line_noise(), tone = line_tone_peak(TONE_DBM, range) * sin(2 * M_PI * TONE_HZ * t);
    if (!me.off_hook) {
        if (pstn[41] && burst(far->since, t))
            s += line_tone_peak(20 * log10(RING_V / 0.7746) - RING_PATH_DB, range) * sin(2 * M_PI * RING_HZ * t);
    } else if (state == DIAL || state == DIGITS) {
        dtmf(sent, fs, t, far);
        if (state == DIAL) s += tone;
    } else if (state == ANSWERED) {
        if (far && far->off_hook && ends_with(far->calling, me.number)) s = heard;
        else if (fmod(t, 2 * BUSY_S) < BUSY_S) s += tone;
    } else if (state == CALL) {
        if (kind == FAR && talked && far && far->answered && far->off_hook) s = heard;
        else if (kind == BUSY || talked) s += fmod(t, 2 * BUSY_S) < BUSY_S ? tone : 0;
        else if (burst(me.since, t)) s += tone;
    }
    return s >= 32767 ? 32767 : s <= -32768 ? -32768 : (int16_t)lrint(s);
}

/* The line voltage u (V) that the PSTN module measures: the ringing's during a burst. */
void exchange_ringing(double *u)
{
    if (!on) return;
    double t = now();
    line_state *far = far_line(t);
    if (!me.off_hook && rung(far) && burst(far->since, t)) *u = RING_V;
}
