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
    // The level and spectrum kinds between two units on one channel of the device stand-in: this
    // process is the active unit A, which measures (direction Б-А); the passive unit B, a second
    // process (the pair test's TDA9.Pair helper), holds A's template, answers A's DTMF modem
    // session and sends. Each kind's phases last 2 s, its level steps are -20 and -10 dBm.
    public class KindsTwoUnitTests
    {
        static void Execute(string database, string sql, params int[] ids)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + database))
            {
                c.Open();
                SqliteCommand q = new SqliteCommand(sql, c);
                for (int i = 0; i < ids.Length; i++)
                    q.Parameters.AddWithValue("@p" + i, ids[i]);
                q.ExecuteNonQuery();
            }
        }

        // The texts of a result list of the first cycle, as the tree shows them.
        static string[] Results(Form1 f, int list)
        {
            TreeListViewItem results = f.treeListView1.GetItem(f.treeListView1.Items[0].Items[0], 6);
            return f.treeListView1.GetItem(results, list).Items.Cast<TreeListViewItem>().Select(i => i.Caption + i.Value).ToArray();
        }

        static float Number(string row)
        {
            return float.Parse(row.Substring(row.IndexOf('=') + 1), Setting.cultureRus);
        }

        // The chart that a double tap on a result row of the list opens.
        static ChartForm Chart(Form1 f, int list, int row)
        {
            TreeListViewItem results = f.treeListView1.GetItem(f.treeListView1.Items[0].Items[0], 6);
            Editing.Select(f.treeListView1.GetItem(results, list).Items[row]);
            typeof(ListView).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(f.treeListView1, new object[] { EventArgs.Empty });
            Application.DoEvents();
            return Setting.ChartForms.Values.Cast<ChartForm>().Single();
        }

        // A runs the task's session and kinds with B; the task's other signals are off.
        static void Run(int task, int session, int[] kinds, Action<Form1, string> check)
        {
            string dir = Path.Combine(Path.GetTempPath(), "tda9-kinds-" + Guid.NewGuid().ToString("N"));
            string tmp = Path.Combine(dir, "tmp"), line = Path.Combine(dir, "line");
            Directory.CreateDirectory(tmp);
            string db = MainWindow.CopyOfDatabase();
            int[] on = new[] { task, session }.Concat(kinds).ToArray();
            string list = string.Join(", ", kinds.Select((k, i) => "@p" + (i + 2)));
            Execute(db, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = @p0 WHERE ID_CHILD_PARAM = 17", task);
            Execute(db, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = CASE WHEN ID_CHILD_PARAM IN (@p1, " + list + ") THEN '1' ELSE '0' END WHERE ID_PARENT_PARAM = 14 AND ID_TASK = @p0", on);
            Execute(db, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = CASE ID_CHILD_PARAM WHEN 61 THEN '2' WHEN 25 THEN '3' ELSE '-20|2;-10|2;' END " +
                "WHERE ID_CHILD_PARAM IN (61, 25, 785) AND ID_TASK = @p0 AND ID_PARENT_PARAM - 1 IN (" + list + ")", on);
            // The echo goes both ways: A listens, then sends, and keeps the curve it measured.
            Execute(db, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = '1' WHERE ID_CHILD_PARAM = 25 AND ID_PARENT_PARAM = 850");
            // A's first start saves its scenario and template on exit; B starts from that database.
            MainWindow.Close(MainWindow.Open(db));
            string unit = PairTests.Unit(dir, db);
            Environment.SetEnvironmentVariable("TDA9_CHANNEL", line);
            Form1 a = MainWindow.Open(db);
            Process b = null;
            string[] protocols = Directory.Exists(Protocol) ? Directory.GetDirectories(Protocol) : new string[0];
            try
            {
                b = PairTests.Start(unit, tmp, line, "Btn_PasStart");
                Assert.True(MeasureTests.Wait(() => Directory.Exists(Path.Combine(dir, "unit", "Protocol")), 60000));
                // B waits for the session longer than a receipt's 5 s before A calls.
                MeasureTests.Wait(() => false, 8000);
                MainWindow.Press(a, "Btn_Start");
                Assert.True(MeasureTests.Wait(() => MainWindow.Field<ToolBarButton>(a, "Btn_Start").ImageIndex == 0, 120000));
                Assert.True(File.Exists(Setting.Psp_Name));
                check(a, File.ReadAllText(Setting.Prt_Name));
                Assert.Equal(1, MeasureTests.Count(db, "Table_RES_CYCLE"));
                foreach (int kind in kinds)
                    Assert.True(Count(db, kind) > 0, kind.ToString());
                // B, which goes on waiting for the next session, saves the call it ran with A.
                Assert.True(MeasureTests.Wait(() => Directory.GetFiles(Path.Combine(unit, "Protocol"), "*.prt", SearchOption.AllDirectories)
                    .Any(p => File.ReadAllText(p).Contains("Вызов номер 1")), 20000));
                Assert.Equal(1, MeasureTests.Count(Path.Combine(unit, "DataBase_TDA9.db"), "Table_RES_CYCLE"));
            }
            finally
            {
                foreach (ChartForm chart in Setting.ChartForms.Values.Cast<ChartForm>().ToList())
                    chart.CloseChart();
                PairTests.End(b, a, dir);
                File.Delete(db);
                if (Directory.Exists(Protocol))
                    foreach (string d in Directory.GetDirectories(Protocol).Except(protocols))
                        Directory.Delete(d, true);
            }
        }

        static readonly string Protocol = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Protocol");

        // The results saved of a signal's parameters (their ids are those of Table_TASK_MEASPARAM
        // plus 10000), numbers and vectors.
        static long Count(string database, int signal)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + database))
            {
                c.Open();
                SqliteCommand q = new SqliteCommand("SELECT (SELECT COUNT(*) FROM Table_RESULT WHERE ID_PARAM - 10000 IN (SELECT ID FROM Table_TASK_MEASPARAM WHERE ID_SIGNAL = @v)) " +
                    "+ (SELECT COUNT(*) FROM Table_RESULT_VECT WHERE ID_PARAM - 10000 IN (SELECT ID FROM Table_TASK_MEASPARAM WHERE ID_SIGNAL = @v))", c);
                q.Parameters.AddWithValue("@v", signal);
                return (long)q.ExecuteScalar();
            }
        }

        // What B sent at -10 dBm (the level steps -20 and -10 dBm) arrives at A unattenuated over
        // the flat channel; its echo path returns 30 dB at each end, so A hears B's pulses again
        // 60 dB down, a round trip (0.2 s) later.
        static void Check(Form1 a, string prt, int level, int steps, int multitone, int noise, int o131, int o42, int echo)
        {
            string[] r = Results(a, level + 2);
            Assert.InRange(Number(r[0]), -10.2f, -9.8f);
            Assert.InRange(Number(r[1]), 1019.5f, 1020.5f);
            Assert.Contains(r[0], prt);

            r = Results(a, steps + 2);
            Assert.InRange(Number(r[0]), -10.2f, -9.8f);
            Assert.InRange(Number(r[1]), -0.2f, 0.2f);
            ChartForm chart = Chart(a, steps + 2, 3);
            ResultParam curve = ((MeasParam)Setting.MeasParamValues[chart.d_Charting.id_Param]).ResultValue.Res;
            Assert.Equal(new[] { -20f, -10f }, (float[])curve.X);
            Assert.All((float[])curve.Val, y => Assert.InRange(y, -0.2f, 0.2f));
            Assert.NotEmpty(chart.fastChart1.SeriesY);

            r = Results(a, multitone + 2);
            Assert.InRange(Number(r[1]), -0.5f, 0.5f);
            Assert.True(Number(r[2]) > 40, r[2]);

            r = Results(a, noise + 2);
            Assert.InRange(Number(r[0]), -95f, -70f);

            // The O.131 signal's tones lie 1 Hz apart: its power in a 0.256 s block varies by a dB.
            r = Results(a, o131 + 2);
            Assert.InRange(Number(r[0]), -11.5f, -8.5f);
            Assert.True(Number(r[2]) > 30, r[2]);

            r = Results(a, o42 + 2);
            Assert.InRange(Number(r[0]), -10.5f, -9.5f);
            Assert.InRange(Number(r[3]), 0f, 0.1f);

            if (echo == 0) return;
            r = Results(a, echo + 2);
            Assert.InRange(Number(r[0]), 57f, 63f);
            Assert.InRange(Number(r[1]), 190f, 210f);
            Assert.Contains(r[0], prt);
            // The curve, 0 ms at the end of B's 100 ms pulse: the echo from 100 to 200 ms.
            chart.CloseChart();
            curve = ((MeasParam)Setting.MeasParamValues[Chart(a, echo + 2, 4).d_Charting.id_Param]).ResultValue.Res;
            float[] x = (float[])curve.X, y = (float[])curve.Val;
            Assert.InRange(y.Max() - y[Array.FindIndex(x, t => t >= 150)], 57f, 63f);
        }

        [Fact]
        public void TheKindsOfTask3MeasureWhatTheFarUnitSendsOverTheChannel()
        {
            Run(3, 870, new[] { 840, 843, 846, 849, 858, 861, 864 }, (a, prt) => Check(a, prt, 840, 843, 846, 858, 861, 864, 849));
        }

        [Fact]
        public void TheKindsOfTask8MeasureWhatTheFarUnitSendsOverTheChannel()
        {
            Run(8, 821, new[] { 800, 803, 806, 809, 812, 815 }, (a, prt) => Check(a, prt, 800, 809, 803, 806, 812, 815, 0));
        }
    }
}
