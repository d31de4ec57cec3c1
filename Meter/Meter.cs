/*
 * Measurement handlers derived from Met_ share one cycle: ResettingSignal prepares a signal,
 * ResettingPhase (where present) prepares each step, and Measure runs once per captured block,
 * calling Calc analyses and publishing values under fixed keys with Calc.SetResult. Every Measure
 * begins with base.Measure and then updates cur_T_s. The O132 and MTTS handlers gate their
 * analysis on sync recognition through Calc.RecgnSign in steps marked bSync, and either advance
 * the phase with aligned start times or delay analysis. Most working state lives in shared Calc
 * and CommonData members, so the Calc fields set by the resets must be in place before the first
 * Measure of a signal or phase.
 */
using System;


namespace Meter
{
/// <summary>
/// Measures a sine test tone per step and also builds level-indexed curves: one slot per step after
/// the first, with the step's generator level as X and SNR, SNRps and attenuation as Y.
/// </summary>
public class Met_O132: Met_{

    /// <summary>
    /// X axis of the per-step curves: the generator level Gen_L[0] of each step, written by
    /// ResettingPhase.
    /// </summary>
    public float[] Arr_dBm0;
    public float[] SNR_dB_dBm0;
    public float[] SNRps_dB_dBm0;
    public float[] AmplCh_dBm0_dBm0;

    public Met_O132() {
    }

    /// <summary>
    /// Must run before ResettingPhase and Measure, because both index the four arrays allocated
    /// here.
    /// </summary>
    public void ResettingSignal(CommonData.Signal _data) {
        Reset(_data);
        int Nph = 1;
        // Step 0 gets no slot, so N steps give N-1 slots; for example, 5 steps give 4 slots, while
        // 0 or 1 steps still give 1 so that the arrays are never empty.
        if (_data.StepPhase.Count > 1) Nph = _data.StepPhase.Count - 1;
        Arr_dBm0 = new float[Nph];
        SNR_dB_dBm0 = new float[Nph];
        SNRps_dB_dBm0 = new float[Nph];
        AmplCh_dBm0_dBm0 = new float[Nph];
        for (int x = 0; x < Nph; x++) {
            Arr_dBm0[x] = 0.0f;
            // -100000000 is the marker value that Measure also checks on SIN_Att_dB before
            // updating CorrAtt, so unmeasured steps carry it.
            SNR_dB_dBm0[x] = -100000000.0f;
            SNRps_dB_dBm0[x] = -100000000.0f;
            AmplCh_dBm0_dBm0[x] = -100000000.0f;
        }
        // Calc.SetArr is called only when MetPar holds an entry for the key.
        if (CommonData.MetPar.Val["SNR_dB_dBm0"] != null) Calc.SetArr(Arr_dBm0, SNR_dB_dBm0, Nph, "SNR_dB_dBm0");
        if (CommonData.MetPar.Val["SNRps_dB_dBm0"] != null) Calc.SetArr(Arr_dBm0, SNRps_dB_dBm0, Nph, "SNRps_dB_dBm0");
        if (CommonData.MetPar.Val["AmplCh_dBm0_dBm0"] != null) Calc.SetArr(Arr_dBm0, AmplCh_dBm0_dBm0, Nph, "AmplCh_dBm0_dBm0");
        // If the next step is a sync step, DataPhase switches to it, so the recognition window set
        // on the following line uses that step's Timer_ms.
        if (DataPhase.NextPhase > 0 && ((CommonData.TStepPhase)(_data.StepPhase[DataPhase.NextPhase])).bSync) DataPhase = (CommonData.TStepPhase)(_data.StepPhase[DataPhase.NextPhase]);
        // The window length is the phase timer in seconds, for example 5000 ms gives 5.0 s; this
        // handler passes 1 as the last argument, while Met_MTTS passes 0.
        Calc.RecgnSignSet(1.5f, DataPhase.Timer_ms / 1000f, -40.0f, 100.0f, 1);
    }

    public void ResettingPhase() {
        ResetPhase();
        if (DataSignal.currStepPhase > 0) {
            // Step n stores its level at slot n-1, matching the index Measure writes the step's
            // results to.
            Arr_dBm0[DataSignal.currStepPhase - 1] = DataPhase.Gen_L[0];
            if (DataSignal.currStepPhase - 1 > 0) {
                // From the second slot on, the ADC attenuation follows the step level corrected by
                // the last valid CorrAtt plus 6 dB; for example, Gen_L -10 and CorrAtt 3 give -7.
                Calc.SetAttAmplADC(DataPhase.Gen_L[0] - CorrAtt + 6.0f);
                DataPhase.Met_Max_L = Calc.FFT.idxM_scl_Vp1;
            }
        }
        // Clearing SIN_Main_Init makes the next SIN_Main_Rx call start from a fresh state for the
        // new phase.
        Calc.SIN_Main_Init = 0;
    }
			
