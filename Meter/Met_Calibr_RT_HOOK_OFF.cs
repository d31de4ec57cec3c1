/*
 * Calibrates the hook-off current measurement in four timed phases, then writes correction
 * coefficients to EEPROM. ResettingSignal must run first: it loads the four target currents and
 * clears the stored calibration. ResettingPhase then sets the acceptance window, tolerance and
 * labels for the current phase and clears the sample buffers. Measure runs on each step. It waits
 * two seconds, then reads voltage and current through FT_Common. On sync ticks it collects
 * in-window readings until 15 of them agree within tolerance, and saves the averaged code and
 * corrected current for that phase. After phase 3 it fits one two-point line per polarity and
 * stores the results once.
 */
using CommonData;
using FTDI_Device;
using Signal_Processing;
using System;

namespace Meter
{
    //----------------------------------------------
    //------ Реле тока с гистерезисом HOOK OFF -----
    //----------------------------------------------
    public class Met_Calibr_RT_HOOK_OFF : Met_
    {
        /// <summary>
        /// Label prefix for status and error messages, set per phase in ResettingPhase.
        /// </summary>
        private string addStr = "";
        const int cnt_max = 15;  // Количество точек для проверки стабильности
        bool is_Calibrate;       // Запись результатов в EEPROM - успешный проход прибора по калибровочным фазам
        /// <summary>
        /// Device address and starting byte address passed to EEPROM_Write_FloatValue; the four
        /// coefficients go at LocAddress, +4, +8 and +12.
        /// </summary>
        int DevAddress;
        int LocAddress;
        /// <summary>
        /// Corrected currents per calibration point, each set in Measure as its target minus the
        /// averaged voltage divided by 0.6; they are the current values of the two-point fit.
        /// </summary>
        float Ipos15p1;
        float Ipos15p2;
        float Ineg15p1;
        float Ineg15p2;
        /// <summary>
        /// Target currents for the positive and negative relay at points 1 and 2, read in
        /// ResettingSignal; each phase centres its acceptance window on one of them.
        /// </summary>
        float Ipos_p1;
        float Ipos_p2;
        float Ineg_p1;
        float Ineg_p2;
        /// <summary>
        /// Acceptance window for the current reading in the active phase.
        /// </summary>
        float UI_porog_min;
        float UI_porog_max;
        /// <summary>
        /// Milliseconds accumulated since ResettingPhase; readings are taken only once it passes
        /// 2000.
        /// </summary>
        int   tmWaitUIrt;
        bool bStartStabil;
        /// <summary>
        /// Ring buffers of in-window samples: cnt counts filled entries up to cnt_max, and cur_idx
        /// is the next slot to overwrite.
        /// </summary>
        float[] tmp_RT_U;
        float[] tmp_RT_I;
        int[] tmp_RT_codeI15;
        int cnt;
        int cur_idx;
        /// <summary>
        /// Averaged measurement code per point, truncated to a whole number; it is paired with the
        /// corrected currents in the fit.
        /// </summary>
        float CIp_1;
        float CIn_1;
        float CIp_2;
        float CIn_2;


        /// <summary>
        /// Calibration state index handed to UpdateEEPROM_Calibr after the coefficients are
        /// written.
        /// </summary>
        byte idxCalibrState;

        /// <summary>
        /// Nominal slope and zero-current code; the stored coefficients are the fitted values minus
        /// these.
        /// </summary>
        public float KUInom;
        public float CUI0nom_1;

        /// <summary>
        /// Result name under which the phase's current reading is published.
        /// </summary>
        public string sMetPar;
        /// <summary>
        /// Largest allowed spread (max minus min) of the buffered currents: 1 at point 1, 2 at
        /// point 2.
        /// </summary>
        public float Dopusk_Stabil;
        

