/*
 * Builds the tree-list view from one table of a DataSet, creating one tree item per row and
 * attaching it at the root or under a given parent item. The table name selects one of three
 * branches. Settings rows become editable parameter items; their value comes from address data,
 * template data or the row's default. Measurement-parameter rows become combo items with children
 * for their norms. Result rows appear only for measurement parameters that were marked visible,
 * with children showing computed results. Each item keeps its data object in Tag, and the same
 * objects are registered in CommonData.Setting.ParamValues and MeasParamValues. The result branch
 * reads these maps, so a measurement-parameter row must be loaded before the result row with the
 * same id.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using NewPocketControls;

namespace TreeListControl_PDA
{
	public partial class Form1 : Form
	{
		
		/// <summary>
		/// Loads every row of ds.Tables[tbName] as items; a null ParentItem puts settings items at
		/// the top level of treeListView1, while the measurement and result branches dereference
		/// ParentItem and so need a real parent.
		/// </summary>
		private void AddItems(DataSet ds, TreeListViewItem ParentItem, string tbName)
		{			
			// On reload the parent's old children are removed first, so calling this again for the
			// same parent replaces them instead of appending duplicates; a table with zero rows
			// leaves the parent disabled and empty.
			if(ParentItem != null)
			{
				ParentItem.Items.Clear();
				if( ds.Tables[tbName].Rows.Count > 0 )
					ParentItem.Enabled = true;
				else
					ParentItem.Enabled = false;
			}

			TreeListViewItem TreeItem;
			// The indexer on DataTableCollection returns null for an unknown table name, so ds
			// must contain a table named tbName or reading Rows throws.
			foreach (DataRow workRow in ds.Tables[tbName].Rows)
			{
				TreeItem = new TreeListViewItem();

				// New children are made visible only when the parent is already expanded; root
				// items keep the item's default visibility.
				if(ParentItem != null && ParentItem.IsExpanded)
					TreeItem.Visual = true;

				DataStruct.TDataEx TData = new DataStruct.TDataEx();

				tm[0]  =  Environment.TickCount;

				// Settings branch: every column read below must exist in Table_Settings, and
				// numeric columns must hold convertible values or the Convert calls throw.
				if(tbName == "Table_Settings")
				{
					TData.Name = Convert.ToString(workRow["NAME"], CommonData.Setting.cultureRus);
					TData.TypeEditor = (DataStruct.EditorsTypes)Convert.ToInt32(workRow["ID_TYPE_EDIT"]);
					TData.id_Param = Convert.ToInt32(workRow["ID_CYCLE_PARAM"]);
					TData.Str_Delimiter = workRow["STR_DELIMITER"].ToString();
					TData.QRY = workRow["TEXT_QUERY"].ToString();
					TData.GetParamQRY(workRow["PARAM_QUERY"].ToString());
					TData.GetDependParam(workRow["DEPEND_PARAM"].ToString());
					TData.typeUpdate = Convert.ToInt32(workRow["TYPE_UPDATE"]);
					// CODE_COLOR holds six hex digits and the "FF" prefix makes the colour opaque:
					// "00FF00" becomes "FF00FF00", which parses to -16711936 and gives opaque
					// green in FromArgb; an empty code parses "FF" to 255, which is fully
					// transparent blue.
					TData.FontColor = Color.FromArgb(int.Parse("FF" + workRow["CODE_COLOR"].ToString(),
						System.Globalization.NumberStyles.HexNumber));

					// The parent's Tag must already hold a TDataEx, which holds for parents
					// created by this method because Tag is set before children are loaded.
					if(ParentItem!=null)
						TData.id_Parent = ((DataStruct.TDataEx)ParentItem.Tag).id_Param;
					else
						TData.id_Parent = -1;

					// These form fields keep direct references to the items with the listed
					// parameter ids; if a table repeats an id, the last row wins.
					switch(TData.id_Param)
					{
						case 2: CycleItemEdit = TreeItem; break;
						case 3: TemplateItemEdit = TreeItem; break;
						case 6: ResultItemEdit = TreeItem; break;
						case 13: MeasParamItemEdit = TreeItem; break;
						case 14: MeasSignalItemEdit = TreeItem; break;
						case 5: AddressInItemEdit = TreeItem; break;
						case 4: AddressOutItemEdit = TreeItem; break;
					}
						
					TData.Format_Param = workRow["FORMAT_VAL"].ToString();
					TData.Format_Param_Graph = CommonData.Setting.ConvertStr(TData.Format_Param, ".", "0", "#");
					TData.bMeasList = Convert.ToInt32(workRow["ID_MEAS"]);
					TData.defVal = workRow["DEF_VAL"].ToString();

					string value;
					DataRow drfind;
					// Children of parameters 4 and 5 take their value from ds_AddressCycle by
					// parameter id; all others look up the current template by template, parent
					// and parameter id; when GetDefVal finds nothing, DEF_VAL is used.
					if(TData.id_Parent == 4 || TData.id_Parent == 5)
					{
						drfind = GetDefVal(ds_AddressCycle, "TABLE_ADDRESS_ELEM",
							TData.id_Param);
						if(drfind!=null)
							value = drfind["VALUE"].ToString();
						else
							value = workRow["DEF_VAL"].ToString();
					}
					else
					{
						drfind = GetDefVal(ds_Template, "TABLE_TEMPLATE_CYCLE_PARAM",
							CommonData.Setting.curID_Template, TData.id_Parent, TData.id_Param);
						if(drfind!=null)
							value = drfind["VALUE"].ToString();
						else
							value = workRow["DEF_VAL"].ToString();
					}

					// TYPE_VALUE picks the stored type: 1 int, 2 float, 3 double, 4 long, anything
					// else keeps the string; types 1 and 4 parse with the current culture, types 2
					// and 3 with cultureRus, and an empty value is kept as an empty string.
					if(value.Length > 0)
					{
						switch(Convert.ToInt32(workRow["TYPE_VALUE"]))
						{
							case 1: TData.curVal = Convert.ToInt32(value); break;
							case 2: TData.curVal = Convert.ToSingle(value, CommonData.Setting.cultureRus); break;
							case 3: TData.curVal = Convert.ToDouble(value, CommonData.Setting.cultureRus); break;
							case 4: TData.curVal = Convert.ToInt64(value); break;
							default: TData.curVal = value; break;
						}
					}
					else
						TData.curVal = value;

					// TData is passed by ref here; the Combo case below looks up the display name
					// in TData.ListValues, so this call has to come before the text is built.
					GetListValues(ref TData, workRow["QUERY_NAME"].ToString());

					string str_to = "";
					// str_to is the value part of the item's text; it is built from curVal
					// according to the editor type.
					switch(TData.TypeEditor)
					{
						case DataStruct.EditorsTypes.Combo:
							int i;
							// The match is textual: curVal 2 matches an entry whose i_ID is "2";
							// when no entry matches, str_to stays empty and the item shows only
							// name and delimiter.
							for (i = 0; i < TData.ListValues.Count; i++) 
							{
								DataStruct.List_id ff = null;
								ff = (DataStruct.List_id)TData.ListValues[i];
								if (ff.i_ID == TData.curVal.ToString()) 
								{
									str_to = ff.s_NAME;
									break;
								}
							}
							break;
						case DataStruct.EditorsTypes.Time:
							// The cast unboxes curVal, so a Time row needs TYPE_VALUE 4 for curVal
							// to hold a long.
							str_to = ConvertTime.ConvertValue(TData.Format_Param, (long)TData.curVal);
							break;
						case DataStruct.EditorsTypes.WeekDays:
							// Convert.ToByte throws OverflowException for values outside 0 to 255.
							str_to = ConvertDayWeeks.UpdateText(Convert.ToByte(TData.curVal));
							break;
						default:
							// The raw text is the fallback, used for TYPE_VALUE 4, for other codes
							// and for empty values; types 1 to 3 are reformatted with
							// Format_Param, so a format of "0.00" turns a double 1.5 into two
							// decimal places.
							str_to = TData.curVal.ToString();
							if(value.Length>0)
							{
								switch(Convert.ToInt32(workRow["TYPE_VALUE"]))
								{
									case 1:
										str_to = (Convert.ToInt32(TData.curVal)).
											ToString(TData.Format_Param, CommonData.Setting.cultureRus);
										break;
									case 2:
										str_to = (Convert.ToSingle(TData.curVal, 
											CommonData.Setting.cultureRus)).
											ToString(TData.Format_Param, CommonData.Setting.cultureRus);
										break;
									case 3:
										str_to = (Convert.ToDouble(TData.curVal, 
											CommonData.Setting.cultureRus)).
											ToString(TData.Format_Param, CommonData.Setting.cultureRus);
										break;
								}
							}
							break;
					}

					// Without TechCode, parameter 911 under task 101 is masked: its text becomes
					// закрыт, its value 0 and its editor type 0, so the stored TData no longer
					// carries the loaded value.
					if(!CommonData.Setting.TechCode)
					{
						if(CommonData.Setting.curTask == 101
							&& TData.id_Param == 911)
						{
							str_to = "закрыт";
							TData.curVal = 0;
							TData.TypeEditor = 0;
						}
					}

					// Rows with bMeasList 3 are masked the same way unless KeyCode has the bit
					// needed by the current task; some tasks also require a second bit per
					// parameter id. For example, with curTask 3 and KeyCode 4608 (4096 + 512),
					// parameter 876 is shown because bit 512 is set, but parameter 867 is masked
					// because 4608 & 1024 is 0.
					if(TData.bMeasList == 3)
					{										
						switch(CommonData.Setting.curTask)
						{
							case 1:
							case 10:
							case 11:
							case 12:
							case 13:
							case 14:
								// Tasks 1 and 10 to 14 depend only on bit 8192.
								if((CommonData.Setting.KeyCode & 8192) == 0)
								{
									str_to = "закрыт";
									TData.curVal = 0;
									TData.TypeEditor = 0;
								}
								break;
							case 3:
							case 30:
								// Tasks 3 and 30 need bit 4096; after that, 876 also needs 512,
								// 867 needs 1024, and 849 and 852 need 2048.
								if((CommonData.Setting.KeyCode & 4096) == 0)
								{
									str_to = "закрыт";
									TData.curVal = 0;
									TData.TypeEditor = 0;
								}
								else
									if(TData.id_Param == 876 &&
										(CommonData.Setting.KeyCode & 512) == 0)
									{
										str_to = "закрыт";
										TData.curVal = 0;
										TData.TypeEditor = 0;
									}
									else
										if(TData.id_Param == 867 &&
											(CommonData.Setting.KeyCode & 1024) == 0)
										{
											str_to = "закрыт";
											TData.curVal = 0;
											TData.TypeEditor = 0;
										}
										else
											if(TData.id_Param == 849 &&
												(CommonData.Setting.KeyCode & 2048) == 0)
											{
												str_to = "закрыт";
												TData.curVal = 0;
												TData.TypeEditor = 0;
											}
											else
												if(TData.id_Param == 852 &&
													(CommonData.Setting.KeyCode & 2048) == 0)
												{
													str_to = "закрыт";
													TData.curVal = 0;
													TData.TypeEditor = 0;
												}
										break;
							case 6:
							case 27:
							case 28:
								// Tasks 6, 27 and 28 need bit 16384, then 837 needs 512 and 700
								// needs 1024; the break inside the if leaves the switch, which has
								// the same effect as the break further down.
								if((CommonData.Setting.KeyCode & 16384) == 0)
								{
									str_to = "закрыт";
									TData.curVal = 0;
									TData.TypeEditor = 0;
									break;
								}
								else									
									if(TData.id_Param == 837 &&
										(CommonData.Setting.KeyCode & 512) == 0)
									{
										str_to = "закрыт";
										TData.curVal = 0;
										TData.TypeEditor = 0;
									}
									else
										if(TData.id_Param == 700 &&
											(CommonData.Setting.KeyCode & 1024) == 0)
										{
											str_to = "закрыт";
											TData.curVal = 0;
											TData.TypeEditor = 0;
										}
								break;
							case 8:
							case 29:
								// Tasks 8 and 29 need bit 32768, then 827 needs 512 and 818 needs
								// 1024.
								if((CommonData.Setting.KeyCode & 32768) == 0)
								{
									str_to = "закрыт";
									TData.curVal = 0;
									TData.TypeEditor = 0;
									break;
								}
								else									
									if(TData.id_Param == 827 &&
										(CommonData.Setting.KeyCode & 512) == 0)
									{
										str_to = "закрыт";
										TData.curVal = 0;
										TData.TypeEditor = 0;
									}
									else
										if(TData.id_Param == 818 &&
											(CommonData.Setting.KeyCode & 1024) == 0)
										{
											str_to = "закрыт";
											TData.curVal = 0;
											TData.TypeEditor = 0;
										}
								break;
							case 7:
							case 20:
							case 21:
							case 22:
							case 23:
							case 24:
							case 25:
							case 26:
								// Tasks 7 and 20 to 26 depend only on bit 256.
								if((CommonData.Setting.KeyCode & 256) == 0)
								{
									str_to = "закрыт";
									TData.curVal = 0;
									TData.TypeEditor = 0;
								}
								break;
							default:
								// Any other task is masked only for task 100 without TechCode.
								if(CommonData.Setting.curTask == 100 && !CommonData.Setting.TechCode)
								{
									str_to = "закрыт";
									TData.curVal = 0;
									TData.TypeEditor = 0;
								}
								break;
						}
					}

					// The text is built after masking, so a masked row shows its name, delimiter
					// and закрыт.
					TreeItem.Text = TData.Name + TData.Str_Delimiter + str_to;
					
					// Limits and step are optional: an empty column leaves the TDataEx default in
					// place, and a non-empty value must parse under cultureRus.
					if(workRow["MAX_VAL"].ToString().Length > 0)
						TData.maxVal = Convert.ToDouble(workRow["MAX_VAL"], CommonData.Setting.cultureRus);
					if(workRow["MIN_VAL"].ToString().Length > 0)
						TData.minVal = Convert.ToDouble(workRow["MIN_VAL"], CommonData.Setting.cultureRus);
					if(workRow["DELTA"].ToString().Length > 0)
						TData.inc = Convert.ToDouble(workRow["DELTA"], CommonData.Setting.cultureRus);

					if(TData.id_Param == 54 )
						CalculateDistance(TreeItem, TData);

					// UpdateAdress receives the new item before it gets its Tag or is attached to
					// the tree.
					UpdateAdress(ParentItem, TreeItem, TData);

					TreeItem.Tag = TData;
					// Registering by id makes this data reachable from other code; a repeated id
					// overwrites the earlier entry.
					CommonData.Setting.ParamValues[TData.id_Param] = TData;

					// The item is attached before BackColor is chosen by TreeItem.Level, so
					// ColorItem needs an entry for every depth a settings item can reach.
					if(ParentItem==null)
						treeListView1.Items.Add(TreeItem);
					else
						ParentItem.Items.Add(TreeItem);

					TreeItem.ForeColor = TData.FontColor; 
					TreeItem.BackColor = (Color)ColorItem[TreeItem.Level];

					// Once parameter 17 is registered, every following settings row re-reads
					// curTask from its value and calls CheckTask. Later rows and the OpenDataset
					// call below therefore see the task chosen by parameter 17. The value must be
					// integral text for int.Parse.
					if(CommonData.Setting.ParamValues[17] != null)
					{
						CommonData.Setting.curTask = 
							int.Parse(((DataStruct.TDataEx)CommonData.Setting.ParamValues
							[17]).curVal.ToString());
						CheckTask();
					}

					// NO_CHILD 0 lets OpenDataset load children for this parameter with the
					// possibly updated curTask, passing TreeItem as their parent.
					if(Convert.ToInt32(workRow["NO_CHILD"]) == 0)
						OpenDataset(TData.id_Param, CommonData.Setting.curTask, TreeItem);

					// Items under the parameter with id 14 are coloured from their integer value,
					// which must parse with int.Parse.
					if(TreeItem.Parent != null && ((DataStruct.TDataEx)TreeItem.Parent.Tag).id_Param == 14)
						GetColorMeasParam(TreeItem, 
							int.Parse(TData.curVal.ToString()));
				} // END Table_Settings
				else
					if(tbName == "TableMeasParam")
					{
						TData.Dimension = workRow["DIMENSION"].ToString();						
						// A dimension is appended after a comma: NAME "U" and DIMENSION "V" give
						// "U,V".
						if(TData.Dimension.Length > 0)
							TData.Name = workRow["NAME"].ToString() + "," + TData.Dimension;
						else
							TData.Name = workRow["NAME"].ToString();
						TData.TypeEditor = DataStruct.EditorsTypes.Combo;
						// The ID + 10000 value is the key used in MeasParamValues and
						// VisibleMeasParam, and the result branch computes the same key to find
						// this entry.
						TData.id_Param = Convert.ToInt32(workRow["ID"]) + 10000;
						TData.id_measParam = Convert.ToInt32(workRow["ID_PARAM"]);						
						TData.id_Signal = Convert.ToInt32(workRow["ID_SIGNAL"]);
						TData.Str_Delimiter = "=";
						TData.QRY = "";
						TData.GetParamQRY("");
						TData.GetDependParam("");

						if(ParentItem != null)
							TData.id_Parent = ((DataStruct.TDataEx)ParentItem.Tag).id_Param;
						else
							TData.id_Parent = -1;

						TData.AXIS_X_Dimension = workRow["AXIS_X_DIMENSION"].ToString();
						TData.AXIS_X_Name = workRow["AXIS_X_NAME"].ToString();
						TData.AXIS_X_Format = workRow["AXIS_X_FORMAT_VAL"].ToString();
						TData.Format_Param = workRow["FORMAT_VAL"].ToString();
						TData.Format_Param_Graph = CommonData.Setting.ConvertStr(TData.Format_Param, ".", "0", "#");
						if(workRow["MAX_VAL"].ToString().Length > 0)
							TData.maxVal = Convert.ToDouble(workRow["MAX_VAL"], CommonData.Setting.cultureRus);
						if(workRow["MIN_VAL"].ToString().Length > 0)
							TData.minVal = Convert.ToDouble(workRow["MIN_VAL"], CommonData.Setting.cultureRus);
						if(workRow["DELTA"].ToString().Length > 0)
							TData.inc = Convert.ToDouble(workRow["DELTA"], CommonData.Setting.cultureRus);
						if(workRow["X_MAX_VAL"].ToString().Length > 0)
							TData.X_maxVal = Convert.ToDouble(workRow["X_MAX_VAL"], CommonData.Setting.cultureRus);
						if(workRow["X_MIN_VAL"].ToString().Length > 0)
							TData.X_minVal = Convert.ToDouble(workRow["X_MIN_VAL"], CommonData.Setting.cultureRus);						

						DataRow	workRow_Temp = null;
						// Template flags and norms are used only when a template is selected and
						// bUpdateTemplate.State is false; otherwise workRow_Temp stays null and
						// row defaults apply.
						if(CommonData.Setting.curID_Template>0 && !CommonData.Setting.bUpdateTemplate.State)
							workRow_Temp = GetDefVal(ds_Template, "TABLE_TEMPLATE_MEAS_PARAM",
								CommonData.Setting.curID_Template, TData.id_Param);
						else
							workRow_Temp = null;

						if(workRow_Temp != null)
							TData.curVal = Convert.ToInt32(workRow_Temp["FLAGS"]);
						else
							TData.curVal = Convert.ToInt32(workRow["DEF_FLAG_STATE"]);

						// LIST_FLAG_STATE is a bit mask of the choices offered in the combo, with
						// list ids "1", "2" and "4": a mask of 5 offers the entries for 1 and 4. A
						// curVal that matches no offered id, such as 3, leaves the text empty.
						int iVisible = Convert.ToInt32(workRow["LIST_FLAG_STATE"]);

						if((iVisible & 0x01) > 0)
						{ //видим не задан
							TData.AddTo_ListValues("не задан", 1.ToString());
						}

						if((iVisible & 0x02) > 0)
						{ //видим индикатор
							TData.AddTo_ListValues("Инд", 2.ToString());
						}

						if((iVisible & 0x04) > 0)
						{// видим индикатор хронометра
							TData.AddTo_ListValues("Инд Хрон", 4.ToString());
						}

						string str_to = "";
						int i;
						for (i = 0; i < TData.ListValues.Count; i++)
						{
							DataStruct.List_id ff = null;
							ff = (DataStruct.List_id)TData.ListValues[i];
							if (ff.i_ID == TData.curVal.ToString()) 
							{
								str_to = ff.s_NAME;
								break;
							}
						}

						TreeItem.Text = TData.Name + TData.Str_Delimiter + str_to;

						TData.typeParam = Convert.ToInt32(workRow["TYPE_PARAM"]);
						// FontColor is copied from the parent, so this branch needs a non-null
						// ParentItem.
						TData.FontColor = ParentItem.ForeColor; 
						TreeItem.Tag = TData;
						
						string list_Res_Params = workRow["LIST_SETT_PARAMS"].ToString();
						// The cast to int unboxes curVal, which holds an int from one of the two
						// Convert.ToInt32 calls above.
						CommonData.MeasParam MeasPar = new CommonData.MeasParam(
							TData, (int)TData.curVal, 
							0, 0, 
							workRow["ID_SIGNAL"], 
							workRow["ID_RESULT"],
							workRow["NAME_SIGNAL"]);

						MeasPar.type_Edit = Convert.ToInt32(workRow["ID_TYPE_EDIT"]);
						MeasPar.Size_Param = Convert.ToInt32(workRow["SIZE"]);						
						MeasPar.Signature = workRow["SIGNATURE"].ToString();
						MeasPar.type_Stat = Convert.ToInt32(workRow["TYPE_STAT"]);
						MeasPar.type_param = TData.typeParam;

						// Only parameters whose MeasParam has a State above zero are listed in
						// VisibleMeasParam, and the result branch skips all others.
						if(MeasPar.State>0)
							CommonData.Setting.VisibleMeasParam.Add(TData.id_Param);


						// Both norms start null and are set only if attribute 84 or 85 is among
						// the listed attributes.
						MeasPar.Norm_H = null;
						MeasPar.Norm_L = null;
						CommonData.MeasParam.Attr X;
						string CurstrRes;
						int iFind;
						int idx, i_idx;

						// Each attribute row is used when its id occurs in LIST_SETT_PARAMS. The
						// entry runs from the id to the next ';' and holds an optional [dimension]
						// and (format). For example, "84[V](0.00);" gives dimension "V" and format
						// "0.00". An entry without a trailing ';' makes Substring get -1 and
						// throw.
						foreach (DataRow dr in ds_Table_SetResMeasParam.Tables["Table_SetResMeasParam"].Rows)
						{
							idx = Convert.ToInt32(dr["ID_CYCLE_PARAM"]);

							i_idx = list_Res_Params.IndexOf(idx.ToString());
							if(i_idx >= 0)
							{
								DataStruct.TDataEx tDateEx = new DataStruct.TDataEx();
								tDateEx.id_Norm = idx;
								// Attr is a struct whose fields are assigned one by one, so X must
								// be filled completely on each match before its fields are read.
								X.idx = idx;

								CurstrRes = list_Res_Params.Substring(i_idx);
								iFind = CurstrRes.IndexOf(";");
								CurstrRes = CurstrRes.Substring(0, iFind);

								iFind = CurstrRes.IndexOf("[");
								int iFind1 = CurstrRes.IndexOf("]");

								if(iFind > 0)
									CurstrRes = CurstrRes.Substring(iFind + 1, iFind1 - iFind - 1);
								else
									CurstrRes = "";
								X.dimension = CurstrRes;

								CurstrRes = list_Res_Params.Substring(i_idx);
								iFind = CurstrRes.IndexOf(";");
								CurstrRes = CurstrRes.Substring(0, iFind);
								iFind = CurstrRes.IndexOf("(");
								iFind1 = CurstrRes.IndexOf(")");
								if(iFind > 0)
									CurstrRes = CurstrRes.Substring(iFind + 1, iFind1 - iFind - 1);
								else
									CurstrRes = "";
								X.fmt = CurstrRes;

								X.name = dr["NAME"].ToString();
								X.delimiter = dr["STR_DELIMITER"].ToString();

								tDateEx.Name = dr["NAME"].ToString();
								tDateEx.TypeEditor = (DataStruct.EditorsTypes)Convert.ToInt32(workRow["ID_TYPE_EDIT"]);
								// Child items share the parent row's +10000 id; id_Norm holds the
								// attribute id that tells them apart.
								tDateEx.id_Param = Convert.ToInt32(workRow["ID"]) + 10000;
								tDateEx.id_measParam = Convert.ToInt32(workRow["ID_PARAM"]);
								tDateEx.Str_Delimiter = dr["STR_DELIMITER"].ToString();
								if(ParentItem != null)
									tDateEx.id_Parent = ((DataStruct.TDataEx)ParentItem.Tag).id_Param;
								else
									tDateEx.id_Parent = -1;
								tDateEx.QRY = dr["TEXT_QUERY"].ToString();
								tDateEx.GetParamQRY(dr["PARAM_QUERY"].ToString());
								tDateEx.GetDependParam("");
								tDateEx.typeParam = TData.typeParam;
								if(X.fmt == "")
									tDateEx.Format_Param = TData.Format_Param;
								else
									tDateEx.Format_Param = X.fmt;

								tDateEx.Format_Param_Graph = TData.Format_Param_Graph;

								tDateEx.id_Signal = TData.id_Signal;

								// Norms come from the template row when one was found, else from
								// the row defaults, and are also stored on MeasPar for the result
								// branch.
								switch(tDateEx.id_Norm)
								{
									case 84:

										if(workRow_Temp != null)
											tDateEx.curVal = CommonData.Setting.ConvertToString(workRow_Temp["NORM_H"]);
										else
											tDateEx.curVal = CommonData.Setting.ConvertToString(workRow["DEF_NORM_H"]);
						
										MeasPar.Norm_H = tDateEx.curVal;
										break;
									case 85:
										if(workRow_Temp != null)
											tDateEx.curVal = CommonData.Setting.ConvertToString(workRow_Temp["Norm_L"]);
										else
											tDateEx.curVal = CommonData.Setting.ConvertToString(workRow["DEF_NORM_L"]);
										
										MeasPar.Norm_L = tDateEx.curVal;
										break;
								}

								str_to = "";
								switch(tDateEx.typeParam)
								{
									case 0:
										// These three reads are unconditional, unlike the guarded
										// ones above, so numeric rows need MAX_VAL, MIN_VAL and
										// DELTA filled.
										tDateEx.maxVal = Convert.ToDouble(workRow["MAX_VAL"], CommonData.Setting.cultureRus);
										tDateEx.minVal = Convert.ToDouble(workRow["MIN_VAL"], CommonData.Setting.cultureRus);
										tDateEx.inc = Convert.ToDouble(workRow["DELTA"], CommonData.Setting.cultureRus);

										switch(tDateEx.TypeEditor)
										{
											case DataStruct.EditorsTypes.Text:
												str_to = tDateEx.curVal.ToString();
												break;
											case DataStruct.EditorsTypes.Time:
												str_to = ConvertTime.ConvertValue(tDateEx.Format_Param, 
													Convert.ToInt64(tDateEx.curVal));
												break;
											default:
												str_to = (Convert.ToDouble(tDateEx.curVal, 
													CommonData.Setting.cultureRus)).
													ToString(tDateEx.Format_Param, CommonData.Setting.cultureRus);
												break;
										}
										break;
									case 1:				
									case 3:				
									case 4:				
									case 5:
										// Mask types build their display text through
										// SetMaskToParamFromDB, which also receives MeasPar.
										SetMaskToParamFromDB(tDateEx.curVal.ToString(), tDateEx, MeasPar, ref str_to);
										break;
									case 2:
										str_to = tDateEx.curVal.ToString();
										break;
								}

								TreeListViewItem child_TreeItem = new TreeListViewItem();
								// With name "N", dimension "V", delimiter "=" and value "5.00",
								// the child reads "N,V=5.00".
								if(X.dimension != "")
									child_TreeItem.Text = tDateEx.Name + "," + X.dimension + 
										tDateEx.Str_Delimiter + str_to;
								else
									child_TreeItem.Text = tDateEx.Name + tDateEx.Str_Delimiter + str_to;

								child_TreeItem.Tag = tDateEx;						
								TreeItem.Items.Add(child_TreeItem);
							}
						}

						// The result branch casts this entry to MeasParam, so it has to exist
						// before result rows for the same id are loaded.
						CommonData.Setting.MeasParamValues[TData.id_Param]=MeasPar;

						// The children were added while TreeItem was still detached; the parent
						// gets the finished subtree, and the colour is then chosen from its Level.
						ParentItem.Items.Add(TreeItem);
						TreeItem.BackColor = (Color)ColorItem[TreeItem.Level];
						TreeItem.ForeColor = TData.FontColor;

						GetColorMeasParam(TreeItem, (int)TData.curVal);

						// The DTMF signature triggers a recalculation for item 703, searched for
						// under ParentItem.Parent, so a grandparent item is needed here.
						if(MeasPar.Signature == "DTMF_Sym_Npp")
						{
							TreeListViewItem TreeItemDTMF = 
								treeListView1.GetItem(ParentItem.Parent, 703);
							
							CalculateDTMFTimer(TreeItemDTMF, 703);							
						}
					}
					else
						if(tbName == "TableResParam")
						{
							// Result branch: a row whose +10000 id is not in VisibleMeasParam
							// creates no item at all.
							TData.id_Param = Convert.ToInt32(workRow["ID"]) + 10000;
							if(CommonData.Setting.VisibleMeasParam.Contains(TData.id_Param))
							{
                                TData.id_measParam = Convert.ToInt32(workRow["ID_PARAM"]);
								TData.Dimension = workRow["DIMENSION"].ToString();
								if(TData.Dimension.Length > 0)
									TData.Name = workRow["NAME"].ToString() + "," + TData.Dimension;
								else
									TData.Name = workRow["NAME"].ToString();

								TData.id_Signal = Convert.ToInt32(workRow["ID_SIGNAL"]);
                                TData.TypeEditor = 0;
								TData.Str_Delimiter = "=";

								if(ParentItem != null)
									TData.id_Parent = ((DataStruct.TDataEx)ParentItem.Tag).id_Param;
								else
									TData.id_Parent = -1;
                                
								if(workRow["MAX_VAL"].ToString().Length > 0)
									TData.maxVal = Convert.ToDouble(workRow["MAX_VAL"], CommonData.Setting.cultureRus);
								if(workRow["MIN_VAL"].ToString().Length > 0)
									TData.minVal = Convert.ToDouble(workRow["MIN_VAL"], CommonData.Setting.cultureRus);
								if(workRow["X_MAX_VAL"].ToString().Length > 0)
									TData.X_maxVal = Convert.ToDouble(workRow["X_MAX_VAL"], CommonData.Setting.cultureRus);
								if(workRow["X_MIN_VAL"].ToString().Length > 0)
									TData.X_minVal = Convert.ToDouble(workRow["X_MIN_VAL"], CommonData.Setting.cultureRus);
								TData.AXIS_X_Dimension = workRow["AXIS_X_DIMENSION"].ToString();
								TData.AXIS_X_Name = workRow["AXIS_X_NAME"].ToString();
								TData.AXIS_X_Format = workRow["AXIS_X_FORMAT_VAL"].ToString(); 
								TData.Format_Param = workRow["FORMAT_VAL"].ToString();
								TData.Format_Param_Graph = CommonData.Setting.ConvertStr(TData.Format_Param, ".", "0", "#");
								TData.typeParam = Convert.ToInt32(workRow["TYPE_PARAM"]);
								string list_Res_Params = workRow["LIST_RES_PARAMS"].ToString();

								((CommonData.MeasParam)CommonData.Setting.MeasParamValues[TData.id_Param]).List_Attr.Clear();
								CommonData.MeasParam.Attr X;
								string CurstrRes;
								int iFind;
								int idx, i_idx;

								foreach (DataRow dr_2 in ds_Table_SetResMeasParam.Tables["Table_SetResMeasParam"].Rows)
								{
									idx = Convert.ToInt32(dr_2["ID_CYCLE_PARAM"]);

									i_idx = list_Res_Params.IndexOf(idx.ToString());
									if(i_idx >= 0)
									{
										X.idx = idx;

										CurstrRes = list_Res_Params.Substring(i_idx);
										iFind = CurstrRes.IndexOf(";");
										CurstrRes = CurstrRes.Substring(0, iFind);

										iFind = CurstrRes.IndexOf("[");
										int iFind1 = CurstrRes.IndexOf("]");

										if(iFind > 0)
											CurstrRes = CurstrRes.Substring(iFind + 1, iFind1 - iFind - 1);
										else
											CurstrRes = "";
										X.dimension = CurstrRes;

										CurstrRes = list_Res_Params.Substring(i_idx);
										iFind = CurstrRes.IndexOf(";");
										CurstrRes = CurstrRes.Substring(0, iFind);
										iFind = CurstrRes.IndexOf("(");
										iFind1 = CurstrRes.IndexOf(")");
										if(iFind > 0)
											CurstrRes = CurstrRes.Substring(iFind + 1, iFind1 - iFind - 1);
										else
											CurstrRes = "";
										X.fmt = CurstrRes;

										X.name = dr_2["NAME"].ToString();
										X.delimiter = dr_2["STR_DELIMITER"].ToString();

										((CommonData.MeasParam)CommonData.Setting.MeasParamValues[TData.id_Param])
											.List_Attr[X.idx] = X;
									}
								}

								TData.curRes = "";
								string str_to = "";

								CommonData.Result ResMP = new CommonData.Result();
								// GetResParam fills ResMP by ref; the result is also stored on the
								// MeasParam.
								GetResParam(ref ResMP, TData);

								((CommonData.MeasParam)CommonData.Setting.MeasParamValues[TData.id_Param])
									.ResultValue = ResMP;

								// The Res.Val type depends on typeParam: object[] for 2, float[]
								// for 0. A value of -1e+08f means no measurement. A format
								// containing "{0:" is treated as a time: 12.6 rounds by Floor(12.6
								// + 0.5) to 13 before ConvertTime. Mask types show "[~~]".
								switch(TData.typeParam)
								{
									case 2:
										str_to = ((object[])ResMP.Res.Val)[0].ToString();
										break;
									case 0:
										if(((float[])ResMP.Res.Val)[0] == -1e+08f)
											str_to = CommonData.Setting.strNoMeters;
										else
											if(TData.Format_Param.IndexOf("{0:")>-1)
												str_to = ConvertTime.ConvertValue(TData.Format_Param, 
													(long)Math.Floor(((float[])ResMP.Res.Val)[0] + 0.5));
											else
												str_to = (((float[])ResMP.Res.Val)[0]).ToString(TData.Format_Param,
												CommonData.Setting.cultureRus);
										break;
									case 1:				
									case 3:				
									case 4:				
									case 5:
										str_to = "[~~]";
										break;
								}

								TData.curRes = str_to;

								// With a null Nrm, curNorm keeps its TDataEx default, which the
								// colouring at the end compares against NORM.failed.
								if(ResMP.Res.Nrm != null)
									TData.curNorm = ResMP.Res.Nrm[0];

								// Caption and Value are set separately, with the value passed
								// through ConvertToString.
								TreeItem.Caption = TData.Name + TData.Str_Delimiter;
								TreeItem.Value = CommonData.Setting.ConvertToString(TData.curRes);
								
								int idAttr;

								// The second pass walks the attribute table in its own order and
								// creates a child only for attributes stored in List_Attr, so
								// children follow table order, not list order.
								foreach (DataRow dr_2 in ds_Table_SetResMeasParam.Tables["Table_SetResMeasParam"].Rows)
								{
									idAttr = Convert.ToInt32(dr_2["ID_CYCLE_PARAM"]);									

									if(((CommonData.MeasParam)CommonData.Setting.MeasParamValues[TData.id_Param])
										.List_Attr.Contains(idAttr))
									{
										CommonData.MeasParam.Attr X_1;

										X_1 = (CommonData.MeasParam.Attr)((CommonData.MeasParam)
											CommonData.Setting.MeasParamValues[TData.id_Param]).List_Attr[idAttr];

										DataStruct.TDataEx tDateEx = new DataStruct.TDataEx();
										tDateEx.id_Norm = X_1.idx;
										tDateEx.Name = X_1.name;
										tDateEx.TypeEditor = 0;
										tDateEx.id_Param = Convert.ToInt32(workRow["ID"]) + 10000;
										tDateEx.id_measParam = Convert.ToInt32(workRow["ID_PARAM"]);
										tDateEx.Dimension = X_1.dimension;
										tDateEx.Str_Delimiter = X_1.delimiter;
										if(ParentItem!=null)
											tDateEx.id_Parent = ((DataStruct.TDataEx)ParentItem.Tag).id_Param;
										else
											tDateEx.id_Parent = -1;

										// curRes starts at the same -1e+08f marker used for
										// missing measurements.
										tDateEx.curRes = -1e+08f;

										if(X_1.fmt != "")
											tDateEx.Format_Param = X_1.fmt;
										else
											tDateEx.Format_Param = TData.Format_Param;

										tDateEx.Format_Param_Graph = TData.Format_Param_Graph;
									
										tDateEx.typeParam = TData.typeParam;

										NewPocketControls.TMASK text = null;

										// The shown value depends on the attribute id. 84 and 85
										// show the stored norms. 222 shows the class, with
										// -99999999 meaning none. 507, 509, 241 and 242 show the
										// first element of the matching float array for numeric
										// parameters. 238 and 239 show the pass or fail text.
										switch(tDateEx.id_Norm)
										{
											case 84:										
												switch(tDateEx.typeParam)
												{
													case 0:
														tDateEx.curVal = ((CommonData.MeasParam)CommonData.Setting.MeasParamValues[TData.id_Param]).Norm_H;
														str_to = (Convert.ToDecimal(tDateEx.curVal, 
															CommonData.Setting.cultureRus)).
															ToString(tDateEx.Format_Param, CommonData.Setting.cultureRus); break;
													case 1:				
													case 3:				
													case 4:				
													case 5:
														// For mask types the norm is cast to TMASK and its
														// Name is shown; a null norm leaves curVal
														// unchanged.
														text = (NewPocketControls.TMASK)((CommonData.MeasParam)
															CommonData.Setting.MeasParamValues[TData.id_Param]).Norm_H;

														if (text != null)
															tDateEx.curVal = text.Name;

														str_to = tDateEx.curVal.ToString();
														break;
													default:
														tDateEx.curVal = ((CommonData.MeasParam)
															CommonData.Setting.MeasParamValues[TData.id_Param]).Norm_H;
														str_to = tDateEx.curVal.ToString(); break;
												}
												break;
											case 85:
												switch(tDateEx.typeParam)
												{
													case 0:
														tDateEx.curVal = ((CommonData.MeasParam)CommonData.Setting.MeasParamValues[TData.id_Param]).Norm_L;
														str_to = (Convert.ToDecimal(tDateEx.curVal, 
															CommonData.Setting.cultureRus)).
															ToString(tDateEx.Format_Param, CommonData.Setting.cultureRus); break;
													case 1:				
													case 3:				
													case 4:				
													case 5:
														text = (NewPocketControls.TMASK)((CommonData.MeasParam)
															CommonData.Setting.MeasParamValues[TData.id_Param]).Norm_L;
														if (text != null)
															tDateEx.curVal = text.Name;
														str_to = tDateEx.curVal.ToString();
														break;
													default:
														tDateEx.curVal = ((CommonData.MeasParam)
															CommonData.Setting.MeasParamValues[TData.id_Param]).Norm_L;
														str_to = tDateEx.curVal.ToString(); break;
												}
												break;

											case 222:
						
												TData.curVal = ResMP.Res.Class_All_R;
												if(ResMP.Res.Class_All_R == -99999999)
													str_to = CommonData.Setting.strNoMeters;
												else
													str_to = ((int)TData.curVal).
														ToString(tDateEx.Format_Param, CommonData.Setting.cultureRus);
												break;													
 
											case 507:
						
												if(tDateEx.typeParam!=0)
												{
													str_to = "[~~]";
													break;
												}
											
												// These cases write into the parent row's
												// TData.curVal, so after the loop it holds the value
												// from the last such attribute in table order.
												TData.curVal = ((float[])ResMP.Res.Dopusk_Up)[0];
												if((float)TData.curVal == -1e+08f)
													str_to = CommonData.Setting.strNoMeters;
												else
													str_to = ((float)TData.curVal).
														ToString(tDateEx.Format_Param, CommonData.Setting.cultureRus);
												break; 
 
											case 509:
						
												if(tDateEx.typeParam!=0)
												{
													str_to = "[~~]";
													break;
												}
											
												TData.curVal = ((float[])ResMP.Res.Dopusk_Dn)[0];
												if((float)TData.curVal == -1e+08f)
													str_to = CommonData.Setting.strNoMeters;
												else
													str_to = ((float)TData.curVal).
														ToString(tDateEx.Format_Param, CommonData.Setting.cultureRus);
												break;  

											case 241:
						
												if(tDateEx.typeParam!=0)
												{
													str_to = "[~~]";
													break;
												}

												TData.curVal = ((float[])ResMP.Res.MO)[0];
												if((float)TData.curVal == -1e+08f)
													str_to = CommonData.Setting.strNoMeters;
												else
													str_to = ((float)TData.curVal).
														ToString(tDateEx.Format_Param, CommonData.Setting.cultureRus);
												break;


											case 242:
						
												if(tDateEx.typeParam!=0)
												{
													str_to = "[~~]";
													break;
												}

												TData.curVal = ((float[])ResMP.Res.SKO)[0];
												if((float)TData.curVal == -1e+08f)
													str_to = CommonData.Setting.strNoMeters;
												else
													str_to = ((float)TData.curVal).
														ToString(tDateEx.Format_Param, CommonData.Setting.cultureRus);
												break;

											case 238:
						
												TData.curVal = ResMP.Res.Nrm_All;
												str_to = CommonData.Setting.strNoMeters;
												if(ResMP.Res.Nrm_All==CommonData.NORM.passed)
													str_to = CommonData.Setting.strnorma;
												else
													if(ResMP.Res.Nrm_All==CommonData.NORM.failed)
														str_to = CommonData.Setting.strNOnorma;

												// TreeItem.Value was already set from curRes above,
												// so this assignment changes only the stored
												// TData.curRes.
												TData.curRes = str_to;
												break;

											case 239:
						
												TData.curVal = ResMP.Res.Nrm_All_R;
												str_to = CommonData.Setting.strNoMeters;												

												if(ResMP.Res.Nrm_All_R==CommonData.NORM.passed)
													str_to = CommonData.Setting.strnorma;
												else
													if(ResMP.Res.Nrm_All_R==CommonData.NORM.failed)
														str_to = CommonData.Setting.strNOnorma;
												
												TData.curRes = str_to;
												break;

											case 240:
												break;

											case 508:
												break;
										}

										TreeListViewItem child_TreeItem = new TreeListViewItem();
										if(X_1.dimension != "")
											child_TreeItem.Text = tDateEx.Name + "," + X_1.dimension + 
												tDateEx.Str_Delimiter + str_to;
										else
											child_TreeItem.Text = tDateEx.Name + 
												tDateEx.Str_Delimiter + str_to;

										child_TreeItem.Tag = tDateEx;
										TreeItem.Items.Add(child_TreeItem);
									}
								}

								// The chart key joins curParamValues, the signal id and the
								// measurement parameter id with underscores, for example "3_12_7".
								// An open chart registered under it is rebound to the new TData
								// and redrawn.
								string signal_db = CommonData.Setting.curParamValues.ToString() + 
									"_" + TData.id_Signal + "_" + 
									TData.id_measParam;

								if(CommonData.Setting.ChartForms.ContainsKey(signal_db))
								{
									ChartForm formChart = (ChartForm)CommonData.Setting.ChartForms[signal_db];
									TData.chart_form = formChart;
									formChart.d_Charting = TData;
									formChart.UpdateMaskOnChart();
									formChart.fastChart1.RepaintDrawRegion();
								}

								TData.FontColor = ParentItem.ForeColor; 
								TreeItem.Tag = TData;
								ParentItem.Items.Add(TreeItem);

								// A failed norm gives the item the break colours. Otherwise the
								// background comes from ColorItem[Level + 2], so ColorItem needs
								// entries two levels past the depth of result items.
								if(TData.curNorm==CommonData.NORM.failed)
								{
									TreeItem.ForeColor = CommonData.Setting.BreakClr;
									TreeItem.BackColor = CommonData.Setting.BackBreakClr;
								}
								else
								{
									TreeItem.ForeColor = TData.FontColor; 
									TreeItem.BackColor = (Color)ColorItem[TreeItem.Level+2];
								}
							}						
						}
			}
		}
	}
}
