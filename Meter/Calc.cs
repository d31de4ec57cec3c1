/*
 * Computes voice-band (300–3400 Hz) measurements from ADC samples. The sine, two-tone, O131,
 * noise, multitone and DTMF routines read per-bin power from the shared FFT object and interpolate
 * peaks with noline01. They leave their results in static fields, where -99999999 (equal to -1e8
 * as a float) marks a value not measured. Init_of_Fs_parametrs must run first, because every
 * *_Init converts Hz to bins with T_s, and each *_Rx calls its *_Init while its flag is 0.
 * Time-chart routines build per-frame frequency, level and SNR charts, which PulseDetct scans
 * backward for pulses; ClassQ and SetResult keep running statistics and store results with norm
 * verdicts in CommonData.MetPar.Val.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using CommonData;
using Signal_Processing;

namespace Meter
{
	public static class Calc
	{
		#region DTMF01_Rcgn
		/// <summary>
		/// Maps a tone pair to a symbol code: DTMF_Rx looks up index HF + 4·LF, where LF and HF
		/// index DTMF_LFnom_Hz and DTMF_HFnom_Hz. DTMF_01_rcgn turns codes 10–15 into A, B, C, D, *
		/// and #. For example LF 941 Hz (index 3) with HF 1477 Hz (index 2) gives entry 14, which
		/// holds code 15, shown as "#".
		/// </summary>
		public static int[] DTMF_dig = new int[] { 1, 2, 3, 10, 4, 5, 6, 11, 7, 8, 9, 12, 14, 0, 15, 13 };
		/// <summary>
		/// Default used when DTMF_0_rcgn initialises itself: the power summed over its two tone
		/// windows must exceed this many mW.
		/// </summary>
		public static float DTMF_0_rcgn_Sign_min_init_mW = 3.16E-04f; // -35 dBm
		public static float DTMF_0_rcgn_SNR__min_init_1 = 10f; // 10 раз по мощности
		/// <summary>
		/// Default minimum tone duration in seconds; DTMF_0_rcgn_Init raises any value shorter than
		/// three frame periods to three frame periods.
		/// </summary>
		public static float DTMF_0_rcgn_Sign_min_init_s = 1f;
		/// <summary>
		/// Fraction of the minimum duration used as the time constant of the detection smoother, so
		/// a 1 s minimum gives a 0.33 s time constant.
		/// </summary>
		public static float DTMF_0_rcgn_Sign_avr = 0.33f;

		public static string strFname = "DTMF_01_rcgn.txt";
		#endregion
		#region Spectr_Met
		/// <summary>
		/// Nominal low-group and high-group frequencies. Their index order fixes the layout of
		/// DTMF_dig and of the per-tone bin tables built in DTMF_Rx_init.
		/// </summary>
		public static float[] DTMF_LFnom_Hz = new float[] { 697, 770, 852, 941 };
		public static float[] DTMF_HFnom_Hz = new float[] { 1209, 1336, 1477, 1633 };
		#endregion
		#region CLASS-Q
		/// <summary>
		/// SNR floor that CheckPulseDetct passes to TimeChartProc. At 0 dB no frame is blanked,
		/// because TimeChartProc first raises negative SNR to 0 and then blanks only frames
		/// strictly below the threshold.
		/// </summary>
		public static float SigSum_SNRthresh_dB = 0f;

		public static float SigRcgnRing_Tim_s = 15f;
		public static float SigRcgnRing_SNR_dB = 5f;
		public static float SigRcgnRing__dF_Hz = 3f;

		public static float SigRcgnOS_Tim_s = 1f;
		public static float SigRcgnOS_SNR_dB = 5f;
		public static float SigRcgnOS__dF_Hz = 20f;

		public static float SigRcgnSKPV_Tim_s = 9f;
		public static float SigRcgnSKPV_SNR_dB = 5f;
		public static float SigRcgnSKPV__dF_Hz = 20f;

		/// <summary>
		/// CheckPulseDetct passes the busy-tone SNR and frequency tolerance of this group to
		/// PulseDetct as Detct_dB and Detct_Hz.
		/// </summary>
		public static float SigRcgnBusy_Tim_s = 8f;
		public static float SigRcgnBusy_SNR_dB = 5f;
		public static float SigRcgnBusy__dF_Hz = 20f;

		public static float SigRcgnAT3_SNR_dB = 5f;
		public static float SigRcgnAT3__dF_Hz = 20f;
		/// <summary>
		/// Set by PulseDetct: time of the first end mark found in a cadence match, and 0 when a
		/// steady tone is accepted.
		/// </summary>
		public static float Signal_Fal_s = 0f;
		#endregion
		#region Filter
		/// <summary>
		/// Lookup pair for noline01, used by every spectral peak interpolator. F_dP holds the ratio
		/// of the larger neighbour bin to the peak bin (0.25 to 1), and F_dF at the same index
		/// holds the fractional bin offset (0 to 0.5). A ratio of 1 puts the tone halfway between
		/// the bins and yields 0.5; a ratio at or below the first entry yields 0, because noline01
		/// returns Y[0] there.
		/// </summary>
		public static float[]	F_dP = {
			     0.25018317f, 0.25610098f, 0.26213536f, 0.2682886f ,0.27456275f, 0.28096044f,
			     0.2874837f , 0.29413515f, 0.3009172f , 0.30783233f, 0.31488326f, 0.3220725f,
			     0.3294027f ,	0.33687684f, 0.34449753f, 0.35226774f, 0.36019042f, 0.36826846f, 0.3765052f,
			     0.38490358f, 0.39346698f, 0.4021986f , 0.4111019f , 0.42018026f, 0.42943743f, 0.43887663f,
			     0.448502f	, 0.45831713f, 0.46832594f, 0.47853246f, 0.48894066f, 0.4995549f, 0.5103794f,
			     0.5214184f , 0.5326766f , 0.54415846f, 0.5558687f ,0.56781226f, 0.579994f,
			     0.5924191f, 0.60509276f, 0.61802006f, 0.631207f, 0.6446586f, 0.6583809f, 0.67238f, 0.68666154f,
			     0.70123196f, 0.7160975f, 0.7312649f, 0.7467407f, 0.7625317f, 0.7786453f, 0.7950885f, 0.8118687f,
			     0.8289938f, 0.84647125f, 0.86430967f, 0.8825167f, 0.90110147f, 0.92007214f, 0.939438f, 0.9592082f,
			     0.9793924f, 1f };

		/// <summary>
		/// 65 evenly spaced offsets from 0 to 0.5 bin in steps of 1/128, one per entry of F_dP.
		/// Both tables must keep the same length, since callers pass F_dP.Length as the size.
		/// </summary>
		public static float[]	F_dF = {
			     0f, 0.0078125f, 0.015625f, 0.0234375f, 0.03125f, 0.0390625f, 0.046875f, 0.0546875f,
			     0.0625f, 0.0703125f, 0.078125f, 0.0859375f, 0.09375f, 0.1015625f, 0.109375f, 0.1171875f,
			     0.125f, 0.1328125f, 0.140625f, 0.1484375f, 0.15625f, 0.1640625f, 0.171875f, 0.1796875f, 0.1875f,
			     0.1953125f, 0.203125f, 0.2109375f, 0.21875f, 0.2265625f, 0.234375f, 0.2421875f, 0.25f,
			     0.2578125f, 0.265625f, 0.2734375f, 0.28125f, 0.2890625f, 0.296875f, 0.3046875f, 0.3125f,
			     0.3203125f, 0.328125f, 0.3359375f, 0.34375f, 0.3515625f, 0.359375f, 0.3671875f, 0.375f,
			     0.3828125f, 0.390625f, 0.3984375f, 0.40625f, 0.4140625f, 0.421875f, 0.4296875f, 0.4375f,
			     0.4453125f, 0.453125f, 0.4609375f, 0.46875f, 0.4765625f, 0.484375f, 0.4921875f, 0.5f };
		#endregion
		#region METERS

		public static double PI2 = 2.0 * Math.PI;

		public static double PI = Math.PI;

		/// <summary>
		/// Bin width of the main FFT frame, Fs_Hz / M_ADC_sz, set by Init_of_Fs_parametrs. T_s
		/// below is its inverse, the frame length in seconds, so frequency × T_s gives a bin index.
		/// At 8000 Hz and 4096 samples, dF_Hz is 1.953 Hz, T_s is 0.512 s, and 300 Hz maps to
		/// (int)(153.6 + 0.5) = bin 154.
		/// </summary>
		public static float dF_Hz; // Гц
		public static float h_s;
		public static float T_s; // с

		// ---метод Псофометрировния взвешенной мощности шума ---
		public static int Wpsof_sz;
		/// <summary>
		/// Psophometric weight per FFT bin as a linear power factor, bin i standing for i·dF_Hz.
		/// PsofCalc fills it through Init_of_Psofometr, and SIN_Main_Rx and Noise_Rx multiply it
		/// into S_mW.
		/// </summary>
		public static float[] Wpsof;

		// ---метод Оценка фильтра на предмет помех ---
		public static float x12;
		/// <summary>
		/// x1* and y1* are the input and output delay registers of the first second-order section
		/// in Noise_Rx: index 2 is two samples back, 1 is one back, 0 is the current sample.
		/// SIN_Hit_Rx_Init and Noise_Rx_Init zero them, so each run starts from rest.
		/// </summary>
		public static float x11;
		public static float x10;
		public static float y12;
		public static float y11;
		public static float y10;

		/// <summary>
		/// Shared FFT engine. PreparationADC refills its S_mW and S_ReIm_V arrays, so every routine
		/// here reads whatever frame was prepared last. TimeChartADC and DTMF_Rx replace the main
		/// frame's spectrum when they run.
		/// </summary>
		public static Signal_Processing.FFT_class FFT = new FFT_class();

		/// <summary>
		/// Delay registers of the second filter section in Noise_Rx, which takes the first
		/// section's output y10 as its input.
		/// </summary>
		public static float x22;
		public static float x21;
		public static float x20;
		public static float y22;
		public static float y21;
		public static float y20;
		// ---метод Выброс ---
		public static float[] Hit_Sign_V;       // отсчеты сигнала
		public static float Hit_Freq_Hz = 0;            // опорная частота сигнала
		public static float Hit_Freq_BPF;           // время в сек между измерениями (для обнуления счетчиков счетчиков выбросов перед выбросами)
		public static int Hit_Sign_sz = 0; // количество отсчетов сигнала
		public static double Hit_Phs0_rad = 0; // начальная фаза сигнала
		public static double Hit_ph0 = 0; // текущее значение фазы сигнала

		public static float Hit_Puls_max_V; // размах пульсаций 
		public static float Hit_Int__min_V; // толщина провала
		public static float Hit_Ampl_max_1; // максимальный коэффициент девианции амплитуды, превышающий порог на 1 период
		public static float Hit_Phse_max_rad; // максимальное изменение фазы мнгновенной за 3мс

		public static float Hit_Ampl_BPF_V; // пороги короткополосного фильтра
		public static float Hit_Phse_BPF_rad;

		public static float[] Hit_Del_Ampl_V;				// Регистры задержки для определения разности амплитуд
		public static int Hit_Del_AmFa_sz;
		public static int Hit_Del_AmSl_sz;
		public static int Hit_Del_Ampl_ptr;
		public static float[] Hit_Del_Phse_rad;		// Регистры задержки для определения текущего изменения фазы
		public static int Hit_Del_Phse_sz;
		public static int Hit_Del_Phse_ptr;

		public static float Hit_Signal_dBm; // вычисленный опорный сигнал

		public static float Hit_Puls_NH_dBm; // порог выброса ПШ по верхнему уровню
		public static float Hit_Puls_NH_dB;
		public static float Hit_Int__NL_dBm; // порог выброса ПШ по нижнему уровню
		public static float Hit_Int__NL_dB; // порог выброса ПШ по нижнему уровню

		public static float Hit_Phse_NH_deg;
		public static float Hit_Ampl_NH_dB;

		/// <summary>
		/// Noise_Rx compares this with the magnitude of the filtered sample. Noise_Rx_Init sets it
		/// from the Puls_dBm high norm; SIN_Hit_Rx_Init sets it from the lower of an absolute and a
		/// signal-relative limit.
		/// </summary>
		public static float Hit_Puls_Thresh_V; // порог выброса ПШ по верхнему уровню
		public static float Hit_Int__Thresh_V;
		public static float Hit_Phse_Thresh_rad;
		public static float Hit_Ampl_Thresh_1;

		/// <summary>
		/// Samples seen since Noise_Rx_Init. While this is below two seconds of samples, Noise_Rx
		/// clears all pulse counters on each sample, so nothing is counted while the filter
		/// registers fill from zero.
		/// </summary>
		public static long Hit_Init_1;
		public static long Hit_All_1; // хронометаж по мощности
		public static int Hit_1s_cnt;

		/// <summary>
		/// Pulse hold-off state. pls_1 becomes 1 on a threshold crossing, and Dead_1 counts down
		/// from 125 ms of samples, armed at the first crossing. While pls_1 is 1, further crossings
		/// add to Hit_Puls_sum_1 but not to Hit_Puls_cnt.
		/// </summary>
		public static int Hit_Puls_pls_1;
		public static int Hit_Puls_Dead_1;
		public static int Hit_Int__Dead_1;
		public static int Hit_Phse_Dead_1;
		public static int Hit_Ampl_Dead_1;

		public static int Hit_Puls_cnt;
		public static int Hit_Int__1;
		public static int Hit_Int__Flag;
		public static int Hit______Int3ms___cnt;
		public static int Hit___3msInt30ms__cnt;
		public static int Hit__30msInt300ms_cnt;
		public static int Hit_300msInt60s___cnt;
		public static int Hit___60sInt______cnt;
		public static int Hit______Int300ms_cnt;
		public static int Hit___3msInt60s___cnt;
		public static int Hit_Ampl_cnt;
		public static int Hit_Phse_cnt;

		public static int Hit_PulsInt_cnt;
		public static int Hit_PulsIntPhAm_cnt;

		/// <summary>
		/// Per-second bookkeeping in Noise_Rx. Hit_1s_sum counts finished seconds. Hit_Puls_sum_1
		/// counts samples above threshold since warm-up, and Hit_Puls_sum_0 holds that count from
		/// the previous second boundary.
		/// </summary>
		public static long Hit_1s_sum;
		public static long Hit_Puls_sum_1;
		public static long Hit_Puls_sum_0;
		public static long Hit_Int__sum_1;

		public static long Hit_Puls_bad1s_cnt;
		public static long Hit_Int__bad1s_cnt;
		public static long Hit_PuIn_bad1s_cnt;

		public static int Hit_Int__bad1s_1;
		public static int Hit_Int__bad1s_flg;

		public static float Hit_Puls_dBm;
		public static float Hit_Puls_dB;
		public static float Hit_Int_dBm;
		public static float Hit_Int_dB;
		public static float Hit_Phse_deg;
		public static float Hit_Ampl_dB;

		public static float Hit_Puls_dif;
		public static float Hit_Int__dif;
		public static float Hit_PuIn_dif;

		public static float Hit_Puls_prc;
		public static float Hit_Int_3_prc;
		public static float Hit_PuIn_prc;

		// ------------метод Эхотест -------------
		public static int Echo_ptr;
		public static float Echo_Prd_1; // счетчик периодов излучения синусоиды для ЭХО для 
		public static int Echo_Prd_n; // текущи норм-ний сигнала
		public static float Echo_Prd_t; // счетчик времени для синусоиды для ЭХО (том)
		public static int Echo_Prd_sz; // размер буфера для ЭХО
		public static float[] Echo_Sign_V; // массив выборок для измерения уровня эха

		public static int Echo_Sign_sz = 0; // количество отсчетов сигнала
		public static double Echo_Phs0_rad = 0; // начальная фаза сигнала

		public static float Echo_Prd_Hz;
		public static float Echo_Prd_s;
		public static float Echo_Prd_ms;

		public static int Echo_sz;
		public static int Echo_Pulse_sz;
		public static int Echo_Pause_sz;
		public static int Echo_fal_nrm;
		public static float[] Echo_ms;
		public static float[] Echo_dBm;

		// ---метод Распознавание сигнала ---
		public static int Recgn_Lev_sz;
		public static int Recgn_Frame_plus;
		public static float Recgn_Frame_s;
		/// <summary>
		/// Ring buffer of per-frame levels in dBm, written by RecgnSign at Recgn_Lev_ptr.
		/// Recgn_Lev_flg becomes 1 after the first wrap, and only from then on is the ring
		/// evaluated.
		/// </summary>
		public static float[] Recgn_Lev_dBm;
		public static int Recgn_Lev_ptr;
		public static int Recgn_Lev_flg;
		public static float Recgn_Tim_s;
		public static float Recgn_Instab_dB;
		public static float Recgn_LevMin_dBm;
		public static float Recgn_LevMax_dBm;
		public static float Recgn_LevPls_dB;
		/// <summary>
		/// Frames left before RecgnSign times out. RecgnSignSet sets it, and it is a float counter
		/// decremented once per call.
		/// </summary>
		public static float Recgn_Wait_sz;

		// ---метод Распознавание символов DTMF ---
		public static float DTMF_Sym_prc;
		public static float DTMF_MinLev_dBm;
		public static float DTMF_MaxDeltaLev_dB;
		public static float DTMF_MaxDeltaFreq_prc;
		public static float DTMF_MinTimeSend_ms;
		public static float DTMF_MinTimePause_ms;
		public static float DTMF_Min_SNR_dB;

		public static float[] DTMF_Npp;
		//----------
		public static int[] DTMF_Sym_Gen;
		/// <summary>
		/// Symbol code (0–15, as from DTMF_dig) per recognised symbol; slot DTMF_sz−1 is the one
		/// currently being voted on. DTMF_Rx_init fills all slots with -99999999.
		/// </summary>
		public static int[] DTMF_Sym;
		public static float[] DTMF_Sym_Met;
		public static float[] DTMF_LevLF_dBm;
		public static float[] DTMF_LevHF_dBm;
		public static float[] DTMF_DeltaLevLVHF_dB;
		public static float[] DTMF_FreqLV_Hz;
		public static float[] DTMF_FreqHV_Hz;
		public static float[] DTMF_DeltaFreqLV_Hz;
		public static float[] DTMF_DeltaFreqHV_Hz;
		public static float[] DTMF_TimeSend_ms;
		public static float[] DTMF_TimePause_ms;
		public static float[] DTMF_SNR_dB;

		//----
		public static int DTMF_sz_max;
		/// <summary>
		/// Number of symbols recognised so far, never above DTMF_sz_max. CheckPulseDetct sets it to
		/// -1 so that DTMF_01_rcgn re-initialises the receiver on its next call.
		/// </summary>
		public static int DTMF_sz;

		/// <summary>
		/// 1 while consecutive tone windows belong to the same symbol. DTMF_init clears it at each
		/// quiet window, so the next tone window opens a new symbol slot.
		/// </summary>
		public static int DTMF_flg;
		/// <summary>
		/// Becomes 1 at the first quiet window after DTMF_sz has reached DTMF_sz_max. From then on
		/// DTMF_Rx accepts no more symbols and returns 1.
		/// </summary>
		public static int DTMF_OK_flg;
		public static float DTMF_Recgn_dT_s;
		/// <summary>
		/// Per-tone bin ranges (inclusive) in the short DTMF window. DTMF_Rx_init computes the
		/// lower and upper bound with the same rounding, so each range is a single bin.
		/// </summary>
		public static int[] DTMF_LF_0;
		public static int[] DTMF_LF_1;
		public static int[] DTMF_HF_0;
		public static int[] DTMF_HF_1;
		public static int DTMF_VFC_0;
		public static int DTMF_VFC_1;
		public static int DTMF_ADC_sz;
		public static float DTMF_T_s;
		/// <summary>
		/// Votes per symbol code for the current symbol; DTMF_Rx writes the code with the most
		/// votes into DTMF_Sym.
		/// </summary>
		public static int[] DTMF_Hist;
		/// <summary>
		/// SNR-weighted running averages over the windows of the current symbol: noise, tone powers
		/// and tone frequencies. They are kept only when DTMF_Rx_ctrl is 1. DTMF_dig_cnt is the sum
		/// of the weights so far, and DTMF_init resets all of them.
		/// </summary>
		public static float DTMF_n_mW;
		public static float DTMF_LF_mW;
		public static float DTMF_HF_mW;
		public static float DTMF_LF_Hz;
		public static float DTMF_HF_Hz;
		public static float DTMF_Puls_ms;
		public static float DTMF_Paus_ms;
		public static float DTMF_dig_cnt;
		public static int DTMF_Rx_ctrl; // контроль оператором или от АО
		public static float DTMF_Sig1_mW; // порог распознавания сигнала
		public static float DTMF_Sig0_mW; // порог отбоя
		public static float DTMF_LHRmin; // верхнее/нижневидимое должно быть больше порога LVСRмин
		public static float DTMF_LHRmax; // верхнее/нижневидимое должно быть меньше порога LVHRмакс

		public static int Imped_cntr;

		// ---метод Измерение АЧХ и ГВП многочастотным сигналом ---
		public static int MTTS_Init;
		public static int MTTS_sz;
		/// <summary>
		/// Per-tone results of MTTS_Rx for the 38 tones at (k+1)·100 Hz: frequency, attenuation
		/// relative to the reference, group delay relative to the reference, and SNR.
		/// </summary>
		public static float[] MTTS_Frq_Hz;
		public static float[] MTTS_AFR_dB_Hz;
		public static float[] MTTS_GrD_ms_Hz;
		public static float[] MTTS_SNR_dB_Hz;
		public static float MTTS_Sgn_dBm;
		public static float MTTS_Att_dB;
		public static float MTTS_SNR_dB;
		public static float MTTS_Shf_Hz;
		public static int MTTS_Hz9;
		public static int MTTS_Hz12;
		public static int MTTS_Hz50;
		public static int MTTS_Hz100;
		public static int MTTS_Hz300;
		public static float MTTS_Hz;
		/// <summary>
		/// Per-tone working arrays: power within ±9.375 Hz of the tone, scaled noise from the
		/// flanks, and phase before and after differencing.
		/// </summary>
		public static float[] MTTS_Pi_mW;
		public static float[] MTTS_Pn_mW;
		public static float[] MTTS_Phi_rad;
		public static float[] MTTS_dPhi_rad;

		// ---метод Шум и Выброс ---
		public static int Noise_Init;
		public static float Noise_dBm;
		public static float NoisePs_dBm;
		public static float Noise_Puls_dBm;
		public static float Noise_Puls_dif;
		public static float Noise_Puls_prc;
		public static int Noise_Hz16;
		public static int Noise_Hz300;
		public static int Noise_Hz3400;
		public static int Noise_Hz6000;
		/// <summary>
		/// One second and 125 ms expressed in samples at Fs_Hz. Noise_Rx uses them for second
		/// boundaries and for the pulse hold-off.
		/// </summary>
		public static int Noise_Puls_1s_1;
		public static int Noise_Puls_125ms_1;

		// ---метод O131 ---
		public static int O131_Init;
		public static int O131_Hz350;
		public static int O131_Hz550;
		public static int O131_Hz800;
		public static int O131_Hz3400;
		public static float O131_Sign_dBm;
		public static float O131_Att__dB;
		public static float O131_Nois_dBm;
		public static float O131_SNR__dB;

		// ---метод O42 ---
		public static int O42_Init;
		public static int O42sel1l_0;
		public static int O42sel1l_1;
		public static int O42sel1h_0;
		public static int O42sel1h_1;
		public static int O42sel2l_0;
		public static int O42sel2l_1;
		public static int O42sel2h_0;
		public static int O42sel2h_1;
		public static int O42sel3_0;
		public static int O42sel3_1;
		public static int O42nois_l0;
		public static int O42nois_l1;
		public static int O42nois_m0;
		public static int O42nois_m1;
		public static int O42nois_h0;
		public static int O42nois_h1;
		/// <summary>
		/// Factor set in O42_Rx_Init that stretches the noise summed over the three noise bands to
		/// the full 300–3400 Hz width.
		/// </summary>
		public static float O42nois_cof;
		public static float O42_Sign_dBm;
		public static float O42_Att__dB;
		public static float O42_Nois_dBm;
		public static float O42_SNR__dB;
		public static float O42_A2___dB;
		public static float O42_A3___dB;
		public static float O42_A23__dB;
		public static float O42_K2___prc;
		public static float O42_K3___prc;
		public static float O42_K23__prc;

		// ---метод Синусоидальный сигнал ---
		public static float SIN_Freq_Hz;
		public static float SIN_Shift_Hz;
		public static float SIN_Signal_dBm;
		public static float SIN_Att_dB;
		public static float SIN_Noise_dBm;
		public static float SIN_NoisePs_dBm;
		public static float SIN_SNR_dB;
		public static float SIN_SNRps_dB;
		public static float SIN_A2_dB;
		public static float SIN_A3_dB;
		public static float SIN_A23_dB;
		public static float SIN_K2_prc;
		public static float SIN_K3_prc;
		public static float SIN_K23_prc;
		public static float SIN_Jph__4__20;
		public static float SIN_Jph_20_300;
		public static float SIN_Jph__4_300;
		public static float SIN_Jam__4__20;
		public static float SIN_Jam_20_300;
		public static float SIN_Jam__4_300;
		/// <summary>
		/// Length of the jitter spectrum arrays, set in SIN_Main_Rx_Init to FFT.N_ADC divided by a
		/// power of two.
		/// </summary>
		public static int SIN_Spc_Jit_sz;
		public static float[] SIN_Spc_Jit_Hz;
		public static float[] SIN_Spc_Jph_deg;
		public static float[] SIN_Spc_Jam_prc;
		/// <summary>
		/// 17 sideband slots at −400 to +400 Hz in 50 Hz steps around the tone; slot 8 is the tone
		/// itself.
		/// </summary>
		public static int SIN_Mk50Hz_sz;
		public static float[] SIN_Mk50Hz_Hz;
		public static float[] SIN_Mk50Hz_dB;
		public static float SIN_Mk50Hz_min_Hz;
		public static float SIN_Mk50Hz_min_dB;
		/// <summary>
		/// Bin of the tone found by SIN_Main_Rx. SIN_HD___Rx and SIN_Mk50_Rx read it, so they must
		/// run after SIN_Main_Rx on the same spectrum.
		/// </summary>
		public static int SIN_ix;
		public static int SIN_Hz4;
		public static int SIN_Hz6;
		public static int SIN_Hz12;
		public static int SIN_Hz16;
		public static int SIN_Hz20;
		public static int SIN_Hz22;
		public static int SIN_Hz50;
		public static int SIN_Hz300;
		public static int SIN_Hz304;
		public static int SIN_Hz350;
		public static int SIN_Hz3400;
		public static int SIN_Hz6000;
		/// <summary>
		/// Tone power summed over ±50 Hz by SIN_Main_Rx; it is the reference for the harmonic and
		/// sideband ratios.
		/// </summary>
		public static float SIN_P1_mW;
		public static float SIN_nois_cof;
		/// <summary>
		/// 0 until SIN_Main_Rx_Init has run; SIN_Main_Rx checks it and initialises lazily.
		/// </summary>
		public static int SIN_Main_Init;
		public static int SIN_Hit_Init;
		public static int SIN_Hit_Illegal;

		// ---сумматор для сигналов DTMF_01_rcgn, SigAqsRx_Met, SigChrtRx_Met, X_ptr, DTMF_Rx ---
		public static float DTMF_0_rcgn_Sign_min_mW;
		public static float DTMF_0_rcgn_SNR__min_1;
		public static float DTMF_0_rcgn_Sign_min_s;
		public static float DTMF_0_rcgn_Sign_s;
		public static float DTMF_0_rcgn_dT_s;
		public static int DTMF_0_rcgn_i0__697Hz;
		public static int DTMF_0_rcgn_i0__941Hz;
		public static int DTMF_0_rcgn_i1__941Hz;
		public static int DTMF_0_rcgn_i0_1336Hz;
		public static int DTMF_0_rcgn_i1_1336Hz;
		public static int DTMF_0_rcgn_i1_3400Hz;
		/// <summary>
		/// 0 until DTMF_0_rcgn_Init runs; while it is 0, DTMF_0_rcgn initialises itself with the
		/// *_init defaults above.
		/// </summary>
		public static int DTMF_0_rcgn_InitFlag;
		/// <summary>
		/// Coefficient of the one-pole smoother applied to the 0/1 detection made on each frame.
		/// </summary>
		public static float DTMF_0_rcgn_Abpf;
		/// <summary>
		/// Smoothed detection, between 0 and 1 while Abpf ≤ 1. Above 0.7 it counts as tone present,
		/// and below 0.3 as tone absent.
		/// </summary>
		public static float DTMF_0_rcgn_Detect;
		public static int DTMF_0_rcgn_i;
		public static float DTMF_0_rcgn_Sign_Start_s;

		public static int DTMF_sync_tm_ms;
		public static string DTMF_sync_Symbol;
		public static int start_DTMF_sync_Symbol;
		/// <summary>
		/// Latched true once DTMF_01_rcgn finds a sync sequence. From then on DTMF_01_rcgn returns
		/// 0 without decoding until DTMF_sz is set to -1.
		/// </summary>
		public static bool bDTMF_sync = false;

		public static int cnt_ADC_DTMF;
		/// <summary>
		/// Number of calls without a longer decoded string after which DTMF_01_rcgn discards the
		/// symbols it has collected.
		/// </summary>
		public static int full_cnt_ADC_DTMF;
		// ---Интегральная синхронизация и распознавание начала цикла ---
		public static float[] SigAqs_Tim_s;
		public static float[] SigAqs_Frq_Hz;
		public static float[] SigAqs_Lev_dBm;
		public static float[] SigAqs_SNR_dB;
		public static int SigAqs_frm_sz;
		/// <summary>
		/// Chart length and capacity for the SigAqs arrays. They are kept between calls so that
		/// TimeChartADC appends frames; a length of 0 makes it allocate new arrays.
		/// </summary>
		public static int SigAqs_sz;
		public static int SigAqs_sz_max;

		public static float[] SigAT3_Tim_s;
		public static float[] SigAT3_Frq_Hz;
		public static float[] SigAT3_Lev_dBm;
		public static float[] SigAT3_SNR_dB;
		public static int SigAT3_sz;

		/// <summary>
		/// Merged or copied chart produced by TimeChartSumm or TimeChartCopy and thinned by
		/// TimeChartProc.
		/// </summary>
		public static float[] SigSum_Tim_s;
		public static float[] SigSum_Frq_Hz;
		public static float[] SigSum_Lev_dBm;
		public static float[] SigSum_SNR_dB;
		public static int SigSum_sz;

		public static float SigRcgnBusyDelay_s;
		/// <summary>
		/// Outputs of PulseDetct for the last match: mean frequency, level and SNR, start offset,
		/// pulse duration and period.
		/// </summary>
		public static float Signal_Frq_Hz;
		public static float Signal_Lev_dBm;
		public static float Signal_SNR_dB;
		public static float Signal_Del_s;
		public static float Signal_Dur_s;
		public static float Signal_Prd_s;
		public static float AO_Signal_Fal_s;
		public static float AO_Delay_s;
		public static float SKPVn_Fal_s;
		public static float SKPVn_Del_s;
		public static float SKPVn_Frq_Hz;
		public static float SKPVn_Lev_dBm;
		public static float SKPVn_Dur_s;
		public static float SKPVn_Prd_s;
		public static int cnt_calls_AO;
		public static float pause_before_AO;
		public static float pause_after_AO;

		/// <summary>
		/// Call-quality session state: counters reset by InitCycle and a table of per-parameter
		/// running averages.
		/// </summary>
		public struct ClQual_Param
		{
			public bool bUpdateValues;
			public bool bEndSeans;
			public int Count_Calls_cnt;
			public int Count_AccessCalls_cnt;
			public int Count_Busy_Answer_cnt;
			public int Count_Busy_SKPV_cnt;
			public int Count_LossCalls_cnt;
			public int Count_No_Answer_cnt;
			public int Count_No_Busy_cnt;
			public int Count_OverBusy_SKPV_cnt;
			public bool No_SKPV;
			public bool No_Busy;
			public int Count_No_SKPV_No_AO_cnt;
			public int Count_No_SKPV_is_AO_cnt;
			public int Count_is_SKPV_No_AO_cnt;
			public int Count_No_SKPV_No_TDA5G_cnt; // без сигнала, без 5.0 кГц
			public int Count_No_SKPV_is_TDA5G_cnt; // без сигнала, есть 5.0 кГц
			public int Count_is_SKPV_No_TDA5G_cnt; // есть сигнал, без 5.0 кГц
			public int Count_No_SKPV_No_TDA9_cnt; // без сигнала, без 9 кГц
			public int Count_No_SKPV_is_TDA9_cnt; // без сигнала, есть 9 кГц
			public int Count_is_SKPV_No_TDA9_cnt; // есть сигнал, без 9 кГц
			public int cnt_Seans_ClassOne;
			public int cnt_LossSeries;
			public RESULT_CALL Result_Call;

			/// <summary>
			/// Maps a measured parameter's Signature to its Qual_Param. SetResult indexes this
			/// table with sClassPar, so callers pass a Signature there.
			/// </summary>
			public Hashtable arrParam;
		}
		/// <summary>
		/// Running average per point: Val holds the mean and cnt the number of valid values in it.
		/// The entries are boxed in the Hashtable, but SetResult updates them through the Val and
		/// cnt arrays, which are references, so the changes persist.
		/// </summary>
		public struct Qual_Param
		{
			public string Signature;
			public int[] cnt;
			public double[] SKO;
			public float[] Val;
		}

		/// <summary>
		/// Single shared session state. As a struct held in a static field, its members are changed
		/// in place through this field.
		/// </summary>
		public static ClQual_Param _ClQual_Param;
		#endregion
		#region DTMF_0_rcgn
		/// <summary>
		/// Clears the smoother, the accumulated tone time and the counter; thresholds and bin
		/// bounds are left unchanged.
		/// </summary>
		public			static void 			DTMF_0_rcgn_Reset()
		{
			DTMF_0_rcgn_Detect = 0f;
			DTMF_0_rcgn_Sign_s = 0f;
			DTMF_0_rcgn_i = 0;
		}

		/// <summary>
		/// Sets thresholds and bin bounds for DTMF_0_rcgn, which sees one spectrum per call, each
		/// of frame length 1/dF_Hz. Init_of_Fs_parametrs must have set dF_Hz first.
		/// </summary>
		public			static void 			DTMF_0_rcgn_Init(float Sign_min_mW, float SNR__min_1,
			                               float Sign_min_s)
		{
			// параметры для распознавания цикла "Возм. неисправен"
			DTMF_0_rcgn_Sign_min_mW = Sign_min_mW;
			DTMF_0_rcgn_SNR__min_1 = SNR__min_1;

			// One call per frame, so each detection advances time by one frame length.
			DTMF_0_rcgn_dT_s = 1f / dF_Hz;
			float ftmp = 3f * DTMF_0_rcgn_dT_s;
			if (Sign_min_s < ftmp) Sign_min_s = ftmp;
			DTMF_0_rcgn_Sign_min_s = Sign_min_s;

			ftmp = DTMF_0_rcgn_Sign_min_s*DTMF_0_rcgn_Sign_avr;

			// Smoother coefficient = frame length / (minimum duration × Sign_avr). For example,
			// 0.1 s frames (dF_Hz 10) and a 1 s minimum give 0.1 / 0.33 ≈ 0.303.
			DTMF_0_rcgn_Abpf = DTMF_0_rcgn_dT_s/ftmp;

			// Bins bounding the ±2.5 % windows around 941 Hz and 1336 Hz (code 0 in DTMF_dig) and
			// the comparison band, which runs from 2.5 % below 697 Hz up to 3400 Hz. With 10 Hz
			// bins, 697 × 0.975 gives (int)(67.96 + 0.5) = 68.
			DTMF_0_rcgn_i0__697Hz = (int) (DTMF_LFnom_Hz[0] * 0.975f / dF_Hz + 0.5f);
			DTMF_0_rcgn_i0__941Hz = (int) (DTMF_LFnom_Hz[3] * 0.975f / dF_Hz + 0.5f);
			DTMF_0_rcgn_i1__941Hz = (int) (DTMF_LFnom_Hz[3] * 1.025f / dF_Hz + 0.5f);
			DTMF_0_rcgn_i0_1336Hz = (int) (DTMF_HFnom_Hz[1] * 0.975f / dF_Hz + 0.5f);
			DTMF_0_rcgn_i1_1336Hz = (int) (DTMF_HFnom_Hz[1] * 1.025f / dF_Hz + 0.5f);
			DTMF_0_rcgn_i1_3400Hz = (int) (3400f / dF_Hz + 0.5f);

			DTMF_0_rcgn_Reset();

			DTMF_0_rcgn_InitFlag = 1;

			// Smoother time constant plus minimum duration: 1.33 s with the defaults.
			DTMF_0_rcgn_Sign_Start_s = ftmp + DTMF_0_rcgn_Sign_min_s;

		}

		/// <summary>
		/// Returns 1 once per qualifying burst of the 941 Hz + 1336 Hz pair found in the current
		/// FFT.S_mW. Each call sums the two tone windows into O_mW and the rest of the 680–3400 Hz
		/// band into F_mW, then smooths the 0/1 decision. A hit needs the smoothed value to stay
		/// above 0.7 for longer than the minimum duration.
		/// </summary>
		public			static int 			DTMF_0_rcgn()
		{
			int i;
			int k = 0;
			float F_mW = 0;
			float O_mW = 0;
			int Detect = 0;

			// Lazy initialisation with the class defaults when DTMF_0_rcgn_Init was never called.
			if (DTMF_0_rcgn_InitFlag == 0)
			{
				DTMF_0_rcgn_Init(DTMF_0_rcgn_Sign_min_init_mW, DTMF_0_rcgn_SNR__min_init_1,
					DTMF_0_rcgn_Sign_min_init_s);
			}

			for (i = DTMF_0_rcgn_i0__697Hz; i < DTMF_0_rcgn_i0__941Hz; ++i) F_mW += FFT.S_mW[i];
			for (i = DTMF_0_rcgn_i0__941Hz; i < DTMF_0_rcgn_i1__941Hz; ++i) O_mW += FFT.S_mW[i];
			for (i = DTMF_0_rcgn_i1__941Hz; i < DTMF_0_rcgn_i0_1336Hz; ++i) F_mW += FFT.S_mW[i];
			for (i = DTMF_0_rcgn_i0_1336Hz; i < DTMF_0_rcgn_i1_1336Hz; ++i) O_mW += FFT.S_mW[i];
			for (i = DTMF_0_rcgn_i1_1336Hz; i < DTMF_0_rcgn_i1_3400Hz; ++i) F_mW += FFT.S_mW[i];

			// Both conditions must hold: tone power above the absolute minimum, and above
			// SNR__min_1 times the out-of-tone power (10× by default).
			if(O_mW > DTMF_0_rcgn_Sign_min_mW && O_mW > DTMF_0_rcgn_SNR__min_1 * F_mW) Detect = 1;

			// First-order smoothing D += A·(x − D). With A = 0.3, a steady tone needs four frames
			// to pass 0.7: 0.3, 0.51, 0.66, 0.76.
			DTMF_0_rcgn_Detect += DTMF_0_rcgn_Abpf*(Detect- DTMF_0_rcgn_Detect);

			// Tone time accumulates only while the smoothed value is above 0.7. Once it exceeds
			// the minimum, a hit is reported and both the smoother and the timer restart from
			// zero. A long tone can therefore report again after the smoother has risen and the
			// minimum has passed again.
			if (DTMF_0_rcgn_Detect > 0.7f)
			{
				DTMF_0_rcgn_Sign_s += DTMF_0_rcgn_dT_s;
				if (DTMF_0_rcgn_Sign_s > DTMF_0_rcgn_Sign_min_s)
				{
					k = 1;
					DTMF_0_rcgn_Detect = 0f;
					DTMF_0_rcgn_Sign_s = 0f;
				}
			}

			// Between 0.3 and 0.7 the timer keeps its value, which gives hysteresis; only a drop
			// below 0.3 discards it.
			if (DTMF_0_rcgn_Detect < 0.3f) DTMF_0_rcgn_Sign_s = 0f;

			return k;
		}

		#endregion
		#region DTMF_01_rcgn
		/// <summary>
		/// Decodes DTMF across calls and looks for sync sequences. Returns 1 or 2 when an entry of
		/// DTMF_sync1 or DTMF_sync2 appears in the decoded string, setting DTMF_sync_tm_ms to that
		/// entry's offset; returns 0 otherwise.
		/// </summary>
		public static int DTMF_01_rcgn()
		{
			// DTMF_sz of -1 requests a restart. Sync state is cleared, and DTMF_Rx_init rebuilds a
			// 600-symbol receiver with Rx_ctrl 0, which also sets DTMF_sz back to 0.
			if (DTMF_sz == -1)
			{
				bDTMF_sync = false;
				DTMF_sync_Symbol = "";
				start_DTMF_sync_Symbol = 0;
				
				// Stall limit = 3 × the number of frames that cover two symbol periods. For
				// example, 50 ms tone + 50 ms pause with 512 ms frames gives 3 × ceil(200/512) =
				// 3.
				full_cnt_ADC_DTMF = 3 * (int)Math.Ceiling((2f * (CommonData.DTMF_Modem.Gen_Pulse_ms + CommonData.DTMF_Modem.Gen_Pause_ms)) / (CommonData.Setting.Analyzer_param.M_ADC_sz / CommonData.Setting.Analyzer_param.Fs_Hz * 1000f));
				cnt_ADC_DTMF = 0;
				// DTMF-приемник
				DTMF_Rx_init(CommonData.Setting.Analyzer_param.M_ADC_sz, CommonData.Setting.Analyzer_param.Fs_Hz, 600, 0);
			}
			// Once synchronised, the receiver is not fed again until a restart.
			if (bDTMF_sync)
			{
				return 0;
			}
			int result = 0;

			// DTMF-распознавание    
			DTMF_Rx();

			// DTMF_Rx with Rx_ctrl 0 records symbol codes only. The whole symbol list is rebuilt
			// into a string on every call.
			if (DTMF_sz > 0)
			{
				// занесение в базу	    
				string s = "";
				// Codes 10–15 become letters and signs; 0–9 become their digits.
				for (int i = 0; i < DTMF_sz; i++)
				{
					if (DTMF_Sym[i] == 10) s += "A";
					else if (DTMF_Sym[i] == 11) s += "B";
					else if (DTMF_Sym[i] == 12) s += "C";
					else if (DTMF_Sym[i] == 13) s += "D";
					else if (DTMF_Sym[i] == 14) s += "*";
					else if (DTMF_Sym[i] == 15) s += "#";
					else s += DTMF_Sym[i].ToString();
				}
				// Only the symbols from start_DTMF_sync_Symbol onward take part. When that tail
				// grows, it is stored and the stall counter is reset.
				string sss = s.Substring(start_DTMF_sync_Symbol);
				if (DTMF_sync_Symbol.Length < sss.Length)
				{
					DTMF_sync_Symbol = sss;
					cnt_ADC_DTMF = 0;
				}
				else
				{
					// No new symbol this call. After more than full_cnt_ADC_DTMF such calls, the
					// tail is dropped and the start moves to the current end, so older symbols no
					// longer take part in matching.
					cnt_ADC_DTMF++;
					if (cnt_ADC_DTMF > full_cnt_ADC_DTMF)
					{
						DTMF_sync_Symbol = "";
						start_DTMF_sync_Symbol = s.Length;
					}
				}
			}
			// Position i of a match in DTMF_sync1 sets the sync time to i symbol periods (tone +
			// pause).
			for (int i = 0; i < CommonData.DTMF_Modem.DTMF_sync1.Count; i++)
			{
				if (DTMF_sync_Symbol.IndexOf(CommonData.DTMF_Modem.DTMF_sync1[i].ToString()) > -1)
				{
					DTMF_sync_tm_ms = i * (CommonData.DTMF_Modem.Gen_Pulse_ms + CommonData.DTMF_Modem.Gen_Pause_ms);
					result = 1;
					bDTMF_sync = true;
					DTMF_sync_Symbol = "";
					break;
				}
			}
			// For DTMF_sync2 the offset is i + 4 periods; for example, entry 1 with 100 ms periods
			// gives 500 ms.
			for (int i = 0; i < CommonData.DTMF_Modem.DTMF_sync2.Count; i++)
			{
				if (DTMF_sync_Symbol.IndexOf(CommonData.DTMF_Modem.DTMF_sync2[i].ToString()) > -1)
				{
					DTMF_sync_tm_ms = (i + 4) * (CommonData.DTMF_Modem.Gen_Pulse_ms + CommonData.DTMF_Modem.Gen_Pause_ms);
					result = 2;
					bDTMF_sync = true;
					DTMF_sync_Symbol = "";
					break;
				}
			}
			return result;
		}

		#endregion

		#region INIT_FFT_Metrs

		/// <summary>
		/// Derives bin width, sample period and frame length from the analyser settings. Must run
		/// before any *_Init that converts Hz to bins.
		/// </summary>
		public			static void 			Init_of_Fs_parametrs()
		{
			//---Стандартные величины---
			dF_Hz = CommonData.Setting.Analyzer_param.Fs_Hz / (CommonData.Setting.Analyzer_param.M_ADC_sz);
			h_s = 1.0f / CommonData.Setting.Analyzer_param.Fs_Hz;
			T_s = 1f / dF_Hz;
		}
		/// <summary>
		/// Builds the psophometric weights for bins 0 to FFT.N_ADC/2 − 1 at dF_Hz spacing.
		/// </summary>
		public			static void 			Init_of_Psofometr()
		{
			Wpsof_sz = FFT.N_ADC / 2;
			Wpsof = new float[Wpsof_sz];
			PsofCalc(dF_Hz, Wpsof_sz, Wpsof);
		}

		#endregion
		#region MET-выброс
			
		/// <summary>
		/// Sets thresholds and clears state for impulse measurements on a sine. It takes
		/// SIN_Signal_dBm as the reference level, so SIN_Main_Rx must have measured first.
		/// </summary>
		public			static void 			SIN_Hit_Rx_Init()
		{
			Hit_Signal_dBm = SIN_Signal_dBm;

			// The pulse threshold is the lower of the absolute limit and reference + margin. The
			// interruption threshold is the higher of its two limits plus 3.01 dB. Example:
			// reference −10 dBm, Hit_Puls_NH_dBm −5 and Hit_Puls_NH_dB 3 give min(−5, −7) = −7
			// dBm, which is then converted to volts.
			Hit_Puls_Thresh_V = dBm_to_V(System.Math.Min(Hit_Puls_NH_dBm, Hit_Signal_dBm + Hit_Puls_NH_dB));
			Hit_Int__Thresh_V = dBm_to_V(System.Math.Max(Hit_Int__NL_dBm, Hit_Signal_dBm + Hit_Int__NL_dB) + 3.01f);
			// Phase limit in radians (45° → 0.785) and amplitude limit as a linear ratio (6 dB →
			// 1.995).
			Hit_Phse_Thresh_rad = (float) PI2 * Hit_Phse_NH_deg / 360f;
			Hit_Ampl_Thresh_1 = (float)System.Math.Pow(10.0, Hit_Ampl_NH_dB / 20.0);

			x12 = x11 = x10 = y12 = y11 = x22 = x21 = x20 = y22 = y21 = 0;

			Hit_Phs0_rad = 0;
			Hit_ph0 = 0;
			Hit_Sign_sz = 0;

			Hit_Ampl_BPF_V = Hit_Phse_BPF_rad = 0f;

			// Fresh fixed-size buffers and delay pointers; SIN_Hit_Init at the end counts how many
			// times this has run.
			Hit_Sign_V = new float[1000];
			Hit_Del_Ampl_V = new float[3600];
			Hit_Del_Phse_rad = new float[3600];

			Hit_Del_Ampl_ptr = 0;
			Hit_Del_Phse_ptr = 0;

			Hit_Freq_BPF = 1;
			Hit_Freq_Hz = 0;
			Hit_Init_1 = 0;
			Hit_All_1 = 0;
			Hit_1s_cnt = 0;

			Hit_Reset();

			SIN_Hit_Init++;
		}
		/// <summary>
		/// Marks every impulse result with the -99999999 sentinel and sets SIN_Hit_Illegal.
		/// </summary>
		public			static void 			SIN_Hit_Rx_Illegal()
		{
			Hit_Puls_dBm = -99999999f;
			Hit_Puls_dB = -99999999f;
			Hit_Int_dBm = -99999999f;
			Hit_Int_dB = -99999999f;
			Hit_Phse_deg = -99999999f;
			Hit_Ampl_dB = -99999999f;

			Hit_Puls_cnt = -99999999;
			Hit______Int3ms___cnt = -99999999;
			Hit___3msInt30ms__cnt = -99999999;
			Hit__30msInt300ms_cnt = -99999999;
			Hit______Int300ms_cnt = -99999999;
			Hit_300msInt60s___cnt = -99999999;
			Hit___60sInt______cnt = -99999999;
			Hit___3msInt60s___cnt = -99999999;
			Hit_Ampl_cnt = -99999999;
			Hit_Phse_cnt = -99999999;
			Hit_PulsInt_cnt = -99999999;
			Hit_PulsIntPhAm_cnt = -99999999;

			Hit_Puls_dif = -99999999f;
			Hit_Int__dif = -99999999f;
			Hit_PuIn_dif = -99999999f;

			Hit_Puls_prc = -99999999f;
			Hit_Int_3_prc = -99999999f;
			Hit_PuIn_prc = -99999999f;

			SIN_Hit_Illegal = 1;
		}
			
		/// <summary>
		/// Calls SIN_Hit_Rx_Illegal, which sets SIN_Hit_Illegal to 1, so it returns at the check
		/// below with all impulse results marked as not measured.
		/// </summary>
		public			static void 			SIN_Hit_Rx()
		{
			SIN_Hit_Rx_Illegal();
			if (SIN_Hit_Illegal == 1) return;

			int now_4 = System.Environment.TickCount;
		}

		#endregion
		#region MET-SGNM

		/// <summary>
		/// Prepares the sine measurement: psophometric weights, bin indices for fixed frequencies,
		/// sentinel results, and the jitter and sideband axes.
		/// </summary>
		public			static void 			SIN_Main_Rx_Init()
		{
			//---Псофометрировние взвешенной мощности шума---
			Init_of_Psofometr();

			//---Константы для ускорения работы---
			SIN_Hz4 = (int) (4 * T_s + 0.5f);
			// Bin indices for fixed frequencies, each rounded to the nearest bin; SIN_Hz6000 is
			// clamped to M_ADC_sz/2.
			SIN_Hz6 = (int) (6 * T_s + 0.5f);
			SIN_Hz12 = (int) (12 * T_s + 0.5f);
			SIN_Hz16 = (int) (16 * T_s + 0.5f);
			SIN_Hz20 = (int) (20 * T_s + 0.5f);
			SIN_Hz22 = (int) (22 * T_s + 0.5f);
			SIN_Hz50 = (int) (50 * T_s + 0.5f);
			SIN_Hz300 = (int) (300 * T_s + 0.5f);
			SIN_Hz304 = (int) (304 * T_s + 0.5f);
			SIN_Hz350 = (int) (350 * T_s + 0.5f);
			SIN_Hz3400 = (int) (3400 * T_s + 0.5f);
			SIN_Hz6000 = (int) (6000 * T_s + 0.5f);
			if (SIN_Hz6000 > CommonData.Setting.Analyzer_param.M_ADC_sz / 2) SIN_Hz6000 = CommonData.Setting.Analyzer_param.M_ADC_sz / 2;

			// Noise is summed over 300–3400 Hz minus a ±50 Hz window around the tone, and this
			// factor scales it back to the full width. With T_s 0.512: (1741 − 154) / (1741 − 154
			// − 26 − 26) = 1587/1535 ≈ 1.034.
			SIN_nois_cof = (float) (SIN_Hz3400 - SIN_Hz300) / (float) (SIN_Hz3400 - SIN_Hz300 - SIN_Hz50 - SIN_Hz50);

			SIN_Freq_Hz = -99999999f;
			SIN_Shift_Hz = -99999999f;
			SIN_Signal_dBm = -99999999f;
			SIN_Att_dB = -99999999f;
			SIN_Noise_dBm = -99999999f;
			SIN_NoisePs_dBm = -99999999f;
			SIN_SNR_dB = -99999999f;
			SIN_SNRps_dB = -99999999f;
			SIN_A2_dB = -99999999f;
			SIN_A3_dB = -99999999f;
			SIN_A23_dB = -99999999f;
			SIN_K2_prc = -99999999f;
			SIN_K3_prc = -99999999f;
			SIN_K23_prc = -99999999f;
			SIN_Jph__4__20 = -99999999f;
			SIN_Jph_20_300 = -99999999f;
			SIN_Jph__4_300 = -99999999f;
			SIN_Jam__4__20 = -99999999f;
			SIN_Jam_20_300 = -99999999f;
			SIN_Jam__4_300 = -99999999f;

			// Largest power of two not above Fs / (2 × ~304 Hz). Fs 8000 gives 8000/609.4 ≈ 13.1,
			// log2 truncates to 3, so the divisor is 8 and SIN_Spc_Jit_sz = FFT.N_ADC / 8.
			int i = (int) (CommonData.Setting.Analyzer_param.Fs_Hz / (SIN_Hz304 / T_s * 2f));
			i = (int) (System.Math.Log10(i) / System.Math.Log10(2.0));
			i = (int) System.Math.Pow(2.0, i);
			SIN_Spc_Jit_sz = FFT.N_ADC / i;
			SIN_Spc_Jit_Hz = new float[SIN_Spc_Jit_sz];
			SIN_Spc_Jph_deg = new float[SIN_Spc_Jit_sz];
			SIN_Spc_Jam_prc = new float[SIN_Spc_Jit_sz];
			for (i = (0); i < SIN_Spc_Jit_sz; ++i)
			{
				SIN_Spc_Jit_Hz[i] = i * dF_Hz;
				SIN_Spc_Jph_deg[i] = -99999999f;
				SIN_Spc_Jam_prc[i] = -99999999f;
			}

			// Sideband axis (i − 8)·50 Hz for i = 0 to 16.
			SIN_Mk50Hz_sz = 17;
			SIN_Mk50Hz_Hz = new float[SIN_Mk50Hz_sz];
			SIN_Mk50Hz_dB = new float[SIN_Mk50Hz_sz];
			for (i = (0); i < SIN_Mk50Hz_sz; ++i)
			{
				SIN_Mk50Hz_Hz[i] = (i - SIN_Mk50Hz_sz / 2) * 50f;
				SIN_Mk50Hz_dB[i] = -99999999f;
			}

			SIN_Main_Init = 1;
		}	

		/// <summary>
		/// Measures a sine of nominal frequency Gen_Hz and level Gen_dBm in the current FFT.S_mW.
		/// It locates and interpolates the peak and sums the tone's power. For tones within
		/// 300–3400 Hz it also estimates flat and psophometric noise and the SNRs.
		/// </summary>
		public			static void			SIN_Main_Rx(float Gen_dBm, float Gen_Hz)
		{
			if (SIN_Main_Init == (0)) SIN_Main_Rx_Init();

			float dif, s, N_mW, N_mWs;

			int i, i0, i1, imin, imax;

			//---Опорная частота---
			SIN_ix = (int) (Gen_Hz * T_s + 0.5);

			// Peak search over ±20 Hz around Gen_Hz, clipped so that bins ix−1 and ix+1 stay
			// valid.
			imin = SIN_ix - SIN_Hz20;
			if (imin < 1) imin = 1;
			imax = SIN_ix + SIN_Hz20;
			if (imax > FFT.N_ADC / 2 - 1) imax = FFT.N_ADC / 2 - 1;

			s = 0f;
			// Strict < keeps the first of equal maxima; if every bin is zero, SIN_ix keeps the
			// rounded Gen_Hz bin.
			for (i = imin; i < imax; ++i)
			{
				if (s < FFT.S_mW[i])
				{
					s = FFT.S_mW[i];
					SIN_ix = i;
				}
			}

			// Interpolates toward the larger neighbour: the neighbour/peak ratio goes through
			// F_dP→F_dF to a fractional offset, and dif gives it a sign.
			if (FFT.S_mW[SIN_ix + 1] > FFT.S_mW[SIN_ix - 1])
			{
				dif = 1.0f;
				s = FFT.S_mW[SIN_ix + 1] / FFT.S_mW[SIN_ix];
			}
			else
			{
				dif = -1.0f;
				s = FFT.S_mW[SIN_ix - 1] / FFT.S_mW[SIN_ix];
			}

			// Example: peak bin 512, dF 1.953 Hz and a right neighbour ratio of 0.5103794 give an
			// offset of 0.25, so the frequency is 512.25 × 1.953 ≈ 1000.5 Hz.
			SIN_Freq_Hz = dF_Hz * (SIN_ix + dif * noline01(s, F_dP.Length, F_dP, F_dF));

			//---Уровень сигнала---
			i0 = SIN_ix - SIN_Hz50;
			// Signal window of ±50 Hz (inclusive) around the peak, clipped like the search window.
			if (i0 < 1) i0 = 1;
			i1 = SIN_ix + SIN_Hz50;
			if (i1 > FFT.N_ADC / 2 - 1) i1 = FFT.N_ADC / 2 - 1;

			SIN_P1_mW = 0f;
			for (i = i0; i <= i1; ++i) SIN_P1_mW += FFT.S_mW[i];

			SIN_Signal_dBm = (float) (10.0 * (System.Math.Log10((double) SIN_P1_mW)));
			// Attenuation is generator level minus received level, positive for a loss.
			SIN_Att_dB = Gen_dBm - SIN_Signal_dBm;

			SIN_Shift_Hz = SIN_Freq_Hz - Gen_Hz;

			//---Псофометрировние взвешенной мощности шума---
			if (SIN_ix >= SIN_Hz300 && SIN_ix <= SIN_Hz3400)
			{
				// Noise is measured only for tones inside 300–3400 Hz; otherwise the previous
				// noise results stay as they were.
				N_mW = 0f;
				for (i = SIN_Hz300; i < i0; ++i) N_mW += FFT.S_mW[i];
				for (i = i1 + 1; i <= SIN_Hz3400; ++i) N_mW += FFT.S_mW[i];
				N_mW *= SIN_nois_cof;
				SIN_Noise_dBm = (float) (10.0 * (System.Math.Log10((double) N_mW)));
				SIN_SNR_dB = SIN_Signal_dBm - SIN_Noise_dBm;

				// Weighted noise over 16 Hz to 6000 Hz, excluding the same tone window and scaled
				// by the same factor.
				N_mWs = 0f;
				for (i = SIN_Hz16; i < i0; ++i) N_mWs += FFT.S_mW[i] * Wpsof[i];
				for (i = i1 + 1; i < SIN_Hz6000; ++i) N_mWs += FFT.S_mW[i] * Wpsof[i];
				N_mWs *= SIN_nois_cof;
				SIN_NoisePs_dBm = (float) (10.0 * (System.Math.Log10((double) N_mWs)));
				SIN_SNRps_dB = SIN_Signal_dBm - SIN_NoisePs_dBm;
			}

		}
		/// <summary>
		/// Second and third harmonic distortion of the tone found by SIN_Main_Rx. Each harmonic's
		/// power, summed over ±50 Hz around 2·ix and 3·ix, is compared with SIN_P1_mW.
		/// </summary>
		public			static void			SIN_HD___Rx()
		{
			int i0, i1;
			double tmp;
			float s, s3;

			// The second harmonic is measured only when it falls at or below 3400 Hz, which means
			// tones up to about 1700 Hz.
			if (SIN_ix >= SIN_Hz300 && 2 * SIN_ix <= SIN_Hz3400)
			{
				i0 = 2 * SIN_ix - SIN_Hz50;
				i1 = 2 * SIN_ix + SIN_Hz50;
				s = 0f;
				for (int i = i0; i <= i1; ++i) s += FFT.S_mW[i];
				// Amplitude ratio √(P2/P1). For example, P2/P1 = 1e−4 gives 0.01, so K2 is 1 % and
				// A2 is 40 dB.
				tmp = (float) System.Math.Sqrt(s / SIN_P1_mW);

				SIN_K2_prc = (float) (tmp * 100f);
				SIN_A2_dB = -(float) (20 * (System.Math.Log10(tmp)));

				// The third harmonic needs 3·ix within 3400 Hz, a tone of about 1133 Hz or below.
				// K23 and A23 use the sum of both harmonic powers.
				if (3 * SIN_ix <= SIN_Hz3400)
				{
					i0 = 3 * SIN_ix - SIN_Hz50;
					i1 = 3 * SIN_ix + SIN_Hz50;
					s3 = 0f;
					for (int i = i0; i <= i1; ++i) s3 += FFT.S_mW[i];
					tmp = System.Math.Sqrt(s3 / SIN_P1_mW);

					SIN_K3_prc = (float) (tmp * 100f);
					SIN_A3_dB = - (float) (20 * (System.Math.Log10(tmp)));

					tmp = System.Math.Sqrt((s + s3) / SIN_P1_mW);
					SIN_K23_prc = (float) (tmp * 100f);
					SIN_A23_dB = - (float) (20 * (System.Math.Log10(tmp)));

				}
			}
		}

		public			static void			SIN_Jitt_Rx()
		{
		}
		/// <summary>
		/// For tones between 600 and 3000 Hz, measures sidebands at ±50·k Hz (k = 1 to 8), each as
		/// carrier power over sideband power in dB. It also keeps the smallest of these ratios and
		/// its offset.
		/// </summary>
		public			static void			SIN_Mk50_Rx()
		{
			int i, k, i0, imin, imax;
			float mW, kg;

			if (SIN_Freq_Hz >= 600.0f && SIN_Freq_Hz <= 3000.0f)
			{
				int j0 = 8; // j0 <= (sz-1)/2 !!!!!!!!!!!!!!

				SIN_Mk50Hz_dB[j0] = 0f;
				SIN_Mk50Hz_min_dB = 1000f;
				for (k = 1; k <= j0; ++k)
				{
					// A step of 2k visits only −k and +k.
					for (i = -k; i <= k; i += k + k)
					{
						// Sideband window of ±6 Hz for offsets up to 100 Hz and ±12 Hz beyond,
						// converted to bins.
						if (k * 50 <= 100) kg = SIN_Hz6;
						else kg = SIN_Hz12;
						imin = SIN_ix + i * SIN_Hz50 - (int) kg;
						imax = SIN_ix + i * SIN_Hz50 + (int) kg;
						mW = 0f;
						for (i0 = imin; i0 <= imax; ++i0) mW += FFT.S_mW[i0];
						// A larger dB value means a weaker sideband, so the minimum tracks the
						// strongest one. For example, a sideband at 1e−5 of the carrier power
						// gives 50 dB.
						SIN_Mk50Hz_dB[j0 + i] = (float) (10.0 * (System.Math.Log10((double) (SIN_P1_mW / mW))));
						if (SIN_Mk50Hz_min_dB > SIN_Mk50Hz_dB[j0 + i])
						{
							SIN_Mk50Hz_min_Hz = SIN_Mk50Hz_Hz[j0 + i];
							SIN_Mk50Hz_min_dB = SIN_Mk50Hz_dB[j0 + i];
						}
					}
				}
			}

		}
		#endregion
		#region MET-Евростар

		/// <summary>
		/// Bins for the two-tone measurement: two signal windows (sel1), two sel2 windows, one sel3
		/// window, and three noise bands that leave gaps around the signal windows.
		/// </summary>
		public			static void			O42_Rx_Init()
		{
			O42sel1l_0 = (int) (849f * T_s + 0.5f);
			O42sel1l_1 = (int) (871f * T_s + 0.5f);
			O42sel1h_0 = (int) (1359f * T_s + 0.5f);
			O42sel1h_1 = (int) (1401f * T_s + 0.5f);

			O42sel2l_0 = (int) (503f * T_s + 0.5f);
			O42sel2l_1 = (int) (537f * T_s + 0.5f);
			O42sel2h_0 = (int) (2223f * T_s + 0.5f);
			O42sel2h_1 = (int) (2257f * T_s + 0.5f);

			O42sel3_0 = (int) (1877f * T_s + 0.5f);
			O42sel3_1 = (int) (1923f * T_s + 0.5f);

			O42nois_l0 = (int) (300f * T_s + 0.5f);
			O42nois_l1 = (int) (799f * T_s + 0.5f);
			O42nois_m0 = (int) (921f * T_s + 0.5f);
			O42nois_m1 = (int) (1309f * T_s + 0.5f);
			O42nois_h0 = (int) (1451f * T_s + 0.5f);
			O42nois_h1 = (int) (3400f * T_s + 0.5f);

			// Stretches the noise bands to the full 300–3400 Hz width by taking out the two gaps.
			// At T_s 0.512 this is 1587 / (1587 − 63 − 73) ≈ 1.094.
			O42nois_cof = (float) (O42nois_h1 - O42nois_l0) / (float) (O42nois_h1 - O42nois_l0 - (O42nois_m0 - O42nois_l1) - (O42nois_h0 - O42nois_m1));

			O42_Init = 1;

			O42_Sign_dBm = -99999999f;
			O42_Att__dB = -99999999f;
			O42_Nois_dBm = -99999999f;
			O42_SNR__dB = -99999999f;
			O42_A2___dB = -99999999f;
			O42_A3___dB = -99999999f;
			O42_A23__dB = -99999999f;
			O42_K2___prc = -99999999f;
			O42_K3___prc = -99999999f;
			O42_K23__prc = -99999999f;
		}

		/// <summary>
		/// Two-tone measurement on the current spectrum; each window is half-open, [start, end) in
		/// bins.
		/// </summary>
		public			static void			O42_Rx(float Gen_dBm)
		{
			if (O42_Init == (0)) O42_Rx_Init();	    

			float S_mW, O_mW, N_mW;
			int i;

			// Signal power comes from both sel1 windows, O_mW from sel2 and N_mW from sel3. N_mW
			// holds sel3 power; the band noise is N__mW.
			S_mW = 0;
			for (i = O42sel1l_0; i < O42sel1l_1; ++i) S_mW += FFT.S_mW[i];
			for (i = O42sel1h_0; i < O42sel1h_1; ++i) S_mW += FFT.S_mW[i];
			O_mW = 0;
			for (i = O42sel2l_0; i < O42sel2l_1; ++i) O_mW += FFT.S_mW[i];
			for (i = O42sel2h_0; i < O42sel2h_1; ++i) O_mW += FFT.S_mW[i];
			N_mW = 0;
			for (i = O42sel3_0; i < O42sel3_1; ++i) N_mW += FFT.S_mW[i];
			float N__mW = 0f;
			for (i = O42nois_l0; i < O42nois_l1; ++i) N__mW += FFT.S_mW[i];
			for (i = O42nois_m0; i < O42nois_m1; ++i) N__mW += FFT.S_mW[i];
			for (i = O42nois_h0; i < O42nois_h1; ++i) N__mW += FFT.S_mW[i];
			N__mW *= O42nois_cof;
			// Combined sel2 + sel3 power, used for the A23 and K23 figures.
			float AO_mW = O_mW + N_mW;

			O42_Sign_dBm = (float) (10 * (System.Math.Log10(S_mW)));
			O42_Att__dB = Gen_dBm - O42_Sign_dBm;
			O42_Nois_dBm = (float) (10 * (System.Math.Log10(N__mW)));
			// The SNR uses the band noise N__mW.
			O42_SNR__dB = O42_Sign_dBm - O42_Nois_dBm;

			// A2, A3 and A23 are the signal in dB minus the product power in dB. The K values are
			// amplitude ratios in percent; for example O/S = 1e−4 gives 1 %.
			O42_A2___dB = O42_Sign_dBm - (float) (10 * (System.Math.Log10(O_mW)));
			O42_A3___dB = O42_Sign_dBm - (float) (10 * (System.Math.Log10(N_mW)));
			O42_A23__dB = O42_Sign_dBm - (float) (10 * (System.Math.Log10(AO_mW)));
			O42_K2___prc = 100f * (float) System.Math.Sqrt(O_mW / S_mW);
			O42_K3___prc = 100f * (float) System.Math.Sqrt(N_mW / S_mW);
			O42_K23__prc = 100f * (float) System.Math.Sqrt(AO_mW / S_mW);

		}

		#endregion
		#region MET-O131

		/// <summary>
		/// Bins for the O131 measurement: signal over 350–550 Hz and noise over 800–3400 Hz.
		/// </summary>
		public			static void			O131_Rx_Init()
		{
			O131_Hz350 = (int) (350f * T_s + 0.5f);
			O131_Hz550 = (int) (550f * T_s + 0.5f);
			O131_Hz800 = (int) (800f * T_s + 0.5f);
			O131_Hz3400 = (int) (3400f * T_s + 0.5f);

			O131_Init = 1;

			O131_Sign_dBm = -99999999f;
			O131_Att__dB = -99999999f;
			O131_Nois_dBm = -99999999f;
			O131_SNR__dB = -99999999f;
		}

		/// <summary>
		/// Sums the signal over [350, 550) Hz and the noise over [800, 3400] Hz, then derives
		/// level, attenuation and SNR; a fixed 0.760 dB is added to the noise level.
		/// </summary>
		public			static void 		O131_Rx(float Gen_dBm)
		{
			if (O131_Init == (0)) O131_Rx_Init();
	    
			int i;

			float S_mW = 0f;
			for (i = O131_Hz350; i < O131_Hz550; ++i) S_mW += FFT.S_mW[i];
			float N_mW = 0f;
			for (i = O131_Hz800; i <= O131_Hz3400; ++i) N_mW += FFT.S_mW[i];		    

			O131_Sign_dBm = (float) (10 * (System.Math.Log10(S_mW)));
			O131_Att__dB = Gen_dBm - O131_Sign_dBm;
			O131_Nois_dBm = (float) (10 * (System.Math.Log10(N_mW))) + 0.760f;
			O131_SNR__dB = O131_Sign_dBm - O131_Nois_dBm;
		}

		#endregion
		#region MET-Шум и Выброс

		/// <summary>
		/// Prepares the noise and pulse measurement: weights, filter registers, pulse threshold,
		/// counters, sentinels and bin indices.
		/// </summary>
		public			static void			Noise_Rx_Init()
		{
			int Hit_Puls_125ms_1;

			//---Псофометрировние взвешенной мощности шума---
			Init_of_Psofometr();

			x12 = x11 = x10 = y12 = y11 = x22 = x21 = x20 = y22 = y21 = 0;

			float Gain_dBm = 100f;
			// The threshold comes from the high norm of the Puls_dBm result when that entry
			// exists, otherwise from 100 dBm.
			if(CommonData.MetPar.Val["Puls_dBm"]!=null) Gain_dBm = ((float[])((CommonData.Result)CommonData.MetPar.Val["Puls_dBm"]).Res.Norm_H)[0];
			Hit_Puls_Thresh_V = dBm_to_V(Gain_dBm);

			Hit_Init_1 = 0;
			Hit_All_1 = 0;
			Hit_1s_cnt = 0;

			Hit_Reset();

			//---главные величины---
			Noise_Init = 1;
			Noise_dBm = -99999999;
			NoisePs_dBm = -99999999;
			Noise_Puls_dBm = -99999999;
			Noise_Puls_dif = -99999999;
			Noise_Puls_prc = -99999999;

			//---константы для ускорения работы--
			Noise_Hz16 = (int) (16 * T_s + 0.5f);
			Noise_Hz300 = (int) (300 * T_s + 0.5f);
			Noise_Hz3400 = (int) (3400 * T_s + 0.5f);
			Noise_Hz6000 = (int) (6000 * T_s + 0.5f);
			if (Noise_Hz6000 > CommonData.Setting.Analyzer_param.M_ADC_sz / 2) Noise_Hz6000 = CommonData.Setting.Analyzer_param.M_ADC_sz / 2;

			// One second and 125 ms expressed in samples.
			Noise_Puls_1s_1 = (int) (1.0f * CommonData.Setting.Analyzer_param.Fs_Hz);
			Hit_Puls_125ms_1 = (int) (0.125f * CommonData.Setting.Analyzer_param.Fs_Hz);
			Noise_Puls_125ms_1 = Hit_Puls_125ms_1;
		}

		/// <summary>
		/// Measures flat noise (300–3400 Hz) and psophometric noise from FFT.S_mW and fills
		/// SpectrPs_dBm from Spectr_dBm. It then runs Osc_V through a two-section filter and counts
		/// samples above the pulse threshold per second. spectr_dBm_Hz and oscillogram_V_ms must
		/// have filled Spectr_dBm/Spectr_Hz and Osc_V beforehand.
		/// </summary>
		public			static void			Noise_Rx()
		{
			int i;
			float y, sum;

			//---подготовка к измерениям---
			if (Noise_Init == 0) Noise_Rx_Init();

			//---псофометрированный шум---
			y = 0f;
			for (i = Noise_Hz300; i < Noise_Hz3400; ++i) y += FFT.S_mW[i];
			Noise_dBm = (float) (10 * (System.Math.Log10(y)));

			sum = 0;
			for (i = Noise_Hz16; i < Noise_Hz6000; ++i) sum += FFT.S_mW[i] * Wpsof[i];
			NoisePs_dBm = (float) (10 * (System.Math.Log10(sum)));

			int ch;
			//---PS-метрированная АЧХ В/В---
			for (i = 0; i < sz_Spectr_dBm; ++i)
			{
				// Adds the weight in dB at each display point's bin. Weights under 1e−16 are
				// raised to 1e−16, so points outside the weighted range drop by 160 dB instead of
				// reaching minus infinity.
				ch = (int) (Spectr_Hz[i] * T_s + 0.5);
				float tmp_float = Wpsof[ch];
				if (tmp_float < 1e-16f) tmp_float = 1e-16f;
				tmp_float = 10f * (float) System.Math.Log10(tmp_float);
				SpectrPs_dBm[i] = Spectr_dBm[i] + tmp_float;
			}


			//---обнаружение выбросов---
			for (i = 0; i < sz_Osc_V; ++i)
			{
				// The input is scaled by 0.7516, then passes two cascaded second-order sections
				// with fixed coefficients. Each output is the weighted inputs minus the weighted
				// past outputs, and the second section's input is y10.
				x10 = 0.7516f * Osc_V[i];
				y10 = 0.9149165f * x12 - 1.829833f * x11 + 0.9149165f * x10 - 0.8342314f * y12 + 1.825434f * y11;
				x12 = x11;
				x11 = x10;
				y12 = y11;
				y11 = y10;
				y20 = 1.124714f * x22 - 2.249428f * x21 + 1.124714f * y10 - 0.9278324f * y22 + 1.918586f * y21;
				x22 = x21;
				x21 = y10;
				y22 = y21;
				y21 = y20;

				//---Хронометраж выбросов---
				if (Hit_Init_1 < 2 * Noise_Puls_1s_1)
				{
					// Warm-up: the first two seconds of samples only fill the registers, and the
					// counters are cleared on every sample.
					++Hit_Init_1;
					Hit_Reset();
				}
				else
				{
					float tmpf;
					tmpf = System.Math.Abs(y20);
					// Largest magnitude in the current second; it is reported as Noise_Puls_dBm at
					// the second boundary.
					if (Hit_Puls_max_V < tmpf) Hit_Puls_max_V = tmpf;
					//---(Puls)пульсации---
					if (tmpf > Hit_Puls_Thresh_V)
					{
						Hit_Puls_sum_1++;
						// A new pulse is counted only after the hold-off has expired. The 125 ms
						// hold-off starts at that first crossing, and later crossings do not renew
						// it.
						if (Hit_Puls_pls_1 == 0)
						{
							Hit_Puls_Dead_1 = Noise_Puls_125ms_1;
							Hit_Puls_cnt++;
						}
						Hit_Puls_pls_1 = 1;
					}
					Hit_Puls_Dead_1--;
					if (Hit_Puls_Dead_1 <= 0) Hit_Puls_pls_1 = 0;
					Hit_All_1++;
					Hit_1s_cnt++;
					// At each second boundary: the peak level, the fraction of samples over the
					// threshold, and whether this second had any crossing.
					if (Hit_1s_cnt >= Noise_Puls_1s_1)
					{
						Hit_1s_cnt = 0;
						Hit_1s_sum++;
						Noise_Puls_dBm = V_to_dB(Hit_Puls_max_V);
						Hit_MinMaxReset();
						//---показатели в 1-секундном интервале---
						Noise_Puls_dif = ((float) Hit_Puls_sum_1) / ((float) Hit_All_1);
						if (Hit_Puls_sum_1 > Hit_Puls_sum_0) Hit_Puls_bad1s_cnt++;
						// Percent of finished seconds that had crossings; for example, 3 such
						// seconds out of 10 gives 30 %.
						Noise_Puls_prc = (100f * Hit_Puls_bad1s_cnt) / Hit_1s_sum;
						Hit_Puls_sum_0 = Hit_Puls_sum_1;
					}
				}
			}
		}

		#endregion
		#region METts
		/// <summary>
		/// 38 tones at 100 Hz spacing, with window half-widths of 9.375, 12.5, 50, 100 and 300 Hz
		/// converted to bins.
		/// </summary>
		public			static void			MTTS_Rx_Init()
		{
			MTTS_Init = (1);

			MTTS_sz = 38;
			MTTS_Hz = 100;
			MTTS_Hz9 = (int) (9.375f * T_s + 0.5f);
			MTTS_Hz12 = (int) (12.5f * T_s + 0.5f);
			MTTS_Hz50 = (int) (50f * T_s + 0.5f);
			MTTS_Hz100 = (int) (100f * T_s + 0.5f);
			MTTS_Hz300 = (int) (300f * T_s + 0.5f);
			MTTS_Frq_Hz = new float[MTTS_sz];
			MTTS_AFR_dB_Hz = new float[MTTS_sz];
			MTTS_GrD_ms_Hz = new float[MTTS_sz];
			MTTS_SNR_dB_Hz = new float[MTTS_sz];
			MTTS_Pi_mW = new float[MTTS_sz];
			MTTS_Pn_mW = new float[MTTS_sz];
			MTTS_Phi_rad = new float[MTTS_sz];
			MTTS_dPhi_rad = new float[MTTS_sz];
		}

		/// <summary>
		/// Multitone measurement. It finds the frequency offset from the strongest tone near 1 kHz,
		/// then measures each tone's power, SNR and phase at the shifted bins. It unwraps the
		/// phases and derives group delay. Finally it makes attenuation and delay relative to the
		/// references chosen by Met_AFC_Hz and Met_GD_Hz.
		/// </summary>
		public			static void			MTTS_Rx(float Gen_dBm, float Met_AFC_Hz, float Met_GD_Hz)
		{
			if (MTTS_Init == (0)) MTTS_Rx_Init();
			int i, k, z, i0, i1, imax, imin;
			float a, b, si, f, df, F, tmp, dfl, dfg;

			// Starts at the 1000 Hz bin and searches ±300 Hz for the strongest bin.
			int n = (int) (MTTS_Hz * 10f * T_s + 0.5);
			imin = n - MTTS_Hz300;
			imax = n + MTTS_Hz300;
			tmp= 0f;
			for(i= imin; i < imax;++i)
			{
				if(tmp < FFT.S_mW[i])
				{
					tmp = FFT.S_mW[i];
					n = i;
				}
			}

			if(FFT.S_mW[n+1] > FFT.S_mW[n-1])
			{
				df = 1f;
				tmp = FFT.S_mW[n+1] / FFT.S_mW[n];
			}
			else
			{
				df = -1f;
				tmp = FFT.S_mW[n-1] / FFT.S_mW[n];
			}

			F = dF_Hz * (n + df * noline01(tmp, F_dP.Length, F_dP, F_dF));

			// Nearest multiple of 100 Hz minus the measured frequency; for example, F = 1002.3 Hz
			// gives 1000 − 1002.3 = −2.3 Hz. z is this shift in bins, and it is added to every
			// tone bin below.
			MTTS_Shf_Hz = (int)(F/MTTS_Hz+0.5f)*MTTS_Hz - F;

			z = (int) (MTTS_Shf_Hz * T_s + 0.5);

			// Generator power in mW shared equally by the 38 tones: 0 dBm gives 0.0263 mW per
			// tone.
			a = (float) (System.Math.Pow(10.0, (double) Gen_dBm / 10.0) / MTTS_sz);
			si = 0.0f;
			MTTS_Att_dB = 0f;
			MTTS_SNR_dB = 0f;
			for(k=0; k < MTTS_sz; ++k)
			{
				MTTS_Pn_mW[k] = 0.0f;
				MTTS_Pi_mW[k] = 0.0f;
				// Tone k sits at bin (k+1)·100 Hz + z. Its power is taken within ±9.375 Hz, and
				// its noise from 9.375–50 Hz on both sides.
				n = MTTS_Hz100+ MTTS_Hz100*k+ z;
				i0 = n - MTTS_Hz50;
				i1 = n - MTTS_Hz9;
				for(i=i0;i<i1;i++)
				{
					MTTS_Pn_mW[k] += FFT.S_mW[i];
				}
				i0 = n - MTTS_Hz9;
				i1 = n + MTTS_Hz9;
				for(i=i0;i<i1;i++)
				{
					MTTS_Pi_mW[k] += FFT.S_mW[i];
				}
				i0 = n + MTTS_Hz9;
				i1 = n + MTTS_Hz50;
				for(i=i0;i<i1;i++)
				{
					MTTS_Pn_mW[k] += FFT.S_mW[i];
				}
				// Rescales the flank noise to the full 50 Hz window; for example, 26 and 5 bins
				// give 26/21 ≈ 1.24.
				MTTS_Pn_mW[k] *= (float) (MTTS_Hz50) /(float) (MTTS_Hz50 - MTTS_Hz9);

				MTTS_Frq_Hz[k] = (k+1)*MTTS_Hz;
				// Attenuation per tone = expected / received power in dB, positive for a loss.
				MTTS_AFR_dB_Hz[k] = (float) (10.0 * (System.Math.Log10(a / MTTS_Pi_mW[k])));
				MTTS_SNR_dB_Hz[k] = (float) (10.0 * (System.Math.Log10(MTTS_Pi_mW[k] / MTTS_Pn_mW[k])));
				// k = 2 to 33 are the 32 tones from 300 to 3400 Hz. Their powers are summed and
				// their attenuation and SNR averaged, which is why both are divided by 32.
				if (k >= 2 && k <= 33)
				{
					si += MTTS_Pi_mW[k];
					MTTS_Att_dB += MTTS_AFR_dB_Hz[k];
					MTTS_SNR_dB += MTTS_SNR_dB_Hz[k];
				}
			}

			MTTS_Sgn_dBm = (float) (10.0 * (System.Math.Log10(si)));
			MTTS_Att_dB /= 32f;
			MTTS_SNR_dB /= 32f;

			for(k=0;k < MTTS_sz;k++)
			{
				n = 2*(MTTS_Hz100+ MTTS_Hz100*k+ z);
				// S_ReIm_V holds Re at index 2n and Im at 2n+1; the phase is Atan2(Im, Re).
				MTTS_Phi_rad[k] = (float) (  System.Math.Atan2(FFT.S_ReIm_V[n+1], FFT.S_ReIm_V[n]));
			}

			for(k=0;k < MTTS_sz;k++)
			{
				// Negated phase minus that tone's reference phase from MTTS_Phi0_rad, wrapped into
				// [0, 2π].
				MTTS_Phi_rad[k] = (float) SubAngle(- MTTS_Phi_rad[k], NrmAngle(MTTS_Phi0_rad[k]));
				if(MTTS_Phi_rad[k] < 0f)
				{
					MTTS_Phi_rad[k] += (float) PI2;
				}
			}


			// Phase steps between adjacent tones, unwrapped so that each step stays within π of
			// the previous step.
			for(k=1; k < MTTS_sz;++k)
			{
				MTTS_dPhi_rad[k] = - (float) SubAngle(MTTS_Phi_rad[k], MTTS_Phi_rad[k-1]);
				if(MTTS_dPhi_rad[k] - MTTS_dPhi_rad[k-1] < -(float) PI)
				{
					MTTS_dPhi_rad[k] +=(float) PI2;
				}
				if(MTTS_dPhi_rad[k] - MTTS_dPhi_rad[k-1] > (float) PI)
				{
					MTTS_dPhi_rad[k] -=(float) PI2;
				}
			}

			// The first step copies the second; the phase is then rebuilt by summing the steps
			// from 0.
			MTTS_dPhi_rad[0] = MTTS_dPhi_rad[1];
			MTTS_Phi_rad[0] = 0;

			for(k=1; k < MTTS_sz;++k)
			{
				MTTS_Phi_rad[k] = MTTS_Phi_rad[k-1] - MTTS_dPhi_rad[k];
			}

			// Factors from radians to ms over one, two and twelve 100 Hz steps; a = 1000/(2π·100)
			// ≈ 1.59 ms per radian.
			a = (float) (1000.0/ (PI2 * MTTS_Hz));
			b = (float) (1000.0/ (PI2 * 2 * MTTS_Hz));
			f = (float) (1000.0/ (PI2 * 12 * MTTS_Hz));
			MTTS_GrD_ms_Hz[0] = (MTTS_Phi_rad[0] - MTTS_Phi_rad[1])* a;
			MTTS_GrD_ms_Hz[1] = (MTTS_Phi_rad[0] - MTTS_Phi_rad[2])* b;

			for(k=2; k < MTTS_sz - 2;++k)
			{
				// Five-point derivative (−φk−2 + 8φk−1 − 8φk+1 + φk+2)/12 per step for the
				// interior tones; the two tones at each end use the shorter differences above and
				// below.
				MTTS_GrD_ms_Hz[k] = (-MTTS_Phi_rad[k-2] + 8 * MTTS_Phi_rad[k-1] - 8 *MTTS_Phi_rad[k+1]+MTTS_Phi_rad[k+2])* f;
			}
			MTTS_GrD_ms_Hz[MTTS_sz - 2] = (MTTS_Phi_rad[MTTS_sz - 3] - MTTS_Phi_rad[MTTS_sz - 1])* b;
			MTTS_GrD_ms_Hz[MTTS_sz - 1] = (MTTS_Phi_rad[MTTS_sz - 2] - MTTS_Phi_rad[MTTS_sz - 1])* a;

			b = 0f;
			// Reference attenuation: interpolated at Met_AFC_Hz when it lies within 100–3800 Hz,
			// the minimum over 300–3400 Hz when it is below 100 Hz, and 0 (no shift) above 3800
			// Hz.
			if (Met_AFC_Hz >= 100.0f)
			{
				if (Met_AFC_Hz <= 3800.0f) b = noline01(Met_AFC_Hz, MTTS_sz, MTTS_Frq_Hz, MTTS_AFR_dB_Hz);
			}
			else
			{
				k = 3;
				b = MTTS_AFR_dB_Hz[2];
				for (; k <= 33; ++k)
				if (b > MTTS_AFR_dB_Hz[k]) b = MTTS_AFR_dB_Hz[k];
			}
			dfl = b;

			// Reference delay: interpolated at Met_GD_Hz when it is 100 Hz or more (noline01 holds
			// the last value beyond 3800 Hz), otherwise the minimum over 300–3400 Hz.
			dfg = 0f;
			if (Met_GD_Hz >= 100.0f)
			{
				dfg = noline01(Met_GD_Hz, MTTS_sz, MTTS_Frq_Hz, MTTS_GrD_ms_Hz);
			}
			else
			{
				k = 3;
				dfg = MTTS_GrD_ms_Hz[2];
				for (; k <= 33; ++k)
				if (dfg > MTTS_GrD_ms_Hz[k]) dfg = MTTS_GrD_ms_Hz[k];
			}

			// Both curves become relative to their reference.
			for(k=0; k < MTTS_sz;++k)
			{
				MTTS_AFR_dB_Hz[k] -= dfl;
				MTTS_GrD_ms_Hz[k] -= dfg;
			}

		}
		#endregion
		#region METdtmf

		/// <summary>
		/// Sets up the DTMF receiver: thresholds for the mode, result arrays for Rx_sz symbols, the
		/// window length and the tone bins. Must run before DTMF_Rx.
		/// </summary>
		public			static void			DTMF_Rx_init(int ADC_sz, float Fs_Hz, int Rx_sz, int Rx_ctrl)
		{
			DTMF_Rx_ctrl = Rx_ctrl;
			// Mode 1 accepts a wider LF/HF power balance, 1:50 to 50:1, against 1:10 to 10:1
			// otherwise.
			if (DTMF_Rx_ctrl == 1)
			{
				DTMF_Sig1_mW = 1E-04f; // -40 дБм на грани измерения уровня
				DTMF_Sig0_mW = 2.5E-04f; // на грани перехода к Fсумм
				DTMF_LHRmin = 0.02f;
				DTMF_LHRmax = 50f;
			}
			else
			{
				DTMF_Sig1_mW = 1E-04f; // -40 дБм на грани измерения уровня
				DTMF_Sig0_mW = 2.5E-04f; // на грани перехода к Fсумм
				DTMF_LHRmin = 0.1f;
				DTMF_LHRmax = 10f;
			}
			// размер
			DTMF_sz_max = Rx_sz;

			// инициализация массивов
			DTMF_Npp = new float[DTMF_sz_max];
			//----------
			DTMF_Sym_Gen = new int[DTMF_sz_max];
			DTMF_Sym = new int[DTMF_sz_max];
			DTMF_Sym_Met = new float[DTMF_sz_max];
			DTMF_LevLF_dBm = new float[DTMF_sz_max];
			DTMF_LevHF_dBm = new float[DTMF_sz_max];
			DTMF_DeltaLevLVHF_dB = new float[DTMF_sz_max];
			DTMF_FreqLV_Hz = new float[DTMF_sz_max];
			DTMF_FreqHV_Hz =  new float[DTMF_sz_max];
			DTMF_DeltaFreqLV_Hz=  new float[DTMF_sz_max];
			DTMF_DeltaFreqHV_Hz = new float[DTMF_sz_max];
			DTMF_TimeSend_ms = new float[DTMF_sz_max];
			DTMF_TimePause_ms = new float[DTMF_sz_max];
			DTMF_SNR_dB = new float[DTMF_sz_max];

			DTMF_Sym_prc = -99999999f;
			DTMF_MinLev_dBm = -99999999f;
			DTMF_MaxDeltaLev_dB = -99999999f;
			DTMF_MaxDeltaFreq_prc = -99999999f;
			DTMF_MinTimeSend_ms = -99999999f;
			DTMF_MinTimePause_ms = -99999999f;
			DTMF_Min_SNR_dB = -99999999f;

			// Npp numbers the rows from 1, and every result starts as -99999999.
			for (int i = 0; i < DTMF_sz_max; ++i)
			{
				DTMF_Npp[i] = (i + 1);
				DTMF_Sym[i] = -99999999;
				DTMF_Sym_Met[i] = -99999999f;
				DTMF_LevLF_dBm[i] = -99999999f;
				DTMF_LevHF_dBm[i] = -99999999f;
				DTMF_DeltaLevLVHF_dB[i] = -99999999f;
				DTMF_FreqLV_Hz[i] = -99999999f;
				DTMF_FreqHV_Hz[i] = -99999999f;
				DTMF_DeltaFreqLV_Hz[i] = -99999999f;
				DTMF_DeltaFreqHV_Hz[i] = -99999999f;
				DTMF_TimeSend_ms[i] = -99999999f;
				DTMF_TimePause_ms[i] = -99999999f;
				DTMF_SNR_dB[i] = -99999999f;
			}

			// Analysis window: 25 ms (or the frame, if shorter) rounded to the nearest power of
			// two in samples. At 8000 Hz, 200.5 samples give log2 ≈ 7.65, rounded to 8, so 256
			// samples, 32 ms and 31.25 Hz bins.
			float ADC_T_s = (float)(ADC_sz / Fs_Hz);

			DTMF_T_s = 0.025f;
			if (DTMF_T_s > ADC_T_s) DTMF_T_s = ADC_T_s;

			int ADC_sz2 = (int) ((System.Math.Log10((DTMF_T_s * Fs_Hz + 0.5f)) / System.Math.Log10(2)) + 0.5);
			DTMF_ADC_sz = (int) System.Math.Pow(2, ADC_sz2);
			DTMF_T_s = DTMF_ADC_sz / (float) Fs_Hz;

			//---период-пошагового-распознавания---    ( 0.0016 <= DTMF_Recgn_dT_s <= 0.0116 )    
			DTMF_Recgn_dT_s = DTMF_T_s;

			// Recgn_Tim_s, the same field RecgnSign uses, restarts at 0 and advances by one window
			// per DTMF_Rx window until the first symbol.
			Recgn_Tim_s = 0;
			DTMF_LF_0 = new int[4];
			DTMF_LF_1 = new int[4];
			DTMF_HF_0 = new int[4];
			DTMF_HF_1 = new int[4];
			for (int k = 0; k < 4; ++k)
			{
				// Tone bins at 31.25 Hz resolution: 697 Hz gives (int)(22.3 + 0.5) = 22.
				DTMF_LF_0[k] = (int) ((DTMF_LFnom_Hz[k]) * DTMF_T_s + 0.5f);
				DTMF_LF_1[k] = (int) ((DTMF_LFnom_Hz[k]) * DTMF_T_s + 0.5f);
				DTMF_HF_0[k] = (int) ((DTMF_HFnom_Hz[k]) * DTMF_T_s + 0.5f);
				DTMF_HF_1[k] = (int) ((DTMF_HFnom_Hz[k]) * DTMF_T_s + 0.5f);
			}

			// Voice band 300–3400 Hz in window bins, used for the noise estimate.
			DTMF_VFC_0 = (int) (300f * DTMF_T_s + 0.5f);
			DTMF_VFC_1 = (int) (3400f * DTMF_T_s + 0.5f);
			DTMF_Hist = new int[16];

			DTMF_init();

			DTMF_Puls_ms = 0f;
			DTMF_Paus_ms = 0f;

			DTMF_OK_flg = 0;
			DTMF_sz = 0;
		}
		/// <summary>
		/// Starts a new symbol by clearing the votes, the burst flag and the weighted averages;
		/// DTMF_Rx calls it at every quiet window.
		/// </summary>
		public			static void 		DTMF_init()
		{
			for(int i = 0; i < 16; ++i) DTMF_Hist[i] = 0;
			DTMF_flg = 0;
			DTMF_n_mW = 0;
			DTMF_LF_mW = 0;
			DTMF_HF_mW = 0;
			DTMF_LF_Hz = 0;
			DTMF_HF_Hz = 0;
			DTMF_dig_cnt = 0;
		}
		/// <summary>
		/// Scans M_ADC in DTMF_ADC_sz windows, votes each tone window into the current symbol and
		/// closes the symbol at quiet windows; returns DTMF_OK_flg. Afterwards FFT.S_mW holds the
		/// spectrum of the last window.
		/// </summary>
		public static unsafe int		DTMF_Rx()
		{
			int i, k0, k_ADC;
	
			int cod;
			float	Lev_LF_mW, Lev_HF_mW;
			int index_LF, index_HF;
			int ind_VFC_max;
			float mW_sum_VFC_max;
			float dif;
			float tmp_float;
			int VFC_sz;
			float sum, Lev_VFC_mW;

			short[] DTMF_ADC = new short[DTMF_ADC_sz];

			// Each window is copied out of M_ADC and transformed on its own.
			for (k_ADC = 0; k_ADC < CommonData.Setting.Analyzer_param.M_ADC_sz; k_ADC += DTMF_ADC_sz)
			{// ==========
				fixed (short* temp_ptr_short = &CommonData.Setting.Analyzer_param.M_ADC[k_ADC])
				{
					IntPtr ptr = new IntPtr(temp_ptr_short);
					System.Runtime.InteropServices.Marshal.Copy(ptr, DTMF_ADC, 0, DTMF_ADC_sz);
				}
				FFT.PreparationADC(DTMF_ADC, DTMF_ADC_sz);

				// Advances by one window until the first symbol sets DTMF_Recgn_dT_s to 0, so
				// Recgn_Tim_s ends at the time of the first symbol.
				Recgn_Tim_s += DTMF_Recgn_dT_s;

				//---распознавание---
				float[] Lev_LFsel_mW = new float[4];
				float[] Lev_HFsel_mW = new float[4];
				// Низкочастотная селекция
				for (i = 0; i < 4; ++i)
				{
					// Power of each of the four low-group and four high-group tones.
					k0 = DTMF_LF_0[i];
					Lev_LFsel_mW[i] = 0;
					for (; k0 <= DTMF_LF_1[i]; ++k0) Lev_LFsel_mW[i] += FFT.S_mW[k0];

					// Высокочастотная селекция
					k0 = DTMF_HF_0[i];
					Lev_HFsel_mW[i] = 0;
					for (; k0 <= DTMF_HF_1[i]; ++k0) Lev_HFsel_mW[i] += FFT.S_mW[k0];
				}

				float[] Lev_sharehsel_LF = new float[4];
				float[] Lev_sharehsel_HF = new float[4];

				// Определение оторванности каждой из составляющих относительно остальных своей группы
				for (i = 0; i < 4; ++i)
				{
					// Each tone's power divided by the sum of the other three in its group; a
					// clean tone gives a large ratio.
					tmp_float = 0;
					sum = 0;
					for (k0 = 0; k0 < 4; ++k0)
					{
						if (i != k0)
						{
							tmp_float += Lev_LFsel_mW[k0];
							sum += Lev_HFsel_mW[k0];
						}
					}
					Lev_sharehsel_LF[i] = Lev_LFsel_mW[i] / tmp_float;
					Lev_sharehsel_HF[i] = Lev_HFsel_mW[i] / sum;
				}

				// Определение максимальной из низкочастотных и высокочастотных
				float max_LF = Lev_sharehsel_LF[0];
				float max_HF = Lev_sharehsel_HF[0];
				// Strongest low and high tone by that ratio; the first index wins on ties.
				index_LF = 0;
				index_HF = 0;
				for (i = 1; i < 4; ++i)
				{
					if (max_LF < Lev_sharehsel_LF[i])
					{
						max_LF = Lev_sharehsel_LF[i];
						index_LF = i;
					}
					if (max_HF < Lev_sharehsel_HF[i])
					{
						max_HF = Lev_sharehsel_HF[i];
						index_HF = i;
					}
				}

				// Определение ближайших к максимальным
				float next_LF = 0f;
				// Second-largest ratio in each group, used for the 8 dB margin check.
				float next_HF = 0f;
				for (i = 0; i < 4; ++i)
				{
					if (i != index_LF && next_LF < Lev_sharehsel_LF[i]) next_LF = Lev_sharehsel_LF[i];
					if (i != index_HF && next_HF < Lev_sharehsel_HF[i]) next_HF = Lev_sharehsel_HF[i];
				}

				// Интегральный (суммарный) продетектрованный сигнал
				float Summ_Lev_mW = Lev_LFsel_mW[index_LF] + Lev_HFsel_mW[index_HF];

				// Acceptance needs no finished run, enough total power, a clear winner in each
				// group, and both tones within the mode's power balance.
				if (DTMF_OK_flg == 0 // если цикл еще не набран
					&& Summ_Lev_mW > DTMF_Sig1_mW // сигнал выше минимального порога 
					&& max_LF > next_LF * 6.31 // в 6.31 раза дальше (на 8 дБ) от ближайшего
					&& max_HF > next_HF * 6.31 // в 6.31 раза дальше (на 8 дБ) от ближайшего
					&& Lev_HFsel_mW[index_HF] * DTMF_LHRmin < Lev_LFsel_mW[index_LF] // Низкочастотная компонента должна попадать в линейный диапазон высоко частотного канала
					&& Lev_LFsel_mW[index_LF] < DTMF_LHRmax * Lev_HFsel_mW[index_HF] // Высокочастотная компонента должна попадать в линейный диапазон низкочастотного канала
					)
				{
					//Поддержка гистограммы
					cod = DTMF_dig[index_HF + 4 * index_LF];
					int p;

					// The first window of a burst opens a new slot and gets 1 vote; later windows
					// of the same burst get 2.
					if (DTMF_flg == 0) // если старт цикла
					{
						// Первое распознавание символа
						DTMF_flg = 1;
						if(DTMF_sz < DTMF_sz_max) DTMF_sz++;
						if(DTMF_sz == 1) DTMF_Recgn_dT_s = 0f;
						p = 1;
					}
					else
					{
						p = 2; //разрешено балл за повторения
					}

					// Majority vote. For example, a first window reading 5 (+1) followed by two
					// windows reading 8 (+2 each) gives 5:1 and 8:4, so the slot shows 8; ties go
					// to the lower code.
					DTMF_Hist[cod] += p;

					//Поиск максимума гистограммы
					int hist_max = DTMF_Hist[0];
					int hist_sym = 0;
					for (k0 = 1; k0 < 16; ++k0)
					{
						if (hist_max < DTMF_Hist[k0])
						{
							hist_max = DTMF_Hist[k0];
							hist_sym = k0;
						}
					}

					DTMF_Sym[DTMF_sz - 1] = hist_sym;

					if (DTMF_Rx_ctrl == 1)
					{
						// под шумы за пределами узкополосных частот
						int i1, i2;
						// Mode 1 only: centre bins of the chosen tones, used for level, frequency
						// and noise.
						int kfreq1 = (DTMF_LF_0[index_LF] + DTMF_LF_1[index_LF]) / 2;
						int kfreq_1 = kfreq1 - 1;
						int kfreq_2 = kfreq1 + 1;
						float kfreq;

						int kfreq3 = (DTMF_HF_0[index_HF] + DTMF_HF_1[index_HF]) / 2;
						int kfreq3_1 = kfreq3 - 1;
						int kfreq3_2 = kfreq3 + 1;
						float kfreq3f;

						float SNR_VFC_mW;

						ind_VFC_max = 0;
						Lev_VFC_mW = 0;
						// Noise over the voice band excluding 11 bins around each tone centre,
						// then scaled up by the number of excluded bins.
						for (i = DTMF_VFC_0; i < DTMF_VFC_1; ++i)
						{
							if (((i > kfreq_1 - 5) && (i < kfreq_2 + 5)) || ((i > kfreq3_1 - 5) && (i < kfreq3_2 + 5)))
							{
								++ind_VFC_max;
							}
							else
							{
								Lev_VFC_mW += FFT.S_mW[i];
							}
						}
						VFC_sz = DTMF_VFC_1 - DTMF_VFC_0;

						Lev_VFC_mW *= (float) VFC_sz / (float) (VFC_sz - ind_VFC_max);

						i1 = kfreq_1;
						i2 = kfreq_2;
						// определяем максимум вблизи kfreq
						Lev_LF_mW = FFT.S_mW[i1];
						// Tone level = sum of the centre bin and its two neighbours. The strongest
						// of the three is interpolated for the frequency, which dividing by
						// DTMF_T_s turns into Hz.
						mW_sum_VFC_max = FFT.S_mW[i1];
						ind_VFC_max = i1;
						for (i = i1 + 1; i <= i2; ++i)
						{
							Lev_LF_mW += FFT.S_mW[i];
							if (mW_sum_VFC_max < FFT.S_mW[i])
							{
								mW_sum_VFC_max = FFT.S_mW[i];
								ind_VFC_max = i;
							}
						}

						if (FFT.S_mW[ind_VFC_max + 1] > FFT.S_mW[ind_VFC_max - 1])
						{
							dif = 1.0f;
							tmp_float = FFT.S_mW[ind_VFC_max + 1] / FFT.S_mW[ind_VFC_max];
						}
						else
						{
							dif = -1.0f;
							tmp_float = FFT.S_mW[ind_VFC_max - 1] / FFT.S_mW[ind_VFC_max];
						}

						kfreq = (ind_VFC_max + dif*noline01(tmp_float, F_dP.Length, F_dP, F_dF)) / DTMF_T_s;

						i1 = kfreq3_1;
						i2 = kfreq3_2;
						//определяем максимум вблизи kfreq3
						Lev_HF_mW = FFT.S_mW[i1];
						mW_sum_VFC_max = FFT.S_mW[i1];
						ind_VFC_max = i1;
						for (i = i1 + 1; i <= i2; ++i)
						{
							Lev_HF_mW += FFT.S_mW[i];
							if (mW_sum_VFC_max < FFT.S_mW[i])
							{
								mW_sum_VFC_max = FFT.S_mW[i];
								ind_VFC_max = i;
							}
						}

						if (FFT.S_mW[ind_VFC_max + 1] > FFT.S_mW[ind_VFC_max - 1])
						{
							dif = 1.0f;
							tmp_float = FFT.S_mW[ind_VFC_max + 1] / FFT.S_mW[ind_VFC_max];
						}
						else
						{
							dif = -1.0f;
							tmp_float = FFT.S_mW[ind_VFC_max - 1] / FFT.S_mW[ind_VFC_max];
						}
						kfreq3f = (ind_VFC_max + dif*noline01(tmp_float, F_dP.Length, F_dP, F_dF)) / DTMF_T_s;

						SNR_VFC_mW = Lev_LF_mW + Lev_HF_mW;

						// Weight of this window = its tone-to-noise ratio, so cleaner windows
						// count more.
						tmp_float = SNR_VFC_mW / Lev_VFC_mW;
						float dig_cnt_new = DTMF_dig_cnt + tmp_float;

						// Weighted running mean. For example, weight 2 so far at 700 Hz plus a
						// window at 697 Hz with weight 4 gives (1400 + 2788)/6 = 698 Hz.
						DTMF_LF_mW = (DTMF_LF_mW * DTMF_dig_cnt + Lev_LF_mW * tmp_float) / dig_cnt_new;
						DTMF_LF_Hz = (DTMF_LF_Hz * DTMF_dig_cnt + kfreq * tmp_float) / dig_cnt_new;
						DTMF_HF_mW = (DTMF_HF_mW * DTMF_dig_cnt + Lev_HF_mW * tmp_float) / dig_cnt_new;
						DTMF_HF_Hz = (DTMF_HF_Hz * DTMF_dig_cnt + kfreq3f * tmp_float) / dig_cnt_new;
						DTMF_n_mW = (DTMF_n_mW * DTMF_dig_cnt + Lev_VFC_mW * tmp_float) / dig_cnt_new;
						DTMF_dig_cnt = dig_cnt_new;
						// Tone time grows by one window, and pause time restarts.
						DTMF_Puls_ms += DTMF_T_s * 1000;
						DTMF_Paus_ms = 0f;							

						if (DTMF_dig_cnt > 0) 
						{
							DTMF_LevLF_dBm[DTMF_sz - 1] = (float) (10.0 * (System.Math.Log10(((double) DTMF_LF_mW))));
							DTMF_LevHF_dBm[DTMF_sz - 1] = (float) (10.0 * (System.Math.Log10(((double) DTMF_HF_mW))));
							DTMF_DeltaLevLVHF_dB[DTMF_sz - 1] = DTMF_LevLF_dBm[DTMF_sz - 1] - DTMF_LevHF_dBm[DTMF_sz - 1];
							DTMF_FreqLV_Hz[DTMF_sz - 1] = DTMF_LF_Hz;
							DTMF_FreqHV_Hz[DTMF_sz - 1] = DTMF_HF_Hz;
							// The stored value is the deviation in percent of the nominal tone:
							// (698 − 697)/697 × 100 ≈ 0.14.
							DTMF_DeltaFreqLV_Hz[DTMF_sz - 1] = (DTMF_LF_Hz - DTMF_LFnom_Hz[index_LF]) / DTMF_LFnom_Hz[index_LF] * 100;
							DTMF_DeltaFreqHV_Hz[DTMF_sz - 1] = (DTMF_HF_Hz - DTMF_HFnom_Hz[index_HF]) / DTMF_HFnom_Hz[index_HF] * 100;
							DTMF_SNR_dB[DTMF_sz - 1] = (float) (10.0 * (System.Math.Log10(((double) ((DTMF_LF_mW + DTMF_HF_mW) / DTMF_n_mW)))));
							DTMF_TimeSend_ms[DTMF_sz - 1] = DTMF_Puls_ms;
						}
					}
				}

				// A window below Sig0 ends the current symbol; if DTMF_sz_max has been reached, it
				// also ends the run.
				if (Summ_Lev_mW < DTMF_Sig0_mW)
				{
					/// отбой 4 фильтрами
					if (DTMF_sz == DTMF_sz_max) DTMF_OK_flg = 1;

					// In mode 1 the pause time so far is recorded for the current slot and tone
					// time restarts.
					if (DTMF_Rx_ctrl == 1 && DTMF_sz > 0 && DTMF_sz < DTMF_sz_max)
					{
						DTMF_TimePause_ms[DTMF_sz - 1] = DTMF_Paus_ms;
						DTMF_Puls_ms = 0f;
						DTMF_Paus_ms += DTMF_T_s * 1000;
					}
					DTMF_init();
				}
			}//=============

			return DTMF_OK_flg;
		}

		#endregion
		#region MET-Рспоз.
		/// <summary>
		/// Prepares RecgnSign: a ring of per-frame levels covering Recgn_s plus two background
		/// frames, the level limits, a timeout and the required rise.
		/// </summary>
		public			static void			RecgnSignSet(float Recgn_s, float Wait_s, float _Recgn_LevMin_dBm, float _Recgn_LevMax_dBm, int Front_flg)
		{
			//---ожидание сигнала---
			Recgn_Frame_s = CommonData.Setting.Analyzer_param.M_ADC_sz / (float) CommonData.Setting.Analyzer_param.Fs_Hz;
			Recgn_Frame_plus = 2;
			// Example: 0.512 s frames and Recgn_s = 2 give round(3.9) = 4, plus 2, so 6 slots, and
			// Recgn_Tim_s = 2.048 s.
			Recgn_Lev_sz = (0) + (int) (Recgn_s / Recgn_Frame_s + 0.5f) + Recgn_Frame_plus;
			Recgn_Tim_s = (Recgn_Lev_sz - Recgn_Frame_plus) * Recgn_Frame_s;
			Recgn_Lev_dBm = new float[Recgn_Lev_sz];
			Recgn_Lev_ptr = 0;
			Recgn_Lev_flg = (0);
			Recgn_Instab_dB = 1f;
			Recgn_LevMin_dBm = _Recgn_LevMin_dBm;
			Recgn_LevMax_dBm = _Recgn_LevMax_dBm;

			//---таймаут---
			Wait_s -= 2;
			// The timeout is Wait_s minus 2 s, in frames, and never shorter than the ring.
			Recgn_Wait_sz = (int) (Wait_s / Recgn_Frame_s + 0.5f);
			if (Recgn_Wait_sz < Recgn_Lev_sz) Recgn_Wait_sz = Recgn_Lev_sz;

			//---величина переднего фронта сигнала---
			if (Front_flg == 1) Recgn_LevPls_dB = 30f; // сигнал "готово"
			else Recgn_LevPls_dB = 0f;
		}

		/// <summary>
		/// Called once per frame. Returns 1 when the ring shows a steady level inside the limits
		/// after a rise of Recgn_LevPls_dB over the background, 0 while waiting, and -1 after the
		/// timeout. On success it sets Recgn_Tim_s to the onset time, refined within a frame, and
		/// Signal_Lev_dBm.
		/// </summary>
		public			static int			 RecgnSign(float F10_Hz, float F11_Hz,
			float F20_Hz, float F21_Hz)
		{
			// Table pair for noline01, used with RecgnSignal_Y as the x-axis: it maps a level
			// difference in dB (−90 to 0) to a fraction of a frame (0 to 0.92).
			float[]		 							   RecgnSignal_X = {
				 0.000000f, 0.020000f, 0.040000f, 0.060000f, 0.080000f, 0.100000f, 0.120000f, 0.140000f, 0.160000f, 0.180000f,
				 0.200000f, 0.220000f, 0.240000f, 0.260000f, 0.280000f, 0.300000f, 0.320000f, 0.340000f, 0.360000f, 0.380000f,
				 0.400000f, 0.420000f, 0.440000f, 0.460000f, 0.480000f, 0.500000f, 0.520000f, 0.540000f, 0.560000f, 0.580000f,
				 0.600000f, 0.620000f, 0.640000f, 0.660000f, 0.680000f, 0.700000f, 0.720000f, 0.740000f, 0.760000f, 0.780000f,
				 0.800000f, 0.820000f, 0.840000f, 0.860000f, 0.880000f, 0.900000f, 0.920000f};
			float[]		 							   RecgnSignal_Y = {
				-90.000f, -60.814f, -48.542f, -40.983f, -35.471f, -31.135f, -27.571f, -24.556f, -21.955f, -19.677f,
				-17.661f, -15.860f, -14.242f, -12.781f, -11.456f, -10.252f, -9.156f, -8.156f, -7.243f, -6.411f,
				-5.652f, -4.961f, -4.333f, -3.763f, -3.248f, -2.785f, -2.369f, -1.998f, -1.669f, -1.380f,
				-1.127f, -0.908f, -0.721f, -0.562f, -0.430f, -0.322f, -0.235f, -0.167f, -0.114f, -0.075f,
				-0.047f, -0.028f, -0.015f, -0.008f, -0.003f, -0.001f,  0.000f};

			int k, k1;
			k = 0;
			//--- Контроль времени ожидания
			float Frame_s = CommonData.Setting.Analyzer_param.M_ADC_sz / CommonData.Setting.Analyzer_param.Fs_Hz;
			// Counts down once per call. The check uses the value at entry, so -1 is returned once
			// the counter has reached 0.
			float Recgn_Wait__s = Recgn_Wait_sz;
			Recgn_Wait_sz = Recgn_Wait__s - 1f;
			if (Recgn_Wait__s <= 0)
			{
				return -1;
			}

			// --- Сумма двух кансалов отображённого спектра в dBm
			int i10 = (int) (F10_Hz * Frame_s + 0.5f); // левый индекс измерения
			int i11 = (int) (F11_Hz * Frame_s + 0.5f); // правый индекс измерения
			int i20 = (int) (F20_Hz * Frame_s + 0.5f); // левый индекс измерения
			int i21 = (int) (F21_Hz * Frame_s + 0.5f); // правый индекс измерения

			// Power of both bands over [start, end) bins, converted to dB; the band edges use this
			// frame's bin spacing.
			float Sum_Lev_mW = 0;
			for (k1 = i10; k1 < i11; ++k1) Sum_Lev_mW += FFT.S_mW[k1];
			for (k1 = i20; k1 < i21; ++k1) Sum_Lev_mW += FFT.S_mW[k1];
			Recgn_Lev_dBm[Recgn_Lev_ptr] = (float) (10d * Math.Log10(Sum_Lev_mW));

			// --- Кольцо длительностью, равной полудлительности сигнала
			++Recgn_Lev_ptr;
			// The write pointer wraps, and the ring is evaluated only after one full pass.
			if (Recgn_Lev_ptr >= Recgn_Lev_sz)
			{
				Recgn_Lev_ptr = 0;
				Recgn_Lev_flg = 1;
			}

			if (Recgn_Lev_flg == 1)
			{
				float minVal = 1000f, maxVal = -1000f, Lev0_dBm = 0;
				int k0 = 0;
				float Lev0_dBm_0 = 0f, Lev0_dBm_1 = 0f;
				// Walks the ring from oldest to newest: k runs from ptr−sz to ptr−1, and negative
				// k wraps by adding sz.
				for (k = Recgn_Lev_ptr - Recgn_Lev_sz; k < Recgn_Lev_ptr; ++k) // перебор всех элементов в кольце
				{
					if (k < 0) k1 = k + Recgn_Lev_sz;
					else k1 = k;
					// The first Recgn_Frame_plus entries give the background mean. Entry plus is
					// the edge frame and entry plus+1 the first frame after it; the later entries
					// give the min/max used for the stability test.
					if (k < Recgn_Lev_ptr - Recgn_Lev_sz + Recgn_Frame_plus) // определяет величину ПС за Recgn_Frame_plus кадров до приёма сигнала
					{
						Lev0_dBm = (Lev0_dBm * k0 + Recgn_Lev_dBm[k1]) / (float)(k0 + 1);
						k0++;
					}

					if (k == Recgn_Lev_ptr - Recgn_Lev_sz + Recgn_Frame_plus) Lev0_dBm_0 = Recgn_Lev_dBm[k1];
					if (k == Recgn_Lev_ptr - Recgn_Lev_sz + Recgn_Frame_plus + 1) Lev0_dBm_1 = Recgn_Lev_dBm[k1];

					if (k > Recgn_Lev_ptr - Recgn_Lev_sz + Recgn_Frame_plus) // оконечные измерения, 
					{
						if (minVal > Recgn_Lev_dBm[k1]) minVal = Recgn_Lev_dBm[k1];
						if (maxVal < Recgn_Lev_dBm[k1]) maxVal = Recgn_Lev_dBm[k1];
					}
				}

				if (maxVal - minVal < Recgn_Instab_dB && // стабильная величина сигнала
				    maxVal > Recgn_LevMin_dBm && maxVal < Recgn_LevMax_dBm && // границы интервала сигнала
				    maxVal - Lev0_dBm > Recgn_LevPls_dB) // граница ПС
				{
					float f = Lev0_dBm_0 - Lev0_dBm_1;
					// Edge refinement with f = edge − next: for example, −10.252 dB maps to 0.30,
					// giving Recgn_Frame_s·(sz − 3 + 0.30).
					Recgn_Tim_s = Recgn_Frame_s * (Recgn_Lev_sz - Recgn_Frame_plus - 1f + noline01(f, RecgnSignal_X.Length, RecgnSignal_Y, RecgnSignal_X));
					Signal_Lev_dBm = Lev0_dBm_1;
					return 1;
				}
			}

			return 0;
		}

		#endregion
		#region MET-dBm_to_V

		/// <summary>
		/// Seeds the extremes so that the first sample replaces them.
		/// </summary>
		public			static void					Hit_MinMaxReset()
		{
			Hit_Puls_max_V = 1e-4f;
			Hit_Int__min_V = 1e1f;
			Hit_Phse_max_rad = -1e1f;
			Hit_Ampl_max_1 = 1e-4f;
		}

		/// <summary>
		/// Clears the hold-offs, the pulse and interruption counters and the per-second registers;
		/// thresholds are kept.
		/// </summary>
		public			static void					Hit_Reset()
		{
			Hit_MinMaxReset();

			// обнуление генераторов
			Hit_Puls_pls_1 = 0;
			Hit_Puls_Dead_1 = 0;
			Hit_Int__Dead_1 = 0;
			Hit_Phse_Dead_1 = 0;
			Hit_Ampl_Dead_1 = 0;
			// обнуление счётчиков
			Hit_Puls_cnt = 0;
			Hit______Int3ms___cnt = 0;
			Hit___3msInt30ms__cnt = 0;
			Hit__30msInt300ms_cnt = 0;
			Hit_300msInt60s___cnt = 0;
			Hit___60sInt______cnt = 0;
			Hit______Int300ms_cnt = 0;
			Hit___3msInt60s___cnt = 0;
			Hit_Ampl_cnt = 0;
			Hit_Phse_cnt = 0;
			Hit_PulsInt_cnt = 0;
			Hit_PulsIntPhAm_cnt = 0;
			// обнуление регистров хронометража
			Hit_1s_sum = 0;
			Hit_Puls_sum_1 = 0;
			Hit_Puls_sum_0 = 0;
			Hit_Puls_bad1s_cnt = 0;
			Hit_Int__sum_1 = 0;
			Hit_Int__1 = 0;
			Hit_Int__Flag = 0;
			Hit_Int__bad1s_1 = 0;
			Hit_Int__bad1s_cnt = 0;
			Hit_Int__bad1s_flg = 0;
			Hit_PuIn_bad1s_cnt = 0;
		}

		/// <summary>
		/// Converts M_ADC counts to volts with the scale of the selected input range and builds the
		/// time axis in ms. Osc_ms and Osc_V must hold M_ADC_sz entries.
		/// </summary>
		public			static void					oscillogram_V_ms(FFT_class fft)
		{
			int k;
			float del_ms, tmp_float;

			del_ms =(float)( (float) 1000/ CommonData.Setting.Analyzer_param.Fs_Hz);
			tmp_float = fft.M_scl_Vp1[fft.idxM_scl_Vp1];
			k = 0;
			float cur_ms = 0;
			while (k < CommonData.Setting.Analyzer_param.M_ADC_sz)
			{
				Osc_ms[k] = cur_ms;
				cur_ms += del_ms;
				Osc_V[k] = (float) (tmp_float * CommonData.Setting.Analyzer_param.M_ADC[k]);
				++k;
			}
		}

		/// <summary>
		/// Same as oscillogram_V_ms, but for every step-th sample of ADC: szDest points spaced
		/// step·1000/Fs ms apart. ADC needs at least (szDest−1)·step + 1 samples.
		/// </summary>
		public			static void					P862_oscillogram_V_ms(FFT_class fft,
			short[] ADC, int szADC,
			float[] P862_Osc_V, float[] P862_Osc_ms, int szDest, int step)
		{
			int k;
			float del_ms, tmp_float;
			del_ms = step * 1000f / CommonData.Setting.Analyzer_param.Fs_Hz;

			//---Пересчет в соответствии с калибровкой---
			tmp_float = fft.M_scl_Vp1[fft.idxM_scl_Vp1];

			k = 0;
			float cur_ms = 0;
			while (k < szDest)
			{
				P862_Osc_ms[k] = cur_ms;
				cur_ms += del_ms;
				P862_Osc_V[k] = (float) (tmp_float * ADC[k * step]);
				k ++;
			}
		}

		/// <summary>
		/// Groups FFT bins into sz_Spectr_dBm display points of j bins each, with the requested
		/// step rounded to whole bins, and stores each group's summed power in dBm.
		/// </summary>
		public			static void					spectr_dBm_Hz(FFT_class fft, float spectr_dF_Hz)
		{
			int i, i0, k, k0, k1;
			int j;
			float f, mW;

			float dF = dF_Hz;

			//---округление частоты до кратности разности частот---
			j = (int) (spectr_dF_Hz / dF + 0.5f);
			if (j < 1) j = 1;
			spectr_dF_Hz = j * dF;
			k = 0;
			k0 = 0;
			// The first point covers only about half a group, so each point is centred on its
			// frequency. For example, dF 1.953 Hz and a 15.6 Hz request give j = 8 and a 15.625 Hz
			// step; point 0 covers bins 0–3 and point 1 bins 4–11.
			k1 = (int) (j / 2.0 + 0.51);
			f = 0;
			for (i = 0; i < sz_Spectr_dBm; ++i)
			{
				i0 = k0;
				// Starting at 1e−16 keeps Log10 finite, so an empty point reads −160 dBm.
				mW = 1e-16f;
				for (; i0 < k1; ++i0) mW += fft.S_mW[i0];
				Spectr_dBm[i] = (float) (10.0 * (System.Math.Log10(mW)));
				Spectr_Hz[i] = f;
				f += spectr_dF_Hz;
				k0 = k1;
				k1 += j;
			}
		}

		/// <summary>
		/// Rotates the circular array so that each element moves from p to p − (j0 − i0) mod sz;
		/// the element at j0 lands at i0, using sz moves in all. Example with sz 4, i0 0, j0 1:
		/// [a,b,c,d] becomes [b,c,d,a].
		/// </summary>
		public			static void					CyclShift(float[] arr, int sz, int i0, int j0)
		{
			int k, del_k, idx;
			float f0, f1;

			del_k = j0 - i0;
			k = 0;
			idx = i0;
			f0 = arr[j0];
			do
			{
				f1 = arr[idx];
				arr[idx] = f0;
				f0 = f1;
				idx -= del_k;
				if (idx < 0) idx += sz;
				if (idx >= sz) idx -= sz;
				// When the chain returns to its start, the shift shares a factor with sz, and the
				// next chain starts one position lower.
				if (idx == i0)
				{
					if (--i0 < 0) i0 += sz;
					idx = i0;
					if (--j0 < 0) j0 += sz;

					f0 = arr[j0];
				}
			}
			while (++k < sz);
		}
		// функция линейной апроксимации
		public static float noline01(float x, int sz, float[] X, float[] Y)
		{
			// Piecewise linear interpolation of Y over ascending X. An x at or below X[0] gives
			// Y[0], and an x above X[sz−1] gives Y[sz−1].
			if (x > X[0])
			{
				if (x > X[sz - 1]) return Y[sz - 1];
				for (int i = 1; i < sz; ++i)
				{
					if (x > X[i - 1] && x <= X[i]) return Y[i - 1] + (x - X[i - 1]) * (Y[i] - Y[i - 1]) / (X[i] - X[i - 1]);
				}
			}
			return Y[0];
		}

		/// <summary>
		/// Fills Wpsof with psophometric weights. The table gives attenuation in dB at listed
		/// frequencies; it is interpolated linearly in dB and converted to a power factor
		/// 10^(−g/10), with 0 outside 16.7–6000 Hz.
		/// </summary>
		public static void PsofCalc(float dF_Hz, int sz, float[] Wpsof)
		{
			int i;
			float f, val;

			// используется документ "РД 45.158-2000 Методика измерений параметров псофометрической мощности шума в каналах тональной частоты и первичных сетей. РОСС RU.0001.030001".
			float[] f_int =
			{
			       16.7f,   50f,   100f,   200f,   300f,   400f,   500f,   600f,   700f,   800f,   900f,  1000f,
			      1200f,  1400f,  1600f,  1800f,  2000f,  2500f,  3000f,  3500f,  4000f,  4500f,  5000f,  6000f
			};

			float[] g_int =
			{
			       85f,     63f,    41f,     21f,  10.6f,   6.3f,   3.6f,     2f,   0.9f,      0f,   -0.6f,    -1f,
			        0f,  0.9f,   1.7f,   2.4f,     3f,   4.2f,   5.6f,   8.5f,   15f,     25f,       36f,   43f,
			};
			// For example, 800 Hz gives 0 dB and a factor of 1.0, while 300 Hz gives 10.6 dB and
			// 0.087.
			for (i = 0; i < sz; ++i)
			{
				val = dF_Hz * i;
				if (val >= f_int[0] && val <= f_int[f_int.Length - 1])
				{
					f = noline01(val, f_int.Length, f_int, g_int);
					Wpsof[i] = (float) System.Math.Pow(10.0, (double) (-f / 10f));
				}
				else
				{
					Wpsof[i] = 0f;
				}
			}
		}

		/// <summary>
		/// Wraps an angle into [−π, π]: whole turns are removed by truncation, then one more turn
		/// if needed. For example, 7 becomes 0.717 and 4 becomes −2.283.
		/// </summary>
		public static double NrmAngle(double P)
		{
			double F_2PI = PI2;
			double F_PI = PI;

			if (P > F_2PI) P = P - F_2PI * (int) (P / F_2PI);
			if (P < -F_2PI) P = P + F_2PI * (int) (-P / F_2PI);

			if (P > F_PI) P = P - F_2PI;
			if (P < -F_PI) P = P + F_2PI;

			return (P);
		}

		/// <summary>
		/// Wrapped difference P1 − P0; for example, 3 − (−3) = 6 becomes −0.283.
		/// </summary>
		public static double SubAngle(double P1, double P0)
		{
			double P;

			P = NrmAngle(P1) - NrmAngle(P0);
			P = NrmAngle(P);

			return (P);
		}

		/// <summary>
		/// Ratio of the larger to the smaller magnitude (≥ 1), capped at 1e8; for example, (−2, 8)
		/// gives 4, and a zero smaller value gives the cap.
		/// </summary>
		public static float DivAmplitude(float A1, float A0)
		{
			float F_MaxDeltaAmplitude = 1.0E+8f;
			float tmpf, A;


			A1 = (float) System.Math.Abs(A1);
			A0 = (float) System.Math.Abs(A0);

			if (A1 < A0)
			{
				tmpf = A0;
				A0 = A1;
				A1 = tmpf;
			}

			if (A1 > F_MaxDeltaAmplitude * A0) A = F_MaxDeltaAmplitude;
			else A = A1 / A0;

			return (A);
		}

		/// <summary>
		/// Converts dBm to volts with the 2.2185 dB offset that V_to_dB reverses; 0 dBm gives 0.775
		/// V.
		/// </summary>
		public static float dBm_to_V(float L_dBm)
		{
			float U_V = (float) System.Math.Pow(10.0, (L_dBm - 2.2185) / 20.0);
			return U_V;
		}

		/// <summary>
		/// Voltages below 1e−8 are raised to it, so the result never drops below about −157.8 dBm.
		/// </summary>
		public static float V_to_dB(float U_V)
		{
			if (U_V < 1E-8f) U_V = 1E-8f;
			float L_dBm = 20f * (float) System.Math.Log10(U_V) + 2.2185f;
			return L_dBm;
		}

		/// <summary>
		/// Floor of 1e−16 mW, which gives −160 dBm.
		/// </summary>
		public static float mW_to_dBm(float L_mW)
		{
			if (L_mW < 1E-16f) L_mW = 1E-16f;
			float L_dBm = 10f * (float) System.Math.Log10(L_mW);
			return L_dBm;
		}

		/// <summary>
		/// Splits ADC into ADC_sz_frm frames and appends for each a time stamp, tone frequency,
		/// band level and SNR to the chart arrays, returning the new count. The local dF_Hz and T_s
		/// shadow the class fields, so the frame size here does not depend on the main frame. It
		/// still overwrites FFT.S_mW.
		/// </summary>
		public static unsafe int TimeChartADC(short[] ADC, int ADC_sz, float ADC_Fs_Hz, int ADC_sz_frm,
			float Band0_Hz, float Band1_Hz, float Sign0_Hz, float Sign1_Hz,
			ref float[] Chart_Tim_s, ref float[] Chart_Frq_Hz,
			ref float[] Chart_Lev_dBm, ref float[] Chart_SNR_dB,
			int Chart_sz, int Chart_sz_max)
		{
			int k, k0, i, i0, i1, f_ind, f_0, f_1, nn, h_ind;
			float dF_Hz, T_s, dif, tmp_float_1, tmp_float_2, S_max_mW, S_1_mW, S_2_mW, S_peak_mW;

			int Sign0_ind, Sign1_ind, Squelch;
			short[] w_ADC = new short[ADC_sz_frm];
			// For example, Fs 8000 with 512-sample frames gives 15.625 Hz bins and 64 ms per
			// entry; 300 Hz maps to bin 19 and 650 Hz to bin 42.
			dF_Hz = (float) (ADC_Fs_Hz / ADC_sz_frm);
			T_s = (float) (ADC_sz_frm / ADC_Fs_Hz);
			f_0 = (int) (Band0_Hz / dF_Hz);
			f_1 = (int) (Band1_Hz / dF_Hz + 0.5);
			Sign0_ind = (int) (System.Math.Abs(Sign0_Hz) / dF_Hz);
			Sign1_ind = (int) (System.Math.Abs(Sign1_Hz) / dF_Hz + 0.5);

			Squelch = 0;
			// A negative Sign0_Hz or Sign1_Hz selects fixed-window mode: the level is taken over
			// the tone window only, and the frequency is reported as 0.
			if (Sign0_Hz < 0 || Sign1_Hz < 0) Squelch = 1;

			// Chart_sz ≤ 0 starts a new chart with fresh arrays of Chart_sz_max entries.
			if (Chart_sz <= 0)
			{
				Chart_Tim_s = new float[Chart_sz_max];
				Chart_Frq_Hz = new float[Chart_sz_max];
				Chart_Lev_dBm = new float[Chart_sz_max];
				Chart_SNR_dB = new float[Chart_sz_max];
				Chart_sz = 0;
			}

			for (k0 = 0; k0 < ADC_sz; k0 += ADC_sz_frm)
			{/////=================
				fixed (short* temp_ptr_short = &ADC[k0])
				{
					IntPtr ptr = new IntPtr(temp_ptr_short);
					System.Runtime.InteropServices.Marshal.Copy(ptr, w_ADC, 0, ADC_sz_frm);
				}

				FFT.PreparationADC(w_ADC, ADC_sz_frm);

				//---опорная частота---
				i = Sign0_ind + 1;
				// The peak search starts one bin above Sign0, so that f_ind−1 is still inside the
				// window.
				S_max_mW = FFT.S_mW[i];
				f_ind = i;
				for (; i < Sign1_ind; ++i)
				{
					if (S_max_mW < FFT.S_mW[i])
					{
						S_max_mW = FFT.S_mW[i];
						f_ind = i;
					}
				}

				// Interpolated frequency when there is any power, otherwise the centre of the
				// window.
				if (S_max_mW > 1e-16f)
				{
					if (FFT.S_mW[f_ind + 1] > FFT.S_mW[f_ind - 1])
					{
						dif = 1.0f;
						tmp_float_1 = FFT.S_mW[f_ind + 1] / S_max_mW;
					}
					else
					{
						dif = -1.0f;
						tmp_float_1 = FFT.S_mW[f_ind - 1] / S_max_mW;
					}

					tmp_float_1 = dF_Hz * (f_ind + dif * noline01(tmp_float_1, F_dP.Length, F_dP, F_dF));
				}
				else
				{
					tmp_float_1 = dF_Hz * (Sign0_ind + Sign1_ind) / 2.0f;
				}

				//---Поддержка синтезатора---
				if (Squelch == 1)
				{
					i0 = Sign0_ind;
					i1 = Sign1_ind;
				}
				else
				{
					// порог и интегрирование с условием
					i0 = Math.Min(f_ind - 8, Sign0_ind);
					// Tone mode: the window is widened to include the peak ±8 bins and clipped to
					// the band.
					if (i0 < f_0) i0 = f_0;
					i1 = Math.Max(f_ind + 8, Sign1_ind);
					if (i1 > f_1) i1 = f_1;
				}

				i = i0;
				tmp_float_2 = 0.0f;
				for (; i < i1; ++i)
				{
					tmp_float_2 += FFT.S_mW[i];
				}

				if (Squelch == 1)
				{
					tmp_float_1 = 0.0f;
				}
				else
				{
					//---Выявление синтезатора---
					S_peak_mW = FFT.S_mW[f_ind];
					// A peak bin holding less than 1/2.4 of the window power is treated as no
					// tone, with frequency 0.
					if (S_peak_mW < tmp_float_2 / 2.4f)
					{ // 2.4 применено для ошибок после филноого фильтра и неточного определения центра сигнала
						tmp_float_1 = 0.0f;
					}
				}

				// Noise comes from the band bins outside the tone window, and nn counts them.
				i = f_0;
				S_2_mW = 0;
				nn = 0;
				for (; i < i0; ++i)
				{
					S_2_mW += FFT.S_mW[i];
					nn++;
				}
				for (i = i1; i < f_1; ++i)
				{
					S_2_mW += FFT.S_mW[i];
					nn++;
				}

				// When a tone was found, 5 bins around each harmonic k·f (k from 2 up to below
				// f_1/f_ind) are taken out of the noise sum.
				if (tmp_float_1 > 0 && S_max_mW > 1e-16f)
				{
					for (k = 2; k < f_1 / f_ind; ++k)
					{
						h_ind = (int) (k * (tmp_float_1 / dF_Hz + 0.5f));
						i = h_ind - 2;
						for (; i <= h_ind + 2; ++i)
						{
							S_2_mW -= FFT.S_mW[i];
							--nn;
						}
					}
				}

				if (tmp_float_2 < 1e-16f) tmp_float_2 = 1e-16f;
				S_1_mW = (float) (10.0 * (System.Math.Log10(tmp_float_2)));
				// Noise is rescaled to the whole band width; for example, 150 of 199 band bins
				// gives a factor of 1.33.
				if (nn > 0) S_2_mW *= (float) (f_1 - f_0) / (float) nn;
				if (S_2_mW < 1e-16f) S_2_mW = 1e-16f;
				S_2_mW = (float) (10.0 * (System.Math.Log10(S_2_mW)));

				// SNR is clamped to −20 … 80 dB.
				tmp_float_2 = S_1_mW - S_2_mW;
				if (tmp_float_2 < -20.0f) tmp_float_2 = -20.0f;
				if (tmp_float_2 > 80.0f) tmp_float_2 = 80.0f;

				// Entries beyond Chart_sz_max are dropped; time stamps step by T_s from 0.
				if (Chart_sz < Chart_sz_max)
				{
					if (Chart_sz == 0) Chart_Tim_s[Chart_sz] = 0;
					else Chart_Tim_s[Chart_sz] = Chart_Tim_s[Chart_sz - 1] + T_s;
					Chart_Frq_Hz[Chart_sz] = tmp_float_1;
					Chart_Lev_dBm[Chart_sz] = S_1_mW;
					Chart_SNR_dB[Chart_sz] = tmp_float_2;
					Chart_sz++;
				}

			}////=================

			return Chart_sz;
		}

		/// <summary>
		/// Builds SigSum from SigAqs and SigAT3. When both have the same count and identical time
		/// stamps, each entry takes the louder chart's frequency, level and SNR; otherwise SigAqs
		/// is copied.
		/// </summary>
		public static int TimeChartSumm()
		{
			int i;
			int ch = 0;

			SigSum_sz = SigAqs_sz;

			SigSum_Tim_s = new float[SigSum_sz];
			SigSum_Frq_Hz = new float[SigSum_sz];
			SigSum_Lev_dBm = new float[SigSum_sz];
			SigSum_SNR_dB = new float[SigSum_sz];

			if (SigAqs_sz == SigAT3_sz)
			{

				for (i = (0); i < SigSum_sz; ++i)
				{
					if (SigAqs_Tim_s[i] == SigAT3_Tim_s[i])
					{
						ch = (1);
						SigSum_Tim_s[i] = SigAqs_Tim_s[i];
						if (SigAqs_Lev_dBm[i] > SigAT3_Lev_dBm[i])
						{
							SigSum_Frq_Hz[i] = SigAqs_Frq_Hz[i];
							SigSum_Lev_dBm[i] = SigAqs_Lev_dBm[i];
							SigSum_SNR_dB[i] = SigAqs_SNR_dB[i];
						}
						else
						{
							SigSum_Frq_Hz[i] = SigAT3_Frq_Hz[i];
							SigSum_Lev_dBm[i] = SigAT3_Lev_dBm[i];
							SigSum_SNR_dB[i] = SigAT3_SNR_dB[i];
						}
					}
					else
					{
						ch = (0);
						break;
					}
				}
			}

			if (ch == (0))
			{
				for (i = (0); i < SigSum_sz; ++i)
				{
					SigSum_Tim_s[i] = SigAqs_Tim_s[i];
					SigSum_Frq_Hz[i] = SigAqs_Frq_Hz[i];
					SigSum_Lev_dBm[i] = SigAqs_Lev_dBm[i];
					SigSum_SNR_dB[i] = SigAqs_SNR_dB[i];
				}
			}

			return (SigSum_sz);
		}

		/// <summary>
		/// Drops entries before Chart_s and shifts the remaining times down by Chart_s into new
		/// arrays of Chart_sz_max, returning the new count. If no entry reaches Chart_s, the arrays
		/// are left alone and Chart_sz is returned. For example, times 0, 0.064 and 0.128 with
		/// Chart_s 0.1 leave one entry at 0.028.
		/// </summary>
		public static int TimeChartLeft(ref float[] Chart_Tim_s, ref float[] Chart_Frq_Hz,
			ref float[] Chart_Lev_dBm, ref float[] Chart_SNR_dB,
			int Chart_sz, int Chart_sz_max, float Chart_s)
		{
			int i, i0, i1;
			float[] t1 = new float[Chart_sz];
			float[] t2 = new float[Chart_sz];
			float[] t3 = new float[Chart_sz];
			float[] t4 = new float[Chart_sz];

			for (i1 = (0); i1 < Chart_sz; ++i1)
			{
				if (Chart_Tim_s[i1] >= Chart_s)
				{
					for (i = (0); i < Chart_sz; ++i)
					{
						t1[i] = Chart_Tim_s[i];
						t2[i] = Chart_Frq_Hz[i];
						t3[i] = Chart_Lev_dBm[i];
						t4[i] = Chart_SNR_dB[i];
					}
					Chart_Tim_s = new float[Chart_sz_max];
					Chart_Frq_Hz = new float[Chart_sz_max];
					Chart_Lev_dBm = new float[Chart_sz_max];
					Chart_SNR_dB = new float[Chart_sz_max];

					i0 = i1;
					i1 = (0);
					while (i0 < Chart_sz)
					{
						if (i1 >= Chart_sz_max) break;
						Chart_Tim_s[i1] = t1[i0] - Chart_s;
						Chart_Frq_Hz[i1] = t2[i0];
						Chart_Lev_dBm[i1] = t3[i0];
						Chart_SNR_dB[i1] = t4[i0];
						++i0;
						++i1;
					}

					return (i1);
				}
			}

			return (Chart_sz);
		}

		/// <summary>
		/// Copies the first Chart_sz entries into new SigSum arrays of exactly that size.
		/// </summary>
		public static int TimeChartCopy(ref float[] Chart_Tim_s, ref float[] Chart_Frq_Hz,
			ref float[] Chart_Lev_dBm, ref float[] Chart_SNR_dB,
			int Chart_sz)
		{
			int i;

			SigSum_sz = Chart_sz;
			SigSum_Tim_s = new float[SigSum_sz];
			SigSum_Frq_Hz = new float[SigSum_sz];
			SigSum_Lev_dBm = new float[SigSum_sz];
			SigSum_SNR_dB = new float[SigSum_sz];
			for (i = (0); i < SigSum_sz; ++i)
			{
				SigSum_Tim_s[i] = Chart_Tim_s[i];
				SigSum_Frq_Hz[i] = Chart_Frq_Hz[i];
				SigSum_Lev_dBm[i] = Chart_Lev_dBm[i];
				SigSum_SNR_dB[i] = Chart_SNR_dB[i];
			}

			return (SigSum_sz);
		}

		/// <summary>
		/// Floors level at −70 dBm and SNR at 0 and blanks frames whose SNR is below Chart_dB
		/// (level −70, frequency −99999999, SNR 0). It then compacts the arrays in place and
		/// returns the compacted count.
		/// </summary>
		public static int TimeChartProc(ref float[] Chart_Tim_s, ref float[] Chart_Frq_Hz, ref float[] Chart_Lev_dBm, ref float[] Chart_SNR_dB, int Chart_sz, float Chart_dB)
		{
			int i0, i1;
			for (i0 = 0; i0 < Chart_sz; ++i0)
			{
				if (Chart_Lev_dBm[i0] < -70f) Chart_Lev_dBm[i0] = -70f;
				if (Chart_SNR_dB[i0] < 0f) Chart_SNR_dB[i0] = 0f;

				if (Chart_SNR_dB[i0] < Chart_dB)
				{
					Chart_Lev_dBm[i0] = -70f;
					Chart_Frq_Hz[i0] = -99999999f;
					Chart_SNR_dB[i0] = 0f;
				}
			}

			if ((Chart_sz <= 2)) return (Chart_sz);

			// Compares point i0 with slots i1−2 and i1−1. If either differs by more than 1 Hz, 0.2
			// dB in level or 1 dB in SNR, i1 grows; point i0 is then written to slot i1−1.
			i0 = 1;
			i1 = 2;
			while (i0 < Chart_sz)
			{
				if (System.Math.Abs(Chart_Frq_Hz[i1 - 2] - Chart_Frq_Hz[i0]) > 1 ||
				    System.Math.Abs(Chart_Frq_Hz[i1 - 1] - Chart_Frq_Hz[i0]) > 1 ||
				    System.Math.Abs(Chart_Lev_dBm[i1 - 2] - Chart_Lev_dBm[i0]) > 0.2f ||
				    System.Math.Abs(Chart_Lev_dBm[i1 - 1] - Chart_Lev_dBm[i0]) > 0.2f ||
				    System.Math.Abs(Chart_SNR_dB[i1 - 2] - Chart_SNR_dB[i0]) > 1 ||
				    System.Math.Abs(Chart_SNR_dB[i1 - 1] - Chart_SNR_dB[i0]) > 1)
				{
					i1++;
				}

				Chart_Tim_s[i1 - 1] = Chart_Tim_s[i0];
				Chart_Frq_Hz[i1 - 1] = Chart_Frq_Hz[i0];
				Chart_Lev_dBm[i1 - 1] = Chart_Lev_dBm[i0];
				Chart_SNR_dB[i1 - 1] = Chart_SNR_dB[i0];

				++i0;
			}

			return (i1);
		}

		/// <summary>
		/// Searches a chart backward from its newest entry, either for a steady tone (Detct_cnt 0)
		/// or for Detct_cnt complete pulses. On success it fills the Signal_* outputs. Returns 1 on
		/// a match, 0 otherwise, and -1 when Chart_sz equals the arrays' length.
		/// </summary>
		public static int PulseDetct(float[] Chart_Tim_s, float[] Chart_Frq_Hz,
			float[] Chart_Lev_dBm, float[] Chart_SNR_dB, int Chart_sz,
			float Detct_s, float Detct_dB, float Detct_Hz, int Detct_cnt)
		{
			int i, i0, i1, k, fon_ind_0, pls_ind, m, m0, m1, m2, m3, m4, pls, detect_sz;
			int lev_cnt, frq_cnt, snr_cnt;
			float tmp_f, fonSNR_max_dB, fonLev_dBm, plsSNR_dBm, plsLev_dBm, pulTimMin_s, plsSNR_max_dBm;
			float frq_sum_Hz, snr_sum_dB, frq_min_Hz, frq_max_Hz;
			float v1, v2, v3, v4, v5, v6, v7, v8, s1, s2, s3, s4;

			ArrayList ChartDataTimStart = new ArrayList();
			ArrayList ChartDataTimStop = new ArrayList();

			if (Chart_sz == Chart_Tim_s.Length) return (-1);

			i1 = Chart_sz;
			fonSNR_max_dB = -1000f;
			// Window start i0: walks back until an entry lies more than Detct_s + 0.5 s before the
			// newest one, noting the highest SNR seen.
			for (i0 = i1 - 1; i0 >= 0; --i0)
			{
				if (fonSNR_max_dB < Chart_SNR_dB[i0]) fonSNR_max_dB = Chart_SNR_dB[i0];

				// определили старт измерительного окна у окончания сигнала
				if (Chart_Tim_s[i1 - 1] - Chart_Tim_s[i0] > Detct_s + 0.5f) break;
			}

			if (i0 < 0) i0 = 0;

			// пороговый анализатор
			float pls_SNRmin_dB, pls_LVLmin_dB;
			// Detct_cnt 1 uses wider margins (35/38 dB in level, 30 dB in SNR) than the other
			// counts (14/16 dB and 10 dB).
			if (Detct_cnt == 1)
			{
				pls_LVLmin_dB = 35f;
				pls_SNRmin_dB = 38f;
				pulTimMin_s = 30;
			}
			else
			{
				pls_LVLmin_dB = 14f;
				pls_SNRmin_dB = 16f;
				pulTimMin_s = 10;
			}

			// SNR threshold = the window's SNR peak minus the margin, but not below Detct_dB; for
			// example, a 40 dB peak with count 2 gives 30 dB.
			tmp_f = fonSNR_max_dB - pulTimMin_s;
			if (tmp_f < Detct_dB) tmp_f = Detct_dB;
			plsSNR_max_dBm = -1000f; // хронометраж
			for (i = i0; i < i1; ++i)
			{
				if (Chart_SNR_dB[i] > tmp_f && plsSNR_max_dBm < Chart_Lev_dBm[i])
					plsSNR_max_dBm = Chart_Lev_dBm[i];
			}

			// Level thresholds set below the loudest high-SNR frame and floored. For example, a
			// loudest frame at −20 dBm gives −34 dBm to enter a pulse and −36 dBm to leave it.
			plsLev_dBm = plsSNR_max_dBm - pls_LVLmin_dB;
			plsSNR_dBm = plsSNR_max_dBm - pls_SNRmin_dB;
			if (plsLev_dBm < -60f) plsLev_dBm = -60f;
			if (plsSNR_dBm < -63f) plsSNR_dBm = -63f;

			frq_sum_Hz = 0;
			fonLev_dBm = 0f;
			snr_sum_dB = 0f;
			frq_cnt = 0;
			lev_cnt = 0;
			snr_cnt = 0;
			detect_sz = 0;
			frq_min_Hz = 1E+09f;
			frq_max_Hz = -1E+09f;

			// pls is 1 inside a pulse and 0 in a gap. Any count above 0 starts at 2, which skips
			// the pulse still running at the chart's end until a quiet frame appears.
			pls = 0;
			if (Chart_Lev_dBm[i1 - 1] >= plsSNR_dBm) pls = 1;
			if (Detct_cnt > 0) pls = 2;
			// Count 1 gives up while the newest frame is still loud.
			if ((Detct_cnt == 1) && Chart_Lev_dBm[i1 - 1] >= plsSNR_dBm) return (0);
			// Backward over the window: v1…v8 are the levels at i and up to seven frames before it
			// (clamped at 0), and s1…s4 are the matching SNRs.
			for (i = i1 - 2; i >= i0; --i)
			{
				detect_sz++;
				pls_ind = i;
				fon_ind_0 = i - 1;
				if (fon_ind_0 < 0) fon_ind_0 = 0;
				m = i - 2;
				if (m < 0) m = 0;
				m0 = i - 3;
				if (m0 < 0) m0 = 0;
				m1 = i - 4;
				if (m1 < 0) m1 = 0;
				m2 = i - 5;
				if (m2 < 0) m2 = 0;
				m3 = i - 6;
				if (m3 < 0) m3 = 0;
				m4 = i - 7;
				if (m4 < 0) m4 = 0;

				// Counts 0 and 2 look back two frames, counts above 2 only one, and count 1 all
				// seven.
				if ((Detct_cnt == 2) || (Detct_cnt == 0))
				{
					m4 = m;
					m3 = m;
					m2 = m;
					m1 = m;
					m0 = m;
				}

				if (Detct_cnt > 2)
				{
					m4 = fon_ind_0;
					m3 = fon_ind_0;
					m2 = fon_ind_0;
					m1 = fon_ind_0;
					m0 = fon_ind_0;
					m = fon_ind_0;
				}

				v1 = Chart_Lev_dBm[pls_ind];
				v2 = Chart_Lev_dBm[fon_ind_0];
				v3 = Chart_Lev_dBm[m];
				v4 = Chart_Lev_dBm[m0];
				v5 = Chart_Lev_dBm[m1];
				v6 = Chart_Lev_dBm[m2];
				v7 = Chart_Lev_dBm[m3];
				v8 = Chart_Lev_dBm[m4];
				s1 = Chart_SNR_dB[pls_ind];
				s2 = Chart_SNR_dB[fon_ind_0];
				s3 = Chart_SNR_dB[m];
				s4 = Chart_SNR_dB[m0];

				if (pls == 2)
				{
					if (v1 <= plsSNR_dBm || s1 <= tmp_f)
					{
						pls = 0;
					}
				}
				// Inside a pulse, level and frequency accumulate from frames above the SNR
				// threshold, and SNR from every frame.
				if (pls == 1)
				{
					if (Chart_SNR_dB[i] >= tmp_f)
					{
						fonLev_dBm += Chart_Lev_dBm[i];
						lev_cnt++;

						if (Chart_Frq_Hz[i] > 0)
						{
							if (frq_min_Hz > Chart_Frq_Hz[i])
							{
								frq_min_Hz = Chart_Frq_Hz[i];
							}

							if (frq_max_Hz < Chart_Frq_Hz[i])
							{
								frq_max_Hz = Chart_Frq_Hz[i];
							}
							frq_sum_Hz += Chart_Frq_Hz[i];
							frq_cnt++;
						}
					}

					snr_sum_dB += Chart_SNR_dB[i];
					snr_cnt++;

					// All eight frames below the exit level: walking backward, this is the pulse's
					// beginning, stored in Start. Counts above 1 also record the chart's first
					// entry as a beginning when a pulse reaches it.
					if (v1 < plsSNR_dBm && v2 < plsSNR_dBm && v3 < plsSNR_dBm && v4 < plsSNR_dBm
					    && v5 < plsSNR_dBm && v6 < plsSNR_dBm && v7 < plsSNR_dBm && v8 < plsSNR_dBm
					    )
					{
						pls = 0;

						ChartDataTimStart.Add((object)Chart_Tim_s[i]);
					}
					else if ((Detct_cnt > 1) && (i == 0))
					{
						ChartDataTimStart.Add((object)Chart_Tim_s[i]);
					}
				}

				// From a gap, four loud frames with three SNRs above the threshold enter a pulse.
				// Walking backward, this is the pulse's end, stored in Stop.
				if (pls == 0 && v1 > plsLev_dBm && v2 > plsLev_dBm
				    && v3 > plsLev_dBm && v4 > plsLev_dBm
				    && s2 > tmp_f && s3 > tmp_f && s4 > tmp_f
				    )
				{
					pls = 1;
					ChartDataTimStop.Add((object)Chart_Tim_s[i]);
				}

				// Steady-tone mode needs at least Detct_s of chart, a counted level in at least
				// half the scanned frames, and a frequency spread within Detct_Hz. It then reports
				// the averages. It returns 1 if exactly one beginning and no end were found and
				// that beginning lies more than Detct_s back, or if every scanned frame was
				// counted.
				if (Detct_cnt == 0)
				{
					if (Chart_Tim_s[i1 - 1] - Chart_Tim_s[i] < Detct_s) continue;

					if (lev_cnt == 0) continue;
					if (lev_cnt < 0.5f * detect_sz) continue;
					if (frq_max_Hz - frq_min_Hz > Detct_Hz) continue;

					Signal_Lev_dBm = fonLev_dBm / lev_cnt;
					if (frq_cnt > 0) Signal_Frq_Hz = frq_sum_Hz / frq_cnt;
					else Signal_Frq_Hz = 0;
					if (snr_cnt > 0) Signal_SNR_dB = snr_sum_dB / snr_cnt;
					else Signal_SNR_dB = 0;
					Signal_Dur_s = 0;
					Signal_Prd_s = 0;
					Signal_Fal_s = 0;
					if (ChartDataTimStart.Count == 1 && ChartDataTimStop.Count == 0 && Chart_Tim_s[i1 - 1] - (float) ChartDataTimStart[0] > Detct_s)
					{
						Signal_Del_s = (float) ChartDataTimStart[0];
						return (1);
					}
					else if (i == (i0 + 1) && lev_cnt == detect_sz)
					{
						Signal_Del_s = 0;
						return (1);
					}
					continue;
				}

				// Cadence mode: needs exactly Detct_cnt ends and an oldest recorded beginning that
				// is not later than the oldest recorded end.
				if (ChartDataTimStop.Count == Detct_cnt && ChartDataTimStart.Count > 0
				    && !((float) ChartDataTimStart[ChartDataTimStart.Count - 1] > (float) ChartDataTimStop[ChartDataTimStop.Count - 1])
				    && lev_cnt > 0 && snr_cnt > 0)
				{
					if (frq_cnt > 0) Signal_Frq_Hz = frq_sum_Hz / frq_cnt;
					else Signal_Frq_Hz = 0;

					Signal_Lev_dBm = fonLev_dBm / lev_cnt;
					Signal_SNR_dB = snr_sum_dB / snr_cnt;
					Signal_Del_s = (float) ChartDataTimStart[ChartDataTimStart.Count - 1];
					// Duration of the newest complete pulse; Del is the oldest beginning found.
					Signal_Dur_s = (float) ChartDataTimStop[0] - (float) ChartDataTimStart[0];

					bool prd_ok = true;
					if (ChartDataTimStop.Count > 1)
					{
						// Period = the time between the newest and oldest ends divided by the
						// number of gaps; for example, ends at 5.0 s and 4.0 s give 1.0 s.
						Signal_Prd_s = ((float) ChartDataTimStop[0] - ((float) ChartDataTimStop[ChartDataTimStop.Count - 1])) / (ChartDataTimStop.Count - 1);
						if (ChartDataTimStop.Count > 2)
						{
							for (k = (1); k < ChartDataTimStop.Count; ++k)
							{
								float tmp_float = ((float) ChartDataTimStop[k - 1]) - ((float) ChartDataTimStop[k]);
								float Prd_s = tmp_float / Signal_Prd_s;

								// With three or more ends, each gap must lie within 0.75–1.35 of
								// the mean, otherwise the scan continues.
								if (Prd_s > 1.35f || Prd_s < 0.75f)
								{
									prd_ok = false;
									break;
								}
							}
						}
					}
					else
					{
						Signal_Prd_s = 0;
					}

					if (!prd_ok) continue;

					Signal_Fal_s = (float) ChartDataTimStop[0];

					return (1);
				}
			}
			return (0);
		}

		/// <summary>
		/// Stores the frame size, current chart length and capacity used by CheckPulseDetct; a
		/// length of 0 makes the next TimeChartADC call allocate.
		/// </summary>
		public static void InitPulseDetct(int _SigAqs_frm_sz, int _SigAqs_sz, int _SigAqs_sz_max)
		{
			SigAqs_frm_sz = _SigAqs_frm_sz;
			SigAqs_sz = _SigAqs_sz;
			SigAqs_sz_max = _SigAqs_sz_max;
		}

		/// <summary>
		/// Appends the current M_ADC to the SigAqs chart (tone search 300–650 Hz within 300–3400
		/// Hz) and runs PulseDetct on it for two pulses within about the last 3.5 s. A match louder
		/// than −40 dBm, with a period of 0.3–1.2 s and an SNR over 15 dB, is reported through
		/// SetResult. The chart and the DTMF receiver are then reset, and the method returns true.
		/// </summary>
		public static bool CheckPulseDetct()
		{
			float 									Band0_Hz = 300f;
			float Band1_Hz = 3400f;
			float Sign0_Hz = 300f;
			float Sign1_Hz = 650f;

			float Detct_s2 = 3f; // хвост звукового сопровождения КС-выездного // 12 секунд || или когда время задержки что бы дожить приёма "берут в скобу"
			float Detct_dB2 = SigRcgnBusy_SNR_dB;
			float Detct_Hz2 = SigRcgnBusy__dF_Hz;
			int Detct_cnt2 = 2;


			//------------------- Детектирование последовательностей сигналов --------------------
			SigAqs_sz = TimeChartADC(
				CommonData.Setting.Analyzer_param.M_ADC, CommonData.Setting.Analyzer_param.M_ADC_sz, CommonData.Setting.Analyzer_param.Fs_Hz, SigAqs_frm_sz,
				Band0_Hz, Band1_Hz, Sign0_Hz, Sign1_Hz,
				ref SigAqs_Tim_s, ref SigAqs_Frq_Hz, ref SigAqs_Lev_dBm, ref SigAqs_SNR_dB,
				SigAqs_sz, SigAqs_sz_max);

			// SigSum is a copied and thinned chart, while PulseDetct below reads the unthinned
			// SigAqs.
			SigSum_sz = TimeChartCopy(ref SigAqs_Tim_s,
				ref SigAqs_Frq_Hz, ref SigAqs_Lev_dBm, ref SigAqs_SNR_dB,
				SigAqs_sz);

			SigSum_sz = TimeChartProc(ref SigSum_Tim_s,
				ref SigSum_Frq_Hz, ref SigSum_Lev_dBm, ref SigSum_SNR_dB,
				SigSum_sz, SigSum_SNRthresh_dB);

			int iRes = Calc.PulseDetct(SigAqs_Tim_s,
				SigAqs_Frq_Hz, SigAqs_Lev_dBm, SigAqs_SNR_dB, SigAqs_sz,
				Detct_s2, Detct_dB2, Detct_Hz2, Detct_cnt2);

			if (iRes == 1 && Signal_Lev_dBm > -40f
			    && Signal_Prd_s < 1.2f && Signal_Prd_s > .3f
			    && Signal_SNR_dB > 15f)
			{
				Calc.SetResult("State_Signal", "", "Обнаружен \"Отбой\"", null);
				//----обнулим счётчик пакетов, что бы далее старт делать заново перед первой посылкой
				SigAqs_sz = 0;
				// The chart restarts from empty, and DTMF_sz = −1 makes DTMF_01_rcgn re-initialise
				// on its next call.
				DTMF_sz = -1;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Table coefficient by sample count n, clamped to 0…50: cq 1 reads the Q095 table, 2 reads
		/// Q065, 3 gives the negated Q065 value, and any other cq gives 0. For example, n 10 gives
		/// 2.07, 0.61 and −0.61, while n 0 or 1 gives 0.
		/// </summary>
		public static float kcn(int cq, int n)
		{
			float[] 							   InvStu_Q095 = {
				0f, 0f, 6.5f, 4.3f, 3.2f, 2.74f, 2.49f, 2.33f, 2.22f, 2.13f, 2.07f, 2.01f, 1.97f, 1.93f, 1.9f, 1.87f, 1.84f, 1.82f, 1.8f, 1.78f, 1.77f, 1.75f, 1.74f, 1.72f, 1.71f, 1.7f,
				1.69f, 1.68f, 1.67f, 1.67f, 1.66f, 1.66f, 1.65f, 1.64f, 1.64f, 1.63f, 1.63f, 1.62f, 1.62f, 1.61f, 1.6f, 1.6f, 1.59f, 1.59f, 1.58f, 1.58f, 1.57f, 1.57f, 1.57f, 1.56f, 1.56f
			};
			float[] InvStu_Q065 = {0f, 0f, 3.5f, 1.85f, 1.25f, 1f, 0.75f, 0.67f, 0.64f, 0.62f, 0.61f, 0.6f, 0.6f, 0.59f, 0.58f, 0.58f, 0.57f, 0.56f, 0.56f, 0.55f, 0.55f, 0.54f,
				0.54f, 0.53f, 0.53f, 0.52f, 0.52f, 0.51f, 0.51f, 0.51f, 0.5f, 0.5f, 0.49f, 0.49f, 0.48f, 0.48f, 0.48f, 0.48f, 0.48f, 0.47f, 0.47f, 0.47f, 0.47f, 0.46f, 0.46f, 0.46f, 0.46f, 0.46f, 0.45f, 0.45f, 0.45f};
			float retval = 0;

			if(n < 0) n = 0;
			if (n > InvStu_Q065.Length-1) n = InvStu_Q065.Length-1;

			if (cq == 1)
			{
				if (n > InvStu_Q095.Length-1) n = InvStu_Q095.Length-1;
				retval = InvStu_Q095[n];
			}

			if (cq == 2)
			{
				if (n > InvStu_Q065.Length-1) n = InvStu_Q065.Length-1;
				retval = InvStu_Q065[n];
			}

			if (cq == 3)
			{
				if (n > InvStu_Q065.Length-1) n = InvStu_Q065.Length-1;
				retval = -InvStu_Q065[n];
			}

			return retval;
		}

		/// <summary>
		/// Updates the running mean and standard deviation for each point, then grades the points
		/// against an upper curve (max_x/max_y) and a lower curve (min_x/min_y). It writes bands of
		/// mean ± kcn(1,n)·sd. Returns −99999999 when no valid point falls inside any curve's
		/// x-range; otherwise it returns a grade from 1 to 4, shared by both curves, that only
		/// rises.
		/// </summary>
		public static int ClassQ(
			// входные значения X-ось и значение
			float[] x, float[] y,
			// выходные значения
			float[] avr_y, double[] sqv_y, float[] tmx_y, float[] tmn_y,
			int siz_y, // размер
			int[] n, // количество совпадения серий
			float[] max_x, float[] max_y, int max_sz,
			float[] min_x, float[] min_y, int min_sz)
		{
			int i;
			float dy, f;
			double TmpD, varD;


			for (i = 0; i < siz_y; ++i)
			{
				// Values equal to −1e8 are skipped by the statistics and mark the point as having
				// no statistics.
				if (y[i] != -1e+08)
				{
					n[i]++; // счетчик
					// First value: the mean is the value itself, and sd stays unset (−1e8) until a
					// second value arrives.
					if (n[i] <= 1)
					{
						avr_y[i] = y[i];
						sqv_y[i] = -1e+08;
					}
					if (n[i] >= 2)
					{
						dy = avr_y[i];
						f = ((n[i] - 1) * dy + y[i]) / (float) (n[i]);
						avr_y[i] = f;
						if (n[i] > 2)
						{
							TmpD = sqv_y[i];
						}
						else
						{
							TmpD = 0;
						}
						if (TmpD < 0)
						{
							TmpD = 0;
						}
						// Sample variance updated from the previous sd and means. For example,
						// values 2 then 4 give mean 3 and variance (0 + 4 + 16 − 18)/1 = 2, so sd
						// is 1.414.
						varD = ((n[i] - 2) * TmpD * TmpD + (n[i] - 1) * dy * dy + y[i] * y[i] - n[i] * f * f) / (n[i] - 1);
						if (varD < 0)
						{
							varD = 0;
						}
						TmpD = System.Math.Sqrt(varD);
						sqv_y[i] = TmpD;
					}
				}
				else
				{
					avr_y[i] = -1e+08f;
					sqv_y[i] = -1e+08;
				}
			}

			int retval = -99999999;

			if (max_sz > 0)
			{

				for (i = (0); i < siz_y; ++i)
				{
					if (!((avr_y[i]) == -1e+08f))
					{
						if (!(sqv_y[i] == -1e+08))
						{
							if (x[i] >= max_x[0])
							{
								if (x[i] <= max_x[max_sz - 1])
								{

									dy = noline01(x[i], max_sz, max_x, max_y);


									if (retval == -99999999)
									{
										retval = (1);
									}


									if (((sqv_y[i]) == -1e+08))
									{
										retval = -99999999;
									}


									// The grade rises 1→2→3→4 while mean + sd·kcn(c, n) exceeds
									// the upper limit for c = 1, 2, 3. Example with n 10, mean
									// −10, sd 1 and limit −8: −7.93 > −8 raises it to 2, and −9.39
									// does not, so it stays 2.
									if (retval == 1 && avr_y[i] + sqv_y[i] * kcn(1, n[i]) > dy)
									{
										retval = 2;
									}


									if (retval == 2 && avr_y[i] + sqv_y[i] * kcn(2, n[i]) > dy)
									{
										retval = 3;
									}


									if (retval == 3 && avr_y[i] + sqv_y[i] * kcn(3, n[i]) > dy)
									{
										retval = 4;
									}
								}
							}
						}
					}
				}
			}

			// проверка сигнала на вхождение в минимальную границу по среднему

			if (min_sz > 0)
			{

				for (i = (0); i < siz_y; ++i)
				{

					if (!((avr_y[i]) == -1e+08f))
					{
						if (!(sqv_y[i] == -1e+08))
						{
							// Lower curve: the same grading with mean − sd·kcn below the limit,
							// continuing from the grade already reached.
							if (x[i] >= min_x[0])
							{
								if (x[i] <= min_x[min_sz - 1])
								{

									// вычисление значения по min для входного значения по x меду минимальными и максимальными координатами
									dy = noline01(x[i], min_sz, min_x, min_y);


									if (retval == -99999999)
									{
										retval = (1);
									}


									if (((sqv_y[i]) == -1e+08))
									{
										retval = -99999999;
									}

									// длина входного массива и кол-во совпадений для всех кол-в совпадений если входное значение входит в границы по x и сумма среднего и дисперсии y <= по оси y 
									if (retval == 1 && avr_y[i] - sqv_y[i] * kcn(1, n[i]) < dy)
									{
										retval = 2;
									}


									if (retval == 2 && avr_y[i] - sqv_y[i] * kcn(2, n[i]) < dy)
									{
										retval = 3;
									}


									if (retval == 3 && avr_y[i] - sqv_y[i] * kcn(3, n[i]) < dy)
									{
										retval = 4;
									}
								}
							}
						}
					}
				}
			}

			// суммарное
			for (i = (0); i < siz_y; ++i)
			{
				if (tmx_y != null)
				{
					tmx_y[i] = -1e+08f;
				}
				if (tmn_y != null)
				{
					tmn_y[i] = -1e+08f;
				}

				// Bands are filled only for points with statistics and a graded result; the others
				// stay −1e8.
				if (!((avr_y[i]) == -1e+08f)
				    && !(sqv_y[i] == -1e+08) && retval >= 1)
				{

					int k = (1);

					if (tmx_y != null && max_sz > 0)
					{
						tmx_y[i] = (float) (avr_y[i] + sqv_y[i] * kcn(k, n[i]));
					}

					if (tmn_y != null && min_sz > 0)
					{
						tmn_y[i] = (float) (avr_y[i] - sqv_y[i] * kcn(k, n[i]));
					}
				}
			}
			return retval;
		}


		/// <summary>
		/// Running mean with a count n supplied by the caller. n ≤ 1 or a −1e8 sample resets the
		/// point to the sample; otherwise mean = ((n−1)·mean + y)/n.
		/// </summary>
		public static void Avr(float[] y, float[] avr_y, int siz_y, int n)
		{
			int i;
			float dy;

			for (i = 0; i < siz_y; ++i)
			{
				if (n <= 1)
				{
					avr_y[i] = y[i];
				}
				else if ((y[i]) == -1e+08f)
				{
					avr_y[i] = y[i];
				}
				else
				{
					dy = avr_y[i];
					avr_y[i] = ((n - 1) * dy + y[i]) / n;
				}
			}
		}

		/// <summary>
		/// Fits one cosine with phase step Dph per sample over one period starting at Ph0 and
		/// returns its amplitude and phase. It then writes sign minus the fitted cosine into nois
		/// for size samples.
		/// </summary>
		public static void FT1(
			float[] sign, float[] nois, // массивы выборок сигнала и шума
			int size, // размер массивов
			float Ph0, float Dph, // фаза начальная, дельта фазы
			ref float ampl, ref float phas) // получить амплитуду, получить фазу
		{
			float dt, tmp, cosin, sinus;
			int m;

			// Samples per period: m whole samples, plus the fractional part tmp that weights
			// sample m, so sign needs at least m + 1 entries.
			dt =(float)( 2 * PI / Dph);

			// число целых отсчётов на периоде
			m = (int) (dt);

			// вычисление вклада целого периода - это позволяет иметь не равный целому чилу периодов размер массива в качестве окна
			tmp = dt - m;

			// Half a period normalises the correlation: for A·cos over 8 samples the sum is 4A,
			// and dividing by 4 gives A.
			dt = dt / 2f;
			float tmp_re, tmp_im;
			
			tmp_re = 0;
			tmp_im = 0;

			double ph = Ph0;

			for (int i = 0; i < m; ++i)
			{
				// интегрирование дискретных отсчётов по Фурье Re, Im
				cosin = sign[i] * (float) System.Math.Cos(ph);
				tmp_re += cosin;

				sinus = sign[i] * (float) System.Math.Sin(ph);
				tmp_im =tmp_im- sinus;

				ph = ph + Dph;
			}

			// вклад от дробного остатка в интегрирование
			cosin = sign[m] * (float) (System.Math.Cos(ph)) * tmp;
			tmp_re += cosin;

			sinus = sign[m] * (float) (System.Math.Sin(ph)) * tmp;
			tmp_im-=sinus;

			// сохранение нормированной амплитуды и фазы для восстановления исследуемого сигнала
			ampl = (float) ((System.Math.Sqrt(tmp_re * tmp_re + tmp_im * tmp_im)) / dt);
			// Phase φ such that sign ≈ ampl·cos(Ph0 + i·Dph + φ).
			phas= (float) ((System.Math.Atan2(tmp_im, tmp_re)));

			// восстановление исследуемого сигнала
			ph = Ph0 + phas;
			for (int i = 0; i < size; ++i)
			{
				nois[i] = sign[i] - ampl * (float) System.Math.Cos(ph);

				ph += Dph;
			}
		}

		#endregion
		#region METzero
		//
		// Вызов метрологического расчёта результата и размещение результата в возвращаемом объекте
		//

		public static unsafe void SetArr(float[] Tim_s, float[] Val, int sz, string idx_str)
		{
			// Copies sz time and value points into the result named idx_str, after resizing its
			// MeasParam to sz and creating a new result object. sz 0 leaves the result untouched.
			if (sz == 0) return;

			//---запись результатов в указатель---

			CommonData.Result result = (CommonData.Result)CommonData.MetPar.Val[idx_str];
			CommonData.MeasParam mp = (MeasParam) Setting.MeasParamValuesRunning[result.id_param];
			mp.Size_Param = sz;
			result.Res = CommonData.MetPar.NewResult(mp, false);
			fixed (float* temp_ptr_float = &Tim_s[0])
			{
				IntPtr ptr = new IntPtr(temp_ptr_float);
				System.Runtime.InteropServices.Marshal.Copy(ptr, (float[])result.Res.X, 0, sz);
			}
			fixed (float* temp_ptr_float = &Val[0])
			{
				IntPtr ptr = new IntPtr(temp_ptr_float);
				System.Runtime.InteropServices.Marshal.Copy(ptr, (float[])result.Res.Val, 0, sz);
			}
			CommonData.MetPar.Val[idx_str] = result;
		}

		
		//
		// Вызов начальной инициализации процедуры
		//
		public static void InitCycle()
		{
			// Starts a quality session: resets the counters and builds arrParam with one
			// Qual_Param per running parameter whose type_Stat is 2 and whose State is not 1.
			_ClQual_Param.bEndSeans = false;
			_ClQual_Param.bUpdateValues = true;
			// The call counter starts from Setting.curr_cnt, not from zero.
			_ClQual_Param.Count_Calls_cnt = Setting.curr_cnt;
			_ClQual_Param.Count_AccessCalls_cnt = 0;
			_ClQual_Param.Count_Busy_Answer_cnt = 0;
			_ClQual_Param.Count_Busy_SKPV_cnt = 0;
			_ClQual_Param.Count_LossCalls_cnt = 0;
			_ClQual_Param.Count_No_Answer_cnt = 0;
			_ClQual_Param.Count_No_Busy_cnt = 0;
			_ClQual_Param.Count_OverBusy_SKPV_cnt = 0;
			_ClQual_Param.Count_No_SKPV_No_AO_cnt = 0;
			_ClQual_Param.Count_No_SKPV_is_AO_cnt = 0;
			_ClQual_Param.Count_is_SKPV_No_AO_cnt = 0;
			_ClQual_Param.Count_No_SKPV_No_TDA5G_cnt = 0;
			_ClQual_Param.Count_No_SKPV_is_TDA5G_cnt = 0;
			_ClQual_Param.Count_is_SKPV_No_TDA5G_cnt = 0;
			_ClQual_Param.Count_No_SKPV_No_TDA9_cnt = 0;
			_ClQual_Param.Count_No_SKPV_is_TDA9_cnt = 0;
			_ClQual_Param.Count_is_SKPV_No_TDA9_cnt = 0;
			_ClQual_Param.arrParam = new Hashtable();            
			_ClQual_Param.cnt_Seans_ClassOne = 0;
			_ClQual_Param.cnt_LossSeries = 0;            

			foreach(DictionaryEntry dic in Setting.MeasParamValuesRunning)
			{
				if(((MeasParam)(dic.Value)).type_Stat == 2 && ((MeasParam)(dic.Value)).State != 1)
				{
					int sz = ((MeasParam)(dic.Value)).Size_Param;
					Qual_Param par = new Qual_Param();
					par.Signature = ((MeasParam)(dic.Value)).Signature;
					par.Val = new float[sz];
					par.SKO = new double[sz];
					par.cnt = new int[sz];
					for(int i = 0; i < sz; ++i)
					{
						par.Val[i] = -1e+08f;
						par.SKO[i] = -1e+08;
						par.cnt[i] = 0;
					}
					// Keyed by Signature; Hashtable.Add throws on a repeated Signature.
					_ClQual_Param.arrParam.Add(((MeasParam)(dic.Value)).Signature, (object)par);
				}
			}
		}

		/// <summary>
		/// Stores a measured value in the result for sMetPar, or through arrParam[sClassPar] when
		/// sMetPar has no entry, adding norm verdicts and running class averages as type_param
		/// dictates. Any exception is caught and discarded, leaving whatever was written before it.
		/// </summary>
		public static unsafe void SetResult(string sMetPar, string sClassPar, object Val, object X = null)
		{
			try
			{
				CommonData.Result resPar;
				// Without an sMetPar entry, the class parameter's Signature must resolve to a
				// result; otherwise nothing happens.
				if(CommonData.MetPar.Val[sMetPar] == null)
				{
					if(_ClQual_Param.arrParam == null) return;
					if(_ClQual_Param.arrParam[sClassPar] == null) return;
					if(CommonData.MetPar.Val[((Qual_Param)_ClQual_Param.arrParam[sClassPar]).Signature]==null)return;
					resPar = (CommonData.Result)CommonData.MetPar.Val[((Qual_Param)_ClQual_Param.arrParam[sClassPar]).Signature];
				}
				else
				{
					resPar = (CommonData.Result)CommonData.MetPar.Val[sMetPar];
				}
				resPar.isNew = true;
				CommonData.ResultParam result = resPar.Res;

				int sz = 1;
				int type_param = 0;
				// The point count and type come from the running parameter table while a scenario
				// runs, otherwise from the full table.
				if(CommonData.MetPar.Val[sMetPar] != null)
				{
					sz = result.sz_Val;
					if(CommonData.Setting.bStartScn) type_param = ((MeasParam)Setting.MeasParamValuesRunning[((CommonData.Result)CommonData.MetPar.Val[sMetPar]).id_param]).type_param;
					else type_param = ((MeasParam)Setting.MeasParamValues[((CommonData.Result)CommonData.MetPar.Val[sMetPar]).id_param]).type_param;
				}
				else
				{
					sz = ((Qual_Param)_ClQual_Param.arrParam[sClassPar]).Val.Length;
					if(CommonData.Setting.bStartScn) type_param = ((MeasParam)Setting.MeasParamValuesRunning[((CommonData.Result)CommonData.MetPar.Val[((Qual_Param)_ClQual_Param.arrParam[sClassPar]).Signature]).id_param]).type_param;
					else type_param = ((MeasParam)Setting.MeasParamValues[((CommonData.Result)CommonData.MetPar.Val[((Qual_Param)_ClQual_Param.arrParam[sClassPar]).Signature]).id_param]).type_param;
				}

				//---запись результатов в указатель---
				if(type_param == 0) //для числовых измерений
				{
					// Scalar: the −1e8 sentinel gets no verdict. A high norm fails values above
					// it; a low norm fails values below it but cannot turn a high-norm failure
					// back to OK. For example, with limits −30 and −10, −5 is FAIL and −20 is OK.
					if(CommonData.MetPar.Val[sMetPar] != null)
					{
						((float[])result.Val)[0] = (float)Val;
						if(result.Nrm != null)
						{
							result.Nrm[0] = CommonData.NORM.NORM_NONE;
							if((float)Val != -1e+08f)
							{
								if(result.Norm_H != null && result.sz_Norm_H > 0)
								{
									if((float)Val <= ((float[])result.Norm_H)[0]) result.Nrm[0] = CommonData.NORM.NORM_OK;
									else result.Nrm[0] = CommonData.NORM.NORM_FAIL;
								}
								if(result.Norm_L != null && result.sz_Norm_L > 0)
								{
									if((float)Val >= ((float[])result.Norm_L)[0])
									{
										if(result.Nrm[0] == CommonData.NORM.NORM_NONE) result.Nrm[0] = CommonData.NORM.NORM_OK;
									}
									else result.Nrm[0] = CommonData.NORM.NORM_FAIL;
								}
							}
							result.Nrm_All = result.Nrm[0];
						}
					}
					if(_ClQual_Param.arrParam != null && _ClQual_Param.arrParam[sClassPar] != null)
					{
						float tmp_f = ((Qual_Param)_ClQual_Param.arrParam[sClassPar]).Val[0];
						int cnt = ((Qual_Param)_ClQual_Param.arrParam[sClassPar]).cnt[0];
						if((float)Val != -1e+08f)
						{
							// Running mean of valid values; for example, three values averaging
							// −20 plus a new −16 give −19.
							tmp_f = (float)(((float)cnt * tmp_f + (float)Val) / (float)(cnt + 1));
							((Qual_Param)_ClQual_Param.arrParam[sClassPar]).Val[0] = tmp_f;
							((Qual_Param)_ClQual_Param.arrParam[sClassPar]).cnt[0] = cnt + 1;
						}
					}
				}
				else if(type_param == 1 || //для спектральных измерений
				        type_param == 3 ||
				        type_param == 4 ||
				        type_param == 5)
				{
					//---запись результатов в указатель---
					if(X != null && ((float[])X).Length > 0 && CommonData.MetPar.Val[sMetPar] != null)
					{
						// Arrays: copies sz X and value points, then checks each valid point
						// against the piecewise linear norm curves for every segment whose x-span
						// contains it.
						fixed(float* temp_ptr_float = (float[])X)
						{
							IntPtr ptr = new IntPtr(temp_ptr_float);
							System.Runtime.InteropServices.Marshal.Copy(ptr, (float[])result.X, 0, sz);
						}
						fixed(float* temp_ptr_float = (float[])Val)
						{
							IntPtr ptr = new IntPtr(temp_ptr_float);
							System.Runtime.InteropServices.Marshal.Copy(ptr, (float[])result.Val, 0, sz);
						}
						result.Nrm_All = NORM.NORM_NONE;
						if(result.Nrm != null)
						{
							for(int n = 0; n < sz; ++n)
							{
								result.Nrm[n] = NORM.NORM_NONE;
								float x_val = ((float[])result.X)[n];
								float y_val = ((float[])result.Val)[n];
								if(y_val != -1e+08f)
								{
									if(result.Norm_H != null && result.sz_Norm_H > 0)
									{
										result.Nrm[n] = NORM.NORM_OK;
										if(result.Nrm_All == NORM.NORM_NONE) result.Nrm_All = NORM.NORM_OK;
										for(int l = 0; l < result.sz_Norm_H - 1; ++l)
										{
											float x1 = ((float[])result.Norm_H_X)[l];
											float x2 = ((float[])result.Norm_H_X)[l + 1];
											float y1 = ((float[])result.Norm_H)[l];
											float y2 = ((float[])result.Norm_H)[l + 1];
											if((x_val >= x1 && x_val <= x2) || (x_val >= x2 && x_val <= x1))
											{
												// A vertical segment passes if the point is at or
												// below either end, and a horizontal one if it is at
												// or below the level; otherwise the interpolated
												// limit decides.
												if(x1 == x2)
												{
													if(y_val <= y1 || y_val <= y2) continue; // это последее == для условия. Смотреть нормы.
													else
													{
														result.Nrm[n] = NORM.NORM_FAIL;
														result.Nrm_All = NORM.NORM_FAIL;
														break;
													}
												}
												if(y1 == y2)
												{
													if(y_val <= y1) continue; // это тоже последее == для условия.
													else
													{
														result.Nrm[n] = NORM.NORM_FAIL;
														result.Nrm_All = NORM.NORM_FAIL;
														break;
													}
												}
												// A point passes the upper curve when it lies on or
												// below the interpolated limit, and the lower curve
												// when on or above it, as with a single-value norm.
												if(y_val <= y1 + (x_val - x1) * (y2 - y1) / (x2 - x1)) continue;
												else
												{
													result.Nrm[n] = NORM.NORM_FAIL;
													result.Nrm_All = NORM.NORM_FAIL;
													break;
												}
											}
										}
									}
									// The lower curve mirrors the upper one using ≥. Nrm_All
									// becomes OK once any curve applies and FAIL on any failing
									// point.
									if(result.Norm_L != null && result.sz_Norm_L > 0)
									{
										if(result.Nrm[n] == NORM.NORM_NONE) result.Nrm[n] = NORM.NORM_OK;
										if(result.Nrm_All == NORM.NORM_NONE) result.Nrm_All = NORM.NORM_OK;
										for(int l = 0; l < result.sz_Norm_L - 1; ++l)
										{
											float x1 = ((float[])result.Norm_L_X)[l];
											float x2 = ((float[])result.Norm_L_X)[l + 1];
											float y1 = ((float[])result.Norm_L)[l];
											float y2 = ((float[])result.Norm_L)[l + 1];
											if((x_val >= x1 && x_val <= x2) || (x_val >= x2 && x_val <= x1))
											{
												if(x1 == x2)
												{
													if(y_val >= y1 || y_val >= y2) continue; // это последее == для условия. Смотреть нормы.
													else
													{
														result.Nrm[n] = NORM.NORM_FAIL;
														result.Nrm_All = NORM.NORM_FAIL;
														break;
													}
												}
												if(y1 == y2)
												{
													if(y_val >= y1) continue; // это тоже последее == для условия.
													else
													{
														result.Nrm[n] = NORM.NORM_FAIL;
														result.Nrm_All = NORM.NORM_FAIL;
														break;
													}
												}
												if(y_val >= y1 + (x_val - x1) * (y2 - y1) / (x2 - x1)) continue;
												else
												{
													result.Nrm[n] = NORM.NORM_FAIL;
													result.Nrm_All = NORM.NORM_FAIL;
													break;
												}
											}
										}
									}
								}
							}
						}

						//---запись результатов в указатель2---
						if(CommonData.MetPar.Val[sClassPar] != null)
						{
							// Also copies X into the class parameter's result and updates the
							// per-point running means.
							fixed(float* temp_ptr_float = (float[])X)
							{
								IntPtr ptr = new IntPtr(temp_ptr_float);
								System.Runtime.InteropServices.Marshal.Copy(ptr, (float[])((CommonData.Result)CommonData.MetPar.Val[sClassPar]).Res.X, 0, sz);
							}
						}
						if(_ClQual_Param.arrParam != null && _ClQual_Param.arrParam[sClassPar] != null)
						{
							for(int i = 0; i < sz; ++i)
							{
								float tmp_f = ((Qual_Param)_ClQual_Param.arrParam[sClassPar]).Val[i];
								int cnt = ((Qual_Param)_ClQual_Param.arrParam[sClassPar]).cnt[i];
								if(((float[])(Val))[i] != -1e+08f)
								{
									tmp_f = (float)(((float)cnt * tmp_f + ((float[])(Val))[i]) / (float)(cnt + 1));
									((Qual_Param)_ClQual_Param.arrParam[sClassPar]).Val[i] = tmp_f;
									((Qual_Param)_ClQual_Param.arrParam[sClassPar]).cnt[i] = cnt + 1;
								}
							}
						}
					}
				}
				else //для остальных
				{
					// Other types store the object as it is.
					if(CommonData.MetPar.Val[sMetPar] != null)
					{
						((object[])(result.Val))[0] = Val;
					}
				}

				// Stored back under whichever key was resolved above.
				resPar.Res = result;
				if(CommonData.MetPar.Val[sMetPar] != null) CommonData.MetPar.Val[sMetPar] = resPar;
				else CommonData.MetPar.Val[((Qual_Param)_ClQual_Param.arrParam[sClassPar]).Signature] = resPar;
			}
			catch
			{
			}
		}
		#endregion
		#region Init_FFT
		/// <summary>
		/// Volts-per-count scale for the three input ranges: nominal +20, 0 and −10 dB, each plus
		/// its calibration. With zero calibration these are ×10, ×1 and ×0.316 of _scl_Vp1.
		/// </summary>
		public			static void		InitFFT()
		{
			FFT.M_scl_Vp1[0] = (float) (FFT._scl_Vp1 * System.Math.Pow(10.0, (20.0 + (double) CommonData.Setting.CalibrData.M_clb_dB[0]) / 20.0));
			FFT.M_scl_Vp1[1] = (float) (FFT._scl_Vp1 * System.Math.Pow(10.0, (0.0 + (double) CommonData.Setting.CalibrData.M_clb_dB[1]) / 20.0));
			FFT.M_scl_Vp1[2] = (float) (FFT._scl_Vp1 * System.Math.Pow(10.0, (-10.0 + (double) CommonData.Setting.CalibrData.M_clb_dB[2]) / 20.0));
		}

		/// <summary>
		/// Picks the range from the expected level: above 0 dBm → 0, above −10 dBm → 1, otherwise
		/// 2. The oscillogram routines read M_scl_Vp1 at this index.
		/// </summary>
		public			static void		SetAttAmplADC(float L_dBm)
		{
			if (L_dBm > 0f)
			{
				FFT.idxM_scl_Vp1 = 0; // 20 dB
			}
			else if (L_dBm > -10f)
			{
				FFT.idxM_scl_Vp1 = 1; // 0 dB
			}
			else
			{
				FFT.idxM_scl_Vp1 = 2; // -10 dB
			}
		}

		#endregion
		#region GENERAL
		/// <summary>
		/// 38-entry tables, one entry per multitone tone; MTTS_Rx subtracts MTTS_Phi0_rad[k] as the
		/// reference phase of tone k.
		/// </summary>
		public static float[]	
			Imped_M0_1 = {  1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f,1f},
		Imped_P0_rad = {  2.9892f,2.1798f,-2.2234f,-0.3443f,1.5342f,-2.8703f,-0.0947f,0.8861f,1.8668f,2.8475f,-2.4553f,1.2182f,1.301f,1.384f,1.4668f,1.5497f,-0.1622f,-0.977f,-1.7917f,-2.6064f,2.8621f,2.0474f,0.335f,-1.3773f,-3.0893f,1.4814f,1.5641f,-1.0455f,2.6277f,0.0177f,-2.5923f,-1.6115f,1.1641f,-2.3436f,0.432f,-3.0753f,-2.9923f,1.5784f},
		MTTS_Phi0_rad = {3.5903916f,0f,0f,0f,0f,0f,5.385587f,0f,0.8975979f,1.7951958f,2.6927936f,0.8975979f,2.6927936f,4.4879894f,0f,1.7951958f,5.385587f,1.7951958f,4.4879894f,0.8975979f,3.5903916f,0f,3.5903916f,0.8975979f,4.4879894f,1.7951958f,3.5903916f,1.7951958f,0f,4.4879894f,2.6927936f,3.5903916f,2.6927936f,1.7951958f,0.8975979f,0f,1.7951958f,5.385587f};
		#endregion
		/// <summary>
		/// Fixed lengths: Noise_Rx filters sz_Osc_V samples of Osc_V, and spectr_dBm_Hz and
		/// Noise_Rx fill sz_Spectr_dBm display points.
		/// </summary>
		public static int									   sz_Osc_V = 4096;
		public static int									   sz_Spectr_dBm = 256;
		public static float[]								   Osc_ms = new float[sz_Osc_V];
		/// <summary>
		/// Scaled waveform written by oscillogram_V_ms, with its time axis in ms in Osc_ms.
		/// </summary>
		public static float[]								   Osc_V = new float[sz_Osc_V];
		public static float[]								   Spectr_Hz = new float[sz_Spectr_dBm];
		public static float[]								   Spectr_dBm = new float[sz_Spectr_dBm];
		/// <summary>
		/// Spectr_dBm with psophometric weighting added by Noise_Rx.
		/// </summary>
		public static float[]								   SpectrPs_dBm = new float[sz_Spectr_dBm];

	}
}
