/*
 * Loads analyzer settings from analyzer.ini into the shared CommonData.Setting and
 * CommonData.DTMF_Modem objects, then starts measurement cycles that each run only inside a daily
 * time window. GetNextCycle scans the cycles in index order and calls StartMeasureCurrentCycle for
 * each unused one. That call loads the cycle's per-cycle collections, checks the window, connects
 * the device, names the protocol files, and builds a SignalManager whose events come back to the
 * UI thread through Invoke. When no cycle can start yet, GetNextCycle shows a waiting message and
 * re-arms TimerSetNextCycle. Each timer tick calls GetNextCycle again and turns its result into a
 * StopMeasure state.
 */
#region *** INCLUDES
using System;
using System.Drawing;
using System.Collections;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;

using System.Text;
using System.Runtime.InteropServices;
#endregion
namespace TreeListControl_PDA
{
  public partial class Form1 : System.Windows.Forms.Form
  {
    /// <summary>
    /// Returns true once every key/value pair in the file has been applied, and false if the file
    /// is missing or a key has no value after it. Values applied before a failure stay set.
    /// </summary>
    public bool GetAnalyzerSettings()
    {
      // Defaults are set before the file is read, so any key that is absent from the file keeps
      // these paths and an empty FTDI serial number.
      string settingsFolder = CommonData.Setting.assemblyFolder;
      string settingsPath = settingsFolder + @"\analyzer.ini";
      CommonData.Setting.Analyzer_param.File_DDS = settingsFolder + @"\ADC_MASTER_V200.cfg";
      CommonData.Setting.Analyzer_param.File_Rbf = settingsFolder + @"\RBF\V311\TDA9_Top.rbf";
      CommonData.Setting.Analyzer_param.File_Database = settingsFolder + @"\DataBase_TDA9.db";
      CommonData.Setting.Analyzer_param.SerialNo_FTDI = "";
      ArrayList arg = new ArrayList();
      if (!File.Exists(settingsPath))
      {
        MessageBox.Show("Файл "+settingsPath+" не найден!");
        return false;
      }
      using (StreamReader streamReader = new StreamReader(settingsPath, Encoding.Default))
      {
        string currentLine;
        int commentPos;
        string settinsFile = streamReader.ReadToEnd();
        // Doubled line breaks are collapsed once. A break at position 0 yields an empty line,
        // and only text without any break is taken as one final line.
        settinsFile = settinsFile.Replace("\r\n\r\n", "\r\n");
        // Splits the text into lines by cutting at each "\r\n". When no break remains, the rest of
        // the text becomes the last line and the loop ends.
        while (settinsFile.Length > 0)
        {
          commentPos = settinsFile.IndexOf("\r\n");
          if (commentPos >= 0)
          {
            currentLine = settinsFile.Substring(0, commentPos);
            settinsFile = settinsFile.Remove(0, commentPos + 2);
          }
          else
          {
            currentLine = settinsFile;
            settinsFile = settinsFile.Remove(0, settinsFile.Length);
          }
          // A line that holds "//" anywhere is dropped whole, not just from the "//" on. Only
          // lines without it are split into tokens.
          commentPos = currentLine.IndexOf("//");
          if (commentPos <= -1)
          {
            // Each comma-separated piece becomes one untrimmed token in arg. For example,
            // "FILE_RBF, \RBF\a.rbf" yields "FILE_RBF" and " \RBF\a.rbf". A line with no comma
            // adds itself as one token.
            do
            {
              commentPos = currentLine.IndexOf(",");
              if (commentPos > -1)
              {
                arg.Add(currentLine.Substring(0, commentPos));
                currentLine = currentLine.Remove(0, commentPos + 1);
              }
              else
              {
                arg.Add(currentLine);
              }
            }
            while (commentPos > 0);
          }
        }
      }
      // Keys are found by substring match in the order below, and the first match wins. A key
      // branch consumes the next token as its value through i++. Tokens that match no key are
      // passed over silently.
      for (int i = 0; i < arg.Count; i++)
      {
        if (arg[i].ToString().IndexOf("FILE_RBF") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            // The trimmed value is appended straight to the folder, so it must start with a
            // backslash to form a path. For example, "\RBF\x.rbf" becomes folder + "\RBF\x.rbf".
            CommonData.Setting.Analyzer_param.File_Rbf = settingsFolder + arg[i].ToString().Trim();
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки FILE_RBF");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("FILE_CFG") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            CommonData.Setting.Analyzer_param.File_DDS = settingsFolder + arg[i].ToString().Trim();
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки FILE_CFG");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("SERIAL_NO_FTDI") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            // All spaces are removed and the letters upper-cased, so " ab 12" is stored as "AB12".
            CommonData.Setting.Analyzer_param.SerialNo_FTDI = arg[i].ToString().Replace(" ", "").ToUpper();
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки SERIAL_NO_FTDI");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("DATABASE") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            // A value that starts with a backslash is taken as relative to the settings folder.
            // Any other value is used as given, for example as a full path.
            if (tmpStr.IndexOf(@"\") == 0)
            {
              CommonData.Setting.Analyzer_param.File_Database = settingsFolder + tmpStr;
            }
            else
            {
              CommonData.Setting.Analyzer_param.File_Database = tmpStr;
            }
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки DATABASE");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("DTMF_MODEM_CNT_SYMBOLS") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            // The symbol count is raised to at least cntAddModemSymbols + 8 and then made odd. For
            // example, if cntAddModemSymbols were 3 and the file gave 12, 12 passes the minimum of
            // 11 and drops to 11. cntModemSymbols then becomes 8.
            CommonData.DTMF_Modem.cntFullModemSymbols = System.Convert.ToInt32(tmpStr, CommonData.Setting.cultureRus);
            if (CommonData.DTMF_Modem.cntFullModemSymbols < (CommonData.DTMF_Modem.cntAddModemSymbols + 8))
            {
              MessageBox.Show("Файл analizer.ini.Параметр DTMF_MODEM_CNT_SYMBOLS не может буть задан менее " +
                (CommonData.DTMF_Modem.cntAddModemSymbols + 8).ToString());
              CommonData.DTMF_Modem.cntFullModemSymbols = (CommonData.DTMF_Modem.cntAddModemSymbols + 8);
            }
            // For an integer x, IEEERemainder(x, 2) is 0 for even x and ±1 for odd x, so only even
            // counts are decremented.
            if ((int)Math.IEEERemainder(CommonData.DTMF_Modem.cntFullModemSymbols, 2) == 0)
            {
              CommonData.DTMF_Modem.cntFullModemSymbols--;
            }
            CommonData.DTMF_Modem.cntModemSymbols = CommonData.DTMF_Modem.cntFullModemSymbols - CommonData.DTMF_Modem.cntAddModemSymbols;
            // The total time is recomputed in each of the count, pulse and pause branches.
            // Whatever order these keys appear in, the last one read leaves a product of the
            // current values.
            CommonData.DTMF_Modem.tmFullModemSymbols_ms = CommonData.DTMF_Modem.cntFullModemSymbols * (CommonData.DTMF_Modem.Gen_Pause_ms + CommonData.DTMF_Modem.Gen_Pulse_ms);
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки DTMF_MODEM_CNT_SYMBOLS");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("DTMF_MODEM_GEN_PULSE") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            CommonData.DTMF_Modem.Gen_Pulse_ms = System.Convert.ToInt32(tmpStr, CommonData.Setting.cultureRus);
            // Pulse lengths below 30 ms are reported and replaced by 30 ms.
            if (CommonData.DTMF_Modem.Gen_Pulse_ms < 30)
            {
              MessageBox.Show("Файл analizer.ini.Параметр DTMF_MODEM_GEN_PULSE не может буть задан менее 30мс.\r\nБудет установлено значение 30мс.");
              CommonData.DTMF_Modem.Gen_Pulse_ms = 30;
            }
            CommonData.DTMF_Modem.tmFullModemSymbols_ms = CommonData.DTMF_Modem.cntFullModemSymbols * (CommonData.DTMF_Modem.Gen_Pause_ms + CommonData.DTMF_Modem.Gen_Pulse_ms);
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки DTMF_MODEM_GEN_PULSE");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("DTMF_MODEM_GEN_PAUSE") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            // Same 30 ms lower bound as the pulse length, applied to the pause.
            CommonData.DTMF_Modem.Gen_Pause_ms = System.Convert.ToInt32(tmpStr, CommonData.Setting.cultureRus);
            if (CommonData.DTMF_Modem.Gen_Pause_ms < 30)
            {
              MessageBox.Show("Файл analizer.ini.Параметр DTMF_MODEM_GEN_PAUSE не может буть задан менее 30мс.\r\nБудет установлено значение 30мс.");
              CommonData.DTMF_Modem.Gen_Pause_ms = 30;
            }
            CommonData.DTMF_Modem.tmFullModemSymbols_ms = CommonData.DTMF_Modem.cntFullModemSymbols * (CommonData.DTMF_Modem.Gen_Pause_ms + CommonData.DTMF_Modem.Gen_Pulse_ms);
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки DTMF_MODEM_GEN_PAUSE");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("NO_MSG_BREAK_SCN") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            // The flag is stored as an integer. Code elsewhere compares such flags with specific
            // values, such as NO_SOUND against 0 and NO_SAVE_SCN_TEMPLATE against 1.
            CommonData.Setting.bNoMsgBreakScn = System.Convert.ToInt32(tmpStr, CommonData.Setting.cultureRus);
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки NO_MSG_BREAK_SCN");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("NO_MSG_TECHNOLOGY") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            CommonData.Setting.bNoMsgTechnology = System.Convert.ToInt32(tmpStr, CommonData.Setting.cultureRus);
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки NO_MSG_TECHNOLOGY");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("CAPTION_TEXT") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            CommonData.Setting.CaptionText = tmpStr;
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки CAPTION_TEXT");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("NO_SOUND") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            CommonData.Setting.bNoSound = System.Convert.ToInt32(tmpStr, CommonData.Setting.cultureRus);
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки NO_SOUND");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("COM_PORT_NUM") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            // Convert.ToInt32 throws on text that is not a number, and this method does not catch
            // the exception.
            CommonData.Setting.COM_Port_Num = System.Convert.ToInt32(tmpStr, CommonData.Setting.cultureRus);
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки COM_PORT_NUM");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("COM_PORT_BAUDRATE") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            CommonData.Setting.COM_Port_baudrate = System.Convert.ToInt32(tmpStr, CommonData.Setting.cultureRus);
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки COM_PORT_BAUDRATE");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf("I2C_PAUSE") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            CommonData.Setting.I2C_Sleep = System.Convert.ToInt32(tmpStr, CommonData.Setting.cultureRus);
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки I2C_PAUSE");
            return false;
          }
        }
        else if (arg[i].ToString().IndexOf(" NO_SAVE_SCN_TEMPLATE") >= 0)
        {
          i++;
          if (i < arg.Count)
          {
            string tmpStr = arg[i].ToString().Trim();
            CommonData.Setting.No_AutoSave_ScnTemplate = System.Convert.ToInt32(tmpStr, CommonData.Setting.cultureRus);
          }
          else
          {
            MessageBox.Show("Ошибка чтения строки  NO_SAVE_SCN_TEMPLATE");
            return false;
          }
        }
      }
      // Reached only after every key found has had a value token.
      return true;
    }

    /// <summary>
    /// Returns 1 when the current cycle has been started and the measure thread exists, 0 when the
    /// current time is outside the cycle's start window, and -1 on any setup failure. The loop
    /// repeats only when the device's EEPROM check fails and the user is sent to pick another
    /// template.
    /// </summary>
    public int StartMeasureCurrentCycle()
    {
      
      CommonData.Setting.bStartScn = true;

      // Both repeat counters start at 1 and may be replaced later from the cycle's parameters.
      CommonData.Setting.cntMin = 1;
      CommonData.Setting.cntMax = 1;
      CommonData.Setting.curr_cnt = 1;
      while (true)
      {
        // Parallel per-cycle arrays are indexed by CurrentCycle, so this and every line below
        // switch the working Hashtables and lists to the chosen cycle.
        CommonData.Setting.curParamValues = CommonData.Setting.CurrentCycle;
        CommonData.Setting.ParamValues = (Hashtable)CommonData.Setting.arrParamValues[CommonData.Setting.curParamValues];
        CommonData.Setting.MeasParamValues = (Hashtable)CommonData.Setting.arrMeasParamValues[CommonData.Setting.curParamValues];
        CommonData.Setting.bUpdateTemplate = (CommonData.UpdateState)CommonData.Setting.arrbUpdateTemplate[CommonData.Setting.curParamValues];
        CommonData.Setting.bUpdateResult = (CommonData.UpdateState)CommonData.Setting.arrbUpdateResult[CommonData.Setting.curParamValues];
        CommonData.Setting.SignalValues = (ArrayList)CommonData.Setting.arrSignalValues[CommonData.Setting.curParamValues];
        CommonData.Setting.ResultValues = (ArrayList)CommonData.Setting.arrResultValues[CommonData.Setting.curParamValues];
        CommonData.Setting.Signals = (ArrayList)CommonData.Setting.arrSignals[CommonData.Setting.curParamValues];
        CommonData.Setting.VisibleMeasParam = (ArrayList)CommonData.Setting.arrVisibleMeasParam[CommonData.Setting.curParamValues];
        
        GetAllEditItems(CommonData.Setting.curParamValues);

        // The task number comes from the parameter with key 17. It decides later which parameters
        // govern the repeat count and the cycle-start interval.
        CommonData.Setting.curTask = System.Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[17]).curVal, CommonData.Setting.cultureRus);

        CommonData.Setting.DateStartCurrCycle = DateTime.Now.ToString(CommonData.Setting.cultureRus);

        // If signal settings cannot be updated, or no running signals result, bStartScn is cleared
        // and the start fails with -1.
        if (!UpdateSettingSignals())
        {
          CommonData.Setting.bStartScn = false;
          return -1;
        }
        if (CommonData.Setting.SignalsRunning.Count == 0)
        {
          CommonData.Setting.bStartScn = false;
          return -1;
        }
        // The window string holds the start hours and minutes at characters 0–1 and 3–4, and the
        // end at 7–8 and 10–11. Both ends are converted to minutes since midnight.
        int curMin = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
        string strInterval = ((DataStruct.TDataEx)CommonData.Setting.ParamValuesRunning[31]).curVal.ToString();
        int lowInterval = (int.Parse(strInterval.Substring(0, 2)) * 60 + int.Parse(strInterval.Substring(3, 2)));
        int upInterval = (int.Parse(strInterval.Substring(7, 2)) * 60 + int.Parse(strInterval.Substring(10, 2)));
        // A window that crosses midnight is unrolled onto a 48-hour scale. For example,
        // 22:00–06:00 gives 1320 to 1800. At 01:30 the value 90 becomes 1530 and falls inside,
        // while at 12:00 the value 720 becomes 2160 and falls outside. Both ends are inclusive.
        if (lowInterval > upInterval)
        {
          upInterval += 24 * 60;
          if (curMin < lowInterval)
          {
            curMin += 24 * 60;
          }
        }
        if (curMin < lowInterval || curMin > upInterval)
        {
          return 0;
        }
        // With more than one cycle, the running template is reopened for this cycle so its
        // configuration is loaded before measuring.
        if (CommonData.Setting.CountCycle > 1)
        {
          OpenCfgTemplate(((DataStruct.TDataEx)((ListViewItem)TemplateItemRunning).Tag).id_curVal, true, CommonData.Setting.CurrentCycle);
        }
        // Parameter 33 holds pause text. Without TechCode, non-empty text is shown in a blocking
        // message box before the cycle goes on. With TechCode, the text is passed to
        // CheckWorkComPort instead.
        if (CommonData.Setting.ParamValues[33] != null)
        {
          string str = ((DataStruct.TDataEx)CommonData.Setting.ParamValues[33]).curVal.ToString();
          if (!CommonData.Setting.TechCode)
          {
            if (str != "")
            {
              MessageBox.Show(str, "Пауза исполнения цикла");
            }
          }
          else
          {
            CheckWorkComPort(str);
          }
        }
        // The device is opened only if I2C is not yet connected, and an open failure ends the
        // start with -1.
        if (!FTDI_Device.FT_Common.I2C_Connect)
        {
          if (!FTDI_Device.FT_Common.StartDevices())
          {
            CommonData.Setting.bStartScn = false;
            return -1;
          }
          // When the EEPROM check fails, the channels are closed and the template-open menu is
          // raised for the edit template. The name it returns is written back into that item's tag
          // and text, and the loop then retries with the cycle reloaded.
          if (!FTDI_Device.FT_Common.CheckEEPROMCode())
          {
            FTDI_Device.FT_Common.CloseAllChannel();
            MenuEventArgs e = new MenuEventArgs();
            e.ID_Result = CommonData.Setting.curID_Template;
            e.IsScn = false;
            e.d = (DataStruct.TDataEx)((ListViewItem)TemplateItemEdit).Tag;
            e.Name = e.d.curVal.ToString();
            e.curCycle = CommonData.Setting.CurrentCycle;
            ((ListViewItem)treeListView1.Items[0]).EnsureVisible();
            treeListView1_MenuOpenClicked(this, e);
            e.d.curVal = e.Name;
            ((ListViewItem)TemplateItemEdit).Tag = e.d;
            TemplateItemEdit.Text = e.d.Name + e.d.Str_Delimiter + e.d.curVal.ToString();
            Application.DoEvents();
          }
          else
          {
            // FFT state is initialised only on a fresh, verified connection. An already connected
            // device skips it and leaves the loop directly.
            Meter.Calc.InitFFT();
            break;
          }
        }
        else
        {
          break;
        }
      }

