using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonData;
using Mono.Data.Sqlite;
using TreeListControl_PDA;
using Xunit;

namespace TDA9.Tests
{
    // The kinds that measure on the sending side of one unit, each chosen alone in its task of the
    // shipped database and run from the Start button against the device stand-in's line
    // (stubs/ftd2xx/line.c); a level charted over time; the session's results.
    public class KindsOneUnitTests : IDisposable
    {
        static readonly string Protocol = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Protocol");

        readonly string[] protocols = Directory.Exists(Protocol) ? Directory.GetDirectories(Protocol) : new string[0];
        readonly Editing m = new Editing();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("TDA9_LINE", null);
            m.Dispose();
            if (Directory.Exists(Protocol))
                foreach (string d in Directory.GetDirectories(Protocol).Except(protocols))
                    Directory.Delete(d, true);
        }

        TreeListViewItem Template { get { return m.Row(m.Scn.Items[0], 3); } }

        TreeListViewItem Result(int id) { return m.Row(m.Row(m.Scn.Items[0], 6), id); }

        // The task chosen, its one signal on with phases of 2 s, Start, and the run to its end.
        void Run(int task, int signal)
        {
            if (Convert.ToInt32(((DataStruct.TDataEx)m.Row(Template, 17).Tag).curVal) != task)
                m.Edit(m.Row(Template, 17), task);
            foreach (TreeListViewItem s in m.Row(Template, 14).Items)
                m.Edit(s, ((DataStruct.TDataEx)s.Tag).id_Param == signal ? 1 : 0);
            m.Edit(m.Row(m.Row(Template, signal), 61), 2);
            MainWindow.Press(m.F, "Btn_Start");
            DateTime end = DateTime.Now.AddSeconds(40);
            while (MainWindow.Field<ToolBarButton>(m.F, "Btn_Start").ImageIndex != 0 && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.Equal(0, MainWindow.Field<ToolBarButton>(m.F, "Btn_Start").ImageIndex);
        }

        // What the meter set for a result row of the run.
        static float[] Values(int id)
        {
            return (float[])((MeasParam)Setting.MeasParamValues[id]).ResultValue.Res.Val;
        }

        long Saved(string table, int id)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + m.Db))
            {
                c.Open();
                return (long)new SqliteCommand("SELECT COUNT(*) FROM " + table + " WHERE ID_PARAM = " + id, c).ExecuteScalar();
            }
        }

        // A curve with a norm mask: its row, its chart, its verdict in the protocol, its stored rows.
        void ShowsCurve(int id, int signal, int param, string name)
        {
            Assert.Equal(name + "=[~~]", Result(id).Caption + Result(id).Value);
            m.DoubleTap(Result(id));
            Assert.Same(Setting.MeasParamValues[id], ((ChartForm)Setting.ChartForms["0_" + signal + "_" + param]).MeasParamValues[id]);
            Assert.Contains(name + "=[~~]", File.ReadAllText(Setting.Prt_Name));
            Assert.True(Saved("Table_RESULT_VECT", id) > 0);
        }

        // Task 8, the far end of the four-wire channel open: the meter hears the transmit pair's
        // crosstalk, 60 dB down, on every tone.
        [Fact]
        public void NearEndCrosstalkMeasuresTheNeighbouringPairsCoupling()
        {
            Environment.SetEnvironmentVariable("TDA9_LINE", "open");
            Run(8, 830);
            Assert.All(Values(10100), v => Assert.InRange(v, 59f, 61f));
            ShowsCurve(10100, 830, 100, "Затухание по частоте,дБ");
        }

        // Task 3, the two-wire line: a tenth of each pulse comes back 20 ms after it.
        [Fact]
        public void EchoMeasuresTheHybridsReturn()
        {
            Run(3, 852);
            Assert.InRange(Values(10103)[0], 18.5f, 20.5f);
            Assert.InRange(Values(10104)[0], 18.5f, 21f);
            string prt = File.ReadAllText(Setting.Prt_Name);
            Assert.Contains(Result(10103).Caption + Result(10103).Value, prt);
            Assert.Contains(Result(10104).Caption + Result(10104).Value, prt);
            Assert.True(Saved("Table_RESULT", 10103) > 0);
            ShowsCurve(10106, 852, 110, "Затухание эха по задержке,дБ");
        }

        // Task 3: the line's input impedance, 600 ohm ending in 733 ohm, at the meter's tones.
        [Fact]
        public void ImpedanceMeasuresTheLinesLoad()
        {
            Run(3, 855);
            Assert.All(Values(10111), v => Assert.InRange(v, 725f, 740f));
            Assert.All(Values(10112), v => Assert.InRange(v, -1f, 1f));
            ShowsCurve(10111, 855, 101, "Модуль сопротивления,Ом");
        }

        // Task 3: the line's balance of 46 dB; the passport lists the cycle's call statistics.
        [Fact]
        public void AsymmetryMeasuresTheLinesBalance()
        {
            Run(3, 879);
            Assert.All(Values(10119), v => Assert.InRange(v, 45.5f, 46.5f));
            ShowsCurve(10119, 879, 100, "Затухание по частоте,дБ");
            Assert.Contains("    Вызовов=1", File.ReadAllText(Setting.Psp_Name));
        }

        // "Инд Хрон": the 1 kHz level of task 4 kept over time and charted.
        [Fact]
        public void AChronicLevelChartsOverTime()
        {
            m.Edit(m.Row(m.Row(Template, 66), 10001), 4);
            Run(4, 58);
            m.DoubleTap(Result(10001));
            MeasParam level = (MeasParam)Setting.MeasParamValues[10001];
            Assert.Same(level, ((ChartForm)Setting.ChartForms["0_58_1"]).MeasParamValues[10001]);
            Assert.Contains(level.DrawTime.y.Cast<double>(), y => y > -10.1 && y < -9.9);
            // Its time axis reads the clock time of the run.
            DateTime run = DateTime.FromOADate(level.DrawTime.x.Cast<double>().Last());
            Assert.StartsWith(run.ToString("HH:mm"), run.ToString(((ChartForm)Setting.ChartForms["0_58_1"]).fastChart1.AxisGrid.Format_X));
        }

        // The session's results: its repeats listed, the chosen one opened in the results.
        [Fact]
        public void TheSessionsResultsOpenFromTheirRow()
        {
            Run(3, 879);
            Values(10119)[0] = 0;
            Modal<DialogResultForm> open = new Modal<DialogResultForm>(d =>
            {
                Assert.Equal(1, ((System.Data.DataTable)MainWindow.Field<DataGrid>(d, "dataGrid1").DataSource).Rows.Count);
                FormDriver.Click(d, "btn_Do");
            });
            m.DoubleTap(Result(10128));
            open.Check();
            Assert.InRange(Values(10119)[0], 45.5f, 46.5f);
        }
    }
}
