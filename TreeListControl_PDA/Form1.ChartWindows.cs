/*
 * Builds chart "masks" (curves made of X/Y point lists) and attaches them to a parameter's upper
 * or lower norm. It also opens, reuses, lays out and closes the chart panels, and rebuilds the
 * signal, result and visibility lists that drive the measuring cycle. Open charts live in
 * Setting.ChartForms under a key of the form cycle_signal_param, and each new chart adds an item
 * to Menu_Window. ChartForm_Closing removes the entry and the menu item again. In portrait mode
 * the chart panels are stacked under treeListView1, which shrinks to make room. In landscape mode
 * they are stacked to the right of panel_base by SetSizeChartForm, in creation order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using API = System.Runtime.InteropServices.API;

using CommonData;
using SQLiteEngine;
using TreeListControl_PDA;

namespace TreeListControl_PDA
{
    public partial class Form1 : Form
    {
        #region Структура: изменение структуры TDataEx
        // изменение структуры RangeValues
        void SetMaskToParamFromDB(string str_id_mask, DataStruct.TDataEx d1, MeasParam cfg, ref string def_val1)
        {
            // The raw id list is kept as the parameter's current value, so curVal holds the id
            // string and not the mask name.
            d1.curVal = str_id_mask;

            ArrayList arr_s = new ArrayList();
            // Splits the id string into separate entries; each entry is parsed and queried on its
            // own below.
            Setting.GetArrValFromStr(str_id_mask, arr_s);

            string str;
            System.Data.DataSet ds = new System.Data.DataSet();
            // The same DataSet and table name are used for every id, and rows are read from that
            // table after each query.
            string GetMask_str = "GetMask";

            d1.ListValues.Clear();
            string Mask_name = "";
            string Mask_id = "";
            // Mask_point_cnt counts rows across all ids, not per id, and is passed to
            // CreateSumMask as the running index of the row being merged.
            int Mask_point_cnt = 0;
            int sz_mask = 0;
            // The arrays start empty; they and sz_mask are passed by ref so that CreateSumMask can
            // replace and grow them as rows are merged.
            float[] Mask_X = new float[sz_mask];
            float[] Mask_Y = new float[sz_mask];

            for (int i = 0; i < arr_s.Count; i++)
            {
                long mask_id_val;
                // Entries that are null or not a whole number are skipped, so the SQL below only
                // ever has digits spliced into it.
                if (arr_s[i] == null || !long.TryParse(arr_s[i].ToString(), out mask_id_val)) continue;

                // Reads the name, id, point count and X/Y arrays of one mask; the id is formatted
                // with the invariant culture so it has no group separators.
                str = " SELECT " +
                    "Table_MASK.NAME, " +
                    "Table_MASK.ID_MASK, " +
                    "Table_MASK.CNT_POINT, " +
                    "Table_MASK.ARR_X, " +
                    "TABLE_MASK.ARR_Y " +
                    " FROM TABLE_MASK WHERE TABLE_MASK.ID_MASK=" + mask_id_val.ToString(System.Globalization.CultureInfo.InvariantCulture);

                StatementParser.ReturnResults(str, ref ds, GetMask_str);


                foreach (System.Data.DataRow dr in ds.Tables[GetMask_str].Rows)
                {
                    // Each row is merged into the running Mask_X/Mask_Y arrays, and the ref name
                    // and id arrive here from CreateSumMask.
                    Setting.CreateSumMask(Mask_point_cnt, dr,
                        ref Mask_name,
                        ref Mask_id,
                        ref Mask_X,
                        ref Mask_Y,
                        ref sz_mask);
                    Mask_point_cnt += 1;
                }
            }


            // Joins the merged points into two strings in which each value is followed by ';'. For
            // X values {1, 2} formatted with Setting.cultureRus this gives "1;2;". The same
            // culture is then handed to TMASK together with these strings.
            string masks_X = "";
            string masks_Y = "";
            for (int i = 0; i < sz_mask; i++)
            {
                masks_X = masks_X + Mask_X[i].ToString(Setting.cultureRus) + ";";
                masks_Y = masks_Y + Mask_Y[i].ToString(Setting.cultureRus) + ";";
            }

            // Формируем для РАСЧЕТА
            NewPocketControls.TMASK new_mask = new NewPocketControls.TMASK(Mask_name, masks_X, masks_Y, sz_mask, Color.Red, true,
                Setting.cultureRus);
            // Запоминаем элемент в СПИСКЕ
            DataStruct.List_id new_id = new DataStruct.List_id(Mask_name, Mask_id, new_mask);
            // Exactly one List_id is added, holding the merged mask under the last name and id set
            // by CreateSumMask, even when no id produced any rows.
            d1.ListValues.Add(new_id);

            if (d1.ListValues.Count > 0)
            {
                // Дефолтное значение  маски Всегда равно первому элементу
                DataStruct.List_id new_id_id = null;
                new_id_id = (DataStruct.List_id)d1.ListValues[0];
                // The caller's default value becomes the name of the first (here the only) list
                // entry.
                def_val1 = new_id_id.s_NAME;

                // Присваиваем текущей НОРМЕ - выбранное значение (если выбран НОМЕР НОРМЫ)
                switch (d1.id_Norm)
                {
                    // Norm 84 makes the mask the upper norm: it is drawn light blue and marked
                    // with Up_Mask = true.
                    case 84: // РАБ. ОЗВ
                        cfg.Norm_H = new_id_id.ObjMask;
                        // The full id list string, not a single id, is stored as the source of the
                        // upper norm.
                        cfg.list_Norm_H = str_id_mask;
                        if (cfg.Norm_H != null) ((NewPocketControls.TMASK)cfg.Norm_H).Color_Mask = Color.LightBlue;
                        if (cfg.Norm_H != null) ((NewPocketControls.TMASK)cfg.Norm_H).Up_Mask = true;
                        break;
                    case 85: // Р. НИЖ. ПР.
                        // Norm 85 makes the mask the lower norm: it is drawn light pink with
                        // Up_Mask = false. Any other id_Norm leaves cfg unchanged.
                        cfg.Norm_L = new_id_id.ObjMask;
                        cfg.list_Norm_L = str_id_mask;
                        if (cfg.Norm_L != null) ((NewPocketControls.TMASK)cfg.Norm_L).Color_Mask = Color.LightPink;
                        if (cfg.Norm_L != null) ((NewPocketControls.TMASK)cfg.Norm_L).Up_Mask = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Same result as SetMaskToParamFromDB, but the mask comes from a name, a point count and
        /// ready-made ';'-separated X/Y strings supplied by the caller instead of from the
        /// database.
        /// </summary>
        void SetMaskToParamFromArray(string str_id_mask, DataStruct.TDataEx d1, MeasParam cfg, ref string def_val1,
            string name,
            int Mask_point_cnt, string str_X, string str_Y)
        {
            // As in the database variant, the id string becomes the parameter's current value.
            d1.curVal = str_id_mask;


            // The list is cleared before the single new entry is added, so an earlier mask does
            // not remain as the default.
            d1.ListValues.Clear();
            string Mask_name = name;
            string Mask_id = str_id_mask;
            
            // The strings are passed to TMASK as given, together with Setting.cultureRus, so they
            // must already match the format TMASK parses.
            string masks_X = str_X;
            string masks_Y = str_Y;

            // Формируем для РАСЧЕТА
            NewPocketControls.TMASK new_mask = new NewPocketControls.TMASK(Mask_name, masks_X, masks_Y, Mask_point_cnt, Color.Red, true,
                Setting.cultureRus);
            // Запоминаем элемент в СПИСКЕ
            DataStruct.List_id new_id = new DataStruct.List_id(Mask_name, Mask_id, new_mask);
            // One entry is added, so the Count check below is met and the first element is this
            // mask.
            d1.ListValues.Add(new_id);

            if (d1.ListValues.Count > 0)
            {
                // Дефолтное значение  маски Всегда равно первому элементу
                DataStruct.List_id new_id_id = null;
                new_id_id = (DataStruct.List_id)d1.ListValues[0];
                // Returns the mask name to the caller as the default value.
                def_val1 = new_id_id.s_NAME;

                // Присваиваем текущей НОРМЕ - выбранное значение (если выбран НОМЕР НОРМЫ)
                switch (d1.id_Norm)
                {
                    case 84: // РАБ. ОЗВ
                        cfg.Norm_H = new_id_id.ObjMask;
                        // Unlike the database variant, the stored source is the list entry's i_ID
                        // rather than the raw input string.
                        cfg.list_Norm_H = new_id_id.i_ID;
                        if (cfg.Norm_H != null) ((NewPocketControls.TMASK)cfg.Norm_H).Color_Mask = Color.LightBlue;
                        if (cfg.Norm_H != null) ((NewPocketControls.TMASK)cfg.Norm_H).Up_Mask = true;
                        break;
                    case 85: // Р. НИЖ. ПР.
                        // Norm 85 is set up as the lower norm; other id_Norm values change
                        // nothing.
                        cfg.Norm_L = new_id_id.ObjMask;
                        cfg.list_Norm_L = new_id_id.i_ID;
                        if (cfg.Norm_L != null) ((NewPocketControls.TMASK)cfg.Norm_L).Color_Mask = Color.LightPink;
                        if (cfg.Norm_L != null) ((NewPocketControls.TMASK)cfg.Norm_L).Up_Mask = false;
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion

        #region ChangeParamValue,DblClicked
        /// <summary>
        /// Double-clicking applies the edit first. A chart or a results view is shown only for
        /// items whose parent's id_Parent is 6.
        /// </summary>
        private void treeListView1_DblClicked(object sender, SubItemEventArgs e)
        {
            this.ChangeParamValue(e.Item);
            // Top-level items have no parent and so never open a chart.
            if (e.Item.Parent == null) return;
            if ((int)((DataStruct.TDataEx)((ListViewItem)e.Item.Parent).Tag).id_Parent != 6) return;

            DataStruct.TDataEx d = (DataStruct.TDataEx)((ListViewItem)e.Item).Tag;
            // Swaps the tree item's data for the TDataEx held in Setting.MeasParamValues under the
            // same parameter id, so the chart works with the shared measurement record.
            d = (DataStruct.TDataEx)((MeasParam)Setting.MeasParamValues[(object)d.id_Param]).d;
            string key;
            // Builds the chart key, for example "2_5_17" for cycle 2, signal 5, measured parameter
            // 17. The same key is used in Setting.ChartForms.
            key = Setting.curParamValues.ToString() + "_" + d.id_Signal.ToString() + "_" + d.id_measParam.ToString();
            // ViewChart returns false for parameters it does not chart; those fall through to the
            // session results view instead.
            if (ViewChart(d, key, Setting.curParamValues))
            {
                // ViewChart has just stored or reused a form under this key, so the lookup finds
                // it.
                ChartForm chart_form = (ChartForm)Setting.ChartForms[key];
                chart_form.ViewTableGraph();
                // Для того, чтоб контрол перерисовал сам себя правильно
                chart_form.fastChart1.RepaintDrawRegion();
                // Lets pending paint messages run so the refreshed table and graph appear at once.
                Application.DoEvents();

            }
            else
            {
                // Non-chartable parameters (a norm is set, or the type or state rules reject them)
                // are shown as session results instead.
                ViewResultsSeans(d);
                
            }


        }
        #endregion

        #region Доп функции
        /// <summary>
        /// Shows the chart for d under key and returns true, or returns false when this parameter
        /// is not charted. An existing form is reused; otherwise a new one is created, placed and
        /// registered.
        /// </summary>
        bool ViewChart(DataStruct.TDataEx d, string key, int idx_CurrPos)
        {
            // Для текущих измерений - не запоминаем окна - ЭТО ВРЕМЯ ЗАНИМАЕТ
            if (d.id_Norm != -1) return false;
            // Параметры Режима МКУ - мы не должны запихивать в список - ТЕПЕРЬ БУДЕМ ПУСКАТЬ
            // Это Типы 1,2(Тип 2 не задействован в программе,3,4
            if (d.typeParam != 1 && d.typeParam != 3 && d.typeParam != 4 && d.typeParam != 5 && ((MeasParam)Setting.MeasParamValues[(object)d.id_Param]).State != 4) return false;

            // Reuse path: the form already exists for this cycle/signal/parameter. It is re-bound
            // to d, brought to the front and has its X range widened if needed.
            ChartForm chart_form = null;
            if (Setting.ChartForms.ContainsKey(key))
            {
                chart_form = (ChartForm)Setting.ChartForms[key];

                d.chart_form = chart_form;
                // d and the form point at each other so later updates reach the same chart.
                chart_form.d_Charting = d;

                chart_form.panel_Chart.BringToFront();


                // The message panel must stay above any chart that was brought forward.
                if (panel_Msg.Visible) panel_Msg.BringToFront();

  
                // Выясяем, не изменился ли максимум по Х и если надо - то обновляем панельку
                if (((Hashtable)Setting.arrMeasParamValues[idx_CurrPos])[(object)chart_form.d_Charting.id_Param] != null)
                {
                    MeasParam cfg_parametr =
                        (MeasParam)((Hashtable)Setting.arrMeasParamValues[idx_CurrPos])[(object)chart_form.d_Charting.id_Param];
                    if ((float[])cfg_parametr.ResultValue.Res.X != null)
                    {
                        // The last X sample is the largest X so far. If it is past the chart's
                        // Maximum_X, the X range is widened while the Y range comes from d.
                        if (chart_form.fastChart1.Maximum_X < ((float[])cfg_parametr.ResultValue.Res.X)[cfg_parametr.ResultValue.Res.sz_X - 1])
                        {
                            chart_form.fastChart1.SetMinMax(d.minVal, d.maxVal, d.inc, chart_form.fastChart1.Minimum_X,
                                ((float[])cfg_parametr.ResultValue.Res.X)[cfg_parametr.ResultValue.Res.sz_X - 1], chart_form.fastChart1.Increment_X);
                        }
                    }
                }

                // No new panel or menu item is created for a reused chart.
                return true;
            }

            Rectangle ch_bounds;
            // Portrait charts start with the full size of panel_base; landscape charts take the
            // width to the right of panel_base, less a 2-pixel gap.
            if (API.Resolution.bScreenPortrait)
            {
                ch_bounds =
                    new Rectangle(0, 0, panel_base.ClientSize.Width, panel_base.ClientSize.Height);
            }
            else
            {
                ch_bounds =
                    new Rectangle(0, 0, this.ClientSize.Width - panel_base.Bounds.Width - 2, panel_base.ClientSize.Height);
            }

            #region ChartForm create

            chart_form = new ChartForm(this, ch_bounds, d);
            chart_form.Closing += new System.ComponentModel.CancelEventHandler(ChartForm_Closing);
            // OrderCreate increases with every new form; SetSizeChartForm uses it to keep charts
            // in creation order.
            chart_form.OrderCreate = OrderChartForm++;
            // The form is registered before layout, so Setting.ChartForms.Count below already
            // includes it.
            Setting.ChartForms.Add(key, chart_form);
            chart_form.fastChart1.Format_X = d.AXIS_X_Format;
            chart_form.fastChart1.Format_Y = d.Format_Param_Graph;

            // Строим график
            if (API.Resolution.bScreenPortrait)
            {
                this.Controls.Add(chart_form.panel_Chart);
                if (Setting.ChartForms.Count > Setting.cnt_chart_forms)
                {
                    // Portrait charts are 38% of panel_base's height and stacked upward from its
                    // bottom. With height 200, bottom 220 and two charts, the height is 76 and the
                    // new top is 220 - 152 = 68. Past the limit, Count-1 is used, because the
                    // oldest chart is closed right after.
                    chart_form.panel_Chart.Bounds =
                        new Rectangle(0, (int)(panel_base.Bounds.Bottom - panel_base.ClientSize.Height * 0.38 * (Setting.ChartForms.Count - 1)),
                            panel_base.ClientSize.Width, (int)((double)panel_base.ClientSize.Height * 0.38));
                }
                else
                {

                    chart_form.panel_Chart.Bounds =
                        new Rectangle(0, (int)(panel_base.Bounds.Bottom - panel_base.ClientSize.Height * 0.38 * (Setting.ChartForms.Count)),
                            panel_base.ClientSize.Width, (int)((double)panel_base.ClientSize.Height * 0.38));
                }

                if (Setting.ChartForms.Count > Setting.cnt_chart_forms)
                {
                    // Too many charts: the oldest is closed. Otherwise the tree is shortened by
                    // one chart height for each open chart.
                    CloseFirstChart();
                }
                else
                {
                    treeListView1.Height = panel_base.ClientSize.Height - chart_form.panel_Chart.Height * Setting.ChartForms.Count;
                }

                if (treeListView1.SelectedItems.Count > 0)
                {
                    // Keeps the selected row on screen after the tree has shrunk.
                    treeListView1.EnsureVisible(treeListView1.SelectedItems[0]);
                }
                treeListView1.Update();

                chart_form.ConstructChart(d);
            }
            else
            {
                this.Controls.Add(chart_form.panel_Chart);
                // Landscape: all charts are re-laid out in creation order before any extra chart
                // is closed.
                this.SetSizeChartForm();
                // Позаботимся о количестве графиков на форме
                if (Setting.ChartForms.Count > Setting.cnt_chart_forms) CloseFirstChart();

                // Строим график
                chart_form.ConstructChart(d);
            }

            chart_form.fastChart1.GraphColorChart = d.FontColor;

            #endregion



            // The message panel is raised again, since the new chart panel was added on top of it.
            if (panel_Msg.Visible) panel_Msg.BringToFront();

            // Красим фон того параметра, который идет сейчас
            if (((Hashtable)Setting.arrMeasParamValues[idx_CurrPos])[(object)chart_form.d_Charting.id_Param] != null &&
                    Setting.MeasParamValuesRunning != null &&
                    idx_CurrPos == Setting.CurrentCycle && Setting.bStartScn)
            {
                MeasParam cfg = (MeasParam)((Hashtable)Setting.arrMeasParamValues[idx_CurrPos])[(object)chart_form.d_Charting.id_Param];
                if (cfg != null && cfg.id_Signal == GENERATOR.CurrentSignal) chart_form.panel1.BackColor = Setting.ActiveSignalClr;
            }
            

            // Выясяем, не изменился ли максимум по Х и если надо - то обновляем панельку
            if (((Hashtable)Setting.arrMeasParamValues[idx_CurrPos])[(object)chart_form.d_Charting.id_Param] != null)
            {
                MeasParam cfg_parametr =
                    (MeasParam)((Hashtable)Setting.arrMeasParamValues[idx_CurrPos])[(object)chart_form.d_Charting.id_Param];
                if ((float[])cfg_parametr.ResultValue.Res.X != null)
                {
                    if (chart_form.fastChart1.Maximum_X < ((float[])cfg_parametr.ResultValue.Res.X)[cfg_parametr.ResultValue.Res.sz_X - 1])
                    {
                        chart_form.fastChart1.SetMinMax(d.minVal, d.maxVal,d.inc, chart_form.fastChart1.Minimum_X,
                            ((float[])cfg_parametr.ResultValue.Res.X)[cfg_parametr.ResultValue.Res.sz_X - 1], chart_form.fastChart1.Increment_X);
                    }
                }
            }



            // Each new chart gets a Window menu entry captioned like the chart; ChartForm_Closing
            // finds it again by this same text.
            MenuItem RegimeImpOff = new MenuItem();
            RegimeImpOff.Text = chart_form.label_Caption.Text;
            RegimeImpOff.Click += new System.EventHandler(menuItem_Window_Click);
            this.Menu_Window.MenuItems.Add(RegimeImpOff);

            return true;
        }


        /// <summary>
        /// Lays out landscape chart panels in a column to the right of panel_base, ordered by
        /// OrderCreate, each with full remaining width and an equal share of the height.
        /// </summary>
        void SetSizeChartForm()
        {
            #region Создаем сортированный массив открытых окон
            // Insertion sort on OrderCreate: each form goes before the first one with a larger
            // order, or at the end. Orders 3, 1, 2 give [3], then [1,3], then [1,2,3].
            ArrayList arr_charts = new ArrayList();
            foreach(DictionaryEntry de in Setting.ChartForms)
            {
                int new_i = ((ChartForm)de.Value).OrderCreate;
                bool bNeedAdd = false;
                for (int j = 0; j < arr_charts.Count; j++)
                {
                    if (((ChartForm)arr_charts[j]).OrderCreate > new_i)
                    {
                        arr_charts.Insert(j, de.Value);
                        bNeedAdd = true;
                        break;
                    }
                }
                if(!bNeedAdd) arr_charts.Add(de.Value);
            }
            #endregion

            int pos = -1;
            // Over the limit, slices are sized by cnt_chart_forms rather than by the number of
            // open charts.
            if (Setting.ChartForms.Count > Setting.cnt_chart_forms)
            {
                for (int i = 0; i < arr_charts.Count; i++)
                {
                    ((ChartForm)arr_charts[i]).panel_Chart.Bounds =
                        new Rectangle(panel_base.Bounds.Right + 2, panel_base.Bounds.Top + panel_base.ClientSize.Height / Setting.cnt_chart_forms * (pos - 1),
                            this.ClientSize.Width - panel_base.Bounds.Width - 2, panel_base.ClientSize.Height / Setting.cnt_chart_forms);
                    ((ChartForm)arr_charts[i]).SetLabelFont();
                    pos += 1;
                }
            }
            else
            {
                for (int i = 0; i < arr_charts.Count; i++)
                {
                    // pos starts at -1 and is incremented first, so the first chart gets slot 0.
                    // With height 300 and three charts, tops are at +0, +100 and +200, each 100
                    // high.
                    pos += 1;
                    ((ChartForm)arr_charts[i]).panel_Chart.Bounds =
                        new Rectangle(panel_base.Bounds.Right + 2, panel_base.Bounds.Top + panel_base.ClientSize.Height / Setting.ChartForms.Count * pos,
                            this.ClientSize.Width - panel_base.Bounds.Width - 2, panel_base.ClientSize.Height / Setting.ChartForms.Count);
                    ((ChartForm)arr_charts[i]).SetLabelFont();
                }

            }
        }

        /// <summary>
        /// Handler for a chart form's size change; it re-lays out its contents and then repaints
        /// the whole drawing region.
        /// </summary>
        private void f_ClientSizeChanged(object sender, EventArgs e)
        {
            ((ChartForm)sender).ChangeSize();
            ((ChartForm)sender).fastChart1.RepaintAllDrawRegion();
        }

        /// <summary>
        /// Runs when a chart form closes. It drops the form from Setting.ChartForms, finishes the
        /// close if the form has not done so, re-lays out the remaining charts and removes the
        /// form's Window menu item.
        /// </summary>
        void ChartForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Setting.ChartForms.ContainsKey(((ChartForm)sender).key_Charting))
            {
                Setting.ChartForms.Remove(((ChartForm)sender).key_Charting);
            }
            // PrevCloseChart runs only when the form has not already marked itself closed.
            if (!((ChartForm)sender).bClosed) ((ChartForm)sender).PrevCloseChart();

            // Проверяем - есть ли окна ВООБЩЕ
            ChartForm first_chart = null;
            // Takes any remaining form only to read a chart panel height; it stays null when no
            // charts are left.
            foreach (DictionaryEntry de in Setting.ChartForms)
            {
                first_chart = (ChartForm)de.Value;
                break;
            }

            if (API.Resolution.bScreenPortrait)
            {
                int i = 0;
                // Portrait: the remaining panels are restacked upward from the bottom of
                // panel_base in enumeration order, one 38% slot each, closing the gap the closed
                // chart left.
                foreach (DictionaryEntry de in Setting.ChartForms)
                {
                    ((ChartForm)de.Value).panel_Chart.Top =
                        (int)(panel_base.Bounds.Bottom - panel_base.ClientSize.Height * 0.38 * (i + 1));
                    i++;
                }

                if (Setting.ChartForms.Count > 0)
                {
                    // The tree gives up one chart height per remaining chart. This relies on all
                    // portrait chart panels having the same height.
                    treeListView1.Height = panel_base.ClientSize.Height - first_chart.panel_Chart.Height * Setting.ChartForms.Count;
                }
                else
                {
                    bool bHelper = false;
                    int height = 0;
                    // With no charts left, the tree fills panel_base, minus the input panel when
                    // it is enabled, or else minus the battery panel when one exists.
                    bHelper = inputPanel1.Enabled;
                    height = inputPanel1.Bounds.Height;

                    if (bHelper)
                    {
                        treeListView1.Height = panel_base.ClientSize.Height - height;
                    }
                    else
                    {
                        if (batt_form != null) treeListView1.Height = panel_base.ClientSize.Height - ((BattForm)batt_form).panel_Batt.Height;
                        else treeListView1.Height = panel_base.ClientSize.Height;
                    }
                }
                treeListView1.Update();
            }
            else
            {
                // Позаботимся о размере окон
                this.SetSizeChartForm();
            }

            // Удаляем пуню меню
            string str_name = ((ChartForm)sender).label_Caption.Text;
            // Removes only the first menu item whose text equals the chart caption, so charts with
            // the same caption lose one item each.
            for (int i = 0; i < Menu_Window.MenuItems.Count; i++)
                if (Menu_Window.MenuItems[i].Text == str_name)
                {
                    this.Menu_Window.MenuItems.Remove(Menu_Window.MenuItems[i]);
                    break;
                }
            // Flushes pending layout and paint messages after the panels have moved.
            Application.DoEvents();
        }
        #endregion

        #region GetColorMeasParam, UpdateArrays, UpdateSignalArray, CheckActiveSignal, UpdateVisibleArray
        /// <summary>
        /// Sets an item's text color from its parent's data and Val. The two checks are
        /// independent, so for a class-accuracy parent the second one decides.
        /// </summary>
        public void GetColorMeasParam(TreeListViewItem Item, int Val)
        {
            // In measurement lists of kind 1 or 4, Val 1 marks a hidden parameter, shown gray;
            // otherwise the parent's font color is used.
            if (((DataStruct.TDataEx)((ListViewItem)Item.Parent).Tag).bMeasList == 1 ||
                ((DataStruct.TDataEx)((ListViewItem)Item.Parent).Tag).bMeasList == 4)
            {
                if (Val == 1) // невидимый параметр
                {
                    Item.ForeColor = System.Drawing.Color.DarkGray;
                }
                else
                {
                    Item.ForeColor = ((DataStruct.TDataEx)((ListViewItem)Item.Parent).Tag).FontColor;
                }
            }
            // Under the class-accuracy parameter the meaning is reversed: Val 0 is gray, and any
            // other value uses the item's own font color rather than the parent's.
            if (((DataStruct.TDataEx)((ListViewItem)Item.Parent).Tag).id_Param == (int)CONST_SIG_TYPES.CLASS_ACCURACY)
            {
                if (Val == 0)
                {
                    Item.ForeColor = System.Drawing.Color.DarkGray;
                }
                else
                {
                    Item.ForeColor = ((DataStruct.TDataEx)((ListViewItem)Item).Tag).FontColor;
                }
            }
        }

        /// <summary>
        /// Rebuilds the signal/result lists first and then the visible-parameter list.
        /// </summary>
        public void UpdateArrays()
        {
            this.UpdateSignalArray();
            this.UpdateVisibleArray();
        }

        /// <summary>
        /// Refreshes every open chart from its form's own MeasParamValues table. Charts whose
        /// parameter is gone or in state 1 are closed.
        /// </summary>
        public void Update_chart_forms()
        {
            // Forms to close are collected first, because ChartForm_Closing removes entries from
            // Setting.ChartForms and the collection must not change while it is being enumerated.
            ArrayList arr_del = new ArrayList();
            foreach (DictionaryEntry de in Setting.ChartForms)
            {
                ChartForm tmp_ch_form = (ChartForm)de.Value;
                CommonData.MeasParam cfg_parametr =
					(CommonData.MeasParam)tmp_ch_form.MeasParamValues[(object)tmp_ch_form.d_Charting.id_Param];
                if (cfg_parametr == null || cfg_parametr.State == 1)
                {
                    arr_del.Add(tmp_ch_form);
                }
                else
                {
                    tmp_ch_form.ViewTableGraph();
                    if ((float[])cfg_parametr.ResultValue.Res.X != null)
                    {
                        if (tmp_ch_form.fastChart1.Maximum_X < ((float[])cfg_parametr.ResultValue.Res.X)[cfg_parametr.ResultValue.Res.sz_X - 1])
                        {
                            // Only the X maximum is extended here, to the last sample, and the
                            // chart is repainted right away.
                            tmp_ch_form.fastChart1.SetMax_X(((float[])cfg_parametr.ResultValue.Res.X)[cfg_parametr.ResultValue.Res.sz_X - 1]);
                            tmp_ch_form.fastChart1.RepaintDrawRegion();
                            Application.DoEvents();
                        }
                    }
                }
            }
            // закрываем
            for (int i = 0; i < arr_del.Count; i++)
            {
                ((ChartForm)arr_del[i]).CloseChart();
            }
        }

        /// <summary>
        /// Closes every open chart, again collecting the forms first so that enumeration is not
        /// disturbed by the removals.
        /// </summary>
        public void Clear_chart_forms()
        {
            ArrayList arr_del = new ArrayList();
            foreach (DictionaryEntry de in Setting.ChartForms)
            {
                ChartForm tmp_ch_form = (ChartForm)de.Value;
                arr_del.Add(tmp_ch_form);
            }
            // закрываем
            for (int i = 0; i < arr_del.Count; i++)
            {
                ((ChartForm)arr_del[i]).CloseChart();
            }
        }

        /// <summary>
        /// Closes every chart whose key is not among the keys of list_param for the new cycle.
        /// </summary>
        public void Update_chart_forms_cycle(Hashtable list_param)
        {
            ArrayList arr_del = new ArrayList();
            foreach (DictionaryEntry de in Setting.ChartForms)
            {
                ChartForm tmp_ch_form = (ChartForm)de.Value;
                // Если его нет в текущем цикле - то этот параметр тоже закрываем
                if (!list_param.ContainsKey(tmp_ch_form.key_Charting))
                {
                    // Keys rather than forms are collected, and each form is looked up again just
                    // before it is closed.
                    arr_del.Add(tmp_ch_form.key_Charting);
                }
            }

            // закрываем
            for (int i = 0; i < arr_del.Count; i++)
            {
                ((ChartForm)Setting.ChartForms[arr_del[i]]).CloseChart();
            }


        }

        /* 
            Цикл измерений построен на выбранных ПАРМЕТРАХ-СИГНАЛАХ, и РЕЗУЛЬТАТАХ
            Где Параметры-Сигналы - выбираются юзером
            А Результаты хардкодятся в ПРОГРАММЕ

            Например при измерениях модуля и фаз, мы не можем мерять другие результаты
            Выобок
            Возникла ошибка - нет выбранных результатов

            Нам необходимы такие массивы
            1. SignalValues - массив типа Параметр-Сигнал, по которому определяем Номер Сигнала
                для подачи на генератор
            2. ResultValues - массив типа Результатов, необходимы при формировании отчетов в тексте
                MyRes.cs
        */
        public void UpdateSignalArray()
        {
            // Both lists are rebuilt from scratch on every call.
            Setting.SignalValues.Clear();
            Setting.ResultValues.Clear();
            // Finds the SIGNALS node under the template item so its children can be scanned below.
            MeasSignalItemEdit = treeListView1.GetItem(TemplateItemEdit, (int)ImageMenuItemType.SIGNALS);
            
            if (MeasParamItemEdit != null)
            {
                // Each child of the parameter node goes into both lists with the same id.
                foreach (TreeListViewItem item in MeasParamItemEdit.Items)
                {
                    DataStruct.TDataEx d = (DataStruct.TDataEx)((ListViewItem)item).Tag;
                    Setting.SignalValues.Add(d.id_Param);

                    Setting.ResultValues.Add(d.id_Param);
                }
            }
            
			// Without a signals node only the parameter entries added above remain.
			if (MeasSignalItemEdit == null) return;

			foreach (TreeListViewItem item in MeasSignalItemEdit.Items)
			{
				DataStruct.TDataEx d = (DataStruct.TDataEx)((ListViewItem)item).Tag;
				// A signal counts only when it is of list kind 3 and its current value in
				// Setting.ParamValues converts to a non-zero integer, meaning it is switched on.
				if (d.bMeasList == 3 &&
					Setting.ParamValues[(object)d.id_Param] != null &&
					Convert.ToInt32(((DataStruct.TDataEx)Setting.ParamValues[(object)d.id_Param]).curVal) != 0)
				{
					Setting.SignalValues.Add(d.id_Param);
					foreach (TreeListViewItem new_item in item.Items)
					{
						DataStruct.TDataEx new_d = (DataStruct.TDataEx)((ListViewItem)new_item).Tag;
						// Of a signal's children, only those of list kind 1 are added as results.
						if (new_d.bMeasList == 1) Setting.ResultValues.Add(new_d.id_Param);
					}
				}
			}
        }

        /// <summary>
        /// Takes a signal and its result out of the lists when the signal's current value in
        /// Setting.ParamValues converts to 0. It expects the signal id to be present in that table.
        /// </summary>
        public void CheckActiveSignal(int id_signal, int id_result)
        {
            if (Convert.ToInt32(((DataStruct.TDataEx)Setting.ParamValues[(object)id_signal]).curVal) == 0)
            {
                Setting.SignalValues.Remove(id_signal);
                Setting.ResultValues.Remove(id_result);
            }
        }

        /// <summary>
        /// Rebuilds the list of visible parameters: every key in Setting.MeasParamValues whose
        /// State is greater than 1.
        /// </summary>
        public void UpdateVisibleArray()
        {
            Setting.VisibleMeasParam.Clear();
            foreach (DictionaryEntry de in Setting.MeasParamValues)
            {
                if (((MeasParam)de.Value).State > 1) Setting.VisibleMeasParam.Add(de.Key);
            }
        }
        #endregion



    }
}
