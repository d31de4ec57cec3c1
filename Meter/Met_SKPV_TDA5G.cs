/*
 * Detects the outcome of a dialed call from two frequency time charts that share the Calc buffers.
 * The SigAqs chart (300–650 Hz) is searched for the SKPV tone and for busy or overload tones. The
 * SigAT3 chart (SigSyn band) is searched for the return-channel tone near 1800 Hz. Once per
 * signal, both charts are trimmed at the dialing-start offset that Met_CALLNUMER records. Each
 * outcome either advances the phase or aborts the session, and it updates the call-quality
 * counters, Result_Call and the published values. ResettingSignal must run before Measure, because
 * Measure relies on the flags and the busy delay it clears.
 */
using System.Windows.Forms;
using CommonData;


namespace Meter
{
    /// <summary>
    /// Измерение - Детектирование набора номера в канале по СКПВ (ГОСТ 11428-80) и сигналу TDA5G
    /// </summary>
    /// 
    public class Met_SKPV_TDA5G : Met_
    {
        /// <summary>
        /// Besides 0 and 1, Measure sets this to 2 after an overload and to 3 after a busy tone.
        /// Any nonzero value counts as "SKPV seen" in the return-channel and timeout branches.
        /// </summary>
        private int SigAqs_rcgn_Flg; //0 - не опознан, 1 - опознан
        private int SigAqs_Left_Flg; //0 - нет, 1 - выборка отсечена на левом краю
        
        public Met_SKPV_TDA5G() : base() { }
        public void ResettingSignal(CommonData.Signal _data)
        {
            base.Reset(_data);

            // Both flags restart at 0, so SKPV recognition and left-edge trimming can happen again
            // for the new signal.
            SigAqs_rcgn_Flg = 0;
            SigAqs_Left_Flg = 0;

            // Starting at 0 means the first Measure makes the busy delay positive, so busy
            // detection is active from the start until SKPV is recognized.
            Calc.SigRcgnBusyDelay_s = 0;
            DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.UNKNOWN;
            CommonData.Setting.SyncSignal_timeStart_ms = 0;
        }

        public override void Measure(CommonData.TStepPhase data)
        {
            base.Measure(data);
            // The busy delay grows by T_s on every call. Recognizing SKPV sets it to −6, which
            // suppresses busy checks for 6 s of accumulated steps, for example 12 calls when T_s =
            // 0.5.
            Calc.SigRcgnBusyDelay_s += T_s;
            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s);

