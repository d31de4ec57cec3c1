/*
 * Writes measurement vectors and scenario and template definitions into the database, and rebuilds
 * the main window's scenario tree from it. SaveScnToDataBase is the entry point for saving. It
 * saves each cycle's template through SaveTemplateToDataBase, then the scenario through
 * SaveUpdateScnToDataBase. Each save either updates a row in place, inserts a new copy with the
 * next id, or inserts a placeholder named ..\temporaryNNNN. New ids come from Setting.GetMaxIdx
 * and are passed on by ref CurrIdx, so ids handed out in one pass follow each other.
 * GetAllEditItems sets the shared *ItemEdit fields that the save code reads afterwards, and
 * Setting.bUpdateScn carries the "scenario must be rewritten" state from the template saves to the
 * scenario save.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Serialization;
using Generator;
using Meter;
using CommonData;
using System.Globalization;//2009-08-19
using System.Reflection; //2010-10-29
using SQLiteEngine;
using DataStruct;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{
        #region Функции работы с таблицами результатов
        #region Функции сохранения измерений в базу
        /// <summary>
        /// Stores one vector result under Setting.ID_Result as semicolon-joined text in
        /// Table_RESULT_VECT: an X-axis row (attribute 240), a value row (attribute 86), then rows
        /// for each recognised attribute in param.List_Attr. Numbers are formatted with
        /// Setting.cultureRus. Example: X={0,25,50} and Val={1,2,3} with format "0" give sZ
        /// "0;25;50;" and sV "1;2;3;".
        /// </summary>
        private void SaveResultVectParamToDataBase(MeasParam param, TDataEx d)
        {
            // Only parameter types 1, 3, 4 and 5 are stored; any other type returns without
            // writing a row.
            if ((d.typeParam != 1) && (d.typeParam != 3) && (d.typeParam != 4) && (d.typeParam != 5)) return;
            // These oscillogram and echo signatures are skipped even when their type passes the
            // check above.
            if ((param.Signature == "OscEt_V") || (param.Signature == "Osc_V") || (param.Signature == "Echo_dB")) return;

            string sZ = "", sV = "";
            int sz, i;
            sz = param.ResultValue.Res.sz_Val;
            // Both arrays are read with sz_Val as the bound, so X must hold at least sz_Val
            // entries or the cast array indexing throws.
            for (i = 0; i < sz; i++)
            {
                sZ += ((float[])param.ResultValue.Res.X)[i].ToString(d.AXIS_X_Format, Setting.cultureRus) + ";";
                sV += ((float[])param.ResultValue.Res.Val)[i].ToString(d.Format_Param_Graph, Setting.cultureRus) + ";";
            }
            // For these spectrum signatures the X list is replaced by the single step X[1]-X[0].
            // For example, X={0,25,50} gives "DELTA=25". This needs at least two X points.
            if ((param.Signature == "Spectr_dBm_25Hz") || (param.Signature == "SpectrPs_dBm_25Hz") || (param.Signature == "SPV_Spectr_V_Hz"))
            {
                sZ = "DELTA=" + 
                    (((float[])param.ResultValue.Res.X)[1] - ((float[])param.ResultValue.Res.X)[0]).ToString(d.AXIS_X_Format, Setting.cultureRus);
            }
            // CNT for the X row is sz_X, while its text was built from sz_Val points or holds only
            // the DELTA string.
            Setting.InsertRow("Table_RESULT_VECT", "ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE",
                Setting.ID_Result.ToString() + "," + d.id_Param.ToString() + ",240," + param.ResultValue.Res.sz_X.ToString() + ",'" + sZ + "'");

            Setting.InsertRow("Table_RESULT_VECT", "ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE",
                Setting.ID_Result.ToString() + "," + d.id_Param.ToString() + ",86," + param.ResultValue.Res.sz_Val.ToString() + ",'" + sV + "'");

            string sZ1;
            int idx, g = 0;
            bool recOK;
            MeasParam.Attr attr;
            // Attributes not handled by the switch set recOK to false and write nothing.
            foreach (DictionaryEntry pair in param.List_Attr)
            {
                attr = (MeasParam.Attr)pair.Value;
                // Both strings are reset for every attribute, so each row holds only its own
                // vector and not the text left over from the previous one.
                sV = sZ1 = "";

                idx = attr.idx;
                recOK = true;
                switch (idx)
                {
                    // Case 84 writes two rows: the Norm_H_X axis under attribute 601 here, then
                    // the Norm_H values under 84 after the switch, both with count sz_Norm_H.
                    case 84: //Статистика.наихудший спектр.вертикальная ось
                        g = param.ResultValue.Res.sz_Norm_H;
                        for (i = 0; i < g; i++)
                        {
                            sZ1 += ((float[])param.ResultValue.Res.Norm_H_X)[i].ToString(attr.fmt, Setting.cultureRus) + ";";
                            sV += ((float[])param.ResultValue.Res.Norm_H)[i].ToString(attr.fmt, Setting.cultureRus) + ";";
                        }
                        Setting.InsertRow("Table_RESULT_VECT", "ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE",
                            Setting.ID_Result.ToString() + "," + d.id_Param.ToString() + ",601," + g.ToString() + ",'" + sZ1 + "'");
                        break;
                    // Works like case 84: the Norm_L_X axis goes under attribute 600 here, and the
                    // Norm_L values go under 85 after the switch.
                    case 85: //Статистика.наихудший спектр.горизонтальная ось 
                        g = param.ResultValue.Res.sz_Norm_L;
                        for (i = 0; i < g; i++)
                        {
                            sZ1 += ((float[])param.ResultValue.Res.Norm_L_X)[i].ToString(attr.fmt, Setting.cultureRus) + ";";
                            sV += ((float[])param.ResultValue.Res.Norm_L)[i].ToString(attr.fmt, Setting.cultureRus) + ";";
                        }
                        Setting.InsertRow("Table_RESULT_VECT", "ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE",
                            Setting.ID_Result.ToString() + "," + d.id_Param.ToString() + ",600," + g.ToString() + ",'" + sZ1 + "'");
                        break;
                    // The Nrm entries are cast to int and written without attr.fmt, so a
                    // fractional part is truncated toward zero; for example, 2.7 is stored as "2".
                    case 238: //Спектр, Гармоники, ПП, ПД
                        g = param.ResultValue.Res.sz_Norm;
                        for (i = 0; i < g; i++)
                        {
                            sV += (((int)param.ResultValue.Res.Nrm[i])).ToString() + ";";
                        }
                        break;
                    case 241: //Статистика.мат.ожидание
                        g = param.ResultValue.Res.sz_MO;
                        for (i = 0; i < g; i++)
                        {
                            sV += ((float[])param.ResultValue.Res.MO)[i].ToString(attr.fmt, Setting.cultureRus) + ";";
                        }
                        break;
                    case 242: //Статистика.сковзанное СКО
                        g = param.ResultValue.Res.sz_SKO;
                        for (i = 0; i < g; i++)
                        {
                            sV += ((float[])param.ResultValue.Res.SKO)[i].ToString(attr.fmt, Setting.cultureRus) + ";";
                        }
                        break;
                    case 509: //Допуск Дн
                        g = param.ResultValue.Res.sz_Dopusk_Dn;
                        for (i = 0; i < g; i++)
                        {
                            sV += ((float[])param.ResultValue.Res.Dopusk_Dn)[i].ToString(attr.fmt, Setting.cultureRus) + ";";
                        }
                        break;
                    case 507: //Допуск Вth
                        g = param.ResultValue.Res.sz_Dopusk_Up;
                        for (i = 0; i < g; i++)
                        {
                            sV += ((float[])param.ResultValue.Res.Dopusk_Up)[i].ToString(attr.fmt, Setting.cultureRus) + ";";
                        }
                        break;
                    default:
                        recOK = false;
                        break;
                }

                // g still holds the length of the vector just built, so it becomes CNT; idx is the
                // attribute's own id.
                if (recOK)
                {
                    Setting.InsertRow("Table_RESULT_VECT", "ID_RESULT,ID_PARAM,ID_ATTR,CNT,VALUE",
                        Setting.ID_Result.ToString() + "," + d.id_Param.ToString() + "," + idx.ToString() + "," + g.ToString() + ",'" + sV + "'");
                }
            }
        }
        #endregion
        #endregion

        #region Процедуры, предназначенные для записи данных сценариев (и шаблонов)в БД.
        /// <summary>
        /// Returns false at once when StatementParser.State is false. When the scenario is flagged
        /// as changed or has id 0, it saves every template and then the scenario. Otherwise it only
        /// repoints the edit items to the first cycle and, for fewer than two cycles, writes the
        /// template config. SetActiveScn runs only on success.
        /// </summary>
        private bool SaveScnToDataBase()
        {
            if (!(StatementParser.State)) return false;

            treeListView1.BeginUpdate();

            bool res = true;
            int curID_Scn = ((TDataEx)ScnItem.Tag).id_curVal;
            if (Setting.bUpdateScn || (curID_Scn == 0))
            {
                // Templates are saved first because a template stored under a new id sets
                // Setting.bUpdateScn, and SaveUpdateScnToDataBase checks that flag for an existing
                // scenario. The scenario is saved only if every template saved.
                res = SaveAllTemplatesToDataBase(curID_Scn);
                //Далее сценарий
                if (res) res = SaveUpdateScnToDataBase(curID_Scn, "");

                // SaveAllTemplatesToDataBase leaves the edit pointers on the last cycle; this
                // resets them to cycle 0, so Setting.curID_Template ends as the first cycle's
                // template.
                GetAllEditItems(ScnItem.Items[0]);

                TDataEx d = (TDataEx)TemplateItemEdit.Tag;
                Setting.curID_Template = d.id_curVal;
            }
            else
            {
                GetAllEditItems(ScnItem.Items[0]);
                TDataEx d = (TDataEx)TemplateItemEdit.Tag;
                Setting.curID_Template = d.id_curVal;

                int increment = 0;
                // SaveCfgTemplate runs only with zero or one cycle; the increment it receives by
                // ref is not read afterwards.
                if (Setting.CountCycle < 2)
                    SaveCfgTemplate(Setting.curID_Template, ref increment);
            }
            treeListView1.EndUpdate();

            if (res)//2007-07-15
            {
                SetActiveScn();
            }

            return res;
        }

        /// <summary>
        /// Walks ScnItem.Items in order and pairs each cycle with Setting.arrbUpdateTemplate at the
        /// same position. One CurrIdx taken from GetMaxIdx is shared, so with a maximum of 40, two
        /// new copies get 41 and 42. The loop stops at the first failed template.
        /// </summary>
        private bool SaveAllTemplatesToDataBase(int curID_Scn)
        {
            int idx_tpl = 0;
            Int32 CurrIdx = Setting.GetMaxIdx("Table_TEMPLATE", "ID_TEMPLATE");
            bool bUpdateGetNodeTemplate = false;
            bool res = true;
            foreach (TreeListViewItem cycle in ScnItem.Items)
            {
                GetAllEditItems(cycle);
                TDataEx dT = (TDataEx)TemplateItemEdit.Tag;
                Setting.curID_Template = dT.id_curVal;
                Setting.bUpdateTemplate = (UpdateState)Setting.arrbUpdateTemplate[idx_tpl];

                // The template's ID_CONFIG is read before saving; it stays 0 when no row matches
                // the current id.
                DataSet ds_Cfg = new DataSet();
                string sql_strQ = " SELECT * FROM Table_TEMPLATE WHERE ID_TEMPLATE=" + Setting.curID_Template.ToString();
                StatementParser.ReturnResults(sql_strQ, ref ds_Cfg, "Table_TEMPLATE");
                int curID_Cfg = 0;
                if (ds_Cfg.Tables["Table_TEMPLATE"].Rows.Count > 0)
                {
                    curID_Cfg = Int32.Parse(ds_Cfg.Tables["Table_TEMPLATE"].Rows[0]["ID_CONFIG"].ToString());
                }                

                // Setting.curID_Template is passed by ref, so after this call it may hold a newly
                // inserted id instead of the one that was queried.
                res = SaveTemplateToDataBase(ref Setting.curID_Template, dT, ref CurrIdx, ref bUpdateGetNodeTemplate, curID_Scn, dT.curVal.ToString());

                // New template rows are inserted with ID_CONFIG 0, so this copies the config id
                // read before the save onto whichever row is now current.
                Setting.UpdateFields("Table_TEMPLATE", "ID_CONFIG=" + curID_Cfg.ToString(),
                    "ID_TEMPLATE=" + Setting.curID_Template.ToString());

                // The tree text is rebuilt because the save may have changed curVal to the
                // "file/updates" form.
                TemplateItemEdit.Text = dT.Name + dT.Str_Delimiter + dT.curVal.ToString();

                if (!res) break;
                idx_tpl++;
            }
            // The template node list is reloaded once after the loop, and only if some template
            // was inserted or updated.
            if (bUpdateGetNodeTemplate) 
                Setting.GetNodeTemplate();//Eсли происходит обновление некорректного шаблона на корректный при выборе нового файла шаблона
            
            return res;
        }

        #region Методы специфичные для шаблонов
        /// <summary>
        /// Branches on the template id. An id above 0 is an existing row and is handled only while
        /// Setting.bUpdateTemplate.State is set. An id of 0 gets a placeholder through
        /// SaveBaseTemplate. A negative id gets a named row through SaveNewTemplate. Callers read
        /// both the result and the ref arguments.
        /// </summary>
        private bool SaveTemplateToDataBase(ref int tmp_curID_Template, TDataEx d, ref int CurrIdx, ref bool bUpdateGetNodeTemplate, int curID_Scn, string new_name)
        {
            bool res = true;
            if (tmp_curID_Template > 0)
            {//файл существует
                if (Setting.bUpdateTemplate.State)
                {
                    bool trigResult = CheckTemplateInResult(tmp_curID_Template);
                    bool trigScn = CheckTemplateInScn(tmp_curID_Template, curID_Scn);
                    DataSet dsT = new DataSet();
                    Int16 protect = 0;
                    string updateStr = Setting.GetUpdatesString();
                    string sName = new_name;
                    // If no row is found, protect stays 0 and sName keeps the new_name passed in.
                    if (Setting.FindRowInTable(dsT, "Table_TEMPLATE", "ID_TEMPLATE", tmp_curID_Template))
                    {
                        protect = Convert.ToInt16(dsT.Tables["Table_TEMPLATE"].Rows[0]["PROTECT"]);
                        sName = dsT.Tables["Table_TEMPLATE"].Rows[0]["NAME"].ToString();
                    }

                    // The daemon task state is taken from ParamValues[17].curVal and decides
                    // whether a copy goes to the database or to a temporary template.
                    Setting.curTask = Convert.ToInt32(((TDataEx)Setting.ParamValues[17]).curVal);
                    // A copy is made instead of an in-place update when the template is referenced
                    // by a result, CheckTemplateInScn reports it for this scenario, the PROTECT
                    // value has a bit from mask 17 set, or bSave_JobParam is set.
                    if (trigResult || trigScn || ((protect & 17) > 0)||(Setting.bSave_JobParam))
                    {//Создать новый шаблон, если: 1. Шаблон в резальтате измереннии; 2. Шаблон в сценарии; 3. Защищен от записи
                        Setting.bSave_JobParam = false;
                        // While the task is DaemonInWork or DaemonToStart, nothing is inserted
                        // here and the else branch uses a temporary template instead.
                        if ((Setting.curTask != (int)DaemonTask.DaemonInWork) &&
                            (Setting.curTask != (int)DaemonTask.DaemonToStart))
                        {
                            try
                            {
                                StatementParser.BeginTransaction("Update_Table_TEMPLATE");
                                string comment = dsT.Tables["Table_TEMPLATE"].Rows[0]["COMMENT"].ToString();
                                // The pre-increment uses the next free id and leaves CurrIdx on
                                // it. For example, CurrIdx 40 gives id 41, and the next template
                                // in the same pass gets 42.
                                tmp_curID_Template = ++CurrIdx;// 2010-05-13
                                Guid guid = Guid.NewGuid();
                                //2009-08-31
                                int is_tech_code = 0;
                                if (Setting.TechCode) is_tech_code = 1;//целочисленный флаг "техническое состояние"
                                // The copy keeps the old name and comment with single quotes
                                // doubled. PROTECT is 1 or 0 from Setting.TechCode. ID_CONFIG is
                                // 0, and SaveAllTemplatesToDataBase overwrites it later.
                                Setting.InsertRow("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG",
                                    tmp_curID_Template + ",'" + guid.ToString("N").ToUpper() + "','" + sName.Replace("'", "''") + "','" + comment.Replace("'", "''") + "'," + is_tech_code + ","
                                    + updateStr + ",0");
                                d.id_curVal = tmp_curID_Template;
                                // curVal becomes the file-name part of sName, a slash, and the
                                // formatted update stamp; the tree shows this string.
                                d.curVal = Path.GetFileName(sName) + "/" + Setting.GetUpdatesStringFmt(updateStr);
                                // UpdateTemplateCycleParam runs before CommitTransaction, so an
                                // exception from it also lands in the rollback below and returns
                                // false.
                                UpdateTemplateCycleParam(tmp_curID_Template);
                                StatementParser.CommitTransaction("Update_Table_TEMPLATE");
                                Setting.bUpdateTemplate.State = false;
                                bUpdateGetNodeTemplate = true;
                                // A new template id means the scenario rows must be written again,
                                // so this forces the scenario save that SaveScnToDataBase runs
                                // next. The in-place branch keeps the id and leaves the flag as
                                // it is.
                                Setting.bUpdateScn = true;
                            }
                            catch
                            {
                                // Any exception rolls back the named transaction and returns
                                // false; bSave_JobParam was already cleared before the try.
                                StatementParser.RollBackTransaction("Update_Table_TEMPLATE");
                                res = false;
                            }
                        }
                        else
                        {
                            // In the daemon branch the id comes from
                            // Setting.curID_Template_tempory after GetNewTemplate. The cycle,
                            // template, signal and address ids are written to Config.cfg, and
                            // bUpdateTemplate.State is left set.
                            Setting.GetNewTemplate();
                            tmp_curID_Template = Setting.curID_Template_tempory;
                            d.id_curVal = tmp_curID_Template;
                            UpdateTemplateCycleParam(tmp_curID_Template);
                        
                            Setting.WriteCfg(
                            @".\IniProgram\Config.cfg",
                            McsSection.ftInpCoefCorrect,
                            Setting.CurrentCycle,
                            tmp_curID_Template, //Файл шаблона
                            Setting.curID_SignalInp_template,      //Входной сигнал
                            Setting.curID_Address_out_template,           //Вых. адрес
                            Setting.curID_Address_in_template            //Вх. адрес
                            );
                        }
                    }
                    else
                    {//обновить данные
                        // The in-place update keeps the id and only replaces LASTUPDATES and
                        // S_GUID, so the scenario flag is not raised.
                        try
                        {
                            StatementParser.BeginTransaction("Update_Table_TEMPLATE");
                            Guid guid = Guid.NewGuid();
                            Setting.UpdateFields("Table_TEMPLATE",
                                                 "LASTUPDATES=" + updateStr + ",S_GUID='" + guid.ToString("N").ToUpper() + "'",
                                                 "ID_TEMPLATE=" + tmp_curID_Template.ToString());
                            d.id_curVal = tmp_curID_Template;
                            d.curVal = Path.GetFileName(sName) + "/" + Setting.GetUpdatesStringFmt(updateStr);
                            UpdateTemplateCycleParam(tmp_curID_Template);
                            StatementParser.CommitTransaction("Update_Table_TEMPLATE");
                            Setting.bUpdateTemplate.State = false;
                            bUpdateGetNodeTemplate = true;
                        }
                        catch
                        {
                            StatementParser.RollBackTransaction("Update_Table_TEMPLATE");
                            res = false;
                        }
                    }
                
                
                }
            }
			else
			{//tmp_curID_Template = 0, файла не существует
				// An id of exactly 0 means the cycle has no template yet, so a placeholder row is
				// created; other non-positive ids take the named path.
				if (tmp_curID_Template == 0)
				{//Создать фиктивный файл
					res = SaveBaseTemplate(ref tmp_curID_Template, ref CurrIdx, d);
				}
				else
				{//Записать новый файл
					try
					{
						StatementParser.BeginTransaction("Update_Table_TEMPLATE");
						// SaveNewTemplate catches its own exceptions and returns false, so the
						// throw turns that false into a rollback here.
						if (!SaveNewTemplate(ref tmp_curID_Template,ref CurrIdx,d, new_name))
							throw new Exception();
						StatementParser.CommitTransaction("Update_Table_TEMPLATE");
						Setting.bUpdateTemplate.State = false;
						bUpdateGetNodeTemplate = true;
                        Setting.bUpdateScn = true;
					}
					catch
					{
						StatementParser.RollBackTransaction("Update_Table_TEMPLATE");
						res = false;
					}
				}
			}
		
            return res;
        }

        /// <summary>
        /// Picks the first unused ..\temporaryNNNN name and inserts it as a new template row. With
        /// temporary0000 and temporary0001 taken, i=1 moves to 0001, i=2 moves to 0002, and i=3
        /// breaks, giving temporary0002. No transaction is opened here, and the caller opens none
        /// on this path.
        /// </summary>
        private bool SaveBaseTemplate(ref int tmp_curID_Template, ref int CurrIdx, TDataEx d)
        {
            bool res = true;
            string sName = "..\\temporary" + "0000";
            
            DataSet ds = new DataSet();
            // The LIKE pattern has four single-character wildcards, so only names with exactly
            // four characters after "temporary" are collected.
            if (Setting.FindRowInTable(ds, "Table_TEMPLATE", "Select * FROM Table_TEMPLATE WHERE NAME LIKE '..\\temporary____' ORDER BY ID_TEMPLATE"))
            {
                ArrayList arr = new ArrayList();
                foreach (DataRow dr in ds.Tables["Table_TEMPLATE"].Rows)
                {
                    arr.Add(dr["NAME"].ToString());
                }
                for (int i = 1; i < 10000; i++)
                {
                    if (!arr.Contains(sName)) break;
                    sName = "..\\temporary" + i.ToString("0000");
                }
            }

            //Запись нового шаблона в БД
            try
            {
                tmp_curID_Template = ++CurrIdx;// 2010-05-13
                Guid guid = Guid.NewGuid();
                string updateStr = Setting.GetUpdatesString();
                //2009-08-31
                int is_tech_code = 0;
                if (Setting.TechCode) is_tech_code = 1;//целочисленный флаг "техническое состояние"
                Setting.InsertRow("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG",
                    tmp_curID_Template + ",'" + guid.ToString("N").ToUpper() + "','" + sName + "','',"
                    + is_tech_code + "," + updateStr + ",0");
                d.id_curVal = tmp_curID_Template;
                d.curVal = Path.GetFileName(sName) + "/" + Setting.GetUpdatesStringFmt(updateStr);
                UpdateTemplateCycleParam(tmp_curID_Template);
            }
            catch
            {
                // The id taken by the pre-increment is given back, so the next template in the
                // pass can reuse it.
                CurrIdx--;
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Inserts a template row under the caller's new_name, with quotes doubled, and the next
        /// CurrIdx. It opens no transaction itself; SaveTemplateToDataBase wraps it in one and
        /// rolls back when it returns false.
        /// </summary>
        private bool SaveNewTemplate(ref int tmp_curID_Template, ref int CurrIdx, TDataEx d, string new_name)
        {
            bool res = true;
            //Записать новый шаблон в БД
            try
            {
                tmp_curID_Template = ++CurrIdx;// 2010-05-13
                Guid guid = Guid.NewGuid();
                string updateStr = Setting.GetUpdatesString();
                //2009-08-31
                int is_tech_code = 0;
                if (Setting.TechCode) is_tech_code = 1;//целочисленный флаг "техническое состояние"
                Setting.InsertRow("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG",
                    tmp_curID_Template + ",'" + guid.ToString("N").ToUpper() + "','" + new_name.Replace("'", "''") + "','',"
                    + is_tech_code + "," + updateStr + ",0");
                d.id_curVal = tmp_curID_Template;
                d.curVal = Path.GetFileName(new_name) + "/" + Setting.GetUpdatesStringFmt(updateStr);
                UpdateTemplateCycleParam(tmp_curID_Template);
            }
            catch
            {
                CurrIdx--;
                res = false;
            }
             
            return res;
        }
        #endregion

        #region Методы специфичные для сценариев
        /// <summary>
        /// For an existing id it acts only when Setting.bUpdateScn is set. It inserts a copy when
        /// the scenario is in a result, bUpdateTask is set or PROTECT has a bit from mask 17;
        /// otherwise it updates LASTUPDATES. Id 0 gets a placeholder and a negative id gets a named
        /// row, and each of these opens its own transaction.
        /// </summary>
        public bool SaveUpdateScnToDataBase(int curID_Scn, string new_name) // 2010-10-29
        {
            // CurrIdx is local to each call, so a failed insert here does not shift ids for later
            // scenario saves.
            Int32 CurrIdx = Setting.GetMaxIdx("Table_SCN", "ID_SCN");
            bool res = true;
            TDataEx d = (TDataEx)ScnItem.Tag;

			if (curID_Scn > 0)
			{//сценарий существует
                if (Setting.bUpdateScn)
                {//Есть изменения, необходимо сохранить текущий сценарий в БД
                    try
                    {
                        StatementParser.BeginTransaction("Update_SCN");
                        bool trigResult = CheckScnInResult(curID_Scn);
                        int protect = 0;
                        DataSet dsS = new DataSet();
                        string sName = "";
                        string updateStr = Setting.GetUpdatesString();
                        if (Setting.FindRowInTable(dsS, "Table_SCN", "ID_SCN", curID_Scn))
                        {
                            protect = Convert.ToInt32(dsS.Tables["Table_SCN"].Rows[0]["PROTECT"]);
                            sName = dsS.Tables["Table_SCN"].Rows[0]["NAME"].ToString();
                        }
                        // A new copy is always written with PROTECT 2 and takes the next id after
                        // the current maximum.
                        if ((trigResult)||(bUpdateTask)||((protect & 17) > 0))
                        {//Создать новый сценарий, если: 1. Сценарий в резальтате измереннии; 2. Защищен от записи
                            bUpdateTask = false;
                            string comment = dsS.Tables["Table_SCN"].Rows[0]["COMMENT"].ToString();

                            CurrIdx++;
                            curID_Scn = CurrIdx;
                            Guid guid = Guid.NewGuid();
                            Setting.InsertRow("Table_SCN", "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES",//2009-12-21
                                curID_Scn +
                                ",'" + guid.ToString("N").ToUpper() +
                                "','" + sName.Replace("'", "''") +
                                "','" + comment.Replace("'", "''") +
                                "'," + 2 + "," + updateStr);
                        }
                        else
                        {
                            Setting.UpdateFields("Table_SCN", "LASTUPDATES =" + updateStr, "ID_SCN=" + curID_Scn.ToString());
                        }
                        // The scenario's parameters are written under the final id, which is the
                        // new copy's id when a copy was made, before the commit.
                        UpdateScnParam(curID_Scn);
                        StatementParser.CommitTransaction("Update_SCN");
                        // The tree item's id and text change only after a commit, so on failure it
                        // keeps the old scenario id.
                        d.id_curVal = curID_Scn;
                        d.curVal = Path.GetFileName(sName) + "/" + Setting.GetUpdatesStringFmt(updateStr);
                        Setting.GetNodeScn();
                        GetAddressParam(Setting.curID_Address_out, Setting.curID_Address_in);//2010-10-30
                        // The flag is cleared only on success, so a failed save leaves the
                        // scenario marked as changed.
                        Setting.bUpdateScn = false;
                    }
                    catch
                    {
                        StatementParser.RollBackTransaction("Update_SCN");
                        res = false;
                    }
                }
            }
            else
            {//сценарий не существует
                if (curID_Scn == 0)
                {//Создать фиктивный Сценарий
                    res = SaveBaseScn(ref CurrIdx, d);
                }
                else
                {//Записать новый сценарий
                    res = SaveNewScn(ref CurrIdx, d, new_name);
                }
                // The scenario node list is reloaded on both placeholder and named paths, whether
                // or not the insert succeeded.
                Setting.GetNodeScn();
            }

            return res;
        }

        /// <summary>
        /// Uses the same free-name search as SaveBaseTemplate, but on Table_SCN and inside its own
        /// transaction. curVal uses sName.Substring(3), which drops the leading "..\"; for example,
        /// "..\temporary0002" becomes "temporary0002".
        /// </summary>
        private bool SaveBaseScn(ref int CurrIdx, TDataEx d)
        {
            bool res = true;
            int curID_Scn;
            string sName = "..\\temporary" + "0000";
            
            DataSet ds = new DataSet();
            if (Setting.FindRowInTable(ds, "Table_SCN", "Select * FROM Table_SCN WHERE NAME LIKE '..\\temporary____' ORDER BY ID_SCN"))
            {
                ArrayList arr = new ArrayList();
                foreach (DataRow dr in ds.Tables["Table_SCN"].Rows)
                {
                    arr.Add(dr["NAME"].ToString());
                }
                for (int i = 1; i < 10000; i++)
                {
                    if (!arr.Contains(sName)) break;
                    sName = "..\\temporary" + i.ToString("0000");
                }
            }

            //Запись нового сценария в БД
            try
            {
                StatementParser.BeginTransaction("Update_Scn");
                curID_Scn = ++CurrIdx;// 2010-05-13
                Guid guid = Guid.NewGuid();
                string updateStr = Setting.GetUpdatesString();
                Setting.InsertRow("Table_SCN", "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES",
                    curID_Scn + ",'" + guid.ToString("N").ToUpper() + "','" + sName + "','',"
                    + 2  + "," + updateStr  );
                d.id_curVal = curID_Scn;
                d.curVal = sName.Substring(3) + "/" + Setting.GetUpdatesStringFmt(updateStr);
                UpdateScnParam(curID_Scn);
                StatementParser.CommitTransaction("Update_Scn");
                Setting.bUpdateScn = false;
            }
            catch
            {
                // The id is given back before the rollback, and bUpdateScn stays set.
                CurrIdx--;
                StatementParser.RollBackTransaction("Update_Scn");
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Inserts a scenario row under new_name, with quotes doubled, and PROTECT 2 in its own
        /// transaction, then writes its parameters. On success it clears bUpdateScn; on failure it
        /// gives back the id and returns false.
        /// </summary>
        private bool SaveNewScn(ref int CurrIdx, TDataEx d, string new_name)
        {
            bool res = true;
            
            //Записать новый сценарий в БД
            try
            {
                StatementParser.BeginTransaction("Update_Scn");
                int curID_Scn = ++CurrIdx;// 2010-05-13
                Guid guid = Guid.NewGuid();
                string updateStr = Setting.GetUpdatesString();
                Setting.InsertRow("Table_SCN", "ID_SCN,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES",
                    curID_Scn + ",'" + guid.ToString("N").ToUpper() + "','" + new_name.Replace("'", "''") + "','',"
                    + 2  + "," + updateStr );
                d.id_curVal = curID_Scn;
                d.curVal = Path.GetFileName(new_name) + "/" + Setting.GetUpdatesStringFmt(updateStr);
                UpdateScnParam(curID_Scn);
                StatementParser.CommitTransaction("Update_Scn");
                Setting.bUpdateScn = false;
            }
            catch
            {
                CurrIdx--;
                StatementParser.RollBackTransaction("Update_Scn");
                res = false;
            }
            
            return res;
        }
        #endregion
        #endregion

        #region Функции, предназначенные для получения и установки данных основного окна программы анализатора.
        #region Получение данных о результатах измерений

        /// <summary>
        /// Replaces ds_Res_Scn with the TABLE_RESULT and TABLE_RESULT_VECT rows of one result. Both
        /// tables are keyed on (ID_PARAM, ID_ATTR), so Rows.Find can locate a value by parameter
        /// and attribute. Setting a key over data with a duplicate pair throws.
        /// </summary>
        private void GetResultScnParam(int ID_Result)
        {
            ds_Res_Scn = new DataSet();
            string strQ;

            strQ = "Select * FROM TABLE_RESULT WHERE TABLE_RESULT.ID_RESULT=" + ID_Result.ToString();
            string strTable = "TABLE_RESULT";
            StatementParser.ReturnResults(strQ, ref ds_Res_Scn, strTable);
            DataColumn[] PrimaryKeyColumns = new DataColumn[2];
            PrimaryKeyColumns[0] = ds_Res_Scn.Tables[strTable].Columns["ID_PARAM"];
            PrimaryKeyColumns[1] = ds_Res_Scn.Tables[strTable].Columns["ID_ATTR"];
            ds_Res_Scn.Tables[strTable].PrimaryKey = PrimaryKeyColumns;

            strQ = "Select * FROM TABLE_RESULT_VECT WHERE TABLE_RESULT_VECT.ID_RESULT=" + ID_Result.ToString();
            strTable = "TABLE_RESULT_VECT";
            StatementParser.ReturnResults(strQ, ref ds_Res_Scn, strTable);
            DataColumn[] PrimaryKeyColumns1 = new DataColumn[2];
            PrimaryKeyColumns1[0] = ds_Res_Scn.Tables[strTable].Columns["ID_PARAM"];
            PrimaryKeyColumns1[1] = ds_Res_Scn.Tables[strTable].Columns["ID_ATTR"];
            ds_Res_Scn.Tables[strTable].PrimaryKey = PrimaryKeyColumns1;
        }
        #endregion

        #region Получение указателей "текущего" цикла

        /// <summary>
        /// Convenience overload that selects the cycle by its index in ScnItem.Items; an index out
        /// of range throws.
        /// </summary>
        public void GetAllEditItems(int curCycle)
        {
            GetAllEditItems(ScnItem.Items[curCycle]);
        }

        /// <summary>
        /// Points the shared *ItemEdit fields at one cycle's child items; the save and display code
        /// reads these fields afterwards.
        /// </summary>
        public void GetAllEditItems(TreeListViewItem cycle)
        {
            CycleItemEdit = cycle;
            TemplateItemEdit = treeListView1.GetItem(CycleItemEdit, 3);
            ResultItemEdit = treeListView1.GetItem(CycleItemEdit, 6);
            // The parameter and signal items are looked up under the template item, so
            // TemplateItemEdit must be set first.
            MeasParamItemEdit = treeListView1.GetItem(TemplateItemEdit, 13);
            MeasSignalItemEdit = treeListView1.GetItem(TemplateItemEdit, 14);
            AddressInItemEdit = treeListView1.GetItem(CycleItemEdit, 5);
            AddressOutItemEdit = treeListView1.GetItem(CycleItemEdit, 4);
        }
        #endregion

        /// <summary>
        /// Copies the open database file to a name the user picks. An empty name, or the current
        /// file's own name, is rejected with an error message.
        /// </summary>
        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            string init_folder = Setting.assemblyFolder;
            string orig_db = Setting.Analyzer_param.File_Database;

            DialogFileBrowser dlg = new DialogFileBrowser(init_folder + "\\", "new_db", ".db", false); //2007-05-10
            dlg.Text = "Резервное копирование";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (dlg.FileName.Length > 0 && dlg.FileName != orig_db)
                {
                    if (File.Exists(dlg.FileName))
                    {
                        // A hidden target file is treated as possibly open in another copy of the
                        // program, and the user must confirm before it is overwritten.
                        if ((File.GetAttributes(dlg.FileName) & FileAttributes.Hidden) == FileAttributes.Hidden)
                        {
                            if (MessageBox.Show("Файл " + dlg.FileName + "\r\n возможно занят другой программой TDA-9!\r\n Хотите продолжить?",
                                "Внимание!", MessageBoxButtons.YesNo) == DialogResult.No)
                            {
                                return;
                            }
                        }
                    }
                    // The database is closed for the copy and reopened in finally, so it is open
                    // again even when the copy throws.
                    CloseDataBase(false);//2007-01-24
                    try
                    {
                        // File.SetAttributes replaces every attribute with Archive alone, which
                        // clears Hidden on DBLocation.
                        File.SetAttributes(Setting.DBLocation, FileAttributes.Archive);
                        File.Copy(orig_db, dlg.FileName, true);
                    }
                    finally
                    {
                        OpenDataBase();//2007-01-24
                    }
                    return;
                }
                // This message is also shown for an empty file name, because both rejected cases
                // reach this line.
                MessageBox.Show("Выбранное имя совпадает с именем резервируемой БД!", "Ошибка!");
            }
        }

        /// <summary>
        /// Passing true makes the current scenario active with SetActiveScn before the connection
        /// is closed.
        /// </summary>
        public void CloseDataBase(bool b_exit)
        {
            if (b_exit)//2007-07-15
            {
                SetActiveScn();
            }
            StatementParser.CloseDataBase();
        }

        /// <summary>
        /// Resets the template id and the change flag, opens the database when asked (returning
        /// false if that fails) and reloads the node lists and the result id. It then rebuilds the
        /// tree from the first scenario, or from one empty cycle when there is none.
        /// </summary>
        public bool LoadProfile(bool bOpnDataBase)
        {
            Setting.curID_Template = 0;
            Setting.bUpdateScn = false;
            if (bOpnDataBase)
            {
                if (!OpenDataBase()) return false;
            }
            Setting.GetNodeConfig();
            Setting.GetNodeTemplate();
            Setting.GetNodeScn();
            GetID_Result();// 2009-07-22

            treeListView1.BeginUpdate();
            treeListView1.Items.Clear();

            // AddScn receives 0 by ref and may replace it with a scenario id; a value above 0
            // decides that the scenario is loaded from the database below.
            int curID_Scn = 0;//Берем первый сценарий}
            AddScn(ref curID_Scn);

            if (ds_Res_Scn != null)
                ds_Res_Scn.Clear();
            ScnItem.Items.Clear();

            //Уничтожить все существующие формы
            ClearChartForms();

            Setting.ClearParamValues();//2007-11-12

            // Both cycle counters are zeroed before the cycles are loaded or the empty cycle is
            // added.
            Setting.CountCycle = 0;
            Setting.CurrentCycle = 0;
            if (curID_Scn > 0)
            {
                GetScnFromDB(curID_Scn);
            }
            else
            {
                AddCycleToScn(-1, true);
            }
            // Cleared again after building, so any flag raised while the tree was filled is
            // dropped and the loaded scenario starts as unchanged.
            Setting.bUpdateScn = false;

            treeListView1.EndUpdate();
            return true;
        }
        #endregion

        private void menuItem3_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Shows the scenario list from Setting.NodeScn. On a Yes answer it makes the current
        /// scenario active, then reloads the profile through ProcessLoadProfile(false).
        /// </summary>
        private void menuItem4_Click(object sender, System.EventArgs e)
        {
            DialogForm form1 = new DialogForm("Сценарии", 2, Setting.NodeScn, "", 0);
            if (form1.ShowDialog() == DialogResult.Yes)
            {
                SetActiveScn(); //Сохранить текущий сценарий.
                ProcessLoadProfile(false);
            }
        }
    }
}
