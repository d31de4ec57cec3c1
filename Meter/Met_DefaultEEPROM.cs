/*
 * Resets the stored calibration corrections when program key 926 equals 1, reinitialises the FFT
 * and reports the reset. IsSetData limits this to once per phase, and Measure moves to the next
 * phase on every call.
 */
using System;
using CommonData;
using FTDI_Device;

namespace Meter
{
    public class Met_DefaultEEPROM : Met_
    {
        bool IsSetData;

        public Met_DefaultEEPROM()
        {
        }

        public void ResettingSignal(CommonData.Signal _data)
        {
            base.Reset(_data);  //Выполняем сброс всех данных
            // Result saving is turned off for this signal.
            CommonData.Setting.bSaveResult = false;
        }
        public void ResettingPhase()
        {
            base.ResetPhase();
            IsSetData = false;
        }

        public override void Measure(CommonData.TStepPhase data)
        {
            //Установка данных
            if (!IsSetData)
            {
                IsSetData = true;
                if (data.EEPROM_Prg.ContainsKey(926) &&
                Convert.ToInt32(data.EEPROM_Prg[926]) == 1)
                {

                    FT_Common.Default_EEPROM_Calibr();
                    Calc.InitFFT();

                    Calc.SetResult("State_Signal", "", "Поправки обнулены");
                }
            }
            NextPhase(data);
        }
    }
}
