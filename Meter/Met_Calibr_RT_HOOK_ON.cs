/*
 * Calibrates the voltage returned by GetHookOn_U from two reference points. Phase 0 measures the
 * positive voltage and phase 1 the negative one; phase 2 derives a gain and offset and writes
 * their deviations from nominal values to EEPROM. In each measuring phase, readings start after a
 * 2 s wait and must stay inside a window around the expected voltage for 15 consecutive samples,
 * with a spread of at most 0.25, before the average is converted to a code. The expected voltages
 * are read from the program in phase 0 and kept in fields for phase 1, so the phases run in order
 * on one instance.
 */
using System;
using CommonData;
using FTDI_Device;

namespace Meter
{
    public class Met_Calibr_RT_HOOK_ON : Met_
    {
        /// <summary>
        /// The number of consecutive in-window readings needed before stability is judged; it is
        /// also the ring buffer size.
        /// </summary>
        const int cnt_max = 15;

        bool is_Calibrate;
        int DevAddress;
        int LocAddress;

        float UIp_V;
        float UIn_V;
        float UI_dopusk;
        float UI_porog_min;
        float UI_porog_max;
        int tmWaitUIrt;

        bool bStartStabil;
        float[] tmp_RT;
        int cnt;
        int cur_idx;

        float CUIp_1;
        float CUIn_1;

        /// <summary>
        /// The nominal gain and zero code are chosen in ResettingSignal by VHARD_PSTN. Measured
        /// averages are converted with them, and the stored corrections are relative to them.
        /// </summary>
        public float KUInom;
        public float CUI0nom_1;

        byte idxCalibrState;

        string addStr = "";

        public Met_Calibr_RT_HOOK_ON()
        {
        }

        public void ResettingSignal(CommonData.Signal _data)
        {
            base.Reset(_data);  //Выполняем сброс всех данных
        
            DevAddress = 81;
            LocAddress = 116;

            // The stored corrections are zeroed before measuring starts.
            CommonData.Setting.CalibrData.CU0Vclb_1 = 0;
            CommonData.Setting.CalibrData.KUclb_V = 0;

            if (Setting.VHARD_PSTN >= 321)
            {
                KUInom = 0.006289308f;
                CUI0nom_1 = 15941;
            }
            else
            {
                KUInom = 0.0060975f;
                CUI0nom_1 = 16458;
            }

            is_Calibrate = false;
            tmWaitUIrt = 0;
            CUIp_1 = CUIn_1 = 0;
            idxCalibrState = 16;
            
        }
        public void ResettingPhase()
        {
            base.ResetPhase();
            addStr = "";
            if (DataPhase.numPhase == 0)
            {
                if (DataPhase.EEPROM_Prg.ContainsKey(919))
                    UIp_V = System.Convert.ToSingle(DataPhase.EEPROM_Prg[919],
                        CommonData.Setting.cultureRus);
                if (DataPhase.EEPROM_Prg.ContainsKey(920))
                    UIn_V = System.Convert.ToSingle(DataPhase.EEPROM_Prg[920],
                        CommonData.Setting.cultureRus);
                // The tolerance is 10% of the positive voltage, but at least 5: 60 gives a window
                // of 54 to 66, and 30 gives 25 to 35.
                UI_dopusk = 0.1f * Math.Abs(UIp_V);
                if (UI_dopusk < 5)
                    UI_dopusk = 5;
                UI_porog_min = UIp_V - UI_dopusk;
                UI_porog_max = UIp_V + UI_dopusk;

                addStr = "+RT_U";
            }
            else
            {
                UI_dopusk = 0.1f * Math.Abs(UIp_V);
                if (UI_dopusk < 5)
                    UI_dopusk = 5;
                UI_porog_min = UIn_V - UI_dopusk;
                UI_porog_max = UIn_V + UI_dopusk;

                addStr = "-RT_U";
            }
            
            tmWaitUIrt = 0;
            bStartStabil = false;
            // A fresh buffer for each phase keeps phase 0 samples out of phase 1.
            tmp_RT = new float[cnt_max];
            cnt = 0;
            cur_idx = 0;
            retCode = 0;
        }

