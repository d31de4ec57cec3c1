/*
 * Runs answer detection in two phases. Phase 0 only keeps extending a time chart of frequency,
 * level and SNR built from ADC frames. Phase 1 extends the same chart, trims its start once,
 * publishes a processed copy and runs pulse detection on it. ResettingSignal must run before
 * Measure, because it sets the frame size, the chart capacity and the one-shot trim flag. The
 * chart arrays and their size stay in fields across calls, and detection results are read back
 * from shared fields of Calc.
 */
using Signal_Processing;
using FTDI_Device;
using CommonData;

namespace Meter
{
    public class Met_ANSWER_ATS : Met_
    {
        /// <summary>
        /// Parallel arrays of one time chart, filled through ref by Calc.TimeChartADC; entry i of
        /// each array describes the same frame, and SigAqs_sz counts the valid entries.
        /// </summary>
        private float[] SigAqs_Tim_s;
        private float[] SigAqs_Frq_Hz;
        private float[] SigAqs_Lev_dBm;
        private float[] SigAqs_SNR_dB;
        private int SigAqs_frm_sz;
        private int SigAqs_sz;
        private int SigAqs_sz_max;
        /// <summary>
        /// Stays 0 until phase 1 trims the chart at the codec start offset, then becomes 1, so the
        /// trim runs only once per signal.
        /// </summary>
        private int SigAqs_Left_Flg;

        public Met_ANSWER_ATS()
		{
		}
        public void ResettingSignal(Signal _data)
        {
            base.Reset(_data);

            SigAqs_frm_sz = 512;
            SigAqs_sz = 0;
            // Capacity in frames is the signal time minus 5 s, never below 5 s, divided by the
            // length of one 512-sample frame. For example, Timer_s 30 gives t_max 25, and at 0.064
            // s per frame SigAqs_sz_max is 390.
            float t_max = DataSignal.Timer_s - 5;
            if (t_max < 5) t_max = 5;
            float tt = SigAqs_frm_sz / Setting.Analyzer_param.Fs_Hz;
            SigAqs_sz_max = (int)(t_max / tt);
            SigAqs_Left_Flg = 0;

            // контроль заполнения сеанса
            DataSignal.CYCLE_STATE_Signal = CYCLE_STATE.WAIT_STATUS;

            // запуск исполнения вх. вызова
            Setting.SyncSignal_timeStart_ms = 0;
            // The Result_Call text is set only when that parameter exists in MetPar; each later
            // outcome overwrites the same first element.
            Calc._ClQual_Param.Result_Call = RESULT_CALL.IN_WORK;
            if (MetPar.Val["Result_Call"] != null)
                ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Идет вызов...";
        }
        public void ResettingPhase()
        {
        }
        public override void Measure(TStepPhase data)
        {
            base.Measure(data);

            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s);

            // АЧХ
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
            // The spectrum is published on every call, whatever the phase.
            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

