/*
 * Calibrates one meter channel. Once the sync signal is recognized, each Measure call adds the gap
 * between the generator level and the measured sine level to a running mean. Less than a second
 * before the phase timer ends, that mean is added to the stored correction and written to the
 * device EEPROM. ResettingSignal must run first: it picks the EEPROM address, calibration slot and
 * state value from the signal id. retCode and is_Calibrate then gate the averaging so it runs only
 * after recognition and stops after the write.
 */
using System;
using CommonData;

namespace Meter
{
    //---------------------------------------------------------------------
    public class Met_CalibrMeter : Met_
    {
        /// <summary>
        /// Sample count and running mean of generator level minus measured level, in dB; both are
        /// cleared by ResettingSignal.
        /// </summary>
        private int M_clb_cnt;          
        private float M_new_clb_dB;
        bool is_Calibrate;

        int DevAddress;                 
        int LocAddress;                 

        int idxMetClb;                  
        byte idxCalibrState;            

        //-----------------------------------------------------------------
        public Met_CalibrMeter()
        {
        }

        //-----------------------------------------------------------------
        public void ResettingSignal(CommonData.Signal _data)
        {
            Reset(_data);
            // The recognition window spans the first generator level plus or minus 4.
            Calc.RecgnSignSet(1.5f, DataPhase.Timer_ms / 1000.0f, 
                DataPhase.Gen_L[0] - 4, DataPhase.Gen_L[0] + 4, 0);

            DevAddress = 81;

            // Any other id keeps the slot, address and state value from the previous call, or zero
            // on the first call.
            switch (_data.id_Signal)
            {
                case 882:
                    LocAddress = 100;
                    idxMetClb = 0;
                    idxCalibrState = 1;
                    break;
                case 885:
                    LocAddress = 104;
                    idxMetClb = 1;
                    idxCalibrState = 2;
                    break;
                case 888:
                    LocAddress = 108;
                    idxMetClb = 2;
                    idxCalibrState = 4;
                    break;
            }
            M_new_clb_dB = 0;
            M_clb_cnt = 0;
            is_Calibrate = false;

            retCode = 0;
        }

        //-----------------------------------------------------------------
        public void ResettingPhase()
        {
            ResetPhase();
            Calc.SIN_Main_Init = 0;
        }

        //-----------------------------------------------------------------
        public override void Measure(CommonData.TStepPhase data)
        {
            base.Measure(data);

            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s, null);
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

            t_s_Phase += T_s;

            if (data.bSync)
            {
                if (retCode == 0)
                {
                    // Recognition is attempted only while retCode is still 0; a later 0 keeps
                    // waiting, -1 aborts and 1 moves on.
                    retCode = Calc.RecgnSign(
                        data.Gen_F[0] - 20, data.Gen_F[0],
                        data.Gen_F[0], data.Gen_F[0] + 20);
                }
                if (retCode == 0)
                {
                    return;
                }
                else if (retCode == -1)
                {
                    BreakCycle(data);
                    data.NextPhase = -1;
                    Setting.bShowMessage = true;
                    Setting.strMessage = "Нет синхросигнала.";
                    Setting.strCapt = "Исполнение прервано!";
                    return;
                }
                else if (retCode == 1)
                {
                    NextPhase(data);
                    return;
                }
            }

            if (is_Calibrate || retCode != 1) return;

            Calc.SIN_Main_Rx(data.Gen_L[0], data.Gen_F[0]);
            Calc.SetResult("Signal_dBm", "Class_SIN_Signal", Calc.SIN_Signal_dBm, null);
            Calc.SetResult("SNR_dB", "Class_SIN_SNR", Calc.SIN_SNR_dB, null);
            Calc.SetResult("Freq_Hz", "Class_SIN_Freq", Calc.SIN_Freq_Hz, null);

            // Incremental mean: with a mean of 2.0 over 3 samples and a new gap of 4.0, the result
            // is (2.0*3 + 4.0)/4 = 2.5.
            M_new_clb_dB = (M_new_clb_dB * M_clb_cnt + (data.Gen_L[0] - Calc.SIN_Signal_dBm)) / (M_clb_cnt + 1);
            M_clb_cnt++;

            if (data.TimerEnd_ms - Environment.TickCount < 1000)
            {
                is_Calibrate = true;

                // The correction accumulates onto the existing slot value instead of replacing it.
                Setting.CalibrData.M_clb_dB[idxMetClb] += M_new_clb_dB;
                FTDI_Device.FT_Common.EEPROM_Write_FloatValue(Setting.CalibrData.M_clb_dB[idxMetClb], LocAddress, DevAddress);
                FTDI_Device.FT_Common.UpdateEEPROM_Calibr(idxCalibrState);

                Calc.InitFFT();
            }
        }
    }//end class Met_CalibrMeter____________________________________________
}