        public override void Measure(CommonData.TStepPhase data)
        {
            cur_T_s = cur_T_s + T_s;      //Отсчитываем время
            Calc.SetResult("Timer_s", "", cur_T_s);

            t_s_Phase = t_s_Phase + T_s;

            if (data.numPhase != 2)
            {
                // T_s is added in whole milliseconds, and readings are taken only after more than
                // 2000 ms since the phase was reset.
                tmWaitUIrt += (int)(T_s * 1000);
                float cur_U_rt = 0;
                if (tmWaitUIrt > 2000)
                {
                    cur_U_rt = FT_Common.GetHookOn_U();
                    if (data.numPhase == 0)
                    {
                        Calc.SetResult("PlusVoltage", "", cur_U_rt);
                    }
                    else
                    {
                        Calc.SetResult("MinusVoltage", "", cur_U_rt);
                    }

                    if (data.bSync)
                    {
                        if (retCode == 0)
                        {
                            if (cur_U_rt >= UI_porog_min && cur_U_rt <= UI_porog_max)
                            {
                                Calc.SetResult("State_Signal", "", addStr + " Контроль стабильности");
                                if (!bStartStabil)
                                {
                                    cnt = 0;
                                    cur_idx = 0;
                                    bStartStabil = true;
                                }
                                // tmp_RT is a ring of the latest in-window readings. cnt counts up
                                // to 15, after which the check runs on every new reading over the
                                // latest 15.
                                tmp_RT[cur_idx++] = cur_U_rt;
                                if (cur_idx == cnt_max)
                                    cur_idx = 0;
                                if (cnt < cnt_max)
                                    cnt++;
                                if (cnt == cnt_max)
                                {
                                    float Min_U_rt = tmp_RT[0];
                                    float Max_U_rt = tmp_RT[0];
                                    float Avg_U_rt = tmp_RT[0];
                                    for (int i = 1; i < cnt; i++)
                                    {
                                        if (Min_U_rt > tmp_RT[i]) Min_U_rt = tmp_RT[i];
                                        if (Max_U_rt < tmp_RT[i]) Max_U_rt = tmp_RT[i];
                                        // This running average equals the mean of the first i+1
                                        // readings, so no separate sum is kept.
                                        Avg_U_rt = (Avg_U_rt * i + tmp_RT[i]) / (i + 1);
                                    }

                                    if(Math.Abs(Max_U_rt - Min_U_rt)<=0.25)
                                    {
                                        if (data.numPhase == 0)
                                        {
                                            // The average is converted to a code with the nominal
                                            // values; for example, 60 / 0.0060975 + 16458 ≈ 26298.
                                            CUIp_1 = Avg_U_rt / KUInom + CUI0nom_1;
                                            Calc.SetResult("PlusVoltage", "", Avg_U_rt);
                                        }
                                        else
                                        {
                                            CUIn_1 = Avg_U_rt / KUInom + CUI0nom_1;
                                            Calc.SetResult("MinusVoltage", "", Avg_U_rt);
                                        }
                                        Calc.SetResult("State_Signal", "", addStr + " Стабилен");
                                        retCode = 1;
                                    }
                                }
                             }
                            else
                            {
                                // Any reading outside the window restarts the count, so the 15
                                // samples are consecutive.
                                bStartStabil = false;
                                cnt = 0;
                                cur_idx = 0;
                                Calc.SetResult("State_Signal", "", addStr + " Вне порога");
                            }
                         }
                        // Fails when no stable reading has been found in this phase by 2 s before
                        // the timer ends.
                        if (retCode == 0 && t_s_Phase > data.Timer_ms / 1000f - 2)
                        {
                            retCode = -1;
                        }
                        if (retCode == -1)
                        {//Напряжение вне допуска
                            BreakCycle(data);
                            data.NextPhase = -1;

                            CommonData.Setting.bShowMessage = true;
                            // The message tells whether the voltage never entered the window or
                            // entered it but did not settle.
                            if (bStartStabil)
                            {
                                CommonData.Setting.strMessage = addStr + " Стабильность вне допуска";
                            }
                            else
                            {
                                CommonData.Setting.strMessage = addStr + " Вне допуска";
                            }
                            CommonData.Setting.strCapt = "Исполнение прервано!";
                            return;
                        }
                        if (retCode == 1)
                        {
                            NextPhase(data);//Переходим к следующей фазе
                            return;
                        }
                    }
                }
            }
            else
            {
                Calc.SetResult("State_Signal", "", "Запись в EEPROM");
                // is_Calibrate makes the write happen only once, even if Measure is called again
                // in phase 2.
                if (!is_Calibrate)
                {
                    is_Calibrate = true;

                    // Fits a straight line through the two points: KU is voltage per code unit and
                    // CU0 is the code for 0 V. With 60 at 26298 and -60 at 6618, KU ≈ 0.0060976
                    // and CU0 ≈ 16458, so both deviations from nominal are near zero.
                    float KU_temp = (UIp_V - UIn_V)/(CUIp_1 - CUIn_1);
                    float CU0 = (KU_temp * CUIp_1 - UIp_V) / (KU_temp);

                    float CU0_nom = (float)(CU0-CUI0nom_1);
                    float KUnom = (float)(KU_temp - KUInom);
                    // The gain deviation goes to location 116 and the offset deviation to 120 of
                    // device 81, and then CalibrData is updated to match.
                    FT_Common.EEPROM_Write_FloatValue(KUnom, LocAddress, DevAddress);
                    FT_Common.EEPROM_Write_FloatValue(CU0_nom, LocAddress + 4, DevAddress);

                    CommonData.Setting.CalibrData.CU0Vclb_1 = CU0_nom;
                    CommonData.Setting.CalibrData.KUclb_V = KUnom;

                    FT_Common.UpdateEEPROM_Calibr(idxCalibrState);
                    NextPhase(data);
                }
            }
        }
    }
}
