/*
 * Loads template parameters and restores or saves the layout of chart windows for the tree list
 * form, through SQL strings run by StatementParser. GetTemplateCycleParam fills the shared
 * ds_Template DataSet with two keyed tables and records the current template in Setting. The
 * open-configuration handler reads TABLE_CONFIG_PARAM rows, groups them per chart, and applies
 * each stored attribute to the matching ChartForm. The save handlers write templates or scenarios,
 * then store every open chart's layout as one row per attribute under a configuration, inside a
 * named transaction that is rolled back on any exception.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;

using Generator;
using Sound;
using CommonData;
using DataStruct;
using SQLiteEngine;
using TreeListControl_PDA;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{

		#region услуги подсистемы параметров таблиц измерительных величин шаблонов
		/// <summary>
		/// Данная функция получает информацию о параметрах измерительных величин открываемого шаблона
		/// </summary>
		/// <param name="ID_Template"></param>
		private void GetTemplateCycleParam(int ID_Template)
		{
			// A new DataSet replaces any earlier one, so rows of a previously opened template are
			// dropped; both tables below are loaded into this same DataSet.
			ds_Template = new DataSet();
			string stSQL_Param = "Select * FROM TABLE_TEMPLATE_CYCLE_PARAM WHERE TABLE_TEMPLATE_CYCLE_PARAM.ID_TEMPLATE="+
				 ID_Template.ToString();
      		
			string tb_CYCLE_PARAM = "TABLE_TEMPLATE_CYCLE_PARAM";
			StatementParser.ReturnResults(stSQL_Param,ref ds_Template,tb_CYCLE_PARAM);

			// The composite key lets GetDefVal locate rows with Rows.Find using keys in this order
			// (template, parent, cycle parameter); the loaded rows must be unique on these three
			// columns.
			DataColumn[] PKC1= new DataColumn[3];
				PKC1[0] = ds_Template.Tables[tb_CYCLE_PARAM].Columns["ID_TEMPLATE"];
				PKC1[1] = ds_Template.Tables[tb_CYCLE_PARAM].Columns["ID_PARENT"];
				PKC1[2] = ds_Template.Tables[tb_CYCLE_PARAM].Columns["ID_CYCLE_PARAM"];
			ds_Template.Tables[tb_CYCLE_PARAM].PrimaryKey = PKC1;
			
			stSQL_Param = "Select * FROM TABLE_TEMPLATE_MEAS_PARAM WHERE TABLE_TEMPLATE_MEAS_PARAM.ID_TEMPLATE="+
				ID_Template.ToString();
			
         
			// The variable is reused to name the second table, which is keyed by (template,
			// parameter).
			tb_CYCLE_PARAM = "TABLE_TEMPLATE_MEAS_PARAM";
			StatementParser.ReturnResults(stSQL_Param,ref ds_Template,tb_CYCLE_PARAM);

			DataColumn[] PKC2= new DataColumn[2];
				PKC2[0] = ds_Template.Tables[tb_CYCLE_PARAM].Columns["ID_TEMPLATE"];
				PKC2[1] = ds_Template.Tables[tb_CYCLE_PARAM].Columns["ID_PARAM"];
			ds_Template.Tables[tb_CYCLE_PARAM].PrimaryKey = PKC2;
			// The current template id is recorded only after both tables have loaded and been
			// keyed.
			Setting.curID_Template = ID_Template;
		}	
		#endregion	

		#region handlers
		private void treeListView1_MenuOpenCfgClicked(object sender, MenuEventArgs e)
		{
            // The message is shown and DoEvents is called so it is painted before the slow rebuild
            // of the chart windows.
            this.ShowMessage("Идет обновление интерфейса...", "Внимание!");
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

			int ID_Config = e.ID_Result;

			// Sorting by NUM_ORDER keeps all attributes of one chart together, because
			// UpdateConfigParam writes every attribute of a chart with the same NUM_ORDER; the
			// grouping loop below depends on that.
			string stSQL_Charts = " SELECT * FROM Table_CONFIG_PARAM WHERE ID_CONFIG="+
				 ID_Config.ToString()+" ORDER BY NUM_ORDER,ID_ATTR ASC";

			DataSet ds_charts = new DataSet();
			StatementParser.ReturnResults(stSQL_Charts,ref ds_charts,"TABLE_CONFIG_PARAM");

			ArrayList arlst_Property = new ArrayList();// параметры размещения
			ArrayList arlst_Chart = new ArrayList();
			Hashtable ht_Chart = null;
			// читаем ключ конфигурации
			string stRow = "-1";
			int idx_CurrPos = e.idx_CurrPos;
			if (e.clearCharts)
				Clear_chart_forms();
			foreach (DataRow Row in ds_charts.Tables["TABLE_CONFIG_PARAM"].Rows)
			{
				int attr = Convert.ToInt32(Row["ID_ATTR"]);
				int id_MeasParam = Convert.ToInt32(Row["ID_MEAS_PARAM"]);
				int id_Signal = Convert.ToInt32(Row["ID_SIGNAL"]);
				// Group key of position, signal and measurement parameter; for example position 2,
				// signal 5 and parameter 7 give "2_5_7".
				string stRowNew = idx_CurrPos.ToString()+"_"+
					id_Signal.ToString()+"_"+
					id_MeasParam.ToString();
	

				// A change of key closes the previous group; on the first row ht_Chart is still
				// null, so nothing is flushed.
				if (stRow != stRowNew)
				{
					if (ht_Chart != null)
					{
						arlst_Chart.Add(stRow);
						arlst_Property.Add(ht_Chart);
					}
					ht_Chart = new Hashtable();
					stRow=stRowNew;
				}
				// Hashtable.Add throws if the same attribute id appears twice within one group,
				// and the exception leaves the handler.
				ht_Chart.Add(attr, Row["VALUE"]);
			}

			// Flushes the last group, which the loop never closes; with no rows at all both lists
			// stay empty.
			if (ht_Chart != null)
			{
				arlst_Chart.Add(stRow);
				arlst_Property.Add(ht_Chart);
			}
			
			
			// arlst_Chart and arlst_Property are parallel lists: index i holds a chart key and its
			// attribute table.
			for (int i=0;i<arlst_Property.Count;i++)
			{
				string st = arlst_Chart[i].ToString();
				MeasParam d_v = null;
				DataStruct.TDataEx d = null;
				bool b = false;
				// Linear search for the measured value whose position, signal and parameter build
				// the same key; if none matches, b stays false and the chart is skipped.
				foreach (DictionaryEntry de in Setting.MeasParamValues)
				{
					d_v = (MeasParam)de.Value;
					d = (DataStruct.TDataEx)d_v.d;
					if (st == idx_CurrPos.ToString()+"_"+d.id_Signal.ToString()+"_"+d.id_measParam.ToString())
					{
						b = true;
						break;
					}
				}
				
				// ViewChart is reached only when a match was found; if it returns true, the chart
				// form is fetched from Setting.ChartForms under the same key string.
				if (b && ViewChart(d, st, idx_CurrPos))
				{
					ChartForm ch = (ChartForm)Setting.ChartForms[st];
					Point pt_c1 = new Point(),pt_c2 = new Point();
					foreach (DictionaryEntry de in (Hashtable)arlst_Property[i])
					{

						// Values are parsed with Setting.cultureRus, the culture used when saving,
						// and rounded half away from zero: 12.5 gives 13, -12.5 gives -13, 2.4
						// gives 2.
						float f = float.Parse(de.Value.ToString(),Setting.cultureRus);
						int CurrenVal;
						if (f >= 0.0f)
							CurrenVal = (int)(f+0.5);
						else
							CurrenVal = (int)(f-0.5);

						// Attribute ids not listed here are ignored.
						switch ((int)de.Key)
						{
							case (int)ePropertyChart.POS_LEFT:
								ch.Left = CurrenVal;
								break;
							case (int)ePropertyChart.POS_TOP:
								ch.Top = CurrenVal;
								break;
							case (int)ePropertyChart.WIDTH:
								ch.Width = CurrenVal;
								break;
							case (int)ePropertyChart.HEIGHT:
								ch.Height = CurrenVal;
								break;
							case (int)ePropertyChart.WINDOW_STATE:
								ch.prWindowState = CurrenVal;
								break;


							// Color.FromArgb(int) reads the integer as a packed ARGB value.
							case (int)ePropertyChart.BACK_COLOR:
								ch.fastChart1.BackColorChart = Color.FromArgb(CurrenVal);
								break;

							case (int)ePropertyChart.BACK_COLOR_CURSOR1:
								ch.fastChart1.cursors.Color_Cursor1 = Color.FromArgb(CurrenVal);
								break;
							case (int)ePropertyChart.BACK_COLOR_CURSOR2:
								ch.fastChart1.cursors.Color_Cursor2 = Color.FromArgb(CurrenVal);
								break;
							case (int)ePropertyChart.BACK_COLOR_GRAPH:
								ch.fastChart1.GraphColorChart = Color.FromArgb(CurrenVal);
								break;

							case (int)ePropertyChart.BACK_COLOR_GRID:
								ch.fastChart1.AxisGrid.Color_Grid = Color.FromArgb(CurrenVal);
								break;

							case (int)ePropertyChart.Cursor_State:
								ch.fastChart1.cursors.State = CurrenVal;
								break;

							// Scale limits are parsed again as doubles rather than taken from the
							// rounded CurrenVal, so fractional limits survive.
							case (int)ePropertyChart.ScaleCurrent_minimum_Y:
								ch.fastChart1.cur_minimum_Y = Double.Parse(de.Value.ToString(),Setting.cultureRus);
								break;

							case (int)ePropertyChart.ScaleCurrent_minimum_X:
								ch.fastChart1.cur_minimum_X = Double.Parse(de.Value.ToString(),Setting.cultureRus);
								break;

							case (int)ePropertyChart.ScaleCurrent_maximum_X:
								ch.fastChart1.cur_maximum_X = Double.Parse(de.Value.ToString(),Setting.cultureRus);
								break;

							case (int)ePropertyChart.ScaleCurrent_maximum_Y:
								ch.fastChart1.cur_maximum_Y = Double.Parse(de.Value.ToString(),Setting.cultureRus);
								break;
							case (int)ePropertyChart.BindTable:
								ch.TableView = CurrenVal;
								break;

							// Cursor coordinates arrive as separate attributes, so they are
							// gathered into two points and applied after the loop.
							case (int)ePropertyChart.Cursor1_X:
								pt_c1.X = CurrenVal;
								break;
							case (int)ePropertyChart.Cursor2_X:
								pt_c2.X = CurrenVal;
								break;
							case (int)ePropertyChart.Cursor1_Y:
								pt_c1.Y = CurrenVal;
								break;
							case (int)ePropertyChart.Cursor2_Y:
								pt_c2.Y = CurrenVal;
								break;
						}
					}
					// A stored current maximum beyond the chart's full range widens the range;
					// this also changes X_maxVal on the shared TDataEx.
					if (ch.fastChart1.Maximum_X < ch.fastChart1.cur_maximum_X)
					{
						d.X_maxVal = ch.fastChart1.cur_maximum_X;	// новый предел
						ch.fastChart1.SetMinMax(d.minVal,d.maxVal,d.inc,d.X_minVal,d.X_maxVal,ch.fastChart1.Increment_X);
					}
					
					// An empty or inverted X window is repaired by moving its minimum to 0.
					if (ch.fastChart1.cur_maximum_X <= ch.fastChart1.cur_minimum_X)
						ch.fastChart1.cur_minimum_X = 0.0;
					
					
					// When result data exists, its last X sample (index sz_X-1) extends the
					// chart's maximum if it lies further out.
					if (d_v.ResultValue.Res.X != null && ch.fastChart1.Maximum_X < ((float[])d_v.ResultValue.Res.X)[d_v.ResultValue.Res.sz_X-1])
						ch.fastChart1.SetMax_X(((float[])d_v.ResultValue.Res.X)[d_v.ResultValue.Res.sz_X-1]);
				
					// The scale is recomputed only after all limits above have been set.
					ch.fastChart1.SetScale();
				
					{
						// Cursors are bound only when the restored state is CrossBind.
						ch.fastChart1.cursors.Bind = (ch.fastChart1.cursors.State == (int)BindCursor.CrossBind);
						ch.fastChart1.cursors.Pos_Cursor1 = pt_c1;
						ch.fastChart1.cursors.Pos_Cursor2 = pt_c2;
	            
						ch.ChangeCursors();
						ch.ViewTableGraph();
						ch.fastChart1.RepaintDrawRegion();
						Application.DoEvents();
					}
				}
			}
			// The wait cursor and the message shown at the start are removed once all charts are
			// processed.
			Cursor.Current=Cursors.Default;
            FormMsg.Visible = false;

		}

		/// <summary>
		/// Saves depending on the node type: the root saves all templates and then the scenario, a
		/// measurement category saves one template and its chart layout; any other node type leaves
		/// e.IsOk unchanged.
		/// </summary>
		private void treeListView1_MenuSaveAsClicked(object sender, MenuEventArgs e)
		{
			bool b = true;
			if (e.d.id_Param == (int)MeasType.Root)
			{
				if (Setting.bUpdateScn == false)
					Setting.bUpdateScn = true;
				// The scenario is saved only when saving all templates succeeded, and the combined
				// result goes back through e.IsOk.
				b = SaveAllTemplatesToDataBase(e.ID_Result);
				if (b)
					b = SaveUpdateScnToDataBase(e.ID_Result, e.Name);
				e.IsOk = b;
			}
			else if (e.d.id_Param == (int)MeasType.CATEGORY_MEAS_PARAM)
			{
				// The current scenario id is read from the tag of the scenario tree item.
				int id_curScn = ((DataStruct.TDataEx)((ListViewItem)this.ScnItem).Tag).id_curVal;
				Setting.CurrentCycle = e.curCycle;
				// ID_Template starts at the current maximum id and is passed by reference;
				// SaveTemplateToDataBase reports through IsInsert whether it inserted a row.
				int ID_Template = Setting.GetMaxIdx("Table_TEMPLATE","ID_TEMPLATE");
				bool IsInsert = false;

                // The update state of the current cycle is flagged during the save and cleared
                // only on success; after a failure it stays set.
                Setting.bUpdateTemplate = (UpdateState)Setting.arrbUpdateTemplate[e.curCycle];
                Setting.bUpdateTemplate.State = true;

				b = SaveTemplateToDataBase(ref e.ID_Result,e.d,ref ID_Template,ref IsInsert,id_curScn,e.Name);

				if (b)
				{
					int id_cfg = 0;
					// The chart layout is stored under the saved template's id.
					SaveCfgTemplate(e.d.id_curVal,ref id_cfg);
					if (IsInsert)
						Setting.GetNodeTemplate();
					// Reloads ds_Template so it matches the rows just written.
					GetTemplateCycleParam(e.d.id_curVal);
					Setting.bUpdateTemplate.State = false;
					e.IsOk = true;
				}
				else
					e.IsOk = false;
			}
		
		}

		/// <summary>
		/// Stores the open charts' layout in a configuration named like the template and links the
		/// template to it; with no charts, or an unknown template, nothing is written and id_config
		/// stays 0.
		/// </summary>
		private void SaveCfgTemplate(int id_template,ref int id_config)
		{
			id_config = 0;
			if (Setting.ChartForms.Count == 0)
				return;

			string curName="";
			DataSet ds_template = new DataSet();
			string strSqlGetCfg = " SELECT * FROM Table_TEMPLATE WHERE ID_TEMPLATE="+id_template.ToString();
			StatementParser.ReturnResults(strSqlGetCfg,ref ds_template,"Table_TEMPLATE");
			if (ds_template.Tables["Table_TEMPLATE"].Rows.Count > 0)
				curName = ds_template.Tables["Table_TEMPLATE"].Rows[0]["NAME"].ToString();
			else
				return;

			strSqlGetCfg = " SELECT * FROM Table_CONFIG WHERE NAME='"+
				EscapeSql(curName)+"'";
			// Table_CONFIG is added to the same DataSet as a second table.
			StatementParser.ReturnResults(strSqlGetCfg,ref ds_template,"Table_CONFIG");

			Guid idGuid= Guid.NewGuid();
			// проверяем есть ли уже такой набор переменных
			bool b_newCfg = false;
			// b_newCfg becomes true when a configuration of this name is found that no other
			// template uses, and that one is reused; otherwise a new configuration row is created
			// below.
			for (int i=0; i<ds_template.Tables["Table_CONFIG"].Rows.Count;i++)
			{
				id_config = int.Parse(ds_template.Tables["Table_CONFIG"].Rows[i]["ID_CONFIG"].ToString());
				if (!CheckCfgInTemplate(id_template,id_config))
				{
					b_newCfg = true;
					break;
				}
			}

			try 
			{
				// All writes share the "Update_Config" transaction; on an exception it is rolled
				// back, the error is swallowed, and the configuration nodes are not reloaded.
				StatementParser.BeginTransaction("Update_Config");
				if (!b_newCfg) // new
				{
					// New id is the current maximum plus one; a maximum of 14 gives 15.
					id_config = Setting.GetMaxIdx("Table_CONFIG","ID_CONFIG");
					id_config++;
					Setting.InsertRow("Table_CONFIG","ID_CONFIG,NAME",id_config.ToString()+",'"+EscapeSql(curName)+"'");
				}
					
				// Replaces every parameter row of this configuration with the current chart
				// layout.
				UpdateConfigParam(id_config);
				// Each save stamps a fresh GUID, written as 32 uppercase hex digits without
				// hyphens.
				Setting.UpdateFields("Table_CONFIG","LASTUPDATES="+Setting.GetUpdatesString()+",S_GUID='"+
					idGuid.ToString("N").ToUpper()+"'","ID_CONFIG="+id_config.ToString());

		
				// Links the template to the configuration in the same transaction.
				Setting.UpdateFields("Table_TEMPLATE","ID_CONFIG="+id_config.ToString(),"ID_TEMPLATE="+id_template.ToString());

				StatementParser.CommitTransaction("Update_Config");
				Setting.GetNodeConfig();
			}
			catch
			{
				StatementParser.RollBackTransaction("Update_Config");
			}
		}


		/// <summary>
		/// Same flow as SaveCfgTemplate but using the name the user gave and linking no template;
		/// passing -1 means a configuration counts as in use when any template with an id other
		/// than -1 references it.
		/// </summary>
		private void treeListView1_MenuSaveCfgAsClicked(object sender, MenuEventArgs e)
		{
			int id_config=0;
			string curName = e.Name;
			DataSet ds_template = new DataSet();
			
			string strSqlGetCfg = " SELECT * FROM Table_CONFIG WHERE NAME='"+EscapeSql(curName)+"'";
			StatementParser.ReturnResults(strSqlGetCfg,ref ds_template,"Table_CONFIG");
			Guid idGuid= Guid.NewGuid();

			// проверяем есть ли уже такой набор переменных
			bool b_newCfg = false;
			for (int i=0; i<ds_template.Tables["Table_CONFIG"].Rows.Count;i++)
			{
				id_config = int.Parse(ds_template.Tables["Table_CONFIG"].Rows[i]["ID_CONFIG"].ToString());
				if (!CheckCfgInTemplate(-1,id_config))
				{
					b_newCfg = true;
					break;
				}
			}

			try 
			{
				StatementParser.BeginTransaction("Update_Config");
				if (!b_newCfg) // new
				{
					id_config = Setting.GetMaxIdx("Table_CONFIG","ID_CONFIG");
					id_config++;
					Setting.InsertRow("Table_CONFIG","ID_CONFIG,NAME",id_config.ToString()+",'"+EscapeSql(curName)+"'");
				}
				
				UpdateConfigParam(id_config);
				Setting.UpdateFields("Table_CONFIG","LASTUPDATES="+Setting.GetUpdatesString()+",S_GUID='"+
				    idGuid.ToString("N").ToUpper()+"'","ID_CONFIG="+id_config.ToString());

				      
				StatementParser.CommitTransaction("Update_Config");

				Setting.GetNodeConfig();
			}
			catch
			{
				StatementParser.RollBackTransaction("Update_Config");
			}
		}

		#endregion

		#region update
		/// <summary>
		/// True when the template is addressed by a scenario that has result rows, found through
		/// the inner join.
		/// </summary>
		private bool CheckTemplateInResult(int ID_Template)
		{
			DataSet ds_template = new DataSet();
			string strSqlGetTemplate = "Select TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE "+
				" FROM TABLE_SCN_TEMPLATE_ADDRESS INNER JOIN TABLE_RES_SCN ON "+
				" TABLE_SCN_TEMPLATE_ADDRESS.ID_SCN=TABLE_RES_SCN.ID_SCN "+
				" WHERE TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE="+ID_Template.ToString();
			StatementParser.ReturnResults(strSqlGetTemplate,ref ds_template,"TABLE_SCN_TEMPLATE_ADDRESS");
			
			bool b = ds_template.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows.Count > 0;
			return b;
		}

		/// <summary>
		/// True when a scenario other than ID_curScn also uses the template.
		/// </summary>
		private bool CheckTemplateInScn(int ID_Template,int ID_curScn)
		{
			DataSet ds_template = new DataSet();
			string strSqlGetTemplate = "Select TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE "+
				" FROM TABLE_SCN_TEMPLATE_ADDRESS "+
				" WHERE (TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE="+ID_Template.ToString()+
				" AND (TABLE_SCN_TEMPLATE_ADDRESS.ID_SCN<>"+ID_curScn+"))";
			StatementParser.ReturnResults(strSqlGetTemplate,ref ds_template,"TABLE_SCN_TEMPLATE_ADDRESS");
			
			bool b = ds_template.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows.Count > 0;
			return b;
		}

		/// <summary>
		/// True when a template other than ID_Template references the configuration.
		/// </summary>
		private bool CheckCfgInTemplate(int ID_Template,int ID_curCfg)
		{
			DataSet ds_template = new DataSet();
			string strSqlGetTemplate = "Select * FROM TABLE_TEMPLATE "+
				" WHERE (TABLE_TEMPLATE.ID_CONFIG="+ID_curCfg.ToString()+
				" AND TABLE_TEMPLATE.ID_TEMPLATE<>" + ID_Template.ToString() + ")";
			StatementParser.ReturnResults(strSqlGetTemplate,ref ds_template,"TABLE_TEMPLATE");
			
			bool b = ds_template.Tables["TABLE_TEMPLATE"].Rows.Count > 0;
			return b;
		}
		
		/// <summary>
		/// True when the scenario has at least one result row.
		/// </summary>
		private bool CheckScnInResult(int ID_Scn)
		{
			DataSet ds_scn = new DataSet();
			string strSqlGetScn = "Select * FROM TABLE_RES_SCN WHERE TABLE_RES_SCN.ID_SCN="+
				ID_Scn.ToString();
			StatementParser.ReturnResults(strSqlGetScn,ref ds_scn,"TABLE_RES_SCN");
			
			bool b = ds_scn.Tables["TABLE_RES_SCN"].Rows.Count > 0;
			return b;
		}


		/// <summary>
		/// Writes the tree below item recursively: measurement-list categories go to
		/// SetNewValMeasParam, leaves are inserted directly, inner nodes recurse, and the item
		/// itself is inserted last, so children are written before their parent.
		/// </summary>
		public void SetNewVal(TreeListViewItem item, string Table_Name,int ID_TEMPLATE)
		{
			DataStruct.TDataEx d;;
			for (int i=0;i<item.Items.Count;i++)
			{
				d = (DataStruct.TDataEx)((ListViewItem)item.Items[i]).Tag;
				if (d.bMeasList == (int)CategoryAction.Set || d.bMeasList == (int)CategoryAction.SetEx)
				{
					SetNewValMeasParam(item.Items[i], "TABLE_TEMPLATE_MEAS_PARAM",ID_TEMPLATE);
				}

				else if (item.Items[i].Items.Count == 0)
				{
				  // The value is passed through Setting.ConvertToString and placed in single
				  // quotes.
				  Setting.InsertRow(Table_Name,
						"ID_TEMPLATE,ID_PARENT,ID_CYCLE_PARAM,VALUE",
						ID_TEMPLATE.ToString()+","+d.id_Parent.ToString()+","+
						d.id_Param.ToString()+",'"+Setting.ConvertToString(d.curVal)+"'");
				}
				else
					SetNewVal(item.Items[i], Table_Name,ID_TEMPLATE);
						
			}
			// The node passed in is written after its children, which also covers the root of the
			// first call.
			DataStruct.TDataEx dt = (DataStruct.TDataEx)((ListViewItem)item).Tag;
			Setting.InsertRow(Table_Name,
				"ID_TEMPLATE,ID_PARENT,ID_CYCLE_PARAM,VALUE",
				ID_TEMPLATE.ToString()+","+dt.id_Parent.ToString()+","+
				dt.id_Param.ToString()+",'"+Setting.ConvertToString(dt.curVal)+"'");
		}

		/// <summary>
		/// Deleting both tables' rows before rebuilding from TemplateItemEdit keeps a repeated save
		/// from leaving duplicate rows.
		/// </summary>
		private void UpdateTemplateCycleParam(int ID_Template)
		{
			string strSqlUpdate = "DELETE FROM TABLE_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE="+
				ID_Template.ToString();
			StatementParser.UpdateSQLite(strSqlUpdate);

			strSqlUpdate = "DELETE FROM TABLE_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE="+
				ID_Template.ToString();
			StatementParser.UpdateSQLite(strSqlUpdate);
			

			SetNewVal(TemplateItemEdit,"TABLE_TEMPLATE_CYCLE_PARAM",ID_Template);
			
		}

		/// <summary>
		/// Rewrites every parameter row of the configuration: existing rows are deleted, then each
		/// open chart adds one row per saved attribute.
		/// </summary>
		private void UpdateConfigParam(int id_Config)
		{
			string stConfig = id_Config.ToString();
			string strSqlUpdate = "DELETE FROM TABLE_CONFIG_PARAM WHERE ID_CONFIG="+stConfig;
			StatementParser.UpdateSQLite(strSqlUpdate);

			// окна графиков в порядке их создания
			ArrayList arlst_Charts = new ArrayList();
			// Insertion sort by OrderCreate, because Hashtable enumeration order is not defined;
			// for example orders 3, 1, 2 become 1, 2, 3, and equal orders stay in enumeration
			// order since only a strictly greater entry is passed over.
			foreach (DictionaryEntry de in Setting.ChartForms)
			{
				int order = ((ChartForm)de.Value).OrderCreate;
				bool bInserted = false;
				for (int i=0;i<arlst_Charts.Count;i++)
				{
					if (((ChartForm)arlst_Charts[i]).OrderCreate > order)
					{
						arlst_Charts.Insert(i, de.Value);
						bInserted = true;
						break;
					}
				}
				if (!bInserted)
					arlst_Charts.Add(de.Value);
			}

			// The position i becomes NUM_ORDER, which the open handler sorts by to rebuild the
			// charts in creation order.
			for (int i=0;i<arlst_Charts.Count;i++)
			{
				ChartForm ch = (ChartForm)arlst_Charts[i];
				// The first three column values (configuration, signal, parameter) joined by
				// commas, as InsertConfigParam places them straight into the values list.
				string stKey = stConfig+","+
					ch.d_Charting.id_Signal.ToString()+","+
					ch.d_Charting.id_measParam.ToString();

				InsertConfigParam(stKey, ePropertyChart.POS_LEFT, ch.Left.ToString(), i);
				InsertConfigParam(stKey, ePropertyChart.POS_TOP, ch.Top.ToString(), i);
				InsertConfigParam(stKey, ePropertyChart.WIDTH, ch.Width.ToString(), i);
				InsertConfigParam(stKey, ePropertyChart.HEIGHT, ch.Height.ToString(), i);
				// Scale limits are formatted with Setting.cultureRus so the open handler can parse
				// them with the same culture.
				InsertConfigParam(stKey, ePropertyChart.ScaleCurrent_minimum_X,
					((double)ch.fastChart1.cur_minimum_X).ToString(Setting.cultureRus), i);
				InsertConfigParam(stKey, ePropertyChart.ScaleCurrent_maximum_X,
					((double)ch.fastChart1.cur_maximum_X).ToString(Setting.cultureRus), i);
				InsertConfigParam(stKey, ePropertyChart.ScaleCurrent_maximum_Y,
					((double)ch.fastChart1.cur_maximum_Y).ToString(Setting.cultureRus), i);
				InsertConfigParam(stKey, ePropertyChart.ScaleCurrent_minimum_Y,
					((double)ch.fastChart1.cur_minimum_Y).ToString(Setting.cultureRus), i);
				InsertConfigParam(stKey, ePropertyChart.Cursor_State, ch.fastChart1.cursors.State.ToString(), i);
				InsertConfigParam(stKey, ePropertyChart.Cursor1_X, ch.fastChart1.cursors.Pos_Cursor1.X.ToString(), i);
				InsertConfigParam(stKey, ePropertyChart.Cursor1_Y, ch.fastChart1.cursors.Pos_Cursor1.Y.ToString(), i);
				InsertConfigParam(stKey, ePropertyChart.Cursor2_X, ch.fastChart1.cursors.Pos_Cursor2.X.ToString(), i);
				InsertConfigParam(stKey, ePropertyChart.Cursor2_Y, ch.fastChart1.cursors.Pos_Cursor2.Y.ToString(), i);
				InsertConfigParam(stKey, ePropertyChart.BindTable, ch.TableView.ToString(), i);
				InsertConfigParam(stKey, ePropertyChart.WINDOW_STATE, ch.prWindowState.ToString(), i);
			}
		}

		/// <summary>
		/// Builds the value list as key, attribute id, value and order; stValue is placed without
		/// quotes.
		/// </summary>
		private void InsertConfigParam(string stKey, ePropertyChart attr, string stValue, int numOrder)
		{
			Setting.InsertRow("TABLE_CONFIG_PARAM",
				"ID_CONFIG,ID_SIGNAL,ID_MEAS_PARAM,ID_ATTR,VALUE,NUM_ORDER",
				stKey+","+((int)attr).ToString()+","+stValue+","+numOrder.ToString());
		}

		#endregion		

		
		#region вспомогательные функции
		/// <summary>
		/// Returns null for a null DataSet, a missing table or an empty table; otherwise Rows.Find,
		/// which needs the primary key set in GetTemplateCycleParam and gives null when no row
		/// matches.
		/// </summary>
		private DataRow GetDefVal(DataSet ds,string tbName,object[] keys)
		{
			if (ds != null)
			{
				if (ds.Tables[tbName] != null)
				{
					if (ds.Tables[tbName].Rows.Count > 0)
						return ds.Tables[tbName].Rows.Find(keys);
				}
			}
			return null;
		}

		/// <summary>
		/// Doubles each single quote for use inside an SQL string literal, so it's becomes it''s;
		/// null is returned unchanged.
		/// </summary>
		private static string EscapeSql(string value)
		{
			if (value == null)
				return null;
			return value.Replace("'", "''");
		}
		#endregion

	}
	

}
