/*
 * Builds HTML report fragments for a test cycle. GetSettCommonCycle runs a query over the
 * template's cycle parameters into the DataSet and appends a two-column settings table to a
 * caller-owned list of HTML lines. GetCallsCommonCycle reads the Table_RES_CYCLE table, which must
 * already be in the DataSet, and appends one row per call of the chosen cycle, each linking to a
 * per-call page. CreateCalls_Cycle writes a page from the caller's common lines followed by those
 * call rows. Each fragment opens a nested table and ends with "</table></BODY>".
 */
using System;
using System.Collections;
using System.Data;
using SQLiteEngine;
using CommonData;
using System.Windows.Forms;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{

		#region Cycle

		/// <summary>
		/// The query joins each template parameter value to its parent and child names and to the
		/// section sort table. It keeps rows for task 0 or the given task, and drops empty values,
		/// "Установить" values and four excluded child parameter ids. The rows become ds table
		/// Table_CYCLE_COMMON_SETT, and the loop below emits them in the order the query returns
		/// them.
		/// </summary>
		public void GetSettCommonCycle(int curID_Template,  int idxTask, ref DataSet ds,  ArrayList SL_Sett)
		{

			string strsetts = " SELECT "+
			" Table_TEMPLATE_CYCLE_PARAM.ID_PARENT AS ID_PARENT "+
			" , Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM AS ID_CYCLE_PARAM "+
			" , S1.NAME AS PARENT_NAME "+
			" , S2.NAME AS CYCLE_PARAM_NAME "+
			" , S2.STR_DELIMITER AS STR_DELIMITER "+
			" , S2.FORMAT_VAL AS FORMAT_VAL "+
			" , Table_TEMPLATE_CYCLE_PARAM.VALUE AS VALUE "+
			" , Table_SECTION_CYCLE_SETT.ID_SORT "+
			" FROM "+
			"Table_TEMPLATE_CYCLE_PARAM "+
			" ,Table_CYCLE_PARAM_SETT AS S1 "+
			" ,Table_CYCLE_PARAM_SETT AS S2 "+
			" ,Table_SECTION_CYCLE_SETT "+
			" WHERE Table_TEMPLATE_CYCLE_PARAM.ID_TEMPLATE= "+
			curID_Template.ToString()+
			" AND Table_TEMPLATE_CYCLE_PARAM.ID_PARENT=S1.ID_CYCLE_PARAM "+
			" AND Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM=S2.ID_CYCLE_PARAM "+
			" AND Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM=S1.ID_CYCLE_PARAM "+
			" AND Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM=S2.ID_CYCLE_PARAM "+
			" AND (Table_SECTION_CYCLE_SETT.ID_TASK=0 OR Table_SECTION_CYCLE_SETT.ID_TASK="+idxTask.ToString()+") "+
			" AND Table_TEMPLATE_CYCLE_PARAM.VALUE<>'' "+
			" AND Table_TEMPLATE_CYCLE_PARAM.VALUE<>'Установить'"+
			" AND S2.ID_CYCLE_PARAM<>3"+
			" AND S2.ID_CYCLE_PARAM<>16"+
			" AND S2.ID_CYCLE_PARAM<>17"+
			" AND S2.ID_CYCLE_PARAM<>504";

			string strTableCycleSett = "Table_CYCLE_COMMON_SETT";

			StatementParser.ReturnResults(strsetts, ref ds, strTableCycleSett);




			SL_Sett.Add("<tr><td>&nbsp</td></tr>");
			SL_Sett.Add("<tr><td><H5>Настройки шаблона</H5></td></tr>");
			SL_Sett.Add("<tr><td>&nbsp</td></tr>");
			SL_Sett.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");

			string curParentName = "";
			string curStr = "";

			// ResVal starts as the plain value cell, and each matching rule below replaces it, so
			// the last rule that matches decides the cell. A delimiter other than "=" is put in
			// front of the value: with delimiter ":" and value "5" the cell is "<td>:5</td>". With
			// "=" the delimiter is dropped.
			for (int i = 0;i<ds.Tables[strTableCycleSett].Rows.Count; i++)
			{

				DataRow dr =  ds.Tables[strTableCycleSett].Rows[i];
				string ParentName = dr["PARENT_NAME"].ToString();
				string CycleParamName = dr["CYCLE_PARAM_NAME"].ToString();
				string Delim = dr["STR_DELIMITER"].ToString();
				string FormatValue = dr["FORMAT_VAL"].ToString();
				// Convert.ToInt32 throws a FormatException if an id column holds non-numeric text.
				int idxParent = System.Convert.ToInt32(dr["ID_PARENT"].ToString());
				int idxCycleParam = System.Convert.ToInt32(dr["ID_CYCLE_PARAM"].ToString());

				string Value = dr["VALUE"].ToString();
				string ResVal = "<td>"+Value+"</td>";
				if (Delim!="=")
				{
					ResVal =  "<td>"+Delim+Value+"</td>";
				}

				if (idxCycleParam == 61)
				{
					// The value is parsed as Int64 and formatted through ConvertTime using the
					// row's FORMAT_VAL, so a non-numeric value here throws.
					ResVal =  "<td>"+NewPocketControls.ConvertTime.ConvertValue(FormatValue, System.Convert.ToInt64(Value))+"</td>";
				}

				// Setting curParentName here, before the check further down, suppresses the
				// coloured group heading for parent 14 rows. A value of "0" shows as a grey Откл
				// cell and any other value as Вкл.
				if (idxParent == 14)
				{
					curParentName = ParentName;
					if (Value == "0") ResVal = "<td bgcolor=\"gray\">Откл</td>";
											else     ResVal =  "<td>Вкл</td>";
				}
				if (idxCycleParam == 19 || idxCycleParam == 18)
				{
					// The numeric value is used as the key for GetDefVal in the named lookup
					// table, and the returned row's name column is shown in place of the raw
					// number.
					DataRow drType = GetDefVal(ds,"TABLE_ATS_TYPE", System.Convert.ToInt32(Value));
					ResVal =  "<td>"+drType["NAME"].ToString()+"</td>";
				}
				if (idxCycleParam == 20)
				{
					DataRow drDir = GetDefVal(ds,"TABLE_DIRECTION_ZONE", System.Convert.ToInt32(Value));
					ResVal =  "<td>"+drDir["NAME"].ToString()+"</td>";
				}
				if (idxCycleParam == 25)
				{
					DataRow drDir = GetDefVal(ds,"TABLE_DIRECT", System.Convert.ToInt32(Value));
					ResVal =  "<td>"+drDir["DIRECT_NAME"].ToString()+"</td>";
				}

				if (idxCycleParam == 22 || idxCycleParam == 21)

				{
					if (Value == "0") ResVal = "<td>Откл</td>";
					else     ResVal =  "<td>Вкл</td>";
				}

				if (idxCycleParam == 403)
				{
					if (Value == "0") ResVal = "<td>в 1-ом вызове</td>";
					else     ResVal =  "<td>во всех вызовах</td>";
				}
				if (idxCycleParam == 64)
				{
					DataRow drMaxLev = GetDefVal(ds,"TABLE_MAX_LEV", System.Convert.ToInt32(Value));
					ResVal =  "<td>"+drMaxLev["NAME"].ToString()+"</td>";
				}

				// A heading row spanning both columns is emitted whenever the parent name differs
				// from the previous row's, so a group stays together only if the query returns its
				// rows next to each other. Because curParentName starts as "", the first row gets
				// a heading unless its parent name is empty.
				if (curParentName != ParentName)
				{
					curParentName = ParentName;
					curStr = "<tr bgcolor=\"wheat\"><td COLSPAN="+"2"+" align=center>"+curParentName+"</td></tr>";
					SL_Sett.Add(curStr);
				}
				curStr = "<tr><td width=\"30%\">"+CycleParamName+"</td>"+ResVal+"</tr>";
				SL_Sett.Add(curStr);

			}

			// Closes the settings table, then emits the outer table and body closing tags.
			SL_Sett.Add("</table></td></tr>");
			SL_Sett.Add("<tr><td>&nbsp</td></tr>");
			SL_Sett.Add("</table></BODY>");
		}
		#endregion

		#region Cooment_Cycle



		/// <summary>
		/// Writes Path\Calls_Cycle_&lt;NumCycle&gt;.html, for example Calls_Cycle_3.html for
		/// NumCycle 3. The file is overwritten, not appended, and is written in UTF-16
		/// (Encoding.Unicode). SL_COMMON lines come first, then the call rows.
		/// </summary>
		public void CreateCalls_Cycle(string Path, DataSet ds, ArrayList SL_COMMON, int NumCycle)
		{

			string FilePath = "Calls_Cycle_"+NumCycle.ToString()+".html";

			ArrayList	SL_Calls = new ArrayList(); //Список с результатми вызовов в цикле

			GetCallsCommonCycle(NumCycle, ds,	SL_Calls);


			using (System.IO.StreamWriter Calls_Cycle=new System.IO.StreamWriter(Path+"\\"+FilePath , false,System.Text.Encoding.Unicode))
			{

				for (int i = 0; i<SL_COMMON.Count; i++)
				{
					Calls_Cycle.WriteLine(SL_COMMON[i].ToString());
				}
				for (int i = 0; i<SL_Calls.Count; i++)
				{
					Calls_Cycle.WriteLine(SL_Calls[i].ToString());
				}
			}

		}

		/// <summary>
		/// NUM_CYCLE in Table_RES_CYCLE is compared after adding 1, so NumCycle 1 selects rows with
		/// NUM_CYCLE 0. A result whose lower-cased text contains "нет", "занято" or "перегрузка"
		/// gets a pink cell. An empty result is shown as "см.результат №" followed by the repeat
		/// number. Every result cell links to
		/// Call_Cycle_&lt;NumCycle&gt;_&lt;NUM_CYCLE_REPEAT&gt;.html, the same name
		/// CreateResultCall gives its page.
		/// </summary>
		public void GetCallsCommonCycle(int NumCycle, DataSet ds,  ArrayList SL_Calls)
		{

			SL_Calls.Add("<tr><td>&nbsp</td></tr>");
			SL_Calls.Add("<tr><td><H5>Результаты  вызовов</H5></td></tr>");
			SL_Calls.Add("<tr><td>&nbsp</td></tr>");
			SL_Calls.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");

			string strTableCycleComment = "Table_RES_CYCLE";

			string strI = "";



			strI = "<tr><th width=\"10%\">№</th><th>Дата начала</th><th>Дата окончания</th><th>Результат  вызова</th></tr>";
			SL_Calls.Add(strI);

			for (int i = 0;i< ds.Tables[strTableCycleComment].Rows.Count; i++)
			{
				DataRow dr =  ds.Tables[strTableCycleComment].Rows[i];
				int Num_Cycle = System.Convert.ToInt32(dr["NUM_CYCLE"].ToString())+1;

				if (NumCycle==Num_Cycle)
				{
					string sRes = dr["STR_RESULT"].ToString();


					if (sRes.ToLower().IndexOf("нет")>-1 ||
						sRes.ToLower().IndexOf("занято")>-1 ||
						sRes.ToLower().IndexOf("перегрузка")>-1
						)
					{
						sRes = "<td bgcolor=\"lightpink\"><A href=\".\\Call_Cycle_"+NumCycle.ToString()+"_"+dr["NUM_CYCLE_REPEAT"].ToString()+".html"+"\">"+sRes+"</A></td>";
					}
					else
					{
						if (sRes == "")
						{
							sRes = "<td><A href=\".\\Call_Cycle_"+NumCycle.ToString()+"_"+dr["NUM_CYCLE_REPEAT"].ToString()+".html"+"\">см.результат №"+dr["NUM_CYCLE_REPEAT"].ToString()+"</A></td>";
						}	
						else
						{
							sRes = "<td><A href=\".\\Call_Cycle_"+NumCycle.ToString()+"_"+dr["NUM_CYCLE_REPEAT"].ToString()+".html"+"\">"+sRes+"</A></td>";
						}
					}


					strI = "<tr><td align=center width=\"10%\">"+dr["NUM_CYCLE_REPEAT"].ToString()+"</td><td>"+dr["DATETIME_START"].ToString()+"</td><td>"+dr["DATETIME_END"].ToString()+"</td>"+sRes+"</tr>";
					SL_Calls.Add(strI);


				}

			}

			SL_Calls.Add("</table></td></tr>");
			SL_Calls.Add("<tr><td>&nbsp</td></tr>");
			SL_Calls.Add("</table></BODY>");

		}
		#endregion
	}
}