      #region Расчет имени файла протокола результата

      // The task's display name is looked up among the list values by matching its id to the
      // current value. Backslashes become underscores so the name forms a single folder level.
      DataStruct.TDataEx tmpd = (DataStruct.TDataEx)CommonData.Setting.ParamValues[17];
      string strPathTask = "";
      for (int i = 0; i < tmpd.ListValues.Count; i++)
      {
        DataStruct.List_id tmpList = null;
        tmpList = (DataStruct.List_id)tmpd.ListValues[i];
        if (tmpList.i_ID == tmpd.curVal.ToString())
        {
          strPathTask = @"\"+tmpList.s_NAME.Replace(@"\","_");
          break;
        }
      }
      // Protocol files are created unless both bUpdateScn is set and NO_SAVE_SCN_TEMPLATE equals
      // 1.
      if ((!CommonData.Setting.bUpdateScn) || (CommonData.Setting.No_AutoSave_ScnTemplate != 1))
      {
        // A scenario value "A/B" becomes "A(B)", and the folder becomes
        // assemblyFolder\Protocol\A(B)\TaskName\.
        string tmpStrScn = ((DataStruct.TDataEx)((ListViewItem)ScnItem).Tag).curVal.ToString() + ")";
        tmpStrScn = tmpStrScn.Replace("/", @"(");

        string[] arg = new string[]{CommonData.Setting.assemblyFolder, @"\Protocol\", tmpStrScn,strPathTask, @"\"};
        string pathName = String.Concat(arg);
        string strName = ((DataStruct.TDataEx)CommonData.Setting.ParamValues[3]).curVal.ToString() + ")";
        strName = strName.Replace("/", @"(");
        if (!Directory.Exists(pathName))
        {
          Directory.CreateDirectory(pathName);
        }
        // With TechCode, the file name is prefixed by the serial counter in four digits, for
        // example 7 gives "0007_" + name. No existing-file check is made on this path.
        if (CommonData.Setting.TechCode)
        {
          string[] arg2 = new string[]{
            pathName, CommonData.Setting.SerNo_cnt.ToString("0000"), "_", strName, ".prt"};
          CommonData.Setting.Prt_Name = String.Concat(arg2);
          string[] arg3 = new string[] { pathName, CommonData.Setting.SerNo_cnt.ToString("0000"), "_", strName, ".psp" };
          CommonData.Setting.Psp_Name = String.Concat(arg3);
        }
        else
        {
          // Without TechCode, a free .prt name is searched: name.prt first, then name_0001.prt,
          // name_0002.prt and so on. The .psp file takes the same suffix without its own check.
          string tmpStr = "";
          int cnt = 0;
          do
          {
            CommonData.Setting.Prt_Name = pathName + strName + tmpStr + ".prt";
            CommonData.Setting.Psp_Name = pathName + strName + tmpStr + ".psp";
            cnt++;
            tmpStr = "_" + cnt.ToString("0000");
          }
          while (File.Exists(CommonData.Setting.Prt_Name));
        }

        CommonData.Setting.StartPsp();
        SavePsp();
        SaveSettToPrt();
        CommonData.Setting.SavePspToFileFirst();
        CommonData.Setting.SavePrtToFileFirst();
      }

      #endregion

      // The running cycle row is highlighted and its sub-item rectangles are recomputed before
      // redrawing, and every open chart window is raised.
      CycleItemRunning.BackColor = CommonData.Setting.ActiveSignalClr;
      CycleItemRunning.Set_rcSubItem();
      CycleItemRunning.Redraw();
      foreach (DictionaryEntry de in CommonData.Setting.ChartForms)
      {
        ((ChartForm)de.Value).BringToFront();
      }
      if (CommonData.Setting.bNoSound == 0)
      {
        // Invoke runs StartSound on the form's UI thread and waits for it to finish.
        this.Invoke(new EventHandler(StartSound));
      }
      CommonData.Setting.BreakSeans = false;

      //по умолчанию для всех задач счетчик звена = 1
      if (CommonData.Setting.ParamValues[35] != null)
      {
        // The link counter from parameter 35 sets both bounds, so a single value is measured
        // unless a repeat count follows.
        CommonData.Setting.cntMin = System.Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[35]).curVal, CommonData.Setting.cultureRus);
        CommonData.Setting.cntMax = CommonData.Setting.cntMin;
      }

