using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonData;
using FTDI_Device;
using Mono.Data.Sqlite;
using TreeListControl_PDA;
using Xunit;

namespace TDA9.Tests
{
    // Measurements started from the main window on the device stand-in: a copy of the shipped
    // database whose phases last 2 s, the scenario the program loads from it, the toolbar.
    public class MeasureTests : IDisposable
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Protocol = Path.Combine(Folder, "Protocol");

        readonly string db = MainWindow.CopyOfDatabase();
        readonly string[] protocols = Protocols();
        readonly Form1 f;

        public MeasureTests()
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + db))
            {
                c.Open();
                new SqliteCommand("UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = '2' WHERE ID_CHILD_PARAM = 61", c).ExecuteNonQuery();
            }
            f = MainWindow.Open(db);
        }

        public void Dispose()
        {
            MainWindow.Close(f);
            File.Delete(db);
            File.Delete(Path.Combine(Folder, "waveOut.wav"));
            DeleteProtocolsSince(protocols);
        }

        // The protocol folders beside the program, and the removal of those that runs added since.
        internal static string[] Protocols()
        {
            return Directory.Exists(Protocol) ? Directory.GetDirectories(Protocol) : null;
        }

        internal static void DeleteProtocolsSince(string[] protocols)
        {
            if (protocols == null && Directory.Exists(Protocol))
                Directory.Delete(Protocol, true);
            else if (protocols != null)
                foreach (string d in Directory.GetDirectories(Protocol).Except(protocols))
                    Directory.Delete(d, true);
        }

        ToolBarButton Button(string name)
        {
            return MainWindow.Field<ToolBarButton>(f, name);
        }

        // A row of the first cycle, found by the ids of the rows above it.
        TreeListViewItem Row(params int[] ids)
        {
            TreeListViewItem item = f.treeListView1.Items[0].Items[0];
            foreach (int id in ids) item = f.treeListView1.GetItem(item, id);
            return item;
        }

        // The texts of the result rows of a signal, as the tree shows them.
        string[] Results(int list)
        {
            return Row(6, list).Items.Cast<TreeListViewItem>().Select(i => i.Caption + i.Value).ToArray();
        }

        // The user's edit of a row: its editor opens, the value is chosen, Enter.
        void Edit(TreeListViewItem item, string value)
        {
            TreeListView tree = f.treeListView1;
            typeof(TreeListView).GetMethod("BeginEditing", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { item });
            Control editor = (Control)typeof(TreeListView).GetField("editor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tree);
            if (editor is NewPocketControls.ComBox)
                ((NewPocketControls.ComBox)editor).SelectedValue = value;
            else
                ((NewPocketControls.UpDownSpinEdit)editor).Value = decimal.Parse(value);
            tree.EndEditing(true);
        }

        // The window goes on while it waits.
        internal static bool Wait(Func<bool> done, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        internal static float Number(string row)
        {
            return float.Parse(row.Substring(row.IndexOf('=') + 1), Setting.cultureRus);
        }

        internal static long Count(string database, string table)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + database))
            {
                c.Open();
                return (long)new SqliteCommand("SELECT COUNT(*) FROM " + table, c).ExecuteScalar();
            }
        }

        // J11: the 1 kHz level (generator on) and the noise (generator off) of the shipped cycle.
        [Fact]
        public void ActiveStartMeasuresTheCycleShowsAndSavesItsResults()
        {
            // A start window across midnight holds the present time on its after-midnight side.
            DateTime now = DateTime.Now;
            Editing.Edit(f, Row(31), now.AddMinutes(2).ToString("HH'ч'mm'м'") + "-" + now.AddMinutes(1).ToString("HH'ч'mm'м'"));
            MainWindow.Press(f, "Btn_Start");
            Assert.Equal(2, Button("Btn_Start").ImageIndex);
            Assert.True(Wait(() => FT_Common.I2C_Connect, 3000));
            Assert.True(File.Exists(Setting.Prt_Name) && File.Exists(Setting.Psp_Name));
            Assert.True(Wait(() => Button("Btn_Start").ImageIndex == 0, 20000));

            Assert.False(FT_Common.I2C_Connect);
            string[] level = Results(66), noise = Results(205);
            Assert.InRange(Number(level[0]), -10.1f, -9.9f);
            Assert.InRange(Number(level[1]), 1019.5f, 1020.5f);
            Assert.InRange(Number(noise[0]), -100f, -80f);
            foreach (string table in new[] { "Table_RES_SCN", "Table_RES_CYCLE", "Table_RESULT", "Table_RESULT_VECT" })
                Assert.True(Count(db, table) > 0, table);
            string prt = File.ReadAllText(Setting.Prt_Name);
            Assert.Contains(level[0], prt);
            Assert.Contains("Завершен вызов 1 из 1", prt);
        }

        [Fact]
        public void PressingStartAgainStopsTheRunAfterItsQuestion()
        {
            MainWindow.Press(f, "Btn_Start");
            Assert.True(Wait(() => FT_Common.I2C_Connect, 3000));
            Assert.Equal("Внимание", MainWindow.NextMessage(() => MainWindow.Press(f, "Btn_Start"), DialogResult.Yes));
            Assert.True(Wait(() => Button("Btn_Start").ImageIndex == 0, 15000));

            Assert.False(FT_Common.I2C_Connect);
            Assert.StartsWith("Цикл прерван", File.ReadAllLines(Setting.Prt_Name).Last());
            Assert.Equal(0, Count(db, "Table_RES_CYCLE"));
        }

        // J12: the modem signal of task 3 listens for the active unit until the button stops it.
        [Fact]
        public void PassiveStartWaitsForTheActiveUnitUntilStopped()
        {
            Edit(Row(3, 17), "3");
            Assert.Equal("Внимание", MainWindow.NextMessage(() => MainWindow.Press(f, "Btn_PasStart"), DialogResult.Yes));
            Assert.Equal(2, Button("Btn_PasStart").ImageIndex);
            Assert.False(Button("Btn_Start").Enabled);
            Assert.True(Wait(() => Results(872)[0] == "Состояние=жду соединения", 5000));

            MainWindow.Press(f, "Btn_PasStart");
            Assert.True(Wait(() => Button("Btn_PasStart").ImageIndex == 21, 15000));
            Assert.False(FT_Common.I2C_Connect);
        }

        // J13: the generator calibration writes its correction and mark into the EEPROM, the
        // analyzer's data are read back, then the corrections are reset.
        [Fact]
        public void ServiceTaskCalibratesTheGeneratorReadsTheAnalyzerAndResetsTheCorrections()
        {
            ServiceTask(891, 923);
            Edit(Row(3, 14, 923, 924, 926), "1");
            try
            {
                MainWindow.Press(f, "Btn_Start");
                Assert.True(Wait(() => Button("Btn_Start").ImageIndex == 0, 30000));

                Assert.InRange(Number(Results(893)[0]), -10.1f, -9.9f);
                string[] about = Results(902);
                Assert.Contains("Версия ПЛИС=V3.11", about);
                Assert.Contains("Калибровка=не завершена (8)", about);
                Assert.Contains("Дата калибровки=" + DateTime.Now.ToString("dd.MM.yyyy"), about);
                Assert.Equal(new[] { "Состояние=Поправки обнулены" }, Results(925));
                Assert.Equal(0f, Setting.CalibrData.G_clb_dB);
            }
            finally
            {
                EraseEEPROM();
            }
        }

        // The stand-in keeps its EEPROM beside the program: erase what a run wrote.
        static void EraseEEPROM()
        {
            byte[] erased = Enumerable.Repeat((byte)0xFF, 64).ToArray();
            FT_Common.StartDevices();
            for (int page = 0; page < Constants.MaxEEPROMData; page += 64)
                FT_Common.EEPROM_Write_Page_64(erased, page, 81, 64);
            FT_Common.CloseAllChannel();
            File.Delete(Path.Combine(Folder, "analyzer_eeprom.bin"));
        }

        // The service task with the given signals on.
        void ServiceTask(params int[] signals)
        {
            Edit(Row(3, 17), "101");
            foreach (int signal in signals) Edit(Row(3, 14, signal), "1");
        }

        // A run with the stand-in's outside calibrator on the line (its setting is read when the
        // device opens): the EEPROM as the run left it, its calibration mark shown in the
        // analyzer's data.
        byte[] Calibrate(string calibrator, int mark)
        {
            Environment.SetEnvironmentVariable("TDA9_CALIBRATOR", calibrator);
            try
            {
                MainWindow.Press(f, "Btn_Start");
                Assert.True(Wait(() => Button("Btn_Start").ImageIndex == 0, 60000));
                byte[] eeprom = File.ReadAllBytes(Path.Combine(Folder, "analyzer_eeprom.bin"));
                Assert.Equal(mark, eeprom[78]);
                Assert.Contains("Калибровка=не завершена (" + mark + ")", Results(902));
                return eeprom;
            }
            finally
            {
                Environment.SetEnvironmentVariable("TDA9_CALIBRATOR", null);
                EraseEEPROM();
            }
        }

        // J21: the three input ranges, each expecting -5 dBm, hear the calibrator's -4 dBm tone: each
        // range's correction is -1 dB.
        [Fact]
        public void MeterCalibrationsMeasureTheCalibratorToneInEachRange()
        {
            ServiceTask(882, 885, 888);
            foreach (int signal in new[] { 882, 885, 888 })
                Edit(Row(3, 14, signal, signal + 1, 62), "-5");
            byte[] eeprom = Calibrate("-4,1020,60,20,60", 7);

            foreach (int loc in new[] { 100, 104, 108 })
                Assert.InRange(BitConverter.ToSingle(eeprom, loc), -1.1f, -0.9f);
        }

        // J21: on hook the calibrator gives +61 V, then -61 V, where the phases expect 60 V: the gain
        // correction makes 61 V read 60 V; the offset needs none.
        [Fact]
        public void OnHookLineCalibrationFitsTheCalibratorVoltages()
        {
            ServiceTask(913);
            byte[] eeprom = Calibrate("-5,1020,61,20,60", 16);

            Assert.Contains("Состояние=Запись в EEPROM", Results(915));
            Assert.InRange(BitConverter.ToSingle(eeprom, 116), -1.05e-4f, -1.01e-4f);
            Assert.InRange(BitConverter.ToSingle(eeprom, 120), -2f, 2f);
        }

        // J21: off hook the calibrator drives 21 mA and 63 mA of both signs, where the phases expect
        // 20 and 60 mA: the current sensor's gain of either sign is corrected, its zero is not.
        [Fact]
        public void OffHookLineCalibrationFitsTheCalibratorCurrents()
        {
            ServiceTask(916);
            byte[] eeprom = Calibrate("-5,1020,60,21,63", 32);

            Assert.Contains("Состояние=Запись в EEPROM", Results(918));
            foreach (int loc in new[] { 124, 132 })
            {
                Assert.InRange(BitConverter.ToSingle(eeprom, loc), -7.3e-4f, -7.0e-4f);
                Assert.InRange(BitConverter.ToSingle(eeprom, loc + 4), -2f, 2f);
            }
        }

        // J17: a level at the top of the scale overloads the DAC and the meter.
        [Fact]
        public void OverloadDuringARunIsShownAndCountedInTheErrorMenu()
        {
            Edit(Row(3, 14, 203), "0");
            Edit(Row(3, 14, 58, 65, 62), "10");
            MenuItem dac = MainWindow.Field<MenuItem>(f, "MenuItem_AlarmDAC");
            Control msg = MainWindow.Field<Control>(f, "Msg");
            MainWindow.Press(f, "Btn_Start");
            Assert.True(Wait(() => msg.Text == "Перегрузка измерителя!" && dac.Text.StartsWith("Ошибок ЦАП: 1"), 5000));
            Assert.True(Wait(() => Button("Btn_Start").ImageIndex == 0, 10000));
        }

        // J18: the panel of the power rails, refreshed each second of a run.
        [Fact]
        public void PowerPanelShowsTheRailsDuringARun()
        {
            Edit(Row(3, 14, 203), "0");
            MainWindow.Press(f, "Btn_Power");
            BattForm batt = MainWindow.Field<BattForm>(f, "batt_form");
            BattForm.TBattParamToTable vbatt = (BattForm.TBattParamToTable)batt.listTable[(int)POWER_STATE_Enum.MC_V_BATT];
            Assert.Equal("нет изм.", vbatt.Value);
            MainWindow.Press(f, "Btn_Start");
            Assert.True(Wait(() => vbatt.Value == "8.20", 3000));
            Assert.Equal("норма", vbatt.NORM);
            Assert.True(Wait(() => Button("Btn_Start").ImageIndex == 0, 10000));

            // Closed with its X, it opens again with the button.
            batt.CloseBatt();
            MainWindow.Press(f, "Btn_Power");
            Assert.False(MainWindow.Field<BattForm>(f, "batt_form").IsDisposed);
        }

        // NO_SOUND,0: what the meter receives is played, into the coredll stand-in's WAV file.
        [Fact]
        public void TheLineSignalIsPlayedDuringARun()
        {
            Edit(Row(3, 14, 203), "0");
            MainWindow.Press(f, "Btn_Start");
            Assert.True(Wait(() => Button("Btn_Start").ImageIndex == 0, 10000));

            byte[] wav = File.ReadAllBytes(Path.Combine(Folder, "waveOut.wav"));
            short[] samples = new short[(wav.Length - 44) / 2];
            Buffer.BlockCopy(wav, 44, samples, 0, samples.Length * 2);
            // More than a second of the -10 dBm tone: its peak is a tenth of the full scale.
            Assert.True(samples.Length > 12800);
            Assert.InRange(samples.Max(), 3200, 3350);
        }
    }
}
