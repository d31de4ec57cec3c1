/*
 * Call-progress measurement steps classify the outcome of one test call from the analyser's audio.
 * Three classes share the Calc, Setting, MetPar and DataSignal state they get from Met_, and each
 * one is prepared by ResettingSignal before Measure is called once per measurement interval.
 * Met_SKPV_TDA9 runs a tone chart and a DTMF-band chart. It looks for the SKPV pulse, for busy or
 * overload tones and for the TDA9 DTMF answer, and it ends the session on a tone or when its DTMF
 * time budget runs out. Met_BUSY waits for the busy tone after the call, and Met_ENDCALL books the
 * call as completed.
 */
using System;
using FTDI_Device;
using Signal_Processing;
using CommonData;


namespace Meter
{
    /// <summary>
    /// Each call of Measure can set one outcome: SKPV found with or without TDA9, TDA9 without
    /// SKPV, overload or busy on the incoming side, or a timeout. The outcome is written to
    /// _ClQual_Param and to the "Result_Call" text result.
    /// </summary>
    public class Met_SKPV_TDA9 : Met_
    {
        #region Переменные
        // Флаг распознавания сигнала АО с/без СКПВ
        int SigAqs_rcgn_Flg;
        // Флаг последней выборки
        int SigAqs_Left_Flg;
        // накопитель времени работы распознавания сигнала DTMF
        float DTMF_rcgn_all_s;
        // Флаг распознавания ответа TDA9
        bool TDA9_rcgn_Flg;
        #endregion

        public Met_SKPV_TDA9()
        {
        }

        /// <summary>
        /// инициализация класса
        /// </summary>
        /// <param name="_data">данные шага</param>
        public void ResettingSignal(Signal _data)
        {
            // Reset runs before the fields are set, because DataSignal.Timer_s is read just below
            // to size the DTMF budget.
            Reset(_data);
            // флаг распознавания сигнала АО с/без СКПВ
            SigAqs_rcgn_Flg = 0;
            // флаг последней выборки
            SigAqs_Left_Flg = 0;
            // Таймер задержки распознавания сигнала Занято и Перегрузка на вызывающей стороне
            Calc.SigRcgnBusyDelay_s = 0;
            // накопитель времени работы распознавания сигнала DTMF
            DTMF_rcgn_all_s = DataSignal.Timer_s - 2;
            TDA9_rcgn_Flg = false;
            // состояние распознавания сигнала DTMF
            Calc.DTMF_sz = -1;
            // флаг инициализации процесса распознавания сигнала DTMF
            Calc.DTMF_0_rcgn_InitFlag = 0;

            // The cycle state is cleared only on an active start, so a passive start keeps the
            // state it already has.
            if (!Setting.bPassiveStart)
                DataSignal.CYCLE_STATE_Signal = CYCLE_STATE.CYCLE_STATE_NONE;

            Setting.SyncSignal_timeStart_ms = 0;
        }

        /// <summary>
        /// Измерения
        /// </summary>
        /// <param name="data">Данные шага</param>
        public override void Measure(TStepPhase data)
        {
            // base.Measure comes first: T_s, dF_Hz and the fresh FFT used below are read right
            // after it.
            base.Measure(data);
            // таймер задержки распознавания сигнала Занято и Перегрузка на вызывающей стороне
            Calc.SigRcgnBusyDelay_s += T_s;

            // суммарное время шага измерения
            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s, null);

            // вычисление спектра
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

            // Met_BUSY adds AO_Signal_Fal_s to its busy delay, and this step clears it on every
            // call.
            Calc.AO_Signal_Fal_s = 0;

            // распознаем команду  01
            int is_TDA9 = Calc.DTMF_01_rcgn();

