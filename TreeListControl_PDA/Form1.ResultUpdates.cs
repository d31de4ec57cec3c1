/*
 * Keeps the measurement tree and chart windows in step with the measurement run, and winds a run
 * down or restarts it when a stop is requested. TimerStopMeasure_Tick keeps firing until the
 * generator and measure threads and the sound player have let go. It then acts on
 * StateStopMeasure: 0 restores the idle UI, 1 closes the form, and 2 reloads a template or address
 * and restarts, or arms TimerSetNextCycle, whose tick calls GetNextCycle and StopMeasure.
 * UpdateAllResults and DefaultAllResults feed UpdateItemResults, which reads each item's MeasParam
 * from CommonData.Setting.MeasParamValuesRunning, writes the text into tree items, colours them by
 * norm and draws to their ChartForm. The methods coordinate through flags in CommonData.Setting
 * that are read once and cleared.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using DataStruct;   //Структура данных
using Generator;
using Meter;
using CommonData;
using Microsoft.Win32;
using WaveLib;
using SQLiteEngine;
using NewPocketControls;
using FTDI_Device;

namespace TreeListControl_PDA
{
    public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// One-shot tick that moves to the next cycle: a GetNextCycle result of -1 calls
		/// StopMeasure(0), 0 calls StopMeasure(2), and any other value leaves the measurement
		/// running with this timer off.
		/// </summary>
		private void TimerSetNextCycle_Tick(object sender, System.EventArgs e)
		{
			// The timer is turned off before GetNextCycle runs, so each arming gives exactly one
			// cycle decision.
			TimerSetNextCycle.Enabled = false;
			int Result = GetNextCycle();
			if(Result == -1)
			{
				StopMeasure(0);//Stop measure by time
			}
			else if(Result == 0)
			{
				StopMeasure(2); //Reset measure by next cycle
			}
		}

        /// <summary>
        /// Saves every result, then asks for a stop with state 2, which lets TimerStopMeasure_Tick
        /// reload or move on to the next cycle rather than return to idle.
        /// </summary>
        private void StartTimer(object sender, System.EventArgs e)
        {
            SaveAllResultToDataBase();
            StopMeasure(2); //Reset measure by next cycle
        }

        //процедура записи в БД после сигнала
        private void SaveResult(object sender, System.EventArgs e)
	    {
	        // After saving, the start of a new cycle is recorded twice: as a Russian-culture date
	        // string and as an Environment.TickCount millisecond count.
	        SaveAllResultToDataBase();
	        CommonData.Setting.DateStartCurrCycle = DateTime.Now.ToString(CommonData.Setting.cultureRus);
	        CommonData.Setting.StartRealCycle = Environment.TickCount;
	    }

		/// <summary>
		/// Polled stop handler: every early return below leaves TimerStopMeasure enabled, so the
		/// same checks run again on the next tick until nothing is still busy.
		/// </summary>
		private void TimerStopMeasure_Tick(object sender, System.EventArgs e)
		{
			// Keeps the next-cycle timer from firing while the run is being torn down.
			TimerSetNextCycle.Enabled = false; 
			// While StartP862 is 1, each tick only raises bP862Exit and restarts the iStartTimer
			// clock, so the 15000 ms measure-thread grace period counts from the last such tick.
			if(CommonData.Setting.StartP862 == 1)
			{ 
				CommonData.Setting.bP862Exit = true;
                iStartTimer = Environment.TickCount;
				return;
			}

			// The close flags and StopWrite are repeated on every tick until the waits below are
			// satisfied.
			closeGeneratorThread = true;
			closeMeasureThread = true;
            FT_Common.StopWrite();
            // The tick returns as long as GeneratorThread is non-null; this method never clears
            // it.
            if (GeneratorThread != null)
				return;

            // MeasureThread gets up to 15000 ms from iStartTimer. For example, with iStartTimer at
            // 100000, a tick at 110000 gives 10000 and returns, while a tick at 116000 gives 16000
            // and goes on.
            if (MeasureThread != null && (Environment.TickCount - iStartTimer) < 15000)
                return;

            // Once the grace period has passed, the thread reference is dropped without waiting
            // for the thread.
            MeasureThread = null;
			CommonData.Setting.bStartScn = false;
			// If a player is still open, it is stopped and the tick returns; the next tick checks
			// m_Player again.
			if (sound != null)
				if (sound.m_Player != null)
				{
					sound.Stop();
					return;
				}
            
            // The stop timer is turned off only here, after all the waits above have passed.
            TimerStopMeasure.Enabled = false;

			// State 0 returns to idle: highlights are restored, chart panels go white, channels
			// are closed and the edit buttons are enabled again.
			if(StateStopMeasure == 0)
			{
				if(CycleItemRunning != null)
				{
					// ColorItem is indexed by tree level; the cycle item always takes entry 1, and
					// the signal item takes the entry for its own Level.
					CycleItemRunning.BackColor = (Color)ColorItem[1];	
					CycleItemRunning.Redraw();
				}

				if(ResultSignalItemRunning != null)
				{
					ResultSignalItemRunning.BackColor = (Color)ColorItem[ResultSignalItemRunning.Level];	
					ResultSignalItemRunning.Redraw();
				}
				ChartForm f;
				// Each value in ChartForms is cast to ChartForm, so the table must hold only
				// ChartForm values.
				foreach(DictionaryEntry en in CommonData.Setting.ChartForms)
				{
					f = (ChartForm)en.Value;
					f.panel1.BackColor = Color.White;
				}
                FT_Common.CloseAllChannel();  
				StateStopMeasure = 0;	
				Btn_Start.ImageIndex = 0;
				CheckTask();
				Btn_Add.Enabled = true;
				Btn_Del.Enabled = true;
				Btn_Ins.Enabled = true;
                Btn_PasStart.ImageIndex = 21; 
                return;
			}
			else if(StateStopMeasure == 1)
			{
                // State 1 closes the channels and moves to state 100, which none of the branches
                // here handle, before closing the form.
                FT_Common.CloseAllChannel();  
                StateStopMeasure = 100; 
				Close();
				return;
			}
			else if(StateStopMeasure == 2)
			{
				// State 2 is reset to 0 first, so this branch runs once for each request.
				StateStopMeasure = 0;
                FT_Common.CloseAllChannel();  
				// A template reload is pending when id_ReloadTemplate is above -1; it is set back
				// to -1 at once so a later stop does not apply it again.
				if (CommonData.Setting.id_ReloadTemplate > -1)
				{
					MenuEventArgs menuArgs = new MenuEventArgs();
					menuArgs.ID_Result = CommonData.Setting.id_ReloadTemplate;
					CommonData.Setting.id_ReloadTemplate = -1;
					menuArgs.IsScn = false;
					menuArgs.Name = CommonData.Setting.name_ReloadTemplate;
					// The edited template data comes from TemplateItemEdit.Tag; after the menu
					// handler runs, the chosen Name is stored as curVal and written back to the
					// tag and caption.
					menuArgs.d = (TDataEx)TemplateItemEdit.Tag;
					menuArgs.curCycle = CommonData.Setting.CurrentCycle;
					// Scrolls to the first item before the menu handler and the new address are
					// applied.
					treeListView1.Items[0].EnsureVisible();
					treeListView1_MenuOpenClicked(this, menuArgs);
					menuArgs.d.curVal = menuArgs.Name;
					TemplateItemEdit.Tag = menuArgs.d;
                    TemplateItemEdit.Text = menuArgs.d.Name + menuArgs.d.Str_Delimiter + menuArgs.d.curVal.ToString();
					SetNewAddress();
					// Start is disabled before StartMeasure so the user cannot start a second run.
					Btn_Start.Enabled = false;
					StartMeasure();
					return;
				}
				else if (CommonData.Setting.bReloadAddress)
				{
					// An address reload clears its flag, then applies the new address and restarts
					// without changing the template.
					treeListView1.Items[0].EnsureVisible();
					CommonData.Setting.bReloadAddress = false;
					SetNewAddress();
					StartMeasure();
					return;

				}
				else
				{
					// With nothing to reload, the next-cycle timer is armed, and its tick decides
					// between the next cycle and a final stop.
					TimerSetNextCycle.Enabled = true;
					return;
				}
			}
			// Any other state, such as 100, ends here with the stop timer already off.
			return;
		}

		//Install default results
		private void DefaultAllResults(object sender, System.EventArgs e)
		{
			// Writes default results for every unfinished running parameter, then redraws the
			// whole result subtree; with no running parameter table it does nothing.
			if(CommonData.Setting.MeasParamValuesRunning == null)
				return;
			
			foreach(DictionaryEntry en in CommonData.Setting.MeasParamValuesRunning)
			{
				MeasParam param = (MeasParam)en.Value;
				// Parameters already in the Done state keep their results.
				if(param.State == (int)TASK_STATE.s_Done)
					continue;
							
				// From a curr_cnt of 2 onward, parameters with a positive type_Stat keep their
				// current results.
				if(CommonData.Setting.curr_cnt > 1 && param.type_Stat > 0) //not for STAT param
					continue;

				// DefaultResult is told whether the parameter is a table; isNew is set so the
				// chart code in UpdateItemResults treats the default as a fresh point.
				bool is_table = ((TDataEx)param.d).typeParam == (int)TYPE_PARAM.tables; //Tables decoration;
				CommonData.MetPar.DefaultResult(param, is_table);
				param.ResultValue.isNew = true;
            }

            if (ResultItemRunning == null)
			    return;

		    // Mode 2 neither reloads from MetPar.Val (mode 0) nor skips State_Signal and Overload
		    // (mode 1), so the defaults just written are what gets shown.
		    for (int i=0;  i<ResultItemRunning.Items.Count;	  i++)
		    {
		        UpdateItemResults(ResultItemRunning.Items[i], -1, 2);
		    }
			
			// DoEvents lets pending UI messages run before the tree is repainted.
			Application.DoEvents();
			treeListView1.Refresh();			 
		}

		
		/// <summary>
		/// Periodic UI refresh; every request flag it reads is cleared before it is acted on, so
		/// each request is served once.
		/// </summary>
		private void UpdateAllResults(object sender, System.EventArgs e)
		{
            //Слежение за памятью
            int mem = (int)(GC.GetTotalMemory(false) / 1024);
            // GetTotalMemory is divided by 1024, so the threshold is 6000 KB; above that, a full
            // collection is forced.
            if (mem > 6000)
            {
                GC.Collect();
            }

			// Cycle parameter items are refreshed once per raised UpdateResultCycle flag, passing
			// STAT_REAS_INVALID.Ok as the update mode.
			if (ResultCycleParamItemRunning != null && CommonData.Setting.UpdateResultCycle)
			{
				CommonData.Setting.UpdateResultCycle = false;
				for (int i = 0; i < ResultCycleParamItemRunning.Count; i++)
					UpdateItemResults((TreeListViewItem)ResultCycleParamItemRunning[i], -1, (int)STAT_REAS_INVALID.Ok);	 
			}

			// Mode 1 refreshes every child of ResultItemRunning from the values already held in
			// each MeasParam, skipping State_Signal and Overload.
			if(CommonData.Setting.UpdateAllResultInCycle)
			{
			    CommonData.Setting.UpdateAllResultInCycle = false;
                for (int i = 0; i < ResultItemRunning.Items.Count; i++)
                    UpdateItemResults(ResultItemRunning.Items[i], -1, 1);
			}
			else //Update results only for signal
			{
				// The signal item is refreshed with GENERATOR.CurrentSignal, so only parameters
				// tied to that signal change unless the mode is above 0.
				if(ResultSignalItemRunning != null)
					UpdateItemResults(ResultSignalItemRunning, GENERATOR.CurrentSignal, (int)STAT_REAS_INVALID.Ok) ;
			}

			// Messages raised elsewhere through bShowMessage are shown here, on the UI timer, and
			// only once per raise.
			if (CommonData.Setting.bShowMessage)
			{
				CommonData.Setting.bShowMessage = false;
				ShowMessage(CommonData.Setting.strMessage, CommonData.Setting.strCapt);
			}

			Application.DoEvents();
		}
		
		private void DoEventHandler(object sender, System.EventArgs e)
		{
			// Pumps pending Windows messages whenever this handler is called.
			Application.DoEvents(); //allow form to update during idle time
		}



	    /// <summary>
	    /// Rewrites the children of ResItem from their running MeasParam. A child is updated when
	    /// its id_Signal equals id_signal, when id_signal is -1, or when update_all is above 0. A
	    /// mode of 0 first reloads ResultValue from MetPar.Val by Signature, and a mode of 1 skips
	    /// State_Signal and Overload.
	    /// </summary>
	    public void UpdateItemResults(TreeListViewItem ResItem, int id_signal, int update_all)
		{
			// Any exception ends the update silently, so the remaining items and the closing
			// DoEvents are skipped for this call.
			try
			{
			ChartForm frm = null;
			foreach(TreeListViewItem item in ResItem.Items)
			{
				// The item's Tag holds a TDataEx whose id_Param keys the running parameter table;
				// items without a running parameter are left as they are.
				TDataEx data = (TDataEx)item.Tag;
				MeasParam param = (MeasParam)CommonData.Setting.MeasParamValuesRunning[data.id_Param];
               
				if(param != null)
				{
					// From here on, data is the parameter's own TDataEx, which is what gets
					// written back into item.Tag.
					data = (TDataEx)param.d;
					if(param.id_Signal ==  id_signal || update_all > 0 || id_signal == -1)
					{
						string strVal = "";
						bool is_loge = false;
						if(update_all == 0)
							param.ResultValue = (Result)CommonData.MetPar.Val[param.Signature];
						else if(update_all == 1 && (param.Signature == "State_Signal" || param.Signature == "Overload"))
							continue;

						// Tables and time values finish with continue; histogram, spectrum,
						// on-time and lights fall through to the chart drawing after the switch;
						// other types are skipped.
						switch(data.typeParam)
						{
							case (int)TYPE_PARAM.tables:
								// A table shows the first element of its object array as text.
								strVal = ((object[])param.ResultValue.Res.Val)[0].ToString();
								data.curRes = strVal;
								item.Tag = data;
								item.Caption = data.Name + data.Str_Delimiter ;
								item.Value = strVal;
                                
								// Norm colouring applies only when Nrm is set: s_Warning uses the
								// break colours, and anything else uses the item's font colour and
								// ColorItem[Level+2]. Redraw is called only when the fore colour
								// changed.
								if (param.ResultValue.Res.Nrm != null)
								{	
									data.curNorm = (CommonData.NORM)param.ResultValue.Res.Nrm_All;
									Color oldColor = item.ForeColor;
									if (data.curNorm == CommonData.NORM.s_Warning)
									{
										item.ForeColor = CommonData.Setting.BreakClr;
										item.BackColor = CommonData.Setting.BackBreakClr;
									}
									else
									{
										item.ForeColor = data.FontColor;
										item.BackColor = (Color)ColorItem[item.Level + 2];
									}
									if (oldColor != item.ForeColor)
										item.Redraw();
								}
	
								// Subitems for a table show the class from Class_All_R, or the
								// range verdict from Nrm_All_R, with strNoMeters for the -99999999
								// sentinel or when there is no verdict.
								foreach(TreeListViewItem subitem1 in item.Items)
								{
									TDataEx subdata1 = (TDataEx)subitem1.Tag;
									switch(subdata1.id_Norm)
									{
										case (int)CommonData.iNormaParam.params_norm:
											if(param.ResultValue.Res.Class_All_R == -99999999 )
											{
												strVal = CommonData.Setting.strNoMeters;
												is_loge = true;
											}
											else
												strVal = param.ResultValue.Res.Class_All_R.ToString() ;
											subdata1.curRes = strVal;
											subitem1.Tag = subdata1;
											subitem1.Caption = subdata1.Name + subdata1.Str_Delimiter ;
											subitem1.Value = strVal;
											break;
                                            
										case (int)CommonData.iNormaParam.ranges_norm:
											strVal = CommonData.Setting.strNoMeters;
											if(param.ResultValue.Res.Nrm_All_R == CommonData.NORM.norm)
												strVal = CommonData.Setting.strnorma;
											else if (param.ResultValue.Res.Nrm_All_R == CommonData.NORM.s_Warning)
												strVal = CommonData.Setting.strNOnorma;
											subdata1.curRes = strVal;
											subitem1.Tag = subdata1;
											subitem1.Caption = subdata1.Name + subdata1.Str_Delimiter ;
											subitem1.Value = strVal;
											break;
									}
								}
								
								continue; 
							case (int)TYPE_PARAM.time:
                                // The value -99999999 marks "no measurement" and sets is_loge. A
                                // format containing "{0:" goes through ConvertTime with the value
                                // rounded, so 12.6 becomes Floor(13.1) = 13; any other format uses
                                // float.ToString in Russian culture.
                                if (((float[])param.ResultValue.Res.Val)[0] == -99999999.0F)
                                {
                                    strVal = CommonData.Setting.strNoMeters;
                                    is_loge = true;
                                }
                                else if (data.Format_Param.IndexOf("{0:") > -1) //HH:MM:SS
                                    strVal = ConvertTime.ConvertValue(data.Format_Param, (long)Math.Floor(((float[])param.ResultValue.Res.Val)[0] + 0.5));
                                else
								    strVal = ((float[])param.ResultValue.Res.Val)[0].ToString(data.Format_Param, CommonData.Setting.cultureRus);
								data.curRes = strVal;
								item.Tag = data;
								item.Caption = data.Name + data.Str_Delimiter ;
								item.Value = strVal;
                                
								if (param.ResultValue.Res.Nrm != null)
								{	
									data.curNorm = (CommonData.NORM)param.ResultValue.Res.Nrm_All;
									Color oldColor = item.ForeColor;
									if (data.curNorm == CommonData.NORM.s_Warning)
									{
										item.ForeColor = CommonData.Setting.BreakClr;
										item.BackColor = CommonData.Setting.BackBreakClr;
									}
									else
									{
										item.ForeColor = data.FontColor;
										item.BackColor = (Color)ColorItem[item.Level + 2];
									}
									if (oldColor != item.ForeColor)
										item.Redraw();
								}
                                foreach (TreeListViewItem subitem1 in item.Items)
								{
									TDataEx subdata1 = (TDataEx)subitem1.Tag;
									switch(subdata1.id_Norm)
									{
										case (int)CommonData.iNormaParam.params_norm:
											if(param.ResultValue.Res.Class_All_R == -99999999)
											{
												strVal = CommonData.Setting.strNoMeters;
                                                is_loge = true;
											}
											else
												strVal = param.ResultValue.Res.Class_All_R.ToString() ;
											subdata1.curRes = strVal;
											subitem1.Tag = subdata1;
											subitem1.Caption = subdata1.Name + subdata1.Str_Delimiter ;
											subitem1.Value = strVal;
											break;

										case (int)CommonData.iNormaParam.ranges_norm:
											strVal = CommonData.Setting.strNoMeters;
											if(param.ResultValue.Res.Nrm_All_R == CommonData.NORM.norm)
												strVal = CommonData.Setting.strnorma;
											else if (param.ResultValue.Res.Nrm_All_R == CommonData.NORM.s_Warning)
												strVal = CommonData.Setting.strNOnorma;
											subdata1.curRes = strVal;
											subitem1.Tag = subdata1;
											subitem1.Caption = subdata1.Name + subdata1.Str_Delimiter ;
											subitem1.Value = strVal;
											break;

										// The NOM verdict reads Nrm_All, the overall norm, while
										// the range verdict above reads Nrm_All_R.
										case (int)CommonData.iNormaParam.NOM_norm: //1-param, 2-table
											strVal = CommonData.Setting.strNoMeters;
											if(param.ResultValue.Res.Nrm_All == CommonData.NORM.norm)
												strVal = CommonData.Setting.strnorma;
											else if (param.ResultValue.Res.Nrm_All == CommonData.NORM.s_Warning)
												strVal = CommonData.Setting.strNOnorma;
											subdata1.curRes = strVal;
											subitem1.Tag = subdata1;
											subitem1.Caption = subdata1.Name + subdata1.Str_Delimiter ;
											subitem1.Value = strVal;
											break;

										// MO, SKO and the lower and upper tolerances show the
										// first element of their float array in the subitem's own
										// format; a null array or the sentinel leaves strNoMeters.
										case (int)CommonData.iNormaParam.MO_norm:
											strVal = CommonData.Setting.strNoMeters;
											if(param.ResultValue.Res.MO != null)
												{
												    if (((float[])param.ResultValue.Res.MO)[0] == -99999999) {
												        strVal = CommonData.Setting.strNoMeters;
												    }
												 else
													    strVal = ((float[])param.ResultValue.Res.MO)[0].ToString(subdata1.Format_Param, CommonData.Setting.cultureRus) ;
											}
											subdata1.curRes = strVal;
											subitem1.Tag = subdata1;
											// A non-empty Dimension is added to the caption after
											// a comma.
											if(subdata1.Dimension != "")
												subitem1.Caption = subdata1.Name + "," + subdata1.Dimension + subdata1.Str_Delimiter ;
											else
												subitem1.Caption = subdata1.Name + subdata1.Str_Delimiter ;
											subitem1.Value = strVal;
											break;

										case (int)CommonData.iNormaParam.SKO_norm:
											strVal = CommonData.Setting.strNoMeters;
											if(param.ResultValue.Res.SKO != null)
                                                    if (((float[])param.ResultValue.Res.SKO)[0] == -99999999)
                                                    {
                                                        strVal = CommonData.Setting.strNoMeters;
                                                    }
                                                    else
													strVal = ((float[])param.ResultValue.Res.SKO)[0].ToString(subdata1.Format_Param, CommonData.Setting.cultureRus) ;
											subdata1.curRes = strVal;
											subitem1.Tag = subdata1;
											if(subdata1.Dimension != "")
												subitem1.Caption = subdata1.Name + "," + subdata1.Dimension + subdata1.Str_Delimiter ;
											else
												subitem1.Caption = subdata1.Name + subdata1.Str_Delimiter ;
											subitem1.Value = strVal;
											break;

										case (int)CommonData.iNormaParam.Dn_norm:
											strVal = CommonData.Setting.strNoMeters;
											if(param.ResultValue.Res.Dopusk_Dn != null)
											    if (((float[])param.ResultValue.Res.Dopusk_Dn)[0] == -99999999)
											    {
											        strVal = CommonData.Setting.strNoMeters;
											    }
											    else
													strVal = ((float[])param.ResultValue.Res.Dopusk_Dn)[0].ToString(subdata1.Format_Param, CommonData.Setting.cultureRus) ;
											subdata1.curRes = strVal;
											subitem1.Tag = subdata1;
											if(subdata1.Dimension != "")
												subitem1.Caption = subdata1.Name + "," + subdata1.Dimension + subdata1.Str_Delimiter ;
											else
												subitem1.Caption = subdata1.Name + subdata1.Str_Delimiter ;
											subitem1.Value = strVal;
											break;

										case (int)CommonData.iNormaParam.Up_norm:
											strVal = CommonData.Setting.strNoMeters;
                                            if (param.ResultValue.Res.Dopusk_Up != null)
                                                if (((float[])param.ResultValue.Res.Dopusk_Up)[0] == -99999999)
                                                {
                                                    strVal = CommonData.Setting.strNoMeters;
                                                }
                                                else	
													strVal = ((float[])param.ResultValue.Res.Dopusk_Up)[0].ToString(subdata1.Format_Param, CommonData.Setting.cultureRus) ;
											subdata1.curRes = strVal;
											subitem1.Tag = subdata1;
											if(subdata1.Dimension != "")
												subitem1.Caption = subdata1.Name + "," + subdata1.Dimension + subdata1.Str_Delimiter ;
											else
												subitem1.Caption = subdata1.Name + subdata1.Str_Delimiter ;
											subitem1.Value = strVal;
											break;

										// These norm kinds leave the subitem text and caption as
										// they were.
										case (int)DataStruct.NORMAtype.ldtm_1920:
											break;
										case (int)DataStruct.NORMAtype.min_allowable:
											break;
									}
								}

                                //Draw chart 
		                        if (param.State != (int)TASK_STATE.s_Measured)
		                            continue;

		                            // The x coordinate is the current time as an OLE Automation
		                            // date.
		                            DateTime time_now = DateTime.Now; 
							        double dateVal = time_now.ToOADate();
							        // A real point is added when the result is new, or when the
							        // signal is none of Idle, I, Pause or -1; otherwise -1e8 is
							        // added as a gap value. The value is parsed from curRes unless
							        // it is the no-measurement case or the HH:MM:SS text, where
							        // the raw float is used.
							        if(param.ResultValue.isNew || (id_signal != (int)ItemSignal.Idle 
                                                                    && id_signal != (int)ItemSignal.I && id_signal != (int)ItemSignal.Pause && id_signal != -1))
                                    {
                                        if (!is_loge && data.Format_Param.IndexOf("{0:") < 0)
                                            param.DrawTime.Add_Trim_Point(dateVal, System.Convert.ToDouble(data.curRes, CommonData.Setting.cultureRus));
                                        else
                                            param.DrawTime.Add_Trim_Point(dateVal, System.Convert.ToDouble(((float[])param.ResultValue.Res.Val)[0], CommonData.Setting.cultureRus));
                                    }
                                    else
                                        param.DrawTime.Add_Trim_Point(dateVal, -1e8);

							        // Clearing isNew and storing the result back in MetPar.Val
							        // means a later mode-0 reload does not count the same result
							        // as new again.
							        param.ResultValue.isNew = false;
							        CommonData.MetPar.Val[param.Signature] = param.ResultValue;
							        if (data.chart_form != null)
							        {
							            // Under a lock on the chart form, the label shows curRes,
							            // the time axis moves to the newest x (read at index
							            // y.Count-1), and the line is drawn only while the graph
							            // panel is visible.
							            lock (frm = ((ChartForm) data.chart_form))
							            {
							                frm.label_txt.Text = data.curRes.ToString();
							                frm.fastChart1.ShiftNextTime((double)param.DrawTime.x[param.DrawTime.y.Count - 1]);
                                        if (frm.panel_Graph.Visible)
							                    frm.fastChart1.DrawLine(param.DrawTime.x, param.DrawTime.y, param.DrawTime.y.Count);
							            }
						            }

								continue;						    
							case (int)TYPE_PARAM.histogram:
							case (int)TYPE_PARAM.spectr:
							case (int)TYPE_PARAM.on_time:
							case (int)TYPE_PARAM.lights:
								strVal = CommonData.Setting.strNoMeters;
								// The view value's first element is cast to int; the sentinel
								// leaves strNoMeters, and a null value shows "[~~]" unless
								// type_Stat is Invalid.
								if(((object[])param.ResultValue.Res.ViewVal)[0] != null)
								{
									if(((int)((object[])param.ResultValue.Res.ViewVal)[0]) != -99999999)
										strVal = ((object[])param.ResultValue.Res.ViewVal)[0].ToString();
								}
								else if(param.type_Stat != (int)STAT_REAS_INVALID.Invalid) 
									strVal = "[~~]";
								// Unlike tables and time values, only Value is updated here; the
								// item caption is left unchanged.
								data.curRes = strVal;
								item.Value = strVal;
								
								if (param.ResultValue.Res.Nrm != null)
								{	
									data.curNorm = (CommonData.NORM)param.ResultValue.Res.Nrm_All;
									Color oldColor = item.ForeColor;
									if (data.curNorm == CommonData.NORM.s_Warning)
									{
										item.ForeColor = CommonData.Setting.BreakClr;
										item.BackColor = CommonData.Setting.BackBreakClr;
									}
									else
									{
										item.ForeColor = data.FontColor;
										item.BackColor = (Color)ColorItem[item.Level + 2];
									}
									if (oldColor != item.ForeColor)
										item.Redraw();
								}

								foreach(TreeListViewItem subitem1 in item.Items)
								{
									TDataEx subdata1 = (TDataEx)subitem1.Tag;
									// strVal is reset for every subitem, so a norm kind matched by
									// no case shows strNoMeters.
									strVal = CommonData.Setting.strNoMeters;
									switch(subdata1.id_Norm)
									{
										case (int)DataStruct.NORMAtype.single: 
										case (int)DataStruct.NORMAtype.period:
											// Single and period norms show the subitem's own
											// stored value, not a measured result.
											strVal =  ((object)subdata1.curVal).ToString();
											break;

										case (int)CommonData.iNormaParam.params_norm:
											if(param.ResultValue.Res.Class_All_R == -99999999 )
												strVal = CommonData.Setting.strNoMeters;
											else
												strVal = param.ResultValue.Res.Class_All_R.ToString() ;
											break;

										case (int)CommonData.iNormaParam.ranges_norm:
											strVal = CommonData.Setting.strNoMeters;
											if(param.ResultValue.Res.Nrm_All_R == CommonData.NORM.norm)
												strVal = CommonData.Setting.strnorma;
											else if (param.ResultValue.Res.Nrm_All_R == CommonData.NORM.s_Warning)
												strVal = CommonData.Setting.strNOnorma;
											break;

										case (int)CommonData.iNormaParam.NOM_norm:
											strVal = CommonData.Setting.strNoMeters;
											if(param.ResultValue.Res.Nrm_All == CommonData.NORM.norm)
												strVal = CommonData.Setting.strnorma;
											else if (param.ResultValue.Res.Nrm_All == CommonData.NORM.s_Warning)
												strVal = CommonData.Setting.strNOnorma;
											break;

										case (int)CommonData.iNormaParam.MO_norm:
											if(param.ResultValue.Res.MO != null && ((float[])param.ResultValue.Res.MO)[0] != -99999999)
												strVal = "[табл]"; 
											break;

										case (int)CommonData.iNormaParam.SKO_norm:
											if(param.ResultValue.Res.SKO != null && ((float[])param.ResultValue.Res.SKO)[0] != -99999999)
												strVal = "[табл]"; 
											break;

										case (int)CommonData.iNormaParam.Dn_norm:
											if(param.ResultValue.Res.Dopusk_Dn != null && ((float[])param.ResultValue.Res.Dopusk_Dn)[0] != -99999999)
												strVal = "[~~]"; 
											break;

										case (int)CommonData.iNormaParam.Up_norm:
											if(param.ResultValue.Res.Dopusk_Up != null && ((float[])param.ResultValue.Res.Dopusk_Up)[0] != -99999999)
												strVal = "[~~]"; 
											break;

										case (int)CommonData.iNormaParam.ldtm_1920:
											break;
										case (int)CommonData.iNormaParam.min_allowable:
											break;
									}
									subdata1.curRes = strVal;
									subitem1.Tag = subdata1;
									if(subdata1.Dimension != "")
										subitem1.Caption = subdata1.Name + "," + subdata1.Dimension + subdata1.Str_Delimiter ;
									else
										subitem1.Caption = subdata1.Name + subdata1.Str_Delimiter ;
									subitem1.Value = strVal;
								}
								break;
								
							default:
								continue;
						}
						if(data.chart_form != null)
						{
							// The drawing mode follows the chart form's own d_Charting.typeParam
							// rather than data.typeParam.
							frm = (ChartForm)data.chart_form;
							switch(frm.d_Charting.typeParam)
							{
								case (int)TYPE_PARAM.histogram:
									// The histogram axes are reset only for P862_Histogram with Ok
									// status and increasing X ends. For example, X[0]=0 and
									// X[sz_X-1]=5 set x to 0..5, with y taken from minVal, maxVal
									// and inc.
									if (param.type_Stat == (int)STAT_REAS_INVALID.Ok && param.Signature == "P862_Histogram" && param.ResultValue.Res.X != null && ((float[])param.ResultValue.Res.X)[0] < ((float[])param.ResultValue.Res.X)[param.ResultValue.Res.sz_X - 1])
                                        frm.fastChart1.SetMinMax(data.minVal, data.maxVal, data.inc,
											((float[])param.ResultValue.Res.X)[0], ((float[])param.ResultValue.Res.X)[param.ResultValue.Res.sz_X - 1], frm.fastChart1.Increment_X);
									if (frm.panel_Graph.Visible)
									{
										// Ok draws Val; Invalid draws Dopusk_Dn, or Dopusk_Up if
										// that is null; any other status draws nothing. When the
										// table panel is visible instead, PrepareTable fills it.
										if(param.type_Stat == (int)STAT_REAS_INVALID.Ok)
	 										frm.fastChart1.DrawArea((float[])param.ResultValue.Res.X, (float[])param.ResultValue.Res.Val, param.ResultValue.Res.sz_X);
										else if(param.type_Stat == (int)STAT_REAS_INVALID.Invalid)
										{
											 if((float[])param.ResultValue.Res.Dopusk_Dn!= null) 
												frm.fastChart1.DrawArea((float[])param.ResultValue.Res.X, (float[])param.ResultValue.Res.Dopusk_Dn, param.ResultValue.Res.sz_X);
											 else if((float[])param.ResultValue.Res.Dopusk_Up!= null) 
												frm.fastChart1.DrawArea((float[])param.ResultValue.Res.X, (float[])param.ResultValue.Res.Dopusk_Up, param.ResultValue.Res.sz_X);
										}
									}
									else if (frm.panel_Table.Visible)
									{
										frm.PrepareTable(param);
									}
									break;
 
								case (int)TYPE_PARAM.on_time:
									    // For on-time, spectrum and lights, Maximum_X only grows
									    // to the last X value and is never reduced here.
									    if (param.ResultValue.Res.X != null && frm.fastChart1.Maximum_X < ((float[])param.ResultValue.Res.X)[param.ResultValue.Res.sz_X - 1])
									        frm.fastChart1.SetMax_X(((float[])param.ResultValue.Res.X)[param.ResultValue.Res.sz_X - 1]);
									    if (frm.panel_Graph.Visible)
									    {
									        // On-time results are drawn with DrawFewLine, spectra
									        // with DrawLine and lights with DrawPoint, all using
									        // the same choice between value and tolerance arrays.
									        if (param.type_Stat == (int)STAT_REAS_INVALID.Ok)
									            frm.fastChart1.DrawFewLine((float[]) param.ResultValue.Res.X,
									                                       (float[]) param.ResultValue.Res.Val,
									                                       param.ResultValue.Res.sz_X);
									        else if (param.type_Stat == (int)STAT_REAS_INVALID.Invalid)
									        {
									            if ((float[]) param.ResultValue.Res.Dopusk_Dn != null)
									                frm.fastChart1.DrawFewLine((float[]) param.ResultValue.Res.X,
									                                           (float[]) param.ResultValue.Res.Dopusk_Dn,
									                                           param.ResultValue.Res.sz_X);
									            else if ((float[]) param.ResultValue.Res.Dopusk_Up != null)
									                frm.fastChart1.DrawFewLine((float[]) param.ResultValue.Res.X,
									                                           (float[]) param.ResultValue.Res.Dopusk_Up,
									                                           param.ResultValue.Res.sz_X);
									        }
									    }
									    else if (frm.panel_Table.Visible)
									    {
									        frm.PrepareTable(param);
									    }
				
									break;

								case (int)TYPE_PARAM.spectr:
									 if (param.ResultValue.Res.X != null && frm.fastChart1.Maximum_X < ((float[])param.ResultValue.Res.X)[param.ResultValue.Res.sz_X - 1])
									     frm.fastChart1.SetMax_X(((float[])param.ResultValue.Res.X)[param.ResultValue.Res.sz_X - 1]);
									 if (frm.panel_Graph.Visible)
									 {
										if(param.type_Stat == (int)STAT_REAS_INVALID.Ok)
											 frm.fastChart1.DrawLine((float[])param.ResultValue.Res.X, (float[])param.ResultValue.Res.Val, param.ResultValue.Res.sz_X);
										else if(param.type_Stat == (int)STAT_REAS_INVALID.Invalid)
										{
											if((float[])param.ResultValue.Res.Dopusk_Dn!= null) 
												frm.fastChart1.DrawLine((float[])param.ResultValue.Res.X, (float[])param.ResultValue.Res.Dopusk_Dn, param.ResultValue.Res.sz_X);
											else if((float[])param.ResultValue.Res.Dopusk_Up!= null) 
												frm.fastChart1.DrawLine((float[])param.ResultValue.Res.X, (float[])param.ResultValue.Res.Dopusk_Up, param.ResultValue.Res.sz_X);
										}
									 }
									 else if (frm.panel_Table.Visible)
									 {
										 frm.PrepareTable(param);
									 }
									break;

								case (int)TYPE_PARAM.lights:
									    if (param.ResultValue.Res.X != null &&
									        frm.fastChart1.Maximum_X < ((float[]) param.ResultValue.Res.X)[param.ResultValue.Res.sz_X - 1])
									        frm.fastChart1.SetMax_X(((float[]) param.ResultValue.Res.X)[param.ResultValue.Res.sz_X - 1]);
									    if (frm.panel_Graph.Visible)
									    {
									        if (param.type_Stat == (int)STAT_REAS_INVALID.Ok)
									            frm.fastChart1.DrawPoint((float[]) param.ResultValue.Res.X,
									                                     (float[]) param.ResultValue.Res.Val,
									                                     param.ResultValue.Res.sz_X);
									        else if (param.type_Stat == (int)STAT_REAS_INVALID.Invalid)
									        {
									            if ((float[]) param.ResultValue.Res.Dopusk_Dn != null)
									                frm.fastChart1.DrawPoint((float[]) param.ResultValue.Res.X,
									                                         (float[]) param.ResultValue.Res.Dopusk_Dn,
									                                         param.ResultValue.Res.sz_X);
									            else if ((float[]) param.ResultValue.Res.Dopusk_Up != null)
									                frm.fastChart1.DrawPoint((float[]) param.ResultValue.Res.X,
									                                         (float[]) param.ResultValue.Res.Dopusk_Up,
									                                         param.ResultValue.Res.sz_X);
									        }
									    }
									    else if (frm.panel_Table.Visible)
									    {
									        frm.PrepareTable(param);
									    }
				
									break;
							}
						}
					}
				}
			}
			// Pumps messages once after all children have been processed.
			Application.DoEvents();
			}
            catch
            {
            }
		}
	}
}
