/*
 * Opens the program's main window in this process against a temporary copy of the shipped database
 * and drives it as a user would. Toolbar presses are raised through reflection, and message boxes
 * are answered by a timer that polls the open forms. MainWindow's helpers also serve the other
 * test classes. Tests that need a database copy it, open Form1, then close the form and delete the
 * copy in finally. The tests check the start tree, exit without a database, the About box and the
 * refusal of a second copy.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices.API;
using System.Windows.Forms;
using TreeListControl_PDA;
using Xunit;

namespace TDA9.Tests
{
    // The main window as Main starts it: Form1 is built (Setting.Init, analyzer.ini, power, file
    // mapping), then shown (Form1_Load: key checks, the profile from the database, generator,
    // meter). Only the database is a copy of the shipped one, so each test starts from it.
    internal static class MainWindow
    {
        internal static string ShippedDatabase
        {
            // The database sits beside Form1's assembly; only CopyOfDatabase reads it, so the
            // tests work on copies.
            get { return Path.Combine(Path.GetDirectoryName(typeof(Form1).Assembly.Location), "DataBase_TDA9.db"); }
        }

        internal static Form1 Open(string database)
        {
            // The program starts with no database open.
            SQLiteEngine.StatementParser.CloseDataBase();
            Form1 f = new Form1();
            // The path is set after Form1 is built but before Show, because Show raises
            // Form1_Load, which reads the profile from the database.
            CommonData.Setting.Analyzer_param.File_Database = database;
            f.Show();
            // DoEvents lets the load finish before the test inspects the tree or toolbar.
            Application.DoEvents();
            return f;
        }

        internal static string CopyOfDatabase()
        {
            // A GUID in the name keeps copies from different tests apart; each caller deletes its
            // copy.
            string copy = Path.Combine(Path.GetTempPath(), "tda9-main-" + Guid.NewGuid().ToString("N") + ".db");
            File.Copy(ShippedDatabase, copy);
            return copy;
        }

        internal static T Field<T>(Form f, string name)
        {
            // Public and private instance fields are both found by name; a wrong name makes
            // GetField return null and the call throw.
            return (T)f.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(f);
        }

        // A press of a toolbar button, as ToolBar raises it.
        internal static void Press(Form f, string button)
        {
            ToolBar bar = Field<ToolBar>(f, "toolBar1");
            // The protected OnButtonClick raises ButtonClick as a real click would, so Form1's
            // handler runs for the given button.
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(bar, new object[] { new ToolBarButtonClickEventArgs(Field<ToolBarButton>(f, button)) });
            Application.DoEvents();
        }

        // Closing first stops what runs (TimerStopMeasure), then the form closes itself.
        internal static void WaitClosed(Form f)
        {
            // Close can return before the form is disposed, so messages are pumped for up to 10 s.
            // It returns either way; callers check IsDisposed themselves.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!f.IsDisposed && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        internal static void Close(Form f)
        {
            f.Close();
            WaitClosed(f);
        }

        // The caption of the next message box, answered with OK (or the answer given).
        internal static string NextMessage(Action action, DialogResult answer = DialogResult.OK)
        {
            return Answer(action, answer, o => o.Text);
        }

        // The text of the next message box, answered with OK.
        internal static string NextMessageText(Action action)
        {
            return Answer(action, DialogResult.OK, o => (string)o.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o));
        }

        /// <summary>
        /// The polling timer runs on the UI thread, so it ticks only while action pumps messages,
        /// for instance inside the message box's modal loop. On finding the box by its type name,
        /// it reads the text and sets DialogResult, which closes the box and lets action return.
        /// </summary>
        private static string Answer(Action action, DialogResult answer, Func<Form, string> read)
        {
            string seen = null;
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += delegate
            {
                foreach (Form o in Application.OpenForms)
                    if (o.GetType().Name == "MessageBoxForm")
                    {
                        t.Stop();
                        seen = read(o);
                        o.DialogResult = answer;
                        break;
                    }
            };
            t.Start();
            // A message that never comes must not leave a message loop running.
            Timer deadline = new Timer();
            deadline.Interval = 10000;
            // ExitThread ends the thread's message loop, so a modal wait inside action returns and
            // seen stays null.
            deadline.Tick += delegate { deadline.Stop(); Application.ExitThread(); };
            deadline.Start();
            action();
            t.Stop();
            deadline.Stop();
            return seen;
        }
    }

    public class MainWindowTests
    {
        [Fact]
        public void StartShowsTheDefaultCycleOfTheShippedDatabase()
        {
            string db = MainWindow.CopyOfDatabase();
            Form1 f = MainWindow.Open(db);
            try
            {
                // The scenario is the first root item and the cycle its first child; GetItem then
                // walks rows by id, here row 3 and then row 17.
                TreeListViewItem scn = f.treeListView1.Items[0];
                TreeListViewItem cycle = scn.Items[0];
                Assert.StartsWith("Сцен.", scn.Text);
                Assert.Equal(1, CommonData.Setting.CountCycle);
                Assert.StartsWith("Цикл", cycle.Text);
                TreeListViewItem task = f.treeListView1.GetItem(f.treeListView1.GetItem(cycle, 3), 17);
                Assert.StartsWith("Задача=", task.Text);
                Assert.True(MainWindow.Field<ToolBarButton>(f, "Btn_Start").Enabled);
            }
            finally
            {
                MainWindow.Close(f);
                File.Delete(db);
            }
        }

        [Fact]
        public void ExitEndsTheProgramAlsoWithoutItsDatabase()
        {
            Form1 f = null;
            // The error box appears during Open and is answered with OK; f is assigned inside the
            // lambda, so the form stays usable afterwards.
            string caption = MainWindow.NextMessage(() => f = MainWindow.Open("/nonexistent/DataBase_TDA9.db"));
            Assert.Equal("Ошибка!", caption);
            Assert.False(MainWindow.Field<ToolBarButton>(f, "Btn_Add").Enabled);
            Assert.True(MainWindow.Field<ToolBarButton>(f, "Btn_Close").Enabled);
            MainWindow.Press(f, "Btn_Close");
            MainWindow.WaitClosed(f);
            Assert.True(f.IsDisposed);
        }

        [Fact]
        public void AboutShowsTheVersionBox()
        {
            string db = MainWindow.CopyOfDatabase();
            Form1 f = MainWindow.Open(db);
            try
            {
                MenuItem about = MainWindow.Field<MenuItem>(f, "menuItem3");
                Assert.Equal("О программе...", MainWindow.NextMessage(about.PerformClick));
            }
            finally
            {
                MainWindow.Close(f);
                File.Delete(db);
            }
        }

        [Fact]
        public void ASecondCopyIsRefusedWhileTheFirstRuns()
        {
            // The first copy holds the mapping that Main's check looks for.
            IntPtr first = APIsUser32.CreateFileMapping(new IntPtr(APIsConst.INVALID_HANDLE_VALUE), IntPtr.Zero, APIsConst.PAGE_READWRITE, 0, 128, "StartTDA9Map");
            try
            {
                // Main is non-public, so it is found by reflection and run on this thread; the
                // test expects its first message box to be captioned "Ошибка!".
                MethodInfo main = typeof(Form1).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                Assert.Equal("Ошибка!", MainWindow.NextMessage(() => main.Invoke(null, null)));
            }
            finally
            {
                APIsUser32.CloseHandle(first);
            }
        }
    }
}
