/*
 * Builds the rows of a tree-list view from DataSet tables, turning each table row into a TDataEx
 * parameter stored as the Tag of a TreeListViewItem. AddItems handles three table layouts:
 * Table_Settings rows become editable setting items whose values come from template or address
 * data, TableMeasParam rows become measurement-parameter items with child rows for their settings
 * and norms, and TableResParam rows become result items with child rows for statistics and norm
 * verdicts. Parameters are registered in the shared Setting.ParamValues and
 * Setting.MeasParamValues tables. The result branch reads the MeasParam entry and the
 * VisibleMeasParam list that the measurement branch writes, so a measurement table must be added
 * before its results. IndexOfParamId finds whole id tokens inside the semicolon-separated lists
 * that decide which child rows appear.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Data.Common;

using Microsoft.WindowsCE.Forms;

using DataStruct;
using NewPocketControls;
using CommonData;

namespace TreeListControl_PDA
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Adds one tree item per row of ds.Tables[tbName], under ParentItem or at the root when
        /// ParentItem is null, and tbName selects which of the three branches fills it. A table
        /// name other than the three handled ones still clears and enables or disables ParentItem,
        /// but adds no rows. Each row gets its own TDataEx and item, so nothing carries between
        /// rows except the shared Setting tables and Setting.curTask, which a row for parameter 17
        /// can change for every row after it. A conversion that throws on one row ends the whole
        /// call, and rows added before it stay in the tree.
        /// </summary>
        private void AddItems(DataSet ds, TreeListViewItem ParentItem, string tbName)
        {
            if (ParentItem != null)
            {	// существует родительский пункт меню, удаляем все вложенные элементы меню
                // Clearing first makes each call a rebuild: calling AddItems again for the same
                // parent replaces its children instead of adding a second copy. The parent is
                // disabled when the table has no rows and enabled again when a later reload brings
                // rows, so Enabled always follows the size of the most recent table.
                ParentItem.Items.Clear();
                if (ds.Tables[tbName].Rows.Count > 0)
                {	// добавляем заново вложенные элементы
                    ParentItem.Enabled = true;
                }
                else
                {
                    ParentItem.Enabled = false;
                }
            }
            // цикл по таблице Table_Settings или TableMeasParam
            foreach (DataRow r in ds.Tables[tbName].Rows)
            {
                TreeListViewItem item = new TreeListViewItem();
                // New children are drawn at once at the root level or under an expanded parent.
                // Under a collapsed one they are added but stay hidden until it is expanded.
                if (ParentItem == null || ParentItem.IsExpanded)
                {   // вывести новый итем если родитель -развернут
                    item.Visual = true;
                }
                TDataEx param = new TDataEx();
                tm[0] = Environment.TickCount;

                // A settings row becomes an item whose text is Name, then Str_Delimiter, then the
                // current value formatted for its editor. For example, Name "N", delimiter "=" and
                // an int value 10 with Format_Param "000" give "N=010".
                if (tbName == "Table_Settings")
                {	// цикл по набору настроек Table_Settings
                    param.Name = Convert.ToString(r["NAME"], Setting.cultureRus);
                    // Casting an int to an enum never throws, so an ID_TYPE_EDIT number with no
                    // matching EditorsTypes member still loads and falls into the default branch
                    // of the display switch below.
                    param.TypeEditor = (EditorsTypes)Convert.ToInt32(r["ID_TYPE_EDIT"]);
                    param.id_Param = Convert.ToInt32(r["ID_CYCLE_PARAM"]);
                    param.Str_Delimiter = r["STR_DELIMITER"].ToString();
                    param.QRY = r["TEXT_QUERY"].ToString();
                    param.GetParamQRY(r["PARAM_QUERY"].ToString());
                    param.GetDependParam(r["DEPEND_PARAM"].ToString());
                    param.typeUpdate = Convert.ToInt32(r["TYPE_UPDATE"]);
                    // CODE_COLOR holds six hex digits; prefixing "FF" makes a fully opaque ARGB
                    // value. For example "00FF00" becomes "FF00FF00", which HexNumber parsing
                    // reads as one 32-bit int, and Color.FromArgb turns it into opaque green. A
                    // value that is not valid hex throws FormatException.
                    param.FontColor = Color.FromArgb(int.Parse("FF" + r["CODE_COLOR"].ToString(),
                        System.Globalization.NumberStyles.HexNumber));
                    if (ParentItem != null)
                    {
                        // The parent's Tag must already hold a TDataEx, which every item built
                        // here has once its Tag is set; -1 in the other branch marks a root-level
                        // row.
                        param.id_Parent = ((TDataEx)ParentItem.Tag).id_Param;
                    }
                    else
                    {
                        param.id_Parent = -1;
                    }

                    // Items for these parameter ids are kept in form fields so other code can
                    // reach them without searching the tree. If a table holds the same id twice
                    // the later row wins, and ids not listed here are not kept.
                    switch (param.id_Param)
                    {
                        case 2: CycleItemEdit = item; break;

                        case 3: TemplateItemEdit = item; break;

                        case 6: ResultItemEdit = item; break;

                        case 13: MeasParamItemEdit = item; break;

                        case 14: MeasSignalItemEdit = item; break;

                        case 5: AddressInItemEdit = item; break;

                        case 4: AddressOutItemEdit = item; break;
                    }
                    param.Format_Param = r["FORMAT_VAL"].ToString();
                    // The graph format is derived from Format_Param by Setting.ConvertStr with the
                    // ".", "0" and "#" arguments, so both formats always change together when
                    // FORMAT_VAL changes.
                    param.Format_Param_Graph = Setting.ConvertStr(param.Format_Param, ".", "0", "#");
                    param.bMeasList = Convert.ToInt32(r["ID_MEAS"]);
                    param.defVal = r["DEF_VAL"].ToString();

                    // значение параметра param.curVal
                    string res;
                    DataRow def;
                    // Children of parameters 4 and 5, the items kept as AddressOutItemEdit and
                    // AddressInItemEdit, take their stored value from the address table; all other
                    // rows take it from the current template by template id, parent id and
                    // parameter id. In both cases a missing row falls back to the row's own
                    // DEF_VAL.
                    if (param.id_Parent == 4 || param.id_Parent == 5)
                    {
                        def = GetDefVal(ds_AddressCycle, "TABLE_ADDRESS_ELEM", param.id_Param);
                        if (def != null)
                        {
                            res = def["VALUE"].ToString();
                        }
                        else
                        {
                            res = r["DEF_VAL"].ToString();
                        }
                    }
                    else
                    {
                        def = GetDefVal(ds_Template, "TABLE_TEMPLATE_CYCLE_PARAM",
                            Setting.curID_Template, param.id_Parent, param.id_Param);

                        if (def != null)
                        {
                            res = def["VALUE"].ToString();
                        }
                        else
                        {
                            res = r["DEF_VAL"].ToString();
                        }
                    }
                    // TYPE_VALUE decides the boxed type of curVal: 1 gives int, 2 float, 3 double,
                    // 4 long and anything else keeps the string. An empty result stays an empty
                    // string, so later code sees a string whatever TYPE_VALUE says. Types 1 and 4
                    // parse with the current culture rather than Setting.cultureRus, and a value
                    // that does not parse throws FormatException.
                    if (res.Length > 0)
                    {
                        switch (Convert.ToInt32(r["TYPE_VALUE"]))
                        {
                            case 1: param.curVal = Convert.ToInt32(res); break;

                            case 2: param.curVal = Convert.ToSingle(res, Setting.cultureRus); break;

                            case 3: param.curVal = Convert.ToDouble(res, Setting.cultureRus); break;

                            case 4: param.curVal = Convert.ToInt64(res); break;

                            default: param.curVal = res; break;
                        }
                    }
                    else
                    {
                        param.curVal = res;
                    }

                    // Runs before the display switch, which reads param.ListValues to turn a
                    // drop-down value into its shown name.
                    GetListValues(ref param, r["QUERY_NAME"].ToString());

                    // текст для вывода в меню
                    string sTxt = "";
                    switch (param.TypeEditor)
                    {
                        // The shown text is the name of the list entry whose i_ID equals curVal as
                        // a string; for example curVal 3 matches an entry with i_ID "3". When no
                        // entry matches, the text stays empty and the item shows only its name and
                        // delimiter.
                        case EditorsTypes.DropDownList:
                            for (int i = 0; i < param.ListValues.Count; i++)
                            {
                                List_id li = null;
                                li = (List_id)param.ListValues[i];
                                if (li.i_ID == param.curVal.ToString())
                                {
                                    sTxt = li.s_NAME;
                                    break;
                                }
                            }//for(int i
                            break;

                        case EditorsTypes.TextTime:
                            // The cast unboxes curVal, so it only works when curVal holds a long,
                            // which TYPE_VALUE 4 produces; an int or a string in curVal throws
                            // InvalidCastException here.
                            sTxt = ConvertTime.ConvertValue(param.Format_Param,
                                (long)param.curVal);
                            break;

                        case EditorsTypes.TimeInterval:
                            // Convert.ToByte accepts only 0 to 255; a larger or negative stored
                            // value throws OverflowException, and an empty string throws
                            // FormatException.
                            sTxt = ConvertDayWeeks.UpdateText(
                                Convert.ToByte(param.curVal));
                            break;

                        // Numeric types 1 to 3 are re-read and formatted with Format_Param, e.g.
                        // int 5 with "00" shows "05" and double 2.5 with "0.00" shows 2.50 with
                        // the decimal separator of Setting.cultureRus. Type 4 and strings keep the
                        // plain ToString text set first.
                        default:
                            sTxt = param.curVal.ToString();
                            if (res.Length > 0)
                            {
                                switch (Convert.ToInt32(r["TYPE_VALUE"]))
                                {
                                    case 1:
                                        int i2 = Convert.ToInt32(param.curVal);
                                        sTxt = i2.ToString(param.Format_Param, Setting.cultureRus);
                                        break;

                                    case 2:
                                        float f3 = Convert.ToSingle(param.curVal, Setting.cultureRus);
                                        sTxt = f3.ToString(param.Format_Param, Setting.cultureRus);
                                        break;

                                    case 3:
                                        double f4 = Convert.ToDouble(param.curVal, Setting.cultureRus);
                                        sTxt = f4.ToString(param.Format_Param, Setting.cultureRus);
                                        break;
                                }//switch
                            }
                            break;
                    }//switch(tdex.TypeEditor)

                    // Outside TechCode mode, parameter 911 in task 101 is shown as "закрыт" with
                    // value 0 and the Default editor, the same three assignments every locked case
                    // below uses.
                    if (!Setting.TechCode && Setting.curTask == 101 && param.id_Param == 911)
                    {
                        sTxt = "закрыт";
                        param.curVal = 0;
                        param.TypeEditor = EditorsTypes.Default;
                    }

                    // Only rows with ID_MEAS 3 are checked against the current task and the bits
                    // of Setting.KeyCode. Each case either leaves the row open or locks it by
                    // setting the text to "закрыт", curVal to 0 and the editor to Default. Because
                    // the text is built after this switch, a locked row never shows its stored
                    // value.
                    if (param.bMeasList == 3)
                    {
                        switch (Setting.curTask)
                        {
                            // ВЕРИФИКАЦИЯ (основная погрешность)
                            case 2:
                            case 4:
                            case 5:
                            // ВЕРИФИКАЦИЯ (коды серийники напряжения инвертора
                            case 9:
                            // СПОСОБ ДЕФ 4
                            case 15:
                            case 16:
                            case 17:
                            case 18:
                            case 19:
                                // These tasks leave the row open whatever Setting.KeyCode holds.
                                break;

                            case 100:
                                // Task 100 depends only on TechCode, not on any KeyCode bit.
                                if (!Setting.TechCode)
                                {
                                    sTxt = "закрыт";
                                    param.curVal = 0;
                                    param.TypeEditor = EditorsTypes.Default;
                                }
                                break;

                            // МИП
                            case 1:
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 14:
                                // For this group of tasks one bit, 0x2000, opens or locks every
                                // ID_MEAS 3 row alike.
                                if ((Setting.KeyCode & 0x2000) == 0)
                                {
                                    sTxt = "закрыт";
                                    param.curVal = 0;
                                    param.TypeEditor = EditorsTypes.Default;
                                }
                                break;

                            // 2
                            case 3:
                            case 30:
                                // Two levels: bit 0x1000 must be set for any row to open, and some
                                // parameters also need their own bit. For example KeyCode 0x1200
                                // opens parameter 876 (bit 0x0200 set) but locks 867 (bit 0x0400
                                // clear); 849 and 852 share bit 0x0800.
                                if ((Setting.KeyCode & 0x1000) == 0)
                                {
                                    sTxt = "закрыт";
                                    param.curVal = 0;
                                    param.TypeEditor = EditorsTypes.Default;
                                }
                                else
                                {
                                    if ((param.id_Param == 876 && (Setting.KeyCode & 0x0200) == 0) ||
                                       (param.id_Param == 867 && (Setting.KeyCode & 0x0400) == 0) ||
                                       (param.id_Param == 849 && (Setting.KeyCode & 0x0800) == 0) ||
                                       (param.id_Param == 852 && (Setting.KeyCode & 0x0800) == 0))
                                    {
                                        sTxt = "закрыт";
                                        param.curVal = 0;
                                        param.TypeEditor = EditorsTypes.Default;
                                    }
                                }
                                break;

                            // 3 4ух водных
                            case 6:
                            case 27:
                            case 28:
                                // обнуление накоплений (4)         + доп проверка подбора коэф.преобразования
                                if ((Setting.KeyCode & 0x4000) == 0)
                                {
                                    sTxt = "закрыт";
                                    param.curVal = 0;
                                    param.TypeEditor = EditorsTypes.Default;
                                }
                                else
                                {
                                    if ((param.id_Param == 837 && (Setting.KeyCode & 0x0200) == 0) ||
                                        (param.id_Param == 700 && (Setting.KeyCode & 0x0400) == 0))
                                    {
                                        sTxt = "закрыт";
                                        param.curVal = 0;
                                        param.TypeEditor = EditorsTypes.Default;
                                    }
                                }
                                break;

                            // 5 ротор
                            case 8:
                            case 29:
                                // на вход ротора (5)
                                if ((Setting.KeyCode & 0x8000) == 0)
                                {
                                    sTxt = "закрыт";
                                    param.curVal = 0;
                                    param.TypeEditor = EditorsTypes.Default;
                                }
                                else
                                {
                                    if ((param.id_Param == 827 && (Setting.KeyCode & 0x0200) == 0) ||
                                        (param.id_Param == 818 && (Setting.KeyCode & 0x0400) == 0))
                                    {
                                        sTxt = "закрыт";
                                        param.curVal = 0;
                                        param.TypeEditor = EditorsTypes.Default;
                                    }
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
                                // на выход ротора (6)
                                if ((Setting.KeyCode & 0x0100) == 0)
                                {
                                    sTxt = "закрыт";
                                    param.curVal = 0;
                                    param.TypeEditor = EditorsTypes.Default;
                                }
                                break;

                            // Any other task leaves ID_MEAS 3 rows open.
                            default: 
                                break;
                        }//switch(CommonData.Setting.curTask)
                    }

                    // Built after the locking checks, so a locked row shows "закрыт" in place of
                    // its value.
                    item.Text = param.Name + param.Str_Delimiter + sTxt;

                    // Limits and step are set only when their column is not empty; otherwise
                    // TDataEx keeps whatever values it already has. They are read after the text
                    // is built, so they never change what is shown.
                    if (r["MAX_VAL"].ToString().Length > 0)
                        param.maxVal =
                            Convert.ToDouble(r["MAX_VAL"], Setting.cultureRus);

                    if (r["MIN_VAL"].ToString().Length > 0)
                        param.minVal =
                            Convert.ToDouble(r["MIN_VAL"], Setting.cultureRus);

                    if (r["DELTA"].ToString().Length > 0)
                        param.inc =
                            Convert.ToDouble(r["DELTA"], Setting.cultureRus);

                    // рассчитать время разгона за 10 сек.
                    if (param.id_Param == 54)
                    {
                        CalculateDistance(item, param);
                    }

                    // The registry is keyed by id_Param alone, so a later row or reload with the
                    // same id replaces the earlier entry, and code reading Setting.ParamValues
                    // sees the newest one.
                    item.Tag = param;
                    Setting.ParamValues[param.id_Param] = param;

                    // Called once the parameter is registered, so the address line includes it.
                    UpdateAdress(ParentItem, item, param);

                    // The item is attached here, before the colour lookup and the child loading
                    // below, so those steps see it in the tree.
                    if (ParentItem == null)
                    {
                        treeListView1.Items.Add(item);
                    }
                    else
                    {
                        ParentItem.Items.Add(item);
                    }
                    item.ForeColor = param.FontColor;
                    // ColorItem is indexed by tree depth, so it needs at least one entry for every
                    // level items are added at; result items further down use the entry two levels
                    // deeper.
                    item.BackColor = (Color)ColorItem[item.Level];

                    // Checked after every settings row, so as soon as parameter 17 is registered
                    // its value becomes Setting.curTask and CheckTask runs. Rows read earlier in
                    // the same table were checked against the previous task; rows after it, and
                    // the OpenDataset call below, use the new one. curVal must print as a whole
                    // number or int.Parse throws.
                    if (Setting.ParamValues[17] != null)
                    {
                        Setting.curTask =
                            int.Parse(((TDataEx)Setting.ParamValues[17]).curVal.ToString());

                        CheckTask();
                    }

                    // Rows with NO_CHILD 0 load their children at once through OpenDataset with
                    // the current task, so a settings tree is built depth-first, parent before its
                    // children.
                    if (Convert.ToInt32(r["NO_CHILD"]) == 0)
                    {
                        OpenDataset(param.id_Param, Setting.curTask, item);
                    }

                    // элемент ЗАДАЧИ
                    if (item.Parent != null && ((TDataEx)item.Parent.Tag).id_Param == 14)
                    {
                        // Only items directly under parameter 14 get the measurement-parameter
                        // colouring, and only when their value is a whole number. Root items
                        // have no parent and are skipped.
                        GetColorMeasParam(item, int.Parse(param.curVal.ToString()));
                    }
                }
                else
                {
                    // A measurement row becomes a drop-down item for its flag state and gets one
                    // child per setting listed in LIST_SETT_PARAMS. This branch reads
                    // ParentItem.ForeColor and adds to ParentItem.Items, so it needs a non-null
                    // parent; a null one throws NullReferenceException.
                    if (tbName == "TableMeasParam")// цикл по таблице TableMeasParam настройки измерения
                    {
                        param.Dimension = r["DIMENSION"].ToString();
                        if (param.Dimension.Length > 0)
                        {
                            param.Name = r["NAME"].ToString() + "," + param.Dimension;
                        }
                        else
                        {
                            param.Name = r["NAME"].ToString();
                        }
                        param.TypeEditor = EditorsTypes.DropDownList;
                        // The 10000 offset is also applied in the TableResParam branch, so a
                        // measurement row and its result row with the same ID share one key in
                        // Setting.MeasParamValues and VisibleMeasParam.
                        param.id_Param = Convert.ToInt32(r["ID"]) + 10000;
                        param.id_measParam = Convert.ToInt32(r["ID_PARAM"]);
                        param.id_Signal = Convert.ToInt32(r["ID_SIGNAL"]);
                        param.Str_Delimiter = "=";
                        param.QRY = "";
                        param.GetParamQRY("");
                        param.GetDependParam("");
                        if (ParentItem != null)
                        {
                            param.id_Parent = ((TDataEx)ParentItem.Tag).id_Param;
                        }
                        else
                        {
                            param.id_Parent = -1;
                        }
                        param.AXIS_X_Dimension = r["AXIS_X_DIMENSION"].ToString();
                        param.AXIS_X_Name = r["AXIS_X_NAME"].ToString();
                        param.AXIS_X_Format = r["AXIS_X_FORMAT_VAL"].ToString();
                        param.Format_Param = r["FORMAT_VAL"].ToString();
                        param.Format_Param_Graph = Setting.ConvertStr(param.Format_Param, ".", "0", "#");

                        if (r["MAX_VAL"].ToString().Length > 0)
                            param.maxVal =
                                Convert.ToDouble(r["MAX_VAL"], Setting.cultureRus);

                        if (r["MIN_VAL"].ToString().Length > 0)
                            param.minVal =
                                Convert.ToDouble(r["MIN_VAL"], Setting.cultureRus);

                        if (r["DELTA"].ToString().Length > 0)
                            param.inc =
                                Convert.ToDouble(r["DELTA"], Setting.cultureRus);

                        if (r["X_MAX_VAL"].ToString().Length > 0)
                            param.X_maxVal =
                                Convert.ToDouble(r["X_MAX_VAL"], Setting.cultureRus);

                        if (r["X_MIN_VAL"].ToString().Length > 0)
                            param.X_minVal =
                                Convert.ToDouble(r["X_MIN_VAL"], Setting.cultureRus);
                        //-----
                        DataRow def;
                        // Template flags are used only when a template is selected (id above 0)
                        // and no template update is running; otherwise the row's DEF_FLAG_STATE is
                        // used, and the stored value is always an int.
                        if (Setting.curID_Template > 0 && !Setting.bUpdateTemplate.State)
                        {
                            def = GetDefVal(ds_Template, "TABLE_TEMPLATE_MEAS_PARAM",
                                Setting.curID_Template, param.id_Param);
                        }
                        else
                        {
                            def = null;
                        }
                        if (def != null)
                        {
                            param.curVal = Convert.ToInt32(def["FLAGS"]);
                        }
                        else
                        {
                            param.curVal = Convert.ToInt32(r["DEF_FLAG_STATE"]);
                        }

                        // LIST_FLAG_STATE is a bit mask of allowed states, each becoming a list
                        // entry whose id is the bit value. For example 5 (1 | 4) offers "не задан"
                        // with id "1" and "Инд Хрон" with id "4", but not "Инд".
                        int b = Convert.ToInt32(r["LIST_FLAG_STATE"]);
                        if ((b & 1) > 0)
                        {	// 0x01 - не задан 
                            param.AddTo_ListValues("не задан", ((int)(1)).ToString());
                        }
                        if ((b & 2) > 0)
                        {	// 0x02 - индивидуальный                               
                            param.AddTo_ListValues("Инд", ((int)(2)).ToString());
                        }
                        if ((b & 4) > 0)
                        {  // 0x04 - индивидуально хронический 
                            param.AddTo_ListValues("Инд Хрон", ((int)(4)).ToString());
                        }

                        // текст для вывода в меню
                        string sTxt = "";
                        // The shown text is the name of the list entry whose id equals curVal;
                        // with mask 5 and curVal 2 nothing matches and the text stays empty.
                        for (int i = 0; i < param.ListValues.Count; i++)
                        {
                            List_id li = null;
                            li = (List_id)param.ListValues[i];
                            if (li.i_ID == param.curVal.ToString())
                            {
                                sTxt = li.s_NAME;
                                break;
                            }
                        }//for(int i
                        item.Text = param.Name + param.Str_Delimiter + sTxt;
                        param.typeParam = Convert.ToInt32(r["TYPE_PARAM"]);
                        // Measurement items take their parent's colour instead of a CODE_COLOR
                        // column, which this table is not read for.
                        param.FontColor = ParentItem.ForeColor;

                        item.Tag = param;
                        
                        string list_setting_params = r["LIST_SETT_PARAMS"].ToString();

                        // The (int) unboxing works because curVal was set by Convert.ToInt32
                        // above. Signal, result and signal-name columns are passed as raw objects.
                        CommonData.MeasParam setmeas = new CommonData.MeasParam(
                            param, (int)param.curVal, 0, 0,
                            r["ID_SIGNAL"],
                            r["ID_RESULT"],
                            r["NAME_SIGNAL"]);
                        setmeas.type_Edit = Convert.ToInt32(r["ID_TYPE_EDIT"]);
                        setmeas.Size_Param = Convert.ToInt32(r["SIZE"]);
                        setmeas.Signature = r["SIGNATURE"].ToString();
                        setmeas.type_Stat = Convert.ToInt32(r["TYPE_STAT"]);
                        setmeas.type_param = param.typeParam;

                        // Only measurements whose State is above 0 are put in VisibleMeasParam,
                        // and the TableResParam branch adds result items only for ids found there.
                        if (setmeas.State > 0)
                        {
                            Setting.VisibleMeasParam.Add(param.id_Param);
                        }
                        // Norms start as null and are set only if LIST_SETT_PARAMS contains
                        // entries 84 or 85 below, so a measurement without norm entries keeps null
                        // norms.
                        setmeas.Norm_H = null;
                        setmeas.Norm_L = null;

                        // цикл по таблице параметров измерения
                        foreach (DataRow r2 in ds_Table_SetResMeasParam.Tables[
                            "Table_SetResMeasParam"].Rows)
                        {
                            // Children are created in the row order of Table_SetResMeasParam, not
                            // in the order ids appear in LIST_SETT_PARAMS; the list only decides
                            // which rows appear and gives their unit and format.
                            int id_CycleParam = Convert.ToInt32(r2["ID_CYCLE_PARAM"]);
                            int pos = IndexOfParamId(list_setting_params,
                                            id_CycleParam.ToString());
                            if (pos >= 0)
                            {
                                TDataEx param2 = new TDataEx();
                                param2.id_Norm = id_CycleParam;

                                CommonData.MeasParam.Attr attr;

                                attr.idx = id_CycleParam;

                                // Each list entry runs from its id up to the next ';'. For
                                // "84[V](0.000);85;" and id 84 the entry is "84[V](0.000)", '[' is
                                // at 2 and ']' at 4, so the unit is "V". An entry with no ';'
                                // after it makes IndexOf return -1 and Substring throw
                                // ArgumentOutOfRangeException.
                                string _dimension = list_setting_params.Substring(pos);
                                int idx1 = _dimension.IndexOf(";");
                                _dimension = _dimension.Substring(0, idx1);

                                int start_dim = _dimension.IndexOf("[");
                                idx1 = _dimension.IndexOf("]");

                                // The entry starts with the id, so '[' can never be at position 0;
                                // any position above 0 means a unit is present, and an entry with
                                // no brackets gets an empty unit.
                                if (start_dim > 0)
                                {
                                    _dimension = _dimension.Substring(
                                        start_dim + 1, idx1 - start_dim - 1);
                                }
                                else
                                {
                                    _dimension = "";
                                }

                                attr.dimension = _dimension;

                                // Same cutting as for the unit, reading between '(' and ')';
                                // "84[V](0.000)" gives "0.000", and an entry without parentheses
                                // falls back to the measurement's own format below.
                                string _format = list_setting_params.Substring(pos);
                                idx1 = _format.IndexOf(";");
                                _format = _format.Substring(0, idx1);

                                start_dim = _format.IndexOf("(");
                                idx1 = _format.IndexOf(")");

                                if (start_dim > 0)
                                {
                                    _format = _format.Substring(
                                        start_dim + 1, idx1 - start_dim - 1);
                                }
                                else
                                {
                                    _format = "";
                                }
                                attr.fmt = _format;

                                attr.name = r2["NAME"].ToString();
                                attr.delimiter = r2["STR_DELIMITER"].ToString();

                                param2.Name = r2["NAME"].ToString();
                                param2.TypeEditor =
                                    (EditorsTypes)Convert.ToInt32(r["ID_TYPE_EDIT"]);
                                // The child reuses the measurement's id, so parent and children
                                // share one key; id_Norm holds the list entry id and is what tells
                                // the children apart.
                                param2.id_Param =
                                    Convert.ToInt32(r["ID"]) + 10000;
                                param2.id_measParam = Convert.ToInt32(r["ID_PARAM"]);
                                param2.Str_Delimiter = r2["STR_DELIMITER"].ToString();

                                if (ParentItem != null)
                                {
                                    param2.id_Parent = ((TDataEx)ParentItem.Tag).id_Param;
                                }
                                else
                                {
                                    param2.id_Parent = -1;
                                }
                                param2.QRY = r2["TEXT_QUERY"].ToString();
                                param2.GetParamQRY(r2["PARAM_QUERY"].ToString());
                                param2.GetDependParam("");

                                param2.typeParam = param.typeParam;
                                if (attr.fmt == "")
                                {
                                    param2.Format_Param = param.Format_Param;
                                }
                                else
                                {
                                    param2.Format_Param = attr.fmt;
                                }
                                param2.Format_Param_Graph = param.Format_Param_Graph;

                                param2.id_Signal = param.id_Signal;
                                // Entries 84 and 85 are the upper and lower norms: the value comes
                                // from the template row when one was found above, otherwise from
                                // the measurement row's defaults, and it is copied into setmeas so
                                // later result rows can show it.
                                switch (param2.id_Norm)
                                {
                                    //id_Param в DataBase config file нормы
                                    case 84:
                                        if (def != null)
                                        {
                                            param2.curVal =
                                                Setting.ConvertToString(def["NORM_H"]);
                                        }
                                        else
                                        {
                                            param2.curVal =
                                                   Setting.ConvertToString(r["DEF_NORM_H"]);
                                        }
                                        setmeas.Norm_H = param2.curVal;
                                        break;

                                    case 85:
                                        if (def != null)
                                        {
                                            param2.curVal = Setting.ConvertToString(
                                                def["Norm_L"]);
                                        }
                                        else
                                        {
                                            param2.curVal =
                                                Setting.ConvertToString(
                                                r["DEF_NORM_L"]);
                                        }
                                        setmeas.Norm_L = param2.curVal;
                                        break;
                                }//switch(param2.id_Param)

                                string sTxt2 = "";
                                // How a child's value is shown depends on the measurement's
                                // TYPE_PARAM: 0 numeric, 1, 3, 4 and 5 mask-based, 2 plain string.
                                // Any other type leaves the text empty.
                                switch (param.typeParam)
                                {
                                    case 0:
                                        // Unlike the guarded reads for the parent, these columns
                                        // are converted without an empty check, so a numeric
                                        // measurement needs MAX_VAL, MIN_VAL and DELTA filled or
                                        // the conversion throws.
                                        param2.maxVal = Convert.ToDouble(r["MAX_VAL"], Setting.cultureRus);
                                        param2.minVal = Convert.ToDouble(r["MIN_VAL"], Setting.cultureRus);
                                        param2.inc = Convert.ToDouble(r["DELTA"], Setting.cultureRus);

                                        switch (param2.TypeEditor)
                                        {
                                            case EditorsTypes.Edit:
                                                sTxt2 = param2.curVal.ToString();
                                                break;

                                            case EditorsTypes.TextTime:
                                                sTxt2 = ConvertTime.ConvertValue(
                                                    param2.Format_Param, Convert.ToInt64(param2.curVal));
                                                break;

                                            default:
                                                double f = Convert.ToDouble(param2.curVal, Setting.cultureRus);
                                                sTxt2 = f.ToString(
                                                    param2.Format_Param, Setting.cultureRus);
                                                break;
                                        }//switch
                                        break;

                                    case 1:
                                    case 3:
                                    case 4:
                                    case 5:
                                        // Mask types hand the stored value to
                                        // SetMaskToParamFromDB, which gets param2, setmeas and the
                                        // text by reference to fill them.
                                        SetMaskToParamFromDB(param2.curVal.ToString(), param2, setmeas, ref sTxt2);
                                        break;

                                    case 2:
                                        sTxt2 = param2.curVal.ToString();
                                        break;
                                }//switch(param.typeParam)

                                TreeListViewItem item2 = new TreeListViewItem();
                                // With a unit the text reads name, comma, unit, delimiter and
                                // value, e.g. "Norm" + "," + "V" + "=" + "5.000".
                                if (attr.dimension != "")
                                {
                                    item2.Text = param2.Name + ","
                                        + attr.dimension + param2.Str_Delimiter + sTxt2;
                                }
                                else
                                {
                                    item2.Text = param2.Name +
                                        param2.Str_Delimiter + sTxt2;
                                }
                                item2.Tag = param2;
                                // Children are attached to the new item before the item itself is
                                // added to ParentItem, so the item joins the tree with its
                                // children already in place.
                                item.Items.Add(item2);
                            }                         
                        }

                        // Registered under the shared 10000-offset key, which the TableResParam
                        // branch casts back to MeasParam to fill in attributes and results.
                        CommonData.Setting.MeasParamValues[param.id_Param] = setmeas;
                        ParentItem.Items.Add(item);

                        // Colours are set after adding, so item.Level reflects the item's depth
                        // when ColorItem is indexed; GetColorMeasParam then gets the int flag
                        // state and can override them.
                        item.BackColor = (Color)ColorItem[item.Level];
                        item.ForeColor = param.FontColor;
                        GetColorMeasParam(item, (int)param.curVal);

                        //выбор канала DTMF_Sym_Npp
                        if(setmeas.Signature == "DTMF_Sym_Npp")
                        {
                            // For a measurement whose signature is "DTMF_Sym_Npp", item 703 under
                            // the grandparent of this item is looked up and passed to
                            // CalculateDTMFTimer together with that id.
                            TreeListViewItem pi = treeListView1.GetItem(ParentItem.Parent, 703);
                            CalculateDTMFTimer(pi, 703);
                        }

                    }
                    else if (tbName == "TableResParam")
                    {
                        // таблица результатов измерений TableResParam
                        param.id_Param = Convert.ToInt32(r["ID"]) + 10000;
                        // Result rows are built only for measurements made visible in the
                        // TableMeasParam branch; any other row is skipped with no item and no
                        // lookup.
                        if (CommonData.Setting.VisibleMeasParam.Contains(param.id_Param))
                        {
                            param.id_measParam = Convert.ToInt32(r["ID_PARAM"]);
                            param.Dimension = r["DIMENSION"].ToString();
                            if (param.Dimension.Length > 0)
                            {
                                param.Name = r["NAME"].ToString() + "," + param.Dimension;
                            }
                            else
                            {
                                param.Name = r["NAME"].ToString();
                            }
                            param.id_Signal = Convert.ToInt32(r["ID_SIGNAL"]);
                            param.TypeEditor = EditorsTypes.Default;
                            param.Str_Delimiter = "=";
                            if (ParentItem != null)
                            {
                                param.id_Parent = ((TDataEx)ParentItem.Tag).id_Param;
                            }
                            else
                            {
                                param.id_Parent = -1;
                            }

                            if (r["MAX_VAL"].ToString().Length > 0)
                                param.maxVal =
                                    Convert.ToDouble(r["MAX_VAL"], Setting.cultureRus);

                            if (r["MIN_VAL"].ToString().Length > 0)
                                param.minVal =
                                    Convert.ToDouble(r["MIN_VAL"], Setting.cultureRus);

                            if (r["X_MAX_VAL"].ToString().Length > 0)
                                param.X_maxVal =
                                    Convert.ToDouble(r["X_MAX_VAL"], Setting.cultureRus);

                            if (r["X_MIN_VAL"].ToString().Length > 0)
                                param.X_minVal =
                                    Convert.ToDouble(r["X_MIN_VAL"], Setting.cultureRus);

                            param.AXIS_X_Dimension = r["AXIS_X_DIMENSION"].ToString();
                            param.AXIS_X_Name = r["AXIS_X_NAME"].ToString();
                            param.AXIS_X_Format = r["AXIS_X_FORMAT_VAL"].ToString();
                            param.Format_Param = r["FORMAT_VAL"].ToString();
                            param.Format_Param_Graph = Setting.ConvertStr(param.Format_Param, ".", "0", "#");

                            param.typeParam = Convert.ToInt32(r["TYPE_PARAM"]);
                  
                            // цикл по таблице параметров результатов измерения
                            string list_setting_params = r["LIST_RES_PARAMS"].ToString();

                            // очистить атрибуты существующих параметров
                            ((CommonData.MeasParam)CommonData.Setting.MeasParamValues[
                                param.id_Param]).List_Attr.Clear();

                            // List_Attr was just cleared and is rebuilt from LIST_RES_PARAMS keyed
                            // by list entry id, so the attributes always match the current result
                            // row, not an older load.
                            foreach (DataRow r2 in ds_Table_SetResMeasParam.Tables[
                                "Table_SetResMeasParam"].Rows)
                            {
                                int id_CycleParam = Convert.ToInt32(r2["ID_CYCLE_PARAM"]);

                                int pos = IndexOfParamId(list_setting_params,
                                    id_CycleParam.ToString());

                                if (pos >= 0)
                                {
                                    CommonData.MeasParam.Attr attr;
                                    attr.idx = id_CycleParam;

                                    // Same entry cutting as for settings: text up to the next ';',
                                    // unit between '[' and ']', format between '(' and ')', each
                                    // empty when absent; an entry with no ';' after it throws.
                                    string _dimension = list_setting_params.Substring(pos);
                                    int idx1 = _dimension.IndexOf(";");
                                    _dimension = _dimension.Substring(0, idx1);

                                    int start_dim = _dimension.IndexOf("[");
                                    idx1 = _dimension.IndexOf("]");

                                    if (start_dim > 0)
                                    {
                                        _dimension = _dimension.Substring(
                                            start_dim + 1, idx1 - start_dim - 1);
                                    }
                                    else
                                    {
                                        _dimension = "";
                                    }

                                    attr.dimension = _dimension;

                                    string _format = list_setting_params.Substring(pos);
                                    idx1 = _format.IndexOf(";");
                                    _format = _format.Substring(0, idx1);

                                    start_dim = _format.IndexOf("(");
                                    idx1 = _format.IndexOf(")");

                                    if (start_dim > 0)
                                    {
                                        _format = _format.Substring(
                                            start_dim + 1, idx1 - start_dim - 1);
                                    }
                                    else
                                    {
                                        _format = "";
                                    }
                                    attr.fmt = _format;

                                    attr.name = r2["NAME"].ToString();
                                    attr.delimiter = r2["STR_DELIMITER"].ToString();

                                    ((CommonData.MeasParam)CommonData.Setting.MeasParamValues[
                                         param.id_Param]).List_Attr[id_CycleParam] = attr;
                                }
                            }//foreach(DataRow r2 in ds_Table_SetResMeasParam

                            // получить результат
                            param.curRes = "";
                            string sTxt = "";
                            CommonData.Result res = new Result();

                            // GetResParam fills res for this parameter; the same object is stored
                            // on the MeasParam, so the child rows below and any chart read one
                            // shared result.
                            GetResParam(ref res, param);
                            ((CommonData.MeasParam)CommonData.Setting.MeasParamValues[
                                param.id_Param]).ResultValue = res;

                            // typeParam 2 expects Val to be an object array and 0 a float array;
                            // the first element is shown. Mask types show the fixed placeholder
                            // "[~~]", and other types leave the text empty.
                            switch (param.typeParam)
                            {
                                case 2:// строка
                                    sTxt = ((object[])res.Res.Val)[0].ToString();
                                    break;

                                case 0:
                                    // -1e+08 is the value the result arrays carry when no valid
                                    // measurement exists, shown as Setting.strNoMeters instead of
                                    // a number.
                                    if (((float[])res.Res.Val)[0] == -1e+08f)
                                    {	// ошибка преобразования
                                        sTxt = CommonData.Setting.strNoMeters;
                                    }
                                    else
                                    {
                                        if (param.Format_Param.IndexOf("{0:") > -1)
                                        {	// формат времени
                                            // A format containing "{0:" marks a time value, so the
                                            // float is rounded to the nearest whole number before
                                            // ConvertTime formats it: Math.Floor(12.5 + 0.5) gives
                                            // 13 and Math.Floor(12.4 + 0.5) gives 12.
                                            sTxt = ConvertTime.ConvertValue(param.Format_Param,
                                                (long)Math.Floor(((float[])res.Res.Val)[0] + 0.5));
                                        }
                                        else
                                        {
                                            sTxt = ((float[])res.Res.Val)[0].ToString(param.Format_Param,
                                                Setting.cultureRus);
                                        }
                                    }
                                    break;

                                case 1:
                                case 3:
                                case 4:
                                case 5:
                                    sTxt = "[~~]";
                                    break;
                            }//switch

                            param.curRes = sTxt;

                            // Only the first norm verdict is kept; it later decides whether the
                            // item gets the out-of-norm colours.
                            if (res.Res.Nrm != null)
                            {
                                param.curNorm = res.Res.Nrm[0];
                            }

                            // Result items use Caption and Value instead of Text, so the value can
                            // be shown apart from the name and delimiter.
                            item.Caption = param.Name + param.Str_Delimiter;
                            item.Value = Setting.ConvertToString(param.curRes);

                            // A second pass over Table_SetResMeasParam builds one child per
                            // attribute just stored, again in table row order, reusing sTxt for
                            // each child's text.
                            foreach (DataRow r2 in ds_Table_SetResMeasParam.Tables[
                                "Table_SetResMeasParam"].Rows)
                            {
                                int idx = Convert.ToInt32(r2["ID_CYCLE_PARAM"]);
                                if (((CommonData.MeasParam)CommonData.Setting.MeasParamValues[param.id_Param]).List_Attr.Contains(idx))
                                {
                                    CommonData.MeasParam.Attr attr =
                                        (CommonData.MeasParam.Attr)(
                                        ((CommonData.MeasParam)CommonData.Setting.MeasParamValues[param.id_Param]).
                                        List_Attr[idx]);

                                    TDataEx param2 = new TDataEx();
                                    param2.id_Norm = attr.idx;
                                    param2.Name = attr.name;
                                    param2.TypeEditor = EditorsTypes.Default;
                                    // Like the measurement children, result children share the
                                    // parent's id and are told apart by id_Norm.
                                    param2.id_Param = Convert.ToInt32(r["ID"]) + 10000;
                                    param2.id_measParam = Convert.ToInt32(r["ID_PARAM"]);
                                    param2.Dimension = attr.dimension;
                                    param2.Str_Delimiter = attr.delimiter;

                                    if (ParentItem != null)
                                    {
                                        param2.id_Parent = ((TDataEx)ParentItem.Tag).id_Param;
                                    }
                                    else
                                    {
                                        param2.id_Parent = -1;
                                    }

                                    // Each child starts with the no-value marker as its result;
                                    // none of the cases below replace it.
                                    param2.curRes = -1e+08f;

                                    if (attr.fmt != "")
                                    {
                                        param2.Format_Param = attr.fmt;
                                    }
                                    else
                                    {
                                        param2.Format_Param = param.Format_Param;
                                    }
                                    param2.Format_Param_Graph = param.Format_Param_Graph;

                                    param2.typeParam = param.typeParam;

                                    // The child's meaning comes from its list entry id: 84 and 85
                                    // show the norms saved by the measurement branch, the others
                                    // show statistics or verdicts taken from res.
                                    switch (param2.id_Norm)
                                    {
                                        case 84://норма - верхняя граница
                                            switch (param2.typeParam)
                                            {
                                                // Numeric norms go through decimal for formatting,
                                                // e.g. a stored "5" with format "0.00" shows 5.00
                                                // with the separator of Setting.cultureRus.
                                                case 0:
                                                    param2.curVal = ((CommonData.MeasParam)
                                                        CommonData.Setting.MeasParamValues[param.id_Param]).Norm_H;
                                                    sTxt = Convert.ToDecimal(param2.curVal, Setting.cultureRus).ToString(
                                                        param2.Format_Param, Setting.cultureRus);
                                                    break;

                                                case 1:
                                                case 3:
                                                case 4:
                                                case 5:
                                                    // For mask-type measurements the norm holds a TMASK,
                                                    // and its Name is shown.
                                                    TMASK _mask = (TMASK)((CommonData.MeasParam)
                                                        CommonData.Setting.MeasParamValues[param.id_Param]).Norm_H;
                                                    if(_mask!=null)
                                                    {
                                                        param2.curVal = _mask.Name;
                                                    }
                                                    sTxt = param2.curVal.ToString();
                                                    break;

                                                default:
                                                    param2.curVal = ((CommonData.MeasParam)
                                                        CommonData.Setting.MeasParamValues[param.id_Param]).Norm_H;
                                                    sTxt = param2.curVal.ToString();
                                                    break;
                                            }//switch(param2.typeParam)
                                            break;

                                        case 85://норма - нижняя граница
                                            switch (param2.typeParam)
                                            {
                                                case 0:
                                                    param2.curVal = ((CommonData.MeasParam)
                                                        CommonData.Setting.MeasParamValues[param.id_Param]).Norm_L;
                                                    sTxt = Convert.ToDecimal(param2.curVal, Setting.cultureRus).ToString(
                                                        param2.Format_Param, Setting.cultureRus);
                                                    break;

                                                case 1:
                                                case 3:
                                                case 4:
                                                case 5:
                                                    TMASK _mask = (TMASK)((CommonData.MeasParam)
                                                        CommonData.Setting.MeasParamValues[param.id_Param]).Norm_L;
                                                    if (_mask != null)
                                                    {
                                                        param2.curVal = _mask.Name;
                                                    }
                                                    sTxt = param2.curVal.ToString();
                                                    break;

                                                default:
                                                    param2.curVal = ((CommonData.MeasParam)
                                                        CommonData.Setting.MeasParamValues[param.id_Param]).Norm_L;
                                                    sTxt = param2.curVal.ToString();
                                                    break;
                                            }//switch(param2.typeParam)
                                            break;
                                            
                                        case 222://класс 
                                            // The class value is stored on the parent param;
                                            // -99999999 is the value marking no class, shown as
                                            // Setting.strNoMeters.
                                            param.curVal = res.Res.Class_All_R;
                                            if (res.Res.Class_All_R == -99999999)
                                            {
                                                sTxt = CommonData.Setting.strNoMeters;	// ошибка преобразования
                                            }
                                            else
                                            {
                                                sTxt = ((int)param.curVal).ToString(param2.Format_Param, CommonData.Setting.cultureRus);
                                            }
                                            break;

                                        case 507://дов. inupper
                                            // Statistics exist only for numeric measurements;
                                            // other types show "[~~]".
                                            if (param2.typeParam != 0)
                                            {
                                                sTxt = "[~~]";
                                                break;
                                            }

                                            // These statistics write into the parent's
                                            // param.curVal, not param2's, so after the loop
                                            // param.curVal holds whichever of them ran last in
                                            // table order.
                                            param.curVal = ((float[])res.Res.Dopusk_Up)[0];
                                            if ((float)param.curVal == -1e+08f)
                                            {	// ошибка преобразования
                                                sTxt = CommonData.Setting.strNoMeters;
                                            }
                                            else
                                            {
                                                sTxt = ((float)param.curVal).ToString(param2.Format_Param,
                                                    Setting.cultureRus);
                                            }
                                            break;

                                        case 509://дов. inlower
                                            if (param2.typeParam != 0)
                                            {
                                                sTxt = "[~~]";
                                                break;
                                            }
                                            param.curVal = ((float[])res.Res.Dopusk_Dn)[0];
                                            if ((float)param.curVal == -1e+08f)
                                            {	// ошибка преобразования
                                                sTxt = CommonData.Setting.strNoMeters;
                                            }
                                            else
                                            {
                                                sTxt = ((float)param.curVal).ToString(param2.Format_Param,
                                                    Setting.cultureRus);
                                            }
                                            break;

                                        case 241:// мат. ожидание

                                            if (param2.typeParam != 0)
                                            {
                                                sTxt = "[~~]";
                                                break;
                                            }

                                            param.curVal = ((float[])res.Res.MO)[0];
                                            if ((float)param.curVal == -1e+08f)
                                            {	// ошибка преобразования
                                                sTxt = CommonData.Setting.strNoMeters;
                                            }
                                            else
                                            {
                                                sTxt = ((float)param.curVal).ToString(param2.Format_Param,
                                                    Setting.cultureRus);
                                            }
                                            break;

                                        case 242:// СКО
                                            if (param2.typeParam != 0)
                                            {
                                                sTxt = "[~~]";
                                                break;
                                            }

                                            param.curVal = ((float[])res.Res.SKO)[0];
                                            if ((float)param.curVal == -1e+08f)
                                            {	// ошибка преобразования
                                                sTxt = CommonData.Setting.strNoMeters;
                                            }
                                            else
                                            {
                                                sTxt = ((float)param.curVal).ToString(param2.Format_Param,
                                                     Setting.cultureRus);
                                            }
                                            break;

                                        case 238:// норма общая
                                            param.curVal = res.Res.Nrm_All;
                                            sTxt = CommonData.Setting.strNoMeters;

                                            // The overall verdict shows Setting.strnorma for IN,
                                            // Setting.strNOnorma for OUT, and Setting.strNoMeters
                                            // for any other value.
                                            if (res.Res.Nrm_All == CommonData.NORM.IN)
                                            {
                                                sTxt = CommonData.Setting.strnorma;
                                            }
                                            else if (res.Res.Nrm_All == CommonData.NORM.OUT)
                                            {
                                                sTxt = CommonData.Setting.strNOnorma;
                                            }
                                            // item.Value was already set from the earlier curRes,
                                            // so this changes only the stored param.curRes, not
                                            // the shown value.
                                            param.curRes = sTxt;
                                            break;

                                        case 239:// норма общая расчетная
                                            param.curVal = res.Res.Nrm_All_R;
                                            sTxt = CommonData.Setting.strNoMeters;

                                            if (res.Res.Nrm_All_R == CommonData.NORM.IN)
                                            {
                                                sTxt = CommonData.Setting.strnorma;
                                            }
                                            else if (res.Res.Nrm_All_R == CommonData.NORM.OUT)
                                            {
                                                sTxt = CommonData.Setting.strNOnorma;
                                            }
                                            param.curRes = sTxt;
                                            break;

                                        case 240://rezult
                                            break;


                                        default:
                                            break;
                                    }//switch(param2.id_Norm)

                                    TreeListViewItem item2 = new TreeListViewItem();
                                    if (attr.dimension != "")
                                    {
                                        item2.Text = param2.Name + ","
                                            + attr.dimension + param2.Str_Delimiter + sTxt;
                                    }
                                    else
                                    {
                                        item2.Text = param2.Name
                                            + param2.Str_Delimiter + sTxt;
                                    }

                                    item2.Tag = param2;
                                    item.Items.Add(item2);
                                }
                            }//foreach(DataRow r2 in ds_Table_SetResMeasParam

                            // обновить график в списке в соответствии с id
                            // параметра измерения
                            #region UpdateChart1

                            string key = CommonData.Setting.curParamValues + "_" +
                                param.id_Signal + "_" + param.id_measParam;

                            // Charts are keyed by current parameter set, signal id and measurement
                            // id, e.g. "A_7_12"; an open chart for this measurement gets the new
                            // param, updates its mask and repaints, and a closed one is left
                            // alone.
                            if (CommonData.Setting.ChartForms.ContainsKey(key))
                            {
                                ChartForm cf = (ChartForm)CommonData.Setting.ChartForms[key];
                                param.chart_form = cf;
                                cf.d_Charting = param;
                                cf.UpdateMaskOnChart();
                                cf.fastChart1.RepaintDrawRegion();
                            }
                            #endregion

                            // Result items take their parent's colour, like measurement items.
                            param.FontColor = ParentItem.ForeColor;
                            item.Tag = param;
                            ParentItem.Items.Add(item);
                            //выход за нижнюю границу
                            if (param.curNorm == CommonData.NORM.OUT)
                            {
                                // A result whose first norm verdict is OUT gets the break colours;
                                // any other verdict, including none, gets the normal colour.
                                item.ForeColor = CommonData.Setting.BreakClr;
                                item.BackColor = CommonData.Setting.BackBreakClr;
                            }
                            else
                            {
                                item.ForeColor = param.FontColor;
                                // Results use the ColorItem entry two levels deeper than their
                                // own, so their background differs from the measurement items at
                                // the same depth.
                                item.BackColor = (Color)ColorItem[item.Level + 2];
                            }
                        }
                    }

                }
            }//foreach(DataRow dr in ds.Tables[tbName].Rows)
        }

        /// <summary>
        /// Returns the position of id as a whole token in list, or -1 if it never appears as one.
        /// For list "12;112[mm](0.00);" and id "11", the match at 3 starts after ';' but is
        /// followed by the digit '2', so the search goes on and returns -1; id "12" returns 0, and
        /// id "2" at 1 is rejected because '1' precedes it.
        /// </summary>
        private static int IndexOfParamId(string list, string id)
        {
            int pos = list.IndexOf(id);
            while (pos >= 0)
            {
                int end = pos + id.Length;
                // A token must start the list or follow ';' or whitespace, so matches inside a
                // unit or format, such as "(0.12)", are rejected because '(' or '.' comes before
                // them.
                bool startOk = pos == 0 || list[pos - 1] == ';' || Char.IsWhiteSpace(list[pos - 1]);
                // Only a digit after the match rejects it, so "84[V]" and "84;" both accept id 84
                // while "845" does not.
                bool endOk = end >= list.Length || !Char.IsDigit(list[end]);
                if (startOk && endOk)
                {
                    return pos;
                }
                // Searching again from one past the rejected match lets a later or overlapping
                // occurrence still be found; each step moves forward, so the loop always ends.
                pos = list.IndexOf(id, pos + 1);
            }
            return -1;
        }

    }//class Form1
}//namespace TreeListControl_PDA
