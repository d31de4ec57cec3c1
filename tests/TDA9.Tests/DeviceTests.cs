using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CommonData;
using FTDI_Device;
using Xunit;

namespace TDA9.Tests
{
    // The analyzer through FT_Common and FT_Device on the ftd2xx stand-in, called in the order the
    // program calls them (Form1 start-up, ResetGenerator, GenManage, MeterManage, the meters).
    public class DeviceTests : IDisposable
    {
        public DeviceTests()
        {
            // Form1: Setting.Init, the bitstream beside the program (GetAnalyzerSettings), no
            // analyzer_m.ini (GetKeyCode), InitPower; StartMeasureCurrentCycle opens the device.
            Setting.Init();
            Setting.Analyzer_param.File_Rbf = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "\\RBF\\V311\\TDA9_Top.rbf";
            Setting.KeyCode = ushort.MaxValue;
            FT_Common.InitPower();
            Assert.True(FT_Common.StartDevices());
        }

        public void Dispose()
        {
            // The stand-in keeps its EEPROM in a file: erase what a test wrote.
            byte[] erased = new byte[64];
            for (int i = 0; i < erased.Length; i++) erased[i] = 0xFF;
            for (int page = 0; page < Constants.MaxEEPROMData; page += 64)
                FT_Common.EEPROM_Write_Page_64(erased, page, 81, 64);
            FT_Common.CloseAllChannel();
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "analyzer_eeprom.bin"));
        }

        [Fact]
        public void StartDevicesConnectsAndAnErasedEEPROMMatchesTheMissingKey()
        {
            Assert.True(FT_Common.I2C_Connect);
            Assert.Equal(0u, FT_Common.Status);
            Assert.True(FT_Common.CheckEEPROMCode());
            Assert.Equal(0f, Setting.CalibrData.M_clb_dB[0]);
        }

        // Met_AboutAnalyzer writes the service block as two pages and reads 79 bytes back.
        [Fact]
        public void ServiceBlockReadsBackAsWritten()
        {
            byte[] block = new byte[76];
            for (int i = 0; i < block.Length; i++) block[i] = (byte)(i * 7 + 1);
            byte[] tail = new byte[12];
            Array.Copy(block, 64, tail, 0, 12);
            FT_Common.EEPROM_Write_Page_64(block, 0, 81, 64);
            FT_Common.EEPROM_Write_Page_64(tail, 64, 81, 12);

            byte[] read = new byte[79];
            FT_Common.GetEEPROMInfoDevice(ref read, 0, 79);
            Assert.Equal(block, new List<byte>(read).GetRange(0, 76).ToArray());
            Assert.Equal(0xFF, read[78]);
        }

        // The key code in bytes 70-71 of the service block must equal Setting.KeyCode.
        [Fact]
        public void KeyCodeCheckFollowsTheServiceBlock()
        {
            FT_Common.EEPROM_Write_Page_64(new byte[] { 0x2A, 0x5C }, 70, 81, 2);
            Assert.False(FT_Common.CheckEEPROMCode());
            Setting.KeyCode = 0x2A5C;
            Assert.True(FT_Common.CheckEEPROMCode());
        }

        // A calibration meter writes its correction; the next start loads it before Calc.InitFFT,
        // and the default-calibration job zeroes it.
        [Fact]
        public void CalibrationIsLoadedAtStartAndReset()
        {
            FT_Common.EEPROM_Write_FloatValue(1.25f, 104, 81);
            FT_Common.UpdateEEPROM_Calibr(2);
            FT_Common.CloseAllChannel();
            Assert.True(FT_Common.StartDevices());
            Assert.Equal(1.25f, Setting.CalibrData.M_clb_dB[1]);
            Assert.Equal(0f, Setting.CalibrData.G_clb_dB);
            byte[] state = new byte[3];
            FT_Common.GetEEPROMInfoDevice(ref state, 76, 3);
            Assert.Equal(2, state[2]);
            Assert.Equal(DateTime.Now.Day, ((state[0] << 8) | state[1]) & 0x1F);

            FT_Common.Default_EEPROM_Calibr();
            Assert.Equal(0f, Setting.CalibrData.M_clb_dB[1]);
            FT_Common.CloseAllChannel();
            Assert.True(FT_Common.StartDevices());
            Assert.Equal(0f, Setting.CalibrData.M_clb_dB[1]);
        }

        // The phase set-up of ResetGenerator with the codec at 8000 Hz and the generator on.
        static void StartPhase(short[] samples)
        {
            FT_Common.SetI2C_Value(16, 200, 1);
            FT_Common.SetI2C_Value(42, 5, 0x0);
            FT_Common.SetI2C_Value(42, 1, 0xCD);
            FT_Common.SetI2C_Value(42, 2, 0xCC);
            FT_Common.SetI2C_Value(42, 3, 0xCC);
            FT_Common.SetI2C_Value(42, 4, 0x0);
            FT_Common.SetI2C_Value(42, 5, 0x1);
            FT_Common.StopDAC();
            FT_Common.RestartRead();
            FT_Common.CmdResetFIFO();
            FT_Common.CmdClearFTDI();
            Setting.Analyzer_param.G_DAC_byte_full_sz = samples.Length * 2;
            Buffer.BlockCopy(samples, 0, Setting.Analyzer_param.G_DAC_byte_full, 0, samples.Length * 2);
            FT_Common.Writing(Setting.Analyzer_param.G_DAC_byte_full, Setting.Analyzer_param.G_DAC_byte_full_sz);
            FT_Common.StartDAC();
            FT_Common.ResetAlarm();
        }

        // The measure loop of Form1 and MeterManage.Measure for ms milliseconds.
        static List<short> Measure(int ms, bool bOverloading)
        {
            Setting.Analyzer_param.M_ADC_sz = 512;
            List<short> got = new List<short>();
            int start = Environment.TickCount;
            while (Environment.TickCount - start < ms)
            {
                FT_Common.GetAlarm();
                FT_Common.CheckOverloading(bOverloading);
                FT_Common.Reading(240000 * (FT_Common.Alarm_Byte & 0x03));
                while (FT_Common.GetNextADC(Setting.Analyzer_param.M_ADC, Setting.Analyzer_param.M_ADC_sz))
                {
                    FT_Common.bAccessCheckOverLoading = true;
                    got.AddRange(Setting.Analyzer_param.M_ADC);
                }
                Thread.Sleep(20);
            }
            return got;
        }

        [Fact]
        public void GeneratorSamplesComeBackThroughGetNextADC()
        {
            short[] ramp = new short[3000];
            for (int i = 0; i < ramp.Length; i++) ramp[i] = (short)(i - 1500 | 1);
            StartPhase(ramp);
            List<short> got = Measure(600, false);

            int first = got.FindIndex(s => s != 0);
            Assert.True(first >= 0 && got.Count >= first + ramp.Length + 512);
            Assert.Equal(ramp, got.GetRange(first, ramp.Length).ToArray());
            Assert.Equal(0, got[first + ramp.Length]);
            Assert.False(FT_Common.OverLoading);
        }

        // Full-scale samples overload the ADC; only a phase that checks overloading counts it.
        [Fact]
        public void OverloadCountsOnlyInPhasesThatCheckIt()
        {
            short[] loud = new short[4000];
            for (int i = 0; i < loud.Length; i++) loud[i] = (i & 1) == 0 ? short.MaxValue : short.MinValue;
            StartPhase(loud);
            Measure(300, false);
            Assert.False(FT_Common.OverLoading);
            Assert.Equal(0f, FT_Common.cntOverLoading);
            Assert.Equal(1, FT_Common.Alarm[0] & 1);

            StartPhase(loud);
            Measure(300, true);
            Assert.True(FT_Common.OverLoading);
            Assert.True(FT_Common.cntOverLoading > 0);
        }

        // Met_PSTN_LINE_HOOK_ON / HOOK_OFF: line voltage and loop current through the PSTN relay.
        [Fact]
        public void LineVoltageAndLoopCurrentFollowTheHook()
        {
            FT_Common.SetI2C_Value(95, 40, 0x41);
            Assert.InRange(FT_Common.GetHookOn_U(), 47.9f, 48.1f);

            FT_Common.SetI2C_Value(95, 40, 0x19);
            float U = FT_Common.GetHookOff_U();
            int code = 0;
            Assert.InRange(U, 7.9f, 8.1f);
            Assert.InRange(FT_Common.GetHookOff_I(U, ref code), 29.9f, 30.1f);
        }
    }
}
