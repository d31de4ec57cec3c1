/*
 * Routes analyzer-board readings to one measurer object per signal family and turns call results
 * into cycle statistics and stop decisions. A caller passes a Signal to SetCurSignal, which picks
 * the measurer family by id_Signal and creates or reuses that measurer. It then calls SetCurPhase
 * to choose the current TStepPhase, and after that Measure, in that order, because each step reads
 * what the previous one stored. Measure reads from the board through FT_Common and raises
 * GetADCMeasured. Then, under a lock on the shared ADC buffer, it hands each available block to
 * the current measurer, subject to time guards built from the phase end time. After every block,
 * Cycle_Measure forwards call-related tasks to Cycle_Measure_Calls, which writes counts,
 * percentages, quality classes and result text into CommonData.MetPar and raises session-break
 * flags and messages in CommonData.Setting, state shared with the rest of the program.
 */
using System;
using CommonData;
using System.Collections;
using FTDI_Device;
namespace Meter
{
	
	/// <summary>
	/// Описывает класс менеджера измерений для измерителя
	/// Тут перехватываются данные с платы и формируется информация для отображения на форме
	/// </summary>
	public class MeterManage
	{
		/// <summary>
		/// Описывает делегат получения массива аналоговых измерений
		/// </summary>
		public delegate void GetADCHandler(object sender);
		/// <summary>
		/// Measure raises GetADCMeasured once per call, right after FT_Common.Reading and before
		/// any block is drained, with this manager as sender. Handlers run on the thread that
		/// called Measure, so a slow handler delays the drain loop that follows. It is not raised
		/// for the three P862 signal codes while CommonData.Setting.StartP862 equals 1.
		/// </summary>
		public event GetADCHandler GetADCMeasured;
        /// <summary>
		/// Вызывает событие GetADCMeasured
		/// В случае, когда на событие есть подписчики, выполняются функции, указанные в делегате
		/// </summary>
		protected void OnGetADCMeasured()
		{
			// With no subscribers the event field is null and invoking it would throw a
			// NullReferenceException, so the call is made only when at least one handler is
			// attached.
			if(GetADCMeasured != null)
			{
				// The manager passes itself as sender, so handlers can read CurrentSignal or the
				// public measurer fields from it.
				GetADCMeasured(this);
			}
		}
        /// <summary>
        /// The signal last given to SetCurSignal. Its id_Signal selects the measurer in
        /// SetCurSignal, SetCurPhase and Measure. Its id_Task decides whether call statistics are
        /// kept. Its StepPhase list and currStepPhase index supply the current phase.
        /// </summary>
        private Signal DataSignal;
        /// <summary>
        /// The phase taken from DataSignal by SetCurPhase. Measure passes it to every measurer call
        /// and reads its TimerEnd_ms and Timer_ms for the time guards and for the end-of-phase
        /// check that stops the drain loop.
        /// </summary>
        private TStepPhase StepPhase;
        