    public override void Measure(CommonData.TStepPhase data) {
        int tm0 = Environment.TickCount;
        int tm1, tm2;
        base.Measure(data);
        cur_T_s += T_s;
        Calc.SetResult("Timer_s", "", cur_T_s);

// анализ спектра -----------------------

        Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
        Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

// контроль выашивания синхронизации ----

        t_s_Phase += T_s;
        // retCode persists between calls: RecgnSign is polled only while it is 0, and a 0 result
        // returns without analysis, so the step waits until recognition gives -1 or 1.
        if (data.bSync) {
            if (retCode == 0) {
                retCode = Calc.RecgnSign(data.Gen_F[0] - 20.0f, data.Gen_F[0], data.Gen_F[0], data.Gen_F[0] + 20.0f);
            }
            if (retCode == 0) {
                return;
            } else if (retCode == -1) {
                // A return of -1 stops the whole cycle and raises a message box through
                // Setting.bShowMessage, strMessage and strCapt.
                BreakCycle(data);
                CommonData.Setting.bShowMessage = true;
                CommonData.Setting.strMessage = "Нет синхросигнала.";
                CommonData.Setting.strCapt = "Исполнение прервано!";
                return;
            } else if (retCode == 1) {
                // Milliseconds from the recognition moment to now, rounded; for example, t_s_Phase
                // 2.5 s and Recgn_Tim_s 1.2 s give 1300.
                int tm = (int)(((t_s_Phase - Calc.Recgn_Tim_s) * 1000.0f) + 0.5);
                if (data.Gen_On == false) {
                    // With the generator off, the phase start is aligned to CODEC_timeStart_ms
                    // plus tm. The signal start adds the remaining signal time: Timer_s 60 and a
                    // phase Timer_ms of 5000 add 55000 ms.
                    CommonData.Setting.SyncPhase_timeStart_ms = CommonData.Setting.CODEC_timeStart_ms + tm;
                    NextPhase(data);
                    CommonData.Setting.SyncSignal_timeStart_ms = CommonData.Setting.CODEC_timeStart_ms + tm + (DataSignal.Timer_s * 1000L - data.Timer_ms);
                    return;
                } else {
                    // With the generator on, the phase stays active and analysis is postponed by
                    // tm, never by less than Dead_timeEnd_ms. Clearing bSync stops the recognition
                    // branch from running again.
                    if (tm < CommonData.Setting.Dead_timeEnd_ms) tm = CommonData.Setting.Dead_timeEnd_ms;
                    tm_shift_ms = tm;
                    data.bSync = false;
                }
            }                
        }
            
        // Blocks that arrive before the postponed start are skipped, so no result keys are updated
        // for them.
        if (t_s_Phase < tm_shift_ms / 1000.0f) {
            return;
        }

// анализ УПЧ    ------------------------

        tm0 = Environment.TickCount;
        Calc.SIN_Main_Rx(data.Gen_L[0], data.Gen_F[0]);
        Calc.SetResult("Freq_Hz", "Class_O132_Freq", Calc.SIN_Freq_Hz);
        Calc.SetResult("Signal_dBm", "Class_O132_Signal", Calc.SIN_Signal_dBm);
        Calc.SetResult("Att_dB", "Class_O132_Att", Calc.SIN_Att_dB);
        Calc.SetResult("Shift_Hz", "Class_O132_Shift", Calc.SIN_Shift_Hz);
        Calc.SetResult("Noise_dBm", "Class_O132_Noise", Calc.SIN_Noise_dBm);
        Calc.SetResult("NoisePs_dBm", "Class_O132_NoisePs", Calc.SIN_NoisePs_dBm);
        Calc.SetResult("SNR_dB", "Class_O132_SNR", Calc.SIN_SNR_dB);
        Calc.SetResult("SNRps_dB", "Class_O132_SNRps", Calc.SIN_SNRps_dB);
        // CorrAtt keeps the last valid attenuation; the marker value means no measurement and
        // leaves it unchanged for the next ResettingPhase.
        if (Calc.SIN_Att_dB != -100000000.0f) CorrAtt = Calc.SIN_Att_dB;
		
// анализ УПГ -------------------------

        tm1 = Environment.TickCount;
        Calc.SIN_HD___Rx();
        Calc.SetResult("K2_prc", "Class_O132_K2", Calc.SIN_K2_prc);
        Calc.SetResult("K3_prc", "Class_O132_K3", Calc.SIN_K3_prc);
        Calc.SetResult("K23_prc", "Class_O132_K23", Calc.SIN_K23_prc);
        Calc.SetResult("A2_dB", "Class_O132_A2", Calc.SIN_A2_dB);
        Calc.SetResult("A3_dB", "Class_O132_A3", Calc.SIN_A3_dB);
        Calc.SetResult("A23_dB", "Class_O132_A23", Calc.SIN_A23_dB);

// анализ фазового дрожания -------------

        tm2 = Environment.TickCount;
        Calc.SIN_Jitt_Rx();
        Calc.SetResult("Jph__4__20_deg", "Class_Jph__4__20_deg", Calc.SIN_Jph__4__20);
        Calc.SetResult("Jph_20_300_deg", "Class_Jph_20_300_deg", Calc.SIN_Jph_20_300);
        Calc.SetResult("Jph__4_300_deg", "Class_Jph__4_300_deg", Calc.SIN_Jph__4_300);
        Calc.SetResult("Jam__4__20_prc", "Class_Jam__4__20_prc", Calc.SIN_Jam__4__20);
        Calc.SetResult("Jam_20_300_prc", "Class_Jam_20_300_prc", Calc.SIN_Jam_20_300);
        Calc.SetResult("Jam__4_300_prc", "Class_Jam__4_300_prc", Calc.SIN_Jam__4_300);
        Calc.SetResult("Jph_deg_Hz", "", Calc.SIN_Spc_Jph_deg, Calc.SIN_Spc_Jit_Hz);
        Calc.SetResult("Jam_prc_Hz", "", Calc.SIN_Spc_Jam_prc, Calc.SIN_Spc_Jit_Hz);

// анализ помехи 50Гц -------------------

        tm1 = Environment.TickCount;
        Calc.SIN_Mk50_Rx();
        Calc.SetResult("M50Hz_min_Hz", "", Calc.SIN_Mk50Hz_min_Hz);
        Calc.SetResult("M50Hz_min_dB", "Class_O132_M50Hz_minAtt", Calc.SIN_Mk50Hz_min_dB);
        Calc.SetResult("M50Hz_dB_Hz", "", Calc.SIN_Mk50Hz_dB, Calc.SIN_Mk50Hz_Hz);

// результат осциллограммы                      

        tm1 = Environment.TickCount;
        Calc.oscillogram_V_ms(Calc.FFT);
        Calc.SetResult("Osc_V", "", Calc.Osc_V, Calc.Osc_ms);

// результат по уровням  SNR_dB, SNRps_dB, AmplCh_dBm0

        tm1 = Environment.TickCount;
        // The current step's results overwrite its slot, and the whole curves are republished each
        // block, so slots of steps not yet reached still show the marker value.
        if (DataSignal.currStepPhase > 0) {
            SNR_dB_dBm0    [DataSignal.currStepPhase - 1] = Calc.SIN_SNR_dB;
            SNRps_dB_dBm0  [DataSignal.currStepPhase - 1] = Calc.SIN_SNRps_dB;
            AmplCh_dBm0_dBm0[DataSignal.currStepPhase - 1] = Calc.SIN_Att_dB;
        }
        Calc.SetResult("SNR_dB_dBm0", "", SNR_dB_dBm0, Arr_dBm0);
        Calc.SetResult("SNRps_dB_dBm0", "", SNRps_dB_dBm0, Arr_dBm0);
        Calc.SetResult("AmplCh_dBm0_dBm0", "", AmplCh_dBm0_dBm0, Arr_dBm0);

    }
}


/// <summary>
/// Measures noise level and impulse hits without sync recognition. The constructor sizes Wpsof to
/// half the ADC frame and fills it once through Calc.PsofCalc.
/// </summary>
public class Met_NOISE: Met_{
    public float[] Wpsof;

