/*
 * Writes per-call detail pages and graph pages for a test cycle. CreateResultCall gets
 * per-parameter statistics and the on/off flags for 11 result columns from GetResultCommonCycle.
 * It then writes Call_Cycle_<cycle>_<repeat>.html: the common header lines, then a row per
 * parameter, where vector results link to a per-parameter page. CreateGraphic queries the vector
 * results of one result id into Table_RESULT_VECT and keys that table on ID_PARAM and ID_ATTR. For
 * each distinct parameter it pulls vectors through GetVectParam and passes them, with a page name
 * built the same way, to CreateGraphJPG and to CreateTable_State0 or CreateTable_State2. The key
 * is removed again at the end.
 */
using System;
using System.Collections;
using System.Data;
using SQLiteEngine;
using CommonData;
using System.IO;
using System.Drawing.Imaging;
using NewPocketControls;
using System.Windows.Forms;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// An id_last_Result of -1 returns before any query or file write. Otherwise
		/// GetResultCommonCycle fills the statistics list, the enable flags and the column titles.
		/// EnablParams[0] decides whether the header and the nested table are emitted at all.
		/// </summary>
		public void CreateResultCall(string Path, DataSet ds, ArrayList SL_COMMON, int NumCycle, int curID_Template, int NumRepeatCycle, int id_last_Result, int AllNumRepeatCycle)
		{
			ArrayList SL_Param_Stat;
			int[] EnablParams;
			string[] Names_Res_Param;

			string FilePath = "Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+".html";

			if (id_last_Result == -1) return;

			GetResultCommonCycle(0, id_last_Result, curID_Template,
				ref ds,
				out SL_Param_Stat,
				out EnablParams,
				out Names_Res_Param);

			ArrayList SL_Res_Cycle = new ArrayList(); //Список с результатами вызова в цикле

			//Часть 1
			if (EnablParams[0]>0)
			{
				SL_Res_Cycle.Add("<tr><td>&nbsp</td></tr>");
				SL_Res_Cycle.Add("<tr><td><H5 align=left><NOBR>Вызов номер "+NumRepeatCycle.ToString()+" из "+AllNumRepeatCycle.ToString()+"</NOBR></H5></td></tr>");
				SL_Res_Cycle.Add("<tr><td>&nbsp</td></tr>");

				SL_Res_Cycle.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");


				string strRow = "<TR bgcolor=\"wheat\">";
		
				strRow +="<th>Параметр</th>";

				// Both arrays must have at least 11 entries. The "Параметр" title and the title of
				// column 0 line up with the two cells each row writes for index 0.
				for (int i=0; i<11;i++)
				{
					if (EnablParams[i]>0) {strRow += "<th>"+Names_Res_Param[i]+"</th>";}
				}
				strRow += "</tr>";
				SL_Res_Cycle.Add(strRow);	
			}

			//Часть 2
			for (int i=0; i<SL_Param_Stat.Count; i++)
			{
				// Each list entry is an array of Param_Stat2 indexed by the same 0..10 column
				// numbers as EnablParams.
				Param_Stat2[] ParStat = (Param_Stat2[] )SL_Param_Stat[i];
				// Parameters whose first field is "&nbsp" get no row.
				if (ParStat[0].Result != "&nbsp")
				{
					string strRow = "<tr>";
					for (int j=0; j<11;j++)
					{
						if (j==0)
						{
							// "[~~]" in column 0 marks a vector result. Its cell links to
							// Call_Cycle_<cycle>_<repeat>_<name>.html with "/" and "\" in the name
							// replaced by "$", so "A/B" becomes "A$B". This matches the page name
							// CreateGraphic builds.
							if (ParStat[j].Result != "[~~]")
							{strRow = strRow+"<td>"+ParStat[j].name+"</td><td><nobr>"+ParStat[j].Result+" "+ParStat[j].dimension+"</nobr></td>";}
							else
							{//Если вектор стат результат
								string strRes = ParStat[j].name;
								strRes = strRes.Replace("/","$");
								strRes = strRes.Replace("\\","$");								
								strRow = strRow+"<td>"+ParStat[j].name+"</td><td><A href=\".\\Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+"_"+strRes+".html"+"\">"+ParStat[j].Result+"</A></td>";
							}
						}
						else if (EnablParams[j]>0) 
						{
							// Columns 1..10 are written only when enabled, so each row follows the
							// header's columns. "&nbsp" gives a blank cell. Columns 7 and 10 turn
							// pink when their text equals Setting.strNOnorma, ignoring case. Other
							// columns get column 0's dimension appended unless the row is a vector
							// result.
							if (ParStat[j].Result=="&nbsp") strRow = strRow+"<td>&nbsp</td>";
							else if (j==7 || j==10) //соотв  и освобожд
							{
								if (ParStat[j].Result.ToLower() == CommonData.Setting.strNOnorma.ToLower())
								{
									strRow = strRow+"<td bgcolor=\"lightpink\">"+ParStat[j].Result+"</td>";
								}
								else
								{
									strRow = strRow+"<td>"+ParStat[j].Result+"</td>";
								}
							}
							else
							{
								if (ParStat[0].Result != "[~~]")
								{strRow = strRow+"<td><nobr>"+ParStat[j].Result+" "+ParStat[0].dimension+"</nobr></td>";}
								else
								{//Если вектор стат результат
									strRow = strRow+"<td>"+ParStat[j].Result+"</td>";}
							}
						}
					}
					strRow = strRow+"</tr>";
					SL_Res_Cycle.Add(strRow);
				}
			}

			// The nested table is closed only if the header branch above opened it.
			if (EnablParams[0]>0)
			{
				SL_Res_Cycle.Add("</table></td></tr>");
			}
			SL_Res_Cycle.Add("</table></BODY>");


			// The file is overwritten in UTF-16, with the common lines first and then the result
			// lines.
			using (System.IO.StreamWriter HtmlFile=new System.IO.StreamWriter(Path+"\\"+FilePath , false,System.Text.Encoding.Unicode))
			{
				for (int i = 0; i<SL_COMMON.Count; i++)
				{
					HtmlFile.WriteLine(SL_COMMON[i].ToString());
				}

				for (int i = 0; i<SL_Res_Cycle.Count; i++)
				{
					HtmlFile.WriteLine(SL_Res_Cycle[i].ToString());
				}
			}


		}

		/// <summary>
		/// The join matches template parameter ids to task measurement ids plus 10000, and takes
		/// only vector rows of id_last_Result for curID_Template. The rows are filled into ds as
		/// Table_RESULT_VECT.
		/// </summary>
		public void CreateGraphic(string Path, DataSet ds, ArrayList SL_COMMON, int NumCycle, int curID_Template, int NumRepeatCycle, int id_last_Result, int AllNumRepeatCycle)
		{
			string strTV = " SELECT "+
				"Table_RESULT_VECT.ID_PARAM AS ID_PARAM "+
				" ,Table_RESULT_VECT.ID_ATTR AS ID_ATTR "+
				" ,Table_RESULT_VECT.CNT "+
				" AS CNT "+
				" ,Table_RESULT_VECT.VALUE "+
				" AS VALUE "+
				" ,Table_AXIS_X.NAME AS NAME_X "+
				" ,Table_AXIS_X.DIMENSION AS DIMENSION_X "+
				" ,Table_AXIS_X.FORMAT_VAL AS FORMAT_VAL_X "+
				" ,Table_MEAS_PARAM.NAME "+
				" AS NAME "+
				" ,Table_MEAS_PARAM.ID_PARAM "+
				" AS ID_MEAS_PARAM "+
				" ,Table_MEAS_PARAM.DIMENSION "+
				" AS DIMENSION "+
				" ,Table_MEAS_PARAM.TYPE_PARAM "+
				" AS TYPE_PARAM "+
				" ,Table_MEAS_PARAM.TYPE_STAT "+
				" AS TYPE_STAT "+
				" ,Table_MEAS_PARAM.MIN_VAL "+
				" AS MIN_VAL "+
				" ,Table_MEAS_PARAM.MAX_VAL "+
				" AS MAX_VAL "+
				" ,Table_MEAS_PARAM.DELTA "+
				" AS DELTA "+
				" ,Table_MEAS_PARAM.X_MIN_VAL "+
				" AS X_MIN_VAL "+
				" ,Table_MEAS_PARAM.X_MAX_VAL "+
				" AS X_MAX_VAL "+
				" ,Table_MEAS_PARAM.FORMAT_VAL "+
				" AS FORMAT_VAL "+
				" ,Table_MEAS_PARAM.SIGNATURE "+
				" AS SIGNATURE "+
				" ,Table_MEAS_PARAM.LIST_RES_PARAMS "+
				" AS LIST_RES_PARAMS "+
				" ,Table_TEMPLATE_MEAS_PARAM.NORM_L AS NORM_L "+
				" ,Table_TEMPLATE_MEAS_PARAM.NORM_H AS NORM_H "+
				" ,Table_TASK_MEASPARAM.ID_SIGNAL AS ID_SIGNAL"+
				" FROM Table_RESULT_VECT "+
				" INNER JOIN Table_TEMPLATE_MEAS_PARAM "+
				" ON Table_RESULT_VECT.ID_PARAM=Table_TEMPLATE_MEAS_PARAM.ID_PARAM "+
				" INNER JOIN Table_TASK_MEASPARAM "+
				" ON Table_TEMPLATE_MEAS_PARAM.ID_PARAM=(Table_TASK_MEASPARAM.ID+"+10000.ToString()+") "+
				" INNER JOIN Table_MEAS_PARAM "+
				" ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM "+
				" INNER JOIN Table_AXIS_X "+
				" ON Table_AXIS_X.ID_NAME_AXIS_X=Table_MEAS_PARAM.ID_NAME_AXIS_X "+
				" WHERE Table_RESULT_VECT.ID_RESULT= "+
				id_last_Result.ToString()+
				" AND Table_TEMPLATE_MEAS_PARAM.ID_TEMPLATE= "+
				curID_Template.ToString();


			string strTableVect = "Table_RESULT_VECT";

			StatementParser.ReturnResults(strTV, ref ds, strTableVect);

			// The key makes each (ID_PARAM, ID_ATTR) pair identify one row, and assigning it
			// throws if the query returned the same pair twice. It is set back to null at the end
			// of the method.
			DataColumn[] PrimaryKeyVectColumns = new DataColumn[2];
			PrimaryKeyVectColumns[0] = ds.Tables[strTableVect].Columns["ID_PARAM"];
			PrimaryKeyVectColumns[1] = ds.Tables[strTableVect].Columns["ID_ATTR"];

			ds.Tables[strTableVect].PrimaryKey = PrimaryKeyVectColumns;

			ArrayList SL_idPAram = new ArrayList(); 

			for (int i = 0;i<ds.Tables[strTableVect].Rows.Count; i++)
			{

				DataRow dr =  ds.Tables[strTableVect].Rows[i];
				int id_Param = System.Convert.ToInt32(dr["ID_PARAM"].ToString());

				// Only the first row seen for a parameter is processed. That row supplies the
				// name, units, type and attribute list; later rows of the same parameter are
				// skipped here.
				if (!SL_idPAram.Contains(id_Param))
				{
					SL_idPAram.Add(id_Param);

					string dimens_X = "&nbsp "+dr["DIMENSION_X"].ToString();
					string val = dr["VALUE"].ToString();	
					string name = dr["NAME"].ToString();	
					string dimens = "&nbsp "+dr["DIMENSION"].ToString();	
					string normh = dr["NORM_H"].ToString();
					string norml = dr["NORM_L"].ToString();
					int TYPE_STAT = System.Convert.ToInt32(dr["TYPE_STAT"].ToString());
					string LIST_RES_PARAMS = dr["LIST_RES_PARAMS"].ToString();
					int ID_ATTR = System.Convert.ToInt32(dr["ID_ATTR"].ToString());

					// The attribute ids are kept as strings because their presence is tested with
					// IndexOf on the LIST_RES_PARAMS text.
					string IDX_WAVE_PARAM = 240.ToString();
					string IDX_MAX_PARAM = 238.ToString();
					string IDX_MAX_TOLER= 507.ToString();
					string IDX_MIN_TOLER= 509.ToString();
					string IDX_SRED= 241.ToString();
					string IDX_SKO= 242.ToString();

					string StrDiaps = name;

					StrDiaps = StrDiaps.Replace("/","$");
					StrDiaps = StrDiaps.Replace("\\","$");

					string PatchD1 = "Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+"_"+StrDiaps+".html";

					// These arrays and counts are passed by ref for GetVectParam to fill with each
					// attribute's values and length.
					float[] Val_d_value = new Single[1];
					float[] Val_d_val1 = new Single[1];
					int[] ValMax = new int[1];

					int Num_WAVE_PARAM = 0; int Num_MAX_PARAM = 0;
					int NumMAX_TOLER = 0; int NumMIN_TOLER = 0; int Num_SRED = 0; int Num_SKO = 0;


					// Attribute 240 is read for every parameter, while 238 is read only when it
					// appears in the list; otherwise Num_MAX_PARAM stays 0.
					GetVectParam(ds, strTableVect, ref Num_WAVE_PARAM, ref Val_d_value, System.Convert.ToInt32(IDX_WAVE_PARAM), id_Param);

					if (LIST_RES_PARAMS.IndexOf(IDX_MAX_PARAM)>-1)
					{
						GetVectParam(ds, strTableVect, ref Num_MAX_PARAM, ref ValMax, System.Convert.ToInt32(IDX_MAX_PARAM), id_Param);
					}

					// When TYPE_STAT is not 2, attribute 86 is read into Val_d_val1, reusing
					// Num_WAVE_PARAM so that its count replaces the earlier one. The two series
					// are drawn to a .jpg with the page's base name, and CreateTable_State0 gets
					// both names. A TYPE_STAT of 2 is handled only on the last repeat, when
					// NumRepeatCycle equals AllNumRepeatCycle.
					if (TYPE_STAT!=2)
					{
						GetVectParam(ds, strTableVect, ref Num_WAVE_PARAM, ref Val_d_val1, System.Convert.ToInt32(86), id_Param);

						string PatchGr = "Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+"_"+StrDiaps+".jpg";

						CreateGraphJPG(ds, Path, PatchGr, Num_WAVE_PARAM, Val_d_value, Val_d_val1, dr);

						CreateTable_State0(Path, PatchD1, PatchGr, name, dimens_X, dimens, SL_COMMON,  NumRepeatCycle, AllNumRepeatCycle, Num_WAVE_PARAM, Val_d_value, Val_d_val1, Num_MAX_PARAM, ValMax );



					}
					else if (NumRepeatCycle==AllNumRepeatCycle) 
					{
						float[] ValMaxTol = new Single[1];
						float[] ValMinTol = new Single[1];
						float[] ValSred = new Single[1];
						float[] ValSKO = new Single[1];


						// CountGr counts the table columns and SL_HeaderGraph holds their titles
						// in the same order. Both start with the X-axis column. For example, if
						// 507, 509 and 242 are listed, CountGr ends at 4 and the titles are X,
						// upper tolerance, lower tolerance and СКО.
						int CountGr = 1;

						ArrayList SL_Header = new ArrayList(); //Список с результатами вызова в цикле
						ArrayList SL_HeaderGraph = new ArrayList(); //Список с заголовками графиков
						string File_handMT = "";
						string File_handMint = "";
						int PosScob =  -1;
						// The unit is the bracketed text in the entry for 84, or for 85 when 84 is
						// absent, read up to the next ";". For example, "84[dB];238" gives "dB".
						// An entry without ";" is read to the end of the list. A "[" at position 0,
						// no "[" at all, or no "]" after it, leaves the unit empty.
						PosScob =  LIST_RES_PARAMS.IndexOf(84.ToString());
						if (PosScob == -1) 
							PosScob =  LIST_RES_PARAMS.IndexOf(85.ToString());
						string dimens2 = "";
						if (PosScob>-1) 
						{
							dimens2 = LIST_RES_PARAMS.Substring(PosScob);
							int PosPoin = dimens2.IndexOf(";");
							if (PosPoin > -1) dimens2 = dimens2.Substring(0, PosPoin);
							int Pozq1 = dimens2.IndexOf("[");
							PosPoin = dimens2.IndexOf("]");
							if (Pozq1>0 && PosPoin>Pozq1) dimens2 = dimens2.Substring(Pozq1+1,PosPoin-Pozq1-1);
							else dimens2 = "";
						}
						SL_HeaderGraph.Add(dimens_X);

						if (LIST_RES_PARAMS.IndexOf(IDX_MAX_TOLER)>-1)
						{
							// Each tolerance series is drawn against the attribute 240 values as
							// X. Its .jpg name stays "" when the attribute is not listed, and that
							// "" is passed on to CreateTable_State2.
							File_handMT = "Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+"_"+StrDiaps+"_Допуск_1кл.сверху.jpg";
							GetVectParam(ds, strTableVect, ref NumMAX_TOLER, ref ValMaxTol, System.Convert.ToInt32(IDX_MAX_TOLER), id_Param);
							CreateGraphJPG(ds, Path,File_handMT, NumMAX_TOLER, Val_d_value, ValMaxTol, dr);
							CountGr++;
							SL_HeaderGraph.Add("Допуск 1кл.сверху"+","+dimens2);
						}

						if (LIST_RES_PARAMS.IndexOf(IDX_MIN_TOLER)>-1)
						{
							File_handMint = "Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+"_"+StrDiaps+"_Допуск_1кл.снизу.jpg";
							GetVectParam(ds, strTableVect, ref NumMIN_TOLER, ref ValMinTol, System.Convert.ToInt32(IDX_MIN_TOLER), id_Param);
							CreateGraphJPG(ds, Path, File_handMint , NumMIN_TOLER, Val_d_value, ValMinTol, dr);
							CountGr++;
							SL_HeaderGraph.Add("Допуск 1кл.снизу"+","+dimens2);
						}
						// Mean and СКО add table columns only; no graph is drawn for them.
						if (LIST_RES_PARAMS.IndexOf(IDX_SRED)>-1)
						{
							GetVectParam(ds, strTableVect, ref Num_SRED, ref ValSred, System.Convert.ToInt32(IDX_SRED), id_Param);
							CountGr++;
							SL_HeaderGraph.Add("Среднее"+","+dimens2);
						}
						if (LIST_RES_PARAMS.IndexOf(IDX_SKO)>-1)
						{
							GetVectParam(ds, strTableVect, ref Num_SKO, ref ValSKO, System.Convert.ToInt32(IDX_SKO), id_Param);
							CountGr++;
							SL_HeaderGraph.Add("СКО"+","+dimens2);
						}

						// A "Соответствие" column is added only when attribute 238 was read and
						// returned values.
						if (Num_MAX_PARAM>0)
						{
							CountGr++;
							SL_HeaderGraph.Add("Соответствие");
						}

						CreateTable_State2(Path, PatchD1, File_handMT, File_handMint, name, dimens_X, SL_COMMON,  NumRepeatCycle, AllNumRepeatCycle,CountGr, SL_HeaderGraph, Num_WAVE_PARAM, Val_d_value, NumMAX_TOLER, ValMaxTol, NumMIN_TOLER, ValMinTol, Num_SRED, ValSred, Num_SKO, ValSKO,  Num_MAX_PARAM,ValMax);
					}
				}	
 			}
			// Clears the key set above.
			ds.Tables[strTableVect].PrimaryKey = null;
		}
	}
}
