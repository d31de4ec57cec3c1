/*
 * Shows stored results in a grid, either scenario results (rows of TABLE_RES_SCN wrapped in
 * TResultParamToTable objects held in an ArrayList) or cycle results (TABLE_RES_CYCLE bound
 * directly). The mode given to the constructor (0 delete, 1 view, 2 HTML export, 3 copy into
 * another database) sets the captions and decides which handler each bottom button runs. The
 * selected row is read through a CurrencyManager. Viewing and HTML export only record IDs or a
 * flag and close with OK. Deleting runs SQL through StatementParser inside a named transaction.
 * Copying reads every row tied to one scenario result from the open database, switches the
 * connection to the target file, inserts what is missing with new IDs mapped through Hashtables,
 * and reopens the own database, reporting progress through BeforeExport and finishing with
 * AfterExport.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using SQLiteEngine;
using NewPocketControls;
using System.Collections.Generic;


namespace System.Windows.Forms
{
	/// <summary>
	/// Dialog form whose outcome the caller reads after it closes: DialogResult comes from dlgRes,
	/// and the chosen keys come from the public fields ID_Res_Scn, ID_Scn, NameObj and
	/// bExportAlltoHTML.
	/// </summary>
	public class DialogResultForm : Form
	{

		/// <summary>
		/// Sent to the BeforeOpenDialog subscriber with the starting folder in path; the subscriber
		/// puts the chosen file in filename and sets isOk to OK, otherwise open_dialog changes
		/// nothing.
		/// </summary>
		public class BeforeOpenDialogEventArgs : EventArgs
		{
			public string path;
			public string filename;
			public DialogResult isOk;
			public BeforeOpenDialogEventArgs(string _path)
			{
				path = _path;
			}
		}

		public class BeforeExportEventArgs : EventArgs
		{
			/// <summary>
			/// Progress percentage; it is 0 at the start, and during a multi-row export it is
			/// computed as 100 * (row index + step fraction) / row count.
			/// </summary>
			public int prc;
			public BeforeExportEventArgs(int _prc)
			{
				prc = _prc;
			}
		}
		public delegate void BeforeOpenDialogEventHandler(object sender, BeforeOpenDialogEventArgs e);
		public delegate void AfterExportEventHandler(object sender, EventArgs e);
		public delegate void BeforeExportEventHandler(object sender, BeforeExportEventArgs e);

		/// <summary>
		/// With no subscriber, isOk keeps its default value None, so the receiving database stays
		/// as it was.
		/// </summary>
		public event BeforeOpenDialogEventHandler BeforeOpenDialog;
		public event AfterExportEventHandler AfterExport;
		/// <summary>
		/// Raised many times during one export, once per finished step, each time with a higher
		/// percentage.
		/// </summary>
		public event BeforeExportEventHandler BeforeExport;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.DataGrid dataGrid1;
		private Panel panel1;
		private Button btn_Do;
		private Button button1;
		private Button btn_del_all;
		private Panel panel2;
		private Button btn1;
		private TextBox tBox1;

		/// <summary>
		/// Both are -1 after Load; the view, delete and export handlers set them from the current
		/// row, and GetResultFromDB builds its queries from them.
		/// </summary>
		public int ID_Res_Scn;
		public int ID_Scn;
		/// <summary>
		/// In view mode everything up to the last backslash is cut off, leaving only the last part
		/// of the name.
		/// </summary>
		public string NameObj;
		/// <summary>
		/// Used with the scenario GUID to find out whether the target database already holds this
		/// result.
		/// </summary>
		public string Res_DATETIME_START;
		
		/// <summary>
		/// Starts as No and becomes OK after a successful selection, delete or HTML export; the
		/// Closing handler copies it into DialogResult, so closing with the cancel button after a
		/// delete still reports OK.
		/// </summary>
		DialogResult dlgRes;
		/// <summary>
		/// Any value other than 0 to 3 leaves the designer captions in place, and both button
		/// dispatchers then do nothing.
		/// </summary>
		int _cOpen;
		/// <summary>
		/// In scenario mode the delete and export handlers cast currencyManager.Current to
		/// TResultParamToTable; in cycle mode Current is a DataRowView.
		/// </summary>
		bool _IsScn;
		/// <summary>
		/// Taken from the grid's BindingContext for the same object the grid is bound to, so its
		/// Position follows the grid's current row.
		/// </summary>
		public CurrencyManager currencyManager;
		DataSet _ds;
		/// <summary>
		/// Created only in scenario mode; the delete handlers remove entries from it through
		/// currencyManager and rebind the grid to it.
		/// </summary>
		ArrayList listTable;

		//для экспорт в другую БД
		string DatabaseName1;
		/// <summary>
		/// DatabaseName1 is the program's own database, which is reopened after every copy;
		/// DatabaseName2 is the receiving file, equal to it until the "..." button picks another.
		/// </summary>
		string DatabaseName2;
        //для экспорта в HTML при удалении всех
		public bool bExportAlltoHTML;

 

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGrid1 = new System.Windows.Forms.DataGrid();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btn_del_all = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.btn_Do = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btn1 = new System.Windows.Forms.Button();
            this.tBox1 = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGrid1
            // 
            this.dataGrid1.BackgroundColor = System.Drawing.Color.FromArgb(((byte)(128)), ((byte)(128)), ((byte)(128)));
            this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid1.Location = new System.Drawing.Point(0, 0);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.Size = new System.Drawing.Size(800, 550);
            this.dataGrid1.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btn_del_all);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.btn_Do);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 550);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 50);
            this.panel1.TabIndex = 1;
            // 
            // btn_del_all
            // 
            this.btn_del_all.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_del_all.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.btn_del_all.Location = new System.Drawing.Point(200, 11);
            this.btn_del_all.Name = "btn_del_all";
            this.btn_del_all.Size = new System.Drawing.Size(235, 35);
            this.btn_del_all.TabIndex = 5;
            this.btn_del_all.Text = "Удалить все\r\n";
            this.btn_del_all.Click += new System.EventHandler(this.btn_expdel_all_Click);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.button1.Location = new System.Drawing.Point(628, 11);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(144, 35);
            this.button1.TabIndex = 4;
            this.button1.Text = "Отмена";
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // btn_Do
            // 
            this.btn_Do.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Do.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.btn_Do.Location = new System.Drawing.Point(445, 11);
            this.btn_Do.Name = "btn_Do";
            this.btn_Do.Size = new System.Drawing.Size(155, 35);
            this.btn_Do.TabIndex = 3;
            this.btn_Do.Text = "Открыть";
            this.btn_Do.Click += new System.EventHandler(this.btn_Do_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Silver;
            this.panel2.Controls.Add(this.btn1);         
            this.panel2.Controls.Add(this.tBox1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(800, 25);
            this.panel2.TabIndex = 0;
            // 
            // btn1
            // 
            this.btn1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn1.Location = new System.Drawing.Point(760, 0);
            this.btn1.Name = "btn1";
            this.btn1.Size = new System.Drawing.Size(31, 24);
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
            this.tBox1.Size = new System.Drawing.Size(259, 17);
            this.tBox1.TabIndex = 3;
            this.tBox1.TabStop = false;
            this.tBox1.Text = "textBox1";
            this.tBox1.WordWrap = false;
            //
            //DialogResultForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.ControlBox = false;
            this.Controls.Add( this.panel2);
            this.Controls.Add( this.dataGrid1);
            this.Controls.Add( this.panel1);
            this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogResultForm";
            this.Text = "Просмотр";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.DialogResultForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.DialogResultForm_Closing);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

		/// <summary>
		/// Builds only the designer layout; no data is bound, and currencyManager and listTable
		/// stay null.
		/// </summary>
		public DialogResultForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Replaces the 120 set in InitializeComponent, so with Dpi scaling the controls are
            // scaled by the screen DPI relative to 96.
            AutoScaleDimensions = new SizeF(96, 96);
            AutoScaleMode = AutoScaleMode.Dpi;
		}

		/// <summary>
		/// The DataSet must hold TABLE_RES_SCN when IsScn is true and TABLE_RES_CYCLE otherwise,
		/// because the binding below looks the table up by that name.
		/// </summary>
		public DialogResultForm(DataSet ds,int cOpen, bool IsScn)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_cOpen = cOpen;
            AutoScaleDimensions = new SizeF(96, 96);
            AutoScaleMode = AutoScaleMode.Dpi;

			_IsScn = IsScn;
			_ds = ds;

            if (_IsScn)
            {
                // Each row becomes an object so the grid can bind to its properties; Load matches
                // this list with the table-style name "ArrayList", which is the name the DataGrid
                // uses for a list of that type.
                listTable = new ArrayList();
                foreach (DataRow dr in _ds.Tables["TABLE_RES_SCN"].Rows)
                {
                    TResultParamToTable rparamTable = new TResultParamToTable(dr);
                    listTable.Add(rparamTable);
                }
                
                dataGrid1.DataSource = listTable;
                // The CurrencyManager must be fetched for the very list object bound as
                // DataSource, or its position would not track the grid.
                currencyManager = (CurrencyManager)dataGrid1.BindingContext[listTable];
            }
            else
            {
                // Here the DataTable is bound directly, so Current yields a DataRowView and the
                // table style is keyed by the table name.
                dataGrid1.DataSource = ds.Tables["TABLE_RES_CYCLE"];
                currencyManager = (CurrencyManager)dataGrid1.BindingContext[_ds.Tables["TABLE_RES_CYCLE"]];
            }

			// Only mode 3 shows panel2, the bar with the receiving database path and its "..."
			// button; modes 0, 2 and 3 show the second button for the "all" action.
			switch (cOpen)
			{
				//result
				case 1: panel2.Visible = false;
					btn_del_all.Visible = false;
					btn_Do.Text		= "Открыть";
					this.Text		= "Просмотр";
					break;
				//delete
				case 0: panel2.Visible = false;
					btn_del_all.Visible = true;
					btn_Do.Text		= "Удалить";
					this.Text		= "Удаление";
					break;
				//export to html
				case 2: panel2.Visible = false;
					btn_del_all.Visible = true;
					this.btn_del_all.Text = "Экспортировать все";
					btn_Do.Text		= "Экспортировать";
					this.Text		= "Экспорт в HTML-протокол";
					break;
				//export to anydb
				case 3: panel2.Visible = true;
					btn_del_all.Visible = true;
					this.btn_del_all.Text = "Экспортировать все";
					btn_Do.Text		= "Экспортировать";
					this.Text		= "Экспорт в другую БД";

					// The receiving database starts out as the program's own database, until the
					// "..." button picks another one; the export reopens the own one afterwards.
					DatabaseName1 = CommonData.Setting.Analyzer_param.File_Database;

					// A "file:\" prefix (6 characters) is cut so the database path is a plain file path.
					if (DatabaseName1.IndexOf("file:\\") == 0) {
						DatabaseName1 = DatabaseName1.Remove(0, 6);
					}

					DatabaseName2 = DatabaseName1;

					// Stretches the path box up to 2 pixels short of the "..." button so the full
					// path is readable.
					tBox1.Width = btn1.Left - 2;
					tBox1.Text = "БД приема - " + DatabaseName1;
					break;
			}
            dlgRes = DialogResult.No;
		}

		/// <summary>
		/// Builds the grid columns, with widths taken from the client width; at 800 pixels the two
		/// scenario columns get (800-50)/2-1 = 374 each, and in cycle mode the number column gets
		/// 50 and the other three (800-70)/3-1 = 242 each.
		/// </summary>
		private void DialogResultForm_Load(object sender, EventArgs e){
			DataGridTableStyle dataGridTableStyle = new DataGridTableStyle();
			if(_IsScn){
				// "ArrayList" is the mapping name the DataGrid gives an ArrayList source; any
				// other name would leave the style unused.
				dataGridTableStyle.MappingName = "ArrayList";

				DataGridColumnStyle DATETIME_START = new DataGridTextBoxColumn();
				DATETIME_START.MappingName = "DATETIME_START";
				DATETIME_START.HeaderText = "Дата результата";
				DATETIME_START.Width = (ClientSize.Width-50)/2-1;
				dataGridTableStyle.GridColumnStyles.Add(DATETIME_START);

				DataGridColumnStyle NAME = new DataGridTextBoxColumn();
				NAME.MappingName = "NAME";
				NAME.HeaderText = "Результат сценария";
				NAME.Width = DATETIME_START.Width;
				dataGridTableStyle.GridColumnStyles.Add(NAME);
			}else{
				dataGridTableStyle.MappingName = "TABLE_RES_CYCLE";

				DataGridColumnStyle NUM_CYCLE_REPEAT = new DataGridTextBoxColumn();
				NUM_CYCLE_REPEAT.MappingName = "NUM_CYCLE_REPEAT";
				NUM_CYCLE_REPEAT.HeaderText = "№";
				NUM_CYCLE_REPEAT.Width = 50;
				dataGridTableStyle.GridColumnStyles.Add(NUM_CYCLE_REPEAT);

				DataGridColumnStyle DATETIME_START = new DataGridTextBoxColumn();
				DATETIME_START.MappingName = "DATETIME_START";
				DATETIME_START.HeaderText = "Дата начала";
				DATETIME_START.Width = (ClientSize.Width-70)/3-1;
				dataGridTableStyle.GridColumnStyles.Add(DATETIME_START);

				DataGridColumnStyle DATETIME_END = new DataGridTextBoxColumn();
				DATETIME_END.MappingName = "DATETIME_END";
				DATETIME_END.HeaderText = "Дата окончания";
				DATETIME_END.Width = DATETIME_START.Width;
				dataGridTableStyle.GridColumnStyles.Add(DATETIME_END);

				DataGridColumnStyle STR_RESULT = new DataGridTextBoxColumn();
				STR_RESULT.MappingName = "STR_RESULT";
				STR_RESULT.HeaderText = "Результат вызова";
				STR_RESULT.Width = DATETIME_START.Width;
				dataGridTableStyle.GridColumnStyles.Add(STR_RESULT);
			}
			dataGrid1.TableStyles.Add(dataGridTableStyle);
			dataGrid1.Refresh();
			// Resetting the keys here means a caller that gets No back also sees -1 in both
			// fields.
			ID_Res_Scn = -1; ID_Scn = -1;
		}
		
		/// <summary>
		/// Refuses while a scenario is running (bStartScn), and does nothing when the grid has no
		/// current row.
		/// </summary>
		private void button1_Click(object sender, EventArgs e){
			if (CommonData.Setting.bStartScn) {
				MessageBox.Show("Просмотр результатов не разрешен.Идет исполнение сценария!","Внимание!");
				return;
			}
			if (dataGrid1.CurrentRowIndex<0) return;
			if (_IsScn) {
				TResultParamToTable rowResScn = (TResultParamToTable)currencyManager.Current;
				ID_Res_Scn = rowResScn.ID_Res_Scn;
				ID_Scn = rowResScn.ID_Scn;
				NameObj = rowResScn.NAME;
				// Cuts the name down to its last backslash-separated part: "dir\sub\name" becomes
				// "sub\name" and then "name", and the loop stops when IndexOf returns -1; a
				// backslash at index 0 also ends the loop, because only positions above 0 are cut.
				int sopos = 0;
				do {
					sopos = NameObj.IndexOf("\\", 0, NameObj.Length);
					if (sopos > 0) {
						NameObj = NameObj.Remove(0, sopos + 1);
					}
				} while (sopos > 0);
			}
			else
			{
				// In cycle mode only ID_RESULT is read, and it is stored in ID_Res_Scn for the
				// caller.
				DataRowView drv = (DataRowView)currencyManager.Current;
				ID_Res_Scn = Convert.ToInt32(drv["ID_RESULT"]);					
			}
			dlgRes = DialogResult.OK;
			// Setting DialogResult on a modally shown form closes it.
			this.DialogResult = dlgRes;

		}
		
		/// <summary>
		/// Deletes the selected scenario result in one transaction: for each of its cycle rows the
		/// values in Table_RESULT and Table_RESULT_VECT and then the cycle row itself, and finally
		/// the Table_RES_SCN row matching both IDs. The guards return early when there is no
		/// current row or the position lies outside the list.
		/// </summary>
		private void btn_Del_Click(object sender, EventArgs e)
		{
			if (dataGrid1.CurrentRowIndex<0) return;
			if (currencyManager.Count<1) return;
			if (currencyManager.Position>=currencyManager.Count) return;
			if (currencyManager.Position<0)return;
			string cmdStr;
			TResultParamToTable rowResScn = (TResultParamToTable) currencyManager.Current;
			ID_Res_Scn = rowResScn.ID_Res_Scn;
			ID_Scn = rowResScn.ID_Scn;

			try 
			{
				// If any statement throws, the catch rolls the whole delete back, shows a message
				// and leaves the grid and list untouched.
				StatementParser.BeginTransaction("DeleteResult");
				DataSet resCycleDs = new DataSet();
				cmdStr = " SELECT * FROM Table_RES_CYCLE WHERE ID_RES_SCN=" + ID_Res_Scn.ToString();
				StatementParser.ReturnResults(cmdStr, ref resCycleDs, "Table_RES_CYCLE");
				for (int i=0; i<resCycleDs.Tables["Table_RES_CYCLE"].Rows.Count; i++) 
				{
					int ID_result = Convert.ToInt32(resCycleDs.Tables["Table_RES_CYCLE"].Rows[i]["ID_RESULT"]);
					cmdStr = " DELETE FROM Table_RESULT WHERE ID_RESULT=" + ID_result.ToString();
					StatementParser.UpdateSQLite(cmdStr);
					cmdStr = " DELETE FROM Table_RESULT_VECT WHERE ID_RESULT=" + ID_result.ToString();
					StatementParser.UpdateSQLite(cmdStr);
					cmdStr = " DELETE FROM Table_RES_CYCLE WHERE ID_RESULT=" + ID_result.ToString();
					StatementParser.UpdateSQLite(cmdStr);
				}
				cmdStr = " DELETE FROM Table_RES_SCN WHERE (ID_RES_SCN=" + ID_Res_Scn.ToString() + ") AND (ID_SCN=" + ID_Scn.ToString() + ")";
				StatementParser.UpdateSQLite(cmdStr);
				dlgRes = DialogResult.OK;
				StatementParser.CommitTransaction("DeleteResult");
			} 
			catch 
			{
				StatementParser.RollBackTransaction("DeleteResult");
				MessageBox.Show("Ошибка удаления результата!","Внимание!");
				return;
			}
			dataGrid1.DataSource = null;
			int pos = currencyManager.Position;
			currencyManager.RemoveAt(pos);
			// The list raises no change of its own, so the manager is told of it (its position
			// comes back onto the list), and the grid, which a new source puts on its first row,
			// is put on the row that took the deleted one's place, or on the last.
			currencyManager.Refresh();
			dataGrid1.DataSource = listTable;
			// Example: deleting the last of five rows (pos 4) leaves four, so Math.Min(4, 3) puts
			// the grid on row 3.
			if (listTable.Count > 0) dataGrid1.CurrentRowIndex = Math.Min(pos, listTable.Count-1);
			if((dataGrid1.CurrentRowIndex <0 && listTable.Count>0))dataGrid1.CurrentRowIndex = 1;
			dataGrid1.Refresh();
		}

		/// <summary>
		/// Runs however the form is closed, so the caller always receives the last value of dlgRes.
		/// </summary>
		private void DialogResultForm_Closing(object sender, CancelEventArgs e)
		{
			this.DialogResult = this.dlgRes;
		}

		/// <summary>
		/// Closes without setting a result itself; the Closing handler supplies dlgRes.
		/// </summary>
		private void button1_Click_1(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Sends the main button to the handler for the current mode: view, delete one, HTML
		/// export, or copy one result to the other database.
		/// </summary>
		private void btn_Do_Click(object sender, EventArgs e)
		{
			switch (this._cOpen)
			{
				//options
				case 1: button1_Click(sender, e);
					break;
				//delete
				case 0: btn_Del_Click(sender, e);
					break;
				//export to any file
				case 2: Export_Click(sender, e);
					break;
				//export to any file from any db
				case 3: ExportToAnyDb_Click(sender, e);
					break;
			}
		}

		/// <summary>
		/// Rebuilds listTable from the current rows of TABLE_RES_SCN, detaching the grid first and
		/// rebinding it to the refilled list; it needs listTable, which exists only in scenario
		/// mode.
		/// </summary>
		private void UpdateTable()
		{
			dataGrid1.DataSource = null;
			listTable.Clear();
			foreach (DataRow dr in _ds.Tables["TABLE_RES_SCN"].Rows)
			{
				TResultParamToTable rparamTable = new TResultParamToTable(dr);
				listTable.Add(rparamTable);
			}
			dataGrid1.DataSource = listTable;
		}

		/// <summary>
		/// Sends the second button to the "all" action for the mode; mode 1 falls into the
		/// delete-all branch, but the constructor hides this button in that mode.
		/// </summary>
		private void btn_expdel_all_Click(object sender, EventArgs e)
		{
			switch (this._cOpen)
			{
				//options
				case 1:	
				//delete
				case 0: btn_del_all_Click(sender, e);
					break;
				//export to any file
				case 2: Export_Click(sender, e);
					break;
				//export to any file from any db
				case 3: btn_exp_all_Click(sender, e);
					break;
			}
		}

		/// <summary>
		/// Empties all four result tables completely, not only the listed rows, in one transaction;
		/// the guards require a non-empty list with a valid position.
		/// </summary>
		private void btn_del_all_Click(object sender, EventArgs e)
		{
			if (currencyManager.Count<1) return;
			if (currencyManager.Position>=currencyManager.Count) return;
			if (currencyManager.Position<0)return;

			try 
			{
				StatementParser.BeginTransaction("DeleteResult");

				string cmdStr = " DELETE FROM Table_RESULT";
				StatementParser.UpdateSQLite(cmdStr);
				cmdStr = " DELETE FROM Table_RESULT_VECT";
				StatementParser.UpdateSQLite(cmdStr);
				cmdStr = " DELETE FROM Table_RES_CYCLE";
				StatementParser.UpdateSQLite(cmdStr);
				cmdStr = " DELETE FROM Table_RES_SCN";
				StatementParser.UpdateSQLite(cmdStr);

				dlgRes = DialogResult.OK;
				StatementParser.CommitTransaction("DeleteResult");

			}
			catch
			{
				StatementParser.RollBackTransaction("DeleteResult");
				MessageBox.Show("Ошибка удаления результатов!","Внимание!");
				return;
			}
			dataGrid1.DataSource = null;

			// Removes entries from the end one at a time until the manager reports none left,
			// which also empties listTable.
			do
			{
				if(currencyManager.Count>0)
					currencyManager.RemoveAt(currencyManager.Count-1);
			} while(currencyManager.Count>0);
			// The manager is told of the emptied list, as after a single delete.
			currencyManager.Refresh();
			dataGrid1.DataSource = listTable;
			dataGrid1.Refresh();
		}

		/// <summary>
		/// Serves both buttons in mode 2; comparing the sender with btn_del_all sets
		/// bExportAlltoHTML, and the form writes no HTML itself but closes with OK for its caller
		/// to read the flag and keys.
		/// </summary>
		private void Export_Click(object sender, EventArgs e)
		{
			if (CommonData.Setting.bStartScn) {
				MessageBox.Show("Экспорт результатов не разрешен.Идет исполнение сценария!","Внимание!");
				return;
			}
			if (dataGrid1.CurrentRowIndex<0) return;
			bExportAlltoHTML = (this.btn_del_all == sender);
			dlgRes = DialogResult.OK;
			this.DialogResult = dlgRes;
		}

		private void btn1_Click(object sender, EventArgs e)
		{		
			open_dialog(tBox1, ref DatabaseName2);
		}

		/// <summary>
		/// Opens the chooser at the folder of the current db_name, with a leading "file:\" (6
		/// characters) cut, and on OK updates the text box and the ref variable together.
		/// </summary>
		private void open_dialog(TextBox tbx, ref string db_name)
		{
			string mPath = System.IO.Path.GetDirectoryName(db_name);
			if (mPath.IndexOf("file:\\") == 0)
			{
				mPath = mPath.Remove(0, 6);
			}

			BeforeOpenDialogEventArgs e = new BeforeOpenDialogEventArgs(mPath);
			OnBeforeOpenDialog(e);

			if (e.isOk == DialogResult.OK)
			{
				tbx.Text = "БД приема - " + e.filename;
				db_name = e.filename;
			}
		}

		/// <summary>
		/// экспортировать все результаты в другую БД
		/// </summary>
		private void btn_exp_all_Click(object sender, EventArgs e)
		{
			// Copies every listed scenario result to the receiving database; it is refused while a
			// scenario is running.
			if (CommonData.Setting.bStartScn) {
				MessageBox.Show("Экспорт результатов не разрешен.Идет исполнение сценария!","Внимание!");
				return;
			}
            Cursor.Current = Cursors.WaitCursor;
			// DoEvents lets the wait cursor and the handlers of the progress event repaint before
			// the long loop starts.
			Application.DoEvents();
			OnBeforeExport(new BeforeExportEventArgs(0));
			for (int i = 0; i < currencyManager.Count; i++)
			{
				// Moving Position to i makes Current return row i; its keys go into the public
				// fields that GetResultFromDB and ExportToAnyDb read.
				currencyManager.Position = i;
				TResultParamToTable rowResScn = (TResultParamToTable)currencyManager.Current;
				Application.DoEvents();
				ID_Res_Scn = rowResScn.ID_Res_Scn;
				ID_Scn = rowResScn.ID_Scn;
				NameObj = rowResScn.NAME;
				Res_DATETIME_START = rowResScn.DATETIME_START;
                try
                {
                    // The first failure ends the whole loop with a message; results copied before
                    // it stay in the target, since each one is committed in its own transaction.
                    ExportToAnyDb(i, currencyManager.Count);
                }
                catch
                {
                    Cursor.Current = Cursors.Default;
                    OnAfterExport(new EventArgs());
                    MessageBox.Show("Ошибка экспорта в другую БД!","Внимание!");
                    return;
                }
                // Progress after row i: with 4 rows, finishing i = 1 reports 2 * 100 / 4 = 50.
                OnBeforeExport(new BeforeExportEventArgs((i+1) * 100 / currencyManager.Count));
			}
									
			Cursor.Current = Cursors.Default;
            OnAfterExport(new EventArgs());
		}

		/// <summary>
		/// экспортировать выбранный результат в другую БД
		/// </summary>
		private void ExportToAnyDb_Click(object sender, EventArgs e)
		{
			// Copies only the selected result; passing 0 and 1 to ExportToAnyDb turns the step
			// fractions 0.05 to 0.9 into 5 to 90 percent.
			if (CommonData.Setting.bStartScn) {
				MessageBox.Show("Экспорт результатов не разрешен.Идет исполнение сценария!","Внимание!");
				return;
			}
			if (currencyManager.Count<1) return;
			if (currencyManager.Position>=currencyManager.Count) return;
			if (currencyManager.Position<0)return;

			TResultParamToTable rowResScn = (TResultParamToTable)currencyManager.Current;
			ID_Res_Scn = rowResScn.ID_Res_Scn;
			ID_Scn = rowResScn.ID_Scn;
			NameObj = rowResScn.NAME;
			Res_DATETIME_START = rowResScn.DATETIME_START;

			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();
			OnBeforeExport(new BeforeExportEventArgs(0));
			try
			{
				ExportToAnyDb(0, 1);
			}
			catch
			{
				Cursor.Current = Cursors.Default;
				OnAfterExport(new EventArgs());
				MessageBox.Show("Ошибка экспорта в другую БД!","Внимание!");
				return;
			}
			Cursor.Current = Cursors.Default;
			OnAfterExport(new EventArgs());
		}

		/// <summary>
		/// сохранить в БД результат опроса абонента если он отсутствует
		/// </summary>
        private void ExportToAnyDb(int cur_mng, int cnt_mng)              
		{
			// Copies one scenario result: GetResultFromDB reads it from the own database, then the
			// connection moves to DatabaseName2 and the rows are inserted there in one
			// transaction, and the finally block always reopens DatabaseName1.
			DataSet ds = new DataSet();
			int id_res_scn = this.ID_Res_Scn;
			int idNewRes = -1;
			int idNewResScn = -1;
            int idNewTemplate = -1;
			// Keyed by source ID as a string; GetResultFromDB first stores each ID mapped to
			// itself, and the entries are replaced here by the IDs found or created in the target.
			Hashtable arr_ID_Result = new Hashtable();
			Hashtable arr_ID_Template = new Hashtable();
			Hashtable arr_ID_Address = new Hashtable();

			string commandStr;

			//вычитываем для сценария все данные
			GetResultFromDB(ref ds, arr_ID_Result, arr_ID_Template, arr_ID_Address, cur_mng, cnt_mng);

			// From here on every StatementParser and CommonData.Setting call works against the
			// receiving database until the finally block switches back.
			StatementParser.CloseDataBase();
            StatementParser.OpenDataBase(DatabaseName2);
			try
			{
				DataRow row1 = ds.Tables["Table_SCN"].Rows[0];
				DataSet ds1 = new DataSet();
				// A scenario result with the same scenario GUID and start time already in the
				// target means nothing is copied; this return happens before the transaction
				// begins, and the finally block still reopens the own database.
				commandStr = "SELECT Table_RES_SCN.*  FROM Table_RES_SCN INNER JOIN Table_SCN ON Table_SCN.ID_SCN=Table_RES_SCN.ID_SCN WHERE Table_RES_SCN.DATETIME_START='" + SqlText(Res_DATETIME_START) + "' AND TABLE_SCN.S_GUID='" + SqlText(row1["S_GUID"]) + "'";
				StatementParser.ReturnResults(commandStr, ref ds1, "Table_Res_Scn");
				//если такой сценарий есть
				if (ds1.Tables["Table_Res_Scn"].Rows.Count > 0)
					return;

				//проверяем сценарий котоый пошел
				commandStr = "SELECT * FROM Table_SCN WHERE TABLE_SCN.S_GUID='" + SqlText(row1["S_GUID"]) + "'";
				StatementParser.ReturnResults(commandStr, ref ds1, "Table_Scn");

				try
				{
                    StatementParser.BeginTransaction("CopyResult");
                    // When the scenario GUID is unknown in the target, its templates,
                    // configurations, addresses, scenario row and link rows are copied first;
                    // otherwise the existing ID_SCN is reused and only the results follow.
                    if (ds1.Tables["Table_Scn"].Rows.Count == 0)
					{
						//вычитываем для сценария все шаблоны
						for (int i=0; i < ds.Tables["Table_TEMPLATE"].Rows.Count;i++)
						{
							DataRow rowTemplate = ds.Tables["Table_TEMPLATE"].Rows[i];

							commandStr = "SELECT * FROM Table_TEMPLATE WHERE TABLE_TEMPLATE.S_GUID='" + SqlText(rowTemplate["S_GUID"]) + "'";
							StatementParser.ReturnResults(commandStr, ref ds1, "Table_TEMPLATE");

							//определяем - есть ли такой шаблон или нет
							string idTemplateStr = rowTemplate["ID_TEMPLATE"].ToString();
							if (ds1.Tables["Table_TEMPLATE"].Rows.Count == 0)
							{
							    // A new ID is one above the value GetMaxIdx returns for the
							    // column, and it is fetched again for each inserted row.
							    idNewTemplate = CommonData.Setting.GetMaxIdx("Table_TEMPLATE", "ID_TEMPLATE") + 1;
							    arr_ID_Template[idTemplateStr] = idNewTemplate.ToString();

								//для шаблона, которого нет на нашем компе
								string idConfigStr = rowTemplate["ID_CONFIG"].ToString();
								string idNewConfigStr = "0";
								string configGuid = "";
								DataRow rowConfig = null;
								// A configuration ID of "0" means the template has none; it is
								// then inserted with configuration 0 and nothing is looked up.
								if (idConfigStr != "0")
								{
									for (int j=0; j<ds.Tables["Table_CONFIG"].Rows.Count;j++)
									{
										// Finds the configuration's source row by its ID, then
										// looks it up in the target by its GUID.
										if(ds.Tables["Table_CONFIG"].Rows[j]["ID_CONFIG"].ToString() == idConfigStr)
										{
											rowConfig = ds.Tables["Table_CONFIG"].Rows[j];
											configGuid = rowConfig["S_GUID"].ToString();
											break;
										}
									}
									commandStr = "SELECT * FROM Table_CONFIG WHERE Table_CONFIG.S_GUID='" + SqlText(configGuid) + "'";
									StatementParser.ReturnResults(commandStr, ref ds1, "Table_CONFIG");

									// A missing configuration is inserted under a new ID together
									// with its own parameter rows; an existing one only lends its
									// ID.
									if (ds1.Tables["Table_CONFIG"].Rows.Count == 0)
									{
										int idNewConfig = CommonData.Setting.GetMaxIdx("Table_CONFIG", "ID_CONFIG") + 1;
										idNewConfigStr = idNewConfig.ToString();
										CommonData.Setting.InsertRow("Table_CONFIG", "ID_CONFIG,S_GUID,NAME,LASTUPDATES" ,
											idNewConfigStr + ",'" + SqlText(rowConfig["S_GUID"]) + "','" + SqlText(rowConfig["NAME"]) + "','" + SqlText(rowConfig["LASTUPDATES"]) + "'");
										for (int j=0; j<ds.Tables["Table_CONFIG_PARAM"].Rows.Count;j++)
										{
											DataRow rowConfigParam = ds.Tables["Table_CONFIG_PARAM"].Rows[j];
											if(rowConfigParam["ID_CONFIG"].ToString() == idConfigStr)
											{
												CommonData.Setting.InsertRow("Table_CONFIG_PARAM", "ID_CONFIG,ID_SIGNAL,ID_MEAS_PARAM,ID_ATTR,VALUE,NUM_ORDER" ,
													idNewConfigStr + ","
													+ rowConfigParam["ID_SIGNAL"] + ","
													+ rowConfigParam["ID_MEAS_PARAM"] + ","
													+ rowConfigParam["ID_ATTR"] + ",'"
													+ SqlText(rowConfigParam["VALUE"]) + "'," + rowConfigParam["NUM_ORDER"]);
											}
										}
									}
									else{
										idNewConfigStr = ds1.Tables["Table_CONFIG"].Rows[0]["ID_CONFIG"].ToString();
									}
								}

							    // The template row is inserted under the new ID with the resolved
							    // configuration ID, and its cycle and measurement parameter rows
							    // follow under the same new ID.
							    CommonData.Setting.InsertRow("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG" ,
							    idNewTemplate.ToString() + ",'" + SqlText(rowTemplate["S_GUID"]) + "'," +
							    "'" + SqlText(rowTemplate["NAME"]) + "'," +
							    "'" + SqlText(rowTemplate["COMMENT"]) + "'," +
							    rowTemplate["PROTECT"] + ",'" +
							    SqlText(rowTemplate["LASTUPDATES"]) + "'," +
							    idNewConfigStr);

							    for (int j = 0; j < ds.Tables["Table_Template_CYCLE_PARAM"].Rows.Count; j++) {
							        DataRow rowGroupParam = ds.Tables["Table_Template_CYCLE_PARAM"].Rows[j];
							        if (idTemplateStr == rowGroupParam["ID_TEMPLATE"].ToString()) {
							            CommonData.Setting.InsertRow("Table_Template_CYCLE_PARAM",
							                "ID_TEMPLATE,ID_PARENT,ID_CYCLE_PARAM,VALUE" ,
							                idNewTemplate.ToString() + ","
							                + rowGroupParam["ID_PARENT"] + ","
							                + rowGroupParam["ID_CYCLE_PARAM"] + ",'"
							                + SqlText(rowGroupParam["VALUE"]) + "'");
							        }
							    }
							    for (int j = 0; j < ds.Tables["Table_Template_MEAS_PARAM"].Rows.Count; j++) {
							        DataRow rowGroupParam = ds.Tables["Table_Template_MEAS_PARAM"].Rows[j];
							        if (idTemplateStr == rowGroupParam["ID_TEMPLATE"].ToString()) {
							            CommonData.Setting.InsertRow("Table_Template_MEAS_PARAM",
							                "ID_TEMPLATE,ID_PARAM,FLAGS,NORM_H,NORM_L",
							                idNewTemplate.ToString() + ","
							                + rowGroupParam["ID_PARAM"] + ","
							                + rowGroupParam["FLAGS"] + ",'"
							                + SqlText(rowGroupParam["NORM_H"]) + "','"
							                + SqlText(rowGroupParam["NORM_L"]) + "'");
							        }
							    }

							}
							else
							{
							    // An existing template is not copied; only its target ID is
							    // recorded for the link rows.
							    arr_ID_Template[idTemplateStr] = ds1.Tables["Table_TEMPLATE"].Rows[0]["ID_TEMPLATE"].ToString();
							}
						}
						// Example: for row 1 of 4 this reports (int)(100 * 1.4 / 4) = 35 percent.
						OnBeforeExport(new BeforeExportEventArgs((int)(100 * (cur_mng + 0.4) / cnt_mng)));
						for (int i=0; i < ds.Tables["Table_ADDRESS"].Rows.Count;i++)
						{
							DataRow rowTemplate = ds.Tables["Table_ADDRESS"].Rows[i];
							// Addresses are matched in the target by VALUE, not by ID.
							commandStr = "SELECT * FROM Table_ADDRESS WHERE TABLE_ADDRESS.VALUE='" + SqlText(rowTemplate["VALUE"]) + "'";
							StatementParser.ReturnResults(commandStr, ref ds1, "Table_ADDRESS");
							string idAddrStr = rowTemplate["ID_ADDRESS"].ToString();
							if (ds1.Tables["Table_ADDRESS"].Rows.Count == 0)
							{
								// idNewTemplate is reused here to hold the new address ID.
								idNewTemplate = CommonData.Setting.GetMaxIdx("Table_ADDRESS", "ID_ADDRESS") + 1;
								arr_ID_Address[idAddrStr] = idNewTemplate.ToString();
								CommonData.Setting.InsertRow("Table_ADDRESS", "ID_ADDRESS,LIST_ELEM,VALUE",
                                    arr_ID_Address[idAddrStr].ToString() + ",'"
                                    + SqlText(rowTemplate["LIST_ELEM"]) + "','"
                                    + SqlText(rowTemplate["VALUE"]) + "'");
								for (int j=0; j<ds.Tables["Table_ADDRESS_ELEM"].Rows.Count;j++)
								{
									DataRow rowGroupParam = ds.Tables["Table_ADDRESS_ELEM"].Rows[j];
									if(idAddrStr == rowGroupParam["ID_ADDRESS"].ToString())
									{
										CommonData.Setting.InsertRow("Table_ADDRESS_ELEM", "ID_ADDRESS,ID_ELEM_ADR,VALUE" ,
											arr_ID_Address[idAddrStr].ToString()+ "," + rowGroupParam["ID_ELEM_ADR"] + ",'" + SqlText(rowGroupParam["VALUE"]) + "'");
									}
								}
							}
							else{
								arr_ID_Address[idAddrStr] = ds1.Tables["Table_ADDRESS"].Rows[0]["ID_ADDRESS"].ToString();
							}
						}
						OnBeforeExport(new BeforeExportEventArgs((int)(100 * (cur_mng + 0.5) / cnt_mng)));
						// Despite its name, idNewResScn holds the new ID_SCN of the scenario row
						// from here on.
						idNewResScn = CommonData.Setting.GetMaxIdx("Table_SCN", "ID_SCN") + 1;
						CommonData.Setting.InsertRow("Table_SCN", "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES" ,
							idNewResScn.ToString()+",'" + SqlText(row1["S_GUID"]) + "'," + "'" + SqlText(row1["NAME"]) + "','" + SqlText(row1["COMMENT"]) + "'," + row1["PROTECT"] + ",'" + SqlText(row1["LASTUPDATES"])+"'");
						for (int i=0; i < ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows.Count;i++)
						{
							DataRow rowTemplate = ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[i];

							// Each link row has its template and both address IDs translated
							// through the maps filled above.
							CommonData.Setting.InsertRow("Table_SCN_TEMPLATE_ADDRESS", "ID_SCN,ID_TEMPLATE,ID_ADDRESS_OUT,ID_ADDRESS_IN,NUM_CYCLE" ,
								idNewResScn.ToString() + ","
								+ arr_ID_Template[rowTemplate["ID_TEMPLATE"].ToString()] + ","
								+ arr_ID_Address[rowTemplate["ID_ADDRESS_OUT"].ToString()] + ","
								+ arr_ID_Address[rowTemplate["ID_ADDRESS_IN"].ToString()]+ ","
								+ rowTemplate["NUM_CYCLE"]);
						}
					}
					else
					{
						idNewResScn = Convert.ToInt32(ds1.Tables["Table_Scn"].Rows[0]["ID_SCN"].ToString());
					}

					OnBeforeExport(new BeforeExportEventArgs((int)(100 * (cur_mng + 0.6) / cnt_mng)));
					string tableName = "Table_RES_SCN";
					// One new ID_RES_SCN is taken, and every row read for this result is inserted
					// with it under the target scenario ID.
					id_res_scn = CommonData.Setting.GetMaxIdx(tableName, "ID_RES_SCN") + 1;
					for (int i=0; i < ds.Tables[tableName].Rows.Count;i++)
					{
						DataRow rowTemplate = ds.Tables[tableName].Rows[i];

						CommonData.Setting.InsertRow(tableName, "ID_RES_SCN,ID_SCN,DATETIME_START" ,
							id_res_scn.ToString() + "," + idNewResScn.ToString() + ",'" +
							SqlText(rowTemplate["DATETIME_START"])+"'");
					}
					
					OnBeforeExport(new BeforeExportEventArgs((int)(100 * (cur_mng + 0.7) / cnt_mng)));
					tableName = "Table_RES_CYCLE";
					// Cycle rows get consecutive IDs: with a maximum of 10 and three rows they
					// become 11, 12 and 13, each recorded against its old ID for the value rows
					// below.
					idNewRes = CommonData.Setting.GetMaxIdx(tableName, "ID_RESULT") + 1;
					for (int i=0; i < ds.Tables[tableName].Rows.Count;i++)
					{
						DataRow rowTemplate = ds.Tables[tableName].Rows[i];
						arr_ID_Result[rowTemplate["ID_RESULT"].ToString()] = idNewRes++;

						CommonData.Setting.InsertRow(tableName, "ID_RESULT,ID_RES_SCN,NUM_CYCLE,NUM_CYCLE_REPEAT,DATETIME_START,DATETIME_END,STR_RESULT" ,
                            arr_ID_Result[rowTemplate["ID_RESULT"].ToString()].ToString() + "," + id_res_scn.ToString() + ","
							+ rowTemplate["NUM_CYCLE"].ToString() + ","
							+ rowTemplate["NUM_CYCLE_REPEAT"].ToString() + ",'"
							+ SqlText(rowTemplate["DATETIME_START"]) + "','"
							+ SqlText(rowTemplate["DATETIME_END"]) + "','"						
							+ SqlText(rowTemplate["STR_RESULT"]) + "'");
					}

					OnBeforeExport(new BeforeExportEventArgs((int)(100 * (cur_mng + 0.8) / cnt_mng)));
					tableName = "Table_RESULT";
					for (int i=0; i < ds.Tables[tableName].Rows.Count;i++)
					{
						DataRow rowTemplate = ds.Tables[tableName].Rows[i];

						// The value rows are written with their ID_RESULT translated through
						// arr_ID_Result, so they point at the new cycle rows.
						CommonData.Setting.InsertRow(tableName, "ID_RESULT,ID_PARAM,ID_ATTR,VALUE" ,
							arr_ID_Result[rowTemplate["ID_RESULT"].ToString()] + "," + rowTemplate["ID_PARAM"].ToString() + "," + rowTemplate["ID_ATTR"].ToString() + ",'" + SqlText(rowTemplate["VALUE"])+"'");
					}
					OnBeforeExport(new BeforeExportEventArgs((int)(100 * (cur_mng + 0.9) / cnt_mng)));
					tableName = "Table_RESULT_VECT";
					for (int i=0; i < ds.Tables[tableName].Rows.Count;i++)
					{
						DataRow rowTemplate = ds.Tables[tableName].Rows[i];

						CommonData.Setting.InsertRow(tableName, "ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE" ,
							arr_ID_Result[rowTemplate["ID_RESULT"].ToString()] + ","
							+ rowTemplate["ID_PARAM"].ToString() + ","
							+ rowTemplate["ID_ATTR"].ToString() + ","
							+ rowTemplate["CNT"].ToString() + ",'"
							+ SqlText(rowTemplate["VALUE"])+"'");
					}

					StatementParser.CommitTransaction("CopyResult");

				} 
				catch 
				{
					// Any failure undoes every insert of this result and is rethrown, so the
					// calling handler shows its message and stops.
					StatementParser.RollBackTransaction("CopyResult");
					throw;
				}
			} 
			finally 
			{
				StatementParser.CloseDataBase();
				StatementParser.OpenDataBase(DatabaseName1);
			}
		}

		/// <summary>
		/// Raises BeforeOpenDialog only when something is subscribed; the handler fills the same
		/// argument object that open_dialog then reads.
		/// </summary>
		protected void OnBeforeOpenDialog(BeforeOpenDialogEventArgs e)
		{
			if(BeforeOpenDialog != null) BeforeOpenDialog(this, e);
		}

        /// <summary>
        /// Reads from the currently open database everything tied to ID_Scn and ID_Res_Scn into
        /// named tables of ds, in the order scenario, cycles, results, link rows, templates with
        /// their parameters, configurations, addresses; ID lists built from earlier tables feed the
        /// IN clauses of later queries, and progress is reported at fractions 0.05 to 0.3.
        /// </summary>
        public void GetResultFromDB(ref DataSet ds, Hashtable arr_ID_Result, Hashtable arr_ID_Template, Hashtable arr_ID_Address, int cur_mng, int cnt_mng)
        {
            string commandStr = "";
            //вычитываем сценарий 
            commandStr = "SELECT * FROM Table_SCN WHERE TABLE_SCN.ID_SCN=" + ID_Scn;
            StatementParser.ReturnResults(commandStr, ref ds, "Table_SCN");
			
            //вычитываем результаты выполнения шаблонов
            commandStr = " SELECT * FROM Table_RES_CYCLE WHERE ID_RES_SCN=" + ID_Res_Scn.ToString() + " ORDER BY NUM_CYCLE,NUM_CYCLE_REPEAT";
            StatementParser.ReturnResults(commandStr, ref ds, "Table_RES_CYCLE");
            OnBeforeExport(new BeforeExportEventArgs((int)(100 * (cur_mng + 0.05) / cnt_mng)));
			
            string sIds = "";
            for (int i=0; i<ds.Tables["Table_RES_CYCLE"].Rows.Count;i++)
            {
                string str = ds.Tables["Table_RES_CYCLE"].Rows[i]["ID_RESULT"].ToString();
                if (i>0) sIds += ",";
                sIds += str;
                // Each ID is added once, mapped to itself, until ExportToAnyDb replaces the value
                // with the target ID.
                if(!arr_ID_Result.Contains(str))arr_ID_Result.Add(str, str);
            }
			
            //вычитываем результат выполнения сценария
            commandStr = " SELECT * FROM Table_RES_SCN WHERE ID_RES_SCN=" + ID_Res_Scn.ToString();
            StatementParser.ReturnResults(commandStr, ref ds, "Table_RES_SCN");
			
            //вычитываем результаты выполнения шаблонов
            commandStr = " SELECT * FROM Table_RESULT WHERE ID_RESULT IN (" + sIds + ")";
            StatementParser.ReturnResults(commandStr, ref ds, "Table_RESULT");
            OnBeforeExport(new BeforeExportEventArgs((int)(100 * (cur_mng + 0.1) / cnt_mng)));
			
            commandStr = " SELECT * FROM Table_RESULT_VECT WHERE ID_RESULT IN (" + sIds + ")";
            StatementParser.ReturnResults(commandStr, ref ds, "Table_RESULT_VECT");

            //вычитываем шаблоны для сцернария
            commandStr = " SELECT * FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN=" + ID_Scn.ToString();
            StatementParser.ReturnResults(commandStr, ref ds, "Table_SCN_TEMPLATE_ADDRESS");
            OnBeforeExport(new BeforeExportEventArgs((int)(100 * (cur_mng + 0.2) / cnt_mng)));
			
            sIds = "";
            for (int i=0; i<ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows.Count;i++)
            {
                string str = ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[i]["ID_TEMPLATE"].ToString();
                if (i>0) sIds += ",";
                sIds += str;
                if(!arr_ID_Template.Contains(str))arr_ID_Template.Add(str, str);
            }

            //template
            commandStr = " SELECT * FROM Table_Template WHERE ID_TEMPLATE IN (" + sIds + ")";
            StatementParser.ReturnResults(commandStr, ref ds, "Table_Template");
			
            commandStr = " SELECT * FROM Table_Template_CYCLE_PARAM WHERE ID_TEMPLATE IN (" + sIds + ")";
            StatementParser.ReturnResults(commandStr, ref ds, "Table_Template_CYCLE_PARAM");
			
            commandStr = " SELECT * FROM Table_Template_MEAS_PARAM WHERE ID_TEMPLATE IN (" + sIds + ")";
            StatementParser.ReturnResults(commandStr, ref ds, "Table_Template_MEAS_PARAM");

            string s_ids = "";
            // DataSet table lookup ignores case when only one table matches, so this reads the
            // "Table_Template" table filled above.
            for (int i=0; i<ds.Tables["Table_TEMPLATE"].Rows.Count;i++){
                if(i>0) s_ids += ",";
                // The list can repeat IDs and includes 0 for templates without a configuration.
                s_ids += ds.Tables["Table_TEMPLATE"].Rows[i]["ID_CONFIG"];
            }
			
            commandStr = " SELECT * FROM Table_CONFIG WHERE ID_CONFIG IN (" + s_ids + ")";
            StatementParser.ReturnResults(commandStr, ref ds, "Table_CONFIG");

            commandStr = " SELECT * FROM Table_CONFIG_PARAM WHERE ID_CONFIG IN (" + s_ids + ")";
            StatementParser.ReturnResults(commandStr, ref ds, "Table_CONFIG_PARAM");

            OnBeforeExport(new BeforeExportEventArgs((int)(100 * (cur_mng + 0.3) / cnt_mng)));

            sIds = "";
            for (int i=0; i<ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows.Count;i++)
            {
                string str = ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[i]["ID_ADDRESS_IN"].ToString();
                string str2= ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[i]["ID_ADDRESS_OUT"].ToString();
                if (i>0) sIds += ",";
                // Both address IDs of each link row go into the list, so the addresses of both
                // directions are read.
                sIds += str +","+ str2;
                if(!arr_ID_Address.Contains(str))arr_ID_Address.Add(str, str);
                if(!arr_ID_Address.Contains(str2))arr_ID_Address.Add(str2, str2);
            }
			
            //address
            commandStr = " SELECT * FROM Table_ADDRESS WHERE ID_ADDRESS IN (" + sIds + ")";
            StatementParser.ReturnResults(commandStr, ref ds, "Table_ADDRESS");
			
            commandStr = " SELECT * FROM Table_ADDRESS_ELEM WHERE ID_ADDRESS IN (" + sIds + ")";
            StatementParser.ReturnResults(commandStr, ref ds, "Table_ADDRESS_ELEM");
        }

		/// <summary>
		/// Raises AfterExport only when something is subscribed; the export handlers call it on
		/// success and on failure alike.
		/// </summary>
		protected void OnAfterExport(EventArgs e)
		{
			if(AfterExport != null) AfterExport(this, e);
		}
		
		/// <summary>
		/// Raises BeforeExport only when something is subscribed.
		/// </summary>
		protected void OnBeforeExport(BeforeExportEventArgs e)
		{
			if(BeforeExport != null) BeforeExport(this, e);
		}

		/// <summary>
		/// Doubles every single quote so a value can be placed inside a '...' SQL literal; a null
		/// or DBNull value becomes an empty string through Convert.ToString.
		/// </summary>
		private static string SqlText(object value)
		{
			return Convert.ToString(value).Replace("'", "''");
		}

	}
}
