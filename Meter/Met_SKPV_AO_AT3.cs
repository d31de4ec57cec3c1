/*
 * Detects a call set-up tone (СКПВ) and the answering signal (АО) from ADC blocks. Each Measure
 * builds two time charts, one for 300..650 Hz and one for the AT3 band. In every phase but the
 * last, it trims their left edge once and then looks for pulses. SigAqs_rcgn_Flg moves from 0 to 1
 * when the set-up tone is recognised. A busy or overload tone, or a timeout, ends the session with
 * a counted failure. A matching AO pulse moves on to the next phase. ResettingSignal must run
 * before the first block to clear the flags and timers.
 */
using System;
using CommonData;


namespace Meter
{
    /// <summary>
    /// Измерение - Детектирование вызова в канале по СКПВ (ГОСТ 11428-80) и ответному сигналу АО
    /// в полосе AT3 (650..1100 Гц): тон частоты Gen_F[0] не ниже уровня Gen_L[0] длительностью
    /// Gen_Pulse_ms.
    /// </summary>
    public class Met_SKPV_AO_AT3 : Met_
    {
        /// <summary>
        /// 0 - СКПВ не опознан, 1 - опознан, 2 - перегрузка, 3 - занято
        /// </summary>
        private int SigAqs_rcgn_Flg;
        /// <summary>
        /// 0 - нет, 1 - выборка отсечена на левом краю
        /// </summary>
        private int SigAqs_Left_Flg;

        public Met_SKPV_AO_AT3() : base() { }

        /// <summary>
        /// Clearing both flags makes the one-time left trim and the set-up tone search run again
        /// for the new signal.
        /// </summary>
        public void ResettingSignal(CommonData.Signal _data)
        {
            base.Reset(_data);

            SigAqs_rcgn_Flg = 0;
            SigAqs_Left_Flg = 0;

            // This timer grows by T_s on every block, and busy detection needs it above zero.
            Calc.SigRcgnBusyDelay_s = 0;
            // спад сигнала АО ещё не известен (от него Met_BUSY отсчитывает задержку отбоя)
            Calc.AO_Signal_Fal_s = 0;
            DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.UNKNOWN;
            CommonData.Setting.SyncSignal_timeStart_ms = 0;
        }

        public override void Measure(CommonData.TStepPhase data)
        {
            base.Measure(data);
            // The timer is added to before detection, so from the first block onward busy
            // detection is allowed.
            Calc.SigRcgnBusyDelay_s += T_s;
            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s);

