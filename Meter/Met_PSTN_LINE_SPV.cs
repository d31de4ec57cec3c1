/*
 * Monitors a line during ringing. Each call publishes the spectrum and oscillogram, logs the RT
 * voltage into a compressed time history, extends a time chart of the ring signal and runs pulse
 * detection on it. When a burst is detected, the RT voltage at mid-burst and half a period
 * earlier, and the ring amplitude at mid-burst, are interpolated from the histories. These are
 * averaged with frequency, period and duration over consecutive bursts that agree within fixed
 * tolerances. ResettingSignal must run first, because it allocates the voltage history and sets
 * the chart capacities.
 */
using System;
using Signal_Processing;
using FTDI_Device;
using CommonData;

namespace Meter
{
    public class Met_PSTN_LINE_SPV : Met_
    {
        private float Urt;
        private float abs_Urt;

        private int tmWaitUrt;

        private float SigRing_pls_dB = 26.55f;

        private float[] SigRing_Tim_s;
        private float[] SigRing_Frq_Hz;
        private float[] SigRing_Lev_dBm;
        private float[] SigRing_SNR_dB;
        private int SigRing_frm_sz;
        private int SigRing_sz;
        private int SigRing_sz_max;
        /// <summary>
        /// The RT voltage history holds times relative to codec start, shifted back by
        /// SigUrt_sinc_s, and voltages, with SigUrt_sz valid entries; a run of nearly equal
        /// voltages is kept as one point whose time moves forward.
        /// </summary>
        private float[] SigUrt_Tim_s;
        private float SigUrt_sinc_s = 0.49f;
        private float[] SigUrt_U_V;
        private float SigUrt_sens_V = 0.1f;
        private int SigUrt_sz;
        private int SigUrt_sz_max;

        /// <summary>
        /// Running means of the burst values over CntRing_Signal consecutive bursts; the count
        /// drops to 0 when a new burst disagrees.
        /// </summary>
        private float AvrRing_CALL_V;
        private float AvrRing_LINE_V;
        private float AvrRing_RingLevel_V;
        private float AvrRing_Signal_Frq_Hz;
        private float AvrRing_Signal_Prd_s;
        private float AvrRing_Signal_Dur_s;
        private uint CntRing_Signal;

        private float RingLevel_V;

        public Met_PSTN_LINE_SPV()
		{
		}
        public void ResettingSignal(Signal _data)
        {
            base.Reset(_data);

            tmWaitUrt = 0;

            Urt = 0;
            abs_Urt = 0;

            SigRing_frm_sz = 1024;
            SigRing_sz = 0;

            float t_max = DataSignal.Timer_s - 2;
            if (t_max < 0) t_max = 0;
            // Chart capacity in 1024-sample frames covers the signal time minus 2 s, floored at 0;
            // Timer_s 20 at 0.128 s per frame gives 140 frames.
            SigRing_sz_max = (int)(t_max / (SigRing_frm_sz / Setting.Analyzer_param.Fs_Hz));

            // The cast applies to Timer_s alone, so 20.7 s gives 20 * 15 + 1 = 301 slots for the
            // voltage history.
            SigUrt_sz_max = (int)DataSignal.Timer_s * 15 + 1;
            SigUrt_sz = 0;
            SigUrt_Tim_s = new float[SigUrt_sz_max];
            SigUrt_U_V = new float[SigUrt_sz_max];

            AvrRing_CALL_V = 0;
            AvrRing_LINE_V = 0;
            AvrRing_RingLevel_V = 0;
            AvrRing_Signal_Frq_Hz = 0;
            AvrRing_Signal_Prd_s = 0;
            AvrRing_Signal_Dur_s = 0;
            CntRing_Signal = 0;
        }
        public void ResettingPhase()
        {
            tmWaitUrt = 0;
        }
        public override void Measure(TStepPhase data)
        {
            base.Measure(data);

            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s);

            // АЧХ
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz);
            float[] y = new float[Calc.sz_Spectr_dBm];
            for (int i = 0; i < Calc.sz_Spectr_dBm; i++)
            {
                y[i] = Calc.Spectr_dBm[i] + SigRing_pls_dB;
            }
            Calc.SetResult("SPV_Spectr_V_Hz", "", y, Calc.Spectr_Hz);

