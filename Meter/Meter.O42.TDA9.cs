/*
 * Builds per-level distortion curves across the measuring phases of one signal, meaning phases
 * with the generator off that are not sync phases. ResettingSignal counts these phases, sizes
 * eight arrays to that count and fills them with the -1e+08 marker. ResettingPhase advances
 * cnt_meter_phase on each measuring phase, records its generator level and, from the second one
 * on, sets ADC attenuation from CorrAtt. Measure runs Calc.O42_Rx on receive frames, keeps the
 * last valid attenuation in CorrAtt, stores results in the current slot and republishes every
 * array against the levels. Calls must come in that order: ResettingSignal, then ResettingPhase
 * for each phase, then Measure for each frame.
 */
using System;

using CommonData;


namespace Meter
{
    ///<summary>
    ///Измеритель К3 в динамическом диапазоне применительно для линейного тракта ТДА9
    ///</summary>
    public class Met_O42_TDA9 : Met_
    {
        public float[] Arr_dBm0;
        public float[] K2_prc_dBm0;
        public float[] K3_prc_dBm0;
        public float[] K23_prc_dBm0;
        public float[] A2_dB_dBm0;
        public float[] A3_dB_dBm0;
        public float[] A23_dB_dBm0;
        public float[] AmplCh_dBm0_dBm0;

        /// <summary>
        /// Номер текущей мерной фазы
        /// </summary>
        public int cnt_meter_phase;
        /// <summary>
        /// Измеритель К3 в динамическом диапазоне применительно для линейного тракта ТДА9
        /// </summary>
        public Met_O42_TDA9()
        {
        }
        ///<summary>
        ///Целеуказание сигнала выполнено
        ///</summary>
        public void ResettingSignal(Signal _data)
        {
            base.Reset(_data);
            //сохрание отметки в файле времени начала каждой фазы
            Setting.bSaveSyncPhase_timeStart = true;

            //подсчет количество мерных фаз
            
            int n = 0;
            // For phases {generator on}, {sync}, {neither}, {neither}, n is 2, and n sizes every
            // per-level array.
            for (int x = 0; x < _data.StepPhase.Count; x++)
            {
                if (!((TStepPhase)_data.StepPhase[x]).Gen_On && !((TStepPhase)_data.StepPhase[x]).bSync)
                {
                    n++;
                }
            }

            // Starts at -1 so that the increment in ResettingPhase makes the first measuring phase
            // write slot 0.
            cnt_meter_phase = -1;
            Arr_dBm0 = new Single[n];
            K2_prc_dBm0 = new Single[n];
            K3_prc_dBm0 = new Single[n];
            K23_prc_dBm0 = new Single[n];
            A2_dB_dBm0 = new Single[n];
            A3_dB_dBm0 = new Single[n];
            A23_dB_dBm0 = new Single[n];
            AmplCh_dBm0_dBm0 = new Single[n];

            
            //сбрасываем значения в цикле
            for (int x = 0; x < n; x++)
            {
                Arr_dBm0[x] = 0;
                
                // Slots of phases not yet measured keep this marker, the same value Measure treats
                // as a failed attenuation.
                K2_prc_dBm0[x] = -1e+08f;
                K3_prc_dBm0[x] = -1e+08f;
                K23_prc_dBm0[x] = -1e+08f;
                A2_dB_dBm0[x] = -1e+08f;
                A3_dB_dBm0[x] = -1e+08f;
                A23_dB_dBm0[x] = -1e+08f;
                AmplCh_dBm0_dBm0[x] = -1e+08f;
            }

            // Each array goes to Calc.SetArr together with the levels and n only if MetPar.Val
            // holds an entry under that array's name.
            if (MetPar.Val["K2_prc_dBm0"] != null)
            {
                //выгрузка из массива
                Calc.SetArr(Arr_dBm0, K2_prc_dBm0, n, "K2_prc_dBm0");
            }
            if (MetPar.Val["K3_prc_dBm0"] != null)
            {
                //выгрузка из массива
                Calc.SetArr(Arr_dBm0, K3_prc_dBm0, n, "K3_prc_dBm0");
            }
            if (MetPar.Val["K23_prc_dBm0"] != null)
            {
                //выгрузка из массива
                Calc.SetArr(Arr_dBm0, K23_prc_dBm0, n, "K23_prc_dBm0");
            }
            if (MetPar.Val["A2_dB_dBm0"] != null)
            {
                //выгрузка из массива
                Calc.SetArr(Arr_dBm0, A2_dB_dBm0, n, "A2_dB_dBm0");
            }
            if (MetPar.Val["A3_dB_dBm0"] != null)
            {
                //выгрузка из массива
                Calc.SetArr(Arr_dBm0, A3_dB_dBm0, n, "A3_dB_dBm0");
            }
            if (MetPar.Val["A23_dB_dBm0"] != null)
            {
                //выгрузка из массива
                Calc.SetArr(Arr_dBm0, A23_dB_dBm0, n, "A23_dB_dBm0");
            }
            if (MetPar.Val["AmplCh_dBm0_dBm0"] != null)
            {
                //выгрузка из массива
                Calc.SetArr(Arr_dBm0, AmplCh_dBm0_dBm0, n, "AmplCh_dBm0_dBm0");
            }
            

            //запись начального результата
            Calc.SetResult("State_Signal", "", "[...]", null);
        }
        ///<summary>
        ///Целеуказание фазы выполнено
        ///</summary>
        public void ResettingPhase()
        {
            base.ResetPhase();

            // Uses the same test as the count in ResettingSignal, which sized the arrays indexed
            // here.
            if (!DataPhase.Gen_On && !DataPhase.bSync)
            {
                cnt_meter_phase++;

                //записываем уровень генерации в массив уровней
                Arr_dBm0[cnt_meter_phase] = DataPhase.Gen_L[0];
                //первую мерную фазу пропускаем
                if (cnt_meter_phase > 0)
                {
                    // Bases attenuation on this level minus the last valid attenuation. For
                    // example, Gen_L[0] = -10 and CorrAtt = 20 give -10 - 20 + 11 = -19.
                    Calc.SetAttAmplADC(DataPhase.Gen_L[0] - CorrAtt + 11);

                    //исключаем появление перегруза
                    DataPhase.Met_Max_L = Calc.FFT.idxM_scl_Vp1;
                }
            }


            // Cleared on every phase, measuring or not, before Measure calls O42_Rx.
            Calc.O42_Init = 0;
        }

