/*
 * Measures a received DTMF burst. Each Measure call advances the timer, publishes a spectrum and
 * then calls MeasureDTMF. ResettingSignal sets Calc.DTMF_sz to -1, so the next MeasureDTMF starts
 * the receiver and loads the expected symbol codes. On every later block the receiver runs, and
 * once symbols have arrived the summary figures are rebuilt over all of them and the per-symbol
 * arrays are published. Subclasses can replace MeasureDTMF to choose when reception happens.
 */
using System;
using CommonData;

namespace Meter
{
    /// <summary>
    /// Измерение сигнала DTMF: приём посылки Gen_Symbol с контролем параметров каждого символа
    /// (уровни и частоты групп, отклонения, длительности посылки и паузы, ОСШ) и итоговые
    /// показатели по принятым символам.
    /// </summary>
    public class Met_DTMF : Met_
    {
        public Met_DTMF()
        {
        }

        /// <summary>
        /// Call this before the first Measure of a signal; otherwise DTMF_sz keeps the previous
        /// burst's value and the receiver is never reinitialised.
        /// </summary>
        public void ResettingSignal(Signal _data)
        {
            Reset(_data);
            // приёмник инициализируется с первым блоком
            Calc.DTMF_sz = -1;
            Calc.SetResult("State_Signal", "", "прием сигнала", null);
        }

        public override void Measure(TStepPhase data)
        {
            base.Measure(data);
            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s, null);

            // The spectrum step is eight times dF_Hz.
            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

            MeasureDTMF(data);
        }

