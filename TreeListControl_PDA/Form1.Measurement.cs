/*
 * This partial Form1 code builds the step plans for measurement signals and runs a measurement
 * session. GetMaskInTemplate reads a template's norm fields from SQLite and uses them to fill
 * DTMF_Modem.TemplateMask with packed mask bindings. Get_curAddress copies running parameter
 * values into DTMF_Modem.cur_AddressValues. The OrderPhaseTDA9_A_B overloads and Hook_On_Phase
 * append TStepPhase steps to a Signal and chain them through OrderPhase, with -1 ending the chain.
 * The toolbar handler and StartMeasure start a run, which proceeds from TimerSetNextCycle.
 * StartMeasureThread then polls power, alarms, overload and the generator and meter until
 * closeMeasureThread is set, and Form1_Closing refuses to close the form while a run is
 * unfinished.
 */
namespace TreeListControl_PDA
{
	#region Using
	using System;
	using System.Data;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Media;
	using System.IO;

	using CommonData;
	using FTDI_Device;
	#endregion

	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// задание структуры M при наличии файла XML
		/// запись в M значений по умолчанию для элементов H где в M не задано
		/// </summary>
		private void GetMaskInTemplate(int id_template)
		{
			// Cleared first so that masks left from a previously loaded template do not survive
			// into this one.
			CommonData.DTMF_Modem.TemplateMask.Clear();

			string table="TABLE_TEMPLATE_MASK";
			DataSet ds_Template=new DataSet();

			// Only NORM_H and NORM_L of the template's measured parameters are read; they are used
			// solely to find which mask IDs the template refers to.
			string strSQL="Select TABLE_TEMPLATE_MEAS_PARAM.NORM_H AS NORM_H, TABLE_TEMPLATE_MEAS_PARAM.NORM_L AS NORM_L "+
				" FROM TABLE_TEMPLATE INNER JOIN TABLE_TEMPLATE_MEAS_PARAM ON "+
				" TABLE_TEMPLATE.ID_TEMPLATE=TABLE_TEMPLATE_MEAS_PARAM.ID_TEMPLATE "+
				" WHERE TABLE_TEMPLATE.ID_TEMPLATE="+id_template.ToString();

			// One DataSet holds every query of this method, each under its own table name; this
			// first result is stored as TABLE_TEMPLATE_MASK.
			SQLiteEngine.StatementParser.ReturnResults(strSQL,ref ds_Template,table);

			// Collects mask references from every parameter row of the template, from both norm
			// columns, in a single list.
			ArrayList arr=new ArrayList();
			string val="";
			foreach(DataRow dr_t in ds_Template.Tables[table].Rows)
			{
				val=dr_t["NORM_H"].ToString();
				// Only a value containing ';' is parsed as a list; a plain single value is skipped
				// and contributes no mask.
				if(val.IndexOf(';')>-1)
				{
					Setting.GetArrValFromStr(val,arr);
				}
				val=dr_t["NORM_L"].ToString();
				if(val.IndexOf(';')>-1)
				{
					Setting.GetArrValFromStr(val,arr);
				}

			}

			table="TABLE_MASK";
			// Loads every mask with a positive ID; the loop below keeps only those referenced by
			// the template.
			strSQL="Select * FROM TABLE_MASK WHERE ID_MASK>0";
			SQLiteEngine.StatementParser.ReturnResults(strSQL,ref ds_Template,table);
			int ID_PARAM;
			int ID_SIGNAL;
			int ID_TASK;

			foreach(DataRow dr_t in ds_Template.Tables[table].Rows)
			{
				string idx=dr_t["ID_MASK"].ToString();
				// ArrayList.Contains compares with Equals, so the string "5" matches only a string
				// entry "5" and never an int 5; arr must therefore hold strings for any mask to be
				// picked.
				if(arr.Contains(idx))
				{
					int idmask=int.Parse(idx);

					// Declared without new, which the compiler allows only for a value type, so
					// both row and BindParam are assigned before the struct is stored.
					CommonData.DTMF_Modem.SendMask sM;
					sM.row=dr_t;

					table="TABLE_TASK_PARAM_MASK";

					strSQL="Select * FROM TABLE_TASK_PARAM_MASK WHERE ID_MASK="+idmask.ToString();
					SQLiteEngine.StatementParser.ReturnResults(strSQL,ref ds_Template,table);
					string msFrBindParam="";
					// The message starts with the number of bindings cast to byte, so the count is
					// encoded as is only within 0..255; for example 300 would become 44.
					DTMF_Modem.AddVal2ToMsg(ref msFrBindParam,(byte)ds_Template.Tables[table].Rows.Count);
					// Each binding is appended as task, signal and param in that order, so the
					// reader of BindParam must decode the fields in the same order.
					foreach(DataRow dr_s in ds_Template.Tables[table].Rows)
					{
						// int.Parse throws on an empty or non-numeric field, which aborts the
						// whole method.
						ID_TASK=int.Parse(dr_s["ID_TASK"].ToString());
						DTMF_Modem.AddVal3ToMsg(ref msFrBindParam,ID_TASK);
						ID_SIGNAL=int.Parse(dr_s["ID_SIGNAL"].ToString());
						DTMF_Modem.AddVal4ToMsg(ref msFrBindParam,ID_SIGNAL);
						ID_PARAM=int.Parse(dr_s["ID_PARAM"].ToString());
						DTMF_Modem.AddVal5ToMsg(ref msFrBindParam,ID_PARAM);
					}
					sM.BindParam=msFrBindParam;
					// The indexer overwrites any earlier entry with the same mask ID.
					CommonData.DTMF_Modem.TemplateMask[idmask]=sM;
				}
			}
		}

