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
    // The tests of a subscriber line and of calls through the telephone exchange of the device
    // stand-in (TDA9_EXCHANGE): copies of the shipped database with the task's signals and other
    // settings in their defaults (the second unit's task and number dialled too); two units on one
    // channel where the call needs them (this process is unit B, the pair helper's process unit A,
    // as in PairTests).
    public class ExchangeTests : IDisposable
    {
        readonly string[] protocols = MeasureTests.Protocols();
        readonly string dir = Path.Combine(Path.GetTempPath(), "tda9-exchange-" + Guid.NewGuid().ToString("N"));
        string db;
        Form1 f;

        public void Dispose()
        {
            if (f != null) MainWindow.Close(f);
            Environment.SetEnvironmentVariable("TDA9_EXCHANGE", null);
            Environment.SetEnvironmentVariable("TDA9_CHANNEL", null);
            if (db != null) File.Delete(db);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            MeasureTests.DeleteProtocolsSince(protocols);
        }

        // The database's defaults: only the given signals of the task on, and more rows as
        // (parent, row, value).
        static void Defaults(string database, int task, int[] signals, params object[] rows)
        {
            PairTests.Query(database, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = '0' WHERE ID_PARENT_PARAM = 14 AND ID_TASK = @v", task);
            foreach (int signal in signals)
                PairTests.Query(database, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = '1' WHERE ID_PARENT_PARAM = 14 AND ID_CHILD_PARAM = " + signal + " AND ID_TASK = @v", task);
            for (int i = 0; i < rows.Length; i += 3)
                PairTests.Query(database, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = @v WHERE ID_PARENT_PARAM = " + rows[i] + " AND ID_CHILD_PARAM = " + rows[i + 1], rows[i + 2].ToString());
        }

        // This unit on the exchange as the number given (and on the channel when one is given):
        // the task chosen in the tree, and the number that Набор номера dials (the called side's
        // address) typed in its row.
        void Open(string exchange, string line, int task, string number, int[] signals, params object[] rows)
        {
            db = MainWindow.CopyOfDatabase();
            Defaults(db, task, signals, rows);
            Environment.SetEnvironmentVariable("TDA9_EXCHANGE", exchange);
            Environment.SetEnvironmentVariable("TDA9_CHANNEL", line);
            f = MainWindow.Open(db);
            TreeListViewItem cycle = f.treeListView1.Items[0].Items[0];
            Editing.Edit(f, f.treeListView1.GetItem(f.treeListView1.GetItem(cycle, 3), 17), task);
            if (number.Length > 0)
                Editing.Edit(f, f.treeListView1.GetItem(f.treeListView1.GetItem(cycle, 5), 181), number);
        }

        // The result rows of a section of the first cycle, as the tree shows them.
        string[] Results(int list)
        {
            TreeListViewItem cycle = f.treeListView1.Items[0].Items[0];
            TreeListViewItem item = f.treeListView1.GetItem(f.treeListView1.GetItem(cycle, 6), list);
            return item.Items.Cast<TreeListViewItem>().Select(i => i.Caption + i.Value).ToArray();
        }

        static float Value(string[] rows, string name)
        {
            return MeasureTests.Number(rows.First(r => r.StartsWith(name)));
        }

        ToolBarButton Button(string name)
        {
            return MainWindow.Field<ToolBarButton>(f, name);
        }

        void Run()
        {
            MainWindow.Press(f, "Btn_Start");
            Assert.True(MeasureTests.Wait(() => Button("Btn_Start").ImageIndex == 0, 90000));
        }

        // The cycle saved with its result, and the rows in the protocol.
        void Saved(string result, params string[] rows)
        {
            Assert.Equal(1, MeasureTests.Count(db, "Table_RES_CYCLE"));
            Assert.True(MeasureTests.Count(db, "Table_RESULT") > 0);
            string prt = File.ReadAllText(Setting.Prt_Name), psp = File.ReadAllText(Setting.Psp_Name);
            foreach (string row in rows) Assert.Contains(row, prt);
            if (result != null) Assert.Contains("Результат вызова=" + result, psp);
        }

        // The second unit: the pair helper in a copy of the program under dir, on the channel line.
        Process SecondUnit(string line, string exchange, string button, int task, string number, int[] signals, params object[] rows)
        {
            string tmp = Path.Combine(dir, "tmp"), dbA = MainWindow.CopyOfDatabase();
            Directory.CreateDirectory(tmp);
            Defaults(dbA, task, signals, rows);
            PairTests.Query(dbA, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = @v WHERE ID_CHILD_PARAM = 17", task.ToString());
            PairTests.Query(dbA, "UPDATE Table_SECTION_CYCLE_SETT SET DEF_VAL = @v WHERE ID_CHILD_PARAM IN (172, 181)", number);
            string unit = PairTests.Unit(dir, dbA);
            File.Delete(dbA);
            return PairTests.Start(unit, tmp, line, button, exchange);
        }

        // The second unit ended and this one closed, as in PairTests.
        void End(Process a)
        {
            PairTests.End(a, f, dir);
            f = null;
        }

        string DatabaseOfA { get { return Path.Combine(dir, "unit", "DataBase_TDA9.db"); } }

        // A's protocol once A has saved its cycle and written the protocol's end (after the
        // database's commit).
        string ProtocolOfA()
        {
            string protocol = Path.Combine(dir, "unit", "Protocol"), prt = "";
            Assert.True(MeasureTests.Wait(() =>
            {
                string[] files = Directory.Exists(protocol) ? Directory.GetFiles(protocol, "*.prt", SearchOption.AllDirectories) : new string[0];
                prt = files.Length == 1 ? File.ReadAllText(files[0]) : "";
                return MeasureTests.Count(DatabaseOfA, "Table_RES_CYCLE") == 1 && prt.Contains("Результат вызова=");
            }, 30000));
            return prt;
        }

        // One unit, pulse dialling: on hook the exchange's battery on each pair of wires, off hook
        // the loop's voltage and current, the dial tone, then a number the exchange does not know:
        // ringback and no answer.
        [Fact]
        public void TheLineIsSeizedAndReleasedAndANumberWithoutAnswerRingsBack()
        {
            Open("201,299", null, 1, "209", new[] { 263, 308, 269, 272, 275 }, 750, 752, 20, 750, 754, 100);
            Run();

            string[] on = Results(265), off = Results(310), dial = Results(271), ringback = Results(277);
            Assert.Equal(-48f, Value(on, "Напряжение TG"), 1);
            Assert.Equal(48f, Value(on, "Напряжение RT"), 1);
            Assert.Equal(8f, Value(off, "Напряжение RT"), 1);
            Assert.Equal(30f, Value(off, "Ток шлейфа"), 1);
            Assert.Equal(425f, Value(dial, "Частота ответа станции"), 0);
            Assert.Equal(-10f, Value(dial, "Уровень ответа станции"), 0);
            Assert.Equal(425f, Value(ringback, "Частота СКПВ"), 0);
            Assert.InRange(Value(ringback, "Посылка СКПВ"), 0.9f, 1.1f);
            Assert.InRange(Value(ringback, "Период СКПВ"), 4.9f, 5.1f);
            Assert.Equal(new[] { "Вызовов=1", "Состоялось=0", "Потеряно=1" }, Results(500));
            Saved("Есть СКПВ, нет TDA5G", "Вхд/B=209", on[0], ringback[0]);
        }

        // One unit, DTMF dialling: the exchange's busy number gets busy tone.
        [Fact]
        public void TheBusyNumberDialledInDtmfGetsBusyTone()
        {
            Open("201,299", null, 2, "T299", new[] { 269, 272, 278 });
            Run();

            string[] busy = Results(280);
            Assert.Equal(425f, Value(busy, "Частота сигнала Занято"), 0);
            Assert.InRange(Value(busy, "Период сигнала Занято"), 0.65f, 0.75f);
            Assert.Equal(-10f, Value(busy, "Уровень сигнала Занято"), 0);
            Saved(null, "Вхд/B=T299", busy[0]);
        }

        // Two units: A (task 3) calls B, whose module answers by itself after two rings in B's
        // passive start (task 30) and sends the TDA9 answer; A's call analysis takes it, well
        // before its 30 s, and both save the call.
        [Fact]
        public void TheOtherUnitAnswersATda9CallInItsPassiveStart()
        {
            string line = Path.Combine(dir, "line");
            Directory.CreateDirectory(dir);
            Open("202", line, 30, "", new[] { 400, 281 });
            MainWindow.Press(f, "Btn_PasStart");
            Process a = SecondUnit(line, "201", "Btn_Start", 3, "202", new[] { 269, 272, 895, 281 });
            try
            {
                Assert.True(MeasureTests.Wait(() => Button("Btn_PasStart").ImageIndex == 21, 90000));
                Assert.Equal(new[] { "Результат вызова=Вызов состоялся" }, Results(502));
                Saved("Вызов состоялся");

                string prt = ProtocolOfA();
                Assert.Contains("Результат вызова=Вызов состоялся", prt);
                Assert.Contains("Частота СКПВ,Гц=425", prt);
                Assert.InRange(MeasureTests.Number(prt.Split('\n').First(l => l.Contains("Период СКПВ"))), 4.9f, 5.1f);
                using (SqliteConnection c = new SqliteConnection("Data Source=" + DatabaseOfA))
                {
                    c.Open();
                    SqliteDataReader r = new SqliteCommand("SELECT DATETIME_START, DATETIME_END FROM Table_RES_CYCLE", c).ExecuteReader();
                    r.Read();
                    TimeSpan call = Convert.ToDateTime(r.GetString(1), Setting.cultureRus) - Convert.ToDateTime(r.GetString(0), Setting.cultureRus);
                    Assert.InRange(call.TotalSeconds, 1, 28);
                }
            }
            finally
            {
                End(a);
            }
        }

        // Two units: A (task 1) calls B, whose line rings while B measures the speech path with
        // ringing; B answers (off hook), sends a 1000 Hz tone (its "1" in DTMF, both tones set to
        // 1000 Hz) and hangs up: A hears ringback, the answer tone, then busy tone.
        [Fact]
        public void TheOtherUnitRingsAnswersWithATone()
        {
            string line = Path.Combine(dir, "line");
            Directory.CreateDirectory(dir);
            Open("202", line, 1, "T1,", new[] { 933, 308, 272, 281 }, 770, 774, 1000, 770, 778, 1000, 770, 782, 1000, 770, 784, 2000);
            MainWindow.Press(f, "Btn_Start");
            Process a = SecondUnit(line, "201", "Btn_Start", 1, "T202", new[] { 269, 272, 405, 278, 281 });
            try
            {
                Assert.True(MeasureTests.Wait(() => Button("Btn_Start").ImageIndex == 0, 90000));
                string[] ringing = Results(935);
                Assert.InRange(Value(ringing, "Напряжение при вызове"), 49f, 90.5f);
                Assert.Equal(48f, Value(ringing, "Напряжение между посылками"), 0);
                Assert.InRange(Value(ringing, "Вызывное напряжение"), 88f, 92f);
                Assert.Equal(25f, Value(ringing, "Частота"), 0);
                // The meter counts the period in whole frames of 128 ms (1024 samples at 8 kHz).
                Assert.InRange(Value(ringing, "Период посылок вызова"), 4.87f, 5.13f);
                Assert.Equal(8f, Value(Results(310), "Напряжение RT"), 1);
                Saved("Вызов состоялся", ringing[0]);

                string prt = ProtocolOfA();
                foreach (string row in new[] { "Частота СКПВ,Гц=425", "Частота тона АО,Гц=1000", "Длительность тона АО,с=1.0", "Период сигнала Занято,с=0.70", "Результат вызова=Вызов состоялся" })
                    Assert.Contains(row, prt);
            }
            finally
            {
                End(a);
            }
        }
    }
}