      //число повторений измерений
      if (CommonData.Setting.ParamValues[603] != null)
      {
        CommonData.Setting.cntMax = System.Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[603]).curVal, CommonData.Setting.cultureRus);
      }
      else if (CommonData.Setting.ParamValues[36] != null)
      {
        CommonData.Setting.cntMax = System.Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[36]).curVal, CommonData.Setting.cultureRus);
      }

      //число повторений после сбоя
      if (CommonData.Setting.ParamValues[602] != null)
      {
        CommonData.Setting.cntLoss = System.Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[602]).curVal, CommonData.Setting.cultureRus);
      }
      
      //текущий интервал запуска цикла
      int idParamCycleStart = 34;
      {
        // For task 2, the start interval comes from parameter 503 instead of 34, and the repeat
        // count from 36 replaces any value taken from 603.
        if (CommonData.Setting.curTask == 2)
        { //срочный вывод из цепи
          idParamCycleStart = 503;
          //если задача срочный вывод из цепи, то 
          //число повторений измерений
          if (CommonData.Setting.ParamValues[36] != null)
          {
            CommonData.Setting.cntMax = System.Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[36]).curVal, CommonData.Setting.cultureRus);
          }
        }
        //текущий интервал запуска цикла
        CommonData.Setting.Norm_Stop_Cycle = -1;
        // Norm_Stop_Cycle stays -1 when the chosen interval parameter is absent.
        if (CommonData.Setting.ParamValues[idParamCycleStart] != null)
        {
          CommonData.Setting.Norm_Stop_Cycle = System.Convert.ToSingle(((DataStruct.TDataEx)CommonData.Setting.ParamValues[idParamCycleStart]).curVal, CommonData.Setting.cultureRus);
        }
      }
      // A new SignalManager is built for every started cycle, sized by the running signal count.
      // Its four events are wired to handlers that marshal their work to the UI thread.
      SignalManager1 = new SignalManager(CommonData.Setting.SignalsRunning.Count, GENERATOR, METER);
      SignalManager1.StopMeasured += new SignalManager.StopMeasureHandler(SignalManager1_StopMeasured);
      SignalManager1.SaveResult += new SignalManager.SaveResultHandler(SignalManager1_SaveResult);
      SignalManager1.ChangedCycle += new SignalManager.ChangeCycleHandler(SignalManager1_ChangedCycle);
      SignalManager1.ChangedSignal += new SignalManager.ChangeSignalHandler(SignalManager1_ChangedSignal);
      CommonData.Setting.UpdateStatParamCycle = true;
      CommonData.Setting.UpdateAllResultInCycle = false;
      // Results are reset on the UI thread before the manager checks which signals are enabled.
      this.Invoke(new EventHandler(DefaultAllResults));

      #region *** отключение измерения

      // If no signal is left to measure, idxSignal is -1. The device channels are then closed and
      // the start fails.
      SignalManager1.SignalManager_Check();
      if (SignalManager1.idxSignal == -1)
      {
        FTDI_Device.FT_Common.CloseAllChannel();
        CommonData.Setting.bStartScn = false;
        return -1;
      }
      #endregion

      InitCycleMeasParam();
      CommonData.Setting.bStartScn = true;

      // Only the start button of the mode not in use stays enabled. Passive start enables
      // Btn_PasStart, and the normal mode enables Btn_Start.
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
      // The sync start times are cleared so the new cycle's first signal and phase begin timing
      // from zero.
      CommonData.Setting.SyncSignal_timeStart_ms = 0;
      CommonData.Setting.SyncPhase_timeStart_ms = 0;
      // The measure thread is created once and reused by later cycles while it exists.
      // closeMeasureThread is cleared before it starts.
      if (MeasureThread == null)
      {
        closeMeasureThread = false;
        MeasureThread = new Thread(new ThreadStart(StartMeasureThread));
        MeasureThread.Start();
      }
      return 1;
    }
    private void StartSound(object sender, EventArgs e)
    {
      sound.Start();
    }
    private void RestartPlay(object sender, EventArgs e)
    {
      sound.RestartPlay();
    }
    private void StopSound(object sender, EventArgs e)
    {
      sound.Stop();
    }
    private void PlaySound(object sender, EventArgs e)
    {
      sound.Play();
    }
    /// <summary>
    /// Raised by the SignalManager when the active signal changes. The string argument is not used,
    /// and the row update runs on the UI thread.
    /// </summary>
    private void SignalManager1_ChangedSignal(object sender, string str)
    {
      this.Invoke(new EventHandler(ChangeItemResult));
    }
    private void SignalManager1_ChangedPhase(object sender)
    {
      this.Invoke(new EventHandler(ChangeSettPhase));
    }
    /// <summary>
    /// Runs on the UI thread when invoked from the phase-change handler, and resets the generator
    /// for the new phase.
    /// </summary>
    private void ChangeSettPhase(object sender, EventArgs e)
    {
      ResetGenerator();
    }
    /// <summary>
    /// Highlights the result group whose parameter id equals the generator's result-signal id and
    /// restores the level colour on any row that still carries the active colour. Only rows whose
    /// colour changed are recomputed and redrawn, and the tree list is then given the items to
    /// refresh.
    /// </summary>
    private void ChangeItemResult(object sender, EventArgs e)
    {
      ResultSignalItemRunning = null;
      for (int i = 0; i < ResultItemRunning.Items.Count; i++)
      {
        bool bUpdate = false;
        if (((DataStruct.TDataEx)((ListViewItem)ResultItemRunning.Items[i]).Tag).id_Param == GENERATOR.DataSignal.id_ResSignal)
        {
          ResultSignalItemRunning = (TreeListViewItem)ResultItemRunning.Items[i];
          ResultSignalItemRunning.BackColor = CommonData.Setting.ActiveSignalClr;
          bUpdate = true;
        }
        else if (ResultItemRunning.Items[i].BackColor == CommonData.Setting.ActiveSignalClr)
        {
          ResultItemRunning.Items[i].BackColor = (Color)ColorItem[ResultItemRunning.Items[i].Level];
          bUpdate = true;
        }
        if (bUpdate)
        {
          ResultItemRunning.Items[i].Set_rcSubItem();
          ResultItemRunning.Items[i].Redraw();
        }
      }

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

      // Every chart panel is reset to white and then coloured active only when its key matches
      // this cycle's parameter and its signal is the generator's current one. For cycle 0, signal
      // 5 and parameter 12, the key is "0_5_12".
      foreach (DictionaryEntry de in CommonData.Setting.ChartForms)
      {
        ChartForm g = (ChartForm)de.Value;
        g.panel1.BackColor = Color.White;
        CommonData.MeasParam m = (CommonData.MeasParam)((Hashtable)CommonData.Setting.arrMeasParamValues[CommonData.Setting.CurrentCycle])[g.d_Charting.id_Param];
        if (m != null)
        {
          string keyMeasParam = CommonData.Setting.CurrentCycle.ToString() + "_" + ((DataStruct.TDataEx)m.d).id_Signal.ToString() + "_" + ((DataStruct.TDataEx)m.d).id_measParam.ToString();
          if (keyMeasParam == g.key_Charting)
          {
            if (m.id_Signal == GENERATOR.CurrentSignal)
            {
              g.panel1.BackColor = CommonData.Setting.ActiveSignalClr;
            }
          }
        }
      }

      //обновление имени цикла-режима активного сигнала 
      string str = ((DataStruct.TDataEx)CycleItemRunning.Tag).Name + ((DataStruct.TDataEx)CycleItemRunning.Tag).Str_Delimiter + GENERATOR.DataSignal.Name + "(" + System.Convert.ToString(CommonData.Setting.curr_cnt) + ")";
      // The cycle row reads as cycle name, delimiter, signal name and the current repeat in
      // brackets, for example "Cycle: Sine(2)".
      treeListView1.CycleItemsUpdate.Text = str;
    }

    /// <summary>
    /// Measurement end is handed to StartTimer on the UI thread.
    /// </summary>
    void SignalManager1_StopMeasured(object sender)
    {
      this.Invoke(new EventHandler(StartTimer));
    }

    private void SignalManager1_SaveResult(object sender)
    {
      this.Invoke(new EventHandler(SaveResult));
    }
    /// <summary>
    /// A cycle change from the SignalManager resets all results on the UI thread.
    /// </summary>
    void SignalManager1_ChangedCycle(object sender)
    {
      this.Invoke(new EventHandler(DefaultAllResults));
    }
    private void Stopped(object sender, EventArgs e)
    {
      Btn_Start.ImageIndex = 0;
    }

    /// <summary>
    /// Returns 1 when a cycle has been started, 0 when the caller must wait for a start window, and
    /// -1 when all cycles are done or a start failed. Highlights left by the previous cycle are
    /// cleared first.
    /// </summary>
    public int GetNextCycle()
    {
      //снятие выделения цикла-режима активного сигнала
      if ((CycleItemRunning != null) && (CycleItemRunning.BackColor != (Color)ColorItem[1]))
      {
        CycleItemRunning.BackColor = (Color)ColorItem[1];
        CycleItemRunning.Redraw();
      }
      //снятие выделения группы результатов активного сигнала
      if ((ResultSignalItemRunning != null) && (ResultSignalItemRunning.BackColor != (Color)ColorItem[ResultSignalItemRunning.Level]))
      {
        ResultSignalItemRunning.BackColor = (Color)ColorItem[ResultSignalItemRunning.Level];
        ResultSignalItemRunning.Set_rcSubItem();
        ResultSignalItemRunning.Redraw();
      }

      foreach (DictionaryEntry de in CommonData.Setting.ChartForms)
      {
        ChartForm g = (ChartForm)de.Value;
        if (g.panel1.BackColor != Color.White)
        {
          g.panel1.BackColor = Color.White;
        }
      }
      // When every cycle index is in CycleIdxUsed, nothing remains to run.
      if (CycleIdxUsed.Count == CommonData.Setting.CountCycle)
      {
        return -1;
      }
      //находим цикл у которого текущее время попадает в временной интервал его запуска
      CommonData.Setting.CurrentCycle = 0;
      // Cycles are tried in index order. Used cycles are dropped from the waiting table, and each
      // unused one is tried through StartMeasureCurrentCycle.
      while (CommonData.Setting.CurrentCycle < CommonData.Setting.CountCycle)
      {
        if (CycleIdxUsed.Contains(CommonData.Setting.CurrentCycle))
        {
          if (CycleStartInterval.Contains(CommonData.Setting.CurrentCycle))
          {
            CycleStartInterval.Remove(CommonData.Setting.CurrentCycle);
          }
        }
        else
        {
          int retVal = StartMeasureCurrentCycle();
          if (!CycleStartInterval.Contains(CommonData.Setting.CurrentCycle))
          {
            // The window string recorded here is the one the start attempt read, so it serves the
            // nearest-start search below.
            CycleStartInterval.Add(CommonData.Setting.CurrentCycle, ((DataStruct.TDataEx)CommonData.Setting.ParamValuesRunning[31]).curVal);
          }
          // A started cycle sets a 100 ms timer interval and is marked used. A result of 0 goes on
          // to the next index, and any other result aborts.
          if (retVal == 1)
          {
            TimerSetNextCycle.Interval = 100;
            CycleIdxUsed.Add(CommonData.Setting.CurrentCycle);
            return 1;
          }
          else if (retVal != 0)
          {
            return -1;
          }
        }
        CommonData.Setting.CurrentCycle++;
      }
      // Reaching here means every unused cycle returned 0, so the table holds at least one entry.
      // The search picks the cycle whose start is nearest ahead, and 20000 exceeds any possible
      // distance of at most 1440 minutes.
      float dist = 20000;
      int curMin = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
      foreach (DictionaryEntry de in CycleStartInterval)
      {
        string strInterval = de.Value.ToString();
        int lowInterval = (int.Parse(strInterval.Substring(0, 2)) * 60 + int.Parse(strInterval.Substring(3, 2)));
        int selDist = (lowInterval - curMin);
        // A start already passed today is counted to tomorrow. At 10:00 (600), a start of 08:00
        // (480) gives 1440 - 600 + 480 = 1320 minutes, so a 12:00 start at 120 minutes wins.
        if (selDist<0)
        {
          selDist = 1 * 60 * 24 - curMin + lowInterval;
        }
        if (dist > selDist)
        {
          dist = selDist;
          CommonData.Setting.CurrentCycle = (int)de.Key;
        }
      }
      string curStr = "Ожидание старта цикла №" + (CommonData.Setting.CurrentCycle + 1).ToString() +
        "  в интервале " + CycleStartInterval[CommonData.Setting.CurrentCycle].ToString();
      // The message is shown again only when its text changed or the message form was closed, so
      // the 10 s polling does not reopen it each time.
      if ((CommonData.Setting.strMessage != curStr) || (!FormMsg.Visible))
      {
        CommonData.Setting.strMessage = curStr;
        ShowMessage(CommonData.Setting.strMessage, "Ожидание!");
      }
      // The timer polls again in 10 s, and the start button of the current mode is re-enabled so
      // the user can act while waiting.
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
      return 0;
    }
    /// <summary>
    /// Records the stop state and the current tick count, then enables TimerStopMeasure, which acts
    /// on them later.
    /// </summary>
    public void StopMeasure(int idx_stop)
    {
      StateStopMeasure = idx_stop;
      iStartTimer = Environment.TickCount;
      TimerStopMeasure.Enabled = true;
    }
    /// <summary>
    /// The timer is disabled before GetNextCycle so it cannot fire again during the call.
    /// GetNextCycle re-enables it only when waiting. Result -1 leads to stop state 0, result 0 to
    /// stop state 2, and result 1 to no stop call.
    /// </summary>
    private void TimerSetNextCycle_Tick(object sender, System.EventArgs e)
    {
      TimerSetNextCycle.Enabled = false;
      int retVal = GetNextCycle();
      if (retVal == -1)
      {
        StopMeasure(0);
      }
      else if (retVal == 0)
      {
        StopMeasure(2);
      }
    }
  }
}
