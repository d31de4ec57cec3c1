/*
 * Builds chart images and HTML report pages for measured parameters, and handles the result-export
 * dialog. CreateGraphJPG sets up a ChartForm from one parameter row, adds optional upper and lower
 * limit masks looked up in the DataSet, draws the points and saves the chart as a JPEG under Path.
 * CreateTable_State0 and CreateTable_State2 write a page that shows such images and lists the
 * values in a table, after the header lines passed in SL_COMMON. The export handlers show a
 * progress panel over the export dialog while it works and let the user pick a .db file.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices.API;
using System.Windows.Forms;
using CommonData;
using NewPocketControls;

namespace TreeListControl_PDA
{
	public partial class Form1
	{
		#region Создание графика и таблиц с данными для HTML файла
		//========================================
		//Создание jpg файла с графиком
		//========================================
		public void CreateGraphJPG	(DataSet ds, string Path, string file_name, int cnt, float[] arr_x, float[] arr_y, DataRow Row)
		{
			// Every field listed here must exist in Row; numeric fields are parsed from their
			// text, so an empty or non-numeric value throws before any chart is created.
			int id_param = Convert.ToInt32(Row["ID_MEAS_PARAM"].ToString());
			int id_mptype = Convert.ToInt32(Row["ID_PARAM"].ToString());
			int ptype = Convert.ToInt32(Row["TYPE_PARAM"].ToString());
			int typestat = Convert.ToInt32(Row["TYPE_STAT"].ToString());
			string AXIS_X_Name = Row["NAME"].ToString();
			string AXIS_X_Dimension = Row["DIMENSION_X"].ToString();
			string Value = Row["VALUE"].ToString();
			string AXIS_X_Format = Row["FORMAT_VAL_X"].ToString();
			string Name = Row["NAME"].ToString();
			string Dimension = Row["DIMENSION"].ToString();
			string NormH = Row["NORM_H"].ToString();
			string NormL = Row["NORM_L"].ToString();
			string Format_Param = Row["FORMAT_VAL"].ToString();
			string Signf = Row["SIGNATURE"].ToString();
			string List_result_ID = Row["LIST_RES_PARAMS"].ToString();
			
			Rectangle rect;
			
			// The image size follows the on-screen chart area: in portrait the whole base panel,
			// in landscape the form width minus the base panel and a 2-pixel gap.
			if (Resolution.bScreenPortrait)
				rect = new Rectangle(0,0,panel_base.ClientSize.Width, panel_base.ClientSize.Height);
			else
				rect = new Rectangle(0,0,this.ClientSize.Width-panel_base.Bounds.Width-2, panel_base.ClientSize.Height);
	
			DataStruct.TDataEx DataEx = new DataStruct.TDataEx(DataStruct.EditorsTypes.NoEdit,"", id_mptype, Name);

			DataEx.AXIS_X_Dimension = AXIS_X_Dimension;
			DataEx.AXIS_X_Format = AXIS_X_Format;
			DataEx.AXIS_X_Name = AXIS_X_Name;
			DataEx.Format_Param = Format_Param;
			DataEx.Dimension = Dimension;
			DataEx.Name = Name;
			DataEx.id_Param = id_mptype;

			DataEx.id_measParam = id_param;
			DataEx.typeParam = ptype;
			DataEx.id_Signal = Convert.ToInt32(Row["ID_SIGNAL"]);

			// Parameters of the OStat statistic type are shown with up to three decimals whatever
			// FORMAT_VAL says.
			if ((int)typestat == (int)TypeStat.OStat)
				DataEx.Format_Param = "0.###";
			
			DataEx.Format_Param_Graph = Setting.ConvertStr(DataEx.Format_Param, ".", "0", "#");

			// Each limit is set only when its column text is non-empty, so blank database values
			// leave the DataEx defaults in place; numbers are parsed with the Russian culture.
			if (Row["MAX_VAL"].ToString().Length > 0)							
				DataEx.maxVal = Convert.ToDouble(Row["MAX_VAL"], Setting.cultureRus);
			
			if (Row["MIN_VAL"].ToString().Length > 0)							
				DataEx.minVal = Convert.ToDouble(Row["MIN_VAL"], Setting.cultureRus);
			
			if (Row["DELTA"].ToString().Length > 0)							
				DataEx.inc = Convert.ToDouble(Row["DELTA"], Setting.cultureRus);
			
			if (Row["X_MAX_VAL"].ToString().Length > 0)							
				DataEx.X_maxVal = Convert.ToDouble(Row["X_MAX_VAL"], Setting.cultureRus);
			
			if (Row["X_MIN_VAL"].ToString().Length > 0)							
				DataEx.X_minVal = Convert.ToDouble(Row["X_MIN_VAL"], Setting.cultureRus);
			
			ChartForm fb2 = new ChartForm(this, rect, DataEx);
			// The closing handler is attached before CloseChart is called at the end, so
			// ChartForm_Closing also runs for these off-screen charts.
			fb2.Closing += new System.ComponentModel.CancelEventHandler(ChartForm_Closing);

			//маски верхнего и нижнего пределов
			TMASK tdfhig = null;
			TMASK tdflow = null;

			fb2.fastChart1.Format_X = AXIS_X_Format;
			fb2.fastChart1.Format_Y = Format_Param;
			fb2.fastChart1.cursors.State=CommonData.eStateCursors.null_csg;

			// The chart is built before the masks are applied and the data drawn.
			fb2.ConstructChartForHTML(Signf);
			#region Маски верхнего и нижнего предела
			//Маски по верхнему и нижнему пределу
			if (List_result_ID.IndexOf(((int)RespTypes.StatVectHighLimitParamsMask).ToString()) > -1)
			{
				ArrayList ArrIdMask = new ArrayList();
				// NORM_H holds the mask ids; each is looked up in Table_MASK and the names are
				// joined with a trailing ';' after each, e.g. ids 3 and 7 give "nameA;nameB;".
				CommonData.Setting.GetArrValFromStr(NormH, ArrIdMask);

				string strmask = "";
				DataRow rowmask;
				for (int i = 0; i < ArrIdMask.Count; i++)
				{
					rowmask = GetDefVal(ds, "Table_MASK", new object[] { Convert.ToInt32(ArrIdMask[i].ToString()) });
					strmask += rowmask["NAME"].ToString() + ";";
				}
				// The point values and count come from one result-vector row and the parameter
				// mask from another, both keyed by the parameter id and a response type; GetDefVal
				// is indexed straight away, so both rows are expected to exist.
				DataRow rowfloatmask = GetDefVal(ds, "Table_RESULT_VECT", new object[] { id_mptype, (int)RespTypes.NumHighLimitMask });
				DataRow rowmask1 = GetDefVal(ds, "Table_RESULT_VECT", new object[] { id_mptype, (int)RespTypes.StatVectHighLimitParamsMask });
				tdfhig = new TMASK(strmask, rowfloatmask["VALUE"].ToString(),
					rowmask1["VALUE"].ToString(), Convert.ToInt32(rowfloatmask["CNT"].ToString()), Color.LightBlue, true, Setting.cultureRus);
			}

			// Same lookup as the upper mask but driven by NORM_L, drawn in pink and with the last
			// flag false.
			if (List_result_ID.IndexOf(((int)RespTypes.StatVectLowLimitParamsMask).ToString()) > -1)
			{
				ArrayList ArrIdMask = new ArrayList();
				CommonData.Setting.GetArrValFromStr(NormL, ArrIdMask);

				string strmask = "";
				DataRow rowmask;
				for (int i = 0; i < ArrIdMask.Count; i++)
				{
					rowmask = GetDefVal(ds, "Table_MASK", new object[] { Convert.ToInt32(ArrIdMask[i].ToString()) });
					strmask += rowmask["NAME"].ToString() + ";";
				}

				DataRow rowfloatmask = GetDefVal(ds, "Table_RESULT_VECT", new object[] { id_mptype, (int)RespTypes.NumLowLimitMask });
				DataRow rowmask1 = GetDefVal(ds, "Table_RESULT_VECT", new object[] { id_mptype, (int)RespTypes.StatVectLowLimitParamsMask });
				tdflow = new TMASK(strmask, rowfloatmask["VALUE"].ToString(),
					rowmask1["VALUE"].ToString(), Convert.ToInt32(rowfloatmask["CNT"].ToString()), Color.LightPink, false, Setting.cultureRus);				
			}
			// Either mask may still be null here when its response id is absent from the list.
			fb2.UpdateMaskOnChartForHTML(tdfhig, tdflow);
			#endregion

			// Points are drawn when there are fewer than two, when the type is DEGRADATION, or
			// when the first X is below the last X. For example cnt=3 with arr_x {5,3,1} and
			// NORMAL type draws nothing, though the axes are still set below.
			if (cnt<2 || (cnt>1 && ((arr_x[0] < arr_x[cnt - 1] && ptype != (int)ParamType.DEGRADATION) || ptype == (int)ParamType.DEGRADATION)))
			{
				// A type matching none of these cases draws no data.
				switch (ptype)
				{
					case (int)ParamType.AREA:
						fb2.fastChart1.DrawArea(arr_x, arr_y, cnt);break;
					case (int)ParamType.MULTILINE :
						fb2.fastChart1.DrawFewLine(arr_x, arr_y, cnt);break;
					case (int)ParamType.NORMAL:
						fb2.fastChart1.DrawLine(arr_x, arr_y, cnt);break;
					case (int)ParamType.DEGRADATION:
						fb2.fastChart1.DrawPoint(arr_x, arr_y, cnt);break;
				}
			}
			// With fewer than two points the X range comes from X_MIN_VAL/X_MAX_VAL; otherwise it
			// spans the first and last X, which assumes arr_x is in ascending order.
			if (cnt < 2)
				fb2.fastChart1.SetMinMax(DataEx.minVal, DataEx.maxVal, DataEx.inc, DataEx.X_minVal, DataEx.X_maxVal, fb2.fastChart1.Increment_X);
			else
				fb2.fastChart1.SetMinMax(DataEx.minVal, DataEx.maxVal, DataEx.inc, arr_x[0], arr_x[cnt - 1], fb2.fastChart1.Increment_X);
			
			fb2.fastChart1.Zoom_AutoY();
			// The image is written before the form is closed, since CloseChart ends the chart's
			// use.
			fb2.fastChart1.ToJpg(Path + "\\" + file_name);
	
			fb2.CloseChart();
		}

		//========================================
		//Создание страницы в html формате для графика
		//========================================
		public void  CreateTable_State0(string  Path, string PathCall_Graph, string PathCall_GraphJPG, string str_name,
			string str_dimension_X,
			string str_dimension,
			ArrayList SL_COMMON, int NumRepeatCycle, int AllNumRepeatCycle, int cnt_y, float[] arr_x, float[] arr_y, int  cnt_y_norm_ok, 
			int[] arr_y_norm_ok)
		{
			string str;			
			ArrayList FileBody = new ArrayList();

			FileBody.Add("<tr><td>&nbsp</td></tr>");
			FileBody.Add("<tr><td><H5 align=left><NOBR>Вызов номер " + NumRepeatCycle.ToString() + " из " + AllNumRepeatCycle.ToString() + "</NOBR></H5></td></tr>");
			FileBody.Add("<tr><td><H5 align=left><NOBR>Параметр: " + str_name + "</NOBR></H5></td></tr>");
			FileBody.Add("<tr><td>&nbsp</td></tr>");

			FileBody.Add("<tr><td align=center><IMG SRC=\"" + PathCall_GraphJPG + "\" BORDER=1></td></tr>");
			FileBody.Add("<tr><td>&nbsp</td></tr>");

			FileBody.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");

			str = "<TR bgcolor=\"wheat\">";

			// Values are laid out in up to 5 column pairs (X, value); fewer than 5 values gives a
			// single pair.
			int cnt_col = 5;//кол-во колонок в таблице

			if (cnt_y < cnt_col)
				cnt_col = 1;

			for (int j = 0; j < cnt_col; j++)
			{
				str += "<th>" + str_dimension_X + "</th><th>" + str_dimension + "</th>";
			}

			str += "</tr>";
			FileBody.Add(str);

			// Rows needed per column, rounded up: 12 values over 5 pairs gives 3 rows.
			int cnt_y1 = (int)Math.Ceiling((cnt_y * 1.0) / (cnt_col*1.0));


			for (int i = 0; i < cnt_y1; i ++)
			{
				str = "<tr>";
				
				for (int j = 0; j < cnt_col; j++)
				{
					// Filling runs down each column first: with 3 rows, row 0 holds values 0, 3,
					// 6, 9, and 12, which is past the 12 values and becomes empty cells.
					int num = i + cnt_y1 * j;

					if (num < cnt_y)
					{
						// Values at or below -100000000 act as a "no value" marker: the X is shown
						// and the value cell is left blank.
						if (arr_y[num] <= -100000000)
						{
							str+="<td>" + arr_x[num].ToString() + "</td><td>&nbsp</td>";
						}
						else
						{
							// Out-of-limit highlighting is used only when the limit-check array
							// covers every value; otherwise values print plain.
							if (cnt_y_norm_ok==cnt_y && arr_y_norm_ok[num]==(int)CommonData.CheckLimits.SNIZU)
							{
								str += "<td>" + arr_x[num].ToString() + "</td><td bgcolor=\"lightpink\">" + arr_y[num].ToString() + "</td>";
							}
							else
							{
									str += "<td>" + arr_x[num].ToString() + "</td><td>" + arr_y[num].ToString() + "</td>";
							}
						}
					}
					else
					{
						str += "<td>&nbsp</td><td>&nbsp</td>";
					}
				}
				str += "</tr>";
				FileBody.Add(str);
			}
			FileBody.Add("</table></td></tr>");
			FileBody.Add("<tr><td>&nbsp</td></tr>");

			//Добавляем конец файла
			FileBody.Add("</table></BODY>");

			// The page file is overwritten, not appended, and written as UTF-16
			// (Encoding.Unicode).
			StreamWriter f_w = new StreamWriter(Path + "\\" + PathCall_Graph, false, System.Text.Encoding.Unicode);
			try
			{
				//загружаем секцию
				for (int i = 0; i < SL_COMMON.Count; i ++)
				{
					f_w.WriteLine(SL_COMMON[i].ToString());
				}

				for (int i = 0; i < FileBody.Count; i ++)
				{
					f_w.WriteLine(FileBody[i].ToString());
				}
			}
			finally
			{
				// Disposing in finally closes the file even if writing a line throws.
				if (f_w != null) f_w.Dispose();
			}
		}

		//========================================
		//Создание страницы в html формате для таблицы
		//========================================
		public void  CreateTable_State2(string  Path, string PathCall_Graph, string PathCall_GraphJPG_Up, string PathCall_GraphJPG_Dn, 
			string str_name,
			string str_dimension_X,
			ArrayList SL_COMMON, int NumRepeatCycle, int AllNumRepeatCycle, int cnt_col, ArrayList arr_AttrName, 
			int cnt_y, float[] arr_x, int cnt_y_up, float[] arr_y_up, int cnt_y_dn, float[] arr_y_dn,
			int cnt_y_mo, float[] arr_y_mo, int cnt_y_sko, float[] arr_y_sko, int  cnt_y_norm_ok, 
			int[] arr_y_norm_ok)
		{
			string str;			
			ArrayList FileBody = new ArrayList();

			FileBody.Add("<tr><td>&nbsp</td></tr>");
			FileBody.Add("<tr><td><H5 align=left><NOBR>Вызов номер " + NumRepeatCycle.ToString() + " из " + AllNumRepeatCycle.ToString() + "</NOBR></H5></td></tr>");
			FileBody.Add("<tr><td><H5 align=left><NOBR>Параметр: " + str_name + "</NOBR></H5></td></tr>");
			FileBody.Add("<tr><td>&nbsp</td></tr>");

			// Each tolerance image block is included only when its series has values.
			if (cnt_y_up > 0)
			{
				FileBody.Add("<tr><td>Допуск 1кл.сверху</td></tr>");
				FileBody.Add("<tr><td>&nbsp</td></tr>");			
				FileBody.Add("<tr><td align=center><IMG SRC=\"" + PathCall_GraphJPG_Up + "\" BORDER=1></td></tr>");
				FileBody.Add("<tr><td>&nbsp</td></tr>");
			}

			if (cnt_y_dn > 0)
			{
				FileBody.Add("<tr><td>Допуск 1кл.снизу</td></tr>");
				FileBody.Add("<tr><td>&nbsp</td></tr>");			
				FileBody.Add("<tr><td align=center><IMG SRC=\"" + PathCall_GraphJPG_Dn + "\" BORDER=1></td></tr>");
				FileBody.Add("<tr><td>&nbsp</td></tr>");
			}

			FileBody.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");

			str = "<TR bgcolor=\"wheat\">";

			// The header takes its first cnt_col names from arr_AttrName, so the list must hold at
			// least that many and match the columns emitted per row below.
			for (int j = 0; j < cnt_col; j++)
			{
				str += "<th>" + arr_AttrName[j].ToString() + "</th>";
			}

			str += "</tr>";
			FileBody.Add(str);

			for (int i = 0; i < cnt_y; i ++)
			{
				str = "<tr>";

				str += "<td>" + arr_x[i].ToString() + "</td>";

				// A data column appears only when its series count is positive; each present array
				// is indexed up to cnt_y, so it needs at least cnt_y entries.
				if (cnt_y_up > 0)
					if (arr_y_up[i] <= -100000000)
					{
						str+="<td>&nbsp</td>";
					}
					else
					{
						str += "<td>" + arr_y_up[i].ToString() + "</td>";
					}

				if (cnt_y_dn > 0)
					if (arr_y_dn[i] <= -100000000)
					{
						str+="<td>&nbsp</td>";
					}
					else
					{
						str += "<td>" + arr_y_dn[i].ToString() + "</td>";
					}

				if (cnt_y_mo > 0)
					if (arr_y_mo[i] <= -100000000)
					{
						str+="<td>&nbsp</td>";
					}
					else
					{
						str += "<td>" + arr_y_mo[i].ToString() + "</td>";
					}

				if (cnt_y_sko > 0)
					if (arr_y_sko[i] <= -100000000)
					{
						str+="<td>&nbsp</td>";
					}
					else
					{
						str += "<td>" + arr_y_sko[i].ToString() + "</td>";
					}

				// The marker and 0 give a blank cell, NORMA prints the "in limits" text, and SNIZU
				// prints the "out of limits" text on pink. Any other value adds no cell.
				if (cnt_y_norm_ok > 0)
				{
					if (arr_y_norm_ok[i] <= -100000000)
						str+="<td>&nbsp</td>";
					else
						if (arr_y_norm_ok[i]==0)
						str += "<td>&nbsp</td>";
					else
						if (arr_y_norm_ok[i]==(int)CommonData.CheckLimits.NORMA)
						str += "<td>" + Setting.strnorma+ "</td>";
					else
						if (arr_y_norm_ok[i]==(int)CommonData.CheckLimits.SNIZU)
							str += "<td bgcolor=\"lightpink\">" + Setting.strNOnorma + "</td>";
				}

				str += "</tr>";
				FileBody.Add(str);
			}

			FileBody.Add("</table></td></tr>");
			FileBody.Add("<tr><td>&nbsp</td></tr>");

			//Добавляем конец файла
			FileBody.Add("</table></BODY>");

			StreamWriter f_w = new StreamWriter(Path + "\\" + PathCall_Graph, false, System.Text.Encoding.Unicode);
			try
			{
				//загружаем секцию
				for (int i = 0; i < SL_COMMON.Count; i ++)
				{
					f_w.WriteLine(SL_COMMON[i].ToString());
				}

				for (int i = 0; i < FileBody.Count; i ++)
				{
					f_w.WriteLine(FileBody[i].ToString());
				}
			}
			finally
			{
				if (f_w != null) f_w.Dispose();
			}
		}
		#endregion

		#region Экспорт результатов
		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			DataSet dset_export;
			// Gathers the result DataSet to export before the dialog opens; the -1 arguments are
			// passed as given.
			PrepareBeforeViewResult(out dset_export, true, -1, -1);

			DialogResultForm dlg = new DialogResultForm(dset_export, 3, true);
			// The three handlers let the dialog ask this form for a database file and show
			// progress while exporting.
			dlg.BeforeOpenDialog += new DialogResultForm.BeforeOpenDialogEventHandler(treeListView1_BeforeOpenDialog);
			dlg.AfterExport += new DialogResultForm.AfterExportEventHandler(Dialog_AfterExport);
			dlg.BeforeExport += new DialogResultForm.BeforeExportEventHandler(Dialog_BeforeExport);
			dlg.BringToFront();

			if (dlg.ShowDialog() == DialogResult.OK)
				this.Focus();
		}

		/// <summary>
		/// Called by the export dialog as it works; a negative percentage means progress is
		/// unknown, so the message has no number.
		/// </summary>
		private void Dialog_BeforeExport(object sender, DialogResultForm.BeforeExportEventArgs e)
		{
			if (e.prc < 0)
				ShowMessage("Идет экспорт результатов ...", "Внимание!");
			else
				ShowMessage("Идет экспорт результатов ..." + e.prc.ToString() + " % ", "Внимание!");

			Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			// The message panel is moved onto the dialog, so it shows above it during export.
			panel_Msg.Parent = (Control)sender;
			panel_Msg.Visible = true;
			panel_Msg.BringToFront();
			// Handles pending messages so the panel and cursor repaint while the export keeps the
			// UI thread busy.
			Application.DoEvents();
		}

		private void Dialog_AfterExport(object sender, System.EventArgs e)
		{
			Cursor.Current = System.Windows.Forms.Cursors.Default;
			// Puts the panel back on the main form and hides it, undoing Dialog_BeforeExport.
			panel_Msg.Parent = this;
			panel_Msg.Visible = false;
		}

		private void treeListView1_BeforeOpenDialog(object sender, DialogResultForm.BeforeOpenDialogEventArgs e)
		{
			// Browses the folder given by the dialog for .db files.
			DialogFileBrowser dlg = new DialogFileBrowser(e.path + "\\", "", ".db", true);
			if (dlg.ShowDialog() == DialogResult.OK && File.Exists(dlg.FileName))
			{
				// The chosen name and OK are set only if the user confirmed and the file exists;
				// otherwise the event arguments stay unchanged.
				e.filename = dlg.FileName;
				e.isOk = DialogResult.OK;
			}
		}
		#endregion
	}
}
