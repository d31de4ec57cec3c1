/*
 * Base measurement step for a signal made of phases. Reset binds a signal and its current step
 * phase, copies that phase's ADC block size and sample rate into the shared analyzer settings, and
 * derives the bin width, sample period and block duration; ResetPhase repeats this when a new
 * phase starts. Measure arms overload checking and prepares the ADC data for the FFT; subclasses
 * advance their clocks by T_s on each call. The Next, Break and Repeat methods end the current
 * phase by writing its end time and next-phase index and by setting the signal's cycle state. Much
 * of this state lives in static shared settings, so Reset must run before Measure.
 */
using System;
using System.Runtime.InteropServices;

namespace Meter
{
    public class Met_
    {
        // коэффициенты для спектральной фильтрации
        // полоса спектральной фильтрации озвучивания
        public const float SigVFC_Fmin_Hz = 300;
        public const float SigVFC_Fmax_Hz = 3400;

        /// <summary>
        /// Each band is given as a lower and an upper edge in hertz; the 300 to 650 Hz band and the
        /// 650 to 1100 Hz band meet at 650 Hz.
        /// </summary>
        public const float SigAqs_Fmin_Hz = 300;
        public const float SigAqs_Fmax_Hz = 650;

        public const float SigAT3_Fmin_Hz = 650;
        public const float SigAT3_Fmax_Hz = 1100;

        // Синхросигнал 1800 Гц
        public const float SigSyn_Fmin_Hz = 1700;
        public const float SigSyn_Fmax_Hz = 1900;

        #region PESQ_DLL
        /// <summary>
        /// The native PESQ library is loaded by file name, and every import below binds to it.
        /// </summary>
        private const string PESQ_DLL = "PESQ_DLL_WinCE.dll";

        [DllImport(PESQ_DLL, CharSet = CharSet.Auto)]
        public static extern int start_pesq(
            string ref_path_name, string deg_path_name, int Fs_Hz, ref float mos);

        /// <summary>
        /// These three overloads bind to the same native export. The IntPtr form expects the caller
        /// to supply native buffers that stay valid for the call, the short[] form lets the
        /// marshaler pass the managed arrays, and the third form passes only the result structure.
        /// </summary>
        [DllImport(PESQ_DLL, CharSet = CharSet.Auto)]
        public static extern int start_pesq_buff_struct(
            IntPtr Src, int sz_Src, IntPtr Deg, int sz_Deg, ref CommonData.Setting.RESULT_INFO Res);

        [DllImport(PESQ_DLL, CharSet = CharSet.Auto)]
        public static extern int start_pesq_buff_struct(
            short[] Src, int sz_Src, short[] Deg, int sz_Deg, ref CommonData.Setting.RESULT_INFO Res);

        [DllImport(PESQ_DLL, CharSet = CharSet.Auto)]
        public static extern int start_pesq_buff_struct(
            ref CommonData.Setting.RESULT_INFO Res);

        [DllImport(PESQ_DLL)]
        public static extern void GetGlobalParam(ref long _Downsample, ref long _Fs);

        [DllImport(PESQ_DLL, CharSet = CharSet.Auto)]
        public static extern void get_States(ref int State);

        [DllImport(PESQ_DLL, CharSet = CharSet.Auto)]
        public static extern void set_Exites(bool bExit);
        #endregion PESQ_DLL

        #region Переменные
        /// <summary>
        /// This field is static, so it is shared by every instance of this class and its
        /// subclasses; each constructor and each Reset set it back to -1.
        /// </summary>
        public static int curPhase;
        public CommonData.Signal DataSignal;
        public CommonData.TStepPhase DataPhase;

