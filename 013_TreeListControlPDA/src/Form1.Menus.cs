/*
 * Menu handlers and helpers of the main form: they load a profile, open the template,
 * configuration and result dialogs, run database import, export and VACUUM, and manage the Window
 * menu for the chart and battery forms. ResetGenerator reprograms the analyzer registers for each
 * signal phase and computes when the phase and the signal end. Other helpers show the message
 * panel, clear one parameter slot, read and write window bounds in an ini file, and enable the
 * start buttons by task. State is shared through static Setting fields and form fields such as
 * batt_form, tm_start and bLoadProfile. Import and export close the database before their dialog
 * and reopen it afterwards.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Configuration;
using System.Resources;
using TreeListViewEx.ListViewEx; 
using System.Runtime.InteropServices.API;
using System.Runtime.InteropServices;
using WaveLib;
using FastChart;
using Microsoft.Test.Simulation;
using Generator;
using FTD2XX.NET;
using FTDI_Device;
using XmlProvider;
using UpDownSpinEditControl;
using Meter;
using DataStruct;
using DrawTypeDev;
using CommonData;
using System.Data;
using SQLiteEngine;
using HFData;
using TimeEdit;

namespace TreeListControl_PDA {
	public partial class Form1 : System.Windows.Forms.Form {
		
		/// <summary>
		/// Disables every toolbar button while LoadProfile runs, then re-enables them all only if
		/// LoadProfile returned true. The button at idxClose is re-enabled either way, so a failed
		/// load can still be closed. bOpnDataBase is passed through unchanged.
		/// </summary>
		private void ProcessLoadProfile(bool bOpnDataBase)
		{
			for (int i = 0; i < toolBar1.Buttons.Count; i++) {
				toolBar1.Buttons[i].Enabled = false;
			} 
			// CheckTask returns at once while bLoadProfile is set. The flag is cleared before the
			// final CheckTask call, so that call really updates the start buttons.
			bLoadProfile = true;
			ShowMessage("Идет загрузка приложения...", "Внимание!");
     			
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			// DoEvents lets the message form and the wait cursor paint before LoadProfile blocks
			// the UI thread.
			System.Windows.Forms.Application.DoEvents();

			bool ret = false;
			ret = LoadProfile(bOpnDataBase);
		
			System.Windows.Forms.Cursor.Current = Cursors.Default;
			FormMsg.Visible = false;
			treeListView1.Focus();

			for (int i = 0; i < toolBar1.Buttons.Count; i++) {
				toolBar1.Buttons[i].Enabled = ret;
			} 
			toolBar1.Buttons[idxClose].Enabled = true;
			bLoadProfile = false;
			CheckTask();
		}
		
		/// <summary>
		/// Only a Yes result activates the chosen scenario and reloads the profile, without
		/// reopening the database; any other result does nothing.
		/// </summary>
		private void menuItem4_Click_1(object sender, System.EventArgs e)
		{
			DialogForm f_Dlg = new DialogForm("Шаблоны", 2, Setting.NodeTemplate, "", 1);
			if (f_Dlg.ShowDialog() == DialogResult.Yes) {
				SetActiveScn();
				ProcessLoadProfile(false);
				this.Focus();
			}
		}

		/// <summary>
		/// Whatever the result, the configuration dialog only returns focus to the form; nothing is
		/// reloaded.
		/// </summary>
		private void menuItem4_Click_2(object sender, System.EventArgs e)
		{
			DialogForm f_Dlg = new DialogForm("Конфигурации", 2, Setting.NodeConfig, "", 2);
			if (f_Dlg.ShowDialog() == DialogResult.OK) {
				this.Focus();
			}
		}
		
		/// <summary>
		/// PrepareBeforeViewResult fills ds_result through its out parameter, and the result form
		/// is then shown modally over the main form.
		/// </summary>
		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			DataSet ds_result;
			PrepareBeforeViewResult(out ds_result, true, -1, -1);
			DialogResultForm f_Result = new DialogResultForm(ds_result, 0, true);
			f_Result.BringToFront();
			if (f_Result.ShowDialog() == DialogResult.OK) {
				this.Focus();
			}
		}

		/// <summary>
		/// The database is closed before ImpExpForm runs in mode 1 and reopened after it, then the
		/// template node list is re-read. File.SetAttributes replaces all attributes, so setting
		/// only Archive also clears a read-only flag on the database file.
		/// </summary>
		private void mItem_ImpTemplate_Click(object sender, System.EventArgs e)
		{
			StatementParser.CloseDataBase(); 
			System.IO.File.SetAttributes(Setting.DBLocation, System.IO.FileAttributes.Archive);
			ImpExpForm f = new ImpExpForm(1);
			f.ShowDialog();
			OpenDataBase();
			Setting.GetNodeTemplate();
		}

		/// <summary>
		/// VACUUM makes SQLite rebuild and compact the database file. It runs synchronously on the
		/// UI thread, so the wait cursor is shown and painted first.
		/// </summary>
		private void menuItem1_Click_1(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor; 
       		System.Windows.Forms.Application.DoEvents();
			string SQL = "VACUUM";
			StatementParser.UpdateSQLite(SQL);
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Same sequence as the template import, but with ImpExpForm in mode 0, and both the
		/// template and the scenario node lists are reloaded afterwards.
		/// </summary>
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			StatementParser.CloseDataBase(); 
			System.IO.File.SetAttributes(Setting.DBLocation, System.IO.FileAttributes.Archive);
			ImpExpForm f = new ImpExpForm(0);
			f.ShowDialog();
			OpenDataBase();
			Setting.GetNodeTemplate();
			Setting.GetNodeScn();
		}

		/// <summary>
		/// Window menu items are matched to forms by caption text only. The first chart whose
		/// caption matches is raised and the method returns; only if none matches is the battery
		/// form checked.
		/// </summary>
		private void menuItem_Window_Click(object sender, System.EventArgs e)
		{
			string caption = ((MenuItem)sender).Text; 
			foreach (DictionaryEntry ItemForm in Setting.ChartForms) {
				if (((ChartForm)ItemForm.Value).label_Caption.Text == caption) {
					((ChartForm)ItemForm.Value).BringToFront();
					return;
				}
			}
			if (batt_form != null && caption == ((BattForm)batt_form).label_Caption.Text) {
				((BattForm)batt_form).BringToFront();
			}
			System.Windows.Forms.Application.DoEvents(); 
		}

		/// <summary>
		/// Hardware setup runs only when the phase has a timer (Timer_ms above -1) and the signal
		/// has Timer_s above 0. It stops sound if the format changed, stops the DAC, writes the
		/// register command list and gain settings, restarts reading, loads the generator, restarts
		/// sound and the DAC, and resets the alarm. The timing part below always runs.
		/// </summary>
		private void ResetGenerator()
		{
			int cur_tm = Environment.TickCount; 
			int[] t = new Int32[15]; //debug
			t[0] = cur_tm;

			int new_setgen_regvalue = 0;
			// The signal comes from SignalsRunning at SignalManager1.idxSignal, and the phase from
			// its StepPhase at currStepPhase. Both indexes must be valid, or the cast or indexer
			// throws.
			Signal s = (Signal)(Setting.SignalsRunning[SignalManager1.idxSignal]);
			TStepPhase stepPhase = ((TStepPhase)(s.StepPhase[s.currStepPhase]));
			int iSetPGA_Met = 0;

			if (stepPhase.Timer_ms > -1 && s.Timer_s > 0) {
				t[1] = Environment.TickCount; 
				if (Setting.bNoSound==0) {
					// Sound is stopped only when its sample rate or ADC size differs from the
					// analyzer parameters. Invoke runs StopSound on the form's thread and waits
					// for it; the matching check after the generator write restarts it.
					if (sound.Fs_Hz != (int)Setting.Analyzer_param.Fs_Hz
						|| sound.szADC != (int)Setting.Analyzer_param.M_ADC_sz ) {
						this.Invoke(new EventHandler(this.StopSound));
					} 
				} 

				if (stepPhase.bResetCodec) {
					FT_Common.StopDAC(); 
					FT_Common.CmdClearFTDI();
				} 
				t[2] = Environment.TickCount; //debug
				// For type_Obj 1, bit 1 of register 0x07 on device 0x2A is set if it is clear: a
				// read of 0x04 writes 0x06. The power state at idxClose is then marked on and the
				// code waits 300 ms. If the bit is already set, there is no write and no wait.
				if (Setting.Analyzer_param.type_Obj == 1) {
					int regValue = FT_Common.GetI2C_Value(0x2A, 0x07);
					if ((regValue & 2) == 0) {
						regValue |= 2;
						FT_Common.SetI2C_Value(0x2A, 0x07, regValue);
						FT_Common.pwr_state[idxClose].State = true;
						Thread.Sleep(300);
					}
					t[3] = Environment.TickCount; //debug
				} 

				// new_setgen_regvalue is always 0 here, so register 0x27 on device 0x5E is zeroed
				// before the command list runs. It is rewritten with iSetPGA_Met further down only
				// when bOverloading is set.
				FT_Common.SetI2C_Value(0x5E, 0x27, new_setgen_regvalue);
				t[4] = Environment.TickCount; //debug
				// Commands run in list order. An entry with DevAddress -1 is a pause of Val
				// milliseconds between writes. Register 0x28 on devices 0x5E or 0x5F goes through
				// CmdSetRelay; every other register is a plain I2C write.
				for (int i=0; i<Setting.Analyzer_param.I2C_Command.Count; i++) {
					TI2C_Cmd iTemp = (TI2C_Cmd)(Setting.Analyzer_param.I2C_Command[i]);
					if (iTemp.DevAddress == -1) {
						System.Threading.Thread.Sleep(iTemp.Val);
					} else {
						//// выставить усиление по измерительному каналу ////
						if (iTemp.DevAddress == 0x5E && iTemp.RegAddress == 0x28
							|| iTemp.DevAddress == 0x5F && iTemp.RegAddress == 0x28) {
							// For signal 269 in phase 1, writing 0x19 to register 0x28 of device
							// 0x5F stores the elapsed ms since CODEC_timeStart_ms in
							// Delta_CODEC_timeStart_ms.
							if (iTemp.DevAddress == 0x5F && iTemp.RegAddress == 0x28
								&& iTemp.Val == 0x19 
								&& s.id_Signal == 269 && stepPhase.numPhase == 1) {
								int cur_tm1 = Environment.TickCount; 
								Setting.Delta_CODEC_timeStart_ms = cur_tm1 - Setting.CODEC_timeStart_ms;
							} 
							FT_Common.CmdSetRelay(iTemp.DevAddress, iTemp.RegAddress, iTemp.Val);
						} else {
							FT_Common.SetI2C_Value(iTemp.DevAddress, iTemp.RegAddress, iTemp.Val);
						} 
					} 
				} 

					// The level register starts at 0xFF and drops by 0x35 to 0xCA when the highest
					// of Gen_L[0], Gen_L[4] and Gen_File_L_dBm is below -20. For example, levels
					// -25, -30 and -22 give a maximum of -22 and write 0xCA, while a maximum of
					// exactly -20 keeps 0xFF.
					if (stepPhase.Gen_On) {
						int iValue = 0xFF;
						float max_Level = Math.Max(stepPhase.Gen_L[0], stepPhase.Gen_L[4]);
						max_Level = Math.Max(stepPhase.Gen_File_L_dBm, max_Level);
						if (max_Level < -20) iValue = iValue - 0x35;
						FT_Common.SetI2C_Value(0x10, 0xD0, iValue);
					} 

					//// выставляем усиление тракта измерения MET
					if (stepPhase.Met_Max_L == 2) {
						FT_Common.SetI2C_Value(0x10, 0xD8, 0x14);
						FT_Common.CmdSetRelayK6(0x5E, 0x28, 0x20);
						iSetPGA_Met = 1;
					} else {
						iSetPGA_Met = 2;
						FT_Common.SetI2C_Value(0x10, 0xD8, 0x00);
						if (stepPhase.Met_Max_L == 1) {
							FT_Common.CmdSetRelayK6(0x5E, 0x28, 0x20);
						} else {
							FT_Common.CmdSetRelayK6(0x5E, 0x28, 0x00);
						} 
					} 
					// Replaces the 0 written to register 0x27 earlier with the gain selection 1 or
					// 2.
					if (stepPhase.bOverloading) {
						FT_Common.SetI2C_Value(0x5E, 0x27, iSetPGA_Met);
					} 

				cur_tm = Environment.TickCount; 
				t[5] = cur_tm; //debug
				// Reading is restarted and the FIFO and FTDI buffers are cleared only after all
				// register writes, and tmp_pr is zeroed with them.
				if (stepPhase.bResetCodec) {
					FT_Common.RestartRead();
					FT_Common.CmdResetFIFO();
					FT_Common.CmdClearFTDI(); 
					Setting.tmp_pr = 0;
				} 
				cur_tm = Environment.TickCount; 
				t[6] = cur_tm; //debug

 				// The generator buffer is written only when the phase generates and the full DAC
 				// byte size is positive.
 				if (stepPhase.Gen_On && Setting.Analyzer_param.G_DAC_byte_full_sz > 0) {
					GENERATOR.Writing((int)Setting.Analyzer_param.G_DAC_byte_full_sz); 
				} 

				cur_tm = Environment.TickCount; 
				t[7] = cur_tm; //debug

				if (Setting.bNoSound==0) {
					if (sound.Fs_Hz != (int)Setting.Analyzer_param.Fs_Hz
						|| sound.szADC != (int)Setting.Analyzer_param.M_ADC_sz ) {
						this.Invoke(new System.EventHandler(this.StartSound));
					} 
				} 
				t[8] = Environment.TickCount; //debug

				// CODEC_timeStart_ms is stamped just before StartDAC. It is the base from which
				// the signal-269 delta is measured in a later call.
				if (stepPhase.bResetCodec) {
					Setting.CODEC_timeStart_ms = Environment.TickCount; 
					FT_Common.StartDAC(); 
					t[9] = Environment.TickCount; //debug
					if (Setting.bNoSound==0) {
						this.Invoke(new System.EventHandler(this.RestartPlay));
					}
					t[idxWindow] = Environment.TickCount; //debug
				} 
			    
				FT_Common.ResetAlarm();  
			} 
 
			// tm_start is taken after all hardware setup. Because end times add Timer_ms to it,
			// time spent writing registers does not shorten the phase.
			tm_start = Environment.TickCount;
			t[11] = Environment.TickCount; //debug
			// On a signal change with a sync start set, the sync time is first clamped so it is
			// not later than tm_start. Both end times are then computed from it, and it is
			// advanced by the signal length so the next signal chains on. Example: sync 10000,
			// tm_start 10500, Timer_ms 2000 and Timer_s 5 give a phase end of 12000, a signal end
			// of 15000 and a new sync of 15000.
			if (SignalManager1.bChangeSignal) {
				if (Setting.SyncSignal_timeStart_ms > 0) {
					t[idxClose] = Environment.TickCount; //debug
					if (Setting.SyncSignal_timeStart_ms > tm_start) {
						Setting.SyncSignal_timeStart_ms = tm_start;
					}
					stepPhase.TimerEnd_ms = Setting.SyncSignal_timeStart_ms + stepPhase.Timer_ms;
					SignalManager1.TimeEnd_ms = Setting.SyncSignal_timeStart_ms + s.Timer_s * 1000;
					Setting.SyncSignal_timeStart_ms += s.Timer_s * 1000;
				} else {
					stepPhase.TimerEnd_ms = tm_start + stepPhase.Timer_ms;
					SignalManager1.TimeEnd_ms = tm_start + s.Timer_s * 1000;
				} 
				// With bSaveSyncPhase_timeStart set, the next phase of this signal starts from
				// this phase's end instead of from its own tm_start.
				if (Setting.bSaveSyncPhase_timeStart) {
					Setting.SyncPhase_timeStart_ms = stepPhase.TimerEnd_ms;
				} else {
					Setting.SyncPhase_timeStart_ms = 0;
				} 
			} else {
				// Within the same signal, a set phase sync gives the end time and advances by
				// Timer_ms: sync 12000 with Timer_ms 3000 gives an end of 15000 and a sync of
				// 15000. The signal end is then pushed to at least 20000 ms past the phase end, so
				// 16000 becomes 35000.
				if (Setting.SyncPhase_timeStart_ms > 0) {
					stepPhase.TimerEnd_ms = Setting.SyncPhase_timeStart_ms + stepPhase.Timer_ms;
					Setting.SyncPhase_timeStart_ms += stepPhase.Timer_ms;
				} else {
					stepPhase.TimerEnd_ms = tm_start + stepPhase.Timer_ms;
				} 
				if (SignalManager1.TimeEnd_ms < stepPhase.TimerEnd_ms + 20000) {
					SignalManager1.TimeEnd_ms = stepPhase.TimerEnd_ms + 20000;
				} 
			} 

			// For signal 272, Delta_CODEC_timeStart_ms is overwritten with the phase length.
			if (s.id_Signal == 272) {	//  Звук 
				Setting.Delta_CODEC_timeStart_ms = stepPhase.Timer_ms;
			}
			// In task 8 with signal 821, or task 3 with signal 870, phase 3 under passive start
			// sets the signal sync start to this phase's end. The next signal change then chains
			// to it, and the state is reported through Calc.SetResult.
			if (Setting.curTask == 8 && s.id_Signal == 821 
				|| Setting.curTask == 3 && s.id_Signal == 870) {
				if (stepPhase.numPhase == 3 && Setting.bPassiveStart) {
					Setting.SyncSignal_timeStart_ms = tm_start + stepPhase.Timer_ms;
					Calc.SetResult("State_Signal", "",
						"передача синхросигнала", null); 
				} 
			} 
		}

		private void menuItem_Rotate_Click(object sender, System.EventArgs e)
		{
		}

		private void Menu_Alarm_Popup(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Only one battery form exists at a time; a second call just raises it. A new form fills
		/// the client area left of panel_base, less a 5 px margin, and the bounds are set again
		/// after Show. A Window menu item is added with its caption, the same text used to find it
		/// on click and to remove it on closing.
		/// </summary>
		private void ShowBattForm()
		{
			if (batt_form != null) {
				((BattForm)batt_form).BringToFront();
				return;
			} 
			Rectangle bounds = new Rectangle(0, 0
				, this.ClientSize.Width - panel_base.Bounds.Width - 5, panel_base.ClientSize.Height - 5); 

			BattForm orderform = new BattForm(this, bounds); 			
			batt_form = orderform; 			
			orderform.Closing += new System.ComponentModel.CancelEventHandler(this.BattForm_Closing);
			orderform.FormBorderStyle = FormBorderStyle.Sizable;
			APIsUser32.GetSystemMetrics(APIsEnums.SystemMetricsCodes.CXVSCROLL);
			orderform.Show(); 
			orderform.Bounds = new Rectangle(0, 0
				, this.ClientSize.Width - panel_base.Bounds.Width - 5, panel_base.ClientSize.Height - 5);

			MenuItem m_id = new MenuItem();
			((MenuItem)m_id).Text = orderform.label_Caption.Text;
			m_id.Click += new System.EventHandler(this.menuItem_Window_Click); 
			Menu_Window.MenuItems.Add(m_id); 
			System.Windows.Forms.Application.DoEvents(); 

		} 

		/// <summary>
		/// Runs PrevCloseBatt unless the form reports bClosed, then removes the first Window menu
		/// item with the form's caption. It clears batt_form so the next ShowBattForm creates a new
		/// form, and returns at once when batt_form is already null.
		/// </summary>
		private void BattForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (batt_form == null) return;
			lock(batt_form) {
				if (! ((BattForm)sender).bClosed) {
					((BattForm)sender).PrevCloseBatt();
				}
				string caption = ((BattForm)sender).label_Caption.Text;
				for (int i = 0; i < Menu_Window.MenuItems.Count; i++) {
					if (Menu_Window.MenuItems[i].Text == caption) {
						Menu_Window.MenuItems.Remove(Menu_Window.MenuItems[i]);
						break;
					}
				}
				batt_form = null;
			}
			System.Windows.Forms.Application.DoEvents(); 
		}

		/// <summary>
		/// Resets tm_start, the same field ResetGenerator sets, and saves the text as base_msg so
		/// UpdateShowMessage can append beneath it. While a scenario is running, the title includes
		/// the call counter curr_cnt. The bounds read before the form is made visible are written
		/// back afterwards, so showing it keeps its earlier position and size.
		/// </summary>
		private void ShowMessage(string msg, string Capt)
		{
			this.tm_start = Environment.TickCount;
			Msg.Text = msg;
			base_msg = Msg.Text;
			if (Setting.bStartScn) {
				FormMsg.Text = " Вызов №" + Convert.ToString(Setting.curr_cnt) + " " + Capt;
			} else {
				FormMsg.Text = " " + Capt;
			} 
			FormMsg_Bounds = FormMsg.Bounds;
			FormMsg.Visible = true; 
			FormMsg.Bounds = FormMsg_Bounds;
		} 

		/// <summary>
		/// Each call replaces the previous extra line, so only base_msg and the latest msg are
		/// shown.
		/// </summary>
		private void UpdateShowMessage(string msg)
		{
			Msg.Text =  base_msg + "\r\n" + msg; 
    			System.Windows.Forms.Application.DoEvents(); 
		} 

		private void pictureBox1_Click(object sender, System.EventArgs e)
		{
		}

		private void pictureBox_Close_Click(object sender, System.EventArgs e)
		{
			panel_Msg.Visible = false;
		}

		private void Msg_GotFocus(object sender, System.EventArgs e)
		{
			FormMsg.BringToFront();
		}

		/// <summary>
		/// In slot curParamValues, removes the parameters whose typeUpdate is at least type: type 2
		/// removes 2 and 3 and keeps 0 and 1. Keys are gathered first because a Hashtable cannot be
		/// changed while it is enumerated. The slot's other collections are cleared without null
		/// checks, so they must exist.
		/// </summary>
		public void ClearTemplateParamValues(int type)
		{
			int index = Setting.curParamValues;
			if (Setting.arrParamValues[index] != null) {
				ArrayList iClear = new ArrayList();
				foreach (DictionaryEntry dCurrent in ((System.Collections.Hashtable)Setting.arrParamValues[index])) {
					if (((DataStruct.TDataEx)dCurrent.Value).typeUpdate < type) continue;
					iClear.Add(dCurrent.Key);
				}
				for (int i = 0; i < iClear.Count; i++) {
					((System.Collections.Hashtable)Setting.arrParamValues[index]).Remove(iClear[i]);
				}
			}
			((System.Collections.Hashtable)Setting.arrMeasParamValues[index]).Clear();

			((ArrayList)Setting.arrSignalValues[index]).Clear(); 
			((ArrayList)Setting.arrSignals[index]).Clear(); 
			((ArrayList)Setting.arrVisibleMeasParam[index]).Clear(); 
			((ArrayList)Setting.arrResultValues[index]).Clear(); 
			if (ds_Template != null) {
				ds_Template.Clear();
			}

			// Setting's working fields are pointed again at the current slot's entries, so code
			// reading Setting.ParamValues and the others sees this slot.
			Setting.ParamValues = (System.Collections.Hashtable)(Setting.arrParamValues[Setting.curParamValues]);
			Setting.MeasParamValues = (System.Collections.Hashtable)(Setting.arrMeasParamValues[Setting.curParamValues]);
			Setting.bUpdateTemplate = (UpdateState)Setting.arrbUpdateTemplate[Setting.curParamValues];
			Setting.bUpdateResult = (UpdateState)Setting.arrbUpdateResult[Setting.curParamValues];
			Setting.SignalValues = (ArrayList)Setting.arrSignalValues[Setting.curParamValues];
			Setting.ResultValues = (ArrayList)Setting.arrResultValues[Setting.curParamValues];
			Setting.Signals = (ArrayList)Setting.arrSignals[Setting.curParamValues];
			Setting.VisibleMeasParam = (ArrayList)Setting.arrVisibleMeasParam[Setting.curParamValues];
		}

		/// <summary>
		/// The forms are copied to a list before any CloseChart call, so Setting.ChartForms is not
		/// being enumerated while charts close.
		/// </summary>
		public void ClearChartForms()
		{
			ArrayList iChartForms = new ArrayList();
			iChartForms.Clear();
			foreach (DictionaryEntry dCurrent in Setting.ChartForms) {
				iChartForms.Add(dCurrent.Value);
			}
			for (int i = 0; i < iChartForms.Count; i++) {
				((ChartForm)iChartForms[i]).CloseChart();
			}
		}

		/// <summary>
		/// Picks the chart with the lowest OrderCreate. ChartForms must hold at least one form; if
		/// it is empty, firstChart stays null and the call throws.
		/// </summary>
		public void CloseFirstChart()
		{
			ChartForm firstChart = null;
			foreach (DictionaryEntry dCurrent in Setting.ChartForms) {
				if (firstChart == null) {
					firstChart = (ChartForm)dCurrent.Value;
				} else if (firstChart.OrderCreate > ((ChartForm)dCurrent.Value).OrderCreate) {
					firstChart = (ChartForm)dCurrent.Value;
				} 
			}
			firstChart.CloseChart();
		}

		private void menuItem3_Click_1(object sender, System.EventArgs e)
		{
			MessageBox.Show("Версия ПО V1.20 от 10.07.2012", "О программе...");
		}

		/// <summary>
		/// The curVal of parameter 17 selects the cycle mode, and Calc.InitCycle runs only for
		/// modes 1 to 3 and 10 to 14. Parameter 17 must be present, since it is cast without a
		/// check.
		/// </summary>
		private void InitCycleMeasParam()
		{
			int cCycleMeasParam = Convert.ToInt32(((DataStruct.TDataEx)Setting.ParamValues[17]).curVal);
			Setting.UpdateResultCycle = true;
			switch (cCycleMeasParam) {
				case 1: case 2: case 3:
				case 10: case 11: case 12: case 13: case 14:
					Calc.InitCycle();
				break;
			}

			// A chart whose id_Param is no longer among the measured parameters is relinked by its
			// key, built as cycle_signal_param: cycle 2, signal 269 and parameter 5 give
			// "2_269_5". Echo charts then get their axis ranges applied again.
			foreach (DictionaryEntry entry in Setting.ChartForms) {
				ChartForm chart_form = (ChartForm)entry.Value;
				CommonData.MeasParam param = (CommonData.MeasParam)Setting.MeasParamValues[chart_form.d_Charting.id_Param];
				if (param == null) {
					string key = (string)entry.Key;
					DataStruct.TDataEx dataEx = null;
					foreach (DictionaryEntry paramEntry in Setting.MeasParamValues) {
						CommonData.MeasParam new_param = (CommonData.MeasParam)paramEntry.Value;
						dataEx = ((DataStruct.TDataEx)new_param.d);
						if (key == Setting.CurrentCycle.ToString()
								+ "_" + dataEx.id_Signal.ToString()
								+ "_" + dataEx.id_measParam.ToString()) {
							dataEx.chart_form = chart_form;
							chart_form.d_Charting = dataEx;
							param = new_param;
							break;
						} 
					} 
				} 
				if (param != null) {
					if (param.Signature == "Echo_Rate_dB" || param.Signature == "Echo_dB") {
						DataStruct.TDataEx iDataEx = (DataStruct.TDataEx)(param.d);
						chart_form.fastChart1.SetMinMax(iDataEx.minVal, iDataEx.maxVal, iDataEx.inc, iDataEx.X_minVal, iDataEx.X_maxVal, chart_form.fastChart1.Increment_X);
					} 
				} 
			}
		}
		
		private void ViewResultsSeans(DataStruct.TDataEx d)
		{
			// Only parameters with signature Results_Seans, and only when ID_Result_Scn is not
			// negative, are passed to the tree view.
			if (((CommonData.MeasParam)Setting.MeasParamValues[d.id_Param]).Signature != "Results_Seans" || Setting.ID_Result_Scn < 0) return;
			treeListView1.ViewResultsSeans(d);
		}

		/// <summary>
		/// A Yes result reloads datasets 13 and 14 for the date index taken from parameter 17, or 0
		/// when it is absent. BeginUpdate and EndUpdate keep the tree from repainting in between.
		/// </summary>
		private void menuItem4_Click_3(object sender, System.EventArgs e)
		{ 
			MaskEditForm f_MaskEdit = new MaskEditForm();
			if (f_MaskEdit.ShowDialog() == DialogResult.Yes) {
				int idx_dt = 0;
				if (Setting.ParamValues[17] != null) {
					idx_dt = int.Parse(((DataStruct.TDataEx)Setting.ParamValues[17]).curVal.ToString());
				} 
				ShowMessage("Идет обновление интерфейса...", "Внимание!");
				Cursor.Current = Cursors.WaitCursor;
				System.Windows.Forms.Application.DoEvents();

				treeListView1.BeginUpdate();
				OpenDataset(13, idx_dt, TemplateItemEdit);
				OpenDataset(14, idx_dt, TemplateItemEdit);
				treeListView1.EndUpdate();
				Cursor.Current = Cursors.Default;
				FormMsg.Visible = false;
			} 
		} 

		/// <summary>
		/// Updates only the first parameter matching both the signature and the signal id. The
		/// break stops the search, and the linked chart, if any, is redrawn with the new X range.
		/// </summary>
		private void UpdateChartMaxValue(Signal sg, float minval, float maxval, string str_param)
		{ 
			foreach (DictionaryEntry entry in Setting.MeasParamValues) {
				CommonData.MeasParam param = (CommonData.MeasParam)entry.Value;
				if (param.Signature == str_param && sg.id_Signal == param.id_Signal) {
					DataStruct.TDataEx dataEx = (DataStruct.TDataEx)(param.d);
					dataEx.X_maxVal = maxval;
					dataEx.X_minVal = minval;
					ChartForm chart_form = (ChartForm)(dataEx.chart_form);
					if (chart_form != null) {
						chart_form.fastChart1.SetMinMax(dataEx.minVal, dataEx.maxVal 
							, dataEx.inc, dataEx.X_minVal, dataEx.X_maxVal, chart_form.fastChart1.Increment_X); 
					}
					break;
				} 
			} 
		}

		/// <summary>
		/// Reads window bounds from TDA9.ini. Lines are split on CRLF, any line containing "//"
		/// anywhere is skipped, and the rest are split on commas into one flat token list. A
		/// FORM_BOUNDS or FORMMSG_BOUNDS token takes the next four tokens as left, top, width and
		/// height, parsed with int.Parse, which throws on non-numbers.
		/// </summary>
		private void OpenIniFile()
		{
			string strPath = Setting.assemblyFolder + @"\TDA9.ini";
			int form_Left = 0;
			int form_Top = 0;
			int form_Width = 0;
			int form_Height = 0;
			int formMsg_Left = 0;
			int formMsg_Top = 0;
			int formMsg_Width = 0;
			int formMsg_Height = 0;
			if (File.Exists(strPath)) {
				ArrayList strList = new ArrayList();
				using (StreamReader sr = new StreamReader(strPath, System.Text.Encoding.Default)) {
					string strContent = sr.ReadToEnd();
					strContent = strContent.Replace("\r\n\r\n", "\r\n");
					int indEOLN;
					string strLine;
					while (strContent.Length > 0) {
						indEOLN = strContent.IndexOf("\r\n");
						if (indEOLN >= 0) {
							strLine = strContent.Substring(0, indEOLN);
							strContent = strContent.Remove(0, indEOLN + 2);
						} else {
							strLine = strContent;
							strContent = strContent.Remove(0, strContent.Length);
						} 
						indEOLN = strLine.IndexOf("//");
						if (indEOLN > -1) {
							continue;
						} 

						// Splitting continues only while a comma is found past index 0. For
						// "a,,b", "a" is added, then an empty token for the leading comma ends the
						// split and "b" is not added.
						do {
							indEOLN = strLine.IndexOf(",");
							if (indEOLN > -1) {
								strList.Add(strLine.Substring(0, indEOLN));
								strLine = strLine.Remove(0, indEOLN + 1);
							} else {
								strList.Add(strLine);
							}
						} while(indEOLN > 0);
					} 
				} 

				// After a FORM_BOUNDS block, i points at its last value, and the for loop's
				// increment moves it to the next token.
				for (int i = 0; i < strList.Count; i++) {
					if (strList[i].ToString().IndexOf("FORM_BOUNDS") >= 0) {
						i++;
							if (i < strList.Count) {
							form_Left = int.Parse(strList[i].ToString().Trim());
						}
						i++;
						if (i < strList.Count) {
							form_Top = int.Parse(strList[i].ToString().Trim());
						}
						i++;
						if (i < strList.Count) {
							form_Width = int.Parse(strList[i].ToString().Trim());
						}
						i++;
						if (i < strList.Count) {
							form_Height = int.Parse(strList[i].ToString().Trim());
						}
					}
					if (i < strList.Count && strList[i].ToString().IndexOf("FORMMSG_BOUNDS") >= 0) {
						i++;
						if (i < strList.Count) {
							formMsg_Left = int.Parse(strList[i].ToString().Trim());
						}
						i++;
						if (i < strList.Count) {
							formMsg_Top = int.Parse(strList[i].ToString().Trim());
						}
						i++;
						if (i < strList.Count) {
							formMsg_Width = int.Parse(strList[i].ToString().Trim());
						}
						i++;
						if (i < strList.Count) {
							formMsg_Height = int.Parse(strList[i].ToString().Trim());
						}
					}
				}				
			}
 
			// Bounds are used only when width and height are positive and left and top are not
			// negative. Otherwise the main form fills the primary working area, and the message
			// form gets 50,50 with zero size.
			if (form_Width > 0 && form_Height > 0 && form_Left >= 0 && form_Top >= 0) {
				Form_Bounds = new Rectangle(form_Left, form_Top, form_Width, form_Height);
			} else {
				Form_Bounds = new Rectangle(0, 0, Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height);
			}
			this.Bounds = Form_Bounds;
			if (formMsg_Width > 0 && formMsg_Height > 0 && formMsg_Left >= 0 && formMsg_Top >= 0) {
				FormMsg_Bounds = new Rectangle(formMsg_Left, formMsg_Top, formMsg_Width, formMsg_Height);
			} else {
				FormMsg_Bounds = new Rectangle(50, 50, 0, 0);
			}
		}

		/// <summary>
		/// Overwrites TDA9.ini with the two lines in the comma format that OpenIniFile parses.
		/// </summary>
		private void SaveIniFile()
		{
			string path = Setting.assemblyFolder;
			string strPath = path + @"\TDA9.ini";
			using (StreamWriter sw = new StreamWriter(strPath, false, System.Text.Encoding.Default)) {
				sw.WriteLine("FORM_BOUNDS,"
					+ this.Bounds.Left.ToString() + "," + this.Bounds.Top.ToString()
					+ "," + this.Bounds.Width.ToString() + "," + this.Bounds.Height.ToString());
				sw.WriteLine("FORMMSG_BOUNDS," 
					+ FormMsg.Bounds.Left.ToString() + "," + FormMsg.Bounds.Top.ToString() 
					+ "," + FormMsg.Bounds.Width.ToString() + "," + FormMsg.Bounds.Height.ToString());
			}
			
		}

		/// <summary>
		/// Both levels default to -15 when the phase item under MeasSignalItemEdit or its child
		/// item 705 or 706 is missing. Values are converted with Setting.cultureRus.
		/// </summary>
		public void GetModemLFHF(out float LF, out float HF, int ModemPhase)
		{
			LF = -15; HF = -15;
			TreeListViewItem MeasSignalItem = treeListView1.GetItem(MeasSignalItemEdit, ModemPhase);
			if (MeasSignalItem != null) {
				TreeListViewItem modemLF_Item = treeListView1.GetItem(MeasSignalItem, 705);
				if (modemLF_Item != null) {
					LF = Convert.ToSingle(((DataStruct.TDataEx)(modemLF_Item.Tag)).curVal, Setting.cultureRus);
				}
				TreeListViewItem modemHF_Item = treeListView1.GetItem(MeasSignalItem, 706);
				if (modemHF_Item != null) {
					HF = Convert.ToSingle(((DataStruct.TDataEx)(modemHF_Item.Tag)).curVal, Setting.cultureRus);
				}
			}
		}

		/// <summary>
		/// Creates a 128-byte named mapping backed by the paging file (handle -1).
		/// ERROR_ALREADY_EXISTS means the name is already in use, which sets bAlreadyExists. The
		/// handle is kept in TDA9UniqueMapping.
		/// </summary>
		public void CheckAlreadyStartProgramm()
		{
			bAlreadyExists = false;
			TDA9UniqueMapping = APIsUser32.CreateFileMapping(
				new IntPtr(-1),
				IntPtr.Zero,
				(uint)APIsEnums.CreateFileMappingProtDW_MAP.PAGE_READWRITE,
				0, 128,"StartTDA9Map");
			if (APIsUser32.GetLastError() == (uint)APIsEnums.ErrorCodes.ERROR_ALREADY_EXISTS) {
				bAlreadyExists = true;
			}
		}
		
		/// <summary>
		/// KeyCode stays 65535 when the file is missing or empty after removing CRLF and spaces.
		/// Otherwise Convert.ToInt32 parses it and throws on non-numeric text. The method always
		/// returns true.
		/// </summary>
		public static bool GetKeyCode()
		{
			string path = Setting.assemblyFolder;
			string strPath = path + @"\analyzer_m.ini";
			Setting.KeyCode = 65535;
			if (File.Exists(strPath)) {
				using (StreamReader sr = new StreamReader(strPath, System.Text.Encoding.Default)) {
					string snKey = sr.ReadToEnd();
					snKey = snKey.Replace("\r\n", "");
					snKey = snKey.Replace(" ", "");
					if (snKey!="") {
						Setting.KeyCode = Convert.ToInt32(snKey, Setting.cultureRus);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// TechCode becomes true only when the stripped file content equals sTechCode, and keeps
		/// its previous value when the file is missing. Unless bNoMsgTechnology is nonzero, the
		/// user is asked, and answering No clears it. The method always returns true.
		/// </summary>
		public static bool GetTechCode()
		{
			string path = Setting.assemblyFolder;
			string strPath = path + @"\technology.ini";
			if (File.Exists(strPath)) {
				using (StreamReader sr = new StreamReader(strPath, System.Text.Encoding.Default)) {
					string strContent = sr.ReadToEnd();
					strContent = strContent.Replace("\r\n", "");
					strContent = strContent.Replace(" ", "");
					Setting.TechCode = (Setting.sTechCode == strContent);
				}
			}
			if (Setting.TechCode && Setting.bNoMsgTechnology == 0) {
				if (MessageBox.Show("Запустить программу в технологическом режиме?", "Внимание", 
						MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) == DialogResult.No) {
					Setting.TechCode = false;
				}		   
			} 
			return true;
		}

		/// <summary>
		/// Tasks 29 and 30 allow only passive start, the listed tasks allow only normal start, and
		/// any other task value enables both buttons.
		/// </summary>
		public void CheckTask()
		{
			if (bLoadProfile) return;
			switch (Setting.curTask) {
				case 1: //// Работа в дуплексном режиме 
				case 2: //// Работа с аналоговым типовым сигналом
				case 6: //// Работа в режиме анализатора (с одним или двумя источниками)
				case 7: //// Работа в режиме генератора (с одним или двумя источниками) 
				case 9: //// Работа с генераторами линейного сигнала (Соч и автомат)
				case 10: //// Регистрация амплитуд импульсов 
				case 11: //// Работа с генератором линейного сигнала.
				case 12: //// Работа с одиночным источником (измерения за два прохода)
				case 13: //// Работа только на прием сигналов
				case 14: //// Работа только на прием 3-х сигналов
				case 20: //// Линейный тракт
				case 21: //// Линейный тракт
				case 22: //// Линейный тракт
				case 23: //// Линейный тракт
				case 24: //// Линейный тракт
				case 25: //// Линейный тракт
				case 26: //// Линейный тракт	
				case 27: //// Линейный тракт	
				case 28: //// Линейный тракт	
				case 100: //// Защита каналов
				case 101: //// Защита каналов
					Btn_PasStart.Enabled = false;
					Btn_Start.Enabled = true;
					break;
				case 29: //// Пассивная защита каналов
				case 30: //// Пассивная защита каналов
					Btn_PasStart.Enabled = true;
					Btn_Start.Enabled = false;
					break;
				default:
					Btn_PasStart.Enabled = true;
					Btn_Start.Enabled = true;
					break;
			}
		}
	}
}
