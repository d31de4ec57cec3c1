/*
 * Calibrates the generator level correction. After a sync tone is recognized, it averages the
 * difference between the programmed level and the measured sine level. Near the end of the phase
 * timer, it adds that mean to the stored correction and writes it to EEPROM. ResettingSignal sets
 * up the recognizer and clears the running mean, Measure drives recognition and averaging, and
 * retCode carries the recognition result from the sync phase into the phases that follow.
 */
using System;
using CommonData;
using FTDI_Device;
using Signal_Processing;

namespace Meter
{
    public class Met_CalibrGen : Met_
    {
        int G_clb_cnt;
        float G_new_clb_dB;
        bool is_Calibrate;
        int DevAddress;
        int LocAddress;
        byte idxCalibrState;
           

        public Met_CalibrGen()
        {
        }

        public void ResettingSignal(CommonData.Signal _data)
        {
            base.Reset(_data);  //Выполняем сброс всех данных
            
            // The recognition window is the first generator level plus and minus 4, with the phase
            // timer converted to seconds.
            Calc.RecgnSignSet(1.5f, DataPhase.Timer_ms / 1000.0f,   //Настройки распознавания синхросигнала
                DataPhase.Gen_L[0] - 4, DataPhase.Gen_L[0] + 4, 0);

            DevAddress = 81;
            LocAddress = 112;

            G_new_clb_dB = 0;
            G_clb_cnt = 0;
            retCode = 0;
            is_Calibrate = false;
            idxCalibrState = 8;
        }


        public void ResettingPhase()
        {
            base.ResetPhase();
            Calc.SIN_Main_Init = 0;
        }

        public override void Measure(CommonData.TStepPhase data)
        {
            base.Measure(data); //Выполняем получение всех данных, необходимых для расчета

            cur_T_s = cur_T_s + T_s;      //Отсчитываем время
            Calc.SetResult("Timer_s", "", cur_T_s);

            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8f);
            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

      
            t_s_Phase = t_s_Phase + T_s;
            if (data.bSync)
            {
                /*
                 * Обработка распознавания синус сигнала
                 */
                if (retCode == 0)
                {
                    // Polled while it returns 0; the band is the first generator frequency plus
                    // and minus 20.
                    retCode = Calc.RecgnSign((float)(data.Gen_F[0] - 20), (float)(data.Gen_F[0]),
                        data.Gen_F[0], (float)(data.Gen_F[0] + 20));
                }
                if (retCode == 0)
                {//Синхросигнал ещё не распознан, продолжаем
                    return;
                }
                if (retCode == -1)
                {//Синхросигнала нет
                    BreakCycle(data);
                    data.NextPhase = -1;

                 
                    Setting.bShowMessage = true;
                    Setting.strMessage = "Нет синхросигнала.";
                    Setting.strCapt = "Исполнение прервано!";
                    return;
                }
                if (retCode == 1)
                {//Синхросигнал распознан
                    NextPhase(data);//Переходим к следующей фазе
                    return;
                }
            }
            if (!is_Calibrate && retCode == 1)
            {

                Calc.SIN_Main_Rx((float)(data.Gen_L[0]), (float)(data.Gen_F[0]));

                Calc.SetResult("Signal_dBm", "Class_SIN_Signal", Calc.SIN_Signal_dBm);
                Calc.SetResult("SNR_dB", "Class_SIN_SNR", Calc.SIN_SNR_dB);
                Calc.SetResult("Freq_Hz", "Class_SIN_Freq", Calc.SIN_Freq_Hz);

                // Running mean of level differences: with two samples averaging 0.5 and a new
                // difference of 1.1, the result is (0.5*2 + 1.1)/3 = 0.7.
                G_new_clb_dB = ((G_new_clb_dB * G_clb_cnt) + ((float)(data.Gen_L[0]) - Calc.SIN_Signal_dBm)) / (G_clb_cnt + 1);
                G_clb_cnt = G_clb_cnt + 1;

                // Once less than 1000 ms remain on the phase timer, the mean is added to G_clb_dB
                // and written as a float at location 112 of device 81, and is_Calibrate stops
                // further averaging.
                if ((data.TimerEnd_ms - Environment.TickCount) < 1000)
                {
                    is_Calibrate = true;

                    CommonData.Setting.CalibrData.G_clb_dB += G_new_clb_dB;
                    FT_Common.EEPROM_Write_FloatValue(CommonData.Setting.CalibrData.G_clb_dB, LocAddress, DevAddress);

                    FT_Common.UpdateEEPROM_Calibr(idxCalibrState);
                    Calc.InitFFT();
                }
            }
        }


    }
}