            //Частотный спектр синхросигнала
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * (float)8.0);
            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);
            //Время, частота, спектр, СКШ в полосе сигнала v.11
            Calc.AO_Signal_Fal_s = 0;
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
            // Same frame size and cap as the SigAqs chart, but the band is SigSyn_Fmin_Hz to
            // SigSyn_Fmax_Hz, where the return-channel tone is looked for.
            Calc.SigAT3_sz = Calc.TimeChartADC(
                CommonData.Setting.Analyzer_param.M_ADC,
                CommonData.Setting.Analyzer_param.M_ADC_sz,
                CommonData.Setting.Analyzer_param.Fs_Hz,
                Calc.SigAqs_frm_sz,
                300.0f,
                SigVFC_Fmax_Hz,
                SigSyn_Fmin_Hz,
                SigSyn_Fmax_Hz,
                ref Calc.SigAT3_Tim_s,
                ref Calc.SigAT3_Frq_Hz,
                ref Calc.SigAT3_Lev_dBm,
                ref Calc.SigAT3_SNR_dB,
                Calc.SigAT3_sz,
                Calc.SigAqs_sz_max);
            // No detection runs in the signal's last step. Only the timer, spectrum and charts are
            // updated there.
            if (data.numPhase != DataSignal.StepPhase.Count - 1)
            {
                int tmp;

                // Отсечение измерения СКПВ при открытии ПП-27 - левый край
                if(SigAqs_Left_Flg==0)
                {
                    // The offset is converted from milliseconds to seconds, for example 3200 ms to
                    // 3.2 s.
                    float indx_start = CommonData.Setting.Delta_CODEC_timeStart_ms / 1000.0f;  // Время, по которому отбрасываем сегменты по времени
                    // Trimming waits until the chart extends past the cutoff. The check reads the
                    // last entry, so it depends on TimeChartADC having produced at least one
                    // frame.
                    if (Calc.SigAqs_Tim_s[Calc.SigAqs_sz-1] > indx_start)
                    { 
                        //Добавка на буфер записи окна 512 мсек // v.6.20
                        float dt = (DataSignal.Timer_s - 5.0f);
                        if (dt < 5.0)
                            dt = 5.0f;
                        float indx_frm = (float)(Calc.SigAqs_frm_sz) / CommonData.Setting.Analyzer_param.Fs_Hz;
                        // The cap is recomputed with the same formula as Met_CALLNUMER, but using
                        // the stored frame size.
                        Calc.SigAqs_sz_max = (int)(dt / indx_frm);


                        // Both charts are cut at the same cutoff with the same cap, and the
                        // returned counts replace the old ones. Setting the flag below ensures
                        // this runs once per signal.
                        Calc.SigAqs_sz = Calc.TimeChartLeft(
                          ref Calc.SigAqs_Tim_s, ref Calc.SigAqs_Frq_Hz, ref Calc.SigAqs_Lev_dBm, ref Calc.SigAqs_SNR_dB,
                          Calc.SigAqs_sz, Calc.SigAqs_sz_max, indx_start);
                        Calc.SigAT3_sz = Calc.TimeChartLeft(
                          ref Calc.SigAT3_Tim_s, ref Calc.SigAT3_Frq_Hz, ref Calc.SigAT3_Lev_dBm, ref Calc.SigAT3_SNR_dB,
                          Calc.SigAT3_sz, Calc.SigAqs_sz_max, indx_start);

                        SigAqs_Left_Flg = 1;
                    }

                }
                // Объединение времен T с СКПВ и айАРТ
                Calc.TimeChartSumm();

                //Детектирование ТЧ сигналов
                Calc.SigSum_sz = Calc.TimeChartProc(
                    ref Calc.SigSum_Tim_s,
                    ref Calc.SigSum_Frq_Hz,
                    ref Calc.SigSum_Lev_dBm,
                    ref Calc.SigSum_SNR_dB,
                    Calc.SigSum_sz,
                    Calc.SigSum_SNRthresh_dB);

                // Each merged series is published only if its parameter is registered in
                // MetPar.Val.
                if (CommonData.MetPar.Val["Freq_Hz_s"] != null) Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_Frq_Hz, Calc.SigSum_sz,"Freq_Hz_s"); 
                if (CommonData.MetPar.Val["Signal_dBm_s"] != null) Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_Lev_dBm, Calc.SigSum_sz,"Signal_dBm_s"); 
                if (CommonData.MetPar.Val["SNR_dB_s"] != null) Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_SNR_dB, Calc.SigSum_sz,"SNR_dB_s");

                //Поиск сигнала в окне СКПВ
                if (SigAqs_rcgn_Flg == 0)
                {
                    // The SKPV search runs only while nothing has been recognized. It reads the
                    // Signal_* results that this PulseDetct call leaves in Calc, so every check
                    // below must read them right after its own call.
                    tmp = Calc.PulseDetct(Calc.SigAqs_Tim_s, Calc.SigAqs_Frq_Hz, Calc.SigAqs_Lev_dBm, Calc.SigAqs_SNR_dB,
                       Calc.SigAqs_sz, Calc.SigRcgnSKPV_Tim_s, Calc.SigRcgnSKPV_SNR_dB, Calc.SigRcgnSKPV__dF_Hz,2);
                    
                    // Acceptance requires a pulse longer than 0.2 s, a period longer than 2 s and
                    // a level above −60 dBm.
                    if (tmp == 1 && Calc.Signal_Dur_s > 0.2f && Calc.Signal_Prd_s > 2.0 && Calc.Signal_Lev_dBm > -60.0)
                    {
                        //Сигнал опознан и фиксируется в измерении
                        SigAqs_rcgn_Flg = 1;
                        // The −6 is the busy-suppression window described at the accumulation
                        // above.
                        Calc.SigRcgnBusyDelay_s = (float)(-(6.0));
                        Calc.SetResult("SKPV_Delay_s", "", Calc.Signal_Del_s);
                        Calc.SetResult("SKPV_Freq_Hz", "", Calc.Signal_Frq_Hz);
                        Calc.SetResult("SKPV_Signal_dBm", "", Calc.Signal_Lev_dBm);
                        Calc.SetResult("SKPV_Pulse1_s", "", Calc.Signal_Dur_s);
                        Calc.SetResult("SKPV_Period_s", "", Calc.Signal_Prd_s);
                    }
                }
                //Проверка сигнала "Гудок", "Занято" или "ОС"
                tmp = Calc.PulseDetct(Calc.SigAqs_Tim_s, Calc.SigAqs_Frq_Hz, Calc.SigAqs_Lev_dBm, Calc.SigAqs_SNR_dB,
                   Calc.SigAqs_sz, Calc.SigRcgnBusy_Tim_s, Calc.SigRcgnBusy_SNR_dB, Calc.SigRcgnBusy__dF_Hz,3);
                // Busy checks run only while the busy delay is positive and the level is above −60
                // dBm. The period picks the outcome: 0.2–0.5 s is overload, 0.5–2.0 s is busy, and
                // anything outside, including exactly 2.0 s, is ignored.
                if (tmp == 1 && Calc.SigRcgnBusyDelay_s > 0.0f && Calc.Signal_Lev_dBm > -60.0)
                {
                    if (Calc.Signal_Prd_s >= 0.2 && Calc.Signal_Prd_s < 0.5)
                    {
                        //Перегрузка на входе
                        //Прервать исполнение с фиксацией отказов
                        this.BreakSeans(data);
                        Calc._ClQual_Param.Count_LossCalls_cnt++;
                        Calc._ClQual_Param.bEndSeans = true;
                        Calc._ClQual_Param.Count_Calls_cnt = CommonData.Setting.curr_cnt;
                        // If SKPV was already recognized, the failure is counted as "SKPV without
                        // TDA5G" instead of overload.
                        if (SigAqs_rcgn_Flg == 1) // v.6.6
                        {
                            Calc._ClQual_Param.Count_is_SKPV_No_TDA5G_cnt++;
                            Calc._ClQual_Param.Result_Call = RESULT_CALL.Нет_TDA5G_но_есть_СКПВ_гудок;
                            if (CommonData.MetPar.Val["Result_Call"] != null) ((object[])((CommonData.Result)(CommonData.MetPar.Val["Result_Call"])).Res.Val)[0] = "Есть СКПВ, нет TDA5G";
                        }
                        else
                        {
                            Calc._ClQual_Param.Count_OverBusy_SKPV_cnt++;
                            Calc._ClQual_Param.Result_Call = RESULT_CALL.Перегрузка_на_вхд;
                            if (CommonData.MetPar.Val["Result_Call"] != null) ((object[])((CommonData.Result)(CommonData.MetPar.Val["Result_Call"])).Res.Val)[0] = "Перегрузка на Вхд.";
                        }

                        if (SigAqs_rcgn_Flg == 1) //v.6.30
                            Calc.Signal_Del_s = -100000000; //Задержка от старта СКПВ не определена

                        Calc.SetResult("BusyOver_Delay_s", "", Calc.Signal_Del_s);
                        Calc.SetResult("BusyOver_Freq_Hz", "", Calc.Signal_Frq_Hz);
                        Calc.SetResult("BusyOver_Signal_dBm", "", Calc.Signal_Lev_dBm);
                        Calc.SetResult("BusyOver_Period_s", "", Calc.Signal_Prd_s);
                        // A nonzero flag stops the SKPV search on later calls.
                        SigAqs_rcgn_Flg = 2;
                    }
                    if (Calc.Signal_Prd_s >= 0.5 && Calc.Signal_Prd_s < 2.0)
                    {
                        //Занято на входе
                        //Прервать исполнение с фиксацией отказов
                        this.BreakSeans(data);
                        Calc._ClQual_Param.Count_LossCalls_cnt++;
                        Calc._ClQual_Param.bEndSeans = true;
                        Calc._ClQual_Param.Count_Calls_cnt = CommonData.Setting.curr_cnt;

                        // As with overload, an earlier SKPV turns a busy tone into "SKPV without
                        // TDA5G".
                        if (SigAqs_rcgn_Flg == 1)
                        {
                            Calc._ClQual_Param.Count_is_SKPV_No_TDA5G_cnt++;
                            Calc._ClQual_Param.Result_Call = RESULT_CALL.Нет_TDA5G_но_есть_СКПВ_гудок;
                            if (CommonData.MetPar.Val["Result_Call"] != null) ((object[])((CommonData.Result)(CommonData.MetPar.Val["Result_Call"])).Res.Val)[0] = "Есть СКПВ, нет TDA5G";
                        }
                        else
                        {
                            Calc._ClQual_Param.Count_Busy_SKPV_cnt++;
                            Calc._ClQual_Param.Result_Call = RESULT_CALL.Занято_на_вхд;
                            if (CommonData.MetPar.Val["Result_Call"] != null) ((object[])((CommonData.Result)(CommonData.MetPar.Val["Result_Call"])).Res.Val)[0] = "Занято на Вхд.";
                        }

                        if (SigAqs_rcgn_Flg == 1)  //v.6.30
                            Calc.Signal_Del_s = -100000000; //Задержка от старта СКПВ не определена

                        Calc.SetResult("Busy_Delay_s", "", Calc.Signal_Del_s);
                        Calc.SetResult("Busy_Freq_Hz", "", Calc.Signal_Frq_Hz);
                        Calc.SetResult("Busy_Signal_dBm", "", Calc.Signal_Lev_dBm);
                        Calc.SetResult("Busy_Period_s", "", Calc.Signal_Prd_s);
                        SigAqs_rcgn_Flg = 3;
                    }
                }
                //Поиск перехода на канал ОС
                tmp = Calc.PulseDetct(Calc.SigAT3_Tim_s, Calc.SigAT3_Frq_Hz, Calc.SigAT3_Lev_dBm, Calc.SigAT3_SNR_dB,
                   Calc.SigAT3_sz, Calc.SigRcgnOS_Tim_s, Calc.SigRcgnOS_SNR_dB, Calc.SigRcgnOS__dF_Hz,0);
                // The return-channel tone must lie strictly between 1750 and 1850 Hz and above −60
                // dBm. tmp is overwritten here, so the timeout test below reflects only this
                // search.
                if (tmp == 1 && Calc.Signal_Frq_Hz > 1750 && Calc.Signal_Frq_Hz < 1850 && Calc.Signal_Lev_dBm > -60.0) // v.6.20
                {
                    //Перехожу на следующую фазу
                    this.NextPhase(data);

                    // Advancing without any recognized signal is counted as "TDA5G without SKPV".
                    // A flag of 2 or 3 skips this count.
                    if (SigAqs_rcgn_Flg == 0)
                    {
                        //Фиксация прихода сигнала ОС без СКПВ
                        Calc._ClQual_Param.Count_No_SKPV_is_TDA5G_cnt++;
                        Calc._ClQual_Param.No_SKPV = true;
                        Calc._ClQual_Param.Result_Call = RESULT_CALL.Нет_СКПВ_но_есть_TDA5G_ОС;
                        if (CommonData.MetPar.Val["Result_Call"] != null) ((object[])((CommonData.Result)(CommonData.MetPar.Val["Result_Call"])).Res.Val)[0] = "Нет СКПВ, есть TDA5G";
                    }
                    // The absolute sync start is the codec start plus the dialing offset plus the
                    // detected delay in ms. For example, 10000 + 3200 + (int)(1.25 × 1000) gives
                    // 14450.
                    CommonData.Setting.SyncSignal_timeStart_ms = CommonData.Setting.CODEC_timeStart_ms
                        + CommonData.Setting.Delta_CODEC_timeStart_ms + (int)(Calc.Signal_Del_s * 1000);
                }
                //Окончание исполнения по тайм-ауту
                if (tmp == -1)
                {
                    //Прервать исполнение с фиксацией отказов
                    this.BreakSeans(data);
                    // A timeout from the return-channel search counts as a lost call, ends the
                    // session and records the current call count.
                    Calc._ClQual_Param.Count_LossCalls_cnt++;
                    Calc._ClQual_Param.bEndSeans = true;
                    Calc._ClQual_Param.Count_Calls_cnt = CommonData.Setting.curr_cnt;

                    // With flag 0 the result is "neither SKPV nor TDA5G". Any other flag value,
                    // including 2 or 3, takes the "SKPV without TDA5G" branch.
                    if (SigAqs_rcgn_Flg == 0)
                    {
                        Calc._ClQual_Param.Count_No_SKPV_No_TDA5G_cnt++;
                        Calc._ClQual_Param.No_SKPV = true;
                        Calc._ClQual_Param.Result_Call = RESULT_CALL.Нет_ни_СКПВ_ни_TDA5G;
                        if (CommonData.MetPar.Val["Result_Call"] != null) ((object[])((CommonData.Result)(CommonData.MetPar.Val["Result_Call"])).Res.Val)[0] = "Нет СКПВ, нет TDA5G";
                    }
                    else
                    {
                        Calc._ClQual_Param.Count_is_SKPV_No_TDA5G_cnt++;
                        Calc._ClQual_Param.Result_Call = RESULT_CALL.Нет_TDA5G_но_есть_СКПВ_гудок;
                        if (CommonData.MetPar.Val["Result_Call"] != null) ((object[])((CommonData.Result)(CommonData.MetPar.Val["Result_Call"])).Res.Val)[0] = "Есть СКПВ, нет TDA5G";
                    }
                }
            }// Номер фазы
        }
    }
}
