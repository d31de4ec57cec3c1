/*
 * Stand-in for PESQ_DLL_WinCE.dll (ITU-T P.862 speech quality), mapped to libpesq.so by the
 * program's config. No P.862 implementation is available to the build, so this library gives
 * no MOS: PESQ_MOS and PESQ_LQ are the program's "no value" marker (-1e8). From the reference
 * (Src) and the received (Deg) signal it computes what it can: the level difference, the delay
 * by cross-correlation (per 16 ms step, its histogram, spread and deviation), the signal level
 * over time, the frequency response, and the frames that were lost or badly matched.
 * Only the entry points the meters call are here: start_pesq_buff_struct(ref RESULT_INFO),
 * get_States and set_Exites (Met_.cs). RESULT_INFO mirrors CommonData.Setting.RESULT_INFO
 * field by field (sequential layout).
 *
 * Units: Src is scaled so that its peak is the peak of a sine of P862_gen_peak_dBm (as the
 * generator sends it); Deg holds ADC counts of the input range whose gain is P862_met_scale_dB
 * (Setting.fMet_Max_L), full scale (32768) being the peak of a +10 dBm sine at 0 dB (the scale of
 * FFT_class). 0 dBm = 0.7746 V (1 mW in 600 Ohm).
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
	int Fs_Hz;
	int Compress;
	float *Src;
	float *Deg;
	int szSrc;
	int szDeg;
	float *Src_VAD;
	float *Deg_VAD;
	int szSrc_VAD;
	int szDeg_VAD;
	float *Src_logVAD;
	float *Deg_logVAD;
	float *Src_logVAD_s;
	float *Deg_logVAD_s;
	int szSrc_logVAD;
	int szDeg_logVAD;
	int szSrc_logVAD_ret;
	int szDeg_logVAD_ret;
	float *P862_AFC_Hz;
	float *P862_AFC_dB;
	int P862_AFC_size;
	int P862_AFC_size_ret;
	float *P862_Delay_ms;
	float *P862_Delay_s;
	int P862_Delay_size;
	int P862_Delay_size_ret;
	float *P862_DelayHist_ms;
	float *P862_DelayHist_pc;
	int P862_DelayHist_size;
	int P862_DelayHist_size_ret;
	unsigned char *P862_frame_is_bad_flg;
	float *P862_frame_is_bad_s;
	int P862_frame_is_bad_size;
	int P862_frame_is_bad_size_ret;
	unsigned char *P862_frame_was_skipped_flg;
	float *P862_frame_was_skipped_s;
	int P862_frame_was_skipped_size;
	int P862_frame_was_skipped_size_ret;
	void *Reserv;
	float Met_AFC_Hz;
	float P862_gen_peak_dBm;
	float P862_met_scale_dB;
	float PESQ_MOS;
	float PESQ_LQ;
	float P862_att_dB;
	float P862_Delay_std_ms;
	float P862_Delay_ptp_ms;
	float P862_frame_is_bad_1;
	float P862_frame_was_skipped_1;
} RESULT_INFO;

#define NO_VALUE (-1e8f)
#define SEARCHBUFFER 75
#define AFC_FFT 256

static volatile int State;
static volatile int bExit;

void get_States(int *state) { *state = State; }

void set_Exites(int exit) { bExit = exit; }

/* peak of a sine of L dBm, V */
static double peak_V(double L_dBm) { return sqrt(2.0) * 0.7746 * pow(10.0, L_dBm / 20.0); }

static double mW_dBm(double mW) { return 10.0 * log10(mW > 1e-16 ? mW : 1e-16); }

/* mean power of x[i0..i0+n) in mW (600 Ohm); samples outside 0..sz are silence */
static double power_mW(const double *x, int sz, int i0, int n)
{
	double s = 0;
	int i;
	for (i = i0; i < i0 + n; ++i)
		if (i >= 0 && i < sz) s += x[i] * x[i];
	return s / n / 0.6;
}

/* correlation of s[i0..i0+n) with d shifted by lag, normalised when norm != 0 */
static double xcorr(const double *s, int szs, const double *d, int szd, int i0, int n, int lag, int norm)
{
	double c = 0, es = 0, ed = 0;
	int i;
	for (i = i0; i < i0 + n; ++i)
	{
		double a = (i >= 0 && i < szs) ? s[i] : 0;
		double b = (i + lag >= 0 && i + lag < szd) ? d[i + lag] : 0;
		c += a * b; es += a * a; ed += b * b;
	}
	if (!norm) return c;
	return (es > 0 && ed > 0) ? c / sqrt(es * ed) : 0;
}

