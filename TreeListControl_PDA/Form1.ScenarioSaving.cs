/*
 * Writes the scenario that is being edited in the tree, its templates and measured vector results
 * to the SQLite database, and reloads or backs up that database. SaveScnToDataBase is the entry
 * point: it saves every cycle's template first, then the scenario that refers to them. Shared
 * Setting flags (bUpdateScn, bUpdateTemplate, curID_Template) and the *ItemEdit fields that
 * GetAllEditItems fills connect these steps. A stored template or scenario that is protected or
 * already referenced is never changed in place. Instead it is copied under the next free id, and
 * that new id flows back into the tree item's TDataEx tag.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Media;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CommonData;
using DataStruct;
using SQLiteEngine;
using TreeListControl_PDA;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, and turns
		/// null into an empty string. For example, a'b becomes a''b.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? "" : value.Replace("'", "''");
		}

		/// <summary>
		/// Writes one TABLE_RESULT_VECT row per vector: ID_ATTR 240 for the X axis, 86 for the
		/// values, and one row for each recognised attribute in param.List_Attr.
		/// </summary>
		private void SaveResultVectParamToDataBase(MeasParam param, DataStruct.TDataEx d)
		{
			// Only parameter types 1, 3, 4 and 5 have vector results to store. Every other type
			// returns without writing anything.
			if (d.typeParam != 1 && d.typeParam != 3 && d.typeParam != 4 && d.typeParam != 5)
				return;
			if (param.Signature == "OscEt_V" || param.Signature == "Osc_V" || param.Signature == "Echo_dB")
				return;
			string str1 = "";
			string str2 = "";
			// Joins the points into semicolon-terminated text using Setting.cultureRus and the
			// parameter's own format strings. Two points 1 and 2 give "1;2;" in the chosen format.
			for (int index = 0; index < param.ResultValue.Res.sz_Val; ++index)
			{
				str1 = str1 + ((float[]) param.ResultValue.Res.X)[index].ToString(d.AXIS_X_Format, Setting.cultureRus) + ";";
				str2 = str2 + ((float[]) param.ResultValue.Res.Val)[index].ToString(d.Format_Param_Graph, Setting.cultureRus) + ";";
			}
			// For spectrum signatures the X row holds only the step between the first two X
			// points, so at least two X values are needed. With X[0]=0 and X[1]=25 it stores
			// "DELTA=25".
			if (param.Signature == "Spectr_dBm_25Hz" || param.Signature == "SpectrPs_dBm_25Hz" || param.Signature == "SPV_Spectr_V_Hz")
				str1 = "DELTA=" + (((float[]) param.ResultValue.Res.X)[1] - ((float[]) param.ResultValue.Res.X)[0]).ToString(d.AXIS_X_Format, Setting.cultureRus);
			Setting.InsertRow("Table_RESULT_VECT", "ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE", Setting.ID_Result.ToString() + "," + (object) d.id_Param + "," + (object) 240 + "," + (object) param.ResultValue.Res.sz_X + ",'" + str1 + "'");
			Setting.InsertRow("Table_RESULT_VECT", "ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE", Setting.ID_Result.ToString() + "," + (object) d.id_Param + "," + (object) 86 + "," + (object) param.ResultValue.Res.sz_Val + ",'" + str2 + "'");
			// sz is declared outside the loop, so each case must set it before the shared insert
			// below uses it as CNT.
			int sz = 0;
			foreach (DictionaryEntry dictionaryEntry in param.List_Attr)
			{
				MeasParam.Attr attr = (MeasParam.Attr) dictionaryEntry.Value;
				// str3 collects the Y values and str4 the X values. Both start empty for each
				// attribute, so no text carries over between attributes.
				string str3 = "";
				string str4 = "";
				int idx = attr.idx;
				bool flag = true;
				switch (idx)
				{
					// The upper and lower norm curves also get their X axis saved, under ID 601
					// and 600 respectively. The Y values are then written under the attribute's
					// own idx by the insert after the switch.
					case 84:
						sz = param.ResultValue.Res.sz_Norm_H;
						for (int index = 0; index < sz; ++index)
						{
							str4 = str4 + ((float[]) param.ResultValue.Res.Norm_H_X)[index].ToString(attr.fmt, Setting.cultureRus) + ";";
							str3 = str3 + ((float[]) param.ResultValue.Res.Norm_H)[index].ToString(attr.fmt, Setting.cultureRus) + ";";
						}
						Setting.InsertRow("Table_RESULT_VECT", "ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE", Setting.ID_Result.ToString() + "," + (object) d.id_Param + "," + (object) 601 + "," + (object) sz + ",'" + str4 + "'");
						break;
					case 85:
						sz = param.ResultValue.Res.sz_Norm_L;
						for (int index = 0; index < sz; ++index)
						{
							str4 = str4 + ((float[]) param.ResultValue.Res.Norm_L_X)[index].ToString(attr.fmt, Setting.cultureRus) + ";";
							str3 = str3 + ((float[]) param.ResultValue.Res.Norm_L)[index].ToString(attr.fmt, Setting.cultureRus) + ";";
						}
						Setting.InsertRow("Table_RESULT_VECT", "ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE", Setting.ID_Result.ToString() + "," + (object) d.id_Param + "," + (object) 600 + "," + (object) sz + ",'" + str4 + "'");
						break;
					case 238:
						sz = param.ResultValue.Res.sz_Norm;
						// Nrm values are cast to int, so they are stored with no format and no
						// fraction.
						for (int index = 0; index < sz; ++index)
							str3 = str3 + ((int) param.ResultValue.Res.Nrm[index]).ToString() + ";";
						break;
					case 241:
						sz = param.ResultValue.Res.sz_MO;
						for (int index = 0; index < sz; ++index)
							str3 = str3 + ((float[]) param.ResultValue.Res.MO)[index].ToString(attr.fmt, Setting.cultureRus) + ";";
						break;
					case 242:
						sz = param.ResultValue.Res.sz_SKO;
						for (int index = 0; index < sz; ++index)
							str3 = str3 + ((float[]) param.ResultValue.Res.SKO)[index].ToString(attr.fmt, Setting.cultureRus) + ";";
						break;
					case 509:
						sz = param.ResultValue.Res.sz_Dopusk_Dn;
						for (int index = 0; index < sz; ++index)
							str3 = str3 + ((float[]) param.ResultValue.Res.Dopusk_Dn)[index].ToString(attr.fmt, Setting.cultureRus) + ";";
						break;
					case 507:
						sz = param.ResultValue.Res.sz_Dopusk_Up;
						for (int index = 0; index < sz; ++index)
							str3 = str3 + ((float[]) param.ResultValue.Res.Dopusk_Up)[index].ToString(attr.fmt, Setting.cultureRus) + ";";
						break;
					default:
						// An attribute whose idx is not listed above writes no row.
						flag = false;
						break;
				}
				if (flag)
					Setting.InsertRow("Table_RESULT_VECT", "ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE", Setting.ID_Result.ToString() + "," + (object) d.id_Param + "," + (object) idx + "," + (object) sz + ",'" + str3 + "'");
			}
		}

		/// <summary>
		/// Returns false at once when StatementParser.State is false. Otherwise it returns whether
		/// the templates and the scenario were saved, and SetActiveScn runs only on success.
		/// </summary>
		private bool SaveScnToDataBase()
		{
			if (!StatementParser.State)
				return false;
			// BeginUpdate and EndUpdate bracket the whole save, because renaming template items
			// one by one would otherwise repaint the tree for each cycle.
			this.treeListView1.BeginUpdate();
			bool flag = true;
			int id_ParamValue = ((DataStruct.TDataEx)this.ScnItem.Tag).id_curVal;
			// A changed scenario, or one never stored (id 0), saves every template and then the
			// scenario. The scenario is saved last because it refers to template ids that may have
			// just changed.
			if (Setting.bUpdateScn || id_ParamValue == 0)
			{
				flag = this.SaveAllTemplatesToDataBase(id_ParamValue);
				if (flag)
					flag = this.SaveUpdateScnToDataBase(id_ParamValue, "");
				// Points the *ItemEdit fields back at the first cycle, because
				// SaveAllTemplatesToDataBase leaves them on the last cycle it visited.
				this.GetAllEditItems(this.ScnItem.Items[0]);
				Setting.curID_Template = ((DataStruct.TDataEx)this.TemplateItemEdit.Tag).id_curVal;
			}
			else
			{
				this.GetAllEditItems(this.ScnItem.Items[0]);
				Setting.curID_Template = ((DataStruct.TDataEx)this.TemplateItemEdit.Tag).id_curVal;
				int CurrIdx_curReleyVar = 0;
				// With zero or one cycle, only the configuration of the current template is saved
				// through SaveCfgTemplate.
				if (Setting.CountCycle < 2)
				{
					this.SaveCfgTemplate(Setting.curID_Template, ref CurrIdx_curReleyVar);
				}
			}
			this.treeListView1.EndUpdate();
			if (flag)
				this.SetActiveScn();
			return flag;
		}

		/// <summary>
		/// Walks the cycles in order and saves each cycle's template. It stops at the first failure
		/// and returns that result.
		/// </summary>
		private bool SaveAllTemplatesToDataBase(int curID_Scn)
		{
			int index1 = 0;
			// CurrIdx starts at the table's current maximum ID_TEMPLATE and is passed by ref to
			// every save. Each inserted template therefore takes the next id in sequence: a
			// maximum of 10 gives new ids 11, 12 and so on.
			int CurrIdx = Setting.GetMaxIdx("Table_TEMPLATE", "ID_TEMPLATE");
			bool bUpdateGetNodeTemplate = false;
			bool flag = true;
			foreach (TreeListViewItem treeListViewItem in this.ScnItem.Items)
			{
				this.GetAllEditItems(treeListViewItem);
				DataStruct.TDataEx tag1 = (DataStruct.TDataEx)this.TemplateItemEdit.Tag;
				Setting.curID_Template = tag1.id_curVal;
				// index1 advances only after a successful save, and a failure ends the loop, so it
				// always equals the position of the current cycle in arrbUpdateTemplate.
				Setting.bUpdateTemplate = (UpdateState)Setting.arrbUpdateTemplate[index1];
				DataSet dataSet = new DataSet();
				string Query = " SELECT * FROM Table_TEMPLATE WHERE ID_TEMPLATE=" + Setting.curID_Template.ToString();
				StatementParser.ReturnResults(Query, ref dataSet, "Table_TEMPLATE");
				int id = 0;
				if (dataSet.Tables["Table_TEMPLATE"].Rows.Count > 0)
					id = int.Parse(dataSet.Tables["Table_TEMPLATE"].Rows[0]["ID_CONFIG"].ToString());
				flag = this.SaveTemplateToDataBase(ref Setting.curID_Template, tag1, ref CurrIdx, ref bUpdateGetNodeTemplate, curID_Scn, tag1.curVal.ToString());
				Setting.UpdateFields("Table_TEMPLATE", "ID_CONFIG=" + id.ToString(), "ID_TEMPLATE=" + Setting.curID_Template.ToString());
				// Refreshes the item caption from the tag, whose curVal the save may have replaced
				// with "name/updates".
				this.TemplateItemEdit.Text = tag1.Name + tag1.Str_Delimiter + tag1.curVal.ToString();
				if (flag)
					++index1;
				else
					break;
			}
			// The template node list is reloaded once after the loop, and only when at least one
			// template was inserted or updated.
			if (bUpdateGetNodeTemplate)
				Setting.GetNodeTemplate();
			return flag;
		}

		/// <summary>
		/// tmp_curID_Template and CurrIdx are ref parameters, so a new id reaches both the caller
		/// and the next template saved in the same loop. A positive id whose bUpdateTemplate state
		/// is false is left alone and returns true.
		/// </summary>
		private bool SaveTemplateToDataBase(ref int tmp_curID_Template, DataStruct.TDataEx d, ref int CurrIdx, ref bool bUpdateGetNodeTemplate, int curID_Scn, string new_name)
		{
			bool flag = true;
			if (tmp_curID_Template > 0)
			{
				if (Setting.bUpdateTemplate.State)
				{
					bool ResultID_Template = this.CheckTemplateInResult(tmp_curID_Template);
					bool ScnID_Template = this.CheckTemplateInScn(tmp_curID_Template, curID_Scn);
					DataSet dataSet = new DataSet();
					int num = 0;
					string UpdatesString = Setting.GetUpdatesString();
					string NewName = new_name;
					if (Setting.FindRowInTable(dataSet, "Table_TEMPLATE", "ID_TEMPLATE", tmp_curID_Template))
					{
						num = Convert.ToInt32(dataSet.Tables["Table_TEMPLATE"].Rows[0]["PROTECT"]);
						NewName = dataSet.Tables["Table_TEMPLATE"].Rows[0]["NAME"].ToString();
					}
					Setting.curTask = Convert.ToInt32(((DataStruct.TDataEx)Setting.ParamValues[(object) 17]).curVal);
					// A template is copied rather than updated when results use it, when
					// CheckTemplateInScn reports it, or when PROTECT has bit 1 or 16 set. Copying
					// is skipped for task 100 or 101. For example, PROTECT 16 gives 16&17=16,
					// which leads to a copy, while PROTECT 2 gives 0, which updates in place.
					if ((ResultID_Template || ScnID_Template || (num & 17) > 0) && (Setting.curTask != 101 && Setting.curTask != 100))
					{
						try
						{
							StatementParser.BeginTransaction("Update_Table_TEMPLATE");
							string str = dataSet.Tables["Table_TEMPLATE"].Rows[0]["COMMENT"].ToString();
							// The copy keeps the stored name and comment but gets a new id and
							// GUID. PROTECT is 1 only when Setting.TechCode is set.
							tmp_curID_Template = CurrIdx = CurrIdx + 1;
							int num1 = 0;
							if (Setting.TechCode)
								num1 = 1;
							Setting.InsertRow("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG", tmp_curID_Template.ToString() + ",'" + Guid.NewGuid().ToString("N").ToUpper() + "','" + EscapeSql(NewName) + "','" + EscapeSql(str) + "'," + num1.ToString() + "," + UpdatesString + ",0");
							d.id_curVal = tmp_curID_Template;
							d.curVal = (object) (Path.GetFileName(NewName) + "/" + Setting.GetUpdatesStringFmt(UpdatesString));
							this.UpdateTemplateCycleParam(tmp_curID_Template);
							StatementParser.CommitTransaction("Update_Table_TEMPLATE");
							Setting.bUpdateTemplate.State = false;
							bUpdateGetNodeTemplate = true;
							// The scenario must be saved again because one of its cycles now
							// points to a different template id.
							Setting.bUpdateScn = true;
						}
						catch
						{
							StatementParser.RollBackTransaction("Update_Table_TEMPLATE");
							flag = false;
						}
					}
					else
					{
						try
						{
							string Format = Guid.NewGuid().ToString("N").ToUpper();
							StatementParser.BeginTransaction("Update_Table_TEMPLATE");
							// Updating in place changes only LASTUPDATES and S_GUID, so the
							// template keeps its id and the scenario needs no new save for it.
							Setting.UpdateFields("Table_TEMPLATE", "LASTUPDATES=" + UpdatesString + ",S_GUID='" + Format + "'", "ID_TEMPLATE=" + tmp_curID_Template.ToString());
							d.id_curVal = tmp_curID_Template;
							d.curVal = (object) (Path.GetFileName(NewName) + "/" + Setting.GetUpdatesStringFmt(UpdatesString));
							this.UpdateTemplateCycleParam(tmp_curID_Template);
							StatementParser.CommitTransaction("Update_Table_TEMPLATE");
							Setting.bUpdateTemplate.State = false;
							bUpdateGetNodeTemplate = true;
						}
						catch
						{
							StatementParser.RollBackTransaction("Update_Table_TEMPLATE");
							flag = false;
						}
					}
				}
			}
			else
			{
				try
				{
					StatementParser.BeginTransaction("Update_Table_TEMPLATE");
					// Id 0, a template never named, gets a temporary name, as a scenario does. A
					// negative id gets new_name.
					if (tmp_curID_Template == 0)
						flag = this.SaveBaseTemplate(ref tmp_curID_Template, ref CurrIdx, d);
					else
						flag = this.SaveNewTemplate(ref tmp_curID_Template, ref CurrIdx, d, new_name);
					// Turns a false result into an exception so that the single catch below rolls
					// back whatever SaveBaseTemplate or SaveNewTemplate inserted.
					if (!flag)
						throw new Exception();
					StatementParser.CommitTransaction("Update_Table_TEMPLATE");
					Setting.bUpdateTemplate.State = false;
					bUpdateGetNodeTemplate = true;
					Setting.bUpdateScn = true;
				}
				catch
				{
					StatementParser.RollBackTransaction("Update_Table_TEMPLATE");
					flag = false;
				}
			}
			return flag;
		}

		/// <summary>
		/// Inserts a template named ..\temporaryNNNN inside the caller's transaction, since it
		/// opens none itself. On failure it gives the id back by decrementing CurrIdx.
		/// </summary>
		private bool SaveBaseTemplate(ref int tmp_curID_Template, ref int CurrIdx, DataStruct.TDataEx d)
		{
			bool flag = true;
			string str = "..\\temporary0000";
			DataSet dataSet = new DataSet();
			// In LIKE, each underscore matches exactly one character, so the query returns the
			// names that have four characters after "temporary".
			if (Setting.FindRowInTable(dataSet, "Table_TEMPLATE", "Select * FROM Table_TEMPLATE WHERE NAME LIKE '..\\temporary____' ORDER BY ID_TEMPLATE"))
			{
				ArrayList arrayList = new ArrayList();
				for (int ix = 0; ix < dataSet.Tables["Table_TEMPLATE"].Rows.Count; ++ix)
					arrayList.Add((object) dataSet.Tables["Table_TEMPLATE"].Rows[ix]["NAME"].ToString());
				int index;
				// Takes the first name not in use. If temporary0000 and temporary0001 exist, the
				// loop tries 0001 and then settles on temporary0002.
				for (index = 1; index < 10000 && arrayList.Contains((object) str); ++index)
					str = "..\\temporary" + index.ToString("0000");
			}
			try
			{
				tmp_curID_Template = CurrIdx = CurrIdx + 1;
				Guid guid = Guid.NewGuid();
				string UpdatesString = Setting.GetUpdatesString();
				int num = 0;
				if (Setting.TechCode)
					num = 1;
				Setting.InsertRow("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG", tmp_curID_Template.ToString() + ",'" + guid.ToString("N").ToUpper() + "','" + str + "','',"+ num.ToString() +"," + (object) UpdatesString + ",0");
				d.id_curVal = tmp_curID_Template;
				d.curVal = (object) (Path.GetFileName(str) + "/" + Setting.GetUpdatesStringFmt(UpdatesString));
				this.UpdateTemplateCycleParam(tmp_curID_Template);
			}
			catch
			{
				--CurrIdx;
				flag = false;
			}
			return flag;
		}

		/// <summary>
		/// Inserts a template under new_name inside the caller's transaction. On failure it
		/// decrements CurrIdx so the id is reused.
		/// </summary>
		private bool SaveNewTemplate(ref int tmp_curID_Template, ref int CurrIdx, DataStruct.TDataEx d, string new_name)
		{
			bool flag = true;
			try
			{
				tmp_curID_Template = CurrIdx = CurrIdx + 1;
				Guid guid = Guid.NewGuid();
				string UpdatesString = Setting.GetUpdatesString();
				int num = 0;
				if (Setting.TechCode)
					num = 1;
				Setting.InsertRow("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG", tmp_curID_Template.ToString() + ",'" + guid.ToString("N").ToUpper() + "','" + EscapeSql(new_name) + "','',"+ num.ToString() +"," + UpdatesString + ",0");
				d.id_curVal = tmp_curID_Template;
				d.curVal = (object) (Path.GetFileName(new_name) + "/" + Setting.GetUpdatesStringFmt(UpdatesString));
				this.UpdateTemplateCycleParam(tmp_curID_Template);
			}
			catch
			{
				--CurrIdx;
				flag = false;
			}
			return flag;
		}

		/// <summary>
		/// Saves the scenario row and its parameters through UpdateScnParam. A positive id is
		/// copied or updated in one transaction, while 0 or a negative id goes to SaveBaseScn or
		/// SaveNewScn.
		/// </summary>
		public bool SaveUpdateScnToDataBase(int curID_Scn, string new_name)
		{
			// This is a separate counter over ID_SCN, starting at the current maximum, so a new
			// scenario takes the maximum plus one.
			int CurrIdx = Setting.GetMaxIdx("Table_SCN", "ID_SCN");
			bool flag = true;
			DataStruct.TDataEx tag = (DataStruct.TDataEx)this.ScnItem.Tag;
			if (curID_Scn > 0)
			{
				if (Setting.bUpdateScn)
				{
					try
					{
						StatementParser.BeginTransaction("Update_SCN");
						bool ResultID_Scn = this.CheckScnInResult(curID_Scn);
						int num = 0;
						DataSet dataSet = new DataSet();
						string NewName = "";
						string UpdatesString = Setting.GetUpdatesString();
						if (Setting.FindRowInTable(dataSet, "Table_SCN", "ID_SCN", curID_Scn))
						{
							num = Convert.ToInt32(dataSet.Tables["Table_SCN"].Rows[0]["PROTECT"]);
							NewName = dataSet.Tables["Table_SCN"].Rows[0]["NAME"].ToString();
						}
						// A scenario is copied instead of updated when results use it, when
						// bUpdateTask is set, or when PROTECT has bit 1 or 16 set. Copies are
						// always stored with PROTECT 2.
						if (ResultID_Scn || this.bUpdateTask || (num & 17) > 0)
						{
							this.bUpdateTask = false;
							string str = dataSet.Tables["Table_SCN"].Rows[0]["COMMENT"].ToString();
							++CurrIdx;
							curID_Scn = CurrIdx;
							Setting.InsertRow("Table_SCN", "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES", curID_Scn.ToString() + ",'" + Guid.NewGuid().ToString("N").ToUpper() + "','" + EscapeSql(NewName) + "','" + EscapeSql(str) + "'," + 2.ToString() + "," + UpdatesString + "");
						}
						else
							Setting.UpdateFields("Table_SCN", "LASTUPDATES =" + UpdatesString, "ID_SCN=" + curID_Scn.ToString());
						// Runs inside the same transaction, so the parameters and the scenario row
						// commit or roll back together.
						this.UpdateScnParam(curID_Scn);
						StatementParser.CommitTransaction("Update_SCN");
						// The tag is updated only after the commit, so a rollback leaves it
						// holding the previous id and caption.
						tag.id_curVal = curID_Scn;
						tag.curVal = (object) (Path.GetFileName(NewName) + "/" + Setting.GetUpdatesStringFmt(UpdatesString));
						Setting.GetNodeScn();
						this.GetAddressParam(Setting.curID_Address_out, Setting.curID_Address_in);
						Setting.bUpdateScn = false;
					}
					catch
					{
						StatementParser.RollBackTransaction("Update_SCN");
						flag = false;
					}
				}
			}
			else
			{
				if (curID_Scn == 0)
					flag = this.SaveBaseScn(ref CurrIdx, tag);
				else
					flag = this.SaveNewScn(ref CurrIdx, tag, new_name);
				// The node list is reloaded even when the insert failed.
				Setting.GetNodeScn();
			}
			return flag;
		}

		/// <summary>
		/// Opens its own transaction, unlike SaveBaseTemplate, and picks the first free
		/// ..\temporaryNNNN name the same way.
		/// </summary>
		private bool SaveBaseScn(ref int CurrIdx, DataStruct.TDataEx d)
		{
			string str = "..\\temporary0000";
			DataSet dataSet = new DataSet();
			if (Setting.FindRowInTable(dataSet, "Table_SCN", "Select * FROM Table_SCN WHERE NAME LIKE '..\\temporary____' ORDER BY ID_SCN"))
			{
				ArrayList arrayList = new ArrayList();
				for (int ix = 0; ix < dataSet.Tables["Table_SCN"].Rows.Count; ++ix)
					arrayList.Add((object) dataSet.Tables["Table_SCN"].Rows[ix]["NAME"].ToString());
				int index;
				for (index = 1; index < 10000 && arrayList.Contains((object) str); ++index)
					str = "..\\temporary" + index.ToString("0000");
			}
			bool flag = true;
			try
			{
				StatementParser.BeginTransaction("Update_Scn");
				int num = CurrIdx = CurrIdx + 1;
				Guid guid = Guid.NewGuid();
				string UpdatesString = Setting.GetUpdatesString();
				Setting.InsertRow("Table_SCN", "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES", num.ToString() + ",'" + guid.ToString("N").ToUpper() + "','" + str + "','',"+ 2.ToString() +","+ UpdatesString + "");
				d.id_curVal = num;
				// Substring(3) drops the leading "..\", so the caption reads, for example,
				// "temporary0002/" followed by the formatted update time.
				d.curVal = (object) (str.Substring(3) + "/" + Setting.GetUpdatesStringFmt(UpdatesString));
				this.UpdateScnParam(num);
				StatementParser.CommitTransaction("Update_Scn");
				Setting.bUpdateScn = false;
			}
			catch
			{
				--CurrIdx;
				StatementParser.RollBackTransaction("Update_Scn");
				flag = false;
			}
			return flag;
		}

		/// <summary>
		/// Inserts a scenario named new_name in its own transaction and clears bUpdateScn on
		/// success.
		/// </summary>
		private bool SaveNewScn(ref int CurrIdx, DataStruct.TDataEx d, string new_name)
		{
			bool flag = true;
			try
			{
				StatementParser.BeginTransaction("Update_Scn");
				int num = CurrIdx = CurrIdx + 1;
				Guid guid = Guid.NewGuid();
				string UpdatesString = Setting.GetUpdatesString();
				Setting.InsertRow("Table_SCN", "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES", num.ToString() + ",'" + guid.ToString("N").ToUpper() + "','" + EscapeSql(new_name) + "','',"+ 2.ToString() +"," + UpdatesString + "");
				d.id_curVal = num;
				d.curVal = (object) (Path.GetFileName(new_name) + "/" + Setting.GetUpdatesStringFmt(UpdatesString));
				this.UpdateScnParam(num);
				StatementParser.CommitTransaction("Update_Scn");
				Setting.bUpdateScn = false;
			}
			catch
			{
				--CurrIdx;
				StatementParser.RollBackTransaction("Update_Scn");
				flag = false;
			}
			return flag;
		}

		/// <summary>
		/// Replaces ds_Res_Scn with the scalar and vector result rows of one result. Each table is
		/// keyed on (ID_PARAM, ID_ATTR), so a row can be found with Rows.Find on that pair. A
		/// duplicate pair in the loaded rows makes assigning the key throw.
		/// </summary>
		private void GetResultScnParam(int ID_Result)
		{
			this.ds_Res_Scn = new DataSet();
			string Query1 = "Select * FROM TABLE_RESULT WHERE TABLE_RESULT.ID_RESULT=" + ID_Result.ToString();
			string Tables1 = "TABLE_RESULT";
			StatementParser.ReturnResults(Query1, ref this.ds_Res_Scn, Tables1);
			this.ds_Res_Scn.Tables[Tables1].PrimaryKey = new DataColumn[2]
			{
				this.ds_Res_Scn.Tables[Tables1].Columns["ID_PARAM"],
				this.ds_Res_Scn.Tables[Tables1].Columns["ID_ATTR"]
			};
			string Query2 = "Select * FROM TABLE_RESULT_VECT WHERE TABLE_RESULT_VECT.ID_RESULT=" + ID_Result.ToString();
			string Tables2 = "TABLE_RESULT_VECT";
			StatementParser.ReturnResults(Query2, ref this.ds_Res_Scn, Tables2);
			this.ds_Res_Scn.Tables[Tables2].PrimaryKey = new DataColumn[2]
			{
				this.ds_Res_Scn.Tables[Tables2].Columns["ID_PARAM"],
				this.ds_Res_Scn.Tables[Tables2].Columns["ID_ATTR"]
			};
		}

		public void GetAllEditItems(int curCycle)
		{
			this.GetAllEditItems(this.ScnItem.Items[curCycle]);
		}

		/// <summary>
		/// Fills the *ItemEdit fields from fixed child positions below the given cycle item, and
		/// below its template item. The save methods read TemplateItemEdit.Tag, so this must run
		/// before each cycle is saved.
		/// </summary>
		public void GetAllEditItems(TreeListViewItem cycle)
		{
			this.CycleItemEdit = cycle;
			this.TemplateItemEdit = this.treeListView1.GetItem(this.CycleItemEdit, 3);
			this.ResultItemEdit = this.treeListView1.GetItem(this.CycleItemEdit, 6);
			this.MeasParamItemEdit = this.treeListView1.GetItem(this.TemplateItemEdit, 13);
			this.MeasSignalItemEdit = this.treeListView1.GetItem(this.TemplateItemEdit, 14);
			this.AddressInItemEdit = this.treeListView1.GetItem(this.CycleItemEdit, 5);
			this.AddressOutItemEdit = this.treeListView1.GetItem(this.CycleItemEdit, 4);
		}

		/// <summary>
		/// Copies the database file to a user-chosen .db file. The database is closed first, and
		/// the finally block reopens it even if File.Copy throws, though the exception still
		/// propagates.
		/// </summary>
		private void menuItem1_Click(object sender, EventArgs e)
		{
			string directoryName = Setting.assemblyFolder;
			string file_Database = Setting.Analyzer_param.File_Database;
			DialogFileBrowser dialogFileBrowser = new DialogFileBrowser(directoryName + "\\", "new_db", ".db", false);
			dialogFileBrowser.Text = "Резервное копирование";
			if (dialogFileBrowser.ShowDialog() != DialogResult.OK)
				return;
			// An empty name, or the path of the current database, skips the copy and shows the
			// error message instead.
			if (dialogFileBrowser.FileName.Length > 0 && dialogFileBrowser.FileName != file_Database)
			{
				StatementParser.CloseDataBase();
				try
				{
					File.Copy(file_Database, dialogFileBrowser.FileName, true);
				}
				finally
				{
					this.OpenDataBase();
				}
				return;
			}
			MessageBox.Show("Выбранное имя совпадает с именем резервируемой БД!", "Ошибка!");
		}
		 
		/// <summary>
		/// When the program is exiting, SetActiveScn runs before the connection is closed.
		/// </summary>
		public void CloseDataBase(bool b_exit)
		{
			if (b_exit)
				this.SetActiveScn();
			StatementParser.CloseDataBase();
		}

		/// <summary>
		/// Rebuilds the whole tree from the database and returns false only when the database was
		/// requested and failed to open. It resets the template id and the update flag first.
		/// </summary>
		public bool LoadProfile(bool bOpnDataBase)
		{
			Setting.curID_Template = 0;
			Setting.bUpdateScn = false;
			if (bOpnDataBase && !this.OpenDataBase())
				return false;
			Setting.GetNodeConfig();
			Setting.GetNodeTemplate();
			Setting.GetNodeScn();
			this.GetID_Result();
			this.treeListView1.BeginUpdate();
			this.treeListView1.Items.Clear();
			int ID_Scn = 0;
			// AddScn sets ID_Scn by ref. A positive value loads that scenario's cycles; otherwise
			// one new cycle is added.
			this.AddScn(ref ID_Scn);
			if (this.ds_Res_Scn != null)
				this.ds_Res_Scn.Clear();
			this.ScnItem.Items.Clear();
			this.ClearChartForms();
			Setting.ClearParamValues();
			Setting.CountCycle = 0;
			Setting.CurrentCycle = 0;
			if (ID_Scn > 0)
				this.GetScnFromDB(ID_Scn);
			else
				this.AddCycleToScn(-1, true);
			// Cleared after the tree is built so that the freshly loaded scenario is not treated
			// as changed by SaveScnToDataBase.
			Setting.bUpdateScn = false;
			this.treeListView1.EndUpdate();
			return true;
		}

		private void menuItem3_Click(object sender, EventArgs e)
		{
		}

		private void menuItem4_Click(object sender, EventArgs e)
		{
			// Only a Yes result from the scenario dialog goes on to store the active scenario and
			// reload the profile without reopening the database.
			if (new DialogForm("Сценарии", 2, Setting.NodeScn, "", 0).ShowDialog() != DialogResult.Yes)
				return;
			this.SetActiveScn();
			this.ProcessLoadProfile(false);
		}
	}
}
