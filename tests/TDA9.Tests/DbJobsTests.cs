/*
 * Runs the program's database jobs end to end as xUnit tests, each on its own copy of the shipped
 * database. DbJob opens the main window on a fresh copy, saves its scenario and keeps the scenario
 * and template ids. Its static helpers query or change whichever file StatementParser has open, so
 * RowsIn opens the program's own file again after reading another. Boxes and Modal poll
 * Application.OpenForms on Windows Forms timers to answer message boxes and to act in forms the
 * program shows. Each one must be created before the command that shows its form and checked after
 * that command returns. Every test disposes its DbJob, which closes the window and deletes each
 * file it listed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommonData;
using DataStruct;
using SQLiteEngine;
using TreeListControl_PDA;
using Xunit;

namespace TDA9.Tests
{
    // The main window on a copy of the shipped database beside the program, where the file
    // browsers open, holding the scenario that Form1 saves itself (as it does on exit). Every
    // database file made here is removed at the end.
    internal sealed class DbJob : IDisposable
    {
        /// <summary>
        /// The directory part of the shipped database's path; every copy, backup and export target
        /// in these tests is made there.
        /// </summary>
        internal static readonly string Folder = Path.GetDirectoryName(MainWindow.ShippedDatabase);
        /// <summary>
        /// Paths deleted by Dispose, in the order they were added: each NewDb copy and each file
        /// passed to DeleteAtEnd.
        /// </summary>
        private readonly List<string> files = new List<string>();
        internal readonly string Db;
        internal readonly Form1 Main;
        internal readonly int Scn;
        internal readonly int Template;

        internal DbJob()
        {
            // The copy is made before the window opens, so the window works on it and the shipped
            // file is never changed.
            Db = NewDb();
            Main = MainWindow.Open(Db);
            // The scenario is saved before it is read, and the address query below needs its
            // stored rows; [0] assumes at least one row, and with none the indexer throws.
            Call(Main, "SaveScnToDataBase");
            // The id is taken from the Tag of the window's scenario row, read as TDataEx.
            Scn = ((TDataEx)MainWindow.Field<TreeListViewItem>(Main, "ScnItem").Tag).id_curVal;
            Template = Convert.ToInt32(Rows("SELECT ID_TEMPLATE FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN=@p0", Scn)[0][0]);
        }

        public void Dispose()
        {
            // The window is closed before any file is deleted. A delete that throws ends the loop,
            // and the files after it stay on disk.
            MainWindow.Close(Main);
            foreach (string f in files)
                File.Delete(f);
        }

        // A fresh copy of the shipped database beside the program, as "Folder\name.db".
        internal string NewDb()
        {
            // The name is "tda9-dbjobs-" plus the first 8 of the 32 hex digits of a "N" GUID, for
            // example "tda9-dbjobs-1a2b3c4d.db". File.Copy without overwrite throws on a clash
            // rather than replacing a file.
            string f = Folder + "\\tda9-dbjobs-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".db";
            File.Copy(MainWindow.ShippedDatabase, f);
            files.Add(f);
            return f;
        }

        /// <summary>
        /// Registers a file the program itself will create, such as a backup. It is added before
        /// the file exists; File.Delete on a missing file does not throw, so Dispose still passes
        /// over it.
        /// </summary>
        internal void DeleteAtEnd(string file)
        {
            files.Add(file);
        }

        internal static object Call(object o, string method, params object[] args)
        {
            // Looks the method up on the runtime type, including non-public instance methods. A
            // missing name gives null and so a NullReferenceException, and an overloaded one
            // throws AmbiguousMatchException. An exception inside the method reaches the caller
            // wrapped in TargetInvocationException.
            return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
        }

        // Rows of a query on the database that is open now.
        internal static DataRowCollection Rows(string sql, params object[] args)
        {
            DataSet ds = new DataSet();
            // The SQL names its arguments @p0, @p1 and so on by their position in args, as every
            // query in these tests does. ReturnResults fills table "t" of the new DataSet.
            StatementParser.ReturnResults(sql, ref ds, "t", new ArrayList(args));
            return ds.Tables["t"].Rows;
        }

        internal static void Exec(string sql, params object[] args)
        {
            // Uses the same @pN numbering for statements that return no rows.
            StatementParser.UpdateSQLite(sql, new ArrayList(args));
        }

        // The same query on another database file, the program's own one open again after.
        internal DataRowCollection RowsIn(string db, string sql, params object[] args)
        {
            // The rows are read into an in-memory DataSet before the finally runs. The finally
            // opens the program's file again even when the query throws, so later Rows and Exec
            // calls, and the window, work on Db again.
            StatementParser.OpenDataBase(db);
            try { return Rows(sql, args); }
            finally { StatementParser.OpenDataBase(Db); }
        }

        // The file the program has open.
        internal static string OpenFile()
        {
            foreach (DataRow r in Rows("PRAGMA database_list"))
                if (r["name"].ToString() == "main")
                    return r["file"].ToString();
            // Returns null when no row is named "main".
            return null;
        }

        internal static string Unix(string path)
        {
            // For example, "C:\x\a.db" becomes "C:/x/a.db". Only the separators change, so two
            // paths compare equal only if they have the same case and form.
            return path.Replace('\\', '/');
        }

        // A run of the scenario as Form1.SaveAllResultToDataBase stores it: the run, its cycle,
        // the level value with its norm flag, and the spectrum with its X step.
        internal void AddRun(int idResScn, string start)
        {
            // One run with the id idResScn. The start value is also used for the cycle's end
            // below.
            Exec("INSERT INTO Table_RES_SCN (ID_RES_SCN,ID_SCN,DATETIME_START) VALUES (@p0,@p1,@p2)", idResScn, Scn, start);
            // @p0 is used twice, so the cycle row's ID_RESULT equals the run id. The result rows
            // below hang off that same id.
            Exec("INSERT INTO Table_RES_CYCLE (ID_RESULT,ID_RES_SCN,NUM_CYCLE,NUM_CYCLE_REPEAT,DATETIME_START,DATETIME_END,STR_RESULT) VALUES (@p0,@p0,0,1,@p1,@p1,'')", idResScn, start);
            // Each run adds two Table_RESULT rows and two Table_RESULT_VECT rows, four in all. Two
            // runs give the 8 that ResultsAreExportedOnce counts.
            Exec("INSERT INTO Table_RESULT (ID_RESULT,ID_PARAM,ID_ATTR,VALUE) VALUES (@p0,10001,86,'-12.5')", idResScn);
            Exec("INSERT INTO Table_RESULT (ID_RESULT,ID_PARAM,ID_ATTR,VALUE) VALUES (@p0,10001,238,'1')", idResScn);
            // CNT 4 matches the four values "-50;-60;-70;-80;" of the next row, which
            // AStoredRunOpens reads back as floats.
            Exec("INSERT INTO Table_RESULT_VECT (ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE) VALUES (@p0,10007,240,4,'DELTA=25')", idResScn);
            Exec("INSERT INTO Table_RESULT_VECT (ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE) VALUES (@p0,10007,86,4,'-50;-60;-70;-80;')", idResScn);
        }

        // The chart layout of the template as Form1.SaveCfgTemplate stores it: a configuration
        // under the template's name with a row per chart setting, then the template points at it.
        internal void AddConfig(int id)
        {
            // "..\\Cfg" in C# is the name ..\Cfg, which the scenario export test expects to find
            // in the target. The GUID is stored as 32 upper-case hex digits.
            Exec("INSERT INTO Table_CONFIG (ID_CONFIG,NAME,S_GUID,LASTUPDATES) VALUES (@p0,'..\\Cfg',@p1,'20120710120000')", id, Guid.NewGuid().ToString("N").ToUpper());
            // The configuration gets exactly one setting row; the configuration and export tests
            // count it.
            Exec("INSERT INTO TABLE_CONFIG_PARAM (ID_CONFIG,ID_SIGNAL,ID_MEAS_PARAM,ID_ATTR,VALUE,NUM_ORDER) VALUES (@p0,203,7,3,'542',0)", id);
            // Points the template at the new configuration. ConfigurationsAreCopied relies on this
            // link when deleting the original is refused.
            Exec("UPDATE Table_TEMPLATE SET ID_CONFIG=@p0 WHERE ID_TEMPLATE=@p1", id, Template);
            // Setting.GetNodeConfig is called only after all three rows are in place.
            Setting.GetNodeConfig();
        }

        // "Сохранить шаблон как..." on the template row, named in the dialog's name box.
        internal void SaveTemplateAs(string name)
        {
            // The Modal is built before the menu command because its timer has to act while the
            // command is still running. Check, right after the command returns, fails if the
            // dialog never appeared.
            Modal<DialogForm> save = new Modal<DialogForm>(d =>
            {
                // The tree's first node is selected first, so the template is saved at the top
                // level. "TplA" is then stored as "..\TplA", which ATemplateIsExported queries.
                Tap(MainWindow.Field<TreeView>(d, "tv"), MainWindow.Field<TreeView>(d, "tv").Nodes[0]);
                FormDriver.Type(d, "NameBox", name);
                // The action button's handler is called directly, with a null sender.
                Call(d, "btnAction_Click", null, EventArgs.Empty);
            });
            // The save command is run on the template row of the main tree.
            TreeMenu(MainWindow.Field<TreeListViewItem>(Main, "TemplateItemEdit"), "menuSaveAs_Click");
            save.Check();
        }

        // A command of the tree's menu on a row, as the menu that a tap opens runs it.
        internal void TreeMenu(TreeListViewItem row, string handler)
        {
            // Sets the list's private menuItem field, the row the command acts on, as a tap that
            // opens the menu would. A wrong field name makes GetField return null and SetValue
            // throw.
            typeof(TreeListView).GetField("menuItem", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Main.treeListView1, row);
            // Calls the command's handler with a null sender, as the menu click would.
            Call(Main.treeListView1, handler, null, EventArgs.Empty);
        }

        internal void Menu(string item)
        {
            // PerformClick raises the item's Click event as a user's choice would; the item is
            // read from the window's field of that name.
            MainWindow.Field<MenuItem>(Main, item).PerformClick();
        }

        // The node under parent whose text starts with text.
        internal static TreeNode Node(TreeNode parent, string text)
        {
            // Only direct children are searched, in order, and the first match wins. StartsWith
            // uses the current culture, and "A" would also match a later child such as "AB" if it
            // came first.
            foreach (TreeNode n in parent.Nodes)
                if (n.Text.StartsWith(text))
                    return n;
            // The failure message names the parent by its FullPath, so a failed lookup shows where
            // the node was expected.
            throw new Xunit.Sdk.XunitException("no node " + text + " under " + parent.FullPath);
        }

        // A tap on a node: its tree takes the focus, then the node is selected.
        internal static void Tap(TreeView tv, TreeNode n)
        {
            // Raises GotFocus through OnGotFocus without moving the real keyboard focus, then
            // selects the node. This is the same order as a tap.
            typeof(Control).GetMethod("OnGotFocus", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tv, new object[] { EventArgs.Empty });
            tv.SelectedNode = n;
        }

        // Enter after a name typed into the box that opens over a new or renamed folder.
        internal static void TypeName(Form f, string name)
        {
            // The last visible TextBox among the form's direct controls is used; boxes inside
            // containers are not searched. With none, box stays null and the next line throws.
            TextBox box = null;
            foreach (Control c in f.Controls)
                if (c is TextBox && c.Visible)
                    box = (TextBox)c;
            box.Text = name;
            // OnKeyPress with '\r' raises KeyPress as the Enter key would, which ends the naming.
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new KeyPressEventArgs('\r') });
        }

        // A file picked in the browser that opens for it.
        internal static Modal<DialogFileBrowser> Pick(string file)
        {
            // The Modal starts polling as soon as it is made, so Pick must be called before the
            // command that opens the browser.
            return new Modal<DialogFileBrowser>(b =>
            {
                ListView lv = FormDriver.Find<ListView>(b, "lv");
                foreach (ListViewItem lvi in lv.Items)
                    lvi.Selected = Unix(lvi.Text) == Path.GetFileName(Unix(file));
                // OnItemActivate raises ItemActivate on the list, which picks the selected item as
                // an activation would.
                typeof(ListView).GetMethod("OnItemActivate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(lv, new object[] { EventArgs.Empty });
            });
        }
    }

    // Answers the message boxes that come, in turn (again on each tick until the box is gone:
    // an answer given while it is still being shown is lost); one more than expected gets the
    // last answer too, so that it shows in Seen instead of waiting.
    internal sealed class Boxes
    {
        /// <summary>
        /// Fires on the UI thread, so the ticks also run while the program waits on a modal box.
        /// </summary>
        private readonly Timer timer = new Timer();
        /// <summary>
        /// Each caption is added once, when its box is first found. Seen.Count is therefore the
        /// 1-based number of the box being answered.
        /// </summary>
        internal readonly List<string> Seen = new List<string>();

        internal Boxes(params DialogResult[] answers)
        {
            // The box being answered is kept between ticks. A new one is looked for only after it
            // is hidden or gone.
            Form box = null;
            timer.Interval = 50;
            timer.Tick += delegate
            {
                if (box == null || !box.Visible)
                {
                    box = null;
                    foreach (Form o in Application.OpenForms)
                        if (o.GetType().Name == "MessageBoxForm" && o.Visible)
                        {
                            box = o;
                            Seen.Add(o.Text);
                            break;
                        }
                    if (box == null)
                        return;
                }
                // With answers (No, Yes), the first box gets No and the second Yes. A third gets
                // min(3, 2) - 1 = 1, so Yes again. With only OK, every box gets OK. An empty array
                // gives index -1 and throws in the tick.
                box.DialogResult = answers[Math.Min(Seen.Count, answers.Length) - 1];
            };
            timer.Start();
        }

        // The captions seen, in turn.
        internal void Check(params string[] captions)
        {
            // The timer is stopped first, so a box that appears later is not added to Seen.
            timer.Stop();
            // Compares the captions in order. Check() with no arguments asserts that no box was
            // shown.
            Assert.Equal(captions, Seen);
        }
    }

    // Acts as the user on the next form of type T that the program shows, once it is on screen;
    // a form the user leaves open is closed after.
    internal sealed class Modal<T> where T : Form
    {
        /// <summary>
        /// Ticks every 50 ms on the UI thread, and so also during the program's modal loops.
        /// </summary>
        private readonly Timer timer = new Timer();
        private Exception failed;
        private bool done;

        internal Modal(Action<T> user)
        {
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // Takes the first visible form that is a T or derives from it.
                foreach (Form o in Application.OpenForms)
                    if (o is T && o.Visible)
                    {
                        // Stopped before the user action runs, because the action may open nested
                        // modal forms whose message loops would fire this tick again.
                        timer.Stop();
                        done = true;
                        // An exception is kept instead of thrown in the tick, where it would go
                        // into the program's message loop. Check throws it later on the test's
                        // side.
                        try { user((T)o); } catch (Exception ex) { failed = ex; }
                        // A form the action left open with no DialogResult is closed, so the
                        // command that showed it can return. Setting DialogResult on a modal form
                        // already closes it.
                        if (o.Visible && o.DialogResult == DialogResult.None) o.Close();
                        return;
                    }
            };
            timer.Start();
        }

        internal void Check()
        {
            timer.Stop();
            // A failure in the action is reported before the shown check, with the form type's
            // name and the kept exception.
            if (failed != null)
                throw new Xunit.Sdk.XunitException(typeof(T).Name + ": " + failed);
            // done is false only if no form of type T became visible before Check.
            Assert.True(done, typeof(T).Name + " was not shown");
        }
    }

    /// <summary>
    /// Each test owns its DbJob and the database copies it makes, and removes them on dispose.
    /// </summary>
    public class DbJobsTests
    {
        [Fact]
        public void BackupCopiesTheDatabaseAndRefusesItsOwnName()
        {
            // The first half takes the browser's offered name; the second half picks the program's
            // own file.
            using (DbJob j = new DbJob())
            {
                // The browser offers "new_db" beside the program; the copy holds the scenario.
                string copy = DbJob.Folder + "\\new_db.db";
                // Registered before the backup exists, so Dispose deletes it even if an assertion
                // below fails.
                j.DeleteAtEnd(copy);
                // The browser's OK is pressed unchanged, accepting its default target.
                Modal<DialogFileBrowser> ok = new Modal<DialogFileBrowser>(b => FormDriver.Click(b, "btn_OK"));
                j.Menu("mItem_Copy");
                ok.Check();
                // The backup leaves the program's own copy open.
                Assert.Equal(DbJob.Unix(j.Db), DbJob.OpenFile());
                // The scenario row is read from the backup, and RowsIn then opens Db again.
                Assert.Single(j.RowsIn(copy, "SELECT * FROM Table_SCN WHERE ID_SCN=@p0", j.Scn));

                // The database itself, picked in the list, is refused.
                Boxes msg = new Boxes(DialogResult.OK);
                // Picking Db in the list is a second modal step; the error box it causes gets OK
                // from msg.
                Modal<DialogFileBrowser> own = DbJob.Pick(j.Db);
                j.Menu("mItem_Copy");
                own.Check();
                msg.Check("Ошибка!");
            }
        }

        [Fact]
        public void ScenariosAreFiledCopiedMovedAndDeletedWithTheirResults()
        {
            // One run is added, so the delete steps below have results to ask about.
            using (DbJob j = new DbJob())
            {
                j.AddRun(1, "2012.07.10 12:00:00");
                // The first row object is kept, so a reloaded tree can be detected by reference at
                // the end.
                TreeListViewItem shown = j.Main.treeListView1.Items[0];
                // msg is only set inside the dialog, and edit.Check below runs first. A dialog
                // that never opened therefore fails with its own message rather than a null msg.
                Boxes msg = null;
                Modal<DialogForm> edit = new Modal<DialogForm>(d =>
                {
                    TreeView tv = MainWindow.Field<TreeView>(d, "tv");
                    TreeNode root = tv.Nodes[0];
                    TreeNode scn = root.Nodes[0];
                    // A folder A gets a copy of the scenario, under a new id and GUID.
                    DbJob.Tap(tv, root);
                    MainWindow.Press(d, "btnAdd");
                    DbJob.TypeName(d, "A");
                    DbJob.Tap(tv, scn);
                    MainWindow.Press(d, "btnCopy");
                    DbJob.Tap(tv, DbJob.Node(root, "A"));
                    MainWindow.Press(d, "btnPaste");
                    // The copy is found by its full stored name: "..\\A\\temporary0000" in C# is
                    // ..\A\temporary0000. [0] throws if the paste stored nothing.
                    DataRow copy = DbJob.Rows("SELECT * FROM Table_SCN WHERE NAME='..\\A\\temporary0000'")[0];
                    Assert.Single(DbJob.Rows("SELECT * FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN=@p0", copy["ID_SCN"]));
                    // Renaming the folder renames what it holds; cut and paste moves it.
                    DbJob.Tap(tv, DbJob.Node(root, "A"));
                    MainWindow.Press(d, "btnEdit");
                    DbJob.TypeName(d, "B");
                    // After renaming A to B, the name stored for the copy follows the folder.
                    Assert.Equal("..\\B\\temporary0000", DbJob.Rows("SELECT NAME FROM Table_SCN WHERE ID_SCN=@p0", copy["ID_SCN"])[0][0]);
                    DbJob.Tap(tv, root);
                    MainWindow.Press(d, "btnAdd");
                    DbJob.TypeName(d, "C");
                    DbJob.Tap(tv, DbJob.Node(DbJob.Node(root, "B"), "temporary0000"));
                    MainWindow.Press(d, "btnCut");
                    DbJob.Tap(tv, DbJob.Node(root, "C"));
                    MainWindow.Press(d, "btnPaste");
                    // Cut and paste into C changes the stored folder again, to ..\C\temporary0000.
                    Assert.Equal("..\\C\\temporary0000", DbJob.Rows("SELECT NAME FROM Table_SCN WHERE ID_SCN=@p0", copy["ID_SCN"])[0][0]);
                    // Deleting the scenario asks about its results: No keeps both, Yes drops both.
                    msg = new Boxes(DialogResult.No, DialogResult.Yes);
                    DbJob.Tap(tv, scn);
                    MainWindow.Press(d, "btnDel");
                    // After No, the original's run is still stored.
                    Assert.Single(DbJob.Rows("SELECT * FROM Table_RES_SCN WHERE ID_SCN=@p0", j.Scn));
                    DbJob.Tap(tv, scn);
                    MainWindow.Press(d, "btnDel");
                    // Closes the dialog from inside the action, so the Modal has nothing left to
                    // close.
                    MainWindow.Press(d, "btnClose");
                });
                j.Menu("mItem_Scn");
                edit.Check();
                // Exactly two boxes must appear, one for each delete.
                msg.Check("Внимание", "Внимание");
                Assert.Empty(DbJob.Rows("SELECT * FROM Table_SCN WHERE ID_SCN=@p0", j.Scn));
                // The only run was the one added above, so both result tables end up empty.
                Assert.Empty(DbJob.Rows("SELECT * FROM Table_RES_SCN"));
                Assert.Empty(DbJob.Rows("SELECT * FROM Table_RESULT_VECT"));
                // Yes from the dialog reloads the main tree.
                Assert.NotSame(shown, j.Main.treeListView1.Items[0]);
            }
        }

        [Fact]
        public void TemplatesAreCopiedRenamedAndAProtectedOneIsKept()
        {
            // The template dialog opens on a tree whose first child is the scenario's template.
            using (DbJob j = new DbJob())
            {
                Boxes msg = null;
                Modal<DialogForm> edit = new Modal<DialogForm>(d =>
                {
                    TreeView tv = MainWindow.Field<TreeView>(d, "tv");
                    TreeNode root = tv.Nodes[0];
                    TreeNode tpl = root.Nodes[0];
                    DbJob.Tap(tv, root);
                    MainWindow.Press(d, "btnAdd");
                    DbJob.TypeName(d, "F");
                    DbJob.Tap(tv, tpl);
                    MainWindow.Press(d, "btnCopy");
                    DbJob.Tap(tv, DbJob.Node(root, "F"));
                    MainWindow.Press(d, "btnPaste");
                    DbJob.Tap(tv, DbJob.Node(root, "F"));
                    MainWindow.Press(d, "btnEdit");
                    DbJob.TypeName(d, "G");
                    // The pasted template is the first child of the renamed folder G.
                    TreeNode copy = DbJob.Node(root, "G").Nodes[0];
                    // The copy has the template's parameters; a rename also renames its cycle row.
                    string name = (string)DbJob.Rows("SELECT NAME FROM Table_TEMPLATE WHERE ID_TEMPLATE=@p0", j.Template)[0][0];
                    // The copy's name is "..\G\" followed by the part of the original's name after
                    // its last backslash. For example, ..\X becomes ..\G\X.
                    Assert.Equal("..\\G\\" + name.Substring(name.LastIndexOf('\\') + 1), DbJob.Rows("SELECT NAME FROM Table_TEMPLATE WHERE ID_TEMPLATE=@p0", copy.Tag)[0][0]);
                    Assert.Equal(DbJob.Rows("SELECT * FROM Table_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE=@p0", j.Template).Count,
                        DbJob.Rows("SELECT * FROM Table_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE=@p0", copy.Tag).Count);
                    // The copy's cycle row holds the name shown on its node.
                    Assert.Equal(copy.Text, DbJob.Rows("SELECT VALUE FROM Table_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE=@p0 AND ID_PARENT=2 AND ID_CYCLE_PARAM=3", copy.Tag)[0][0]);
                    // Technology mode stores its templates protected: such a one stays, the copy goes.
                    DbJob.Exec("UPDATE Table_TEMPLATE SET PROTECT=1 WHERE ID_TEMPLATE=@p0", j.Template);
                    msg = new Boxes(DialogResult.OK);
                    DbJob.Tap(tv, tpl);
                    MainWindow.Press(d, "btnDel");
                    DbJob.Tap(tv, copy);
                    MainWindow.Press(d, "btnDel");
                    // Deleting the copy also removes its cycle rows.
                    Assert.Empty(DbJob.Rows("SELECT * FROM Table_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE=@p0", copy.Tag));
                });
                j.Menu("mItem_Template");
                edit.Check();
                msg.Check("Ошибка");
                // Only the protected original is left.
                Assert.Single(DbJob.Rows("SELECT * FROM Table_TEMPLATE"));
            }
        }

        [Fact]
        public void ConfigurationsAreCopiedAndOneInUseIsKept()
        {
            using (DbJob j = new DbJob())
            {
                // Configuration 1 is the one the template now uses.
                j.AddConfig(1);
                Boxes msg = null;
                Modal<DialogForm> edit = new Modal<DialogForm>(d =>
                {
                    TreeView tv = MainWindow.Field<TreeView>(d, "tv");
                    TreeNode root = tv.Nodes[0];
                    TreeNode cfg = root.Nodes[0];
                    DbJob.Tap(tv, root);
                    MainWindow.Press(d, "btnAdd");
                    DbJob.TypeName(d, "K");
                    DbJob.Tap(tv, cfg);
                    MainWindow.Press(d, "btnCopy");
                    DbJob.Tap(tv, DbJob.Node(root, "K"));
                    MainWindow.Press(d, "btnPaste");
                    TreeNode copy = DbJob.Node(root, "K").Nodes[0];
                    // The copy brings along its single setting row.
                    Assert.Single(DbJob.Rows("SELECT * FROM TABLE_CONFIG_PARAM WHERE ID_CONFIG=@p0", copy.Tag));
                    // The template's configuration is refused; the copy goes.
                    msg = new Boxes(DialogResult.OK);
                    DbJob.Tap(tv, cfg);
                    MainWindow.Press(d, "btnDel");
                    DbJob.Tap(tv, copy);
                    MainWindow.Press(d, "btnDel");
                });
                j.Menu("mItem_Config");
                edit.Check();
                msg.Check("Ошибка");
                // The configuration in use and its one setting row remain; the copy's row is gone.
                Assert.Single(DbJob.Rows("SELECT * FROM Table_CONFIG WHERE ID_CONFIG=1"));
                Assert.Single(DbJob.Rows("SELECT * FROM TABLE_CONFIG_PARAM"));
            }
        }

        [Fact]
        public void ResultsAreDeletedOneAndAll()
        {
            using (DbJob j = new DbJob())
            {
                // No message is expected.
                Boxes none = new Boxes(DialogResult.OK);
                // Three runs; the grid lists them newest first, so row 2 is run 1.
                j.AddRun(1, "2012.07.10 12:00:00");
                j.AddRun(2, "2012.07.11 12:00:00");
                j.AddRun(3, "2012.07.12 12:00:00");
                Modal<DialogResultForm> del = new Modal<DialogResultForm>(d =>
                {
                    // The runs are listed newest first: the last row is the first run.
                    MainWindow.Field<DataGrid>(d, "dataGrid1").CurrentRowIndex = 2;
                    FormDriver.Click(d, "btn_Do");
                    Assert.Empty(DbJob.Rows("SELECT * FROM Table_RES_SCN WHERE ID_RES_SCN=1"));
                    Assert.Empty(DbJob.Rows("SELECT * FROM Table_RESULT WHERE ID_RESULT=1"));
                    // Of three cycle rows, two remain after one delete.
                    Assert.Equal(2, DbJob.Rows("SELECT * FROM Table_RES_CYCLE").Count);
                    // The row above it is then the selected one.
                    FormDriver.Click(d, "btn_Do");
                    Assert.Empty(DbJob.Rows("SELECT * FROM Table_RES_SCN WHERE ID_RES_SCN=2"));
                    // Deletes the one remaining run.
                    FormDriver.Click(d, "btn_del_all");
                    // A tap on the emptied grid, then Отмена, which closes the dialog.
                    MainWindow.Field<DataGrid>(d, "dataGrid1").Focus();
                    FormDriver.Find<Button>(d, "button1").Focus();
                    FormDriver.Click(d, "button1");
                    // Отмена closes the dialog, so the Modal has nothing left to close.
                    Assert.False(d.Visible);
                });
                j.Menu("mItem_Result");
                del.Check();
                none.Check();
                Assert.Empty(DbJob.Rows("SELECT * FROM Table_RES_SCN"));
                Assert.Empty(DbJob.Rows("SELECT * FROM Table_RES_CYCLE"));
                Assert.Empty(DbJob.Rows("SELECT * FROM Table_RESULT"));
                Assert.Empty(DbJob.Rows("SELECT * FROM Table_RESULT_VECT"));
            }
        }

        [Fact]
        public void AScenarioIsExportedWithItsTemplateConfigurationAndAddresses()
        {
            using (DbJob j = new DbJob())
            {
                // No message is expected.
                Boxes none = new Boxes(DialogResult.OK);
                j.AddConfig(1);
                // The export target is a second copy, which Dispose also deletes.
                string target = j.NewDb();
                // The scenario's two addresses, and in the other database one more under the id of
                // the first: the second one's new id is then the id that the first one had.
                DbJob.Exec("INSERT INTO Table_ADDRESS (ID_ADDRESS,LIST_ELEM,VALUE) VALUES (101,'','out'), (102,'','in')");
                DbJob.Exec("UPDATE Table_SCN_TEMPLATE_ADDRESS SET ID_ADDRESS_OUT=101, ID_ADDRESS_IN=102");
                // The target is changed directly, and the program's file is opened again before
                // the export form appears.
                StatementParser.OpenDataBase(target);
                DbJob.Exec("INSERT INTO Table_ADDRESS (ID_ADDRESS,LIST_ELEM,VALUE) VALUES (101,'','other')");
                StatementParser.OpenDataBase(j.Db);
                Modal<ImpExpForm> export = new Modal<ImpExpForm>(f =>
                {
                    // Both panes start on the database beside the program; each is set with "...".
                    Modal<DialogFileBrowser> own = DbJob.Pick(j.Db);
                    // btn1 sets the first pane; each Pick is built before its click so its browser
                    // is answered.
                    FormDriver.Click(f, "btn1");
                    own.Check();
                    Modal<DialogFileBrowser> other = DbJob.Pick(target);
                    FormDriver.Click(f, "btn2");
                    other.Check();
                    TreeView tv1 = MainWindow.Field<TreeView>(f, "tv1");
                    TreeView tv2 = MainWindow.Field<TreeView>(f, "tv2");
                    DbJob.Tap(tv1, DbJob.Node(tv1.Nodes[0], "temporary0000"));
                    MainWindow.Press(f, "btnCopy");
                    DbJob.Tap(tv2, tv2.Nodes[0]);
                    MainWindow.Press(f, "btnPaste");
                    // Node throws when the paste made no such node, so this line acts as the
                    // assertion.
                    DbJob.Node(tv2.Nodes[0], "temporary0000");
                    // An empty folder, which only the tree holds, is deleted with the delete button.
                    DbJob.Tap(tv2, tv2.Nodes[0]);
                    MainWindow.Press(f, "btnAdd");
                    DbJob.TypeName(f, "E");
                    // Deletes the new folder E, which is still selected after naming. Only the
                    // pasted scenario is then left under the root.
                    MainWindow.Press(f, "btnDel");
                    Assert.Single(tv2.Nodes[0].Nodes);
                    // One copied is pasted into two folders, as a folder of its own in each. A
                    // tap gives the tree the focus, which the name box held.
                    tv2.Focus();
                    DbJob.Tap(tv2, tv2.Nodes[0]);
                    MainWindow.Press(f, "btnAdd");
                    DbJob.TypeName(f, "F");
                    MainWindow.Press(f, "btnCopy");
                    tv2.Focus();
                    DbJob.Tap(tv2, tv2.Nodes[0]);
                    MainWindow.Press(f, "btnAdd");
                    DbJob.TypeName(f, "G");
                    MainWindow.Press(f, "btnPaste");
                    DbJob.Tap(tv2, DbJob.Node(tv2.Nodes[0], "F"));
                    MainWindow.Press(f, "btnPaste");
                    // The two pastes must give two distinct node objects, not one node moved
                    // twice.
                    Assert.NotSame(DbJob.Node(DbJob.Node(tv2.Nodes[0], "G"), "F"), DbJob.Node(DbJob.Node(tv2.Nodes[0], "F"), "F"));
                });
                j.Menu("menuItem2");
                export.Check();
                none.Check();
                // After the form closes, the program has its own file open again.
                Assert.Equal(DbJob.Unix(j.Db), DbJob.OpenFile());
                DataRow scn = DbJob.Rows("SELECT * FROM Table_SCN")[0];
                DataRow tpl = DbJob.Rows("SELECT * FROM Table_TEMPLATE")[0];
                // Finds the exported scenario by its GUID and joins its template, configuration
                // and out address in the target.
                DataRowCollection copied = j.RowsIn(target, "SELECT Table_SCN.NAME, Table_TEMPLATE.S_GUID, Table_CONFIG.NAME, Table_ADDRESS.ID_ADDRESS " +
                    "FROM Table_SCN, Table_SCN_TEMPLATE_ADDRESS, Table_TEMPLATE, Table_CONFIG, Table_ADDRESS WHERE Table_SCN.S_GUID=@p0 " +
                    "AND Table_SCN_TEMPLATE_ADDRESS.ID_SCN=Table_SCN.ID_SCN AND Table_TEMPLATE.ID_TEMPLATE=Table_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE " +
                    "AND Table_CONFIG.ID_CONFIG=Table_TEMPLATE.ID_CONFIG AND Table_ADDRESS.ID_ADDRESS=Table_SCN_TEMPLATE_ADDRESS.ID_ADDRESS_OUT", scn["S_GUID"]);
                Assert.Equal(scn["NAME"], copied[0][0]);
                Assert.Equal(tpl["S_GUID"], copied[0][1]);
                Assert.Equal("..\\Cfg", copied[0][2]);
                Assert.Single(j.RowsIn(target, "SELECT * FROM TABLE_CONFIG_PARAM"));
                // The target's out and in addresses must hold the source values "out" and "in",
                // not the target's own "other".
                Assert.Equal(new object[] { "out", "in" }, j.RowsIn(target, "SELECT o.VALUE, i.VALUE FROM Table_SCN s, Table_SCN_TEMPLATE_ADDRESS l, " +
                    "Table_ADDRESS o, Table_ADDRESS i WHERE s.S_GUID=@p0 AND l.ID_SCN=s.ID_SCN AND o.ID_ADDRESS=l.ID_ADDRESS_OUT AND i.ID_ADDRESS=l.ID_ADDRESS_IN", scn["S_GUID"])[0].ItemArray);
            }
        }

        [Fact]
        public void ATemplateIsExportedIntoAFolderOfTheOtherPane()
        {
            using (DbJob j = new DbJob())
            {
                // No message is expected.
                Boxes none = new Boxes(DialogResult.OK);
                j.SaveTemplateAs("TplA");
                string target = j.NewDb();
                Modal<ImpExpForm> export = new Modal<ImpExpForm>(f =>
                {
                    // The panes are the other way round here: the first shows the target and the
                    // second the program's file.
                    Modal<DialogFileBrowser> other = DbJob.Pick(target);
                    FormDriver.Click(f, "btn1");
                    other.Check();
                    Modal<DialogFileBrowser> own = DbJob.Pick(j.Db);
                    FormDriver.Click(f, "btn2");
                    own.Check();
                    TreeView tv1 = MainWindow.Field<TreeView>(f, "tv1");
                    TreeView tv2 = MainWindow.Field<TreeView>(f, "tv2");
                    DbJob.Tap(tv1, tv1.Nodes[0]);
                    MainWindow.Press(f, "btnAdd");
                    DbJob.TypeName(f, "F");
                    DbJob.Tap(tv2, DbJob.Node(tv2.Nodes[0], "TplA"));
                    MainWindow.Press(f, "btnCopy");
                    DbJob.Tap(tv1, DbJob.Node(tv1.Nodes[0], "F"));
                    MainWindow.Press(f, "btnPaste");
                    // Throws unless the template now appears under F in the target pane.
                    DbJob.Node(DbJob.Node(tv1.Nodes[0], "F"), "TplA");
                });
                j.Menu("mItem_ImpTemplate");
                export.Check();
                none.Check();
                Assert.Equal(DbJob.Unix(j.Db), DbJob.OpenFile());
                DataRow tpl = DbJob.Rows("SELECT * FROM Table_TEMPLATE WHERE NAME='..\\TplA'")[0];
                DataRowCollection copied = j.RowsIn(target, "SELECT ID_TEMPLATE, NAME FROM Table_TEMPLATE WHERE S_GUID=@p0", tpl["S_GUID"]);
                // Pasting into folder F stores the name ..\F\TplA in the target.
                Assert.Equal("..\\F\\TplA", copied[0]["NAME"]);
                Assert.Equal(DbJob.Rows("SELECT * FROM Table_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE=@p0", tpl["ID_TEMPLATE"]).Count,
                    j.RowsIn(target, "SELECT * FROM Table_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE=@p0", copied[0]["ID_TEMPLATE"]).Count);
            }
        }

        [Fact]
        public void ResultsAreExportedOnceAndTheOwnDatabaseIsOpenAgain()
        {
            using (DbJob j = new DbJob())
            {
                // No message is expected.
                Boxes none = new Boxes(DialogResult.OK);
                j.AddRun(1, "2012.07.10 12:00:00");
                j.AddRun(2, "2012.07.11 12:00:00");
                string target = j.NewDb();
                Modal<DialogResultForm> export = new Modal<DialogResultForm>(d =>
                {
                    Modal<DialogFileBrowser> other = DbJob.Pick(target);
                    FormDriver.Click(d, "btn1");
                    other.Check();
                    // The newest run, twice: the second time it is already there.
                    FormDriver.Click(d, "btn_Do");
                    FormDriver.Click(d, "btn_Do");
                    Assert.Single(j.RowsIn(target, "SELECT * FROM Table_RES_SCN"));
                    // Exports all runs; the newest one is already in the target, so only the older
                    // one is added.
                    FormDriver.Click(d, "btn_del_all");
                });
                j.Menu("menuItem6");
                export.Check();
                none.Check();
                // The export leaves the program's own file open.
                Assert.Equal(DbJob.Unix(j.Db), DbJob.OpenFile());
                DataRowCollection runs = j.RowsIn(target, "SELECT Table_RES_SCN.DATETIME_START, Table_SCN.NAME FROM Table_RES_SCN, Table_SCN " +
                    "WHERE Table_SCN.ID_SCN=Table_RES_SCN.ID_SCN ORDER BY DATETIME_START");
                Assert.Equal(2, runs.Count);
                // Ordered by start time, the first row is the earlier run, which only the
                // export-all click brought over.
                Assert.Equal("2012.07.10 12:00:00", runs[0][0]);
                Assert.Equal("..\\temporary0000", runs[1][1]);
                // 2 runs × (2 Table_RESULT + 2 Table_RESULT_VECT rows) = 8. UNION ALL keeps
                // duplicate rows, and both parts have four columns.
                Assert.Equal(8, j.RowsIn(target, "SELECT * FROM Table_RESULT UNION ALL SELECT ID_RESULT,ID_PARAM,ID_ATTR,VALUE FROM Table_RESULT_VECT").Count);
            }
        }

        [Fact]
        public void CompactingFreesThePagesOfDeletedRows()
        {
            using (DbJob j = new DbJob())
            {
                // A 100000-character value fills many pages, and deleting it puts them on the free
                // list.
                DbJob.Exec("INSERT INTO Table_RESULT_VECT (ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE) VALUES (1,10007,86,1,@p0)", new string('0', 100000));
                DbJob.Exec("DELETE FROM Table_RESULT_VECT");
                Assert.NotEqual(0L, DbJob.Rows("PRAGMA freelist_count")[0][0]);
                j.Menu("menuItem1");
                // After the compacting command, no free pages are left.
                Assert.Equal(0L, DbJob.Rows("PRAGMA freelist_count")[0][0]);
            }
        }

        [Fact]
        public void AStoredRunOpensWithItsValuesAndCharts()
        {
            using (DbJob j = new DbJob())
            {
                j.AddRun(1, "2012.07.10 12:00:00");
                // The template's chart layout shows the spectrum; opening again replaces the charts.
                j.AddConfig(1);
                // The result is opened twice, so the second opening has to replace the charts of
                // the first.
                for (int i = 0; i < 2; i++)
                {
                    // btn_Do in the results dialog opens the selected run.
                    Modal<DialogResultForm> open = new Modal<DialogResultForm>(d => FormDriver.Click(d, "btn_Do"));
                    j.TreeMenu(j.Main.treeListView1.Items[0], "menuOpenResult_Click");
                    open.Check();
                }
                TreeListViewItem results = MainWindow.Field<TreeListViewItem>(j.Main, "ResultItemEdit");
                TreeListViewItem level = results.Items[0].Items[0];
                // The caption and value are joined; the stored "-12.5" is shown with two decimals
                // as -12.50.
                Assert.Equal("Уровень,дБм=-12.50", level.Caption + level.Value);
                ChartForm chart = (ChartForm)Setting.ChartForms["0_203_7"];
                // The chart form found after the second opening is still live.
                Assert.False(chart.IsDisposed);
                MeasParam shown = (MeasParam)Setting.MeasParamValues[chart.d_Charting.id_Param];
                // The chart's parameter holds the four values of the run's spectrum, in stored
                // order.
                Assert.Equal(new float[] { -50, -60, -70, -80 }, (float[])shown.ResultValue.Res.Val);
            }
        }

        [Fact]
        public void AProtocolIsPickedForTheViewerThatThisHostLacks()
        {
            string folder = DbJob.Folder + "\\Protocol";
            // Recorded before the test, so the finally removes the folder only if this test
            // created it.
            bool had = Directory.Exists(folder);
            using (DbJob j = new DbJob())
            {
                try
                {
                    // A protocol as a run writes it.
                    Directory.CreateDirectory(folder);
                    // A protocol file is written to the folder, as a run would write it, before
                    // the picker opens.
                    Setting.StartPsp();
                    Setting.Prt_Name = folder + "\\tda9-dbjobs.prt";
                    Setting.SavePrtToFileFirst();
                    string picked = null;
                    Modal<DialogFileBrowser> pick = new Modal<DialogFileBrowser>(b =>
                    {
                        ListView lv = FormDriver.Find<ListView>(b, "lv");
                        foreach (ListViewItem lvi in lv.Items)
                            lvi.Selected = lvi.Text == "tda9-dbjobs.prt";
                        FormDriver.Click(b, "btn_OK");
                        picked = b.FileName;
                    });
                    // The toolbar's protocol button opens the browser that pick answers.
                    MainWindow.Press(j.Main, "Btn_Prt");
                    pick.Check();
                    // The viewer that it starts is not on this host: that error is swallowed.
                    Assert.True(File.Exists(picked));
                }
                finally
                {
                    // Restored even when an assertion fails. Directory.Delete without recursion
                    // throws if the folder still holds other files.
                    Setting.Prt_Name = null;
                    File.Delete(folder + "\\tda9-dbjobs.prt");
                    if (!had) Directory.Delete(folder);
                }
            }
        }
    }
}