/* in-place radix-2 FFT of n (power of 2) points */
static void fft(double *re, double *im, int n)
{
	int i, j, k, len;
	for (i = 1, j = 0; i < n; ++i)
	{
		for (k = n >> 1; j & k; k >>= 1) j ^= k;
		j |= k;
		if (i < j)
		{
			double t = re[i]; re[i] = re[j]; re[j] = t;
			t = im[i]; im[i] = im[j]; im[j] = t;
		}
	}
	for (len = 2; len <= n; len <<= 1)
		for (i = 0; i < n; i += len)
			for (k = 0; k < len / 2; ++k)
			{
				double c = cos(2 * M_PI * k / len), s = -sin(2 * M_PI * k / len);
				int a = i + k, b = a + len / 2;
				double tr = re[b] * c - im[b] * s, ti = re[b] * s + im[b] * c;
				re[b] = re[a] - tr; im[b] = im[a] - ti;
				re[a] += tr; im[a] += ti;
			}
}

/* level over time: one point per Downsample samples, dBm, and the power above the silence
   threshold (VAD) */
static int level_VAD(const double *x, int sz, int ds, int Fs, float *logVAD, float *logVAD_s,
	float *VAD, int szVAD, int cap)
{
	int n = sz / ds, i;
	if (n > cap) n = cap;
	for (i = 0; i < n; ++i)
	{
		double p = power_mW(x, sz, i * ds, ds);
		logVAD[i] = (float)mW_dBm(p);
		logVAD_s[i] = (float)i * ds / Fs;
		if (VAD != NULL && i < szVAD) VAD[i] = p > 1e-7 ? (float)p : 0;
	}
	return n;
}

