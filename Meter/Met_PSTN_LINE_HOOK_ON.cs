/*
 * Measures on-hook line voltages over three phases, taking a reading only after more than 2000 ms
 * of settling in each phase: TG negated in phase 0, RG in phase 1, RT in phase 2. Once RT is read,
 * the cycle is aborted with a message if any of the three absolute values exceeds 102. The TG and
 * RG magnitudes from earlier phases survive ResettingPhase, which only restarts the settling
 * timer, so the final check sees all three values.
 */
using System;
using Signal_Processing;
using FTDI_Device;
using CommonData;

namespace Meter
{
    public class Met_PSTN_LINE_HOOK_ON : Met_
    {
        private float Urt;
        private float Utg;
        private float Urg;
        private float abs_Urt;
        private float abs_Utg;
        private float abs_Urg;
        private int tmWaitUrt;

        public Met_PSTN_LINE_HOOK_ON()
		{
		}
        public void ResettingSignal(Signal _data)
        {
            base.Reset(_data);

            tmWaitUrt = 0;

            Urt = 0;
            Utg = 0;
            Urg = 0;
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
            // Nothing is read before the timer passes 2000 ms; with T_s 0.25 the first reading
            // comes on the ninth call, at 2250 ms.
            if (tmWaitUrt > 2000)
            {
                U = FT_Common.GetHookOn_U();

                switch (data.numPhase)
                {
                    case 0:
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
                        abs_Urt = (float)Math.Abs(Urt);
                        Calc.SetResult("RT_abs_V", "", abs_Urt);
                        // The check trips only on values strictly above 102: 102.0 passes, while
                        // 102.5 breaks the cycle and shows the line-type message.
                        if (abs_Urt > 102 || abs_Urg > 102 || abs_Utg > 102)
                        {
                            BreakCycle(data);
                            Setting.bShowMessage = true;
                            Setting.strMessage = "Линия не ТфОП.";
                            Setting.strCapt = "Исполнение прервано!";
                            return;
                        }
                        break;
                }
            }
        }
    }
}
