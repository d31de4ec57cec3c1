using System;
using System.IO;
using System.Windows.Forms;
using TreeListControl_PDA;
using Xunit;

namespace TDA9.Tests
{
    // DialogFileBrowser as the backup (save), the database panes (open .db) and the protocol
    // viewer (any file) use it: shown modally, driven by a "user" once it is on screen.
    public class FormsFileBrowserTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tda9-fb-" + Guid.NewGuid().ToString("N"));

        public FormsFileBrowserTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "Sub"));
            File.WriteAllText(Path.Combine(dir, "a.db"), "");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "");
            File.WriteAllText(Path.Combine(dir, "Sub", "c.prt"), "");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static string[] Listed(Form f)
        {
            ListView lv = FormDriver.Find<ListView>(f, "lv");
            string[] s = new string[lv.Items.Count];
            for (int i = 0; i < s.Length; i++) s[i] = lv.Items[i].Text;
            return s;
        }

        private static void Activate(Form f, string text)
        {
            ListView lv = FormDriver.Find<ListView>(f, "lv");
            foreach (ListViewItem lvi in lv.Items)
                if (lvi.Text == text) lvi.Selected = true;
            typeof(ListView).GetMethod("OnItemActivate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(lv, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void OpenListsMatchingFilesAndWalksFolders()
        {
            // ImpExpForm.open_dialog: only .db files; picking one gives an existing full path.
            DialogFileBrowser fb = new DialogFileBrowser(dir + "\\", "", ".db", true);
            string[] shown = null;
            Assert.Equal(DialogResult.OK, FormDriver.Drive(fb, f => { shown = Listed(f); Activate(f, "a.db"); }));
            Assert.Equal(new[] { "[..]", "[Sub]", "a.db" }, shown);
            Assert.True(File.Exists(fb.FileName));

            // Form1.ShowProtocol: any file, found in a subfolder; up and down again.
            fb = new DialogFileBrowser(dir + "\\", "", "", false);
            Assert.Equal(DialogResult.OK, FormDriver.Drive(fb, f =>
            {
                Activate(f, "[Sub]");
                Activate(f, "[..]");
                Assert.Equal(new[] { "[..]", "[Sub]", "a.db", "b.txt" }, Listed(f));
                Activate(f, "[Sub]");
                Activate(f, "c.prt");
            }));
            Assert.Equal(dir + "\\Sub\\c.prt", fb.FileName);
            Assert.True(File.Exists(fb.FileName));
        }
    }

    // Drives a modal form as its user would: the actions run once it is on screen.
    internal static class FormDriver
    {
        internal static DialogResult Drive(Form f, Action<Form> user)
        {
            // A failure inside the dialog closes it and is rethrown once ShowDialog returns.
            Exception failed = null;
            f.Shown += delegate
            {
                try { user(f); } catch (Exception ex) { failed = ex; }
                if (f.Visible) f.BeginInvoke((MethodInvoker)delegate { f.Close(); });
            };
            DialogResult res = f.ShowDialog();
            if (failed != null) throw failed;
            return res;
        }

        internal static T Find<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls.Find(name, true)[0];
        }

        // The program's number format, as Form1 builds it.
        internal static void ProgramCulture()
        {
            CommonData.Setting.cultureRus = new System.Globalization.CultureInfo("en-US", true);
            CommonData.Setting.cultureRus.NumberFormat.NumberDecimalSeparator = ".";
            CommonData.Setting.cultureRus.NumberFormat.NumberGroupSeparator = "";
        }

        internal static void Click(Form f, string button)
        {
            Find<Button>(f, button).PerformClick();
        }

        internal static void Type(Form f, string box, string text)
        {
            Find<TextBox>(f, box).Text = text;
        }

        // Answers the next message boxes in turn, as the user would press their buttons.
        internal static void Answer(params DialogResult[] res)
        {
            int n = 0;
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += delegate
            {
                foreach (Form o in Application.OpenForms)
                    if (o.GetType().Name == "MessageBoxForm")
                    {
                        if (++n == res.Length) t.Stop();
                        o.DialogResult = res[n - 1];
                        break;
                    }
            };
            t.Start();
        }
    }
}