            // осциллограмма
            Calc.oscillogram_V_ms(Calc.FFT);
            float dY = (SigRing_pls_dB) - 1.37f;
            // The oscillogram scale is 10^((26.55 - 1.37) / 20), about 18.2, and it is applied
            // only to samples inside the ADC buffer.
            float cY = (float)Math.Pow(10, (double)(dY / 20));
            for (int i = 0; i < Calc.sz_Osc_V; i++)
            {
                if (i < Setting.Analyzer_param.M_ADC_sz)
                    Calc.Osc_V[i] = Calc.Osc_V[i] * cY;
                else
                {
                    // Points beyond the ADC buffer get zero volts, with times continued in steps
                    // of 1000 / Fs_Hz ms, which is 0.125 ms at 8000 Hz.
                    Calc.Osc_ms[i] = Calc.Osc_ms[i - 1] + 1000/(float)Setting.Analyzer_param.Fs_Hz;
                    Calc.Osc_V[i] = 0;
                }
            }
            Calc.SetResult("Osc_V", "", Calc.Osc_V, Calc.Osc_ms);

            // Урт
            tmWaitUrt += (int)(T_s * (float)1000);
            int intFT_Status;
            if (tmWaitUrt > 2000)
            {
                intFT_Status = 0;
                Urt = FT_Common.GetHookOn_U(ref intFT_Status);
                // A reading is used when bit 0x80 of the status is clear, and the first reading is
                // used regardless, so the history is never left empty once settling is over.
                if ((intFT_Status & 0x80) == 0 || SigUrt_sz == 0) // online
                {
                    // The time is seconds since CODEC_timeStart_ms minus 0.49 s, clamped at 0;
                    // 3000 ms after the start gives 2.51 s.
                    float SigUrt_Tim_s_ = (Environment.TickCount - (int)Setting.CODEC_timeStart_ms) / (float)1000 - SigUrt_sinc_s;
                    if (SigUrt_Tim_s_ < 0)
                        SigUrt_Tim_s_ = 0;
                    if (SigUrt_sz > 2)
                    {
                        // Once more than two points exist, a value within 0.1 V of both last
                        // entries only moves the last entry's time forward. If the last two are
                        // 48.00 and 48.05, a new 48.03 only updates the time of the last entry.
                        if ((Math.Abs(SigUrt_U_V[SigUrt_sz - 1] - Urt) < SigUrt_sens_V &&
                            Math.Abs(SigUrt_U_V[SigUrt_sz - 2] - Urt) < SigUrt_sens_V))
                            SigUrt_Tim_s[SigUrt_sz - 1] = SigUrt_Tim_s_;
                        else
                        {
                            SigUrt_U_V[SigUrt_sz] = Urt;
                            SigUrt_Tim_s[SigUrt_sz] = SigUrt_Tim_s_;
                            SigUrt_sz += 1;
                        }
                    }
                    else
                    {
                        SigUrt_U_V[SigUrt_sz] = Urt;
                        SigUrt_Tim_s[SigUrt_sz] = SigUrt_Tim_s_;
                        SigUrt_sz += 1;
                    }
                    if (MetPar.Val["RT_V_s"] != null) {
                        Calc.SetArr(SigUrt_Tim_s, SigUrt_U_V, SigUrt_sz, "RT_V_s");
                    }
                    
                    abs_Urt = (float)Math.Abs(Urt);
                    // Above 102 the cycle is broken and the message set, but the rest of this call
                    // still runs.
                    if (abs_Urt > 102)
                    {
                        BreakCycle(data);
                        Setting.bShowMessage = true;
                        Setting.strMessage = "Линия не ТфОП.";
                        Setting.strCapt = "Исполнение прервано!";
                    }                     
                }
            }