        /// <summary>
        /// Elapsed measurement time in seconds; Reset clears it and subclasses advance it on each
        /// Measure.
        /// </summary>
        public float cur_T_s;
        /// <summary>
        /// Frequency step of one FFT bin, Fs_Hz / M_ADC_sz; h_s is one sample period and T_s is the
        /// duration of one block, 1 / dF_Hz. Example: 8000 Hz and 1000 samples give 8 Hz, 0.000125
        /// s and 0.125 s.
        /// </summary>
        public float dF_Hz;
        public float h_s;
        public float T_s;
        /// <summary>
        /// Sync recognition outcome kept across calls, where 0 means not yet decided; only Reset
        /// clears it, ResetPhase does not.
        /// </summary>
        public int retCode;
        public long tm_shift_ms;
        /// <summary>
        /// Time in seconds since the current phase began; both Reset and ResetPhase clear it.
        /// </summary>
        public float t_s_Phase;
        public float CorrAtt;


        #endregion Переменные

        public Met_()
        {
            // при создании экземпляра
            curPhase = -1;
        }

        public virtual void Measure(CommonData.TStepPhase data)
        {
            // Overload checking stays off from Reset until the first Measure of the signal.
            FTDI_Device.FT_Common.bAccessCheckOverLoading = true;
            Calc.FFT.PreparationADC(CommonData.Setting.Analyzer_param.M_ADC, CommonData.Setting.Analyzer_param.M_ADC_sz);

            // The Overload result may be absent from the parameter set, so it is checked before
            // its first value is overwritten with the running overload count.
            if (CommonData.MetPar.Val["Overload"] != null)
            {
                ((float[])((CommonData.Result)CommonData.MetPar.Val["Overload"]).Res.Val)[0] = FTDI_Device.FT_Common.cntOverLoading;
            }
        }

        // если это первый шаг в сигнале
        public virtual void Reset(CommonData.Signal _data)
        {
            curPhase = -1;
            DataSignal = _data;
            cur_T_s = 0;
            retCode = 0;
            tm_shift_ms = 0;
            t_s_Phase = 0;

            // The active phase is chosen by the signal's currStepPhase index, so that index must
            // be set before Reset is called.
            DataPhase = (CommonData.TStepPhase)DataSignal.StepPhase[DataSignal.currStepPhase];
            // The phase's block size and rate are pushed into the shared analyzer settings before
            // the derived values are computed, because dF_Hz divides by the shared size.
            if (CommonData.Setting.Analyzer_param.M_ADC_sz != DataPhase.M_ADC_sz)
            {
                CommonData.Setting.Analyzer_param.M_ADC_sz = DataPhase.M_ADC_sz;
            }

            CommonData.Setting.Analyzer_param.Fs_Hz = DataPhase.Fs_Hz;

            dF_Hz = DataPhase.Fs_Hz / CommonData.Setting.Analyzer_param.M_ADC_sz;
            h_s = 1.0f / DataPhase.Fs_Hz;
            T_s = 1.0f / dF_Hz;

            // This call comes after the shared rate is updated, so that Calc rebuilds its
            // rate-dependent parameters from the new value.
            Calc.Init_of_Fs_parametrs();

            // сброс перегрузки для нового сигнала
            if (CommonData.MetPar.Val["Overload"] != null)
            {
                ((float[])((CommonData.Result)CommonData.MetPar.Val["Overload"]).Res.Val)[0] = 0;
            }

            // признак сохранения времени начала синхросигнала
            CommonData.Setting.bSaveSyncPhase_timeStart = false;

            Calc.FFT.idxM_scl_Vp1 = DataPhase.Met_Max_L;
            CorrAtt = 0;
            FTDI_Device.FT_Common.bAccessCheckOverLoading = false;
            // признак сохранить результат совместен с смена фазы
            CommonData.Setting.bSaveResult = true;
        }