        public Met_Calibr_RT_HOOK_OFF()
        {

        }
        //----
        public void ResettingSignal(CommonData.Signal _data)
        {
            base.Reset(_data);

            DevAddress = 0x51;
            LocAddress = 0x7C;

            // Clears the shared calibration results, so nothing from an earlier run remains until
            // the final phase fills them.
            CommonData.Setting.CalibrData.CI0mA_posclb_1 = 0;
            CommonData.Setting.CalibrData.KI_posclb_mA = 0;
            CommonData.Setting.CalibrData.CI0mA_negclb_1 = 0;
            CommonData.Setting.CalibrData.KI_negclb_mA = 0;

            KUInom = 8.3337E-3f;
            CUI0nom_1 = 19999f;

            is_Calibrate = false;
            idxCalibrState = 0x20;  //32

            tmWaitUIrt = 0;

            CIp_1 = 0;
            CIn_1 = 0;
            CIp_2 = 0;
            CIn_2 = 0;

            // A missing key leaves the matching target at its previous value (0 on a new
            // instance); values are parsed with CommonData.Setting.cultureRus.
            if (DataPhase.EEPROM_Prg.ContainsKey(921))
            {
                Ipos_p1 = Convert.ToSingle(DataPhase.EEPROM_Prg[921], CommonData.Setting.cultureRus);
            }
            if (DataPhase.EEPROM_Prg.ContainsKey(928))
            {
                Ipos_p2 = Convert.ToSingle(DataPhase.EEPROM_Prg[928], CommonData.Setting.cultureRus);
            }
            if (DataPhase.EEPROM_Prg.ContainsKey(922))
            {
                Ineg_p1 = Convert.ToSingle(DataPhase.EEPROM_Prg[922], CommonData.Setting.cultureRus);
            }
            if (DataPhase.EEPROM_Prg.ContainsKey(929))
            {
                Ineg_p2 = Convert.ToSingle(DataPhase.EEPROM_Prg[929], CommonData.Setting.cultureRus);
            }
        }

        //----
        public void ResettingPhase()
        {
            base.ResetPhase();

            addStr = "";
            // Phases 0 and 2 are the positive relay at points 1 and 2; phases 1 and 3 are the
            // negative relay. Point 1 uses a ±10 window with tolerance 1, point 2 a ±15 window
            // with tolerance 2. For example, Ipos_p1 = 100 accepts readings from 90 to 110.
            switch (DataPhase.numPhase)
            {
                case 0:
                    UI_porog_min = Ipos_p1 - 10f;
                    UI_porog_max = Ipos_p1 + 10f;
                    addStr = "+RT_I_1";
                    sMetPar = "PlusAmper_1";
                    
                    Dopusk_Stabil = 1f;
                    break;
                case 2:
                    UI_porog_min = Ipos_p2 - 15;
                    UI_porog_max = Ipos_p2 + 15;
                    addStr = "+RT_I_2";
                    sMetPar = "PlusAmper_2";

                    Dopusk_Stabil = 2f;
                    break;
                case 1:
                    UI_porog_min = Ineg_p1 - 10;
                    UI_porog_max = Ineg_p1 + 10;
                    addStr = "-RT_I_1";
                    sMetPar = "MinusAmper_1";

                    Dopusk_Stabil = 1f;
                    break;
                case 3:
                    UI_porog_min = Ineg_p2 - 15;
                    UI_porog_max = Ineg_p2 + 15;
                    addStr = "-RT_I_2";
                    sMetPar = "MinusAmper_2";

                    Dopusk_Stabil = 2f;
                    break;
            }

            tmWaitUIrt = 0;
            bStartStabil = false;
            // Fresh buffers each phase keep samples from the previous point out of this one's
            // statistics.
            tmp_RT_I = new float[cnt_max];
            tmp_RT_U = new float[cnt_max];
            tmp_RT_codeI15 = new int[cnt_max];
            cnt = 0;
            cur_idx = 0;

            // retCode 0 means undecided; Measure sets 1 on a stable result and -1 on timeout.
            retCode = 0;
        }

        //----
        public override void Measure(CommonData.TStepPhase data)
        {
            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s, 0);
            t_s_Phase += T_s;