            //  выделение вызывного сигнала
            float Min_Span = 15; // Threshold_dB
            float Min_Peak = 80; // Peak_dB
            float Rcv_DefaultLevel_dBm = 15;
            float Rcv_MaximumLevel_dBm = 500;
            // Both floors rise to at least 2 * Fs_Hz / 1024; at 8000 Hz that is 15.625, which
            // replaces both values of 15.
            float f = 2 * Setting.Analyzer_param.Fs_Hz / SigRing_frm_sz;
            if (Rcv_DefaultLevel_dBm < f) Rcv_DefaultLevel_dBm = f;
            if (Min_Span < Rcv_DefaultLevel_dBm) Min_Span = Rcv_DefaultLevel_dBm;
            SigRing_sz = Calc.TimeChartADC(Setting.Analyzer_param.M_ADC, Setting.Analyzer_param.M_ADC_sz, Setting.Analyzer_param.Fs_Hz, SigRing_frm_sz,
            Rcv_DefaultLevel_dBm, Rcv_MaximumLevel_dBm, Min_Span, Min_Peak, ref SigRing_Tim_s,
            ref SigRing_Frq_Hz, ref SigRing_Lev_dBm, ref SigRing_SNR_dB, SigRing_sz, SigRing_sz_max);

            // копирование массива для суммирования
            Calc.SigSum_sz = Calc.TimeChartCopy(ref SigRing_Tim_s, ref SigRing_Frq_Hz, ref SigRing_Lev_dBm, ref SigRing_SNR_dB, SigRing_sz);
            Calc.SigSum_sz = Calc.TimeChartProc(ref Calc.SigSum_Tim_s,
                ref Calc.SigSum_Frq_Hz, ref Calc.SigSum_Lev_dBm, ref Calc.SigSum_SNR_dB, Calc.SigSum_sz, Calc.SigSum_SNRthresh_dB);