    public Met_NOISE(){
        int sz = Calc.FFT.N_ADC / 2;
        Wpsof = new float[sz];
        Calc.PsofCalc(dF_Hz, sz, Wpsof);
    }

    public void ResettingSignal(CommonData.Signal _data) {
        Reset(_data);
        // Clearing Noise_Init and the hit counters makes Noise_Rx and Hit_1s_sum start from zero
        // for each signal.
        Calc.Noise_Init = 0;
        Calc.Hit_Reset();              
    }


    public override void Measure(CommonData.TStepPhase data) {
        int tm0 = Environment.TickCount;
        int tm1;
        base.Measure(data);

        // While Hit_1s_sum is 0 the timer advances by the block time T_s; otherwise it is taken
        // directly from Hit_1s_sum.
        if (Calc.Hit_1s_sum == 0) cur_T_s += T_s;
        else cur_T_s = Calc.Hit_1s_sum;
        Calc.SetResult("Timer_s", "", cur_T_s);
                                     
// результат осциллограммы                      

        tm1 = Environment.TickCount;
        Calc.oscillogram_V_ms(Calc.FFT);
        Calc.SetResult("Osc_V", "", Calc.Osc_V, Calc.Osc_ms);

// результат спектра       

        Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
        Calc.SetResult("Spectr_dBm_25Hz", "Class_NOISE_Spectr", Calc.Spectr_dBm, Calc.Spectr_Hz);
        Calc.SetResult("SpectrPs_dBm_25Hz", "Class_NOISE_SpectrPs", Calc.SpectrPs_dBm, Calc.Spectr_Hz);

// результат  Шп

        tm1 = Environment.TickCount;
        Calc.Noise_Rx();
        Calc.SetResult("Noise_dBm", "Class_NOISE_Noise", Calc.Noise_dBm);
        Calc.SetResult("NoisePs_dBm", "Class_NOISE_NoisePs", Calc.NoisePs_dBm);
        // The pulse count is converted to float because it is published through the same numeric
        // SetResult form.
        Calc.SetResult("Puls_cnt", "", (float)Calc.Hit_Puls_cnt);
        Calc.SetResult("Puls_dBm", "", Calc.Noise_Puls_dBm);
        Calc.SetResult("Puls_dif", "", Calc.Noise_Puls_dif);
        Calc.SetResult("Puls_prc", "Class_NOISE_Puls", Calc.Noise_Puls_prc);
        tm1 = Environment.TickCount;
    }

}

/// <summary>
/// Measures frequency response, group delay and SNR of a multitone signal, gated by sync
/// recognition with fixed frequency arguments.
/// </summary>
public class Met_MTTS: Met_{

