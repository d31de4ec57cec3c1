using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonData;
using Mono.Data.Sqlite;
using TreeListControl_PDA;
using Xunit;

namespace TDA9.Tests
{
    // DTMF, the DTMF modem with the passive unit's result form, and P.862 speech quality by file
    // transfer, started from the main window: in one unit (task 6: 700 and 837, the generator
    // looped back into the meter) and between two units on one channel of the device stand-in
    // (task 3: 867, 876 and 873 after the modem 870; task 8: the modem 821, then 818, 827, 824).
    public class KindsDtmfP862Tests
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Protocol = Path.Combine(Folder, "Protocol");

        static object Query(string database, string sql, params object[] values)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + database))
            {
                c.Open();
                SqliteCommand q = new SqliteCommand(sql, c);
                for (int i = 0; i < values.Length; i++) q.Parameters.AddWithValue("@v" + i, values[i]);
                return q.ExecuteScalar();
            }
        }

        // A copy of the shipped database whose cycle has the given task, with the given signals on.
        static string Database(int task, string signals)
        {
            string db = MainWindow.CopyOfDatabase();
            Query(db, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = @v0 WHERE ID_CHILD_PARAM = 17", task.ToString());
            Query(db, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = '1' WHERE ID_PARENT_PARAM = 14 AND ID_TASK = @v0 AND ID_CHILD_PARAM IN (" + signals + ")", task);
            return db;
        }

        // A saved result of a signal's parameter, by its signature and attribute (86 the value,
        // 239 the norm the passive unit sent back).
        static string Result(string database, int signal, string signature, int attr)
        {
            return (string)Query(database, "SELECT r.VALUE FROM Table_RESULT r JOIN Table_TASK_MEASPARAM t ON t.ID + 10000 = r.ID_PARAM " +
                "JOIN Table_MEAS_PARAM m ON m.ID_PARAM = t.ID_PARAM WHERE t.ID_SIGNAL = @v0 AND m.SIGNATURE = @v1 AND r.ID_ATTR = @v2", signal, signature, attr);
        }

        // A row of the results in the tree.
        static TreeListViewItem Row(Form1 f, int id)
        {
            return f.treeListView1.GetItem(f.treeListView1.GetItem(f.treeListView1.Items[0].Items[0], 6), id);
        }

        // The result rows of a signal's list, as the tree shows them.
        static string[] Results(Form1 f, int list)
        {
            return Row(f, list).Items.Cast<TreeListViewItem>().Select(i => i.Caption + i.Value).ToArray();
        }

        // A double tap on the result row id of the signal's parameter opens its chart.
        static void Charts(Form1 f, int id, int signal, int param)
        {
            Editing.DoubleTap(f, Row(f, id));
            Assert.Same(Setting.MeasParamValues[id], ((ChartForm)Setting.ChartForms["0_" + signal + "_" + param]).MeasParamValues[id]);
        }

        static float Number(string[] rows, string name)
        {
            string row = rows.First(r => r.StartsWith(name + "="));
            return float.Parse(row.Substring(row.IndexOf('=') + 1), Setting.cultureRus);
        }

        // The protocols a test wrote beside the program.
        static void DeleteProtocols(string[] before)
        {
            if (Directory.Exists(Protocol))
                foreach (string d in Directory.GetDirectories(Protocol).Except(before ?? new string[0]))
                    Directory.Delete(d, true);
        }

        // J11: one unit sends the DTMF symbols and then the reference signal of P.862 between its
        // DTMF marks; its meter hears both on the loopback, nothing lost. Task 6 is chosen in the
        // tree; its signals 700 and 837 are on.
        [Fact]
        public void OneUnitMeasuresItsOwnDtmfAndReferenceSignal()
        {
            string[] protocols = Directory.Exists(Protocol) ? Directory.GetDirectories(Protocol) : null;
            using (Editing m = new Editing())
            try
            {
                m.Edit(m.Row(m.Row(m.Scn.Items[0], 3), 17), 6);
                // Tasks 6, 27 and 28 start only actively.
                Assert.False(MainWindow.Field<ToolBarButton>(m.F, "Btn_PasStart").Enabled);
                MainWindow.Press(m.F, "Btn_Start");
                Assert.True(MeasureTests.Wait(() => MainWindow.Field<ToolBarButton>(m.F, "Btn_Start").ImageIndex == 0, 60000));

                string[] dtmf = Results(m.F, 702), p862 = Results(m.F, 839);
                Assert.Contains("Принято символов,%=100", dtmf);
                Assert.Equal("1;2;3;4;5;6;7;8;9;0;14;15;10;11;12;13;", (string)Query(m.Db,
                    "SELECT VALUE FROM Table_RESULT_VECT WHERE ID_ATTR = 86 AND ID_PARAM = (SELECT ID + 10000 FROM Table_TASK_MEASPARAM WHERE ID_TASK = 6 AND ID_PARAM = 307)"));
                Assert.InRange(Number(p862, "Затухание,дБ"), -0.1f, 0.1f);
                Assert.Contains("Искажённые кадры=0", p862);
                Assert.Contains("Потерянные кадры=0", p862);
                Assert.Contains("MOS=" + Setting.strNoMeters, p862);
                string prt = File.ReadAllText(Setting.Prt_Name);
                Assert.Contains("Принято символов,%=100", prt);
                Assert.Contains("Искажённые кадры=0", prt);
                Assert.Contains("Задача=Четырёхпроводный канал ТЧ", File.ReadAllText(Setting.Psp_Name));
                // The received symbols (307) and the reference's delay (316) chart.
                Charts(m.F, 10326, 700, 307);
                Charts(m.F, 10374, 837, 316);
            }
            finally
            {
                DeleteProtocols(protocols);
            }
        }

        // Two units on one channel, as PairTests: this process is the passive unit B, unit A a
        // second process (TDA9.Pair) in a copy of the program. Both start from one scenario saved
        // beforehand, so B knows the template that A's session names. checkB looks at B as it
        // sends its result form (signal form), checkA at A's database and folder once A has
        // received it and saved its cycle.
        static void Pair(int task, string signals, int form, Action<Form1> checkB, Action<string, string> checkA)
        {
            string[] protocols = Directory.Exists(Protocol) ? Directory.GetDirectories(Protocol) : null;
            string dir = Path.Combine(Path.GetTempPath(), "tda9-pair-" + Guid.NewGuid().ToString("N"));
            string tmp = Path.Combine(dir, "tmp"), line = Path.Combine(dir, "line");
            Directory.CreateDirectory(tmp);
            string db = Database(task, signals);
            // The scenario and its template are saved when the window closes.
            MainWindow.Close(MainWindow.Open(db));
            string unitA = PairTests.Unit(dir, db), dbA = Path.Combine(unitA, "DataBase_TDA9.db");

            Environment.SetEnvironmentVariable("TDA9_CHANNEL", line);
            Form1 b = MainWindow.Open(db);
            Process a = null;
            try
            {
                Assert.Equal("Внимание", MainWindow.NextMessage(() => MainWindow.Press(b, "Btn_PasStart"), DialogResult.Yes));
                a = PairTests.Start(unitA, tmp, line, "Btn_Start");

                Assert.True(MeasureTests.Wait(() => Results(b, form + 2).Contains("Состояние=результаты переданы"), 200000));
                checkB(b);
                Assert.True(MeasureTests.Wait(() => Result(dbA, form, "State_Signal", 86) != null, 30000));
                checkA(dbA, unitA);
            }
            finally
            {
                // B's passive run stopped, so that its window closes.
                ToolBarButton passive = MainWindow.Field<ToolBarButton>(b, "Btn_PasStart");
                if (passive.ImageIndex != 21)
                {
                    MainWindow.Press(b, "Btn_PasStart");
                    MeasureTests.Wait(() => passive.ImageIndex == 21, 15000);
                }
                PairTests.End(a, b, dir);
                File.Delete(db);
                DeleteProtocols(protocols);
            }
        }

        // What B measured from A: the DTMF symbols (sent both ways) and the P.862 file (A-B); the
        // symbols' and the delay's rows (ids) chart.
        static void PassiveUnitMeasured(Form1 b, int dtmf, int p862, int symbols, int delay)
        {
            Assert.Contains("Принято символов,%=100", Results(b, dtmf + 2));
            string[] p = Results(b, p862 + 2);
            Assert.InRange(Number(p, "Затухание,дБ"), -0.1f, 0.1f);
            Assert.Contains("Искажённые кадры=0", p);
            Charts(b, symbols, dtmf, 307);
            Charts(b, delay, p862, 316);
        }

        // What A saved: its own reception of B's DTMF symbols, the result form's state and the
        // norms B sent with it; and its protocol and passport.
        static void ActiveUnitMeasured(string dbA, string unitA, int dtmf, int p862, int form)
        {
            Assert.Equal("100", Result(dbA, dtmf, "DTMF_Sym_prc", 86));
            Assert.Equal("результаты приняты", Result(dbA, form, "State_Signal", 86));
            foreach (string norm in new[] { Result(dbA, dtmf, "DTMF_Sym_prc", 239), Result(dbA, p862, "P862_Err_cnt", 239) })
                Assert.Equal(((int)NORM.IsOk).ToString(), norm);
            string prt = File.ReadAllText(Directory.GetFiles(Path.Combine(unitA, "Protocol"), "*.prt", SearchOption.AllDirectories).Single());
            Assert.Contains("Принято символов,%=100", prt);
            string psp = File.ReadAllText(Directory.GetFiles(Path.Combine(unitA, "Protocol"), "*.psp", SearchOption.AllDirectories).Single());
            Assert.Contains("Режим старта сценария=Активный", psp);
        }

        // J12: task 3, after the modem's session (870).
        [Fact]
        public void TwoUnitsExchangeDtmfAndTheReferenceSignalThenThePassiveUnitSendsItsResults()
        {
            Pair(3, "867, 876, 873", 873, b => PassiveUnitMeasured(b, 867, 876, 10317, 10364),
                (dbA, unitA) => ActiveUnitMeasured(dbA, unitA, 867, 876, 873));
        }

        // J12: task 8, the four-wire channel, whose modem is 821.
        [Fact]
        public void FourWireChannelRunsItsModemDtmfP862AndResultForm()
        {
            Pair(8, "821, 818, 827, 824", 824, b => PassiveUnitMeasured(b, 818, 827, 10308, 10354), (dbA, unitA) =>
            {
                Assert.Equal("соед.установлено", Result(dbA, 821, "State_Signal", 86));
                ActiveUnitMeasured(dbA, unitA, 818, 827, 824);
            });
        }
    }
}
