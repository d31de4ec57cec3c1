/*
 * A Windows CE form for choosing the masks for one measurement parameter. It loads candidate masks
 * from the database into the left list and preselects those whose IDs appear in the parameter's
 * current value. The user moves items between the left list and the selected list. After each
 * change, GetSumMask merges the selected rows into one combined mask through Setting.CreateSumMask
 * and shows its points in a grid. On close, the combined mask replaces the parameter's value list
 * and current value. The fields SumName, List_ID_Mask and the Msk_point arrays carry that state
 * from GetSumMask to the close handler.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using SQLiteEngine;
using System.Data;
using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices.API;
using CommonData;
using NewPocketControls;

namespace TreeListControl_PDA
{
	public class MaskChangeForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        private Panel panel1;
        private ListView lv;
        private ColumnHeader columnHeader1;
        private Label label1;
        private TextBox txt_Comment;
        private Panel panel2;
        private Button btn_Remove;
        private Button btn_Add;
        private Label label2;
        private Panel panel3;
        private TextBox txt_NewCmt;
        private Label label3;
        private ListView lv_select;
        private ColumnHeader columnHeader2;
        private Label label4;
        private TextBox txt_Name;
        private Label label5;
        private Panel panel4;
        private Button button1;
        public DataGrid dataGrid1;
        /// <summary>
        /// Holds the TGraphParamToTable rows shown in dataGrid1; tableStyle maps to it by the type
        /// name "ArrayList".
        /// </summary>
        public ArrayList listTable;
        public DataGridTableStyle tableStyle;

        public int type_listview;
        public bool update_mask = false;
        public bool update_template = false;
        public DataSet ds;
        public DataStruct.TDataEx d_param;
        /// <summary>
        /// Filled through ref by Setting.CreateSumMask; only the first Msk_cnt_point entries are
        /// read, both here and when the form closes.
        /// </summary>
        public float[] Msk_point_X;
        public float[] Msk_point_Y;
        public int Msk_cnt_point;
        public string List_ID_Mask;
        public string SumName;
        public int typeTask;


        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.panel1 = new Panel();
            this.txt_Comment = new TextBox();
            this.label2 = new Label();
            this.lv = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.label1 = new Label();
            this.panel2 = new Panel();
            this.btn_Remove = new Button();
            this.btn_Add = new Button();
            this.panel3 = new Panel();
            this.dataGrid1 = new DataGrid();
            this.panel4 = new Panel();
            this.button1 = new Button();
            this.txt_NewCmt = new TextBox();
            this.label3 = new Label();
            this.txt_Name = new TextBox();
            this.label5 = new Label();
            this.lv_select = new ListView();
            this.columnHeader2 = new ColumnHeader();
            this.label4 = new Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.txt_Comment);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.lv);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = DockStyle.Left;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(229, 397);
            // 
            // txt_Comment
            // 
            this.txt_Comment.BackColor = Color.Silver;
            this.txt_Comment.Dock = DockStyle.Fill;
            this.txt_Comment.Location = new Point(0, 335);
            this.txt_Comment.Multiline = true;
            this.txt_Comment.Name = "txt_Comment";
            this.txt_Comment.ReadOnly = true;
            this.txt_Comment.ScrollBars = ScrollBars.Vertical;
            this.txt_Comment.Size = new Size(229, 62);
            this.txt_Comment.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.Dock = DockStyle.Top;
            this.label2.Location = new Point(0, 311);
            this.label2.Name = "label2";
            this.label2.Size = new Size(229, 24);
            this.label2.Text = "Комментарий";
            // 
            // lv
            // 
            this.lv.BackColor = Color.Silver;
            this.lv.Columns.Add(this.columnHeader1);
            this.lv.Dock = DockStyle.Top;
            this.lv.FullRowSelect = true;
            this.lv.HeaderStyle = ColumnHeaderStyle.None;
            this.lv.Location = new Point(0, 20);
            this.lv.Name = "lv";
            this.lv.Size = new Size(229, 291);
            this.lv.TabIndex = 9;
            this.lv.View = View.Details;
            this.lv.SelectedIndexChanged += new System.EventHandler(this.lv_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "ColumnHeader";
            this.columnHeader1.Width = 60;
            // 
            // label1
            // 
            this.label1.Dock = DockStyle.Top;
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(229, 20);
            this.label1.Text = "Доступные маски";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btn_Remove);
            this.panel2.Controls.Add(this.btn_Add);
            this.panel2.Dock = DockStyle.Left;
            this.panel2.Location = new Point(229, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(54, 397);
            // 
            // btn_Remove
            // 
            this.btn_Remove.Location = new Point(6, 184);
            this.btn_Remove.Name = "btn_Remove";
            this.btn_Remove.Size = new Size(39, 34);
            this.btn_Remove.TabIndex = 1;
            this.btn_Remove.Text = "<";
            this.btn_Remove.Click += new System.EventHandler(this.btn_Remove_Click);
            // 
            // btn_Add
            // 
            this.btn_Add.Location = new Point(6, 103);
            this.btn_Add.Name = "btn_Add";
            this.btn_Add.Size = new Size(39, 34);
            this.btn_Add.TabIndex = 0;
            this.btn_Add.Text = ">";
            this.btn_Add.Click += new System.EventHandler(this.btn_Add_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.dataGrid1);
            this.panel3.Controls.Add(this.txt_NewCmt);
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Controls.Add(this.label3);
            this.panel3.Controls.Add(this.txt_Name);
            this.panel3.Controls.Add(this.label5);
            this.panel3.Controls.Add(this.lv_select);
            this.panel3.Controls.Add(this.label4);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(283, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(251, 397);
            // 
            // dataGrid1
            // 
            this.dataGrid1.BackColor = Color.Silver;
            this.dataGrid1.BackgroundColor = Color.Silver;
            this.dataGrid1.Location = new Point(18, 257);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.RowHeadersVisible = false;
            this.dataGrid1.Size = new Size(197, 90);
            this.dataGrid1.TabIndex = 19;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.button1);
            this.panel4.Dock = DockStyle.Bottom;
            this.panel4.Location = new Point(0, 361);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(251, 36);
            // 
            // button1
            // 
            this.button1.Location = new Point(52, 3);
            this.button1.Name = "button1";
            this.button1.Size = new Size(138, 30);
            this.button1.TabIndex = 0;
            this.button1.Text = "подробнее >>";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // txt_NewCmt
            // 
            this.txt_NewCmt.Dock = DockStyle.Fill;
            this.txt_NewCmt.Location = new Point(0, 254);
            this.txt_NewCmt.Multiline = true;
            this.txt_NewCmt.Name = "txt_NewCmt";
            this.txt_NewCmt.ScrollBars = ScrollBars.Vertical;
            this.txt_NewCmt.Size = new Size(251, 107);
            this.txt_NewCmt.TabIndex = 12;
            // 
            // label3
            // 
            this.label3.Dock = DockStyle.Top;
            this.label3.Location = new Point(0, 234);
            this.label3.Name = "label3";
            this.label3.Size = new Size(251, 20);
            this.label3.Text = "Комментарий";
            // 
            // txt_Name
            // 
            this.txt_Name.Dock = DockStyle.Top;
            this.txt_Name.Location = new Point(0, 207);
            this.txt_Name.Multiline = true;
            this.txt_Name.Name = "txt_Name";
            this.txt_Name.Size = new Size(251, 27);
            this.txt_Name.TabIndex = 15;
            // 
            // label5
            // 
            this.label5.Dock = DockStyle.Top;
            this.label5.Location = new Point(0, 187);
            this.label5.Name = "label5";
            this.label5.Size = new Size(251, 20);
            this.label5.Text = "Имя для отображения";
            // 
            // lv_select
            // 
            this.lv_select.BackColor = Color.Silver;
            this.lv_select.Columns.Add(this.columnHeader2);
            this.lv_select.Dock = DockStyle.Top;
            this.lv_select.FullRowSelect = true;
            this.lv_select.HeaderStyle = ColumnHeaderStyle.None;
            this.lv_select.Location = new Point(0, 20);
            this.lv_select.Name = "lv_select";
            this.lv_select.Size = new Size(251, 167);
            this.lv_select.TabIndex = 9;
            this.lv_select.View = View.Details;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "ColumnHeader";
            this.columnHeader2.Width = 60;
            // 
            // label4
            // 
            this.label4.Dock = DockStyle.Top;
            this.label4.Location = new Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(251, 20);
            this.label4.Text = "Выбранные маски";
            // 
            // MaskChangeForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(534, 397);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MaskChangeForm";
            this.Text = "Выбор маски";
            this.Closed += new System.EventHandler(this.MaskChangeForm_Closed);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Order matters here: ReConstructTable needs the sized grid from InitializeComponent, ds
		/// must exist before LoadMaskFromDB, and lv must be filled before the saved IDs can be
		/// matched against it.
		/// </summary>
		public MaskChangeForm(DataStruct.TDataEx d, int Task)
		{
			this.d_param = d;
			this.typeTask = Task;
			InitializeComponent();
            tableStyle = new DataGridTableStyle();
            listTable = new ArrayList();
			txt_NewCmt.Dock = DockStyle.Fill;

            inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            inputPanel1.EnabledChanged += new EventHandler(inputPanel1_EnabledChanged);

            if (Resolution.bScreenPortrait)
            {
                update_template = false;
            }
			dataGrid1.Visible = false;  
			ReConstructTable();
            // Narrows the single column by the scroll bar and icon widths so each row fits without
            // horizontal scrolling.
            lv.Columns[0].Width = lv.Width - Resolution.Scroll_Width - Resolution.SmallIconSize.Width;
            lv_select.Columns[0].Width = lv_select.Width - Resolution.Scroll_Width;
            ds = new DataSet();
			LoadMaskFromDB();
			ArrayList x = new ArrayList();
            // For each saved ID, every lv item with the same ID_MASK is cloned into lv_select, so
            // the selected list follows the saved ID order and a repeated ID yields repeated
            // entries.
            Setting.GetArrValFromStr(((DataStruct.TDataEx)d).curVal.ToString(), x);

            for (int i = 0; i < x.Count; i++)
            {
                for (int j = 0; j < lv.Items.Count; j++)
                {
                    string id_mask = Convert.ToString(((System.Data.DataRow)lv.Items[j].Tag)["ID_MASK"]);
                    if (x[i].ToString() == id_mask)
                    {
                        ListViewItem lit = (ListViewItem)lv.Items[j].Clone();
                        lv_select.Items.Add(lit);
                    }
                }
            }
            if (lv_select.Items.Count > 0) lv_select.Items[lv_select.Items.Count - 1].Selected = true;

            GetSumMask();
			lv.Focus();
                 
		}

        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		/// <summary>
		/// Rebuilds the two-column X/Y style; each column gets half the grid width minus the scroll
		/// bar, e.g. width 197 and Scroll_Width 13 give (197-13)/2-1 = 91.
		/// </summary>
		public void ReConstructTable()
		{
			//	Формируем таблицу
            dataGrid1.TableStyles.Clear();
            tableStyle.MappingName = "ArrayList";
            tableStyle.GridColumnStyles.Clear();
			DataGridTextBoxColumn tbcx = new DataGridTextBoxColumn();
			tbcx.MappingName = "x";
			tbcx.HeaderText = "X";
            tbcx.Width = (dataGrid1.Width - Resolution.Scroll_Width) / 2 - 1;
			DataGridTextBoxColumn tbcy = new DataGridTextBoxColumn();
			tbcy.HeaderText = "Y";
			tbcy.MappingName = "y";
            tbcy.Width = tbcx.Width;
			tableStyle.GridColumnStyles.Add(tbcx);
			tableStyle.GridColumnStyles.Add(tbcy);
			
			dataGrid1.TableStyles.Add(tableStyle);
            // Unbinds the grid; GetSumMask binds listTable again later.
            dataGrid1.DataSource = null;
		}

        private void inputPanel1_EnabledChanged(object sender, EventArgs e)
        {
            bool a = false;
            a = inputPanel1.Enabled;
            if (a == true)
            {
            }
        }
        

		/// <summary>
		/// Lists masks with ID_MASK above 0 that are mapped to task 0 or the current task, and to
		/// parameter 1000 or the current parameter, sorted by name.
		/// </summary>
		private void LoadMaskFromDB()
		{
			lv.Items.Clear();
            string datatbl = "TABLE_MASK";
			string select="Select  TABLE_MASK.NAME,TABLE_MASK.COMMENT,TABLE_MASK.ID_MASK,TABLE_MASK.CNT_POINT,TABLE_MASK.ARR_X,TABLE_MASK.ARR_Y,TABLE_MASK.PROTECT,TABLE_MASK.LASTUPDATES " +
				" FROM TABLE_MASK INNER JOIN TABLE_TASK_PARAM_MASK "+
				" ON TABLE_MASK.ID_MASK=TABLE_TASK_PARAM_MASK.ID_MASK "+
				" WHERE TABLE_MASK.ID_MASK>0 " + 
				" AND (TABLE_TASK_PARAM_MASK.ID_TASK=0 OR TABLE_TASK_PARAM_MASK.ID_TASK=" +
                typeTask.ToString() + ") "+
				" AND (TABLE_TASK_PARAM_MASK.ID_PARAM=1000 OR TABLE_TASK_PARAM_MASK.ID_PARAM=" + 
				d_param.id_measParam.ToString() + ") "+
				" ORDER BY TABLE_MASK.NAME ";
			StatementParser.ReturnResults(select,ref ds,datatbl);
            string s;

			foreach(DataRow dr in ds.Tables[datatbl].Rows)
			{
                s = CommonData.Setting.GetUpdatesStringFmt(Convert.ToString(dr["LASTUPDATES"]));
                // A non-empty update mark is shown after a slash, e.g. name "A" with mark "x"
                // displays "A/x".
                if (s != "") s = s.Insert(0, "/");
				ListViewItem lvi1 = new ListViewItem(
					Convert.ToString(dr["NAME"])+s);
				// The DataRow stays in Tag; every other handler reads mask data back from it
				// instead of querying again.
				lvi1.Tag = dr;
				lv.Items.Add(lvi1);
			}
		}

		/// <summary>
		/// Clones share the same DataRow Tag, so adding a mask twice makes it take part twice in
		/// the combined mask.
		/// </summary>
		private void btn_Add_Click(object sender, System.EventArgs e)
		{
			for(int i=0;i<lv.SelectedIndices.Count;i++)
			{
				ListViewItem lit = (ListViewItem)lv.Items[lv.SelectedIndices[i]].Clone();
				lv_select.Items.Add(lit);
			}
            // The combined mask is rebuilt only when the selected list is non-empty.
            if (lv_select.Items.Count > 0)
            {
                lv_select.Items[lv_select.Items.Count - 1].Selected = true;
                GetSumMask();
            }
            lv.Focus();
		}

		private void btn_Remove_Click(object sender, System.EventArgs e)
		{
			// Removes from the highest selected index down, so earlier removals do not shift the
			// indices still to be removed.
			for(int i=lv_select.SelectedIndices.Count-1;i>=0;i--)
			{
                lv_select.Items.Remove(lv_select.Items[lv_select.SelectedIndices[i]]);
			}
			lv_select.Focus();
            // When nothing remains, the name, comment and point grid are cleared by hand before
            // GetSumMask resets the state.
            if (lv_select.Items.Count > 0)
            {
                lv_select.Items[0].Selected = true;
            }
            else
            {
                txt_Name.Text = "";
                txt_NewCmt.Text = "";
                listTable.Clear();
                dataGrid1.DataSource = null;
                dataGrid1.Refresh();
            }



            GetSumMask();
		}

		/// <summary>
		/// Toggles the panel between the point grid and the name/comment editors; the button
		/// caption tracks which view is showing.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
            if (!dataGrid1.Visible)
            {
                dataGrid1.Dock = DockStyle.Fill;
                txt_NewCmt.Visible = false;
                label3.Visible = false;
                txt_Name.Visible = false;
                label5.Visible = false;
                dataGrid1.Visible = true;
                button1.Text = "скрыть <<";
            }
            else
            {
                dataGrid1.Visible = false;
                label5.Visible = true;
                txt_Name.Visible = true;
                label3.Visible = true;
                txt_NewCmt.Visible = true;
                button1.Text = "подробнее >>";
            }
		}

		private void lv_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            // Shows the comment of the first selected mask only; with no selection the previous
            // comment stays.
            if (lv.SelectedIndices.Count > 0)
                txt_Comment.Text = Convert.ToString(((System.Data.DataRow)lv.Items[lv.SelectedIndices[0]].Tag)["COMMENT"]);
		}

		/// <summary>
		/// Writes the points as semicolon-terminated lists in Russian culture, e.g. point (1.5, 2)
		/// gives "1,5;" and "2;". With no masks selected, Msk_cnt_point is 0, so the loop does not
		/// run and "0;" becomes the current value.
		/// </summary>
		private void MaskChangeForm_Closed(object sender, EventArgs e)
		{
            //	Запишем новый отредактированный результат в d_param
            string str_x="", str_y="";
            for (int i = 0; i < Msk_cnt_point; i++)			//	Зона 
            {
                str_x =str_x +  Msk_point_X[i].ToString(Setting.cultureRus) +";";
                str_y =str_y + Msk_point_Y[i].ToString(Setting.cultureRus) +";";
            }
            TMASK l = new TMASK(SumName, str_x, str_y, Msk_cnt_point, Color.Red, true, Setting.cultureRus);
            DataStruct.List_id c1 = new DataStruct.List_id(SumName, List_ID_Mask, l);
            // The combined mask becomes the parameter's only list entry, and its ID list becomes
            // curVal.
            d_param.ListValues.Clear();
            d_param.ListValues.Add(c1);
            d_param.curVal = List_ID_Mask;
		}

        /// <summary>
        /// Clears the shared state, then passes each selected row with its index k to
        /// Setting.CreateSumMask. That call accumulates the name, ID list and points through its
        /// ref arguments, in the order the rows appear in lv_select.
        /// </summary>
        private void GetSumMask()
        {
            // The grid is unbound before listTable is cleared and bound again at the end, so it is
            // refreshed with the rebuilt list.
            dataGrid1.DataSource = null;
            listTable.Clear();
            List_ID_Mask = "";
            SumName = "";
            if (lv_select.Items.Count > 0)
            {
                for (int k = 0; k <= lv_select.Items.Count - 1; k++)
                {
                    DataRow dr = (System.Data.DataRow)lv_select.Items[k].Tag;
                    Setting.CreateSumMask(k, dr, ref SumName, ref List_ID_Mask, ref Msk_point_X, ref Msk_point_Y, ref Msk_cnt_point);
                }
                txt_Name.Text = SumName;
                for (int i = 0; i < Msk_cnt_point; i++)	  //	Зона 
                {
                    TGraphParamToTable o11 = new TGraphParamToTable(Msk_point_X[i].ToString(Setting.cultureRus), Msk_point_Y[i].ToString(Setting.cultureRus));
                    listTable.Add(o11);
                }
            }
            else
            {
                // These defaults are what the close handler writes back when no mask is selected.
                List_ID_Mask = "0;";
                SumName = "не задана";
                Msk_cnt_point = 0;
            }
            dataGrid1.DataSource = listTable;
            dataGrid1.Refresh();
        }

	}
}