		/// <summary>
		/// считывает индексы для адресного массива
		/// </summary>
		/// <param name="type_obj">type_obj=1 - ЛИНИЯ ; 2 -ЗАПАРА</param>
		private void Get_curAddress(int type_obj)
		{
			// Only 2 selects the short set of four parameters; 1 and any other value select the
			// line set.
			if(type_obj==2)	// ЗАПАРА
			{
				/// @message Impedance Zпp
				AddStrToCurAddress(Setting.SettParamEnum.GAIN2);
				// Each call is independent, so the order here does not change the result;
				// parameters with no running value are skipped.
				AddStrToCurAddress(Setting.SettParamEnum.GAIN3);
				AddStrToCurAddress(Setting.SettParamEnum.ATTN4);
				AddStrToCurAddress(Setting.SettParamEnum.RECTIF4);
			}
			else			// ЛИНИЯ 
			{
				/// @message РВ Uнеакт
				AddStrToCurAddress(Setting.SettParamEnum.M2T_public);
				AddStrToCurAddress(Setting.SettParamEnum.T2M_public);
				AddStrToCurAddress(Setting.SettParamEnum.PAS_OFF_MASK);
				AddStrToCurAddress(Setting.SettParamEnum.PAS_ON_MASK);
				AddStrToCurAddress(Setting.SettParamEnum.LPF0);
				AddStrToCurAddress(Setting.SettParamEnum.LPF2);
				AddStrToCurAddress(Setting.SettParamEnum.GAIN0);
				AddStrToCurAddress(Setting.SettParamEnum.GAIN1);
				AddStrToCurAddress(Setting.SettParamEnum.ATTN0);
				AddStrToCurAddress(Setting.SettParamEnum.PLL0);
				AddStrToCurAddress(Setting.SettParamEnum.BPF0);
				AddStrToCurAddress(Setting.SettParamEnum.BPF1);
				AddStrToCurAddress(Setting.SettParamEnum.MUX_OUT);
				AddStrToCurAddress(Setting.SettParamEnum.MASK);
			}
		}

		/// <summary>
		/// Добавляет текущий индекс к адресным массивам при непустом  
		/// </summary>
		public static void AddStrToCurAddress(Setting.SettParamEnum idx)
		{
			// A null entry is skipped, so cur_AddressValues keeps whatever it held before for that
			// index.
			if(CommonData.Setting.ParamValuesRunning[(int)idx]!=null)
			{
				// The running entry must be a DataStruct.TDataEx, otherwise the cast throws; its
				// curVal is stored as text.
				CommonData.DTMF_Modem.cur_AddressValues[(int)idx]=(((DataStruct.TDataEx)CommonData.Setting.ParamValuesRunning[(int)idx]).curVal).ToString();
			}
		}

		/// <summary>
		///  Hook по секундному сигналу. Ожидание сигналов
		/// </summary>
		/// <param name="sg">один из CycleStart[] или CycleTrack[]</param>
		private void Hook_On_Phase(Signal sg)
		{
			// Builds one fixed step with the generator off, a 5000 ms timer and a set list of I2C
			// commands, and appends it as the final step of sg.
			TStepPhase StepPhase=new TStepPhase();
			StepPhase.type_Obj=1;
			StepPhase.bOverloading=false;
			TI2C_Cmd I2C_Cmd;
			I2C_Cmd=new TI2C_Cmd(94, 40, 0);
			// Commands are queued in the order they are added, so reordering these calls changes
			// the sequence sent.
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(95, 40, 0);
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			StepPhase.Gen_On=false;											/// @message выключить генератор
			I2C_Cmd=new TI2C_Cmd(16, 200, 0);
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(93, 3, 0);
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(93, 10, 0);
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(93, 6, 0);
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(93, 13, 0);
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(93, 9, 0);
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			I2C_Cmd=new TI2C_Cmd(93, 16, 0);
			StepPhase.I2C_Cmd.Add(I2C_Cmd);
			StepPhase.Timer_ms=5000;											/// @message 5 с
			// Count is read before Add, so numPhase equals the list position the step is about to
			// take.
			StepPhase.numPhase=sg.StepPhase.Count;							/// @message номер шага
			StepPhase.NextPhase=-1;											/// @message следующий шаг
			sg.StepPhase.Add(StepPhase);
			// NextPhase -1 marks this step as the end of the chain.
			sg.OrderPhase[StepPhase.numPhase]=StepPhase.NextPhase;
		}

