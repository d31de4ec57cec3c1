/*
 * Saves the layout and settings of open chart windows to SQLite configuration tables and restores
 * them, and saves scenarios, templates and per-cycle templates from tree menu commands. Saving
 * sorts the chart forms in CommonData.Setting.ChartForms by creation order and writes one
 * TABLE_CONFIG_PARAM row per attribute, with NUM_ORDER holding the chart's position. Opening reads
 * those rows back in NUM_ORDER order, groups them per chart and pushes the values into matching
 * chart forms. Configuration saves reuse a config row of the same name that no other template
 * references, or insert one with the next free id, inside a named transaction that is rolled back
 * on any exception. Small query helpers report whether templates, configs and scenarios are
 * referenced elsewhere, and template cycle and measurement parameters are loaded into ds_Template
 * with primary keys so GetDefVal can look rows up.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using TreeListControl_PDA;
using SQLiteEngine;
using System.Security.Cryptography;
using CommonData;

namespace TreeListControl_PDA
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
        #region OpenCfg
        /// <summary>
        /// Restores a saved configuration onto the chart windows of the current page. Rows of
        /// config e.ID_Result are grouped per signal and measurement parameter, matched against
        /// CommonData.Setting.MeasParamValues, and applied to the chart form that ViewChart makes
        /// available under the same key.
        /// </summary>
        private void treeListView1_MenuOpenCfgClicked(object sender, System.Windows.Forms.MenuEventArgs e)
        {
            //Строим графики и таблицы

            ShowMessage("Идет обновление интерфейса...", "Внимание!");

            Cursor.Current = Cursors.WaitCursor;
            // DoEvents lets the message and the wait cursor paint before the blocking database
            // read and chart work start.
            System.Windows.Forms.Application.DoEvents(); 
            
            int ID_Config = e.ID_Result;

            string sql;
            // Ordering by NUM_ORDER first keeps all attribute rows of one chart together, because
            // UpdateConfigParam gives every row of a chart the same NUM_ORDER. The grouping loop
            // below depends on that adjacency.
            sql = " SELECT * FROM Table_CONFIG_PARAM WHERE ID_CONFIG=" + ID_Config.ToString() + " ORDER BY NUM_ORDER,ID_ATTR ASC";
            DataSet ds = new DataSet();
            SQLiteEngine.StatementParser.ReturnResults(sql, ref ds, "TABLE_CONFIG_PARAM");
            ArrayList arrHashTable = new ArrayList();
            ArrayList arrKey = new ArrayList();
            int id_attr, ID_measParam, id_signal;
            // key starts as "-1", which no built key can equal because built keys always contain
            // underscores, so the first row always opens a new group.
            string key = "-1";
            Hashtable hashtab = null;
            // id_page prefixes every key, so a configuration is applied only to the charts
            // registered for the page in e.idx_CurrPos.
            int id_page = e.idx_CurrPos;
            
            if (e.clearCharts)
            {//очищаем старые графики
                // Existing chart windows are removed only when e.clearCharts is set. Otherwise
                // charts that are already open stay, and matching ones have their settings
                // overwritten.
                Clear_chart_forms();
            }

            foreach (DataRow myRow in ds.Tables["TABLE_CONFIG_PARAM"].Rows)
            {
                id_attr = System.Convert.ToInt32(myRow["ID_ATTR"]);
                ID_measParam = System.Convert.ToInt32(myRow["ID_MEAS_PARAM"]);
                id_signal = System.Convert.ToInt32(myRow["ID_SIGNAL"]);
                // For example, page 0, signal 5 and parameter 12 give "0_5_12".
                string key_cur = id_page.ToString() + "_" + id_signal.ToString() + "_" + ID_measParam.ToString();
                // When the key changes, the finished hashtable is stored with its key and a new
                // one is started. arrKey and arrHashTable share an index for each group. A key
                // that comes back after a different key forms a second group.
                if (key != key_cur)
                {
                    if (hashtab != null)
                    {
                        arrKey.Add(key);
                        arrHashTable.Add(hashtab);
                    }
                    hashtab = new Hashtable();
                    key = key_cur;
                }
                // Hashtable.Add throws ArgumentException if one group holds the same ID_ATTR
                // twice, which ends the whole handler.
                hashtab.Add(id_attr, myRow["VALUE"]);
            }

            // The last group is never flushed inside the loop, so it is added here. With no rows,
            // hashtab stays null and nothing is added.
            if (hashtab != null)
            {
                arrKey.Add(key);
                arrHashTable.Add(hashtab);
            }

            int idx;
            for (idx = 0; idx < arrHashTable.Count; idx++)
            {
                string key_cur = arrKey[idx].ToString();
                CommonData.MeasParam mp = null;
                DataStruct.TDataEx d = null;
                bool find = false;
                // Linear search. On a miss, find stays false and mp and d keep the last entry
                // scanned; the find check keeps them from being used.
                foreach (System.Collections.DictionaryEntry pair in CommonData.Setting.MeasParamValues)
                {
                    mp = (MeasParam)pair.Value;
                    d = (DataStruct.TDataEx)(object)mp.d;
                    if (key_cur == id_page.ToString() + "_" + d.id_Signal.ToString() + "_" + d.id_measParam.ToString())
                    {//Нашли (сигнал, парам. измерения) в списке существующих параметров
                        find = true;
                        break;
                    }
                }
                //Добавляем график (это (сигнал, парам. измерения) существует в списке) 
                if (find == true && ViewChart(d, key_cur, id_page))
                { //(сигнал, парам. измерения) нового конфига (существует в списке) для графика
                    // ViewChart runs only for matched groups because of short-circuit evaluation.
                    // The form is then looked up in ChartForms by the same key that ViewChart
                    // received.
                    ChartForm tableGraug_cur = (ChartForm)CommonData.Setting.ChartForms[key_cur];
                    // Both points start at (0,0), so any cursor coordinate missing from the saved
                    // rows ends up as zero.
                    Point start_window = new Point();
                    Point end_window = new Point();

                    //устанавливаем параметры графика (данные из файла, сохраненного прибором)
                    foreach (System.Collections.DictionaryEntry pair in (Hashtable)arrHashTable[idx])
                    {
                        // Every value is first parsed as a float with cultureRus, including the
                        // axis attributes that are parsed again as double below. A value that does
                        // not parse throws and ends the handler.
                        float FirstArr = float.Parse(pair.Value.ToString(), CommonData.Setting.cultureRus);
                        int val;
                        // Rounds half away from zero for the integer attributes: 2.5 gives 3, -2.5
                        // gives -3, and 2.4 gives 2.
                        if (FirstArr >= 0)
                            val = (int)(FirstArr + 0.5);
                        else
                            val = (int)(FirstArr - 0.5);
                        // Colors are rebuilt from the stored ARGB integer. Attribute codes not
                        // listed here, such as the position, size and window-state codes written
                        // by UpdateConfigParam, fall through with no effect.
                        switch ((int)(pair.Key))
                        {
                            case (int)ConfigDBType.Z_HOLD_FON_COLOR: tableGraug_cur.fastChart1.BackColorChart = Color.FromArgb(val); break;
                            case (int)ConfigDBType.Z_COLOR_1: tableGraug_cur.fastChart1.cursors.Color_Cursor1 = Color.FromArgb(val); break;
                            case (int)ConfigDBType.Z_COLOR_2: tableGraug_cur.fastChart1.cursors.Color_Cursor2 = Color.FromArgb(val); break;
                            case (int)ConfigDBType.Z_GRAPH_COLOR: tableGraug_cur.fastChart1.GraphColorChart = Color.FromArgb(val); break;
                            case (int)ConfigDBType.Z_HOLD_GRID_COLOR: tableGraug_cur.fastChart1.AxisGrid.Color_Grid = Color.FromArgb(val); break;
                            case (int)ConfigDBType.Z_HOLD_CHART: tableGraug_cur.fastChart1.cursors.State = val; break;
                            case (int)ConfigDBType.Z_MIN_Y_AXIS: tableGraug_cur.fastChart1.cur_minimum_Y = double.Parse(pair.Value.ToString(), CommonData.Setting.cultureRus); break;
                            case (int)ConfigDBType.Z_MIN_X_AXIS: tableGraug_cur.fastChart1.cur_minimum_X = double.Parse(pair.Value.ToString(), CommonData.Setting.cultureRus); break;
                            case (int)ConfigDBType.Z_MAX_X_AXIS: tableGraug_cur.fastChart1.cur_maximum_X = double.Parse(pair.Value.ToString(), CommonData.Setting.cultureRus); break;
                            case (int)ConfigDBType.Z_MAX_Y_AXIS: tableGraug_cur.fastChart1.cur_maximum_Y = double.Parse(pair.Value.ToString(), CommonData.Setting.cultureRus); break;
                            case (int)ConfigDBType.Z_CURRENT_TABLE_VIEW: tableGraug_cur.TableView = val; break;
                            // The four cursor codes pair with UpdateConfigParam: Z_C2_X is cursor
                            // 1 X, idxWindow is cursor 1 Y, idxClose is cursor 2 X, and Z_C2_Y is
                            // cursor 2 Y.
                            case (int)ConfigDBType.Z_C2_X: start_window.X = val; break;
                            case idxClose: end_window.X = val; break;
                            case idxWindow: start_window.Y = val; break;
                            case (int)ConfigDBType.Z_C2_Y: end_window.Y = val; break;
                        }
                    }

                    // A saved X maximum beyond the chart's current limit widens the data range.
                    // d.X_maxVal is raised, and SetMinMax is reapplied with d's other limits and
                    // the chart's existing X increment.
                    if (tableGraug_cur.fastChart1.Maximum_X < tableGraug_cur.fastChart1.cur_maximum_X)
                    {
                        d.X_maxVal = tableGraug_cur.fastChart1.cur_maximum_X;
                        tableGraug_cur.fastChart1.SetMinMax(d.minVal, d.maxVal, d.inc, d.X_minVal, d.X_maxVal, tableGraug_cur.fastChart1.Increment_X);
                    }

                    // With an inverted or empty X range, for example a saved minimum of 50 and
                    // maximum of 20, the minimum is reset to 0 and the range becomes 0 to 20.
                    if (tableGraug_cur.fastChart1.cur_maximum_X <= tableGraug_cur.fastChart1.cur_minimum_X)//если неверные пределы - установить по умолчанию
                        tableGraug_cur.fastChart1.cur_minimum_X = 0;

                    // If the measurement already has X data, the chart's X limit is stretched to
                    // the last X sample, read at index sz_X - 1.
                    if (mp.ResultValue.Res.X != null && tableGraug_cur.fastChart1.Maximum_X < ((float[])mp.ResultValue.Res.X)[mp.ResultValue.Res.sz_X - 1])
                        tableGraug_cur.fastChart1.SetMax_X(((float[])mp.ResultValue.Res.X)[mp.ResultValue.Res.sz_X - 1]);

                    // Scale, cursor binding and cursor positions are set before ChangeCursors and
                    // ViewTableGraph, so those calls see the restored values. Bind is turned on
                    // only when the restored cursor State equals 2.
                    tableGraug_cur.fastChart1.SetScale();
                    //включаем курсоры
                    tableGraug_cur.fastChart1.cursors.Bind = tableGraug_cur.fastChart1.cursors.State == 2;

                    tableGraug_cur.fastChart1.cursors.Pos_Cursor1 = start_window;
                    tableGraug_cur.fastChart1.cursors.Pos_Cursor2 = end_window;


                    tableGraug_cur.ChangeCursors();
                    tableGraug_cur.ViewTableGraph();

                    tableGraug_cur.fastChart1.RepaintDrawRegion();

                    // DoEvents after each chart lets the UI repaint between charts.
                    System.Windows.Forms.Application.DoEvents();

                }
            }
            // The wait cursor and panel_Msg are reset here, at the end of the normal path.
            Cursor.Current = Cursors.Default;
            panel_Msg.Visible = false; 
        }
        #endregion

        #region SaveAs
        /// <summary>
        /// Handles the two save commands selected by e.d.id_Param and reports success in e.IsOk.
        /// Other id_Param values leave e untouched.
        /// </summary>
        private void treeListView1_MenuSaveAsClicked(object sender, System.Windows.Forms.MenuEventArgs e)
        {
            bool ok = true;
            if (e.d.id_Param == (int)ScenarioMenu.SAVE_AS)
            {//Сохранение схемы с изменой нумерации всех шаблонов (удаление "дыр" в нумерации)
                // bUpdateScn is set before the templates are saved. The scenario is written only
                // if SaveAllTemplatesToDataBase returned true.
                CommonData.Setting.bUpdateScn = true;
                ok = SaveAllTemplatesToDataBase(e.ID_Result);
                if (ok == true)
                    ok = SaveUpdateScnToDataBase(e.ID_Result, e.Name);
                e.IsOk = ok;
            }
            else if (e.d.id_Param == (int)ScenarioMenu.SAVE_CYCLE_AS)
            {
                // The template currently selected in the scenario tree comes from ScnItem.Tag,
                // which must hold a DataStruct.TDataEx.
                int id_template_cur = ((DataStruct.TDataEx)ScnItem.Tag).id_curVal;
                CommonData.Setting.CurrentCycle = e.curCycle;

                //Определяем id для нового шаблона
                int ID_template = CommonData.Setting.GetMaxIdx("Table_TEMPLATE", "ID_TEMPLATE");
 
                bool IsNewFineName = false;
                // The update state for the chosen cycle is taken from arrbUpdateTemplate by
                // e.curCycle and marked active for the save. It is cleared again only on the
                // success path.
                CommonData.Setting.bUpdateTemplate = (CommonData.UpdateState)CommonData.Setting.arrbUpdateTemplate[e.curCycle];
                CommonData.Setting.bUpdateTemplate.State = true;
                // ID_Result, ID_template and IsNewFineName are passed by reference, so their
                // values after the call come from SaveTemplateToDataBase. ID_template starts from
                // GetMaxIdx for the template table.
                ok = SaveTemplateToDataBase(ref e.ID_Result, e.d, ref ID_template, ref IsNewFineName, id_template_cur, e.Name);
                if (ok == true)
                {
                    // The config id filled by SaveCfgTemplate is not used further here. The chart
                    // layout is stored for e.d.id_curVal, and that template's cycle parameters are
                    // then reloaded into ds_Template.
                    int id_config = 0;  
                    //сохранение конфигурации шаблона
                    SaveCfgTemplate(e.d.id_curVal, ref id_config);
                    if (IsNewFineName) //Если новый файл, обновляем новый в дереве схемы (общий для всех шаблонов)
                        CommonData.Setting.GetNodeTemplate();
                    GetTemplateCycleParam(e.d.id_curVal);
                    CommonData.Setting.bUpdateTemplate.State = false;
                    e.IsOk = true;
                }
                else
                    e.IsOk = false;
            }
        }
        /// <summary>
        /// Stores the current chart layout as the configuration of template id_template, named
        /// after the template. id_config comes back as 0 when no chart is open or the template row
        /// is missing.
        /// </summary>
        private void SaveCfgTemplate(int id_template, ref int id_config)
        {
            id_config = 0;
            if (CommonData.Setting.ChartForms.Count == 0)
                return;
            string name = "";
            string sql;
            DataSet ds = new DataSet();
            sql = " SELECT * FROM Table_TEMPLATE WHERE ID_TEMPLATE=" + id_template.ToString();
            SQLiteEngine.StatementParser.ReturnResults(sql, ref ds, "Table_TEMPLATE");
            if (ds.Tables["Table_TEMPLATE"].Rows.Count > 0)
                name = ds.Tables["Table_TEMPLATE"].Rows[0]["NAME"].ToString();
            else return;
            // Single quotes are doubled for the SQL literal, so "a'b" becomes "a''b".
            string nameSql = name.Replace("'", "''");
            sql = " SELECT * FROM Table_CONFIG WHERE NAME='" + nameSql + "'";
            // The same DataSet receives a second table, so Table_TEMPLATE and Table_CONFIG sit
            // side by side in ds.
            SQLiteEngine.StatementParser.ReturnResults(sql, ref ds, "Table_CONFIG");
            Guid s_guid = Guid.NewGuid();
            bool bNewConfig = false;
            // The first same-named config that no other template references is reused. If all are
            // taken, the loop leaves id_config at the last row and bNewConfig false, so a new row
            // is created below.
            for (int i = 0; i < ds.Tables["Table_CONFIG"].Rows.Count; i++)
            {//проверяем конфигурацию, есть ли хотя бы один свободный конфиг с таким именем 
                id_config = Int32.Parse(ds.Tables["Table_CONFIG"].Rows[i]["ID_CONFIG"].ToString());

                if (!CheckCfgInTemplate(id_template, id_config))
                {
                    bNewConfig = true;
                    break;
                }
            }
            try
            {
                SQLiteEngine.StatementParser.BeginTransaction("Update_Config");
                // A new config id is the largest ID_CONFIG plus one, for example 7 when the
                // highest is 6.
                if (!bNewConfig)
                {//Конфигурация есть и привязана к другому шаблону

                    id_config = CommonData.Setting.GetMaxIdx("Table_CONFIG", "ID_CONFIG") + 1;
                    CommonData.Setting.InsertRow("Table_CONFIG", "ID_CONFIG,NAME", id_config.ToString() + ",'" + nameSql + "'");
                }
                UpdateConfigParam(id_config);
                // After the parameters are rewritten, the config gets a fresh LASTUPDATES value
                // and a new GUID as 32 uppercase hex digits without dashes. The template is then
                // pointed at this config.
                CommonData.Setting.UpdateFields("Table_CONFIG",
                    "LASTUPDATES=" + CommonData.Setting.GetUpdatesString() + ",S_GUID='" + s_guid.ToString("N").ToUpper() + "'",
                    "ID_CONFIG=" + id_config.ToString());
                CommonData.Setting.UpdateFields("Table_TEMPLATE", "ID_CONFIG=" +
                    id_config.ToString(), "ID_TEMPLATE=" + id_template.ToString());

                SQLiteEngine.StatementParser.CommitTransaction("Update_Config");
                // Config tree nodes are reloaded only after a successful commit.
                CommonData.Setting.GetNodeConfig();
            }
            catch
            {
                // Any exception inside the transaction is rolled back and swallowed, so the caller
                // receives no signal. id_config may still hold the id chosen before the failure.
                SQLiteEngine.StatementParser.RollBackTransaction("Update_Config");
            }
        }
        #endregion
        #region SaveConfig
        /// <summary>
        /// Saves the current chart layout as a standalone configuration named e.Name. It follows
        /// the same reuse-or-insert steps as SaveCfgTemplate but does not link the configuration to
        /// a template.
        /// </summary>
        private void treeListView1_MenuSaveCfgAsClicked(object sender, System.Windows.Forms.MenuEventArgs e)
        {
            int id_config = 0;
            string name = e.Name;
            // A null name is stored as an empty string.
            string nameSql = name == null ? "" : name.Replace("'", "''");
            string sql;
            DataSet ds = new DataSet();
            sql = " SELECT * FROM Table_CONFIG WHERE NAME='" + nameSql + "'";
            SQLiteEngine.StatementParser.ReturnResults(sql, ref ds, "Table_CONFIG");
            Guid guid = Guid.NewGuid();
            bool bNewConfig = false;
            for (int i = 0; i < ds.Tables["Table_CONFIG"].Rows.Count; i++)
            {//проверка на существование хотя бы одной свободной конфигурации (для сохранения конфигурации с тем же именем что и у существующей)
                id_config = Int32.Parse(ds.Tables["Table_CONFIG"].Rows[i]["ID_CONFIG"].ToString());

                // With -1 as the template id, any template whose id is not -1 that references the
                // config marks it as taken.
                if (!CheckCfgInTemplate(-1, id_config))
                {//нашли свободную конфигурацию
                    bNewConfig = true;
                    break;
                }
            }
            try
            {
                SQLiteEngine.StatementParser.BeginTransaction("Update_Config");
                if (!bNewConfig)
                {//если нет
                    id_config = CommonData.Setting.GetMaxIdx("Table_CONFIG", "ID_CONFIG") + 1;
                    CommonData.Setting.InsertRow("Table_CONFIG", "ID_CONFIG,NAME", id_config.ToString() + ",'" + nameSql + "'");
                }
                UpdateConfigParam(id_config);
                CommonData.Setting.UpdateFields("Table_CONFIG",
                    "LASTUPDATES=" + CommonData.Setting.GetUpdatesString() + ",S_GUID='" + guid.ToString("N").ToUpper() + "'",
                    "ID_CONFIG=" + id_config.ToString());
                SQLiteEngine.StatementParser.CommitTransaction("Update_Config");
                CommonData.Setting.GetNodeConfig();
            }
            catch
            {
                SQLiteEngine.StatementParser.RollBackTransaction("Update_Config");
            }
        }
        #endregion
        #region Check
        /// <summary>
        /// True when the template belongs to at least one scenario that has a row in TABLE_RES_SCN.
        /// </summary>
        private bool CheckTemplateInResult(int ID_Template)
        {
            DataSet ds = new DataSet();
            string sql = "Select TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE  FROM TABLE_SCN_TEMPLATE_ADDRESS INNER JOIN TABLE_RES_SCN ON  "+
                "TABLE_SCN_TEMPLATE_ADDRESS.ID_SCN=TABLE_RES_SCN.ID_SCN  WHERE TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE=" + ID_Template.ToString();
            SQLiteEngine.StatementParser.ReturnResults(sql, ref ds, "TABLE_SCN_TEMPLATE_ADDRESS");
            bool ok = ds.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows.Count > 0;
            return ok;
        }
        /// <summary>
        /// True when a scenario other than ID_curScn also uses the template.
        /// </summary>
        private bool CheckTemplateInScn(int ID_Template, int ID_curScn)
        {
            DataSet ds = new DataSet();
            string sql = "Select TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE  FROM TABLE_SCN_TEMPLATE_ADDRESS " +
                " WHERE (TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE=" + ID_Template.ToString() +
                " AND (TABLE_SCN_TEMPLATE_ADDRESS.ID_SCN<>" + ID_curScn.ToString() + "))";
            SQLiteEngine.StatementParser.ReturnResults(sql, ref ds, "TABLE_SCN_TEMPLATE_ADDRESS");
            bool ok = ds.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows.Count > 0;
            return ok;
        }
        /// <summary>
        /// True when a template other than ID_Template points to the config. Passing -1 counts
        /// every template whose id is not -1.
        /// </summary>
        private bool CheckCfgInTemplate(int ID_Template, int ID_curCfg)
        {//есть ли в других шаблонах эта конфигурация? 
            DataSet ds = new DataSet();
            string sql = "Select * FROM TABLE_TEMPLATE " +
                " WHERE (TABLE_TEMPLATE.ID_CONFIG=" + ID_curCfg.ToString() +
                " AND TABLE_TEMPLATE.ID_TEMPLATE<>" + ID_Template.ToString() + ")";
            SQLiteEngine.StatementParser.ReturnResults(sql, ref ds, "TABLE_TEMPLATE");
            bool ok = ds.Tables["TABLE_TEMPLATE"].Rows.Count > 0;
            return ok;
        }
        /// <summary>
        /// True when TABLE_RES_SCN has any row for the scenario.
        /// </summary>
        private bool CheckScnInResult(int ID_Scn)
        {//Существует ли результат, построенный на данной схеме
            DataSet ds = new DataSet();
            string sql = "Select * FROM TABLE_RES_SCN WHERE TABLE_RES_SCN.ID_SCN=" + ID_Scn.ToString();
            SQLiteEngine.StatementParser.ReturnResults(sql, ref ds, "TABLE_RES_SCN");
            bool ok = ds.Tables["TABLE_RES_SCN"].Rows.Count > 0;
            return ok;
        }
        #endregion
        /// <summary>
        /// Rewrites the template's cycle and measurement parameters. Both tables are cleared for
        /// ID_Template, then SetNewVal writes the values from TemplateItemEdit.
        /// </summary>
        private void UpdateTemplateCycleParam(int ID_Template)
        {
            string sql = "DELETE FROM TABLE_TEMPLATE_CYCLE_PARAM WHERE ID_TEMPLATE=" + ID_Template.ToString();
            SQLiteEngine.StatementParser.UpdateSQLite(sql);
            sql = "DELETE FROM TABLE_TEMPLATE_MEAS_PARAM WHERE ID_TEMPLATE=" + ID_Template.ToString();
            SQLiteEngine.StatementParser.UpdateSQLite(sql);
            SetNewVal(TemplateItemEdit, "TABLE_TEMPLATE_CYCLE_PARAM", ID_Template);
        }
        /// <summary>
        /// Rewrites TABLE_CONFIG_PARAM for the config from the open chart forms. Both save handlers
        /// call it within their Update_Config transaction, after a config id has been chosen.
        /// </summary>
        private void UpdateConfigParam(int id_Config)
        {
            string id_configStr = id_Config.ToString();
            string sql = "DELETE FROM TABLE_CONFIG_PARAM WHERE ID_CONFIG=" + id_configStr;
            SQLiteEngine.StatementParser.UpdateSQLite(sql);
            string tbName = "TABLE_CONFIG_PARAM";
            string names = "ID_CONFIG,ID_SIGNAL,ID_MEAS_PARAM,ID_ATTR,VALUE,NUM_ORDER";

            ArrayList ChartFormsArr = new ArrayList();
            // Insertion sort by OrderCreate: each form goes before the first one with a larger
            // order, so forms with equal orders keep hashtable enumeration order. For example,
            // orders 3, 1, 2 build [3], then [1,3], then [1,2,3].
            foreach (System.Collections.DictionaryEntry pair in CommonData.Setting.ChartForms)
            { //сортировка по порядку создания
                int order = ((ChartForm)pair.Value).OrderCreate;
                
                bool ok = false;
                for (int idx = 0; idx < ChartFormsArr.Count; idx++)
                {
                    if (((ChartForm)ChartFormsArr[idx]).OrderCreate > order)
                    {
                        ChartFormsArr.Insert(idx, pair.Value);
                        ok = true;
                        break;
                    }
                }
                if (!ok)
                    ChartFormsArr.Add(pair.Value);
            }

            // Each chart writes 15 rows that share its signal, its parameter and NUM_ORDER equal
            // to its sorted position idx. The load handler sorts by NUM_ORDER to regroup these
            // rows and applies charts in creation order.
            for (int idx = 0; idx < ChartFormsArr.Count; idx++)
            {
                ChartForm graph = (ChartForm)ChartFormsArr[idx]; 
                string preff = graph.d_Charting.id_Signal.ToString() + "," + graph.d_Charting.id_measParam.ToString();
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_XC).ToString() + "," + graph.Left.ToString()+","+idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_YC).ToString() + "," + graph.Top.ToString()+","+idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_XK).ToString() + "," + graph.Width.ToString()+","+idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_YK).ToString() + "," + graph.Height.ToString()+","+idx.ToString());
                // Axis limits are written with cultureRus, the same culture the load handler
                // parses them with.
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_MIN_X_AXIS).ToString() + "," + graph.fastChart1.cur_minimum_X.ToString(CommonData.Setting.cultureRus)+","+idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_MAX_X_AXIS).ToString() + "," + graph.fastChart1.cur_maximum_X.ToString(CommonData.Setting.cultureRus) + "," + idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_MAX_Y_AXIS).ToString() + "," + graph.fastChart1.cur_maximum_Y.ToString(CommonData.Setting.cultureRus) + "," + idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_MIN_Y_AXIS).ToString() + "," + graph.fastChart1.cur_minimum_Y.ToString(CommonData.Setting.cultureRus) + "," + idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_HOLD_CHART).ToString() + "," + graph.fastChart1.cursors.State + "," + idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_C2_X).ToString() + "," + graph.fastChart1.cursors.Pos_Cursor1.X + "," + idx.ToString());
                // idxWindow and idxClose serve as attribute codes for cursor 1 Y and cursor 2 X,
                // matching the load switch.
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + (idxWindow).ToString() + "," + graph.fastChart1.cursors.Pos_Cursor1.Y + "," + idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + (idxClose).ToString()+ "," + graph.fastChart1.cursors.Pos_Cursor2.X + "," + idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_C2_Y).ToString() + "," + graph.fastChart1.cursors.Pos_Cursor2.Y + "," + idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_CURRENT_TABLE_VIEW).ToString() + "," + graph.TableView + "," + idx.ToString());
                CommonData.Setting.InsertRow(tbName, names, id_configStr + "," + preff + "," + ((int)ConfigDBType.Z_WINDOW_STATE).ToString() + "," + graph.prWindowState + "," + idx.ToString());
            }
        }

        /// <summary>
        /// Replaces ds_Template with both parameter tables of the template and records the template
        /// as curID_Template.
        /// </summary>
        private void GetTemplateCycleParam(int ID_Template)
        {
            ds_Template = new DataSet();
            string sql, tbName;

            sql = "Select * FROM TABLE_TEMPLATE_CYCLE_PARAM WHERE TABLE_TEMPLATE_CYCLE_PARAM.ID_TEMPLATE=" + ID_Template.ToString();
            tbName = "TABLE_TEMPLATE_CYCLE_PARAM";
            SQLiteEngine.StatementParser.ReturnResults(sql, ref ds_Template, tbName);
            // The three-column key (ID_TEMPLATE, ID_PARENT, ID_CYCLE_PARAM) lets GetDefVal find a
            // cycle parameter row. Setting it throws if the loaded rows duplicate a key.
            DataColumn[] PrimaryKeyColumns_Cycle = new DataColumn[3];
            PrimaryKeyColumns_Cycle[0] = ds_Template.Tables[tbName].Columns["ID_TEMPLATE"];
            PrimaryKeyColumns_Cycle[1] = ds_Template.Tables[tbName].Columns["ID_PARENT"];
            PrimaryKeyColumns_Cycle[2] = ds_Template.Tables[tbName].Columns["ID_CYCLE_PARAM"];
            ds_Template.Tables[tbName].PrimaryKey = PrimaryKeyColumns_Cycle;

            sql = "Select * FROM TABLE_TEMPLATE_MEAS_PARAM WHERE TABLE_TEMPLATE_MEAS_PARAM.ID_TEMPLATE=" + ID_Template.ToString();
            tbName = "TABLE_TEMPLATE_MEAS_PARAM";
            SQLiteEngine.StatementParser.ReturnResults(sql, ref ds_Template, tbName);
            // The measurement table is keyed by (ID_TEMPLATE, ID_PARAM).
            DataColumn[] PrimaryKeyColumns_Param = new DataColumn[2];
            PrimaryKeyColumns_Param[0] = ds_Template.Tables[tbName].Columns["ID_TEMPLATE"];
            PrimaryKeyColumns_Param[1] = ds_Template.Tables[tbName].Columns["ID_PARAM"];
            ds_Template.Tables[tbName].PrimaryKey = PrimaryKeyColumns_Param;
            CommonData.Setting.curID_Template = ID_Template;
        }
        /// <summary>
        /// Returns the row whose primary key matches keys, given in key column order, for example
        /// (ID_TEMPLATE, ID_PARAM) for TABLE_TEMPLATE_MEAS_PARAM. Returns null when the DataSet is
        /// null, the table is absent or empty, or no row matches.
        /// </summary>
        private DataRow GetDefVal(DataSet ds, string tbName, params object[] keys)
        {//выборка значения по ключам
            if (ds != null && ds.Tables[tbName] != null && ds.Tables[tbName].Rows.Count > 0)
                return ds.Tables[tbName].Rows.Find(keys);
            return null;
        }

	}
}
