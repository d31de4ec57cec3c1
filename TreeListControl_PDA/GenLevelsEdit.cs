/*
 * Loads d_param.curVal through Setting.GetArraysValFromStr into listTable, one
 * TGenLevelsParamToTable per step, and binds the grid to that list through a table style whose
 * columns map the x and y members. The two text fields show the current row; Add, Change and
 * Delete go through ReadStep, alter listTable in place and call RefreshTable to rebind. listTable
 * is both the grid's source and what OK writes back, so its order is the play order.
 * ReConstructTable must run before the first RefreshTable so the bound list finds its style.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using CommonData;

namespace TreeListControl_PDA
{
	/// <summary>
	/// Screen for the generator level table of a signal (parameter 785): steps of level (dBm) and
	/// duration (whole seconds), in the order the generator plays them. OK writes the table back
	/// into d_param.curVal, in the text that Setting.GetArraysValFromStr reads, and returns Yes;
	/// an empty table gives "", the single step of the signal's own level and timer.
	/// </summary>
	public class GenLevelsEdit : System.Windows.Forms.Form
	{
		private Panel panel1;
		public DataGrid dataGrid1;
		private Panel panel2;
		private Label label1;
		private TextBox txt_Level;
		private Label label2;
		private TextBox txt_Duration;
		private Button btn_Add;
		private Button btn_Change;
		private Button btn_Delete;
		private Panel panel3;
		private Button btn_OK;
		private Button btn_Cancel;

		/// <summary>
		/// Steps in play order: the grid's data source and the text that OK writes.
		/// </summary>
		public ArrayList listTable;
		public DataGridTableStyle tableStyle;
		/// <summary>
		/// Its curVal is read once in the constructor and replaced only by OK; Cancel leaves it as
		/// it was.
		/// </summary>
		public DataStruct.TDataEx d_param;

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.dataGrid1 = new DataGrid();
			this.panel2 = new Panel();
			this.label1 = new Label();
			this.txt_Level = new TextBox();
			this.label2 = new Label();
			this.txt_Duration = new TextBox();
			this.btn_Add = new Button();
			this.btn_Change = new Button();
			this.btn_Delete = new Button();
			this.panel3 = new Panel();
			this.btn_OK = new Button();
			this.btn_Cancel = new Button();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.dataGrid1);
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(320, 164);
			// 
			// dataGrid1
			// 
			this.dataGrid1.BackColor = Color.Silver;
			this.dataGrid1.BackgroundColor = Color.Silver;
			this.dataGrid1.Dock = DockStyle.Fill;
			this.dataGrid1.Location = new Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.RowHeadersVisible = false;
			this.dataGrid1.Size = new Size(320, 164);
			this.dataGrid1.TabIndex = 0;
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.txt_Level);
			this.panel2.Controls.Add(this.label2);
			this.panel2.Controls.Add(this.txt_Duration);
			this.panel2.Controls.Add(this.btn_Add);
			this.panel2.Controls.Add(this.btn_Change);
			this.panel2.Controls.Add(this.btn_Delete);
			this.panel2.Dock = DockStyle.Bottom;
			this.panel2.Location = new Point(0, 164);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(320, 76);
			// 
			// label1
			// 
			this.label1.Location = new Point(4, 4);
			this.label1.Name = "label1";
			this.label1.Size = new Size(150, 20);
			this.label1.Text = "Уровень, дБм";
			// 
			// txt_Level
			// 
			this.txt_Level.Location = new Point(4, 24);
			this.txt_Level.Name = "txt_Level";
			this.txt_Level.Size = new Size(150, 24);
			this.txt_Level.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new Point(166, 4);
			this.label2.Name = "label2";
			this.label2.Size = new Size(150, 20);
			this.label2.Text = "Длительность, с";
			// 
			// txt_Duration
			// 
			this.txt_Duration.Location = new Point(166, 24);
			this.txt_Duration.Name = "txt_Duration";
			this.txt_Duration.Size = new Size(150, 24);
			this.txt_Duration.TabIndex = 2;
			// 
			// btn_Add
			// 
			this.btn_Add.Location = new Point(4, 50);
			this.btn_Add.Name = "btn_Add";
			this.btn_Add.Size = new Size(100, 24);
			this.btn_Add.TabIndex = 3;
			this.btn_Add.Text = "Добавить";
			this.btn_Add.Click += new System.EventHandler(this.btn_Add_Click);
			// 
			// btn_Change
			// 
			this.btn_Change.Location = new Point(110, 50);
			this.btn_Change.Name = "btn_Change";
			this.btn_Change.Size = new Size(100, 24);
			this.btn_Change.TabIndex = 4;
			this.btn_Change.Text = "Изменить";
			this.btn_Change.Click += new System.EventHandler(this.btn_Change_Click);
			// 
			// btn_Delete
			// 
			this.btn_Delete.Location = new Point(216, 50);
			this.btn_Delete.Name = "btn_Delete";
			this.btn_Delete.Size = new Size(100, 24);
			this.btn_Delete.TabIndex = 5;
			this.btn_Delete.Text = "Удалить";
			this.btn_Delete.Click += new System.EventHandler(this.btn_Delete_Click);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.btn_OK);
			this.panel3.Controls.Add(this.btn_Cancel);
			this.panel3.Dock = DockStyle.Bottom;
			this.panel3.Location = new Point(0, 240);
			this.panel3.Name = "panel3";
			this.panel3.Size = new Size(320, 36);
			// 
			// btn_OK
			// 
			this.btn_OK.Location = new Point(40, 3);
			this.btn_OK.Name = "btn_OK";
			this.btn_OK.Size = new Size(100, 30);
			this.btn_OK.TabIndex = 6;
			this.btn_OK.Text = "OK";
			this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
			// 
			// btn_Cancel
			// 
			this.btn_Cancel.Location = new Point(180, 3);
			this.btn_Cancel.Name = "btn_Cancel";
			this.btn_Cancel.Size = new Size(100, 30);
			this.btn_Cancel.TabIndex = 7;
			this.btn_Cancel.Text = "Отмена";
			this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
			// 
			// GenLevelsEdit
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(320, 276);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel3);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GenLevelsEdit";
			this.Text = "Уровни генератора";
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		public GenLevelsEdit(DataStruct.TDataEx d)
		{
			this.d_param = d;
			InitializeComponent();
			tableStyle = new DataGridTableStyle();
			listTable = new ArrayList();
			ReConstructTable();

			ArrayList levels;
			ArrayList durations;
			// A null curVal reads as empty text, which starts the table empty.
			string s = d.curVal == null ? "" : d.curVal.ToString();
			Setting.GetArraysValFromStr(s, out levels, out durations);
			// Levels and durations are paired by index into one row each.
			for (int i = 0; i < levels.Count; i++)
				listTable.Add(new TGenLevelsParamToTable(levels[i].ToString(), durations[i].ToString()));
			RefreshTable(0);
		}

		public void ReConstructTable()
		{
			dataGrid1.TableStyles.Clear();
			// "ArrayList" is the mapping name a DataGrid uses when bound to an ArrayList.
			tableStyle.MappingName = "ArrayList";
			tableStyle.GridColumnStyles.Clear();
			DataGridTextBoxColumn tbcx = new DataGridTextBoxColumn();
			tbcx.MappingName = "x";
			tbcx.HeaderText = "Уровень, дБм";
			// With a grid 320 wide each column gets (320 - 20) / 2 - 1 = 149.
			tbcx.Width = (dataGrid1.Width - 20) / 2 - 1;
			DataGridTextBoxColumn tbcy = new DataGridTextBoxColumn();
			tbcy.MappingName = "y";
			tbcy.HeaderText = "Длительность, с";
			tbcy.Width = tbcx.Width;
			tableStyle.GridColumnStyles.Add(tbcx);
			tableStyle.GridColumnStyles.Add(tbcy);
			dataGrid1.TableStyles.Add(tableStyle);
			// Left unbound here; RefreshTable binds listTable.
			dataGrid1.DataSource = null;
		}

		/// <summary>
		/// Rebinds the grid to listTable and makes row idx current, when there is one.
		/// </summary>
		private void RefreshTable(int idx)
		{
			// Clearing first makes the grid rebind the same list object, so inserted or removed
			// rows show.
			dataGrid1.DataSource = null;
			dataGrid1.DataSource = listTable;
			if (idx >= 0 && idx < listTable.Count)
			{
				if (dataGrid1.CurrentRowIndex != idx)
					dataGrid1.CurrentRowIndex = idx;
				// Called directly so the fields follow idx even when the current row was already
				// idx.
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
			txt_Level.Text = ((TGenLevelsParamToTable)listTable[idx]).x;
			txt_Duration.Text = ((TGenLevelsParamToTable)listTable[idx]).y;
		}

		/// <summary>
		/// Reads the two fields as a step. The level is a number; the duration is whole seconds,
		/// because the scenario sums and multiplies the durations as integers.
		/// </summary>
		private TGenLevelsParamToTable ReadStep()
		{
			float level;
			int duration;
			try
			{
				// The level is parsed and then formatted again in Setting.cultureRus, so "1,50" is
				// stored as "1,5".
				level = Convert.ToSingle(txt_Level.Text.Trim(), Setting.cultureRus);
				// int.Parse rejects a fractional duration such as "2,5", which then gets the error
				// message.
				duration = int.Parse(txt_Duration.Text.Trim());
			}
			catch (Exception)
			{
				MessageBox.Show("Неверное значение уровня или длительности!", "Ошибка!");
				return null;
			}
			return new TGenLevelsParamToTable(level.ToString(Setting.cultureRus), duration.ToString());
		}

		/// <summary>
		/// The new step goes after the current one, or at the end of an empty table.
		/// </summary>
		private void btn_Add_Click(object sender, EventArgs e)
		{
			TGenLevelsParamToTable step = ReadStep();
			if (step == null)
				return;
			// With three rows and row 1 current, the step goes to index 2 and becomes current.
			int idx = listTable.Count == 0 ? 0 : dataGrid1.CurrentRowIndex + 1;
			listTable.Insert(idx, step);
			RefreshTable(idx);
		}

		private void btn_Change_Click(object sender, EventArgs e)
		{
			int idx = dataGrid1.CurrentRowIndex;
			if (idx < 0 || idx >= listTable.Count)
				return;
			TGenLevelsParamToTable step = ReadStep();
			if (step == null)
				return;
			listTable[idx] = step;
			RefreshTable(idx);
		}

		private void btn_Delete_Click(object sender, EventArgs e)
		{
			int idx = dataGrid1.CurrentRowIndex;
			if (idx < 0 || idx >= listTable.Count)
				return;
			listTable.RemoveAt(idx);
			// Deleting the last row makes the one above current; deleting the only row passes -1,
			// which binds the empty list and leaves the fields unchanged.
			RefreshTable(Math.Min(idx, listTable.Count - 1));
		}

		private void btn_OK_Click(object sender, EventArgs e)
		{
			d_param.curVal = GenLevelsToStr(listTable);
			// Yes, not OK, is the result that reports the new table.
			this.DialogResult = DialogResult.Yes;
		}

		private void btn_Cancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// The steps as Setting.GetArraysValFromStr reads them: "level|duration;" each.
		/// </summary>
		private static string GenLevelsToStr(ArrayList list)
		{
			string s = "";
			foreach (TGenLevelsParamToTable t in list)
				s = s + t.x + "|" + t.y + ";";
			return s;
		}
	}
}