		/// <summary>
		/// построение последовательности выполнения команд и прерывание настройки параметра
		/// </summary>
		/// <param name="Direct">тип cигнала 1 - по дозвонке  2 - по проверке  3 - по набору  4... -  UL LL HL LH UD DD</param>
		/// <param name="sg">единичный сигнал </param>
		/// <param name="gen_phase">шаги генератора</param>
		/// <param name="met_phase">шаги измерителя</param>
		public void OrderPhaseTDA9_A_B(int Direct, Signal sg,System.Collections.ArrayList gen_phase,System.Collections.ArrayList met_phase)
		{
            // Direct 1/4: active gives meter then generator steps, passive gives generator then
            // meter. Direct 2/5: active gives only generator steps, passive only meter steps.
            // Direct 3/6 is the reverse of 2/5. Any other Direct adds no steps, but the timer is
            // still recomputed below.
            switch (Direct)
            {
                case 1:
                case 4:
                    {
                        #region	  сигналы без отправки начала и окончания цикла
                        if (CommonData.Setting.bPassiveStart == false) 
                        {
                            // Each step gets the current Count as its number and Count+1 as its
                            // successor. For example, with sg empty, two meter steps and one
                            // generator step: 0→1, 1→2, 2→3; the last link is then set to -1 after
                            // the switch.
                            for (int i = 0; i < met_phase.Count; i++)
                            {
                                ((TStepPhase)met_phase[i]).numPhase = sg.StepPhase.Count;						/// @message номер шага
                                ((TStepPhase)met_phase[i]).NextPhase = sg.StepPhase.Count + 1;					/// @message следующий шаг
                                ((TStepPhase)met_phase[i]).Direct = Direct;
                                // Only meter steps are tagged with Direct; generator steps keep
                                // their own Direct value.
                                sg.StepPhase.Add(met_phase[i]);
                                sg.OrderPhase[((TStepPhase)met_phase[i]).numPhase] = ((TStepPhase)met_phase[i]).NextPhase;
                            }
                            // Generator steps continue numbering from the meter steps just added,
                            // so the chain runs straight through both lists.
                            for (int i = 0; i < gen_phase.Count; i++)
                            {
                                ((TStepPhase)gen_phase[i]).numPhase = sg.StepPhase.Count;       /// @message номер шага
                                ((TStepPhase)gen_phase[i]).NextPhase = sg.StepPhase.Count + 1;   /// @message следующий шаг
                                sg.StepPhase.Add(gen_phase[i]);
                                sg.OrderPhase[((TStepPhase)gen_phase[i]).numPhase] = ((TStepPhase)gen_phase[i]).NextPhase;
                            }
                        }
                        #endregion
                        #region	  сигналы с пассивным ожиданием
                        else
                        {
                            // In passive mode the generator steps come first and the meter steps
                            // follow them.
                            for (int i = 0; i < gen_phase.Count; i++)
                            {
                                ((TStepPhase)gen_phase[i]).numPhase = sg.StepPhase.Count;       /// @message номер шага
                                ((TStepPhase)gen_phase[i]).NextPhase = sg.StepPhase.Count + 1;   /// @message следующий шаг
                                sg.StepPhase.Add(gen_phase[i]);
                                sg.OrderPhase[((TStepPhase)gen_phase[i]).numPhase] = ((TStepPhase)gen_phase[i]).NextPhase;
                            }
                            for (int i = 0; i < met_phase.Count; i++)
                            {
                                ((TStepPhase)met_phase[i]).numPhase = sg.StepPhase.Count;						/// @message номер шага
                                ((TStepPhase)met_phase[i]).NextPhase = sg.StepPhase.Count + 1;					/// @message следующий шаг
                                ((TStepPhase)met_phase[i]).Direct = Direct;
                                sg.StepPhase.Add(met_phase[i]);
                                sg.OrderPhase[((TStepPhase)met_phase[i]).numPhase] = ((TStepPhase)met_phase[i]).NextPhase;
                            }
                        }
                        #endregion
                    }
                    break;
                case 2:
                case 5:
                    {
                        #region	  сигналы без отправки начала и окончания цикла
                        if (CommonData.Setting.bPassiveStart == false)  /// @message сигналы обрываются после измерения
                        {
                            // In active mode only the generator steps are added and met_phase is
                            // ignored.
                            for (int i = 0; i < gen_phase.Count; i++)
                            {
                                ((TStepPhase)gen_phase[i]).numPhase = sg.StepPhase.Count;       /// @message номер шага
                                ((TStepPhase)gen_phase[i]).NextPhase = sg.StepPhase.Count + 1;   /// @message следующий шаг
                                sg.StepPhase.Add(gen_phase[i]);
                                sg.OrderPhase[((TStepPhase)gen_phase[i]).numPhase] = ((TStepPhase)gen_phase[i]).NextPhase;
                            }
                        }
                        #endregion
                        #region	  сигналы с пассивным ожиданием
                        else					    /// @message сигналы ждут после измерения
                        {
                            // In passive mode only the meter steps are added and gen_phase is
                            // ignored.
                            for (int i = 0; i < met_phase.Count; i++)
                            {
                                ((TStepPhase)met_phase[i]).numPhase = sg.StepPhase.Count;						/// @message номер шага
                                ((TStepPhase)met_phase[i]).NextPhase = sg.StepPhase.Count + 1;					/// @message следующий шаг
                                ((TStepPhase)met_phase[i]).Direct = Direct;
                                sg.StepPhase.Add(met_phase[i]);
                                sg.OrderPhase[((TStepPhase)met_phase[i]).numPhase] = ((TStepPhase)met_phase[i]).NextPhase;
                            }
                        }
                        #endregion					
                    }
                    break;
                case 3:
                case 6:
                    {
                        #region	  сигналы без отправки начала и окончания цикла
                        if (CommonData.Setting.bPassiveStart == false)  /// @message сигналы обрываются после измерения
                        {
                            // In active mode only the meter steps are added.
                            for (int i = 0; i < met_phase.Count; i++)
                            {
                                ((TStepPhase)met_phase[i]).numPhase = sg.StepPhase.Count;						/// @message номер шага
                                ((TStepPhase)met_phase[i]).NextPhase = sg.StepPhase.Count + 1;					/// @message следующий шаг
                                ((TStepPhase)met_phase[i]).Direct = Direct;
                                sg.StepPhase.Add(met_phase[i]);
                                sg.OrderPhase[((TStepPhase)met_phase[i]).numPhase] = ((TStepPhase)met_phase[i]).NextPhase;
                            }
                        }
                        #endregion
                        #region	  сигналы с пассивным ожиданием
                        else
                        {
                            // In passive mode only the generator steps are added.
                            for (int i = 0; i < gen_phase.Count; i++)
                            {
                                ((TStepPhase)gen_phase[i]).numPhase = sg.StepPhase.Count;       /// @message номер шага
                                ((TStepPhase)gen_phase[i]).NextPhase = sg.StepPhase.Count + 1;   /// @message следующий шаг
                                sg.StepPhase.Add(gen_phase[i]);
                                sg.OrderPhase[((TStepPhase)gen_phase[i]).numPhase] = ((TStepPhase)gen_phase[i]).NextPhase;
                            }
                        }
                        #endregion
                    }
                    break;
            }
			/// @message подсчет времени цикла в секундах
			long lTimer=0;
			// Sums the timers of every step in sg, including any steps that were already there
			// before this call.
			for(int i=0;i<sg.StepPhase.Count;i++)
			{
				lTimer+=((CommonData.TStepPhase)sg.StepPhase[i]).Timer_ms;
			}
			// Dividing by 1000f gives a float, so fractions of a second round up. For example,
			// 5000 + 1200 = 6200 ms gives 6.2, which becomes 7 s.
			sg.Timer_s=(long)System.Math.Ceiling((double)(lTimer/1000f));

			// Points the last step to -1 so the chain ends there; an empty list is left unchanged.
			if(sg.StepPhase.Count>0)
			{
				((TStepPhase)sg.StepPhase[sg.StepPhase.Count-1]).NextPhase=-1;
				// OrderPhase must agree with the step's own NextPhase, so both are updated.
				sg.OrderPhase[sg.StepPhase.Count-1]=-1;
			}
		}

