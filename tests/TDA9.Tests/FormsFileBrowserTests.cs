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

        private static string[] Listed(Form f)
        {
            ListView lv = Find<ListView>(f, "lv");
            string[] s = new string[lv.Items.Count];
            for (int i = 0; i < s.Length; i++) s[i] = lv.Items[i].Text;
            return s;
        }

        private static void Activate(Form f, string text)
        {
            ListView lv = Find<ListView>(f, "lv");
            foreach (ListViewItem lvi in lv.Items)
                if (lvi.Text == text) lvi.Selected = true;
            typeof(ListView).GetMethod("OnItemActivate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(lv, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void SaveNamesANewFileWithTheExtension()
        {
            // Form1.menuItem1_Click: the offered name, and a typed one, get ".db" once.
            DialogFileBrowser fb = new DialogFileBrowser(dir + "\\", "new_db", ".db", false);
            Assert.Equal(DialogResult.OK, Drive(fb, f => Find<Button>(f, "btn_OK").PerformClick()));
            Assert.Equal(dir + "\\new_db.db", fb.FileName);

            fb = new DialogFileBrowser(dir + "\\", "new_db", ".db", false);
            Assert.Equal(DialogResult.OK, Drive(fb, f => { Find<TextBox>(f, "txt_Name").Text = "copy.DB"; Find<Button>(f, "btn_OK").PerformClick(); }));
            Assert.Equal(dir + "\\copy.DB", fb.FileName);

            // Cancel leaves FileName empty.
            fb = new DialogFileBrowser(dir + "\\", "new_db", ".db", false);
            Assert.Equal(DialogResult.Cancel, Drive(fb, f => Find<Button>(f, "btn_Cancel").PerformClick()));
            Assert.Equal("", fb.FileName);
        }

        [Fact]
        public void OpenListsMatchingFilesAndWalksFolders()
        {
            // ImpExpForm.open_dialog: only .db files; picking one gives an existing full path.
            DialogFileBrowser fb = new DialogFileBrowser(dir + "\\", "", ".db", true);
            string[] shown = null;
            Assert.Equal(DialogResult.OK, Drive(fb, f => { shown = Listed(f); Activate(f, "a.db"); }));
            Assert.Equal(new[] { "[..]", "[Sub]", "a.db" }, shown);
            Assert.True(File.Exists(fb.FileName));

            // Form1.ShowProtocol: any file, found in a subfolder; up and down again.
            fb = new DialogFileBrowser(dir + "\\", "", "", false);
            Assert.Equal(DialogResult.OK, Drive(fb, f =>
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
}
