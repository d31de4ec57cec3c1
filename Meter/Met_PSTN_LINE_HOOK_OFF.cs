/*
 * Measures line voltages in three phases, one pair per phase, after each phase has had more than
 * 2000 ms to settle. Phase 0 stores the negated reading as TG, phase 1 stores the reading as RG,
 * and phase 2 stores it as RT together with a current derived from it. ResettingPhase zeroes only
 * the settling timer, so each phase waits anew while the stored voltages persist until
 * ResettingSignal.
 */
using System;
using Signal_Processing;
using FTDI_Device;
using CommonData;

namespace Meter
{
    public class Met_PSTN_LINE_HOOK_OFF : Met_
    {
        private float Urt;
        private float Urg;
        private float Utg;
        private float abs_Urt;
        private float abs_Utg;
        private float abs_Urg;
        private int tmWaitUrt;

        public Met_PSTN_LINE_HOOK_OFF()
		{
		}
        public void ResettingSignal(Signal _data)
        {
            base.Reset(_data);

            Urt = 0;
            Urg = 0;
            Utg = 0;

            tmWaitUrt = 0;

            abs_Urt = 0;
            abs_Utg = 0;
            abs_Urg = 0;
        }
        public void ResettingPhase()
        {
            tmWaitUrt = 0;
        }
        public override void Measure(TStepPhase data)
        {
            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s);

            // ожидание переходного процесса
            tmWaitUrt += (int)(T_s * (float)1000);

            float U = 0;
            // The step is truncated to whole milliseconds; with T_s 0.5 the first reading comes on
            // the fifth call, when the total is 2500 ms.
            if (tmWaitUrt > 2000)
            {
                U = FT_Common.GetHookOff_U();

                switch (data.numPhase)
                {
                    case 0:
                        // TG is stored with its sign reversed: a reading of 48 is reported as -48
                        // in TG_V and 48 in TG_abs_V.
                        Utg = -U;
                        Calc.SetResult("TG_V", "", Utg);
                        abs_Utg = (float)Math.Abs(Utg);
                        Calc.SetResult("TG_abs_V", "", abs_Utg);
                        break;
                    case 1:
                        Urg = U;
                        Calc.SetResult("RG_V", "", Urg);
                        abs_Urg = (float)Math.Abs(Urg);
                        Calc.SetResult("RG_abs_V", "", abs_Urg);
                        break;
                    case 2:
                        Urt = U;
                        Calc.SetResult("RT_V", "", Urt);
                        abs_Urt = Math.Abs(Urt);
                        Calc.SetResult("RT_abs_V", "", abs_Urt);
                        int intFT_Status = 0;
                        // The current is computed from the RT voltage just read; the status
                        // returned in intFT_Status is not inspected.
                        float I = FT_Common.GetHookOff_I(Urt, ref intFT_Status);
                        Calc.SetResult("I_mA", "", I);
                        Calc.SetResult("abs_I_mA", "", Math.Abs(I));
                        break;
                }
            }
        }
    }
}
