/*
 * Exercises the static helpers of Setting: parsing of ';'-separated lists, summing of section
 * masks, the scenario tree read from a SQLite table, growth of the protocol files and framing of a
 * reference signal. Setting keeps its state in static fields, so every mutable static field is
 * captured when a test instance is built and written back in Dispose. xUnit builds a new instance
 * for each test, so each test starts from the same globals in its own temporary folder.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommonData;
using SQLiteEngine;
using Xunit;

namespace TDA9.Tests
{
    public class CommonDataTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per instance keeps the files of different tests apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tda9-cd-" + Guid.NewGuid().ToString("N"));
        // Setting's globals (the culture, the folder, what Init replaces), given back at the end.
        private static readonly FieldInfo[] globals = Array.FindAll(typeof(Setting).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic),
            f => !f.IsLiteral && !f.IsInitOnly);
        /// <summary>
        /// Field initializers run before the constructor body, so these values are taken before
        /// cultureRus is replaced and Init runs.
        /// </summary>
        private readonly object[] saved = Array.ConvertAll(globals, f => f.GetValue(null));

        public CommonDataTests()
        {
            Directory.CreateDirectory(dir);
            // The program's number format, as Form1 builds it.
            Setting.cultureRus = new CultureInfo("en-US", true);
            Setting.cultureRus.NumberFormat.NumberDecimalSeparator = ".";
            Setting.cultureRus.NumberFormat.NumberGroupSeparator = "";
            Setting.Init();
        }

        public void Dispose()
        {
            // The database file lies inside dir, so it is closed before the folder is deleted.
            StatementParser.CloseDataBase();
            Directory.Delete(dir, true);
            for (int i = 0; i < globals.Length; i++)
                globals[i].SetValue(null, saved[i]);
        }

        /// <summary>
        /// Each statement is cut at ';', so no literal in the script may contain one. Blank pieces,
        /// such as the one after a final ';', are skipped.
        /// </summary>
        private void OpenDataBase(string sql)
        {
            string file = Path.Combine(dir, "db.db");
            Mono.Data.Sqlite.SqliteConnection.CreateFile(file);
            StatementParser.OpenDataBase(file);
            foreach (string s in sql.Split(';'))
                if (s.Trim() != "")
                    StatementParser.UpdateSQLite(s);
        }

        [Fact]
        public void StoredListsAreReadBack()
        {
            float[] f = new float[3];
            Setting.GetArrFromStr("0.5;-10;300;", f, 3);
            Assert.Equal(new float[] { 0.5f, -10f, 300f }, f);
            NORM[] n = new NORM[3];
            // Stored numbers map as 1 to IsOk, 2 to IsNormBreak and 0 to NONE.
            Setting.GetArrFromStr("1;2;0;", n, 3);
            Assert.Equal(new NORM[] { NORM.IsOk, NORM.IsNormBreak, NORM.NONE }, n);

            // Mask id lists are added to what the list holds; the trailing ';' adds nothing.
            ArrayList ids = new ArrayList();
            Setting.GetArrValFromStr("84;85;", ids);
            Setting.GetArrValFromStr("7;", ids);
            Assert.Equal(new object[] { "84", "85", "7" }, ids.ToArray());

            ArrayList levels, times;
            // Each item is split at '|' into a level and a time, and both are kept as strings.
            Setting.GetArraysValFromStr("-10|5;-20.5|3;", out levels, out times);
            Assert.Equal(new object[] { "-10", "-20.5" }, levels.ToArray());
            Assert.Equal(new object[] { "5", "3" }, times.ToArray());

            // Zeros after the separator become '#', so 0.00 shows up to two decimals. A pattern
            // without a separator is kept as it is.
            Assert.Equal("0.##", Setting.ConvertStr("0.00", ".", "0", "#"));
            Assert.Equal("000", Setting.ConvertStr("000", ".", "0", "#"));
            Assert.Equal("-10.5", Setting.ConvertToString(-10.5f));
            Assert.Equal("", Setting.ConvertToString(DBNull.Value));
        }

        [Fact]
        public void MasksOfSectionsAddUp()
        {
            DataTable t = new DataTable();
            foreach (string c in new[] { "NAME", "ID_MASK", "CNT_POINT", "ARR_X", "ARR_Y" })
                t.Columns.Add(c);
            string name = "", ids = "";
            float[] x = new float[0], y = new float[0];
            int cnt = 0;
            // The first section (index 0) starts the sum. The second has the same grid and is
            // added point by point: 1+0.5 and 2+0.5.
            Setting.CreateSumMask(0, t.Rows.Add("A", 5, 2, "300;3400;", "1;2;"), ref name, ref ids, ref x, ref y, ref cnt);
            Setting.CreateSumMask(1, t.Rows.Add("B", 6, 2, "300;3400;", "0.5;0.5;"), ref name, ref ids, ref x, ref y, ref cnt);
            Assert.Equal("A;B", name);
            Assert.Equal("5;6;", ids);
            Assert.Equal(new float[] { 1.5f, 2.5f }, y);

            // Another grid: both masks are read on the union of the points.
            Setting.CreateSumMask(2, t.Rows.Add("C", 7, 2, "1000;2000;", "1;3;"), ref name, ref ids, ref x, ref y, ref cnt);
            // Worked example: at 300 Hz, C is held at its first value, giving 1.5+1=2.5. At 1000
            // Hz, A+B lies 700/3100 of the way from 1.5 to 2.5, plus 1. At 3400 Hz, 2.5 plus C's
            // last value 3 gives 5.5.
            Assert.Equal(4, cnt);
            Assert.Equal(new float[] { 300f, 1000f, 2000f, 3400f }, x);
            Assert.Equal(2.5f, y[0], 3);
            Assert.Equal(1.5f + 700f / 3100f + 1f, y[1], 3);
            Assert.Equal(5.5f, y[3], 3);
        }

        [Fact]
        public void NameTreeFollowsThePaths()
        {
            // Names are backslash paths under '..'. LASTUPDATES holds the digits of year, month,
            // day, hour, minute and second, and may be empty.
            OpenDataBase("CREATE TABLE Table_SCN (ID_SCN INT, NAME TEXT, LASTUPDATES TEXT);" +
                "INSERT INTO Table_SCN VALUES (1, '..\\Линии\\Москва', '20120710143005');" +
                "INSERT INTO Table_SCN VALUES (2, '..\\Линии\\Тверь', '');" +
                "INSERT INTO Table_SCN VALUES (3, '..\\temporary0000', '20120101000000')");
            Setting.GetNodeScn();
            TreeNode root = Setting.NodeScn;
            Assert.Equal("..", root.Text);
            // Folders carry -1 as their tag and scenarios their ID_SCN. The root's scenario comes
            // before the folder.
            Assert.Equal(-1, root.Tag);
            Assert.Equal(2, root.Nodes.Count);
            TreeNode folder = root.Nodes[1];
            Assert.Equal("Линии", folder.Text);
            Assert.Equal(-1, folder.Tag);
            Assert.Equal("Москва/2012.07.10 14.30.05", folder.Nodes[0].Text);
            Assert.Equal(1, folder.Nodes[0].Tag);
            Assert.Equal(2, folder.Nodes[1].Tag);
            Assert.Equal("temporary0000/2012.01.01 00.00.00", root.Nodes[0].Text);

            // A dialog stores node.FullPath up to '/', which gives back the stored name.
            TreeView tv = new TreeView();
            // FullPath needs the node to be in a TreeView, whose default separator is a backslash,
            // so it rebuilds the stored path.
            tv.Nodes.Add(root);
            Assert.StartsWith("..\\Линии\\Москва/", folder.Nodes[0].FullPath);
        }

        [Fact]
        public void ProtocolFilesGrowWithTheCalls()
        {
            Setting.Psp_Name = Path.Combine(dir, "o).psp");
            Setting.Prt_Name = Path.Combine(dir, "o).prt");
            Setting.StartPsp();
            Setting.arrPsp.Add("Шаблон=t");
            Setting.arrPrt.Add("--------------------");
            Setting.arrPrt.Add("Задача=1");
            Setting.SavePspToFileFirst();
            Setting.SavePrtToFileFirst();
            // After the first save, the psp file holds only the arrPsp lines.
            Assert.Equal(new[] { "Шаблон=t" }, File.ReadAllLines(Setting.Psp_Name));

            // The lists are cleared per call, so each call writes only its own lines. The psp file
            // ends with the latest call's line only, while the prt file gains one line per call.
            for (int call = 1; call <= 2; call++)
            {
                Setting.arrPspEnd.Clear();
                Setting.arrPspEnd.Add("Завершен вызов " + call);
                Setting.arrPrtRes.Clear();
                Setting.arrPrtRes.Add("Вызов номер " + call);
                Setting.UpdatePspToFile();
                Setting.AddPrtResToFile();
            }
            Setting.arrPrtEnd.Add("итог");
            Setting.AddPrtEndToFile();
            // A stop after the end adds only its own line.
            Setting.arrPrtEnd.Add("Цикл прерван");
            Setting.AddPrtEndToFile();

            Assert.Equal(new[] { "Шаблон=t", "Завершен вызов 2" }, File.ReadAllLines(Setting.Psp_Name));
            // The prt file repeats the psp lines ahead of its own.
            Assert.Equal(new[] { "Шаблон=t", "--------------------", "Задача=1", "Вызов номер 1", "Вызов номер 2", "итог", "Цикл прерван" },
                File.ReadAllLines(Setting.Prt_Name));
        }

        [Fact]
        public void ReferenceSignalIsFramedForP862()
        {
            Setting.assemblyFolder = dir;
            string name = "";
            int size = 0;
            // Without the file the lookup fails, and strMessage names the file with the number
            // written as two digits.
            Assert.False(Setting.Get_GenFileName(3, ref name, ref size));
            Assert.Contains("03.raw", Setting.strMessage);

            Directory.CreateDirectory(Path.Combine(dir, "P862"));
            // Six bytes make three 16-bit samples, so size counts 3.
            File.WriteAllBytes(Path.Combine(dir, "P862", "03.raw"), new byte[] { 1, 0, 0xFF, 0xFF, 0x00, 0x80 });
            Assert.True(Setting.Get_GenFileName(3, ref name, ref size));
            Assert.Equal(3, size);

            float[] buf;
            Setting.Get_P862Buff(name, out buf, 32, 8000);
            // 75*32 zeros, the samples, 75*32 zeros and 320 ms at 8 kHz.
            Assert.Equal(2400 + 3 + 2400 + 2560, buf.Length);
            // The segment spans the last leading zero, the three samples unscaled and the first
            // trailing zero.
            Assert.Equal(new float[] { 0, 1, -1, -32768, 0 }, new ArraySegment<float>(buf, 2399, 5));
        }
    }
}
