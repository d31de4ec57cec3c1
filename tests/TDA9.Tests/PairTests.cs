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
    // Two units on one channel of the device stand-in (TDA9_CHANNEL): this process is the passive
    // unit B; the active unit A is a second process, the TDA9.Pair helper in a copy of the program
    // with its own database and temp folder. Both run task 3, the DTMF modem.
    public class PairTests
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        internal static object Query(string database, string sql, object value = null)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + database))
            {
                c.Open();
                SqliteCommand q = new SqliteCommand(sql, c);
                q.Parameters.AddWithValue("@v", value);
                return q.ExecuteScalar();
            }
        }

        static void Task3(string database)
        {
            Query(database, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = '3' WHERE ID_CHILD_PARAM = 17");
        }

        // The second unit's folder under dir: a copy of the program with the given database and
        // the P.862 reference signal.
        internal static string Unit(string dir, string database)
        {
            string unit = Path.Combine(dir, "unit");
            Directory.CreateDirectory(Path.Combine(unit, "RBF", "V311"));
            foreach (string file in Directory.GetFiles(Folder))
                if (new[] { ".exe", ".dll", ".so", ".config", ".ini" }.Contains(Path.GetExtension(file)))
                    File.Copy(file, Path.Combine(unit, Path.GetFileName(file)));
            File.Copy(Path.Combine(Folder, "RBF", "V311", "TDA9_Top.rbf"), Path.Combine(unit, "RBF", "V311", "TDA9_Top.rbf"));
            Directory.CreateDirectory(Path.Combine(unit, "P862"));
            File.Copy(Path.Combine(Folder, "P862", "01.raw"), Path.Combine(unit, "P862", "01.raw"));
            File.Copy(database, Path.Combine(unit, "DataBase_TDA9.db"));
            return unit;
        }

        // The second unit started in its folder with its own temp folder, on the channel named
        // line, pressing the named button, on the exchange of the device stand-in when its setting
        // is given. Its output is read and dropped, so that it never waits on a full pipe; the end
        // of its input presses its Выход.
        internal static Process Start(string unit, string tmp, string line, string button, string exchange = null)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "TDA9.Pair.exe " + button);
            start.WorkingDirectory = unit;
            start.UseShellExecute = false;
            start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
            start.EnvironmentVariables["TMPDIR"] = tmp;
            start.EnvironmentVariables["TDA9_CHANNEL"] = line;
            if (exchange != null) start.EnvironmentVariables["TDA9_EXCHANGE"] = exchange;
            Process p = Process.Start(start);
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        // Выход on the second unit, as its user presses it: its exit code.
        internal static int Quit(Process unit)
        {
            unit.StandardInput.Close();
            Assert.True(unit.WaitForExit(30000));
            return unit.ExitCode;
        }

        // The second unit ended, the first closed, the channel left.
        internal static void End(Process unit, Form1 f, string dir)
        {
            Environment.SetEnvironmentVariable("TDA9_CHANNEL", null);
            if (unit != null)
            {
                if (!unit.HasExited) unit.Kill();
                unit.WaitForExit();
            }
            MainWindow.Close(f);
            Directory.Delete(dir, true);
        }

        // J12: A's session reaches B, which lacks A's template: B asks for it, inserts it as sent
        // by the active unit, saves its cycle (from the start A sent, by its own clock since) and
        // loads the template.
        [Fact]
        public void ThePassiveUnitTakesTheSessionAndTemplateOfTheActiveUnitOverTheChannel()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tda9-pair-" + Guid.NewGuid().ToString("N"));
            string tmp = Path.Combine(dir, "tmp"), line = Path.Combine(dir, "line");
            Directory.CreateDirectory(tmp);
            string unitA = Unit(dir, MainWindow.ShippedDatabase), dbA = Path.Combine(unitA, "DataBase_TDA9.db");
            Task3(dbA);

            string db = MainWindow.CopyOfDatabase();
            Task3(db);
            Environment.SetEnvironmentVariable("TDA9_CHANNEL", line);
            Form1 b = MainWindow.Open(db);
            Process a = null;
            try
            {
                Assert.Equal("Внимание", MainWindow.NextMessage(() => MainWindow.Press(b, "Btn_PasStart"), DialogResult.Yes));
                DateTime started = DateTime.Now.AddSeconds(-1);
                a = Start(unitA, tmp, line, "Btn_Start");

                Assert.True(MeasureTests.Wait(() => MeasureTests.Count(db, "Table_RES_CYCLE") > 0, 150000));
                object sent = Query(dbA, "SELECT S_GUID FROM Table_TEMPLATE");
                long id = (long)Query(db, "SELECT ID_TEMPLATE FROM Table_TEMPLATE WHERE COMMENT = 'передан от активного комплекса' AND S_GUID = @v", sent);
                Assert.True(MeasureTests.Wait(() => Setting.curID_Template == id, 10000));
                DateTime from = Convert.ToDateTime(Query(db, "SELECT DATETIME_START FROM Table_RES_CYCLE"), Setting.cultureRus);
                DateTime to = Convert.ToDateTime(Query(db, "SELECT DATETIME_END FROM Table_RES_CYCLE"), Setting.cultureRus);
                Assert.InRange(from, started, to);
                Assert.InRange(to, from, DateTime.Now);

                MainWindow.Press(b, "Btn_PasStart");
                Assert.True(MeasureTests.Wait(() => MainWindow.Field<ToolBarButton>(b, "Btn_PasStart").ImageIndex == 21, 15000));
                // A's Выход ends it cleanly.
                Assert.Equal(0, Quit(a));
            }
            finally
            {
                End(a, b, dir);
                File.Delete(db);
            }
        }
    }
}