        // если это первый шаг в фазе
        public virtual void ResetPhase()
        {
            t_s_Phase = 0;
            DataPhase = (CommonData.TStepPhase)DataSignal.StepPhase[DataSignal.currStepPhase];
            if (CommonData.Setting.Analyzer_param.M_ADC_sz != DataPhase.M_ADC_sz)
            {
                CommonData.Setting.Analyzer_param.M_ADC_sz = DataPhase.M_ADC_sz;
            }

            CommonData.Setting.Analyzer_param.Fs_Hz = DataPhase.Fs_Hz;
            // Only a sync phase clears the stored sync start time, so a later non-sync phase keeps
            // whatever value was found earlier.
            if (DataPhase.bSync)
            {
                CommonData.Setting.SyncPhase_timeStart_ms = 0;
            }

            dF_Hz = DataPhase.Fs_Hz / CommonData.Setting.Analyzer_param.M_ADC_sz;
            h_s = 1.0f / DataPhase.Fs_Hz;
            T_s = 1.0f / dF_Hz;

            Calc.Init_of_Fs_parametrs();
        }


        /// <summary>
        /// Ends the current phase. Its end time is set 5000 ms before the current tick, so that
        /// time has already passed, and the cycle state is set to NEXT; the phase's own NextPhase
        /// index is left unchanged.
        /// </summary>
        public virtual void NextPhase(CommonData.TStepPhase data)
        {
            // инициировать смену фазы в сигнале
            data.TimerEnd_ms = (int)(System.Environment.TickCount - 5000);
            DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.NEXT;
        }

        /// <summary>
        /// Works like NextPhase, except that the phase ends delay_ms after the current tick instead
        /// of at once.
        /// </summary>
        public virtual void NextPhaseDelay(CommonData.TStepPhase data, int delay_ms)
        {
            // инициировать смену фазы в сигнале
            data.TimerEnd_ms = (int)(System.Environment.TickCount + delay_ms);
            DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.NEXT;
        }

        /// <summary>
        /// Sets NextPhase to -1 before requesting the switch. BreakSeans and BreakCycle instead
        /// point it at the last step phase, Count - 1, and set the state to BREAK or STOP.
        /// </summary>
        public virtual void BreakPhase(CommonData.TStepPhase data)
        {
            // инициировать смену фазы в сигнале
            data.NextPhase = -1;
            data.TimerEnd_ms = (int)(System.Environment.TickCount - 5000);
            DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.NEXT;
        }

        public virtual void BreakSeans(CommonData.TStepPhase data)
        {
            // инициировать смену фазы в сигнале
            data.NextPhase = DataSignal.StepPhase.Count - 1;
            data.TimerEnd_ms = (int)(System.Environment.TickCount - 5000);
            DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.BREAK;
        }

        public virtual void BreakCycle(CommonData.TStepPhase data)
        {
            // инициировать смену фазы в сигнале
            data.NextPhase = DataSignal.StepPhase.Count - 1;
            data.TimerEnd_ms = (int)(System.Environment.TickCount - 5000);
            DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.STOP;
        }

        /// <summary>
        /// All the Repeat variants set NextPhase to -1 and differ only in end time and state.
        /// RepeatSeans ends at once with REPEAT, RepeatSeansDelay ends after delay_ms with REPEAT,
        /// and RepeatSeansSaveResult ends at once with SAVE.
        /// </summary>
        public virtual void RepeatSeans(CommonData.TStepPhase data)
        {
            // инициировать смену фазы в сигнале
            data.NextPhase = -1;
            data.TimerEnd_ms = (int)(System.Environment.TickCount - 5000);
            DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.REPEAT;
        }

        public virtual void RepeatSeansDelay(CommonData.TStepPhase data, int delay_ms)
        {
            // инициировать смену фазы в сигнале
            data.NextPhase = -1;
            data.TimerEnd_ms = (int)(System.Environment.TickCount + delay_ms);
            DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.REPEAT;
        }

        public virtual void RepeatSeansSaveResult(CommonData.TStepPhase data)
        {
            // инициировать смену фазы в сигнале
            data.NextPhase = -1;
            data.TimerEnd_ms = (int)(System.Environment.TickCount - 5000);
            DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.SAVE;
        }
    }
}
