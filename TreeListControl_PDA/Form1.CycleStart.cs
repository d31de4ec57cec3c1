/*
 * Reads analyzer.ini into the shared static settings, then starts and sequences measurement cycles
 * on the form. GetNextCycle walks the cycles not yet in CycleIdxUsed and calls
 * StartMeasureCurrentCycle on each until one starts. That method copies the cycle's tables into
 * the current CommonData.Setting fields, checks the daily start window, opens the device, names
 * the protocol files, builds a SignalManager and starts the measuring thread if none exists. When
 * no cycle can start, GetNextCycle records each cycle's window in CycleStartInterval and arms
 * TimerSetNextCycle to wait for the soonest one. SignalManager events come back through handlers
 * that use Invoke to update the tree, charts, results and sound on the UI thread. StopMeasure arms
 * TimerStopMeasure to end a run.
 */
namespace TreeListControl_PDA
{
	using System;
	using System.IO;
	using System.IO.Ports;
	using System.Text;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.Common;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Resources;
	using System.Runtime.InteropServices;
	using System.Threading;

	using FTDI_Device;
	using DataStruct;
	using CommonData;
	using Generator;
	using Meter;


	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form 
	{
        #region Доступ к входным портам анализатора
        /// <summary>
		/// Чтение конфигурации анализатора из файла analyzer.ini
		/// </summary>		
		/// <returns></returns>
		public Boolean GetAnalyzerSettings()
        {
             string strFolderPath = Setting.assemblyFolder;                 
             string file_path = strFolderPath + "\\analyzer.ini";

            // Defaults for the RBF, DDS configuration and database paths, and an empty FTDI serial
            // number, are set before the file is read. Any key absent from analyzer.ini keeps
            // these values, and all paths are built by plain concatenation onto the assembly
            // folder.
            Setting.Analyzer_param.File_DDS = strFolderPath + "\\ADC_MASTER_V200.cfg";
            Setting.Analyzer_param.File_Rbf = strFolderPath + "\\RBF\\V311\\TDA9_Top.rbf";
            Setting.Analyzer_param.File_Database = strFolderPath + "\\DataBase_TDA9.db";
            Setting.Analyzer_param.SerialNo_FTDI = "";

            // Tokens holds every comma-separated piece of every non-comment line, in file order,
            // with no key/value pairing. Pairing is done later by position: a key token is
            // followed by its value token.
            ArrayList Tokens = new ArrayList();

            if (File.Exists(file_path))
            {
                // Encoding.Default is the system ANSI code page, although the reader still follows
                // a byte order mark if the file has one.
                using (StreamReader sr = new StreamReader(file_path, System.Text.Encoding.Default))
                {
                    string line;
                    int idx_pos;
                    string tok_line = sr.ReadToEnd();

                    // Doubled line breaks are collapsed once. A break at index 0 yields an empty
                    // line, and only text without any break is treated as one final line.
                    tok_line = tok_line.Replace("\r\n\r\n", "\r\n");
                    // Each pass cuts one line off the front of tok_line, and the loop ends once
                    // the text is used up; for "A,1\r\nB" the lines are "A,1" and then "B".
                    while (tok_line.Length > 0)
                    {
                        idx_pos = tok_line.IndexOf("\r\n");
                        if (idx_pos >= 0)
                        {                                                        
                            line = tok_line.Substring(0, idx_pos);
                            tok_line = tok_line.Remove(0, idx_pos + "\r\n".Length);
                        }
                        else
                        {
                            line = tok_line;
                            tok_line = tok_line.Remove(0, tok_line.Length);
                        }

                        // A line containing "//" anywhere is dropped whole, not just from the
                        // marker onward, so a key and its value cannot share a line with a
                        // comment.
                        idx_pos = line.IndexOf("//");
                        if (idx_pos <= -1)
                        {
                            // Commas split the line into tokens without trimming, so "FILE_RBF,
                            // \x.rbf" gives "FILE_RBF" and " \x.rbf"; each value is trimmed later,
                            // where it is read.
                            do
                            {
                                idx_pos = line.IndexOf(",");
                                if (idx_pos > -1)
                                {
                                    Tokens.Add(line.Substring(0, idx_pos));
                                    line = line.Remove(0, idx_pos + ",".Length);
                                }
                                else
                                {
                                    Tokens.Add(line);                                    
                                }
                            } while (idx_pos > 0);
                        }
                    }
                }
            }
            else
            {
                // Without the file, the method reports this and returns false before any key is
                // applied, and the defaults set above stay in place.
                MessageBox.Show("Файл " + file_path +" не найден!");
                return false;
            }

		#region Чтение файла analyzer.ini -------------------------------------------
		
            #region Чтение RBF файла
			// Keys are recognised by substring search, so a token only has to contain the key
			// name. A matched key takes the next token as its value through i++, and the loop's
			// own increment then moves past that value. A key in the last token ends the method
			// with false, and settings applied before it stay in place.
			for(int i=0;i<Tokens.Count;i++)
			{
                if (Tokens[i].ToString().IndexOf("FILE_RBF") >= 0)
				{
					i++;
					if(i<Tokens.Count)
					{
						// The value is appended straight to the folder path, so it needs a leading
						// backslash; "\RBF\a.rbf" becomes "<folder>\RBF\a.rbf".
						Setting.Analyzer_param.File_Rbf = strFolderPath+ Tokens[i].ToString().Trim();
					}
					else
					{
						MessageBox.Show("Ошибка чтения строки FILE_RBF");
						return false;
					}
				}
				#endregion

				#region Чтение CFG файла
				

                else if (Tokens[i].ToString().IndexOf("FILE_CFG") >= 0)
				{
					i++;
					if(i<Tokens.Count)
					{
						Setting.Analyzer_param.File_DDS = strFolderPath+ Tokens[i].ToString().Trim();
					}
					else
					{
						MessageBox.Show("Ошибка чтения строки FILE_CFG");
						return false;
					}
				}
				#endregion				
				
				#region Чтение cерийного номера COM
				

                else if (Tokens[i].ToString().IndexOf("SERIAL_NO_FTDI") >= 0)
				{
					i++;
					if(i<Tokens.Count)
					{
						// All spaces are removed and the serial is upper-cased, so " ab 12"
						// becomes "AB12".
						Setting.Analyzer_param.SerialNo_FTDI = Tokens[i].ToString().Replace(" ","").ToUpper();
					}
					else
					{
						MessageBox.Show("Ошибка чтения строки SERIAL_NO_FTDI");
						return false;
					}
				}
				#endregion

				#region Чтение базы данных		
				

                else if (Tokens[i].ToString().IndexOf("DATABASE") >= 0)
				{
					i++;
					if(i<Tokens.Count)
					{
						string str = Tokens[i].ToString().Trim();
						// A leading backslash marks a path under the assembly folder; anything
						// else, such as a drive path, is used as given.
						if (str.IndexOf ("\\") == 0)
						{
							//Относительный путь
							Setting.Analyzer_param.File_Database =  strFolderPath + str;
						}
						else 
						{
							//Абсолютный путь
							Setting.Analyzer_param.File_Database =  str;
						}
					}
					else
					{
						MessageBox.Show("Ошибка чтения строки DATABASE");
						return false;
					}
				}
				#endregion

				#region Чтение DTMF_MODEM_CNT_SYMBOLS
				

                else if (Tokens[i].ToString().IndexOf("DTMF_MODEM_CNT_SYMBOLS") >= 0)
				{
					i++;
					if(i<Tokens.Count)
					{
						string str = Tokens[i].ToString().Trim();
                        // Convert.ToInt32 throws on non-numeric text and nothing in this method
                        // catches it, so a bad number in this or any other numeric key escapes the
                        // method instead of returning false.
                        CommonData.DTMF_Modem.cntFullModemSymbols = Convert.ToInt32(str, CommonData.Setting.cultureRus);
						// The count is clamped to at least cntAddModemSymbols + 8 and then forced
						// odd. With cntAddModemSymbols of, say, 4 and a file value of 20, the
						// value passes the minimum, is even and becomes 19, which gives
						// cntModemSymbols 15.
						if (CommonData.DTMF_Modem.cntFullModemSymbols<CommonData.DTMF_Modem.cntAddModemSymbols+8)
						{
							MessageBox.Show("Файл analizer.ini."+
								"Параметр DTMF_MODEM_CNT_SYMBOLS не может буть задан менее "+
								(CommonData.DTMF_Modem.cntAddModemSymbols+8).ToString());
							CommonData.DTMF_Modem.cntFullModemSymbols = CommonData.DTMF_Modem.cntAddModemSymbols+8;
						}
						// IEEERemainder returns 0 only for even counts, while odd ones give 1 or
						// -1, so this test picks out exactly the even values.
						if ((int)System.Math.IEEERemainder(CommonData.DTMF_Modem.cntFullModemSymbols,2) == 0) 
						{
							CommonData.DTMF_Modem.cntFullModemSymbols--;
						}
						CommonData.DTMF_Modem.cntModemSymbols = CommonData.DTMF_Modem.cntFullModemSymbols  - CommonData.DTMF_Modem.cntAddModemSymbols;
						// The total duration is recomputed here and again in the pulse and pause
						// branches, so it stays consistent whichever of the three keys comes last.
						// With 19 symbols, a 40 ms pause and a 40 ms pulse it is 19 * 80 = 1520
						// ms.
						CommonData.DTMF_Modem.tmFullModemSymbols_ms = CommonData.DTMF_Modem.cntFullModemSymbols*
							(CommonData.DTMF_Modem.Gen_Pause_ms + CommonData.DTMF_Modem.Gen_Pulse_ms);
					}
					else
					{
						MessageBox.Show("Ошибка чтения строки DTMF_MODEM_CNT_SYMBOLS");
						return false;
					}
				}
				#endregion	
			
				#region Чтение DTMF_MODEM_GEN_PULSE
				

                else if (Tokens[i].ToString().IndexOf("DTMF_MODEM_GEN_PULSE") >= 0)
				{
					i++;
					if(i<Tokens.Count)
					{
						string str = Tokens[i].ToString().Trim();
                        CommonData.DTMF_Modem.Gen_Pulse_ms = Convert.ToInt32(str, CommonData.Setting.cultureRus);
						// A pulse length below 30 ms is raised to 30 after a warning; the pause
						// branch below applies the same floor.
						if(CommonData.DTMF_Modem.Gen_Pulse_ms<30) 
						{
							MessageBox.Show("Файл analizer.ini."+
								"Параметр DTMF_MODEM_GEN_PULSE не может буть задан менее 30мс.\r\n"+
								"Будет установлено значение 30мс.");
							CommonData.DTMF_Modem.Gen_Pulse_ms = 30;
						}
						CommonData.DTMF_Modem.tmFullModemSymbols_ms = CommonData.DTMF_Modem.cntFullModemSymbols*
							(CommonData.DTMF_Modem.Gen_Pause_ms + CommonData.DTMF_Modem.Gen_Pulse_ms);
					}
					else
					{
						MessageBox.Show("Ошибка чтения строки DTMF_MODEM_GEN_PULSE");
						return false;
					}
				}
				#endregion	
			
				#region Чтение DTMF_MODEM_GEN_PAUSE
				

                else if (Tokens[i].ToString().IndexOf("DTMF_MODEM_GEN_PAUSE") >= 0)
				{
					i++;
					if(i<Tokens.Count)
					{
						string str = Tokens[i].ToString().Trim();
                        CommonData.DTMF_Modem.Gen_Pause_ms = Convert.ToInt32(str, CommonData.Setting.cultureRus);
						if(CommonData.DTMF_Modem.Gen_Pause_ms<30) 
						{
							MessageBox.Show("Файл analizer.ini."+
								"Параметр DTMF_MODEM_GEN_PAUSE не может буть задан менее 30мс.\r\n"+
								"Будет установлено значение 30мс.");
							CommonData.DTMF_Modem.Gen_Pause_ms = 30;
						}
						CommonData.DTMF_Modem.tmFullModemSymbols_ms = CommonData.DTMF_Modem.cntFullModemSymbols*
							(CommonData.DTMF_Modem.Gen_Pause_ms + CommonData.DTMF_Modem.Gen_Pulse_ms);
					}
					else
					{
						MessageBox.Show("Ошибка чтения строки DTMF_MODEM_GEN_PAUSE");
						return false;
					}
				}
				#endregion	
			
				#region Запретить разрыв через сигнализацию
				

                else if (Tokens[i].ToString().IndexOf("NO_MSG_BREAK_SCN") >= 0)
				{
					i++;
					if(i<Tokens.Count)
					{
						string str = Tokens[i].ToString().Trim();
                        // This flag and the other integer flags are stored as read, with no range
                        // check; this file later tests bNoSound against 0 and
                        // No_AutoSave_ScnTemplate against 1.
                        CommonData.Setting.bNoMsgBreakScn = Convert.ToInt32(str, CommonData.Setting.cultureRus);
					}
					else
					{
						MessageBox.Show("Ошибка чтения строки NO_MSG_BREAK_SCN");
						return false;
					}
				}
				#endregion	

				#region Запретить тех.проверки
				

                else if (Tokens[i].ToString().IndexOf("NO_MSG_TECHNOLOGY") >= 0)
				{
					i++;
					if(i<Tokens.Count)
					{
						string str = Tokens[i].ToString().Trim();
                        CommonData.Setting.bNoMsgTechnology = Convert.ToInt32(str, CommonData.Setting.cultureRus);
					}
					else
					{
						MessageBox.Show("Ошибка чтения строки NO_MSG_TECHNOLOGY");
						return false;
					}
				}
				#endregion	
					
	
				#region Надпись в титульной строке	
				

                else if (Tokens[i].ToString().IndexOf("CAPTION_TEXT") >= 0)
				{
					i++;
					if(i<Tokens.Count)
					{
						string str = Tokens[i].ToString().Trim();
                        // The caption is a single token, so caption text containing a comma is cut
                        // at the first comma.
                        CommonData.Setting.CaptionText = str;
					}
					else
					{
                        MessageBox.Show("Ошибка чтения строки CAPTION_TEXT");
						return false;
					}
				}
				#endregion	

				#region Запретить звук срабатывания сигнализации	
				

                else if (Tokens[i].ToString().IndexOf("NO_SOUND") >= 0)
				{
					i++;
					if(i<Tokens.Count)
					{
						string str = Tokens[i].ToString().Trim();
                        CommonData.Setting.bNoSound = Convert.ToInt32(str, CommonData.Setting.cultureRus);
					}
					else
					{
						MessageBox.Show("Ошибка чтения строки NO_SOUND");
						return false;
					}
				}
				#endregion	
                #region Номер COM порта для связи с выходным усилители (PDA)
                else if (Tokens[i].ToString().IndexOf("COM_PORT_NUM") >= 0)
                {
                    i++;
                    if (i < Tokens.Count)
                    {
                        string str = Tokens[i].ToString().Trim();
                        CommonData.Setting.COM_Port_Num = Convert.ToInt32(str, CommonData.Setting.cultureRus);
                    }
                    else
                    {
                        MessageBox.Show("Ошибка чтения строки COM_PORT_NUM");
                        return false;
                    }
                }
                #endregion
                #region Скорость COM порта для связи с выходным усилители (PDA)
                else if (Tokens[i].ToString().IndexOf("COM_PORT_BAUDRATE") >= 0)
                {
                    i++;
                    if (i < Tokens.Count)
                    {
                        string str = Tokens[i].ToString().Trim();
                        CommonData.Setting.COM_Port_baudrate = Convert.ToInt32(str, CommonData.Setting.cultureRus);
                    }
                    else
                    {
                        MessageBox.Show("Ошибка чтения строки COM_PORT_BAUDRATE");
                        return false;
                    }
                }
                #endregion
                #region Пауза между обращениями к анализатору по I2C
                
                else if (Tokens[i].ToString().IndexOf("I2C_PAUSE") >= 0)
                {
                    i++;
                    if (i < Tokens.Count)
                    {
                        string str = Tokens[i].ToString().Trim();
                        Setting.I2C_Sleep = Convert.ToInt32(str, CommonData.Setting.cultureRus);
                    }
                    else
                    {
                        MessageBox.Show("Ошибка чтения строки I2C_PAUSE");
                        return false;
                    }
                }
                #endregion                
                #region Не сохранять технологический сценарий и шаблон
                
                else if (Tokens[i].ToString().IndexOf(" NO_SAVE_SCN_TEMPLATE") >= 0)
                {
                    // The key is searched for with a leading space, so it is found only when a
                    // space precedes the name inside its token, as after ", " on a line. At the
                    // very start of a line it is not recognised.
                    i++;
                    if (i < Tokens.Count)
                    {
                        string str = Tokens[i].ToString().Trim();
                        Setting.No_AutoSave_ScnTemplate = Convert.ToInt32(str, CommonData.Setting.cultureRus);
                    }
                    else
                    {
                        MessageBox.Show("Ошибка чтения строки  NO_SAVE_SCN_TEMPLATE");
                        return false;
                    }
                }
                #endregion
            }
			#endregion	

		#region Доступ к входным портам анализатора
            // Reaching here means every key that was present had a value; keys that were not found
            // keep their defaults or earlier values.
            return true;

        }
        #endregion   

        #region Функции запуска измерения

        #region Запуск цикла поверки-------------------------------------------
        /// <summary>
        /// Запуск текущего цикл поверки
        /// </summary>
		public int StartMeasureCurrentCycle()
		{
            // bStartScn is raised first and is cleared again on each -1 exit below. The counters
            // start at 1 and are overwritten later from the cycle parameters.
            CommonData.Setting.bStartScn=true;
			CommonData.Setting.cntMin = 1;
			CommonData.Setting.cntMax = 1;
			CommonData.Setting.curr_cnt= 1;

            // The loop body is one start attempt. A break means the device is ready. A continue
            // retries after a failed EEPROM code check, once the template-open step has run. A
            // return ends the call with -1 for an error or 0 when the time is outside the start
            // window.
            while (true)
            {
                // The per-cycle tables are indexed by CurrentCycle and copied into the single
                // current fields that the rest of the program reads, so CurrentCycle must already
                // name the cycle to start.
                CommonData.Setting.curParamValues = CommonData.Setting.CurrentCycle;
                CommonData.Setting.ParamValues = (Hashtable)CommonData.Setting.arrParamValues[CommonData.Setting.curParamValues];
                CommonData.Setting.MeasParamValues = (Hashtable)CommonData.Setting.arrMeasParamValues[CommonData.Setting.curParamValues];

                CommonData.Setting.bUpdateTemplate = (CommonData.UpdateState)CommonData.Setting.arrbUpdateTemplate[CommonData.Setting.curParamValues];
                CommonData.Setting.bUpdateResult = (CommonData.UpdateState)CommonData.Setting.arrbUpdateResult[CommonData.Setting.curParamValues];

                CommonData.Setting.SignalValues = (ArrayList)CommonData.Setting.arrSignalValues[CommonData.Setting.curParamValues];
                CommonData.Setting.ResultValues = (ArrayList)CommonData.Setting.arrResultValues[CommonData.Setting.curParamValues];
                CommonData.Setting.Signals = (ArrayList)CommonData.Setting.arrSignals[CommonData.Setting.curParamValues];
                CommonData.Setting.VisibleMeasParam = (ArrayList)CommonData.Setting.arrVisibleMeasParam[CommonData.Setting.curParamValues];

                GetAllEditItems(CommonData.Setting.curParamValues );
               
                // curTask is the integer id held in the Task parameter's current value; further
                // down it decides whether the DELIVE stop rule applies.
                CommonData.Setting.curTask = Convert.ToInt32(((TDataEx)CommonData.Setting.ParamValues[(int)eParamValues.Task]).curVal, CommonData.Setting.cultureRus);
                DateTime dt_Start = DateTime.Now;
                CommonData.Setting.DateStartCurrCycle = dt_Start.ToString(CommonData.Setting.cultureRus);
                // DateStartCurrCycle keeps the wall-clock start as text in the Russian culture
                // format, while StartRealCycle keeps Environment.TickCount, in milliseconds since
                // system start.
                CommonData.Setting.StartRealCycle = Environment.TickCount;

                if (!UpdateSettingSignals())
                {
                    CommonData.Setting.bStartScn = false;
                    return -1;
                }
                // A cycle with no running signals is treated as a failure, the same as a failed
                // signal update.
                if (CommonData.Setting.SignalsRunning.Count == 0)
                {
                    CommonData.Setting.bStartScn = false;
                    return -1;
                }

                #region Проверка допустимого времени для старта цикла-------------------------------------------
                // The start window is compared in minutes since midnight, at one-minute
                // resolution, and both bounds are inclusive.
                int curTM = DateTime.Now.Hour * 60 + DateTime.Now.Minute;	// В минутах текущего времени

                string str = ((TDataEx)CommonData.Setting.ParamValuesRunning[(int)eParamValues.StartCycleInterval]).curVal.ToString();

                // The start hour and minute are read at offsets 0 and 3, the end hour at offset 7
                // and the end minute at idxWindow. int.Parse throws if these positions do not hold
                // digits.
                int Start_Interval_Start = int.Parse(str.Substring(0,2))*60+int.Parse(str.Substring(3,2));	// В минутах начала измерения
                int Start_Interval_End = int.Parse(str.Substring(7,2))*60+int.Parse(str.Substring(idxWindow,2));	// В минутах окончания измерения
                // A window that crosses midnight is unrolled onto a 48-hour scale. For
                // 22:00-02:00, start 1320 and end 120 become 1320 and 1560. At 01:30 curTM 90
                // becomes 1530 and is inside, while at 12:00 curTM 720 becomes 2160 and is
                // outside.
                if (Start_Interval_Start>Start_Interval_End)
                {
                    Start_Interval_End+=24*60;
                    if (curTM < Start_Interval_Start) curTM += 24*60;
                }

                if (curTM<Start_Interval_Start || curTM>Start_Interval_End)
                {
                    // Outside the window, the method returns 0 without touching devices or files,
                    // and GetNextCycle then tries another cycle or waits.
                    return 0;
                }
                #endregion

                #region Повторный старт цикла, перечитать настройки генератора ------------------
                // When there are several cycles, the generator configuration is reloaded for
                // CurrentCycle from the running template's id before each start.
                if (CommonData.Setting.CountCycle > 1)
                {
                    OpenCfgTemplate(((TDataEx)(TemplateItemRunning.Tag)).id_curVal, true, CommonData.Setting.CurrentCycle);
                }
                #endregion

                #region Перед началом измерения вывод сообщения-------------------------------------------
                // The optional User_Message parameter pauses the cycle. Without TechCode,
                // non-empty text is shown modally and blocks until it is dismissed. With TechCode,
                // the text goes to CheckWorkComPort instead, even when it is empty.
                if (CommonData.Setting.ParamValues[(int)eParamValues.User_Message] != null)
                {
                    string str_Message = ((TDataEx)CommonData.Setting.ParamValues[(int)eParamValues.User_Message]).curVal.ToString();
                    if (!CommonData.Setting.TechCode)
                    {
                        if (str_Message != "")
                        {
                            MessageBox.Show(str_Message, "Пауза исполнения цикла");
                        }
                    }
                    else
                    {
                        CheckWorkComPort(str_Message);
                    }
                }
                #endregion

                #region Открываем прибор-------------------------------------------
                #region Проверка связи анализатровом
                // An existing I2C connection skips device start-up, the EEPROM code check and
                // InitFFT; only a fresh connection goes through them.
                if (FT_Common.I2C_Connect)
                {
                    break;
                }
                if (!FT_Common.StartDevices())
                {
                    CommonData.Setting.bStartScn = false;
                    return -1;
                }
                #endregion

                #region Проверка кода связи по RS232
                // On a wrong EEPROM code, all channels are closed and the template-open menu
                // action runs for the template item being edited. The name it returns is written
                // back into the item's data and text, and the loop starts over, re-reading the
                // cycle data.
                if (!FT_Common.CheckEEPROMCode())
                {
                    FT_Common.CloseAllChannel();
                                      
						MenuEventArgs e = new MenuEventArgs();
						{
							e.ID_Result = CommonData.Setting.curID_Template;
							e.IsScn=false;
							e.d = (TDataEx)TemplateItemEdit.Tag;
							e.Name = e.d.curVal.ToString();
							e.curCycle = CommonData.Setting.CurrentCycle;
							this.treeListView1.Items[0].EnsureVisible();
							this.treeListView1_MenuOpenClicked(this,e);
							e.d.curVal = e.Name;
							TemplateItemEdit.Tag = e.d;
							TemplateItemEdit.Text = e.d.Name + e.d.Str_Delimiter + e.d.curVal.ToString();
							// DoEvents processes pending window messages, so the renamed item is
							// painted before the retry.
							Application.DoEvents();
						}
                       
                    continue;

                }
                #endregion

                #region Инициализация необходимых переменных (TypeSound)--------------------------

                // FFT setup runs only after a fresh device start whose code check has passed.
                Meter.Calc.InitFFT();

                #endregion
                break;
            }
            #endregion
               
			#region Создание имени файла сохранения результата-------------------------------
			TDataEx d;
			// The task's display name is looked up by matching its list ids against the current
			// value as text. The name becomes a single subfolder, with backslashes replaced by '_'
			// so it cannot add path levels. With no match, s_p stays empty and no task subfolder
			// is used.
			d = (TDataEx)CommonData.Setting.ParamValues[(int)eParamValues.Task];
			string s_p="";

			for (int i=0;i<d.ListValues.Count;i++)
			{
				List_id  l;
				l = null;
				l =(List_id)d.ListValues[i];

				if (l.i_ID == d.curVal.ToString())
				{
					s_p ="\\"+ l.s_NAME.Replace("\\","_");
					break;
				}
			}

            // Protocol files are created unless bUpdateScn is true and No_AutoSave_ScnTemplate is
            // 1 at the same time; only that combination skips file naming and the first saves.
            if (CommonData.Setting.bUpdateScn == false || CommonData.Setting.No_AutoSave_ScnTemplate != 1)
            {
                // A closing parenthesis is appended to the scenario and object names, and each '/'
                // becomes '(', so "12/3" turns into "12(3)". The folder is
                // <assembly>\Protocol\<scenario><task>\.
                string s = ((TDataEx)ScnItem.Tag).curVal.ToString() + ")";
                s = s.Replace("/", "(");

                string path = CommonData.Setting.assemblyFolder + "\\Protocol\\" + s + s_p + "\\";
                string fnam = ((TDataEx)CommonData.Setting.ParamValues[(int)eParamValues.Object]).curVal.ToString() + ")";
                fnam = fnam.Replace("/", "(");
                // CreateDirectory creates the whole chain, including Protocol and the task
                // subfolder, if any part is missing.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (CommonData.Setting.TechCode)
                {
                    // In TechCode mode, names come from the serial counter padded to four digits;
                    // for example, SerNo_cnt 7 gives "0007_12(3).prt". No check is made for an
                    // existing file of that name.
                    CommonData.Setting.Prt_Name = path + CommonData.Setting.SerNo_cnt.ToString("0000") + "_" + fnam + ".prt";
                    CommonData.Setting.Psp_Name = path + CommonData.Setting.SerNo_cnt.ToString("0000") + "_" + fnam + ".psp";
                }
                else
                {
                    string id_disp = "";
                    int k1 = 0;
                    // Otherwise, the first free name is searched for: "<obj>.prt", then
                    // "<obj>_0001.prt", "<obj>_0002.prt" and so on. Only the .prt file is tested,
                    // and the .psp name always takes the same suffix.
                    do
                    {
                        CommonData.Setting.Prt_Name = path + fnam + id_disp + ".prt";
                        CommonData.Setting.Psp_Name = path + fnam + id_disp + ".psp";
                        k1++;
                        id_disp = "_" + k1.ToString("0000");
                    } while (File.Exists(CommonData.Setting.Prt_Name));
                }


                CommonData.Setting.StartPsp();

                SavePsp();
                SaveSettToPrt();

                CommonData.Setting.SavePspToFileFirst();
                CommonData.Setting.SavePrtToFileFirst();
            }
			#endregion
				
			#region Выделение цветом, графиков, результатов, строки цикла-----------------------

			// The running cycle row takes the active colour; GetNextCycle later resets it to
			// ColorItem[1].
			CycleItemRunning.BackColor = Setting.ActiveSignalClr;
			CycleItemRunning.Set_rcSubItem();
			CycleItemRunning.Redraw();

			// Every chart panel is brought to the front for the run.
			foreach (DictionaryEntry item in CommonData.Setting.ChartForms)
			{
				((ChartForm)item.Value).panel_Chart.BringToFront();
			}

            if (CommonData.Setting.bNoSound == 0)
            {
                // Invoke runs StartSound on the form's UI thread and waits for it to finish; a
                // bNoSound value of 0 means sound is on.
                Invoke(new EventHandler(StartSound));
            }

			#endregion---------------------------

			#region Число измерений в цикле-------------------------------------------

			// If the cycle has no count parameters, cntMin and cntMax keep the 1 set on entry.
			// CntMaxMeasureEx takes precedence over CntMaxMeasure for cntMax. cntLoss is assigned
			// only when its parameter exists; otherwise it keeps whatever value it had before.
			CommonData.Setting.BreakSeans=false;
			if(CommonData.Setting.ParamValues[(int)eParamValues.CntMeasure] !=null )
			{
				CommonData.Setting.cntMin = Convert.ToInt32(((TDataEx)CommonData.Setting.ParamValues
					[(int)eParamValues.CntMeasure]).curVal, CommonData.Setting.cultureRus);
				CommonData.Setting.cntMax = CommonData.Setting.cntMin;
			}

			if (CommonData.Setting.ParamValues[(int)eParamValues.CntMaxMeasureEx]!=null)
			{
				CommonData.Setting.cntMax = Convert.ToInt32(((TDataEx)CommonData.Setting.ParamValues
					[(int)eParamValues.CntMaxMeasureEx]).curVal, CommonData.Setting.cultureRus);
			}
			else if (CommonData.Setting.ParamValues[(int)eParamValues.CntMaxMeasure]!=null)
			{
				CommonData.Setting.cntMax = Convert.ToInt32(((TDataEx)CommonData.Setting.ParamValues
					[(int)eParamValues.CntMaxMeasure]).curVal, CommonData.Setting.cultureRus);
			}
            if (CommonData.Setting.ParamValues[(int)eParamValues.CntLossMeasure] != null)
            {
                CommonData.Setting.cntLoss = Convert.ToInt32(((TDataEx)CommonData.Setting.ParamValues
                    [(int)eParamValues.CntLossMeasure]).curVal, CommonData.Setting.cultureRus);
            }

			#endregion---------------------------

			#region Условие остановки цикла-------------------------------------------

		// The stop threshold normally comes from ResultMaxStop. For the DELIVE task it comes from
		// Excedance instead, and cntMax is taken from CntMaxMeasure even if CntMaxMeasureEx was
		// set above.
		int	idx_MaxResult=(int)eParamValues.ResultMaxStop;
            if (CommonData.Setting.curTask == (int)CommonData.TASK_CODES.DELIVE)
            {
                idx_MaxResult = (int)eParamValues.Excedance;
                if (CommonData.Setting.ParamValues[(int)eParamValues.CntMaxMeasure] != null)
                {
                    CommonData.Setting.cntMax = Convert.ToInt32(((TDataEx)CommonData.Setting.ParamValues
                        [(int)eParamValues.CntMaxMeasure]).curVal, CommonData.Setting.cultureRus);
                }

            }
			// -1 is left in place when the chosen threshold parameter is absent for this cycle.
			CommonData.Setting.Norm_Stop_Cycle=-1f;
			if (CommonData.Setting.ParamValues[(int)idx_MaxResult]!=null)
			{
                CommonData.Setting.Norm_Stop_Cycle = Convert.ToSingle(((TDataEx)CommonData.Setting.ParamValues
				[(int)idx_MaxResult]).curVal, CommonData.Setting.cultureRus);
			}

			#endregion-------------------------

			// A new SignalManager is built on each start, sized by the running signal count and
			// bound to the shared GENERATOR and METER. Its four events are wired before any of its
			// methods runs.
			SignalManager1 = new SignalManager(CommonData.Setting.SignalsRunning.Count,GENERATOR,METER);
			SignalManager1.StopMeasured +=new SignalManager.StopMeasureHandler(SignalManager1_StopMeasured);
			SignalManager1.SaveResult+=new SignalManager.SaveResultHandler(SignalManager1_SaveResult);
			SignalManager1.ChangedCycle+=new SignalManager.ChangeCycleHandler(SignalManager1_ChangedCycle);
			SignalManager1.ChangedSignal+=new SignalManager.ChangeSignalHandler(SignalManager1_ChangedSignal);

			CommonData.Setting.UpdateStatParamCycle=true;
			CommonData.Setting.UpdateAllResultInCycle=false;
			// Results are reset on the UI thread through Invoke, after UpdateStatParamCycle is set
			// and UpdateAllResultInCycle is cleared.
			Invoke(new EventHandler(DefaultAllResults));

			SignalManager1.SignalManager_Check();

            // If idxSignal is still -1 after the check, channels are closed and the start fails
            // with -1.
            if (SignalManager1.idxSignal == -1)
            {
                FT_Common.CloseAllChannel();
                CommonData.Setting.bStartScn = false;
                return -1;
            }


			


			#region Создание потока или возобновление исполнения потока-------------------------------------------
			
			InitCycleMeasParam();

			CommonData.Setting.bStartScn=true;
            // Only the button for the start mode in use is enabled: passive start enables
            // Btn_PasStart, otherwise Btn_Start is enabled.
            if (CommonData.Setting.bPassiveStart)
            {
                Btn_Start.Enabled = false;
                Btn_PasStart.Enabled = true;
            }
            else
            {
                Btn_Start.Enabled = true;
                Btn_PasStart.Enabled = false;
            }
			

			// Both sync start times are cleared to 0 before measuring begins.
			CommonData.Setting.SyncSignal_timeStart_ms=0;
			CommonData.Setting.SyncPhase_timeStart_ms=0;



		#endregion-------------------------
				// If MeasureThread is already set, no new thread is made and closeMeasureThread is
				// left unchanged; in that case only the shared settings above change.
				if (MeasureThread == null)
				{
					this.closeMeasureThread = false;
					MeasureThread = new Thread(new ThreadStart(this.StartMeasureThread));
					MeasureThread.Start();	

				}
			#endregion-----
            return 1;
        }
        #endregion-----------------------------------------------

        #region Общие сообщения пользователю-------------------------------------------
        /// <summary>
        /// Запуск звуковой сигнализации
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartSound(System.Object sender, System.EventArgs e)
        {
            // These four wrappers give sound's calls the EventHandler signature, so they can be
            // run on the UI thread through Invoke, as StartSound is above.
            sound.Start();
        }
        /// <summary>
        /// Перезапуск звуковой сигнализации
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RestartPlay(System.Object sender, System.EventArgs e)
        {
            sound.RestartPlay();
        }
        /// <summary>
        /// Останов звуковой сигнализации
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopSound(System.Object sender, System.EventArgs e)
        {
            sound.Stop();
        }
        /// <summary>
        /// Запуск/возобновление звуковой сигнализации
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlaySound(System.Object sender, System.EventArgs e)
        {
            sound.Play();
        }
        #endregion
        #endregion
    
        #region Готовность к измерению-------------------------------------------
        #region Подготовка к следующему сигналу-------------------------------------------
        /// <summary>
		/// Изменение текущего сигнала
		/// </summary>
        /// <param name="sender"></param>
        /// <param name="str"></param>
		private void SignalManager1_ChangedSignal(object sender,string str)
		{
			// Invoke runs the UI update on the form's thread and blocks the caller until it
			// finishes, so the manager's event does not return before the tree and charts are
			// updated.
			Invoke(new EventHandler(ChangeItemResult));
		}
		#endregion-----------------------------------------------

		#region Подготовка к сигналу другой фазы-------------------------------------------
		/// <summary>
		/// Изменение текущего сигнала
		/// </summary>
		/// <param name="sender"></param>
		private void SignalManager1_ChangedPhase(object sender)
		{
			// A phase change reconfigures the generator through ResetGenerator, run on the UI
			// thread.
			Invoke(new EventHandler(ChangeSettPhase));
		}

		/// <summary>
		/// Перенастройка в соответсвии с текущим сигналом: число пиков при измерении и формирование из шаблона
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ChangeSettPhase(System.Object sender, System.EventArgs e)
		{
			ResetGenerator();
		}
		#endregion-----------------------------------------------

		#region Обновление сигналов в элементе результатов и графиков-------------------------------------------
		/// <summary>
		/// Обновление сигналов в элементе результатов и графиков.
		/// После цикла измерений результатов - нужно обновить все результаты
        /// вызывается перед началом измерений
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void ChangeItemResult(System.Object sender, System.EventArgs e)
		{
			// ResultSignalItemRunning is cleared first, so it ends up naming the result row whose
			// id_Param matches the generator's current result signal, or null if none matches;
			// with several matches, the last one wins.
			ResultSignalItemRunning=null;
            for (int i = 0; i < ResultItemRunning.Items.Count; i++)
			{
                bool bChAtr = false;
				if (((TDataEx)(ResultItemRunning.Items[i].Tag)).id_Param == GENERATOR.DataSignal.id_ResSignal)
				{
					ResultSignalItemRunning = ResultItemRunning.Items[i];
					ResultSignalItemRunning.BackColor = Setting.ActiveSignalClr; 
					bChAtr=true;
				}
				else if (ResultItemRunning.Items[i].BackColor == Setting.ActiveSignalClr)
				{
                    // A row still in the active colour from the previous signal gets its level
                    // colour back; only rows whose colour changed are recomputed and redrawn.
                    ResultItemRunning.Items[i].BackColor = (Color)ColorItem[ResultItemRunning.Items[i].Level];
                    bChAtr = true;
                }
                if (bChAtr)
                {
                    ResultItemRunning.Items[i].Set_rcSubItem();
                    ResultItemRunning.Items[i].Redraw();
                }
			}
            #region Обновление всех элементов
            // The tree view is given the current cycle-parameter rows, signal row, result group
            // and cycle row as its update targets, after their sub-item rectangles are recomputed.
            treeListView1.ResCycleParamItemsUpdate = ResultCycleParamItemRunning;
            for (int i = 0; i < ResultCycleParamItemRunning.Count; i++)
            {
                treeListView1.Update_rcSubItems((TreeListViewItem)ResultCycleParamItemRunning[i]);
            }

            treeListView1.ResSignalItemsUpdate = ResultSignalItemRunning;
            treeListView1.Update_rcSubItems(treeListView1.ResSignalItemsUpdate);

            ResultItemRunning.Set_rcSubItem();
            treeListView1.ResultItemsUpdate = ResultItemRunning;

            CycleItemRunning.Set_rcSubItem();
            treeListView1.CycleItemsUpdate = CycleItemRunning;
            #endregion

            #region Обновление данных на графиках
            foreach (DictionaryEntry chart in CommonData.Setting.ChartForms)
            {
                ChartForm frmChart = ((ChartForm)chart.Value);
                // Each chart panel is reset to white, and then only the chart showing this cycle's
                // parameter for the current generator signal is highlighted. The key has the form
                // cycle_signal_measParam, for example "2_5_17" for cycle 2, signal 5 and parameter
                // 17.
                frmChart.panel1.BackColor = System.Drawing.Color.White;
                #region Получить данные результата, который соответсвует имени канала
                
                // The Hashtable indexer returns null for a chart whose parameter is not in this
                // cycle, and the check below skips that chart.
                CommonData.MeasParam Parameter = (CommonData.MeasParam)((Hashtable)CommonData.Setting.arrMeasParamValues[CommonData.Setting.CurrentCycle]
                    )[frmChart.d_Charting.id_Param];
                if (Parameter != null)
                {
                    string s =   CommonData.Setting.CurrentCycle + "_" +
                        ((DataStruct.TDataEx)Parameter.d).id_Signal + "_" +
                        ((DataStruct.TDataEx)Parameter.d).id_measParam;
                    if (s == frmChart.key_Charting  && Parameter.id_Signal == this.GENERATOR.CurrentSignal)
                    {
                        frmChart.panel1.BackColor =CommonData.Setting.ActiveSignalClr   ;
                    }
                }
                #endregion
            }
            #endregion

            // The cycle row shows the cycle name, the delimiter, the current signal name and the
            // repeat counter, ending for example in "(3)" when curr_cnt is 3.
            CycleItemRunning.Text = ((TDataEx)(CycleItemRunning.Tag)).Name + ((TDataEx)(CycleItemRunning.Tag)).Str_Delimiter + GENERATOR.DataSignal.Name + 
                "(" + Convert.ToString(CommonData.Setting.curr_cnt) + ")";
        }
		#endregion-----------------------------------------------
        #endregion   

        #region Сохранение информации по ходу измерения
        #region Сохранение результата
        /// <summary>
		/// Сохранение результата очередного текущего цикла измерения
		/// </summary>
		/// <param name="sender"></param>
		private void SignalManager1_SaveResult(object sender)
		{
			// The result is saved on the UI thread through Invoke.
			Invoke(new EventHandler(SaveResult));
		}
        #endregion

        #region Обновление списка все результатов
        /// <summary>
		/// Сброс всех результатов
		/// </summary>
		/// <param name="sender"></param>
		private void SignalManager1_ChangedCycle(object sender)
		{
			// A cycle change resets all results in the same way that the start does.
			Invoke(new EventHandler(DefaultAllResults));
		}
        #endregion

		#endregion----------------------------------------------

        #region Остановка цикла измерения
        /// <summary>
		/// Остановка цикла измерения
		/// </summary>
		/// <param name="sender"></param>
		private void SignalManager1_StopMeasured(object sender)
		{
			// The stop itself is handled by StartTimer, run on the UI thread.
			Invoke(new EventHandler(StartTimer));
		}


		#region Установление нового состояния при получении сигнала остановки
		
		private void Stopped(System.Object sender, System.EventArgs e)
		{
            // Image index 0 restores the start button's picture.
            Btn_Start.ImageIndex = 0;
		}
		#endregion

        #endregion---------------------------
        #region Установка следующего цикла поверки
        public int GetNextCycle()
        {


            #region Сброс цветов цикла проверки и результата-------------------------------------------
            // The previous cycle row, result signal row and chart panels lose their highlight
            // first; each redraw happens only if that colour actually changes.
            if (((CycleItemRunning != null)) && CycleItemRunning.BackColor != (Color)ColorItem[1])
            {
                CycleItemRunning.BackColor = (Color)ColorItem[1];
                CycleItemRunning.Redraw();
            }
            if (((ResultSignalItemRunning != null)) && ResultSignalItemRunning.BackColor != (Color)ColorItem[ResultSignalItemRunning.Level])
            {
                ResultSignalItemRunning.BackColor = (Color)ColorItem[ResultSignalItemRunning.Level];
                ResultSignalItemRunning.Set_rcSubItem();
                ResultSignalItemRunning.Redraw();
            }

            foreach (DictionaryEntry item in CommonData.Setting.ChartForms)
            {
                ChartForm frmChart = ((ChartForm)item.Value);
                if (frmChart.panel1.BackColor != System.Drawing.Color.White)
                {
                    frmChart.panel1.BackColor = System.Drawing.Color.White;
                }
            }
            #endregion

            // When CycleIdxUsed holds CountCycle entries, every cycle has been started once, and
            // -1 ends the run.
            if (CycleIdxUsed.Count==CommonData.Setting.CountCycle)
            {
                
                return -1;
            }


            // Each call restarts the search at cycle 0 and takes the first cycle not yet in
            // CycleIdxUsed whose start succeeds. Used cycles also lose their entry in
            // CycleStartInterval, so they are not waited for.
            CommonData.Setting.CurrentCycle = 0;

            while (CommonData.Setting.CurrentCycle < CommonData.Setting.CountCycle)
            {
                if (CycleIdxUsed.Contains(CommonData.Setting.CurrentCycle))
                {
                    if (CycleStartInterval.Contains(CommonData.Setting.CurrentCycle))
                    {
                        CycleStartInterval.Remove(CommonData.Setting.CurrentCycle);
                    }
                    ++CommonData.Setting.CurrentCycle;
                    continue;
                }

                int iq = StartMeasureCurrentCycle();
                // The window of every attempted cycle is recorded, including cycles that returned
                // 0, so the code below knows when each of them opens. The value comes from
                // ParamValuesRunning as it stands after the attempt.
                if (!CycleStartInterval.Contains(CommonData.Setting.CurrentCycle))
                {
                    CycleStartInterval.Add(CommonData.Setting.CurrentCycle, ((TDataEx)CommonData.Setting.ParamValuesRunning[(int)eParamValues.StartCycleInterval]).curVal);
                }
                switch (iq)
                {
                    case 0:
                        ++CommonData.Setting.CurrentCycle;
                        break;
                    case 1:
                        // A started cycle is marked as used and the next-cycle timer is set to 100
                        // ms; any result other than 0 or 1 aborts with -1.
                        TimerSetNextCycle.Interval = 100;
                        CycleIdxUsed.Add(CommonData.Setting.CurrentCycle);
                        return 1;
                    default:
                        return -1;
                }

            }
            // Reaching here means every remaining cycle was outside its window. minInterval starts
            // above any possible delta, which is at most 1439 minutes, so the first recorded
            // window is always taken, and a later one replaces it only if it opens strictly
            // sooner.
            float minInterval = 20000;
            {
                #region Определить для какого цикла окно запуска наступит раньше
                {
                    #region Определить для какого цикла окно запуска наступит раньше
                    int curTM = DateTime.Now.Hour * 60 + DateTime.Now.Minute;	// В минутах текущего времени
                    foreach (DictionaryEntry item in CycleStartInterval)
                    {
                        string str = item.Value.ToString();
                        int Start_Interval_Start = int.Parse(str.Substring(0, 2)) * 60 + int.Parse(str.Substring(3, 2));	// В минутах начала измерения
                        // A start time that has already passed today wraps to tomorrow. At 23:00
                        // (1380), a start of 06:00 (360) gives -1020, which is corrected to 1440 -
                        // 1380 + 360 = 420 minutes.
                        int delta = Start_Interval_Start - curTM;
                        if (delta < 0)
                        {
                            delta = 1440 - curTM + Start_Interval_Start;
                        }
                        if (minInterval > delta)
                        {
                            minInterval = delta;
                            // CurrentCycle is set here only to name the awaited cycle in the
                            // message; the next call starts its search from 0 again.
                            CommonData.Setting.CurrentCycle = (int)item.Key;
                        }
                    }
                    #endregion

                    #region В окно времени запуска текущего цикла - оповещаем
                    string strMsg = "Ожидание старта цикла №" + (CommonData.Setting.CurrentCycle + 1).ToString()
                                + "  в интервале " + CycleStartInterval[CommonData.Setting.CurrentCycle].ToString();
                    {
                        // The message is shown again only if its text changed or the panel was
                        // hidden, so repeated calls do not reopen the same notice.
                        if (CommonData.Setting.strMessage != strMsg
                            ||
                            !panel_Msg.Visible)
                        {
                            CommonData.Setting.strMessage = strMsg;
                            ShowMessage(CommonData.Setting.strMessage, "Ожидание!");
                        }
                        // While waiting, the next-cycle timer is armed at 10 s and the start
                        // button for the current mode is enabled. The return value 0 tells the
                        // caller that a wait is in progress.
                        TimerSetNextCycle.Interval = 10000;
                        TimerSetNextCycle.Enabled = true;
                        if (!CommonData.Setting.bPassiveStart)
                        {
                            Btn_Start.Enabled = true;
                        }
                        else
                        {
                            Btn_PasStart.Enabled = true;
                        }

                    }
                    #endregion
                    return 0;
                }
                #endregion
            }
        }
        #endregion

        #region  Остановка сигнализации и останов-------------------------------------------
        /// <summary>
		/// Остановка сигнализации
		/// </summary>
		/// <param name="idx_stop"></param>
		public void StopMeasure(int idx_stop)
		{
			// iStartTimer records when the stop was requested; TimerStopMeasure performs the stop.
			// A next cycle that is due to start (TimerSetNextCycle) does not start under the stop.
			StateStopMeasure=idx_stop;	// 0-остановка в клчае выполнения 1-остановка по таймуауту
			// iStartTimer uses Environment.TickCount milliseconds, the same clock as
			// StartRealCycle.
			iStartTimer = Environment.TickCount;
			TimerSetNextCycle.Enabled = false;
			TimerStopMeasure.Enabled = true;
		}

		#endregion-----------------------------------------------
    }


}
