/*
 * Part of the stand-in for the TDA-9 analyzer box (see ftd2xx.c): the line on the analyzer's jack
 * and its properties, as the box's meter hears them while its generator is on the line. It is not
 * part of the analyzer or of the FTDI driver: it turns what the generator sends into the samples
 * that the line brings to the meter's input, and the meters compute every result from those.
 *
 * The relays that a phase sets choose what the meter hears (registers of ftd2xx.c); f(t) is what
 * a second unit at the far end sends (channel.c, TDA9_CHANNEL), nothing for one unit alone:
 *   - the line's balance, while the line module's relays take the longitudinal voltage
 *     (module LL, register 40, bit 0x10, set by the asymmetry phases with 0x99): the generator's
 *     transverse EMF, twice the level it gives into 600 ohm, comes back through the line's
 *     balance of BALANCE_DB: the meter hears 2 s(t) 10^(-46/20);
 *   - the two-wire port (module C9, register 6 not 0, register 10 zero), connected to the line
 *     by the PSTN module (register 40, bit 0x01): a 600 ohm line whose far end returns a tenth of
 *     what reaches it (-20 dB, a hybrid's echo) ECHO_MS after it was sent: the meter hears
 *     s(t) + 0.1 s(t - 20 ms) + f(t). In steady state this is the line's input impedance: at
 *     multiples of 50 Hz, whose periods 20 ms holds whole, 600 (1 + 0.1) / (1 - 0.1) = 733 ohm.
 *     With the port left open by the PSTN module (bit 0x01 clear: the impedance meter's
 *     reference phase) the meter hears the generator's EMF, 2 s(t);
 *   - the four-wire port (module C9, register 10 not 0): the receive pair brings f(t), or for
 *     one unit alone the transmit pair looped at the far end, s(t), unless the setting
 *     TDA9_LINE=open leaves that far end open; and the near-end crosstalk of the transmit pair,
 *     NEXT_DB below what is sent: the meter hears s(t) (or f(t)) + s(t) 10^(-60/20);
 *   - with no port on the line: f(t), or for one unit alone the generator looped back, s(t).
 * s(t) is what the generator gives into 600 ohm, on the scale of the meter's 0 dB range (the
 * generator writes its DAC on that scale, Gen_): in the range of gain g = +20, 0 or -10 dB the
 * meter's count is 10^(-g/20) times the sample, clipped at the full scale.
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define BALANCE_DB 46.0                /* longitudinal conversion loss of the line */
#define ECHO_DB 20.0                   /* the far end's echo return loss */
#define ECHO_MS 20.0                   /* round trip of the two-wire line */
#define NEXT_DB 60.0                   /* near-end crosstalk attenuation of the four-wire line */
#define HISTORY 4096                   /* samples sent, more than ECHO_MS at the codec's rates */

uint8_t box_register(int addr, int reg);   /* ftd2xx.c */

static int16_t sent[HISTORY];          /* what the generator sent, by tick */
static uint64_t last_tick = UINT64_MAX;
static int far_open, peer;

/* The meter's sample at tick `tick` of the stream (fs samples a second) while the generator sends
   s and the channel brings far (s itself with no channel), in the meter's range (0: +20 dBm,
   1: 0 dBm, 2: -10 dBm). */
int16_t line_adc(int16_t s, int16_t far, uint64_t tick, double fs, int range)
{
    static const double gain_dB[3] = { 20, 0, -10 };
    if (tick != last_tick + 1) {                      /* the stream (re)started: a new line */
        memset(sent, 0, sizeof sent);
        const char *f = getenv("TDA9_LINE"), *c = getenv("TDA9_CHANNEL");
        far_open = f && !strcmp(f, "open");
        peer = c && *c;
    }
    last_tick = tick;
    sent[tick % HISTORY] = s;
    double v;
    int two_wire = box_register(93, 6) && !box_register(93, 10);
    if (box_register(94, 40) & 0x10)
        v = 2 * s * pow(10.0, -BALANCE_DB / 20);
    else if (two_wire && !(box_register(95, 40) & 0x01))
        v = 2 * s;
    else if (two_wire) {
        uint64_t d = (uint64_t)(ECHO_MS * fs / 1000 + 0.5);
        v = s + (tick >= d ? sent[(tick - d) % HISTORY] : 0) * pow(10.0, -ECHO_DB / 20);
        if (peer) v += far;
    }
    else if (box_register(93, 10))
        v = (peer ? far : far_open ? 0 : s) + s * pow(10.0, -NEXT_DB / 20);
    else
        v = far;
    v *= pow(10.0, -gain_dB[range] / 20);
    return v >= 32767 ? 32767 : v <= -32768 ? -32768 : (int16_t)lrint(v);
}
