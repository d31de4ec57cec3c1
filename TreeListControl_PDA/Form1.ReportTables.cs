/*
 * Loads scenario results, templates and lookup tables into one DataSet, then renders per-cycle
 * HTML report pages from it. GetResultFromDB must run first, because CreateSUMM_Cycle reads
 * Table_RES_CYCLE and GetResultCommonCycle reads Table_MASK by name. CreateSUMM_Cycle picks the
 * latest repeat of a cycle and calls GetResultCommonCycle twice, with statistic types 1 and 2.
 * Each call turns joined result rows into one array of 11 attribute slots per parameter, and the
 * caller writes those arrays as two HTML tables after the shared SL_COMMON lines. CreateSETT_Cycle
 * writes the settings lines built by GetSettCommonCycle the same way.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Resources;
using CommonData;
using SQLiteEngine;


using System.Text;

using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Microsoft.WindowsCE.Forms;


namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each query goes through StatementParser.ReturnResults, which stores its rows in ds under
		/// the given table name. The later report methods read these tables by those exact names.
		/// </summary>
		public void GetResultFromDB(ref DataSet ds, int ID_Res_Scn, int ID_Scn)
		{
			string str="";
			// Rows come back ordered by cycle number, then by repeat number within each cycle.
			str= " SELECT * FROM Table_RES_CYCLE WHERE ID_RES_SCN=" + ID_Res_Scn.ToString() + " ORDER BY NUM_CYCLE,NUM_CYCLE_REPEAT";
			StatementParser.ReturnResults(str, ref ds,"Table_RES_CYCLE");

			string RESULTS = "";
			for (int i=0; i < ds.Tables["Table_RES_CYCLE"].Rows.Count; i++)
			{
				if (i>0) 
				{
					RESULTS +=",";
				}
				RESULTS += ds.Tables["Table_RES_CYCLE"].Rows[i]["ID_RESULT" ];
			}
			// Формируем список шаблонов используемых в сценарии
			str= " SELECT * FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN=" + ID_Scn.ToString();
			StatementParser.ReturnResults(str, ref ds,"Table_SCN_TEMPLATE_ADDRESS");

			// Joins the scenario's template IDs with commas for the IN clauses below. For example,
			// IDs 3 and 7 give "3,7". With no template rows the string stays empty and the clauses
			// read "IN ()".
			string TEMPLATE = "";
			for (int i=0; i < ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows.Count; i++)
			{
				if (i>0) 
				{
					TEMPLATE +=",";
				}
				TEMPLATE += ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[i]["ID_TEMPLATE" ];
			}
			str= " SELECT * FROM Table_Template WHERE ID_TEMPLATE IN (" + TEMPLATE +")";
			StatementParser.ReturnResults(str, ref ds,"Table_Template");

			str= " SELECT * FROM Table_Template_CYCLE_PARAM WHERE ID_TEMPLATE IN (" + TEMPLATE +")";
			StatementParser.ReturnResults(str, ref ds,"Table_Template_CYCLE_PARAM");

			str= " SELECT * FROM Table_Template_MEAS_PARAM WHERE ID_TEMPLATE IN (" + TEMPLATE +")";
			StatementParser.ReturnResults(str, ref ds,"Table_Template_MEAS_PARAM");


			// The lookup tables are loaded whole, with no filter on scenario or template.
			str= " SELECT * FROM Table_TASK";
			StatementParser.ReturnResults(str, ref ds,"Table_TASK");

			str= " SELECT * FROM Table_ADDRESS";
			StatementParser.ReturnResults(str, ref ds,"Table_ADDRESS");

			str= " SELECT * FROM Table_MASK";
			StatementParser.ReturnResults(str, ref ds,"Table_MASK");
			// A DataTable primary key lets rows be fetched by key with Rows.Find and makes the
			// column unique. Setting it on loaded data that holds a duplicate key throws.
			ds.Tables["Table_MASK"].PrimaryKey = new DataColumn[] {ds.Tables["Table_MASK"].Columns["ID_MASK"]};;
			
			str= " SELECT * FROM Table_DIRECT";
			StatementParser.ReturnResults(str, ref ds,"Table_DIRECT");
			ds.Tables["Table_DIRECT"].PrimaryKey = new DataColumn[] {ds.Tables["Table_DIRECT"].Columns["ID_DIRECT"]};;

			str= " SELECT * FROM Table_DIRECTION_ZONE";
			StatementParser.ReturnResults(str, ref ds,"Table_DIRECTION_ZONE");
			ds.Tables["Table_DIRECTION_ZONE"].PrimaryKey = new DataColumn[] {ds.Tables["Table_DIRECTION_ZONE"].Columns["ID_TYPE_DIRECT"]};;

			str= " SELECT * FROM Table_ATS_TYPE";
			StatementParser.ReturnResults(str, ref ds,"Table_ATS_TYPE");
			ds.Tables["Table_ATS_TYPE"].PrimaryKey = new DataColumn[] {ds.Tables["Table_ATS_TYPE"].Columns["ID_ATS_TYPE"]};;

			str= " SELECT * FROM Table_MAX_LEV";
			StatementParser.ReturnResults(str, ref ds,"Table_MAX_LEV");
			// Table_MAX_LEV is keyed by its VALUE column, not by an ID column.
			ds.Tables["Table_MAX_LEV"].PrimaryKey = new DataColumn[] {ds.Tables["Table_MAX_LEV"].Columns["VALUE"]};;
			
		}

		/// <summary>
		/// NumCycle counts from 1, while NUM_CYCLE in the table counts from 0, so NumCycle 3
		/// matches rows with NUM_CYCLE 2. Among those rows, the one with the highest
		/// NUM_CYCLE_REPEAT wins and is returned through NumCycleRepeat. On a tie the first row
		/// seen is kept, because the comparison is strict.
		/// </summary>
		public void CreateSUMM_Cycle(string Path,DataSet ds, ArrayList SL_COMMON, int NumCycle, int curID_Template, ref int NumCycleRepeat)
		{
			
			// The file is named by cycle only, e.g. "SUMM_Cycle_3.html", so each repeat of the
			// cycle overwrites the same file.
			string NameFile = "SUMM_Cycle_" + NumCycle.ToString() + ".html";
		
			NumCycleRepeat = -1;
			int id_last_Result = -1;
			
			// Извлекаем номер повторения цикла и ID_результата этого цикла из БД
			for (int i=0; i < ds.Tables["Table_RES_CYCLE"].Rows.Count; i++)
			{
				if (NumCycle == Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[i]["NUM_CYCLE"].ToString())+1)
				{
					int tmp = Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[i]["NUM_CYCLE_REPEAT"].ToString());
				
					if (tmp > NumCycleRepeat) 
					{
						NumCycleRepeat = tmp;
						id_last_Result = Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[i]["ID_RESULT"].ToString());
					}
				}
			}

			// When no row matches the cycle, no file is written and NumCycleRepeat stays -1 for
			// the caller.
			if (id_last_Result == -1) 
			{
				return;
			}
			ArrayList arrParamStat;
			int[] arrAttr;
			string[] arrAttrName;

			// The first pass uses statistic type 1, and its rows land in
			// Table_CYCLE_COMMON_RESULT1.
			GetResultCommonCycle(1,id_last_Result,curID_Template, ref ds, out arrParamStat, out arrAttr,out arrAttrName);
			ArrayList SL_Summ_STAT = new ArrayList();

			#region // формируем заголовки таблицы ---------------------------------------
			// arrAttr[0] counts the rows that reached a real value in slot 0. When it is zero,
			// every row below has "&nbsp" in slot 0 and is skipped, so the heading and table frame
			// are left out as well.
			if (arrAttr[0] > 0)
			{
					SL_Summ_STAT.Add("<tr><td>&nbsp</td></tr>");
					SL_Summ_STAT.Add("<tr><td><H5 align=left><NOBR>Результаты цикла вызовов</NOBR></H5></td></tr>");
					SL_Summ_STAT.Add("<tr><td>&nbsp</td></tr>");
				SL_Summ_STAT.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");
				string tmpStr;
				tmpStr = "<TR bgcolor=\"wheat\">";
				tmpStr += ("<th>Параметр</th>");
				// A column is emitted only when at least one parameter filled that slot, and
				// columns follow slot order 0 to 10. The "Параметр" header pairs with the name
				// cell that slot 0 adds below.
				for (int i=0; i < 11; i++)
				{
					if (arrAttr[i] > 0)
					{
						tmpStr += "<th>" +arrAttrName[i] + "</th>";
					}
				}
				tmpStr += "</tr>";
				SL_Summ_STAT.Add(tmpStr);
			}


			#endregion // формируем заголовки таблицы END ---------------------------------------
		
			for (int i=0; i < arrParamStat.Count; i++)
			{
				Param_Stat2[] arr = (Param_Stat2[])arrParamStat[i];

				// Slot 0 still holds "&nbsp" when the value was a not-measured sentinel or never
				// arrived, and such parameters get no row.
				if (arr[0].Result == "&nbsp")
				{
					continue;
				}

				string tmpStr2 = "<tr>";
				for (int j=0; j < 11; j++)
				{
					if (j == 0) 
					{
						tmpStr2 += ("<td>" + arr[j].name + 
							"</td><td><nobr>" + arr[j].Result + " " + arr[j].dimension +
							"</nobr></td>");
						
					}
					else
					{
						if (arrAttr[j] > 0)
						{
							// Slot 7 and slot idxWindow hold verdict text rather than numbers. A
							// cell is shaded lightpink when its text equals Setting.strNOnorma,
							// ignoring case.
							if (j ==7 || j == idxWindow)
							{
								if (arr[j].Result.ToLower() == Setting.strNOnorma.ToLower())
									tmpStr2 += ("<td bgcolor=\"lightpink\">" + arr[j].Result + "</td>");
								else
									tmpStr2 += ("<td>" + arr[j].Result + "</td>");

							}
							else 
							{
								// A slot no row filled, inside a shown column, prints "&nbsp
								// &nbsp", because both Result and dimension keep their "&nbsp"
								// fill.
								tmpStr2 += ("<td><nobr>" + arr[j].Result + " " + arr[j].dimension + "</nobr></td>");
							}
						}
					}
				}
				tmpStr2 += "</tr>";
				SL_Summ_STAT.Add(tmpStr2);
			}
			

			#region // Завершаем формрование таблицы ---------------------------------------
			if (arrAttr[0] > 0)
			{
				SL_Summ_STAT.Add("</table></td></tr>");
			}
			#endregion /// Завершаем формрование таблицы END ---------------------------------------

			// The second pass reuses the out variables with statistic type 2, so the first table's
			// arrays are no longer referenced here.
			GetResultCommonCycle(2,id_last_Result,curID_Template, ref ds, out arrParamStat, out arrAttr,out arrAttrName);
			ArrayList SL_Summ_STAT2 = new ArrayList();

			#region // формируем заголовки таблицы ---------------------------------------
			if (arrAttr[0] > 0)
			{
				// Unlike the first table, this one has no heading row, only a spacer row before
				// it.
				SL_Summ_STAT2.Add("<tr><td>&nbsp</td></tr><tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");
				string tmpStr;
				tmpStr = "<TR bgcolor=\"wheat\">";
				tmpStr += ("<th>Параметр</th>");
				for (int i=0; i < 11; i++)
				{
					if (arrAttr[i] > 0)
					{
						tmpStr += "<th>" +arrAttrName[i] + "</th>";
					}
				}
				tmpStr += "</tr>";
				SL_Summ_STAT2.Add(tmpStr);
			}


			#endregion // формируем заголовки таблицы END ---------------------------------------
		
			for (int i=0; i < arrParamStat.Count; i++)
			{
				Param_Stat2[] arr = (Param_Stat2[])arrParamStat[i];

				if (arr[0].Result == "&nbsp")
				{
					continue;
				}

				string tmpStr2 = "<tr>";
				for (int j=0; j < 11; j++)
				{
					if (j == 0) 
					{
						// "[~~]" marks a parameter whose type is neither 0 nor 2. Its value cell
						// becomes a link to a per-parameter page instead of the value.
						if (arr[j].Result != "[~~]")
						{
							tmpStr2 += ("<td>" + arr[j].name + 
								"</td><td align=center><nobr>" + arr[j].Result + " " + arr[j].dimension +
								"</nobr></td>");
						}
						else
						{
							// Slashes in the name are swapped for '$' so the name can sit inside a
							// file name. For example, "A/B" in cycle 3, repeat 0 links to
							// "Call_Cycle_3_0_A$B.html".
							string tmpName = arr[j].name;
							tmpName = tmpName.Replace("/","$");
							tmpName = tmpName.Replace("\\","$");
								
							tmpStr2 += 
								"<td>" + arr[j].name + 
								"</td><td align=center><A href=\".\\Call_Cycle_" + NumCycle.ToString()+"_" + NumCycleRepeat.ToString()+"_"+tmpName+".html\">" + 
								
								arr[j].Result + 
								"</A></td>";
						}

						
					}
					else
					{
						if (arrAttr[j] > 0)
						{
							// This table prints the verdict slots without the pink shading used in
							// the first table.
							if (j ==7 || j == idxWindow)
							{
									tmpStr2 += ("<td>" + arr[j].Result + "</td>");
							
							}
							else 
							{
								// Rows marked "[~~]" show no dimension text in their attribute
								// cells.
								if (arr[0].Result != "[~~]")
								{
									tmpStr2 += ("<td><nobr>" + arr[j].Result + "&nbsp " + arr[j].dimension + "</nobr></td>");
								}
								else
								{
									tmpStr2 += ("<td><nobr>" + arr[j].Result + "&nbsp </nobr></td>");
								}

							}
						}
					}
				}
				tmpStr2 += "</tr>";
				SL_Summ_STAT2.Add(tmpStr2);
			}
			

			#region // Завершаем формрование таблицы ---------------------------------------
			if (arrAttr[0] > 0)
			{
				SL_Summ_STAT2.Add("</table></td></tr>");
			}
			#endregion /// Завершаем формрование таблицы END ---------------------------------------



			// The closing tags pair with an outer table and body that this method never opens, so
			// the lines in SL_COMMON have to open them.
			SL_Summ_STAT2.Add("<tr><td>&nbsp</td></tr>");
			SL_Summ_STAT2.Add("</table></BODY>");

			#region // Формируем выходной файл // ----------------------------------------------------------
				

			// The file is overwritten, not appended, and encoded as UTF-16. The shared lines come
			// first, then the type 1 table, then the type 2 table.
			using (StreamWriter sw = new StreamWriter(Path + "\\"+NameFile,false,Encoding.Unicode))
			{
				for (int i=0; i < SL_COMMON.Count; i++)
				{
					sw.WriteLine(SL_COMMON[i].ToString());
				}
				for (int i=0; i < SL_Summ_STAT.Count; i++)
				{
					sw.WriteLine(SL_Summ_STAT[i].ToString());
				}
				for (int i=0; i < SL_Summ_STAT2.Count; i++)
				{
					sw.WriteLine(SL_Summ_STAT2[i].ToString());
				}
			}
			#endregion // Формируем выходной файл END // ----------------------------------------------------------
		}
	
		/// <summary>
		/// Builds the rows for one statistic type. arrParamStat holds one Param_Stat2[11] per
		/// result parameter, arrAttr counts the filled entries per slot, and arrAttrName holds each
		/// slot's column header. Rows are read into ds under a table name suffixed with type_Stat,
		/// so the two calls from CreateSUMM_Cycle keep separate tables.
		/// </summary>
		public void GetResultCommonCycle(int type_Stat, int id_last_Result, int curID_Template, 
			ref DataSet ds, 
			out ArrayList arrParamStat,
			out int[] arrAttr,
			out string[] arrAttrName)
		{
			
			// The template parameter ID is matched to the task parameter's ID plus 10000, so task
			// row ID 5 pairs with template parameter 10005. Only rows of the given result,
			// template and TYPE_STAT are returned.
			string strForCallParam = "SELECT " +
				"Table_RESULT.ID_PARAM AS ID_PARAM, " +
				"Table_RESULT.ID_ATTR AS ID_ATTR, " +
				"Table_RESULT.VALUE  AS VALUE, " +
				
				"Table_CYCLE_PARAM_SETT.NAME AS ATTR_NAME, " +
				"Table_MEAS_PARAM.NAME AS NAME, " +
				"Table_MEAS_PARAM.ID_PARAM AS ID_MEAS_PARAM, " +
				"Table_MEAS_PARAM.LIST_RES_PARAMS  AS LIST_RES_PARAMS, " +

				"Table_MEAS_PARAM.DIMENSION AS DIMENSION, " +
				"Table_MEAS_PARAM.TYPE_PARAM AS TYPE_PARAM, " +
				"Table_MEAS_PARAM.SIGNATURE AS SIGNATURE, " +
				"Table_TEMPLATE_MEAS_PARAM.NORM_L AS NORM_L, " +
				"Table_TEMPLATE_MEAS_PARAM.NORM_H AS NORM_H, " +
				"Table_MEAS_PARAM.FORMAT_VAL AS FORMAT_VAL " +

				"FROM Table_RESULT " +
				"INNER JOIN Table_TEMPLATE_MEAS_PARAM ON Table_RESULT.ID_PARAM=Table_TEMPLATE_MEAS_PARAM.ID_PARAM " +
				"INNER JOIN Table_TASK_MEASPARAM ON Table_TEMPLATE_MEAS_PARAM.ID_PARAM=(Table_TASK_MEASPARAM.ID+" + 10000.ToString() + ") " +

				"INNER JOIN Table_MEAS_PARAM ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM " +
				"INNER JOIN Table_CYCLE_PARAM_SETT ON Table_RESULT.ID_ATTR=Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM " +

				
				"WHERE Table_RESULT.ID_RESULT= " + id_last_Result.ToString() +
				" AND Table_TEMPLATE_MEAS_PARAM.ID_TEMPLATE= " + curID_Template.ToString() +
				" AND Table_MEAS_PARAM.TYPE_STAT=" + type_Stat.ToString();
			string nameTableARRRES = "Table_CYCLE_COMMON_RESULT" + type_Stat.ToString();
			StatementParser.ReturnResults(strForCallParam, ref ds,nameTableARRRES);
			

	
			//-----------
			// Формируем набор результатов
			//-----------

			arrAttr = new int[11];
			arrAttrName = new String[11];

			for (int i=0; i < 11; i++)
			{
				arrAttr[i] = 0;
				arrAttrName[i] = "";
			}

			arrParamStat = new ArrayList();
			// arrAllParam runs parallel to arrParamStat: index i holds the ID_PARAM whose slot
			// array sits at index i. ArrayList.IndexOf compares the boxed ints by value, so the
			// lookup finds a parameter's existing array.
			ArrayList arrAllParam = new ArrayList();

			for (int i=0; i < ds.Tables[nameTableARRRES].Rows.Count; i++)
			{
				DataRow dataRow1 = ds.Tables[nameTableARRRES].Rows[i];

				int id_param   = Convert.ToInt32(dataRow1["ID_MEAS_PARAM"].ToString());
				int id_param_1 = Convert.ToInt32(dataRow1["ID_PARAM"].ToString());
				int type_param = Convert.ToInt32(dataRow1["TYPE_PARAM"].ToString());
				int id_attr    = Convert.ToInt32(dataRow1["ID_ATTR"].ToString());
				string val     = dataRow1["VALUE"].ToString();
				string res_param = dataRow1["LIST_RES_PARAMS"].ToString();
				string name    = dataRow1["NAME"].ToString();
				string dim     = dataRow1["DIMENSION"].ToString();
				string normH   = dataRow1["NORM_H"].ToString();
				string normL   = dataRow1["NORM_L"].ToString();
				string attr_name = dataRow1["ATTR_NAME"].ToString();
				
				string dimADD = "";

				string formatVal    = dataRow1["FORMAT_VAL"].ToString();
				string signature    = dataRow1["SIGNATURE"].ToString();
                
				// получаем размерность параметра
				int index_attr;

				// For the value attribute 86, the unit is taken from the entry for 84, or from the
				// entry for 85 if 84 is absent. Plain IndexOf matches the digits anywhere in the
				// list text.
				if (id_attr == 86)
				{
					// условие для концевого и среднего переходного сопротивления 
					// Для стата определим среднее переходное сопротивление включая значения концевого сопротивления
					index_attr =res_param.IndexOf(84.ToString());
					if (index_attr == -1)
					{
						index_attr =res_param.IndexOf(85.ToString());
					}
				}
				else
				{
					index_attr = IndexOfParamId(res_param, id_attr.ToString());
				}

				if (index_attr > -1)
				{

					// Worked example: for LIST_RES_PARAMS "86[Ом];84[Ом];" and id 86 the text is
					// cut to "86[Ом]", '[' is at 2 and ']' at 5, giving "Ом". An entry without
					// ';' is read to the end of the list.
					string dimension = res_param.Substring(index_attr);

					int letter_index = dimension.IndexOf(";");
					if (letter_index > -1) dimension = dimension.Substring(0, letter_index);
					int start_dim = dimension.IndexOf("[");
					letter_index = dimension.IndexOf("]");

					// start_dim must be above 0, so a '[' at the very start of the entry does not
					// count. With no brackets, or with ']' before '[', the unit is left empty.
					if (start_dim > 0 && letter_index > start_dim)
					{
						dimension =  dimension.Substring(start_dim + 1, letter_index - start_dim - 1);
					}
					else
					{
						dimension =  "";// умалчиваем размерность
					}
					
					dimADD = dimension;
				}


				// Итак вынесем только необходимые для протоколирования атрибуты
				if (type_Stat ==1 && (id_param == 2301 || id_param == 2300 ))
				{
					// For type 1, measured parameters 2300 and 2301 are dropped before any slot
					// array is created for them.
					continue;
				}
			
				// This filter applies only when type_Stat is 0. The calls in CreateSUMM_Cycle pass
				// 1 and 2.
				if (type_Stat == 0 && (
					signature == "State_Signal" ||
					signature == "Overload" 	||
					signature == "Echo_dB" 		||
					signature == "OscEt_V"		||
					signature == "Osc_V"))
				{
					continue;
				}

				Param_Stat2[] arr;

				int index = arrAllParam.IndexOf(id_param_1);
				if (index > -1)
				{
					arr = (Param_Stat2[])arrParamStat[index];
				}
				else
				{
					// Assigning fields straight on the new array elements relies on Param_Stat2
					// being a value type. "&nbsp" marks a slot that no attribute has filled.
					arr = new Param_Stat2[11];
					
					for (int j=0; j < 11; j++)
					{
						arr[j].dimension = "&nbsp";
						arr[j].name = "&nbsp";
						arr[j].Result = "&nbsp";
					}

					// Both lists grow together, which keeps their indices aligned.
					arrAllParam.Add(id_param_1);
					arrParamStat.Add(arr);
				}
				//-----------
				// Далее заполняем и анализируем описатели атрибутов
				//-----------
				int AttrNumber = 0;
				// Attribute IDs map to fixed slots: 86 to 0 (with norms in 5 and 3), 241 to 1, 242
				// to 2, 509 to 4, 507 to 6, 238 to 7, 88 to 8, 222 to 9 and 239 to idxWindow. A
				// parameter whose rows hit only the default case still keeps its all-"&nbsp"
				// array, and the renderer skips it.
				switch (id_attr    )
				{
					case 86:
					{
						AttrNumber =0;

						arrAttrName[AttrNumber] = "Значение";

						arr[AttrNumber].name = name;
						arr[AttrNumber].dimension = dim;

						if (type_param == 0)
						{
							// Type 0 is numeric. Text containing '.' or ',' is parsed as a float
							// with Setting.cultureRus, and other text as an Int32. Values at or
							// below -100000000 (float) or -99999999 (integer) mean not measured:
							// they become "&nbsp" and are not counted. So "-99999999" is blanked,
							// while "12" counts. Convert throws on text that is not a number.
							if (val.IndexOf(".") > -1 || val.IndexOf(",") > -1)
							{  
								if (Convert.ToSingle(val,Setting.cultureRus) <= -100000000)
								{
									val = "&nbsp"; 
								}
								else
								{
									arrAttr[AttrNumber] += 1;
								}
							}
							else
							{
								if (Convert.ToInt32(val,Setting.cultureRus) <= -99999999)
								{
									val = "&nbsp"; 
								}
								else
								{
									arrAttr[AttrNumber] += 1;
								}
							}

							//
							// Особый случай вывода, нужно комментарии
							//
							if (signature == "Timer_s")
							{
								if (val != "&nbsp" ) 
								{
									// Timer values are turned into display text by
									// ConvertTime.ConvertValue, using the parameter's FORMAT_VAL
									// pattern.
									val = NewPocketControls.ConvertTime.ConvertValue(formatVal,Convert.ToInt64(val));
								}

							}
							
						}
						else if (type_param == 2)
						{
							arrAttr[AttrNumber] += 1;
						}
						else
						{
							// Any type other than 0 or 2 stores the "[~~]" marker, which the type
							// 2 table turns into a link.
							val = "[~~]";
							arrAttr[AttrNumber] += 1;
						}

						arr[AttrNumber].Result = val;

						// The upper norm, slot 5, is added only when "84" appears in
						// LIST_RES_PARAMS. Type 1 takes the unit from the measured parameter, and
						// other types take the unit parsed from the list.
						if (res_param.IndexOf(84.ToString()) > -1)
						{
							AttrNumber = 5;
							arr[AttrNumber].name = "Норма сверху";
							arrAttrName[AttrNumber] = arr[AttrNumber].name;

							if (type_Stat == 1)
							{
								arr[AttrNumber].dimension = dim;
							}
							else
							{
								arr[AttrNumber].dimension = dimADD;
							}
							arr[AttrNumber].Result = normH;

							
							switch (type_param)
							{
								case 0: 
									break;
								case 2:
									break;
								// For non-numeric types, NORM_H holds mask IDs.
								// Setting.GetArrValFromStr splits them, and each ID is replaced by
								// its Table_MASK NAME, joined with "; ". For example, masks 3 and
								// 5 give "name3; name5".
								default:
									arr[AttrNumber].dimension = "&nbsp";

									ArrayList arrShowVal= new ArrayList();
									Setting.GetArrValFromStr(arr[AttrNumber].Result,arrShowVal);

									
									arr[AttrNumber].Result = "";
									for (int j=0; j < arrShowVal.Count; j++)
									{
										DataRow dataRow = GetDefVal(ds,"Table_MASK",Convert.ToInt32(arrShowVal[j].ToString()));

										if (arr[AttrNumber].Result.Length> 0)
										{
											arr[AttrNumber].Result += "; ";
										}

										arr[AttrNumber].Result += dataRow["NAME"].ToString();
									}
									break;
							}
							//-----------
							arrAttr[AttrNumber] += 1;
						}
						//
						if (res_param.IndexOf(85.ToString()) > -1)
						{
							
							// The lower norm goes into slot 3 from NORM_L, only when "85" appears
							// in the list. It follows the same unit and mask rules as the upper
							// norm.
							AttrNumber = 3;
							arr[AttrNumber].name = "Норма снизу";
							arrAttrName[AttrNumber] = arr[AttrNumber].name;
							if (type_Stat == 1)
							{
								arr[AttrNumber].dimension = dim;
							}
							else
							{
								arr[AttrNumber].dimension = dimADD;
							}
							arr[AttrNumber].Result = normL;

							switch (type_param)
							{
								case 0: 
									break;
								case 2:
									break;
								default:
									arr[AttrNumber].dimension = "&nbsp";

									ArrayList arrShowVal= new ArrayList();
									Setting.GetArrValFromStr(arr[AttrNumber].Result,arrShowVal);

									
									arr[AttrNumber].Result = "";
									for (int j=0; j < arrShowVal.Count; j++)
									{
										DataRow dataRow = GetDefVal(ds,"Table_MASK",Convert.ToInt32(arrShowVal[j].ToString()));

										if (arr[AttrNumber].Result.Length> 0)
										{
											arr[AttrNumber].Result += "; ";
										}

										arr[AttrNumber].Result += dataRow["NAME"].ToString();
									}
									break;
							}
							//-----------
							arrAttr[AttrNumber] += 1;
						}
						break;
					}
					// Unlike attribute 86, these slots are counted whatever the value is.
					// Non-numeric types show "[~~]" with no unit.
					case 88:
					{
						AttrNumber = 8;
						arr[AttrNumber].name = attr_name;
						arr[AttrNumber].dimension = dimADD;
						arr[AttrNumber].Result = val;
						arrAttr[AttrNumber] += 1;
						arrAttrName[AttrNumber] = arr[AttrNumber].name;
						if (type_param == 2 || type_param == 0)
						{
						}
						else
						{
							arr[AttrNumber].Result = "[~~]";
							arr[AttrNumber].dimension = "";
						}

						break;
					}
					// Attribute 222 uses the same not-measured sentinels as attribute 86, but its
					// header name is set even when the value is blanked.
					case 222:
					{
						AttrNumber = 9;
						arr[AttrNumber].name = attr_name;
						arr[AttrNumber].dimension = dimADD;
						
						if (type_param == 0)
						{
							if (val.IndexOf(".") > -1 || val.IndexOf(",") > -1 )
							{
								if (Convert.ToSingle(val,Setting.cultureRus) <= -100000000)
								{
									val = "&nbsp";
								}
								else
								{
									arrAttr[AttrNumber] += 1;
								}
							}
							else
							{
								if (Convert.ToInt32(val,Setting.cultureRus) <= -99999999)
								{
									val = "&nbsp";
								}
								else
								{
									arrAttr[AttrNumber] += 1;
								}
							}
							
						}
						else
						{
							arrAttr[AttrNumber] += 1;
						}

						arr[AttrNumber].Result = val;
						arrAttrName[AttrNumber] = arr[AttrNumber].name;

						if (type_param == 2 || type_param == 0)
						{
						}
						else
						{
							arr[AttrNumber].Result = "[~~]";
							arr[AttrNumber].dimension = "";
						}
						break;
					}
					case 241:
					{
						AttrNumber = 1;
						arr[AttrNumber].name = attr_name;
						arr[AttrNumber].dimension = dimADD;
						arr[AttrNumber].Result = val;
						arrAttr[AttrNumber] += 1;
						arrAttrName[AttrNumber] = arr[AttrNumber].name;
						if (type_param == 2 || type_param == 0)
						{
						}
						else
						{
							arr[AttrNumber].Result = "[~~]";
							arr[AttrNumber].dimension = "";
						}

						break;
					}
					case 242:
					{
						AttrNumber = 2;
						arr[AttrNumber].name = attr_name;
						arr[AttrNumber].dimension = dimADD;
						arr[AttrNumber].Result = val;
						arrAttr[AttrNumber] += 1;
						arrAttrName[AttrNumber] = arr[AttrNumber].name;
						if (type_param == 2 || type_param == 0)
						{
						}
						else
						{
							arr[AttrNumber].Result = "[~~]";
							arr[AttrNumber].dimension = "";
						}

						break;
					}
					// The verdict code maps "2" to the out-of-norm text and "1" to the in-norm
					// text. Any other value, including an empty one, maps to the no-measurement
					// text.
					case 238:
					{
						AttrNumber = 7;
						arr[AttrNumber].name = attr_name;
						arr[AttrNumber].dimension = dimADD;
						if (val == "2")
						{
							val = Setting.strNOnorma;
						}
						else if (val == "1")
						{
							val = Setting.strnorma;
						}
						else
						{
							val = Setting.strNoMeters;
						}
						arr[AttrNumber].Result = val;
						arrAttr[AttrNumber] += 1;
						arrAttrName[AttrNumber] = arr[AttrNumber].name;
						break;
					}
					// Attribute 239 writes its verdict into slot idxWindow, which the renderers
					// compare by that field rather than by a fixed number.
					case 239:
					{
						AttrNumber = idxWindow;
						arr[AttrNumber].name = attr_name;
						arr[AttrNumber].dimension = dimADD;
						if (val == "2")
						{
							val = Setting.strNOnorma;
						}
						else if (val == "1")
						{
							val = Setting.strnorma;
						}
						else
						{
							val = Setting.strNoMeters;
						}
						arr[AttrNumber].Result = val;
						arrAttr[AttrNumber] += 1;
						arrAttrName[AttrNumber] = arr[AttrNumber].name;
						break;
					}
					case 509:
					{
						AttrNumber = 4;
						arr[AttrNumber].name = attr_name;
						arr[AttrNumber].dimension = dimADD;
						arr[AttrNumber].Result = val;
						arrAttr[AttrNumber] += 1;
						arrAttrName[AttrNumber] = arr[AttrNumber].name;
						if (type_param == 2 || type_param == 0)
						{
						}
						else
						{
							arr[AttrNumber].Result = "[~~]";
							arr[AttrNumber].dimension = "";
						}

						break;
					}
					case 507:
					{
						AttrNumber = 6;
						arr[AttrNumber].name = attr_name;
						arr[AttrNumber].dimension = dimADD;
						arr[AttrNumber].Result = val;
						arrAttr[AttrNumber] += 1;
						arrAttrName[AttrNumber] = arr[AttrNumber].name;
						if (type_param == 2 || type_param == 0)
						{
						}
						else
						{
							arr[AttrNumber].Result = "[~~]";
							arr[AttrNumber].dimension = "";
						}

						break;
					}
				// Unknown attribute IDs skip to the next row without touching the counters or
				// headers.
				default:
						continue;
				}

			}

		}

		/// <summary>
		/// Writes "Sett_Cycle_&lt;NumCycle&gt;.html", overwriting any earlier file, with SL_COMMON
		/// first and then the lines GetSettCommonCycle appends for this template and task. No
		/// closing tags are added here, so the output ends with whatever the last appended line
		/// holds.
		/// </summary>
		public void CreateSETT_Cycle(string Path, DataSet ds, ArrayList SL_COMMON, int NumCycle, int curID_Template, int idxTask)
		{
			
			string NameFile = "Sett_Cycle_" + NumCycle.ToString() + ".html";
		
			
			ArrayList SL_SETT_CALL = new ArrayList();

			// Формируем настроечные данные для текущего цикла
			GetSettCommonCycle(curID_Template, idxTask, ref ds, SL_SETT_CALL);			
			
			
			#region // Формируем выходной файл // ----------------------------------------------------------
				

			using (StreamWriter sw = new StreamWriter(Path + "\\"+NameFile,false,Encoding.Unicode))
			{
				for (int i=0; i < SL_COMMON.Count; i++)
				{
					sw.WriteLine(SL_COMMON[i].ToString());
				}				
				for (int i=0; i < SL_SETT_CALL.Count; i++)
				{
					sw.WriteLine(SL_SETT_CALL[i].ToString());
				}				
			}
			#endregion // Формируем выходной файл END // ----------------------------------------------------------
		}
	}
}