        #region Измерительная часть
        /// <summary>
        /// Each measurer field is null until SetCurSignal first sees a signal code of its family,
        /// and nothing in this class sets one back to null. Because they are public, state kept
        /// inside a measurer stays reachable after the signal changes.
        /// </summary>
        public Met_SIN M_SIN; //Измерение напряжения  1кГц в АЛ
        public Met_SIN_TDA9 M_SIN_TDA9; //Измерение напряжения  1кГц в АЛ на плате TDA9
        public Met_O132 M_O132; //Измерение напряжения  (1004Гц - 200Гц)/1004Гц*100% в АЛ
        public Met_O132_TDA9 M_O132_TDA9; //Измерение напряжения  (1004Гц - 200Гц)/1004Гц*100% в АЛ на плате TDA9
        public Met_MTTS M_MTTS; //Измерение 3-х уведомительных сигналов в АЛ
        public Met_MTTS_TDA9 M_MTTS_TDA9; //Измерение 3-х уведомительных сигналов в АЛ на плате TDA9
        public Met_NEXT_TDA9 M_NEXT_TDA9; //Затухание на ближнем конце линейного тракта на плате TDA9
        public Met_NOISE M_NOISE; //Измерение шумов 
        public Met_PSTN_LINE_HOOK_ON M_PSTN_LINE_HOOK_ON; //Занятие измерительно комплекса ТфОП
        public Met_PSTN_LINE_SPV M_PSTN_LINE_SPV; //Проверка зашунтированного разговорного тракта с вызовом СПВ
        public Met_PSTN_LINE_HOOK_OFF M_PSTN_LINE_HOOK_OFF; //Освобождение измерительно комплекса ТфОП
        public Met_ANSWER_ATS M_ANSWER_ATS; //Измерение сигнала "Ответ АТС"
        public Met_CALLNUMER M_CALLNUMER; //Дозвон по номеру
        public Met_SKPV_TDA5G M_SKPV_TDA5G; //Анализ СКПВ ИМ TDA5G
        public Met_SKPV_TDA9 M_SKPV_TDA9; //Анализ СКПВ ИМ TDA9
        public Met_ENDCALL M_ENDCALL; //Освобождение измерительно комплекса ТфОП
        public Met_BUSY M_BUSY; //Освобождение измерительно комплекса ТфОП
        public Met_ECHO M_ECHO; //Измерение амплитуды эхо-сигнала в АЛ
        public Met_ECHO_TDA9 M_ECHO_TDA9; //Измерение амплитуды эхо-сигнала в АЛ на плате TDA9
        public Met_PSTN_IN_CALL M_PSTN_IN_CALL; //Использование соединительного linkz-ref
        public Met_SKPV_AO_AT3 M_SKPV_AO_AT3; //Анализ СКПВ (вызов АО)
        public Met_IMPEDANCE M_IMPED; //Измерение полного комплексного входного сопротивления Z (вызов отсылается)
        public Met_IMPEDANCE_TDA9 M_IMPED_TDA9; //Измерение полного комплексного входного сопротивления Z в АЛ на плате TDA9
        public Met_DTMF M_DTMF; //Измерение сигнала DTMF 
        public Met_DTMF_TDA9 M_DTMF_TDA9; //Измерение сигнала DTMF
        public Met_Demod_DTMF M_Demod_DTMF; //Демодуляция сигнала DTMF
        public Met_Demod_Result M_Demod_Result; //Демодуляция результата
        public Met_O131 M_O131; //Измерение напряжения  (2004Гц - 300Гц)/2004Гц*100% в АЛ
        public Met_O42 M_O42; //Измерение напряжения  (2804Гц - 300Гц)/2804Гц*100% в АЛ
        public Met_O131_TDA9 M_O131_TDA9; //Измерение напряжения  (2004Гц - 300Гц)/2004Гц*100% в АЛ  на плате TDA9
        public Met_O42_TDA9 M_O42_TDA9; //Измерение напряжения  (2804Гц - 300Гц)/2804Гц*100% в АЛ  на плате TDA9
        public Met_ASIM M_ASIM;//(1004Гц - 1020Гц)/1004Гц*100% asymmetry уведомительного сигнала к-20 
        public Met_ASIM_TDA9 M_ASIM_TDA9;//(1004Гц - 1020Гц)/1004Гц*100% asymmetry уведомительного сигнала к-20  на плате TDA9
        public Met_P862 M_P862; //Сигнал -8 
        public Met_P862_TDA9 M_P862_TDA9; //Сигнал -8  на плате TDA9
        /// <summary>
        /// M_CalibrMeter serves three codes, I882_Calibr_RT, I885_Calibr_Gen and I888_Calibr_Io.
        /// M_CalibrGen below serves only I891_Calibr_Gen.
        /// </summary>
        public Met_CalibrMeter M_CalibrMeter;
        public Met_CalibrGen M_CalibrGen;
        public Met_AboutAnalyzer M_AboutAnalyzer;
        public Met_DefaultEEPROM M_DefaultEEPROM; //Разрешить запись в EEPROM
        /// <summary>
        /// The two RT_HOOK calibration measurers are separate instances, one for
        /// I913_Calibr_RT_HOOK_ON and one for I916_Calibr_RT_HOOK_OFF, so neither sees the other's
        /// state.
        /// </summary>
        public Met_Calibr_RT_HOOK_ON M_Calibr_RT_HOOK_ON;
        public Met_Calibr_RT_HOOK_OFF M_Calibr_RT_HOOK_OFF;
        /// <summary>
		/// Вспомогательная переменная - таймер полных миллисекунд от старта
		/// </summary>
		private int cnt;
        private int dtm;
        private int tm_prev;   //таймер миллисекунд от старта
        #endregion
        /// <summary>
		/// Конструктор - обнуляет счетчики
		/// </summary>
		public MeterManage()
		{
			// The constructor sets no signal and no phase. SetCurSignal and then SetCurPhase must
			// run before Measure or CurrentSignal, which read DataSignal and StepPhase.
			this.cnt = 0;
            this.tm_prev = 0;			
		}
        /// <summary>
		/// Основной метод перехвата данных измерений
		/// </summary>
		/// <param name="NumRead">Параметр считывания данных с платы</param>
		public void Measure(int NumRead)
		{
            // TickCount is a signed millisecond counter that wraps roughly every 24.9 days. These
            // stamps are compared directly with phase timer values, so those comparisons assume no
            // wrap between them.
            int tm_meas = System.Environment.TickCount;  //замер времени измерения
			//Основная функция измерения
			FT_Common.Reading(NumRead); 
			//Вычисление времени измерения
			int tm_fin = System.Environment.TickCount;
			//основное событие получения данных
            if ((this.DataSignal.id_Signal != (int)SignalGen.enum_sig.I837_INTP862)&&
                (this.DataSignal.id_Signal != (int)SignalGen.enum_sig.I876_INTP862_TDA9) &&
                (this.DataSignal.id_Signal != (int)SignalGen.enum_sig.I827_INTP862_TDA9) || CommonData.Setting.StartP862 != 1)
			{
                // The condition groups as (not one of the three P862 codes) OR (StartP862 is not
                // 1), because && binds tighter than ||. Example: signal I837_INTP862 with
                // StartP862 equal to 1 makes both sides false and skips the event. The same signal
                // with StartP862 equal to 0 raises it, and any non-P862 signal raises it whatever
                // StartP862 holds. The blocks are drained and measured either way.
                OnGetADCMeasured();
			}
			// The shared ADC buffer stays locked for the whole drain loop. Any other code that
			// takes this lock waits until every available block has been processed or the phase
			// has ended.
			lock (CommonData.Setting.Analyzer_param.M_ADC)
			{

				//Цикл по отыму данных с платы 
				while (FT_Common.GetNextADC(CommonData.Setting.Analyzer_param.M_ADC, CommonData.Setting.Analyzer_param.M_ADC_sz))
				{
					// The overload flag is cleared before each block is dispatched, so a measurer
					// only sees an overload raised while handling the current block.
					FT_Common.bAccessCheckOverLoading = false;
					
					// A signal code with no case here reads and discards its blocks. Cycle_Measure
					// still runs for every block regardless.
					switch (this.DataSignal.id_Signal)
					{
                        #region "Измерение напряжения  1004Гц в АЛ"
                        // tm_meas is read once, before FT_Common.Reading, so every block drained
                        // in this call is judged against the same start time, however long the
                        // loop runs. Only the end-of-phase check at the bottom of the loop reads
                        // the clock again. The four SIN codes all share the single M_SIN instance.
                        case (int)SignalGen.enum_sig.I58_SIN:
                        case (int)SignalGen.enum_sig.I245_SIN:
                        case (int)SignalGen.enum_sig.I257_SIN:
                        case (int)SignalGen.enum_sig.I287_SIN:
                            // Dead-time guard: a block is measured only if the phase still has at
                            // least Dead_timeEnd_ms to run, counted from when this read started.
                            // Example: TimerEnd_ms 10000, tm_meas 9800, Dead_timeEnd_ms 300 gives
                            // 10000 >= 10100, which is false, so the block is skipped.
                            if (StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms))
                                this.M_SIN.Measure(StepPhase);
                            break;
                        #endregion
                        #region "калибровка первого типа"
                        // Calibration cases have no time guard, so every block drained during the
                        // phase goes to the measurer, including blocks read near the phase end.
                        // I882, I885 and I888 all feed the same M_CalibrMeter instance.
                        case (int)SignalGen.enum_sig.I882_Calibr_RT:
                        case (int)SignalGen.enum_sig.I885_Calibr_Gen:
                        case (int)SignalGen.enum_sig.I888_Calibr_Io:
                            M_CalibrMeter.Measure(StepPhase);
                            break;
                        #endregion
                        #region "калибровка RT_HOOK_OFF"
                        // The RT_HOOK_OFF and RT_HOOK_ON calibrations are also unguarded, and each
                        // uses its own measurer, matching the separate instances created in
                        // SetCurSignal.
                        case (int)SignalGen.enum_sig.I916_Calibr_RT_HOOK_OFF:
                        M_Calibr_RT_HOOK_OFF.Measure(StepPhase);
                        break;
                        #endregion
                        #region "калибровка RT_HOOK_ON"
                        case (int)SignalGen.enum_sig.I913_Calibr_RT_HOOK_ON:
                            M_Calibr_RT_HOOK_ON.Measure(StepPhase);
                            break;
                        #endregion
                        #region "калибровка второго типа"
                        // Code I891_Calibr_Gen goes to M_CalibrGen. The similarly named
                        // I885_Calibr_Gen is handled by M_CalibrMeter above.
                        case (int)SignalGen.enum_sig.I891_Calibr_Gen:
                            M_CalibrGen.Measure(StepPhase);
                            break;
                        #endregion
                        #region "AboutAnalyzer"
                        // AboutAnalyzer and DefaultEEPROM take every drained block without a time
                        // guard, like the calibration cases.
                        case (int)SignalGen.enum_sig.I900_AboutAnalyzer:
                            M_AboutAnalyzer.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Разрешить запись в EEPROM"
                        case (int)SignalGen.enum_sig.I923_DefaultEEPROM:
                            M_DefaultEEPROM.Measure(StepPhase);
                            break;
                        #endregion
                        #region "(1004Гц - 200Гц)/1004Гц*100% в АЛ"
                        // The three O132 codes share M_O132 and use only the end-of-phase guard,
                        // so blocks from the very start of the phase are measured too. The TDA9
                        // variant below also drops the early part.
                        case (int)SignalGen.enum_sig.I60_O132:
                        case (int)SignalGen.enum_sig.I290_O132:
                        case (int)SignalGen.enum_sig.I786_O132:
                            if (StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms))
                                this.M_O132.Measure(StepPhase);
                            break;
                        #endregion
                        #region "(1004Гц - 200Гц)/1004Гц*100% в АЛ  плата TDA9"
                        case (int)SignalGen.enum_sig.I809_O132_TDA9:
                        case (int)SignalGen.enum_sig.I843_O132_TDA9:
                            // TDA9 signals add a second guard that also drops the early part of
                            // the phase. Example: TimerEnd_ms 20000, Timer_ms 5000,
                            // Dead_timeEnd_TDA9_ms 500 means measuring starts only once tm_meas
                            // reaches 15500. Until then, only the end-of-phase guard on the left
                            // would pass.
                            if ((StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms)) && (StepPhase.TimerEnd_ms - StepPhase.Timer_ms <= (tm_meas - CommonData.Setting.Dead_timeEnd_TDA9_ms)))
                                this.M_O132_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение 3-х уведомительных сигналов"
                        // MTTS codes use only the end guard. Example: with TimerEnd_ms 15000 and
                        // Dead_timeEnd_ms 200, a read starting at tm_meas 14800 still passes
                        // because 15000 >= 15000. One starting at 14801 does not.
                        case (int)SignalGen.enum_sig.I59_MTTS:
                        case (int)SignalGen.enum_sig.I248_MTTS:
                        case (int)SignalGen.enum_sig.I293_MTTS:
                            if (StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms))
                                this.M_MTTS.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение 3-х уведомительных сигналов на плате TDA9"
                        // The TDA9 MTTS codes use the same two-sided window as the other TDA9
                        // voltage measurements. A block is measured only when tm_meas lies from
                        // TimerEnd_ms - Timer_ms + Dead_timeEnd_TDA9_ms up to TimerEnd_ms -
                        // Dead_timeEnd_ms, both ends inclusive.
                        case (int)SignalGen.enum_sig.I803_MTTS_TDA9:
                        case (int)SignalGen.enum_sig.I846_MTTS_TDA9:
                            if ((StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms)) && (StepPhase.TimerEnd_ms - StepPhase.Timer_ms <= (tm_meas - CommonData.Setting.Dead_timeEnd_TDA9_ms)))
                                this.M_MTTS_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Затухание на ближнем конце линейного тракта TDA9"
                        // NEXT_TDA9 uses the same window. If Timer_ms is shorter than the two dead
                        // times together, the window is empty and no block is measured in that
                        // phase. Example: Timer_ms 600, Dead_timeEnd_ms 200 and
                        // Dead_timeEnd_TDA9_ms 500 give a start bound of TimerEnd_ms - 100 but an
                        // end bound of TimerEnd_ms - 200.
                        case (int)SignalGen.enum_sig.I830_NEXT_TDA9:
                            if ((StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms)) && (StepPhase.TimerEnd_ms - StepPhase.Timer_ms <= (tm_meas - CommonData.Setting.Dead_timeEnd_TDA9_ms)))
                                this.M_NEXT_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение напряжения  1004Гц в АЛ  плата TDA9"
                        // A further worked window: TimerEnd_ms 8000, Timer_ms 3000,
                        // Dead_timeEnd_TDA9_ms 200 and Dead_timeEnd_ms 100 allow tm_meas from 5200
                        // through 7900 inclusive. Reads starting outside that range leave
                        // M_SIN_TDA9 untouched.
                        case (int)SignalGen.enum_sig.I800_SIN_TDA9:
                        case (int)SignalGen.enum_sig.I840_SIN_TDA9:
                            if ((StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms)) && (StepPhase.TimerEnd_ms - StepPhase.Timer_ms <= (tm_meas - CommonData.Setting.Dead_timeEnd_TDA9_ms)))
                                this.M_SIN_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение полного комплексного входного сопротивления Z"
                        // Both non-TDA9 impedance codes go to M_IMPED with no time guard, so every
                        // drained block of the phase is measured.
                        case (int)SignalGen.enum_sig.I254_IMPEDANCE:
                        case (int)SignalGen.enum_sig.I302_IMPEDANCE:
                            this.M_IMPED.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение полного комплексного входного сопротивления Z на плате TDA9"
                        // The TDA9 impedance case checks only the end-of-phase guard, not the
                        // early-phase window used by most other TDA9 cases. Measuring therefore
                        // starts with the first block of the phase.
                        case (int)SignalGen.enum_sig.I855_IMPED_TDA9:
                            if ((StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms)))
                                this.M_IMPED_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение сигнала 1020-1000Гц - интермодуляционные искажения мощн. П.Ф."
                        // ASIM uses the end guard only. Its TDA9 counterpart below adds the
                        // early-phase window and keeps a separate instance.
                        case (int)SignalGen.enum_sig.I251_ASIM:
                            if (StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms))
                                this.M_ASIM.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение сигнала 1020-1000Гц - интермодуляционные искажения мощн. П.Ф. на плате TDA9"
                        case (int)SignalGen.enum_sig.I879_ASIM_TDA9:
                            if ((StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms)) && (StepPhase.TimerEnd_ms - StepPhase.Timer_ms <= (tm_meas - CommonData.Setting.Dead_timeEnd_TDA9_ms)))
                                this.M_ASIM_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение сигнала DTMF - частотный дифференциальный сдвиг вызывного сигнала"
                        // DTMF measurement, both plain and TDA9, runs on every drained block with
                        // no time guard.
                        case (int)SignalGen.enum_sig.I700_DTMF:
                            this.M_DTMF.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение сигнала DTMF - демодуляция на плате TDA9"
                        case (int)SignalGen.enum_sig.I818_DTMF_TDA9:
                        case (int)SignalGen.enum_sig.I867_DTMF_TDA9:
                            this.M_DTMF_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение кода P862 (Интегральный показатель качества передачи речи"
                        // P862 blocks are measured whether or not GetADCMeasured was raised for
                        // this call. The StartP862 setting affects only the event.
                        case (int)SignalGen.enum_sig.I837_INTP862:
                            this.M_P862.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение кода INT_P862_TDA9 (Интегральный показатель качества передачи речи."
                        // Both TDA9 P862 codes share M_P862_TDA9 and have no time guard.
                        case (int)SignalGen.enum_sig.I827_INTP862_TDA9:
                        case (int)SignalGen.enum_sig.I876_INTP862_TDA9:
                            this.M_P862_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Демодуляция сигнала DTMF - Демодуляция кода Кх"
                        // The demodulation cases pass every block to their measurers with no time
                        // guard. Each pair of codes shares one instance.
                        case (int)SignalGen.enum_sig.I821_Demod_DTMF:
                        case (int)SignalGen.enum_sig.I870_Demod_DTMF:
                            this.M_Demod_DTMF.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Демодуляция сигнала DTMF - Демодуляция бланка ответа"
                        case (int)SignalGen.enum_sig.I824_DemodResult:
                        case (int)SignalGen.enum_sig.I873_DemodResult:
                        this.M_Demod_Result.Measure(StepPhase);
                        break;
                        #endregion
                        #region "Измерение шумов"
                        // All five noise codes, including the two TDA9 ones, go to the single
                        // M_NOISE instance with only the end guard. The TDA9 noise codes here do
                        // not get the early-phase window.
                        case (int)SignalGen.enum_sig.I203_NOISE:
                        case (int)SignalGen.enum_sig.I260_NOISE:
                        case (int)SignalGen.enum_sig.I305_NOISE:
                        case (int)SignalGen.enum_sig.I806_NOISE_TDA9:
                        case (int)SignalGen.enum_sig.I858_NOISE_TDA9:
                            if (StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms))
                                this.M_NOISE.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение амплитуды эхо-сигнала в АЛ."
                        // ECHO codes use the end guard only and share M_ECHO.
                        case (int)SignalGen.enum_sig.I296_ECHO:
                        case (int)SignalGen.enum_sig.I299_ECHO:
                            if (StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms))
                                this.M_ECHO.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение амплитуды эхо-сигнала в АЛ. на плате TDA9"
                        // ECHO_TDA9 uses the two-sided window and an instance separate from
                        // M_ECHO.
                        case (int)SignalGen.enum_sig.I849_ECHO_TDA9:
                        case (int)SignalGen.enum_sig.I852_ECHO_TDA9:
                            if ((StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms)) && (StepPhase.TimerEnd_ms - StepPhase.Timer_ms <= (tm_meas - CommonData.Setting.Dead_timeEnd_TDA9_ms)))
                                this.M_ECHO_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение напряжения  (2004Гц - 300Гц)/2004Гц*100% в АЛ"
                        // O131 here and O42 below each use the end guard only.
                        case (int)SignalGen.enum_sig.I223_O131:
                        case (int)SignalGen.enum_sig.I789_O131:
                            if (StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms))
                                this.M_O131.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение напряжения  (2804Гц - 300Гц)/2804Гц*100% в АЛ"
                        case (int)SignalGen.enum_sig.I206_O42:
                        case (int)SignalGen.enum_sig.I792_O42:
                            if (StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms))
                                this.M_O42.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение напряжения  (2004Гц - 300Гц)/2004Гц*100% в АЛ на плате TDA9"
                        // Codes I812_O132_TDA9 and I861_O132_TDA9 are dispatched to M_O131_TDA9
                        // with the two-sided window. SetCurSignal prepares that same instance for
                        // them.
                        case (int)SignalGen.enum_sig.I812_O132_TDA9:
                        case (int)SignalGen.enum_sig.I861_O132_TDA9:
                            if ((StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms)) && (StepPhase.TimerEnd_ms - StepPhase.Timer_ms <= (tm_meas - CommonData.Setting.Dead_timeEnd_TDA9_ms)))
                                this.M_O131_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение напряжения  (2804Гц - 300Гц)/2804Гц*100% в АЛ. на плате TDA9"
                        case (int)SignalGen.enum_sig.I815_O42_TDA9:
                        case (int)SignalGen.enum_sig.I864_O42_TDA9:
                            if ((StepPhase.TimerEnd_ms >= (tm_meas + CommonData.Setting.Dead_timeEnd_ms)) && (StepPhase.TimerEnd_ms - StepPhase.Timer_ms <= (tm_meas - CommonData.Setting.Dead_timeEnd_TDA9_ms)))
                                this.M_O42_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Занятие измерительно комплекса ТфОП"
                        // From here to the end of the switch, each PSTN state and SKPV case hands
                        // every block to its measurer with no time guard. These measurers
                        // therefore also see the final Dead_timeEnd_ms of the phase.
                        case (int)SignalGen.enum_sig.I263_STATE1:
                            this.M_PSTN_LINE_HOOK_ON.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Проверка зашунтированного разговорного тракта с вызовом СПВ"
                        case (int)SignalGen.enum_sig.I933_STATE17:
                            this.M_PSTN_LINE_SPV.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Освобождение измерительно комплекса ТфОП"
                        // I308_STATE_OFF here and I281_STATE7 below are separate cases with
                        // separate measurers, M_PSTN_LINE_HOOK_OFF and M_ENDCALL.
                        case (int)SignalGen.enum_sig.I308_STATE_OFF:
                            this.M_PSTN_LINE_HOOK_OFF.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Измерение сигнала «Ответ АТС"
                        case (int)SignalGen.enum_sig.I269_STATE2:
                            this.M_ANSWER_ATS.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Использование соединительного linkz-ref"
                        case (int)SignalGen.enum_sig.I400_STATE11:
                            this.M_PSTN_IN_CALL.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Дозвон по номеру"
                        case (int)SignalGen.enum_sig.I272_STATE3:
                            this.M_CALLNUMER.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Анализ СКПВ ИМ TDA5G"
                        // SKPV analysis has one case per board: I275_STATE4 goes to M_SKPV_TDA5G
                        // and I895_STATE4_TDA9 goes to M_SKPV_TDA9.
                        case (int)SignalGen.enum_sig.I275_STATE4:
                            this.M_SKPV_TDA5G.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Анализ СКПВ ИМ TDA9"
                        case (int)SignalGen.enum_sig.I895_STATE4_TDA9:
                            this.M_SKPV_TDA9.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Освобождение измерительно комплекса ТфОП"
                        case (int)SignalGen.enum_sig.I281_STATE7:
                            this.M_ENDCALL.Measure(StepPhase);
                            break;
                        #endregion
                        #region "(Занято на выходЖ) Освобождение измерительно комплекса ТфОП"
                        case (int)SignalGen.enum_sig.I278_STATE6:
                            this.M_BUSY.Measure(StepPhase);
                            break;
                        #endregion
                        #region "Анализ СКПВ (вызов АО)"
                        // I405_STATE12 is the only code routed to M_SKPV_AO_AT3.
                        case (int)SignalGen.enum_sig.I405_STATE12:
                            this.M_SKPV_AO_AT3.Measure(StepPhase);
                            break;
                        #endregion
					}
                    // Call statistics are re-evaluated after every block. Cycle_Measure_Calls does
                    // real work only when the update or end-of-session flag is set.
                    Cycle_Measure();
					// Once the phase end time is past, SaveNextADC is called and the loop stops.
					// Blocks still waiting in the board buffer are left for the next call rather
					// than handed to this phase's measurer.
					if ((StepPhase.TimerEnd_ms) < System.Environment.TickCount)
					{
                        // SaveNextADC runs while the lock on the ADC buffer is still held. The
                        // lock is released only when the break leaves the lock block.
                        FT_Common.SaveNextADC();
						break;
					}
				}
			}					
			int dMeasure = System.Environment.TickCount - tm_meas; 
			//оцениваем время измерения
		}
    
        /// <summary>
        /// Описывает свойство отдающее код текущего сигнала
        /// </summary>
        public int CurrentSignal
        {
            // Returns the code of the signal last passed to SetCurSignal. It reads DataSignal
            // directly, so SetCurSignal must have run first.
            get
            {
                return DataSignal.id_Signal;
            }
        }
        /// <summary>
        /// Описывает метод установки текущего сигнала на экземпляре класса
        /// </summary>
        /// <param name="data">Сигнал, который необходимо установить</param>
        public void SetCurSignal(Signal data)
        {
			// The signal must be set before Measure, CurrentSignal or SetCurPhase is used, because
			// all of them read DataSignal.
			this.DataSignal = data;
            // Each measurer is created on first use and then kept for the life of this manager.
            // Switching to another signal in the same family reuses the instance and only calls
            // ResettingSignal with the new data.
            switch (this.DataSignal.id_Signal)
			{
				#region "Измерение напряжения  1004Гц в АЛ"
				// Every case follows one pattern: create the measurer if its field is null, then
				// call ResettingSignal with the new signal. A code listed in no case still
				// replaces DataSignal but touches no measurer.
				case (int) SignalGen.enum_sig.I58_SIN:
				case (int) SignalGen.enum_sig.I245_SIN:
				case (int) SignalGen.enum_sig.I257_SIN:
                case (int) SignalGen.enum_sig.I287_SIN:
					// The null test keeps one instance per family. A second signal of the same
					// family reaches ResettingSignal on the existing object instead of on a new
					// one.
					if (this.M_SIN == null)
					{
                        this.M_SIN = new Met_SIN();
					}
					// ResettingSignal is called on every SetCurSignal, for a new instance and for
					// a reused one alike, so the measurer receives the data just passed in each
					// time.
					this.M_SIN.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "(1004Гц - 200Гц)/1004Гц*100% в АЛ"
				case (int) SignalGen.enum_sig.I60_O132:
				case (int) SignalGen.enum_sig.I290_O132:
                case (int)SignalGen.enum_sig.I786_O132:
					if (this.M_O132 == null)
					{
                        this.M_O132 = new Met_O132();
					}
					this.M_O132.ResettingSignal(this.DataSignal);					
					break;
				#endregion
				#region "(1004Гц - 200Гц)/1004Гц*100% в АЛ на плате TDA9"
                // The TDA9 variant lives in its own field, so switching between plain and TDA9
                // O132 codes never shares state between the two instances.
                case (int)SignalGen.enum_sig.I809_O132_TDA9:
                case (int)SignalGen.enum_sig.I843_O132_TDA9:
					if (this.M_O132_TDA9 == null)
					{
                        this.M_O132_TDA9 = new Met_O132_TDA9();
					}
					this.M_O132_TDA9.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение 3-х уведомительных сигналов"
				case (int) SignalGen.enum_sig.I59_MTTS:
				case (int) SignalGen.enum_sig.I248_MTTS:
                case (int)SignalGen.enum_sig.I293_MTTS:
					if (this.M_MTTS == null)
					{
                        this.M_MTTS = new Met_MTTS();
					}
					this.M_MTTS.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение 3-х уведомительных сигналов на плате TDA9"
                case (int)SignalGen.enum_sig.I803_MTTS_TDA9:
                case (int)SignalGen.enum_sig.I846_MTTS_TDA9:
					if (this.M_MTTS_TDA9 == null)
					{
                        this.M_MTTS_TDA9 = new Met_MTTS_TDA9();
					}
					this.M_MTTS_TDA9.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Затухание на ближнем конце линейного тракта TDA9"
                case (int)SignalGen.enum_sig.I830_NEXT_TDA9:
					if (this.M_NEXT_TDA9 == null)
					{
                        this.M_NEXT_TDA9 = new Met_NEXT_TDA9();
					}
					this.M_NEXT_TDA9.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение напряжения  1004Гц в АЛ  плата TDA9"
                case (int)SignalGen.enum_sig.I800_SIN_TDA9:
                case (int)SignalGen.enum_sig.I840_SIN_TDA9:
					if (this.M_SIN_TDA9 == null)
					{
                        this.M_SIN_TDA9 = new Met_SIN_TDA9();
					}
					this.M_SIN_TDA9.ResettingSignal(this.DataSignal);					
					break;
				#endregion
				#region "Измерение полного комплексного входного сопротивления Z"
				// Impedance codes I254 and I302 share M_IMPED. The TDA9 code I855 below gets its
				// own M_IMPED_TDA9.
				case (int) SignalGen.enum_sig.I254_IMPEDANCE:
				case (int) SignalGen.enum_sig.I302_IMPEDANCE:
					if (this.M_IMPED == null)
					{
                        this.M_IMPED = new Met_IMPEDANCE();
					}
					this.M_IMPED.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение полного комплексного входного сопротивления Z на плате TDA9"
                case (int)SignalGen.enum_sig.I855_IMPED_TDA9:
					if (this.M_IMPED_TDA9 == null)
					{
                        this.M_IMPED_TDA9 = new Met_IMPEDANCE_TDA9();
					}
					this.M_IMPED_TDA9.ResettingSignal(this.DataSignal); 
					break;
				#endregion
				#region "Измерение сигнала 1020-1000Гц - интермодуляционные искажения мощн. П.Ф."
                case (int)SignalGen.enum_sig.I251_ASIM:
					if (this.M_ASIM == null)
					{
                        this.M_ASIM = new Met_ASIM();
					}
					this.M_ASIM.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение сигнала 1020-1000Гц - интермодуляционные искажения мощн. П.Ф. на плате TDA9"
                case (int)SignalGen.enum_sig.I879_ASIM_TDA9:
					if (this.M_ASIM_TDA9 == null)
					{
                        this.M_ASIM_TDA9 = new Met_ASIM_TDA9();
					}
					this.M_ASIM_TDA9.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение сигнала DTMF - частотный дифференциальный сдвиг вызывного сигнала"
                // The plain DTMF code I700 and the two TDA9 DTMF codes use different measurer
                // types and different fields.
                case (int)SignalGen.enum_sig.I700_DTMF:
					if (this.M_DTMF == null)
					{
                        this.M_DTMF = new Met_DTMF();
					}
					this.M_DTMF.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение сигнала DTMF - демодуляция на плате TDA9"
                case (int)SignalGen.enum_sig.I818_DTMF_TDA9:
                case (int)SignalGen.enum_sig.I867_DTMF_TDA9:
					if (this.M_DTMF_TDA9 == null)
					{
                        this.M_DTMF_TDA9 = new Met_DTMF_TDA9();
					}
					this.M_DTMF_TDA9.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение кода P862 (Интегральный показатель качества передачи речи"
                // The plain P862 code has one case and its own instance. The two TDA9 P862 codes
                // below share M_P862_TDA9.
                case (int)SignalGen.enum_sig.I837_INTP862:
					if (this.M_P862 == null)
					{
                        this.M_P862 = new Met_P862();
					}
					this.M_P862.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение кода INT_P862_TDA9 (Интегральный показатель качества передачи речи."
				case (int) SignalGen.enum_sig.I827_INTP862_TDA9:
				case (int) SignalGen.enum_sig.I876_INTP862_TDA9:
					if (this.M_P862_TDA9 == null)
					{
                        this.M_P862_TDA9 = new Met_P862_TDA9();
					}
					this.M_P862_TDA9.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Демодуляция сигнала DTMF - Демодуляция кода Кх"
				case (int) SignalGen.enum_sig.I821_Demod_DTMF:
				case (int) SignalGen.enum_sig.I870_Demod_DTMF:
					if (this.M_Demod_DTMF == null)
					{
                        this.M_Demod_DTMF = new Met_Demod_DTMF();
					}
					this.M_Demod_DTMF.ResettingSignal(this.DataSignal);					
					break;
				#endregion
				#region "Демодуляция сигнала DTMF - Демодуляция бланка ответа"
                case (int)SignalGen.enum_sig.I824_DemodResult:
                case (int)SignalGen.enum_sig.I873_DemodResult:
					if (this.M_Demod_Result == null)
					{
                        this.M_Demod_Result = new Met_Demod_Result();
					}
					this.M_Demod_Result.ResettingSignal(this.DataSignal); 					
					break;
				#endregion
				#region "Измерение шумов"
				// The two TDA9 noise codes share M_NOISE with the three plain noise codes. Moving
				// between any of these five codes reuses one instance and only calls
				// ResettingSignal.
				case (int) SignalGen.enum_sig.I203_NOISE:
				case (int) SignalGen.enum_sig.I260_NOISE:
				case (int) SignalGen.enum_sig.I305_NOISE:
				case (int) SignalGen.enum_sig.I806_NOISE_TDA9:
				case (int) SignalGen.enum_sig.I858_NOISE_TDA9:
					if (this.M_NOISE == null)
					{
                        this.M_NOISE = new Met_NOISE();
					}
					this.M_NOISE.ResettingSignal(this.DataSignal);					
					break;
				#endregion
				#region "Измерение напряжения  (2004Гц - 300Гц)/2004Гц*100% в АЛ"
				case (int) SignalGen.enum_sig.I223_O131:
                case (int)SignalGen.enum_sig.I789_O131:
					if (this.M_O131 == null)
					{
                        this.M_O131 = new Met_O131();
					}
					this.M_O131.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение напряжения  (2804Гц - 300Гц)/2804Гц*100% в АЛ"
				case (int) SignalGen.enum_sig.I206_O42:
                case (int)SignalGen.enum_sig.I792_O42:
					if (this.M_O42 == null)
					{
                        this.M_O42 = new Met_O42();
					}
					this.M_O42.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение напряжения  (2004Гц - 300Гц)/2004Гц*100% в АЛ на плате TDA9"
                // I812 and I861 are prepared on M_O131_TDA9, matching the dispatch in Measure and
                // the phase reset in SetCurPhase.
                case (int)SignalGen.enum_sig.I812_O132_TDA9:
                case (int)SignalGen.enum_sig.I861_O132_TDA9:
					if (this.M_O131_TDA9 == null)
					{
                        this.M_O131_TDA9 = new Met_O131_TDA9();
					}
					this.M_O131_TDA9.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение напряжения  (2804Гц - 300Гц)/2804Гц*100% в АЛ. на плате TDA9"
                case (int)SignalGen.enum_sig.I815_O42_TDA9:
                case (int)SignalGen.enum_sig.I864_O42_TDA9:
					if (this.M_O42_TDA9 == null)
					{
                        this.M_O42_TDA9 = new Met_O42_TDA9();
					}
					this.M_O42_TDA9.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение амплитуды эхо-сигнала в АЛ."
				case (int) SignalGen.enum_sig.I296_ECHO:
				case (int) SignalGen.enum_sig.I299_ECHO:
					if (this.M_ECHO == null)
					{
                        this.M_ECHO = new Met_ECHO();
					}
					this.M_ECHO.ResettingSignal(this.DataSignal);					
					break;
				#endregion
				#region "Измерение амплитуды эхо-сигнала в АЛ. на плате TDA9"
                case (int)SignalGen.enum_sig.I849_ECHO_TDA9:
                case (int)SignalGen.enum_sig.I852_ECHO_TDA9:
					if (this.M_ECHO_TDA9 == null)
					{
                        this.M_ECHO_TDA9 = new Met_ECHO_TDA9();
					}
					this.M_ECHO_TDA9.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Занятие измерительно комплекса ТфОП"
                // Each PSTN state code from here on maps to exactly one measurer, with one code
                // per case.
                case (int)SignalGen.enum_sig.I263_STATE1:
					if (this.M_PSTN_LINE_HOOK_ON == null)
					{
                        this.M_PSTN_LINE_HOOK_ON = new Met_PSTN_LINE_HOOK_ON();
					}
					this.M_PSTN_LINE_HOOK_ON.ResettingSignal(this.DataSignal);					
					break;
				#endregion
				#region "Проверка зашунтированного разговорного тракта с вызовом СПВ"
                case (int)SignalGen.enum_sig.I933_STATE17:
					if (this.M_PSTN_LINE_SPV == null)
					{
                        this.M_PSTN_LINE_SPV = new Met_PSTN_LINE_SPV();
					}
					this.M_PSTN_LINE_SPV.ResettingSignal(this.DataSignal);					
					break;
				#endregion
				#region "Освобождение измерительно комплекса ТфОП"
                case (int)SignalGen.enum_sig.I308_STATE_OFF:
					if (this.M_PSTN_LINE_HOOK_OFF == null)
					{
                        this.M_PSTN_LINE_HOOK_OFF = new Met_PSTN_LINE_HOOK_OFF();
					}
					this.M_PSTN_LINE_HOOK_OFF.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Измерение сигнала «Ответ АТС"
                case (int)SignalGen.enum_sig.I269_STATE2:
					if (this.M_ANSWER_ATS == null)
					{
                        this.M_ANSWER_ATS = new Met_ANSWER_ATS();
					}
					this.M_ANSWER_ATS.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Использование соединительного linkz-ref"
                case (int)SignalGen.enum_sig.I400_STATE11:
					if (this.M_PSTN_IN_CALL == null)
					{
                        this.M_PSTN_IN_CALL = new Met_PSTN_IN_CALL();
					}
					this.M_PSTN_IN_CALL.ResettingSignal(this.DataSignal);			
					break;
				#endregion
				#region "Дозвон по номеру"
                case (int)SignalGen.enum_sig.I272_STATE3:
					if (this.M_CALLNUMER == null)
					{
                        this.M_CALLNUMER = new Met_CALLNUMER();
					}
					this.M_CALLNUMER.ResettingSignal(this.DataSignal);					
					break;
				#endregion
				#region "Анализ СКПВ ИМ TDA5G"
                // I275_STATE4 and I895_STATE4_TDA9 each get their own SKPV measurer, so the two
                // boards' analyses do not share an instance.
                case (int)SignalGen.enum_sig.I275_STATE4:
					if (this.M_SKPV_TDA5G == null)
					{
                        this.M_SKPV_TDA5G = new Met_SKPV_TDA5G();
					}
					this.M_SKPV_TDA5G.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Анализ СКПВ ИМ TDA9"
                case (int)SignalGen.enum_sig.I895_STATE4_TDA9:
					if (this.M_SKPV_TDA9 == null)
					{
                        this.M_SKPV_TDA9 = new Met_SKPV_TDA9();
					}
					this.M_SKPV_TDA9.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Освобождение измерительно комплекса ТфОП"
                case (int)SignalGen.enum_sig.I281_STATE7:
					if (this.M_ENDCALL == null)
					{
                        this.M_ENDCALL = new Met_ENDCALL();
					}
					this.M_ENDCALL.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "(Занято на выходЖ) Освобождение измерительно комплекса ТфОП"
                case (int)SignalGen.enum_sig.I278_STATE6:
					if (this.M_BUSY == null)
					{
                        this.M_BUSY = new Met_BUSY();
					}
					this.M_BUSY.ResettingSignal(this.DataSignal);
					break;
				#endregion
				#region "Анализ СКПВ (вызов АО)"
                case (int)SignalGen.enum_sig.I405_STATE12:
					if (this.M_SKPV_AO_AT3 == null)
					{
                        this.M_SKPV_AO_AT3 = new Met_SKPV_AO_AT3();
					}
					this.M_SKPV_AO_AT3.ResettingSignal(this.DataSignal);
					break;
				#endregion
                #region "калибровка первого типа"
                // The first calibration type covers I882_Calibr_RT, I885_Calibr_Gen and
                // I888_Calibr_Io, all sharing M_CalibrMeter. Only I891_Calibr_Gen uses
                // M_CalibrGen.
                case (int)SignalGen.enum_sig.I882_Calibr_RT:
                case (int)SignalGen.enum_sig.I885_Calibr_Gen:
                case (int)SignalGen.enum_sig.I888_Calibr_Io:
					if (this.M_CalibrMeter == null)
					{
                        this.M_CalibrMeter = new Met_CalibrMeter();
					}
					this.M_CalibrMeter.ResettingSignal(this.DataSignal);
					break;
				#endregion
                #region "калибровка RT_HOOK_ON"
                case (int)SignalGen.enum_sig.I913_Calibr_RT_HOOK_ON:
                        if (this.M_Calibr_RT_HOOK_ON == null)
                        {
                            this.M_Calibr_RT_HOOK_ON = new Met_Calibr_RT_HOOK_ON();
                        }
                        this.M_Calibr_RT_HOOK_ON.ResettingSignal(this.DataSignal);
                        break;
                #endregion
                #region "калибровка RT_HOOK_OFF"
                case (int)SignalGen.enum_sig.I916_Calibr_RT_HOOK_OFF:
                        if (this.M_Calibr_RT_HOOK_OFF == null)
                        {
                            this.M_Calibr_RT_HOOK_OFF = new Met_Calibr_RT_HOOK_OFF();
                        }
                        this.M_Calibr_RT_HOOK_OFF.ResettingSignal(this.DataSignal);
                        break;
                #endregion
                #region "калибровка второго типа"
                case (int)SignalGen.enum_sig.I891_Calibr_Gen:
					if (this.M_CalibrGen == null)
					{
                        this.M_CalibrGen = new Met_CalibrGen();
					}
					this.M_CalibrGen.ResettingSignal(this.DataSignal);
					break;
				#endregion
                #region "AboutAnalyzer"
                // AboutAnalyzer and DefaultEEPROM below follow the same create-once,
                // reset-per-signal pattern as the measuring families.
                case (int)SignalGen.enum_sig.I900_AboutAnalyzer:
					if (this.M_AboutAnalyzer == null)
					{
                        this.M_AboutAnalyzer = new Met_AboutAnalyzer();
					}
					this.M_AboutAnalyzer.ResettingSignal(this.DataSignal);
					break;
				#endregion
                #region "Разрешить запись в EEPROM"
                case (int)SignalGen.enum_sig.I923_DefaultEEPROM:
					if (this.M_DefaultEEPROM == null)
					{
                        this.M_DefaultEEPROM = new Met_DefaultEEPROM();
					}
					this.M_DefaultEEPROM.ResettingSignal(this.DataSignal);
					break;
				#endregion
			}
        }
        /// <summary>
        /// Описывает метод установки текущей прохождения сигнала
        /// </summary>
        public void SetCurPhase()
        {
			// currStepPhase indexes the signal's phase list, so it must be a valid index into
			// StepPhase. SetCurSignal must have been called first.
			this.StepPhase = (TStepPhase)this.DataSignal.StepPhase[this.DataSignal.currStepPhase];
            // The measurer is reset only if it already exists. Signals that have no case here keep
            // their measurer's state from one phase to the next.
            switch (this.DataSignal.id_Signal)
			{
				#region "Занятие измерительно комплекса ТфОП"
                // The cases here reset the current measurer at the start of each phase. Several
                // codes have no case: impedance I254 and I302, ASIM I251 and I879, DTMF I700, all
                // five noise codes, and states I400, I275, I895, I281, I278 and I405. Their
                // measurers carry state across phases and are touched again only when SetCurSignal
                // calls ResettingSignal.
                case (int)SignalGen.enum_sig.I263_STATE1:
					// The phase reset is skipped when the measurer does not exist yet. A prior
					// SetCurSignal for the same code would already have created it.
					if (this.M_PSTN_LINE_HOOK_ON != null)
					{
						this.M_PSTN_LINE_HOOK_ON.ResettingPhase();
					}
					break;
				#endregion
				#region "Проверка зашунтированного разговорного тракта с вызовом СПВ"
                case (int)SignalGen.enum_sig.I933_STATE17:
					if (this.M_PSTN_LINE_SPV != null)
					{
						this.M_PSTN_LINE_SPV.ResettingPhase();
					}
					break;
				#endregion
				#region "Освобождение измерительно комплекса ТфОП"
                case (int)SignalGen.enum_sig.I308_STATE_OFF:
					if (this.M_PSTN_LINE_HOOK_OFF != null)
					{
						this.M_PSTN_LINE_HOOK_OFF.ResettingPhase();
					}
					break;
				#endregion
				#region "Измерение сигнала «Ответ АТС»"
                case (int)SignalGen.enum_sig.I269_STATE2:
					if (this.M_ANSWER_ATS != null)
					{
						this.M_ANSWER_ATS.ResettingPhase();
					}
					break;
				#endregion
				#region "Дозвон по номеру"
                case (int)SignalGen.enum_sig.I272_STATE3:
					if (this.M_CALLNUMER != null)
					{
						this.M_CALLNUMER.ResettingPhase();						
					}
					break;
				#endregion
				#region "Измерение амплитуды эхо-сигнала в АЛ."
				// Both ECHO codes reset the shared M_ECHO at each phase. ECHO_TDA9 below resets
				// its own instance.
				case (int) SignalGen.enum_sig.I296_ECHO:
				case (int) SignalGen.enum_sig.I299_ECHO:
					if (this.M_ECHO != null)
					{
						this.M_ECHO.ResettingPhase();
					}
					break;
				#endregion
				#region "Измерение амплитуды эхо-сигнала в АЛ. на плате TDA9"
                case (int)SignalGen.enum_sig.I849_ECHO_TDA9:
                case (int)SignalGen.enum_sig.I852_ECHO_TDA9:
					if (this.M_ECHO_TDA9 != null)
					{
						this.M_ECHO_TDA9.ResettingPhase();
					}
					break;
				#endregion
				#region "(1004Гц - 200Гц)/1004Гц*100% в АЛ"
				case (int) SignalGen.enum_sig.I60_O132:
				case (int) SignalGen.enum_sig.I290_O132:
                case (int)SignalGen.enum_sig.I786_O132:
					if (this.M_O132 != null)
					{
						this.M_O132.ResettingPhase();
					}
					break;
                #endregion
                #region "(1004Гц - 200Гц)/1004Гц*100% в АЛ на плате TDA9"
                case (int)SignalGen.enum_sig.I809_O132_TDA9:
                case (int)SignalGen.enum_sig.I843_O132_TDA9:
					if (this.M_O132_TDA9 != null)
					{
						this.M_O132_TDA9.ResettingPhase();
					}
					break;
				#endregion
				#region "(2004Гц - 300Гц)/2004Гц*100% в АЛ."
				case (int) SignalGen.enum_sig.I223_O131:
                case (int)SignalGen.enum_sig.I789_O131:
					if (this.M_O131 != null)
					{
						this.M_O131.ResettingPhase();
					}
					break;
				#endregion
				#region "(2804Гц - 300Гц)/2804Гц*100% в АЛ."
				case (int) SignalGen.enum_sig.I206_O42:
                case (int)SignalGen.enum_sig.I792_O42:
					if (this.M_O42 != null)
					{
						this.M_O42.ResettingPhase();
					}
					break;
				#endregion
				#region "(2004Гц - 300Гц)/2004Гц*100% в АЛ. на плате TDA9"
                case (int)SignalGen.enum_sig.I812_O132_TDA9:
                case (int)SignalGen.enum_sig.I861_O132_TDA9:
					if (this.M_O131_TDA9 != null)
					{
						this.M_O131_TDA9.ResettingPhase();
					}
					break;
				#endregion
				#region "(2804Гц - 300Гц)/2804Гц*100% в АЛ. на плате TDA9"
                case (int)SignalGen.enum_sig.I815_O42_TDA9:
                case (int)SignalGen.enum_sig.I864_O42_TDA9:
					if (this.M_O42_TDA9 != null)
					{
						this.M_O42_TDA9.ResettingPhase();
					}
					break;
				#endregion
				#region "Измерение 3-х уведомительных сигналов"
				case (int) SignalGen.enum_sig.I59_MTTS:
                case (int)SignalGen.enum_sig.I248_MTTS:
                case (int)SignalGen.enum_sig.I293_MTTS:
					if (this.M_MTTS != null)
					{
						this.M_MTTS.ResettingPhase();
					}
					break;
				#endregion
				#region "Измерение напряжения  1000Гц в АЛ при программной настройке на плате TDA9"
                case (int)SignalGen.enum_sig.I800_SIN_TDA9:
                case (int)SignalGen.enum_sig.I840_SIN_TDA9:
					if (this.M_SIN_TDA9 != null)
					{
						this.M_SIN_TDA9.ResettingPhase();
					}
					break;
				#endregion
				#region "Измерение 3-х уведомительных сигналов на плате TDA9"
                case (int)SignalGen.enum_sig.I803_MTTS_TDA9:
                case (int)SignalGen.enum_sig.I846_MTTS_TDA9:
					if (this.M_MTTS_TDA9 != null)
					{
						this.M_MTTS_TDA9.ResettingPhase();
					}
					break;
				#endregion
				#region "Измерение полного комплексного входного сопротивления Z на плате TDA9"
                case (int)SignalGen.enum_sig.I855_IMPED_TDA9:
					if (this.M_IMPED_TDA9 != null)
					{
						this.M_IMPED_TDA9.ResettingPhase();
					}
					break;
				#endregion
				#region "Затухание на ближнем конце линейного тракта TDA9"
                case (int)SignalGen.enum_sig.I830_NEXT_TDA9:
					if (this.M_NEXT_TDA9 != null)
					{
						this.M_NEXT_TDA9.ResettingPhase();
					}
					break;
				#endregion
				#region "Измерение сигнала DTMF - демодуляция на плате TDA9"
                case (int)SignalGen.enum_sig.I818_DTMF_TDA9:
                case (int)SignalGen.enum_sig.I867_DTMF_TDA9:
					if (this.M_DTMF_TDA9 != null)
					{
						this.M_DTMF_TDA9.ResettingPhase();
					}
					break;
				#endregion
				#region "Измерение напряжения  1004Гц в АЛ"
				case (int) SignalGen.enum_sig.I58_SIN:
				case (int) SignalGen.enum_sig.I245_SIN:
                case (int)SignalGen.enum_sig.I257_SIN:
                case (int)SignalGen.enum_sig.I287_SIN:
					if (this.M_SIN != null)
					{
						this.M_SIN.ResettingPhase();
					}
					break;
				#endregion
				#region "Демодуляция сигнала DTMF - Демодуляция кода Кх"
				case (int) SignalGen.enum_sig.I821_Demod_DTMF:
                case (int)SignalGen.enum_sig.I870_Demod_DTMF:
					if (this.M_Demod_DTMF != null)
					{
						this.M_Demod_DTMF.ResettingPhase();
					}
					break;
				#endregion
				#region "Демодуляция сигнала DTMF - Демодуляция бланка ответа"
                case (int)SignalGen.enum_sig.I824_DemodResult:
                case (int)SignalGen.enum_sig.I873_DemodResult:
					if (this.M_Demod_Result != null)
					{
						this.M_Demod_Result.ResettingPhase();
					}
					break;
				#endregion
				#region "Измерение кода P862 (Интегральный показатель качества передачи речи"
                case (int)SignalGen.enum_sig.I837_INTP862:
					if (this.M_P862 != null)
					{
						this.M_P862.ResettingPhase();
					}
					break;
				#endregion
				#region "Измерение кода INT_P862_TDA9 (Интегральный показатель качества передачи речи."
				case (int) SignalGen.enum_sig.I827_INTP862_TDA9:
				case (int) SignalGen.enum_sig.I876_INTP862_TDA9:
					if (this.M_P862_TDA9 != null)
					{
						this.M_P862_TDA9.ResettingPhase();
					}
					break;
				#endregion
                #region "калибровка первого типа"
                // All three first-type calibration codes reset the same M_CalibrMeter at each
                // phase.
                case (int)SignalGen.enum_sig.I882_Calibr_RT:
                case (int)SignalGen.enum_sig.I885_Calibr_Gen:
                case (int)SignalGen.enum_sig.I888_Calibr_Io:
					if (this.M_CalibrMeter != null)
					{
						this.M_CalibrMeter.ResettingPhase();
					}
					break;
				#endregion
                #region "калибровка RT_HOOK_ON"
                case (int)SignalGen.enum_sig.I913_Calibr_RT_HOOK_ON:
                        if (this.M_Calibr_RT_HOOK_ON != null)
                        {
                            this.M_Calibr_RT_HOOK_ON.ResettingPhase();
                        }
                        break;
                #endregion
                #region "калибровка RT_HOOK_OFF"
                case (int)SignalGen.enum_sig.I916_Calibr_RT_HOOK_OFF:
                        if (this.M_Calibr_RT_HOOK_OFF != null)
                        {
                            this.M_Calibr_RT_HOOK_OFF.ResettingPhase();
                        }
                        break;
                #endregion
                #region "калибровка второго типа"
                case (int)SignalGen.enum_sig.I891_Calibr_Gen:
					if (this.M_CalibrGen != null)
					{
						this.M_CalibrGen.ResettingPhase();
					}
					break;
				#endregion
                #region "AboutAnalyzer"
                case (int)SignalGen.enum_sig.I900_AboutAnalyzer:
					if (this.M_AboutAnalyzer != null)
					{
						this.M_AboutAnalyzer.ResettingPhase();
					}
					break;
				#endregion
                #region "Разрешить запись в EEPROM"
                case (int)SignalGen.enum_sig.I923_DefaultEEPROM:
					if (this.M_DefaultEEPROM != null)
					{
						this.M_DefaultEEPROM.ResettingPhase();
					}
					break;
				#endregion
			}
        }
        #region Методы блоков измерений
        /// <summary>
        /// Описывает метод оценки измерений
        /// </summary>
        private void Cycle_Measure()
		{
			//Высчитывание циклического результата
			switch (this.DataSignal.id_Task)
			{
				// Call statistics are kept only for these task codes. For any other task,
				// Cycle_Measure does nothing.
				case (int) SignalGen.enum_taks.TASK_NORMA_CALL:
				case (int) SignalGen.enum_taks.TASK_MEAS_OLD:
				case (int) SignalGen.enum_taks.TASK_MEAS_NEW:
				case (int) SignalGen.enum_taks.TASK_NORMA_CALL_TDA9:
				case (int) SignalGen.enum_taks.TASK_MEAS_TDA9:
				case (int) SignalGen.enum_taks.TASK_CALIBRATION_2_4_TDA9:
				case (int) SignalGen.enum_taks.TASK_CALIBRATION_2_5_TDA9:
				case (int) SignalGen.enum_taks.TASK_CALIBRATION_2_6_TDA9:
					// The task code is passed on so that Cycle_Measure_Calls can choose between
					// the stop rule of TASK_NORMA_CALL and the shared rules of the other listed
					// tasks. This runs for every drained block, but the work inside depends on the
					// Calc._ClQual_Param flags.
					this.Cycle_Measure_Calls(this.DataSignal.id_Task);
					break;
			} 
		}
        /// <summary>
        /// Описывает метод оценки измерения вызоввв
        /// </summary>
        /// <param name="Task">Код измерения, резконтантный вызову</param>
        private void Cycle_Measure_Calls(int Task)
		{
			// val stays 0 unless a flag is set. The TASK_NORMA_CALL stop rule reads it only inside
			// the same flagged branch, after it holds the loss percentage.
			float val = 0;
			// CurTask keeps the task code for the stop-rule switch at the end of the method.
			int CurTask = Task;
			// ncl holds the class returned by Calc.ClassQ for one parameter at a time.
			int ncl;
			// str collects the text written to the Result_Call entry.
			string str;
			//Вычисление результата цикла по вызовам
			if ((Calc._ClQual_Param.bUpdateValues) || (Calc._ClQual_Param.bEndSeans))
			{
				// The update flag is cleared at once so the statistics below are recomputed only
				// when the flag is raised again. The end-of-session flag is cleared further down,
				// after the stop rules have run.
				Calc._ClQual_Param.bUpdateValues = false;
				// UpdateResultCycle is raised each time the statistics are recomputed and is not
				// cleared anywhere in this class.
				CommonData.Setting.UpdateResultCycle = true;
				// Loss percentage over all calls. Example: 3 lost out of 40 calls gives 3 / 40 *
				// 100 = 7.5. With zero calls, float division yields NaN or infinity rather than
				// throwing. This value is reused later by the TASK_NORMA_CALL stop rule.
				val = (float) Calc._ClQual_Param.Count_LossCalls_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;			
				// QSM receives the loss percentage through Calc.SetResult. The block below copies
				// each counter into element 0 of the float array in its MetPar entry. Each _prc
				// entry gets that counter divided by Count_Calls_cnt times 100, and an absent
				// entry is skipped. Example: 12 busy answers in 40 calls writes 12 to
				// Count_Busy_Answer_cnt and 30 to Count_Busy_Answer_prc. All these percentages
				// share the zero-call behaviour of the QSM value.
				Calc.SetResult("QSM", "", val, null);

				//"Count_Calls_cnt"
				if (CommonData.MetPar.Val["Count_Calls_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_Calls_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_Calls_cnt;
				//"Count_AccessCalls_cnt"
				if (CommonData.MetPar.Val["Count_AccessCalls_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_AccessCalls_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_AccessCalls_cnt;
				//"Count_AccessCalls_prc"
				if (CommonData.MetPar.Val["Count_AccessCalls_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_AccessCalls_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_AccessCalls_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_Busy_Answer_cnt"
				if (CommonData.MetPar.Val["Count_Busy_Answer_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_Busy_Answer_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_Busy_Answer_cnt;
				//"Count_Busy_Answer_prc"
				if (CommonData.MetPar.Val["Count_Busy_Answer_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_Busy_Answer_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_Busy_Answer_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_Busy_SKPV_cnt"
				if (CommonData.MetPar.Val["Count_Busy_SKPV_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_Busy_SKPV_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_Busy_SKPV_cnt;
				//"Count_Busy_SKPV_prc"
				if (CommonData.MetPar.Val["Count_Busy_SKPV_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_Busy_SKPV_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_Busy_SKPV_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_LossCalls_cnt"
				if (CommonData.MetPar.Val["Count_LossCalls_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_LossCalls_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_LossCalls_cnt;
				//"Count_LossCalls_prc"
				if (CommonData.MetPar.Val["Count_LossCalls_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_LossCalls_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_LossCalls_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_No_Answer_cnt"
				if (CommonData.MetPar.Val["Count_No_Answer_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_Answer_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_No_Answer_cnt;
				//"Count_No_Answer_prc"
				if (CommonData.MetPar.Val["Count_No_Answer_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_Answer_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_No_Answer_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_No_Busy_cnt"
				if (CommonData.MetPar.Val["Count_No_Busy_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_Busy_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_No_Busy_cnt;
				//"Count_No_Busy_prc"
				if (CommonData.MetPar.Val["Count_No_Busy_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_Busy_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_No_Busy_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_OverBusy_SKPV_cnt"
				if (CommonData.MetPar.Val["Count_OverBusy_SKPV_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_OverBusy_SKPV_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_OverBusy_SKPV_cnt;
				//"Count_OverBusy_SKPV_prc"
				if (CommonData.MetPar.Val["Count_OverBusy_SKPV_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_OverBusy_SKPV_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_OverBusy_SKPV_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_No_SKPV_No_AO_cnt"
				if (CommonData.MetPar.Val["Count_No_SKPV_No_AO_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_No_AO_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_No_SKPV_No_AO_cnt;
				//"Count_No_SKPV_No_AO_prc"
				if (CommonData.MetPar.Val["Count_No_SKPV_No_AO_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_No_AO_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_No_SKPV_No_AO_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_No_SKPV_is_AO_cnt"
				if (CommonData.MetPar.Val["Count_No_SKPV_is_AO_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_is_AO_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_No_SKPV_is_AO_cnt;
				//"Count_No_SKPV_is_AO_prc"
				if (CommonData.MetPar.Val["Count_No_SKPV_is_AO_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_is_AO_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_No_SKPV_is_AO_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_is_SKPV_No_AO_cnt"
				if (CommonData.MetPar.Val["Count_is_SKPV_No_AO_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_is_SKPV_No_AO_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_is_SKPV_No_AO_cnt;
				//"Count_is_SKPV_No_AO_prc"
				if (CommonData.MetPar.Val["Count_is_SKPV_No_AO_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_is_SKPV_No_AO_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_is_SKPV_No_AO_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_No_SKPV_No_TDA5G_cnt"
				if (CommonData.MetPar.Val["Count_No_SKPV_No_TDA5G_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_No_TDA5G_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_No_SKPV_No_TDA5G_cnt;
				//"Count_No_SKPV_No_TDA5G_prc"
				if (CommonData.MetPar.Val["Count_No_SKPV_No_TDA5G_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_No_TDA5G_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_No_SKPV_No_TDA5G_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_No_SKPV_is_TDA5G_cnt"
				if (CommonData.MetPar.Val["Count_No_SKPV_is_TDA5G_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_is_TDA5G_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_No_SKPV_is_TDA5G_cnt;
				//"Count_No_SKPV_is_TDA5G_prc"
				if (CommonData.MetPar.Val["Count_No_SKPV_is_TDA5G_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_is_TDA5G_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_No_SKPV_is_TDA5G_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_is_SKPV_No_TDA5G_cnt"
				if (CommonData.MetPar.Val["Count_is_SKPV_No_TDA5G_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_is_SKPV_No_TDA5G_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_is_SKPV_No_TDA5G_cnt;
				//"Count_is_SKPV_No_TDA5G_prc"
				if (CommonData.MetPar.Val["Count_is_SKPV_No_TDA5G_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_is_SKPV_No_TDA5G_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_is_SKPV_No_TDA5G_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_No_SKPV_No_TDA9_cnt"
				if (CommonData.MetPar.Val["Count_No_SKPV_No_TDA9_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_No_TDA9_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_No_SKPV_No_TDA9_cnt;
				//"Count_No_SKPV_No_TDA9_prc"
				if (CommonData.MetPar.Val["Count_No_SKPV_No_TDA9_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_No_TDA9_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_No_SKPV_No_TDA9_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_No_SKPV_is_TDA9_cnt"
				if (CommonData.MetPar.Val["Count_No_SKPV_is_TDA9_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_is_TDA9_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_No_SKPV_is_TDA9_cnt;
				//"Count_No_SKPV_is_TDA9_prc"
				if (CommonData.MetPar.Val["Count_No_SKPV_is_TDA9_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_No_SKPV_is_TDA9_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_No_SKPV_is_TDA9_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;
				//"Count_is_SKPV_No_TDA9_cnt"
				if (CommonData.MetPar.Val["Count_is_SKPV_No_TDA9_cnt"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_is_SKPV_No_TDA9_cnt"]).Res.Val)[0] = Calc._ClQual_Param.Count_is_SKPV_No_TDA9_cnt;
				//"Count_is_SKPV_No_TDA9_prc"
				if (CommonData.MetPar.Val["Count_is_SKPV_No_TDA9_prc"] != null)
					((float[])((CommonData.Result)CommonData.MetPar.Val["Count_is_SKPV_No_TDA9_prc"]).Res.Val)[0] = (float) Calc._ClQual_Param.Count_is_SKPV_No_TDA9_cnt / (float) Calc._ClQual_Param.Count_Calls_cnt * 100;			
				// -99999999 marks that no quality class was computed in this pass. It is checked
				// again when building the result text and when applying the class stop rule.
				int _class_max = -99999999;
				// Quality classes are computed only for a call whose result is OK. For any other
				// result, Class_Cycle_Out keeps its previous value.
				if (Calc._ClQual_Param.Result_Call == RESULT_CALL.OK)
				{
					// arrParam is walked as a dictionary of Calc.Qual_Param values. Only the
					// largest class is kept, so the order in which entries are visited does not
					// change _class_max.
					foreach (DictionaryEntry de in Calc._ClQual_Param.arrParam)
					{
						// ncl is reset for each parameter. A parameter with no MetPar entry
						// contributes nothing to _class_max.
						ncl = 0;
						// A parameter's Signature is the key of its MetPar entry, and ClassQ runs
						// only for parameters that have one. The session-end counter reset below
						// also sits inside this check, so counters of parameters without an entry
						// are not cleared.
						if (CommonData.MetPar.Val[((Calc.Qual_Param)de.Value).Signature] != null)
						{
							// _rp is the result record of that entry. Its arrays feed ClassQ and
							// receive the SKO values and the class below.
							CommonData.ResultParam _rp = ((CommonData.Result)CommonData.MetPar.Val[((Calc.Qual_Param)de.Value).Signature]).Res;
							// ClassQ is given the parameter's values and the result's norm arrays;
							// the class it returns is written to both Val and ViewVal.
							ncl = Calc.ClassQ((float[]) _rp.X, ((Calc.Qual_Param)de.Value).Val, (float[]) _rp.MO, ((Calc.Qual_Param)de.Value).SKO, (float[]) _rp.Dopusk_Up, (float[]) _rp.Dopusk_Dn, (int) _rp.sz_Val, (int[]) _rp.Cnt, (float[]) _rp.Norm_H_X, (float[]) _rp.Norm_H, (int) _rp.sz_Norm_H, (float[]) _rp.Norm_L_X, (float[]) _rp.Norm_L, (int) _rp.sz_Norm_L);
							// The parameter's SKO is copied into the displayed result for each
							// element up to sz_X.
							for (int _n = 0; _n < _rp.sz_X; _n++)
							{
								((float[]) _rp.SKO)[_n] = (float) ((Calc.Qual_Param)de.Value).SKO[_n];
								// At the end of a session, the parameter's per-element counters
								// are reset so the next session starts counting from zero.
								if (Calc._ClQual_Param.bEndSeans)
								{
									((Calc.Qual_Param)de.Value).cnt[_n] = 0;
								}
							}
							((float[])((CommonData.Result)CommonData.MetPar.Val[((Calc.Qual_Param)de.Value).Signature]).Res.Val)[0] = ncl;
							((object[])((CommonData.Result)CommonData.MetPar.Val[((Calc.Qual_Param)de.Value).Signature]).Res.ViewVal)[0] = ncl;
							// The cycle class is the largest class among all parameters. The first
							// computed class always replaces the marker.
							if ((_class_max < ncl) || (_class_max == -99999999))
							{
								// Example: classes 2, 4 and 3 from three parameters give
								// _class_max 4. A single parameter with class 0 gives 0.
								_class_max = ncl;
							}						
						}
					}				
					// Class_Cycle_Out is written for every OK call, even when no parameter had a
					// MetPar entry. In that case it receives the -99999999 marker.
					if (CommonData.MetPar.Val["Class_Cycle_Out"] != null)
						((float[])((CommonData.Result)CommonData.MetPar.Val["Class_Cycle_Out"]).Res.Val)[0] = _class_max;
				}
                {
                    // The result text is rebuilt each time the statistics are recomputed, not only
                    // at session end. A Result_Call value with no case below leaves str empty, and
                    // that empty text is written.
                    str = "";
                    switch ((int)Calc._ClQual_Param.Result_Call)
                    {
                        // OK is the only result whose text depends on the computed class.
                        case (int)RESULT_CALL.OK:
                            // The call succeeded but no parameter produced a class, so only
                            // success is reported.
                            if (_class_max == -99999999)
                            {
                                str = "Вызов состоялся";
                            }
                            else
                            {
                                // Example: _class_max 3 with Class_Cycle_In holding 2.7 gives
                                // "Класс: 3 Удл:2", because the cast to int drops the fraction.
                                str = "Класс: " + _class_max.ToString();
                                // Without a Class_Cycle_In entry, the text carries the class
                                // alone.
                                if (CommonData.MetPar.Val["Class_Cycle_In"] != null)
                                {
                                    // -100000000 in Class_Cycle_In means there is no reading for
                                    // it, and strNoMeters is shown in its place.
                                    if (((float[])((CommonData.Result)CommonData.MetPar.Val["Class_Cycle_In"]).Res.Val)[0] != -100000000)
                                        str = str + " Удл:" + ((int)((float[])((CommonData.Result)CommonData.MetPar.Val["Class_Cycle_In"]).Res.Val)[0]).ToString();
                                    else
                                        str = str + " Удл: " + CommonData.Setting.strNoMeters;
                                }
                            }
                            break;
                        // Each other call result gets fixed text with no class, because classes
                        // are computed only for OK calls.
                        case (int)RESULT_CALL.LineBusy:
                            str = "Занято на Исх.";
                            break;
                        case (int)RESULT_CALL.RingAnswerBusy:
                            str = "Занято на Вхд.";
                            break;
                        case (int)RESULT_CALL.AO_Busy:
                            str = "Нет ОС";
                            break;
                        case (int)RESULT_CALL.SKPV_Busy:
                            str = "Нет сигнала Отбой";
                            break;
                        case (int)RESULT_CALL.Overload:
                            str = "Перегрузка на Вхд.";
                            break;
                        case (int)RESULT_CALL.NO_SKPV_No_AO:
                            str = "Нет СКПВ, нет АО";
                            break;
                        case (int)RESULT_CALL.NO_SKPV_is_AO:
                            str = "Нет СКПВ, есть АО";
                            break;
                        case (int)RESULT_CALL.is_SKPV_No_AO:
                            str = "Есть СКПВ, нет АО";
                            break;
                        case (int)RESULT_CALL.NO_SKPV_No_TDA5G: //НЕТ СИГНАЛА СКПВ - НЕТ SКПВ на плате TDA5G
                            str = "Нет СКПВ, нет TDA5G";
                            break;
                        case (int)RESULT_CALL.NO_SKPV_is_TDA5G: //НЕТ СИГНАЛА СКПВ - ЕСТЬ SКПВ на плате TDA5G
                            str = "Нет СКПВ, есть TDA5G";
                            break;
                        case (int)RESULT_CALL.is_SKPV_No_TDA5G: //ЕСТЬ СИГНАЛА СКПВ - НЕТ SКПВ на плате TDA5G
                            str = "Есть СКПВ, нет TDA5G";
                            break;
                        case (int)RESULT_CALL.NO_SKPV_No_TDA9: //НЕТ СИГНАЛА СКПВ - НЕТ SКПВ на плате TDA9
                            str = "Нет СКПВ, нет TDA9";
                            break;
                        case (int)RESULT_CALL.NO_SKPV_is_TDA9: //НЕТ СИГНАЛА СКПВ - ЕСТЬ SКПВ на плате TDA9
                            str = "Нет СКПВ, есть TDA9";
                            break;
                        case (int)RESULT_CALL.is_SKPV_No_TDA9: //ЕСТЬ СИГНАЛА СКПВ - НЕТ SКПВ на плате TDA9
                            str = "Есть СКПВ, нет TDA9";
                            break;
                    }
                    // Result_Call is written through an object array, unlike the float arrays of
                    // the counters, because it holds text.
                    if (CommonData.MetPar.Val["Result_Call"] != null)
                        ((object[])((CommonData.Result)CommonData.MetPar.Val["Result_Call"]).Res.Val)[0] = str;
                    // The end-of-session flag is cleared here so the stop rules below run once per
                    // session.
                    if (Calc._ClQual_Param.bEndSeans)
                    {
                        Calc._ClQual_Param.bEndSeans = false;
                        // Every task that reaches Cycle_Measure_Calls has a case in this switch,
                        // so one of the two stop-rule groups runs at each session end.
                        switch (CurTask)
                        {
                            // Example for the rule below: cntMin 100 and Norm_Stop_Cycle 2 stop
                            // the cycle when the 100th call ends with 2 or fewer lost, since val
                            // is then at most 2. At 101 calls the equality fails and this rule no
                            // longer fires, whatever the loss.
                            case (int)SignalGen.enum_taks.TASK_NORMA_CALL:
                                // For TASK_NORMA_CALL, the cycle stops only when the call count
                                // equals cntMin exactly and the loss percentage is at or below
                                // Norm_Stop_Cycle. A Norm_Stop_Cycle of -1 or lower disables this
                                // rule.
                                if ((CommonData.Setting.Norm_Stop_Cycle > -1) && (Calc._ClQual_Param.Count_Calls_cnt == CommonData.Setting.cntMin) && (val <= CommonData.Setting.Norm_Stop_Cycle))
                                {
                                    // This method only sets BreakSeans and bShowMessage to true
                                    // and never clears them. The message and caption strings are
                                    // overwritten each time a rule fires.
                                    CommonData.Setting.BreakSeans = true;
                                    CommonData.Setting.bShowMessage = true;
                                    // The norm is formatted with the Russian culture so the
                                    // decimal separator matches the rest of the message.
                                    CommonData.Setting.strMessage = "Норма КПВ " + Calc._ClQual_Param.Count_Calls_cnt + " вызовов не более " + Convert.ToString(CommonData.Setting.Norm_Stop_Cycle, CommonData.Setting.cultureRus) + ".\r\nЦикл завершен.";
                                    // The cycle number is shown counting from one, hence
                                    // CurrentCycle + 1.
                                    CommonData.Setting.strCapt = "Завершение цикла №" + (CommonData.Setting.CurrentCycle + 1);
                                }
                                break;
                            // These seven tasks share two consecutive-run counters in
                            // Calc._ClQual_Param, cnt_LossSeries and cnt_Seans_ClassOne. Both are
                            // updated once per session end.
                            case (int)SignalGen.enum_taks.TASK_MEAS_OLD:
                            case (int)SignalGen.enum_taks.TASK_MEAS_NEW:
                            case (int)SignalGen.enum_taks.TASK_NORMA_CALL_TDA9:
                            case (int)SignalGen.enum_taks.TASK_MEAS_TDA9:
                            case (int)SignalGen.enum_taks.TASK_CALIBRATION_2_4_TDA9:
                            case (int)SignalGen.enum_taks.TASK_CALIBRATION_2_5_TDA9:
                            case (int)SignalGen.enum_taks.TASK_CALIBRATION_2_6_TDA9:
                                // A successful call ends the run of consecutive losses. Any other
                                // result extends that run by one.
                                if (Calc._ClQual_Param.Result_Call == RESULT_CALL.OK)
                                {
                                    Calc._ClQual_Param.cnt_LossSeries = 0;
                                    // The run of in-norm calls grows when the cycle class is at or
                                    // below Norm_Stop_Cycle and drops to zero on the first call
                                    // above it. When the norm is disabled or no class was
                                    // computed, the run is left unchanged.
                                    if ((CommonData.Setting.Norm_Stop_Cycle > -1) && (_class_max != -99999999))
                                        if (_class_max <= CommonData.Setting.Norm_Stop_Cycle)
                                        {
                                            // Example with Norm_Stop_Cycle 2: OK calls of class 1,
                                            // 2, 3 and 1 leave cnt_Seans_ClassOne at 1, 2, 0 and
                                            // 1. A failed call adds only to cnt_LossSeries and
                                            // leaves this run as it is.
                                            Calc._ClQual_Param.cnt_Seans_ClassOne++;
                                        }
                                        else
                                        {
                                            Calc._ClQual_Param.cnt_Seans_ClassOne = 0;
                                        }
                                }
                                else
                                {
                                    // cnt_LossSeries grows only here and returns to 0 only on an
                                    // OK call, so it counts failed calls in a row.
                                    Calc._ClQual_Param.cnt_LossSeries++;
                                }
                                // The loss rule is checked before the quality rule, so when both
                                // limits are reached the loss message is the one shown. Example:
                                // with cntLoss 3, the third failed call in a row ends the cycle.
                                if (Calc._ClQual_Param.cnt_LossSeries >= CommonData.Setting.cntLoss)
                                {
                                    // The loss rule does not depend on Norm_Stop_Cycle. Only
                                    // cntLoss bounds it, so it still applies when the quality norm
                                    // is disabled.
                                    CommonData.Setting.BreakSeans = true;
                                    CommonData.Setting.bShowMessage = true;
                                    CommonData.Setting.strMessage = "Получено " + Calc._ClQual_Param.cnt_LossSeries + " потери вызова подряд.\r\nЦикл завершен.";
                                    CommonData.Setting.strCapt = "Завершение цикла №" + (CommonData.Setting.CurrentCycle + 1);
                                } 
                                else if ((CommonData.Setting.Norm_Stop_Cycle > -1) && ( Calc._ClQual_Param.cnt_Seans_ClassOne >= CommonData.Setting.cntMin))
                                {
                                    // Here cntMin is the length of the in-norm run, while under
                                    // TASK_NORMA_CALL it is an exact total call count. Example:
                                    // cntMin 50 stops the cycle after 50 consecutive OK calls with
                                    // a class at or below the norm, unless a loss series reached
                                    // cntLoss at the same time.
                                    CommonData.Setting.BreakSeans = true;
                                    CommonData.Setting.bShowMessage = true;
                                    CommonData.Setting.strMessage = "Класс качества за " + Calc._ClQual_Param.cnt_Seans_ClassOne + " последних вызовов не более " + Convert.ToString(CommonData.Setting.Norm_Stop_Cycle, CommonData.Setting.cultureRus) + ".\r\nЦикл завершен.";
                                    CommonData.Setting.strCapt = "Завершение цикла №" + (CommonData.Setting.CurrentCycle + 1);
                                }
                                break;
                        }
                        // Reaching cntMax calls shows a completion message, but BreakSeans is not
                        // set here.
                        if (Calc._ClQual_Param.Count_Calls_cnt >= CommonData.Setting.cntMax)
                        {
                            // This check follows the task rules. When both apply, its text
                            // replaces the message and caption set above, while a BreakSeans
                            // already set by a task rule stays true. Example: if the call that
                            // reaches cntMax 200 also completes a loss series, the cntMax text is
                            // the one shown.
                            CommonData.Setting.bShowMessage = true;
                            CommonData.Setting.strMessage = "Исполнено " + Calc._ClQual_Param.Count_Calls_cnt + " вызовов.\r\nЦикл завершен.";
                            CommonData.Setting.strCapt = "Завершение цикла №" + (CommonData.Setting.CurrentCycle + 1);
                        }
                    }
                }

            } 
           
		}
		#endregion
	}
}