		/// <summary>
		/// построение последовательности выполнения команд и прерывание настройки параметра
		/// </summary>
		/// <param name="Direct">тип cигнала 1 - по дозвонке  2 - по проверке  3 - по набору  4 - UL LL HL LH UD DD</param>
		/// <param name="sg">единичный сигнал </param>
		/// <param name="StepPhase">настройка</param>
		/// <param name="StepPhase1">настройка</param>
		public void OrderPhaseTDA9_A_B(int Direct, Signal sg,TStepPhase StepPhase,TStepPhase StepPhase1)
		{
            // Step numbers are fixed at 0 and 1, so they match list positions only when
            // sg.StepPhase starts empty. Direct values other than 1 to 6 leave sg untouched.
            switch (Direct)
            {
                case 1:
                case 4:
                    {
                        if (CommonData.Setting.bPassiveStart == false) 
                        {
                            // In active mode StepPhase1 runs first and StepPhase second; the
                            // passive branch swaps them.
                            StepPhase1.numPhase = 0;					/// @message номер шага
                            StepPhase1.NextPhase = 1;					/// @message следующий шаг
                            sg.StepPhase.Add(StepPhase1);
                            sg.OrderPhase[StepPhase1.numPhase] = StepPhase1.NextPhase;
                            StepPhase.numPhase = 1;						/// @message номер шага
                            StepPhase.NextPhase = -1;					/// @message следующий шаг
                            sg.StepPhase.Add(StepPhase);
                            sg.OrderPhase[StepPhase.numPhase] = StepPhase.NextPhase;
                            // Both timers are added before dividing, so 3000 + 1500 = 4500 ms
                            // gives 4.5, which becomes 5 s.
                            sg.Timer_s = (long)System.Math.Ceiling((double)((StepPhase1.Timer_ms + StepPhase.Timer_ms) / 1000f));
                        }
                        else 
                        {
                            StepPhase.numPhase = 0;       /// @message номер шага
                            StepPhase.NextPhase = 1;      /// @message следующий шаг
                            sg.StepPhase.Add(StepPhase);
                            sg.OrderPhase[StepPhase.numPhase] = StepPhase.NextPhase;
                            StepPhase1.numPhase = 1;						/// @message номер шага
                            StepPhase1.NextPhase = -1;						/// @message следующий шаг
                            sg.StepPhase.Add(StepPhase1);
                            sg.OrderPhase[StepPhase1.numPhase] = StepPhase1.NextPhase;
                            sg.Timer_s = (long)System.Math.Ceiling((double)((StepPhase1.Timer_ms + StepPhase.Timer_ms) / 1000f));
                        }
                    }
                    break;
                case 2:
                case 5:
                    {
                        if (CommonData.Setting.bPassiveStart == false) ///	сигналы обрываются после измерения
                        {
                            // In active mode Direct 2/5 uses only StepPhase; the passive branch
                            // uses only StepPhase1.
                            StepPhase.numPhase = 0;						/// @message номер шага
                            StepPhase.NextPhase = -1;					/// @message следующий шаг
                            sg.StepPhase.Add(StepPhase);
                            sg.OrderPhase[StepPhase.numPhase] = StepPhase.NextPhase;
                            // A single step's timer is rounded up to whole seconds, so 2001 ms
                            // gives 3 s.
                            sg.Timer_s = (long)System.Math.Ceiling((float)(StepPhase.Timer_ms / 1000f));
                        }
                        else  ///	сигналы ждут после измерения
                        {
                            StepPhase1.numPhase = 0;       /// @message номер шага
                            StepPhase1.NextPhase = -1;     /// @message следующий шаг
                            sg.StepPhase.Add(StepPhase1);
                            sg.OrderPhase[StepPhase1.numPhase] = StepPhase1.NextPhase;
                            sg.Timer_s = (long)System.Math.Ceiling((float)(StepPhase1.Timer_ms / 1000f));
                        }
                    }
                    break;
                case 3:
                case 6:
                    {
                        if (CommonData.Setting.bPassiveStart == false) ///	сигналы обрываются после измерения
                        {
                            // Direct 3/6 mirrors 2/5: StepPhase1 in active mode and StepPhase in
                            // passive mode.
                            StepPhase1.numPhase = 0; /// @message номер шага
                            StepPhase1.NextPhase = -1;       /// @message следующий шаг
                            sg.StepPhase.Add(StepPhase1);
                            sg.OrderPhase[StepPhase1.numPhase] = StepPhase1.NextPhase;
                            sg.Timer_s = (long)System.Math.Ceiling((float)(StepPhase1.Timer_ms / 1000f));
                        }
                        else  ///	сигналы ждут после измерения
                        {
                            StepPhase.numPhase = 0; /// @message номер шага
                            StepPhase.NextPhase = -1;       /// @message следующий шаг
                            sg.StepPhase.Add(StepPhase);
                            sg.OrderPhase[StepPhase.numPhase] = StepPhase.NextPhase;
                            sg.Timer_s = (long)System.Math.Ceiling((float)(StepPhase.Timer_ms / 1000f));
                        }
                    }
                    break;
            }
		}

