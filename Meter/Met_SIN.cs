/*
 * Sine-tone measurement built on Met_. ResettingSignal and ResettingPhase wrap the base resets and
 * prime the Calc hit detector, and Measure processes one block per call. Each call updates the
 * elapsed time and the spectrum. In a sync phase it then waits for a tone near the first generator
 * frequency before anything else runs. Once past sync, it runs the frequency and level pass, the
 * oscillogram and the hit pass, and publishes every value through Calc.SetResult. All detector
 * state lives in static Calc members.
 */
using System;

namespace Meter
{
    public class Met_SIN : Met_
    {
        #region Переменные
        #endregion Переменные

        public float[] Wpsof;

        public Met_SIN()
        {

        }

        /// <summary>
        /// Wide defaults are set first, so a limit missing from the parameter set still has a
        /// value: 100 for pulse and amplitude, -100 for interruption, and 180 degrees for phase.
        /// Each entry that is present then replaces its default with the first element of its
        /// Norm_H or Norm_L.
        /// </summary>
        public void ResettingSignal(CommonData.Signal _data)
        {
            base.Reset(_data);

            // параметры сигнала верхние ограничения 
            Calc.Hit_Puls_NH_dBm = 100;
            Calc.Hit_Puls_NH_dB = 100;
            Calc.Hit_Int__NL_dBm = -100;
            Calc.Hit_Int__NL_dB = -100;
            Calc.Hit_Phse_NH_deg = 180;
            Calc.Hit_Ampl_NH_dB = 100;

            if (CommonData.MetPar.Val["Puls_dBm"] != null) Calc.Hit_Puls_NH_dBm = ((float[])((CommonData.Result)CommonData.MetPar.Val["Puls_dBm"]).Res.Norm_H)[0];
            if (CommonData.MetPar.Val["Puls_dB"] != null) Calc.Hit_Puls_NH_dB = ((float[])((CommonData.Result)CommonData.MetPar.Val["Puls_dB"]).Res.Norm_H)[0];
            if (CommonData.MetPar.Val["Int_dBm"] != null) Calc.Hit_Int__NL_dBm = ((float[])((CommonData.Result)CommonData.MetPar.Val["Int_dBm"]).Res.Norm_L)[0];
            if (CommonData.MetPar.Val["Int_dB"] != null) Calc.Hit_Int__NL_dB = ((float[])((CommonData.Result)CommonData.MetPar.Val["Int_dB"]).Res.Norm_L)[0];
            if (CommonData.MetPar.Val["PhH_max_deg"] != null) Calc.Hit_Phse_NH_deg = ((float[])((CommonData.Result)CommonData.MetPar.Val["PhH_max_deg"]).Res.Norm_H)[0];
            if (CommonData.MetPar.Val["AmH_max_dB"] != null) Calc.Hit_Ampl_NH_dB = ((float[])((CommonData.Result)CommonData.MetPar.Val["AmH_max_dB"]).Res.Norm_H)[0];

            // Timer_ms / 1000.0f is a float division that gives the phase length in seconds; for
            // example, 2500 ms becomes 2.5 s.
            Calc.RecgnSignSet(1.5f, DataPhase.Timer_ms / 1000.0f, -40, 100, 0);
        }

        public void ResettingPhase()
        {
            base.ResetPhase();
            // The per-phase detector counters restart here, while the limits set in
            // ResettingSignal carry over between phases.
            Calc.SIN_Main_Init = 0;
            Calc.SIN_Hit_Init = -3;
            Calc.SIN_Hit_Illegal = 0;
            Calc.Hit_Reset();
        }

        public override void Measure(CommonData.TStepPhase data)
        {
            int sw = System.Environment.TickCount;
            base.Measure(data);
            sw = System.Environment.TickCount;

            // Until Calc.Hit_1s_sum becomes nonzero, time is kept by adding one block duration per
            // call, so four calls at T_s 0.125 s give 0.5 s. After that, the detector's own sum
            // replaces it.
            if (Calc.Hit_1s_sum == 0)
            {
                cur_T_s += T_s;
            }
            else
            {
                cur_T_s = (float)Calc.Hit_1s_sum;
            }

            Calc.SetResult("Timer_s", "", cur_T_s);


            // ===================================================
            // спектр не учитывается во времени
            // ===================================================
            // Вычисление спектра
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);

            // The spectrum is computed and published on every call, before the sync check, so it
            // is shown even while the step is still waiting for sync.
            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

            t_s_Phase += T_s;