int start_pesq_buff_struct(RESULT_INFO *r)
{
	int Fs = r->Fs_Hz > 0 ? r->Fs_Hz : 8000;
	int ds = Fs >= 16000 ? 64 : 32;
	int szs = r->szSrc, szd = r->szDeg, i, j, k;
	double *s = malloc(sizeof(double) * (szs > 0 ? szs : 1));
	double *d = malloc(sizeof(double) * (szd > 0 ? szd : 1));
	double smax = 0, scl;
	int ns, nd, lag = 0, best_lag = 0;
	double best = -1;

	State = 0;
	bExit = 0;
	r->PESQ_MOS = NO_VALUE;
	r->PESQ_LQ = NO_VALUE;
	r->P862_att_dB = NO_VALUE;
	r->P862_Delay_std_ms = NO_VALUE;
	r->P862_Delay_ptp_ms = NO_VALUE;
	r->P862_frame_is_bad_1 = NO_VALUE;
	r->P862_frame_was_skipped_1 = NO_VALUE;
	r->szSrc_logVAD_ret = r->szDeg_logVAD_ret = 0;
	r->P862_AFC_size_ret = r->P862_Delay_size_ret = r->P862_DelayHist_size_ret = 0;
	r->P862_frame_is_bad_size_ret = r->P862_frame_was_skipped_size_ret = 0;

	/* volts */
	for (i = 0; i < szs; ++i) if (fabs(r->Src[i]) > smax) smax = fabs(r->Src[i]);
	scl = smax > 0 ? peak_V(r->P862_gen_peak_dBm) / smax : 0;
	for (i = 0; i < szs; ++i) s[i] = r->Src[i] * scl;
	scl = peak_V(10.0 + r->P862_met_scale_dB) / 32768.0;
	for (i = 0; i < szd; ++i) d[i] = r->Deg[i] * scl;

	r->szSrc_logVAD_ret = level_VAD(s, szs, ds, Fs, r->Src_logVAD, r->Src_logVAD_s, r->Src_VAD, r->szSrc_VAD, r->szSrc_logVAD);
	r->szDeg_logVAD_ret = level_VAD(d, szd, ds, Fs, r->Deg_logVAD, r->Deg_logVAD_s, r->Deg_VAD, r->szDeg_VAD, r->szDeg_logVAD);
	State = 10;

	/* coarse delay: cross-correlation of the power envelopes (16 ms windows, one point per
	   Downsample samples), normalised by the received envelope it overlaps (the received signal
	   also holds the DTMF marks around the reference), then the sample lag of the best normalised
	   correlation within four points of it */
	ns = szs / ds;
	nd = szd / ds;
	if (ns > 0 && nd > 0)
	{
		double *es = malloc(sizeof(double) * ns), *ed = malloc(sizeof(double) * nd);
		for (i = 0; i < ns; ++i) es[i] = power_mW(s, szs, i * ds, 4 * ds);
		for (i = 0; i < nd; ++i) ed[i] = power_mW(d, szd, i * ds, 4 * ds);
		for (lag = -ns + 1; lag < nd && !bExit; ++lag)
		{
			double c = 0, e = 0;
			for (i = 0; i < ns; ++i)
				if (i + lag >= 0 && i + lag < nd) { c += es[i] * ed[i + lag]; e += ed[i + lag] * ed[i + lag]; }
			if (e > 0) c /= sqrt(e);
			if (c > best) { best = c; best_lag = lag; }
		}
		free(es);
		free(ed);
		best = -1e300;
		lag = best_lag * ds;
		for (k = (best_lag - 4) * ds; k <= (best_lag + 4) * ds && !bExit; ++k)
		{
			double c = xcorr(s, szs, d, szd, 0, szs, k, 1);
			if (c > best) { best = c; lag = k; }
		}
	}
	State = 40;

	/* level difference over the aligned signals */
	{
		double ps = power_mW(s, szs, 0, szs > 0 ? szs : 1), pd = 0;
		for (i = 0; i < szs; ++i)
			if (i + lag >= 0 && i + lag < szd) pd += d[i + lag] * d[i + lag];
		pd = pd / (szs > 0 ? szs : 1) / 0.6;
		if (ps > 0 && pd > 0) r->P862_att_dB = (float)(mW_dBm(ps) - mW_dBm(pd));
	}

	/* delay per 16 ms step of the reference: local correlation peak within +-8 ms of the
	   overall delay, over a 64 ms window of the active reference */
	{
		int step = (int)(0.016f * Fs + 0.5f), win = 4 * step, dl = step / 2;
		int n = r->P862_Delay_size, cnt = 0;
		double pmax = 0, sum = 0, sum2 = 0, dmin = 1e9, dmax = -1e9;
		for (j = 0; j * step < szs; ++j)
		{
			double p = power_mW(s, szs, j * step, win);
			if (p > pmax) pmax = p;
		}
		for (j = 0; j < n && !bExit; ++j)
		{
			int i0 = j * step - win / 2 + step / 2, l = lag;
			double dly;
			if (power_mW(s, szs, i0, win) > pmax * 1e-3)
			{
				double cb = -2;
				for (k = lag - dl; k <= lag + dl; ++k)
				{
					double c = xcorr(s, szs, d, szd, i0, win, k, 1);
					if (c > cb) { cb = c; l = k; }
				}
				dly = 1000.0 * l / Fs;
				sum += dly; sum2 += dly * dly; ++cnt;
				if (dly < dmin) dmin = dly;
				if (dly > dmax) dmax = dly;
			}
			dly = 1000.0 * l / Fs;
			r->P862_Delay_ms[j] = (float)dly;
			r->P862_Delay_s[j] = (float)j * step / Fs;
			State = 40 + 30 * j / n;
		}
		r->P862_Delay_size_ret = j;
		if (cnt > 0)
		{
			double m = sum / cnt;
			r->P862_Delay_ptp_ms = (float)(dmax - dmin);
			r->P862_Delay_std_ms = (float)sqrt(fabs(sum2 / cnt - m * m));
		}
		/* histogram: 1 ms bins centred on the overall delay, percent of the active steps */
		n = r->P862_DelayHist_size;
		for (i = 0; i < n; ++i)
		{
			r->P862_DelayHist_ms[i] = (float)(1000.0 * lag / Fs + i - n / 2);
			r->P862_DelayHist_pc[i] = 0;
		}
		for (j = 0; j < r->P862_Delay_size_ret && cnt > 0; ++j)
		{
			int i0 = j * step - win / 2 + step / 2;
			if (power_mW(s, szs, i0, win) > pmax * 1e-3)
			{
				i = (int)floor(r->P862_Delay_ms[j] - 1000.0 * lag / Fs + n / 2 + 0.5);
				if (i >= 0 && i < n) r->P862_DelayHist_pc[i] += 100.0f / cnt;
			}
		}
		r->P862_DelayHist_size_ret = n;
	}
	State = 70;

	/* frames of 4 Downsample: lost (received more than 20 dB below the expected level) and bad
	   (matched with a correlation below 0.5) */
	{
		int fl = 4 * ds, n = r->P862_frame_is_bad_size, bad = 0, lost = 0;
		double pmax = 0, att = r->P862_att_dB != NO_VALUE ? pow(10.0, r->P862_att_dB / 10.0) : 1;
		for (j = 0; j < n; ++j)
		{
			double p = power_mW(s, szs, SEARCHBUFFER * ds + j * fl, fl);
			if (p > pmax) pmax = p;
		}
		if (r->P862_frame_was_skipped_size < n) n = r->P862_frame_was_skipped_size;
		for (j = 0; j < n && !bExit; ++j)
		{
			int i0 = SEARCHBUFFER * ds + j * fl;
			double ps = power_mW(s, szs, i0, fl), pd = power_mW(d, szd, i0 + lag, fl);
			int is_lost = 0, is_bad = 0;
			if (ps > pmax * 1e-3)
			{
				if (pd * att < ps * 1e-2) is_lost = 1;
				else if (xcorr(s, szs, d, szd, i0, fl, lag, 1) < 0.5) is_bad = 1;
			}
			r->P862_frame_is_bad_flg[j] = (unsigned char)is_bad;
			r->P862_frame_was_skipped_flg[j] = (unsigned char)is_lost;
			r->P862_frame_is_bad_s[j] = r->P862_frame_was_skipped_s[j] = (float)i0 / Fs;
			bad += is_bad;
			lost += is_lost;
		}
		r->P862_frame_is_bad_size_ret = r->P862_frame_was_skipped_size_ret = j;
		r->P862_frame_is_bad_1 = (float)bad;
		r->P862_frame_was_skipped_1 = (float)lost;
	}
	State = 85;

	/* frequency response: received over sent power per band (frames of AFC_FFT samples, Hann
	   window), relative to the band of Met_AFC_Hz; bands without reference power have no value */
	{
		double re[AFC_FFT], im[AFC_FFT], ps[AFC_FFT / 2], pd[AFC_FFT / 2], pmax = 0, g0 = 0;
		int n = r->P862_AFC_size < AFC_FFT / 2 ? r->P862_AFC_size : AFC_FFT / 2, k0;
		memset(ps, 0, sizeof(ps));
		memset(pd, 0, sizeof(pd));
		for (i = 0; i + AFC_FFT <= szs && !bExit; i += AFC_FFT / 2)
		{
			for (k = 0; k < AFC_FFT; ++k)
			{
				re[k] = s[i + k] * (0.5 - 0.5 * cos(2 * M_PI * k / AFC_FFT));
				im[k] = 0;
			}
			fft(re, im, AFC_FFT);
			for (k = 0; k < AFC_FFT / 2; ++k) ps[k] += re[k] * re[k] + im[k] * im[k];
			for (k = 0; k < AFC_FFT; ++k)
			{
				int m = i + k + lag;
				re[k] = (m >= 0 && m < szd ? d[m] : 0) * (0.5 - 0.5 * cos(2 * M_PI * k / AFC_FFT));
				im[k] = 0;
			}
			fft(re, im, AFC_FFT);
			for (k = 0; k < AFC_FFT / 2; ++k) pd[k] += re[k] * re[k] + im[k] * im[k];
		}
		for (k = 0; k < AFC_FFT / 2; ++k) if (ps[k] > pmax) pmax = ps[k];
		k0 = (int)(r->Met_AFC_Hz * AFC_FFT / Fs + 0.5);
		if (k0 >= 0 && k0 < AFC_FFT / 2 && ps[k0] > 0 && pd[k0] > 0) g0 = 10 * log10(pd[k0] / ps[k0]);
		for (k = 0; k < n; ++k)
		{
			r->P862_AFC_Hz[k] = (float)k * Fs / AFC_FFT;
			r->P862_AFC_dB[k] = (ps[k] > pmax * 1e-6 && pd[k] > 0) ? (float)(10 * log10(pd[k] / ps[k]) - g0) : NO_VALUE;
		}
		r->P862_AFC_size_ret = n;
	}

	free(s);
	free(d);
	State = 100;
	return bExit ? -1 : 0;
}