    public Met_MTTS(){
    }

    public void ResettingSignal(CommonData.Signal _data) {
        Reset(_data);
        // Last argument 0, where Met_O132 passes 1; the window is the phase timer in seconds.
        Calc.RecgnSignSet(1.5f, DataPhase.Timer_ms / 1000f, -40.0f, 100.0f, 0);
    }

    public void ResettingPhase() {
        ResetPhase();
        // Clearing MTTS_Init makes MTTS_Rx start fresh in each phase.
        Calc.MTTS_Init = 0;
    }
			
    public override void Measure(CommonData.TStepPhase data) {
        base.Measure(data);
        cur_T_s += T_s;
        Calc.SetResult("Timer_s", "", cur_T_s);

// анализ спектра -----------------------

        Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
        Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

// контроль выашивания синхронизации ----

        t_s_Phase += T_s;
        if (data.bSync) {
            if (retCode == 0) {
                retCode = Calc.RecgnSign(1085.0f, 1115.0f, 1685.0f, 1715.0f);
            }
            if (retCode == 0) {
                return;
            } else if (retCode == -1) {
                // Unlike Met_O132, a failed recognition ends only the current phase and shows no
                // message.
                BreakPhase(data);
                return;
            } else if (retCode == 1) {
                int tm = (int)(((t_s_Phase - Calc.Recgn_Tim_s) * 1000.0f) + 0.5);
                if (data.Gen_On == false) {
                    CommonData.Setting.SyncPhase_timeStart_ms = CommonData.Setting.CODEC_timeStart_ms + tm;
                    NextPhase(data);
                    CommonData.Setting.SyncSignal_timeStart_ms = CommonData.Setting.CODEC_timeStart_ms + tm + (DataSignal.Timer_s * 1000L - data.Timer_ms);
                    return;
                } else data.bSync = false;
            }                
        }
            
// результат -------------------------

        Calc.MTTS_Rx(data.Gen_L[0], data.Met_AFC_Hz, data.Met_GD_Hz);
        Calc.SetResult("AFR_dB_Hz", "Class_MTTS_AFC", Calc.MTTS_AFR_dB_Hz, Calc.MTTS_Frq_Hz);
        Calc.SetResult("GrD_ms_Hz", "Class_MTTS_GrD", Calc.MTTS_GrD_ms_Hz, Calc.MTTS_Frq_Hz);
        Calc.SetResult("SNR_dB_Hz", "Class_MTTS_SNR", Calc.MTTS_SNR_dB_Hz, Calc.MTTS_Frq_Hz);
        Calc.SetResult("Signal_dBm", "", Calc.MTTS_Sgn_dBm);
        Calc.SetResult("Att_dB", "", Calc.MTTS_Att_dB);
        Calc.SetResult("SNR_dB", "", Calc.MTTS_SNR_dB);
        Calc.SetResult("Shift_Hz", "Class_MTTS_Shift", Calc.MTTS_Shf_Hz);

        Calc.oscillogram_V_ms(Calc.FFT);
        Calc.SetResult("Osc_V", "", Calc.Osc_V, Calc.Osc_ms);
    }
}


/// <summary>
/// Runs without sync recognition: State_Signal reports transmit or receive from Gen_On, and
/// multitone analysis runs only in receive blocks.
/// </summary>
public class Met_MTTS_TDA9: Met_{