            // In a sync phase the block is used only for tone recognition. retCode is latched, so
            // once RecgnSign returns a nonzero value it is not called again until the next Reset.
            if (data.bSync)
            {
                if (retCode == 0)
                {
                    // The search band spans 20 Hz on either side of the first generator frequency;
                    // for example, 1800 Hz gives 1780 to 1820 Hz.
                    retCode = Calc.RecgnSign(-20 + data.Gen_F[0], data.Gen_F[0], data.Gen_F[0], 20 + data.Gen_F[0]);
                }

                if (retCode == 0)
                {
                    return;
                }
                else if (retCode == -1)
                {
                    // A result of -1 means recognition failed, so the whole cycle is stopped and a
                    // message is requested.
                    BreakCycle(data);
                    CommonData.Setting.bShowMessage = true;
                    CommonData.Setting.strMessage = "Нет синхросигнала.";
                    CommonData.Setting.strCapt = "Исполнение прервано!";
                    return;
                }
                else if (retCode == 1)
                {
                    int dlt;
                    // Milliseconds from the recognition time to the current phase time, rounded by
                    // adding 0.5 before truncation; for example, 2.0 s and 1.75 s give 250.
                    dlt = (int)((t_s_Phase - Calc.Recgn_Tim_s) * 1000 + .5);

                    if (!data.Gen_On)
                    {
                        // The sync start is the codec start plus dlt. The signal start also adds
                        // the signal length in ms minus this phase's timer, so 60 s and 5000 ms
                        // add 55000 ms.
                        CommonData.Setting.SyncPhase_timeStart_ms = CommonData.Setting.CODEC_timeStart_ms + dlt;
                        NextPhase(data);
                        CommonData.Setting.SyncSignal_timeStart_ms = CommonData.Setting.CODEC_timeStart_ms + dlt + ((DataSignal.Timer_s * 1000) - data.Timer_ms);
                        return;
                    }
                    else
                    {
                        // While generating, sync is cleared, so later blocks skip recognition and
                        // go straight to measurement.
                        data.bSync = false;
                    }
                }
            }

            // ===================================================
            // проход с дискретизацией 8кГц для определения частоты и защиты сигнала
            // ===================================================
            sw = System.Environment.TickCount;
            // This call uses the level and frequency of the first generator channel. The values
            // published below are read from Calc after it returns, so it must come first; entries
            // with a class name pass it as the second argument, and the others pass an empty
            // string.
            Calc.SIN_Main_Rx(data.Gen_L[0], data.Gen_F[0]);

            Calc.SetResult("Freq_Hz", "", Calc.SIN_Freq_Hz);
            Calc.SetResult("Signal_dBm", "", Calc.SIN_Signal_dBm);
            Calc.SetResult("Att_dB", "Class_SIN_Att", Calc.SIN_Att_dB);
            Calc.SetResult("Shift_Hz", "Class_SIN_Shift", Calc.SIN_Shift_Hz);
            Calc.SetResult("Noise_dBm", "Class_SIN_Noise", Calc.SIN_Noise_dBm);
            Calc.SetResult("NoisePs_dBm", "Class_SIN_NoisePs", Calc.SIN_NoisePs_dBm);
            Calc.SetResult("SNR_dB", "Class_SIN_SNR", Calc.SIN_SNR_dB);
            Calc.SetResult("SNRps_dB", "Class_SIN_SNRps", Calc.SIN_SNRps_dB);

            // Фильтрация узкополосная УУО
            sw = System.Environment.TickCount;
            Calc.oscillogram_V_ms(Calc.FFT);
            Calc.SetResult("Osc_V", "", Calc.Osc_V, Calc.Osc_ms);

            // ===================================================
            // основной рабочий проход с дискретизацией заданной в измерении
            // ===================================================
            sw = System.Environment.TickCount;
            // The hit pass uses the limits set in ResettingSignal and the counters reset in
            // ResettingPhase.
            Calc.SIN_Hit_Rx();

            Calc.SetResult("Puls_dBm", "", Calc.Hit_Puls_dBm);
            Calc.SetResult("Puls_dB", "", Calc.Hit_Puls_dB);
            Calc.SetResult("Int_dBm", "", Calc.Hit_Int_dBm);
            Calc.SetResult("Int_dB", "", Calc.Hit_Int_dB);
            Calc.SetResult("PhH_max_deg", "", Calc.Hit_Phse_deg);
            Calc.SetResult("AmH_max_dB", "", Calc.Hit_Ampl_dB);

            Calc.SetResult("Puls_cnt", "", (float)Calc.Hit_Puls_cnt);
            Calc.SetResult("Int_3_cnt", "", (float)Calc.Hit______Int3ms___cnt);
            Calc.SetResult("Int_3_30_cnt", "", (float)Calc.Hit___3msInt30ms__cnt);
            Calc.SetResult("Int_30_300_cnt", "", (float)Calc.Hit__30msInt300ms_cnt);
            Calc.SetResult("Int_300_cnt", "", (float)Calc.Hit______Int300ms_cnt);
            Calc.SetResult("Int_300_60_cnt", "", (float)Calc.Hit_300msInt60s___cnt);
            Calc.SetResult("Int_60_cnt", "", (float)Calc.Hit___60sInt______cnt);
            Calc.SetResult("Int_3_60_cnt", "", (float)Calc.Hit___3msInt60s___cnt);
            Calc.SetResult("AmH_cnt", "", (float)Calc.Hit_Ampl_cnt);
            Calc.SetResult("PhH_cnt", "", (float)Calc.Hit_Phse_cnt);
            Calc.SetResult("PulsInt_cnt", "", (float)Calc.Hit_PulsInt_cnt);
            Calc.SetResult("PulsIntPhAm_cnt", "", (float)Calc.Hit_PulsIntPhAm_cnt);
            Calc.SetResult("Puls_dif", "", Calc.Hit_Puls_dif);
            Calc.SetResult("Int_dif", "", Calc.Hit_Int__dif);
            Calc.SetResult("PulsInt_dif", "", Calc.Hit_PuIn_dif);
            Calc.SetResult("Puls_prc", "Class_SIN_Puls", Calc.Hit_Puls_prc);
            Calc.SetResult("Int_3_prc", "Class_SIN_Int3", Calc.Hit_Int_3_prc);
            Calc.SetResult("PulsInt_prc", "Class_SIN_PulsInt", Calc.Hit_PuIn_prc);

            sw = System.Environment.TickCount;
        }
    }
}