            //анализ  сигнала
            //получаем мгнавение амплитуды звукового сигнала
            //m_ADC[0,1..15] - звук 1 
            //m_ADC[1,1..15] - звук 2 
            Calc.SigAqs_sz = Calc.TimeChartADC(Setting.Analyzer_param.M_ADC, Setting.Analyzer_param.M_ADC_sz, Setting.Analyzer_param.Fs_Hz,
                Calc.SigAqs_frm_sz, 300f, SigVFC_Fmax_Hz,
                300f, 650f,
                ref  Calc.SigAqs_Tim_s, ref  Calc.SigAqs_Frq_Hz, ref  Calc.SigAqs_Lev_dBm, ref  Calc.SigAqs_SNR_dB,
                Calc.SigAqs_sz, Calc.SigAqs_sz_max);
            // вычисляем мгновения для DTMF 01
            float fDTMF_0_LF_begin_Hz = Calc.DTMF_LFnom_Hz[0] * 0.975f;
            // The DTMF chart's band is the lowest nominal low-group frequency minus 2.5% up to the
            // fourth high-group frequency plus 2.5%. If the low value were 697 Hz, the lower edge
            // would be about 679.6 Hz.
            float fDTMF_0_HF_end_Hz = Calc.DTMF_HFnom_Hz[3] * 1.025f;
            // Both charts share SigAqs_frm_sz and SigAqs_sz_max, so their points line up in time
            // and they are capped alike. The edges are passed negated, unlike the 300/650 Hz
            // limits of the tone chart.
            Calc.SigAT3_sz = Calc.TimeChartADC(Setting.Analyzer_param.M_ADC, Setting.Analyzer_param.M_ADC_sz, Setting.Analyzer_param.Fs_Hz,
                Calc.SigAqs_frm_sz, 300f, SigVFC_Fmax_Hz,
                -fDTMF_0_LF_begin_Hz, -fDTMF_0_HF_end_Hz,
                ref  Calc.SigAT3_Tim_s, ref  Calc.SigAT3_Frq_Hz, ref  Calc.SigAT3_Lev_dBm, ref  Calc.SigAT3_SNR_dB,
                Calc.SigAT3_sz, Calc.SigAqs_sz_max);

