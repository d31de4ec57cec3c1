/*
 * Builds and runs measurement scenarios for the form. It loads a template's masks from the SQLite
 * database into DTMF_Modem.TemplateMask and copies running setting values into
 * DTMF_Modem.cur_AddressValues. It chains TStepPhase objects into a Signal's StepPhase list with
 * OrderPhase links and a total Timer_s. It also handles the toolbar commands that start, stop and
 * edit a scenario, and runs the background loop that polls the hardware. The toolbar sets
 * Setting.bPassiveStart before calling StartMeasure; that flag later chooses the phase order in
 * OrderPhaseTDA9_A_B. StartMeasure only resets per-run state and arms TimerSetNextCycle, while the
 * measure thread loops until closeMeasureThread is set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
//
using Meter;
using FTDI_Device;
using DataStruct;
using CommonData;
using Sound;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
    {
		/// <summary>
		/// Rebuilds the template mask table in two passes. First it collects the mask ids named in
		/// the template's NORM_H and NORM_L values. Then, for each matching TABLE_MASK row, it
		/// packs a binding string from TABLE_TASK_PARAM_MASK.
		/// </summary>
		private void GetMaskInTemplate(int id_template)
		{
		    // Cleared first so that masks of a previously loaded template do not stay in the
		    // table.
		    DTMF_Modem.TemplateMask.Clear();

            string table_Name = "TABLE_TEMPLATE_MASK";
            DataSet ds_MeasParam = new DataSet();
            string cmd = @"Select TABLE_TEMPLATE_MEAS_PARAM.NORM_H AS NORM_H, TABLE_TEMPLATE_MEAS_PARAM.NORM_L AS NORM_L ";
            cmd += @" FROM TABLE_TEMPLATE INNER JOIN TABLE_TEMPLATE_MEAS_PARAM ON ";
            cmd += @" TABLE_TEMPLATE.ID_TEMPLATE=TABLE_TEMPLATE_MEAS_PARAM.ID_TEMPLATE ";
            cmd += @" WHERE TABLE_TEMPLATE.ID_TEMPLATE=" + id_template.ToString();
		    SQLiteEngine.StatementParser.ReturnResults(cmd, ref ds_MeasParam, table_Name); 

            System.Collections.ArrayList arrMaskInMeasParam = new System.Collections.ArrayList();
            string str_mask = "";

            // Only NORM_H and NORM_L values that contain ';' are parsed; a value without ';' adds
            // no id.
            foreach (DataRow dr_MeasParam in ds_MeasParam.Tables[table_Name].Rows)
            {
                str_mask = dr_MeasParam["NORM_H"].ToString();
                if (str_mask.IndexOf(';') > -1)
                {
                    // The shared list is later searched with Contains against the string form of
                    // ID_MASK, so the values put into it must compare equal to those strings.
                    CommonData.Setting.GetArrValFromStr(str_mask, arrMaskInMeasParam);
                }

                str_mask = dr_MeasParam["NORM_L"].ToString();
                if (str_mask.IndexOf(';') > -1)
                {
                    CommonData.Setting.GetArrValFromStr(str_mask, arrMaskInMeasParam);
                }
            }

            // The same DataSet is reused for every query; each result is read back by its table
            // name.
            table_Name = "TABLE_MASK";
            cmd = @"Select * FROM TABLE_MASK";
            cmd += " WHERE ID_MASK>0";
            SQLiteEngine.StatementParser.ReturnResults(cmd, ref ds_MeasParam, table_Name);


            int id_task,id_signal,id_param;
            foreach (DataRow dr in ds_MeasParam.Tables[table_Name].Rows)
            {
                string id_mask = dr["ID_MASK"].ToString();
                if (arrMaskInMeasParam.Contains(id_mask))
                {
                    // int.Parse throws if ID_MASK is not numeric.
                    int id_m_int = int.Parse(id_mask);
                    
                    // SendMask is used as a value type: the local can only be stored once both row
                    // and BindParam are assigned, so any field added to it must also be set in
                    // this block.
                    DTMF_Modem.SendMask TEntryMask1;
                    TEntryMask1.row=dr;

                    string table_Name1 = "TABLE_TASK_PARAM_MASK";
                    cmd = @"Select * FROM TABLE_TASK_PARAM_MASK";
                    cmd += " WHERE ID_MASK=" + id_m_int.ToString();
                    SQLiteEngine.StatementParser.ReturnResults(cmd, ref ds_MeasParam, table_Name1);
                    string str = "";
                    // The message starts with the row count as a byte, followed by one task,
                    // signal and param value per row; for example, 2 rows give the count 2 and
                    // then two such triples.
                    DTMF_Modem.AddVal2ToMsg(ref str, (byte)ds_MeasParam.Tables[table_Name1].Rows.Count);
                    foreach (DataRow dr_param_mask in ds_MeasParam.Tables[table_Name1].Rows)
                    {
                        id_task = int.Parse(dr_param_mask["ID_TASK"].ToString());
                        DTMF_Modem.AddVal3ToMsg(ref str, id_task);
                        id_signal = int.Parse(dr_param_mask["ID_SIGNAL"].ToString());
                        DTMF_Modem.AddVal4ToMsg(ref str, id_signal);
                        id_param = int.Parse(dr_param_mask["ID_PARAM"].ToString());
                        DTMF_Modem.AddVal5ToMsg(ref str, id_param);
                    }

                    TEntryMask1.BindParam = str;
                    // Keyed by the numeric mask id, so a later row with the same id replaces the
                    // earlier entry.
                    DTMF_Modem.TemplateMask[id_m_int] = TEntryMask1;
                }
            }
		}

		/// <summary>
		/// A type_obj of 2 copies the four vu4 settings; any other value copies the fourteen ifhc
		/// settings.
		/// </summary>
		private void Get_curAddress(int type_obj)
		{
			if(type_obj==2)//vu4
			{
  			    AddStrToCurAddress(Setting.SettParamEnum.vu4_T_Start);
			    AddStrToCurAddress(Setting.SettParamEnum.vu4_T1_type);
			    AddStrToCurAddress(Setting.SettParamEnum.vu4_T1_min);
			    AddStrToCurAddress(Setting.SettParamEnum.vu4_T1_max);
			}
			else //ifhc
			{
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_fp_type);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_fp_min);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_fp_max);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_fp_bt);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_fp_r);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_f0_type);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_f0_max);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_Delta_type);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_Delta);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_F0_pass_type);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_F0_min);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_F0_max);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_Log_format);
				AddStrToCurAddress(Setting.SettParamEnum.ifhc_F0_shift_type);
			}
		}
		
		/// <summary>
		/// Both arrays are indexed by the same SettParamEnum value. A null running entry leaves the
		/// old cur_AddressValues entry unchanged, and a non-null entry must be a TDataEx or the
		/// cast throws.
		/// </summary>
		public static void AddStrToCurAddress(Setting.SettParamEnum idx)
		{
			if(Setting.ParamValuesRunning[(int)idx] != null)
			{
				DTMF_Modem.cur_AddressValues[(int)idx]=((TDataEx)Setting.ParamValuesRunning[(int)idx]).curVal.ToString();			
			}	
		}
		
		/// <summary>
		/// Appends one closing phase to sg: a fixed list of I2C commands, a 5000 ms timer, the
		/// generator off and no overload check.
		/// </summary>
		private void Hook_On_Phase(Signal sg)
		{
			TStepPhase StepPhase=new TStepPhase();

			StepPhase.type_Obj=1;//ТВонтроллер
			StepPhase.bOverloading=false;

			TI2C_Cmd I2C_Cmd=new TI2C_Cmd(0x5E,0x28,0x00);//cmd_Addr, cntr
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(0x5F,0x28,0x00);//cmd_Addr, cntr
			StepPhase.I2C_Cmd.Add(I2C_Cmd);

			StepPhase.Gen_On=false;

			I2C_Cmd=new TI2C_Cmd(0x10,0xC8,0x00);//cmd_Addr, cntr
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(0x5D,0x03,0x00);//cmd_Addr, cntr
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(0x5D,0x0A,0x00);//cmd_Addr, cntr
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(0x5D,0x06,0x00);//cmd_Addr, cntr
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(0x5D,0x0D,0x00);//cmd_Addr, cntr
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(0x5D,0x09,0x00);//cmd_Addr, cntr
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(0x5D,0x10,0x00);//cmd_Addr, cntr
			StepPhase.I2C_Cmd.Add(I2C_Cmd);

			StepPhase.Timer_ms=5000;
			// The phase's index is the list count taken before Add; NextPhase -1 ends the chain.
			// For example, with 3 phases already present, this becomes phase 3 and OrderPhase[3]
			// is set to -1.
			StepPhase.numPhase=sg.StepPhase.Count;
			StepPhase.NextPhase=-1;
			sg.StepPhase.Add(StepPhase);
			sg.OrderPhase[StepPhase.numPhase]=StepPhase.NextPhase;
		}
		
		/// <summary>
		/// Appends the meter and generator phase lists to sg in an order chosen by Direct and
		/// bPassiveStart. It then sums every timer into sg.Timer_s and marks the last phase as the
		/// end of the chain.
		/// </summary>
		public void OrderPhaseTDA9_A_B(int Direct,Signal sg,System.Collections.ArrayList gen_phase,System.Collections.ArrayList met_phase)
        {
			if(Setting.bPassiveStart==false)
			{
				// Active start: Direct 1 or 4 adds meter phases then generator phases, 2 or 5 adds
				// generator phases only, and 3 or 6 adds meter phases only. Any other Direct adds
				// nothing.
				switch(Direct)
				{
					case 1:
					case 4:
						// Each phase takes the current count as its index and points to index + 1;
						// the last link is corrected after the switch. Only meter phases receive
						// Direct.
						for(int n=0; n<met_phase.Count; n++)
						{
							((TStepPhase)met_phase[n]).numPhase=sg.StepPhase.Count;
							((TStepPhase)met_phase[n]).NextPhase=sg.StepPhase.Count+1;
							((TStepPhase)met_phase[n]).Direct=Direct;
							sg.StepPhase.Add(met_phase[n]);
							sg.OrderPhase[((TStepPhase)met_phase[n]).numPhase]=((TStepPhase)met_phase[n]).NextPhase;
						}		

						for(int n=0; n<gen_phase.Count; n++)
						{
							((TStepPhase)gen_phase[n]).numPhase=sg.StepPhase.Count;
							((TStepPhase)gen_phase[n]).NextPhase=sg.StepPhase.Count+1;
							sg.StepPhase.Add(gen_phase[n]);
							sg.OrderPhase[((TStepPhase)gen_phase[n]).numPhase]=((TStepPhase)gen_phase[n]).NextPhase;
						}
						break;
					case 2:
					case 5:
						for(int n=0; n<gen_phase.Count; n++)
						{
							((TStepPhase)gen_phase[n]).numPhase=sg.StepPhase.Count;
							((TStepPhase)gen_phase[n]).NextPhase=sg.StepPhase.Count+1;
							sg.StepPhase.Add(gen_phase[n]);
							sg.OrderPhase[((TStepPhase)gen_phase[n]).numPhase]=((TStepPhase)gen_phase[n]).NextPhase;
						}
						break;
					case 3:
					case 6:
						for(int n=0; n<met_phase.Count; n++)
						{
							((TStepPhase)met_phase[n]).numPhase=sg.StepPhase.Count;
							((TStepPhase)met_phase[n]).NextPhase=sg.StepPhase.Count+1;
							((TStepPhase)met_phase[n]).Direct=Direct;
							sg.StepPhase.Add(met_phase[n]);
							sg.OrderPhase[((TStepPhase)met_phase[n]).numPhase]=((TStepPhase)met_phase[n]).NextPhase;
						}		
						break;
				}
			
			}
			else //Направления сканирования
			{
                // Passive start reverses the roles: 1 or 4 adds generator phases then meter
                // phases, 2 or 5 adds meter phases only, and 3 or 6 adds generator phases only.
                switch (Direct)
                {
                    case 1:
                    case 4:
                        for (int n = 0; n < gen_phase.Count; n++)
                        {
                            ((TStepPhase)gen_phase[n]).numPhase = sg.StepPhase.Count;
                            ((TStepPhase)gen_phase[n]).NextPhase = sg.StepPhase.Count + 1;
                            sg.StepPhase.Add(gen_phase[n]);
                            sg.OrderPhase[((TStepPhase)gen_phase[n]).numPhase] = ((TStepPhase)gen_phase[n]).NextPhase;
                        }
                        for (int n = 0; n < met_phase.Count; n++)
                        {
                            ((TStepPhase)met_phase[n]).numPhase = sg.StepPhase.Count;
                            ((TStepPhase)met_phase[n]).NextPhase = sg.StepPhase.Count + 1;
                            ((TStepPhase)met_phase[n]).Direct = Direct;
                            sg.StepPhase.Add(met_phase[n]);
                            sg.OrderPhase[((TStepPhase)met_phase[n]).numPhase] = ((TStepPhase)met_phase[n]).NextPhase;
                        }
                        break;
                    case 2:
                    case 5:
                        for (int n = 0; n < met_phase.Count; n++)
                        {
                            ((TStepPhase)met_phase[n]).numPhase = sg.StepPhase.Count;
                            ((TStepPhase)met_phase[n]).NextPhase = sg.StepPhase.Count + 1;
                            ((TStepPhase)met_phase[n]).Direct = Direct;
                            sg.StepPhase.Add(met_phase[n]);
                            sg.OrderPhase[((TStepPhase)met_phase[n]).numPhase] = ((TStepPhase)met_phase[n]).NextPhase;
                        }

                        break;
                    case 3:
                    case 6:
                        for (int n = 0; n < gen_phase.Count; n++)
                        {
                            ((TStepPhase)gen_phase[n]).numPhase = sg.StepPhase.Count;
                            ((TStepPhase)gen_phase[n]).NextPhase = sg.StepPhase.Count + 1;
                            sg.StepPhase.Add(gen_phase[n]);
                            sg.OrderPhase[((TStepPhase)gen_phase[n]).numPhase] = ((TStepPhase)gen_phase[n]).NextPhase;
                        }
                        break;
                }
			}

            // The sum covers every phase in sg, including phases that were present before this
            // call.
            long val = 0;
            for (int j = 0; j < sg.StepPhase.Count; j++)
                val += ((TStepPhase)sg.StepPhase[j]).Timer_ms;

            // Example: 2500 + 1200 = 3700 ms gives 3.7, which is rounded up to 4 seconds.
            sg.Timer_s = (long)Math.Ceiling((float)(val / 1000.0));

            // The last phase's provisional NextPhase would point one past the list, so it is
            // replaced with -1; an empty list is left as is.
            if (sg.StepPhase.Count > 0) 
            {
                ((TStepPhase)sg.StepPhase[sg.StepPhase.Count - 1]).NextPhase = -1;
                sg.OrderPhase[sg.StepPhase.Count - 1] = -1;
            }
		}
		
		/// <summary>
		/// Two-phase variant in which StepPhase1 takes the place of the meter list and StepPhase
		/// the place of the generator list. Indices are written as 0 and 1 regardless of
		/// sg.StepPhase.Count, so they match list positions only when sg starts empty.
		/// </summary>
		public void OrderPhaseTDA9_A_B(int Direct,Signal sg,TStepPhase StepPhase,TStepPhase StepPhase1)
        {
			if(Setting.bPassiveStart==false)
			{
				// Active start: 1 or 4 adds StepPhase1 then StepPhase, 2 or 5 adds StepPhase only,
				// and 3 or 6 adds StepPhase1 only. Other Direct values leave Timer_s unchanged.
				switch(Direct)
				{
					case 1:
					case 4:
						StepPhase1.numPhase=0;
						StepPhase1.NextPhase=1;
						sg.StepPhase.Add(StepPhase1);
						sg.OrderPhase[StepPhase1.numPhase]=StepPhase1.NextPhase;

						StepPhase.numPhase=1;
						StepPhase.NextPhase=-1;
						sg.StepPhase.Add(StepPhase);
						sg.OrderPhase[StepPhase.numPhase]=StepPhase.NextPhase;
						// Example: 3000 + 1500 = 4500 ms gives 4.5, which is rounded up to 5
						// seconds.
						sg.Timer_s= (long)Math.Ceiling((float)((StepPhase1.Timer_ms+StepPhase.Timer_ms)/1000.0));
						break;
					case 2:
					case 5:
						StepPhase.numPhase=0;
						StepPhase.NextPhase=-1;
						sg.StepPhase.Add(StepPhase);
						sg.OrderPhase[StepPhase.numPhase]=StepPhase.NextPhase;
						sg.Timer_s= (long)Math.Ceiling((float)(StepPhase.Timer_ms/1000.0));
						break;
					case 3:
					case 6:
						StepPhase1.numPhase=0;
						StepPhase1.NextPhase=-1;
						sg.StepPhase.Add(StepPhase1);
						sg.OrderPhase[StepPhase1.numPhase]=StepPhase1.NextPhase;
						sg.Timer_s= (long)Math.Ceiling((float)(StepPhase1.Timer_ms/1000.0));
						break;
				}
			
			}
			else //Направления сканирования
			{
                // Passive start swaps the order: 1 or 4 adds StepPhase then StepPhase1, 2 or 5
                // adds StepPhase1 only, and 3 or 6 adds StepPhase only.
                switch (Direct)
                {
                    case 1:
                    case 4:
                        StepPhase.numPhase = 0;
                        StepPhase.NextPhase = 1;
                        sg.StepPhase.Add(StepPhase);
                        sg.OrderPhase[StepPhase.numPhase] = StepPhase.NextPhase;

                        StepPhase1.numPhase = 1;
                        StepPhase1.NextPhase = -1;
                        sg.StepPhase.Add(StepPhase1);
                        sg.OrderPhase[StepPhase1.numPhase] = StepPhase1.NextPhase;
                        sg.Timer_s = (long)Math.Ceiling((float)((StepPhase1.Timer_ms + StepPhase.Timer_ms) / 1000.0));
                        break;
                    case 2:
                    case 5:
                        StepPhase1.numPhase = 0;
                        StepPhase1.NextPhase = -1;
                        sg.StepPhase.Add(StepPhase1);
                        sg.OrderPhase[StepPhase1.numPhase] = StepPhase1.NextPhase;
                        sg.Timer_s = (long)Math.Ceiling((float)(StepPhase1.Timer_ms / 1000.0));
                        break;
                    case 3:
                    case 6:
                        StepPhase.numPhase = 0;
                        StepPhase.NextPhase = -1;
                        sg.StepPhase.Add(StepPhase);
                        sg.OrderPhase[StepPhase.numPhase] = StepPhase.NextPhase;
                        sg.Timer_s = (long)Math.Ceiling((float)(StepPhase.Timer_ms / 1000.0));
                        break;
                }
			}
		}

        /// <summary>
        /// Reads the signal id from the item's TDataEx tag, parsed with the Russian culture.
        /// Setting.Get_GenFileName returns a file name and sz80. If the lookup fails or the size
        /// check rejects the file, the method shows an error and returns false.
        /// </summary>
        public bool Check_GenFileName(TreeListViewItem Item)
		{
            int sz80 = 0;
            TDataEx TDataExSignalManager1 = (TDataEx)((ListViewItem)Item).Tag;
            int id_signal = Convert.ToInt32(TDataExSignalManager1.curVal, Setting.cultureRus);
            string s = "";
            bool bret = Setting.Get_GenFileName(id_signal, ref s, ref sz80);
			if(bret==false)
			{
                // The hint is appended to the existing Setting.strMessage text rather than
                // replacing it.
                Setting.strMessage = Setting.strMessage + "\r\nВыберите другой файл P862.";
                Setting.strCapt = "Ошибка";
                ShowMessage(Setting.strMessage,Setting.strCapt);

                // Lets pending window messages run before false is returned.
                Application.DoEvents();
                return false;
            }
            

            // Example: sz80 = 227000 gives 454000 and passes; sz80 = 230000 gives 460000 and is
            // rejected.
            if (sz80 * 2 > 454000) 
            {
                Setting.strMessage = "размер сигнала P862 :\r\n" + Path.GetFileName(s) + " превышает 440 Кб." + "\r\nВыберите другой файл P862."; 
                Setting.strCapt = "Ошибка";        
                ShowMessage(Setting.strMessage, Setting.strCapt);
                Application.DoEvents();
                return false;
            }

			return true;
		}

        /// <summary>
        /// Any StateStopMeasure other than 100 cancels the close. StopMeasure(1) starts only when
        /// TimerStopMeasure is not already running, so repeated close attempts do not start the
        /// stop twice.
        /// </summary>
        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            if (StateStopMeasure != 100) 
            {               
                
                if (!TimerStopMeasure.Enabled) StopMeasure(1);
                e.Cancel = true;
                return;
            }

			if(batt_form!=null)
			{
				((BattForm)batt_form).CloseBatt();   
				batt_form=null;   
			}
			
			// Settings go to the ini file first, then the scenario is saved to the database when
			// No_AutoSave_ScnTemplate is 0, and only after that are charts and parameter values
			// cleared.
			SaveIniFile();
			

			if(Setting.No_AutoSave_ScnTemplate==0)
            SaveScnToDataBase();

            ClearChartForms();
			Setting.ClearParamValues();
			FormMsg.Tag=true;
			FormMsg.Close();

		}

        /// <summary>
        /// Dispatches on the button's Tag parsed as an int, so a non-numeric Tag throws. The wait
        /// cursor is reset at the end or on each early return.
        /// </summary>
        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{		
			// Evaluate the Button property to determine which button was clicked.
            this.Focus();
            Cursor.Current = Cursors.WaitCursor;

			switch(int.Parse(e.Button.Tag.ToString())) 
			{
				// Tag 0 toggles the active start and stop. ImageIndex 0 means idle, and a
				// successful start sets it to 2 so the next click takes the stop branch.
				case 0:
				{ 
					if(e.Button.ImageIndex==0) 
					{
                        // Editing buttons are disabled before StartMeasure. If the start fails
                        // they are re-enabled and CheckTask is called, while Btn_Start and
                        // Btn_PasStart are not re-enabled here.
                        if (CheckBtnStart(false))
						{
                            Setting.bPassiveStart = false;
							Btn_Start.Enabled=false;
                            Btn_PasStart.Enabled = false;
							Btn_Add.Enabled=false;
							Btn_Del.Enabled=false;
							Btn_Ins.Enabled=false;
							
							//New Task Scn
							if(!StartMeasure())
							{
								Cursor.Current = Cursors.Default;
								CheckTask();
								Btn_Add.Enabled=true;
								Btn_Del.Enabled=true;
								Btn_Ins.Enabled=true;
							    return;
							}
							//New Task End
                            Btn_PasStart.Enabled = false;
							e.Button.ImageIndex=2;
						}
					}
                 
					else
					{
                        // A non-zero bNoMsgBreakScn skips the question; otherwise any answer
                        // except No stops the run.
                        if (Setting.bNoMsgBreakScn != 0 || (MessageBox.Show("Прервать исполнение сценария?", "Внимание", MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.No))
                        {
                            // The interruption line is written to the end protocol unless the
                            // scenario was updated while auto-save is off.
                            if (!((Setting.bUpdateScn) && (Setting.No_AutoSave_ScnTemplate == 1)))
                            {
                                if (Setting.arrPrtEnd != null)
                                {
                                    Setting.arrPrtEnd.Add("Цикл прерван " + DateTime.Now.ToString(Setting.cultureRus));
                                    Setting.AddPrtEndToFile();
                                }
                            }

                            StopMeasure(0);
                        }
					}	
				} 
				break; 
                // Tag 21 is the passive start, idle at ImageIndex 21. Its stop branch asks no
                // question and writes no protocol line.
                case 21:
                    {
                        if (e.Button.ImageIndex == 21)
                        {
                            if (CheckBtnStart(true))
                            {
                                Setting.bPassiveStart = true;
                                Btn_Start.Enabled = false;
                                Btn_PasStart.Enabled = false;
                                Btn_Add.Enabled = false;
                                Btn_Del.Enabled = false;
                                Btn_Ins.Enabled = false;

                                //New Task Scn
                                if (!StartMeasure())
                                {
                                    Cursor.Current = Cursors.Default;
                                    CheckTask();
                                    Btn_Add.Enabled = true;
                                    Btn_Del.Enabled = true;
                                    Btn_Ins.Enabled = true;
                                    return;
                                }
                                //New Task End
                                Btn_Start.Enabled = false;
                                e.Button.ImageIndex = 2;
                            }
                        }
                        else
                        {
                            StopMeasure(0);
                        }
                    }
                    break;

				// Tags 3, 4 and 5 edit cycles only while no scenario runs. Stored results are
				// cleared because the scenario structure changes.
				case 3:
                    if (!Setting.bStartScn)
                    {
						this.treeListView1.BeginUpdate();
						if(ds_Res_Scn!=null)ds_Res_Scn.Clear();
						//insert cycle
						AddCycleToScn(-1,true);
						//
						this.treeListView1.EndUpdate();
					}
					break;

				case 4:
					if(!Setting.bStartScn)
					{
						System.Windows.Forms.TreeListViewItem Item1;
						if(IsCycle(out Item1))
						{
							this.treeListView1.BeginUpdate();
							if(ds_Res_Scn!=null)ds_Res_Scn.Clear();
							AddCycleToScn(treeListView1.SelectedItems[0],true);
							this.treeListView1.EndUpdate();
						}
					}
					break;

				case 5:
                 if(!Setting.bStartScn)
					{
						System.Windows.Forms.TreeListViewItem Item1;
						if(IsCycle(out Item1))
                        {
                            // Removing the last remaining cycle is refused.
                            if (Setting.CountCycle == 1) MessageBox.Show("Удаление единственного цикла недопустимо!");
							else RemoveCycle(Item1);
						}
					}
					break;

				case 12:	//выход
                    Close();
					break;
				case 11:
					ShowBattForm();				
					break;
				case 14:
					ShowProtocol();				
					break;
				// Tags 1, 2 and 13 do nothing here.
				case 1:
				case 2:
				case 13:
					break;
			}
            Cursor.Current = Cursors.Default;
			return;
		}

		/// <summary>
		/// Returns true only when an item is selected and its text begins with "Цикл". The out item
		/// is still set to the selected item when that text does not match.
		/// </summary>
		private bool IsCycle(out System.Windows.Forms.TreeListViewItem item)
		{
			bool bret=false;
			item=null;

			if(this.treeListView1.SelectedItems.Count>0)
			{
				item=treeListView1.GetTreeListViewItemFromIndex(treeListView1.SelectedItems[0]);
				if(item.Text.IndexOf("Цикл")==0)
				{
					bret=true;
				}
			}	
			return bret;
		}

		/// <summary>
		/// Background loop. Each pass reads the alarm, checks overload for the current phase,
		/// refreshes the UI through Invoke, tops up the generator buffer and lets SignalManager1
		/// choose whether to measure or reset. MeasureThread is cleared once closeMeasureThread
		/// ends the loop.
		/// </summary>
		private void StartMeasureThread()
		{
            ResetGenerator();
            pr_check_pwr = false;
			this.Invoke(new EventHandler(UpdateAlarm));

            do
            {
				int t=Environment.TickCount;
				pr_check_pwr=false;
				// Power is checked at most once per 1000 ms of TickCount. pr_check_pwr is true
				// only on the pass that checked it.
				if(t-tm_power>1000)//1cek
				{
					FT_Common.CheckPower();
					pr_check_pwr=true;
					tm_power=t;
				}
	
				FT_Common.GetAlarm();
				if(SignalManager1.idxSignal>-1)
				{
					// If the signal or phase index lookup fails, the overload check is skipped for
					// that pass and the loop continues.
					try
					{
						Signal sg=(Signal)Setting.SignalsRunning[SignalManager1.idxSignal];
						TStepPhase StepPhase1=(TStepPhase)sg.StepPhase[sg.currStepPhase];
						FT_Common.CheckOverloading(StepPhase1.bOverloading);
					}
					catch
					{
					}
				}

					// Invoke runs UpdateAlarm on the UI thread and waits for it to finish.
					this.Invoke(new EventHandler(UpdateAlarm));				    

                
				// The G_DAC_byte_sz > 0 test also keeps the division below from dividing by zero.
				if(this.bGenerator && GENERATOR.StateCurSignal && !GENERATOR.StopGenAfterSend && Setting.Analyzer_param.G_DAC_byte_sz>0)
				{
                    int Alarm_Read = ((FT_Common.Alarm_Byte & idxClose) >> 2);
                    // Example: Alarm_Read 1 gives L = 480000; with G_DAC_byte_sz 4 that is 120000
                    // units, so 480000 bytes are written. An Alarm_Read of 3 or more gives L <= 0,
                    // and nothing is written.
                    int L = (3 - Alarm_Read) * 240000;//buffer
                    int writing_value = (int)(L / Setting.Analyzer_param.G_DAC_byte_sz);
					if(writing_value > 0)
						GENERATOR.Writing(writing_value * Setting.Analyzer_param.G_DAC_byte_sz);   
				}

                
				// A result of 1 measures 240000 times the low two bits of Alarm_Byte, which ranges
				// from 0 to 720000. A result of 0 while the signal is not stopped resets the
				// generator.
				int iCtrlSignal=SignalManager1.ControlTime();
				if( iCtrlSignal==1)
				{                   
					int level=FT_Common.Alarm_Byte & 0x3;
                    int L = 240000 * level;//buffer
					METER.Measure((int)L);
					this.Invoke(new EventHandler(this.UpdateAllResults));
				}
                if ((iCtrlSignal == 0) && !(SignalManager1.bStopSignal))
                {
                    ResetGenerator();
                    this.Invoke(new EventHandler(UpdateAlarm));
                }
            }while(!closeMeasureThread);
            
            MeasureThread=null;
		}
		
		/// <summary>
		/// Prepares a run, and the real cycle work then starts from TimerSetNextCycle. Any
		/// exception returns false, and the toolbar callers then re-enable editing.
		/// </summary>
		public bool StartMeasure()
		{
            GC.GetTotalMemory(false);
			try
			{		
				treeListView1.EndEditing(true);

				// A template id of -1 marks the scenario as updated before any saving.
				if (Setting.curID_Template == -1) Setting.bUpdateScn = true;
				
				if(Setting.No_AutoSave_ScnTemplate==0)
				{

					// A failed save aborts the start.
					if(!SaveScnToDataBase())return false;
				}

                Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();


				// Resetting tm_power makes the measure thread check power on its first pass once
				// TickCount exceeds 1000.
				tm_power=0;
                // bSaveScn is false only for tasks 100 and 101.
                if ((Setting.curTask != 101) && (Setting.curTask != 100))
                    bSaveScn = true;
                else bSaveScn = false;

				Setting.DateStartScn=DateTime.Now.ToString(Setting.cultureRus);
				Setting.CurrentCycle=0;		

				// The cycle bookkeeping collections are created on the first run and cleared on
				// later runs.
				if(CycleIdxUsed==null)CycleIdxUsed=new ArrayList();
				else CycleIdxUsed.Clear();
				
				if(CycleStartInterval==null)CycleStartInterval=new Hashtable();
				else CycleStartInterval.Clear();
				

                GC.GetTotalMemory(false);
                
// The first timer tick comes after 100 ms.
TimerSetNextCycle.Interval=100;
TimerSetNextCycle.Enabled=true;
				
                return true;

			}
			catch
			{
				return false;
			}
		}

	}//end namaform1
}//end namespace
