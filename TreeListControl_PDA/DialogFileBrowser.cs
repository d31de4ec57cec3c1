using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TreeListControl_PDA
{
	/// <summary>
	/// Screen for choosing a file under a folder: an existing one (open) or a new name (save).
	/// Subfolders are entered and left through the list. Only files with the given extension are
	/// listed; an empty extension lists every file. FileName holds the full path of the choice,
	/// with the extension added when the typed name lacks it.
	/// </summary>
	public class DialogFileBrowser : System.Windows.Forms.Form
	{
		private Panel panel1;
		private Label label_Folder;
		private ListView lv;
		private ColumnHeader columnHeader1;
		private Label label1;
		private TextBox txt_Name;
		private Panel panel2;
		private Button btn_OK;
		private Button btn_Cancel;

		public string FileName;
		private string folder;
		private string extension;
		private bool open;

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.label_Folder = new Label();
			this.lv = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.label1 = new Label();
			this.txt_Name = new TextBox();
			this.panel2 = new Panel();
			this.btn_OK = new Button();
			this.btn_Cancel = new Button();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lv);
			this.panel1.Controls.Add(this.label_Folder);
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(320, 196);
			// 
			// label_Folder
			// 
			this.label_Folder.Dock = DockStyle.Top;
			this.label_Folder.Location = new Point(0, 0);
			this.label_Folder.Name = "label_Folder";
			this.label_Folder.Size = new Size(320, 20);
			// 
			// lv
			// 
			this.lv.BackColor = Color.Silver;
			this.lv.Columns.Add(this.columnHeader1);
			this.lv.Dock = DockStyle.Fill;
			this.lv.FullRowSelect = true;
			this.lv.HeaderStyle = ColumnHeaderStyle.None;
			this.lv.Location = new Point(0, 20);
			this.lv.MultiSelect = false;
			this.lv.Name = "lv";
			this.lv.Size = new Size(320, 176);
			this.lv.TabIndex = 0;
			this.lv.View = View.Details;
			this.lv.SelectedIndexChanged += new System.EventHandler(this.lv_SelectedIndexChanged);
			this.lv.ItemActivate += new System.EventHandler(this.lv_ItemActivate);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "ColumnHeader";
			this.columnHeader1.Width = 300;
			// 
			// label1
			// 
			this.label1.Dock = DockStyle.Bottom;
			this.label1.Location = new Point(0, 196);
			this.label1.Name = "label1";
			this.label1.Size = new Size(320, 20);
			this.label1.Text = "Имя файла";
			// 
			// txt_Name
			// 
			this.txt_Name.Dock = DockStyle.Bottom;
			this.txt_Name.Location = new Point(0, 216);
			this.txt_Name.Name = "txt_Name";
			this.txt_Name.Size = new Size(320, 24);
			this.txt_Name.TabIndex = 1;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.btn_Cancel);
			this.panel2.Controls.Add(this.btn_OK);
			this.panel2.Dock = DockStyle.Bottom;
			this.panel2.Location = new Point(0, 240);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(320, 36);
			// 
			// btn_OK
			// 
			this.btn_OK.Location = new Point(40, 3);
			this.btn_OK.Name = "btn_OK";
			this.btn_OK.Size = new Size(100, 30);
			this.btn_OK.TabIndex = 2;
			this.btn_OK.Text = "OK";
			this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
			// 
			// btn_Cancel
			// 
			this.btn_Cancel.Location = new Point(180, 3);
			this.btn_Cancel.Name = "btn_Cancel";
			this.btn_Cancel.Size = new Size(100, 30);
			this.btn_Cancel.TabIndex = 3;
			this.btn_Cancel.Text = "Отмена";
			this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
			// 
			// DialogFileBrowser
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(320, 276);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txt_Name);
			this.Controls.Add(this.panel2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogFileBrowser";
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// folder ends with a separator, as the callers pass it; fileName is the name offered at
		/// first (without the extension); extension is like ".db" or empty for any file.
		/// </summary>
		public DialogFileBrowser(string folder, string fileName, string extension, bool open)
		{
			InitializeComponent();
			this.folder = folder;
			this.extension = extension;
			this.open = open;
			FileName = "";
			txt_Name.Text = fileName;
			// A file to open is only picked from the list.
			txt_Name.ReadOnly = open;
			this.Text = open ? "Открыть файл" : "Сохранить файл";
			FillList();
		}

		/// <summary>
		/// Lists the way up (when the folder has a parent), the subfolders and the matching files,
		/// each group sorted by name. The Tag tells them apart: null for up, true for a folder,
		/// false for a file.
		/// </summary>
		private void FillList()
		{
			lv.Items.Clear();
			label_Folder.Text = folder;
			if (ParentFolder() != null)
			{
				ListViewItem up = new ListViewItem("[..]");
				lv.Items.Add(up);
			}
			string[] dirs;
			string[] files;
			try
			{
				dirs = Directory.GetDirectories(folder);
				files = Directory.GetFiles(folder);
			}
			catch (Exception)
			{
				// An unreadable folder is shown empty, and the way up stays.
				dirs = new string[0];
				files = new string[0];
			}
			for (int i = 0; i < dirs.Length; i++) dirs[i] = Path.GetFileName(dirs[i]);
			for (int i = 0; i < files.Length; i++) files[i] = Path.GetFileName(files[i]);
			Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
			Array.Sort(files, StringComparer.OrdinalIgnoreCase);
			foreach (string d in dirs)
			{
				ListViewItem lvi = new ListViewItem("[" + d + "]");
				lvi.Tag = true;
				lv.Items.Add(lvi);
			}
			foreach (string f in files)
			{
				if (extension.Length > 0 && string.Compare(Path.GetExtension(f), extension, StringComparison.OrdinalIgnoreCase) != 0)
					continue;
				ListViewItem lvi = new ListViewItem(f);
				lvi.Tag = false;
				lv.Items.Add(lvi);
			}
			lv.Columns[0].Width = lv.ClientSize.Width;
		}

		/// <summary>
		/// The folder above the current one with its trailing separator, or null at the top.
		/// </summary>
		private string ParentFolder()
		{
			string s = folder.TrimEnd('\\', '/');
			int i = s.LastIndexOfAny(new char[] { '\\', '/' });
			return i < 0 ? null : s.Substring(0, i + 1);
		}

		private void lv_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lv.SelectedIndices.Count > 0 && Equals(lv.Items[lv.SelectedIndices[0]].Tag, false))
				txt_Name.Text = lv.Items[lv.SelectedIndices[0]].Text;
		}

		/// <summary>
		/// A folder is entered, the way up leaves the folder, and a file is chosen as with OK.
		/// </summary>
		private void lv_ItemActivate(object sender, EventArgs e)
		{
			if (lv.SelectedIndices.Count == 0)
				return;
			ListViewItem lvi = lv.Items[lv.SelectedIndices[0]];
			if (lvi.Tag == null)
				folder = ParentFolder();
			else if ((bool)lvi.Tag)
				folder = folder + lvi.Text.Substring(1, lvi.Text.Length - 2) + "\\";
			else
			{
				btn_OK_Click(sender, e);
				return;
			}
			FillList();
		}

		private void btn_OK_Click(object sender, EventArgs e)
		{
			string name = txt_Name.Text.Trim();
			// Without a name the dialog stays open.
			if (name.Length == 0)
				return;
			if (extension.Length > 0 && !name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
				name = name + extension;
			FileName = folder + name;
			this.DialogResult = DialogResult.OK;
		}

		private void btn_Cancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}
	}
}