            // On the last phase of the step, the charts are built above but nothing is detected or
            // counted.
            if (data.numPhase != DataSignal.StepPhase.Count - 1)
            {
                // коррекция массива Сигнала
                if (SigAqs_Left_Flg == 0)
                {
                    // берем сообщения не раньше задержки кодека
                    float curr_s = Setting.Delta_CODEC_timeStart_ms / 1000f;
                    // The trim runs once, on the first call whose newest chart point lies past the
                    // codec start delay. SigAqs_Left_Flg then stays 1 until ResettingSignal.
                    if (Calc.SigAqs_Tim_s[Calc.SigAqs_sz - 1] > curr_s)
                    {
                        // The new point cap comes from five seconds less than the step timer, with
                        // a floor of 5 s. Timer_s = 8 gives 3, which is raised to 5.
                        float max_s = DataSignal.Timer_s - 5;
                        if (max_s < 5)
                            max_s = 5;
                        // t_ms holds the length of one frame in seconds, not milliseconds. With
                        // 0.064 s frames and max_s = 15, the cap is (int)(15 / 0.064) = 234
                        // points.
                        float t_ms = Calc.SigAqs_frm_sz / Setting.Analyzer_param.Fs_Hz;
                        Calc.SigAqs_sz_max = (int)(max_s / t_ms);
                        // Both charts are cut with the same cap and the same time curr_s, so they
                        // stay aligned.
                        Calc.SigAqs_sz = Calc.TimeChartLeft(ref Calc.SigAqs_Tim_s, ref Calc.SigAqs_Frq_Hz, ref Calc.SigAqs_Lev_dBm, ref Calc.SigAqs_SNR_dB, Calc.SigAqs_sz, Calc.SigAqs_sz_max, curr_s);
                        Calc.SigAT3_sz = Calc.TimeChartLeft(ref Calc.SigAT3_Tim_s, ref Calc.SigAT3_Frq_Hz, ref Calc.SigAT3_Lev_dBm, ref Calc.SigAT3_SNR_dB, Calc.SigAT3_sz, Calc.SigAqs_sz_max, curr_s);
                        SigAqs_Left_Flg = 1;
                    }
                }
                // получаем сумму всех сигналов
                Calc.TimeChartSumm();

                // оставляем только сигнал выше порога SNR
                Calc.SigSum_sz = Calc.TimeChartProc(ref Calc.SigSum_Tim_s, ref Calc.SigSum_Frq_Hz, ref Calc.SigSum_Lev_dBm, ref Calc.SigSum_SNR_dB, Calc.SigSum_sz, Calc.SigSum_SNRthresh_dB);
                // передаем в массивы манипных сигналов
                if (MetPar.Val["Freq_Hz_s"] != null)
                    Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_Frq_Hz, Calc.SigSum_sz, "Freq_Hz_s");
                // Each array is written only if its result was set up in MetPar.Val.
                if (MetPar.Val["Signal_dBm_s"] != null)
                    Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_Lev_dBm, Calc.SigSum_sz, "Signal_dBm_s");
                if (MetPar.Val["SNR_dB_s"] != null)
                    Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_SNR_dB, Calc.SigSum_sz, "SNR_dB_s");

                // SKPV is searched for only while nothing has been recognised. Once the flag is 1,
                // 2 or 3, this search stops.
                if (SigAqs_rcgn_Flg == 0)
                {
                    int n;
                    // Finding a pulse is not enough. n must be 1, and the pulse must last over 0.2
                    // s, repeat with a period over 2 s and be louder than -60 dBm.
                    n = Calc.PulseDetct(Calc.SigAqs_Tim_s, Calc.SigAqs_Frq_Hz, Calc.SigAqs_Lev_dBm, Calc.SigAqs_SNR_dB, Calc.SigAqs_sz,
                                              Calc.SigRcgnSKPV_Tim_s, Calc.SigRcgnSKPV_SNR_dB, Calc.SigRcgnSKPV__dF_Hz,
                                              2);
                    // не забываем границы проверить
                    if (n == 1
                                && Calc.Signal_Dur_s > 0.2f
                                && Calc.Signal_Prd_s > 2f
                                && Calc.Signal_Lev_dBm > -60f)
                    {
                        // Flag values: 0 nothing found, 1 SKPV found, 2 overload recorded, 3 busy
                        // recorded. The busy branches read value 1 to decide how the lost call is
                        // counted.
                        SigAqs_rcgn_Flg = 1;
                        // откладывает проверку "Занято и Перегрузка на вызывающей стороне:"
                        Calc.SigRcgnBusyDelay_s = -6f;
                        Calc.SetResult("SKPV_Delay_s", "", Calc.Signal_Del_s, null);
                        Calc.SetResult("SKPV_Freq_Hz", "", Calc.Signal_Frq_Hz, null);
                        Calc.SetResult("SKPV_Signal_dBm", "", Calc.Signal_Lev_dBm, null);
                        Calc.SetResult("SKPV_Pulse1_s", "", Calc.Signal_Dur_s, null);
                        Calc.SetResult("SKPV_Period_s", "", Calc.Signal_Prd_s, null);
                    }
                }

                // ищем сигнала "Перегрузка вх" и "Занято"
                int nb;
                // The busy search uses the same tone chart as the SKPV search, with the busy
                // templates and the last argument 3 instead of 2.
                nb = Calc.PulseDetct(Calc.SigAqs_Tim_s, Calc.SigAqs_Frq_Hz, Calc.SigAqs_Lev_dBm, Calc.SigAqs_SNR_dB, Calc.SigAqs_sz,
                                          Calc.SigRcgnBusy_Tim_s, Calc.SigRcgnBusy_SNR_dB, Calc.SigRcgnBusy__dF_Hz,
                                          3);
                // A busy or overload tone is accepted only once the delay timer is positive and
                // the level is above -60 dBm, and only until the TDA9 answer is recognised: the
                // busy tone that follows the far end's release is no lost call ("нет TDA9").
                if (nb == 1
                         && !TDA9_rcgn_Flg
                         && Calc.SigRcgnBusyDelay_s > 0
                         && Calc.Signal_Lev_dBm > -60f)
                {
                    // The pulse period picks the tone: from 0.2 up to 0.5 s is overload, and from
                    // 0.5 up to 2 s is busy. A period outside both windows still ends the session
                    // below, with no count added.
                    if (Calc.Signal_Prd_s >= 0.2 && Calc.Signal_Prd_s < 0.5)
                    {// Перегрузка вх.
                        // This branch calls BreakSeans here, and again after the branch ends.
                        BreakSeans(data);
                        Calc._ClQual_Param.Count_LossCalls_cnt++;
                        Calc._ClQual_Param.bEndSeans = true;
                        Calc._ClQual_Param.Count_Calls_cnt = Setting.curr_cnt;
                        // If SKPV was already seen, the lost call counts as "SKPV without TDA9"
                        // rather than as an overload.
                        if (SigAqs_rcgn_Flg == 1)
                        {
                            Calc._ClQual_Param.Count_is_SKPV_No_TDA9_cnt++;
                            Calc._ClQual_Param.Result_Call = RESULT_CALL.Res_is_SKPV_No_TDA9;
                            if (MetPar.Val["Result_Call"] != null)
                                ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Есть СКПВ, нет TDA9";
                        }
                        else
                        {
                            Calc._ClQual_Param.Count_OverBusy_SKPV_cnt++;
                            Calc._ClQual_Param.Result_Call = RESULT_CALL.Res_OverBusy_SKPV;
                            if (MetPar.Val["Result_Call"] != null)
                                ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Перегрузка на Вхд.";
                        }
                        if (SigAqs_rcgn_Flg == 1)
                        {
                            // After SKPV, the delay is replaced by -1E+08. Met_BUSY treats this as
                            // "no value" before it derives a disconnect time.
                            Calc.Signal_Del_s = -1E+08f;
                        }
                        Calc.SetResult("BusyOver_Delay_s", "", Calc.Signal_Del_s, null);
                        Calc.SetResult("BusyOver_Freq_Hz", "", Calc.Signal_Frq_Hz, null);
                        Calc.SetResult("BusyOver_Signal_dBm", "", Calc.Signal_Lev_dBm, null);
                        Calc.SetResult("BusyOver_Period_s", "", Calc.Signal_Prd_s, null);
                        SigAqs_rcgn_Flg = 2;
                    }

                    // This branch mirrors the overload branch, with the busy counters and results
                    // and flag value 3.
                    if (Calc.Signal_Prd_s >= 0.5 && Calc.Signal_Prd_s < 2d)
                    {// Занято
                        Calc._ClQual_Param.Count_LossCalls_cnt++;
                        Calc._ClQual_Param.bEndSeans = true;
                        Calc._ClQual_Param.Count_Calls_cnt = Setting.curr_cnt;
                        if (SigAqs_rcgn_Flg == 1)
                        {
                            Calc._ClQual_Param.Count_is_SKPV_No_TDA9_cnt++;
                            Calc._ClQual_Param.Result_Call = RESULT_CALL.Res_is_SKPV_No_TDA9;
                            if (MetPar.Val["Result_Call"] != null)
                                ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Есть СКПВ, нет TDA9";
                        }
                        else
                        {
                            Calc._ClQual_Param.Count_Busy_SKPV_cnt++;
                            Calc._ClQual_Param.Result_Call = RESULT_CALL.Res_Busy_SKPV;
                            if (MetPar.Val["Result_Call"] != null)
                                ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Занято на Вхд.";
                        }
                        if (SigAqs_rcgn_Flg == 1)
                        {
                            Calc.Signal_Del_s = -1E+08f;
                        }
                        Calc.SetResult("Busy_Delay_s", "", Calc.Signal_Del_s, null);
                        Calc.SetResult("Busy_Freq_Hz", "", Calc.Signal_Frq_Hz, null);
                        Calc.SetResult("Busy_Signal_dBm", "", Calc.Signal_Lev_dBm, null);
                        Calc.SetResult("Busy_Period_s", "", Calc.Signal_Prd_s, null);
                        SigAqs_rcgn_Flg = 3;
                    }
                    // Every accepted busy or overload detection ends the session and returns. The
                    // TDA9 check and the DTMF budget are then skipped for this call.
                    BreakSeans(data);
                    return;
                }

                // Finding TDA9 does not return early. The DTMF timeout below is still counted down
                // in this same call, from a budget that no longer runs out.
                if (is_TDA9 == 2) //распознали командные  01,11 12,21,22
                {//Есть TDA9
                    // Setting TDA9_rcgn_Flg stops any later busy tone from being counted as a lost
                    // call.
                    TDA9_rcgn_Flg = true;
                    data.NextPhase = -1; // конец цикла измерений, переходим на следующий шаг
                    // The wait is the DTMF sync time plus fifteen pulse-and-pause periods plus
                    // 1000 ms. If pulse and pause were 40 ms each, that would be sync + 1200 +
                    // 1000 ms.
                    NextPhaseDelay(data, Calc.DTMF_sync_tm_ms + 15 * (CommonData.DTMF_Modem.Gen_Pulse_ms + CommonData.DTMF_Modem.Gen_Pause_ms) + 1000); // задержка
                    // Once TDA9 is found, the DTMF budget no longer runs out.
                    DTMF_rcgn_all_s = float.MaxValue;
                    // TDA9 without an earlier SKPV is booked as "no SKPV, TDA9 present". If SKPV
                    // was seen, no outcome is set here.
                    if (SigAqs_rcgn_Flg == 0) //распознали командные  01,11 12,21,22 и не получили ответ на нашу команду 25
                    {//Нет СКПВ, есть TDA9
                        Calc._ClQual_Param.Count_No_SKPV_is_TDA9_cnt++;
                        Calc._ClQual_Param.No_SKPV = true;
                        Calc._ClQual_Param.Result_Call = RESULT_CALL.Res_No_SKPV_is_TDA9;
                        if (MetPar.Val["Result_Call"] != null)
                            ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Нет СКПВ, есть TDA9";
                    }
                }

                // The budget is counted down only on phases before the last one. When it reaches
                // zero, the call is lost, and SigAqs_rcgn_Flg decides whether SKPV was present.
                DTMF_rcgn_all_s -= T_s;
                if (DTMF_rcgn_all_s <= 0)
                {
                    BreakSeans(data);
                    Calc._ClQual_Param.Count_LossCalls_cnt++;
                    Calc._ClQual_Param.bEndSeans = true;
                    Calc._ClQual_Param.Count_Calls_cnt = Setting.curr_cnt;
                    if (SigAqs_rcgn_Flg == 0)
                    {//Нет СКПВ, Нет TDA9
                        Calc._ClQual_Param.Count_No_SKPV_No_TDA9_cnt++;
                        Calc._ClQual_Param.No_SKPV = true;
                        Calc._ClQual_Param.Result_Call = RESULT_CALL.Res_No_SKPV_No_TDA9;
                        if (MetPar.Val["Result_Call"] != null)
                            ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Нет СКПВ, нет TDA9";
                        return;
                    }
                    else
                    {//Есть СКПВ, Нет TDA9
                        Calc._ClQual_Param.Count_is_SKPV_No_TDA9_cnt++;
                        Calc._ClQual_Param.Result_Call = RESULT_CALL.Res_is_SKPV_No_TDA9;
                        if (MetPar.Val["Result_Call"] != null)
                            ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Есть СКПВ, нет TDA9";
                    }
                }
            }
        }


    }

    /// <summary>
    ///  определяет занято(Занято Перегрузка)
    /// </summary>
    public class Met_BUSY : Met_
    {
        // массив тона ответа
        float[] SigAqs_Tim_s;
        /// <summary>
        /// These four arrays are parallel to SigAqs_Tim_s. They go by ref to TimeChartADC together
        /// with SigAqs_sz, so the count and the arrays change together.
        /// </summary>
        float[] SigAqs_Frq_Hz;
        float[] SigAqs_Lev_dBm;
        float[] SigAqs_SNR_dB;
        // частота мгнавения, и значения на выходе массивов
        int SigAqs_frm_sz;
        int SigAqs_sz; // сколько послучили точек значений
        int SigAqs_sz_max; // максимальное количество точек в массиве значений

        public Met_BUSY()
        {
        }

        public void ResettingSignal(Signal _data)
        {
            // Unlike Met_SKPV_TDA9, this step sets its cycle state to Busy whether or not the
            // start is passive.
            Reset(_data);
            DataSignal.CYCLE_STATE_Signal = CYCLE_STATE.Busy;
            SigAqs_frm_sz = 512;
            SigAqs_sz = 0;
            // The cap is the step timer minus 2 s, never less than zero, divided by the frame
            // length. Timer_s = 12 with 0.064 s frames gives (int)(10 / 0.064) = 156 points.
            // Timer_s ≤ 2 gives 0.
            float f = DataSignal.Timer_s - 2;
            if (f < 0)
                f = 0;
            SigAqs_sz_max = (int)(f / (SigAqs_frm_sz / Setting.Analyzer_param.Fs_Hz));

            Setting.SyncSignal_timeStart_ms = 0;
            // явный признак отсутствия сигнала для вычисления звонка далее
            Calc._ClQual_Param.No_Busy = false;
        }

        /// <summary>
        /// The same chart-and-publish sequence as Met_SKPV_TDA9 runs here, with only the 300–650 Hz
        /// tone chart. It is held in this object's own arrays rather than in Calc.
        /// </summary>
        public override void Measure(TStepPhase data)
        {
            // Переобразования времени измерения
            base.Measure(data);
            // суммарное время шага измерения
            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s, null);

            // вычисление спектра
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

            // This flag is set to true on every call, and Met_ENDCALL sets it too.
            FT_Common.bAccessCheckOverLoading = true;

            //анализ  сигнала
            SigAqs_sz = Calc.TimeChartADC(Setting.Analyzer_param.M_ADC, Setting.Analyzer_param.M_ADC_sz, Setting.Analyzer_param.Fs_Hz,
                SigAqs_frm_sz, 300f, SigVFC_Fmax_Hz,
                300f, 650f,
                ref  SigAqs_Tim_s, ref  SigAqs_Frq_Hz, ref  SigAqs_Lev_dBm, ref  SigAqs_SNR_dB,
                SigAqs_sz, SigAqs_sz_max);
            //анализ  сигнала
            Calc.SigSum_sz = Calc.TimeChartCopy(ref  SigAqs_Tim_s, ref  SigAqs_Frq_Hz, ref  SigAqs_Lev_dBm, ref  SigAqs_SNR_dB, SigAqs_sz);
            // The copy fills the SigSum arrays from this step's chart. The SNR threshold then
            // trims them, and only those points are published.
            Calc.SigSum_sz = Calc.TimeChartProc(ref Calc.SigSum_Tim_s, ref Calc.SigSum_Frq_Hz, ref Calc.SigSum_Lev_dBm, ref Calc.SigSum_SNR_dB, Calc.SigSum_sz, Calc.SigSum_SNRthresh_dB);

            if (MetPar.Val["Freq_Hz_s"] != null)
                Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_Frq_Hz, Calc.SigSum_sz, "Freq_Hz_s");
            if (MetPar.Val["Signal_dBm_s"] != null)
                Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_Lev_dBm, Calc.SigSum_sz, "Signal_dBm_s");
            if (MetPar.Val["SNR_dB_s"] != null)
                Calc.SetArr(Calc.SigSum_Tim_s, Calc.SigSum_SNR_dB, Calc.SigSum_sz, "SNR_dB_s");

            int n;
            // ищем сигнала "Перегрузка вх" и "Занято"
            n = Calc.PulseDetct(SigAqs_Tim_s, SigAqs_Frq_Hz, SigAqs_Lev_dBm, SigAqs_SNR_dB, SigAqs_sz,
                                      Calc.SigRcgnBusy_Tim_s, Calc.SigRcgnBusy_SNR_dB, Calc.SigRcgnBusy__dF_Hz,
                                      3);
            // One window from 0.2 up to 2 s takes in both the overload and busy periods that
            // Met_SKPV_TDA9 tells apart. Here both are recorded as busy.
            if (n == 1
                     && Calc.Signal_Lev_dBm > -60f
                     && Calc.Signal_Prd_s >= 0.2f
                     && Calc.Signal_Prd_s < 2f)
            {// Занято
                BreakPhase(data);
                // The busy delay is counted from the AO signal's fall. With a fall at 1.5 s and a
                // pulse delay of 2.0 s, the delay is 3.5 s.
                float f = Calc.AO_Signal_Fal_s + Calc.Signal_Del_s;
                Calc.SetResult("Busy_Delay_s", "Class_Busy_Delay", f, null);
                float fTm_DisConnect = -1E+08f;
                // The disconnect time is derived only when the delay is not the -1E+08 marker.
                // With f = 3.5 and pause_after_AO = 1, it is 2.5 s.
                if (f != -1E+08f)
                    fTm_DisConnect = f - Calc.pause_after_AO;
                Calc.SetResult("Tm_DisConnect", "Class_Tm_DisConnect", fTm_DisConnect, null);
                Calc.SetResult("Busy_Freq_Hz", "", Calc.Signal_Frq_Hz, null);
                Calc.SetResult("Busy_Signal_dBm", "", Calc.Signal_Lev_dBm, null);
                Calc.SetResult("Busy_Period_s", "", Calc.Signal_Prd_s, null);
            }

            // если не нашли импулсов "занято"
            if (n == -1)
            {
                Calc._ClQual_Param.Count_No_Busy_cnt++;
                // явный признак отсутствия сигнала для вычисления звонка далее
                Calc._ClQual_Param.No_Busy = true;

                BreakPhase(data);
                Calc._ClQual_Param.Result_Call = RESULT_CALL.No_Busy;
                if (MetPar.Val["Result_Call"] != null)
                    ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Нет сигнала Отбой";
            }
        }
    }

    public class Met_ENDCALL : Met_
    {
        public Met_ENDCALL()
        {
        }

        public void ResettingSignal(Signal _data)
        {
            // A call reaching this step is booked as completed. Count_Calls_cnt is always updated,
            // but the access counter and the end-of-session flag change only on an active start.
            Reset(_data);
            Setting.SyncSignal_timeStart_ms = 0;
            // значимый признак звонка
            Calc._ClQual_Param.Count_Calls_cnt = Setting.curr_cnt;
            if (!Setting.bPassiveStart)
            {
                Calc._ClQual_Param.Count_AccessCalls_cnt++;
                Calc._ClQual_Param.bEndSeans = true;
            }
            Calc._ClQual_Param.Result_Call = RESULT_CALL.AccessCall;
            if (MetPar.Val["Result_Call"] != null)
                ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Вызов состоялся";

            // On a passive start, the real cycle start is taken from Environment.TickCount. The
            // End_Call state is set only when curTask is 30.
            if (Setting.bPassiveStart)
            {
                Setting.StartRealCycle = Environment.TickCount;
                if (Setting.curTask == 30)
                    DataSignal.CYCLE_STATE_Signal = CYCLE_STATE.End_Call;
            }
        }

        /// <summary>
        /// This Measure does not call base.Measure and builds no spectrum or chart. It only adds
        /// T_s to the step timer, publishes it and sets the flag.
        /// </summary>
        public override void Measure(TStepPhase data)
        {
            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s, null);

            FT_Common.bAccessCheckOverLoading = true;
        }
    }
}
