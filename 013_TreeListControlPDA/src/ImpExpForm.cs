/*
 * Shows two tree views, each loaded from a SQLite database file, that list either scenarios or
 * templates depending on the mode chosen at construction. The user can add and rename grouping
 * nodes, copy a node in one tree and paste it under a grouping node of either tree. Pasting
 * gathers every related row from the source file into a DataSet, then writes the rows into the
 * destination file inside one transaction. During that write, IDs are remapped and records already
 * present by GUID are reused. The selection handlers keep selNode and sel_tv current, copy sets
 * copyNode and dbSource, and paste consumes them. The copy helpers share LastIndex as a running ID
 * counter, and dlgRes becomes the dialog result when the form closes. Throughout, a node Tag of -1
 * marks a grouping node, and any other int Tag is the ID of a database record.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;

using System.Runtime.InteropServices;
using System.Runtime.InteropServices.API;

using SQLiteEngine;

using CommonData;

namespace TreeListControl_PDA
{
	/// <summary>
	/// Dialog form; toolbar buttons and tree events all act on the shared selection fields, so only
	/// one tree is active at a time.
	/// </summary>
	public class ImpExpForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		public const int cRead=1;
		public const int cSave=0;
		public const int cEdit=2;

		//типы импорта параметров 
		public const int cScnEdit = 0;
		/// <summary>
		/// Mode values stored in typeObjEdit; most branches test only for cScnEdit, so any other
		/// value follows the template path.
		/// </summary>
		public const int cTemplEdit = 1;

		/// <summary>
		/// Win32 tree-view message that fills a RECT with an item's bounds; Edited_Click passes
		/// wParam 1 to get the rectangle of the label text only.
		/// </summary>
		private const int TVM_GETITEMRECT = 0x1104;

		#region System Generated Data
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.TreeView tv1;
		internal System.Windows.Forms.ImageList	plusMinusImageList_16x16;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TreeView tv2;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton btnAdd;
		private System.Windows.Forms.ToolBarButton btnEdit;
		private System.Windows.Forms.ToolBarButton btnDel;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton btnCopy;
		private System.Windows.Forms.ToolBarButton btnCut;
		private System.Windows.Forms.ToolBarButton btnPaste;
		private System.Windows.Forms.Button btn1;
		private System.Windows.Forms.TextBox tBox1;
		private System.Windows.Forms.Button btn2;
		private System.Windows.Forms.TextBox tBox2;
		private System.Windows.Forms.Splitter splitter1;
		internal System.Windows.Forms.ImageList	plusMinusImageList_24x24;
		private System.Windows.Forms.ImageList imageList1_16x16;
		private System.Windows.Forms.ImageList imageList1_24x24;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton btnClose;
		#endregion

		#region Data
		
		/// <summary>
		/// Full path of the file shown in tv1; open_dialog rewrites it through its ref parameter
		/// when a new file is picked.
		/// </summary>
		String DatabaseName1;
		/// <summary>
		/// Full path of the file shown in tv2, handled the same way as DatabaseName1.
		/// </summary>
		String DatabaseName2;
		/// <summary>
		/// Node the toolbar actions work on, kept up to date by the AfterSelect and GotFocus
		/// handlers of both trees.
		/// </summary>
		public TreeNode selNode=null;
		/// <summary>
		/// Deep clone of the node taken by copy or cut, including its children; paste inserts
		/// further clones of it, so it can be pasted more than once.
		/// </summary>
		public TreeNode copyNode=null;
		/// <summary>
		/// FullPath of the copied node at copy time; paste strips its last segment to find the
		/// prefix that is replaced in the copied names.
		/// </summary>
		public string copyNodeFullPath=null;
		/// <summary>
		/// Node marked by cut; a name clash on paste clears it and disables Paste.
		/// </summary>
		public TreeNode cutNode=null;
		/// <summary>
		/// Tree that owns selNode; trees are told apart by Tag, which is 0 for tv1 and 1 for tv2.
		/// </summary>
		public TreeView sel_tv=null;
		/// <summary>
		/// File the copied node came from, chosen at copy time from the active tree.
		/// </summary>
		public string dbSource=null;
		/// <summary>
		/// File receiving the paste, chosen from the tree that is active at paste time.
		/// </summary>
		public string dbDest=null;
		public string NameObj=null;
		public int ID=0;
		/// <summary>
		/// Becomes Yes after any successful database write; the Closing handler hands it back as
		/// the form's DialogResult.
		/// </summary>
		private DialogResult dlgRes;
		
		/// <summary>
		/// cScnEdit or cTemplEdit; decides which tables are read, copied and deleted.
		/// </summary>
		private int typeObjEdit;  

		#endregion

		#region Init

		/// <summary>
		/// Sets up sizes, images and default paths, but it neither clears the designer sample nodes
		/// nor loads a database, and it leaves dlgRes unset.
		/// </summary>
		public ImpExpForm()
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
			ControlBox = true;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			WindowState = FormWindowState.Normal;
			StartPosition = FormStartPosition.CenterParent;
			// Picks the 24-pixel image lists when the platform's small icon is 24 pixels wide, and
			// the 16-pixel lists otherwise.
			if (Resolution.SmallIconSize.Width == 24)
			{
				toolBar1.ImageList = imageList1_24x24;
				tv1.ImageList = plusMinusImageList_24x24;
				tv2.ImageList = plusMinusImageList_24x24;
			}
			else
			{
				toolBar1.ImageList = imageList1_16x16;
				tv1.ImageList = plusMinusImageList_16x16;
				tv2.ImageList = plusMinusImageList_16x16;
			}
			// The path box stretches up to the browse button, with a 2-pixel gap.
			tBox1.Width = btn1.Left - 2;
			tBox1.Font = Resolution.Font;

			tBox2.Width = btn2.Left - 2;
			tBox2.Font = Resolution.Font;

			tv1.Font = Resolution.Font;
			tv2.Font = Resolution.Font;
			
			selNode = null;
			copyNode = null;
			cutNode = null;

			// The database defaults to a file beside the executing assembly; CodeBase may give a
			// path beginning with file:\, and those 6 characters are removed to leave a plain file
			// path.
			DatabaseName1 = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase)+ "\\DataBase_TDA9.db";
			if (DatabaseName1.IndexOf("file:\\")==0)
				DatabaseName1=DatabaseName1.Remove(0,6);

			DatabaseName2 = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase)+ "\\DataBase_TDA9.db";
			if (DatabaseName2.IndexOf("file:\\")==0)
				DatabaseName2=DatabaseName2.Remove(0,6);

			tBox1.Text = DatabaseName1;
			tBox2.Text = DatabaseName2;

			// The browse buttons match the text box height, and each panel is 2 pixels taller so
			// its row fits.
			btn1.Height = tBox1.Height;
			btn1.Top = 0;
			panel1.Height = tBox1.Height + 2;

			btn2.Height = tBox2.Height;
			btn2.Top = 0;
			panel2.Height = tBox2.Height + 2;
			typeObjEdit = cScnEdit;

		}

		//конструктор родителя
		public ImpExpForm(int typeObj)
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
			ControlBox = true;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			WindowState = FormWindowState.Normal;
			StartPosition = FormStartPosition.CenterParent;
			if (Resolution.SmallIconSize.Width == 24)
			{
				toolBar1.ImageList = imageList1_24x24;
				tv1.ImageList = plusMinusImageList_24x24;
				tv2.ImageList = plusMinusImageList_24x24;
			}
			else
			{
				toolBar1.ImageList = imageList1_16x16;
				tv1.ImageList = plusMinusImageList_16x16;
				tv2.ImageList = plusMinusImageList_16x16;
			}
			tBox1.Width = btn1.Left - 2;
			tBox1.Font = Resolution.Font;

			tBox2.Width = btn2.Left - 2;
			tBox2.Font = Resolution.Font;

			tv1.Font = Resolution.Font;
			tv2.Font = Resolution.Font;
			
			selNode = null;
			copyNode = null;
			cutNode = null;

			DatabaseName1 = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase)+ "\\DataBase_TDA9.db";
			DatabaseName2 = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase)+ "\\DataBase_TDA9.db";
			
			if (DatabaseName1.IndexOf("file:\\")==0)
				DatabaseName1=DatabaseName1.Remove(0,6);
			if (DatabaseName2.IndexOf("file:\\")==0)
				DatabaseName2=DatabaseName2.Remove(0,6);

			tBox1.Text = DatabaseName1;
			tBox2.Text = DatabaseName2;


			// The mode is kept before any database is read, because ChangeDataBase below uses it
			// to pick scenario or template loading; the title reflects the mode.
			typeObjEdit = typeObj;
			if (typeObj==cScnEdit)
				this.Text="Экспорт сценариев";
			else
				this.Text="Экспорт шаблонов";

			btn1.Height = tBox1.Height;
			btn1.Top = 0;
			panel1.Height = tBox1.Height + 2;

			btn2.Height = tBox2.Height;
			btn2.Top = 0;
			panel2.Height = tBox2.Height + 2;
			// Starts at No, so closing without any committed change reports No.
			dlgRes = DialogResult.No;
			
			
			// These Tag values let code compare sel_tv.Tag against tv1.Tag to know which tree and
			// file are active; Paste stays off until something is copied.
			tv1.Tag = 0;
			tv2.Tag = 1;
			sel_tv = tv1;

			btnPaste.Enabled = false;

			// The designer sample nodes are replaced by one root per tree, built by
			// ChangeDataBase; both trees start on the same default file.
			tv1.Nodes.Clear();
			tv2.Nodes.Clear();

			TreeNode node1 = new TreeNode();
			ChangeDataBase(node1,DatabaseName1);

			TreeNode node2 = new TreeNode();
			ChangeDataBase(node2,DatabaseName2);

			tv1.Nodes.Add(node1);
			tv2.Nodes.Add(node2);

			node1.Expand();
			node2.Expand();
		}
		
		/// <summary>
		/// Lets the user choose the upper tree's file, then focuses that tree so its GotFocus
		/// handler makes it the active one.
		/// </summary>
		private void btn1_Click(object sender, EventArgs e)
		{
			open_dialog(tv1,tBox1,ref DatabaseName1);
			tv1.Focus();
		}

		/// <summary>
		/// Browses from the folder of the current path for .db files. Only when the user confirms
		/// and the file exists are the text box, the path field (through ref) and the tree
		/// replaced; cancelling leaves all three as they were.
		/// </summary>
		private void open_dialog(TreeView tv, TextBox tbx, ref string db_name)
		{
			string path = Path.GetDirectoryName(db_name);
			if (path.IndexOf("file:\\")==0)
				path=path.Remove(0,6);

			DialogFileBrowser dlg = new DialogFileBrowser(path + "\\","",".db", true);
			DialogResult res = dlg.ShowDialog();
			if (res == DialogResult.OK)
			{
				if (File.Exists(dlg.FileName))
				{
					tbx.Text = dlg.FileName;
					db_name = dlg.FileName;

					tv.Nodes.Clear();

					TreeNode node = new TreeNode();
					ChangeDataBase(node, db_name);

					tv.Nodes.Add(node);

					node.Expand();
				}
			}
		}

		/// <summary>
		/// Same as btn1_Click for the lower tree and its path.
		/// </summary>
		private void btn2_Click(object sender, EventArgs e)
		{
			open_dialog(tv2,tBox2,ref DatabaseName2);
			tv2.Focus();
		}

		/// <summary>
		/// Closes whatever StatementParser has open and opens name, so the Setting call fills node
		/// from this file; it then closes again so no file stays open between actions.
		/// </summary>
		private void ChangeDataBase(TreeNode node, string name)
		{
			StatementParser.CloseDataBase();
			StatementParser.OpenDataBase(name);
			if (typeObjEdit==cScnEdit)
				Setting.GetNodeScn(node);
			else
				Setting.GetNodeTemplate(node);

			StatementParser.CloseDataBase();
		}

		#endregion

		/// <summary>
		/// Releases designer components before the base form is disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node0");
			System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Node3");
			System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Node4");
			System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Node1");
			System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Node5");
			System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Node6");
			System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Node2");
			System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("..");
			System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Node1");
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImpExpForm));
			System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("Node0");
			System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("Node3");
			System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("Node4");
			System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("Node1");
			System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("Node5");
			System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("Node6");
			System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("Node2");
			System.Windows.Forms.TreeNode treeNode17 = new System.Windows.Forms.TreeNode("..");
			System.Windows.Forms.TreeNode treeNode18 = new System.Windows.Forms.TreeNode("Node1");
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.tv1 = new System.Windows.Forms.TreeView();
			this.plusMinusImageList_16x16 = new System.Windows.Forms.ImageList();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btn1 = new System.Windows.Forms.Button();
			this.tBox1 = new System.Windows.Forms.TextBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.btn2 = new System.Windows.Forms.Button();
			this.tBox2 = new System.Windows.Forms.TextBox();
			this.tv2 = new System.Windows.Forms.TreeView();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnAdd = new System.Windows.Forms.ToolBarButton();
			this.btnDel = new System.Windows.Forms.ToolBarButton();
			this.btnEdit = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.btnCopy = new System.Windows.Forms.ToolBarButton();
			this.btnCut = new System.Windows.Forms.ToolBarButton();
			this.btnPaste = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.btnClose = new System.Windows.Forms.ToolBarButton();
			this.imageList1_16x16 = new System.Windows.Forms.ImageList();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.plusMinusImageList_24x24 = new System.Windows.Forms.ImageList();
			this.imageList1_24x24 = new System.Windows.Forms.ImageList();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tv1
			// 
			this.tv1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tv1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.tv1.ImageIndex = 1;
			this.tv1.ImageList = this.plusMinusImageList_16x16;
			this.tv1.Location = new System.Drawing.Point(0, 44);
			this.tv1.Name = "tv1";
			treeNode1.ImageIndex = 1;
			treeNode2.ImageIndex = 1;
			treeNode2.SelectedImageIndex = 1;
			treeNode2.Tag = "1";
			treeNode2.Text = "Node3";
			treeNode3.ImageIndex = 0;
			treeNode3.SelectedImageIndex = 0;
			treeNode3.Tag = "0";
			treeNode3.Text = "Node4";
			treeNode1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																			 treeNode2,
																			 treeNode3});
			treeNode1.SelectedImageIndex = 1;
			treeNode1.Tag = "1";
			treeNode1.Text = "Node0";
			treeNode4.ImageIndex = 1;
			treeNode5.ImageIndex = 0;
			treeNode5.SelectedImageIndex = 0;
			treeNode5.Tag = "0";
			treeNode5.Text = "Node5";
			treeNode6.ImageIndex = 0;
			treeNode6.SelectedImageIndex = 0;
			treeNode6.Tag = "0";
			treeNode6.Text = "Node6";
			treeNode4.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																			 treeNode5,
																			 treeNode6});
			treeNode4.SelectedImageIndex = 1;
			treeNode4.Tag = "1";
			treeNode4.Text = "Node1";
			treeNode7.ImageIndex = 0;
			treeNode7.SelectedImageIndex = 0;
			treeNode7.Tag = "0";
			treeNode7.Text = "Node2";
			treeNode8.ImageIndex = 1;
			treeNode8.SelectedImageIndex = 1;
			treeNode8.Tag = "1";
			treeNode8.Text = "..";
			treeNode9.ImageIndex = 1;
			treeNode9.SelectedImageIndex = 1;
			treeNode9.Tag = "1";
			treeNode9.Text = "Node1";
			this.tv1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																			treeNode1,
																			treeNode4,
																			treeNode7,
																			treeNode8,
																			treeNode9});
			this.tv1.SelectedImageIndex = 0;
			this.tv1.ShowPlusMinus = false;
			this.tv1.ShowRootLines = false;
			this.tv1.Size = new System.Drawing.Size(640, 119);
			this.tv1.TabIndex = 23;
			this.tv1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tv1_AfterSelect);
			this.tv1.GotFocus += new System.EventHandler(this.tv1_GotFocus);
			// 
			// plusMinusImageList_16x16
			// 
			this.plusMinusImageList_16x16.Images.Clear();
			this.plusMinusImageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.plusMinusImageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Silver;
			this.panel1.Controls.Add(this.btn1);
			this.panel1.Controls.Add(this.tBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 24);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(640, 20);
			// 
			// btn1
			// 
			this.btn1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btn1.Location = new System.Drawing.Point(608, 0);
			this.btn1.Name = "btn1";
			this.btn1.Size = new System.Drawing.Size(25, 19);
			this.btn1.TabIndex = 2;
			this.btn1.Text = "...";
			this.btn1.Click += new System.EventHandler(this.btn1_Click);
			// 
			// tBox1
			// 
			this.tBox1.BackColor = System.Drawing.Color.Silver;
			this.tBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tBox1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.tBox1.HideSelection = false;
			this.tBox1.Location = new System.Drawing.Point(0, 0);
			this.tBox1.Name = "tBox1";
			this.tBox1.ReadOnly = true;
			this.tBox1.Size = new System.Drawing.Size(207, 23);
			this.tBox1.TabIndex = 3;
			this.tBox1.TabStop = false;
			this.tBox1.Text = "textBox1";
			this.tBox1.WordWrap = false;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Silver;
			this.panel2.Controls.Add(this.btn2);
			this.panel2.Controls.Add(this.tBox2);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 168);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(640, 20);
			// 
			// btn2
			// 
			this.btn2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btn2.Location = new System.Drawing.Point(607, 0);
			this.btn2.Name = "btn2";
			this.btn2.Size = new System.Drawing.Size(25, 19);
			this.btn2.TabIndex = 3;
			this.btn2.Text = "...";
			this.btn2.Click += new System.EventHandler(this.btn2_Click);
			// 
			// tBox2
			// 
			this.tBox2.BackColor = System.Drawing.Color.Silver;
			this.tBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tBox2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.tBox2.HideSelection = false;
			this.tBox2.Location = new System.Drawing.Point(0, 0);
			this.tBox2.Name = "tBox2";
			this.tBox2.ReadOnly = true;
			this.tBox2.Size = new System.Drawing.Size(207, 23);
			this.tBox2.TabIndex = 4;
			this.tBox2.TabStop = false;
			this.tBox2.Text = "textBox1";
			this.tBox2.WordWrap = false;
			// 
			// tv2
			// 
			this.tv2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tv2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.tv2.ImageIndex = 1;
			this.tv2.ImageList = this.plusMinusImageList_16x16;
			this.tv2.Location = new System.Drawing.Point(0, 188);
			this.tv2.Name = "tv2";
			treeNode10.ImageIndex = 1;
			treeNode11.ImageIndex = 1;
			treeNode11.SelectedImageIndex = 1;
			treeNode11.Tag = "1";
			treeNode11.Text = "Node3";
			treeNode12.ImageIndex = 0;
			treeNode12.SelectedImageIndex = 0;
			treeNode12.Tag = "0";
			treeNode12.Text = "Node4";
			treeNode10.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																			  treeNode11,
																			  treeNode12});
			treeNode10.SelectedImageIndex = 1;
			treeNode10.Tag = "1";
			treeNode10.Text = "Node0";
			treeNode13.ImageIndex = 1;
			treeNode14.ImageIndex = 0;
			treeNode14.SelectedImageIndex = 0;
			treeNode14.Tag = "0";
			treeNode14.Text = "Node5";
			treeNode15.ImageIndex = 0;
			treeNode15.SelectedImageIndex = 0;
			treeNode15.Tag = "0";
			treeNode15.Text = "Node6";
			treeNode13.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																			  treeNode14,
																			  treeNode15});
			treeNode13.SelectedImageIndex = 1;
			treeNode13.Tag = "1";
			treeNode13.Text = "Node1";
			treeNode16.ImageIndex = 0;
			treeNode16.SelectedImageIndex = 0;
			treeNode16.Tag = "0";
			treeNode16.Text = "Node2";
			treeNode17.ImageIndex = 1;
			treeNode17.SelectedImageIndex = 1;
			treeNode17.Tag = "1";
			treeNode17.Text = "..";
			treeNode18.ImageIndex = 1;
			treeNode18.SelectedImageIndex = 1;
			treeNode18.Tag = "1";
			treeNode18.Text = "Node1";
			this.tv2.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																			treeNode10,
																			treeNode13,
																			treeNode16,
																			treeNode17,
																			treeNode18});
			this.tv2.SelectedImageIndex = 0;
			this.tv2.ShowPlusMinus = false;
			this.tv2.ShowRootLines = false;
			this.tv2.Size = new System.Drawing.Size(640, 292);
			this.tv2.TabIndex = 27;
			this.tv2.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tv2_AfterSelect);
			this.tv2.GotFocus += new System.EventHandler(this.tv2_GotFocus);
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.btnAdd,
																						this.btnDel,
																						this.btnEdit,
																						this.toolBarButton4,
																						this.btnCopy,
																						this.btnCut,
																						this.btnPaste,
																						this.toolBarButton1,
																						this.btnClose});
			this.toolBar1.ImageList = this.imageList1_16x16;
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// btnAdd
			// 
			this.btnAdd.ImageIndex = 3;
			// 
			// btnDel
			// 
			this.btnDel.ImageIndex = 0;
			// 
			// btnEdit
			// 
			this.btnEdit.ImageIndex = 7;
			this.btnEdit.Visible = false;
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.ImageIndex = 3;
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btnCopy
			// 
			this.btnCopy.ImageIndex = 1;
			// 
			// btnCut
			// 
			this.btnCut.ImageIndex = 2;
			this.btnCut.Visible = false;
			// 
			// btnPaste
			// 
			this.btnPaste.ImageIndex = 4;
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// btnClose
			// 
			this.btnClose.ImageIndex = 8;
			// 
			// imageList1_16x16
			// 
			this.imageList1_16x16.Images.Clear();
			this.imageList1_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
			this.imageList1_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
			this.imageList1_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
			this.imageList1_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
			this.imageList1_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
			this.imageList1_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
			this.imageList1_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
			this.imageList1_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
			this.imageList1_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 163);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(640, 5);
			// 
			// plusMinusImageList_24x24
			// 
			this.plusMinusImageList_24x24.ImageSize = new System.Drawing.Size(24, 24);
			this.plusMinusImageList_24x24.Images.Clear();
			this.plusMinusImageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
			this.plusMinusImageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
			// 
			// imageList1_24x24
			// 
			this.imageList1_24x24.ImageSize = new System.Drawing.Size(24, 24);
			this.imageList1_24x24.Images.Clear();
			this.imageList1_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
			this.imageList1_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource14"))));
			this.imageList1_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource15"))));
			this.imageList1_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource16"))));
			this.imageList1_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource17"))));
			this.imageList1_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource18"))));
			this.imageList1_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource19"))));
			this.imageList1_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource20"))));
			this.imageList1_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource21"))));
			// 
			// ImpExpForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.ControlBox = false;
			this.Controls.Add(this.tv2);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.tv1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.toolBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "ImpExpForm";
			this.Text = "Импорт/Экспорт";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ImpExpForm_Closing);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Copies dlgRes into DialogResult, so the caller sees Yes whenever a paste or other write
		/// succeeded while the form was open.
		/// </summary>
		private void ImpExpForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DialogResult = dlgRes;
		}

		/// <summary>
		/// Doubles single quotes so text can sit inside a SQL '...' literal, for example it's
		/// becomes it''s; null passes through unchanged.
		/// </summary>
		private static string SqlStr(string text)
		{
			if (text == null)
				return text;
			return text.Replace("'", "''");
		}

		private void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
		{
			bool enable=false;
			if (enable)
			{
				if (sel_tv.Tag == tv1.Tag)
				{
					tv2.Visible = false;
					panel2.Visible = false;
				}
				else
				{
					tv1.Visible = false;
					panel1.Visible = false;
				}
			}
			else
			{
				// Shows both trees and path panels again, then returns focus to the active tree if
				// there is one.
				tv1.Visible = true;
				panel1.Visible = true;
				tv2.Visible = true;
				panel2.Visible = true;
				if (sel_tv != null)
					sel_tv.Focus();
			}
		}
		#region Обработчики событий
		/// <summary>
		/// New nodes always go under a grouping node: when a record is selected its parent is used
		/// instead. The new node starts with empty text and Tag -1, and it is then opened for
		/// renaming.
		/// </summary>
		private void btn_AddNode_Click(object sender, System.EventArgs e)
		{
			if (selNode != null)
			{
				if ((int)selNode.Tag != -1)
					selNode = selNode.Parent;

				TreeNode newNode = selNode.Nodes.Add("");
				newNode.Tag = -1;
				newNode.ImageIndex = 1;
				newNode.SelectedImageIndex = 1;

				selNode.Expand();
				sel_tv.SelectedNode = newNode;
				newNode.EnsureVisible();
				// Pending messages are handled first, so the expand and selection are applied
				// before Edited_Click measures the new node's rectangle.
				Application.DoEvents();
				Edited_Click(sender,e);
				
			}
		}
		
		/// <summary>
		/// Removes only an empty grouping node that is not the ".." entry, and only from the tree
		/// view, since no database call is made; the parent then becomes the selection and the
		/// Delete button state is recomputed by the rule the selection handlers use.
		/// </summary>
		private void btnDelNode_Click(object sender, System.EventArgs e)
		{
			if (( selNode != null)&&(selNode.Text != "..")&&((int)selNode.Tag == -1)&&(selNode.Nodes.Count==0))
			{
				TreeNode tmp = selNode.Parent;
				selNode.Remove();
				if (tmp != null)
				{
					sel_tv.SelectedNode = tmp;
					selNode = tmp;
					btnDel.Enabled = ( (int)selNode.Tag == -1) && (selNode.Text != "..")&&(selNode.Nodes.Count==0);
				}
			}
			
		}

		/// <summary>
		/// In-place rename: a TextBox is laid over the node's label, and the tree is disabled so
		/// the selection cannot move while editing. Enter commits through txtBox_KeyPress, and
		/// losing focus closes the box through EditLostFocus.
		/// </summary>
		private void Edited_Click(object sender, System.EventArgs e)
		{
			if ( (selNode!=null)&&(selNode.Text != ".."))
			{
				APIsStructs.RECT r = new APIsStructs.RECT();

				r.top = 0;
				// TVM_GETITEMRECT reads the item handle from the start of the RECT it receives,
				// and the left field sits there; the call then overwrites the struct with the text
				// bounds in tree client coordinates.
				r.left = (int)selNode.Handle; //получили hndItem, в r.left
				//получаем размеры текста (без картинки)
				APIsUser32.SendMessage(sel_tv.Handle,TVM_GETITEMRECT,1,ref r);
				
				TextBox txtBox=new TextBox();
				txtBox.Parent=this;
				// The label rectangle is shifted by the tree's position on the form. The width
				// runs to the tree's right client edge less 5. Example: Left 0, Top 44, label left
				// 30, client right 640 gives the box x 30, y 44 + label top, width 605.
				txtBox.Bounds=new System.Drawing.Rectangle(r.left + sel_tv.Left,
					r.top + sel_tv.Top,
					//ширина клиентской области дерева
					//минус отступ до начала дерева
					//минус левый отступ до картинки
					//минус правый столбец
					(sel_tv.ClientRectangle.Right - r.left - sel_tv.Left) - 5,
					r.bottom -r.top);
				txtBox.Text = selNode.Text;
				txtBox.SelectAll();
				txtBox.BringToFront();
				txtBox.LostFocus+=new System.EventHandler(this.EditLostFocus);
				txtBox.KeyPress+=new System.Windows.Forms.KeyPressEventHandler(this.txtBox_KeyPress);
				txtBox.Font = Resolution.Font;

				txtBox.Show();
				txtBox.Focus();
				sel_tv.Enabled = false;
				}
		}

		/// <summary>
		/// On Enter, the new text is checked against sibling grouping nodes and sibling records,
		/// excluding the node itself. A unique name is applied to the tree node only, with no
		/// database write, and the editor closes. A clash shows a warning and keeps the editor
		/// open.
		/// </summary>
		private void txtBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{

			if(e.KeyChar=='\r')
			{
				String strNewLabel=((TextBox)sender).Text;
				if (selNode != null)
				{
					int iDir = CheckNodes(selNode.Parent,strNewLabel,true,selNode);
					int iFile = CheckNodes(selNode.Parent,strNewLabel,false,selNode);
					if ((iDir == -1)&&(iFile == -1))
					{
						if (selNode != null)
							selNode.Text = ((TextBox)sender).Text;

						sel_tv.Enabled = true;
						((TextBox)sender).Visible=false;

						Edited_Lost = true;
					}
					else
					{
						TreeNode tmp = selNode;
						// Cleared before the message box takes focus, so EditLostFocus leaves the
						// editor in place and the user can retype; it stays cleared until a later
						// Enter with a unique name.
						Edited_Lost = false;
						MessageBox.Show("Объект " + strNewLabel +" уже существует.","Ошибка",MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
						((TextBox)sender).Focus();
						sel_tv.SelectedNode = tmp;
						selNode = tmp;
					}
				}
			}
		}
		/// <summary>
		/// When false, losing focus does not close the rename box; only a successful Enter sets it
		/// back to true.
		/// </summary>
		private bool Edited_Lost = true;

		/// <summary>
		/// Closes the rename box and re-enables and refocuses the tree, unless a name clash is
		/// being reported.
		/// </summary>
		private void EditLostFocus(object sender, EventArgs e)
		{
			if (Edited_Lost)
			{
				sel_tv.Enabled = true;
				((TextBox)sender).Visible=false;
				sel_tv.Focus();
			}
		}

		/// <summary>
		/// Scans only the direct children of Node_parent, skipping Excl, for an exact,
		/// case-sensitive text match. With dir true, a matching grouping node returns 1. With dir
		/// false, a matching record returns its Tag, which is its ID. Otherwise the result is -1.
		/// Example: children A(-1) and B(17), searching for B gives 17 with dir false and -1 with
		/// dir true.
		/// </summary>
		private int CheckNodes(TreeNode Node_parent, string Name, bool dir, TreeNode Excl)
		{
			for (int i =0; i <Node_parent.Nodes.Count;i++)
			{
				TreeNode Node = Node_parent.Nodes[i];
				if ((Node != Excl)&&(Node.Text == Name))
				{
					if (dir)
					{
						if ((int) Node.Tag == -1)
							return 1;
					}
					else
					{
						if ((int) Node.Tag != -1)
							return (int)Node.Tag;
					}
				}
			}

			return -1;
		}


		#endregion
		/// <summary>
		/// Dispatches by the button's position in toolBar1.Buttons, in the order set by
		/// InitializeComponent; positions 3 and 7 are separators and do nothing, so reordering the
		/// buttons changes which action runs.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			switch (toolBar1.Buttons.IndexOf(e.Button))
			{
				case 0:
					this.btn_AddNode_Click(sender,new System.EventArgs());
					break;
				case 1:
					this.btnDelNode_Click(sender,new System.EventArgs());
					break;
				case 2:
					this.Edited_Click(sender,new System.EventArgs());
					break;
				case 4:
					this.btnCopy_Click();
					break;
				case 5:
					this.btnCut_Click();
					break;
				case 6:
					this.btnPaste_Click();
					break;
				case 8:
					this.Close();
					break;
			}
		}
		/// <summary>
		/// Captures a clone of the selected node with its subtree, its path and the file of the
		/// active tree; the ".." entry cannot be copied.
		/// </summary>
		private void btnCopy_Click()
		{
			if ((selNode!=null)&&(selNode.Text != ".."))
			{
				copyNode=(TreeNode) selNode.Clone();
				copyNodeFullPath=selNode.FullPath;
				btnPaste.Enabled = true;
				if (sel_tv.Tag==tv1.Tag)
					dbSource = DatabaseName1;
				else
					dbSource = DatabaseName2;
			}
		}

		/// <summary>
		/// Like copy, and also remembers the node in cutNode; dbSource is not touched here.
		/// </summary>
		private void btnCut_Click()
		{
			if ((selNode!=null)&&(selNode.Text != ".."))
			{
				copyNode=(TreeNode)selNode.Clone();
				copyNodeFullPath=selNode.FullPath;
				cutNode=selNode;
				btnPaste.Enabled = true;
			}
		}

		/// <summary>
		/// Pastes copyNode under the selected grouping node, or under the parent of a selected
		/// record. It refuses on a sibling name clash. An empty grouping node is only added to the
		/// tree. Anything else has its records read from dbSource, written to dbDest in one
		/// transaction, and the trees reloaded.
		/// </summary>
		private void btnPaste_Click()
		{

			if ((copyNode!=null)&&(selNode!=null))
			{


				if ((int)selNode.Tag != -1)
					selNode = selNode.Parent;
				if (sel_tv.Tag==tv1.Tag)
					dbDest=DatabaseName1;
				else
					dbDest=DatabaseName2;

				// Both checks run against the target's children; nothing is excluded because the
				// copy is not there yet.
				int intDir = CheckNodes(selNode,copyNode.Text,true,null);
				int intFile = CheckNodes(selNode,copyNode.Text,false,null);

				if ((intDir != -1)||(intFile != -1))
				{
					MessageBox.Show("Объект " + copyNode.Text +" уже существует.","Ошибка",MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
					if (cutNode != null)
					{
						cutNode = null;
						btnPaste.Enabled = false;
					}
					return;
				}

				// An empty grouping node holds no records, so only the tree changes and no
				// database is opened.
				if (((int)copyNode.Tag == -1)&&(copyNode.Nodes.Count==0))
				{
					selNode.Nodes.Add((TreeNode)copyNode.Clone());
					selNode.Expand();
				}
				else
				{
					selNode.Nodes.Add((TreeNode)copyNode.Clone());
					selNode.Expand();

					DataSet ds = new DataSet();

					// Returns when the copied subtree holds no records, for example a group with
					// only empty subgroups; the clone added to the tree just above stays in place.
					if (!GetAllObjFromDB(ref ds, copyNode))
						return;

					SQLiteEngine.StatementParser.OpenDataBase(dbDest);
					// Every insert of the paste runs in this named transaction; any exception
					// rolls all of them back and leaves dlgRes unchanged.
					SQLiteEngine.StatementParser.BeginTransaction("Update_Table");
					try
					{
						string DestPath = selNode.FullPath;
						string ExcludePath = copyNodeFullPath;

						// ExcludePath becomes the copied node's parent path. Example:
						// Lab\Group\Scn1 gives Lab\Group, so names under it are re-rooted at
						// DestPath.
						int index = ExcludePath.LastIndexOf("\\");
						ExcludePath = ExcludePath.Remove(index, ExcludePath.Length - index);

						if (typeObjEdit==cScnEdit)
						{
							// Order matters: templates and addresses are written first, so that
							// their new IDs are already patched into the link rows of ds before
							// CopyScnToDB inserts those links. Templates keep their names here
							// because empty paths skip renaming.
							CopyTemplateToDB(ref ds, "","");
							CopyAddressToDB(ref ds);
							CopyScnToDB(ref ds, DestPath, ExcludePath);
						}
						else
							CopyTemplateToDB(ref ds, DestPath, ExcludePath);

						SQLiteEngine.StatementParser.CommitTransaction("Update_Table");
						dlgRes = DialogResult.Yes;

					}
					catch
					{
						SQLiteEngine.StatementParser.RollBackTransaction("Update_Table");
						SQLiteEngine.StatementParser.CloseDataBase();
					}
					SQLiteEngine.StatementParser.CloseDataBase();

					// Captured before Clear, because selNode belongs to the nodes about to be
					// discarded; it is used to re-expand the rebuilt tree to the paste target.
					string _FullPath=selNode.FullPath;
					TreeView tv_Exp=null;
					if (dbDest==dbSource)
					{
						if (sel_tv.Tag==tv1.Tag)
							tv_Exp=tv2;
						else
							tv_Exp=tv1;
					}

					sel_tv.Nodes.Clear();
					TreeNode node1 = new TreeNode();
					ChangeDataBase(node1,dbDest);
					sel_tv.Nodes.Add(node1);
					node1.Expand();

					bool exit=false;
					GetNodeExpand(node1,_FullPath,ref exit);

					// When dbDest equals dbSource, the tree other than sel_tv is also replaced by
					// a clone of the rebuilt root and expanded to the same path.
					if (tv_Exp!=null)
					{
						tv_Exp.Nodes.Clear();
						TreeNode node = (TreeNode)node1.Clone();
						tv_Exp.Nodes.Add(node);
						node.Expand();

						bool _exit=false;
						GetNodeExpand(node,_FullPath,ref _exit);
					}

				}
			}
		}

		/// <summary>
		/// Copies one record by the mode's method and passes on its success flag.
		/// </summary>
		private bool CopyRec(TreeNode node)
		{
			bool Pr=false;
			if (typeObjEdit == cScnEdit)
				Pr=CopyScn(node);
			else
				Pr=CopyTemplate(node);
			return Pr;

		}
		
		/// <summary>
		/// Sets LastIndex to the highest ID in the mode's main table, using the file
		/// StatementParser has open.
		/// </summary>
		private void GetLastIndex()
		{
			string nameTable;
			string nameCol;
			if (typeObjEdit==cScnEdit)
			{
				nameTable = "Table_SCN";
				nameCol = "ID_SCN";
			}
			else
			{
				nameTable = "Table_TEMPLATE";
				nameCol = "ID_TEMPLATE";
			}

			LastIndex = Setting.GetMaxIdx(nameTable,nameCol);
		
		}
		
		/// <summary>
		/// Running ID counter for the copy helpers: each helper reloads it from its table's current
		/// maximum, then pre-increments it for each new row, so a maximum of 20 yields 21, 22 and
		/// so on.
		/// </summary>
		private int LastIndex;
		
		/// <summary>
		/// Reads one scenario by the ID in node.Tag from dbSource, then inserts it under the next
		/// LastIndex with a fresh GUID and copies its link rows. Any failure or missing link rows
		/// undo the LastIndex step so the ID is reused.
		/// </summary>
		private bool CopyScn(TreeNode node)
		{
			int ID = (int)node.Tag;
			SQLiteEngine.StatementParser.OpenDataBase(dbSource);

			string str = " SELECT * FROM Table_SCN WHERE ID_SCN="+ID.ToString();
			DataSet ds = new DataSet();
			SQLiteEngine.StatementParser.ReturnResults(str, ref ds, "Table_SCN");

			SQLiteEngine.StatementParser.CloseDataBase();
			SQLiteEngine.StatementParser.OpenDataBase(dbSource);

			if (ds.Tables["Table_SCN"].Rows.Count==0)
				return false;
			try
			{
				LastIndex++;
				// Only the lowest bit of PROTECT is carried over; for example 3 becomes 1 and 2
				// becomes 0.
				int Protect = Convert.ToInt32(ds.Tables["Table_SCN"].Rows[0]["PROTECT"])&0x00000001;
				Guid S_GUID = Guid.NewGuid();
				string Comment = ds.Tables["Table_SCN"].Rows[0]["COMMENT"].ToString();

				string _Name;
				// The stored name is the node's full path up to its first '/', or the whole path
				// when there is none.
				_Name = node.FullPath;
				int _index=node.FullPath.IndexOf('/');
				if (_index>-1)
					_Name = node.FullPath.Substring(0,_index);

				string nameTable = "Table_SCN";
				string nameCol = "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES";
				// Built as a SQL value list; the GUID is written as 32 upper-case hex digits
				// without dashes, and text fields pass through SqlStr.
				string value = LastIndex.ToString() +",'"+
					S_GUID.ToString("N").ToUpper()+"','"+
					SqlStr(_Name) + "','" + 
					SqlStr(Comment) + "'," +
					Protect.ToString()+","+
					Setting.GetUpdatesString();
				
				Setting.InsertRow(nameTable, nameCol, value);


				str = " SELECT * FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN="+ID.ToString();
				if (!CopyTemplateParam(ref ds, str, "Table_SCN_TEMPLATE_ADDRESS"))
				{
					LastIndex--;
					return false;
				}
				

				dlgRes = DialogResult.Yes;

				return true;
			}
			catch
			{
				LastIndex--;
				return false;
			}
	}

		/// <summary>
		/// Walks a subtree depth-first, recursing into grouping nodes and copying each record;
		/// per-record results are not collected, so it returns true.
		/// </summary>
		private bool CopyPack(TreeNode node)
		{
			foreach (TreeNode node_item in node.Nodes)
				if ((int)node_item.Tag == -1)
					CopyPack(node_item);
				else
					CopyRec(node_item);
			return true;
		}

		/// <summary>
		/// Template counterpart of CopyScn, reading and writing on whatever file is open. It also
		/// carries ID_CONFIG and copies both parameter tables; an empty parameter table makes it
		/// return false after the template row was inserted.
		/// </summary>
		private bool CopyTemplate(TreeNode node)
		{

			int ID = (int)node.Tag;
			DataSet ds = new DataSet();
			string str = " SELECT * FROM Table_TEMPLATE WHERE ID_TEMPLATE="+ID.ToString();
			SQLiteEngine.StatementParser.ReturnResults(str, ref ds, "Table_TEMPLATE");

			if (ds.Tables["Table_TEMPLATE"].Rows.Count==0)
				return false;

					LastIndex++;
					int Protect = Convert.ToInt32(ds.Tables["Table_TEMPLATE"].Rows[0]["PROTECT"])&0x00000001;
					int ID_CONFIG = Convert.ToInt32(ds.Tables["Table_TEMPLATE"].Rows[0]["ID_CONFIG"]);
					string Comment = ds.Tables["Table_TEMPLATE"].Rows[0]["COMMENT"].ToString();

					Guid S_GUID = Guid.NewGuid();

					
					
					string _Name;
					_Name = node.FullPath;

					int _index=node.FullPath.IndexOf('/');
					if (_index>-1)
						_Name = node.FullPath.Substring(0,_index);

					string nameTable = "Table_TEMPLATE";
					string nameCol = "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG";
					string value = LastIndex.ToString() +",'"+
						S_GUID.ToString("N").ToUpper() +"','"+ 
						SqlStr(_Name) +"','"+ 
						SqlStr(Comment) +"',"+ 
						Protect.ToString() + ","+ 
						Setting.GetUpdatesString() + "," +
						ID_CONFIG.ToString();
					Setting.InsertRow(nameTable, nameCol, value);

					
					str = " SELECT * FROM Table_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE="+ID.ToString();
					if (!CopyTemplateParam(ref ds,str,"Table_TEMPLATE_CYCLE_PARAM"))
						return false;
					str = " SELECT * FROM Table_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE="+ID.ToString();
					if (!CopyTemplateParam(ref ds,str,"Table_TEMPLATE_MEAS_PARAM"))
						return false;
					dlgRes = DialogResult.Yes;

					return true;
		}

		/// <summary>
		/// Copies every row of the query's result into Table_Name under the current LastIndex. The
		/// column list comes from the result's captions, and the first column's value is replaced
		/// by LastIndex while the rest are quoted as text. Example: a row (5, 2, x) with LastIndex
		/// 12 gives 12,'2','x'. No rows means false.
		/// </summary>
		private bool CopyTemplateParam(ref DataSet ds, string str_Query, string Table_Name)
		{
			SQLiteEngine.StatementParser.ReturnResults(str_Query, ref ds, Table_Name);
			int count_rows = ds.Tables[Table_Name].Rows.Count;
			if (count_rows==0)
				return false;

			string col_name="";

			for (int i=0;i<ds.Tables[Table_Name].Columns.Count;i++)
			{
				if (col_name!="")
					col_name+=",";
				col_name +=ds.Tables[Table_Name].Columns[i].Caption;
			}

			for (int j=0;j<count_rows;j++)
			{
				string value=LastIndex.ToString(Setting.cultureRus);
				for (int i=1;i<ds.Tables[Table_Name].Columns.Count;i++)
				{
					if (value!="")
						value+=",";
					value+=("'"+SqlStr(ds.Tables[Table_Name].Rows[j][i].ToString())+"'");
				}
				Setting.InsertRow(Table_Name, col_name, value);
			}

			return true;
		}

		/// <summary>
		/// Renames the stored record to the node's path up to its first '/', matching by the ID in
		/// node.Tag in the mode's table.
		/// </summary>
		private bool CutRec(TreeNode node)
		{
			string SampleName;
			SampleName = node.FullPath;

			int _index=node.FullPath.IndexOf('/');
			if (_index>-1)
				SampleName = node.FullPath.Substring(0,_index);

			if (typeObjEdit==cScnEdit)
				Setting.UpdateFields("Table_SCN", "Name='"+SqlStr(SampleName)+"'","ID_SCN="+node.Tag.ToString());

			else
				Setting.UpdateFields("Table_TEMPLATE", "Name='"+SqlStr(SampleName)+"'","ID_TEMPLATE="+node.Tag.ToString());

			dlgRes = DialogResult.Yes;

			return true;
		}


		/// <summary>
		/// Depth-first walk applying CutRec to every record in the subtree.
		/// </summary>
		private bool CutPack(TreeNode node)
		{
			foreach (TreeNode node_item in node.Nodes)
				if ((int)node_item.Tag == -1)
					CutPack(node_item);
				else
					CutRec(node_item);

			return true;
		}
		/// <summary>
		/// Deletes one record by the mode's method; Pr carries the outcome back to DelPack.
		/// </summary>
		private bool DelRec(TreeNode node, ref bool Pr)
		{

			if (typeObjEdit == cScnEdit)
				Pr=DelScn(node);
			else
				Pr=DelTemplate(node);

			return Pr;

		}

		/// <summary>
		/// Deletes every record in a subtree depth-first and stops at the first refusal. Pr is
		/// shared by reference, so a failure deep in the tree also stops every outer loop; false on
		/// entry does nothing.
		/// </summary>
		private bool DelPack(TreeNode node, ref bool Pr)
		{
			if (!Pr) 
				return false;

			foreach (TreeNode node_item in node.Nodes)
			{
				if ((int)node_item.Tag == -1)
					DelPack(node_item, ref Pr);
				else
					DelRec(node_item, ref Pr);
				
				if (!Pr) 
					return false;
			}

			return true;
		}

		/// <summary>
		/// A scenario with measurement results is kept, and the first result's start time is shown.
		/// Otherwise its link rows are deleted before the scenario row itself.
		/// </summary>
		private bool DelScn(TreeNode node)
		{
			int ID = (int)node.Tag;
			
			DataSet ds_results = new DataSet();
			string str = " SELECT * FROM Table_RES_SCN WHERE ID_SCN="+ID.ToString();
			SQLiteEngine.StatementParser.ReturnResults(str, ref ds_results, "Table_RES_SCN");
			if (ds_results.Tables["Table_RES_SCN"].Rows.Count>0)
			{
				MessageBox.Show("Сценарий "+ node.Text + " связан с результатами измерений от " 
					+ ds_results.Tables["Table_RES_SCN"].Rows[0]["DATETIME_START"].ToString()
					+ ". Удаление не разрешено. Необходимо удалить результаты измерений","Ошибка",
					MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
				return false;
			}

			str = " DELETE FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN="+ID.ToString();
			SQLiteEngine.StatementParser.UpdateSQLite(str);

			str = " DELETE FROM Table_SCN WHERE ID_SCN="+ID.ToString();
			SQLiteEngine.StatementParser.UpdateSQLite(str);

			dlgRes = DialogResult.Yes;

			return true;
		}

		/// <summary>
		/// A template is kept when PROTECT is 1 and Setting.TechCode is off, or when any scenario
		/// links to it (the first such scenario's name is shown). Otherwise both parameter tables
		/// are cleared before the template row is deleted.
		/// </summary>
		private bool DelTemplate(TreeNode node)
		{
			int ID = (int)node.Tag;
			DataSet ds = new DataSet();
			string str = "Select TABLE_TEMPLATE.ID_TEMPLATE,TABLE_TEMPLATE.PROTECT "
				+" FROM TABLE_TEMPLATE "
				+" WHERE TABLE_TEMPLATE.ID_TEMPLATE="+ID.ToString();
			SQLiteEngine.StatementParser.ReturnResults(str, ref ds, "TABLE_TEMPLATE");
			int Protect = int.Parse(ds.Tables["TABLE_TEMPLATE"].Rows[0]["PROTECT"].ToString());
			if ((Protect==1)&&(!Setting.TechCode))
			{
				MessageBox.Show("Шаблон "+ node.Text + " защищен от удаления из БД. Удаление не возможно.","Ошибка",
					MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
				return false;
			}

			str = "Select TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE,TABLE_SCN.NAME "
				+" FROM TABLE_SCN_TEMPLATE_ADDRESS, TABLE_SCN "
				+" WHERE TABLE_SCN_TEMPLATE_ADDRESS.ID_SCN=TABLE_SCN.ID_SCN AND TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE="+ID.ToString();
			SQLiteEngine.StatementParser.ReturnResults(str, ref ds, "TABLE_SCN_TEMPLATE_ADDRESS");
			if (ds.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows.Count>0)
			{
				MessageBox.Show("Шаблон "+ node.Text + " связан со сценарием " 
					+ ds.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows[0]["NAME"].ToString()
					+ ". Удаление не разрешено. Необходимо удалить сценарий","Ошибка",
					MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
				return false;
			}
			
			
			str = " DELETE FROM Table_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE="+ID.ToString();
			SQLiteEngine.StatementParser.UpdateSQLite(str);

			str = " DELETE FROM Table_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE="+ID.ToString();
			SQLiteEngine.StatementParser.UpdateSQLite(str);

			str = " DELETE FROM Table_TEMPLATE WHERE ID_TEMPLATE="+ID.ToString();
			SQLiteEngine.StatementParser.UpdateSQLite(str);

			dlgRes = DialogResult.Yes;

			return true;
		}
		
		/// <summary>
		/// Writes the node's text into the VALUE of the cycle parameter row with ID_PARENT 2 and
		/// ID_CYCLE_PARAM 3 for the template with the node's ID.
		/// </summary>
		private void UpdateNameInCycleParam(TreeNode node)
		{
			int ID = (int)node.Tag;
			string Name = node.Text;
			Setting.UpdateFields("TABLE_TEMPLATE_CYCLE_PARAM","VALUE='"+SqlStr(Name) +"'",
				"ID_TEMPLATE=" + ID.ToString() + " AND (ID_PARENT=2) AND (ID_CYCLE_PARAM=3)");
		}
		#region Обработчики событий TreeView 1

		/// <summary>
		/// Entering tv1 makes it the active tree. Delete is enabled only for an empty grouping node
		/// that is not "..", and it is left unchanged when nothing is selected.
		/// </summary>
		private void tv1_GotFocus(object sender, EventArgs e)
		{
			sel_tv = tv1;
			selNode = (TreeNode)sel_tv.SelectedNode;
			if (selNode != null)
				btnDel.Enabled = ( (int)selNode.Tag == -1) && (selNode.Text != "..")&&(selNode.Nodes.Count==0);
		}

		#endregion

		#region Обработчики событий TreeView 2

		/// <summary>
		/// Same as tv1_GotFocus for the lower tree.
		/// </summary>
		private void tv2_GotFocus(object sender, EventArgs e)
		{
			sel_tv = tv2;
			selNode = (TreeNode)sel_tv.SelectedNode;
			if (selNode != null)
				btnDel.Enabled = ( (int)selNode.Tag == -1) && (selNode.Text != "..")&&(selNode.Nodes.Count==0);
		}
		#endregion

		/// <summary>
		/// A click in tv1 makes it active and its node the target of the toolbar, with the same
		/// Delete rule.
		/// </summary>
		private void tv1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			selNode = e.Node;
			sel_tv = tv1;
			if (selNode != null)
				btnDel.Enabled = ( (int)selNode.Tag == -1) && (selNode.Text != "..")&&(selNode.Nodes.Count==0);		
		}

		/// <summary>
		/// Same as tv1_AfterSelect for the lower tree.
		/// </summary>
		private void tv2_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			selNode = e.Node;
			sel_tv = tv2;
			if (selNode != null)
				btnDel.Enabled = ( (int)selNode.Tag == -1) && (selNode.Text != "..")&&(selNode.Nodes.Count==0);		
		}

		/// <summary>
		/// Loads into ds every source row the paste needs, reading from dbSource. Scenario mode
		/// loads scenarios, their link rows and the addresses those links use. Both modes load
		/// templates with their parameters, plus the configs those templates reference. Returns
		/// false only when the subtree holds no record IDs.
		/// </summary>
		private bool GetAllObjFromDB(ref DataSet ds, TreeNode Node)
		{

			int i;
			string str_idx="";
			string str_idx_config="";
			int tmp;

			// Collects the record IDs of the copied subtree as a comma-separated list for the IN
			// clauses.
			GetAllIdxPack(Node,ref str_idx);

			if (str_idx.Length==0)
				return false;

			StatementParser.OpenDataBase(dbSource);
			string str;

			if (typeObjEdit==cScnEdit)
			{
				str = "Select * FROM TABLE_SCN WHERE ID_SCN IN (" + str_idx + ")";
				// Tables are stored under upper-case names while later code reads names like
				// Table_SCN; DataSet lookup falls back to a case-insensitive match, so both refer
				// to the same table.
				StatementParser.ReturnResults(str, ref ds, "TABLE_SCN");

				str = "Select * FROM TABLE_SCN_TEMPLATE_ADDRESS WHERE ID_SCN IN (" + str_idx + ")";
				StatementParser.ReturnResults(str, ref ds, "TABLE_SCN_TEMPLATE_ADDRESS");

				string str_idx_addr_all ="";

				// Each link row adds its template ID and both its address IDs. Duplicates are
				// harmless in IN. Example: links (4, out 10, in 11) and (4, out 12, in 11) give
				// 4,4 and 10,11,12,11.
				foreach (System.Data.DataRow row in ds.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows)
				{
					if (str_idx_config.Length>0)
						str_idx_config+=",";
					str_idx_config += row["ID_TEMPLATE"];

					if (str_idx_addr_all.Length>0)
						str_idx_addr_all+=",";
					str_idx_addr_all += row["ID_ADDRESS_OUT"]+",";
					str_idx_addr_all += row["ID_ADDRESS_IN"];

				}
				
				str = "Select * FROM TABLE_ADDRESS WHERE ID_ADDRESS IN (" + str_idx_addr_all + ")";
				StatementParser.ReturnResults(str, ref ds, "TABLE_ADDRESS");

				str = "Select * FROM TABLE_ADDRESS_ELEM WHERE ID_ADDRESS IN (" + str_idx_addr_all + ")";
				StatementParser.ReturnResults(str, ref ds, "TABLE_ADDRESS_ELEM");
			}
			else
				if (typeObjEdit==cTemplEdit)
			{
				// In template mode the copied records are themselves the templates.
				str_idx_config = str_idx;
			}

			str = "Select * FROM TABLE_TEMPLATE WHERE ID_TEMPLATE IN (" + str_idx_config + ")";
			StatementParser.ReturnResults(str, ref ds, "TABLE_TEMPLATE");

			str = "Select * FROM TABLE_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE IN (" + str_idx_config + ")";
			StatementParser.ReturnResults(str, ref ds, "TABLE_TEMPLATE_CYCLE_PARAM");
			str = "Select * FROM TABLE_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE IN (" + str_idx_config + ")";
			StatementParser.ReturnResults(str, ref ds, "TABLE_TEMPLATE_MEAS_PARAM");


			str_idx="";
			ArrayList arr_idx_cfg = new ArrayList();
			// Config IDs are de-duplicated, and those of 0 or less are left out, matching
			// CopyCfgToDB, which does nothing for 0.
			foreach (System.Data.DataRow row in ds.Tables["TABLE_TEMPLATE"].Rows)
			{
				tmp=int.Parse(row["ID_CONFIG"].ToString());
				if ((!arr_idx_cfg.Contains(tmp))&&(tmp>0))
					arr_idx_cfg.Add(tmp);
			}

			for (i=0; i<arr_idx_cfg.Count;i++)
			{
				if (str_idx!="")
					str_idx+=",";

				str_idx+=arr_idx_cfg[i].ToString();
			}
			str = "Select * FROM TABLE_CONFIG WHERE ID_CONFIG IN (" + str_idx + ")";
			StatementParser.ReturnResults(str, ref ds, "TABLE_CONFIG");

			str = "Select * FROM TABLE_CONFIG_PARAM WHERE ID_CONFIG IN (" + str_idx + ")";
			StatementParser.ReturnResults(str, ref ds, "TABLE_CONFIG_PARAM");

			StatementParser.CloseDataBase();

			return true;
		}

		/// <summary>
		/// Appends the IDs of all records under a grouping node, recursively, or the node's own ID
		/// when it is a record. Example: a group holding 3, a subgroup with 7, and 9 gives 3,7,9.
		/// </summary>
		private void GetAllIdxPack(TreeNode node, ref string str_idx)
		{
			if ((int)node.Tag == -1)
				foreach (TreeNode node_item in node.Nodes)
					if ((int)node_item.Tag == -1)
						GetAllIdxPack(node_item,ref str_idx);
					else
					{
						if (str_idx.Length>0)
							str_idx+=",";
						str_idx+=node_item.Tag.ToString();
					}
				else
				{
					if (str_idx.Length>0)
						str_idx+=",";
					str_idx+=node.Tag.ToString();
				}
		}



		/// <summary>
		/// In scenario mode, queries the open file for templates that share a name with a loaded
		/// template but differ in LASTUPDATES, storing them as TABLE_TEMPLATE_EXISTS; it returns
		/// true in every case.
		/// </summary>
		private bool CheckAllObj(ref DataSet ds)
		{
			if (typeObjEdit == cScnEdit)
			{
				string str_check="";
				foreach (System.Data.DataRow row in ds.Tables["TABLE_TEMPLATE"].Rows)
				{
					if (str_check.Length>0)
						str_check+=" OR ";
					str_check+="(NAME='"+SqlStr(row["NAME"].ToString())+"' AND LASTUPDATES!='"+SqlStr(row["LASTUPDATES"].ToString())+"')"; 
				}
				string str = "Select * FROM TABLE_TEMPLATE WHERE " + str_check;
				StatementParser.ReturnResults(str, ref ds, "TABLE_TEMPLATE_EXISTS");
				if (ds.Tables["TABLE_TEMPLATE_EXISTS"].Rows.Count > 0)
				{
					
				}
			}
			return true;
		}
		
		/// <summary>
		/// Inserts each gathered template into the open destination file. A template whose GUID
		/// already exists there is not inserted; its link rows are pointed at the existing ID and a
		/// warning is shown. A new one gets the next ID, its config is copied or matched, and its
		/// cycle and measurement parameters are inserted under that ID.
		/// </summary>
		private void CopyTemplateToDB(ref DataSet ds, string DestPath, string ExcludePath)
		{
			LastIndex=Setting.GetMaxIdx("Table_TEMPLATE","ID_TEMPLATE");

			foreach (System.Data.DataRow row in ds.Tables["Table_TEMPLATE"].Rows)
			{
				int id_s = int.Parse(row["ID_TEMPLATE"].ToString());
				string s_guid = row["S_GUID"].ToString();
				
				string sampleName = row["NAME"].ToString();
			if (DestPath.Length>0)
			{
				// The first occurrence of ExcludePath is cut out and DestPath is prefixed.
				// Example: Lab\Group\Scn1 with ExcludePath Lab\Group and DestPath Root\New gives
				// Root\New\Scn1.
				int startIndex = sampleName.IndexOf(ExcludePath);
				sampleName = DestPath + sampleName.Remove(startIndex,ExcludePath.Length);
			}

				DataSet tmp_ds = new DataSet();
				string str = "Select * FROM TABLE_TEMPLATE WHERE S_GUID='"+SqlStr(s_guid) + "'";
				StatementParser.ReturnResults(str, ref tmp_ds, "TABLE_TEMPLATE_COPY");

				int id=-1;

				if (tmp_ds.Tables["TABLE_TEMPLATE_COPY"].Rows.Count>0)
				{
					id=int.Parse(tmp_ds.Tables["TABLE_TEMPLATE_COPY"].Rows[0]["ID_TEMPLATE"].ToString());
					if (id!=id_s)
						UpdateID_Template(id,id_s,ref ds);
					MessageBox.Show("Шаблон " + copyNode.Text +" уже существует. Копирование пропущено!","Внимение!",MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
				}
				else
				{
					// The link rows in ds are remapped before CopyScnToDB reads them. Example:
					// source template 4 with a destination maximum of 20 becomes 21 in every link
					// row.
					id = ++LastIndex;
					
					UpdateID_Template(id,id_s,ref ds);

					// CopyCfgToDB may replace this value with the destination's config ID, and
					// that value is what the template row stores.
					int ID_CFG=int.Parse(row["ID_CONFIG"].ToString());
					CopyCfgToDB(ref ds, ref ID_CFG);

					string nameTable, nameCol, value;
					nameTable = "Table_TEMPLATE";
					nameCol = "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG";
					// Unlike CopyTemplate, the source GUID and LASTUPDATES are kept, so pasting
					// the same template again is recognised by its GUID.
					value =id.ToString()
						+",'"+ SqlStr(s_guid) 
						+"','"+ SqlStr(sampleName)
						+"','"+SqlStr(row["COMMENT"].ToString()) 
						+"',"+row["PROTECT"].ToString() 
						+",'"+SqlStr(row["LASTUPDATES"].ToString())
						+"'," +ID_CFG.ToString();
					Setting.InsertRow(nameTable, nameCol, value);
					
					
					foreach (System.Data.DataRow row_param in ds.Tables["TABLE_TEMPLATE_CYCLE_PARAM"].Rows)
						if (int.Parse(row_param["ID_TEMPLATE"].ToString())==id_s)
					{
						nameTable = "TABLE_TEMPLATE_CYCLE_PARAM";
						nameCol = "ID_TEMPLATE,ID_PARENT,ID_CYCLE_PARAM,VALUE";
						value =id.ToString()
							+","+row_param["ID_PARENT"].ToString()
							+","+row_param["ID_CYCLE_PARAM"].ToString()
							+",'"+SqlStr(row_param["VALUE"].ToString())
							+"'";
						Setting.InsertRow(nameTable, nameCol, value);
					}


					foreach (System.Data.DataRow row_param in ds.Tables["TABLE_TEMPLATE_MEAS_PARAM"].Rows)
						if (int.Parse(row_param["ID_TEMPLATE"].ToString())==id_s)
					{
						nameTable = "TABLE_TEMPLATE_MEAS_PARAM";
						nameCol = "ID_TEMPLATE,ID_PARAM,FLAGS,NORM_H,NORM_L";
						value =id.ToString()
							+","+row_param["ID_PARAM"].ToString()
							+","+row_param["FLAGS"].ToString()
							+",'"+SqlStr(row_param["NORM_H"].ToString())
							+"','"+SqlStr(row_param["NORM_L"].ToString())
							+"'";
						Setting.InsertRow(nameTable, nameCol, value);
					}
				}
			}
		}

		/// <summary>
		/// Maps a source config ID to a destination one through idx_cfg; 0 means none and is left
		/// alone. A config with the same GUID already in the destination is reused. Otherwise every
		/// TABLE_CONFIG and TABLE_CONFIG_PARAM row of that config is copied under a new ID.
		/// </summary>
		private void CopyCfgToDB(ref DataSet ds, ref int idx_cfg)
		{
			if (idx_cfg==0)
				return;
			
			string name_idx_cfg;
			string lastupdates_cfg;
			string s_guid;

			GetCfgName(ds,idx_cfg,out name_idx_cfg,out lastupdates_cfg, out s_guid);
			int _idx_cfg=0;
			string str;

			string nameTable = "TABLE_CONFIG_COPY";
			str = "Select * FROM TABLE_CONFIG WHERE S_GUID='"+SqlStr(s_guid)+"'";
			// Lookup results go into extra tables of the shared ds; the copy loop below matches
			// table names exactly, so these helper tables are never copied.
			StatementParser.ReturnResults(str, ref ds, nameTable);
			if (ds.Tables[nameTable].Rows.Count>0)
			{
				_idx_cfg = int.Parse(ds.Tables[nameTable].Rows[0]["ID_CONFIG"].ToString());
				idx_cfg=_idx_cfg;
				return;
			}
			else
			{
				nameTable = "TABLE_CONFIG_MAX_ID";
				str = "Select ID_CONFIG FROM TABLE_CONFIG";
				StatementParser.ReturnResults(str, ref ds, nameTable);

				int tmp =1;
				int row_a;

				// The new ID is one more than the largest existing one, or 1 for an empty table.
				// Example: IDs 1, 2 and 5 give 6.
				foreach (System.Data.DataRow row in ds.Tables[nameTable].Rows)
				{
					row_a = int.Parse(row["ID_CONFIG"].ToString());
					if (tmp <= row_a)
						tmp = row_a+1;
				}

				_idx_cfg = tmp;

				foreach (System.Data.DataTable table in ds.Tables)
				{
					nameTable = table.TableName;
					if ((nameTable == "TABLE_CONFIG")||(nameTable == "TABLE_CONFIG_PARAM"))
					{
						foreach (System.Data.DataRow row_param in table.Rows)
							if (idx_cfg==int.Parse(row_param["ID_CONFIG"].ToString()))
						{
							string str_col="";
							int i=0;
							// Every column is written in table order as a quoted value, with
							// ID_CONFIG swapped for the new ID; no column list is passed to
							// InsertRow.
							foreach (System.Data.DataColumn column in table.Columns)
							{
								if (i>0)
									str_col+=",";
								i++;
								if (column.ColumnName == "ID_CONFIG")
									str_col+="'"+_idx_cfg.ToString()+"'";
								else
									str_col+="'"+SqlStr(row_param[column].ToString())+"'";
							}
							Setting.InsertRow(nameTable, "", str_col);
						}
					}
				}
				idx_cfg=_idx_cfg;
			}
		}

		/// <summary>
		/// Returns the name, LASTUPDATES and GUID of the first loaded config row with the given ID;
		/// all three stay empty when none matches.
		/// </summary>
		private void GetCfgName(System.Data.DataSet ds, int idx_cfg, out string CfgName, out string LastUpdates, out string s_guid)
		{
			CfgName="";
			LastUpdates="";
			s_guid="";
			foreach (System.Data.DataRow row in ds.Tables["TABLE_CONFIG"].Rows)
			{
				if (int.Parse(row["ID_CONFIG"].ToString())==idx_cfg)
				{
					CfgName = row["NAME"].ToString();
					LastUpdates = row["LASTUPDATES"].ToString();
					s_guid = row["S_GUID"].ToString();
					break;
                }
			}
		}

		/// <summary>
		/// Edits only the rows held in ds; the later inserts read the current values, so remapped
		/// IDs reach the destination file.
		/// </summary>
		private void UpdateID(int newID, int prevID, string tblName, string fieldName, ref DataSet ds)
		{
			foreach (System.Data.DataRow row in ds.Tables[tblName].Rows)
			{
				// Matched by the ID read from the source, so a row already given a new ID that
				// equals a later source ID is not rewritten again.
				if (int.Parse(row[fieldName, System.Data.DataRowVersion.Original].ToString())==prevID)
					row[fieldName] = newID;
			}
		}


		/// <summary>
		/// Only scenario mode loads link rows, so template mode has nothing to remap.
		/// </summary>
		private void UpdateID_Template(int newID, int prevID, ref DataSet ds)
		{
			if (typeObjEdit == cScnEdit)
			{
				UpdateID(newID,prevID,"Table_SCN_TEMPLATE_ADDRESS","ID_TEMPLATE",ref ds);
			}

		}

		/// <summary>
		/// Reuses a destination address with the same LIST_ELEM and VALUE but a different ID, or
		/// inserts the address and its elements under a new ID. Either way, the link rows in ds are
		/// pointed at the destination ID.
		/// </summary>
		private void CopyAddressToDB(ref DataSet ds)
		{
			LastIndex=Setting.GetMaxIdx("Table_ADDRESS","ID_ADDRESS");

			foreach (System.Data.DataRow row in ds.Tables["Table_ADDRESS"].Rows)
			{
				int id_s = int.Parse(row["ID_ADDRESS"].ToString());
				DataSet tmp_ds = new DataSet();
				string str = "Select * FROM TABLE_ADDRESS " 
					+" WHERE LIST_ELEM='"+SqlStr(row["LIST_ELEM"].ToString()) + "'"
					+" AND VALUE='" + SqlStr(row["VALUE"].ToString()) + "'"
					+" AND ID_ADDRESS<>"+id_s.ToString();
				StatementParser.ReturnResults(str, ref tmp_ds, "TABLE_ADDRESS_COPY");

				int id=-1;

				if (tmp_ds.Tables["TABLE_ADDRESS_COPY"].Rows.Count>0)
				{
					id=int.Parse(tmp_ds.Tables["TABLE_ADDRESS_COPY"].Rows[0]["ID_ADDRESS"].ToString());

					UpdateID_Address(id,id_s,ref ds);
				}
				else
				{
					id = ++LastIndex;

					UpdateID_Address(id,id_s,ref ds);

					string nameTable, nameCol, value;
					nameTable = "Table_ADDRESS";
					nameCol = "ID_ADDRESS,LIST_ELEM,VALUE";
					value =id.ToString()
						+",'"+SqlStr(row["LIST_ELEM"].ToString()) 
						+"','"+SqlStr(row["VALUE"].ToString()) + "'";
					Setting.InsertRow(nameTable, nameCol, value);

					foreach (System.Data.DataRow row_param in ds.Tables["TABLE_ADDRESS_ELEM"].Rows)
						if (int.Parse(row_param["ID_ADDRESS"].ToString())==id_s)
						{
							nameTable = "TABLE_ADDRESS_ELEM";
							nameCol = "ID_ADDRESS,ID_ELEM_ADR,VALUE";
							value =id.ToString()
								+","+row_param["ID_ELEM_ADR"].ToString()
								+",'"+SqlStr(row_param["VALUE"].ToString())
								+"'";
							Setting.InsertRow(nameTable, nameCol, value);
						}
				}
			}
		}

		/// <summary>
		/// An address can appear in either link column, so both are remapped.
		/// </summary>
		private void UpdateID_Address(int newID, int prevID, ref DataSet ds)
		{
			UpdateID(newID,prevID,"Table_SCN_TEMPLATE_ADDRESS","ID_ADDRESS_IN",ref ds);
			UpdateID(newID,prevID,"Table_SCN_TEMPLATE_ADDRESS","ID_ADDRESS_OUT",ref ds);
		}

		/// <summary>
		/// Inserts each gathered scenario into the open destination file, renamed by the same path
		/// rule as templates. A GUID already present is skipped with a warning, and its links are
		/// not written. A new scenario gets the next ID, and its link rows are inserted with the
		/// template and address IDs already remapped in ds.
		/// </summary>
		private void CopyScnToDB(ref DataSet ds, string DestPath, string ExcludePath)
		{
			LastIndex=Setting.GetMaxIdx("Table_SCN","ID_SCN");
			foreach (System.Data.DataRow row in ds.Tables["Table_SCN"].Rows)
			{
				int id_s = int.Parse(row["ID_SCN"].ToString());
				string s_guid = row["S_GUID"].ToString();
				string sampleName = row["NAME"].ToString();

				if (DestPath.Length>0)
				{
					int startIndex = sampleName.IndexOf(ExcludePath);
					sampleName = DestPath + sampleName.Remove(startIndex,ExcludePath.Length);
				}

				DataSet tmp_ds = new DataSet();
				string str = "Select * FROM TABLE_SCN WHERE S_GUID='"+SqlStr(s_guid) + "'";
				StatementParser.ReturnResults(str, ref tmp_ds, "TABLE_SCN_COPY");

				int id=-1;

				if (tmp_ds.Tables["TABLE_SCN_COPY"].Rows.Count>0)
				{
					id=int.Parse(tmp_ds.Tables["TABLE_SCN_COPY"].Rows[0]["ID_SCN"].ToString());
					MessageBox.Show("Сценарий " + copyNode.Text +" уже существует. Копирование пропущено!","Внимение!",MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
				}
				else
				{
					id = ++LastIndex;
					string nameTable, nameCol, value;
					nameTable = "Table_SCN";
					nameCol = "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES";
					value =id.ToString()
						+",'"+ SqlStr(s_guid) 
						+"','"+ SqlStr(sampleName)
						+"','"+SqlStr(row["COMMENT"].ToString()) 
						+"',"+row["PROTECT"].ToString() 
						+",'"+SqlStr(row["LASTUPDATES"].ToString())+"'";
					Setting.InsertRow(nameTable, nameCol, value);


				foreach (System.Data.DataRow row_param in ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows)
					if (int.Parse(row_param["ID_SCN"].ToString())==id_s)
				{
					nameTable = "Table_SCN_TEMPLATE_ADDRESS";
					nameCol = "ID_SCN,ID_TEMPLATE,ID_ADDRESS_OUT,ID_ADDRESS_IN,NUM_CYCLE";
					value =id.ToString()
						+","+row_param["ID_TEMPLATE"].ToString()
						+","+row_param["ID_ADDRESS_OUT"].ToString()
						+","+row_param["ID_ADDRESS_IN"].ToString()
						+","+row_param["NUM_CYCLE"].ToString();
					Setting.InsertRow(nameTable, nameCol, value);
				}
				}
			}
		}

		/// <summary>
		/// Points the scenario column of the link rows in ds at a new ID.
		/// </summary>
		private void UpdateID_Scn(int newID, int prevID, ref DataSet ds)
		{
			UpdateID(newID,prevID,"Table_SCN_TEMPLATE_ADDRESS","ID_SCN",ref ds);
		}

		/// <summary>
		/// Depth-first search for the node whose FullPath equals TextExpand; children are searched
		/// before a node is compared. The match is expanded, and as the recursion unwinds each
		/// ancestor is expanded too. Example: for Root\A\B, B is expanded inside A's loop and A
		/// inside Root's.
		/// </summary>
		private void GetNodeExpand(TreeNode node,string TextExpand,ref bool exit)
		{
			
			foreach (System.Windows.Forms.TreeNode node_item in node.Nodes)
			{
				if (node_item.Nodes.Count > 0)
					GetNodeExpand(node_item,TextExpand,ref exit);
				if (exit)
				{
					node_item.Expand();
					break;
				}
				if (node_item.FullPath==TextExpand)
				{
					node_item.Expand();
					exit=true;
					break;
				}
			}

		}


	}

}