            //Частотный спектр
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * (float)8.0);
            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);
            //Время, частота, спектр, СКШ в полосе СКПВ и в полосе AT3
            Calc.SigAqs_sz = Calc.TimeChartADC(
                CommonData.Setting.Analyzer_param.M_ADC,
                CommonData.Setting.Analyzer_param.M_ADC_sz,
                CommonData.Setting.Analyzer_param.Fs_Hz,
                Calc.SigAqs_frm_sz,
                300.0f,
                SigVFC_Fmax_Hz,
                300.0f,
                650.0f,
                ref Calc.SigAqs_Tim_s,
                ref Calc.SigAqs_Frq_Hz,
                ref Calc.SigAqs_Lev_dBm,
                ref Calc.SigAqs_SNR_dB,
                Calc.SigAqs_sz,
                Calc.SigAqs_sz_max);
            // Both charts use the same frame size and the same size limit, SigAqs_sz_max. The left
            // trim later sets that limit for both.
            Calc.SigAT3_sz = Calc.TimeChartADC(
                CommonData.Setting.Analyzer_param.M_ADC,
                CommonData.Setting.Analyzer_param.M_ADC_sz,
                CommonData.Setting.Analyzer_param.Fs_Hz,
                Calc.SigAqs_frm_sz,
                300.0f,
                SigVFC_Fmax_Hz,
                SigAT3_Fmin_Hz,
                SigAT3_Fmax_Hz,
                ref Calc.SigAT3_Tim_s,
                ref Calc.SigAT3_Frq_Hz,
                ref Calc.SigAT3_Lev_dBm,
                ref Calc.SigAT3_SNR_dB,
                Calc.SigAT3_sz,
                Calc.SigAqs_sz_max);
            // In the last phase only the timer, the spectrum and the time charts are updated; no
            // detection runs.
            if (data.numPhase != DataSignal.StepPhase.Count - 1)
            {
                int tmp;

                // Отсечение измерения СКПВ до момента набора - левый край
                if (SigAqs_Left_Flg == 0)
                {
                    // Despite its name, indx_start is in seconds. The trim waits until the latest
                    // chart time is past it.
                    float indx_start = CommonData.Setting.Delta_CODEC_timeStart_ms / 1000.0f;
                    if (Calc.SigAqs_Tim_s[Calc.SigAqs_sz - 1] > indx_start)
                    {
                        // The kept window is Timer_s minus 5 s, but never less than 5 s. Example:
                        // Timer_s = 30 gives dt = 25; with a 0.04 s frame, sz_max = 625.
                        float dt = (DataSignal.Timer_s - 5.0f);
                        if (dt < 5.0)
                            dt = 5.0f;
                        float indx_frm = (float)(Calc.SigAqs_frm_sz) / CommonData.Setting.Analyzer_param.Fs_Hz;
                        Calc.SigAqs_sz_max = (int)(dt / indx_frm);

                        Calc.SigAqs_sz = Calc.TimeChartLeft(
                          ref Calc.SigAqs_Tim_s, ref Calc.SigAqs_Frq_Hz, ref Calc.SigAqs_Lev_dBm, ref Calc.SigAqs_SNR_dB,
                          Calc.SigAqs_sz, Calc.SigAqs_sz_max, indx_start);
                        Calc.SigAT3_sz = Calc.TimeChartLeft(
                          ref Calc.SigAT3_Tim_s, ref Calc.SigAT3_Frq_Hz, ref Calc.SigAT3_Lev_dBm, ref Calc.SigAT3_SNR_dB,
                          Calc.SigAT3_sz, Calc.SigAqs_sz_max, indx_start);
                        // The flag makes the trim run once per signal.
                        SigAqs_Left_Flg = 1;
                    }
                }
                // Объединение времен с СКПВ и АО
                Calc.TimeChartSumm();

                //Детектирование ТЧ сигналов
                Calc.SigSum_sz = Calc.TimeChartProc(
                    ref Calc.SigSum_Tim_s,
                    ref Calc.SigSum_Frq_Hz,
                    ref Calc.SigSum_Lev_dBm,
                    ref Calc.SigSum_SNR_dB,
                    Calc.SigSum_sz,
                    Calc.SigSum_SNRthresh_dB);

                // Each array is published only when its result is registered.
                if (CommonData.MetPar.Val["Freq_Hz_s"] != null) Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_Frq_Hz, Calc.SigSum_sz, "Freq_Hz_s");
                if (CommonData.MetPar.Val["Signal_dBm_s"] != null) Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_Lev_dBm, Calc.SigSum_sz, "Signal_dBm_s");
                if (CommonData.MetPar.Val["SNR_dB_s"] != null) Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_SNR_dB, Calc.SigSum_sz, "SNR_dB_s");

                //Поиск сигнала в окне СКПВ
                if (SigAqs_rcgn_Flg == 0)
                {
                    tmp = Calc.PulseDetct(Calc.SigAqs_Tim_s, Calc.SigAqs_Frq_Hz, Calc.SigAqs_Lev_dBm, Calc.SigAqs_SNR_dB,
                       Calc.SigAqs_sz, Calc.SigRcgnSKPV_Tim_s, Calc.SigRcgnSKPV_SNR_dB, Calc.SigRcgnSKPV__dF_Hz, 2);
                    // The set-up tone is accepted for a pulse over 0.2 s, a period over 2 s and a
                    // level above -60 dBm.
                    if (tmp == 1 && Calc.Signal_Dur_s > 0.2f && Calc.Signal_Prd_s > 2.0 && Calc.Signal_Lev_dBm > -60.0)
                    {
                        SigAqs_rcgn_Flg = 1;
                        // Setting -6 keeps busy detection off for about the next 6 s of blocks,
                        // until the timer climbs past zero again.
                        Calc.SigRcgnBusyDelay_s = (float)(-(6.0));
                        Calc.SetResult("SKPV_Delay_s", "", Calc.Signal_Del_s);
                        Calc.SetResult("SKPV_Freq_Hz", "", Calc.Signal_Frq_Hz);
                        Calc.SetResult("SKPV_Signal_dBm", "", Calc.Signal_Lev_dBm);
                        Calc.SetResult("SKPV_Pulse1_s", "", Calc.Signal_Dur_s);
                        Calc.SetResult("SKPV_Period_s", "", Calc.Signal_Prd_s);
                    }
                }
                //Проверка сигнала "Занято" или "Перегрузка"
                tmp = Calc.PulseDetct(Calc.SigAqs_Tim_s, Calc.SigAqs_Frq_Hz, Calc.SigAqs_Lev_dBm, Calc.SigAqs_SNR_dB,
                   Calc.SigAqs_sz, Calc.SigRcgnBusy_Tim_s, Calc.SigRcgnBusy_SNR_dB, Calc.SigRcgnBusy__dF_Hz, 3);
                // A period of 0.2..2 s means busy or overload, with under 0.5 s counted as
                // overload. Example: 0.3 s gives overload and flag 2; 1.0 s gives busy and flag 3.
                if (tmp == 1 && Calc.SigRcgnBusyDelay_s > 0.0f && Calc.Signal_Lev_dBm > -60.0
                    && Calc.Signal_Prd_s >= 0.2 && Calc.Signal_Prd_s < 2.0)
                {
                    //Прервать исполнение с фиксацией отказов
                    this.BreakSeans(data);
                    Calc._ClQual_Param.Count_LossCalls_cnt++;
                    Calc._ClQual_Param.bEndSeans = true;
                    Calc._ClQual_Param.Count_Calls_cnt = CommonData.Setting.curr_cnt;
                    bool bOver = Calc.Signal_Prd_s < 0.5;
                    // If the set-up tone was seen, the call counts as "set-up tone without answer"
                    // whatever the period. The results are still named BusyOver or Busy according
                    // to the period.
                    if (SigAqs_rcgn_Flg == 1)
                    {
                        // был СКПВ, а АО нет
                        Calc._ClQual_Param.Count_is_SKPV_No_AO_cnt++;
                        SetResultCall(RESULT_CALL.is_SKPV_No_AO, Constants.is_SKPV_No_AO);
                        // This is set before the results below are published, so the published
                        // delay carries this marker.
                        Calc.Signal_Del_s = -100000000; //Задержка от старта СКПВ не определена
                    }
                    else if (bOver)
                    {
                        Calc._ClQual_Param.Count_OverBusy_SKPV_cnt++;
                        SetResultCall(RESULT_CALL.Перегрузка_на_вхд, Constants.OverBusy_SKPV);
                    }
                    else
                    {
                        Calc._ClQual_Param.Count_Busy_SKPV_cnt++;
                        SetResultCall(RESULT_CALL.Занято_на_вхд, Constants.Busy_SKPV);
                    }
                    string s = bOver ? "BusyOver" : "Busy";
                    Calc.SetResult(s + "_Delay_s", "", Calc.Signal_Del_s);
                    Calc.SetResult(s + "_Freq_Hz", "", Calc.Signal_Frq_Hz);
                    Calc.SetResult(s + "_Signal_dBm", "", Calc.Signal_Lev_dBm);
                    Calc.SetResult(s + "_Period_s", "", Calc.Signal_Prd_s);
                    // A flag of 2 or 3 keeps the set-up tone search off. The return skips the AO
                    // and timeout checks for this block.
                    SigAqs_rcgn_Flg = bOver ? 2 : 3;
                    return;
                }
                //Поиск ответа АО: одна посылка в полосе AT3
                tmp = Calc.PulseDetct(Calc.SigAT3_Tim_s, Calc.SigAT3_Frq_Hz, Calc.SigAT3_Lev_dBm, Calc.SigAT3_SNR_dB,
                   Calc.SigAT3_sz, data.Gen_Pulse_ms / 1000f + 1f, Calc.SigRcgnAT3_SNR_dB, Calc.SigRcgnAT3__dF_Hz, 1);
                // частота в пределах SigRcgnAT3__dF_Hz, длительность 0.75..1.35 заданной
                if (tmp == 1 && Math.Abs(Calc.Signal_Frq_Hz - data.Gen_F[0]) < Calc.SigRcgnAT3__dF_Hz
                    && Calc.Signal_Lev_dBm > data.Gen_L[0]
                    && Calc.Signal_Dur_s > 0.75f * data.Gen_Pulse_ms / 1000f && Calc.Signal_Dur_s < 1.35f * data.Gen_Pulse_ms / 1000f)
                {
                    //Перехожу на следующую фазу
                    this.NextPhase(data);

                    // NextPhase has already been called, but the figures come from the same
                    // detection. Example with Gen_Pulse_ms = 1000: the search window is 2 s and
                    // the duration must lie strictly between 0.75 and 1.35 s.
                    Calc.AO_Signal_Fal_s = Calc.Signal_Fal_s;
                    Calc.SetResult("AO_Delay_s", "Class_AO_Delay", Calc.Signal_Del_s);
                    Calc.SetResult("AO_Freq_Hz", "", Calc.Signal_Frq_Hz);
                    Calc.SetResult("AO_Signal_dBm", "", Calc.Signal_Lev_dBm);
                    Calc.SetResult("AO_SNR_dB", "", Calc.Signal_SNR_dB);
                    Calc.SetResult("AO_Pulse1_s", "", Calc.Signal_Dur_s);
                    // An answer with no set-up tone before it still moves on to the next phase,
                    // but it is counted and recorded as such.
                    if (SigAqs_rcgn_Flg == 0)
                    {
                        //Фиксация прихода АО без СКПВ
                        Calc._ClQual_Param.Count_No_SKPV_is_AO_cnt++;
                        Calc._ClQual_Param.No_SKPV = true;
                        SetResultCall(RESULT_CALL.NO_SKPV_is_AO, Constants.No_SKPV_is_AO);
                    }
                    // Example: 1000 ms + 200 ms + a fall at 3.25 s gives 4450 ms. The cast
                    // truncates any fraction of a millisecond.
                    CommonData.Setting.SyncSignal_timeStart_ms = CommonData.Setting.CODEC_timeStart_ms
                        + CommonData.Setting.Delta_CODEC_timeStart_ms + (int)(Calc.Signal_Fal_s * 1000);
                }
                //Окончание исполнения по тайм-ауту
                if (tmp == -1)
                {
                    // PulseDetct returns -1 on timeout. The AO branch needs 1, so only one of the
                    // two branches can run; a busy result has already returned.
                    this.BreakSeans(data);
                    Calc._ClQual_Param.Count_LossCalls_cnt++;
                    Calc._ClQual_Param.bEndSeans = true;
                    Calc._ClQual_Param.Count_Calls_cnt = CommonData.Setting.curr_cnt;

                    if (SigAqs_rcgn_Flg == 0)
                    {
                        Calc._ClQual_Param.Count_No_SKPV_No_AO_cnt++;
                        Calc._ClQual_Param.No_SKPV = true;
                        SetResultCall(RESULT_CALL.NO_SKPV_No_AO, Constants.No_SKPV_No_AO);
                    }
                    else
                    {
                        Calc._ClQual_Param.Count_is_SKPV_No_AO_cnt++;
                        SetResultCall(RESULT_CALL.is_SKPV_No_AO, Constants.is_SKPV_No_AO);
                    }
                }
            }// Номер фазы
        }

        private static void SetResultCall(RESULT_CALL res, string str)
        {
            Calc._ClQual_Param.Result_Call = res;
            // The text goes into the first element of the Result_Call value, and only when that
            // result is registered; the enum is always stored.
            if (CommonData.MetPar.Val["Result_Call"] != null) ((object[])((CommonData.Result)(CommonData.MetPar.Val["Result_Call"])).Res.Val)[0] = str;
        }
    }
}
