/*
 * Stand-in for the outside calibrator on the line of the TDA-9 analyzer modelled in ftd2xx.c: the
 * reference instrument that is connected to the analyzer's line jack for the calibrations of the
 * meter's input ranges (signals 882, 885, 888) and of the PSTN module's line voltage and current
 * meters (913, 916). The program does not talk to it: it puts a tone, a voltage and a current of
 * set values on the line, and the analyzer's meters measure them and compute the corrections.
 *
 * It is on while the environment variable TDA9_CALIBRATOR holds its settings, read each time the
 * device is opened: "L,F,U,I1,I2" or "L,F,U,I1,I2,T", numbers with a decimal point, e.g.
 * TDA9_CALIBRATOR=-5,1020,60,20,60
 *   L, F    the tone: level in dBm (600 ohm, 0 dBm = 0.7746 V rms) and frequency in Hz;
 *   U       the voltage in V that it applies to the open loop (on hook);
 *   I1, I2  the two currents in mA that it drives through the closed loop (off hook);
 *   T       how long it holds each point of the line, in s (8 if not given).
 *
 * The tone: while the generator's output is off the line, the meter's input hears the tone over
 * the line's noise floor. The meter takes an ADC count as _scl_Vp1 * 10^(g/20) volts, g = +20, 0
 * and -10 dB in its ranges +20, 0 and -10 dBm (FFT_class, Calc.InitFFT with no correction), where
 * _scl_Vp1 makes the full scale the peak of a +10 dBm sine; the generator writes its DAC on the
 * scale of the 0 dB range (Gen_). A tone of L dBm, whose peak is sqrt(2) * 0.7746 * 10^(L/20) V,
 * is therefore 32768 * 10^((L - 10 - g)/20) counts at its peak in the range the phase sets, and a
 * tone past the full scale clips (the ADC overloads).
 *
 * The line: on hook it is a voltage source, off hook a current source into the analyzer's loop,
 * whose voltage keeps the ratio that the line's own off-hook voltage and current have (8 V at
 * 30 mA). Like an operator following the screen, it steps through its points in the polarity
 * that the phases of the line calibrations ask for, holding each for T seconds: on hook +U, -U
 * (913: the positive voltage in phase 0, the negative in phase 1), off hook +I1, -I1, +I2, -I2
 * (916: phases 0 to 3), and round again. It starts from the first point when the analyzer first
 * measures the line after the device opened or after the loop opened or closed.
 */
#define _GNU_SOURCE
#include <locale.h>
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <time.h>

#define HOLD_S 8.0                                   /* default time a point is held */

static int on;
static double level_dBm, freq_Hz, volts, amps_mA[2], hold_s;
static double phase;                                 /* of the tone, in turns */
static int hook = -1;                                /* hook state of the last line measurement */
static struct timespec start;                        /* of the current sequence of points */

/* Reads the settings; called when the device opens. */
void calibrator_open(void)
{
    const char *s = getenv("TDA9_CALIBRATOR");
    double v[6] = { 0, 0, 0, 0, 0, HOLD_S };
    int n = 0;
    locale_t c = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
    char *end;
    while (s && *s && n < 6) {
        v[n++] = strtod_l(s, &end, c);
        if (end == s || (*end && *end != ',')) { n = -1; break; }
        s = *end ? end + 1 : end;
    }
    freelocale(c);
    on = n >= 5 && v[5] > 0;
    if (!on && n != 0) fprintf(stderr, "TDA9_CALIBRATOR: expected L,F,U,I1,I2[,T]\n");
    level_dBm = v[0]; freq_Hz = v[1]; volts = v[2]; amps_mA[0] = v[3]; amps_mA[1] = v[4]; hold_s = v[5];
    hook = -1;
}

/* The peak, in ADC counts of the meter's range (0: +20 dBm, 1: 0 dBm, 2: -10 dBm), of a tone of
   level_dBm on the line; the exchange (exchange.c) scales its tones with it too. */
double line_tone_peak(double level_dBm, int range)
{
    static const double gain_dB[3] = { 20, 0, -10 };
    double scl_Vp1 = sqrt(2.0) * pow(10.0, (10.0 - 2.2185) / 20.0) / 32768.0;
    return sqrt(2.0) * pow(10.0, (level_dBm - 2.2185) / 20.0) / (scl_Vp1 * pow(10.0, gain_dB[range] / 20.0));
}

/* The line input while the generator is off it: the noise sample plus the tone, in ADC counts of
   the meter's range at the sample rate fs. */
int16_t calibrator_tone(int16_t noise, double fs, int range)
{
    if (!on || fs <= 0) return noise;
    double s = noise + line_tone_peak(level_dBm, range) * sin(2 * M_PI * phase);
    phase += freq_Hz / fs;
    phase -= floor(phase);
    return s >= 32767 ? 32767 : s <= -32768 ? -32768 : (int16_t)lrint(s);
}

/* The line as the PSTN module measures it: the line's own voltage u (V) and current i_mA are
   replaced by the calibrator's point while it is on. */
void calibrator_line(int off_hook, double *u, double *i_mA)
{
    struct timespec now;
    if (!on) return;
    clock_gettime(CLOCK_MONOTONIC, &now);
    off_hook = off_hook != 0;
    if (off_hook != hook) { hook = off_hook; start = now; }
    double t = (now.tv_sec - start.tv_sec) + (now.tv_nsec - start.tv_nsec) / 1e9;
    int point = (int)(t / hold_s) % (off_hook ? 4 : 2);
    double sign = point % 2 ? -1 : 1;
    if (off_hook) {
        double r_kohm = *u / *i_mA;
        *i_mA = sign * amps_mA[point / 2];
        *u = *i_mA * r_kohm;
    } else *u = sign * volts;
}
