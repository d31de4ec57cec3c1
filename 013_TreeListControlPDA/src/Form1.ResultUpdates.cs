/*
 * Stops a measurement run, resets results and refreshes the displayed measurement results in the
 * main form's tree list and chart windows. TimerStopMeasure_Tick is polled by a timer. On each
 * tick it asks the generator and measure threads to close and returns early while they or a sound
 * player are still active. Once they are done, it disables itself and acts on StateStopMeasure:
 * restore the idle UI, close the form, or reload a template or address and restart.
 * UpdateAllResults and DefaultAllResults react to flags in CommonData.Setting and push values from
 * CommonData.MetPar.Val into items through UpdateItemResults, which formats text, colours items by
 * norm and feeds chart forms.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Generator;
using Meter;
using UpDownSpinEdit;
using DataStruct;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Writes every result to the database before requesting a stop with argument 2; the tick
        /// handler below treats StateStopMeasure 2 as the branch that reloads and restarts or
        /// schedules the next cycle.
        /// </summary>
        private void StartTimer(object sender, System.EventArgs e)
        {
            SaveAllResultToDataBase();
            StopMeasure(2);
        }

		/// <summary>
		/// Saves all results and then restamps DateStartCurrCycle with the current time formatted
		/// by cultureRus, so the next cycle's start time is the moment of this save.
		/// </summary>
		private void SaveResult(object sender, System.EventArgs e)
		{
			SaveAllResultToDataBase();
            CommonData.Setting.DateStartCurrCycle = DateTime.Now.ToString(CommonData.Setting.cultureRus);
		}
        /// <summary>
        /// Runs repeatedly until every stop condition clears; each early return leaves
        /// TimerStopMeasure enabled so the checks repeat on the next tick, and only the path that
        /// reaches the state branches turns the timer off.
        /// </summary>
        private void TimerStopMeasure_Tick(object sender, EventArgs e)
        {

            // The next-cycle timer is switched off first so it cannot start a new cycle while a
            // stop is in progress; only the StateStopMeasure 2 branch at the end turns it back on.
            TimerSetNextCycle.Enabled = false;

            // With StartP862 equal to 1 the handler only raises bP862Exit and restarts the
            // iStartTimer window, then returns; threads are not told to close and nothing below
            // runs on that tick.
            if (CommonData.Setting.StartP862 == 1)
            {
                CommonData.Setting.bP862Exit = true;
                iStartTimer = System.Environment.TickCount;
                return;
            }
            else
            {
				// These close requests and StopWrite run on every tick that gets this far, so
				// repeated ticks simply re-send the same request.
				closeGeneratorThread = true;
				closeMeasureThread = true;
				FTDI_Device.FT_Common.StopWrite();
            }

            // Returns while GeneratorThread is still non-null, so the handler cannot proceed until
            // that reference is cleared.
            if (GeneratorThread != null)
            {
                // Generator still running !!
                return;
            }

            // A still-referenced measure thread gets a grace period of 15000 ms counted from
            // iStartTimer. Example: iStartTimer 100000 and TickCount 110000 gives 10000, which is
            // below the limit, so the tick returns; at 116000 the difference is 16000 and the
            // handler proceeds.
            if (MeasureThread != null)
            {
                if ((System.Environment.TickCount - iStartTimer) < 15000)
                {
                    return;
                }
            }

            // After the grace period the thread reference is dropped whether or not the thread has
            // ended, and the scan flag is cleared.
            MeasureThread = null;
            CommonData.Setting.bStartScn = false;
            // While a sound player exists, it is stopped and the tick returns; the handler only
            // moves on once m_Player is null.
            if (sound != null)
            {
                if (sound.m_Player != null)
                {
                    sound.Stop();
                    return;
                }
            }

            // Turned off only here, after all waiting conditions have passed, so the state
            // branches below run once per stop.
            TimerStopMeasure.Enabled = false;

            // State 0 puts the idle look back: the running cycle and signal items get their normal
            // colours, every chart panel goes white, all device channels close, and the start,
            // add, delete and insert buttons are reset.
            if (StateStopMeasure == 0)
            {
                if (CycleItemRunning != null)
                {
                    // The cycle item takes ColorItem[1], while the signal item takes the entry
                    // indexed by its own tree Level, so ColorItem needs an entry for every level
                    // in use.
                    CycleItemRunning.BackColor = (System.Drawing.Color)ColorItem[1];
                    CycleItemRunning.Redraw();
                }
                if (ResultSignalItemRunning != null)
                {
                    ResultSignalItemRunning.BackColor = (System.Drawing.Color)ColorItem[ResultSignalItemRunning.Level];
                    ResultSignalItemRunning.Redraw();
                }
                ChartForm TmpChartForm;
                foreach (DictionaryEntry de in CommonData.Setting.ChartForms)
                {
                    TmpChartForm = (ChartForm)de.Value;
                    TmpChartForm.panel1.BackColor = System.Drawing.Color.White;
                }
                FTDI_Device.FT_Common.CloseAllChannel();
                StateStopMeasure = 0;
                Btn_Start.ImageIndex = 0;
                CheckTask();
                Btn_Add.Enabled = true;
                Btn_Del.Enabled = true;
                Btn_Ins.Enabled = true;
                Btn_PasStart.ImageIndex = 21;
                return;
            }



            // State 1 closes the channels and then the form; StateStopMeasure is set to 100 before
            // Close, so it no longer matches any branch of this handler.
            if (StateStopMeasure == 1)
            {
                FTDI_Device.FT_Common.CloseAllChannel();
                StateStopMeasure = 100;
                this.Close();
                return;
            }
            // State 2 resets StateStopMeasure to 0 first, so a later stop that sets no new state
            // falls into the idle-restore branch.
            if (StateStopMeasure == 2)
            {
                StateStopMeasure = 0;
                FTDI_Device.FT_Common.CloseAllChannel();
                // An id_ReloadTemplate above -1 means a template reload is pending; it is put back
                // to -1 straight after being copied, so each request is used once.
                if (CommonData.Setting.id_ReloadTemplate > -1)
                {

                    // Builds the same arguments an open-menu click would carry. These are the
                    // pending result id, its name, the data from TemplateItemEdit's Tag and the
                    // current cycle. The arguments are then passed straight to the tree's open
                    // handler.
                    MenuEventArgs mnArg = new MenuEventArgs();
                    mnArg.ID_Result = CommonData.Setting.id_ReloadTemplate;
                    CommonData.Setting.id_ReloadTemplate = -1;
                    mnArg.IsScn = false;
                    mnArg.Name = CommonData.Setting.name_ReloadTemplate;
                    mnArg.d = (TDataEx)((ListViewItem)TemplateItemEdit).Tag;
                    mnArg.curCycle = CommonData.Setting.CurrentCycle;
                    ((ListViewItem)treeListView1.Items[0]).EnsureVisible();
                    treeListView1_MenuOpenClicked(this, mnArg);
                    // After the open handler returns, the template item's current value becomes
                    // the reloaded name. The item's Tag and text are rewritten as Name +
                    // Str_Delimiter + curVal. Example: Name "Template", delimiter ": " and name
                    // "A" give "Template: A".
                    mnArg.d.curVal = mnArg.Name;
                    ((ListViewItem)TemplateItemEdit).Tag = mnArg.d;
                    TemplateItemEdit.Text = mnArg.d.Name + mnArg.d.Str_Delimiter + mnArg.d.curVal;
                    SetNewAddress();
                    // The start button is disabled before StartMeasure so the run cannot be
                    // started a second time by hand while it restarts.
                    Btn_Start.Enabled = false;
                    StartMeasure();
                    return;
                }
                else
                {
                    // Without a template reload, a pending address reload is cleared, the address
                    // is reapplied and measuring restarts at once.
                    if (CommonData.Setting.bReloadAddress)
                    {
                        ((System.Windows.Forms.ListViewItem)treeListView1.Items[0]).EnsureVisible();
                        CommonData.Setting.bReloadAddress = false;
                        SetNewAddress();
                        StartMeasure();
                        return;
                    }
                    else
                    {
                		// With neither reload pending, the run continues by arming
                		// TimerSetNextCycle, the only place this file turns it back on.
                		TimerSetNextCycle.Enabled = true;
                    }
                }

            }
        }

        /* Данные */
        private void DefaultAllResults(object sender, System.EventArgs e)
        {
            // Resets the stored results of running parameters to their default values and redraws
            // the result items; nothing happens when no parameters are running.
            if (CommonData.Setting.MeasParamValuesRunning == null) return;
            CommonData.MeasParam MeasPar;
            bool bVoid;
            foreach (DictionaryEntry de in CommonData.Setting.MeasParamValuesRunning)
            {
                MeasPar = (CommonData.MeasParam)de.Value;
                // Parameters in State 1 keep their results. Others are reset only on the first
                // count (curr_cnt 0 or 1) or when type_Stat is 0 or below, so accumulated
                // statistics with positive type_Stat survive later counts.
                if (MeasPar.State != 1)
                {
                    if ((CommonData.Setting.curr_cnt <= 1) || (MeasPar.type_Stat <= 0))
                    {
                        // bVoid is true only for text-type parameters (typeParam 2), and it is
                        // passed on to DefaultResult.
                        bVoid = (((DataStruct.TDataEx)MeasPar.d).typeParam == 2);
                        CommonData.MetPar.DefaultResult(MeasPar, bVoid);
                        // Marking the default as new matters to the chart branch of
                        // UpdateItemResults. There, for State 4, a result that is not new on some
                        // signals is plotted as a gap point.
                        MeasPar.ResultValue.isNew = true;
                    }
                }
            }

            if (ResultItemRunning == null)
                return;

            // update_all 2 with id_signal -1 shows every parameter from the value already stored
            // on it. MetPar.Val is not read again, and the State_Signal and Overload skip applies
            // only to mode 1.
            for (int I = 0; I < ResultItemRunning.Items.Count; ++I)
            {
                UpdateItemResults(ResultItemRunning.Items[I], -1, 2);
            }
			treeListView1.Refresh();
        }
		/* Данные */
		private void UpdateAllResults(object sender, System.EventArgs e)
		{
            // Heap size is taken in kilobytes; above 6000 KB a full collection is forced. Example:
            // 7340032 bytes / 1024 = 7168, which exceeds the limit and triggers GC.Collect.
            int iUsedMem = (int)(GC.GetTotalMemory(false) / 1024);
            if (iUsedMem > 6000)
                GC.Collect();
            // Cycle parameters are refreshed once per raised UpdateResultCycle flag. The flag is
            // cleared first, and update_all 0 rereads each value from MetPar.Val.
            if ((ResultCycleParamItemRunning != null) && (CommonData.Setting.UpdateResultCycle))
            {
                CommonData.Setting.UpdateResultCycle = false;
                for (int I = 0; I < ResultCycleParamItemRunning.Count; I++)
                {
                    UpdateItemResults(((TreeListViewItem)ResultCycleParamItemRunning[I]), -1, 0);
                }
            }
            // A full in-cycle refresh uses mode 1: stored values are shown without rereading, and
            // State_Signal and Overload are skipped. Otherwise only the item for
            // GENERATOR.CurrentSignal is refreshed, with fresh values.
            if (CommonData.Setting.UpdateAllResultInCycle)
            {
                CommonData.Setting.UpdateAllResultInCycle = false;
                for (int I = 0; I < ResultItemRunning.Items.Count; I++)
                {
                    UpdateItemResults(ResultItemRunning.Items[I], -1, 1);
                }
            }
            else
            {
                if (ResultSignalItemRunning != null)
                {
                    UpdateItemResults(ResultSignalItemRunning, GENERATOR.CurrentSignal, 0);
                }
            }
            // The flag is cleared before ShowMessage, so each raised message is shown once by this
            // handler.
            if (CommonData.Setting.bShowMessage)
            {
                CommonData.Setting.bShowMessage = false;
                ShowMessage(CommonData.Setting.strMessage, CommonData.Setting.strCapt);
            }
		}
		/// <summary>
		/// Lets the form process pending window messages when this handler fires.
		/// </summary>
		private void DoEventHandler(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Application.DoEvents();
		}
        /** Вывод значений на экран */
        public void UpdateItemResults(TreeListViewItem ResItem, int id_signal, int update_all)
		{
            // Fills the child rows of ResItem from running parameters. id_signal picks the
            // parameters of one signal, and -1 means all of them. update_all 0 reloads values from
            // MetPar.Val, 1 shows stored values but skips State_Signal and Overload, and 2 shows
            // stored values. Any exception ends the loop, and items already handled keep their new
            // text.
            try
            {
                ChartForm tmpChartForm = null;
                DataStruct.TDataEx element;
                DataStruct.TDataEx childElement;
                
                foreach (TreeListViewItem ItemParam in ResItem.Items)
                {
                    // The tree item's Tag supplies only id_Param. After the lookup, element is
                    // replaced by the running parameter's own data object, so all formatting below
                    // uses MeasPar.d.
                    element = (DataStruct.TDataEx)ItemParam.Tag;
                    CommonData.MeasParam MeasPar = (CommonData.MeasParam)CommonData.Setting.MeasParamValuesRunning[element.id_Param];
                    element = (DataStruct.TDataEx)MeasPar.d;
                    if (MeasPar != null)
                    {
                        // A parameter is shown if it belongs to the requested signal, if
                        // update_all is positive, or if id_signal is -1.
                        if ((MeasPar.id_Signal == id_signal) || (update_all > 0) || (id_signal == -1))
                        {
                            // strResult is reused for the parameter row and then for each child
                            // row, so every branch assigns it before use.
                            string strResult = "";//нет данных
                            // Set when a child row or the main value shows strNoMeters. The State
                            // 4 chart step reads it to choose which number to plot.
                            bool bExistNotMeters = false;
                            
                            // Only mode 0 replaces ResultValue with the entry stored under the
                            // parameter's Signature; the other modes show whatever ResultValue
                            // already holds.
                            if (update_all == 0)
                                {
                                    MeasPar.ResultValue = (CommonData.Result)CommonData.MetPar.Val[MeasPar.Signature];
                                }
                            else
                                if ((update_all == 1) && ((MeasPar.Signature == "State_Signal") || (MeasPar.Signature == "Overload")))
                                    continue;
                            // typeParam picks the display: 2 shows the first object of Val as
                            // text, 0 shows the first float, and 1, 3, 4 and 5 show ViewVal and
                            // drive array charts. Any other value leaves the item untouched.
                            switch (element.typeParam)
                            {
                                case 2:
                                    // Text results are the first element of the object array in
                                    // Val, converted with ToString.
                                    strResult = (((object[])MeasPar.ResultValue.Res.Val)[0].ToString());
                                    element.curRes = strResult;
                                    ItemParam.Tag = element;
                                    ItemParam.Caption = element.Name + element.Str_Delimiter;
                                    ItemParam.Value = strResult;
                                    //Norma
                                    if (MeasPar.ResultValue.Res.Nrm != null)
                                    {
                                        // Nrm being non-null means a norm check exists. An
                                        // out-of-norm result gets the break colours. Otherwise the
                                        // item gets its own font colour and the back colour
                                        // ColorItem[Level + 2], so a Level 1 item uses
                                        // ColorItem[3].
                                        element.curNorm = MeasPar.ResultValue.Res.Nrm_All;
                                        System.Drawing.Color ActiveClr;
                                        ActiveClr = ItemParam.ForeColor;
                                        if (element.curNorm == CommonData.NORM.nnorma)	// Не в норме - красный
                                        {
                                            ItemParam.ForeColor = CommonData.Setting.BreakClr;
                                            ItemParam.BackColor = CommonData.Setting.BackBreakClr;
                                        }
                                        else
                                        {
                                            ItemParam.ForeColor = element.FontColor;
                                            ItemParam.BackColor = (Color)ColorItem[ItemParam.Level + 2];
                                        }
                                        // Redraw is requested only when the fore colour actually
                                        // changed, which avoids repainting unchanged rows on every
                                        // refresh.
                                        if(ActiveClr != ItemParam.ForeColor)
                                            ItemParam.Redraw();
                                    }
                                    //NRM2 = -99999999 - нет измерений напротив параметра
                                    foreach (TreeListViewItem ChildItem in ItemParam.Items)
                                    {
                                        // Child rows are filled by id_Norm. Here 222 shows
                                        // Class_All_R, or strNoMeters when it equals -99999999.
                                        // 239 maps Nrm_All_R to the norma or NOnorma text, and
                                        // anything else shows strNoMeters.
                                        childElement = (DataStruct.TDataEx)ChildItem.Tag;
                                        switch (childElement.id_Norm)
                                        {
                                            case 222: // NRM2;
                                                if (MeasPar.ResultValue.Res.Class_All_R == -99999999)
                                                {
                                                    strResult = CommonData.Setting.strNoMeters;
                                                    bExistNotMeters = true;
                                                }
                                                else
                                                    strResult = MeasPar.ResultValue.Res.Class_All_R.ToString();
                                                childElement.curRes = strResult;
                                                ChildItem.Tag = childElement;
                                                ChildItem.Caption = childElement.Name + childElement.Str_Delimiter;
                                                ChildItem.Value = strResult;
                                                break;
                                            case 239: // PuntoANorm;
                                                strResult = CommonData.Setting.strNoMeters;
                                                if (MeasPar.ResultValue.Res.Nrm_All_R == CommonData.NORM.norma)
                                                    strResult = CommonData.Setting.strnorma;
                                                else if (MeasPar.ResultValue.Res.Nrm_All_R == CommonData.NORM.nnorma)
                                                    strResult = CommonData.Setting.strNOnorma;
                                                childElement.curRes = strResult;
                                                ChildItem.Tag = childElement;
                                                ChildItem.Caption = childElement.Name + childElement.Str_Delimiter;                                                
                                                ChildItem.Value = strResult;
                                                break;
                                        }
                                    }
                                    
                                    break;
                                case 0: // Результаты = Плавающие
                                    // A first float equal to -1e8f is displayed as strNoMeters and
                                    // flags bExistNotMeters.
                                    if ((((float[])MeasPar.ResultValue.Res.Val)[0]) == -1e8f)
                                    {
                                        strResult = CommonData.Setting.strNoMeters;
                                        bExistNotMeters = true;
                                    }
                                    else
                                    {
                                        // A Format_Param containing "{0:" goes to
                                        // ConvertTime.ConvertValue with the value rounded half up
                                        // to a long: Math.Floor(12.5 + 0.5) gives 13, and 12.49
                                        // gives 12. Any other format string is passed to
                                        // float.ToString with cultureRus.
                                        if (element.Format_Param.IndexOf("{0:")> -1)
                                        {
                                            strResult = NewPocketControls.ConvertTime.ConvertValue(element.Format_Param, (long)Math.Floor(((float[])MeasPar.ResultValue.Res.Val)[0]+0.5));
                                        }
                                        else
                                            strResult = ((float[])MeasPar.ResultValue.Res.Val)[0].ToString(element.Format_Param, CommonData.Setting.cultureRus);
                                    }
                                    // The formatted text is kept in curRes and written back into
                                    // the item's Tag, caption and value, so other code reading the
                                    // Tag sees the same string.
                                    element.curRes = strResult;
                                    ItemParam.Tag = element;
                                    ItemParam.Caption = element.Name + element.Str_Delimiter;
                                    ItemParam.Value = strResult;
                                    //Norma
                                    if (MeasPar.ResultValue.Res.Nrm != null)
                                    {
                                        // Same norm colouring as for text results: break colours
                                        // when out of norm, else the item's font colour and
                                        // ColorItem[Level + 2].
                                        element.curNorm = MeasPar.ResultValue.Res.Nrm_All;
                                        System.Drawing.Color ActiveClr;
                                        ActiveClr = ItemParam.ForeColor;
                                        if (element.curNorm == CommonData.NORM.nnorma)	// Не в норме - красный
                                        {
                                            ItemParam.ForeColor = CommonData.Setting.BreakClr;
                                            ItemParam.BackColor = CommonData.Setting.BackBreakClr;
                                        }
                                        else
                                        {
                                            ItemParam.ForeColor = element.FontColor;
                                            ItemParam.BackColor = (Color)ColorItem[ItemParam.Level + 2];
                                        }
                                        if(ActiveClr != ItemParam.ForeColor)
                                            ItemParam.Redraw();
                                    }

                                    //NRM2 = -99999999 - нет измерений напротив параметра
                                    foreach (TreeListViewItem ChildItem in ItemParam.Items)
                                    {
                                        // For float results the child rows cover more id_Norm
                                        // values than for text results, including the statistics
                                        // and tolerance rows.
                                        childElement = (DataStruct.TDataEx)ChildItem.Tag;
                                        switch (childElement.id_Norm)
                                        {
                                            case 222: // NRM2;
                                                if (MeasPar.ResultValue.Res.Class_All_R == -99999999)
                                                {
                                                    strResult = CommonData.Setting.strNoMeters;
                                                    bExistNotMeters = true;
                                                }
                                                else
                                                    strResult = MeasPar.ResultValue.Res.Class_All_R.ToString();
                                                childElement.curRes = strResult;
                                                ChildItem.Tag = childElement;
                                                ChildItem.Caption = childElement.Name + childElement.Str_Delimiter;
                                                ChildItem.Value = strResult;
                                                break;

                                            case 239: // PuntoANorm;
                                                strResult = CommonData.Setting.strNoMeters;
                                                if (MeasPar.ResultValue.Res.Nrm_All_R == CommonData.NORM.norma)
                                                    strResult = CommonData.Setting.strnorma;
                                                else if (MeasPar.ResultValue.Res.Nrm_All_R == CommonData.NORM.nnorma)
                                                    strResult = CommonData.Setting.strNOnorma;
                                                childElement.curRes = strResult;
                                                ChildItem.Tag = childElement;
                                                ChildItem.Caption = childElement.Name + childElement.Str_Delimiter;
                                                ChildItem.Value = strResult;
                                                break;
                                            // 238 judges the overall norm Nrm_All, while 239 above
                                            // uses Nrm_All_R; both fall back to strNoMeters for
                                            // any other norm value.
                                            case 238: // PuntoNormGen;
                                                strResult = CommonData.Setting.strNoMeters;
                                                if (MeasPar.ResultValue.Res.Nrm_All == CommonData.NORM.norma)
                                                    strResult = CommonData.Setting.strnorma;
                                                else if (MeasPar.ResultValue.Res.Nrm_All == CommonData.NORM.nnorma)
                                                    strResult = CommonData.Setting.strNOnorma;
                                                childElement.curRes = strResult;
                                                ChildItem.Tag = childElement;
                                                ChildItem.Caption = childElement.Name + childElement.Str_Delimiter;
                                                ChildItem.Value = strResult;
                                                break;
                                            // 241, 242, 509 and 507 show the first float of MO,
                                            // SKO, Dopusk_Dn and Dopusk_Up with the child's own
                                            // Format_Param. A null array or the -1e8f value leaves
                                            // strNoMeters.
                                            case 241: // SrKvadrat;
                                                strResult = CommonData.Setting.strNoMeters;
                                                if (MeasPar.ResultValue.Res.MO != null)
                                                    if (((float[])MeasPar.ResultValue.Res.MO)[0] == -1e8f)
                                                        strResult = CommonData.Setting.strNoMeters;
                                                    else
                                                        strResult = ((float[])MeasPar.ResultValue.Res.MO)[0].ToString(childElement.Format_Param, CommonData.Setting.cultureRus);
                                                childElement.curRes = strResult;
                                                ChildItem.Tag = childElement;
                                                // A non-empty Dimension is put into the caption
                                                // after a comma: Name "U", Dimension "V" and
                                                // delimiter ":" give "U,V:".
                                                if(childElement.Dimension != "")
                                                    ChildItem.Caption = childElement.Name + "," + childElement.Dimension + childElement.Str_Delimiter;
                                                else
                                                    ChildItem.Caption = childElement.Name + childElement.Str_Delimiter;
                                                ChildItem.Value = strResult;
                                                break;
                                            case 242: // SrNesmesh;
                                                strResult = CommonData.Setting.strNoMeters;
                                                if (MeasPar.ResultValue.Res.SKO != null)
                                                    if (((float[])MeasPar.ResultValue.Res.SKO)[0] == -1e8f)
                                                        strResult = CommonData.Setting.strNoMeters;
                                                    else
                                                        strResult = ((float[])MeasPar.ResultValue.Res.SKO)[0].ToString(childElement.Format_Param, CommonData.Setting.cultureRus);
                                                childElement.curRes = strResult;
                                                ChildItem.Tag = childElement;
                                                if(childElement.Dimension != "")
                                                    ChildItem.Caption = childElement.Name + "," + childElement.Dimension + childElement.Str_Delimiter;
                                                else
                                                    ChildItem.Caption = childElement.Name + childElement.Str_Delimiter;
                                                ChildItem.Value = strResult;
                                                break;
                                            case 509: // DopuskL;
                                                strResult = CommonData.Setting.strNoMeters;
                                                if (MeasPar.ResultValue.Res.Dopusk_Dn != null)
                                                    if (((float[])MeasPar.ResultValue.Res.Dopusk_Dn)[0] == -1e8f)
                                                        strResult = CommonData.Setting.strNoMeters;
                                                    else
                                                        strResult = ((float[])MeasPar.ResultValue.Res.Dopusk_Dn)[0].ToString(childElement.Format_Param, CommonData.Setting.cultureRus);
                                                childElement.curRes = strResult;
                                                ChildItem.Tag = childElement;
                                                if(childElement.Dimension != "")
                                                    ChildItem.Caption = childElement.Name + "," + childElement.Dimension + childElement.Str_Delimiter;
                                                else
                                                    ChildItem.Caption = childElement.Name + childElement.Str_Delimiter;
                                                ChildItem.Value = strResult;
                                                break;
                                            case 507: // DopuskR;
                                                strResult = CommonData.Setting.strNoMeters;
                                                if (MeasPar.ResultValue.Res.Dopusk_Up != null)
                                                    if (((float[])MeasPar.ResultValue.Res.Dopusk_Up)[0] == -1e8f)
                                                        strResult = CommonData.Setting.strNoMeters;
                                                    else
                                                        strResult = ((float[])MeasPar.ResultValue.Res.Dopusk_Up)[0].ToString(childElement.Format_Param, CommonData.Setting.cultureRus);
                                                childElement.curRes = strResult;
                                                ChildItem.Tag = childElement;
                                                if(childElement.Dimension != "")
                                                    ChildItem.Caption = childElement.Name + "," + childElement.Dimension + childElement.Str_Delimiter;
                                                else
                                                    ChildItem.Caption = childElement.Name + childElement.Str_Delimiter;
                                                ChildItem.Value = strResult;
                                                break;
                                            // Rows 240 and 508 are left exactly as they were.
                                            case 240: // nominal;
                                                break;
                                            case 508: // Amplituda;
                                                break;
                                        }
                                    }
                                    // For State 4 a time point is appended to DrawTime, with the
                                    // current time as an OLE Automation date. A result that is not
                                    // new on the listed signal ids, or on id -1, adds the value
                                    // -1e8. Otherwise the value is curRes parsed back with
                                    // cultureRus, or the raw float if a no-measurement row was
                                    // seen or a "{0:" format is used.
                                    if (MeasPar.State == 4)
                                    {
                                        DateTime dt = DateTime.Now;
                                        double dblDt = dt.ToOADate();
                                        if (!MeasPar.ResultValue.isNew &&
                                            ((id_signal == 827) ||
                                             (id_signal == 876) ||
                                             (id_signal == 837) ||
                                             (id_signal == -1)))
                                            MeasPar.DrawTime.Add_Trim_Point(dblDt, -1e8);
                                        else if (!bExistNotMeters && element.Format_Param.IndexOf("{0:") < 0)
                                            MeasPar.DrawTime.Add_Trim_Point(dblDt, Convert.ToDouble(element.curRes, CommonData.Setting.cultureRus));
                                        else
                                            MeasPar.DrawTime.Add_Trim_Point(dblDt, Convert.ToDouble(((float[])MeasPar.ResultValue.Res.Val)[0], CommonData.Setting.cultureRus));
                                        // Clearing isNew and storing ResultValue back under its
                                        // Signature keeps the flag in MetPar.Val. A later mode 0
                                        // reload of the same, unrefreshed entry then sees it as
                                        // already plotted.
                                        MeasPar.ResultValue.isNew = false;
                                        CommonData.MetPar.Val[MeasPar.Signature] = MeasPar.ResultValue;

										// Without a chart window the loop moves to the next
										// parameter; the plotted point is still kept in DrawTime.
										if (element.chart_form == null) continue;
                                        
                                            // Locking the chart form object makes this update wait
                                            // for any other code holding a lock on the same form.
                                            lock (((Control)element.chart_form))
                                            {
                                                tmpChartForm = (ChartForm)element.chart_form;
                                                tmpChartForm.label_txt.Text = element.curRes.ToString();
												// The chart is shifted to the newest x value. This
												// reads the last x by the y count, so x and y of
												// DrawTime are expected to have the same length.
												tmpChartForm.fastChart1.ShiftNextTime((double)MeasPar.DrawTime.x[MeasPar.DrawTime.y.Count - 1]);
                                                if (tmpChartForm.panel_Graph.Visible)
                                                {
                                                    // The line is only drawn while the graph panel is
                                                    // visible. Points keep collecting in DrawTime when
                                                    // it is hidden.
                                                    tmpChartForm.fastChart1.DrawLine(MeasPar.DrawTime.x, MeasPar.DrawTime.y, MeasPar.DrawTime.y.Count);
                                                } 
                                            }
                                    }
                                    break;
                                case 1:
                                case 3:
                                case 4:
                                case 5:
                                    {
                                        // ViewVal[0] must be a boxed int or null. A value other
                                        // than -99999999 is shown as its text, and -99999999 shows
                                        // strNoMeters. A null value shows "[~~]" unless type_Stat
                                        // is 2, which keeps strNoMeters.
                                        strResult = CommonData.Setting.strNoMeters;
                                        if (((object[])MeasPar.ResultValue.Res.ViewVal)[0] != null)
                                        {
                                            if (((int)((object[])MeasPar.ResultValue.Res.ViewVal)[0]) != -99999999)
                                                strResult = ((object[])MeasPar.ResultValue.Res.ViewVal)[0].ToString();
                                        }
                                        else if (MeasPar.type_Stat != 2)
                                            strResult = "[~~]";
                                        element.curRes = strResult;
                                        // Only Value is written here; the caption and Tag of the
                                        // parameter row stay as they were.
                                        ItemParam.Value = strResult;
                                        
                                            //Norma
                                        if (MeasPar.ResultValue.Res.Nrm != null)
                                        {
                                            element.curNorm = MeasPar.ResultValue.Res.Nrm_All;
                                            System.Drawing.Color ActiveClr;
                                            ActiveClr = ItemParam.ForeColor;
                                            if (element.curNorm == CommonData.NORM.nnorma)	// Не в норме - красный
                                            {
                                                ItemParam.ForeColor = CommonData.Setting.BreakClr;
                                                ItemParam.BackColor = CommonData.Setting.BackBreakClr;
                                            }
                                            else
                                            {
                                                ItemParam.ForeColor = element.FontColor;
                                                ItemParam.BackColor = (Color)ColorItem[ItemParam.Level + 2];
                                            }
                                            if(ActiveClr != ItemParam.ForeColor)
                                                ItemParam.Redraw();
                                        }

                                        //NRM2 = -99999999 - нет измерений напротив параметра
                                        foreach (TreeListViewItem ChildItem in ItemParam.Items)
                                        {
                                            childElement = (DataStruct.TDataEx)ChildItem.Tag;
                                            // Each child row starts as strNoMeters. 84 and 85 show
                                            // the child's own curVal, and 222, 239 and 238 work as
                                            // in the float case. For 241 and 242 with data,
                                            // "[табл]" is shown instead of a number, and 509 and
                                            // 507 with data show "[~~]".
                                            strResult = CommonData.Setting.strNoMeters;
                                            switch (childElement.id_Norm)
                                            {
                                                case 84:
                                                case 85:
                                                    strResult = childElement.curVal.ToString();
                                                    break;
                                                case 222: // NRM2;
                                                    if (MeasPar.ResultValue.Res.Class_All_R == -99999999)
                                                        strResult = CommonData.Setting.strNoMeters;
                                                    else
                                                        strResult = MeasPar.ResultValue.Res.Class_All_R.ToString();
                                                    break;

                                                case 239: // PuntoANorm;
                                                    strResult = CommonData.Setting.strNoMeters;
                                                    if (MeasPar.ResultValue.Res.Nrm_All_R == CommonData.NORM.norma)
                                                        strResult = CommonData.Setting.strnorma;
                                                    else if (MeasPar.ResultValue.Res.Nrm_All_R == CommonData.NORM.nnorma)
                                                        strResult = CommonData.Setting.strNOnorma;
                                                    break;
                                                case 238: // PuntoNormGen;
                                                    strResult = CommonData.Setting.strNoMeters;
                                                    if (MeasPar.ResultValue.Res.Nrm_All == CommonData.NORM.norma)
                                                        strResult = CommonData.Setting.strnorma;
                                                    else if (MeasPar.ResultValue.Res.Nrm_All == CommonData.NORM.nnorma)
                                                        strResult = CommonData.Setting.strNOnorma;
                                                    break;
                                                case 241: // SrKvadrat;
                                                    if (MeasPar.ResultValue.Res.MO != null)
                                                        if (((float[])MeasPar.ResultValue.Res.MO)[0] != -1e8f)
                                                            strResult = "[табл]";
                                                    break;
                                                case 242: // SrNesmesh;
                                                    if (MeasPar.ResultValue.Res.SKO != null)
                                                        if (((float[])MeasPar.ResultValue.Res.SKO)[0] != -1e8f)
                                                            strResult = "[табл]";
                                                    break;
                                                case 509: // DopuskL;
                                                    if (MeasPar.ResultValue.Res.Dopusk_Dn != null)
                                                        if (((float[])MeasPar.ResultValue.Res.Dopusk_Dn)[0] != -1e8f)
                                                            strResult = "[~~]";
                                                    break;
                                                case 507: // DopuskR;
                                                    if (MeasPar.ResultValue.Res.Dopusk_Up != null)
                                                        if (((float[])MeasPar.ResultValue.Res.Dopusk_Up)[0] != -1e8f)
                                                            strResult = "[~~]";
                                                    break;
                                                case 240: // nominal;
                                                    break;
                                                case 508: // Amplituda;
                                                    break;
                                            }
                                            // Unlike the float case, every child row is written
                                            // back here, so 240, 508 and any unlisted id_Norm end
                                            // up showing strNoMeters.
                                            childElement.curRes = strResult;
                                            ChildItem.Tag = childElement;
                                            if(childElement.Dimension != "")
                                                ChildItem.Caption = childElement.Name + "," + childElement.Dimension + childElement.Str_Delimiter;
                                            else
                                                ChildItem.Caption = childElement.Name + childElement.Str_Delimiter;
                                            ChildItem.Value = strResult;
                                        }
                                        // The chart form's own typeParam picks the drawing: 1
                                        // draws an area, 4 several lines, 3 a line and 5 points.
                                        // type_Stat 0 plots Val, and type_Stat 2 plots Dopusk_Dn,
                                        // or Dopusk_Up when Dopusk_Dn is null. When the graph
                                        // panel is hidden, a visible table panel is filled
                                        // instead.
                                        if (element.chart_form != null)
                                        {
                                            tmpChartForm = (ChartForm)element.chart_form;
                                            switch (tmpChartForm.d_Charting.typeParam)
                                            {
                                                case 1:
                                                    // For a P862_Histogram result with type_Stat 0 and a
                                                    // rising X range, the chart limits are reset. The x
                                                    // bounds come from X[0] and X[sz_X - 1], so with
                                                    // sz_X 10 they are X[0] and X[9]. The y limits come
                                                    // from the element's minVal, maxVal and inc.
                                                    if ((MeasPar.type_Stat == 0) &&
                                                        (MeasPar.Signature == "P862_Histogram") &&
                                                        (MeasPar.ResultValue.Res.X != null) &&
                                                        ((float[])MeasPar.ResultValue.Res.X)[0] < ((float[])MeasPar.ResultValue.Res.X)[MeasPar.ResultValue.Res.sz_X - 1])
                                                    {
                                                        tmpChartForm.fastChart1.SetMinMax(element.minVal, element.maxVal, element.inc, ((float[])MeasPar.ResultValue.Res.X)[0], ((float[])MeasPar.ResultValue.Res.X)[MeasPar.ResultValue.Res.sz_X - 1], tmpChartForm.fastChart1.Increment_X);
                                                    }
                                                    if (tmpChartForm.panel_Graph.Visible)
                                                    {
                                                        if (MeasPar.type_Stat == 0)
                                                        {
                                                            tmpChartForm.fastChart1.DrawArea((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Val, MeasPar.ResultValue.Res.sz_X);
                                                        }
                                                        else
                                                            if (MeasPar.type_Stat == 2)
                                                            {
                                                                if (MeasPar.ResultValue.Res.Dopusk_Dn != null)
                                                                {
                                                                    tmpChartForm.fastChart1.DrawArea((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Dopusk_Dn, MeasPar.ResultValue.Res.sz_X);
                                                                }
                                                                else if (MeasPar.ResultValue.Res.Dopusk_Up != null)
                                                                {
                                                                    tmpChartForm.fastChart1.DrawArea((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Dopusk_Up, MeasPar.ResultValue.Res.sz_X);
                                                                }
                                                            }
                                                    }
                                                    else
                                                        if (tmpChartForm.panel_Table.Visible)
                                                        {
                                                            tmpChartForm.PrepareTable(MeasPar);
                                                        }
                                                    break;
                                                case 4:
                                                    // The x range is only ever widened here. With
                                                    // Maximum_X 100, a last X of 120 raises it to 120,
                                                    // while a last X of 80 leaves 100.
                                                    if ((MeasPar.ResultValue.Res.X != null) && (tmpChartForm.fastChart1.Maximum_X < ((float[])MeasPar.ResultValue.Res.X)[MeasPar.ResultValue.Res.sz_X - 1]))
                                                    {
                                                        tmpChartForm.fastChart1.SetMax_X(((float[])MeasPar.ResultValue.Res.X)[MeasPar.ResultValue.Res.sz_X - 1]);
                                                    }
                                                        if (tmpChartForm.panel_Graph.Visible)
                                                        {
                                                            if (MeasPar.type_Stat == 0)
                                                            {
                                                                tmpChartForm.fastChart1.DrawFewLine((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Val, MeasPar.ResultValue.Res.sz_X);
                                                            }
                                                            else
                                                                if (MeasPar.type_Stat == 2)
                                                                {
                                                                    if (MeasPar.ResultValue.Res.Dopusk_Dn != null)
                                                                    {
                                                                        tmpChartForm.fastChart1.DrawFewLine((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Dopusk_Dn, MeasPar.ResultValue.Res.sz_X);
                                                                    }
                                                                    else if (MeasPar.ResultValue.Res.Dopusk_Up != null)
                                                                    {
                                                                        tmpChartForm.fastChart1.DrawFewLine((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Dopusk_Up, MeasPar.ResultValue.Res.sz_X);
                                                                    }
                                                                }
                                                        }
                                                        else
                                                            if (tmpChartForm.panel_Table.Visible)
                                                            {
                                                                tmpChartForm.PrepareTable(MeasPar);
                                                            }
                                                    break;
                                                case 3:
                                                        // Same widening rule as above, then a single line
                                                        // through X and the chosen series.
                                                        if ((MeasPar.ResultValue.Res.X != null) && (tmpChartForm.fastChart1.Maximum_X < ((float[])MeasPar.ResultValue.Res.X)[MeasPar.ResultValue.Res.sz_X - 1]))
                                                        {
                                                            tmpChartForm.fastChart1.SetMax_X(((float[])MeasPar.ResultValue.Res.X)[MeasPar.ResultValue.Res.sz_X - 1]);
                                                        }
                                                        if (tmpChartForm.panel_Graph.Visible)
                                                        {
                                                            if (MeasPar.type_Stat == 0)
                                                            {
                                                                tmpChartForm.fastChart1.DrawLine((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Val, MeasPar.ResultValue.Res.sz_X);
                                                            }
                                                            else
                                                                if (MeasPar.type_Stat == 2)
                                                                {
                                                                    if (MeasPar.ResultValue.Res.Dopusk_Dn != null)
                                                                    {
                                                                        tmpChartForm.fastChart1.DrawLine((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Dopusk_Dn, MeasPar.ResultValue.Res.sz_X);
                                                                    }
                                                                    else if (MeasPar.ResultValue.Res.Dopusk_Up != null)
                                                                    {
                                                                        tmpChartForm.fastChart1.DrawLine((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Dopusk_Up, MeasPar.ResultValue.Res.sz_X);
                                                                    }
                                                                }
                                                        }
                                                        else
                                                            if (tmpChartForm.panel_Table.Visible)
                                                            {
                                                                tmpChartForm.PrepareTable(MeasPar);
                                                            }
                                                    
                                                    break;
                                                case 5:
                                                    // Same widening rule as above, then the chosen
                                                    // series is drawn as separate points.
                                                    if ((MeasPar.ResultValue.Res.X != null) && (tmpChartForm.fastChart1.Maximum_X < ((float[])MeasPar.ResultValue.Res.X)[MeasPar.ResultValue.Res.sz_X - 1]))
                                                    {
                                                        tmpChartForm.fastChart1.SetMax_X(((float[])MeasPar.ResultValue.Res.X)[MeasPar.ResultValue.Res.sz_X - 1]);
                                                    }
                                                        if (tmpChartForm.panel_Graph.Visible)
                                                        {
                                                            if (MeasPar.type_Stat == 0)
                                                            {
                                                                tmpChartForm.fastChart1.DrawPoint((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Val, MeasPar.ResultValue.Res.sz_X);
                                                            }
                                                            else
                                                                if (MeasPar.type_Stat == 2)
                                                                {
                                                                    if (MeasPar.ResultValue.Res.Dopusk_Dn != null)
                                                                    {
                                                                        tmpChartForm.fastChart1.DrawPoint((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Dopusk_Dn, MeasPar.ResultValue.Res.sz_X);
                                                                    }
                                                                    else if (MeasPar.ResultValue.Res.Dopusk_Up != null)
                                                                    {
                                                                        tmpChartForm.fastChart1.DrawPoint((float[])MeasPar.ResultValue.Res.X, (float[])MeasPar.ResultValue.Res.Dopusk_Up, MeasPar.ResultValue.Res.sz_X);
                                                                    }
                                                                }
                                                        }
                                                        else
                                                            if (tmpChartForm.panel_Table.Visible)
                                                            {
                                                                tmpChartForm.PrepareTable(MeasPar);
                                                            }
                                                    break;
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                // Pending window messages are processed after all items are handled, so the
                // display repaints with the new values.
                System.Windows.Forms.Application.DoEvents();
            }
            catch
            {
  
            }
		}

	}
}