        ///<summary>
        ///Измерение выполнено
        ///</summary>
        public override void Measure(TStepPhase data)
        {
            base.Measure(data);

            cur_T_s = cur_T_s + T_s;
            
            Calc.SetResult("Timer_s", "", cur_T_s);

            // Publishes the timer and spectrum on every call, including transmit frames that
            // return below.
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);

            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

            t_s_Phase = t_s_Phase + T_s;

            if (data.Gen_On)
            {
                Calc.SetResult("State_Signal", "", "передача сигнала");
                return;
            }
            else
            {
                Calc.SetResult("State_Signal", "", "прием сигнала");
            }

            // Takes this phase's generator level, and the O42_ fields published next are read only
            // after this call.
            Calc.O42_Rx(data.Gen_L[0]);

            Calc.SetResult("Signal_dBm", "", Calc.O42_Sign_dBm);
            Calc.SetResult("Att_dB", "", Calc.O42_Att__dB);
            Calc.SetResult("Noise_dBm", "", Calc.O42_Nois_dBm);
            Calc.SetResult("SNR_dB", "", Calc.O42_SNR__dB);
            Calc.SetResult("A2_dB", "", Calc.O42_A2___dB);
            Calc.SetResult("A3_dB", "", Calc.O42_A3___dB);
            Calc.SetResult("A23_dB", "", Calc.O42_A23__dB);
            Calc.SetResult("K2_prc", "", Calc.O42_K2___prc);
            Calc.SetResult("K3_prc", "", Calc.O42_K3___prc);
            Calc.SetResult("K23_prc", "", Calc.O42_K23__prc);

            
            //запоминаем измеренное затухание канала
            if (Calc.O42_Att__dB != -1e+08f)
            {
                // Skipping -1e+08 keeps the previous valid value in CorrAtt for the next phase's
                // attenuation setting.
                CorrAtt = Calc.O42_Att__dB;
            }

            Calc.oscillogram_V_ms(Calc.FFT);
            Calc.SetResult("Osc_V", "", Calc.Osc_V, Calc.Osc_ms);


            //записать каждый результат в массив
            if (cnt_meter_phase > -1)
            {
                // Every frame of a phase overwrites the same slot, so the last frame's results
                // remain. AmplCh_dBm0_dBm0 receives the attenuation result.
                K2_prc_dBm0[cnt_meter_phase] = Calc.O42_K2___prc;
                K3_prc_dBm0[cnt_meter_phase] = Calc.O42_K3___prc;
                K23_prc_dBm0[cnt_meter_phase] = Calc.O42_K23__prc;
                A2_dB_dBm0[cnt_meter_phase] = Calc.O42_A2___dB;
                A3_dB_dBm0[cnt_meter_phase] = Calc.O42_A3___dB;
                A23_dB_dBm0[cnt_meter_phase] = Calc.O42_A23__dB;
                AmplCh_dBm0_dBm0[cnt_meter_phase] = Calc.O42_Att__dB;
            }

            //выгрузка из массива
            Calc.SetResult("K2_prc_dBm0", "Class_O42_K2_prc_dBm", K2_prc_dBm0, Arr_dBm0);
            // All arrays are republished after every receive frame; slots of later phases still
            // show level 0 and the -1e+08 marker.
            Calc.SetResult("K3_prc_dBm0", "Class_O42_K3_prc_dBm", K3_prc_dBm0, Arr_dBm0);
            Calc.SetResult("K23_prc_dBm0", "Class_O42_K23_prc_dBm", K23_prc_dBm0, Arr_dBm0);
            Calc.SetResult("A2_dB_dBm0", "Class_O42_A2_dB_dBm", A2_dB_dBm0, Arr_dBm0);
            Calc.SetResult("A3_dB_dBm0", "Class_O42_A3_dB_dBm", A3_dB_dBm0, Arr_dBm0);
            Calc.SetResult("A23_dB_dBm0", "Class_O42_A23_dB_dBm", A23_dB_dBm0, Arr_dBm0);
            Calc.SetResult("AmplCh_dBm0_dBm0", "Class_O42AmplCh_dBm_dBm", AmplCh_dBm0_dBm0, Arr_dBm0);
        }
    }
}