		/// <summary>
		/// Проверка файла заданного в секции G1
		/// напротив файла ищется соответсвующее значение 
		/// </summary>
		public bool Check_GenFileName(System.Windows.Forms.TreeListViewItem Item)
		{
			int FileSz=0;													///	 @message размер файла отсчетов
			DataStruct.TDataEx die;											/// @message буфер настроек
			// Item.Tag must be a DataStruct.TDataEx whose curVal converts to an integer under
			// Setting.cultureRus; otherwise this throws.
			die=(DataStruct.TDataEx)Item.Tag;
			int Indx=Convert.ToInt32(die.curVal,Setting.cultureRus);
			string GenFileName="";
			// When the lookup fails, Get_GenFileName supplies the message and caption shown to the
			// user.
			if(!Setting.Get_GenFileName(Indx,ref GenFileName,ref FileSz)) 
			{
				ShowMessage(Setting.strMessage,Setting.strCapt);
				// Lets the message box and the form repaint before returning false.
				Application.DoEvents();
				return false;
			}
			// The reported size is doubled before comparison with 454000; for example, a FileSz of
			// 230000 gives 460000 and the file is rejected.
			if(FileSz*2>454000)
			{
				Setting.strMessage="размер сигнала P862 :\r\n"+Path.GetFileName(GenFileName)+" превышает 440 Кб.\r\nВыберите другой файл P862.";
				Setting.strCapt="Ошибка";
				ShowMessage(Setting.strMessage,Setting.strCapt);
				Application.DoEvents();
				return false;
			}
			return true;
		}

