using System;
using System.IO;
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
        internal readonly string Db = MainWindow.CopyOfDatabase();
        internal readonly Form1 F;

        internal Editing()
        {
            F = MainWindow.Open(Db);
        }

        public void Dispose()
        {
            MainWindow.Close(F);
            SQLiteEngine.StatementParser.CloseDataBase();
            File.Delete(Db);
        }

        internal TreeListViewItem Scn { get { return F.treeListView1.Items[0]; } }

        internal TreeListViewItem Row(TreeListViewItem parent, int id)
        {
            return F.treeListView1.GetItem(parent, id);
        }

        internal TreeListViewItem Row(TreeListViewItem parent, int id, int norm)
        {
            return F.treeListView1.GetItem(parent, id, norm);
        }

        internal static void Select(TreeListViewItem item)
        {
            if (item.Parent != null)
            {
                Select(item.Parent);
                item.Parent.Expand();
            }
            item.Selected = true;
            Application.DoEvents();
        }

        private static readonly BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        // A tap on the selected row opens its editor (or its dialog, or the menu).
        internal void Tap(TreeListViewItem item)
        {
            Select(item);
            typeof(TreeListView).GetMethod("BeginEditing", Private).Invoke(F.treeListView1, new object[] { item });
            Application.DoEvents();
        }

        // The user sets the value in the row's editor and confirms it with Enter.
        internal void Edit(TreeListViewItem item, object value)
        {
            Tap(item);
            Control c = (Control)typeof(TreeListView).GetField("editor", Private).GetValue(F.treeListView1);
            if (c is NewPocketControls.ComBox) ((NewPocketControls.ComBox)c).SelectedValue = value.ToString();
            else if (c is NewPocketControls.UpDownSpinEdit) ((NewPocketControls.UpDownSpinEdit)c).Value = Convert.ToDecimal(value);
            else c.Text = value.ToString();
            F.treeListView1.EndEditing(true);
            Application.DoEvents();
        }

        internal void DoubleTap(TreeListViewItem item)
        {
            Select(item);
            typeof(ListView).GetMethod("OnDoubleClick", Private).Invoke(F.treeListView1, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        // An item of the menu the tree opens on the scenario or template row, as its Click raises it.
        internal void Menu(TreeListViewItem item, string handler)
        {
            typeof(TreeListView).GetField("menuItem", Private).SetValue(F.treeListView1, item);
            typeof(TreeListView).GetMethod(handler, Private).Invoke(F.treeListView1, new object[] { null, EventArgs.Empty });
            Application.DoEvents();
        }

        // The text of the next message box, answered with OK.
        internal static string NextMessageText(Action action)
        {
            string text = null;
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += delegate
            {
                foreach (Form o in Application.OpenForms)
                    if (o.GetType().Name == "MessageBoxForm")
                    {
                        t.Stop();
                        text = (string)o.GetType().GetField("msgbox_text", Private).GetValue(o);
                        o.DialogResult = DialogResult.OK;
                        break;
                    }
            };
            t.Start();
            action();
            t.Stop();
            return text;
        }
    }

    public class EditingTests
    {
        [Fact]
        public void J1_CyclesAreAddedInsertedAndDeletedWithTheToolbar()
        {
            using (Editing m = new Editing())
            {
                TreeListViewItem first = m.Scn.Items[0];
                MainWindow.Press(m.F, "Btn_Add");
                Assert.Equal(2, m.Scn.Items.Count);
                Assert.Equal(2, Setting.arrParamValues.Count);

                // Insert puts the new cycle before the selected one.
                Editing.Select(first);
                MainWindow.Press(m.F, "Btn_Ins");
                Assert.Equal(3, Setting.CountCycle);
                Assert.Same(first, m.Scn.Items[1]);
                Assert.StartsWith("Цикл", m.Scn.Items[0].Text);

                Editing.Select(first);
                MainWindow.Press(m.F, "Btn_Del");
                Assert.DoesNotContain(first, m.Scn.Items.Cast());
                Editing.Select(m.Scn.Items[0]);
                MainWindow.Press(m.F, "Btn_Del");
                Assert.Single(Setting.arrParamValues);

                Editing.Select(m.Scn.Items[0]);
                Assert.Equal("Удаление единственного цикла недопустимо!", Editing.NextMessageText(() => MainWindow.Press(m.F, "Btn_Del")));
                Assert.Equal(1, Setting.CountCycle);
            }
        }

        [Fact]
        public void J2_ParametersAreEditedInPlaceAndTheirDependentsFollow()
        {
            using (Editing m = new Editing())
            {
                TreeListViewItem cycle = m.Scn.Items[0];
                TreeListViewItem level = m.Row(m.Row(cycle, 65), 62);
                m.Edit(level, -5.5);
                Assert.Equal(-5.5f, ((TDataEx)level.Tag).curVal);
                Assert.EndsWith("=-5.5", level.Text);
                m.Edit(m.Row(m.Row(cycle, 65), 63), 800);
                Assert.Equal(800f, ((TDataEx)m.Row(m.Row(cycle, 65), 63).Tag).curVal);
                Assert.True(Setting.bUpdateTemplate.State);

                m.Edit(m.Row(cycle, 31), "08ч30м-17ч00м");
                Assert.Equal("08ч30м-17ч00м", ((TDataEx)Setting.ParamValues[31]).curVal);

                // The upper norm of the 1 kHz level reaches the measurement and makes the results stale.
                m.Edit(m.Row(m.Row(cycle, 66), 10001, 84), 3);
                Assert.Equal(3.0, ((MeasParam)Setting.MeasParamValues[10001]).Norm_H);
                Assert.EndsWith("ОБНОВИТЬ", m.Row(cycle, 6).Text);

                m.Edit(m.Row(m.Row(cycle, 4), 169), "1234");
                Assert.Equal("000\\1234\\", ((TDataEx)Setting.ParamValues[4]).curVal);

                // The task switches the start buttons and reloads the signals and results.
                m.Edit(m.Row(cycle, 17), 101);
                Assert.Equal(101, Setting.curTask);
                Assert.False(MainWindow.Field<ToolBarButton>(m.F, "Btn_PasStart").Enabled);
                Assert.NotNull(m.Row(m.Row(cycle, 14), 900));
                Assert.Null(m.Row(cycle, 58));
                Assert.Equal("Шаблон=Сервис анализатора", m.Row(m.Scn, 3).Text);
            }
        }
    }

    public class EditingChartTests
    {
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
                Assert.Same(chart.panel_Chart, m.F.Controls[0]);

                typeof(ChartForm).GetMethod("pictureBox1_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chart, new object[] { null, EventArgs.Empty });
                Application.DoEvents();
                Assert.Empty(Setting.ChartForms);
                Assert.Empty(window.MenuItems);
            }
        }
    }

    internal static class ItemsExtensions
    {
        internal static System.Collections.Generic.IEnumerable<TreeListViewItem> Cast(this TreeListViewItemCollection items)
        {
            for (int i = 0; i < items.Count; i++) yield return items[i];
        }
    }
}
