/*
 * Polls generator, meter, power and link state to update toolbar alarm images and warning
 * messages. It also builds address strings from scenario parameters and writes each finished
 * cycle's results to the SQLite database. UpdateAlarm reacts to a power entry flagged bClose_Dev
 * by calling SaveAllResultToDataBase and then StopMeasure. SetNewAddress copies values from
 * DTMF_Modem.new_AddressValues into Setting.ParamValues and reaches CalculateAddress through
 * UpdateAdress; CalculateAddress uses GetStrAddress to join the parts. SaveAllResultToDataBase
 * runs its inserts in one named transaction through SaveResultParamToDataBase and writes protocol
 * files after the commit. Most shared state lives in the static Setting and FT_Common.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices.API;

using Microsoft.WindowsCE.Forms;
using DataStruct;
using CommonData;
using Meter;
using Generator;
using FTDI_Device;
using SQLiteEngine;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Has the EventHandler signature, so it can be attached to any event. bAlarm records
        /// whether anything visible changed or a message was shown, and only then are pending UI
        /// messages pumped at the end.
        /// </summary>
        private void UpdateAlarm(object sender, EventArgs e)
		{
			bool bAlarm = false;
            // With the generator signal off, only the lowest bit of Alarm[0] is kept, so the alarm
            // image can only be 7 or 8; for example Alarm[0] = 3 becomes 1 and selects image 8.
            if (!GENERATOR.StateCurSignal)
            {
                FT_Common.Alarm[0] &= 1;
            }
			// The image index is Alarm[0] + 7. The menu texts are rebuilt only when that index
			// changes, not on every call.
			if(toolBar1.Buttons[9].ImageIndex != (int)FT_Common.Alarm[0] + 7)
			{
				toolBar1.Buttons[9].ImageIndex = (int)FT_Common.Alarm[0] + 7;
                if (GENERATOR.StateCurSignal)
                {
                    // Convert.ToString with base 2 prints Alarm_Byte in binary; for example 5 is
                    // shown as "101".
                    MenuItem_AlarmDAC.Text = "Ошибок ЦАП: " + FT_Common.AlarmDAC.ToString() +
                            " " + System.Convert.ToString((int)FT_Common.Alarm_Byte, 2);
                }
                else
                {
                    MenuItem_AlarmDAC.Text = "ЦАП: Генератор отключен";
                }

                MenuItem_AlarmADC.Text = "Ошибок АЦП: " + FT_Common.AlarmADC.ToString();
				bAlarm = true;
			}
            
            // The overload message is shown on every call while OverLoading stays true. Otherwise
            // the message panel is hidden only when bChangeOverLoadingState is set.
            if (FT_Common.OverLoading)
            {
                ShowMessage("Перегрузка измерителя!", "Внимание!");
                bAlarm = true;
            }
            else if (FT_Common.bChangeOverLoadingState)
            {
                panel_Msg.Visible = false;
            }

            // All power checks, the battery table refresh and the per-entry fault handling run
            // only when pr_check_pwr is set.
            if (pr_check_pwr)
            {
                if (batt_form != null)
                    ((BattForm)batt_form).UpdateTable();

                int pwr_ac = (int)FT_Common.pwr_state[1].Value;
                // When bit 0x20 of pwr_state[1] is set, image 13 is chosen and the battery-level
                // thresholds below are skipped entirely.
                if ((pwr_ac & 0x20) > 0)
                {
                    if (toolBar1.Buttons[11].ImageIndex != 13)
                    {
                        toolBar1.Buttons[11].ImageIndex = 13;
                        bAlarm = true;
                    }
                }
                else
                {
                    // The battery level in pwr_state[0] is checked only while pwr_state[3].State
                    // is true.
                    bool pwr_battery = FT_Common.pwr_state[3].State;
                    if (pwr_battery)
                    {
                        // Thresholds are tested in ascending order: below 5 gives image 19, below
                        // 10 gives 18, below 35 gives 17, below 75 gives 16, below 100 gives 15,
                        // and 100 or more gives 14. For example, a level of 30 selects 17. The two
                        // lowest bands also show a message, but each guard compares the current
                        // image first, so a message appears only when the band is entered.
                        if (FT_Common.pwr_state[0].Value < 5)
                        {
                            if (toolBar1.Buttons[11].ImageIndex != 19)
                            {
                                ShowMessage("Осталось менее 5% заряда АКБ!", "Внимание!");
                                toolBar1.Buttons[11].ImageIndex = 19;
                                bAlarm = true;
                            }
                        }
                        else if (FT_Common.pwr_state[0].Value < 10)
                        {
                            if (toolBar1.Buttons[11].ImageIndex != 18)
                            {
                                ShowMessage("Осталось менее 10% заряда АКБ!", "Внимание!");
                                toolBar1.Buttons[11].ImageIndex = 18;
                                bAlarm = true;
                            }
                        }
                        else if (FT_Common.pwr_state[0].Value < 35)
                        {
                            if (toolBar1.Buttons[11].ImageIndex != 17)
                            {
                                toolBar1.Buttons[11].ImageIndex = 17;
                                bAlarm = true;
                            }
                        }
                        else if (FT_Common.pwr_state[0].Value < 75)
                        {
                            if (toolBar1.Buttons[11].ImageIndex != 16)
                            {
                                toolBar1.Buttons[11].ImageIndex = 16;
                                bAlarm = true;
                            }
                        }
                        else if (FT_Common.pwr_state[0].Value < 100)
                        {
                            if (toolBar1.Buttons[11].ImageIndex != 15)
                            {
                                toolBar1.Buttons[11].ImageIndex = 15;
                                bAlarm = true;
                            }
                        }
                        else
                        {
                            if (toolBar1.Buttons[11].ImageIndex != 14)
                            {
                                toolBar1.Buttons[11].ImageIndex = 14;
                                bAlarm = true;
                            }
                        }
                    }

                }

                // Covers entries 0 to 16 but skips 0, 1 and idxClose, so pwr_state must hold at
                // least 17 entries.
                for (int i = 0; i < 17; i++)
                {
                    if (i != 0 && i != 1 && i != idxClose)
                    {
                        if (!FT_Common.pwr_state[i].State)
                        {
                            // Each entry's own text s serves as the format string, with Value,
                            // NormL and NormH as arguments 0, 1 and 2, formatted with cultureRus.
                            string s = string.Format(Setting.cultureRus,
                                FT_Common.pwr_state[i].s,
                                FT_Common.pwr_state[i].Value,
                                FT_Common.pwr_state[i].NormL,
                                FT_Common.pwr_state[i].NormH);

                            int tm_Cur = Environment.TickCount;
                            // The warning is throttled: it is shown only when more than 15000 ms
                            // of TickCount have passed since that entry's tm_alarm and its
                            // cnt_alarm exceeds 2. tm_alarm is then reset to now.
                            if ((tm_Cur - FT_Common.pwr_state[i].tm_alarm) > 15000 &&
                                FT_Common.pwr_state[i].cnt_alarm > 2)
                            {
                                FT_Common.pwr_state[i].tm_alarm = tm_Cur;
                                string s1 = "";
                                if (FT_Common.pwr_state[i].tm_critical > 0)
                                {
                                    // Counts down to 45 s after tm_critical, in whole seconds plus
                                    // one. For example, tm_critical = 10000 and now = 30000 gives
                                    // 25000 / 1000 + 1 = 26 s. Once tm drops below 1, the
                                    // countdown text is replaced.
                                    int tm = (FT_Common.pwr_state[i].tm_critical + 45000 - tm_Cur) / 1000 + 1;
                                    s1 = "\r\nОтключение через " + tm.ToString() + " сек";
                                    if (tm < 1)
                                        s1 = "\r\nОтключение...";
                                }
                                ShowMessage(s + s1, "Внимание!");
                            }

                            // For an entry flagged bClose_Dev, results are saved and measurement
                            // stopped, unless StateStopMeasure is already 2. The save must run
                            // before StopMeasure so the running results are still in place when
                            // written.
                            if (FT_Common.pwr_state[i].bClose_Dev && StateStopMeasure != 2)
                            {
                                SaveAllResultToDataBase();
                                StopMeasure(0);
                                // Uses the same condition as the file-writing step in
                                // SaveAllResultToDataBase. The fault text and an interrupted-cycle
                                // timestamp are appended to arrPrtEnd before it is written out.
                                if (!Setting.bUpdateScn || Setting.No_AutoSave_ScnTemplate != 1)
                                {
                                    if (Setting.arrPrtEnd != null)
                                    {
                                        Setting.arrPrtEnd.Add(s);
                                        Setting.arrPrtEnd.Add("Цикл прерван " + System.DateTime.Now.ToString(Setting.cultureRus));
                                        Setting.AddPrtEndToFile();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
			// A non-zero FTDI Status or a lost I2C connection shows an exchange-error message and
			// then calls StartTimer with this form as sender.
			if(FT_Common.Status != 0 || !FT_Common.I2C_Connect)
			{
				this.ShowMessage("Ошибка обмена с FTDI\r\n(Status=" + FT_Common.Status + ". I2C_Connect="
					+ FT_Common.I2C_Connect + ").\r\n  Завершение работы.", "Внимание!");
				this.StartTimer(this, new EventArgs());
			}
            
			// StartTimer is also called whenever CheckSuspendMode returns true.
			if(FT_Common.CheckSuspendMode())
			{
				this.StartTimer(this, new EventArgs());
			}
			
			if(bAlarm)
				Application.DoEvents();
		}

        /// <summary>
        /// Sums curVal of the first N parameters listed in Setting.Distance, where N is parameter
        /// 47, parsing each with cultureRus. For example, N = 2 with "1,5" and "2" gives 3.5, and N
        /// = 0 gives 0. The total is stored in d, d is placed at ParamValues[54], and the item text
        /// is rebuilt with d.Format_Param.
        /// </summary>
        private void CalculateDistance(TreeListViewItem Item, TDataEx d)
        {
            float tmp = 0;
            int Num_Distance = System.Convert.ToInt32(((TDataEx)Setting.ParamValues[47]).curVal);
            for (int id = 0; id < Num_Distance; id++)
            {
                tmp += System.Convert.ToSingle(((TDataEx)Setting.ParamValues[Setting.Distance[id]]).curVal,
                    Setting.cultureRus);
            }

            d.curVal = tmp;
            Setting.ParamValues[54] = d;

            Item.Text = d.Name + d.Str_Delimiter
                    + tmp.ToString(d.Format_Param, Setting.cultureRus);
        }

        /// <summary>
        /// Builds two strings for the address group under ParentItem. s is shortened to fit the
        /// tree row, while s_dtmf keeps every part in full. At the end, s_dtmf becomes the parent
        /// parameter's curVal and s its displayed text. A parent with id_Param 4 draws on
        /// parameters 168 to 170 or 188 and 174 to 180. Any other parent draws on 171 to 173 or 181
        /// to 187.
        /// </summary>
        private void CalculateAddress(TreeListViewItem ParentItem, TreeListViewItem Item,
            TDataEx d)
        {
            TDataEx Parent_Param = (TDataEx)ParentItem.Tag;

            bool bFlagBracket = false;
            string s = "", s_dtmf = "";
            int NumSimbolsAddress;

            int k =
    System.Convert.ToInt32(((TDataEx)Setting.ParamValues[17]).curVal);
            // Parameter 17 is reduced to two layouts: values 1 to 3 and 9 to 14 become k = 1, and
            // every other value, including unlisted ones such as 5, becomes k = 2.
            switch (k)
            {
                case 1://"двухканальный".
                case 2://"USSD".
                case 3://"HTTP".
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                    k = 1;
                    break;
                case 4://"телефонный".
                case 6://"Quectel".
                case 7://"Custom modem SMS ("Video cadet", ..)."
                case 8://"Custom modem USSD ("Video cadet",..)."
                default:
                    k = 2;
                    break;
            }

            if (Parent_Param.id_Param == 4)
            {
                if (k == 2)
                {
                    // Measures the parent label plus a sample "000\.\." to reserve room. The rest
                    // of the row width, after icon and scrollbar, is divided by twice Symbol_Width
                    // to get the maximum length of each text part, rounded by adding 0.5. For
                    // example: client 240, icon 16, label 100, scroll 14 leaves 110; with
                    // Symbol_Width 5, 110 / 10 + 0.5 gives 11.
                    SizeF s1 = this.treeListView1.gr.MeasureString(Parent_Param.Name + Parent_Param.Str_Delimiter
                        + "000" + @"\." + @"\.", this.treeListView1.Font);

                    int Width_Info = (int)(s1.Width);

                    //ограничение.
                    Size s2 = this.treeListView1.ClientSize;

                    NumSimbolsAddress = (int)(((float)(s2.Width
                         - Resolution.SmallIconSize.Width - Width_Info
                         - Resolution.Scroll_Width) / (float)(this.Symbol_Width * 2)) + 0.5);

                    // A result below 1 is raised to 2, so the Substring(0, N - 1) cuts below still
                    // keep at least one character.
                    if (NumSimbolsAddress < 1)
                        NumSimbolsAddress = 2;

                    // The numeric part is formatted as an integer with d's format when d is that
                    // parameter itself. Otherwise it uses the format of the sibling item found by
                    // GetItem. If that sibling is missing, nothing is added but bFlagBracket is
                    // still set.
                    if (((TDataEx)Setting.ParamValues[168]) != null)
                    {
                        if (d.id_Param == 168)
                        {
                            s += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[168]).curVal).ToString(d.Format_Param
                                , Setting.cultureRus);

                            //DTMF
                            s_dtmf += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[168]).curVal).ToString(d.Format_Param
                                , Setting.cultureRus);
                        }
                        else
                        {
                            TreeListViewItem Item_Addr = treeListView1.GetItem(ParentItem, 168);
                            if (Item_Addr != null)
                            {
                                TDataEx d1 = (TDataEx)Item_Addr.Tag;
                                s += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[168]).curVal).ToString(d1.Format_Param
                                    , Setting.cultureRus);

                                //DTMF
                                s_dtmf += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[168]).curVal).ToString(d1.Format_Param
                                    , Setting.cultureRus);
                            }

                        }
                        bFlagBracket = true;
                    }

                    if (((TDataEx)Setting.ParamValues[169]) != null)
                    {
                        // A backslash separator is added only after an earlier part. A part longer
                        // than NumSimbolsAddress is cut to N - 1 characters plus "..." in s only;
                        // for example N = 5 turns "ABCDEFG" into "ABCD...". s_dtmf always receives
                        // the full text.
                        if (bFlagBracket) { s += @"\"; s_dtmf += @"\"; }

                        //Доб. 15.07.14
                        string sZ1 = ((TDataEx)Setting.ParamValues[169]).curVal.ToString();
                        if (sZ1.Length > NumSimbolsAddress)
                        {
                            s += sZ1.Substring(0, NumSimbolsAddress - 1) + @"...";
                        }
                        else
                            s += sZ1;
                        s_dtmf += sZ1;

                        bFlagBracket = true;
                    }

                    if (((TDataEx)Setting.ParamValues[170]) != null)
                    {
                        if (bFlagBracket) { s += @"\"; s_dtmf += @"\"; }

                        //Доб. 15.07.14
                        string sZ2 = ((TDataEx)Setting.ParamValues[170]).curVal.ToString();
                        if (sZ2.Length > NumSimbolsAddress)
                        {
                            s += sZ2.Substring(0, NumSimbolsAddress - 1) + @"...";
                        }
                        else
                            s += sZ2;
                        s_dtmf += sZ2;
                    }
                }

                // Uses numeric parameter 188 followed by text parameters 174 to 180, joined by
                // GetStrAddress and appended to both strings.
                if (k == 1)
                {
                    if (((TDataEx)Setting.ParamValues[188]) != null)
                    {
                        if (d.id_Param == 188)
                        {
                            s += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[188]).curVal).ToString(d.Format_Param
                                , Setting.cultureRus);

                            s_dtmf += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[188]).curVal).ToString(d.Format_Param
                                , Setting.cultureRus);
                        }
                        else
                        {
                            TreeListViewItem Item_Addr = treeListView1.GetItem(ParentItem, 188);
                            if (Item_Addr != null)
                            {
                                TDataEx d1 = (TDataEx)Item_Addr.Tag;
                                s += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[188]).curVal).ToString(d1.Format_Param
                                    , Setting.cultureRus);

                                s_dtmf += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[188]).curVal).ToString(d1.Format_Param
                                    , Setting.cultureRus);
                            }
                        }
                        bFlagBracket = true;
                    }

                    string sF = "";

                    GetStrAddress(ref sF, ref bFlagBracket, 174);
                    GetStrAddress(ref sF, ref bFlagBracket, 175);
                    GetStrAddress(ref sF, ref bFlagBracket, 176);
                    GetStrAddress(ref sF, ref bFlagBracket, 177);
                    GetStrAddress(ref sF, ref bFlagBracket, 178);
                    GetStrAddress(ref sF, ref bFlagBracket, 179);
                    GetStrAddress(ref sF, ref bFlagBracket, 180);

                    s += sF;
                    s_dtmf += sF;

                    // Width is checked against the row space left after the label, icon and
                    // scrollbar. One character at a time is removed from the end of s until s plus
                    // "..." fits. The ellipsis is appended once, only if anything was removed.
                    SizeF s1 = this.treeListView1.gr.MeasureString(Parent_Param.Name + Parent_Param.Str_Delimiter,
                    this.treeListView1.Font);
                    int Width_Info = (int)(s1.Width);

                    s1 = this.treeListView1.gr.MeasureString(s,
                    this.treeListView1.Font);

                    int Width_Note = (int)(s1.Width);

                    bool bMore = false;
                    while (this.treeListView1.ClientSize.Width - Resolution.SmallIconSize.Width - Width_Info
                        - Resolution.Scroll_Width < Width_Note)
                    {
                        bMore = true;

                        s = s.Remove(s.Length - 1, 1);

                        s1 = this.treeListView1.gr.MeasureString(s + "...",
                        this.treeListView1.Font);

                        Width_Note = (int)(s1.Width);
                    }

                    if (bMore)
                        s += "...";

                }

            }
            else
            {
                if (k == 2)
                {
                    SizeF s1 = this.treeListView1.gr.MeasureString(Parent_Param.Name + Parent_Param.Str_Delimiter
                        + "000" + @"\." + @"\.", this.treeListView1.Font);

                    int Width_Info = (int)(s1.Width);

                    //ограничение.
                    Size s2 = this.treeListView1.ClientSize;

                    // Same column-width calculation as the id 4 branch, applied here to parameters
                    // 171 to 173.
                    NumSimbolsAddress = (int)(((float)(s2.Width
                        - Resolution.SmallIconSize.Width - Width_Info
                        - Resolution.Scroll_Width) / (float)(this.Symbol_Width * 2)) + 0.5);


                    if (NumSimbolsAddress < 1)
                        NumSimbolsAddress = 2;

                            
                    // Numeric parameter 171 is handled like 168 above: it uses d's own format or
                    // the sibling item's format, and sets bFlagBracket even when the sibling is
                    // absent.
                    if (((TDataEx)Setting.ParamValues[171]) != null)
                    {
                        if (d.id_Param == 171)
                        {
                            s += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[171]).curVal).ToString(d.Format_Param
                                , Setting.cultureRus);

                            s_dtmf += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[171]).curVal).ToString(d.Format_Param
                                , Setting.cultureRus);
                        }
                        else
                        {
                            TreeListViewItem Item_Addr = treeListView1.GetItem(ParentItem, 171);
                            if (Item_Addr != null)
                            {
                                TDataEx d1 = (TDataEx)Item_Addr.Tag;
                                s += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[171]).curVal).ToString(d1.Format_Param
                                    , Setting.cultureRus);

                                s_dtmf += System.Convert.ToInt32(((TDataEx)Setting.ParamValues[171]).curVal).ToString(d1.Format_Param
                                    , Setting.cultureRus);
                            }
                        }
                        bFlagBracket = true;
                    }

                    if (((TDataEx)Setting.ParamValues[172]) != null)
                    {
                        if (bFlagBracket) { s += @"\"; s_dtmf += @"\"; }

                        //Доб. 15.07.14
                        string sZ1 = ((TDataEx)Setting.ParamValues[172]).curVal.ToString();
                        // Text parameters 172 and 173 are truncated for display only, with the
                        // same N - 1 plus "..." rule; s_dtmf gets the full text.
                        if (sZ1.Length > NumSimbolsAddress)
                        {
                            s += sZ1.Substring(0, NumSimbolsAddress - 1) + @"...";
                        }
                        else
                            s += sZ1;
                        s_dtmf += sZ1;

                        bFlagBracket = true;
                    }

                    if (((TDataEx)Setting.ParamValues[173]) != null)
                    {
                        if (bFlagBracket) { s += @"\"; s_dtmf += @"\"; }

                        //Доб. 15.07.14
                        string sZ2 = ((TDataEx)Setting.ParamValues[173]).curVal.ToString();
                        if (sZ2.Length > NumSimbolsAddress)
                        {
                            s += sZ2.Substring(0, NumSimbolsAddress - 1) + @"...";
                        }
                        else
                            s += sZ2;
                        s_dtmf += sZ2;

                        bFlagBracket = true;
                    }
                }

                // Text parameters 181 to 187 are joined, and the result replaces s and s_dtmf
                // rather than being appended to them.
                if (k == 1)
                {
                    string sF = "";

                    GetStrAddress(ref sF, ref bFlagBracket, 181);
                    GetStrAddress(ref sF, ref bFlagBracket, 182);
                    GetStrAddress(ref sF, ref bFlagBracket, 183);
                    GetStrAddress(ref sF, ref bFlagBracket, 184);
                    GetStrAddress(ref sF, ref bFlagBracket, 185);
                    GetStrAddress(ref sF, ref bFlagBracket, 186);
                    GetStrAddress(ref sF, ref bFlagBracket, 187);

                    s = sF;
                    s_dtmf = sF;

                    SizeF s1 = this.treeListView1.gr.MeasureString(Parent_Param.Name + Parent_Param.Str_Delimiter,
                    this.treeListView1.Font);
                    int Width_Info = (int)(s1.Width);

                    s1 = this.treeListView1.gr.MeasureString(s,
                    this.treeListView1.Font);

                    int Width_Note = (int)(s1.Width);

                    bool bMore = false;
                    // Same trim loop as the id 4 branch: characters are removed from the end until
                    // s plus "..." fits the row.
                    while (this.treeListView1.ClientSize.Width - Resolution.SmallIconSize.Width - Width_Info
                        - Resolution.Scroll_Width < Width_Note)
                    {
                        bMore = true;

                        s = s.Remove(s.Length - 1, 1);

                        s1 = this.treeListView1.gr.MeasureString(s + "...",
                        this.treeListView1.Font);

                        Width_Note = (int)(s1.Width);
                    }

                    if (bMore)
                        s += "...";

                }
            }

            ((TDataEx)Setting.ParamValues[Parent_Param.id_Param]).curVal 
                = s_dtmf;

            // The parent parameter assigned just above holds the full s_dtmf, while the tree row
            // shows the possibly shortened s.
            ParentItem.Text = Parent_Param.Name + Parent_Param.Str_Delimiter
                + s;
        }

        /// <summary>
        /// Appends a parameter's curVal only when that parameter exists, putting a backslash before
        /// it when an earlier part was added. Missing parameters are skipped and leave Bracket
        /// unchanged. For example, 174 = "12", 175 absent and 176 = "7" give "12\7".
        /// </summary>
        private void GetStrAddress(ref string strAddress, ref bool Bracket, int NumAddressParam)
        {
            if (((TDataEx)Setting.ParamValues[NumAddressParam]) != null)
            {
                if (Bracket) 
                    strAddress += @"\";

                strAddress += ((TDataEx)Setting.ParamValues[NumAddressParam]).curVal.ToString();
                Bracket = true;
            }
        }

        private void UpdateAdress(TreeListViewItem ParentItem, TreeListViewItem Item, TDataEx d)
        {
            // Only parameter ids 168 to 188 inclusive trigger an address rebuild; all other ids
            // are ignored.
            if (d.id_Param >= 168 && d.id_Param <= 188)
            {
                this.CalculateAddress(ParentItem, Item, d);
            }
        }

        private void SetNewAddress()
        {
            foreach (DictionaryEntry NewAddr in DTMF_Modem.new_AddressValues)
            {
                // Keys are parsed with Int32.Parse, so each must be a numeric string.
                int id = Int32.Parse(NewAddr.Key.ToString());

                if (Setting.ParamValues[id] != null)
                {
                    TDataEx d;

                    d = (TDataEx)((TDataEx)(Setting.ParamValues[id]));

                    d.curVal = NewAddr.Value;

                    TreeListViewItem ParentItem, Item;
                    // The item is looked up under AddressOutItemEdit first, then under
                    // AddressInItemEdit, and ParentItem follows whichever group is searched last.
                    ParentItem = AddressOutItemEdit;
                    Item = treeListView1.GetItem(ParentItem, id);
                    if (Item == null)
                    {
                        ParentItem = AddressInItemEdit;
                        Item = treeListView1.GetItem(ParentItem, id);
                    }
                    Item.Tag = d;

                    Item.Text = d.Name + d.Str_Delimiter + d.curVal.ToString();

                    // The item text is set before UpdateAdress so the child row shows the raw
                    // value, while the parent row gets the combined address.
                    UpdateAdress(ParentItem, Item, d);
                }
            }

            // Marks the scenario as updated. SaveAllResultToDataBase and UpdateAlarm combine this
            // flag with No_AutoSave_ScnTemplate == 1 to skip saving and file output.
            Setting.bUpdateScn = true;
        }

        /// <summary>
        /// When the soft input panel opens, the tree shrinks by the panel height; in portrait this
        /// happens only when no chart forms are open.
        /// </summary>
        private void inputPanel1_EnabledChanged(object sender, EventArgs e)
        {
            bool bEnabled = false;
            int hPan = 0;
            bEnabled = inputPanel1.Enabled;
            hPan = this.inputPanel1.Bounds.Height;

            if (bEnabled)
            {
                if (Resolution.bScreenPortrait)
                {
                    if (Setting.ChartForms.Count == 0)
                    {
                        this.treeListView1.Height = this.panel_base.ClientSize.Height - hPan;
                    }
                }
                else
                {
                    this.treeListView1.Height = this.panel_base.ClientSize.Height - hPan;
                }
            }
            else
            {
                if (Resolution.bScreenPortrait)
                {
                    // When the panel closes in portrait with charts open, the first chart's panel
                    // height is used for every chart. For example, a 300 px base with two 80 px
                    // charts leaves 140 px. Without charts the tree takes the full base height.
                    if (Setting.ChartForms.Count > 0)
                    {
                        int h = 0;
                        foreach (DictionaryEntry d in Setting.ChartForms)
                        {
                            h = ((ChartForm)d.Value).panel_Chart.Height;
                            break;
                        }
                        this.treeListView1.Height = this.panel_base.ClientSize.Height - (h * Setting.ChartForms.Count);
                    }
                    else
                    {
                        this.treeListView1.Height = this.panel_base.ClientSize.Height;
                    }
                }
                else
                {
                    this.treeListView1.Height = this.panel_base.ClientSize.Height;
                }
            }

            this.treeListView1.Focus();
        }

        private void SaveAllResultToDataBase()
        {
            // Nothing is saved when bSaveResult is off, or when the scenario was updated while
            // No_AutoSave_ScnTemplate is 1.
            if (!Setting.bSaveResult)
                return;

            if (Setting.bUpdateScn && Setting.No_AutoSave_ScnTemplate == 1)
                return;

            bool bScnNew = false;
            try
            {
                StatementParser.BeginTransaction("SaveAllResult");

                //Part 1.
                //Если не сохранили раньше- сохраняем параметры сценария.
                string s;

                // The scenario row is inserted only once per scenario run. ID_Result_Scn is
                // incremented before the insert, and bScnNew records this so the catch block can
                // undo it.
                if (this.bSaveScn)
                {
                    Setting.ID_Result_Scn++;
                    bScnNew = true;
                    Setting.InsertRow("Table_RES_SCN",
                        "ID_RES_SCN,ID_SCN,DATETIME_START",
                        Setting.ID_Result_Scn.ToString() + "," + ((TDataEx)((ListViewItem)this.ScnItem).Tag).id_curVal.ToString() + ",'"
                        + Setting.DateStartScn + "'");

                    bSaveScn = false;
                }

                //Part 2.
                //Сохранвем текущий результат.

                //Результат
                Setting.ID_Result++;

                // The catch block restores only ID_Result_Scn; the ID_Result increment above is
                // kept.
                s = "";
                if (MetPar.Val["Result_Call"] != null)
                {
                    // The call-result text is element 0 of the object array held in Result_Call.
                    s = ((Object[])(((CommonData.Result)MetPar.Val["Result_Call"]).Res.Val))[0].ToString();
                }

                Setting.DateEndCurrCycle = "";
                // With a normal start, the end time is now. With a passive start, it is the start
                // time plus whole seconds elapsed since StartRealCycle; for example, a start of
                // 10:00:00 with 95500 ms elapsed gives 10:01:35.
                if (!Setting.bPassiveStart)
                {
                    DateTime dt = DateTime.Now;
                    Setting.DateEndCurrCycle = dt.ToString(Setting.cultureRus);
                }
                else
                {
                    int tm = Environment.TickCount - Setting.StartRealCycle;
                    DateTime dt = System.Convert.ToDateTime(Setting.DateStartCurrCycle, Setting.cultureRus);
                    TimeSpan tmspan = new TimeSpan(0, 0, tm / 1000);
                    dt = dt.Add(tmspan);
                    Setting.DateEndCurrCycle = dt.ToString(Setting.cultureRus);
                }

                int num_cnt = Setting.curr_cnt;
                // When curTask is 101, the repeat count stored is SerNo_cnt instead of curr_cnt.
                if (Setting.curTask == 101)
                {
                    num_cnt = Setting.SerNo_cnt;
                }
                // Single quotes in the result text are doubled so it stays inside the SQL literal.
                // A null s joins as an empty string.
                Setting.InsertRow("Table_RES_CYCLE",
                    "ID_RESULT,ID_RES_SCN,NUM_CYCLE,NUM_CYCLE_REPEAT,DATETIME_START,DATETIME_END,STR_RESULT",
                    Setting.ID_Result.ToString() + "," + Setting.ID_Result_Scn.ToString() + "," +
                    Setting.CurrentCycle.ToString() + "," + num_cnt.ToString() +

                    ",'"
                    + Setting.DateStartCurrCycle + "','" + Setting.DateEndCurrCycle + "','"
                    + (s == null ? s : s.Replace("'", "''")) + "'");


                // Walks two levels under ResultItemRunning. Each leaf's tag selects a MeasParam by
                // id_Param, and parameters with State 1 are not written.
                for (int i = 0; i < this.ResultItemRunning.Items.Count; i++)
                {
                    foreach (TreeListViewItem NumIm in this.ResultItemRunning.Items[i].Items)
                    {
                        TDataEx d = (TDataEx)((ListViewItem)NumIm).Tag;
                        CommonData.MeasParam mParam = (CommonData.MeasParam)
                          CommonData.Setting.MeasParamValuesRunning[d.id_Param];

                        if (mParam.State != 1)
                        {
                            SaveResultParamToDataBase(mParam, d);
                            SaveResultVectParamToDataBase(mParam, d);
                        }
                    }
                }
                
                StatementParser.CommitTransaction("SaveAllResult");
                // bScnNew is cleared right after the commit, so an exception from the file-writing
                // steps below does not restore bSaveScn or ID_Result_Scn.
                bScnNew = false;
                treeListView1.LastIdResScn = Setting.ID_Result_Scn;

                if (!Setting.bUpdateScn || Setting.No_AutoSave_ScnTemplate != 1)
                {
                    SavePspEnd();
                    SavePrtRes();
                    SavePrtEnd();
                    Setting.UpdatePspToFile();
                    Setting.AddPrtResToFile();
                    // The end protocol is appended to its file only when curr_cnt has reached
                    // cntMax.
                    if (Setting.curr_cnt == Setting.cntMax)
                    {
                        Setting.AddPrtEndToFile();
                    }
                }
            }
			catch
			{
				// On any failure the transaction is rolled back. If the scenario row was added in
				// this uncommitted transaction, bSaveScn is set so it is inserted on the next save,
				// and ID_Result_Scn is decremented.
				StatementParser.RollBackTransaction("SaveAllResult");
				if (bScnNew)
				{
					this.bSaveScn = true;
					CommonData.Setting.ID_Result_Scn--;
				}
			}
        }

        /// <summary>
        /// Writes one row for the main value under attribute 86, then one row per recognised
        /// attribute. A parameter with typeParam 2 stores element 0 of an object array as text. Any
        /// other type formats element 0 of a float array, and its format is forced to "0" unless
        /// type_Edit is 9, so 12.7 is stored as "13".
        /// </summary>
        private void SaveResultParamToDataBase(CommonData.MeasParam param, TDataEx d)
        {
            string s;
            CommonData.ResultParam ResultValue = param.ResultValue.Res;

            s = "";
            string sF = d.Format_Param;

            if (d.typeParam != 2 &&
                param.type_Edit != 9)
            {
                sF = "0";
            }

            if (d.typeParam != 2)
            {
                s = ((float[])(ResultValue.Val))[0].ToString(sF, Setting.cultureRus);
            }
            else
            {
                s = ((object[])(ResultValue.Val))[0].ToString();
            }

            Setting.InsertRow("Table_RESULT",
                "ID_RESULT,ID_PARAM,ID_ATTR,VALUE",
                Setting.ID_Result.ToString() + "," + d.id_Param.ToString() + "," +
                86 + ",'" + (s == null ? s : s.Replace("'", "''"))
                 + "'");

            #region Атрибуты
            // Only attributes 222, 238, 239, 241, 242, 507 and 509 produce rows; any other id sets
            // bButNoOutput to false and is skipped. For the float attributes, a null array leaves
            // s empty, but the row is still inserted.
            foreach (DictionaryEntry a in param.List_Attr)
            {
                CommonData.MeasParam.Attr at = (CommonData.MeasParam.Attr)a.Value;

                int idAt = at.idx;
                bool bButNoOutput = true;

                s = "";
                switch (idAt)
                {
                    case 222:
                        s = ResultValue.Class_All_R.ToString();
                        break;
                    case 238:
                        s = ((int)ResultValue.Nrm_All).ToString();
                        break;
                    case 239:
                        s = ((int)ResultValue.Nrm_All_R).ToString();
                        break;
                    case 241:
                        if (ResultValue.MO != null)
                            s = ((float[])(ResultValue.MO))[0].ToString(at.fmt, Setting.cultureRus);
                        break;
                    case 242:
                        if (ResultValue.SKO != null)
                            s = ((float[])(ResultValue.SKO))[0].ToString(at.fmt, Setting.cultureRus);
                        break;

                    case 509:
                        if (ResultValue.Dopusk_Dn != null)
                            s = ((float[])(ResultValue.Dopusk_Dn))[0].ToString(at.fmt, Setting.cultureRus);
                        break;

                    case 507:
                        if (ResultValue.Dopusk_Up != null)
                            s = ((float[])(ResultValue.Dopusk_Up))[0].ToString(at.fmt, Setting.cultureRus);
                        break;

                    default:
                        bButNoOutput = false;
                        break;
                }

                if (bButNoOutput)
                {
                    // Attribute values are inserted without the quote doubling applied to the main
                    // value.
                    Setting.InsertRow("Table_RESULT",
                        "ID_RESULT,ID_PARAM,ID_ATTR,VALUE",
                        Setting.ID_Result.ToString() + "," + d.id_Param.ToString() + "," +
                        idAt.ToString() + ",'" + s
                         + "'");
                }
            }
            #endregion
        }

    }
}
