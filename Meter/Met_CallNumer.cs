/*
 * Runs the dialing phase of a call measurement. ResettingSignal sizes the shared Calc buffers from
 * the signal timer and clears their fill counts. Each Measure call advances the phase timer and
 * publishes a spectrum. It then appends one frame to each of two time charts: 300–650 Hz, and 650
 * Hz up to SigAT3_Fmax_Hz. Outside the last step, it polls a hardware value and either records the
 * dialing start offset and moves on, or aborts the session.
 */
using System;

namespace Meter
{
    /// <summary>
    /// Измерение при наборе номера - исполнение второй фазы
    /// </summary>
    public class Met_CALLNUMER : Met_
    {        
        public Met_CALLNUMER() : base() { }
        /// <summary>
        /// Run before the first Measure of the signal. The chart capacity is (Timer_s − 5 s,
        /// floored at 5 s) divided by the frame duration 512 / Fs_Hz. For example, Timer_s = 20 and
        /// Fs_Hz = 8000 give dt = 15 and a frame of 0.064 s, so val_max = 234 frames.
        /// </summary>
        public void ResettingSignal(CommonData.Signal _data)
        {
            base.Reset(_data);

            int curr_Aqs_frm_msec = 512; //Размер фрмента измерений
            float dt = (DataSignal.Timer_s - 5.0f);
            if (dt < 5.0)
                dt = 5.0f;
            float indx_frm = (float)curr_Aqs_frm_msec / CommonData.Setting.Analyzer_param.Fs_Hz;
            int val_max = (int)(dt / indx_frm);

            Calc.SigAqs_frm_sz = curr_Aqs_frm_msec;
            Calc.SigAqs_sz_max = val_max;
            Calc.SigAqs_sz = 0;
            Calc.SigAT3_sz = 0;
            Calc.SigSum_sz = 0;
            // The call is marked as in progress. The placeholder text is written only when
            // "Result_Call" is registered in MetPar.Val, so a missing parameter is skipped rather
            // than dereferenced.
            Calc._ClQual_Param.Result_Call = CommonData.RESULT_CALL.Работает;
            if (CommonData.MetPar.Val["Result_Call"] != null)
                ((object[])((CommonData.Result)(CommonData.MetPar.Val["Result_Call"])).Res.Val)[0] = "Идет вызов...";
        }
        /// <summary>
        /// MetodReset по сбросу фазы измерения
        /// </summary>    
        public void ResettingPhase ()
        {
            // The chart counts are cleared only when the phase requests a codec reset. Otherwise
            // the next TimeChartADC calls keep appending to the data already collected.
            if (DataPhase.bResetCodec)
            {
                Calc.SigAqs_sz = 0;
                Calc.SigAT3_sz = 0;
                Calc.SigSum_sz = 0;
            }
        }
        /// <summary>
        /// Измерение
        /// </summary>    
        public override void Measure(CommonData.TStepPhase data)
        {
            base.Measure(data);
            // cur_T_s accumulates T_s across calls, so "Timer_s" reports the time elapsed since
            // the reset, not the duration of one step.
            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s);

            //Частотный спектр синхросигнала
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * (float)8.0);
            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);
            //Время, частота, спектр, СКШ в полосе сигнала v.11        
            Calc.SigAqs_sz = Calc.TimeChartADC(
                CommonData.Setting.Analyzer_param.M_ADC,
                CommonData.Setting.Analyzer_param.M_ADC_sz,
                CommonData.Setting.Analyzer_param.Fs_Hz,
                Calc.SigAqs_frm_sz,
                300.0f,
                SigVFC_Fmax_Hz,
                300.0f,
                650.0f,
                ref Calc.SigAqs_Tim_s,
                ref Calc.SigAqs_Frq_Hz,
                ref Calc.SigAqs_Lev_dBm,
                ref Calc.SigAqs_SNR_dB,
                Calc.SigAqs_sz,
                Calc.SigAqs_sz_max);
            // Both charts share the frame size and the cap SigAqs_sz_max. Each call receives the
            // current count and returns the new one, which is stored back for the next Measure.
            Calc.SigAT3_sz = Calc.TimeChartADC(
                CommonData.Setting.Analyzer_param.M_ADC,
                CommonData.Setting.Analyzer_param.M_ADC_sz,
                CommonData.Setting.Analyzer_param.Fs_Hz,
                Calc.SigAqs_frm_sz,
                300.0f,
                SigVFC_Fmax_Hz,
                650.0f,
                SigAT3_Fmax_Hz,
                ref Calc.SigAT3_Tim_s,
                ref Calc.SigAT3_Frq_Hz,
                ref Calc.SigAT3_Lev_dBm,
                ref Calc.SigAT3_SNR_dB,
                Calc.SigAT3_sz,
                Calc.SigAqs_sz_max);
            // Skipped in the signal's last step and unless the step's exit code is "next step", so
            // the hardware is polled only while the dialing phase can still hand over.
            if ((data.numPhase != DataSignal.StepPhase.Count - 1) && (data.CodeForExit == CommonData.Constants.CODE_FOR_EXIT.Следующий_шаг))
            {
                //Установка времени начала процесса набора
                int tmk = Environment.TickCount;
                // A value of 0 lets dialing proceed. A value whose bits above bit 4 equal 4 (128
                // to 159) aborts. Any other value does nothing, and the poll repeats on the next
                // Measure.
                int sw0I2C = FTDI_Device.FT_Common.GetI2C_Value(95, 47);
                if (sw0I2C == 0)
                {
                    // The offset of the dialing start from the codec start is stored here.
                    // Met_SKPV_TDA5G later uses it as the left-edge cutoff and in the sync-signal
                    // start time.
                    CommonData.Setting.Delta_CODEC_timeStart_ms = tmk - CommonData.Setting.CODEC_timeStart_ms;
                    FTDI_Device.FT_Common.CmdSetRelay(95, 40, 25);
                    // After the relay command, the calling thread blocks for 200 ms before the
                    // phase is advanced.
                    System.Threading.Thread.Sleep(200);
                    this.NextPhase(data);
                }
                if ((int)(sw0I2C >> 5) == 4)
                {
                    //Прервать исполнение по ошибке в режиме "Вызов"
                    this.BreakSeans(data);
                    CommonData.Setting.bShowMessage = true;
                    CommonData.Setting.strMessage = "Ошибка набора номера.";
                    CommonData.Setting.strCapt = "Исполнение прервано!";
                }
            }
        }
    }
}