		#region Конструктор / Деструктор
		/// <summary>
		/// A close is cancelled while any measurement state other than ALREADY_FINISH is active;
		/// the user must close again once the stop has finished.
		/// </summary>
		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			/// @message не закрывать главную если идет измерение
			if(this.StateStopMeasure!=((int)StopModeEnum.ALREADY_FINISH))
			{
				// A stop is requested only when TimerStopMeasure is not already running, so
				// repeated close attempts do not start another stop.
				if(!this.TimerStopMeasure.Enabled)
				{
					this.StopMeasure(((int)StopModeEnum.ON_FORM_CLOSING));
				}
				e.Cancel=true;
				return;
			}
			// Closes the battery form and drops the reference so the form is not closed twice.
			if(batt_form!=null) { ((BattForm)batt_form).CloseBatt(); batt_form=null;} /// @message особождать ресурсы свежей формы заряда батарей

			#region	 сохранить сценарий 
			// The scenario is saved on exit only when No_AutoSave_ScnTemplate is 0.
			if(Setting.No_AutoSave_ScnTemplate==0)
			{
				this.SaveScnToDataBase();
			}
			#endregion
			// Chart windows are removed before the parameter settings they were built from are
			// cleared.
			ClearChartForms(); // удалить вспомогательные окна 
			Setting.ClearParamValues(); // высвободить сеттинг после сценария	
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			this.Focus();
			Cursor.Current=Cursors.WaitCursor;
			// Each button's Tag must hold an integer, otherwise int.Parse throws.
			switch (int.Parse(e.Button.Tag.ToString()))
			{
				case 0:
					// The same button toggles: ImageIndex 0 means start, and after a successful
					// start it becomes 2, so the next click takes the stop branch.
					if (e.Button.ImageIndex==0)
					{// старт
						if(!this.CheckBtnStart(false))break;
						// bPassiveStart is read later by OrderPhaseTDA9_A_B to choose the order of
						// generator and meter steps.
						Setting.bPassiveStart=false;
						Btn_Start.Enabled=false;
						Btn_PasStart.Enabled=false;
						Btn_Add.Enabled=false;
						Btn_Del.Enabled=false;
						Btn_Ins.Enabled=false;
						// If the start fails, the editing buttons are re-enabled and the method
						// returns early, setting the cursor itself.
						if(!this.StartMeasure())
						{
							Cursor.Current=Cursors.Default;
							CheckTask();
							Btn_Add.Enabled=true;
							Btn_Del.Enabled=true;
							Btn_Ins.Enabled=true;
							return;
						}
						Btn_PasStart.Enabled=false;
						e.Button.ImageIndex=2;
					}
					else
					{// стоп
						// A confirmation is asked only when bNoMsgBreakScn is 0; answering No
						// leaves the run going.
						if(CommonData.Setting.bNoMsgBreakScn==0)
						{
							if(MessageBox.Show("Прервать исполнение сценария?","Внимание",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1)==DialogResult.No)
							{
								break;
							}
						}

						// The interruption line is written to the protocol unless bUpdateScn is
						// set and autosave is disabled at the same time.
						if(!(CommonData.Setting.bUpdateScn && CommonData.Setting.No_AutoSave_ScnTemplate==1))
						{
							if(Setting.arrPrtEnd!=null)
							{
								Setting.arrPrtEnd.Add("Цикл прерван "+DateTime.Now.ToString(Setting.cultureRus));
								Setting.AddPrtEndToFile();
							}
						}

						this.StopMeasure(((int)StopModeEnum.ON_BUTTON_PRESSED));
					}
					break;
				case 21:
					// The passive start button starts from ImageIndex 21 and switches to 2 after a
					// successful start. Its stop branch asks no confirmation and writes no
					// protocol entry.
					if (e.Button.ImageIndex==21)
					{// пассивный старт
						if(!this.CheckBtnStart(true))break;
						Setting.bPassiveStart=true;
						Btn_Start.Enabled=false;
						Btn_PasStart.Enabled=false;
						Btn_Add.Enabled=false;
						Btn_Del.Enabled=false;
						Btn_Ins.Enabled=false;
						if(!this.StartMeasure())
						{
							Cursor.Current=Cursors.Default;
							CheckTask();
							Btn_Add.Enabled=true;
							Btn_Del.Enabled=true;
							Btn_Ins.Enabled=true;
							return;
						}
						Btn_Start.Enabled=false;
						e.Button.ImageIndex=2;
					}
					else
					{// стоп
						this.StopMeasure(((int)StopModeEnum.ON_BUTTON_PRESSED));
					}
					break;
				case 3:
					// Cycles can be added, inserted or removed only when no scenario is running.
					if(!Setting.bStartScn)
					{
						treeListView1.BeginUpdate();
						if(ds_Res_Scn!=null)ds_Res_Scn.Clear();
						// -1 adds a cycle without a reference item; case 4 passes the selected
						// item instead.
						this.AddCycleToScn(-1,true);
						treeListView1.EndUpdate();
					}
					break;
				case 4:
					if(!Setting.bStartScn)
					{
						TreeListViewItem item=null;
						if(IsCycle(out item))
						{
							treeListView1.BeginUpdate();
							if(ds_Res_Scn!=null)ds_Res_Scn.Clear();
							this.AddCycleToScn(treeListView1.SelectedItems[0],true);
							treeListView1.EndUpdate();
						}
					}
					break;
				case 5:
					if(!Setting.bStartScn)
					{
						TreeListViewItem item=null;
						if(IsCycle(out item))
						{
							// The last remaining cycle cannot be removed.
							if(Setting.CountCycle==1)
							{
								MessageBox.Show("Удаление единственного цикла недопустимо!");
							}
							else
							{
								this.RemoveCycle(item);
							}
						}
					}
					break;
				case 12: // выход
					this.Close();
					break;
				case 11: // заряд батарей
					ShowBattForm();
					break;
				case 14: // показать протокол
					ShowProtocol();
					break;
				// Tags 1, 2 and 13 are accepted but do nothing here.
				case 1:
					break;
				case 2:
					break;
				case 13:
					break;
			}
			Cursor.Current=Cursors.Default;
		}

		/// <summary>
		/// достать единственный цикл из дерева при выделении
		/// </summary>
		private bool IsCycle(out TreeListViewItem item)
		{
			bool retIsCycle=false;
			item=null;
			if(treeListView1.SelectedItems.Count>0)
			{
				// Only the first selected row is checked; it counts as a cycle when its text
				// begins with "Цикл".
				item=treeListView1.GetTreeListViewItemFromIndex((int)treeListView1.SelectedItems[0]);
				if(item.Text.IndexOf("Цикл")==0)
				{
					retIsCycle=true;
				}
			}
			// item is set even when it is not a cycle, and stays null when nothing is selected.
			return retIsCycle;
		}

		#endregion

		#region Функции для работы с сигналами
		private void StartMeasureThread()
		{
			// Runs on a worker thread, so every UI update goes through Invoke to the form's
			// thread.
			ResetGenerator();													/// @message сброс выдачу частот
			pr_check_pwr=false;
			this.Invoke(new System.EventHandler(UpdateAlarm));					/// @message обновить информацию ПИТАНИЕ перегрузка Ovld
			do
			{
				int tnw=Environment.TickCount;
				pr_check_pwr=false;
				// Power is checked at most once every 1000 ms; StartMeasure sets tm_power to 0 so
				// the first pass checks it at once.
				if(tnw - this.tm_power > 1000)										
				{
					FT_Common.CheckPower();
					pr_check_pwr=true;
					this.tm_power = tnw;
				}
				FT_Common.GetAlarm();											/// @message получить информацию ПИТАНИЕ перегрузка Ovld

				#region проверить перегрузку
				// Overload checking follows the current step of the active signal; any exception
				// from a stale index or cast is ignored for that pass.
				if(SignalManager1.idxSignal>-1)
				{
					try
					{
						Signal sg=(Signal)Setting.SignalsRunning[SignalManager1.idxSignal];
						TStepPhase step_phase=(TStepPhase)sg.StepPhase[sg.currStepPhase];
						FT_Common.CheckOverloading(step_phase.bOverloading);			/// @message проверить перегрузку
					}
					catch { }
				}
				#endregion

				this.Invoke(new System.EventHandler(UpdateAlarm));	

				#region записать новую походку генератора 
				if(bGenerator && GENERATOR.StateCurSignal && !GENERATOR.StopGenAfterSend)
				{
					// The check for a positive byte size keeps the division below from being a
					// division by zero.
					if(Setting.Analyzer_param.G_DAC_byte_sz>0)
					{
						// Bits 2 and 3 of Alarm_Byte give a value of 0 to 3. For example, 1 gives
						// (3-1)*240000 = 480000; with G_DAC_byte_sz 1000, cntWr is 480 and 480000
						// bytes are written.
						int alMask=(FT_Common.Alarm_Byte&0x0C)>>2;
						int rEmpty=(3-alMask)*240000;
						int cntWr=rEmpty/Setting.Analyzer_param.G_DAC_byte_sz;
						if(cntWr>0)
						{
							GENERATOR.Writing(cntWr*Setting.Analyzer_param.G_DAC_byte_sz);
						}
					}
				}
				#endregion
				#region проверить время измерения
				// Status 1 triggers a measurement; status 0 resets the generator unless
				// bStopSignal is set.
				int status=SignalManager1.ControlTime();						/// @message проверить сигнал на таймаут измерения
				if(status==1)
				{// измерить по полученному значению
					// The low two bits of Alarm_Byte set the amount passed to Measure; for
					// example, 2 gives 480000.
					int alMask=FT_Common.Alarm_Byte&0x03;
					int rEmpty=240000*alMask;
					METER.Measure(rEmpty);
					this.Invoke(new System.EventHandler(UpdateAllResults));
				}
				if(status==0 && !SignalManager1.bStopSignal)					/// @message если таймаут не истек а генератор выключен
				{
					ResetGenerator();											/// @message сброс выдачу частот
					this.Invoke(new System.EventHandler(UpdateAlarm));
				}
				#endregion

			} while (!closeMeasureThread);
			// The reference is cleared only after the loop exits, once closeMeasureThread has been
			// set.
			MeasureThread=null;
		}

		/// <summary>
		/// Запустить измерение сигналов
		/// перейти к предыдущей вкладке из SignalDispaly
		/// Запустить пошаговый сигнал опроса датчиков по таймеру TimerStartMeasure
		/// </summary>
		public bool StartMeasure()
		{
			// The value returned is not used.
			System.GC.GetTotalMemory(false);

			try
			{
				this.treeListView1.EndEditing(true);
				// A template ID of -1 sets bUpdateScn before the scenario is saved.
				if(Setting.curID_Template==-1)
				{
					Setting.bUpdateScn=true;
				}

				// When autosave is enabled and the save fails, the run does not start and no timer
				// is enabled.
				if (CommonData.Setting.No_AutoSave_ScnTemplate==0 && this.SaveScnToDataBase()==false)
				{
					return false;
				}


				Cursor.Current=Cursors.WaitCursor;
				Application.DoEvents();

				tm_power = 0;
				// Saving of the scenario is turned off for the RISETIME and HLP tasks and on for
				// all other tasks.
				if(Setting.curTask!=(int)TCurTask.RISETIME && Setting.curTask!=(int)TCurTask.HLP)
				{
					bSaveScn=true;
				}
				else
				{
					bSaveScn=false;
				}
				Setting.DateStartScn=DateTime.Now.ToString(Setting.cultureRus);
				Setting.CurrentCycle=0;

				// Cycle tracking from any previous run is reset before the first cycle is
				// scheduled.
				if(CycleIdxUsed==null)CycleIdxUsed=new ArrayList();
				else CycleIdxUsed.Clear();

				if(CycleStartInterval==null)CycleStartInterval=new Hashtable();
				else CycleStartInterval.Clear();

				System.GC.GetTotalMemory(false);

				// The run continues from TimerSetNextCycle, due 100 ms later; this method reports
				// success once that timer is enabled.
				TimerSetNextCycle.Interval=100;
				TimerSetNextCycle.Enabled=true;
			}
			catch
			{
				// Any exception during setup is reported only as false.
				return false;
			}

			return true;
		}

		#endregion
	}
}