            float f;
            int k;
            int k2;
            switch (data.numPhase)
            {
                case 0: // Контроль конца сеанса
                    // The current size and capacity are passed in and the returned size is kept,
                    // so the chart carries over from one call to the next.
                    SigAqs_sz = Calc.TimeChartADC(Setting.Analyzer_param.M_ADC, Setting.Analyzer_param.M_ADC_sz, Setting.Analyzer_param.Fs_Hz, SigAqs_frm_sz,
                        300.0F, SigVFC_Fmax_Hz, 300, 650, ref SigAqs_Tim_s,
                        ref SigAqs_Frq_Hz, ref SigAqs_Lev_dBm, ref SigAqs_SNR_dB, SigAqs_sz, SigAqs_sz_max);
                    break;
                case 1: // Ожидание ОС
                    SigAqs_sz = Calc.TimeChartADC(Setting.Analyzer_param.M_ADC, Setting.Analyzer_param.M_ADC_sz, Setting.Analyzer_param.Fs_Hz, SigAqs_frm_sz,
                        300.0F, SigVFC_Fmax_Hz, 300, 650, ref SigAqs_Tim_s,
                        ref SigAqs_Frq_Hz, ref SigAqs_Lev_dBm, ref SigAqs_SNR_dB, SigAqs_sz, SigAqs_sz_max);
                    if (SigAqs_Left_Flg == 0)
                    {
                        // f is the codec start offset in seconds; until the last chart time
                        // reaches it, the call returns without trimming or detecting.
                        f = Setting.Delta_CODEC_timeStart_ms / 1000f;
                        if (SigAqs_Tim_s[SigAqs_sz - 1] < f) return;
                        SigAqs_sz = Calc.TimeChartLeft(ref SigAqs_Tim_s, ref SigAqs_Frq_Hz, ref SigAqs_Lev_dBm, ref SigAqs_SNR_dB, SigAqs_sz, SigAqs_sz_max, f);
                        SigAqs_Left_Flg = 1;
                    }
                    // копирование массива для суммирования
                    Calc.SigSum_sz = Calc.TimeChartCopy(ref SigAqs_Tim_s, ref SigAqs_Frq_Hz, ref SigAqs_Lev_dBm, ref SigAqs_SNR_dB, SigAqs_sz);
                    // TimeChartProc works on the Calc.SigSum copy with the SNR threshold, so the
                    // published Freq, Signal and SNR arrays come from that copy, while the
                    // detection below reads the SigAqs arrays.
                    Calc.SigSum_sz = Calc.TimeChartProc(ref Calc.SigSum_Tim_s,
                        ref Calc.SigSum_Frq_Hz, ref Calc.SigSum_Lev_dBm, ref Calc.SigSum_SNR_dB, Calc.SigSum_sz, Calc.SigSum_SNRthresh_dB);
                    // Each array is published only for the parameters present in MetPar.
                    if (MetPar.Val["Freq_Hz_s"] != null)
                        Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_Frq_Hz, Calc.SigSum_sz, "Freq_Hz_s");
                    if (MetPar.Val["Signal_dBm_s"] != null)
                        Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_Lev_dBm, Calc.SigSum_sz, "Signal_dBm_s");
                    if (MetPar.Val["SNR_dB_s"] != null)
                        Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_SNR_dB, Calc.SigSum_sz, "SNR_dB_s");
                    // обработка на ОС
                    k2 = Calc.PulseDetct(SigAqs_Tim_s, SigAqs_Frq_Hz, SigAqs_Lev_dBm, SigAqs_SNR_dB, SigAqs_sz, 
                        Calc.SigRcgnOS_Tim_s, Calc.SigRcgnOS_SNR_dB, Calc.SigRcgnOS__dF_Hz, 0);
                    // A k2 of 1 with a level above -60 moves to the next phase and reports delay,
                    // frequency, level and SNR; a weaker hit falls through and waits for the next
                    // call. A k2 of 0 tries the busy pattern, and any other value ends the session
                    // as no answer.
                    switch (k2)
                    {
                        case 1:
                            if (Calc.Signal_Lev_dBm > -60)
                            {
                                NextPhase(data);
                                Calc.SetResult("OS_Delay_s", "Class_AS_Delay", Calc.Signal_Del_s);
                                Calc.SetResult("Tm_OtklUzlaSvazi", "Class_Tm_OtklUzlaSvazi", Calc.Signal_Del_s);
                                Calc.SetResult("OS_Freq_Hz", "", Calc.Signal_Frq_Hz);
                                Calc.SetResult("OS_Signal_dBm", "", Calc.Signal_Lev_dBm);
                                Calc.SetResult("OS_SNR_dB", "", Calc.Signal_SNR_dB);
                                return;
                            }
                            break;
                        case 0:
                            k = Calc.PulseDetct(SigAqs_Tim_s, SigAqs_Frq_Hz, SigAqs_Lev_dBm, SigAqs_SNR_dB, SigAqs_sz, 
                                Calc.SigRcgnBusy_Tim_s, Calc.SigRcgnBusy_SNR_dB, Calc.SigRcgnBusy__dF_Hz, 3);
                            // Busy is accepted only when the second detection returns 1, the level
                            // is above -60 and the period is at least 0.2 s and below 2 s. A
                            // period of 0.5 s qualifies; 2.0 s does not, and the call keeps
                            // waiting.
                            if (k == 1 && Calc.Signal_Lev_dBm > -60 && Calc.Signal_Prd_s >= 0.2f && Calc.Signal_Prd_s < 2)
                            {
                                if (Calc.Signal_Del_s > 2)
                                    Calc.Signal_Del_s += 0;
                                BreakSeans(data);
                                Calc._ClQual_Param.Result_Call = RESULT_CALL.BUSY_ANSWER;
                                if (MetPar.Val["Result_Call"] != null)
                                    ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Занято на Исх.";
                                Calc.SetResult("Busy_Delay_s", "", Calc.Signal_Del_s);
                                Calc.SetResult("Busy_Freq_Hz", "", Calc.Signal_Frq_Hz);
                                Calc.SetResult("Busy_Signal_dBm", "", Calc.Signal_Lev_dBm);
                                Calc.SetResult("Busy_Period_s", "", Calc.Signal_Prd_s);

                                // Busy counts as both a busy answer and a lost call; the call
                                // total is copied from Setting.curr_cnt before the session is
                                // flagged as ended.
                                Calc._ClQual_Param.Count_Busy_Answer_cnt++;
                                Calc._ClQual_Param.Count_LossCalls_cnt++;
                                Calc._ClQual_Param.Count_Calls_cnt = Setting.curr_cnt;
                                Calc._ClQual_Param.bEndSeans = true;
                                return;
                            }
                            break;
                        default:
                            // The no-answer path updates the same lost-call and total counters as
                            // busy, but raises the no-answer count instead.
                            Calc._ClQual_Param.Count_No_Answer_cnt++;
                            Calc._ClQual_Param.Count_LossCalls_cnt++;
                            Calc._ClQual_Param.Count_Calls_cnt = Setting.curr_cnt;
                            Calc._ClQual_Param.bEndSeans = true;
                            BreakSeans(data);
                            Calc._ClQual_Param.Result_Call = RESULT_CALL.NO_ANSWER;
                            if (MetPar.Val["Result_Call"] != null)
                                ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Нет ОС";
                            break;
                    }
                    return;
                default:
                    return;
            }
        }
    }
}
