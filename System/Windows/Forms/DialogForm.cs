/*
 * Shows a Windows CE dialog with a tree of folders and stored records (scenarios, templates or
 * configurations), in which the user opens a record, picks a name to save under, or reorganizes
 * the tree together with its database rows. Folder nodes carry Tag -1, record nodes carry the
 * record's integer ID, and record text has the form "name/value", split at the first '/'. The mode
 * given to the constructor (read, save or edit) decides which controls appear and what selection,
 * the toolbar and the action picture do, while the object type decides which tables are touched.
 * Edit-mode delete, cut-paste, copy-paste and folder rename run inside StatementParser
 * transactions through Setting helpers, and they keep each row's NAME equal to the record's tree
 * path. The outcome reaches the caller through NameObj, ID and dlgRes, which Closing copies into
 * DialogResult.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices.API;
using static System.Runtime.InteropServices.API.APIsStructs;
using SQLiteEngine;
using CommonData;

namespace System.Windows.Forms
{
    
    /// <summary>
    /// Apart from the controls, the form's state is the mode (bRead), the object type
    /// (typeObjEdit), the selected, copied and cut nodes, the running LastIndex used to number
    /// copied records, and the Edited_Lost flag that controls the inline rename box.
    /// </summary>
    public class DialogForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Mode values are passed as iReadOnly and kept in bRead: 1 opens an existing record, 0
        /// picks a name to save under, and 2 edits the tree and the database. cSave shares the
        /// value 0 with cScnEdit, but the two sets are only compared against different fields.
        /// </summary>
        public const int cRead = 1;
        public const int cSave = 0;
        public const int cEdit = 2;
        /// <summary>
        /// Object-type values are kept in typeObjEdit. They choose the SCN, TEMPLATE or CONFIG
        /// tables in GetLastIndex, CopyRec, CutRec, DelRec and UpdateNameObj. Any value other than
        /// 0 or 1 falls through to the configuration tables.
        /// </summary>
        public const int cScnEdit = 0;
        public const int cTemplEdit = 1;
        public const int cCfgEdit = 2;

        /// <summary>
        /// Node that every toolbar action works from. In read mode it follows only record nodes, so
        /// selecting a folder leaves the earlier record as the one that Open returns.
        /// </summary>
        public TreeNode selNode;
        /// <summary>
        /// Node on the clipboard. Paste replaces it with a fresh clone and inserts that clone, so
        /// afterwards it refers to the pasted node, and a later paste clones that node.
        /// </summary>
        public TreeNode copyNode;
        /// <summary>
        /// Original node of a pending cut. Paste removes it once the database rows are renamed.
        /// Null means the clipboard holds a plain copy.
        /// </summary>
        public TreeNode cutNode;
        /// <summary>
        /// Result for the caller. In read mode it is the chosen node's text. In save mode it is the
        /// target folder's full path, a backslash, then the typed name.
        /// </summary>
        public string NameObj;
        /// <summary>
        /// Result for the caller: the opened record's ID, the existing record's ID when the user
        /// agreed to overwrite it, or -2 when the save name is new.
        /// </summary>
        public int ID;
        /// <summary>
        /// Copied into DialogResult on closing. It starts as No, becomes Yes after any committed
        /// database change, and becomes OK or Cancel from open and save.
        /// </summary>
        private DialogResult dlgRes;
        /// <summary>
        /// Current mode (cRead, cSave or cEdit). The parameterless constructor leaves it at 0,
        /// which equals cSave.
        /// </summary>
        private int bRead;
        private int typeObjEdit;
        /// <summary>
        /// Highest ID in the current object table, loaded once by GetLastIndex. Each copied record
        /// takes the next value: with a maximum of 41, two copied records get 42 and 43.
        /// </summary>
        private int LastIndex;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        internal System.Windows.Forms.ImageList plusMinusImageList_16x16;
        private System.Windows.Forms.TreeView tv;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox NameBox;
        private System.Windows.Forms.ImageList imageList_16x16;
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ToolBarButton btnAdd;
        private System.Windows.Forms.ToolBarButton btnEdit;
        private System.Windows.Forms.ToolBarButton btnDel;
        private System.Windows.Forms.ToolBarButton toolBarButton4;
        private System.Windows.Forms.ToolBarButton btnCopy;
        private System.Windows.Forms.ToolBarButton btnCut;
        private System.Windows.Forms.ToolBarButton btnPaste;
        private System.Windows.Forms.PictureBox pBox_Save;
        private System.Windows.Forms.PictureBox pBox_Open;
        internal System.Windows.Forms.ImageList plusMinusImageList_24x24;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton btnClose;
        private System.Windows.Forms.ImageList imageList_24x24;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// While true, losing focus hides the rename box. txtBox_KeyPress clears it on every key,
        /// so once typing has started the box stays up until Enter succeeds.
        /// </summary>
        private bool Edited_Lost = true;

        // Конструктор по умолчанию
        public DialogForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // The soft input panel is created here, not in InitializeComponent, and its
            // EnabledChanged handler re-lays the tree around the keyboard.
            inputPanel1 = new InputPanel();
            inputPanel1.EnabledChanged += new EventHandler(inputPanel1_EnabledChanged);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            // Uses the 24-pixel image lists when the system small icon is 24 wide and the 16-pixel
            // lists otherwise. Each pair holds the same number of images (nine for the toolbar,
            // two for the tree), so the image indices set on buttons and nodes work with either
            // size.
            if (Resolution.SmallIconSize.Width == 24)
            {
                toolBar1.ImageList = imageList_24x24;
                tv.ImageList = plusMinusImageList_24x24;
            }
            else
            {
                toolBar1.ImageList = imageList_16x16;
                tv.ImageList = plusMinusImageList_16x16;
            }
            tv.Font = Resolution.Font;

            // Nothing is selected or on the clipboard at start, and this constructor leaves bRead
            // at its default 0.
            selNode = null;
            copyNode = null;
            cutNode = null;
        }
        /// <summary>
        /// Main constructor. NameMessage becomes the caption, iReadOnly the mode, tvc the root node
        /// shown in the tree, NameItem the initial "name/value" text for save mode, and typeObj the
        /// object type that selects the database tables.
        /// </summary>
        public DialogForm(string NameMessage, int iReadOnly, TreeNode tvc, string NameItem, int typeObj)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Double-click opens a record only in read mode; in the other modes the handler is
            // never attached.
            if (iReadOnly == cRead)
            {
                this.tv.DoubleClick += new EventHandler(tv_DoubleClick);
            }
            inputPanel1 = new InputPanel();
            inputPanel1.EnabledChanged += new EventHandler(inputPanel1_EnabledChanged);

            if (Resolution.SmallIconSize.Width == 24)
            {
                toolBar1.ImageList = imageList_24x24;
                tv.ImageList = plusMinusImageList_24x24;
            }
            else
            {
                toolBar1.ImageList = imageList_16x16;
                tv.ImageList = plusMinusImageList_16x16;
            }
            tv.Font = Resolution.Font;
            NameBox.Font = Resolution.Font;

            // Sizes the panel to hold the name box above the value label plus 4 pixels. At the
            // designer sizes this is 23 + 25 + 4 = 52.
            panel1.Height = NameBox.Height+label1.Height+4;
            label1.Left= NameBox.Left;
            label1.Width = NameBox.Width;

            selNode = null;
            copyNode = null;
            cutNode = null;

            this.Text = NameMessage;
            typeObjEdit = typeObj;
            // The action picture is a square as tall as the name box, placed 2 pixels right of it.
            // The open picture takes the same bounds, and each mode shows at most one of the two.
            pBox_Save.Left = NameBox.Bounds.Right+2;
            pBox_Save.Height = NameBox.Height;
            pBox_Save.Width = NameBox.Height;
            pBox_Save.Top = NameBox.Top;

            pBox_Open.Bounds= pBox_Save.Bounds;

            string NameItemLabel="";
            string NameItemValue ="";
            // Splits at the first '/': "Test/abc" gives label "Test" and value "abc". Without a
            // '/', the whole text becomes the label and the value stays empty.
            int ii = NameItem.IndexOf('/');
            if(ii>-1)
            {
                NameItemLabel = NameItem.Substring(0,ii);
                NameItemValue = NameItem.Substring(ii+1);
            }
            else
            {
                NameItemLabel = NameItem;
            }
            
            // Configures controls per mode. Only save mode shows the given name, because only
            // there is the name box the user's input.
            switch (iReadOnly)
			{ 
						// Только чтение
				case cRead:
                    NameBox.ReadOnly = true;
                    NameBox.Text = "";
                    label1.Text = "";
                    pBox_Save.Visible = false;
                    pBox_Open.Visible =true;
                    panel1.Visible = true;
 
                    // Hides every toolbar button except index 8 (close). Read mode then works only
                    // through selection, double-click and the open picture.
                    for (int i1 = 0; i1 < toolBar1.Buttons.Count; i1++)
                    {
                        if (i1 != 8)
                            toolBar1.Buttons[i1].Visible = false;
                    }
                   break;
					// Запись
				case cSave:
                    NameBox.ReadOnly = false;
                    NameBox.Text = NameItemLabel;
                    label1.Text = NameItemValue;
                    pBox_Save.Visible = true;
                    pBox_Open.Visible = false;
                    panel1.Visible = true;

                    for (int i1 = 0; i1 < toolBar1.Buttons.Count; i1++)
                    {
                        if (i1 != 8)
                            toolBar1.Buttons[i1].Visible = false;
                    }
                    // Save mode shows add, edit and delete again so the user can create or remove
                    // folders before saving. Copy, cut and paste stay hidden.
                    btnAdd.Visible = true;
                    btnEdit.Visible = true;
                    btnDel.Visible = true;
                    break;
                // Edit mode keeps the full toolbar and hides the name panel. Paste stays disabled
                // until a Copy or Cut fills the clipboard.
                case cEdit:
                    NameBox.ReadOnly = false;
                    NameBox.Text = "";
                    label1.Text = "";
                    pBox_Save.Visible = false;
                    pBox_Open.Visible = false;
                    panel1.Visible = false;
                    btnPaste.Enabled = false;
                    break;
			}

            // Adds the caller's node itself rather than a copy, so every tree change made here,
            // including the Clear in Closing, acts on the caller's nodes.
            bRead = iReadOnly;
            tv.Nodes.Clear();
            tv.Nodes.Add(tvc);

            // Must follow the assignment of typeObjEdit, because the table whose maximum ID is
            // read is chosen from it.
            GetLastIndex();
            // Closing without opening, saving or changing anything reports No.
            dlgRes = DialogResult.No;
        }
        private void tv_DoubleClick(object sender, EventArgs e)
        {
            // Folders (Tag -1) and an empty selection are ignored, so only a record can be opened
            // by double-click.
            if (bRead == cRead && tv.SelectedNode!=null && (int)tv.SelectedNode.Tag != -1)
            {
                this.btnOpen_Click(sender, e);
            }
        }
        /// <summary>
        /// Handles a new selection according to the mode. It fills the name box and value label
        /// from a record's "name/value" text and sets which toolbar buttons apply. A record whose
        /// text has no '/' leaves both fields empty here, unlike the constructor.
        /// </summary>
        private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            string NameItemLabel="";
            string NameItemValue ="";
            if ((int)e.Node.Tag != -1)
            {
                int ii = e.Node.Text.IndexOf('/');
                if(ii>-1)
                {
                    NameItemLabel = e.Node.Text.Substring(0,ii);
                    NameItemValue = e.Node.Text.Substring(ii+1);
                }
            }

            switch (bRead)
			{ 
						// Только чтение
				case cRead:
                    // In read mode folders change nothing, so NameBox and selNode keep the last
                    // selected record.
                    if ((int)e.Node.Tag != -1)
                    {
                        NameBox.Text = NameItemLabel;
                        label1.Text = NameItemValue;
                        selNode = e.Node;
                    }
                   break;
					// Запись
				case cSave:
                    if ((int)e.Node.Tag != -1)
                    {
                        NameBox.Text = NameItemLabel;
                        label1.Text = NameItemValue;
                    }
                    // In save mode any node becomes selNode, so the target may be a folder. A
                    // record's text is still shown, so the user can save over it by name.
                    selNode = e.Node;
                    // Delete is allowed only for an empty folder other than "..", and rename only
                    // for an empty folder. Save-mode deletion removes folders from the tree
                    // without touching the database.
                    btnDel.Enabled = (((int)selNode.Tag == -1) && selNode.Text!=".." && (selNode.Nodes.Count == 0))? true : false;
                    btnEdit.Enabled = (((int)e.Node.Tag == -1) && (e.Node.Nodes.Count == 0)) ? true : false;
                    break;
                case cEdit:
                    // Edit mode allows deletion of anything except "..". Records and non-empty
                    // folders are then deleted from the database as well.
                    selNode = e.Node;
                    btnDel.Enabled = (selNode.Text != "..");
                    break;
			}
            tv.Focus();
        }

        private void DialogForm_Activated(object sender, EventArgs e)
        {
            // Each activation selects and expands the first root node. When this changes the
            // selection, AfterSelect runs and resets selNode and the buttons to that root.
            if (tv.Nodes.Count > 0)
            {
                tv.SelectedNode = tv.Nodes[0];
                tv.Nodes[0].Expand();
            }
            tv.Focus();
        }

        #region inputPanel1_EnabledChanged
        /// <summary>
        /// Re-lays the form when the soft keyboard opens or closes. With the keyboard up, the tree
        /// is docked to the top with a fixed height and the name panel sits directly beneath it,
        /// above the keyboard.
        /// </summary>
        private void inputPanel1_EnabledChanged(object sender, EventArgs e)
        {
            switch (bRead)
			{ 
						// Только чтение
				case cRead:
                    if (inputPanel1.Enabled)
                    {
                        this.tv.Dock = DockStyle.Top;
                        // Example: client height 480, keyboard 80, panel 52, toolbar 24 gives 480
                        // − 80 − 52 − 24 − 2 = 322 pixels for the tree.
                        this.tv.Height = this.ClientSize.Height - inputPanel1.Bounds.Height -this.panel1.Height - this.toolBar1.Height - 2;
                        this.panel1.Dock = DockStyle.Top;
                    }
                    else
                    {
                        // With the keyboard gone, the panel goes back to the bottom and the tree
                        // fills the remaining space.
                        this.panel1.Dock = DockStyle.Bottom;
                        this.tv.Dock = DockStyle.Fill;
                    }
					break;
					// Запись
				case cSave:
                    if (inputPanel1.Enabled)
                    {
                        this.tv.Dock = DockStyle.Top;
                        this.tv.Height = this.ClientSize.Height - inputPanel1.Bounds.Height - this.panel1.Height - this.toolBar1.Height - 2;
                        this.panel1.Dock = DockStyle.Top;
                    }
                    else
                    {
                        this.panel1.Dock = DockStyle.Bottom;
                        this.tv.Dock = DockStyle.Fill;
                    }
					break;
                case cEdit:
                    if (inputPanel1.Enabled)
                    {
                        this.tv.Dock = DockStyle.Top;
                        // Edit mode leaves the panel height out of the sum because the panel is
                        // hidden in that mode.
                        this.tv.Height = this.ClientSize.Height - inputPanel1.Bounds.Height - this.toolBar1.Height - 2;
                        this.panel1.Dock = DockStyle.Top;
                    }
                    else
                    {
                        this.panel1.Dock = DockStyle.Bottom;
                        this.tv.Dock = DockStyle.Fill;
                    }
                    break;
			}
        }
        #endregion

        private void DialogForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Hides the keyboard and empties the tree, then passes dlgRes on. Every way of
            // closing, including the close button, therefore reports the last recorded outcome.
            inputPanel1.Enabled = false;
            tv.Nodes.Clear();
            this.DialogResult = dlgRes;
        }

        private void btn_AddNode_Click(object sender, System.EventArgs e)
        {
            // Adds an empty folder node under the selected folder, or beside a selected record,
            // and opens the rename box on it at once.
            if (selNode != null)
            {
                if ((int)selNode.Tag != -1)
                {
                    // A record cannot hold children, so the new folder goes into the record's
                    // parent.
                    selNode = selNode.Parent;
                }

				TreeNode addNode = selNode.Nodes.Add("");
                // Tag -1 and image 1 mark the node as a folder, matching the designer's folder
                // nodes.
                addNode.Tag = -1;
                addNode.ImageIndex = 1;
                addNode.SelectedImageIndex = 1;
                selNode.Expand();
                tv.SelectedNode = addNode;
                addNode.EnsureVisible();
                // Lets the pending expand, select and scroll messages run, so the node's Bounds
                // are current when Edited_Click positions the rename box.
                Application.DoEvents();
                Edited_Click(sender, e);
            }
        }

        private void btnDelNode_Click(object sender, System.EventArgs e)
        {
            // ".." is never deleted. In save mode only folders are removed, and from the tree
            // alone. In edit mode the database rows go first inside a "Del_Row" transaction, and
            // the node is removed from the tree afterwards.
            if (selNode != null && selNode.Text != "..")
            {
                TreeNode selNodeSave = selNode;
                
                TreeNode nextNode;
                if (bRead == cSave)
                {
					// In save mode a record is left in place; only a folder is detached from the
					// tree, and no database call is made.
					if((int)selNode.Tag == -1)
					{
						// если папка и не считанна БД пустая
						nextNode = selNode.Parent;
						selNode.Remove();
						if (nextNode != null)
						{
							tv.SelectedNode = nextNode;
							selNode = nextNode;
                            // Re-evaluates Delete for the parent, which may now be an empty folder
                            // that can itself be deleted.
                            btnDel.Enabled = (((int)selNode.Tag == -1) && selNode.Text != ".." && (selNode.Nodes.Count == 0)) ? true : false;
						}                        
					}
                }
                // create and edit
                bool Pr = true;
                // Pr starts true and is only set false when deletion of a record is refused or
                // declined.
                if (bRead == cEdit)
                {
                    if ((int)selNode.Tag == -1) // это папка - нужно удалить все дочерние объекты
                    {
                        try
                        {
                            // DelPack walks the folder depth-first and stops at the first record
                            // that cannot be deleted. A false result rolls back every row deleted
                            // before it, and the node stays in the tree.
                            StatementParser.BeginTransaction("Del_Row");
                            Pr = DelPack(selNode, ref Pr);
                            if (Pr == false)
                            {
                                StatementParser.RollBackTransaction("Del_Row");
                                selNode = selNodeSave;
                            }
                            else
                            {
                                StatementParser.CommitTransaction("Del_Row");
                            }
                        }
                        catch
                        {
                            StatementParser.RollBackTransaction("Del_Row");
                        }
                    }
                    else
                    {
                        try
                        {
                            StatementParser.BeginTransaction("Del_Row");
                            // A single record goes through DelRec, which may ask the user about
                            // linked scenarios or results before deleting.
                            Pr = DelRec(selNode, ref Pr);
                            if (Pr == false)
                            {
                                StatementParser.RollBackTransaction("Del_Row");
                            }
                            else
                            {
                                StatementParser.CommitTransaction("Del_Row");    
                            }
                            selNode = selNodeSave;
                        }
                        catch
                        {
                            StatementParser.RollBackTransaction("Del_Row");
                            selNode = selNodeSave;
                        }
                        
                    }
                    // The node and its subtree leave the tree only while Pr is true, and the
                    // parent becomes the selection.
                    if (Pr)
                    {
                        nextNode = selNode.Parent;
                        selNode.Remove();
                        if (nextNode != null)
                        {
                            tv.SelectedNode = nextNode;
                            selNode = nextNode;
                        }
                    }
                }
            }
        }

        private void Edited_Click(System.Object sender, System.EventArgs e)
        {
            // Only folders can be renamed, and ".." is excluded. Records keep the name they were
            // saved under.
            if (selNode != null && selNode.Text!="..")
            {
                if ((int)selNode.Tag == -1)
                {
                    // RECT only carries the node's coordinates here; no API call uses it.
                    RECT rect = new RECT();
                    rect.top = 0;
                    // The node gives its own rectangle, the text area only, so the box lines up
                    // with the label.
                    Rectangle b = selNode.Bounds;
                    rect.left = b.Left; rect.top = b.Top; rect.bottom = b.Bottom;

                    TextBox textBox2 = new TextBox();
                    textBox2.Parent = this;
                    // The box belongs to the form, so the node's tree-relative bounds are shifted
                    // by the tree's position. Its width runs to 5 pixels short of the tree's
                    // client right edge: node left 30, tree left 0 and client right 640 give 605.
                    textBox2.Bounds = new System.Drawing.Rectangle(rect.left + tv.Left, rect.top + tv.Top, tv.ClientRectangle.Right - rect.left - tv.Left - 5, rect.bottom - rect.top);
                    textBox2.Text = selNode.Text;
                    textBox2.SelectAll();
                    textBox2.BringToFront();
                    // Enter commits through txtBox_KeyPress. Losing focus before any key is typed
                    // cancels through EditLostFocus.
                    textBox2.LostFocus += new EventHandler(this.EditLostFocus);
                    textBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtBox_KeyPress);

                    textBox2.Font = Resolution.Font;

                    textBox2.Show();
                    textBox2.Focus();
              

                    // The tree is disabled while the box is open so the selection cannot change
                    // under it. Commit or cancel enables it again.
                    tv.Enabled = false;
                }
            }
        }
        private void txtBox_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            Edited_Lost = false;
            // Enter (13) commits the new folder name.
            if (e.KeyChar == 13)
            {
                string NodeName = ((TextBox)sender).Text;
                if (selNode != null)
				{
                    // A root folder has no siblings and skips the check. Otherwise -1 means no
                    // other folder among the siblings has this name; records with the same text do
                    // not count.
                    int ID = (selNode.Parent == null) ? -1 : CheckNodes(selNode.Parent, NodeName, true, selNode);
                    if (ID == -1)
                    {
                        tv.Enabled = true;
                        ((TextBox)sender).Visible = false;
                        Edited_Lost = true;
                        if (selNode != null)
                        {
                            // selNode.Text takes the text as typed, and only afterwards are the
                            // database names rewritten from the new path.
                            selNode.Text = ((TextBox)sender).Text;
                        }
                        // Rewrites the database NAME of every record under the renamed folder,
                        // because those names hold the full tree path.
                        UpdateNameObj(selNode);
                    }
                    else
                    {
                        TreeNode NodeSave = selNode;
                        // Edited_Lost stays false so the focus taken by the message box does not
                        // hide the editor. The box gets focus back for another try.
                        Edited_Lost = false;
                        MessageBox.Show(@"Объект " + NodeName + " уже существует.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        ((TextBox)sender).Focus();
                        tv.SelectedNode = NodeSave;
                        selNode = NodeSave;
                        return;
                    }
                }
            }
            // Символ "/" запрещан для ввода
            if (e.KeyChar == 47)
            {
                // '/' separates name and value in node text, so it is swallowed before it reaches
                // the box.
                e.Handled = true;
            }
        }
  
		private void EditLostFocus(object sender, System.EventArgs e) 
		{
            // Runs only when no key has been typed since the box opened. The box is hidden, not
            // disposed, and stays a child of the form.
            if (Edited_Lost == true)
            {
                tv.Enabled = true;
                ((TextBox)sender).Visible = false;
            }
		}


        private void btnSave_Click(object sender, System.EventArgs e)
        {
            TreeNode nodeSave =null;
            // The target folder is the selected folder or the parent of a selected record. A
            // record at the root has no parent, so the method returns without closing.
            if (Convert.ToInt32(selNode.Tag) == -1)
            {
                nodeSave = selNode;
            }
            else
            {
                nodeSave = selNode.Parent;
            }
            if (nodeSave == null)
                return;
            // With folder path "Root\Tests" and name "Run", NameObj becomes "Root\Tests\Run".
            NameObj = nodeSave.FullPath + "\\" + NameBox.Text;
            // A match needs the whole "name/value" text of a record among the folder's direct
            // children to be equal: name "Run" and value "abc" look for "Run/abc". An empty value
            // makes the search text end in "/".
            ID = CheckNodes(nodeSave, NameBox.Text + "/" + label1.Text, false, null);
            if (ID == -1)
            {
                // -2 tells the caller the name is new. Setting DialogResult closes the modal form.
                ID = -2;
                dlgRes = DialogResult.OK;
                this.DialogResult = dlgRes;
            }
            else if(MessageBox.Show( "Объект " + NameBox.Text + " уже существует. Перезаписать?", "Предупреждение", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1)==DialogResult.Yes)
            {
                // On Yes, ID keeps the existing record's ID so the caller overwrites that record.
                // On No the dialog stays open.
                nodeSave.Expand();
                dlgRes = DialogResult.OK;
                this.DialogResult = dlgRes;
            }
        }
        /// <summary>
        /// Searches only Node_parent's direct children and skips Excl. With dir true it returns 1
        /// when a folder has exactly this text. With dir false it returns the Tag of the first
        /// record with this text. Otherwise it returns -1, and nodes of the other kind with the
        /// same text are passed over. Callers only compare the result against -1, except
        /// btnSave_Click, which keeps the record ID.
        /// </summary>
        private int CheckNodes(TreeNode Node_parent, string Name, bool dir, TreeNode Excl)
        {
            // проверим на наличие объекта в данной папке            
            for (int i = 0; i < Node_parent.Nodes.Count; i++)
            {
                if (Node_parent.Nodes[i] != Excl)
                {
                    string tx = Node_parent.Nodes[i].Text;
                    if (tx == Name)
                    {
                        if (dir)
                        {
                            if ((int)Node_parent.Nodes[i].Tag == -1)
                                return 1;
                        }
                        else
                        {
                            if ((int)Node_parent.Nodes[i].Tag != -1)
                                return (int)Node_parent.Nodes[i].Tag;
                        }
                    }
                }
            }
            return -1;
        }

        private void btnAction_Click(object sender, EventArgs e)
        {
            // The picture beside the name box opens in read mode and saves in save mode. Edit mode
            // hides both pictures, so this does nothing there.
            if (bRead == cRead)
                btnOpen_Click(sender, e);
            if (bRead == cSave)
                btnSave_Click(sender, e);
        }
        private void btnOpen_Click(object sender, System.EventArgs e)
        {
            // The root has no parent, so choosing it, or having no selection, sets Cancel and
            // closes. NameObj gets the node's full text, including any "/value" part.
            if (selNode != null && selNode.Parent != null)
            {
                NameObj = selNode.Text;
                ID = (int)selNode.Tag;
                dlgRes = DialogResult.OK;
                this.DialogResult = dlgRes;
            }
            else
            {
                dlgRes = DialogResult.Cancel;
                this.DialogResult = dlgRes;
            }
        }

        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // The indices follow the order in which InitializeComponent adds the buttons. 3 and 7
            // are separators and have no case.
            switch (this.toolBar1.Buttons.IndexOf(e.Button))        
            {
                case 0: // add node
                    // The keyboard opens before adding or renaming so the rename box has an input
                    // method.
                    inputPanel1.Enabled = true;
                    btn_AddNode_Click(sender, new EventArgs());
                    break;
                case 1: // edit node
                    inputPanel1.Enabled = true;
                    Edited_Click(sender, new EventArgs());
                    break;
                case 2: // del node
                    btnDelNode_Click(sender, new EventArgs());
                    break;
                case 8: // close-exit
                    Close();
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
            }

        }

        private void btnCopy_Click()
        {
            if (selNode != null && selNode.Text != "..")
            {
                // Clone copies the node with its subtree and tags. Enabling Paste is the only
                // effect; the database is not touched until Paste.
                copyNode = (TreeNode)selNode.Clone();
                this.btnPaste.Enabled = true;
            }
        }
        private void btnCut_Click()
        {
            if (selNode != null && selNode.Text != "..")
            {
                // A cut keeps the original node in cutNode so Paste can remove it, but uses the
                // same clone path as a copy.
                copyNode = (TreeNode)selNode.Clone();
                cutNode = selNode;
                
                this.btnPaste.Enabled = true;
            }
        }
        private void btnPaste_Click()
        {
            if (copyNode != null && selNode!=null)
            {
                // Pasting onto a record pastes into the record's folder.
                if ((int)selNode.Tag != -1)
                {
                    selNode = selNode.Parent;
                }
                // Rejects the paste if a direct child folder or record already has the clipboard
                // node's exact text.
                int ID = CheckNodes(selNode, copyNode.Text, true, null);
                int DEV = CheckNodes(selNode, copyNode.Text, false, null);
                if (ID != -1 || DEV!=-1)
                {
                    MessageBox.Show(@"Объект " + copyNode.Text + " уже существует.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    // After a conflict a pending cut is dropped and Paste is disabled. A plain
                    // copy stays on the clipboard.
                    if (cutNode != null)
                    {
                        cutNode = null;
                        this.btnPaste.Enabled = false;
                    }

                    return;
                }
                // A fresh clone is inserted, so copyNode now refers to the node in the tree, whose
                // tags the code below updates.
                copyNode = (TreeNode)copyNode.Clone();
                selNode.Nodes.Add(copyNode);
                selNode.Expand();
                // Cut rows keep their IDs; CutPack or CutRec only rewrite NAME from the pasted
                // node's new FullPath, which is why they run after the node is added. The original
                // is removed only after the commit. On failure the pasted node is removed and the
                // cut stays pending.
                if (cutNode != null)
                {
                    try
                    {

                        StatementParser.BeginTransaction("Update_Table");
                        if ((int)copyNode.Tag == -1)
                        {
                            CutPack(copyNode);
                        }
                        else
                        {
                            CutRec(copyNode);
                        }
                        StatementParser.CommitTransaction("Update_Table");
                        cutNode.Remove();
                        cutNode = null;
                        this.btnPaste.Enabled = false;
                    }
                    catch
                    {
                        StatementParser.RollBackTransaction("Update_Table");
                        copyNode.Remove();
                    }

                }
                else
                {
                    // Copying a folder inserts a new row for every record inside it and sets each
                    // record node's Tag to its new ID. Folders themselves have no rows.
                    if ((int)copyNode.Tag == -1)
                    {
                        try
                        {
                            StatementParser.BeginTransaction("Update_Table");
                            if (!CopyPack(copyNode))
                            {
                                // On failure the transaction is rolled back, the pasted node is
                                // removed, and the form closes with the current dlgRes.
                                MessageBox.Show(@"Ошибка копирования объекта.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                                StatementParser.RollBackTransaction("Update_Table");
                                copyNode.Remove();
                                Close();
                            }
                            else
                            {
                                StatementParser.CommitTransaction("Update_Table");
                                
                            }
                        }
                        catch
                        {
                            StatementParser.RollBackTransaction("Update_Table");
                            copyNode.Remove();
                        }
                    }
                    else
                    {
                        try
                        {
                            StatementParser.BeginTransaction("Update_Table");
                            if (!CopyRec(copyNode))
                            {
                                MessageBox.Show(@"Ошибка копирования объекта.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                                StatementParser.RollBackTransaction("Update_Table");
                                copyNode.Remove();
                                Close();
                            }
                            else
                            {
                                StatementParser.CommitTransaction("Update_Table");
                                // The single pasted record now refers to its new row, whose ID is
                                // the LastIndex that CopyRec just used.
                                copyNode.Tag = LastIndex;
                            }
                        }
                        catch
                        {
                            StatementParser.RollBackTransaction("Update_Table");
                            copyNode.Remove();
                        }
                    }
                }
            }
        }
        private bool CopyRec(TreeNode node)
        {
            // Dispatches on typeObjEdit. Each copier advances LastIndex and inserts the new rows
            // under it.
            bool Pr = false;
            if (typeObjEdit == cScnEdit)
            {
                Pr = CopyScn(node);
            }
            else if (typeObjEdit == cTemplEdit)
            {
                Pr = CopyTemplate(node);
            }
            else
            {
                Pr = CopyConfig(node);
            }
            return Pr;
        }
        private void GetLastIndex()
        {
            string Table_Name;
            string Index_Name;
            // Each object type has one main table with an integer ID column. Copies take IDs above
            // the maximum read here.
            if (typeObjEdit == cScnEdit)
            {
                Table_Name = "Table_SCN";
                Index_Name = "ID_SCN";
            }
            else if (typeObjEdit == cTemplEdit)
            {
                Table_Name = "Table_TEMPLATE";
                Index_Name = "ID_TEMPLATE";
            }
            else
            {
                Table_Name = "Table_CONFIG";
                Index_Name = "ID_CONFIG";
            }

            LastIndex = Setting.GetMaxIdx(Table_Name, Index_Name);
        }
        private bool CopyScn(TreeNode node)
        {
            // Reads the source scenario by the node's Tag. A missing row returns false before
            // LastIndex moves.
            int id_scn = (int)node.Tag;
            
            //берем запись сценария;
            string query = " SELECT * FROM Table_SCN WHERE ID_SCN=" + id_scn;
            DataSet dssql = new DataSet();
            StatementParser.ReturnResults(query, ref dssql, "Table_SCN");
            if (dssql.Tables["Table_SCN"].Rows.Count == 0)
                return false;
        
            // начинаем копирование
            try
            {
                // The copy takes the next ID. LastIndex steps back on each failure path below, so
                // a rolled-back copy does not use up the number.
                LastIndex++;

                // Keeps only the lowest bit of PROTECT: 3 becomes 1, 2 becomes 0.
                int protect = Convert.ToInt32(dssql.Tables["Table_SCN"].Rows[0]["PROTECT"]) & 0x01;

                // "N" formats the GUID as 32 hex digits without hyphens, upper-cased before
                // insertion.
                Guid guid = Guid.NewGuid();

                string comment = dssql.Tables["Table_SCN"].Rows[0]["COMMENT"].ToString();
                string NameScn = node.FullPath;
                // The name is the pasted node's full path cut at the first '/':
                // "Root\Tests\Run/abc" becomes "Root\Tests\Run".
                int ii = node.FullPath.IndexOf('/');
                if(ii>-1)
                    NameScn = node.FullPath.Substring(0,ii);

                // Single quotes are doubled in the name and comment so they stay valid inside the
                // SQL string literals.
                Setting.InsertRow("Table_SCN", "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES", (LastIndex.ToString() + ",'" + guid.ToString("N").ToUpper() + "','" + NameScn.Replace("'", "''") + "','" + comment.Replace("'", "''") + "'," + protect + "," + Setting.GetUpdatesString()));

                query = " SELECT * FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN=" + id_scn;

                // A scenario with no template address rows fails the copy, because CopyParam
                // returns false when it finds no rows.
                if (!CopyParam(ref dssql, query, "Table_SCN_TEMPLATE_ADDRESS"))
                {
                    LastIndex--;
                    return false;
                }
                // Yes tells the caller that the database changed.
                dlgRes = DialogResult.Yes;
                return true;
            }
            catch
            {
                LastIndex--;
                return false;
            }
        }
        private bool CopyPack(TreeNode node)
        {
            // Depth-first. The first failing record stops the walk, and the caller rolls back
            // everything inserted so far. An empty folder returns true without touching the
            // database.
            foreach (TreeNode nodeCurrent1 in node.Nodes)
            {
                if ((int)nodeCurrent1.Tag == -1)
                {
                    if (!CopyPack(nodeCurrent1))
                        return false;
                }
                else
                {
                    if (!CopyRec(nodeCurrent1))
                        return false;
                    // The copied record's node now points at the new row instead of the source
                    // row.
                    nodeCurrent1.Tag = LastIndex;
                }
            }
            return true;
        }
        private bool CopyTemplate(TreeNode node)
        {
            // получим код шаблона
            int id_template = (int)(node.Tag);
            // Copies a template like CopyScn does, but keeps the source's ID_CONFIG, so the copy
            // refers to the same configuration. Both parameter tables must have rows for the copy
            // to succeed.
            DataSet dssql = new DataSet();
            string query = " SELECT * FROM Table_TEMPLATE WHERE ID_TEMPLATE=" + id_template;
            StatementParser.ReturnResults(query, ref dssql, "Table_TEMPLATE");
            if (dssql.Tables["Table_TEMPLATE"].Rows.Count == 0)
                return false;
            // копируем шаблон под новым кодом g_guid

            LastIndex++;
            // As in CopyScn, only the lowest PROTECT bit is carried over.
            int protect = Convert.ToInt32(dssql.Tables["Table_TEMPLATE"].Rows[0]["PROTECT"]) & 0x01;
            int ID_Config = Convert.ToInt32(dssql.Tables["Table_TEMPLATE"].Rows[0]["ID_CONFIG"]);
            string comment = dssql.Tables["Table_TEMPLATE"].Rows[0]["COMMENT"].ToString();
            Guid guid = Guid.NewGuid();
            string NameTempl = node.FullPath;
            int ii = node.FullPath.IndexOf('/');
            if(ii>-1)
                NameTempl = node.FullPath.Substring(0, ii);
            Setting.InsertRow("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG", (LastIndex.ToString() + ",'" + guid.ToString("N").ToUpper() + "','" + NameTempl.Replace("'", "''") + "','" + comment.Replace("'", "''") + "'," + protect + ","+ Setting.GetUpdatesString()+"," + ID_Config));

            query = " SELECT * FROM Table_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE=" + id_template;

            if (!CopyParam(ref dssql, query, "Table_TEMPLATE_CYCLE_PARAM"))
            {
                return false;
            }
            query = " SELECT * FROM Table_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE=" + id_template;
            
            if (!CopyParam(ref dssql, query, "Table_TEMPLATE_MEAS_PARAM"))
            {
                return false;
            }
            dlgRes = DialogResult.Yes;
            return true;
        }

        private bool CopyParam(ref DataSet ds, string str_Query, string Table_Name)
        {
            // Loads the source rows into ds under Table_Name, next to any tables already in ds.
            // Zero rows returns false with nothing inserted.
            StatementParser.ReturnResults(str_Query, ref ds, Table_Name);
            int MaxInd = ds.Tables[Table_Name].Rows.Count;
            if (MaxInd == 0)
                return false;
            string Name = "";
            
            // The column list comes from each column's Caption, in table order.
            for (int j = 0; j < ds.Tables[Table_Name].Columns.Count; j++)
            {
                if (Name != "")
                    Name += ",";

                Name += ds.Tables[Table_Name].Columns[j].Caption;
            }

            for (int i = 0; i < MaxInd; i++)
            {
                // The first column is always replaced by LastIndex, whatever it is named, and the
                // rest are inserted as quoted text. With columns ID_TEMPLATE, A, B, row (7, x,
                // it's) and LastIndex 42, the values are "42,'x','it''s'".
                string Value = LastIndex.ToString(Setting.cultureRus);
                // не берем 0-поле, которое - идентификатор
                for (int j = 1; j < ds.Tables[Table_Name].Columns.Count; j++)
                {
                    if (Value != "")
                        Value += ",";

                    Value += "'" + ds.Tables[Table_Name].Rows[i][j].ToString().Replace("'", "''") + "'";
                }

                Setting.InsertRow(Table_Name, Name, Value);
            }
            return true;
        }
        private bool CopyConfig(TreeNode node)
        {
            // получим код конфигурации
            int id_config = (int)node.Tag;
            // Copies a configuration: a new CONFIG row with a new ID, GUID and path name, then its
            // parameter rows. Unlike scenarios and templates, no comment or protect flag is
            // copied.
            DataSet dssql = new DataSet();
            string query = " SELECT * FROM Table_CONFIG WHERE ID_CONFIG=" + id_config;
            StatementParser.ReturnResults(query, ref dssql, "Table_CONFIG");
            if (dssql.Tables["Table_CONFIG"].Rows.Count == 0)
                return false;
            // копируем конфигурацию под новым кодом g_guid

            LastIndex++;
            Guid guid = Guid.NewGuid();
            string NameConf = node.FullPath;
            int ii = node.FullPath.IndexOf('/');
            if(ii>-1)
                NameConf = node.FullPath.Substring(0, ii);
            
            Setting.InsertRow("Table_CONFIG", "ID_CONFIG,S_GUID,NAME,LASTUPDATES", (LastIndex.ToString() + ",'" + guid.ToString("N").ToUpper() + "','" + NameConf.Replace("'", "''") + "'," + Setting.GetUpdatesString()));
            query = " SELECT * FROM Table_CONFIG_PARAM WHERE ID_CONFIG=" + id_config;

            if (!CopyParam(ref dssql, query, "Table_CONFIG_PARAM"))
            {
                return false;
            }
            dlgRes = DialogResult.Yes;
            return true;
        }
        private bool CutRec(TreeNode node)
        {
            // Moves a record by rewriting only its NAME to the node's current full path, cut at
            // the first '/'. The row's ID and all linked rows stay as they are.
            string NameScn = node.FullPath;
            int ii = node.FullPath.IndexOf('/');
            if (ii > -1)
                NameScn = node.FullPath.Substring(0, ii);
            NameScn = NameScn.Replace("'", "''");
            if (typeObjEdit == cScnEdit)
            {
                Setting.UpdateFields("Table_SCN", "Name='" + NameScn + "'", "ID_SCN=" + node.Tag);
            }
            else if (typeObjEdit == cTemplEdit)
            {
                Setting.UpdateFields("Table_TEMPLATE", "Name='" + NameScn + "'", "ID_TEMPLATE=" + node.Tag);
            }
            else
            {
                Setting.UpdateFields("Table_CONFIG", "Name='" + NameScn + "'", "ID_CONFIG=" + node.Tag);
            }

            // Always returns true. Failures surface as exceptions, which Paste catches.
            dlgRes = DialogResult.Yes;
            return true;
        }
        private bool CutPack(TreeNode node)
        {
            // Renames every record under the folder. Child results are ignored and the method
            // always returns true.
            foreach (TreeNode nodeCurrent1 in node.Nodes)
            {
                if ((int)nodeCurrent1.Tag == -1)
                    CutPack(nodeCurrent1);
                else
                    CutRec(nodeCurrent1);
            }
            return true;
        }

        private bool DelRec(TreeNode node, ref bool Pr)
        {
            // Dispatches on typeObjEdit and also stores the result in Pr, which DelPack checks
            // after each child.
            if (typeObjEdit == cScnEdit)
            {
                Pr = DelScn(node);
            }
            else if (typeObjEdit == cTemplEdit)
            {
                Pr = DelTemplate(node);
            }
            else
            {
                Pr = DelConfig(node);
            }
            return Pr;
        }

        private bool DelPack(TreeNode node, ref bool Pr)
        {
            // A false Pr from an earlier sibling stops the walk at once.
            if (Pr == false)
            {
                return false;
            }
            // Records are deleted one by one. Folder nodes have no rows, so a folder whose records
            // all went returns true.
            foreach (TreeNode nodeCurrent1 in node.Nodes)
            {
                if ((int)nodeCurrent1.Tag == -1)
                    DelPack(nodeCurrent1, ref Pr);
                else
                    DelRec(nodeCurrent1, ref Pr);
                if (Pr == false)
                    return false;
            }
            return true;
        }
        
        private bool DelScn(TreeNode node)
        {
            // Deletes a scenario with its results and template links. If results exist, the user
            // is asked first, and the message shows the start time of the first result row.
            int id_scn = (int)node.Tag;

            // запрос на результаты измерений
            DataSet dssql = new DataSet();
            string query = " SELECT * FROM Table_RES_SCN WHERE ID_SCN=" + id_scn;
            StatementParser.ReturnResults(query, ref dssql, "Table_RES_SCN");
            if (dssql.Tables["Table_RES_SCN"].Rows.Count > 0)
            {
                string NameScn = node.Text;

                // Answering No returns false, and the caller rolls back the whole transaction.
                if (MessageBox.Show("Сценарий " + NameScn + " связан с результатами измерений от " +
                    dssql.Tables["Table_RES_SCN"].Rows[0]["DATETIME_START"] + ".\r\nУдалить результаты измерений?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.No)
                    return false;
                // удаляем результаты измерений

                DeleteAllResultScn(id_scn, dssql);


            }

            // удаляем связанные шаблоны
            query = " DELETE FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN=" + id_scn;
            // Links are deleted before the scenario row, then the scenario row itself.
            StatementParser.UpdateSQLite(query);

            // удаляем сценарий
            query = " DELETE FROM Table_SCN WHERE ID_SCN=" + id_scn;
            StatementParser.UpdateSQLite(query);

            dlgRes = DialogResult.Yes;
            return true;
        }
 
        private bool DelTemplate(TreeNode node)
        {
            // Deletes a template along with every scenario that uses it and those scenarios'
            // results.
            int id_template = (int)node.Tag;

            // запрос на принадлежность шаблона к сценарию
            DataSet dssql = new DataSet();
            string query = "Select TABLE_TEMPLATE.ID_TEMPLATE,TABLE_TEMPLATE.PROTECT  FROM TABLE_TEMPLATE  WHERE TABLE_TEMPLATE.ID_TEMPLATE=" + id_template;
            StatementParser.ReturnResults(query, ref dssql, "TABLE_TEMPLATE");
            // A PROTECT value of exactly 1 blocks deletion unless Setting.TechCode is set. The
            // refusal returns false, which rolls back the transaction.
            int Protect= int.Parse(dssql.Tables["TABLE_TEMPLATE"].Rows[0]["PROTECT"].ToString());
            if (Protect == 1 && !Setting.TechCode)
            {
                MessageBox.Show(@"Шаблон " + node.Text + " защищен от удаления из БД. Удаление не возможно.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return false;
            }
            
            // Re-queries after each deletion, so every linked scenario is asked about in turn. A
            // single No aborts the whole delete.
            while (true)
            {
                query = "Select TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE,TABLE_SCN.NAME,TABLE_SCN.LASTUPDATES,TABLE_SCN.ID_SCN  FROM TABLE_SCN_TEMPLATE_ADDRESS, TABLE_SCN " +
                    " WHERE TABLE_SCN_TEMPLATE_ADDRESS.ID_SCN=TABLE_SCN.ID_SCN AND TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE=" + id_template;
                StatementParser.ReturnResults(query, ref dssql, "TABLE_SCN_TEMPLATE_ADDRESS");

                if (dssql.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows.Count > 0)
                {
                    if (MessageBox.Show("Шаблон " + node.Text + " связан со сценарием " + dssql.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows[0]["NAME"] + "/" +
                        Setting.GetUpdatesStringFmt(dssql.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows[0]["LASTUPDATES"].ToString()) +
                        ".\r\nУдалить сценарий и связанные с ним результаты измерений?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.No)
                        return false;

                    // The results of the linked scenario are deleted without a separate question,
                    // since the prompt above already names them.
                    int id_scn = int.Parse(dssql.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows[0]["ID_SCN"].ToString());
                    // запрос на результаты измерений
                    query = " SELECT * FROM Table_RES_SCN WHERE ID_SCN=" + id_scn;
                    StatementParser.ReturnResults(query, ref dssql, "Table_RES_SCN");
                    // удаляем результаты измерений

                    DeleteAllResultScn(id_scn, dssql);
 
                    // удаляем связанные шаблоны
                    query = " DELETE FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN=" + id_scn;
                    StatementParser.UpdateSQLite(query);

                    // удаляем сценарий
                    query = " DELETE FROM Table_SCN WHERE ID_SCN=" + id_scn;
                    StatementParser.UpdateSQLite(query);
                }
                else
                    break;

            }
            // Once no scenario refers to the template, the two parameter tables are cleared, then
            // the template row.
            query = " DELETE FROM Table_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE=" + id_template;
            StatementParser.UpdateSQLite(query);

            query = " DELETE FROM Table_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE=" + id_template;
            StatementParser.UpdateSQLite(query);

            query = " DELETE FROM Table_TEMPLATE WHERE ID_TEMPLATE=" + id_template;
            StatementParser.UpdateSQLite(query);
            dlgRes = DialogResult.Yes;
            return true;
        }

        private void UpdateNameInCycleParam(TreeNode node)
        {
            // Writes the node's full text, including any "/value" part, into VALUE of the single
            // cycle-parameter row selected by ID_PARENT=2 and ID_CYCLE_PARAM=3 for this template.
            int id_template = (int)node.Tag;
            string NameTempl = node.Text;

            Setting.UpdateFields("TABLE_TEMPLATE_CYCLE_PARAM", "VALUE='" + NameTempl.Replace("'", "''") + "'", "ID_TEMPLATE=" + id_template + " AND (ID_PARENT=2) AND (ID_CYCLE_PARAM=3)");
        }

        private bool DelConfig(TreeNode node)
        {
            // Deletes a configuration only while no non-archived template (ARHIV=0) uses it.
            // Archived templates do not block deletion. There is no confirmation prompt.
            int id_config = (int)node.Tag;

            DataSet dssql = new DataSet();
            string query = "Select TABLE_TEMPLATE.ID_CONFIG,TABLE_TEMPLATE.NAME  FROM TABLE_TEMPLATE, TABLE_CONFIG " +
                " WHERE TABLE_TEMPLATE.ID_CONFIG=TABLE_CONFIG.ID_CONFIG AND TABLE_TEMPLATE.ID_CONFIG=" + id_config
                +" AND TABLE_TEMPLATE.ARHIV=0";
            StatementParser.ReturnResults(query, ref dssql, "TABLE_TEMPLATE");

            if (dssql.Tables["TABLE_TEMPLATE"].Rows.Count > 0)
            {
                MessageBox.Show("Конфигурация " + node.Text + " связана с шаблоном " + dssql.Tables["TABLE_TEMPLATE"].Rows[0]["NAME"] +
                    ".\r\nУдаление не разрешено.\r\nНеобходимо удалить шаблон", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return false;
            }

            // Parameter rows go first, then the configuration row.
            query = " DELETE FROM Table_CONFIG_PARAM WHERE ID_CONFIG=" + id_config;
            StatementParser.UpdateSQLite(query);

            query = " DELETE FROM Table_CONFIG WHERE ID_CONFIG=" + id_config;
            StatementParser.UpdateSQLite(query);

            dlgRes = DialogResult.Yes;
            return true;
        }


        private void NameBox_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Символ "/" запрещан для ввода
            if (e.KeyChar == 47)
            {
                e.Handled = true;
            }
        }


        private bool UpdateNameTemplate(TreeNode node)
        {
            // получим код шаблона
            int id_template = (int)(node.Tag);
            // Inserts a new template row with the next ID, a new GUID and the node's path as NAME,
            // keeping PROTECT's low bit, the comment and ID_CONFIG. Only the cycle parameters are
            // copied, and a template with none returns false.
            DataSet dssql = new DataSet();
            string query = " SELECT * FROM Table_TEMPLATE WHERE ID_TEMPLATE=" + id_template;
            StatementParser.ReturnResults(query, ref dssql, "Table_TEMPLATE");
            if (dssql.Tables["Table_TEMPLATE"].Rows.Count == 0)
                return false;
            // копируем шаблон под новым кодом g_guid

            LastIndex++;
            int protect = Convert.ToInt32(dssql.Tables["Table_TEMPLATE"].Rows[0]["PROTECT"]) & 0x01;
            int ID_Config = Convert.ToInt32(dssql.Tables["Table_TEMPLATE"].Rows[0]["ID_CONFIG"]);
            string protect_name = dssql.Tables["Table_TEMPLATE"].Rows[0]["COMMENT"].ToString();
            Guid guid = Guid.NewGuid();
            string NameTempl = node.FullPath;
            int ii = node.FullPath.IndexOf('/');
            if (ii > -1)
                NameTempl = node.FullPath.Substring(0, ii);
            Setting.InsertRow("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG", (LastIndex.ToString() + ",'" + guid.ToString("N").ToUpper() + "','" + NameTempl.Replace("'", "''") + "','" + protect_name.Replace("'", "''") + "'," + protect + "," + Setting.GetUpdatesString() + "," + ID_Config));

            query = " SELECT * FROM Table_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE=" + id_template;

            if (!CopyParam(ref dssql, query, "Table_TEMPLATE_CYCLE_PARAM"))
            {
                return false;
            }
            query = " SELECT * FROM Table_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE=" + id_template;

            dlgRes = DialogResult.Yes;
            return true;
        }
        private void UpdateNameObj(TreeNode node)
        {
            // Walks the subtree. Negative tags are folders and are recursed into. Each record gets
            // its NAME rewritten from its full path in its own "Update_Table" transaction, so a
            // failing record is rolled back alone while the others keep their new names.
            if (node.Nodes != null)
            {
                for (int i = 0; i < node.Nodes.Count; i++)
                {
                    int id_obj = (int)node.Nodes[i].Tag;
                    if (id_obj < 0)
                    {
                        UpdateNameObj(node.Nodes[i]);
                    }
                    else
                    {
                        // This local NameObj hides the field, so the caller's result is not
                        // changed by a rename.
                        string NameObj = node.Nodes[i].FullPath;
                        int ii = NameObj.IndexOf('/');
                        if (ii > -1)
                            NameObj = NameObj.Substring(0, ii);
                        NameObj = NameObj.Replace("'", "''");
                        try
                        {
                            StatementParser.BeginTransaction("Update_Table");
                            if (typeObjEdit == cScnEdit)
                            {
                                Setting.UpdateFields("Table_SCN", "Name='" + NameObj + "'", "ID_SCN=" + id_obj);
                            }
                            else if (typeObjEdit == cTemplEdit)
                            {
                                Setting.UpdateFields("Table_TEMPLATE", "Name='" + NameObj + "'", "ID_TEMPLATE=" + id_obj);
                                // Templates also carry their name in a cycle-parameter row, which
                                // is updated inside the same transaction.
                                UpdateNameInCycleParam(node.Nodes[i]);
                            }
                            else
                            {
                                Setting.UpdateFields("Table_CONFIG", "Name='" + NameObj + "'", "ID_CONFIG=" + id_obj);
                            }
                            StatementParser.CommitTransaction("Update_Table");
                            dlgRes = DialogResult.Yes;
                        }
                        catch
                        {
                            StatementParser.RollBackTransaction("Update_Table");
                        }
                        
                    }
                }
            }
        }
        /// <summary>
        /// Expects ds_res_scn to hold "Table_RES_SCN" rows for the scenario. For each row it
        /// deletes every linked cycle's RESULT, RESULT_VECT and RES_CYCLE rows by ID_RESULT, then
        /// the RES_SCN row matching both IDs. An empty table deletes nothing. It opens no
        /// transaction of its own, so it runs inside the caller's.
        /// </summary>
        public void DeleteAllResultScn(int ID_Scn, DataSet ds_res_scn)
        {
            string query_res;
            foreach (DataRow newRow in ds_res_scn.Tables["Table_RES_SCN"].Rows)
            {
                int Id_res_scn = Convert.ToInt32(newRow["ID_RES_SCN"]);
                DataSet ds_res_cycle = new DataSet();
                query_res = " SELECT * FROM Table_RES_CYCLE WHERE ID_RES_SCN=" + Id_res_scn;
                StatementParser.ReturnResults(query_res, ref ds_res_cycle, "Table_RES_CYCLE");
                for (int j = 0; j < ds_res_cycle.Tables["Table_RES_CYCLE"].Rows.Count; j++)
                {
                    int ID_result = Convert.ToInt32(ds_res_cycle.Tables["Table_RES_CYCLE"].Rows[j]["ID_RESULT"]);
                    query_res = " DELETE FROM Table_RESULT WHERE ID_RESULT=" + ID_result;
                    StatementParser.UpdateSQLite(query_res);
                    query_res = " DELETE FROM Table_RESULT_VECT WHERE ID_RESULT=" + ID_result;
                    StatementParser.UpdateSQLite(query_res);
                    query_res = " DELETE FROM Table_RES_CYCLE WHERE ID_RESULT=" + ID_result;
                    StatementParser.UpdateSQLite(query_res);
                }
                query_res = " DELETE FROM Table_RES_SCN WHERE (ID_RES_SCN=" + Id_res_scn + ") AND (ID_SCN=" + ID_Scn + ")";
                StatementParser.UpdateSQLite(query_res);

            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container, if one was created, before the base
            // form is disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the controls. The order of toolBar1.Buttons.Add gives the indices 0 to 8 used by
        /// toolBar1_ButtonClick and by the mode setup. The sample nodes added here carry string
        /// tags, and the main constructor clears them before adding the caller's tree.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogForm));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node0");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Node3");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Node4");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Node1");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Node5");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Node6");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Node2");
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("..");
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Node1");
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.plusMinusImageList_16x16 = new System.Windows.Forms.ImageList();
            this.tv = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pBox_Open = new System.Windows.Forms.PictureBox();
            this.pBox_Save = new System.Windows.Forms.PictureBox();
            this.NameBox = new System.Windows.Forms.TextBox();
            this.imageList_16x16 = new System.Windows.Forms.ImageList();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnAdd = new System.Windows.Forms.ToolBarButton();
            this.btnEdit = new System.Windows.Forms.ToolBarButton();
            this.btnDel = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
            this.btnCopy = new System.Windows.Forms.ToolBarButton();
            this.btnCut = new System.Windows.Forms.ToolBarButton();
            this.btnPaste = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.btnClose = new System.Windows.Forms.ToolBarButton();
            this.plusMinusImageList_24x24 = new System.Windows.Forms.ImageList();
            this.imageList_24x24 = new System.Windows.Forms.ImageList();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // plusMinusImageList_16x16
            // 
            this.plusMinusImageList_16x16.Images.Clear();
            this.plusMinusImageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.plusMinusImageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            // 
            // tv
            // 
            this.tv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tv.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.tv.ImageIndex = 1;
            this.tv.ImageList = this.plusMinusImageList_16x16;
            this.tv.Location = new System.Drawing.Point(0, 24);
            this.tv.Name = "tv";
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
            this.tv.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode4,
            treeNode7,
            treeNode8,
            treeNode9});
            this.tv.SelectedImageIndex = 0;
            this.tv.ShowPlusMinus = false;
            this.tv.ShowRootLines = false;
            this.tv.Size = new System.Drawing.Size(640, 405);
            this.tv.TabIndex = 22;
            this.tv.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.pBox_Open);
            this.panel1.Controls.Add(this.pBox_Save);
            this.panel1.Controls.Add(this.NameBox);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 429);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(640, 51);
            // 
            // pBox_Open
            // 
            this.pBox_Open.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pBox_Open.Image = ((System.Drawing.Image)(resources.GetObject("pBox_Open.Image")));
            this.pBox_Open.Location = new System.Drawing.Point(617, 3);
            this.pBox_Open.Name = "pBox_Open";
            this.pBox_Open.Size = new System.Drawing.Size(20, 20);
            this.pBox_Open.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pBox_Open.Click += new System.EventHandler(this.btnAction_Click);
            // 
            // pBox_Save
            // 
            this.pBox_Save.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pBox_Save.Image = ((System.Drawing.Image)(resources.GetObject("pBox_Save.Image")));
            this.pBox_Save.Location = new System.Drawing.Point(617, 3);
            this.pBox_Save.Name = "pBox_Save";
            this.pBox_Save.Size = new System.Drawing.Size(20, 20);
            this.pBox_Save.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pBox_Save.Click += new System.EventHandler(this.btnAction_Click);
            // 
            // NameBox
            // 
            this.NameBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.NameBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.NameBox.Location = new System.Drawing.Point(1, 2);
            this.NameBox.Name = "NameBox";
            this.NameBox.Size = new System.Drawing.Size(610, 23);
            this.NameBox.TabIndex = 12;
            this.NameBox.WordWrap = false;
            this.NameBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NameBox_KeyPress);
            // 
            // imageList_16x16
            // 
            this.imageList_16x16.Images.Clear();
            this.imageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.imageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.imageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            this.imageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
            this.imageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
            this.imageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
            this.imageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
            this.imageList_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnAdd);
            this.toolBar1.Buttons.Add(this.btnEdit);
            this.toolBar1.Buttons.Add(this.btnDel);
            this.toolBar1.Buttons.Add(this.toolBarButton4);
            this.toolBar1.Buttons.Add(this.btnCopy);
            this.toolBar1.Buttons.Add(this.btnCut);
            this.toolBar1.Buttons.Add(this.btnPaste);
            this.toolBar1.Buttons.Add(this.toolBarButton1);
            this.toolBar1.Buttons.Add(this.btnClose);
            this.toolBar1.ImageList = this.imageList_16x16;
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // btnAdd
            // 
            this.btnAdd.ImageIndex = 3;
            // 
            // btnEdit
            // 
            this.btnEdit.ImageIndex = 7;
            // 
            // btnDel
            // 
            this.btnDel.ImageIndex = 0;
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
            // plusMinusImageList_24x24
            // 
            this.plusMinusImageList_24x24.ImageSize = new System.Drawing.Size(24, 24);
            this.plusMinusImageList_24x24.Images.Clear();
            this.plusMinusImageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
            this.plusMinusImageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
            // 
            // imageList_24x24
            // 
            this.imageList_24x24.ImageSize = new System.Drawing.Size(24, 24);
            this.imageList_24x24.Images.Clear();
            this.imageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
            this.imageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource14"))));
            this.imageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource15"))));
            this.imageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource16"))));
            this.imageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource17"))));
            this.imageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource18"))));
            this.imageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource19"))));
            this.imageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource20"))));
            this.imageList_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource21"))));
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 25);
            this.label1.Text = "label1";
            // 
            // DialogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.ControlBox = false;
            this.Controls.Add(this.tv);
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "DialogForm";
            this.Text = "DialogForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Activated += new System.EventHandler(this.DialogForm_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.DialogForm_Closing);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
	}
}
