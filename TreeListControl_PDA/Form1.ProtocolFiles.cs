/*
 * Reads and writes the small files around the main form, builds printable listings of the running
 * measurement tree, and exports stored results as linked HTML pages. GetKeyCode, GetTechCode and
 * CheckAlreadyStartProgramm fill process-wide state in Setting and in the form's fields. SavePsp,
 * SavePspEnd, SavePrtEnd, SaveSettToPrt and SavePrtRes fill the Setting array lists, all but
 * SavePsp through the recursive SavePrt walk over treeListView1. The export path runs from
 * menuItem5_Click_1 through CreateHTMLProtocol into SavePrtFirstStep. SavePrtFirstStep writes the
 * frameset and index pages itself and leaves each cycle's and each call's pages to helpers on the
 * same form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.API;
using System.Diagnostics;
using Microsoft.WindowsCE.Forms;
using System.Data.Common;
using TreeListControl_PDA;
using CommonData;
using DataStruct;

namespace TreeListControl_PDA
{
	public partial class Form1 :  System.Windows.Forms.Form
	{
		private void SaveIniFile()
		{
			// The file goes in the assembly folder and is overwritten each time, so it only ever
			// holds the current bounds.
			string assemblyFolder =	Setting.assemblyFolder;
			string PathFile = assemblyFolder +"\\TDA9.ini";
			using (StreamWriter SR = new StreamWriter(PathFile, false, Encoding.Default))
			{
				// One comma-separated line with left, top, width and height, for example
				// "FORM_BOUNDS,0,0,240,320" for a form at the origin that is 240 by 320.
				SR.WriteLine("FORM_BOUNDS," + this.Bounds.Left.ToString() + "," + this.Bounds.Top.ToString() + "," + this.Bounds.Width.ToString() + "," + this.Bounds.Height.ToString());
			}
		}

		public void GetModemLFHF(out float LF, out float HF, int ModemPhase)
		{
			// -15 is what the caller gets for any value whose tree item is missing, including when
			// the whole phase item is absent.
			LF = -15;
			HF = -15;

			// The phase item is looked up under MeasSignalItemEdit by the id passed in, and ids
			// 705 and 706 are then looked up under it, so both readings come from the same phase.
			TreeListViewItem ModemPhaseItem = treeListView1.GetItem(this.MeasSignalItemEdit, ModemPhase);
			if (ModemPhaseItem != null)
			{
				TreeListViewItem LFItem = treeListView1.GetItem(ModemPhaseItem, 705);
				if (LFItem != null)
				{
					// curVal is parsed with Setting.cultureRus, so the text must follow that
					// culture's number format or Convert.ToSingle throws.
					LF = Convert.ToSingle(((TDataEx)LFItem.Tag).curVal, Setting.cultureRus);
				}
				TreeListViewItem HFItem = treeListView1.GetItem(ModemPhaseItem, 706);
				if (HFItem != null)
				{
					HF = Convert.ToSingle(((TDataEx)HFItem.Tag).curVal, Setting.cultureRus);
				}
			}
		}

		public void CheckAlreadyStartProgramm()
		{
			bAlreadyExists = false;
			// A 128-byte named mapping backed by the paging file (the handle argument is
			// INVALID_HANDLE_VALUE) serves as a system-wide marker. The handle is kept in
			// TDA9UniqueMapping, and the named object exists only while some process holds a
			// handle to it.
			TDA9UniqueMapping = APIsUser32.CreateFileMapping(unchecked((IntPtr)((int)APIsConst.INVALID_HANDLE_VALUE)), IntPtr.Zero, APIsConst.PAGE_READWRITE, 0, 128, "StartTDA9Map");
			// When the name is already taken, CreateFileMapping still returns a handle but sets
			// ERROR_ALREADY_EXISTS, which tells that another instance created the mapping first.
			if (APIsUser32.GetLastError() == APIsConst.ERROR_ALREADY_EXISTS)
			{
				bAlreadyExists = true;
			}
		}

		public static bool GetKeyCode()
		{
			string assemblyFolder =	Setting.assemblyFolder;
			string path = assemblyFolder + "\\analyzer_m.ini";
			// ushort.MaxValue stays as the key code when the file is missing or holds only line
			// breaks and spaces.
			Setting.KeyCode = ushort.MaxValue;
			if (File.Exists(path))
			{
				using (StreamReader sr = new StreamReader(path, Encoding.Default)) 
				{
					string s2 = sr.ReadToEnd();
					// Line breaks and spaces are removed so a number written over several lines or
					// with padding still parses, for example " 12\r\n34 " becomes "1234".
					s2 = s2.Replace("\r\n", "");
					s2 = s2.Replace(" ", "");
					if (s2 != "")
					{
						Setting.KeyCode = Convert.ToInt32(s2, Setting.cultureRus);
					}
				}
			}
			// Always returns true; the outcome is only visible through Setting.KeyCode.
			return true;
		}

		public static bool GetTechCode()
		{
			string assemblyFolder =	Setting.assemblyFolder;
			string path = assemblyFolder + "\\technology.ini";
			if (File.Exists(path))
			{
				using (StreamReader sr = new StreamReader(path, Encoding.Default)) 
				{
					string s2 = sr.ReadToEnd();
					s2 = s2.Replace("\r\n", "");
					s2 = s2.Replace(" ", "");
					// TechCode is set only when the file exists, to whether its text with line
					// breaks and spaces removed matches Setting.sTechCode exactly; otherwise it
					// keeps whatever value it had.
					Setting.TechCode = (Setting.sTechCode == s2);
				}
			}
			// The confirmation is asked only when technology mode was detected and
			// bNoMsgTechnology is 0; answering No turns the mode off for this run.
			if (Setting.TechCode && Setting.bNoMsgTechnology == 0)
			{
				if (MessageBox.Show("Запустить программу в технологическом режиме?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.No)
					Setting.TechCode = false;
			}
			return true;
		}

		public void CheckTask()
		{
            // While a profile is being loaded the buttons keep their state, so callers can run
            // this again once loading ends.
            if (bLoadProfile)
                return;
			switch (Setting.curTask)
			{
				// Tasks in this group allow only the active start button, tasks 29 and 30 allow
				// only the passive one, and any other task enables both.
				case 1:
				case 2:
				case 6:
				case 7:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 20:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
                case 27:
                case 28:
				case 100:
				case 101:
					Btn_PasStart.Enabled = false;
					Btn_Start.Enabled = true;
					break;
				case 29:
				case 30:
					Btn_PasStart.Enabled = true;
					Btn_Start.Enabled = false;
					break;
				default:
					Btn_PasStart.Enabled = true;
					Btn_Start.Enabled = true;
					break;
			}
		}

		public bool CheckBtnStart(bool PasStart)
		{
			DialogResult result;
			// Only tasks 3 and 8 with a passive start and tasks 29 and 30 with an active start ask
			// for confirmation; every other combination returns true without a dialog.
			switch (Setting.curTask)
			{
				case 3:
				case 8:
					if (PasStart == true)
					{
						result = MessageBox.Show("Действительно запустить сценарий в ПАССИВНОМ режиме?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
						if (result == DialogResult.Yes)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					break;
				case 29:
				case 30:
					if (PasStart == false)
					{
						result = MessageBox.Show("Действительно запустить сценарий в АКТИВНОМ режиме?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
						if (result == DialogResult.Yes)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					break;
			}
			return true;
		}

		public void SavePsp()
		{
			// Lines are appended without clearing arrPsp, so the caller decides when the passport
			// list starts fresh.
			if (Setting.bPassiveStart == true)
				Setting.arrPsp.Add("Режим старта сценария=Пассивный");
			else
				Setting.arrPsp.Add("Режим старта сценария=Активный");
			Setting.arrPsp.Add("ValvoRa TDA-9 Серийный номер:" + Setting.str_NN_analyzer + " ВерсAпп:" + Setting.str_VHARD_analyzer + " ВерсПО:1.20(10.07.2012)");
			Setting.arrPsp.Add("Оператор Связи=" + Get_curVal(Setting.SettParamEnum.Table_CYCLE_PARAM_id_16));
			Setting.arrPsp.Add("Запущен цикл=" + Setting.DateStartCurrCycle);
			Setting.arrPsp.Add("Шаблон=" + Get_curVal(Setting.SettParamEnum.Table_CYCLE_PARAM_id_3));
            // The task id is stored as curVal of cycle parameter 17 and is matched as text against
            // each List_id.i_ID; if no entry matches, no task line is written.
            TDataEx data = (TDataEx)(Setting.ParamValuesRunning[(int)Setting.SettParamEnum.Table_CYCLE_PARAM_id_17]);
			for(int i=0; i < data.ListValues.Count; i++)
			{
				List_id lst = null;
				lst = (List_id)(data.ListValues[i]);
				if(lst.i_ID == data.curVal.ToString())
				{
					Setting.arrPsp.Add("Задача=" + lst.s_NAME);
					break;
				} 
			}
			Setting.arrPsp.Add("Исх/А=" + Get_curVal(Setting.SettParamEnum.Table_CYCLE_PARAM_id_4));
			Setting.arrPsp.Add("Вхд/B=" + Get_curVal(Setting.SettParamEnum.Table_CYCLE_PARAM_id_5));
		}

		public void SavePspEnd()
		{
			// Parameter 751 is left out of the passport summary but kept in SavePrtEnd's listing,
			// which uses an empty exclusion list.
			ArrayList arrExclude = new ArrayList();

			arrExclude.Add(751);

			// The list is cleared first, so it holds only the latest call's summary.
			Setting.arrPspEnd.Clear();
			int level = 0;
			// level is reset to 0 before each subtree so each of result groups 500, 501 and 502
			// starts unindented; a missing group item makes SavePrt return without adding lines.
			SavePrt(treeListView1.GetItem(this.ResultItemRunning, 500), arrExclude, false, ref level, Setting.arrPspEnd);
			level = 0;
			SavePrt(treeListView1.GetItem(this.ResultItemRunning, 501), arrExclude, false, ref level, Setting.arrPspEnd);
			level = 0;
			SavePrt(treeListView1.GetItem(this.ResultItemRunning, 502), arrExclude, false, ref level, Setting.arrPspEnd);
			Setting.arrPspEnd.Add("--------------------");
			// The footer reads "call N of M" with the end time, taken from Setting.curr_cnt,
			// Setting.cntMax and DateEndCurrCycle.
			Setting.arrPspEnd.Add("Завершен вызов " + Setting.curr_cnt.ToString() + " из " + Setting.cntMax.ToString() + " (" + Setting.DateEndCurrCycle + ")");
		}

		public void SavePrtEnd()
		{
			ArrayList arrExclude = new ArrayList();

			Setting.arrPrtEnd.Clear();
			int level = 0;
			SavePrt(treeListView1.GetItem(this.ResultItemRunning, 500), arrExclude, false, ref level, Setting.arrPrtEnd);
			level = 0;
			SavePrt(treeListView1.GetItem(this.ResultItemRunning, 501), arrExclude, false, ref level, Setting.arrPrtEnd);
			level = 0;
			SavePrt(treeListView1.GetItem(this.ResultItemRunning, 502), arrExclude, false, ref level, Setting.arrPrtEnd);
		}

		public void SaveSettToPrt()
		{
			// Settings listings run with Check_Res true, so SavePrt drops items whose bMeasList is
			// 1, and these four parameter ids are dropped as well along with their subtrees.
			ArrayList arrExclude = new ArrayList();

			arrExclude.Add(605);
			arrExclude.Add(33);
			arrExclude.Add(751);
			arrExclude.Add(771);

			int level = 0;
			// arrPrt is appended to, not cleared; each of template groups 8, 10, 11 and 14 is
			// preceded by a separator line.
			Setting.arrPrt.Add("--------------------");
			SavePrt(treeListView1.GetItem(this.TemplateItemRunning, 8), arrExclude, true, ref level, Setting.arrPrt);
			Setting.arrPrt.Add("--------------------");
			level = 0;
			SavePrt(treeListView1.GetItem(this.TemplateItemRunning, 10), arrExclude, true, ref level, Setting.arrPrt);
			Setting.arrPrt.Add("--------------------");
			level = 0;
			SavePrt(treeListView1.GetItem(this.TemplateItemRunning, 11), arrExclude, true, ref level, Setting.arrPrt);
			Setting.arrPrt.Add("--------------------");
			level = 0;
			SavePrt(treeListView1.GetItem(this.TemplateItemRunning, 14), arrExclude, true, ref level, Setting.arrPrt);
		}

		public void SavePrtRes()
		{
			ArrayList arrExclude = new ArrayList();

			// Groups 500 to 502 are excluded here because SavePspEnd and SavePrtEnd list them
			// separately.
			arrExclude.Add(500);
			arrExclude.Add(501);
			arrExclude.Add(502);

			int level = 0;
			Setting.arrPrtRes.Clear();
			Setting.arrPrtRes.Add("--------------------");
			Setting.arrPrtRes.Add("Вызов номер " + Setting.curr_cnt.ToString() + " из " + Setting.cntMax.ToString() + " (" + Setting.DateStartCurrCycle + ")");
			// Starting at ResultItemRunning itself, the root's text is the first line after the
			// header, and its children follow one level deeper.
			SavePrt(this.ResultItemRunning, arrExclude, false, ref level, Setting.arrPrtRes);
			Setting.arrPrtRes.Add("--------------------");
			Setting.arrPrtRes.Add("Завершен вызов " + Setting.curr_cnt.ToString() + " из " + Setting.cntMax.ToString() + " (" + Setting.DateEndCurrCycle + ")");
		}

        /// <summary>
        /// Сохраняет в печать выбранные в протоколе параметры
        /// </summary>
        public void SavePrt(TreeListViewItem item1, ArrayList arrExclude, bool Check_Res, ref int level, ArrayList arr)
        {
            // An item rejected by any of the checks below is left out together with its whole
            // subtree, because the recursion never reaches its children.
            if (item1 == null)
                return;
            if (item1.Enabled == false)
                return;
            TDataEx data = (TDataEx)((ListViewItem)item1).Tag;
            // Items of list type 3 whose current value prints as "0" are skipped.
            if ((data.bMeasList == 3) && (data.curVal.ToString() == "0"))
                return;

            // With Check_Res true, items whose bMeasList is 1 are left out.
            if ((Check_Res == true) && (data.bMeasList == 1))
                return;
            // Exclusion is by id_Param boxed as int; ArrayList.Contains uses Equals, so the listed
            // ints match equal int ids.
            if (arrExclude != null)
            {
                if (arrExclude.Contains(data.id_Param))
                {
                    return;
                }
            }
            // Each level adds four spaces, for example an item two levels below the starting item
            // gets eight spaces before its text.
            string tabStroke = "";
            for (int i = 0; i < level; i++)
            {
                tabStroke += "    ";
            }
            arr.Add(tabStroke + item1.ShownText);
            foreach (TreeListViewItem item2 in item1.Items)
            {
                // Disabled children are skipped here before recursing, which matches the check at
                // the top for the starting item.
                if (item2.Enabled == false)
                {
                    continue;
                }
                // Children are filtered only for result listings. A measured value of type 0 is
                // skipped when it has no reading (strNoMeters). Any other type except LISTEX is
                // skipped when its norm is 0, with its norm rows. The reading and its norm are
                // those the run updates (the parameter's own data, UpdateItemResults).
                if (Check_Res == false)
                {
                    TDataEx data1 = (TDataEx)((ListViewItem)item2).Tag;
                    // The child's data is replaced by the entry in Setting.MeasParamValues under
                    // the same id when one exists; with no entry the tree item's own Tag is used.
                    MeasParam mp1 = data1 == null ? null : (MeasParam)Setting.MeasParamValues[data1.id_Param];
                    if (mp1 != null) data1 = (TDataEx)mp1.d;
                    if ((data1 != null) && (data1.bMeasList == 0) && (data1.id_measParam > 0))
                    {
                        if (data1.typeParam == 0)
                        {
                            if ((data1.curVal != null) && (data1.curRes.ToString() == Setting.strNoMeters))
                            {
                                continue;
                            }
                        }
                        else if((data1.typeParam != (int)ConstTypeParam.LISTEX)
                            && ((int)data1.curNorm == 0)) //не выводим строчки, где curNorm == 0
                        {
                            continue;
                        }
                    }
                }
                // level is raised only for the recursive call and lowered afterwards, so siblings
                // share the same indent and the caller's value is the same on return.
                level++;
                SavePrt(item2, arrExclude, Check_Res, ref level, arr);
                level--;
            }
        }

        public string Get_curVal(Setting.SettParamEnum idx)
        {
            // A null curVal gives an empty string, so passport lines still get written with an
            // empty value.
            return ((TDataEx)Setting.ParamValuesRunning[(int)idx]).curVal == null
                ? "" 
                : ((TDataEx)Setting.ParamValuesRunning[(int)idx]).curVal.ToString();
        }

        private void ShowProtocol()
        {
            string fileProtocol = Setting.assemblyFolder + "\\Protocol\\";
            // The folder is created if needed so the file browser always opens on an existing
            // folder.
            if (!Directory.Exists(fileProtocol))
            {
                Directory.CreateDirectory(fileProtocol);
            }

            DialogFileBrowser MyBrowser = new DialogFileBrowser(fileProtocol, "", "", false);
            MyBrowser.Text = "Просмотр паспорта/протокола";
            if (MyBrowser.ShowDialog() == DialogResult.OK)
            {
                Process proc = new Process();
                try
                {
                    proc.StartInfo.FileName = "\\Windows\\Viewer.exe";
                    // The selected path is quoted so a file name with spaces reaches the viewer as
                    // one argument.
                    proc.StartInfo.Arguments = " \"" + MyBrowser.FileName + "\"";
                    proc.Start();
                }
                catch (Win32Exception)
                {
                }
            }
        }

        public void CheckWorkComPort(string msg)
        {
            // Technology commands are handled only in technology mode with a port number of at
            // least 1 and a baud rate of at least 9600.
            if (!Setting.TechCode)
                return;

            if(Setting.COM_Port_Num < 1)
                return;

            if (Setting.COM_Port_baudrate < 9600)
                return;

            // Only messages containing "@" are sent to the port; the position of the first "@"
            // then decides how the message is shown.
            int index = msg.IndexOf("@");
            if (index > -1)
            {
                // A new ComPort is created for each such message, using the port number and rate
                // from Setting.
                ComPort com = new ComPort(Setting.COM_Port_Num, Setting.COM_Port_baudrate);
                com.AnalyseText(msg);
                // With "@" after the start the text appears in a modal box that holds the caller
                // until it is closed; with "@" as the first character it goes to the form's
                // message panel.
                if (index > 0)
                {
                    if (msg != "")
                        MessageBox.Show(msg, "Пауза исполнения цикла");
                }
                else
                {
                    ShowMessage(msg, "Тех.команда");
                }
            }
        }

		private void menuItem5_Click_1(object sender, EventArgs e)
		{
			DataSet ds;
			// The -1 arguments are passed through to PrepareBeforeViewResult, which fills ds for
			// the result list dialog.
			PrepareBeforeViewResult(out ds, true, -1, -1);
			DialogResultForm FormResult = new DialogResultForm(ds, 2, true);
			FormResult.BringToFront();
			if (FormResult.ShowDialog() == DialogResult.OK)
			{
				ShowMessage("Идет формирование протокола ...0 % " , "Внимание!");
				Cursor.Current = Cursors.WaitCursor;
				// DoEvents lets the message panel and wait cursor paint before the export blocks
				// the UI thread.
				Application.DoEvents();

				if (FormResult.bExportAlltoHTML)
				{
					// In export-all mode the dialog's currency manager is moved through every row
					// in turn, and each row gets its own protocol folder.
					for (int i = 0; i < FormResult.currencyManager.Count; i++)
					{
						FormResult.currencyManager.Position = i;
						TResultParamToTable data = (TResultParamToTable)(FormResult.currencyManager.Current);
						string SCNADRESNAME = data.NAME;
						int id = 0;
						do
						{
							// Everything up to and including each backslash is removed, so "A\B\C"
							// becomes "B\C" and then "C". The loop stops when no backslash is left
							// or when one is at position 0.
							id = SCNADRESNAME.IndexOf("\\", 0, SCNADRESNAME.Length);
							if (id > 0)
								SCNADRESNAME = SCNADRESNAME.Remove(0, id+1);
						}while (id > 0);
						CreateHTMLProtocol(data.ID_Res_Scn, data.ID_Scn, SCNADRESNAME, data.DATETIME_START, FormResult.bExportAlltoHTML);
						// Progress is counted in whole percent, for example the first of 4 rows
						// gives 100 / 4 = 25.
						int value = (int)((100.0f * (i + 1))) / FormResult.currencyManager.Count;
						ShowMessage("Идет формирование протоколов ..." + value.ToString() + " % ", "Внимание!");
						Application.DoEvents();
					}
				}
				else
				{
					// Only the row that is current in the dialog is exported.
					TResultParamToTable data = (TResultParamToTable)(FormResult.currencyManager.Current);
					string SCNADRESNAME = data.NAME;
					int id = 0;
					do
					{
						id = SCNADRESNAME.IndexOf("\\", 0, SCNADRESNAME.Length);
						if (id > 0)
							SCNADRESNAME = SCNADRESNAME.Remove(0, id+1);
					}while (id > 0);
				
					CreateHTMLProtocol(data.ID_Res_Scn, data.ID_Scn, SCNADRESNAME, data.DATETIME_START, FormResult.bExportAlltoHTML);
				}
				ShowMessage("Завершено формирование протоколов ...100 % ", "Внимание!");
				Cursor.Current = Cursors.Default;
				Application.DoEvents();
				// The message panel is hidden only after the final 100 % message has been shown.
				panel_Msg.Visible = false;
				this.Focus();
			}
		}

		public void CreateHTMLProtocol(int ID_Res_Scn, int ID_Scn, string NameObj, string Res_DateTimeStart, bool bExportAll)
		{
			// The folder is Protocol\ plus the object name, with each "/" turned into "(" and a
			// ")" appended, so "X/Y" gives "X(Y)". Line breaks are then removed from the path.
			string dataLogFolder = Setting.assemblyFolder + "\\Protocol\\" + NameObj;
			dataLogFolder = dataLogFolder.Replace("/", "(");
			dataLogFolder = dataLogFolder + ")";
			dataLogFolder = dataLogFolder.Replace("\r", "");
			dataLogFolder = dataLogFolder.Replace("\n", "");

			// Dots and colons are dropped and spaces turned into underscores, so a start time
			// shaped "dd.mm.yyyy hh:mm:ss" becomes the subfolder "ddmmyyyy_hhmmss" under HTML.
			Res_DateTimeStart = Res_DateTimeStart.Replace(".", "");
			Res_DateTimeStart = Res_DateTimeStart.Replace(":", "");
			Res_DateTimeStart = Res_DateTimeStart.Replace(" ", "_");
			dataLogFolder = dataLogFolder + "\\HTML\\" + Res_DateTimeStart;
			if (!Directory.Exists(dataLogFolder))
			{
				Directory.CreateDirectory(dataLogFolder);
			}

			DataSet ds = new DataSet();

			// ds must come back with the tables SavePrtFirstStep reads by name, including
			// Table_RES_CYCLE, Table_SCN_TEMPLATE_ADDRESS, Table_ADDRESS,
			// Table_TEMPLATE_CYCLE_PARAM and Table_TASK.
			GetResultFromDB(ref ds, ID_Res_Scn, ID_Scn);

			SavePrtFirstStep(ds, dataLogFolder, NameObj, bExportAll);
		}

		public void SavePrtFirstStep(DataSet ds, string Path, string NameObj, bool bExportAll)
		{
			string fileStart = "_Start.html";
			string fileStartCnt = "cnt0.html";
			// _Start.html is the entry page: a two-column frameset whose left frame holds the
			// cnt0.html index and whose right frame, named Frame2, opens on SUMM_Cycle_1.html.
			string PathStart = Path + "\\" + fileStart;
			string PathStartCnt = Path + "\\" + fileStartCnt;
			ArrayList arrHTMLStartCnt = new ArrayList();
			ArrayList arrStart = new ArrayList();

			arrStart.Add("<HTML><HEAD><TITLE>Протокол</TITLE>");
			arrStart.Add("<META content=\"text/html; charset=windows-1251\" http-equiv=Content-Type></HEAD>");
			arrStart.Add("<FRAMESET cols=25%,*>");
			arrStart.Add("<FRAME src=\"" + fileStartCnt + "\" NAME=\"Frame1\">");
			arrStart.Add("<FRAME src=\"SUMM_Cycle_1.html\" NAME=\"Frame2\"></FRAMESET>");
			arrStart.Add("</HTML>\n");
			using (StreamWriter WriteFile = new StreamWriter(PathStart, false, Encoding.Unicode))
			{
				for (int i = 0; i < arrStart.Count; i++)
				{
					WriteFile.WriteLine(arrStart[i].ToString());
				}
			}
			arrStart.Clear();
			arrStart.Add("<HEAD><META content=\"text/html; charset=windows-1251\" http-equiv=Content-Type></HEAD>");
			// BASE TARGET makes every index link open in Frame2, the right-hand frame of
			// _Start.html.
			arrStart.Add("<BASE TARGET=\"Frame2\">");
			arrStart.Add("<BODY aLink=#0000ff text=#000000 vLink=#0000ff>");
			arrStart.Add("<table align=left border=\"0\" cellpadding=\"1\" width=\"100%\">");
			arrStart.Add("<tr><td><NOBR><STRONG><SMALL><FONT COLOR=\"#0000FF\">Сценарий:</FONT></SMALL></STRONG></NOBR></td></tr>");
			arrStart.Add("<tr><td><NOBR><STRONG><SMALL><FONT COLOR=\"#0000FF\">" + NameObj + "</FONT></SMALL></STRONG></NOBR></td></tr>");

			int curr_cnt = 0;
			// val_cnt_old holds the cycle number of the previous row; -1 cannot be a cycle number,
			// since NUM_CYCLE + 1 is used, so the first row always starts a new cycle.
			int val_cnt_old = -1;
			int val_cnt = -1;
			// Min_err starts at -1 and is set through CreateSUMM_Cycle's ref parameter, then
			// passed to every call page of that cycle.
			int Min_err = -1;
			int ID_TEMPLATE = -1;
			int task = 0;

			int MaxRows = ds.Tables["Table_RES_CYCLE"].Rows.Count;

			// These cell texts are set once before the loop, so a value that a later cycle's
			// lookup does not find keeps the text from an earlier cycle.
			string S_EXTERNAL_ADDRESS = "&nbsp";
			string S_INTERNAL_ADDRESS = "&nbsp";
			string S_DATETIME_START = "&nbsp";
			string S_DATETIME_END = "&nbsp";
			string S_STR_RESULT = "&nbsp";
			string S_SIM_ADDRESS = "&nbsp";
			string S_SIM_ADDRESSARKOM = "&nbsp";
			string S_TASK = "&nbsp";

			for (int i = 0; i < MaxRows; i++)
			{
				// NUM_CYCLE is stored from 0 and shown from 1, so stored cycle 0 becomes "Cycle 1"
				// and the SUMM_Cycle_1.html page.
				curr_cnt = Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[i]["NUM_CYCLE"].ToString()) + 1;
				val_cnt = Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[i]["NUM_CYCLE_REPEAT"].ToString());
				S_DATETIME_START = "&nbsp " + ds.Tables["Table_RES_CYCLE"].Rows[i]["DATETIME_START"].ToString();
				S_DATETIME_END = "&nbsp " + ds.Tables["Table_RES_CYCLE"].Rows[i]["DATETIME_END"].ToString();
				S_STR_RESULT = "&nbsp " + ds.Tables["Table_RES_CYCLE"].Rows[i]["STR_RESULT"].ToString();
				string S_curr_cyc = curr_cnt.ToString();
				// Cycle pages and index links are built only when the cycle number changes from
				// the previous row, so rows of one cycle are grouped only when they are adjacent
				// in the table.
				if (val_cnt_old != curr_cnt)
				{
					val_cnt_old = curr_cnt;
					for (int j = 0; j < ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows.Count; j++)
					{ 
						// Only the first template-address row for this cycle is used; the break
						// ends the search after its addresses are resolved.
						if (Convert.ToInt32(ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[j]["NUM_CYCLE"].ToString()) + 1 == curr_cnt)
						{
							ID_TEMPLATE = Convert.ToInt32(ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[j]["ID_TEMPLATE"].ToString());
							int ID_ADDRESS_OUT = Convert.ToInt32(ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[j]["ID_ADDRESS_OUT"].ToString());
							int ID_ADDRESS_IN = Convert.ToInt32(ds.Tables["Table_SCN_TEMPLATE_ADDRESS"].Rows[j]["ID_ADDRESS_IN"].ToString());

							for (int k = 0; k < ds.Tables["Table_ADDRESS"].Rows.Count; k++)
							{
								// Both address ids are checked against every address row, and the
								// last matching row wins for each.
								if (ID_ADDRESS_OUT == Convert.ToInt32(ds.Tables["Table_ADDRESS"].Rows[k]["ID_ADDRESS"].ToString()))
								{
									S_EXTERNAL_ADDRESS = "&nbsp " + ds.Tables["Table_ADDRESS"].Rows[k]["VALUE"].ToString();
								}
								if (ID_ADDRESS_IN == Convert.ToInt32(ds.Tables["Table_ADDRESS"].Rows[k]["ID_ADDRESS"].ToString()))
								{
									S_INTERNAL_ADDRESS = "&nbsp " + ds.Tables["Table_ADDRESS"].Rows[k]["VALUE"].ToString();
								}
							}
							break;
						}
					}

					arrStart.Add("<tr><td><NOBR><STRONG><SMALL><FONT COLOR=\"#0000FF\">" + "Цикл " + S_curr_cyc + "</FONT></SMALL></STRONG></NOBR></td></tr>");
					// Each cycle adds three index entries, linking to its settings, passport and
					// calls pages, whose names carry the cycle number shown from 1.
					arrStart.Add("<tr><td>&nbsp&nbsp" + "<A NAME=\"" + "Sett_Cycle_" + S_curr_cyc + "\"></A>" + "<A href=\"" + ".\\Sett_Cycle_" + S_curr_cyc + ".html" + "\">");
					arrStart.Add("<NOBR><STRONG><SMALL>" + "Настройки" + "</SMALL></STRONG></NOBR></A></td></tr>");
					arrStart.Add("<tr><td>&nbsp&nbsp" + "<A NAME=\"" + "SUMM_Cycle_" + S_curr_cyc + "\"></A>" + "<A href=\"" + ".\\SUMM_Cycle_" + S_curr_cyc + ".html" + "\">");
					arrStart.Add("<NOBR><STRONG><SMALL>" + "Паспорт" + "</SMALL></STRONG></NOBR></A></td></tr>");
					arrStart.Add("<tr><td>&nbsp&nbsp" + "<A NAME=\"" + "CALLS_Cycle_" + S_curr_cyc + "\"></A>" + "<A href=\"" + ".\\CALLS_Cycle_" + S_curr_cyc + ".html" + "\">");
					arrStart.Add("<NOBR><STRONG><SMALL>" + "Вызовы" + "</SMALL></STRONG></NOBR></A></td></tr>");


					// This header list is rebuilt for each new cycle and reused, unchanged, for
					// every call row of that cycle.
					arrHTMLStartCnt.Clear();

					for (int j = 0; j < ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows.Count; j++)
					{
						if (Convert.ToInt32(ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows[j]["ID_TEMPLATE"].ToString()) == ID_TEMPLATE)
						{
							int ID_CYCLE_PARAM = Convert.ToInt32(ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows[j]["ID_CYCLE_PARAM"].ToString());
							// Only cycle parameters 16, 3 and 17 feed the header; parameter 17
							// holds a task id that is resolved to its name through Table_TASK.
							switch (ID_CYCLE_PARAM)
							{
								case 16://оператор связи
									S_SIM_ADDRESS = "&nbsp " + ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows[j]["VALUE"].ToString();
									break;
								case 3://шаблон
									S_SIM_ADDRESSARKOM = "&nbsp " + ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows[j]["VALUE"].ToString();
									break;
								case 17://id задачи
									int id_Task = Convert.ToInt32(ds.Tables["Table_TEMPLATE_CYCLE_PARAM"].Rows[j]["VALUE"].ToString());
									for (int k = 0; k < ds.Tables["Table_TASK"].Rows.Count; k++)
									{
										if (id_Task == Convert.ToInt32(ds.Tables["Table_TASK"].Rows[k]["ID_TASK"].ToString()))
										{
											S_TASK = "&nbsp " + ds.Tables["Table_TASK"].Rows[k]["NAME"].ToString();
											// task keeps the last resolved id and is passed to
											// CreateSETT_Cycle; it stays at its earlier value when
											// no task row matches.
											task = id_Task;
											break;
										}
									}
									break;
								default:
									break;
							}
						}
					}

					arrHTMLStartCnt.Add("<HEAD><META content=\"text/html; charset=windows-1251\" http-equiv=Content-Type></HEAD>");
					arrHTMLStartCnt.Add("<BODY>");
					arrHTMLStartCnt.Add("<table align=left border=\"0\" cellpadding=\"1\" width=\"100%\">");
					arrHTMLStartCnt.Add("<tr><td>&nbsp</td></tr>");
					arrHTMLStartCnt.Add("<tr><td><H5 align=left>ValvoRa TDA-9</H5></td></tr>");
					arrHTMLStartCnt.Add("<tr><td>&nbsp</td></tr>");
					arrHTMLStartCnt.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");
					arrHTMLStartCnt.Add("<tr bgcolor=\"yellow\"><td>Оператор связи</td><td>" + S_SIM_ADDRESS + "</td></tr>");
					arrHTMLStartCnt.Add("<tr bgcolor=\"yellow\"><td>Запущен цикл</td><td>" + S_DATETIME_START + "</td></tr>");
					arrHTMLStartCnt.Add("<tr bgcolor=\"yellow\"><td>Шаблон</td><td>" + S_SIM_ADDRESSARKOM + "</td></tr>");
					arrHTMLStartCnt.Add("<tr bgcolor=\"yellow\"><td>Задача</td><td>" + S_TASK + "</td></tr>\n");
					arrHTMLStartCnt.Add("<tr bgcolor=\"yellow\"><td>Исх/A</td><td>" + S_EXTERNAL_ADDRESS + "</td></tr>");
					arrHTMLStartCnt.Add("<tr bgcolor=\"yellow\"><td>Вхд/В</td><td>" + S_INTERNAL_ADDRESS + "</td></tr>");
					arrHTMLStartCnt.Add("</table></td></tr>");

					// CreateSUMM_Cycle runs before the call pages because it sets Min_err, which
					// CreateResultCall and CreateGraphic receive.
					CreateSUMM_Cycle(Path, ds, arrHTMLStartCnt, curr_cnt, ID_TEMPLATE, ref Min_err);
					CreateSETT_Cycle(Path, ds, arrHTMLStartCnt, curr_cnt, ID_TEMPLATE, task);
					CreateCalls_Cycle(Path, ds, arrHTMLStartCnt, curr_cnt);

				}

				// Every row of the result table gets its own call page and graphic, identified by
				// its ID_RESULT and its repeat number val_cnt.
				CreateResultCall(Path, ds, arrHTMLStartCnt, curr_cnt, ID_TEMPLATE, val_cnt, Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[i]["ID_RESULT"].ToString()), Min_err);
				CreateGraphic(Path, ds, arrHTMLStartCnt, curr_cnt, ID_TEMPLATE, val_cnt, Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[i]["ID_RESULT"].ToString()), Min_err);

				// In export-all mode the caller reports progress per protocol, so per-row progress
				// is shown only for a single export.
				if (bExportAll == false)
				{
					int value = (int)((100.0f * (i + 1))) / MaxRows;
					ShowMessage("Идет формирование протокола ..." + value.ToString() + " % ", "Внимание!");
					Cursor.Current = Cursors.WaitCursor;
					Application.DoEvents();
				}
			}
			// The index is written only after all rows have been processed, because each new cycle
			// adds its links while the loop runs.
			arrStart.Add("</table></BODY>");

			using (StreamWriter WriteFileCnt = new StreamWriter(PathStartCnt, false, Encoding.Unicode))
			{
				for (int i=0; i<arrStart.Count; i++)
				{
					WriteFileCnt.WriteLine(arrStart[i].ToString());
				}
			}
		}
	}
}