    public Met_MTTS_TDA9(){
    }

    public void ResettingSignal(CommonData.Signal _data) {
        Reset(_data);
        // Sets bSaveSyncPhase_timeStart so that phase start times are kept, since this handler
        // never sets them itself. State_Signal is published immediately so the key is present
        // before the first block.
        CommonData.Setting.bSaveSyncPhase_timeStart = true;
        Calc.SetResult("State_Signal", "", "[...]");
    }

    public void ResettingPhase() {
        ResetPhase();
        Calc.MTTS_Init = 0;
    }
			
    public override void Measure(CommonData.TStepPhase data) {
        base.Measure(data);
        cur_T_s += T_s;
        Calc.SetResult("Timer_s", "", cur_T_s);

// контроль выашивания синхронизации ----
        t_s_Phase += T_s;

// анализ спектра -----------------------

        Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
        Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

        if (data.Gen_On) {
            // передача
            Calc.SetResult("State_Signal", "", "передача сигнала");
        }
        else {
            // прием
            Calc.SetResult("State_Signal", "", "прием сигнала");
            Calc.MTTS_Rx(data.Gen_L[0], data.Met_AFC_Hz, data.Met_GD_Hz);
            Calc.SetResult("AFR_dB_Hz", "Class_MTTS_AFC", Calc.MTTS_AFR_dB_Hz, Calc.MTTS_Frq_Hz);
            Calc.SetResult("GrD_ms_Hz", "Class_MTTS_GrD", Calc.MTTS_GrD_ms_Hz, Calc.MTTS_Frq_Hz);
            Calc.SetResult("SNR_dB_Hz", "Class_MTTS_SNR", Calc.MTTS_SNR_dB_Hz, Calc.MTTS_Frq_Hz);
            Calc.SetResult("Signal_dBm", "", Calc.MTTS_Sgn_dBm);
            Calc.SetResult("Att_dB", "", Calc.MTTS_Att_dB);
            Calc.SetResult("SNR_dB", "", Calc.MTTS_SNR_dB);
            Calc.SetResult("Shift_Hz", "Class_MTTS_Shift", Calc.MTTS_Shf_Hz);

            Calc.oscillogram_V_ms(Calc.FFT);
            Calc.SetResult("Osc_V", "", Calc.Osc_V, Calc.Osc_ms);
        }
    }
}


/// <summary>
/// Mirror of Met_MTTS_TDA9: analysis runs only while the generator is on, and only the frequency
/// response curve is published.
/// </summary>
public class Met_NEXT_TDA9: Met_{

    public Met_NEXT_TDA9(){
    }

    public void ResettingSignal(CommonData.Signal _data) {
        Reset(_data);
        CommonData.Setting.bSaveSyncPhase_timeStart = true;
        Calc.SetResult("State_Signal", "", "[...]");
    }

    public void ResettingPhase() {
        ResetPhase();
        Calc.MTTS_Init = 0;
    }
			
    public override void Measure(CommonData.TStepPhase data) {
        base.Measure(data);
        cur_T_s += T_s;
        Calc.SetResult("Timer_s", "", cur_T_s);

// контроль выашивания синхронизации ----

        t_s_Phase += T_s;

// анализ спектра -----------------------

        Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
        Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

        if (data.Gen_On) {
            // передача
            Calc.SetResult("State_Signal", "", "передача сигнала");
            // Fixed arguments 4000 and 0 replace the per-step Met_AFC_Hz and Met_GD_Hz that
            // Met_MTTS_TDA9 uses.
            Calc.MTTS_Rx(data.Gen_L[0], 4000.0f, 0.0f);
            Calc.SetResult("AFR_dB_Hz", "Class_MTTS_AFC", Calc.MTTS_AFR_dB_Hz, Calc.MTTS_Frq_Hz);
        }
        else {
            // прием
            Calc.SetResult("State_Signal", "", "прием сигнала");
        }
    }
}


/// <summary>
/// Measures echo: it converts the oscillogram into per-period tone levels, collects one
/// pulse-plus-pause cycle, aligns it on the pulse falling edge, then finds the echo attenuation,
/// delay and margin against a stored norm.
/// </summary>
public class Met_ECHO: Met_{

    public Met_ECHO(){
    }

