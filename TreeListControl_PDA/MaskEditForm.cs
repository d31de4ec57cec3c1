using System;
using System.Drawing;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using SQLiteEngine;
using CommonData;

namespace TreeListControl_PDA
{
	/// <summary>
	/// Screen for the mask library (Table_MASK with its bindings in Table_TASK_PARAM_MASK): a
	/// mask is chosen on the left, its name, comment and points are edited on the right and
	/// written with "Сохранить". "Новая" starts a copy of the chosen mask, which takes the chosen
	/// mask's bindings when it is saved (or task 0 and parameter 1000, every task and parameter,
	/// when none was chosen). The form returns Yes when it changed the library, so the caller
	/// reloads the masks of the template.
	/// </summary>
	public class MaskEditForm : System.Windows.Forms.Form
	{
		private Panel panel1;
		private ListView lv;
		private ColumnHeader columnHeader1;
		private Label label1;
		private Panel panel2;
		private Button btn_New;
		private Button btn_DelMask;
		private Panel panel3;
		private Label label2;
		private TextBox txt_Name;
		private Label label3;
		private TextBox txt_Comment;
		private Label label4;
		public DataGrid dataGrid1;
		private Panel panel4;
		private Label label5;
		private TextBox txt_X;
		private Label label6;
		private TextBox txt_Y;
		private Button btn_AddPoint;
		private Button btn_ChangePoint;
		private Button btn_DelPoint;
		private Panel panel5;
		private Button btn_Save;
		private Button btn_Close;

