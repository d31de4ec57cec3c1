/*
 * Monitors an incoming call in phase 0, and on every call publishes the elapsed time and a
 * spectrum shifted by a fixed dB offset. In active mode it waits for GetI2C_Value(0x5F, 0x29) to
 * read zero, keeping the phase alive until then, and advances once that holds. In passive mode it
 * advances on bit 0x10 of a second register; otherwise it turns changes of the first value into
 * register writes, tracked by bCall. ResettingSignal clears bCall and marks the call as in
 * progress.
 */
using System;
using Signal_Processing;
using FTDI_Device;
using CommonData;

namespace Meter
{
    public class Met_PSTN_IN_CALL : Met_
    {

        /// <summary>
        /// Holds whether the last k0 seen in passive mode was nonzero, so each register write
        /// happens once per transition rather than on every call.
        /// </summary>
        private bool bCall;
        private float SigRing_pls_dB = 26.55f;

        public Met_PSTN_IN_CALL()
		{
		}
        public void ResettingSignal(Signal _data)
        {
            base.Reset(_data);

            // запуск исполнения вх. вызова
            Setting.SyncSignal_timeStart_ms = 0;
            Calc._ClQual_Param.Result_Call = RESULT_CALL.IN_WORK;
            if(MetPar.Val["Result_Call"]!=null) 
                ((object[])((Result)MetPar.Val["Result_Call"]).Res.Val)[0] = "Идет вызов...";

            bCall = false;
        }
        public void ResettingPhase()
        {
        }
        public override void Measure(TStepPhase data)
        {
            base.Measure(data);

            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s);

            // АЧХ
            FT_Common.bAccessCheckOverLoading = true;
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
            float[] y = new float[Calc.sz_Spectr_dBm];
            for (int i = 0; i < Calc.sz_Spectr_dBm; i++)
            {
                // Every bin is raised by SigRing_pls_dB, 26.55 dB; a bin at -40 is published as
                // -13.45.
                y[i] = Calc.Spectr_dBm[i] + SigRing_pls_dB;
            }
            Calc.SetResult("Spectr_dBm_25Hz", "", y, Calc.Spectr_Hz);

            bool bPSTN;
            int k0;
            switch (data.numPhase)
            {
                case 0: // Ожидание статуса линия ТфОП
                    bPSTN = false;
                    k0 = 0;
                    k0 = FT_Common.GetI2C_Value(0x5F, 0x29);
                    if (!Setting.bPassiveStart)
                    {
                        bPSTN = (k0 == 0) ? true : false;
                        if (bPSTN)
                        {
                            // On the first count, advancing waits until cur_T_s reaches 6 s.
                            // Meanwhile the deadline is pushed back 1000 ms whenever less than
                            // 1000 ms remain, so 700 ms left becomes 1700.
                            if (Setting.curr_cnt == 1 && cur_T_s < 6)
                            {
                                if (data.TimerEnd_ms - Environment.TickCount < 1000)
                                    data.TimerEnd_ms += 1000;
                                return;
                            }
                            NextPhase(data);
                            FT_Common.SetI2C_Value(0x5D, 13, 0xFC);
                        }
                        else
                        {
                            FT_Common.SetI2C_Value(0x5D, 0x0D, 0xC9);
                            // The same deadline extension keeps the phase from timing out while k0
                            // is still nonzero.
                            if (data.TimerEnd_ms - Environment.TickCount < 1000)
                                data.TimerEnd_ms += 1000;
                            Setting.bShowMessage = true;
                            Setting.strMessage = "Идет входящий звонок.";
                            Setting.strCapt = "Анализ звонка.";
                        }
                    }
                    else
                    {
                        int k2 = FT_Common.GetI2C_Value(0x5F, 0x28);
                        // Bit 0x10 of the second read sets the next phase index to 1 before
                        // advancing.
                        if ((k2 & 0x10) > 0)
                        {
                            data.NextPhase = 1;
                            NextPhase(data);
                            FT_Common.SetI2C_Value(0x5D, 0x0D, 0x40);
                            break;
                        }
                        if(k0 > 0 && !bCall)
                        {
                            bCall = true;
                            FT_Common.SetI2C_Value(0x5D, 0x0D, 0xC9);
                        }
                        else
                        {
                            if (k0 == 0 && bCall)
                            {
                                bCall = false;
                                FT_Common.SetI2C_Value(0x5D, 0x0D, 0xFC);
                            }
                        }
                        // With under 2000 ms left the session is repeated, so passive monitoring
                        // carries on.
                        if (data.TimerEnd_ms - Environment.TickCount < 2000)
                            RepeatSeans(data);
                    }
                    return;
            }
        }
    }
}