    public void ResettingSignal(CommonData.Signal _data) {
        Reset(_data);
    }

    public void ResettingPhase() {
        ResetPhase();

        // подготовка к локализации пакетов на круговом буфере
        Calc.Echo_Sign_sz = 0;
        Calc.Echo_Phs0_rad = 0.0;
        Calc.Echo_ptr = 0;

        // определение длины периода целиком и с остатком
        Calc.Echo_Prd_1 = CommonData.Setting.Analyzer_param.Fs_Hz / DataPhase.Gen_F[0];
        Calc.Echo_Prd_n = (int)(Calc.Echo_Prd_1);
        Calc.Echo_Prd_t = Calc.Echo_Prd_1 - Calc.Echo_Prd_n;
        Calc.Echo_Prd_sz = Calc.Echo_Prd_n;
        // A partial sample rounds the block up, to 8 here, so level points are spaced at Fs/8 =
        // 1000 Hz, that is 1 ms each.
        if (Calc.Echo_Prd_t > 0.0f) Calc.Echo_Prd_sz++;
        Calc.Echo_Prd_Hz = CommonData.Setting.Analyzer_param.Fs_Hz / Calc.Echo_Prd_sz;
        Calc.Echo_Prd_s = 1.0f / Calc.Echo_Prd_Hz;
        Calc.Echo_Prd_ms = 1000.0f / Calc.Echo_Prd_Hz;
        // One spare element lets Measure read index Echo_Prd_n when Echo_Prd_t is 0; that read has
        // zero weight.
        Calc.Echo_Sign_V = new float[Calc.Echo_Prd_sz + 1];

        // определение параметров пакетов и их паузы                    
        Calc.Echo_sz = (int)((DataPhase.Gen_Pulse_ms + DataPhase.Gen_Pause_ms) / Calc.Echo_Prd_s / 1000.0f + 0.5f);
        Calc.Echo_Pulse_sz = (int)(DataPhase.Gen_Pulse_ms / Calc.Echo_Prd_s / 1000.0f + 0.5f);
        Calc.Echo_Pause_sz = (int)(DataPhase.Gen_Pause_ms / Calc.Echo_Prd_s / 1000.0f + 0.5f);
        Calc.Echo_fal_nrm = Calc.Echo_Pulse_sz;
        Calc.Echo_dBm = new float[Calc.Echo_sz];
        Calc.Echo_ms = new float[Calc.Echo_sz];
        if (CommonData.MetPar.Val["Echo_dB"] != null) Calc.SetArr(Calc.Echo_ms, Calc.Echo_dBm, Calc.Echo_sz, "Echo_dB");
        for (int n = 0; n < Calc.Echo_sz; n++) {
            // Time zero is the pulse end: point n sits at (n - Echo_Pulse_sz) * Echo_Prd_ms, so
            // with the numbers above points run from -50 ms to 149 ms.
            Calc.Echo_ms[n] = (n - Calc.Echo_fal_nrm) * Calc.Echo_Prd_ms; 
            Calc.Echo_dBm[n] = -100000000.0f;
        }
        Calc.SetResult("Echo_dB", "", Calc.Echo_dBm, Calc.Echo_ms);
    }
			
