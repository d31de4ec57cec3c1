/*
 * Xunit tests that drive the main window of the program on a private database copy, acting as a
 * user would by selecting tree rows, opening editors, calling menu and button handlers, and
 * answering dialogs. Editing owns one Form1 and its database file; each test creates one in a
 * using block, so Dispose runs even when an assertion fails. Most steps reach non-public members
 * of TreeListView or the forms through reflection and then pump the message queue, so handlers
 * finish before the next assertion. The assertions read the tree's rows and the static Setting
 * state, which the window shares with the program and which the same process reuses from test to
 * test. Dialogs are handled by creating a Modal<T> or Boxes before the call that shows them and
 * checking it after that call returns.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonData;
using DataStruct;
using TreeListControl_PDA;
using Xunit;

namespace TDA9.Tests
{
    // The main window on a copy of the shipped database, closed and deleted after the test.
    internal sealed class Editing : IDisposable
    {
        /// <summary>
        /// The copy is made while fields are initialised, before the constructor opens the window
        /// on it, and Restart reopens the same path.
        /// </summary>
        internal readonly string Db = MainWindow.CopyOfDatabase();
        /// <summary>
        /// Restart replaces this form, so a test reads F again after each restart instead of
        /// keeping the old reference.
        /// </summary>
        internal Form1 F;

        internal Editing()
        {
            F = MainWindow.Open(Db);
        }

        public void Dispose()
        {
            // The order matters: the window is closed first, then the shared SQLite connection,
            // and only then is the file deleted, so the copy is no longer in use when it is
            // removed.
            MainWindow.Close(F);
            SQLiteEngine.StatementParser.CloseDataBase();
            File.Delete(Db);
        }

        // Exit, then the next start on the same database.
        internal void Restart()
        {
            // Opening on the same Db means the next start reads whatever the close wrote to it,
            // which J6 relies on.
            MainWindow.Close(F);
            F = MainWindow.Open(Db);
        }

        /// <summary>
        /// The first top-level row is the scenario; its Items are the cycles, and Row(Scn, 3) is
        /// the scenario's template row.
        /// </summary>
        internal TreeListViewItem Scn { get { return F.treeListView1.Items[0]; } }

        /// <summary>
        /// Finds a row among the children of parent by its numeric id, and the calls are nested to
        /// walk down the tree, for example Row(Row(cycle, 65), 62).
        /// </summary>
        internal TreeListViewItem Row(TreeListViewItem parent, int id)
        {
            return F.treeListView1.GetItem(parent, id);
        }

        /// <summary>
        /// The extra number narrows the lookup, as J2 passes 84 with measurement 10001 and J8
        /// passes it with 10007.
        /// </summary>
        internal TreeListViewItem Row(TreeListViewItem parent, int id, int norm)
        {
            return F.treeListView1.GetItem(parent, id, norm);
        }

        /// <summary>
        /// Selects the ancestors top-down and expands each parent before selecting the child, so
        /// the row exists in the visible list when it is selected.
        /// </summary>
        internal static void Select(TreeListViewItem item)
        {
            if (item.Parent != null)
            {
                Select(item.Parent);
                item.Parent.Expand();
            }
            item.Selected = true;
            // Pumps pending messages so the selection handlers have run before the caller acts on
            // the row.
            Application.DoEvents();
        }

        /// <summary>
        /// Non-public instance members, which every reflective call below needs because the
        /// handlers and fields it reaches are private or protected.
        /// </summary>
        private static readonly BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        // A tap on the selected row opens its editor (or its dialog, or the menu).
        internal void Tap(TreeListViewItem item)
        {
            Tap(F, item);
        }

        internal static void Tap(Form1 f, TreeListViewItem item)
        {
            Select(item);
            // BeginEditing is non-public on TreeListView, so it is invoked by name; depending on
            // the row, it shows an inline editor, a dialog or the menu.
            typeof(TreeListView).GetMethod("BeginEditing", Private).Invoke(f.treeListView1, new object[] { item });
            Application.DoEvents();
        }

        // The user sets the value in the row's editor and confirms it with Enter.
        internal void Edit(TreeListViewItem item, object value)
        {
            Edit(F, item, value);
        }

        internal static void Edit(Form1 f, TreeListViewItem item, object value)
        {
            Tap(f, item);
            // BeginEditing leaves the control it created in the private editor field, and the
            // value is written through the property that kind of control uses.
            Control c = (Control)typeof(TreeListView).GetField("editor", Private).GetValue(f.treeListView1);
            // Each editor type takes its own value type: for example, Edit(level, -5.5) on a spin
            // editor sets Value to -5.5m, and a text value goes to SelectedValue or Text
            // unchanged.
            if (c is NewPocketControls.ComBox) ((NewPocketControls.ComBox)c).SelectedValue = value.ToString();
            else if (c is NewPocketControls.UpDownSpinEdit) ((NewPocketControls.UpDownSpinEdit)c).Value = Convert.ToDecimal(value);
            else if (c is NewPocketControls.TimeEdit) ((NewPocketControls.TimeEdit)c).Value = Convert.ToInt64(value);
            else c.Text = value.ToString();
            // Passing true commits the value as Enter would, which is what updates the row's Tag
            // and its caption text.
            f.treeListView1.EndEditing(true);
            Application.DoEvents();
        }

        internal void DoubleTap(TreeListViewItem item)
        {
            DoubleTap(F, item);
        }

        internal static void DoubleTap(Form1 f, TreeListViewItem item)
        {
            Select(item);
            // OnDoubleClick is protected on ListView, so it is looked up on that type and invoked
            // on the tree for the currently selected row.
            typeof(ListView).GetMethod("OnDoubleClick", Private).Invoke(f.treeListView1, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        // An item of the menu the tree opens on the scenario or template row, as its Click raises it.
        internal void Menu(TreeListViewItem item, string handler)
        {
            Select(item);
            // The tree's handlers act on the row stored in menuItem, so it is set first, as if the
            // menu had been opened on that row.
            typeof(TreeListView).GetField("menuItem", Private).SetValue(F.treeListView1, item);
            // The handler receives a null sender and empty arguments, as with every reflected
            // Click in this class.
            typeof(TreeListView).GetMethod(handler, Private).Invoke(F.treeListView1, new object[] { null, EventArgs.Empty });
            Application.DoEvents();
        }

        internal static void Click(Form f, string handler)
        {
            // The handler is looked up on the runtime type of f, so any form's private Click
            // handler can be called by name.
            f.GetType().GetMethod(handler, Private).Invoke(f, new object[] { null, EventArgs.Empty });
        }

        // DialogForm in save mode: the name typed, then the save picture.
        internal static void SaveAs(Form f, string name)
        {
            FormDriver.Type(f, "NameBox", name);
            Click(f, "btnAction_Click");
        }

        // DialogForm in read mode: the entry chosen in the tree, then the open picture.
        internal static void Open(Form f, string entry)
        {
            TreeView tv = FormDriver.Find<TreeView>(f, "tv");
            // Only the children of the first root node are searched, and every match becomes the
            // selection, so the last match wins; with no match the previous selection stays and
            // the button is still clicked.
            foreach (TreeNode n in tv.Nodes[0].Nodes)
                if (n.Text.StartsWith(entry)) tv.SelectedNode = n;
            Click(f, "btnAction_Click");
        }
    }

    /// <summary>
    /// Each test starts from the shipped database copy and checks both the tree and the Setting
    /// collections, which must agree after every edit.
    /// </summary>
    public class EditingTests
    {
        [Fact]
        public void J1_CyclesAreAddedInsertedAndDeletedWithTheToolbar()
        {
            using (Editing m = new Editing())
            {
                TreeListViewItem first = m.Scn.Items[0];
                // Starts with one cycle: Add makes it two, Ins before the first makes three, and
                // the two deletes bring it back to one.
                MainWindow.Press(m.F, "Btn_Add");
                Assert.Equal(2, m.Scn.Items.Count);
                Assert.Equal(2, Setting.arrParamValues.Count);

                // Insert puts the new cycle before the selected one.
                Editing.Select(first);
                MainWindow.Press(m.F, "Btn_Ins");
                Assert.Equal(3, Setting.CountCycle);
                // Insert places the new cycle at index 0, so the previously first cycle moves to
                // index 1 as the same item object.
                Assert.Same(first, m.Scn.Items[1]);
                Assert.StartsWith("Цикл", m.Scn.Items[0].Text);

                Editing.Select(first);
                MainWindow.Press(m.F, "Btn_Del");
                // Uses the index-based Cast extension below, because the assertion needs the items
                // as a typed sequence.
                Assert.DoesNotContain(first, m.Scn.Items.Cast());
                Editing.Select(m.Scn.Items[0]);
                MainWindow.Press(m.F, "Btn_Del");
                Assert.Single(Setting.arrParamValues);

                Editing.Select(m.Scn.Items[0]);
                // With one cycle left, Delete only shows this message, and the count stays at 1.
                Assert.Equal("Удаление единственного цикла недопустимо!", MainWindow.NextMessageText(() => MainWindow.Press(m.F, "Btn_Del")));
                Assert.Equal(1, Setting.CountCycle);
            }
        }

        [Fact]
        public void J2_ParametersAreEditedInPlaceAndTheirDependentsFollow()
        {
            using (Editing m = new Editing())
            {
                TreeListViewItem cycle = m.Scn.Items[0];
                // Row 62 is under phase row 65 of the first cycle; the edit must reach both the
                // row's TDataEx value and the "=value" suffix of its caption.
                TreeListViewItem level = m.Row(m.Row(cycle, 65), 62);
                m.Edit(level, -5.5);
                Assert.Equal(-5.5f, ((TDataEx)level.Tag).curVal);
                Assert.EndsWith("=-5.5", level.Text);
                m.Edit(m.Row(m.Row(cycle, 65), 63), 800);
                Assert.Equal(800f, ((TDataEx)m.Row(m.Row(cycle, 65), 63).Tag).curVal);
                // Editing a template parameter raises the template's changed flag, which later
                // makes the task change ask about saving.
                Assert.True(Setting.bUpdateTemplate.State);

                m.Edit(m.Row(cycle, 31), "08ч30м-17ч00м");
                Assert.Equal("08ч30м-17ч00м", ((TDataEx)Setting.ParamValues[31]).curVal);

                // The upper norm of the 1 kHz level reaches the measurement and makes the results stale.
                m.Edit(m.Row(m.Row(cycle, 66), 10001, 84), 3);
                Assert.Equal(3.0, ((MeasParam)Setting.MeasParamValues[10001]).Norm_H);
                // Row 6 of the cycle holds the results, and its caption ends with the update
                // marker once a norm changes.
                Assert.EndsWith("ОБНОВИТЬ", m.Row(cycle, 6).Text);

                // Editing child 169 with "1234" sets the parent row 4 to "000\1234\", so the child
                // is one part of a value composed in the parent.
                m.Edit(m.Row(m.Row(cycle, 4), 169), "1234");
                Assert.Equal("000\\1234\\", ((TDataEx)Setting.ParamValues[4]).curVal);

                // The task of a changed template asks first (answered without saving), then switches
                // the start buttons and reloads the signals and results.
                Assert.Equal("Шаблон изменен. Сохранить?", MainWindow.NextMessageText(() => m.Edit(m.Row(cycle, 17), 101)));
                Assert.Equal(101, Setting.curTask);
                Assert.False(MainWindow.Field<ToolBarButton>(m.F, "Btn_PasStart").Enabled);
                Assert.NotNull(m.Row(m.Row(cycle, 14), 900));
                Assert.Null(m.Row(cycle, 58));
                Assert.Equal("Шаблон=Сервис анализатора", m.Row(m.Scn, 3).Text);
            }
        }
    }

    public class EditingStoreTests
    {
        [Fact]
        public void J3_J6_AScenarioSavedUnderANameOpensAgainFromTheRootMenu()
        {
            using (Editing m = new Editing())
            {
                MainWindow.Press(m.F, "Btn_Add");
                // The dialog handler is prepared before the menu call that shows the modal
                // DialogForm and is checked after that call returns.
                Modal<DialogForm> save = new Modal<DialogForm>(f => Editing.SaveAs(f, "scn1"));
                m.Menu(m.Scn, "menuSaveAs_Click");
                save.Check();
                Assert.StartsWith("Сцен.=scn1/", m.Scn.Text);

                // Saved again under that name, the overwrite refused: the stored scenario stays.
                MainWindow.Press(m.F, "Btn_Add");
                // After the second Add the scenario has three cycles; the overwrite warning is
                // answered No, so the stored scn1 keeps its two.
                Boxes no = new Boxes(DialogResult.No);
                save = new Modal<DialogForm>(f => Editing.SaveAs(f, "scn1"));
                m.Menu(m.Scn, "menuSaveAs_Click");
                save.Check();
                no.Check("Предупреждение");
                Modal<DialogForm> open = new Modal<DialogForm>(f => Editing.Open(f, "scn1/"));
                m.Menu(m.Scn, "menuOpen_Click");
                open.Check();
                // Opening scn1 replaces the three-cycle scenario with the stored one, so the count
                // drops back to 2.
                Assert.Equal(2, m.Scn.Items.Count);
                Assert.Equal(2, Setting.CountCycle);
                Assert.StartsWith("Сцен.=scn1/", m.Scn.Text);
            }
        }

        [Fact]
        public void J6_TheScenarioIsSavedOnExitAndIsTheOneTheNextStartShows()
        {
            using (Editing m = new Editing())
            {
                MainWindow.Press(m.F, "Btn_Add");
                // Closing saves the unsaved scenario, and the next start names both it and its
                // template with the temporary0000 prefix.
                m.Restart();
                Assert.Equal(2, m.Scn.Items.Count);
                Assert.StartsWith("Сцен.=temporary0000/", m.Scn.Text);
                Assert.StartsWith("Шаблон=temporary0000/", m.Row(m.Scn, 3).Text);

                // The first cycle's template loaded into the second and changed there: the exit
                // saves it and links it to the second cycle.
                Modal<DialogForm> open = new Modal<DialogForm>(f => Editing.Open(f, "temporary0000/"));
                // The menu is opened on the second cycle's template row, so the first cycle's
                // saved template is loaded into cycle 2.
                m.Menu(m.Row(m.Scn.Items[1], 3), "menuOpen_Click");
                open.Check();
                m.Edit(m.Row(m.Row(m.Scn.Items[1], 65), 62), -5.5);
                // The edit to -5.5 must survive the exit and the reopening, which shows that the
                // changed template was saved and linked to the second cycle.
                m.Restart();
                Assert.StartsWith("Шаблон=temporary0000/", m.Row(m.Scn.Items[1], 3).Text);
                Assert.Equal(-5.5f, ((TDataEx)m.Row(m.Row(m.Scn.Items[1], 65), 62).Tag).curVal);
            }
        }

        [Fact]
        public void J4_ACycleTemplateIsSavedAndLoadedIntoAnotherCycle()
        {
            using (Editing m = new Editing())
            {
                TreeListViewItem cycle = m.Scn.Items[0];
                // The first cycle's level is set to -5.5 before saving; the second cycle is set to
                // 1, so loading tpl1 must bring back -5.5.
                m.Edit(m.Row(m.Row(cycle, 65), 62), -5.5);
                Modal<DialogForm> save = new Modal<DialogForm>(f => Editing.SaveAs(f, "tpl1"));
                m.Menu(m.Row(cycle, 3), "menuSaveAs_Click");
                save.Check();
                Assert.StartsWith("Шаблон=tpl1/", m.Row(cycle, 3).Text);

                MainWindow.Press(m.F, "Btn_Add");
                TreeListViewItem second = m.Scn.Items[1];
                m.Edit(m.Row(m.Row(second, 65), 62), 1);
                Modal<DialogForm> open = new Modal<DialogForm>(f => Editing.Open(f, "tpl1/"));
                m.Menu(m.Row(second, 3), "menuOpen_Click");
                open.Check();
                Assert.StartsWith("Шаблон=tpl1/", m.Row(second, 3).Text);
                Assert.Equal(-5.5f, ((TDataEx)m.Row(m.Row(second, 65), 62).Tag).curVal);
            }
        }
    }

    public class EditingChartTests
    {
        [Fact]
        public void J5_AChartConfigurationIsSavedAndOpensTheChartAgain()
        {
            using (Editing m = new Editing())
            {
                TreeListViewItem template = m.Row(m.Scn.Items[0], 3);
                // Double-tapping measurement row 10007 under result list 205 opens a chart, which
                // is registered in Setting.ChartForms under the key used next.
                m.DoubleTap(m.Row(m.Row(m.Row(m.Scn.Items[0], 6), 205), 10007));
                ChartForm chart = (ChartForm)Setting.ChartForms["0_203_7"];
                Editing.Click(chart, "pictureBox_Tabl_Click");
                Editing.Click(chart, "pictureBox_Cursors_Click");
                // The cursor state is recorded after both toggles, so the chart reopened from the
                // saved configuration can be compared against it.
                int cursors = chart.fastChart1.cursors.State;
                Modal<DialogForm> save = new Modal<DialogForm>(f => Editing.SaveAs(f, "cfg1"));
                m.Menu(template, "menuSaveCfgAs_Click");
                save.Check();
                // Closing the chart removes it from ChartForms, so the configuration open below
                // must build a new form.
                Editing.Click(chart, "pictureBox1_Click");
                Assert.Empty(Setting.ChartForms);

                Modal<DialogForm> open = new Modal<DialogForm>(f => Editing.Open(f, "cfg1/"));
                m.Menu(template, "menuOpenCfg_Click");
                open.Check();
                ChartForm again = (ChartForm)Setting.ChartForms["0_203_7"];
                Assert.NotSame(chart, again);
                Assert.Equal(1, again.TableView);
                Assert.Equal(cursors, again.fastChart1.cursors.State);
                // The reopened form is a new object yet has the table view, cursor state and X
                // range the saved configuration holds.
                Assert.Equal(6400, again.fastChart1.cur_maximum_X);
            }
        }

        [Fact]
        public void J8_NormMasksAreChosenForAParameter()
        {
            using (Editing m = new Editing())
            {
                // In MaskChangeForm every list item is selected or unselected by its name prefix,
                // the selection is added, and the form is closed.
                Modal<MaskChangeForm> masks = new Modal<MaskChangeForm>(f =>
                {
                    ListView lv = FormDriver.Find<ListView>(f, "lv");
                    foreach (ListViewItem i in lv.Items)
                        i.Selected = i.Text.StartsWith("Шум: верхняя граница");
                    FormDriver.Click(f, "btn_Add");
                    f.Close();
                });
                // Tapping this norm row opens the mask chooser instead of an inline editor, so
                // masks.Check follows the tap.
                TreeListViewItem norm = m.Row(m.Row(m.Scn.Items[0], 14), 10007, 84);
                m.Tap(norm);
                masks.Check();
                MeasParam mp = (MeasParam)Setting.MeasParamValues[10007];
                // The chosen mask ends up in both the id list "1;" and the Norm_H object, and its
                // name appears in the row's caption.
                Assert.Equal("1;", mp.list_Norm_H);
                Assert.Equal(2, ((NewPocketControls.TMASK)mp.Norm_H).szMask);
                Assert.EndsWith("=Шум: верхняя граница", norm.Text);
            }
        }

        [Fact]
        public void J9_TheMaskEditorChangesTheLibraryAndTheTemplateIsReloaded()
        {
            using (Editing m = new Editing())
            {
                TreeListViewItem noise = m.Row(m.Scn.Items[0], 203);
                Modal<MaskEditForm> editor = new Modal<MaskEditForm>(f =>
                {
                    foreach (ListViewItem i in FormDriver.Find<ListView>(f, "lv").Items)
                        i.Selected = i.Text == "Шум: верхняя граница";
                    FormDriver.Type(f, "txt_Name", "Шум: верх");
                    FormDriver.Click(f, "btn_Save");
                    FormDriver.Click(f, "btn_Close");
                });
                // The main menu's menuItem4 opens the mask editor as a modal form, which the
                // handler prepared above renames and saves.
                MainWindow.Field<MenuItem>(m.F, "menuItem4").PerformClick();
                editor.Check();
                Application.DoEvents();
                // After the editor closes, row 203 is a different object, which shows the tree was
                // rebuilt from the reloaded template.
                Assert.NotSame(noise, m.Row(m.Scn.Items[0], 203));
                System.Data.DataSet ds = new System.Data.DataSet();
                // The new name is read straight from Table_MASK, so the check covers the library
                // in the database and not only the screen.
                SQLiteEngine.StatementParser.ReturnResults("SELECT NAME FROM Table_MASK WHERE ID_MASK=1", ref ds, "M");
                Assert.Equal("Шум: верх", ds.Tables["M"].Rows[0]["NAME"]);
            }
        }

        [Fact]
        public void J10_GeneratorLevelStepsAreEditedAndSetThePhaseDuration()
        {
            using (Editing m = new Editing())
            {
                TreeListViewItem phase = m.Row(m.Scn.Items[0], 65);
                // Two steps are added, -5 for 3 and -10 for 4, and the dialog is confirmed with
                // OK.
                Modal<GenLevelsEdit> steps = new Modal<GenLevelsEdit>(f =>
                {
                    FormDriver.Type(f, "txt_Level", "-5");
                    FormDriver.Type(f, "txt_Duration", "3");
                    FormDriver.Click(f, "btn_Add");
                    FormDriver.Type(f, "txt_Level", "-10");
                    FormDriver.Type(f, "txt_Duration", "4");
                    FormDriver.Click(f, "btn_Add");
                    FormDriver.Click(f, "btn_OK");
                });
                m.Tap(m.Row(phase, 785));
                steps.Check();
                // The steps are stored as "level|duration;" pairs in entry order.
                Assert.Equal("-5|3;-10|4;", ((TDataEx)m.Row(phase, 785).Tag).curVal);
                // The phase duration in row 61 becomes the sum of the step durations, 3 + 4 = 7.
                Assert.Equal(7, ((TDataEx)m.Row(phase, 61).Tag).curVal);
                Assert.True(Setting.bUpdateTemplate.State);
            }
        }

        [Fact]
        public void J7_AChartOpensByDoubleTapIsChosenInTheWindowMenuAndCloses()
        {
            using (Editing m = new Editing())
            {
                TreeListViewItem spectrum = m.Row(m.Row(m.Row(m.Scn.Items[0], 6), 205), 10007);
                m.DoubleTap(spectrum);
                ChartForm chart = (ChartForm)Setting.ChartForms["0_203_7"];
                Menu window = MainWindow.Field<ContextMenu>(m.F, "Menu_Window");
                Assert.Equal(chart.label_Caption.Text, window.MenuItems[0].Text);
                window.MenuItems[0].PerformClick();
                // Choosing the chart in the window menu moves its chart panel into the main form
                // as its first control.
                Assert.Same(chart.panel_Chart, m.F.Controls[0]);
                // The caption is drawn in the header strip (also in the wider font of a host
                // without Tahoma).
                using (Bitmap caption = new Bitmap(chart.label_Caption.Width, chart.label_Caption.Height))
                {
                    chart.label_Caption.DrawToBitmap(caption, new Rectangle(Point.Empty, caption.Size));
                    // Passes when at least one pixel of the rendered caption differs from the
                    // label's back colour, which is how the test sees that text was drawn.
                    Assert.Contains(Enumerable.Range(0, caption.Width * caption.Height), i => caption.GetPixel(i % caption.Width, i / caption.Width).ToArgb() != chart.label_Caption.BackColor.ToArgb());
                }

                // Maximized, then restored, it is back in its place beside the tree.
                Rectangle place = chart.panel_Chart.Bounds;
                // Two clicks of the same picture toggle maximise and restore, and the panel must
                // come back to the bounds recorded before them.
                Editing.Click(chart, "pBox_MaxMin_Click");
                Application.DoEvents();
                Editing.Click(chart, "pBox_MaxMin_Click");
                Application.DoEvents();
                Assert.Equal(place, chart.panel_Chart.Bounds);

                // With a second cycle, both saved, the chart keeps the values of its own cycle
                // when the other is selected.
                MainWindow.Press(m.F, "Btn_Add");
                Modal<DialogForm> save = new Modal<DialogForm>(f => Editing.SaveAs(f, "scn1"));
                m.Menu(m.Scn, "menuSaveAs_Click");
                save.Check();
                for (int cycle = 0; cycle < 2; cycle++)
                {
                    // Each cycle gets one result point at 1000 on X, with -50 for cycle 0 and -60
                    // for cycle 1, so the series shows which cycle the chart draws.
                    MeasParam p = (MeasParam)((System.Collections.Hashtable)Setting.arrMeasParamValues[cycle])[10007];
                    p.ResultValue.Res.X = new float[] { 1000 };
                    p.ResultValue.Res.Val = new float[] { -50 - 10 * cycle };
                    p.ResultValue.Res.sz_X = 1;
                }
                Editing.Select(m.Scn.Items[0]);
                // After cycle 1 is selected, the chart opened from cycle 0 still holds -50, not
                // the -60 of cycle 1.
                Editing.Select(m.Scn.Items[1]);
                Assert.Equal(new double[] { -50 }, typeof(NewPocketControls.FastChart).GetField("_series_Y", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chart.fastChart1));

                // Closing the chart must remove it from ChartForms and its entry from the window
                // menu.
                typeof(ChartForm).GetMethod("pictureBox1_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chart, new object[] { null, EventArgs.Empty });
                Application.DoEvents();
                Assert.Empty(Setting.ChartForms);
                Assert.Empty(window.MenuItems);
            }
        }
    }

    internal static class ItemsExtensions
    {
        /// <summary>
        /// Yields the items by index from 0 to Count - 1, giving a typed sequence for the LINQ
        /// assertions.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<TreeListViewItem> Cast(this TreeListViewItemCollection items)
        {
            for (int i = 0; i < items.Count; i++) yield return items[i];
        }
    }
}
