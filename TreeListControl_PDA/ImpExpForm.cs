/*
 * Lets the user browse scenarios or templates in two SQLite database files side by side and copy
 * them from one file into the other. Each TreeView is filled from its file through ChangeDataBase.
 * The toolbar's add, delete and rename actions change only the trees. Paste is what writes to a
 * database: GetAllObjFromDB reads every row the copied nodes need from the source file into one
 * DataSet, then CopyTemplateToDB, CopyAddressToDB and CopyScnToDB insert those rows into the
 * destination inside one transaction, renumbering ids along the way. The form's DialogResult
 * becomes Yes once any database write has succeeded, so the caller can tell whether data changed.
 */
using System;
using System.Drawing;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices.API;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TreeListControl_PDA
{
	/// <summary>
	/// A maximized dialog form. The top tree and the fill tree each have a strip above them holding
	/// a read-only path box and a "..." browse button. State such as selNode, sel_tv and copyNode
	/// is shared between the event handlers and the toolbar actions. A node whose Tag is -1 is a
	/// folder; any other Tag is the integer id of a scenario or template row.
	/// </summary>
	public class ImpExpForm : System.Windows.Forms.Form
	{
        public const int cRead = 1;
        public const int cSave = 0;
        public const int cEdit = 2;

        /// <summary>
        /// The two values of typeObjEdit. They choose between scenario tables and template tables
        /// in every load, copy and delete path.
        /// </summary>
        public const int cScnEdit = 0;
        public const int cTemplEdit = 1;

		private System.ComponentModel.IContainer components;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TreeView tv1;
        internal System.Windows.Forms.ImageList plusMinusImageList_16x16;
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
        private System.Windows.Forms.Button btn2;
        private System.Windows.Forms.TextBox tBox1;
        private System.Windows.Forms.TextBox tBox2;
        private System.Windows.Forms.Splitter splitter1;
        internal System.Windows.Forms.ImageList plusMinusImageList_24x24;
        private System.Windows.Forms.ImageList imageList1_16x16;
        private System.Windows.Forms.ImageList imageList1_24x24;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton btnClose;

        /// <summary>
        /// Full paths of the database files shown in the top and bottom trees. They are passed by
        /// ref to open_dialog so that browsing can replace them.
        /// </summary>
        private string DatabaseName1;
        private string DatabaseName2;
        /// <summary>
        /// The node the toolbar acts on. AfterSelect and GotFocus of either tree set it, so it
        /// always belongs to sel_tv.
        /// </summary>
        public TreeNode selNode;
        /// <summary>
        /// Detached clone of the node taken by Copy or Cut. A clone has no parent, so its own
        /// FullPath would be only its text; copyNodeFullPath keeps the real path, and paste needs
        /// that path to rewrite object names.
        /// </summary>
        public TreeNode copyNode;
        public string copyNodeFullPath;
        /// <summary>
        /// Set only by Cut. Paste clears it after a name clash; no other code here reads it.
        /// </summary>
        public TreeNode cutNode;

        /// <summary>
        /// The tree that last had focus or selection. Paste, the inline editor and the input-panel
        /// handler all act on it.
        /// </summary>
        public TreeView sel_tv;
        /// <summary>
        /// File the copied node came from (set by Copy) and the file that paste writes into. When
        /// the two are equal, paste also refreshes the other tree.
        /// </summary>
        public string dbSource;
        public string dbDest;        
        public string NameObj;
        public int ID;        
        /// <summary>
        /// Returned as the form's DialogResult when it closes. It stays No until a database write
        /// succeeds, and then becomes Yes.
        /// </summary>
        private DialogResult dlgRes;
        /// <summary>
        /// Either cScnEdit or cTemplEdit, fixed by the constructor.
        /// </summary>
        private int typeObjEdit;
        /// <summary>
        /// Running id counter for inserts. Each Copy…ToDB method seeds it from the largest id in
        /// the destination table and increments it before each new row, so new rows get max+1,
        /// max+2, and so on.
        /// </summary>
        private int LastIndex;
        /// <summary>
        /// The soft keyboard panel. Showing it hides one tree to make room; hiding it shows both
        /// trees again.
        /// </summary>
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;

        /// <summary>
        /// Disposes designer components such as the image lists when the form is disposed
        /// explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The sample nodes are placeholders and the typeObj constructor clears
        /// them. Judging by their Location values, the controls stack from the top as toolbar,
        /// panel1, tv1, splitter, panel2, with tv2 filling the rest. The toolbar button order set
        /// here fixes the indexes used in toolBar1_ButtonClick.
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
            this.toolBar1.Buttons.Add(this.btnAdd);
            this.toolBar1.Buttons.Add(this.btnDel);
            this.toolBar1.Buttons.Add(this.btnEdit);
            this.toolBar1.Buttons.Add(this.toolBarButton4);
            this.toolBar1.Buttons.Add(this.btnCopy);
            this.toolBar1.Buttons.Add(this.btnCut);
            this.toolBar1.Buttons.Add(this.btnPaste);
            this.toolBar1.Buttons.Add(this.toolBarButton1);
            this.toolBar1.Buttons.Add(this.btnClose);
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
            this.plusMinusImageList_24x24.ImageSize = new System.Drawing.Size(24, 24);
            this.plusMinusImageList_24x24.Images.Clear();
            this.plusMinusImageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
            this.plusMinusImageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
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

		/// <summary>
		/// Sets up icons, fonts, layout and the default database paths only. This overload leaves
		/// the designer's nodes in the trees, loads nothing from a database, and sets no tree Tags
		/// or sel_tv.
		/// </summary>
		public ImpExpForm()
		{
			InitializeComponent();
            inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            inputPanel1.EnabledChanged += new EventHandler(inputPanel1_EnabledChanged);

            // When Resolution.SmallIconSize reports a width of 24, the 24x24 image lists are used
            // for the toolbar and both trees; otherwise the 16x16 lists. Both sets hold images in
            // the same order, so the ImageIndex values keep working with either.
            if (Resolution.SmallIconSize.Width == 24)
            {
                this.toolBar1.ImageList = this.imageList1_24x24;
                this.tv1.ImageList = this.plusMinusImageList_24x24;
                this.tv2.ImageList = this.plusMinusImageList_24x24;
            }
            else
            {
                this.toolBar1.ImageList = this.imageList1_16x16;
                this.tv1.ImageList = this.plusMinusImageList_16x16;
                this.tv2.ImageList = this.plusMinusImageList_16x16;
            }

            // Each path box stops 2 pixels short of its browse button, so the button stays fully
            // visible at its anchored right edge.
            tBox1.Width = btn1.Left - 2;
            tBox1.Font = Resolution.Font;
            tBox2.Width = btn2.Left - 2;
            tBox2.Font = Resolution.Font;
            tv1.Font = Resolution.Font;
            tv2.Font = Resolution.Font;
            
            selNode = null;
            copyNode = null;
            cutNode = null;

            DatabaseName1 = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + "\\DataBase_TDA9.db";
            // CodeBase is a URI, whose local path gives the real folder; a "file:\" prefix left
            // in front of it (6 characters) is stripped to get a plain file path.
            if (DatabaseName1.IndexOf("file:\\")==0)
                DatabaseName1 = DatabaseName1.Remove(0, 6);

            // Both trees start on the same database file next to the executable.
            DatabaseName2 = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + "\\DataBase_TDA9.db";
            if (DatabaseName2.IndexOf("file:\\") == 0)
                DatabaseName2 = DatabaseName2.Remove(0, 6);

            tBox1.Text = DatabaseName1;
            tBox2.Text = DatabaseName2;

            // The buttons are resized to the font-dependent text box height, and each strip is
            // made 2 pixels taller than its box, so the strip fits the box after Resolution.Font
            // has changed its height.
            this.btn1.Height = this.tBox1.Height; 
            this.btn1.Top = 0;
            this.panel1.Height = this.tBox1.Height + 2;
            
            this.btn2.Height = this.tBox2.Height;
            this.btn2.Top = 0;
            this.panel2.Height = this.tBox2.Height + 2; 
           
            typeObjEdit = cScnEdit;
		}

        /// <summary>
        /// The constructor used for real work. typeObj picks scenario or template mode; it also
        /// picks the window title and the tables that every later load, copy and delete uses. Both
        /// trees are filled from the default database at the end.
        /// </summary>
        public ImpExpForm(int typeObj)
        {
            InitializeComponent();
            inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            inputPanel1.EnabledChanged += new EventHandler(inputPanel1_EnabledChanged);

            if (Resolution.SmallIconSize.Width == 24)
            {
                this.toolBar1.ImageList = this.imageList1_24x24;
                this.tv1.ImageList = this.plusMinusImageList_24x24;
                this.tv2.ImageList = this.plusMinusImageList_24x24;
            }
            else
            {
                this.toolBar1.ImageList = this.imageList1_16x16;
                this.tv1.ImageList = this.plusMinusImageList_16x16;
                this.tv2.ImageList = this.plusMinusImageList_16x16;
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

            // CodeBase is a URI; its LocalPath gives the folder. A leading "file:\" (6 characters)
            // is removed if it is still present.
            DatabaseName1 = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + "\\DataBase_TDA9.db";
            DatabaseName2 = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + "\\DataBase_TDA9.db";

            if (DatabaseName1.IndexOf("file:\\") == 0)
                DatabaseName1 = DatabaseName1.Remove(0, 6);

            if (DatabaseName2.IndexOf("file:\\") == 0)
                DatabaseName2 = DatabaseName2.Remove(0, 6);

            tBox1.Text = DatabaseName1;
            tBox2.Text = DatabaseName2;
            typeObjEdit = typeObj;

            if (typeObj == cScnEdit)
                this.Text = "Экспорт сценариев";
            else
                this.Text = "Экспорт шаблонов";
            
            this.btn1.Height = this.tBox1.Height;
            this.btn1.Top = 0;
            this.panel1.Height = this.tBox1.Height + 2;

            this.btn2.Height = this.tBox2.Height;
            this.btn2.Top = 0;
            this.panel2.Height = this.tBox2.Height + 2;

            dlgRes = DialogResult.No;

            // Tags 0 and 1 mark the two trees. Later checks such as sel_tv.Tag == tv1.Tag compare
            // the boxed objects by reference, which is true only when sel_tv is tv1 itself.
            tv1.Tag = 0;
            tv2.Tag = 1;

            // sel_tv needs a value before either tree gets focus, because the input-panel handler
            // and paste read it.
            sel_tv = tv1;
            // Paste stays disabled until Copy or Cut has stored a node.
            btnPaste.Enabled = false;
            
            // Removes the designer's placeholder nodes before the database nodes are built.
            tv1.Nodes.Clear();
            tv2.Nodes.Clear();
            TreeNode tn1 = new TreeNode();
            // Each tree gets a single root node filled by ChangeDataBase and is then expanded one
            // level.
            ChangeDataBase(tn1, DatabaseName1);

            TreeNode tn2 = new TreeNode();
            ChangeDataBase(tn2, DatabaseName2);

            tv1.Nodes.Add(tn1);
            tv2.Nodes.Add(tn2);

            tn1.Expand();
            tn2.Expand();
        } 
    
        /// <summary>
        /// Lets the user pick another database for the top tree, then gives focus back to that
        /// tree, so tv1_GotFocus makes it the active one again.
        /// </summary>
        private void btn1_Click(object sender, EventArgs e)
        {
            open_dialog(tv1, tBox1, ref DatabaseName1);
            tv1.Focus();
        }

        /// <summary>
        /// Shows DialogFileBrowser, starting in the folder of the current file and filtering on
        /// ".db". Only when the dialog returns OK and the chosen file exists are the path box, the
        /// stored name (through ref) and the tree replaced. Cancelling, or choosing a missing file,
        /// leaves all three unchanged.
        /// </summary>
        private void open_dialog(TreeView tv, TextBox tbx, ref string db_name)
        {
            string path = Path.GetDirectoryName(db_name);
            if (path.IndexOf("file:\\") == 0)
                path = path.Remove(0, 6);

            DialogFileBrowser fb = new DialogFileBrowser(path + "\\", "", ".db", true);
            DialogResult res= fb.ShowDialog();

            // File.Exists also guards against an empty or null FileName from the dialog.
            if ((res == DialogResult.OK) && (File.Exists(fb.FileName)))
            {
                tbx.Text = fb.FileName;
                db_name = fb.FileName;
                tv.Nodes.Clear();
                TreeNode tn1 = new TreeNode();
                // The tree is rebuilt from scratch, so any folders added in the tree but never
                // pasted into the database disappear.
                ChangeDataBase(tn1, db_name);

                tv.Nodes.Add(tn1);
                tn1.Expand();
            }          
        }

        /// <summary>
        /// Same as btn1_Click for the bottom tree.
        /// </summary>
        private void btn2_Click(object sender, EventArgs e)
        {
            open_dialog(tv2, tBox2, ref DatabaseName2);
            tv2.Focus();                       
        }

        /// <summary>
        /// Fills node with the object hierarchy of database name. StatementParser holds one open
        /// database at a time. Closing any database that is already open comes first so the open
        /// targets this file, and closing afterwards leaves no file open for the next caller.
        /// </summary>
        private void ChangeDataBase(TreeNode node, String name)
        {
            SQLiteEngine.StatementParser.CloseDataBase();
            SQLiteEngine.StatementParser.OpenDataBase(name);

            // Scenario mode builds the scenario hierarchy, template mode the template hierarchy;
            // the builders are in CommonData.Setting.
            if (typeObjEdit==cScnEdit)
                CommonData.Setting.GetNodeScn(node);
            else
                CommonData.Setting.GetNodeTemplate(node);

            SQLiteEngine.StatementParser.CloseDataBase();            
        }

        /// <summary>
        /// Hides the soft keyboard before the form goes away, then hands dlgRes back as the result,
        /// so the caller sees Yes only if data was written.
        /// </summary>
        private void ImpExpForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            inputPanel1.Enabled = false;
            // Результаты диалога 
            this.DialogResult = dlgRes;
        }    

        /// <summary>
        /// When the soft keyboard appears, the inactive tree and its path strip are hidden so the
        /// active tree keeps usable space above the keyboard. When the keyboard goes away, all four
        /// controls are shown again and focus goes back to the active tree.
        /// </summary>
        private void inputPanel1_EnabledChanged(object sender, EventArgs e)
        {
            bool enable = false;
            enable = inputPanel1.Enabled;

            if (enable)
            {
                // Reference comparison of the boxed Tags: true only when the active tree is tv1.
                // In that case the bottom tree and its strip are hidden.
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
                tv1.Visible = true;
                panel1.Visible = true;
                tv2.Visible = true;
                panel2.Visible = true;
                if (sel_tv != null)
                    sel_tv.Focus();
            }
        }

        /// <summary>
        /// Adds an unnamed folder node and opens the rename editor on it. The folder exists only in
        /// the tree until something is pasted into it. A selected scenario or template moves the
        /// insertion point to its parent, so the new folder becomes its sibling.
        /// </summary>
        private void btn_AddNode_Click(object sender, EventArgs e)
        {
            if (selNode != null)
            {
                // A non-folder node cannot hold children here, so selNode is replaced by the
                // folder that contains it.
                if ((int)selNode.Tag != -1)
                    selNode = selNode.Parent;

                // Tag -1 and image 1 are what every other check in this form uses to recognise a
                // folder.
                TreeNode tn = selNode.Nodes.Add("");
                tn.Tag = -1;
                tn.ImageIndex = 1;
                tn.SelectedImageIndex = 1;

                selNode.Expand();
                // Setting SelectedNode raises the tree's AfterSelect, which moves selNode onto the
                // new node; that is the node Edited_Click then edits.
                sel_tv.SelectedNode = tn;
                
                tn.EnsureVisible();
                // Lets pending messages from the expand and scroll run before Edited_Click reads
                // selNode.Bounds to place the editor.
                Application.DoEvents();

                Edited_Click(sender, e);
            }
        }

        /// <summary>
        /// Removes a node from the tree only; no database row is touched. It acts only on an empty
        /// folder that is not the ".." entry. The parent then becomes the selection, and the Delete
        /// button state is recomputed for it with the same test used in the AfterSelect handlers.
        /// </summary>
        private void btnDelNode_Click(object sender, EventArgs e)
        {
            if ((selNode != null) && (selNode.Text != "..") && ((int)selNode.Tag == -1) && (selNode.Nodes.Count == 0))
            {
                TreeNode t_node = selNode.Parent;
                selNode.Remove();
                if (t_node != null)
                {
                    sel_tv.SelectedNode = t_node;
                    selNode = t_node;
                    btnDel.Enabled = (((int)selNode.Tag == -1) && (selNode.Text != "..") && (selNode.Nodes.Count == 0));
                }
            }
        }


        /// <summary>
        /// Rename editor. A TextBox is laid over the node's text area and the tree is disabled
        /// until Return commits a name that no sibling uses. The ".." entry cannot be renamed.
        /// Bounds are relative to the tree, so the tree's Left and Top are added to convert them to
        /// form coordinates.
        /// </summary>
        private void Edited_Click(object sender, EventArgs e)
        {
            if ((selNode != null) && (selNode.Text != ".."))
            {
                APIsStructs.RECT rct = new APIsStructs.RECT();
                rct.top = 0;
                // The node gives its own bounds, the text area only.
                Rectangle b = selNode.Bounds;
                rct.left = b.Left; rct.top = b.Top; rct.bottom = b.Bottom;
                TextBox txtBox = new TextBox();
                txtBox.Parent = this;
                // The editor spans from the node's text to 5 pixels short of the tree's right
                // edge. Example: a node at left 30 in a tree at (0, 44) that is 640 wide gives x
                // 30, y node top + 44, width 640 − 30 − 0 − 5 = 605.
                txtBox.Bounds = new Rectangle(rct.left + sel_tv.Left, rct.top + sel_tv.Top, sel_tv.ClientRectangle.Right - rct.left-sel_tv.Left - 5, (rct.bottom - rct.top));
                txtBox.Text = selNode.Text;
                txtBox.SelectAll();
                txtBox.BringToFront();
                txtBox.LostFocus += new EventHandler(EditLostFocus);
                txtBox.KeyPress += new KeyPressEventHandler(txtBox_KeyPress);
                txtBox.Font = Resolution.Font;
                txtBox.Show();
                txtBox.Focus();
                // Disabling the tree sends taps and keys to the editor rather than to the nodes
                // beneath it.
                sel_tv.Enabled = false;
            }
        }
        /// <summary>
        /// Commits the editor text on Return, but only if no other child of the same parent has
        /// that name, whether a folder or an object. Other keys go to the TextBox unchanged.
        /// </summary>
        private void  txtBox_KeyPress(Object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                string str = ((TextBox)sender).Text;
                if (selNode != null)
                {
                    // selNode itself is excluded, so keeping the current name does not count as a
                    // clash. Both kinds are checked because a folder and an object with the same
                    // name would both clash.
                    int folder = CheckNodes(selNode.Parent, str, true, selNode);
                    int file = CheckNodes(selNode.Parent, str, false, selNode);
                    if (folder == -1 && file == -1)
                    {
                        if(selNode!=null)
                            selNode.Text = ((TextBox)sender).Text;
                        sel_tv.Enabled = true;
                        ((TextBox)sender).Visible = false;
                        // Lets EditLostFocus close the editor from now on.
                        Edited_Lost = true;
                    }
                    else
                    {
                        TreeNode Old_Node = selNode;
                        // Keeps the editor open: while the message box takes focus, EditLostFocus
                        // sees false and leaves the editor visible with the tree still disabled.
                        Edited_Lost = false;
                        MessageBox.Show("Объект " + str + " уже существует.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        ((TextBox)sender).Focus();
                        // Reselects the node being renamed, in case the focus changes around the
                        // message box moved the selection.
                        sel_tv.SelectedNode = Old_Node;
                        selNode = Old_Node;
                    }
                }
            }
        }

        /// <summary>
        /// Closes the editor only after a successful commit, re-enables the tree and gives it
        /// focus. After a rejected name it does nothing, so the user must press Return again with a
        /// valid name.
        /// </summary>
        private void EditLostFocus(object sender, EventArgs e)
        {
            if (Edited_Lost)
            {
                sel_tv.Enabled = true;
                ((TextBox)sender).Visible = false;
                sel_tv.Focus();
            }
        }

        /// <summary>
        /// Searches the direct children of Node_parent for one named Name, skipping Excl. With dir
        /// true it returns 1 if a matching folder exists; with dir false it returns the id of a
        /// matching scenario or template. It returns -1 when nothing matches. Example: children "A"
        /// (folder) and "B" (Tag 7): ("B", false) gives 7, ("B", true) gives −1, ("A", true) gives
        /// 1.
        /// </summary>
        private int CheckNodes(TreeNode Node_parent, string Name, bool dir, TreeNode Excl)
        {            
            for (int i = 0; i < Node_parent.Nodes.Count; i++)
            {
                if ((Node_parent.Nodes[i] != Excl) && (Node_parent.Nodes[i].Text == Name))
                {
                    if (dir && (int)Node_parent.Nodes[i].Tag==-1)
                        return 1;
                    if (!dir && (int)Node_parent.Nodes[i].Tag != -1)
                        return (int)Node_parent.Nodes[i].Tag;
                }
            }
            return -1;
        }

        /// <summary>
        /// True whenever no rename is waiting for a corrected name; it starts true so the first
        /// editor can close normally.
        /// </summary>
        private bool Edited_Lost = true;

        private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Toolbar indexes follow the button order in InitializeComponent: Add, Del, Edit,
            // separator, Copy, Cut, Paste, separator, Close. Index 1 (btnDel) deletes, index 2
            // (the hidden btnEdit) runs the rename editor.
            switch (toolBar1.Buttons.IndexOf(e.Button))
            {
                case 0:
                    inputPanel1.Enabled = true;
                    btn_AddNode_Click(sender, new EventArgs());
                    break;

                // The soft keyboard is shown before the editor opens, so the other tree is already
                // hidden when the editor is placed over the active one.
                case 2:
                    inputPanel1.Enabled = true;
                    Edited_Click(sender, new EventArgs());
                    break;

                // Separators at indexes 3 and 7 fall through with no action.
                case 1:
                    btnDelNode_Click(sender, new EventArgs());
                    break;

                case 4:
                    btnCopy_Click();
                    break;

                case 5:
                    btnCut_Click();
                    break;

                case 6:
                    btnPaste_Click();
                    break;

                case 8:
                    this.Close();
                    break;
            }
        }

        /// <summary>
        /// Copy stores a detached clone of the selection (TreeNode.Clone copies the whole subtree),
        /// records its full path and the file it came from, and enables Paste. The ".." entry
        /// cannot be copied.
        /// </summary>
        private void btnCopy_Click()
        {
            if ((selNode != null) && (selNode.Text!=".."))
            {
                copyNode = (TreeNode)selNode.Clone();
                copyNodeFullPath = selNode.FullPath;

                btnPaste.Enabled = true;
                if (sel_tv.Tag == tv1.Tag)
                    dbSource = DatabaseName1;
                else
                    dbSource = DatabaseName2;
            }
        }

        /// <summary>
        /// Stores the same clone and path as Copy and also remembers the node in cutNode. It does
        /// not set dbSource, so paste reads from whatever file the last Copy recorded.
        /// </summary>
        private void btnCut_Click()
        {
            if ((selNode != null) && (selNode.Text != ".."))
            {
                copyNode = (TreeNode)selNode.Clone();
                copyNodeFullPath = selNode.FullPath;

                cutNode = selNode;
                btnPaste.Enabled = true;
            }
        }

        /// <summary>
        /// Pastes copyNode into the folder at or above the selection. A name clash with a child of
        /// the target cancels the paste. An empty folder is only added to the tree. Anything with
        /// content is read from dbSource and written to dbDest in one transaction, then the tree is
        /// rebuilt from dbDest and reopened at the target folder.
        /// </summary>
        private void btnPaste_Click()
        {
            if ((copyNode != null) && (selNode != null))
            {
                // Pasting onto a scenario or template pastes into the folder that holds it.
                if ((int)selNode.Tag != -1)
                    selNode = selNode.Parent;

                if (sel_tv.Tag == tv1.Tag)
                    dbDest = DatabaseName1;
                else
                    dbDest = DatabaseName2;

                int folder = CheckNodes(selNode, copyNode.Text, true, null);
                int file = CheckNodes(selNode, copyNode.Text, false, null);
                // An existing child with the same name, folder or object, blocks the paste. A
                // pending cut is then dropped and Paste disabled, while a copy stays available for
                // another target.
                if (folder != -1 || file != -1)
                {
                    MessageBox.Show("Объект " + copyNode.Text + " уже существует.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    if (cutNode != null)
                    {
                        cutNode = null;
                        btnPaste.Enabled = false;
                    }
                    return;
                }

                // An empty folder holds no objects, so it exists only in the tree and no database
                // work is needed.
                if (((int)copyNode.Tag == -1) && (copyNode.Nodes.Count == 0))
                {
                    selNode.Nodes.Add((TreeNode)copyNode.Clone());
                    selNode.Expand();
                    return;
                }
                
                selNode.Nodes.Add((TreeNode)copyNode.Clone());
                selNode.Expand();

                DataSet ds = new DataSet();
                // No object ids under the copied node (for example folders containing only empty
                // folders) means nothing to write, so the tree keeps just the added clone.
                if (!GetAllObjFromDB(ref ds, copyNode))
                    return;
                                
                SQLiteEngine.StatementParser.OpenDataBase(dbDest);
                SQLiteEngine.StatementParser.BeginTransaction("Update_Table");
                try
                {
                    String DestPath = selNode.FullPath;
                    String ExcludePath = copyNodeFullPath;
                    // The parent part of the copied node's path is the prefix later swapped for
                    // DestPath in object names. Example: copied "Root\A\B" gives ExcludePath
                    // "Root\A"; an object named "Root\A\B\X" pasted into "Disk2\C" becomes
                    // "Disk2\C\B\X".
                    int idx = ExcludePath.LastIndexOf("\\");
                    ExcludePath = ExcludePath.Remove(idx, ExcludePath.Length - idx);

                    // In scenario mode, templates are written first with their names kept, and
                    // addresses next. Each of these steps rewrites the template and address ids in
                    // the DataSet's link rows, so CopyScnToDB inserts links that point at ids
                    // valid in the destination. Doing this in another order would insert links
                    // carrying source-file ids.
                    if (typeObjEdit == cScnEdit)
                    { 
                        CopyTemplateToDB(ref ds, "", "");
                        CopyAddressToDB(ref ds);
                        CopyScnToDB(ref ds, DestPath, ExcludePath);
                    }
                    else
                    {
                        CopyTemplateToDB(ref ds, DestPath, ExcludePath);
                    }
                    SQLiteEngine.StatementParser.CommitTransaction("Update_Table");
                    // Reached only if every insert succeeded; the caller is then told that data
                    // changed.
                    dlgRes = DialogResult.Yes;
                }
                catch
                {
                    // Any failure undoes all inserts of this paste, so the destination never keeps
                    // half a copy.
                    SQLiteEngine.StatementParser.RollBackTransaction("Update_Table");
                    SQLiteEngine.StatementParser.CloseDataBase();
                }
                
                SQLiteEngine.StatementParser.CloseDataBase();
                
                String NodeExpand = selNode.FullPath;
                TreeView tv_replace=null;
                // When the copy came from the same file it is pasted into, the other tree is also
                // replaced with a clone of the reloaded tree, so both views show the new content.
                if (dbDest == dbSource)
                {
                    if (sel_tv.Tag == tv1.Tag)
                        tv_replace = tv2;
                    else
                        tv_replace = tv1;
                }
               
                sel_tv.Nodes.Clear();
                TreeNode tn = new TreeNode();
                ChangeDataBase(tn, dbDest);

                sel_tv.Nodes.Add(tn);
                tn.Expand();
                bool exit = false;
                // Rebuilding collapses the tree; this reopens the path down to the folder that
                // received the paste.
                GetNodeExpand(tn, NodeExpand, ref exit);
                
                if (tv_replace != null)
                {
                    tv_replace.Nodes.Clear();
                    TreeNode tn2 = (TreeNode)tn.Clone();
                    tv_replace.Nodes.Add(tn2);
                    tn2.Expand();
                    exit = false;
                    GetNodeExpand(tn2, NodeExpand, ref exit);
                }
            }
        }

        /// <summary>
        /// Copies a single scenario or template according to the mode and returns whether a row was
        /// written.
        /// </summary>
        private bool CopyRec(TreeNode node)
        {
            bool TemplCreated = false;
            if (typeObjEdit == cScnEdit)
            {
                TemplCreated = CopyScn(node);
            }
            else
            {
                TemplCreated = CopyTemplate(node);
            }
            return TemplCreated;
        }

        /// <summary>
        /// Sets LastIndex to the value CommonData.Setting.GetMaxIdx returns for the id column of
        /// the scenario or template table, so later inserts count up from it.
        /// </summary>
        private void GetLastIndex()
        {
            string tbl_name, idx_name;
            if (typeObjEdit == cScnEdit)
            {
                tbl_name = "Table_SCN";
                idx_name = "ID_SCN";
            }
            else
            {
                tbl_name = "Table_TEMPLATE";
                idx_name = "ID_TEMPLATE";
            }
            LastIndex=CommonData.Setting.GetMaxIdx(tbl_name, idx_name);
        }

        /// <summary>
        /// Copies one scenario row inside dbSource itself, under a new id and a new GUID, then
        /// copies its template-address rows through CopyTemplateParam with that id. Only bit 0 of
        /// PROTECT is kept. The name is FullPath cut before the first '/'. If the address rows
        /// cannot be copied or anything throws, LastIndex is stepped back, so the next copy reuses
        /// the id.
        /// </summary>
        private bool CopyScn(TreeNode node)
        {
            int idx = (int)node.Tag;
            SQLiteEngine.StatementParser.OpenDataBase(dbSource);
            String query = " SELECT * FROM Table_SCN WHERE ID_SCN=" + idx.ToString();
            DataSet ds = new DataSet();
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "Table_SCN");
            SQLiteEngine.StatementParser.CloseDataBase();
            // The source database is left open after the read, because the inserts below go
            // through CommonData.Setting.
            SQLiteEngine.StatementParser.OpenDataBase(dbSource);

            if (ds.Tables["Table_SCN"].Rows.Count == 0)
                return false;
            try
            {
                LastIndex = LastIndex + 1;
                int protect = (Convert.ToInt32(ds.Tables["Table_SCN"].Rows[0]["PROTECT"]) & 1);
                
                Guid sGUID = Guid.NewGuid();
                String comment = ds.Tables["Table_SCN"].Rows[0]["COMMENT"].ToString();
                String NameScn = node.FullPath;

                int pos = node.FullPath.IndexOf('/');
                if (pos > -1)
                    NameScn = node.FullPath.Substring(0, pos);

                CommonData.Setting.InsertRow("Table_SCN",  "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES",
                    LastIndex.ToString() + ",'" + sGUID.ToString("N").ToUpper() + "','" + SqlStr(NameScn) + "','" + SqlStr(comment) + "'," + protect.ToString() + "," + CommonData.Setting.GetUpdatesString());
                
                query = " SELECT * FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN=" + idx.ToString();
                if (!CopyTemplateParam(ref ds, query, "Table_SCN_TEMPLATE_ADDRESS"))
                {
                    LastIndex = LastIndex - 1;
                    return false;
                }
                dlgRes = DialogResult.Yes;
                return true;
            }
            catch
            {
                LastIndex = LastIndex - 1;
                return false;
            }
        }

        /// <summary>
        /// Walks a folder depth first and copies every object in it and in its subfolders through
        /// CopyRec. The result of each copy is ignored and true is returned.
        /// </summary>
        private bool CopyPack(TreeNode node)
        {
            foreach (TreeNode tn in node.Nodes)
            {
                if ((int)tn.Tag == -1)
                {
                    CopyPack(tn);
                }
                else
                {
                    CopyRec(tn);
                }
            }
            return true;
        }

        /// <summary>
        /// Template counterpart of CopyScn. It reads from whatever database is currently open,
        /// inserts one template row with a new id, a new GUID, only bit 0 of PROTECT and the
        /// original ID_CONFIG, then copies its cycle parameter rows and then its measurement
        /// parameter rows. Either copy finding no rows returns false, but the rows already inserted
        /// stay.
        /// </summary>
        private bool CopyTemplate(TreeNode node)
        {
            int idx = (int)node.Tag;
            String query = " SELECT * FROM Table_TEMPLATE WHERE ID_TEMPLATE=" + idx.ToString();
            DataSet ds = new DataSet();
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "Table_TEMPLATE");

            if (ds.Tables["Table_TEMPLATE"].Rows.Count == 0)
                return false;
            LastIndex = LastIndex + 1;
                int protect = (Convert.ToInt32(ds.Tables["Table_TEMPLATE"].Rows[0]["PROTECT"]) & 1);
                int idx_cfg = Convert.ToInt32(ds.Tables["Table_TEMPLATE"].Rows[0]["ID_CONFIG"]);
                String comment = ds.Tables["Table_TEMPLATE"].Rows[0]["COMMENT"].ToString();
                Guid sGUID = Guid.NewGuid();

                String NameTempl = node.FullPath;

                int pos = node.FullPath.IndexOf('/');
                if (pos > -1)
                    NameTempl = node.FullPath.Substring(0, pos);

                CommonData.Setting.InsertRow("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG",
                    LastIndex.ToString() + ",'" + sGUID.ToString("N").ToUpper() + "','" + SqlStr(NameTempl) + "','" + SqlStr(comment) + "'," + protect.ToString() + "," + CommonData.Setting.GetUpdatesString() + "," + idx_cfg.ToString());
                
                query = " SELECT * FROM Table_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE=" + idx.ToString();
                if(!CopyTemplateParam(ref ds, query, "Table_TEMPLATE_CYCLE_PARAM"))
                    return false;

                query = " SELECT * FROM Table_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE=" + idx.ToString();
                if (!CopyTemplateParam(ref ds, query, "Table_TEMPLATE_MEAS_PARAM"))
                    return false;

                dlgRes = DialogResult.Yes;
                return true;
           
        }

        /// <summary>
        /// Runs str_Query into ds and copies every returned row into Table_Name. The first column
        /// of each row is replaced by LastIndex, so the copies belong to the object just inserted.
        /// It returns false, inserting nothing, when the query returns no rows. Column names come
        /// from the DataColumn captions, in column order.
        /// </summary>
        private bool CopyTemplateParam(ref DataSet ds, String str_Query, String Table_Name)
        {
            SQLiteEngine.StatementParser.ReturnResults(str_Query, ref ds, Table_Name);

            int count = ds.Tables[Table_Name].Rows.Count;
            if (count == 0)
                return false;

            String fldsName = "";
            for (int i = 0; i < ds.Tables[Table_Name].Columns.Count; i++)
            {
                if (fldsName != "")
                    fldsName = fldsName + ",";
                fldsName = fldsName + ds.Tables[Table_Name].Columns[i].Caption;
            }

            for (int j = 0; j < count; j++)
            {
                // Example: a row (5, 3, 'x') with LastIndex 12 is inserted as values "12,'3','x'".
                // Every column after the first is written as a quoted string.
                String str_values = LastIndex.ToString(CommonData.Setting.cultureRus);
                for (int i = 1; i < ds.Tables[Table_Name].Columns.Count; i++)
                {
                    if (str_values != "")
                        str_values = str_values + ",";
                    str_values = str_values + "'" + SqlStr(ds.Tables[Table_Name].Rows[j][i].ToString()) + "'";
                }
                CommonData.Setting.InsertRow(Table_Name, fldsName, str_values);
            }
            return true;
        }

        /// <summary>
        /// Moves an object in the tree hierarchy by rewriting its Name to the node's current
        /// FullPath, cut before the first '/'. The row keeps its id.
        /// </summary>
        private bool CutRec(TreeNode node)
        {
            String newName = node.FullPath;

            int pos = node.FullPath.IndexOf('/');
            if (pos > -1)
                newName = node.FullPath.Substring(0, pos);

            if (typeObjEdit == cScnEdit)
            {
                CommonData.Setting.UpdateFields("Table_SCN", "Name='" + SqlStr(newName) + "'", "ID_SCN=" + node.Tag.ToString());
            }
            else
            {
                CommonData.Setting.UpdateFields("Table_TEMPLATE", "Name='" + SqlStr(newName) + "'", "ID_TEMPLATE=" + node.Tag.ToString());
            }
            dlgRes = DialogResult.Yes;
            return true;
        }

        /// <summary>
        /// Applies CutRec to every object under a folder, descending into subfolders. It always
        /// returns true.
        /// </summary>
        private bool CutPack(TreeNode node)
        {
            foreach (TreeNode tn in node.Nodes)
            {
                if ((int)tn.Tag == -1)
                {
                    CutPack(tn);
                }
                else
                {
                    CutRec(tn);
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes one scenario or template by mode. The outcome is stored in Pr as well as
        /// returned, so DelPack can stop the whole walk.
        /// </summary>
        private bool DelRec(TreeNode node, ref bool Pr)
        {
            if (typeObjEdit == cScnEdit)
                Pr = DelScn(node);
            else
                Pr = DelTemplate(node);
            return Pr;
        }

        /// <summary>
        /// Deletes every object under a folder, depth first. It stops at the first object whose
        /// deletion is refused, so objects after it are left in place; ones already deleted stay
        /// deleted. Entering with Pr false deletes nothing.
        /// </summary>
        private bool DelPack(TreeNode node, ref bool Pr)
        {
            if (!Pr)
                return false;

            foreach (TreeNode tn in node.Nodes)
            {
                if ((int)tn.Tag == -1)
                {
                    DelPack(tn, ref Pr);
                }
                else
                {
                    DelRec(tn, ref Pr);
                }
                if (!Pr)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Refuses, with a message naming the start time of the first linked result, when any row
        /// in Table_RES_SCN refers to the scenario. Otherwise its template-address rows are deleted
        /// before the scenario row, so no link rows are left pointing at a missing scenario.
        /// </summary>
        private bool DelScn(TreeNode node)
        {
            int idx = (int)node.Tag;
            DataSet ds = new DataSet();
            String query = " SELECT * FROM Table_RES_SCN WHERE ID_SCN=" + idx.ToString();
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "Table_RES_SCN");

            if (ds.Tables["Table_RES_SCN"].Rows.Count > 0)
            {
                MessageBox.Show("Сценарий " + node.Text + " связан с результатами измерений от " + 
                    ds.Tables["Table_RES_SCN"].Rows[0]["DATETIME_START"].ToString()+
                    ". Удаление не разрешено. Необходимо удалить результаты измерений", 
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            
                return false;
            }

            query = " DELETE FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN=" + idx.ToString();
            SQLiteEngine.StatementParser.UpdateSQLite(query);
            query = " DELETE FROM Table_SCN WHERE ID_SCN=" + idx.ToString();
            SQLiteEngine.StatementParser.UpdateSQLite(query);
            dlgRes = DialogResult.Yes;
            return true;
        }

        /// <summary>
        /// A template is deleted only if it is not protected (unless CommonData.Setting.TechCode is
        /// set) and no scenario uses it. The message names the first scenario found that uses it.
        /// Parameter rows go first and the template row last.
        /// </summary>
        private bool DelTemplate(TreeNode node)
        {
            int idx = (int)node.Tag;
            DataSet ds = new DataSet();
            String query = "Select TABLE_TEMPLATE.ID_TEMPLATE,TABLE_TEMPLATE.PROTECT  FROM TABLE_TEMPLATE" +
                " WHERE TABLE_TEMPLATE.ID_TEMPLATE=" + idx.ToString();
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_TEMPLATE");
            int protect = Int32.Parse(ds.Tables["TABLE_TEMPLATE"].Rows[0]["PROTECT"].ToString());
            if (protect == 1 && !CommonData.Setting.TechCode)
            {
                MessageBox.Show("Шаблон " + node.Text + " защищен от удаления из БД. Удаление не возможно.",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }

            query = "Select TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE,TABLE_SCN.NAME" +
                    "  FROM TABLE_SCN_TEMPLATE_ADDRESS, TABLE_SCN" +
                    " WHERE TABLE_SCN_TEMPLATE_ADDRESS.ID_SCN=TABLE_SCN.ID_SCN AND TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE=" + idx.ToString();
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_SCN_TEMPLATE_ADDRESS");
            
            if (ds.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows.Count > 0)
            {
                MessageBox.Show("Шаблон " + node.Text + " связан со сценарием " + ds.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows[0]["NAME"].ToString()+
                    ". Удаление не разрешено. Необходимо удалить сценарий",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            

            query = " DELETE FROM Table_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE=" + idx.ToString();
            SQLiteEngine.StatementParser.UpdateSQLite(query);
            query = " DELETE FROM Table_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE=" + idx.ToString();
            SQLiteEngine.StatementParser.UpdateSQLite(query);
            query = " DELETE FROM Table_TEMPLATE WHERE ID_TEMPLATE=" + idx.ToString();
            SQLiteEngine.StatementParser.UpdateSQLite(query);
            dlgRes = DialogResult.Yes;
            return true;
        }

        /// <summary>
        /// Writes the node's text into the single cycle parameter row of the template selected by
        /// ID_PARENT=2 and ID_CYCLE_PARAM=3.
        /// </summary>
        private void UpdateNameInCycleParam(TreeNode node)
        {
            int idx = (int)node.Tag;
            String newName = node.Text;
            CommonData.Setting.UpdateFields("TABLE_TEMPLATE_CYCLE_PARAM", "VALUE='" + SqlStr(newName) + "'", "ID_TEMPLATE=" + idx.ToString() + " AND (ID_PARENT=2) AND (ID_CYCLE_PARAM=3)");
        }

        /// <summary>
        /// Focus and selection in either tree make it the active tree and refresh the Delete
        /// button. The same test as btnDelNode_Click is used, so Delete is enabled exactly when it
        /// would act: an empty folder other than "..".
        /// </summary>
        private void tv1_GotFocus(object sender, EventArgs e)
        {
            sel_tv = tv1;
            selNode = sel_tv.SelectedNode;
            if (selNode != null)
            {
                btnDel.Enabled = (((int)selNode.Tag == -1) && (selNode.Text != "..") && (selNode.Nodes.Count == 0));
            }
        }

        private void tv2_GotFocus(object sender, EventArgs e)
        {
            sel_tv = tv2;
            selNode = sel_tv.SelectedNode;
            if (selNode != null)
            {
                btnDel.Enabled = (((int)selNode.Tag == -1) && (selNode.Text != "..") && (selNode.Nodes.Count == 0));
            }
        }

        private void tv1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            selNode = e.Node;
            sel_tv = tv1;
            if (selNode != null)
            {
                btnDel.Enabled = (((int)selNode.Tag == -1) && (selNode.Text != "..") && (selNode.Nodes.Count == 0));
            }
        }

        private void tv2_AfterSelect(object sender, TreeViewEventArgs e)
        {
            selNode = e.Node;
            sel_tv = tv2;
            if (selNode != null)
            {
                btnDel.Enabled = (((int)selNode.Tag == -1) && (selNode.Text != "..") && (selNode.Nodes.Count == 0));
            }
        }

        /// <summary>
        /// Loads into ds every source row a paste will need, and returns false if the node holds no
        /// objects. Scenario mode follows scenario → link rows → templates and in/out addresses →
        /// address elements; template mode uses the node ids as template ids. Both modes then load
        /// template parameters and the configurations the templates refer to. DataSet table lookups
        /// ignore case when only one table matches, so later code that reads "Table_SCN" finds
        /// "TABLE_SCN".
        /// </summary>
        private bool GetAllObjFromDB(ref DataSet ds, TreeNode Node)
        {
            String str_idx = "";
            GetAllIdxPack(Node, ref str_idx);
            if (str_idx.Length == 0)
                return false;
            
            String str_idx_templ = "";
            String query;
            SQLiteEngine.StatementParser.OpenDataBase(dbSource);

            if (typeObjEdit == cScnEdit)
            {
                query = "Select * FROM TABLE_SCN WHERE ID_SCN IN (" + str_idx + ")";
                SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_SCN");

                query = "Select * FROM TABLE_SCN_TEMPLATE_ADDRESS WHERE ID_SCN IN (" + str_idx + ")";
                SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_SCN_TEMPLATE_ADDRESS");

                String str_adr = "";
                foreach (DataRow dr in ds.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows)
                {
                    if (str_idx_templ.Length > 0)
                        str_idx_templ += ",";
                    str_idx_templ = str_idx_templ + dr["ID_TEMPLATE"];
                    
                    if (str_adr.Length > 0)
                        str_adr += ",";
                    // Both address columns of each link go into one id list. Example: links (out
                    // 4, in 5) and (out 6, in 7) give "4,5,6,7".
                    str_adr = str_adr + dr["ID_ADDRESS_OUT"] + ",";
                    str_adr = str_adr + dr["ID_ADDRESS_IN"];
                }
                
                query = "Select * FROM TABLE_ADDRESS WHERE ID_ADDRESS IN (" + str_adr + ")";
                SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_ADDRESS");
            
                query = "Select * FROM TABLE_ADDRESS_ELEM WHERE ID_ADDRESS IN (" + str_adr + ")";
                SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_ADDRESS_ELEM");
            }
            else if (typeObjEdit == cTemplEdit)
            {
                str_idx_templ = str_idx;
            }

            query = "Select * FROM TABLE_TEMPLATE WHERE ID_TEMPLATE IN (" + str_idx_templ + ")";
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_TEMPLATE");

            query = "Select * FROM TABLE_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE IN (" + str_idx_templ + ")";
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_TEMPLATE_CYCLE_PARAM");

            query = "Select * FROM TABLE_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE IN (" + str_idx_templ + ")";
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_TEMPLATE_MEAS_PARAM");
             
            int idx_cfg;
            String str_idx_cfg = "";
            ArrayList arr_list = new ArrayList();
            // Configuration ids are gathered without duplicates, and 0 or negative ids are
            // skipped, since they name no configuration row.
            foreach (DataRow dr in ds.Tables["TABLE_TEMPLATE"].Rows)
            {
                idx_cfg = Int32.Parse(dr["ID_CONFIG"].ToString());
                if (!arr_list.Contains(idx_cfg))
                    if (idx_cfg > 0)
                        arr_list.Add(idx_cfg);
            }

            for (int i = 0; i < arr_list.Count; i++)
            {
                if (str_idx_cfg != "")
                    str_idx_cfg += ",";
                str_idx_cfg += arr_list[i].ToString();
            }
            
            query = "Select * FROM TABLE_CONFIG WHERE ID_CONFIG IN (" + str_idx_cfg + ")";
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_CONFIG");

            query = "Select * FROM TABLE_CONFIG_PARAM WHERE ID_CONFIG IN (" + str_idx_cfg + ")";
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_CONFIG_PARAM");

            SQLiteEngine.StatementParser.CloseDataBase();
            return true;
        }

        /// <summary>
        /// Appends to str_idx, comma separated, the ids of every object in the subtree, descending
        /// into subfolders; a non-folder node contributes only its own id. Example: a folder
        /// holding an object with id 3 and a subfolder holding id 8 gives "3,8".
        /// </summary>
        private void GetAllIdxPack(TreeNode node, ref String str_idx)
        {
            if ((int)node.Tag == -1)
            {
                foreach (TreeNode tn in node.Nodes)
                {
                    if ((int)tn.Tag == -1)
                    {
                        GetAllIdxPack(tn, ref str_idx);
                    }
                    else
                    {
                        if (str_idx.Length > 0)
                            str_idx = str_idx + ",";
                        str_idx = str_idx + tn.Tag.ToString();
                    }
                }
            }
            else
            {
                if (str_idx.Length > 0)
                    str_idx = str_idx + ",";
                str_idx = str_idx + node.Tag.ToString();
            }
        }

        /// <summary>
        /// In scenario mode, looks up destination templates that share a name with a source
        /// template but have a different LASTUPDATES, and leaves them in ds as
        /// TABLE_TEMPLATE_EXISTS. It returns true in every case.
        /// </summary>
        private bool CheckAllObj(ref DataSet ds)
        {            
            String query;
            if (typeObjEdit == cScnEdit)
            {
                String tmpl_names = "";
                foreach (DataRow dr in ds.Tables["TABLE_TEMPLATE"].Rows)
                {
                    if (tmpl_names.Length > 0)
                        tmpl_names += " OR ";
                    tmpl_names = tmpl_names + "(NAME='" + SqlStr(dr["NAME"].ToString()) + "' AND LASTUPDATES!='" + SqlStr(dr["LASTUPDATES"].ToString()) + "')";
                }
                query = "Select * FROM TABLE_TEMPLATE WHERE " + tmpl_names;
                SQLiteEngine.StatementParser.ReturnResults(query, ref ds, "TABLE_TEMPLATE_EXISTS");

                if (ds.Tables["TABLE_TEMPLATE_EXISTS"].Rows.Count == 0)
                    return true;
            }

            return true;
        }

        /// <summary>
        /// Inserts each source template into the destination unless a template with the same S_GUID
        /// is already there. Either way, the link rows in ds are pointed at the template's
        /// destination id so scenarios copied later refer to it. A new template gets the next id,
        /// its configuration copied or matched first, and then its cycle and measurement parameter
        /// rows under the new id.
        /// </summary>
        private void CopyTemplateToDB(ref DataSet ds, String DestPath, String ExcludePath)
        {
            LastIndex = CommonData.Setting.GetMaxIdx("Table_TEMPLATE", "ID_TEMPLATE");
            foreach (DataRow dr in ds.Tables["Table_TEMPLATE"].Rows)
            {
                int prev_id = Int32.Parse(dr["ID_TEMPLATE"].ToString());
                String s_guid = dr["S_GUID"].ToString();
                String path = dr["NAME"].ToString();

                // An empty DestPath keeps the source name unchanged; scenario-mode paste uses this
                // for the templates a scenario needs.
                if (DestPath.Length > 0)
                {
                    int n = path.IndexOf(ExcludePath);
                    path = DestPath + path.Remove(n, ExcludePath.Length);
                }

                DataSet ds_old = new DataSet();
                String query="Select * FROM TABLE_TEMPLATE WHERE S_GUID='"+SqlStr(s_guid)+"'";
                SQLiteEngine.StatementParser.ReturnResults(query,ref ds_old,"TABLE_TEMPLATE_COPY");
                int id_templ = -1;   
                if (ds_old.Tables["TABLE_TEMPLATE_COPY"].Rows.Count > 0)
                {
                    id_templ = Int32.Parse(ds_old.Tables["TABLE_TEMPLATE_COPY"].Rows[0]["ID_TEMPLATE"].ToString());
                    // An existing template with the same GUID is reused: only the references in ds
                    // are changed, and nothing is inserted for it.
                    if (id_templ != prev_id)
                    {
                        UpdateID_Template(id_templ, prev_id, ref ds);
                    }

                    MessageBox.Show("Шаблон " + copyNode.Text + " уже существует. Копирование пропущено!","Внимение!", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
                else
                {                    
                    id_templ=LastIndex = LastIndex + 1;
                    UpdateID_Template(id_templ, prev_id, ref ds);
                    int ind_cfg = Int32.Parse(dr["ID_CONFIG"].ToString());
                    // CopyCfgToDB changes ind_cfg to the configuration id valid in the destination
                    // before the template row stores it.
                    CopyCfgToDB(ref ds, ref ind_cfg);
                    CommonData.Setting.InsertRow("Table_TEMPLATE", 
                        "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG",
                        id_templ.ToString() + ",'" + SqlStr(s_guid) + "','" + SqlStr(path) + "','" + SqlStr(dr["COMMENT"].ToString()) + "'," + dr["PROTECT"].ToString() + ",'" +
                        SqlStr(dr["LASTUPDATES"].ToString()) + "'," + ind_cfg.ToString());

                    foreach (DataRow dr2 in ds.Tables["TABLE_TEMPLATE_CYCLE_PARAM"].Rows)
                    {
                        if (Int32.Parse(dr2["ID_TEMPLATE"].ToString()) == prev_id)
                            CommonData.Setting.InsertRow("TABLE_TEMPLATE_CYCLE_PARAM", "ID_TEMPLATE,ID_PARENT,ID_CYCLE_PARAM,VALUE",
                        id_templ.ToString() + "," + dr2["ID_PARENT"].ToString() + "," + dr2["ID_CYCLE_PARAM"].ToString() + ",'" + SqlStr(dr2["VALUE"].ToString()) + "'");
                    }

                    foreach (DataRow dr2 in ds.Tables["TABLE_TEMPLATE_MEAS_PARAM"].Rows)
                    {
                        if (Int32.Parse(dr2["ID_TEMPLATE"].ToString()) == prev_id)
                            CommonData.Setting.InsertRow("TABLE_TEMPLATE_MEAS_PARAM", "ID_TEMPLATE,ID_PARAM,FLAGS,NORM_H,NORM_L",
                        id_templ.ToString() + "," + dr2["ID_PARAM"].ToString() + "," + dr2["FLAGS"].ToString() + ",'" +
                        SqlStr(dr2["NORM_H"].ToString()) + "','" + SqlStr(dr2["NORM_L"].ToString()) + "'");
                    }
                }
                
            }
        }
       
        /// <summary>
        /// Ensures the configuration idx_cfg from the source exists in the destination and changes
        /// idx_cfg to its destination id. 0 means no configuration and is left unchanged. A
        /// configuration with the same S_GUID is reused. Otherwise its TABLE_CONFIG and
        /// TABLE_CONFIG_PARAM rows are inserted under the next free id, with every other column
        /// copied as a quoted string.
        /// </summary>
        private void CopyCfgToDB(ref DataSet ds, ref int idx_cfg)
        {                      
            if (idx_cfg == 0)
                 return;

            string CfgName, LastUpdates, s_guid;
            GetCfgName(ds, idx_cfg, out CfgName, out LastUpdates, out s_guid);
               
            string tblName = "TABLE_CONFIG_COPY";
            int ind_cfg = 0;
            string query = "Select * FROM TABLE_CONFIG WHERE S_GUID='" + SqlStr(s_guid) + "'";
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, tblName);
            
            if (ds.Tables[tblName].Rows.Count > 0)
            {
                ind_cfg = Int32.Parse(ds.Tables[tblName].Rows[0]["ID_CONFIG"].ToString());
                idx_cfg = ind_cfg;
                return;
            }
            
            tblName = "TABLE_CONFIG_MAX_ID";
            query = "Select ID_CONFIG FROM TABLE_CONFIG";
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, tblName);
            // Next free id is one more than the largest existing id, and at least 1. Example: ids
            // 1, 4, 2 give 5; no rows give 1.
            int _ind_cfg = 1;
            int id_val;
            foreach (DataRow dr in ds.Tables[tblName].Rows)
            {
                id_val = Int32.Parse(dr["ID_CONFIG"].ToString());
                if (_ind_cfg <= id_val)
                    _ind_cfg = id_val + 1;
            }
            ind_cfg = _ind_cfg;

            tblName = "TABLE_CONFIG"; 
            if (ds.Tables.Contains(tblName))
            {
                foreach (DataRow dr in ds.Tables[tblName].Rows)
                {
                    if (idx_cfg == Int32.Parse(dr["ID_CONFIG"].ToString()))
                    {
                        String _val = "";
                        int k = 0;
                        foreach (DataColumn dc in ds.Tables[tblName].Columns)
                        {
                            if (k > 0)
                                _val += ",";
                            k++;
                            if (dc.ColumnName == "ID_CONFIG")
                                _val = _val + "'" + ind_cfg.ToString() + "'";
                            else
                                _val = _val + "'" + SqlStr(dr[dc].ToString()) + "'";
                        }
                        // An empty column list inserts values in the table's own column order,
                        // which matches the DataTable columns read by SELECT *.
                        CommonData.Setting.InsertRow(tblName, "", _val);
                    }
                }
            }

            tblName = "TABLE_CONFIG_PARAM";
            if (ds.Tables.Contains(tblName))
            {
                foreach (DataRow dr in ds.Tables[tblName].Rows)
                {
                    if (idx_cfg == Int32.Parse(dr["ID_CONFIG"].ToString()))
                    {
                        String _val = "";
                        int k = 0;
                        foreach (DataColumn dc in ds.Tables[tblName].Columns)
                        {
                            if (k > 0)
                                _val += ",";
                            k++;

                            if (dc.ColumnName == "ID_CONFIG")
                                _val = _val + "'" + ind_cfg.ToString() + "'";
                            else
                                _val = _val + "'" + SqlStr(dr[dc].ToString()) + "'";
                        }
                        CommonData.Setting.InsertRow(tblName, "", _val);
                    }
                }
            }
            idx_cfg = ind_cfg;
        }

        /// <summary>
        /// Returns the name, LASTUPDATES and GUID of configuration idx_cfg from ds, or empty
        /// strings if it is not there.
        /// </summary>
        private void GetCfgName(DataSet ds, int idx_cfg, out String CfgName, out String LastUpdates, out String s_guid)
        {
            CfgName = "";
            LastUpdates = "";
            s_guid = "";
            foreach (DataRow dr in ds.Tables["TABLE_CONFIG"].Rows)
            {
                if (Int32.Parse(dr["ID_CONFIG"].ToString()) == idx_cfg)
                {
                    CfgName = dr["NAME"].ToString();
                    LastUpdates = dr["LASTUPDATES"].ToString();
                    s_guid = dr["S_GUID"].ToString();
                    break;
                }
            }
        }

        /// <summary>
        /// Rewrites fieldName from prevID to newID in every row of tblName whose originally loaded
        /// value is prevID. Example: template 3 mapped to 10, then template 10 mapped to 11: the
        /// row loaded as 3 keeps 10.
        /// </summary>
        private void UpdateID(int newID, int prevID, String tblName, String fieldName, ref DataSet ds)
        {
            foreach (DataRow dr in ds.Tables[tblName].Rows)
            {
                // Rows are matched by the ID read from the source, so one already given a new ID
                // that equals a later source ID is not rewritten again.
                if (Int32.Parse(dr[fieldName, DataRowVersion.Original].ToString()) == prevID)
                {
                    dr[fieldName] = newID;
                }
            }
        }

        /// <summary>
        /// Only scenario mode has link rows that refer to templates, so template mode changes
        /// nothing.
        /// </summary>
        private void UpdateID_Template(int newID, int prevID, ref DataSet ds)
        {
            if (typeObjEdit == cScnEdit)
            {
                UpdateID(newID, prevID, "Table_SCN_TEMPLATE_ADDRESS", "ID_TEMPLATE", ref ds);
            }
        }

        /// <summary>
        /// Reuses a destination address row whose LIST_ELEM and VALUE match and whose id differs
        /// from the source id; otherwise it inserts the address under the next id together with its
        /// element rows. Either way, both address columns of the link rows in ds are pointed at the
        /// resulting id. A destination row equal in content and id to the source is not matched, so
        /// that case inserts a new address.
        /// </summary>
        private void CopyAddressToDB(ref DataSet ds)
        {
            LastIndex = CommonData.Setting.GetMaxIdx("Table_ADDRESS", "ID_ADDRESS");
            foreach (DataRow dr in ds.Tables["Table_ADDRESS"].Rows)
            {
                int prev_id = Int32.Parse(dr["ID_ADDRESS"].ToString());

                DataSet ds_old = new DataSet();
                string query = "Select * FROM TABLE_ADDRESS " +
                " WHERE LIST_ELEM='" + SqlStr(dr["LIST_ELEM"].ToString()) + "' AND VALUE='" + SqlStr(dr["VALUE"].ToString()) + "' AND ID_ADDRESS<>" + prev_id.ToString();
                SQLiteEngine.StatementParser.ReturnResults(query, ref ds_old,"TABLE_ADDRESS_COPY");
                
                int id_address = -1;               
                if (ds_old.Tables["TABLE_ADDRESS_COPY"].Rows.Count > 0)
                {
                    id_address = Int32.Parse(ds_old.Tables["TABLE_ADDRESS_COPY"].Rows[0]["ID_ADDRESS"].ToString());
                    UpdateID_Address(id_address, prev_id, ref ds);
                }
                else
                {
                id_address = LastIndex = LastIndex + 1;
                UpdateID_Address(id_address, prev_id,ref ds);
                CommonData.Setting.InsertRow("Table_ADDRESS", "ID_ADDRESS,LIST_ELEM,VALUE",
                    id_address.ToString() + ",'" + SqlStr(dr["LIST_ELEM"].ToString()) + "','" + SqlStr(dr["VALUE"].ToString()) + "'");

                foreach (DataRow dr2 in ds.Tables["TABLE_ADDRESS_ELEM"].Rows)
                {
                    if (Int32.Parse(dr2["ID_ADDRESS"].ToString()) == prev_id)
                        CommonData.Setting.InsertRow("TABLE_ADDRESS_ELEM", "ID_ADDRESS,ID_ELEM_ADR,VALUE",
                        id_address.ToString() + "," + dr2["ID_ELEM_ADR"].ToString() + ",'" + SqlStr(dr2["VALUE"].ToString()) + "'");
                }
                }                
            }
        }

        /// <summary>
        /// A link refers to addresses through two columns, so both are remapped.
        /// </summary>
        private void UpdateID_Address(int newID, int prevID,ref DataSet ds)
        {
            UpdateID(newID, prevID, "Table_SCN_TEMPLATE_ADDRESS", "ID_ADDRESS_IN", ref ds);
            UpdateID(newID, prevID, "Table_SCN_TEMPLATE_ADDRESS", "ID_ADDRESS_OUT", ref ds);
        }

        /// <summary>
        /// Inserts each scenario not already present by S_GUID in the destination, under the next
        /// id and with its name moved under DestPath. Its link rows from ds follow it, with the new
        /// scenario id written in directly and the template and address ids already remapped by the
        /// earlier steps. A scenario already present is skipped together with its links.
        /// </summary>
        private void CopyScnToDB(ref DataSet ds, String DestPath, String ExcludePath)
        {
            LastIndex = CommonData.Setting.GetMaxIdx("Table_SCN", "ID_SCN");
            foreach (DataRow dr in ds.Tables["Table_SCN"].Rows)
            {
                int prev_id = Int32.Parse(dr["ID_SCN"].ToString());
                String s_guid = dr["S_GUID"].ToString();
                String path = dr["NAME"].ToString();

                if (DestPath.Length > 0)
                {
                    int n = path.IndexOf(ExcludePath);
                    path = DestPath + path.Remove(n, ExcludePath.Length);
                }

                DataSet ds_old = new DataSet();
                String query = "Select * FROM TABLE_SCN WHERE S_GUID='" + SqlStr(s_guid) + "'";
                SQLiteEngine.StatementParser.ReturnResults(query, ref ds_old, "TABLE_SCN_COPY");
                int id_scan = -1;
                if (ds_old.Tables["TABLE_SCN_COPY"].Rows.Count > 0)
                {
                    id_scan = Int32.Parse(ds_old.Tables["TABLE_SCN_COPY"].Rows[0]["ID_SCN"].ToString());
                    MessageBox.Show("Сценарий " + copyNode.Text + " уже существует. Копирование пропущено!", "Внимение!", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
                else
                {
                    id_scan = LastIndex = LastIndex + 1;
                    CommonData.Setting.InsertRow("Table_SCN",
                        "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES",
                        id_scan.ToString() + ",'" + SqlStr(s_guid) + "','" + SqlStr(path) +
                        "','" + SqlStr(dr["COMMENT"].ToString()) + "'," + dr["PROTECT"].ToString() + ",'" + SqlStr(dr["LASTUPDATES"].ToString()) + "'");
                    
                    foreach (DataRow dr2 in ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows)
                    {
                        if (Int32.Parse(dr2["ID_SCN"].ToString()) == prev_id)
                            CommonData.Setting.InsertRow("Table_SCN_TEMPLATE_ADDRESS",
                            "ID_SCN,ID_TEMPLATE,ID_ADDRESS_OUT,ID_ADDRESS_IN,NUM_CYCLE",id_scan.ToString() + "," +
                            dr2["ID_TEMPLATE"].ToString() + "," + dr2["ID_ADDRESS_OUT"].ToString() + "," +
                            dr2["ID_ADDRESS_IN"].ToString() + "," + dr2["NUM_CYCLE"].ToString());
                    }
                                       
                }
            }
        }

        /// <summary>
        /// Remaps scenario ids in the link rows held in ds.
        /// </summary>
        private void UpdateID_Scn(int newID, int prevID, ref DataSet ds)
        {
            UpdateID(newID, prevID, "Table_SCN_TEMPLATE_ADDRESS", "ID_SCN", ref ds);           
        }

        /// <summary>
        /// Depth-first search for the node whose FullPath equals TextExpand. The match is expanded
        /// and exit is set, and as the recursion unwinds, each ancestor on the path is expanded
        /// before returning. Children are searched before the node's own path is compared, and the
        /// search ends at the first match.
        /// </summary>
        private void GetNodeExpand(TreeNode node, String TextExpand, ref bool exit)
        {
            foreach (TreeNode tn in node.Nodes)
            {

                if (tn.Nodes.Count > 0)
                    GetNodeExpand(tn, TextExpand, ref exit);

                if (exit)
                {
                    tn.Expand();
                    return;
                }

                if (tn.FullPath == TextExpand)
                {
                    tn.Expand();
                    exit = true;
                    return;
                }                
            }
        }

        /// <summary>
        /// Makes a value fit inside a single-quoted SQL literal by doubling each quote, so it's
        /// becomes it''s. Null becomes an empty string.
        /// </summary>
        private static string SqlStr(string value)
        {
            if (value == null)
                return "";
            return value.Replace("'", "''");
        }
	}
}