    public override void Measure(CommonData.TStepPhase data) {
        base.Measure(data);
        cur_T_s += T_s;
        Calc.SetResult("Timer_s", "", cur_T_s);

        float Level, a_int = 0.0f, a_sum = 0.0f, a_stg = 0.0f, reserv;

        Calc.oscillogram_V_ms(Calc.FFT);
        Calc.SetResult("Osc_V", "", Calc.Osc_V, Calc.Osc_ms);
        Calc.SetResult("Freq_Hz", "", data.Gen_F[0]);

// локализация пакетов на круговом буфере

        float scl_Sign_V = (float)(2 / Calc.Echo_Prd_1);
        double delt_phs_rad = (Calc.PI2 / Calc.Echo_Prd_1);
        for (int n = 0; n < Calc.sz_Osc_V; n++) {
            // Samples gather into Echo_Sign_V across calls, because Echo_Sign_sz and the running
            // phase live in Calc; one level is produced per Echo_Prd_sz samples.
            Calc.Echo_Sign_V[Calc.Echo_Sign_sz] = 0.6081f * Calc.Osc_V[n];
            Calc.Echo_Sign_sz++;
            if (Calc.Echo_Sign_sz >= Calc.Echo_Prd_sz) {
                Calc.Echo_Sign_sz = 0;
                int m;
                float I = 0.0f;
                float Q = 0.0f;
                for (m = 0; m < Calc.Echo_Prd_n; m++) {
                    I += Calc.Echo_Sign_V[m] * (float)Math.Cos(Calc.Echo_Phs0_rad);
                    Q -= Calc.Echo_Sign_V[m] * (float)Math.Sin(Calc.Echo_Phs0_rad);
                    Calc.Echo_Phs0_rad += delt_phs_rad;
                    if (Calc.Echo_Phs0_rad > Calc.PI2) Calc.Echo_Phs0_rad -= Calc.PI2;
                }
                // The sample after the whole ones is weighted by the fractional remainder
                // Echo_Prd_t, so the sum covers Echo_Prd_1 samples in total.
                I += Calc.Echo_Sign_V[m] * (float)Math.Cos(Calc.Echo_Phs0_rad) * Calc.Echo_Prd_t;
                Q -= Calc.Echo_Sign_V[m] * (float)Math.Sin(Calc.Echo_Phs0_rad) * Calc.Echo_Prd_t;
                Level = (float)Math.Sqrt(I * I + Q * Q) * scl_Sign_V;
                Calc.Echo_dBm[Calc.Echo_ptr] = Calc.V_to_dB(Level);
                Calc.Echo_ptr++;
                // Analysis runs only once a full cycle of Echo_sz levels is collected, and then
                // Echo_ptr restarts at 0.
                if (Calc.Echo_ptr >= Calc.Echo_sz) {
                    float maxLevel = Calc.Echo_dBm[0];
                    float Lpre, Lpst;
                    for (m = 1; m < Calc.Echo_sz; m++) {
                        if (maxLevel < Calc.Echo_dBm[m]) maxLevel = Calc.Echo_dBm[m];
                    }
                    int m0 = 0;
                    // Only levels within 10 dB of the cycle maximum count as candidate carrier
                    // levels for the edge.
                    float Lp = maxLevel - 10.0f;

                    // === кодовый блок поиска глобального максимума с ограничением Lp          

                    float[] k = new float[2];
                    float[] a = new float[2];
                    int N_pre = 3;

                    float a_max = -1000.0f;
                    int idx;
                    // For each m, compares the level just before m, wrapped circularly, with the
                    // highest of the next three levels. The largest drop from a strong level marks
                    // the pulse falling edge at m0.
                    for (m = 0; m < Calc.Echo_sz; m++) {
                        idx = m - 1;
                        if (idx < 0) idx += Calc.Echo_sz;
                        Lpre = Calc.Echo_dBm[idx];
                        Lpst = -1000.0f;
                        for (int w = 1; w <= N_pre; w++) {
                            idx = m + w;
                            if (idx >= Calc.Echo_sz) idx -= Calc.Echo_sz;
                            Lpst = Math.Max(Lpst, Calc.Echo_dBm[idx]);
                        }
                        float a_dif = Lpre - Lpst;
                        if ((Lpre > Lp) && (a_max < a_dif)) {
                            a_max = a_dif;
                            m0 = m;
                        }
                    }

                    // === конец кодового блока

                    Calc.CyclShift(Calc.Echo_dBm, Calc.Echo_sz, Calc.Echo_fal_nrm, m0);
                    Calc.SetResult("Echo_dB", "", Calc.Echo_dBm, Calc.Echo_ms);

                    // сравнение амплитуд несущей и паузы 
                    int N_prw = 4;
                    // Carrier level is the mean of the four points before the edge, which needs
                    // Echo_fal_nrm to be at least 4.
                    idx = Calc.Echo_fal_nrm - 1;
                    Lpre = 0.0f;
                    while (idx >= Calc.Echo_fal_nrm - N_prw) {
                        Lpre += Calc.Echo_dBm[idx];
                        idx--;
                    }
                    Lpre /= N_prw;

                    // поиск сигнала эха в отрезке ответа
                    int v;
                    int N_pst = 4;
                    int N_win = 4;
                    int en = 0;
                    int ptr0 = Calc.Echo_fal_nrm + N_pst;
                    // The echo search covers the pause with four points skipped after the edge and
                    // four before its end; with a pause of 150 that is fal_nrm+4 up to
                    // fal_nrm+146, and the range never has fewer than one point.
                    int ptr1 = Calc.Echo_fal_nrm + Calc.Echo_Pause_sz - N_win;
                    if (ptr1 < (ptr0 + 1)) ptr1 = ptr0 + 1;
                    for (v = ptr0; v < ptr1; v++) {
                        int L1, L2, endL1, endL2;
                        endL1 = v;
                        // a_sum averages up to Echo_Pulse_sz points between ptr0 and v. On the
                        // first pass v equals ptr0, so sF is 0 and the pass takes only v's level.
                        endL2 = endL1 - Calc.Echo_Pulse_sz;
                        if (endL2 < ptr0) endL2 = ptr0;
                        L2 = endL2;
                        a_sum = 0.0f;
                        int sF = 0;
                        while (L2 < endL1) {
                            a_sum += Calc.Echo_dBm[L2];
                            sF++;
                            L2++;
                        }
                        if (sF > 0) a_sum /= sF;
                        else { a_sum = Calc.Echo_dBm[v]; continue; }
                        L1 = v + 1;
                        // The window checked after v spans points v+1 to v+5; its maximum is
                        // compared with the mean before v.
                        L2 = L1 + N_win;
                        a_int = Calc.Echo_dBm[L1];
                        // If that window would run past the cycle, no edge was found: en stays 0
                        // and a_sum becomes the mean of the whole search range.
                        if (L2 >= Calc.Echo_sz) {
                            en = 0;
                            L2 = ptr0;
                            a_sum = 0.0f;
                            sF = 0;
                            while (L2 < ptr1) {
                                a_sum += Calc.Echo_dBm[L2];
                                sF++;
                                L2++;
                            }
                            a_sum /= sF;
                            break;
                        }
                        // детектирование перепада по необходимому числу отсчётов
                        for (sF = L1 + 1; sF <= L2; sF++) {
                            a_int = Math.Max(a_int, Calc.Echo_dBm[sF]);
                        }
                        a_stg = a_sum - a_int;
                        // A drop of more than 5 dB right after v marks the end of an echo; v is
                        // kept as its position.
                        if (a_stg > 5.0f) {
                            en = 1;
                            break;
                        }
                    }

                    // Echo attenuation is carrier minus the echo-region mean, never below 0; for
                    // example, -10 and -40 give 30 dB.
                    a[0] = Lpre - a_sum;
                    if (a[0] < 0.0f) a[0] = 0.0f;
                    k[0] = 0.0f;
                    if (en == 1) {
                        // сравнение амплитуды несущей с усреднением следующих отсчётов
                        a_int = 0.0f;
                        int n0, n1 = 0;
                        // Confirms the echo by requiring that everything from v+1 through ptr1
                        // averages more than 5 dB below a_sum; only then is the delay set, for
                        // example v = fal_nrm+20 at 1 ms per point gives 20 ms. Otherwise the
                        // delay stays 0.
                        for (n0 = v + 1; n0 <= ptr1; n0++) {
                            a_int += Calc.Echo_dBm[n0];
                            n1++;
                        }
                        if (n1 >= 1) {
                            a_int /= n1;
                            if ((a_sum - a_int) > 5.0f) {
                                k[0] = (v - Calc.Echo_fal_nrm) * Calc.Echo_Prd_ms;
                            }
                        }
                    }
                    Calc.SetResult("Echo_Att_dB", "", a[0]);
                    Calc.SetResult("Echo_Delay_ms", "", k[0]);
                    // Publishes the attenuation and delay as a point pair; only index 0 of a and k
                    // is assigned.
                    Calc.SetResult("Echo_Rate_dB", "", a, k);

                    // расчёт интерполяции для избыточного затухания
                    reserv = -100000000.0f;
                    // The margin is computed only when a stored norm curve for Echo_Rate_dB exists
                    // and is not empty. The curve is evaluated at the measured delay, and the
                    // margin is the attenuation minus that value; otherwise the marker value is
                    // published.
                    if (CommonData.MetPar.Val["Echo_Rate_dB"] != null) {
                        if (((CommonData.Result)CommonData.MetPar.Val["Echo_Rate_dB"]).Res.Norm_L != null) {
                            int sz = ((float[])(((CommonData.Result)CommonData.MetPar.Val["Echo_Rate_dB"]).Res.Norm_L)).Length;
                            if (sz > 0) {
                                float[] Aspectr_Hz = (float[])(((CommonData.Result)CommonData.MetPar.Val["Echo_Rate_dB"]).Res.Norm_L_X);
                                float[] Aspectr_dBm = (float[])(((CommonData.Result)CommonData.MetPar.Val["Echo_Rate_dB"]).Res.Norm_L);
                                float echi = Calc.noline01(k[0], sz, Aspectr_Hz, Aspectr_dBm);
                                reserv = a[0] - echi;
                            }
                        }
                    }
                    // The same margin is published under a different class key depending on
                    // whether the generator is on.
                    if (data.Gen_On)
                        Calc.SetResult("ReservRate_dB", "Class_Echo_ReservAtt_G", reserv);
                    else
                        Calc.SetResult("ReservRate_dB", "Class_Echo_ReservAtt_M", reserv);
                    Calc.Echo_ptr = 0;

                }
            }
        }
    }
}

}
