/*
 * Links tree-list parameter items to mask curves and to separate chart windows on the main form. A
 * mask is built either from database rows chosen by ID or from coordinate strings the caller
 * passes in. It is wrapped in one TMASK and stored on the measurement config as the upper norm
 * (id_Norm 84) or the lower norm (id_Norm 85). Double-clicking a parameter opens or reuses a
 * ChartForm stored in the shared Setting.ChartForms table under a key made from the parameter set,
 * signal and measurement IDs; each newly created chart also gets a Menu_Window entry, which the
 * Closing handler removes again. The remaining methods close charts whose parameters are no longer
 * measured and rebuild the shared signal, result and visible ID lists from the tree and the
 * measurement state.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices.API;
using CommonData;
using Generator;

namespace TreeListControl_PDA
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        #region Работа с базой данных

        /// <summary>
        /// Parses str_id_mask into IDs and queries TABLE_MASK once per numeric ID. Each returned
        /// row goes to CreateSumMask with a running row index, and that call updates the name, ID,
        /// point arrays and point count through ref. The accumulated points become one TMASK added
        /// as the only entry of d1.ListValues. If no rows are found, the mask still gets added,
        /// with zero points and an empty name.
        /// </summary>
        private void SetMaskToParamFromDB(string str_id_mask, DataStruct.TDataEx d1, CommonData.MeasParam cfg, ref string def_val1)
        {
            d1.curVal = str_id_mask;
            ArrayList ids = new ArrayList();
            CommonData.Setting.GetArrValFromStr(str_id_mask, ids);

            string query;
            DataSet ds = new DataSet();
            string table_name = "GetMask";
            d1.ListValues.Clear();

            string mask_name = "";
            string mask_id = "";
            int idx_mask = 0;
            int cnt_point = 0;
            // The arrays start with zero length; only CreateSumMask can replace them through ref,
            // so with no rows the formatting loop below does nothing.
            float[] arrX = new float[cnt_point];
            float[] arrY = new float[cnt_point];

            for (int i = 0; i < ids.Count; i++)
            {
                int id_mask;
                // Entries that do not parse as integers are skipped, so only the parsed integer is
                // ever concatenated into the query text.
                if (!int.TryParse(ids[i].ToString(), out id_mask))
                    continue;

                query = " SELECT Table_MASK.NAME, Table_MASK.ID_MASK, Table_MASK.CNT_POINT, Table_MASK.ARR_X, TABLE_MASK.ARR_Y  FROM TABLE_MASK WHERE TABLE_MASK.ID_MASK=" + id_mask.ToString();
                SQLiteEngine.StatementParser.ReturnResults(query, ref ds, table_name);
                foreach (DataRow row in ds.Tables[table_name].Rows)
                {
                    CommonData.Setting.CreateSumMask(idx_mask, row, ref mask_name, ref mask_id, ref arrX, ref arrY, ref cnt_point);
                    idx_mask++;
                }
            }

            string str_X = "";
            string str_Y = "";
            for (int i = 0; i < cnt_point; i++)
            {
                // Each coordinate is formatted with Setting.cultureRus and followed by ';'. For
                // example, two points give "x0;x1;" with a trailing separator, which is the form
                // passed to TMASK along with cnt_point.
                str_X = str_X + arrX[i].ToString(CommonData.Setting.cultureRus) + ";";
                str_Y = str_Y + arrY[i].ToString(CommonData.Setting.cultureRus) + ";";
            }

            // Red and true are initial values; the norm cases below overwrite Color_Mask and
            // Up_Mask for upper and lower norms.
            NewPocketControls.TMASK mask = new NewPocketControls.TMASK(mask_name, str_X, str_Y, cnt_point, Color.Red, true, CommonData.Setting.cultureRus);
            DataStruct.List_id list_item = new DataStruct.List_id(mask_name, mask_id, mask);
            d1.ListValues.Add(list_item);

            // Always true here, since one item was just added, so item is the mask built above and
            // def_val1 receives its name.
            if (d1.ListValues.Count > 0)
            {
                DataStruct.List_id item = (DataStruct.List_id)d1.ListValues[0];
                def_val1 = item.s_NAME;
                // 84 stores the mask as the upper norm (light blue, Up_Mask true) and 85 as the
                // lower norm (light pink, Up_Mask false). Any other id_Norm leaves cfg unchanged,
                // although def_val1 is still set.
                switch (d1.id_Norm)
                {
                    case 84:
                        cfg.Norm_H = item.ObjMask;
                        // The raw ID string is kept so the norm can be identified by the same list
                        // of mask IDs later.
                        cfg.list_Norm_H = str_id_mask;
                        if (cfg.Norm_H != null)
                        {
                            ((NewPocketControls.TMASK)cfg.Norm_H).Color_Mask = Color.LightBlue;
                            ((NewPocketControls.TMASK)cfg.Norm_H).Up_Mask = true;
                        }
                        break;
                    case 85:
                        cfg.Norm_L = item.ObjMask;
                        cfg.list_Norm_L = str_id_mask;
                        if (cfg.Norm_L != null)
                        {
                            ((NewPocketControls.TMASK)cfg.Norm_L).Color_Mask = Color.LightPink;
                            ((NewPocketControls.TMASK)cfg.Norm_L).Up_Mask = false;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Works like SetMaskToParamFromDB, but the points come straight from the caller's strings
        /// and count instead of the database. Here list_Norm_H and list_Norm_L are taken from the
        /// item's i_ID rather than from the argument.
        /// </summary>
        private void SetMaskToParamFromArray(string str_id_mask, DataStruct.TDataEx d1, CommonData.MeasParam cfg, ref string def_val1, string name, int Mask_point_cnt, string str_X, string str_Y)
        {
            d1.curVal = str_id_mask;
            d1.ListValues.Clear();

            NewPocketControls.TMASK mask = new NewPocketControls.TMASK(name, str_X, str_Y, Mask_point_cnt, Color.Red, true, CommonData.Setting.cultureRus);
            DataStruct.List_id list_item = new DataStruct.List_id(name, str_id_mask, mask);
            d1.ListValues.Add(list_item);

            if (d1.ListValues.Count > 0)
            {
                DataStruct.List_id item = (DataStruct.List_id)d1.ListValues[0];
                def_val1 = item.s_NAME;
                switch (d1.id_Norm)
                {
                    case 84:
                        cfg.Norm_H = item.ObjMask;
                        cfg.list_Norm_H = item.i_ID;
                        if (cfg.Norm_H != null)
                        {
                            ((NewPocketControls.TMASK)cfg.Norm_H).Color_Mask = Color.LightBlue;
                            ((NewPocketControls.TMASK)cfg.Norm_H).Up_Mask = true;
                        }
                        break;
                    case 85:
                        cfg.Norm_L = item.ObjMask;
                        cfg.list_Norm_L = item.i_ID;
                        if (cfg.Norm_L != null)
                        {
                            ((NewPocketControls.TMASK)cfg.Norm_L).Color_Mask = Color.LightPink;
                            ((NewPocketControls.TMASK)cfg.Norm_L).Up_Mask = false;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// ChangeParamValue runs for every double-clicked item. Charting continues only for items
        /// whose parent section has id_Parent 6.
        /// </summary>
        private void treeListView1_DblClicked(object sender, SubItemEventArgs e)
        {
            ChangeParamValue(e.Item);

            if (e.Item.Parent == null) // Выход, если дважды кликнули элемент верхнего уровня (разделы)
                return;

            if (((DataStruct.TDataEx)e.Item.Parent.Tag).id_Parent != 6)
                return;

            DataStruct.TDataEx d = (DataStruct.TDataEx)e.Item.Tag;
            // The tree item's Tag is replaced by the TDataEx held on the MeasParam for the same
            // id_Param, so the chart binds to the measurement's own data object.
            d = (DataStruct.TDataEx)((CommonData.MeasParam)CommonData.Setting.MeasParamValues[d.id_Param]).d;

            // Key format is parameter set, signal and measurement parameter joined by underscores.
            // For example, set 2, signal 5 and parameter 17 give "2_5_17"; the same key finds an
            // already open window.
            string key = CommonData.Setting.curParamValues + "_" + d.id_Signal + "_" + d.id_measParam;

            // On success the form is read back from ChartForms by key, its table and graph are
            // refreshed, and DoEvents lets the repaint happen at once.
            if (ViewChart(d, key, CommonData.Setting.curParamValues))
            {
                ChartForm chart_params = (ChartForm)CommonData.Setting.ChartForms[key];


                chart_params.ViewTableGraph();
                chart_params.fastChart1.RepaintDrawRegion();
                Application.DoEvents();

            }
            else  // График нельзя зарезервировать, отобразить таблицу результатов
                ViewResultsSeans(d);
        }

        /// <summary>
        /// Отображение графика в отдельном окне
        /// </summary>
        private bool ViewChart(DataStruct.TDataEx d, string key, int idx_CurrPos)
        {
            // Norm entries (id_Norm not -1) are never charted; a false result makes the caller
            // show the results table instead.
            if (d.id_Norm != -1)
                return false;

            // typeParam values 1, 3, 4 and 5 are accepted directly; any other type is accepted
            // only when its measurement State is 4.
            if (d.typeParam != 1 &&
                 d.typeParam != 3 &&
                 d.typeParam != 4 &&
                 d.typeParam != 5 &&
                 ((CommonData.MeasParam)CommonData.Setting.MeasParamValues[d.id_Param]).State != 4)
            {
                return false;
            }


            ChartForm chart_params = null;
            // Reusing an existing window rebinds it to d and brings it to front. It returns true
            // without adding another menu item.
            if (CommonData.Setting.ChartForms.ContainsKey(key))
            {
                chart_params = (ChartForm)CommonData.Setting.ChartForms[key];
                d.chart_form = chart_params;
                chart_params.d_Charting = d;
                chart_params.BringToFront();
                /////////////////////////////////////////////////////
                if (((Hashtable)CommonData.Setting.arrMeasParamValues[idx_CurrPos])[chart_params.d_Charting.id_Param] != null)
                {
                    CommonData.MeasParam cfg = (CommonData.MeasParam)((Hashtable)CommonData.Setting.arrMeasParamValues[idx_CurrPos])[chart_params.d_Charting.id_Param];
                    // Res.X[sz_X - 1] is the last measured X, and the axis is only widened, never
                    // narrowed. For example, with Maximum_X 10 and last X 12.5 the X range becomes
                    // Minimum_X..12.5 with the same increment, and Y is reset from d.
                    if (cfg.ResultValue.Res.X != null && chart_params.fastChart1.Maximum_X < cfg.ResultValue.Res.X[cfg.ResultValue.Res.sz_X - 1])
                    {
                        chart_params.fastChart1.SetMinMax(d.minVal, d.maxVal, d.inc, chart_params.fastChart1.Minimum_X, cfg.ResultValue.Res.X[cfg.ResultValue.Res.sz_X - 1], chart_params.fastChart1.Increment_X);
                    }
                }
                /////////////////////////////////////////////////////
                return true;
            }

            // Caps the number of open chart windows at cnt_chart_forms; at the cap the user is
            // warned and false is returned.
            if (CommonData.Setting.ChartForms.Count >= CommonData.Setting.cnt_chart_forms)
            {
                MessageBox.Show("Открыто много графиков!\nЗакройте лишние графики!", "Внимание!");
                return false;
            }

            Rectangle rBounds;
            // Width of the area to the right of panel_base, but never less than idxWindow.
            int width = this.ClientSize.Width - panel_base.Bounds.Width - 2;
            if (width < idxWindow)
                width = idxWindow;
            rBounds = new Rectangle(0, 0, width, this.panel_base.ClientSize.Height);
            chart_params = new ChartForm(this, rBounds, d);
            // The Closing handler is attached before the form enters ChartForms, so every
            // registered chart removes its own key and menu item on close.
            chart_params.Closing += new CancelEventHandler(ChartForm_Closing);
            // A rising creation number; SetSizeChartForm sorts windows by it to keep their
            // stacking order stable.
            chart_params.OrderCreate = OrderChartForm++;
            CommonData.Setting.ChartForms.Add(key, chart_params);
            chart_params.fastChart1.Format_X = d.AXIS_X_Format;
            chart_params.fastChart1.Format_Y = d.Format_Param_Graph;

            chart_params.ClientSizeChanged += new EventHandler(f_ClientSizeChanged);
            chart_params.FormBorderStyle = FormBorderStyle.Sizable;


            APIsUser32.GetSystemMetrics(APIsEnums.SystemMetricsCodes.SM_CXVSCROLL);

            int chart_width = this.ClientSize.Width - panel_base.Bounds.Width - 5;
            if (chart_width < idxWindow)
                chart_width = idxWindow;
            // Initial bounds put the chart right of panel_base in its lower half. After Show, Top
            // and Left are overwritten.
            chart_params.Bounds = new Rectangle(panel_base.Bounds.Right + 2, this.panel_base.Bounds.Top + this.panel_base.ClientSize.Height / 2, chart_width, this.panel_base.ClientSize.Height / 2 - 5);


            chart_params.ConstructChart(d);

            chart_params.Show();
            // Windows alternate between two rows by count. The first chart (count 1) gets Top 0
            // and the second gets half the panel height, then the pattern repeats.
            chart_params.Top = ((CommonData.Setting.ChartForms.Count - 1) % 2) * this.panel_base.ClientSize.Height / 2;
            chart_params.Left = 0;
            chart_params.label_Caption.Visible = false;

            // The panel is highlighted only when the chart's parameter belongs to the cycle now
            // running (a scan is started and idx_CurrPos equals CurrentCycle) and its signal is
            // the generator's current one.
            if (((Hashtable)CommonData.Setting.arrMeasParamValues[idx_CurrPos])[chart_params.d_Charting.id_Param] != null &&
                CommonData.Setting.MeasParamValuesRunning != null &&
                idx_CurrPos == CommonData.Setting.CurrentCycle &&
                CommonData.Setting.bStartScn)
            {
                CommonData.MeasParam cfg_param = (CommonData.MeasParam)((Hashtable)CommonData.Setting.arrMeasParamValues[idx_CurrPos])[chart_params.d_Charting.id_Param];
                if (cfg_param != null && cfg_param.id_Signal == GENERATOR.CurrentSignal)
                    chart_params.panel1.BackColor = CommonData.Setting.ActiveSignalClr;
            }
            /////////////////////////////////////////////////////
            if (((Hashtable)CommonData.Setting.arrMeasParamValues[idx_CurrPos])[chart_params.d_Charting.id_Param] != null)
            {
                CommonData.MeasParam cfg = (CommonData.MeasParam)((Hashtable)CommonData.Setting.arrMeasParamValues[idx_CurrPos])[chart_params.d_Charting.id_Param];
                if (cfg.ResultValue.Res.X != null && chart_params.fastChart1.Maximum_X < cfg.ResultValue.Res.X[cfg.ResultValue.Res.sz_X - 1])
                {
                    chart_params.fastChart1.SetMinMax(d.minVal, d.maxVal, d.inc, chart_params.fastChart1.Minimum_X, cfg.ResultValue.Res.X[cfg.ResultValue.Res.sz_X - 1], chart_params.fastChart1.Increment_X);
                }
            }
            /////////////////////////////////////////////////////
            MenuItem menu_item = new MenuItem();
            // The menu text equals the caption, and ChartForm_Closing finds the item by that text,
            // so captions must stay unchanged and distinct.
            menu_item.Text = chart_params.label_Caption.Text;
            menu_item.Click += new System.EventHandler(this.menuItem_Window_Click);
            this.Menu_Window.MenuItems.Add(menu_item);

            return true;
        }

        /// <summary>
        /// Stacks the chart panels vertically in creation order. An insertion sort on OrderCreate
        /// builds the ordered list, then each panel_Chart gets a full-width slot of equal height.
        /// </summary>
        private void SetSizeChartForm()
        {
            ArrayList arr = new ArrayList();
            int order;
            bool bFoundPos;
            int i = 0;

            /////////////////////
            foreach (DictionaryEntry d in CommonData.Setting.ChartForms)
            {
                order = ((ChartForm)d.Value).OrderCreate;
                bFoundPos = false;
                for (i = 0; i < arr.Count; i++)
                {
                    // Inserting before the first larger OrderCreate keeps arr ascending; windows
                    // with equal numbers keep the order the Hashtable enumerates them.
                    if (((ChartForm)arr[i]).OrderCreate > order)
                    {
                        arr.Insert(i, d.Value);
                        bFoundPos = true;
                        break;
                    }
                }

                if (!bFoundPos)
                    arr.Add(d.Value);
            }
            /////////////////////
            int i_idx = -1;
            // When there are more windows than cnt_chart_forms, slot height is based on the
            // configured limit instead of the window count.
            if (CommonData.Setting.ChartForms.Count > CommonData.Setting.cnt_chart_forms)
            {
                for (i = 0; i < arr.Count; i++)
                {
                    ((ChartForm)arr[i]).panel_Chart.Bounds = new Rectangle(panel_base.Bounds.Right + 2, this.panel_base.Bounds.Top + this.panel_base.ClientSize.Height / CommonData.Setting.cnt_chart_forms * (i_idx - 1), this.ClientSize.Width - panel_base.Bounds.Width - 2, (this.panel_base.ClientSize.Height) / CommonData.Setting.cnt_chart_forms);
                    ((ChartForm)arr[i]).SetLabelFont();
                    i_idx++;
                }

                return;
            }

            // Normal case: each slot is panel height divided by the count, using integer division.
            // For example, height 300 with 3 charts gives tops 0, 100 and 200 from the panel top,
            // each 100 high.
            for (i = 0; i < arr.Count; i++)
            {
                i_idx++;
                ((ChartForm)arr[i]).panel_Chart.Bounds = new Rectangle(panel_base.Bounds.Right + 2, this.panel_base.Bounds.Top + this.panel_base.ClientSize.Height / CommonData.Setting.ChartForms.Count * i_idx, this.ClientSize.Width - panel_base.Bounds.Width - 2, (this.panel_base.ClientSize.Height) / CommonData.Setting.ChartForms.Count);
                ((ChartForm)arr[i]).SetLabelFont();
            }
        }

        /// <summary>
        /// Изменение размера отдельного окна с графиком
        /// </summary>
        private void f_ClientSizeChanged(object sender, EventArgs e)
        {
            ((ChartForm)sender).ChangeSize();
            ((ChartForm)sender).fastChart1.RepaintAllDrawRegion();
        }

        /// <summary>
        /// Удаление отдельнывх окон с графиками
        /// </summary>
        private void ChartForm_Closing(object sender, CancelEventArgs e)
        {
            // When the MDI parent is closing, the table and menu are left as they are. Casting e
            // to FormClosingEventArgs fails if another CancelEventArgs type arrives.
            if (((FormClosingEventArgs)e).CloseReason == System.Windows.Forms.CloseReason.MdiFormClosing)
                return;

            if (CommonData.Setting.ChartForms.ContainsKey(((ChartForm)sender).key_Charting))
            {
                CommonData.Setting.ChartForms.Remove(((ChartForm)sender).key_Charting);
            }
            // PrevCloseChart is called only for charts not already flagged bClosed.
            if (!((ChartForm)sender).bClosed)
            {
                ((ChartForm)sender).PrevCloseChart();
            }

            string str = ((ChartForm)sender).label_Caption.Text;

            // Removes only the first menu item whose text matches the caption.
            for (int i = 0; i < Menu_Window.MenuItems.Count; i++)
            {
                if (Menu_Window.MenuItems[i].Text == str)
                {
                    Menu_Window.MenuItems.Remove(Menu_Window.MenuItems[i]);
                    break;
                }
            }
            Application.DoEvents();
        }
        #endregion

        /// <summary>
        /// Grays out an item from Val. Under a parent with bMeasList 1 or 4, Val 1 means gray,
        /// otherwise the parent's font colour. Under a parent with id_Param 14, Val 0 means gray,
        /// otherwise the item's own colour. If both apply, the second rule wins. Item.Parent must
        /// not be null.
        /// </summary>
        public void GetColorMeasParam(TreeListViewItem Item, int Val)
        {
            if (((DataStruct.TDataEx)Item.Parent.Tag).bMeasList == 1 ||
                 ((DataStruct.TDataEx)Item.Parent.Tag).bMeasList == 4)
            {
                int i = Val;
                if (i == 1)
                    Item.ForeColor = System.Drawing.Color.DarkGray;
                else
                    Item.ForeColor = ((DataStruct.TDataEx)Item.Parent.Tag).FontColor;
            }

            if (((DataStruct.TDataEx)Item.Parent.Tag).id_Param == 14)
            {
                int i = Val;
                if (i == 0)
                    Item.ForeColor = System.Drawing.Color.DarkGray;
                else
                    Item.ForeColor = ((DataStruct.TDataEx)Item.Tag).FontColor;
            }
        }

        public void UpdateArrays()
        {
            // Signal and result lists are rebuilt first, then the visible list from the
            // measurement states.
            UpdateSignalArray();
            UpdateVisibleArray();
        }

        /// <summary>
        /// Refreshes open charts after a cycle. Charts whose parameter is missing or has State 1
        /// are collected and closed after the loop, because a Hashtable throws if changed while
        /// being enumerated.
        /// </summary>
        public void Update_chart_forms()
        {
            ArrayList arr = new ArrayList();

            ChartForm chart_form;
            CommonData.MeasParam cfg;
            foreach (DictionaryEntry d in CommonData.Setting.ChartForms)
            {
                chart_form = (ChartForm)d.Value;
                cfg = (CommonData.MeasParam)CommonData.Setting.MeasParamValues[chart_form.d_Charting.id_Param];

                // графики измерения, которых не велись за предыдущий цикл - добавляем в remove
                if (cfg == null || cfg.State == 1)
                {
                    arr.Add(chart_form);
                    continue;
                }

                chart_form.ViewTableGraph();
                // Only widens X to the last measured value, then repaints and pumps messages so
                // the change shows immediately.
                if (cfg.ResultValue.Res.X != null && chart_form.fastChart1.Maximum_X < cfg.ResultValue.Res.X[cfg.ResultValue.Res.sz_X - 1])
                {
                    chart_form.fastChart1.SetMax_X(cfg.ResultValue.Res.X[cfg.ResultValue.Res.sz_X - 1]);
                    chart_form.fastChart1.RepaintDrawRegion();
                    Application.DoEvents();
                }

            }
            // удаление запросов на графики
            for (int k = 0; k < arr.Count; k++)
            {
                ((ChartForm)arr[k]).CloseChart();
            }
        }

        /// <summary>
        /// Closes every open chart, collecting them first so ChartForms is not changed during
        /// enumeration.
        /// </summary>
        public void Clear_chart_forms()
        {
            ArrayList arr = new ArrayList();

            ChartForm chart_form;
            foreach (DictionaryEntry d in CommonData.Setting.ChartForms)
            {
                chart_form = (ChartForm)d.Value;
                arr.Add(chart_form);
            }

            // удаление запросов на графики
            for (int k = 0; k < arr.Count; k++)
            {
                ((ChartForm)arr[k]).CloseChart();
            }
        }

        /// <summary>
        /// list_param is keyed like ChartForms; any chart whose key is absent from it is closed
        /// after the scan.
        /// </summary>
        public void Update_chart_forms_cycle(Hashtable list_param)
        {
            ArrayList arr = new ArrayList();

            ChartForm chart_form;
            foreach (DictionaryEntry d in CommonData.Setting.ChartForms)
            {
                chart_form = (ChartForm)d.Value;
                if (!list_param.ContainsKey(chart_form.key_Charting)) // графики измерения, которых не велись за предыдущий цикл - добавляем в remove
                    arr.Add(chart_form.key_Charting);
            }

            // удаление запросов на графики
            for (int k = 0; k < arr.Count; k++)
            {
                ((ChartForm)CommonData.Setting.ChartForms[arr[k]]).CloseChart();
            }
        }

        /// <summary>
        /// Rebuilds SignalValues and ResultValues from the tree. Every child of MeasParamItemEdit
        /// goes into both lists. A signal under MeasSignalItemEdit is added when it has bMeasList 3
        /// and a nonzero curVal in ParamValues, together with its children that have bMeasList 1.
        /// </summary>
        public void UpdateSignalArray()
        {
            CommonData.Setting.SignalValues.Clear();
            CommonData.Setting.ResultValues.Clear();
            // The signal section is located under TemplateItemEdit with the value 14; if it is not
            // found, only the parameter part is filled.
            MeasSignalItemEdit = treeListView1.GetItem(TemplateItemEdit, 14);

            DataStruct.TDataEx d;
            if (MeasParamItemEdit != null)
            {
                foreach (TreeListViewItem item in MeasParamItemEdit.Items)
                {
                    d = (DataStruct.TDataEx)item.Tag;
                    CommonData.Setting.SignalValues.Add(d.id_Param);
                    CommonData.Setting.ResultValues.Add(d.id_Param);
                }
            }

            if (MeasSignalItemEdit == null)
                return;

            DataStruct.TDataEx d_signal;
            DataStruct.TDataEx d_result;
            foreach (TreeListViewItem signal_item in MeasSignalItemEdit.Items)
            {
                d_signal = (DataStruct.TDataEx)signal_item.Tag;
                // Convert.ToInt32 needs curVal to be numeric text or a number; for example, "0"
                // marks the signal off, and it and its results are skipped.
                if (d_signal.bMeasList == 3 &&
                    CommonData.Setting.ParamValues[d_signal.id_Param] != null &&
                    Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[d_signal.id_Param]).curVal) != 0)
                {
                    CommonData.Setting.SignalValues.Add(d_signal.id_Param);
                    foreach (TreeListViewItem result_item in signal_item.Items)
                    {
                        d_result = (DataStruct.TDataEx)result_item.Tag;
                        if (d_result.bMeasList == 1)
                            CommonData.Setting.ResultValues.Add(d_result.id_Param);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the signal and its result from the active lists when the signal's current value in
        /// ParamValues is 0; the signal must be present there.
        /// </summary>
        public void CheckActiveSignal(int id_signal, int id_result)
        {
            if (Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[id_signal]).curVal) == 0)
            {
                CommonData.Setting.SignalValues.Remove(id_signal);
                CommonData.Setting.ResultValues.Remove(id_result);
            }
        }

        /// <summary>
        /// Only parameters whose State is above 1 are listed as visible, keyed by the same keys as
        /// MeasParamValues.
        /// </summary>
        public void UpdateVisibleArray()
        {
            CommonData.Setting.VisibleMeasParam.Clear();
            foreach (DictionaryEntry d in CommonData.Setting.MeasParamValues)
            {
                if (((CommonData.MeasParam)d.Value).State > 1)
                    CommonData.Setting.VisibleMeasParam.Add(d.Key);
            }
        }
    }
}
