/*
 * Runs MaskEditForm against a private copy of the shipped database that is trimmed to its first
 * two masks. Afterwards the stored rows are checked with SQL and with Setting.CreateSumMask. The
 * form is driven by typing into its text boxes and clicking its buttons, and the grid's current
 * row picks which point a change applies to. The copy is opened through StatementParser in the
 * constructor and closed in Dispose, so each test starts from the same two masks.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using CommonData;
using SQLiteEngine;
using TreeListControl_PDA;
using Xunit;

namespace TDA9.Tests
{
    // Form1.menuItem4_Click_3: MaskEditForm edits the mask library of the shipped database and
    // returns Yes when it changed it; the masks are then read as MaskChangeForm and
    // Form1.SetMaskToParamFromDB read them.
    public class FormsMaskEditTests : IDisposable
    {
        private static readonly string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataBase_TDA9.db");
        /// <summary>
        /// A unique name for each test instance, so the tests work on their own copy rather than on
        /// the shipped file.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "tda9-mask-" + Guid.NewGuid().ToString("N") + ".db");

        public FormsMaskEditTests()
        {
            FormDriver.ProgramCulture();
            File.Copy(shipped, file);
            StatementParser.OpenDataBase(file);
            // The library of the two noise masks.
            StatementParser.UpdateSQLite("DELETE FROM Table_MASK WHERE ID_MASK > 2");
            // Bindings of the removed masks go as well, which leaves only ID_MASK 1 and 2. The
            // copy made in NewMaskTakesTheBindingsOfTheChosenOne is then expected to get ID 3.
            StatementParser.UpdateSQLite("DELETE FROM Table_TASK_PARAM_MASK WHERE ID_MASK > 2");
        }

        public void Dispose()
        {
            // Closed first, so the database file is released before it is deleted.
            StatementParser.CloseDataBase();
            File.Delete(file);
        }

        private static DataTable Query(string sql)
        {
            DataSet ds = new DataSet();
            // The results land in a DataSet table named "T", and that table is returned. Callers
            // index its rows by column name.
            StatementParser.ReturnResults(sql, ref ds, "T");
            return ds.Tables["T"];
        }

        private static void Point(Form f, int row, string x, string y, string button)
        {
            // A negative row leaves the grid's selection as it is. This is used for adding a
            // point, where the typed X and Y become the new point.
            if (row >= 0) FormDriver.Find<DataGrid>(f, "dataGrid1").CurrentRowIndex = row;
            FormDriver.Type(f, "txt_X", x);
            FormDriver.Type(f, "txt_Y", y);
            FormDriver.Click(f, button);
        }

        [Fact]
        public void ChangedPointsReachTheMaskReaders()
        {
            Assert.Equal(DialogResult.Yes, FormDriver.Drive(new MaskEditForm(), f =>
            {
                Assert.Equal("Шум: верхняя граница", FormDriver.Find<TextBox>(f, "txt_Name").Text);
                // Trace: the second point of the first mask moves to (6400, -45) and a point
                // (3400.5, -42) is added. The comment, which contains an apostrophe, must be
                // stored exactly as typed.
                Point(f, 1, "6400", "-45", "btn_ChangePoint");
                Point(f, -1, "3400.5", "-42", "btn_AddPoint");
                FormDriver.Type(f, "txt_Comment", "it's");
                FormDriver.Click(f, "btn_Save");
                FormDriver.Click(f, "btn_Close");
            }));
            DataRow r = Query("SELECT * FROM Table_MASK WHERE ID_MASK=1").Rows[0];
            Assert.Equal("it's", r["COMMENT"]);
            Assert.NotEqual("834079AE5787455DA4F7AA318572FC2A", r["S_GUID"]);
            // Form1.SetMaskToParamFromDB: the stored points, as the norm of a parameter.
            string name = "", ids = "";
            float[] x = null, y = null;
            int cnt = 0;
            Setting.CreateSumMask(0, Query("SELECT NAME, ID_MASK, CNT_POINT, ARR_X, ARR_Y FROM TABLE_MASK WHERE ID_MASK=1").Rows[0], ref name, ref ids, ref x, ref y, ref cnt);
            // Three points come back: the added 3400.5 lies between 0 and 6400, and its Y of -42
            // sits at the same index.
            Assert.Equal(3, cnt);
            Assert.Equal(new float[] { 0, 3400.5f, 6400 }, x);
            Assert.Equal(new float[] { -40, -42, -45 }, y);
        }

        [Fact]
        public void NewMaskTakesTheBindingsOfTheChosenOne()
        {
            Assert.Equal(DialogResult.Yes, FormDriver.Drive(new MaskEditForm(), f =>
            {
                // The first mask gets a third point at (7000, -40) before btn_New copies it. The
                // saved copy stores all three Y values as -40.
                Point(f, -1, "7000", "-40", "btn_AddPoint");
                FormDriver.Click(f, "btn_New");
                Assert.Equal("Шум: верхняя граница (копия)", FormDriver.Find<TextBox>(f, "txt_Name").Text);
                FormDriver.Click(f, "btn_Save");
                // Another mask chosen after it, the grid's position is a row of the shorter list,
                // and a tap on a row shows that point.
                foreach (ListViewItem i in FormDriver.Find<ListView>(f, "lv").Items)
                    i.Selected = i.Text == "Шум: нижняя граница";
                DataGrid grid = FormDriver.Find<DataGrid>(f, "dataGrid1");
                Assert.InRange(((CurrencyManager)grid.BindingContext[grid.DataSource]).Position, 0, 1);
                grid.CurrentRowIndex = 1;
                Assert.Equal("-110", FormDriver.Find<TextBox>(f, "txt_Y").Text);
                FormDriver.Click(f, "btn_Close");
            }));
            // MaskChangeForm lists it for the parameter of the mask it was copied from.
            DataTable t = Query("Select TABLE_MASK.ID_MASK, TABLE_MASK.ARR_Y FROM TABLE_MASK INNER JOIN TABLE_TASK_PARAM_MASK ON TABLE_MASK.ID_MASK=TABLE_TASK_PARAM_MASK.ID_MASK " +
                " WHERE TABLE_MASK.NAME='Шум: верхняя граница (копия)' AND TABLE_TASK_PARAM_MASK.ID_TASK=4 AND TABLE_TASK_PARAM_MASK.ID_PARAM=7");
            // The copy's binding row carries ID_TASK 4 and ID_PARAM 7, which are the values the
            // join filters on.
            Assert.Equal(3L, t.Rows[0]["ID_MASK"]);
            Assert.Equal("-40;-40;-40;", t.Rows[0]["ARR_Y"]);
        }

        [Fact]
        public void DeleteKeepsUsedAndProtectedMasks()
        {
            // The template norm row is what makes mask 1 count as used, and PROTECT marks mask 2.
            // Mask 11, with one binding, is free to delete.
            StatementParser.UpdateSQLite("INSERT INTO Table_TEMPLATE_MEAS_PARAM (ID_TEMPLATE, ID_PARAM, FLAGS, NORM_H, NORM_L) VALUES (1, 10001, 0, '3;1;', '')");
            StatementParser.UpdateSQLite("UPDATE Table_MASK SET PROTECT=1 WHERE ID_MASK=2");
            StatementParser.UpdateSQLite("INSERT INTO Table_MASK (ID_MASK, NAME) VALUES (11, 'Лишняя')");
            StatementParser.UpdateSQLite("INSERT INTO Table_TASK_PARAM_MASK (ID_MASK) VALUES (11)");
            Assert.Equal(DialogResult.Yes, FormDriver.Drive(new MaskEditForm(), f =>
            {
                ListView lv = FormDriver.Find<ListView>(f, "lv");
                // Лишняя, Шум: верхняя (named by a template norm), Шум: нижняя (protected): the
                // last two are asked about, then kept.
                foreach (int i in new[] { 1, 2 })
                {
                    lv.Items[i].Selected = true;
                    // Each kept mask shows a confirmation, answered Yes, and then a second box,
                    // answered OK. Both answers are queued before the click blocks.
                    FormDriver.Answer(DialogResult.Yes, DialogResult.OK);
                    FormDriver.Click(f, "btn_DelMask");
                }
                lv.Items[0].Selected = true;
                // The free mask needs only the confirmation. Both it and its binding row are
                // removed.
                FormDriver.Answer(DialogResult.Yes);
                FormDriver.Click(f, "btn_DelMask");
                Assert.Equal(2, lv.Items.Count);
                FormDriver.Click(f, "btn_Close");
            }));
            Assert.Equal(2, Query("SELECT * FROM Table_MASK").Rows.Count);
            Assert.Empty(Query("SELECT * FROM Table_TASK_PARAM_MASK WHERE ID_MASK=11").Rows);

            // Closing without a change returns No: the caller does not reload.
            Assert.Equal(DialogResult.No, FormDriver.Drive(new MaskEditForm(), f => FormDriver.Click(f, "btn_Close")));
        }
    }
}