        /// <summary>
        /// Приём символов посылки и публикация результатов
        /// </summary>
        protected virtual void MeasureDTMF(TStepPhase data)
        {
            // символы посылки без пауз ','
            string sym = "";
            // Example: "12,#a" gives "12#A". ToUpper lets lowercase a..d through, and commas and
            // any other characters are dropped.
            foreach (char c in data.Gen_Symbol.ToUpper())
                if ("0123456789ABCD*#".IndexOf(c) >= 0) sym += c;
            int i;
            // Max(sym.Length, 1) keeps the receiver at one symbol or more; with an empty burst
            // DTMF_Sym_Gen is left unfilled.
            if (Calc.DTMF_sz == -1)
            {
                // приёмник на число символов посылки, с контролем параметров (режим 1)
                Calc.DTMF_Rx_init(Setting.Analyzer_param.M_ADC_sz, Setting.Analyzer_param.Fs_Hz, Math.Max(sym.Length, 1), 1);
                // ожидаемые символы: код по таблице DTMF_dig (10..13 - A..D, 14 - *, 15 - #)
                for (i = 0; i < sym.Length; i++)
                    Calc.DTMF_Sym_Gen[i] = "0123456789ABCD*#".IndexOf(sym[i]);
            }
            if (Calc.DTMF_Rx() == 1)
                Calc.SetResult("State_Signal", "", "прием завершен", null);
            int sz = Calc.DTMF_sz;
            // While no symbol has been received, nothing is published.
            if (sz <= 0) return;

            // итог по принятым символам; MetPar.dB - нет значения
            int ok = 0;
            // The summaries start from the no-value marker on every call, so they cover all
            // symbols received so far rather than adding up across calls.
            Calc.DTMF_MinLev_dBm = Calc.DTMF_MaxDeltaLev_dB = Calc.DTMF_MaxDeltaFreq_prc = MetPar.dB;
            Calc.DTMF_MinTimeSend_ms = Calc.DTMF_MinTimePause_ms = Calc.DTMF_Min_SNR_dB = MetPar.dB;
            for (i = 0; i < sz; i++)
            {
                Calc.DTMF_Sym_Met[i] = Calc.DTMF_Sym[i];
                // Matches are counted by position only. Symbols received beyond the length of the
                // burst never count.
                if (i < sym.Length && Calc.DTMF_Sym[i] == Calc.DTMF_Sym_Gen[i]) ok++;
                // A symbol with no low-group level is left out of the summaries, but it still
                // counts toward the match rate and goes into the graphs.
                if (Calc.DTMF_LevLF_dBm[i] == MetPar.dB) continue;
                Calc.DTMF_MinLev_dBm = Min(Calc.DTMF_MinLev_dBm, Math.Min(Calc.DTMF_LevLF_dBm[i], Calc.DTMF_LevHF_dBm[i]));
                Calc.DTMF_MaxDeltaLev_dB = Math.Max(Calc.DTMF_MaxDeltaLev_dB, Math.Abs(Calc.DTMF_DeltaLevLVHF_dB[i]));
                Calc.DTMF_MaxDeltaFreq_prc = Math.Max(Calc.DTMF_MaxDeltaFreq_prc,
                    Math.Max(Math.Abs(Calc.DTMF_DeltaFreqLV_Hz[i]), Math.Abs(Calc.DTMF_DeltaFreqHV_Hz[i])));
                Calc.DTMF_MinTimeSend_ms = Min(Calc.DTMF_MinTimeSend_ms, Calc.DTMF_TimeSend_ms[i]);
                Calc.DTMF_Min_SNR_dB = Min(Calc.DTMF_Min_SNR_dB, Calc.DTMF_SNR_dB[i]);
                // пауза известна только между символами
                if (i < sz - 1) Calc.DTMF_MinTimePause_ms = Min(Calc.DTMF_MinTimePause_ms, Calc.DTMF_TimePause_ms[i]);
            }
            // The rate is divided by the number of symbols sent. Example: "123" sent and "124"
            // received gives ok = 2, so 100 × 2 / 3 = 66.7.
            Calc.DTMF_Sym_prc = 100f * ok / Math.Max(sym.Length, 1);

            Calc.SetResult("DTMF_Sym_prc", "Class_DTMF_Sym", Calc.DTMF_Sym_prc, null);
            Calc.SetResult("DTMF_MinLev_dBm", "Class_DTMF_MinLev", Calc.DTMF_MinLev_dBm, null);
            Calc.SetResult("DTMF_MaxDeltaLev_dB", "Class_DTMF_MaxDeltaLev", Calc.DTMF_MaxDeltaLev_dB, null);
            Calc.SetResult("DTMF_MaxDeltaFreq_prc", "Class_DTMF_MaxDeltaFreq", Calc.DTMF_MaxDeltaFreq_prc, null);
            Calc.SetResult("DTMF_MinTimeSend_ms", "Class_DTMF_MinTimeSend", Calc.DTMF_MinTimeSend_ms, null);
            Calc.SetResult("DTMF_MinTimePause_ms", "Class_DTMF_MinTimePause", Calc.DTMF_MinTimePause_ms, null);
            Calc.SetResult("Min_SNR_dB", "Class_Min_SNR", Calc.DTMF_Min_SNR_dB, null);

            // графики по номеру символа
            SetNpp("DTMF_Sym_Npp", Calc.DTMF_Sym_Met, sz);
            SetNpp("DTMF_LevLF_dBm_Npp", Calc.DTMF_LevLF_dBm, sz);
            SetNpp("DTMF_LevHF_dBm_Npp", Calc.DTMF_LevHF_dBm, sz);
            SetNpp("DTMF_DeltaLevLVHF_dB_Npp", Calc.DTMF_DeltaLevLVHF_dB, sz);
            SetNpp("DTMF_FreqLV_Hz_Npp", Calc.DTMF_FreqLV_Hz, sz);
            SetNpp("DTMF_FreqHV_Hz_Npp", Calc.DTMF_FreqHV_Hz, sz);
            SetNpp("DTMF_DeltaFreqLV_Hz_Npp", Calc.DTMF_DeltaFreqLV_Hz, sz);
            SetNpp("DTMF_DeltaFreqHV_Hz_Npp", Calc.DTMF_DeltaFreqHV_Hz, sz);
            SetNpp("DTMF_TimeSend_ms_Npp", Calc.DTMF_TimeSend_ms, sz);
            SetNpp("DTMF_TimePause_ms_Npp", Calc.DTMF_TimePause_ms, sz);
            SetNpp("DTMF_SNR_dB_Npp", Calc.DTMF_SNR_dB, sz);
        }

        // минимум, где MetPar.dB - нет значения
        private static float Min(float a, float b)
        {
            // The first real value replaces the marker. Example: Min(MetPar.dB, -12) = -12, then
            // Min(-12, -15) = -15.
            return a == MetPar.dB ? b : Math.Min(a, b);
        }

        private static void SetNpp(string name, float[] val, int sz)
        {
            // A graph is built only when a result of that name is registered.
            if (MetPar.Val[name] == null) return;
            Calc.SetArr(Calc.DTMF_Npp, val, sz, name);
            Calc.SetResult(name, "", val, Calc.DTMF_Npp);
        }
    }
}