		public ArrayList listTable;
		public DataGridTableStyle tableStyle;
		public DataSet ds;
		/// <summary>
		/// The mask being edited; -1 for a new one not saved yet.
		/// </summary>
		public int id_mask = -1;
		/// <summary>
		/// The mask whose bindings a new mask takes; -1 for none.
		/// </summary>
		public int id_bind = -1;
		private DialogResult dlgRes = DialogResult.No;

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.lv = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.label1 = new Label();
			this.panel2 = new Panel();
			this.btn_New = new Button();
			this.btn_DelMask = new Button();
			this.panel3 = new Panel();
			this.label2 = new Label();
			this.txt_Name = new TextBox();
			this.label3 = new Label();
			this.txt_Comment = new TextBox();
			this.label4 = new Label();
			this.dataGrid1 = new DataGrid();
			this.panel4 = new Panel();
			this.label5 = new Label();
			this.txt_X = new TextBox();
			this.label6 = new Label();
			this.txt_Y = new TextBox();
			this.btn_AddPoint = new Button();
			this.btn_ChangePoint = new Button();
			this.btn_DelPoint = new Button();
			this.panel5 = new Panel();
			this.btn_Save = new Button();
			this.btn_Close = new Button();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel5.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lv);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Dock = DockStyle.Left;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(214, 397);
			// 
			// lv
			// 
			this.lv.BackColor = Color.Silver;
			this.lv.Columns.Add(this.columnHeader1);
			this.lv.Dock = DockStyle.Fill;
			this.lv.FullRowSelect = true;
			this.lv.HeaderStyle = ColumnHeaderStyle.None;
			this.lv.HideSelection = false;
			this.lv.Location = new Point(0, 20);
			this.lv.MultiSelect = false;
			this.lv.Name = "lv";
			this.lv.Size = new Size(214, 341);
			this.lv.TabIndex = 0;
			this.lv.View = View.Details;
			this.lv.SelectedIndexChanged += new System.EventHandler(this.lv_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "ColumnHeader";
			this.columnHeader1.Width = 190;
			// 
			// label1
			// 
			this.label1.Dock = DockStyle.Top;
			this.label1.Location = new Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new Size(214, 20);
			this.label1.Text = "Маски";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.btn_New);
			this.panel2.Controls.Add(this.btn_DelMask);
			this.panel2.Dock = DockStyle.Bottom;
			this.panel2.Location = new Point(0, 361);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(214, 36);
			// 
			// btn_New
			// 
			this.btn_New.Location = new Point(4, 3);
			this.btn_New.Name = "btn_New";
			this.btn_New.Size = new Size(100, 30);
			this.btn_New.TabIndex = 1;
			this.btn_New.Text = "Новая";
			this.btn_New.Click += new System.EventHandler(this.btn_New_Click);
			// 
			// btn_DelMask
			// 
			this.btn_DelMask.Location = new Point(110, 3);
			this.btn_DelMask.Name = "btn_DelMask";
			this.btn_DelMask.Size = new Size(100, 30);
			this.btn_DelMask.TabIndex = 2;
			this.btn_DelMask.Text = "Удалить";
			this.btn_DelMask.Click += new System.EventHandler(this.btn_DelMask_Click);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.dataGrid1);
			this.panel3.Controls.Add(this.label4);
			this.panel3.Controls.Add(this.txt_Comment);
			this.panel3.Controls.Add(this.label3);
			this.panel3.Controls.Add(this.txt_Name);
			this.panel3.Controls.Add(this.label2);
			this.panel3.Controls.Add(this.panel4);
			this.panel3.Controls.Add(this.panel5);
			this.panel3.Dock = DockStyle.Fill;
			this.panel3.Location = new Point(214, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new Size(320, 397);
			// 
			// label2
			// 
			this.label2.Dock = DockStyle.Top;
			this.label2.Location = new Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new Size(320, 20);
			this.label2.Text = "Имя";
			// 
			// txt_Name
			// 
			this.txt_Name.Dock = DockStyle.Top;
			this.txt_Name.Location = new Point(0, 20);
			this.txt_Name.Name = "txt_Name";
			this.txt_Name.Size = new Size(320, 24);
			this.txt_Name.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.Dock = DockStyle.Top;
			this.label3.Location = new Point(0, 44);
			this.label3.Name = "label3";
			this.label3.Size = new Size(320, 20);
			this.label3.Text = "Комментарий";
			// 
			// txt_Comment
			// 
			this.txt_Comment.Dock = DockStyle.Top;
			this.txt_Comment.Location = new Point(0, 64);
			this.txt_Comment.Multiline = true;
			this.txt_Comment.Name = "txt_Comment";
			this.txt_Comment.ScrollBars = ScrollBars.Vertical;
			this.txt_Comment.Size = new Size(320, 44);
			this.txt_Comment.TabIndex = 4;
			// 
			// label4
			// 
			this.label4.Dock = DockStyle.Top;
			this.label4.Location = new Point(0, 108);
			this.label4.Name = "label4";
			this.label4.Size = new Size(320, 20);
			this.label4.Text = "Точки маски";
			// 
			// dataGrid1
			// 
			this.dataGrid1.BackColor = Color.Silver;
			this.dataGrid1.BackgroundColor = Color.Silver;
			this.dataGrid1.Dock = DockStyle.Fill;
			this.dataGrid1.Location = new Point(0, 128);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.RowHeadersVisible = false;
			this.dataGrid1.Size = new Size(320, 157);
			this.dataGrid1.TabIndex = 5;
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.label5);
			this.panel4.Controls.Add(this.txt_X);
			this.panel4.Controls.Add(this.label6);
			this.panel4.Controls.Add(this.txt_Y);
			this.panel4.Controls.Add(this.btn_AddPoint);
			this.panel4.Controls.Add(this.btn_ChangePoint);
			this.panel4.Controls.Add(this.btn_DelPoint);
			this.panel4.Dock = DockStyle.Bottom;
			this.panel4.Location = new Point(0, 285);
			this.panel4.Name = "panel4";
			this.panel4.Size = new Size(320, 76);
			// 
			// label5
			// 
			this.label5.Location = new Point(4, 4);
			this.label5.Name = "label5";
			this.label5.Size = new Size(150, 20);
			this.label5.Text = "X";
			// 
			// txt_X
			// 
			this.txt_X.Location = new Point(4, 24);
			this.txt_X.Name = "txt_X";
			this.txt_X.Size = new Size(150, 24);
			this.txt_X.TabIndex = 6;
			// 
			// label6
			// 
			this.label6.Location = new Point(166, 4);
			this.label6.Name = "label6";
			this.label6.Size = new Size(150, 20);
			this.label6.Text = "Y";
			// 
			// txt_Y
			// 
			this.txt_Y.Location = new Point(166, 24);
			this.txt_Y.Name = "txt_Y";
			this.txt_Y.Size = new Size(150, 24);
			this.txt_Y.TabIndex = 7;
			// 
			// btn_AddPoint
			// 
			this.btn_AddPoint.Location = new Point(4, 50);
			this.btn_AddPoint.Name = "btn_AddPoint";
			this.btn_AddPoint.Size = new Size(100, 24);
			this.btn_AddPoint.TabIndex = 8;
			this.btn_AddPoint.Text = "Добавить";
			this.btn_AddPoint.Click += new System.EventHandler(this.btn_AddPoint_Click);
			// 
			// btn_ChangePoint
			// 
			this.btn_ChangePoint.Location = new Point(110, 50);
			this.btn_ChangePoint.Name = "btn_ChangePoint";
			this.btn_ChangePoint.Size = new Size(100, 24);
			this.btn_ChangePoint.TabIndex = 9;
			this.btn_ChangePoint.Text = "Изменить";
			this.btn_ChangePoint.Click += new System.EventHandler(this.btn_ChangePoint_Click);
			// 
			// btn_DelPoint
			// 
			this.btn_DelPoint.Location = new Point(216, 50);
			this.btn_DelPoint.Name = "btn_DelPoint";
			this.btn_DelPoint.Size = new Size(100, 24);
			this.btn_DelPoint.TabIndex = 10;
			this.btn_DelPoint.Text = "Удалить";
			this.btn_DelPoint.Click += new System.EventHandler(this.btn_DelPoint_Click);
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.btn_Save);
			this.panel5.Controls.Add(this.btn_Close);
			this.panel5.Dock = DockStyle.Bottom;
			this.panel5.Location = new Point(0, 361);
			this.panel5.Name = "panel5";
			this.panel5.Size = new Size(320, 36);
			// 
			// btn_Save
			// 
			this.btn_Save.Location = new Point(40, 3);
			this.btn_Save.Name = "btn_Save";
			this.btn_Save.Size = new Size(100, 30);
			this.btn_Save.TabIndex = 11;
			this.btn_Save.Text = "Сохранить";
			this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);
			// 
			// btn_Close
			// 
			this.btn_Close.Location = new Point(180, 3);
			this.btn_Close.Name = "btn_Close";
			this.btn_Close.Size = new Size(100, 30);
			this.btn_Close.TabIndex = 12;
			this.btn_Close.Text = "Закрыть";
			this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
			// 
			// MaskEditForm
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(534, 397);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MaskEditForm";
			this.Text = "Редактор масок";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MaskEditForm_Closing);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		public MaskEditForm()
		{
			InitializeComponent();
			tableStyle = new DataGridTableStyle();
			listTable = new ArrayList();
			ds = new DataSet();
			ReConstructTable();
			LoadMaskFromDB();
			if (lv.Items.Count > 0)
				lv.Items[0].Selected = true;
			lv.Focus();
		}

		public void ReConstructTable()
		{
			dataGrid1.TableStyles.Clear();
			// "ArrayList" is the mapping name a DataGrid uses when bound to an ArrayList.
			tableStyle.MappingName = "ArrayList";
			tableStyle.GridColumnStyles.Clear();
			DataGridTextBoxColumn tbcx = new DataGridTextBoxColumn();
			tbcx.MappingName = "x";
			tbcx.HeaderText = "X";
			tbcx.Width = (dataGrid1.Width - 20) / 2 - 1;
			DataGridTextBoxColumn tbcy = new DataGridTextBoxColumn();
			tbcy.MappingName = "y";
			tbcy.HeaderText = "Y";
			tbcy.Width = tbcx.Width;
			tableStyle.GridColumnStyles.Add(tbcx);
			tableStyle.GridColumnStyles.Add(tbcy);
			dataGrid1.TableStyles.Add(tableStyle);
			dataGrid1.DataSource = null;
		}

		/// <summary>
		/// Lists every mask with ID_MASK above zero, sorted by name; each item's Tag is its row.
		/// </summary>
		private void LoadMaskFromDB()
		{
			lv.Items.Clear();
			string datatbl = "TABLE_MASK";
			string select = "Select TABLE_MASK.NAME,TABLE_MASK.COMMENT,TABLE_MASK.ID_MASK,TABLE_MASK.CNT_POINT,TABLE_MASK.ARR_X,TABLE_MASK.ARR_Y,TABLE_MASK.PROTECT " +
				" FROM TABLE_MASK WHERE TABLE_MASK.ID_MASK>0 ORDER BY TABLE_MASK.NAME ";
			StatementParser.ReturnResults(select, ref ds, datatbl);
			foreach (DataRow dr in ds.Tables[datatbl].Rows)
			{
				ListViewItem lvi1 = new ListViewItem(Convert.ToString(dr["NAME"]));
				lvi1.Tag = dr;
				lv.Items.Add(lvi1);
			}
		}

		/// <summary>
		/// Selects the mask with this id in the list, if it is there.
		/// </summary>
		private void SelectMask(int id)
		{
			foreach (ListViewItem lvi in lv.Items)
				if (Convert.ToInt32(((DataRow)lvi.Tag)["ID_MASK"]) == id)
				{
					lvi.Selected = true;
					lvi.EnsureVisible();
				}
		}

		private void lv_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lv.SelectedIndices.Count == 0)
				return;
			DataRow dr = (DataRow)lv.Items[lv.SelectedIndices[0]].Tag;
			id_mask = Convert.ToInt32(dr["ID_MASK"]);
			txt_Name.Text = Convert.ToString(dr["NAME"]);
			txt_Comment.Text = Convert.ToString(dr["COMMENT"]);
			// The points are read as Setting.CreateSumMask reads them.
			int cnt = Convert.ToInt32(dr["CNT_POINT"]);
			float[] mx = new float[cnt];
			float[] my = new float[cnt];
			Setting.GetArrFromStr(Convert.ToString(dr["ARR_X"]), mx, cnt);
			Setting.GetArrFromStr(Convert.ToString(dr["ARR_Y"]), my, cnt);
			listTable.Clear();
			for (int i = 0; i < cnt; i++)
				listTable.Add(new TGraphParamToTable(mx[i].ToString(Setting.cultureRus), my[i].ToString(Setting.cultureRus)));
			RefreshTable(0);
		}

		/// <summary>
		/// Rebinds the grid to listTable and makes row idx current, when there is one. The list is
		/// changed in place and raises no change, so its manager is told first: its position comes
		/// back onto the list, where the grid commits its rows.
		/// </summary>
		private void RefreshTable(int idx)
		{
			dataGrid1.DataSource = null;
			((CurrencyManager)dataGrid1.BindingContext[listTable]).Refresh();
			dataGrid1.DataSource = listTable;
			if (idx >= 0 && idx < listTable.Count)
			{
				if (dataGrid1.CurrentRowIndex != idx)
					dataGrid1.CurrentRowIndex = idx;
				ShowRow(idx);
			}
			dataGrid1.Refresh();
		}

		private void dataGrid1_CurrentCellChanged(object sender, EventArgs e)
		{
			ShowRow(dataGrid1.CurrentRowIndex);
		}

		/// <summary>
		/// Puts row idx into the fields below the grid, where it is edited.
		/// </summary>
		private void ShowRow(int idx)
		{
			if (idx < 0 || idx >= listTable.Count)
				return;
			txt_X.Text = ((TGraphParamToTable)listTable[idx]).x;
			txt_Y.Text = ((TGraphParamToTable)listTable[idx]).y;
		}

		/// <summary>
		/// Reads the two fields as a point, or shows why it cannot.
		/// </summary>
		private bool ReadPoint(out float x, out float y)
		{
			x = 0;
			y = 0;
			try
			{
				x = Convert.ToSingle(txt_X.Text.Trim(), Setting.cultureRus);
				y = Convert.ToSingle(txt_Y.Text.Trim(), Setting.cultureRus);
			}
			catch (Exception)
			{
				MessageBox.Show("Неверное значение точки!", "Ошибка!");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Puts the point in X order, since the mask is a curve drawn from left to right, and
		/// makes it the current row.
		/// </summary>
		private void InsertPoint(float x, float y)
		{
			int idx = 0;
			while (idx < listTable.Count && Convert.ToSingle(((TGraphParamToTable)listTable[idx]).x, Setting.cultureRus) <= x)
				idx++;
			listTable.Insert(idx, new TGraphParamToTable(x.ToString(Setting.cultureRus), y.ToString(Setting.cultureRus)));
			RefreshTable(idx);
		}

		private void btn_AddPoint_Click(object sender, EventArgs e)
		{
			float x, y;
			if (ReadPoint(out x, out y))
				InsertPoint(x, y);
		}

		private void btn_ChangePoint_Click(object sender, EventArgs e)
		{
			int idx = dataGrid1.CurrentRowIndex;
			float x, y;
			if (idx < 0 || idx >= listTable.Count || !ReadPoint(out x, out y))
				return;
			listTable.RemoveAt(idx);
			InsertPoint(x, y);
		}

		private void btn_DelPoint_Click(object sender, EventArgs e)
		{
			int idx = dataGrid1.CurrentRowIndex;
			if (idx < 0 || idx >= listTable.Count)
				return;
			listTable.RemoveAt(idx);
			RefreshTable(Math.Min(idx, listTable.Count - 1));
		}

		/// <summary>
		/// The edited mask stays in the fields with id -1 until it is saved; the chosen mask is
		/// remembered for its bindings.
		/// </summary>
		private void btn_New_Click(object sender, EventArgs e)
		{
			id_bind = id_mask;
			id_mask = -1;
			lv.SelectedIndices.Clear();
			txt_Name.Text = txt_Name.Text.Length > 0 ? txt_Name.Text + " (копия)" : "Новая маска";
			txt_Name.Focus();
		}

		/// <summary>
		/// A mask with bit 0x01 of PROTECT set is kept from changes unless Setting.TechCode is set,
		/// as protected templates are.
		/// </summary>
		private bool IsProtected(int id)
		{
			DataSet dssql = new DataSet();
			StatementParser.ReturnResults("Select PROTECT FROM TABLE_MASK WHERE ID_MASK=@p0", ref dssql, "TABLE_MASK", new ArrayList { id });
			if (dssql.Tables["TABLE_MASK"].Rows.Count == 0 || Setting.TechCode)
				return false;
			int Protect = Convert.ToInt32(dssql.Tables["TABLE_MASK"].Rows[0]["PROTECT"]);
			if ((Protect & 1) == 0)
				return false;
			MessageBox.Show("Маска " + txt_Name.Text + " защищена от изменения. Изменение не возможно.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			return true;
		}

		/// <summary>
		/// Writes the fields to the mask: a new row (with the bindings) for a new mask, else the
		/// same row. Either way the mask gets a fresh S_GUID and LASTUPDATES, as a saved template
		/// does, so that another analyzer takes it as a new version.
		/// </summary>
		private void btn_Save_Click(object sender, EventArgs e)
		{
			string name = txt_Name.Text.Trim();
			if (name.Length == 0)
			{
				MessageBox.Show("Не задано имя маски!", "Ошибка!");
				return;
			}
			if (id_mask > 0 && IsProtected(id_mask))
				return;
			// Points in the program's number format, "v;v;", as the mask readers and the DTMF modem
			// take them.
			string str_x = "", str_y = "";
			foreach (TGraphParamToTable t in listTable)
			{
				str_x = str_x + t.x + ";";
				str_y = str_y + t.y + ";";
			}
			string s_guid = Guid.NewGuid().ToString("N").ToUpper();
			try
			{
				StatementParser.BeginTransaction("EditMask");
				if (id_mask < 0)
				{
					int nidx = Setting.GetMaxIdx("Table_MASK", "ID_MASK") + 1;
					// Masks made with TechCode get PROTECT 1, as templates do.
					int protect = Setting.TechCode ? 1 : 0;
					Execute("INSERT INTO TABLE_MASK (NAME,ID_MASK,CNT_POINT,ARR_X,ARR_Y,COMMENT,PROTECT,S_GUID,LASTUPDATES) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8)",
						name, nidx, listTable.Count, str_x, str_y, txt_Comment.Text, protect, s_guid, Setting.GetUpdatesString());
					DataSet dssql = new DataSet();
					StatementParser.ReturnResults("Select ID_TASK,ID_SIGNAL,ID_PARAM,ID_SORT FROM TABLE_TASK_PARAM_MASK WHERE ID_MASK=@p0", ref dssql, "TABLE_TASK_PARAM_MASK", new ArrayList { id_bind });
					string bind = "INSERT INTO TABLE_TASK_PARAM_MASK (ID_TASK,ID_SIGNAL,ID_PARAM,ID_MASK,ID_SORT) VALUES (@p0,@p1,@p2,@p3,@p4)";
					if (dssql.Tables["TABLE_TASK_PARAM_MASK"].Rows.Count == 0)
						Execute(bind, 0, 0, 1000, nidx, 0);
					foreach (DataRow dr in dssql.Tables["TABLE_TASK_PARAM_MASK"].Rows)
						Execute(bind, dr["ID_TASK"], dr["ID_SIGNAL"], dr["ID_PARAM"], nidx, dr["ID_SORT"]);
					id_mask = nidx;
				}
				else
				{
					Execute("UPDATE TABLE_MASK SET NAME=@p0,COMMENT=@p1,CNT_POINT=@p2,ARR_X=@p3,ARR_Y=@p4,S_GUID=@p5,LASTUPDATES=@p6 WHERE ID_MASK=@p7",
						name, txt_Comment.Text, listTable.Count, str_x, str_y, s_guid, Setting.GetUpdatesString(), id_mask);
				}
				StatementParser.CommitTransaction("EditMask");
			}
			catch (Exception ex)
			{
				StatementParser.RollBackTransaction("EditMask");
				MessageBox.Show(ex.Message, "Ошибка!");
				return;
			}
			dlgRes = DialogResult.Yes;
			int id = id_mask;
			LoadMaskFromDB();
			SelectMask(id);
		}

		/// <summary>
		/// Deletes the chosen mask with its bindings, after asking. A protected mask, and one that
		/// a template's norm still names (its NORM_H or NORM_L list "id;id;"), stay.
		/// </summary>
		private void btn_DelMask_Click(object sender, EventArgs e)
		{
			if (id_mask < 0)
				return;
			if (MessageBox.Show("Удалить маску " + txt_Name.Text + "?", "Внимание!", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				return;
			if (IsProtected(id_mask))
				return;
			DataSet dssql = new DataSet();
			StatementParser.ReturnResults("Select ID_TEMPLATE FROM TABLE_TEMPLATE_MEAS_PARAM WHERE ';'||NORM_H LIKE @p0 OR ';'||NORM_L LIKE @p0",
				ref dssql, "TABLE_TEMPLATE_MEAS_PARAM", new ArrayList { "%;" + id_mask.ToString() + ";%" });
			if (dssql.Tables["TABLE_TEMPLATE_MEAS_PARAM"].Rows.Count > 0)
			{
				MessageBox.Show("Маска " + txt_Name.Text + " используется в шаблонах. Удаление не возможно.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				return;
			}
			try
			{
				StatementParser.BeginTransaction("DelMask");
				Execute("DELETE FROM TABLE_TASK_PARAM_MASK WHERE ID_MASK=@p0", id_mask);
				Execute("DELETE FROM TABLE_MASK WHERE ID_MASK=@p0", id_mask);
				StatementParser.CommitTransaction("DelMask");
			}
			catch (Exception ex)
			{
				StatementParser.RollBackTransaction("DelMask");
				MessageBox.Show(ex.Message, "Ошибка!");
				return;
			}
			dlgRes = DialogResult.Yes;
			id_mask = -1;
			txt_Name.Text = "";
			txt_Comment.Text = "";
			listTable.Clear();
			RefreshTable(-1);
			LoadMaskFromDB();
		}

		/// <summary>
		/// Runs a statement that returns no rows with its values bound to @p0, @p1, ... in order.
		/// </summary>
		private static void Execute(string sql, params object[] args)
		{
			StatementParser.UpdateSQLite(sql, new ArrayList(args));
		}

		private void btn_Close_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void MaskEditForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Yes when the library was changed, so the caller reloads the masks.
			this.DialogResult = dlgRes;
		}
	}
}
