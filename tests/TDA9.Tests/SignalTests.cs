using System;
using System.Threading;
using CommonData;
using FTDI_Device;
using Generator;
using Meter;
using Xunit;

namespace TDA9.Tests
{
    // Generators, FFT and meters: a phase is driven as Form1 drives it (GenManage, ResetGenerator,
    // StartMeasureThread, MeterManage) on the device stand-in, whose ADC hears the DAC.
    public class SignalTests : IDisposable
    {
        public SignalTests()
        {
            Setting.Init();
            MetPar.Val.Clear();
            Setting.Analyzer_param.File_Rbf = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "\\RBF\\V311\\TDA9_Top.rbf";
            FT_Common.InitPower();
            Assert.True(FT_Common.StartDevices());
            Calc.InitFFT();
        }

        public void Dispose()
        {
            FT_Common.CloseAllChannel();
        }

        // A measured parameter of the running scenario and its empty result (ParamEquivalence).
        static void AddResult(int id, string signature)
        {
            MeasParam mp = new MeasParam(null, 1, null, null, 0, 0, "");
            mp.Signature = signature;
            Setting.MeasParamValues[id] = mp;
            Result r = new Result();
            r.id_param = id;
            r.Res = MetPar.NewResult(mp, false);
            MetPar.Val[signature] = r;
        }

        static float Value(string signature)
        {
            return ((float[])((Result)MetPar.Val[signature]).Res.Val)[0];
        }

        static TStepPhase Phase(bool gen_On, float F_Hz, float L_dBm)
        {
            TStepPhase ph = new TStepPhase();
            ph.Gen_On = gen_On;
            ph.Gen_F[0] = F_Hz;
            ph.Gen_L[0] = L_dBm;
            ph.Timer_ms = 3000;
            ph.I2C_Cmd.Add(new TI2C_Cmd(16, 200, gen_On ? 1 : 0));
            return ph;
        }

