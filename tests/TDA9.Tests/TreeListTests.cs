/*
 * Drives the main window's TreeListView on a shown form. The constructor builds a five-level tree
 * of rows, each tagged with a TDataEx holding the row's editor type, id and value, and records the
 * arguments of the last SubItemEndEditing. The tests find rows by id, open an editor by pressing
 * Enter on the selected row, and end the edit with EndEditing. They then check the event, the
 * stored value and the row text.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using DataStruct;
using Xunit;

namespace TDA9.Tests
{
    // The main window's tree, built as Form1 builds it: the scenario root, a cycle, its
    // parameters with TDataEx tags, a measurement with norm rows.
    public class TreeListTests : IDisposable
    {
        private class Tree : TreeListView
        {
            /// <summary>
            /// Press reaches the protected OnKeyDown, so Enter opens the editor as a real key press
            /// would.
            /// </summary>
            public Tree(Control parent) : base(parent, new Size(300, 400), new Point(0, 0)) { }
            public void Press(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
        }

        private readonly Form form = new Form();
        private readonly Tree tree;
        private readonly TreeListViewItem scn, cycle, timer, signals, meas, normH;
        /// <summary>
        /// Null until an edit ends; each test gets a new instance, so it starts null.
        /// </summary>
        private SubItemEndEditingEventArgs ended;

        public TreeListTests()
        {
            tree = new Tree(form);
            tree.ShowPlusMinus = true;
            tree.Columns.Add(new ColumnHeader());
            tree.Columns[0].Width = 280;
            form.Show();
            tree.SubItemEndEditing += delegate(object s, SubItemEndEditingEventArgs e) { ended = e; };

            scn = Row("Сцен.", "=", 1, EditorsTypes.TYPE_EDTLIST, "temporary");
            scn.Visual = true;
            tree.Items.Add(scn);
            scn.Expand();
            cycle = Row("Цикл", "=", 2, EditorsTypes.TextBox, null);
            cycle.Visual = true;
            scn.Items.Add(cycle);
            // Parameters are added under the collapsed cycle, as OpenDataset does, then shown.
            timer = Row("Таймер", "=", 61, EditorsTypes.Edit, 10);
            cycle.Items.Add(timer);
            signals = Row("Сигналы", "", 14, EditorsTypes.Default, null);
            cycle.Items.Add(signals);
            meas = Row("Уровень", "=", 10005, EditorsTypes.DropDownList, 2);
            // This has the same id as meas: only the norm id set on its tag tells the two rows
            // apart.
            normH = Row("Верх", "=", 10005, EditorsTypes.UpDownSpinEdit, "3");
            ((TDataEx)normH.Tag).id_Norm = 84;
            meas.Items.Add(normH);
            signals.Items.Add(meas);
            cycle.Expand();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// The row text is name, delimiter and value, the form the tree rebuilds after an edit; a
        /// null value shows only name and delimiter.
        /// </summary>
        private static TreeListViewItem Row(string name, string dlm, int id, EditorsTypes editor, object val)
        {
            TDataEx d = new TDataEx(editor, dlm, id, name);
            d.curVal = val;
            d.Format_Param = "0";
            TreeListViewItem item = new TreeListViewItem(name + dlm + (val == null ? "" : val.ToString()));
            item.Tag = d;
            return item;
        }

        [Fact]
        public void EditsAValueFoundByItsIdInPlace()
        {
            Assert.Same(timer, tree.GetItem(scn, 61));
            // With the norm id the search picks normH; without it, as on the next line, the same
            // id finds meas, its parent.
            Assert.Same(normH, tree.GetItem(signals, 10005, 84));
            Assert.Same(meas, tree.GetItem(scn, 10005));
            // No row under cycle has id 17 in this tree, so the search gives null.
            Assert.Null(tree.GetItem(cycle, 17));
            // Levels count from the root at 0: scn, cycle, signals, meas, normH.
            Assert.Equal(4, normH.Level);

            timer.Selected = true;
            tree.Press(Keys.Enter);
            // The editor that Enter opens is the tree's last control, a TextCtrl for an Edit row.
            Control editor = tree.Controls[tree.Controls.Count - 1];
            Assert.IsType<NewPocketControls.TextCtrl>(editor);
            editor.Text = "25";
            tree.EndEditing(true);

            Assert.Same(timer, ended.Item);
            Assert.False(ended.Cancel);
            Assert.True(ended.IsChanged);
            // The stored value is the int 25, the same type the value 10 had.
            Assert.Equal(25, ((TDataEx)timer.Tag).curVal);
            Assert.Equal("Таймер=25", timer.Text);
            Assert.DoesNotContain(editor, tree.Controls.Cast<Control>());
        }

        // J2: Form1 refuses editing through AccessEditing; a dropped edit or a value that does
        // not fit the row's type leaves the value as it was and ends with Cancel.
        [Fact]
        public void EditingIsAskedForAndCanBeDropped()
        {
            int access = 0;
            tree.SubItemBeginEditing += delegate(object s, SubItemEventArgs e) { e.AccessEditing = access; };
            timer.Selected = true;
            tree.Press(Keys.Enter);
            // AccessEditing 0 refuses the edit: no editor opens and no end event follows.
            Assert.Empty(tree.Controls);
            Assert.Null(ended);

            access = 1;
            tree.Press(Keys.Enter);
            tree.Controls[0].Text = "десять";
            tree.EndEditing(true);
            // Text that is not a number, for an int value, ends with Cancel.
            Assert.True(ended.Cancel);
            tree.Press(Keys.Enter);
            tree.Controls[0].Text = "11";
            // Passing false drops the edit even though 11 would fit.
            tree.EndEditing(false);
            Assert.True(ended.Cancel);
            Assert.Equal(10, ((TDataEx)timer.Tag).curVal);
            Assert.Equal("Таймер=10", timer.Text);
        }

        // A list row takes the id of the chosen entry in the type its value had, and shows its name.
        [Fact]
        public void ListRowKeepsTheTypeOfItsValue()
        {
            TreeListViewItem task = Row("Задача", "=", 17, EditorsTypes.DropDownList, 4);
            TDataEx d = (TDataEx)task.Tag;
            d.AddTo_ListValues("Измерения", "4");
            d.AddTo_ListValues("Сервис", "101");
            cycle.Items.Add(task);
            task.Selected = true;
            tree.Press(Keys.Enter);
            NewPocketControls.ComBox box = (NewPocketControls.ComBox)tree.Controls[0];
            // The box selects the entry whose id is the row's value, 4, compared as text.
            Assert.Equal("4", box.SelectedValue);
            box.SelectedIndex = 1;
            tree.EndEditing(true);
            // Entry 1 has id "101", stored as the int 101 because the value was an int; the row
            // text shows the entry's name.
            Assert.Equal(101, d.curVal);
            Assert.Equal("Задача=Сервис", task.Text);
        }
    }
}
