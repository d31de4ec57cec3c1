/*
 * Builds the text and HTML protocol output from the running tree view and from stored results. The
 * Save* methods turn branches of the running template and result trees into indented lines,
 * through the recursive SavePrt, and append them to shared lists on CommonData.Setting. The HTML
 * path runs from the menu handler through CreateHTMLProtocol, GetResultFromDB and
 * SavePrtFirstStep, which writes a frameset, a cycle index and per-cycle pages. It also holds
 * helpers to confirm the start mode, open a saved protocol in a text editor and pass messages
 * containing '@' to a COM port.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using DataStruct;
           
namespace TreeListControl_PDA
{ 
  public partial class Form1 : System.Windows.Forms.Form
  {
    /// <summary>
    /// Asks for confirmation only when the chosen start mode is unusual for the current task:
    /// passive start on the two SMIV tasks, active start on the two SII tasks. It returns false
    /// only when the user declines that prompt; any other task, or a mode that needs no prompt,
    /// returns true.
    /// </summary>
    public bool CheckBtnStart(bool PasStart)
    {
      switch(CommonData.Setting.curTask)
      {
        case Task.SETT_SMIV:
        case Task.SETT_SMIV_OBMEN:
          if (PasStart==true)
          {
            DialogResult result = MessageBox.Show(
            "Действительно запустить сценарий в ПАССИВНОМ режиме?",
            "Внимание",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Asterisk,
            MessageBoxDefaultButton.Button1);
            if(result == DialogResult.Yes)
              return true;
            return false; 
          }
          break;
        case Task.SETT_SII_OBMEN:
        case Task.SETT_SII_RASKL:
          if (PasStart==false)
          {
            DialogResult result = MessageBox.Show(
            "Действительно запустить сценарий в АКТИВНОМ режиме?",
            "Внимание",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Asterisk,
            MessageBoxDefaultButton.Button1);
            if(result == DialogResult.Yes)
              return true;
            return false; 
          }
          break;   
      }
      return true;
    }// CheckBtnStart
    /// <summary>
    /// Appends to arrPsp without clearing it, so the caller must clear the list between runs or
    /// lines build up. It writes the start mode, the analyzer serial and hardware version, then
    /// operator, cycle start time, template, task name and the A and B values.
    /// </summary>
    public void SavePsp()
    {    
      if (CommonData.Setting.bPassiveStart==true)
      {
        CommonData.Setting.arrPsp.Add("Режим старта сценария=Пассивный");    
      }
      else
      {
        CommonData.Setting.arrPsp.Add("Режим старта сценария=Активный");    
      }
    
      CommonData.Setting.arrPsp.Add("ValvoRa TDA-9 Серийный номер:"+
        CommonData.Setting.str_NN_analyzer+" ВерсAпп:"+CommonData.Setting.str_VHARD_analyzer+" ВерсПО:1.20(10.07.2012)");
      CommonData.Setting.arrPsp.Add("Оператор Связи="+Get_curVal(CommonData.Setting.SettParamEnum.OPERATOR));    
      CommonData.Setting.arrPsp.Add("Запущен цикл="+ CommonData.Setting.DateStartCurrCycle);
      CommonData.Setting.arrPsp.Add("Шаблон="+Get_curVal(CommonData.Setting.SettParamEnum.TEMPLATE));   
      
      // The TASK entry holds the code in curVal and the names in ListValues, so the name is found
      // by comparing each List_id.i_ID with curVal as a string; if nothing matches, no task line
      // is written.
      TDataEx tdE = (TDataEx)CommonData.Setting.ParamValuesRunning[(int)CommonData.Setting.SettParamEnum.TASK];
      for (int j = 0; j < tdE.ListValues.Count; j++)
      {
        List_id lId = null;
        lId = (List_id)tdE.ListValues[j];
        if (lId.i_ID==tdE.curVal.ToString())
        {
          CommonData.Setting.arrPsp.Add("Задача="+lId.s_NAME);    
          break;
        }
      }
      
      CommonData.Setting.arrPsp.Add("Исх/А="+Get_curVal(CommonData.Setting.SettParamEnum.A));
      CommonData.Setting.arrPsp.Add("Вхд/B="+Get_curVal(CommonData.Setting.SettParamEnum.B));    
    }// SavePsp
    
    /// <summary>
    /// Rebuilds arrPspEnd from scratch out of result branches 500, 501 and 502, leaving out
    /// parameter 751, then closes with a separator and a "call N of M" line with the end time.
    /// </summary>
    public void SavePspEnd()
    {
      int level;
      ArrayList arrExclude = new ArrayList();
      arrExclude.Add(751);
      
      CommonData.Setting.arrPspEnd.Clear();
      // level is reset before each branch so that every branch starts unindented; SavePrt returns
      // it to its start value, but the reset keeps each call independent.
      level = 0;
      SavePrt(this.treeListView1.GetItem(ResultItemRunning,500), arrExclude, false, ref level, CommonData.Setting.arrPspEnd);
      level = 0;
      SavePrt(this.treeListView1.GetItem(ResultItemRunning,501), arrExclude, false, ref level, CommonData.Setting.arrPspEnd);
      level = 0;
      SavePrt(this.treeListView1.GetItem(ResultItemRunning,502), arrExclude, false, ref level, CommonData.Setting.arrPspEnd);
      CommonData.Setting.arrPspEnd.Add("--------------------");
      CommonData.Setting.arrPspEnd.Add("Завершен вызов "+CommonData.Setting.curr_cnt.ToString()+" из "+CommonData.Setting.cntMax.ToString()+
                                       " ("+CommonData.Setting.DateEndCurrCycle+")");
    }// SavePspEnd
    
    /// <summary>
    /// Same three result branches as SavePspEnd, but with nothing excluded and no closing line,
    /// written into arrPrtEnd.
    /// </summary>
    public void SavePrtEnd()
    {
      int level;
      ArrayList arrExclude = new ArrayList();
      
      CommonData.Setting.arrPrtEnd.Clear();
      level = 0;
      SavePrt(this.treeListView1.GetItem(ResultItemRunning,500), arrExclude, false, ref level, CommonData.Setting.arrPrtEnd);
      level = 0;
      SavePrt(this.treeListView1.GetItem(ResultItemRunning,501), arrExclude, false, ref level, CommonData.Setting.arrPrtEnd);
      level = 0;
      SavePrt(this.treeListView1.GetItem(ResultItemRunning,502), arrExclude, false, ref level, CommonData.Setting.arrPrtEnd);
    }// SavePrtEnd    
    
    /// <summary>
    /// Appends, without clearing, template branches 8, idxWindow, 11 and 14 to arrPrt, each
    /// preceded by a separator. Check_Res is true here, so nodes with bMeasList 1 and their
    /// subtrees are dropped, and parameters 605, 33, 751 and 771 are left out.
    /// </summary>
    public void SaveSettToPrt()
    {
      int level;
      ArrayList arrExclude = new ArrayList();

      arrExclude.Add(605);
      arrExclude.Add(33);
      arrExclude.Add(751);
      arrExclude.Add(771);
      
      level = 0;
      CommonData.Setting.arrPrt.Add("--------------------");
      SavePrt(this.treeListView1.GetItem(TemplateItemRunning,8), arrExclude, true, ref level, CommonData.Setting.arrPrt);
      CommonData.Setting.arrPrt.Add("--------------------");
      level = 0;
      SavePrt(this.treeListView1.GetItem(TemplateItemRunning,idxWindow),arrExclude, true, ref level, CommonData.Setting.arrPrt);
      CommonData.Setting.arrPrt.Add("--------------------");
      level = 0;
      SavePrt(this.treeListView1.GetItem(TemplateItemRunning,11), arrExclude, true, ref level, CommonData.Setting.arrPrt);
      CommonData.Setting.arrPrt.Add("--------------------");
      level = 0;
      SavePrt(this.treeListView1.GetItem(TemplateItemRunning,14), arrExclude, true, ref level, CommonData.Setting.arrPrt);
  }// SaveSettToPrt
    
    /// <summary>
    /// Rebuilds arrPrtRes for one call: a header with call number and start time, the whole result
    /// tree without branches 500 to 502, which SavePspEnd prints instead, then a footer with the
    /// end time.
    /// </summary>
    public void SavePrtRes()
    {
      int level;
      ArrayList arrExclude = new ArrayList();
      arrExclude.Add(500);
      arrExclude.Add(501);
      arrExclude.Add(502);
      
      level = 0;
      CommonData.Setting.arrPrtRes.Clear();
      CommonData.Setting.arrPrtRes.Add("--------------------");
      CommonData.Setting.arrPrtRes.Add("Вызов номер "+CommonData.Setting.curr_cnt.ToString()+" из "+CommonData.Setting.cntMax.ToString()+
                                       " ("+CommonData.Setting.DateStartCurrCycle+")");

      SavePrt(ResultItemRunning,arrExclude, false, ref level, CommonData.Setting.arrPrtRes);
      CommonData.Setting.arrPrtRes.Add("--------------------");
      CommonData.Setting.arrPrtRes.Add("Завершен вызов "+CommonData.Setting.curr_cnt.ToString()+" из "+CommonData.Setting.cntMax.ToString()+
                                       " ("+CommonData.Setting.DateEndCurrCycle+")");
  }// SavePrtRes
    
    /// <summary>
    /// Depth-first dump of a tree item into arr, one line per item, indented four spaces per level.
    /// A node is dropped with its whole subtree when it is null, disabled, a bMeasList 3 parameter
    /// whose value is "0", a bMeasList 1 parameter when Check_Res is true, or an id listed in
    /// arrExclude. The Tag of every item that reaches the cast must be a TDataEx.
    /// </summary>
    public void SavePrt(TreeListViewItem item1, ArrayList arrExclude, bool Check_Res, ref int level, System.Collections.ArrayList arr)
    {    
      if (item1 == null)
        return;

      if (item1.Enabled==false)
        return;

      TDataEx td = (TDataEx)item1.Tag;

                //скрываемые параметры
      if ((td.bMeasList==3)&&(td.curVal.ToString()=="0"))
        return;
      
      if  ((Check_Res==true)&&(td.bMeasList==1))
        return;

      if (arrExclude!=null&&arrExclude.Contains(td.id_Param))
        return;    
    
      // Indent is built from level, e.g. level 2 gives eight spaces before the item text.
      string space="";
      for (int i=0; i<level; i++)
        space=space+"    ";
    
      arr.Add(space+item1.Text);
    
      foreach (TreeListViewItem item2 in item1.Items)
      {
        if (item2.Enabled==false)
          continue;
        // With Check_Res false, metering children that have a measurement id are filtered here
        // before recursing. Type 0 children are skipped when their result text equals the
        // setting's no-meter marker; children of any type other than 0 and 2 are skipped when
        // their norm cast to int is 0. Type 2 children always pass this filter.
        if (Check_Res==false)
        {              
          TDataEx td2 = (TDataEx)item2.Tag;
          if ((td2 != null)&&(td2.bMeasList==(int)Check_Param_DB.DB_METERING)&&(td2.id_measParam>0))
          {
            if (td2.typeParam==0)
            {
              if (td2.curVal!=null && (td2.curRes.ToString()==CommonData.Setting.strNoMeters))
                continue;
            }
            else 
              if ((td2.typeParam!=2)&&(((int)td2.curNorm)==0))
                continue;
          }
        }

        // level is shared through ref across the whole recursion, so it must be raised before the
        // call and lowered after it; without the decrement each later sibling would be indented
        // one step further.
        level=level+1;
        SavePrt(item2,arrExclude, Check_Res, ref level, arr);
        level=level-1;
      }
  }// SavePrt    
  
    /// <summary>
    /// Returns the running value of a setting as text, or an empty string when the value is null,
    /// so callers can concatenate it directly.
    /// </summary>
    public string Get_curVal(CommonData.Setting.SettParamEnum idx)
    {
      TDataEx td1 = (TDataEx)CommonData.Setting.ParamValuesRunning[(int)idx];
      if (td1.curVal==null)
        return "";

      return td1.curVal.ToString();
    }  // Get_curVal
    
    /// <summary>
    /// Makes sure the Protocol folder under the assembly folder exists before the file browser
    /// opens on it, then opens the chosen file in notepad. A Win32Exception from starting the
    /// process is swallowed, so a failed launch shows nothing.
    /// </summary>
    private void ShowProtocol()
    {
      string sourceDirectory = CommonData.Setting.assemblyFolder+"\\Protocol\\";
      if (!System.IO.Directory.Exists(sourceDirectory))    
        System.IO.Directory.CreateDirectory(sourceDirectory);
      DialogFileBrowser ffb = new DialogFileBrowser(sourceDirectory,"","",false);
      ffb.Text="Просмотр паспорта/протокола";
      if (ffb.ShowDialog()==DialogResult.OK)
      {
        //Start the application
        try
        {
          System.Diagnostics.Process prc = new System.Diagnostics.Process();
          prc.StartInfo.FileName = "notepad.exe";
          prc.StartInfo.Arguments = " \"" + ffb.FileName +"\"";
          prc.Start();
        }
        catch(System.ComponentModel.Win32Exception)
        {
        }
      }   
    }// ShowProtocol()     
    
    /// <summary>
    /// Acts only when the technical-code flag is on, a port number of at least 1 and a baud rate of
    /// at least 9600 are set, and msg contains '@'. Any other message is ignored.
    /// </summary>
    public void CheckWorkComPort(string msg)
    {
      if (CommonData.Setting.TechCode == false)
                return;

      if (CommonData.Setting.COM_Port_Num < 1)
                return;

            if (CommonData.Setting.COM_Port_baudrate < 9600)
                return;

      int pos = msg.IndexOf("@");                        
      if (pos > -1)
      {    
                // A new ComPort is created for every message and handles the text through
                // AnalyseText.
                CommonData.ComPort comPort = new CommonData.ComPort(CommonData.Setting.COM_Port_Num, CommonData.Setting.COM_Port_baudrate);
                comPort.AnalyseText(msg);
                // Where the '@' sits selects the display: after the first character the message is
                // shown as a pause box, at index 0 it goes to ShowMessage as a technical command.
                if (pos>0)
                {
                    if (msg != "")
                    {
                        MessageBox.Show(msg, "Пауза исполнения цикла");//show msg                        
                    }
                }
                else
                    ShowMessage(msg, "Тех.команда");
      }

    }
    
    /// <summary>
    /// Lets the user pick stored results and builds HTML protocols for them: every row of the
    /// dialog's list when bExportAlltoHTML is set, otherwise only the current row. Progress is
    /// shown through ShowMessage, with DoEvents letting the form repaint between steps.
    /// </summary>
    private void menuItem5_Click_1(object sender, EventArgs e)
    {
        System.Data.DataSet ds;
        //Выбор результатов для просмотра
        PrepareBeforeViewResult(out ds, true, -1, -1);
        //Выбор результатов для просмотра
        DialogResultForm DEF = new DialogResultForm(ds, 2, true);
        DEF.BringToFront();
        DialogResult result = DEF.ShowDialog();
        if (result == DialogResult.OK)
        {
            this.ShowMessage("Идет формирование протокола ...0 % ", "Внимание!");
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            
            if (DEF.bExportAlltoHTML == true)
            {
                for (int i = 0; i < DEF.currencyManager.Count; i++)
                {
                    // Moving the currency manager's position is what makes Current return row i.
                    DEF.currencyManager.Position = i;
                    TResultParamToTable resT = (TResultParamToTable)DEF.currencyManager.Current;
                    string NameObj = resT.NAME;
                    // Keeps only the text after the last backslash: each pass cuts through the
                    // first backslash, so "A\B\C" becomes "B\C" and then "C". A backslash at index
                    // 0 gives pos 0 and ends the loop, so a leading backslash stays.
                    int pos = 0;
                    do
                    {
                        pos = NameObj.IndexOf(@"\", 0, NameObj.Length);
                        if (pos > 0)
                            NameObj = NameObj.Remove(0, pos + 1);
                    } while (pos > 0);

                    CreateHTMLProtocol(resT.ID_Res_Scn, resT.ID_Scn, NameObj, resT.DATETIME_START, DEF.bExportAlltoHTML);

                    // Integer percent of rows done, e.g. row index 2 of 4 gives (int)(100 * 3 / 4)
                    // = 75.
                    int perc = (int)(100f * (i + 1) / DEF.currencyManager.Count);
                    this.ShowMessage("Идет формирование протоколов ..." + perc.ToString() + " % ", "Внимание!");
                    Application.DoEvents();
                }
            }
            else
            {
                TResultParamToTable resT = (TResultParamToTable)DEF.currencyManager.Current;
                string NameObj = resT.NAME;
                int pos = 0;
                do
                {
                    pos = NameObj.IndexOf(@"\", 0, NameObj.Length);
                    if (pos > 0)
                        NameObj = NameObj.Remove(0, pos + 1);
                } while (pos > 0);
                CreateHTMLProtocol(resT.ID_Res_Scn, resT.ID_Scn, NameObj, resT.DATETIME_START, DEF.bExportAlltoHTML);

            }
            this.ShowMessage("Завершено формирование протоколов ...100 % ", "Внимание!");
            Cursor.Current = Cursors.Default;
            Application.DoEvents();
            this.Focus();
        }
    }// menuItem5_Click_1
    
    /// <summary>
    /// Builds the output folder Protocol\&lt;name&gt;)\HTML\&lt;start stamp&gt; and creates it when
    /// missing. It then loads all data for the scenario result and writes the pages there.
    /// </summary>
    public void CreateHTMLProtocol(int ID_Res_Scn, int ID_Scn, string NameObj, string Res_DateTimeStart, bool bExportAll)
    {
        string sourceDirectory = CommonData.Setting.assemblyFolder + "\\Protocol\\" + NameObj;

        // Every "/" in the whole path becomes "(" and ")" is appended, so a name "X/1" yields the
        // folder "X(1)".
        sourceDirectory = sourceDirectory.Replace(@"/", @"(") + ")";
        //обрезка \r\n в конце имени,иначе каталог не существует
        sourceDirectory = sourceDirectory.Replace("\r", "");
        sourceDirectory = sourceDirectory.Replace("\n", "");
        // Dots and colons are removed and spaces become underscores, so the start time turns into
        // a folder name made only of digits and underscores.
        Res_DateTimeStart = Res_DateTimeStart.Replace(".", "");
        Res_DateTimeStart = Res_DateTimeStart.Replace(":", "");
        Res_DateTimeStart = Res_DateTimeStart.Replace(" ", "_");

        sourceDirectory = sourceDirectory + @"\HTML\" + Res_DateTimeStart;
        if (!System.IO.Directory.Exists(sourceDirectory))
            System.IO.Directory.CreateDirectory(sourceDirectory);

        System.Data.DataSet ds = new System.Data.DataSet();
        GetResultFromDB(ref ds, ID_Res_Scn, ID_Scn);
        SavePrtFirstStep(ds, sourceDirectory, NameObj, bExportAll);
    }// CreateHTMLProtocol
    
    /// <summary>
    /// Writes _Start.html, a two-frame page with the cycle index cnt0.html on the left and the
    /// first cycle's passport page on the right, then builds cnt0.html while walking the result
    /// rows. The index file is written only after the loop, because the links for each cycle are
    /// added along the way.
    /// </summary>
    public void SavePrtFirstStep(System.Data.DataSet ds, string Path,string NameObj, bool bExportAll)
    {   
        string Home = "_Start.html";
        string FileName1 = "cnt0.html";
        System.Collections.ArrayList arr1 = new System.Collections.ArrayList();
        System.Collections.ArrayList arrS = new System.Collections.ArrayList();
        int nTable;
        // old_numCycle detects the first row of each new cycle; old_numCycle_summ is passed by
        // reference to CreateSUMM_Cycle and then handed on to the per-call pages.
        int numCycle = 0, old_numCycle = -1, old_numCycle_summ = -1;
        int numCycleRepeat;
        int ID_Template = -1;
        #region HTML
        //Start.html
        string FileNameHome = Path + @"\" + Home;
        arr1.Add("<HTML><HEAD><TITLE>Протокол</TITLE>");
        arr1.Add("<META content=\"text/html; charset=windows-1251\" http-equiv=Content-Type></HEAD>");
        arr1.Add("<FRAMESET cols=25%,*>");
        arr1.Add("<FRAME src=\"" + FileName1 + "\" NAME=\"Frame1\">");
        arr1.Add("<FRAME src=\"SUMM_Cycle_1.html\" NAME=\"Frame2\"></FRAMESET>");
        arr1.Add("</HTML>\n");

        int i;
        using (System.IO.StreamWriter file = new System.IO.StreamWriter(FileNameHome, false, System.Text.Encoding.Unicode))
        {
            for (i = 0; i < arr1.Count; i++)
                file.WriteLine(arr1[i].ToString());
        }
        arr1.Clear();
        //cntN.html
        arr1.Add("<HEAD><META content=\"text/html; charset=windows-1251\" http-equiv=Content-Type></HEAD>");
        arr1.Add("<BASE TARGET=\"Frame2\">");
        arr1.Add("<BODY aLink=#0000ff text=#000000 vLink=#0000ff>");
        arr1.Add("<table align=left border=\"0\" cellpadding=\"1\" width=\"100%\">");
        arr1.Add("<tr><td><NOBR><STRONG><SMALL><FONT COLOR=\"#0000FF\">Сценарий:</FONT></SMALL></STRONG></NOBR></td></tr>");
        arr1.Add("<tr><td><NOBR><STRONG><SMALL><FONT COLOR=\"#0000FF\">" + NameObj + "</FONT></SMALL></STRONG></NOBR></td></tr>");
        //cycle
        string FileNameCnt = Path + @"\" + FileName1;
        int localTask = 0;
        // The value strings start as "&nbsp" and are only overwritten when a match is found, so a
        // cycle whose data lacks an entry keeps the value found for an earlier cycle.
        numCycle = 0; old_numCycle = -1; old_numCycle_summ = -1;
        string valueOper = "&nbsp", valueStartTime = "&nbsp", valueTempl = "&nbsp", valueTask = "&nbsp", valueOut = "&nbsp", valueIn = "&nbsp";
        ID_Template = -1;
        // Rows arrive sorted by NUM_CYCLE and NUM_CYCLE_REPEAT, so all repeats of one cycle are
        // adjacent and the per-cycle pages are written once, on the first row of each group.
        for (int j = 0; j < ds.Tables["Table_RES_CYCLE"].Rows.Count; j++)
        {
            // NUM_CYCLE is zero-based in the data; adding 1 makes cycle numbers and page names
            // start at 1, which is why _Start.html can point to SUMM_Cycle_1.html.
            numCycle = Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[j]["NUM_CYCLE"].ToString()) + 1;
            numCycleRepeat = Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[j]["NUM_CYCLE_REPEAT"].ToString());
            
            valueStartTime = "&nbsp " + ds.Tables["Table_RES_CYCLE"].Rows[j]["DATETIME_START"].ToString();
            string strCycle = (numCycle).ToString();
            
            if (old_numCycle != numCycle)
            {
                // Finds the first template and address row for this cycle and resolves the
                // outgoing and incoming address ids to their VALUE text. If no row matches,
                // ID_Template keeps the previous cycle's id.
                old_numCycle = numCycle;
                //Получить ID_TEMPLATE для переданного ID_SCN
                for (int i1 = 0; i1 < ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows.Count; i1++)
                    if (Convert.ToInt32(ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[i1]["NUM_CYCLE"].ToString()) + 1 == numCycle)
                    {
                        ID_Template = Convert.ToInt32(ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[i1]["ID_TEMPLATE"].ToString());
                        int ID_Address_OUT = Convert.ToInt32(ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[i1]["ID_ADDRESS_OUT"].ToString());
                        int ID_Address_IN = Convert.ToInt32(ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[i1]["ID_ADDRESS_IN"].ToString());
                        for (int i2 = 0; i2 < ds.Tables["Table_ADDRESS"].Rows.Count; i2++)
                        {
                            if (ID_Address_OUT == Convert.ToInt32(ds.Tables["Table_ADDRESS"].Rows[i2]["ID_ADDRESS"].ToString()))
                                valueOut = "&nbsp " + ds.Tables["Table_ADDRESS"].Rows[i2]["VALUE"].ToString();
                            if (ID_Address_IN == Convert.ToInt32(ds.Tables["Table_ADDRESS"].Rows[i2]["ID_ADDRESS"].ToString()))
                                valueIn = "&nbsp " + ds.Tables["Table_ADDRESS"].Rows[i2]["VALUE"].ToString();
                        }
                        break;
                    }
                // Each cycle gets a heading and three links in the index (settings, passport,
                // calls) targeting Sett_Cycle_N, SUMM_Cycle_N and CALLS_Cycle_N in the right
                // frame.
                arr1.Add("<tr><td><NOBR><STRONG><SMALL><FONT COLOR=\"#0000FF\">Цикл " + strCycle + "</FONT></SMALL></STRONG></NOBR></td></tr>");
                arr1.Add("<tr><td>&nbsp&nbsp<A NAME=\"Sett_Cycle_" + strCycle + "\"></A>" +
                        "<A href=\".\\Sett_Cycle_" + strCycle + ".html\">");
                arr1.Add("<NOBR><STRONG><SMALL>Настройки</SMALL></STRONG></NOBR></A></td></tr>");
                arr1.Add("<tr><td>&nbsp&nbsp<A NAME=\"SUMM_Cycle_" + strCycle + "\"></A>" +
                        "<A href=\".\\SUMM_Cycle_" + strCycle + ".html\">");
                arr1.Add("<NOBR><STRONG><SMALL>Паспорт</SMALL></STRONG></NOBR></A></td></tr>");

                arr1.Add("<tr><td>&nbsp&nbsp<A NAME=\"CALLS_Cycle_" + strCycle + "\"></A>" +
                        "<A href=\".\\CALLS_Cycle_" + strCycle + ".html\">");
                arr1.Add("<NOBR><STRONG><SMALL>Вызовы</SMALL></STRONG></NOBR></A></td></tr>");

                // arrS is cleared and rebuilt per cycle as the shared page header handed to every
                // page writer for this cycle.
                arrS.Clear();
                for (int i1 = 0; i1 < ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows.Count; i1++)
                    if (Convert.ToInt32(ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows[i1]["ID_TEMPLATE"].ToString()) == ID_Template)
                    {
                        nTable = Convert.ToInt32(ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows[i1]["ID_CYCLE_PARAM"].ToString());

                        // Only operator, template and task parameters of the template are used;
                        // the task value is an id resolved to its name in Table_TASK, and that id
                        // is kept in localTask for the settings page.
                        switch (nTable)
                        {
                            case (int)TTableTDA9Params.OPERATOR:
                                valueOper = "&nbsp " + ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows[i1]["VALUE"].ToString();
                                break;
                            case (int)TTableTDA9Params.TEMPLATE:
                                valueTempl = "&nbsp " + ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows[i1]["VALUE"].ToString();
                                break;
                            case (int)TTableTDA9Params.TASK:
                                int IDval = Convert.ToInt32(ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows[i1]["VALUE"].ToString());
                                for (int i2 = 0; i2 < ds.Tables["Table_TASK"].Rows.Count; i2++)
                                    if (IDval == Convert.ToInt32(ds.Tables["Table_TASK"].Rows[i2]["ID_TASK"].ToString()))
                                    {
                                        valueTask = "&nbsp " + ds.Tables["Table_TASK"].Rows[i2]["NAME"].ToString();
                                        localTask = IDval;
                                        break;
                                    }
                                break;
                        }
                    }
                arrS.Add("<HEAD><META content=\"text/html; charset=windows-1251\" http-equiv=Content-Type></HEAD>");
                arrS.Add("<BODY>");
                arrS.Add("<table align=left border=\"0\" cellpadding=\"1\" width=\"100%\">");
                arrS.Add("<tr><td>&nbsp</td></tr>");
                arrS.Add("<tr><td><H5 align=left>ValvoRa TDA-9</H5></td></tr>");
                arrS.Add("<tr><td>&nbsp</td></tr>");
                arrS.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");
                arrS.Add("<tr bgcolor=\"yellow\"><td>Оператор связи</td><td>" + valueOper + "</td></tr>");
                arrS.Add("<tr bgcolor=\"yellow\"><td>Запущен цикл</td><td>" + valueStartTime + "</td></tr>");
                arrS.Add("<tr bgcolor=\"yellow\"><td>Шаблон</td><td>" + valueTempl + "</td></tr>");
                arrS.Add("<tr bgcolor=\"yellow\"><td>Задача</td><td>" + valueTask + "</td></tr>\n"); 
                arrS.Add("<tr bgcolor=\"yellow\"><td>Исх/A</td><td>" + valueOut + "</td></tr>");
                arrS.Add("<tr bgcolor=\"yellow\"><td>Вхд/В</td><td>" + valueIn + "</td></tr>");
                arrS.Add("</table></td></tr>");

                CreateSUMM_Cycle(Path, ds, arrS, numCycle, ID_Template, ref old_numCycle_summ);

                CreateSETT_Cycle(Path, ds, arrS, numCycle, ID_Template, localTask);
                CreateCalls_Cycle(Path, ds, arrS, numCycle);
            }
            
                // Runs for every result row, not just the first of a cycle, so each repeat of a
                // cycle gets its own result and graphic output keyed by its ID_RESULT.
                CreateResultCall (Path, ds, arrS, numCycle, ID_Template, numCycleRepeat, Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[j]["ID_RESULT"].ToString()), old_numCycle_summ);
            
                CreateGraphic(Path, ds, arrS, numCycle, ID_Template, numCycleRepeat, Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[j]["ID_RESULT"].ToString()), old_numCycle_summ);
                // Per-row progress is shown only for a single export; in the export-all case the
                // menu handler shows the overall progress instead.
                if (bExportAll == false)
                {
                    int perc = (int)(100f * (j + 1) / ds.Tables["Table_RES_CYCLE"].Rows.Count);
                    this.ShowMessage("Идет формирование протокола ..." + perc.ToString() + " % ", "Внимание!");
                    Cursor.Current = Cursors.WaitCursor;
                    Application.DoEvents();
                }

        }
        arr1.Add("</table></BODY>");

        using (System.IO.StreamWriter file = new System.IO.StreamWriter(FileNameCnt, false, System.Text.Encoding.Unicode))
        {
            for (i = 0; i < arr1.Count; i++)
                file.WriteLine(arr1[i].ToString());
        }
        #endregion
    }// SavePrtFirstStep
    
    /// <summary>
    /// Loads into ds, one named table per query, everything the HTML writers read: this scenario
    /// result's cycles, its template and address rows, the templates and their parameters, and full
    /// lookup tables. Table_RES_CYCLE must be loaded first, and the template ids come from
    /// Table_SCN_TEMPLATE_ADDRESS, so the query order matters.
    /// </summary>
    public void GetResultFromDB(ref DataSet ds,int ID_Res_Scn, int ID_Scn)
    {   
        string sSQL = "";
        //Результат Сценария
        sSQL = "" +
                " SELECT * FROM Table_RES_CYCLE " +
                " WHERE ID_RES_SCN=" + ID_Res_Scn.ToString() +
                " ORDER BY NUM_CYCLE,NUM_CYCLE_REPEAT";
        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_RES_CYCLE");

        string strIDResult = "";

        for (int i = 0; i < ds.Tables["Table_RES_CYCLE"].Rows.Count; i++)
        {
            if (i > 0)
                strIDResult = strIDResult + @",";
            strIDResult = strIDResult + ds.Tables["Table_RES_CYCLE"].Rows[i]["ID_RESULT"];
        }
        sSQL = "" +
                " SELECT * FROM Table_SCN_TEMPLATE_ADDRESS " +
                " WHERE ID_SCN=" + ID_Scn.ToString();
        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_SCN_TEMPLATE_ADDRESS");

        string strTemplateID = "";
        // Joins the template ids into a comma list such as "3,7" for the IN clauses below; a
        // template used in several cycles appears more than once, which IN accepts.
        for (int i = 0; i < ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows.Count; i++)
        {
            if (i > 0)
                strTemplateID = strTemplateID + @",";
            strTemplateID = strTemplateID + ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[i]["ID_TEMPLATE"];
        }
  
        //Шаблоны
        sSQL = "" +
                " SELECT * FROM Table_Template " +
                " WHERE ID_TEMPLATE IN (" + strTemplateID + ")";
        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_Template");

        //Параметры Сценариев
        sSQL = "" +
               " SELECT * FROM Table_Template_CYCLE_PARAM " +
               " WHERE ID_TEMPLATE IN (" + strTemplateID + ")";
        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_Template_CYCLE_PARAM");

        //Параметры измерений
        sSQL = "" +
                 " SELECT * FROM Table_Template_MEAS_PARAM " +
                 " WHERE ID_TEMPLATE IN (" + strTemplateID + ")";
        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_Template_MEAS_PARAM");

        //Получить все Задачи
        sSQL = "" +
                " SELECT * FROM Table_TASK";

        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_TASK");    
    
        //Получить все Адреса
        sSQL = "" +
                " SELECT * FROM Table_ADDRESS";

        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_ADDRESS");    

        //Маски
        sSQL = "" +
                " SELECT * FROM Table_MASK";
        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_MASK"); 
        // Setting a primary key on a lookup table lets its rows be found by that column with
        // Rows.Find instead of scanning.
        DataColumn[] key = new DataColumn[1];
        key[0] = ds.Tables["Table_MASK"].Columns["ID_MASK"];
        ds.Tables["Table_MASK"].PrimaryKey = key;

        //Направления
        sSQL = "" +
                " SELECT * FROM Table_DIRECT";
        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_DIRECT");    
        DataColumn[] key1 = new DataColumn[1];
        key1[0] = ds.Tables["Table_DIRECT"].Columns["ID_DIRECT"];
        ds.Tables["Table_DIRECT"].PrimaryKey = key1;

        //Направления
        sSQL = "" +
                " SELECT * FROM Table_DIRECTION_ZONE";
        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_DIRECTION_ZONE");
        DataColumn[] key2 = new DataColumn[1];
        key2[0] = ds.Tables["Table_DIRECTION_ZONE"].Columns["ID_TYPE_DIRECT"];
        ds.Tables["Table_DIRECTION_ZONE"].PrimaryKey = key2;

        //Группы Измерений
        sSQL = "" +
                " SELECT * FROM Table_ATS_TYPE";
        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_ATS_TYPE");    
        DataColumn[] key3 = new DataColumn[1];
        key3[0] = ds.Tables["Table_ATS_TYPE"].Columns["ID_ATS_TYPE"];
        ds.Tables["Table_ATS_TYPE"].PrimaryKey = key3;

        //Максимальные уровни измерений
        sSQL = "" +
                " SELECT * FROM Table_MAX_LEV";
        SQLiteEngine.StatementParser.ReturnResults(sSQL, ref ds, "Table_MAX_LEV"); 
        DataColumn[] key5 = new DataColumn[1];
        // The key of Table_MAX_LEV is its VALUE column, so each maximum level can be looked up by
        // the level value itself.
        key5[0] = ds.Tables["Table_MAX_LEV"].Columns["VALUE"];
        ds.Tables["Table_MAX_LEV"].PrimaryKey = key5;
        
    }// GetResultFromDB

  }
}