        // SignalManager.SetNextSignal / phase change, Form1.ResetGenerator, then the measure loop
        // of Form1.StartMeasureThread for ms milliseconds.
        static void RunPhase(GenManage gen, MeterManage met, Signal sg, int phase, int ms)
        {
            sg.currStepPhase = phase;
            TStepPhase ph = (TStepPhase)sg.StepPhase[phase];
            gen.SetCurSignal(sg);
            gen.SetCurPhase();
            met.SetCurSignal(sg);
            met.SetCurPhase();

            FT_Common.StopDAC();
            FT_Common.CmdClearFTDI();
            foreach (TI2C_Cmd c in Setting.Analyzer_param.I2C_Command)
                FT_Common.SetI2C_Value(c.DevAddress, c.RegAddress, c.Val);
            FT_Common.RestartRead();
            FT_Common.CmdResetFIFO();
            FT_Common.CmdClearFTDI();
            if (ph.Gen_On && Setting.Analyzer_param.G_DAC_byte_full_sz > 0)
                gen.Writing(Setting.Analyzer_param.G_DAC_byte_full_sz);
            FT_Common.StartDAC();
            FT_Common.ResetAlarm();
            ph.TimerEnd_ms = Environment.TickCount + ph.Timer_ms;

            int start = Environment.TickCount;
            while (Environment.TickCount - start < ms)
            {
                FT_Common.GetAlarm();
                if (gen.StateCurSignal && !gen.StopGenAfterSend && Setting.Analyzer_param.G_DAC_byte_sz > 0)
                {
                    int cntWr = (3 - ((FT_Common.Alarm_Byte & 0x0C) >> 2)) * 240000 / Setting.Analyzer_param.G_DAC_byte_sz;
                    if (cntWr > 0) gen.Writing(cntWr * Setting.Analyzer_param.G_DAC_byte_sz);
                }
                met.Measure(240000 * (FT_Common.Alarm_Byte & 0x03));
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void SinPhaseMeasuresTheGeneratedToneAndAPhaseWithoutGeneratorItsSilence()
        {
            AddResult(1, "Freq_Hz");
            AddResult(2, "Signal_dBm");
            AddResult(3, "Att_dB");
            Signal sg = new Signal(58, 0);
            sg.Timer_s = 6;
            sg.StepPhase.Add(Phase(true, 1020, -10));
            sg.StepPhase.Add(Phase(false, 1020, -10));
            GenManage gen = new GenManage();
            MeterManage met = new MeterManage();

            RunPhase(gen, met, sg, 0, 1200);
            Assert.InRange(Value("Freq_Hz"), 1019.5f, 1020.5f);
            Assert.InRange(Value("Signal_dBm"), -10.1f, -9.9f);
            Assert.InRange(Value("Att_dB"), -0.1f, 0.1f);

            RunPhase(gen, met, sg, 1, 1200);
            Assert.Equal(0, Setting.Analyzer_param.G_DAC_byte_full_sz);
            Assert.True(Value("Signal_dBm") < -60f);
        }

        // A phase of DTMF symbols (Form1.SignalPhases, signal 700): the generator sends them, Met_DTMF
        // receives them back with their parameters.
        [Fact]
        public void DtmfMeterReceivesTheSymbolsTheGeneratorSends()
        {
            AddResult(1, "DTMF_Sym_prc");
            AddResult(2, "DTMF_MinTimeSend_ms");
            AddResult(3, "DTMF_MaxDeltaFreq_prc");
            Signal sg = new Signal(700, 0);
            TStepPhase ph = Phase(true, 0, 0);
            float[] F = { 697, 770, 852, 941, 1209, 1336, 1477, 1633 };
            for (int i = 0; i < 8; i++)
            {
                ph.Gen_F[i] = F[i];
                ph.Gen_L[i] = -10;
            }
            ph.Gen_Pulse_ms = 100;
            ph.Gen_Pause_ms = 100;
            ph.Gen_Symbol = "159#";
            ph.bStopGenAfterSend = true;
            DTMF_Modem.CreateDTMF(ph);
            ph.Timer_ms += 500;
            sg.StepPhase.Add(ph);

            RunPhase(new GenManage(), new MeterManage(), sg, 0, 1500);
            Assert.Equal(100f, Value("DTMF_Sym_prc"));
            Assert.InRange(Value("DTMF_MinTimeSend_ms"), 80f, 120f);
            Assert.InRange(Value("DTMF_MaxDeltaFreq_prc"), 0f, 0.5f);
        }

        // One ADC block of 4096 samples at 12800 Hz through FFT_class at input range idx.
        static void Spectrum(short[] x, int offset, int idx)
        {
            Setting.Analyzer_param.Fs_Hz = 12800;
            Setting.Analyzer_param.M_ADC_sz = 4096;
            Calc.Init_of_Fs_parametrs();
            Array.Copy(x, offset, Setting.Analyzer_param.M_ADC, 0, 4096);
            Calc.FFT.idxM_scl_Vp1 = idx;
            Calc.FFT.PreparationADC(Setting.Analyzer_param.M_ADC, 4096);
        }

        // The DAC loop that GenManage prepares for a phase of the signal with the generator on.
        static short[] Generate(int id_Signal, float F_Hz, float L_dBm)
        {
            Signal sg = new Signal(id_Signal, 0);
            sg.StepPhase.Add(Phase(true, F_Hz, L_dBm));
            GenManage gen = new GenManage();
            gen.SetCurSignal(sg);
            gen.SetCurPhase();
            return DAC();
        }

        static short[] DAC()
        {
            short[] x = new short[Setting.Analyzer_param.G_DAC_byte_full_sz / 2];
            Buffer.BlockCopy(Setting.Analyzer_param.G_DAC_byte_full, 0, x, 0, x.Length * 2);
            return x;
        }

        // Full scale is the peak of a +10 dBm sine at range 1 (0 dB); range 0 reads 20 dB higher,
        // range 2 10 dB lower. A frequency between bins comes from the neighbour ratio.
        [Fact]
        public void SineReadsAtTheScaleOfItsRangeAndItsFrequencyBetweenBins()
        {
            short[] x = new short[4096];
            for (int k = 0; k < x.Length; k++)
                x[k] = (short)Math.Round(3276.8 * Math.Cos(2 * Math.PI * 1001.3 * k / 12800));
            float[] L = new float[3];
            for (int r = 0; r < 3; r++)
            {
                Spectrum(x, 0, r);
                Calc.SIN_Main_Init = 0;
                Calc.SIN_Main_Rx(-10, 1000);
                L[r] = Calc.SIN_Signal_dBm;
            }
            Assert.InRange(L[1], -10.05f, -9.95f);
            Assert.InRange(L[0] - L[1], 19.95f, 20.05f);
            Assert.InRange(L[2] - L[1], -10.05f, -9.95f);
            Assert.InRange(Calc.SIN_Freq_Hz, 1001.2f, 1001.4f);
        }

        // The DAC loop is whole chunks of whole periods, so writing it again from its start goes
        // on without a step, and it carries the generator calibration.
        [Fact]
        public void GeneratorLoopIsWholePeriodsAtTheCalibratedLevel()
        {
            Setting.CalibrData.G_clb_dB = 1.5f;
            short[] x = Generate(58, 1004.3f, -20);
            Analyzer a = Setting.Analyzer_param;
            Assert.Equal(0, a.G_DAC_byte_full_sz % a.G_DAC_byte_sz);
            Assert.True(a.G_DAC_byte_full_sz > 240000);
            // a sine of frequency w keeps x[k-1] + x[k+1] = 2cos(w)x[k], across the loop's end too
            double c = 2 * Math.Cos(2 * Math.PI * 1004.3 / 12800);
            for (int k = 0; k < x.Length; k++)
                Assert.InRange(x[(k + x.Length - 1) % x.Length] + x[(k + 1) % x.Length] - c * x[k], -2.0, 2.0);

            Spectrum(x, 0, 1);
            Calc.SIN_Main_Init = 0;
            Calc.SIN_Main_Rx(-20, 1004.3f);
            Assert.InRange(Calc.SIN_Signal_dBm, -18.55f, -18.45f);
        }

        // The multi-tone generators and the meters of their signals: MTTS (38 tones with the
        // phases the meter takes off), O.42 (four tones) and O.131 (noise 350..550 Hz).
        [Fact]
        public void EachGeneratorReadsAsSentByItsMeter()
        {
            Spectrum(Generate(59, 0, -10), 0, 1);
            Calc.MTTS_Init = 0;
            Calc.MTTS_Rx(-10, 1020, 1900);
            Assert.InRange(Calc.MTTS_Att_dB, -0.1f, 0.1f);
            foreach (float phi in Calc.MTTS_Phi_rad)
                Assert.InRange(phi, -0.05f, 0.05f);

            Spectrum(Generate(792, 0, -10), 0, 1);
            Calc.O42_Init = 0;
            Calc.O42_Rx(-10);
            // the close tones beat within one block
            Assert.InRange(Calc.O42_Att__dB, -0.5f, 0.5f);
            Assert.True(Calc.O42_A23__dB > 50f);

            Spectrum(Generate(789, 0, -10), 0, 1);
            Calc.O131_Init = 0;
            Calc.O131_Rx(-10);
            // a noise band read in one block
            Assert.InRange(Calc.O131_Att__dB, -1f, 1f);
            Assert.True(Calc.O131_SNR__dB > 50f);
        }

        // Signal 405: an answer tone of the set frequency and length with no dial tone before it.
        [Fact]
        public void AnswerToneWithoutDialToneIsCountedAsSuch()
        {
            AddResult(1, "AO_Freq_Hz");
            AddResult(2, "AO_Pulse1_s");
            Signal sg = new Signal(405, 0);
            sg.Timer_s = 10;
            TStepPhase ph = Phase(false, 800, -40);
            ph.Gen_Pulse_ms = 600;
            sg.StepPhase.Add(ph);
            sg.StepPhase.Add(Phase(false, 0, 0));
            // the line: 1.5 s silence, the answer tone, silence (Gen_CALLNUMER at 12800 Hz)
            Setting.Analyzer_param.Fs_Hz = 12800;
            System.Collections.ArrayList line = new System.Collections.ArrayList();
            line.Add(new TGenParam(0, 0, 0, 0, 1500));
            line.Add(new TGenParam(-20, 800, 0, 0, 600));
            line.Add(new TGenParam(0, 0, 0, 0, 3000));
            new Gen_CALLNUMER().Generate(line);
            short[] x = DAC();

            MeterManage met = new MeterManage();
            // the dial step before it starts the charts (Met_CALLNUMER)
            Calc.InitPulseDetct(512, 0, 1000);
            Calc.SigAT3_sz = 0;
            met.SetCurSignal(sg);
            met.SetCurPhase();
            for (int off = 0; off + 4096 <= x.Length && ph.NextPhase == -1; off += 4096)
            {
                Array.Copy(x, off, Setting.Analyzer_param.M_ADC, 0, 4096);
                met.M_SKPV_AO_AT3.Measure(ph);
            }
            Assert.Equal(RESULT_CALL.NO_SKPV_is_AO, Calc._ClQual_Param.Result_Call);
            Assert.InRange(Value("AO_Freq_Hz"), 790f, 810f);
            Assert.InRange(Value("AO_Pulse1_s"), 0.45f, 0.75f);
        }

        // Only the acquisition chart starts again with the dial step, so in a later run the AT3
        // chart differs in length: the sum is then the acquisition chart, time stamps included.
        [Fact]
        public void ChartsOfDifferentLengthsSumToTheAcquisitionChart()
        {
            Calc.SigAqs_Tim_s = new float[] { 0.04f, 0.08f };
            Calc.SigAqs_Frq_Hz = new float[] { 425, 425 };
            Calc.SigAqs_Lev_dBm = new float[] { -10, -10 };
            Calc.SigAqs_SNR_dB = new float[] { 30, 30 };
            Calc.SigAqs_sz = 2;
            Calc.SigAT3_sz = 5;
            Calc.TimeChartSumm();
            Assert.Equal(Calc.SigAqs_Tim_s, Calc.SigSum_Tim_s);
        }

        // P.862 (signal 827): what the sending TDA9 generates (DTMF, the reference file, DTMF) is
        // received by Met_P862_TDA9 after a line delay and analysed by the PESQ library.
        [Fact]
        public void P862ReceiverFindsTheSentFileAtItsLevelWithoutMos()
        {
            AddResult(1, "MOS");
            AddResult(2, "Att_dB");
            AddResult(3, "P862_DelayAm_ms");
            DTMF_Modem.Init();
            string file = System.IO.Path.GetTempFileName();
            byte[] raw = new byte[2 * 16000];
            Random rnd = new Random(1);
            for (int k = 0; k < 16000; k++)
            {
                short v = (short)((k / 1600) % 2 == 0 ? rnd.Next(-8000, 8000) : 0);
                raw[2 * k] = (byte)v;
                raw[2 * k + 1] = (byte)(v >> 8);
            }
            System.IO.File.WriteAllBytes(file, raw);

            // the sender's phase (Form1.SignalPhases, 827)
            TStepPhase tx = Phase(true, 0, 0);
            tx.Fs_Hz = 8000;
            tx.M_ADC_sz = 512;
            tx.CodeForExit = Constants.CODE_FOR_EXIT.CFE_GEN;
            tx.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;
            tx.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;
            float[] F = { 697, 770, 852, 941, 1209, 1336, 1477, 1633 };
            for (int i = 0; i < 8; i++)
            {
                tx.Gen_F[i] = F[i];
                tx.Gen_L[i] = i < 4 ? -27.77f : -24.76f;
            }
            tx.GenParam.Add(new TGenParam(0, 0, 0, 0, 2000));
            DTMF_Modem.CreateDTMF(tx, "121314151617181", tx.GenParam);
            tx.GenParam.Add(new TGenParam(0, 0, 0, 0, 500));
            tx.GenParam1 = new System.Collections.ArrayList();
            tx.GenParam1.Add(new TGenParam(0, 0, 0, 0, 500));
            DTMF_Modem.CreateDTMF(tx, "232425262728292", tx.GenParam1);
            tx.Gen_File = file;
            tx.Gen_File_L_dBm = -10;
            Signal sender = new Signal(827, 0);
            sender.StepPhase.Add(tx);
            GenManage gen = new GenManage();
            gen.SetCurSignal(sender);
            gen.SetCurPhase();
            short[] sent = DAC();

            // the receiver's phases: wait for the file between the DTMF marks, then analyse
            Signal sg = new Signal(827, 0);
            TStepPhase rx = Phase(false, 0, 0);
            rx.Fs_Hz = 8000;
            rx.M_ADC_sz = 512;
            rx.CodeForExit = Constants.CODE_FOR_EXIT.CFE_MET;
            rx.Gen_File = file;
            rx.Gen_File_L_dBm = -10;
            TStepPhase an = Phase(false, 0, 0);
            an.numPhase = 1;
            an.Fs_Hz = 8000;
            an.M_ADC_sz = 512;
            an.CodeForExit = Constants.CODE_FOR_EXIT.CFE_SYNC;
            an.Gen_File_L_dBm = -10;
            sg.StepPhase.Add(rx);
            sg.StepPhase.Add(an);
            MeterManage met = new MeterManage();
            met.SetCurSignal(sg);
            met.SetCurPhase();
            System.IO.File.Delete(file);
            short[] line = new short[sent.Length + 3000 + 8000];
            Array.Copy(sent, 0, line, 3000, sent.Length);
            // a meter ends its phase by moving the phase's end time into the past
            rx.TimerEnd_ms = Environment.TickCount + 600000;
            for (int off = 0; off + 512 <= line.Length && rx.TimerEnd_ms > Environment.TickCount; off += 512)
            {
                Array.Copy(line, off, Setting.Analyzer_param.M_ADC, 0, 512);
                met.M_P862_TDA9.Measure(rx);
            }
            Assert.True(rx.TimerEnd_ms < Environment.TickCount);

            sg.currStepPhase = 1;
            met.SetCurPhase();
            Array.Clear(Setting.Analyzer_param.M_ADC, 0, 512);
            for (int n = 0; n < 200 && Setting.StartP862 != 4; n++)
            {
                met.M_P862_TDA9.Measure(an);
                Thread.Sleep(50);
            }
            Assert.Equal(-1e8f, Value("MOS"));
            Assert.InRange(Value("Att_dB"), -0.5f, 0.5f);
            Assert.InRange(Value("P862_DelayAm_ms"), 0f, 1f);
        }
    }
}