            // сигнал в В
            float[] x = new float[Calc.SigSum_sz];
            float V_dBm;
            for (int i = 0; i < Calc.SigSum_sz; i++)
            {
                V_dBm = Calc.SigSum_Lev_dBm[i] + SigRing_pls_dB;
                // Levels become volts as 0.7746 * 10^((L + 26.55) / 20); a chart level of -26.55
                // gives 0.7746 V.
                x[i] = 0.7746f * (float)Math.Pow(10, (double)((V_dBm) / 20));
            }
            if (MetPar.Val["Freq_Hz_s"] != null)
                Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_Frq_Hz, Calc.SigSum_sz, "Freq_Hz_s");
            if (MetPar.Val["Ampl_U_V_s"] != null)
                Calc.SetArr(Calc.SigSum_Tim_s, x, Calc.SigSum_sz, "Ampl_U_V_s");

            int res;
            res = Calc.PulseDetct(SigRing_Tim_s, SigRing_Frq_Hz, SigRing_Lev_dBm, SigRing_SNR_dB, SigRing_sz, 
                Calc.SigRcgnRing_Tim_s, Calc.SigRcgnRing_SNR_dB, Calc.SigRcgnRing__dF_Hz, 2);
            if (res == 1)
            {
                // фиксируем напряжение сигнала
                float dy1 = -100000000, dy2 = -100000000;
                // tim1 is the middle of the detected burst and tim2 lies half a period before it;
                // a fall at 10 s with duration 1 s and period 4 s gives 9.5 s and 7.5 s.
                float tim1 = Calc.Signal_Fal_s - Calc.Signal_Dur_s / 2;
                float tim2 = Calc.Signal_Fal_s - Calc.Signal_Dur_s / 2 - Calc.Signal_Prd_s / 2;
                // Walking back from the newest pair, the segment spanning tim1 is met before the
                // one spanning tim2, since tim2 is earlier, and finding tim2 ends the loop. Each
                // value is a linear interpolation between the bracketing points, and -100000000
                // means no segment was found.
                for (int i = SigUrt_sz - 2; i >= 0; i--)
                {
                    if (SigUrt_Tim_s[i] < tim1 && SigUrt_Tim_s[i + 1] >= tim1)
                        dy1 = SigUrt_U_V[i] + (SigUrt_U_V[i + 1] - SigUrt_U_V[i]) /
                            (SigUrt_Tim_s[i + 1] - SigUrt_Tim_s[i]) * (tim1 - SigUrt_Tim_s[i]);
                    if (SigUrt_Tim_s[i] < tim2 && SigUrt_Tim_s[i + 1] >= tim2)
                    {
                        dy2 = SigUrt_U_V[i] + (SigUrt_U_V[i + 1] - SigUrt_U_V[i]) /
                            (SigUrt_Tim_s[i + 1] - SigUrt_Tim_s[i]) * (tim2 - SigUrt_Tim_s[i]);
                        break;
                    }
                }
                // RingLevel_V is interpolated at tim1 from the volt levels; if no segment spans
                // tim1, it keeps the value from an earlier burst.
                for (int i = Calc.SigSum_sz - 2; i >= 0; i--)
                {
                    if (Calc.SigSum_Tim_s[i] < tim1 && Calc.SigSum_Tim_s[i + 1] >= tim1)
                    {
                        RingLevel_V = x[i] + (x[i + 1] - x[i]) /
                            (Calc.SigSum_Tim_s[i + 1] - Calc.SigSum_Tim_s[i]) * (tim1 - Calc.SigSum_Tim_s[i]);
                        break;
                    }
                }

                // Half a frame is taken off the duration held in Calc before it is compared and
                // averaged: 0.064 s for 1024 samples at 8000 Hz.
                Calc.Signal_Dur_s = Calc.Signal_Dur_s - SigRing_frm_sz / Setting.Analyzer_param.Fs_Hz / 2;
                // The voltage history must reach back to both times before the burst is averaged.
                if (dy1 == -100000000 || dy2 == -100000000) return;
                // Any value outside its tolerance of the running mean (5 V, 2 Hz, 0.5 s for the
                // period, 0.2 s for the duration) restarts the averaging at this burst.
                if (Math.Abs(AvrRing_CALL_V - dy1) > 5) CntRing_Signal = 0;
                if (Math.Abs(AvrRing_LINE_V - dy2) > 5) CntRing_Signal = 0;
                if (Math.Abs(AvrRing_RingLevel_V - RingLevel_V) > 5) CntRing_Signal = 0;
                if (Math.Abs(AvrRing_Signal_Frq_Hz - Calc.Signal_Frq_Hz) > 2) CntRing_Signal = 0;
                if (Math.Abs(AvrRing_Signal_Prd_s - Calc.Signal_Prd_s) > 0.5f) CntRing_Signal = 0;
                if (Math.Abs(AvrRing_Signal_Dur_s - Calc.Signal_Dur_s) > 0.2f) CntRing_Signal = 0;

                // Incremental mean: with a mean of 50 over 2 bursts, a new value of 53 gives (50 *
                // 2 + 53) / 3 = 51.
                AvrRing_CALL_V = (AvrRing_CALL_V * CntRing_Signal + dy1) / (CntRing_Signal + 1);
                AvrRing_LINE_V = (AvrRing_LINE_V * CntRing_Signal + dy2) / (CntRing_Signal + 1);
                AvrRing_RingLevel_V = (AvrRing_RingLevel_V * CntRing_Signal + RingLevel_V) / (CntRing_Signal + 1);
                AvrRing_Signal_Frq_Hz = (AvrRing_Signal_Frq_Hz * CntRing_Signal + Calc.Signal_Frq_Hz) / (CntRing_Signal + 1);
                AvrRing_Signal_Prd_s = (AvrRing_Signal_Prd_s * CntRing_Signal + Calc.Signal_Prd_s) / (CntRing_Signal + 1);
                AvrRing_Signal_Dur_s = (AvrRing_Signal_Dur_s * CntRing_Signal + Calc.Signal_Dur_s) / (CntRing_Signal + 1);

                CntRing_Signal++;

                Calc.SetResult("RT_CALL_V", "", AvrRing_CALL_V);
                Calc.SetResult("RT_LINE_V", "", AvrRing_LINE_V);
                Calc.SetResult("Ampl_U_V", "", AvrRing_RingLevel_V);
                Calc.SetResult("Freq_Hz", "", AvrRing_Signal_Frq_Hz);
                Calc.SetResult("SPV_Period_s", "", AvrRing_Signal_Prd_s);
                Calc.SetResult("SPV_Pulse_s", "", AvrRing_Signal_Dur_s);
            }
            // Results other than 1 and -1 do nothing further in this call.
            if (res == -1)
            {
                base.BreakPhase(data);
            }
        }
    }
}