            if (data.numPhase < 4)
            {
                //--- Циклы 1..4
                tmWaitUIrt += (int)(T_s * 1000.0);
                float n = 0.0f;
                float x = 0.0f;
                int IntCodeI15 = 0;
                // If T_s is 0.1 s, each call adds 100 ms and readings start on the 21st call after
                // ResettingPhase.
                if (tmWaitUIrt > 2000)
                {
                    n = FT_Common.GetHookOff_U();
                    // The voltage reading is passed into the current read, which also returns the
                    // raw code through IntCodeI15.
                    x = FT_Common.GetHookOff_I(n, ref IntCodeI15);
                    
                    Calc.SetResult(sMetPar, "", x, 0);

                    // Only sync ticks feed the statistics and decide the phase; other ticks just
                    // refresh the displayed current.
                    if (data.bSync)
                    {
                        if (retCode == 0)
                        {
                            // Попадание в порог
                            if ((x >= UI_porog_min) && (x <= UI_porog_max))
                            {
                                // Измерения попадают в порог
                                Calc.SetResult("State_Signal", "", addStr + " Контроль стабильности", CommonData.TextAlignment.Left);

                                // Если начало стабилизации, то сбросим массив
                                if (!bStartStabil)
                                {
                                    // Сброс статистики
                                    cnt = 0;
                                    cur_idx = 0;

                                    bStartStabil = true;
                                }

                                // Добавление точки в статистику
                                tmp_RT_U[cur_idx] = n;
                                tmp_RT_I[cur_idx] = x;
                                tmp_RT_codeI15[cur_idx] = IntCodeI15;
                                cur_idx++;
                                // Wraps the write position so the oldest sample is overwritten
                                // next.
                                if (cur_idx == cnt_max) cur_idx = 0;
                                if (cnt < cnt_max) cnt++;

                                // Once the buffer is full, each further in-window sample replaces
                                // the oldest, so the check runs over a sliding window of the last
                                // 15.
                                if (cnt == cnt_max)
                                {
                                    // Проверка стабильности                                
                                    float minU = tmp_RT_I[0];
                                    float maxU = tmp_RT_I[0];
                                    float avrU = tmp_RT_I[0];
                                    float I_15_avr = tmp_RT_U[0];
                                    float I_15_code = tmp_RT_codeI15[0];
                                    // The update avr = (avr·i + v)/(i+1) keeps the mean of the
                                    // first i+1 values. For example, 10, 12 and 14 give 10, then
                                    // 11, then 12.
                                    for (int i = 1; i < cnt; i++)
                                    {
                                        if (minU > tmp_RT_I[i]) minU = tmp_RT_I[i];
                                        if (maxU < tmp_RT_I[i]) maxU = tmp_RT_I[i];
                                        avrU = (avrU * i + tmp_RT_I[i]) / (i + 1);
                                        I_15_avr = (I_15_avr * i + tmp_RT_U[i]) / (i + 1);
                                        I_15_code = (I_15_code * i + tmp_RT_codeI15[i]) / (i + 1);
                                    }

                                    // Only the current spread is tested. For example, readings
                                    // from 99.0 to 100.5 (spread 1.5) fail at point 1 but pass at
                                    // point 2.
                                    if (Math.Abs(maxU - minU) <= Dopusk_Stabil)
                                    {
                                        switch (data.numPhase)
                                        {
                                            case 0:
                                                // The averaged code is truncated toward zero; the
                                                // corrected current is the target minus the averaged
                                                // voltage divided by 0.6.
                                                CIp_1 = (int)I_15_code;
                                                Ipos15p1 = Ipos_p1 - I_15_avr / 0.6f;
                                                break;
                                            case 2:
                                                CIp_2 = (int)I_15_code;
                                                Ipos15p2 = Ipos_p2 - I_15_avr / 0.6f;
                                                break;
                                            case 1:
                                                CIn_1 = (int)I_15_code;
                                                Ineg15p1 = Ineg_p1 - I_15_avr / 0.6f;
                                                break;
                                            case 3:
                                                CIn_2 = (int)I_15_code;
                                                Ineg15p2 = Ineg_p2 - I_15_avr / 0.6f;
                                                break;
                                        }

                                        // Shows the mean current of the accepted window instead of
                                        // the last reading.
                                        Calc.SetResult(sMetPar, "", avrU, 0);
                                        Calc.SetResult("State_Signal", "", addStr + " Стабилен", CommonData.TextAlignment.Left);
                                        

                                        // A stable result sends the phase on at the retCode == 1
                                        // check below.
                                        retCode = 1;
                                    }
                                }
                            }
                            else
                            {
                                // Не попали в порог
                                bStartStabil = false;
                                // Any out-of-window sample discards the collected points, so 15
                                // consecutive in-window sync samples are needed.
                                cnt = 0;
                                cur_idx = 0;

                                Calc.SetResult("State_Signal", "", addStr + " Вне порога", CommonData.TextAlignment.Left);
                            }
                        }

                        // The cutoff leaves the last 2 s of the phase time unused. For example,
                        // Timer_ms = 20000 fails the phase once more than 18 s pass without a
                        // stable result.
                        if ((retCode == 0) && (t_s_Phase > data.Timer_ms / 1000.0f - 2.0f))
                        {
                            retCode = -1;
                        }
                        if (retCode == -1)
                        {
                            // Прервать исполнение и выйти в интерфейс оператора
                            // Отобразить сообщение о причине
                            BreakCycle(data);
                            // The message depends on bStartStabil: it is true when the last sample
                            // was in the window but the spread never fit the tolerance.
                            data.NextPhase = -1;
                            CommonData.Setting.bShowMessage = true;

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
                            // Advances to the next calibration phase after a stable result.
                            NextPhase(data);
                            return;
                        }
                    }
                }
            }
            else
            {
                // -------- Записываем результаты в EEPROM
                Calc.SetResult("State_Signal", "", "Запись в EEPROM", CommonData.TextAlignment.Left);

                // is_Calibrate limits the fit and EEPROM writes to one pass until ResettingSignal
                // clears it.
                if (!is_Calibrate)
                {
                    is_Calibrate = true;
                    
                    // Fits I = K·(C − k) through (CIp_1, Ipos15p1) and (CIp_2, Ipos15p2), where k
                    // is the code at zero current and K the slope. For example, codes 21000 and
                    // 22000 with currents 10 and 20 give k = (20·21000 − 10·22000)/10 = 20000 and
                    // K = 10/1000 = 0.01. That makes kI_pos_mA = 0.01 − 8.3337E-3 and CI0_pos_mA =
                    // 1.
                    float k_p = (Ipos15p2 * CIp_1 - Ipos15p1 * CIp_2) / (Ipos15p2 - Ipos15p1);
                    float K_pos = Ipos15p1 / (CIp_1 - k_p);
                    float kI_pos_mA = K_pos - KUInom;
                    float CI0_pos_mA = k_p - CUI0nom_1;

                    // The same fit for the negative relay, from phases 1 and 3.
                    float k_n = (Ineg15p2 * CIn_1 - Ineg15p1 * CIn_2) / (Ineg15p2 - Ineg15p1);
                    float K_neg = Ineg15p1 / (CIn_1 - k_n);
                    float kI_neg_mA = K_neg - KUInom;
                    float CI0_neg_mA = k_n - CUI0nom_1;

                    // Each float takes 4 bytes, so the four values fill LocAddress to
                    // LocAddress+15 on device DevAddress.
                    FT_Common.EEPROM_Write_FloatValue(kI_pos_mA, LocAddress + 0, DevAddress);
                    FT_Common.EEPROM_Write_FloatValue(CI0_pos_mA, LocAddress + 4, DevAddress);

                    FT_Common.EEPROM_Write_FloatValue(kI_neg_mA, LocAddress + 8, DevAddress);
                    FT_Common.EEPROM_Write_FloatValue(CI0_neg_mA, LocAddress + 12, DevAddress);

                    // Mirrors the written coefficients into the shared settings so the rest of the
                    // program sees the new calibration.
                    CommonData.Setting.CalibrData.KI_posclb_mA = kI_pos_mA;
                    CommonData.Setting.CalibrData.CI0mA_posclb_1 = CI0_pos_mA;
                    CommonData.Setting.CalibrData.KI_negclb_mA = kI_neg_mA;
                    CommonData.Setting.CalibrData.CI0mA_negclb_1 = CI0_neg_mA;

                    // Records the calibration state index once the coefficients are in EEPROM.
                    FT_Common.UpdateEEPROM_Calibr(idxCalibrState);

                    // -------- ВСЕ - пофазной калибровки реле максимального тока с гистерезисом
                    NextPhase(data);
                }
            }
        }
    }
}
