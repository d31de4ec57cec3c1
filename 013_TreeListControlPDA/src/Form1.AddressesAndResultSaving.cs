/*
 * Runs the generation-mode screen's periodic duties and keeps the address parameters and
 * measurement results in step with the shared settings in CommonData.Setting. UpdateAlarm
 * refreshes the alarm and battery toolbar icons, shows warnings, and reacts to out-of-norm power
 * lines by saving results and stopping measurement; an FTDI exchange error or suspend mode starts
 * the StartTimer shutdown path. CalculateAddress joins address components from ParamValues with
 * backslashes, keeping a full copy in the parent parameter and a width-trimmed copy on screen;
 * UpdateAdress and SetNewAddress feed it. SaveAllResultToDataBase writes scan, cycle and
 * per-parameter rows in one transaction and then the protocol files, using the ID_Result_Scn and
 * ID_Result counters and the bSaveScn flag.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Forms.Controls;
using System.ImageList;
using System.ImageListItem;
using System.ListView;
using System.ListViewItem;
using System.Windows.Forms;
using System.Menu;
using System.MenuItem;
using System.Popup;
using System.PopupItem;
using System.MainMenu;
using Serializator;
using SQLiteEngine;
using FTDI_Device;
using System.Runtime.InteropServices.API;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{
        #region Форма РЕЖИМ ГЕНЕРАЦИЯ

        /// <summary>
        /// Icons and menu texts are rewritten only when the wanted image index differs from the
        /// current one, so repeated calls with unchanged state do no visible work.
        /// </summary>
        private void UpdateAlarm(object sender, System.EventArgs e) 
		{
            // Records whether any icon changed or any message was shown; only then is
            // Application.DoEvents called at the end.
            bool bUpdate = false;
            // The AND with 1 clears every bit above bit 0, so a value of 3 becomes 1 and the icon
            // below becomes index 8.
            if (!GENERATOR.StateCurSignal)//если отключен генератор - убираем ошибки суммы выборок
                FT_Common.Alarm[0] &= 1;
            // The alarm icon index is Alarm[0] offset by 7. The DAC and ADC menu texts are
            // refreshed only inside this branch.
            if (toolBar1.Buttons[9].ImageIndex != FT_Common.Alarm[0] + 7) 
			{
			    toolBar1.Buttons[9].ImageIndex = FT_Common.Alarm[0] + 7;
			    if (GENERATOR.StateCurSignal)
			        MenuItem_AlarmDAC.Text = "Ошибок ЦАП: " + FT_Common.AlarmDAC + " " + Convert.ToString(FT_Common.Alarm_Byte, 2);
			    else
                    MenuItem_AlarmDAC.Text = "ЦАП: Генератор отключен";
			    MenuItem_AlarmADC.Text = "Ошибок АЦП: " + FT_Common.AlarmADC;
			    bUpdate = true;
			}

			// The overload message is shown on every call while OverLoading stays set; once it
			// clears, the message form is hidden only when bChangeOverLoadingState is set.
			if (FT_Common.OverLoading)
			{
                ShowMessage("Перегрузка измерителя!", "Внимание!");
			    bUpdate = true;
			}
			else if (FT_Common.bChangeOverLoadingState)
			    FormMsg.Visible = false;

			// All battery and power-line checks below depend on pr_check_pwr; when it is false
			// none of them run.
			if (pr_check_pwr) 
			{
				if (batt_form != null)
					((BattForm)batt_form).UpdateTable();

                // Bit 5 (mask 32) of pwr_state[1].Value marks charging; it takes priority over the
                // percentage icons.
                if (((int)FT_Common.pwr_state[1].Value & 32) > 0) 
				{//идет заряд  1-й линии
					if (toolBar1.Buttons[11].ImageIndex != 13) 
					{
			            toolBar1.Buttons[11].ImageIndex = 13;
				        bUpdate = true;
					}
				}
                else if (FT_Common.pwr_state[3].State) 
				{//процент заряда
					if (FT_Common.pwr_state[0].Value < 5) 
					{
						if (toolBar1.Buttons[11].ImageIndex != 19)
						{
                            ShowMessage("Осталось менее 5% заряда АКБ!", "Внимание!");
							toolBar1.Buttons[11].ImageIndex = 19;
							bUpdate = true;
						}
					}
					else if (FT_Common.pwr_state[0].Value < 10) 
					{
						if (toolBar1.Buttons[11].ImageIndex != 18) 
						{
                            ShowMessage("Осталось менее 10% заряда АКБ!", "Внимание!");
							toolBar1.Buttons[11].ImageIndex = 18;
							bUpdate = true;
						}
					}
					else if (FT_Common.pwr_state[0].Value < 35) 
					{
						if (toolBar1.Buttons[11].ImageIndex != 17) 
						{
				            toolBar1.Buttons[11].ImageIndex = 17;
							bUpdate = true;
						}
					}
					else if (FT_Common.pwr_state[0].Value < 75) 
					{
						if (toolBar1.Buttons[11].ImageIndex != 16) 
						{
				            toolBar1.Buttons[11].ImageIndex = 16;
							bUpdate = true;
						}
					}
					else if (FT_Common.pwr_state[0].Value < 100) 
					{
						if (toolBar1.Buttons[11].ImageIndex != 15) 
						{
				            toolBar1.Buttons[11].ImageIndex = 15;
							bUpdate = true;
						}
					}
					else
					{
						if (toolBar1.Buttons[11].ImageIndex != 14) 
						{
							toolBar1.Buttons[11].ImageIndex = 14;
							bUpdate = true;
						}
					}
				}

                # region Проверяем если в журнал регистрации ????
				// Checks 17 pwr_state entries, skipping indexes 0, 1 and idxClose. Any entry whose
				// State is false counts as out of norm.
				for (int i=0; i < 17; i++) 
				{
					if (i !=0 && i != 1 && i != idxClose && !FT_Common.pwr_state[i].State) 
					{//(0 Процент заряда, 1 уровень заряда, 12 Измеритель закрыт)

						// The entry's text s is used as a format string filled with Value, NormL
						// and NormH in that order, using the Russian culture.
						string msg = string.Format(CommonData.Setting.cultureRus, FT_Common.pwr_state[i].s, FT_Common.pwr_state[i].Value,FT_Common.pwr_state[i].NormL,FT_Common.pwr_state[i].NormH);
						int now = System.Environment.TickCount;

						// Repeats a warning for one line at most once per 15000 ms of TickCount,
						// and only after that line's cnt_alarm exceeds 2.
						if ( now - FT_Common.pwr_state[i].tm_alarm > 15000 && FT_Common.pwr_state[i].cnt_alarm > 2) 
						{
							FT_Common.pwr_state[i].tm_alarm = now;
							string sCritical = "";
							if ( FT_Common.pwr_state[i].tm_critical > 0) 
							{
								// Seconds left = (tm_critical + 60000 - 15000 - now) / 1000 + 1.
								// With tm_critical 100000 and now 130000 this is 15 + 1 = 16. With
								// now 146500 the division gives -1, the result is 0 and the text
								// changes to "Отключение...".
								int iCritical = (FT_Common.pwr_state[i].tm_critical + 60000 - 15000 - now)/1000  + 1;
								sCritical = "\r\nОтключение через " + iCritical + " сек";
								if (iCritical < 1) sCritical = "\r\nОтключение...";
							}

                            ShowMessage(msg + sCritical, "Внимание!");
						}
                        
						// Results are saved first, then measurement is stopped with argument 0;
						// this pair runs only while StateStopMeasure is not 2.
						if (FT_Common.pwr_state[i].bClose_Dev  && StateStopMeasure != 2) 
						{
						    SaveAllResultToDataBase();
                            StopMeasure(0);
						    // Protocol lines are skipped only when bUpdateScn is set and
						    // No_AutoSave_ScnTemplate equals 1 at once; the same test guards the
						    // protocol files in SaveAllResultToDataBase.
						    if (!CommonData.Setting.bUpdateScn || CommonData.Setting.No_AutoSave_ScnTemplate != 1 ) // не сохраняем в протокол при автоматическом сохранении шаблонов 
						        if (CommonData.Setting.arrPrtEnd != null) 
						        {
						            CommonData.Setting.arrPrtEnd.Add(msg);
						            CommonData.Setting.arrPrtEnd.Add("Цикл прерван " + DateTime.Now.ToString(CommonData.Setting.cultureRus));
						            CommonData.Setting.AddPrtEndToFile();
						        }
						}
					}
				}
				#endregion
			}//при проверке питания

			// Any nonzero FTDI Status or a false I2C_Connect ends in StartTimer; CheckSuspendMode
			// returning true takes the same path without a message.
			if (FT_Common.Status != 0 || !FT_Common.I2C_Connect) 
			{
			    ShowMessage("Ошибка обмена с FTDI\r\n(Status=" + FT_Common.Status + ". I2C_Connect=" + FT_Common.I2C_Connect + ").\r\n  Завершение работы.", "Внимание!");
                StartTimer(this,new System.EventArgs()); //закрываем приложение
			}
			if (FT_Common.CheckSuspendMode())
                StartTimer(this,new System.EventArgs());
			if (bUpdate)
				Application.DoEvents();
		}

        /// <summary>
        /// The loop runs j from 0 to SCN_SEGMENT_COUNT - 1; Distance[j] is an index into
        /// ParamValues whose curVal is parsed with the Russian culture. With a count of 2 and
        /// values "1,5" and "2" the sum is 3.5; a count of 0 or less leaves 0. The descriptor d is
        /// stored in the SCN_DISTANCE slot.
        /// </summary>
        private void CalculateDistance(System.Windows.Forms.TreeListViewItem Item, DataStruct.TDataEx d)
        {//суммируем длины участков, записываем DISTANCE в дескриптор и отображает значение в строках View
            float distance = 0;
            for (int i = Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.SCN_SEGMENT_COUNT]).curVal), j = 0;
                i > j; j++)
                distance += (float)Convert.ToSingle(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.Setting.Distance[j]]).curVal, CommonData.Setting.cultureRus);
            d.curVal = distance;
            CommonData.Setting.ParamValues[(int)CommonData.idxParam.SCN_DISTANCE] = d;
            Item.Text = d.Name + d.Str_Delimiter + distance.ToString(d.Format_Param, CommonData.Setting.cultureRus);
        }           
        /// <summary>
        /// Builds two strings: sValRun is the full address written into the parent parameter's
        /// curVal, and sVal is the version shown in the parent row, shortened with "..." to fit the
        /// view width. A parent of ADDR_SCHEME uses the ADDR_* parameters; any other parent uses
        /// the MO_* ones.
        /// </summary>
        private void CalculateAddress(System.Windows.Forms.TreeListViewItem ParentItem, System.Windows.Forms.TreeListViewItem Item, DataStruct.TDataEx d)
        {
            DataStruct.TDataEx ParentItemData = ((DataStruct.TDataEx)ParentItem.Tag);
            // flBr tells whether a component has already been written, so a backslash goes only
            // before the second and later components.
            bool flBr = false;
            string sVal = "", sValRun = "";
            // ADDR_SIZE chooses the layout: sizes 1, 2, 3 and 9 to 14 give the reduced layout (1);
            // 4, 6, 7, 8 and any other value, e.g. 5, give the normal layout (2).
            int fieldLength = Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_SIZE]).curVal);
            switch (fieldLength)
            {
                case 1: case 2: case 3: case 9:case 10:case 11:case 12:case 13:case 14:
                    fieldLength = 1;
                    break;
                case 4: case 6: case 7: case 8: default:
                    fieldLength = 2;
                    break;
            }
            if (ParentItemData.id_Param == (int)CommonData.idxParam.ADDR_SCHEME)
            {
                if (fieldLength == 2)//обычного размера
                {
                    // Width reserved for the parent's name, delimiter and a sample number with
                    // separators; what remains is shared by the text components.
                    SizeF SiekLen = treeListView1.gr. MeasureString(ParentItemData.Name + ParentItemData.Str_Delimiter+"000\\.\\.", treeListView1.Font);
                    int sekLen = (int)SiekLen.Width;
                    // NnuCh is the remaining width divided by twice Symbol_Width, rounded by
                    // adding 0.5. A remaining width of 100 with Symbol_Width 5 gives 100 / 10 +
                    // 0.5 = 10.5, so 10 characters. A result below 1 is replaced by 2.
                    int NnuCh = (int)((float)(treeListView1.ClientSize.Width - Resolution.SmallIconSize.Width - sekLen - Resolution.Scroll_Width) / (Symbol_Width*2) + 0.5);//за 1 символ берем 2
                    if ( NnuCh < 1) 
                        NnuCh = 2;
                    if (CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_FIRST] != null)
                    {//обязательный параметр (может значение 0)
                        // If the parameter being edited is ADDR_FIRST itself, its own Format_Param
                        // formats the number; otherwise the format comes from the ADDR_FIRST child
                        // row under ParentItem.
                        if (((DataStruct.TDataEx)(d)).id_Param == (int)CommonData.idxParam.ADDR_FIRST)
                        {//записываем не обобщая!
                            sVal += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_FIRST]).curVal).ToString(((DataStruct.TDataEx)(d)).Format_Param, CommonData.Setting.cultureRus);
                            sValRun += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_FIRST]).curVal).ToString(((DataStruct.TDataEx)(d)).Format_Param, CommonData.Setting.cultureRus);
                        }
                        else
                        {//обобщенно т.е. ищем в Item нужный и запишем в ParamVal - CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_FIRST]
                            System.Windows.Forms.TreeListViewItem ItemChild = treeListView1.GetItem(ParentItem, (int)CommonData.idxParam.ADDR_FIRST);
                            // When no child row is found, the first component is left out of both
                            // strings, yet flBr is still set below.
                            if (ItemChild != null)
                            {
                                DataStruct.TDataEx dChild = (DataStruct.TDataEx)ItemChild.Tag;
                                sVal += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_FIRST]).curVal).ToString(dChild.Format_Param, CommonData.Setting.cultureRus);
                                sValRun += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_FIRST]).curVal).ToString(dChild.Format_Param, CommonData.Setting.cultureRus);
                            }
                        }
                        flBr = true;
                    }
                    if (CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_SECOND] != null)
                    {
                        if (flBr)
                        {
                            sVal += @"\";
                            sValRun += @"\";
                        }
                        string sGetValString = ((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_SECOND]).curVal.ToString();
                        // A component longer than NnuCh is cut to NnuCh - 1 characters plus "..."
                        // on screen only; sValRun always gets the whole text. With NnuCh 10, a
                        // 17-character value shows its first 9 characters and "...".
                        if (sGetValString.Length > NnuCh)
                        {//проверим не влезает ли и разместим на данной строке
                            sVal += sGetValString.Substring(0, NnuCh-1) + "...";
                        }
                        else
                        {
                            sVal += sGetValString;
                        }
                        sValRun += sGetValString;
                        flBr = true;
                    }
                    if (CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_THIRD] != null)
                    {
                        if (flBr)
                        {
                            sVal += @"\";
                            sValRun += @"\";
                        }
                        string sGetValString = ((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_THIRD]).curVal.ToString();
                        if (sGetValString.Length > NnuCh)
                        {//проверим не влезает ли и разместим на данной строке
                            sVal += sGetValString.Substring(0, NnuCh-1) + "...";
                        }
                        else
                        {
                            sVal += sGetValString;
                        }
                        sValRun += sGetValString;
                    }
                }//обычного размера
                // Reduced layout: ADDR_D1 is written as a formatted number, and D2 to D8 are
                // appended as plain text through GetStrAddress; the display string is then trimmed
                // as a whole.
                if (fieldLength == 1)//уменьшенного размера
                {
                    if (CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_D1] != null)
                    {//обязательный параметр (может значение 0)
                        if (((DataStruct.TDataEx)(d)).id_Param == (int)CommonData.idxParam.ADDR_D1)
                        {
                            sVal += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_D1]).curVal).ToString(((DataStruct.TDataEx)(d)).Format_Param, CommonData.Setting.cultureRus);
                            sValRun += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_D1]).curVal).ToString(((DataStruct.TDataEx)(d)).Format_Param, CommonData.Setting.cultureRus);
                        }
                        else
                        {
                            System.Windows.Forms.TreeListViewItem ItemChild = treeListView1.GetItem(ParentItem, (int)CommonData.idxParam.ADDR_D1); //находим принудительно отображаемый Item по номеру параметра
                            if (ItemChild != null)
                            {
                                DataStruct.TDataEx dChild = (DataStruct.TDataEx)ItemChild.Tag; //и его дескриптор
                                sVal += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_D1]).curVal).ToString(dChild.Format_Param, CommonData.Setting.cultureRus);
                                sValRun += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.ADDR_D1]).curVal).ToString(dChild.Format_Param, CommonData.Setting.cultureRus);
                            }
                        }
                        flBr = true;
                    }
                    // Holds the joined D2 to D8 components; it is appended unchanged to both the
                    // display and the full string.
                    string sDescript = "";//для определения статуса описания схемы адресов
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.ADDR_D2);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.ADDR_D3);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.ADDR_D4);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.ADDR_D5);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.ADDR_D6);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.ADDR_D7);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.ADDR_D8);
                    sVal += sDescript;
                    sValRun += sDescript;
                    SizeF SiekLen = treeListView1.gr.MeasureString(ParentItemData.Name + ParentItemData.Str_Delimiter, treeListView1.Font);
                    int sekLen = (int)SiekLen.Width;
                    SizeF SiekLen1 = treeListView1.gr.MeasureString(sVal, treeListView1.Font);
                    int sekLen1 = (int)SiekLen1.Width;
                    bool KSI = false;
                    //proverim
                    while (treeListView1.ClientSize.Width - Resolution.SmallIconSize.Width - sekLen - Resolution.Scroll_Width < sekLen1)
                    {
                        KSI = true;
                        sVal = sVal.Remove(sVal.Length-1,1);
                        SiekLen1 = treeListView1.gr.MeasureString(sVal + "...", treeListView1.Font);
                        sekLen1 = (int)SiekLen1.Width;
                    }
                    // KSI marks that trimming happened, so "..." is added exactly once, and only
                    // after a cut.
                    if (KSI) sVal += "...";
                }
            }
            else
            {
                // Same scheme as the ADDR branch, using MO_FIRST, MO_SECOND and MO_THIRD with the
                // same per-component NnuCh limit.
                if (fieldLength == 2)//обычного размера
                {
                    SizeF SiekLen = treeListView1.gr.MeasureString(ParentItemData.Name + ParentItemData.Str_Delimiter + "000\\.\\.", treeListView1.Font);
                    int sekLen = (int)SiekLen.Width;
                    int NnuCh = (int)((float)(treeListView1.ClientSize.Width - Resolution.SmallIconSize.Width - sekLen - Resolution.Scroll_Width) / (Symbol_Width*2) + 0.5);//за 1 символ берем 2
                    if ( NnuCh < 1) 
                        NnuCh = 2;
                    if (CommonData.Setting.ParamValues[(int)CommonData.idxParam.MO_FIRST] != null)
                    {//обязательный параметр (может значение 0)
                        if (((DataStruct.TDataEx)(d)).id_Param == (int)CommonData.idxParam.MO_FIRST)
                        {
                            sVal += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.MO_FIRST]).curVal).ToString(((DataStruct.TDataEx)(d)).Format_Param, CommonData.Setting.cultureRus);
                            sValRun += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.MO_FIRST]).curVal).ToString(((DataStruct.TDataEx)(d)).Format_Param, CommonData.Setting.cultureRus);
                        }
                        else
                        {
                            System.Windows.Forms.TreeListViewItem ItemChild = treeListView1.GetItem(ParentItem, (int)CommonData.idxParam.MO_FIRST);
                            if (ItemChild != null)
                            {
                                DataStruct.TDataEx dChild = (DataStruct.TDataEx)ItemChild.Tag;
                                sVal += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.MO_FIRST]).curVal).ToString(dChild.Format_Param, CommonData.Setting.cultureRus);
                                sValRun += Convert.ToInt32(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.MO_FIRST]).curVal).ToString(dChild.Format_Param, CommonData.Setting.cultureRus);
                            }
                        }
                        flBr = true;
                    }
                    if (CommonData.Setting.ParamValues[(int)CommonData.idxParam.MO_SECOND] != null)
                    {//обязательный параметр (может значение 0)
                        if (flBr)
                        {
                            sVal += @"\";
                            sValRun += @"\";
                        }
                        string sGetValString = ((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.MO_SECOND]).curVal.ToString();
                        if (sGetValString.Length > NnuCh)
                        {//проверим не влезает ли и разместим на данной строке
                            sVal += sGetValString.Substring(0, NnuCh-1) + "...";
                        }
                        else
                        {
                            sVal += sGetValString;
                        }
                        sValRun += sGetValString;
                        flBr = true;
                    }
                    if (CommonData.Setting.ParamValues[(int)CommonData.idxParam.MO_THIRD] != null)
                    {
                        if (flBr)
                        {
                            sVal += @"\";
                            sValRun += @"\";
                        }
                        string sGetValString = ((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.idxParam.MO_THIRD]).curVal.ToString();
                        if (sGetValString.Length > NnuCh)
                        {//проверим не влезает ли и разместим на данной строке
                            sVal += sGetValString.Substring(0, NnuCh-1) + "...";
                        }
                        else
                        {
                            sVal += sGetValString;
                        }
                        sValRun += sGetValString;
                        flBr = true;
                    }
                }//обычного размера
                // In the reduced MO layout every component, MO_D1 included, is appended as plain
                // text through GetStrAddress, so none gets number formatting.
                if (fieldLength == 1)//уменьшенного размера
                {
                    string sDescript = "";//для определения статуса описания схемы адресов
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.MO_D1);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.MO_D2);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.MO_D3);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.MO_D4);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.MO_D5);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.MO_D6);
                    GetStrAddress(ref sDescript, ref flBr, (int)CommonData.idxParam.MO_D7);
                    sVal += sDescript;
                    sValRun += sDescript;
                    SizeF SiekLen = treeListView1.gr.MeasureString(ParentItemData.Name + ParentItemData.Str_Delimiter, treeListView1.Font);
                    int sekLen = (int)SiekLen.Width;
                    SizeF SiekLen1 = treeListView1.gr.MeasureString(sVal, treeListView1.Font);
                    int sekLen1 = (int)SiekLen1.Width;
                    bool KSI = false;
                    //proverim
                    while (treeListView1.ClientSize.Width - Resolution.SmallIconSize.Width - sekLen - Resolution.Scroll_Width < sekLen1)
                    {//проверим не влезает ли и разместим на данной строке
                        KSI = true;
                        sVal = sVal.Remove(sVal.Length-1,1); 
                        SiekLen1 = treeListView1.gr.MeasureString(sVal + "...", treeListView1.Font);
                        sekLen1 = (int)SiekLen1.Width;
                    }
                    if (KSI) sVal += "...";
                }
            }//adress
            ((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)ParentItemData.id_Param]).curVal = sValRun;
            ParentItem.Text = ParentItemData.Name + ParentItemData.Str_Delimiter + sVal;
        }
        /// <summary>
        /// Slots that are null in ParamValues are skipped without a separator. With Bracket true,
        /// D2 "12", D3 null and D4 "7", strAddress grows by "\12\7" and Bracket stays true.
        /// </summary>
        private void GetStrAddress(ref string strAddress, ref bool Bracket, int NumAddressParam)
        {
            if(CommonData.Setting.ParamValues[NumAddressParam] != null) 
            {
                if (Bracket) strAddress += @"\";
                strAddress += ((DataStruct.TDataEx)CommonData.Setting.ParamValues[NumAddressParam]).curVal.ToString();
                Bracket = true;
            }
        }
        /// <summary>
        /// Only parameters whose id lies between ADDR_FIRST and MO_D8 inclusive trigger a rebuild,
        /// so all address parameters must stay inside that range of idxParam.
        /// </summary>
        private void UpdateAdress(System.Windows.Forms.TreeListViewItem ParentItem, System.Windows.Forms.TreeListViewItem Item, DataStruct.TDataEx d)
        {
            if (d.id_Param >= (int)CommonData.idxParam.ADDR_FIRST && d.id_Param <= (int)CommonData.idxParam.MO_D8)
                CalculateAddress(ParentItem,Item,d);
        }

        /// <summary>
        /// Applies address values received in DTMF_Modem.new_AddressValues: each key is parsed as a
        /// parameter number, and keys whose ParamValues slot is null are skipped.
        /// </summary>
        private void SetNewAddress()
        {
            int numParam;
            System.Windows.Forms.TreeListViewItem ParentItem, Item;
            DataStruct.TDataEx dataStruct;
            foreach (DictionaryEntry KeyKeyValue in CommonData.DTMF_Modem.new_AddressValues)
            {
                numParam = int.Parse(KeyKeyValue.Key.ToString());
                if (CommonData.Setting.ParamValues[numParam] != null)
                {
                    dataStruct = (DataStruct.TDataEx)CommonData.Setting.ParamValues[numParam];
                    // The received value replaces curVal in the shared descriptor held in
                    // ParamValues.
                    dataStruct.curVal = KeyKeyValue.Value;
                    // The row is looked up first under AddressOutItemEdit and then under
                    // AddressInItemEdit; ParentItem follows the branch searched last, so
                    // UpdateAdress rebuilds that parent's address.
                    ParentItem = AddressOutItemEdit;
                    Item = treeListView1.GetItem(ParentItem, numParam);
                    if (Item == null)
                    {
                        ParentItem = AddressInItemEdit;
                        Item = treeListView1.GetItem(ParentItem, numParam);
                    }
                    Item.Tag = dataStruct;
                    Item.Text = dataStruct.Name + dataStruct.Str_Delimiter + dataStruct.curVal.ToString();
                    UpdateAdress(ParentItem, Item, dataStruct); 
                }
            }//foreach
            // Setting bUpdateScn, together with No_AutoSave_ScnTemplate equal to 1, makes
            // SaveAllResultToDataBase return without writing results.
            CommonData.Setting.bUpdateScn = true;
        }

        private void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
        {

        }
        #region Result
        /// <summary>
        /// Returns at once when bSaveResult is false or when the template auto-save case applies.
        /// Otherwise one transaction writes an optional scan row, one cycle row, then rows for
        /// every measured parameter; the protocol and passport files are written after the commit.
        /// Any exception is caught here: before the commit the transaction is rolled back and a new
        /// scan id is stepped back.
        /// </summary>
        private void SaveAllResultToDataBase()
        {            
            if(!CommonData.Setting.bSaveResult) return;
            if(CommonData.Setting.bUpdateScn && CommonData.Setting.No_AutoSave_ScnTemplate == 1 ) return;// не сохраняем в таблицу результатов
            // bNewScn and bCommitted let the catch block tell a failure before the commit, which
            // it undoes, from one during the file stage after it.
            bool bNewScn = false;
            bool bCommitted = false;
            try
            {
                StatementParser.BeginTransaction("SaveAllResult");
                if (bSaveScn)
                {
                    // The scan id is advanced before its row is inserted. If this call fails before
                    // commit, the catch block steps it back and sets bSaveScn again, so the next
                    // call reinserts the scan row.
                    CommonData.Setting.ID_Result_Scn++; 
                    bNewScn = true;
                    CommonData.Setting.InsertRow("Table_RES_SCN","ID_RES_SCN,ID_SCN,DATETIME_START",CommonData.Setting.ID_Result_Scn.ToString() + "," + ((DataStruct.TDataEx)ScnItem.Tag).id_curVal.ToString() +",'" + CommonData.Setting.DateStartScn + "'");
                    bSaveScn = false;                    
                }
                // ID_Result advances once per save and keys the cycle row and every Table_RESULT
                // row written in this call.
                CommonData.Setting.ID_Result++;
                string sRes = "";
                // The result string is the first element of the Result_Call value array, or empty
                // when that entry is null.
                if(CommonData.MetPar.Val["Result_Call"] != null)
                    sRes = ((object[])((CommonData.Result)CommonData.MetPar.Val["Result_Call"] ).Res.Val)[0].ToString();

                CommonData.Setting.DateEndCurrCycle = "";
                // Without a passive start the end time is the current clock. With a passive start
                // it is the start time plus the TickCount elapsed since StartRealCycle, in whole
                // seconds; 90500 ms adds 90 seconds.
                if(!CommonData.Setting.bPassiveStart) 
                {
                    CommonData.Setting.DateEndCurrCycle = DateTime.Now.ToString(CommonData.Setting.cultureRus);
                }
                else
                {
                    int ix10 = System.Environment.TickCount - CommonData.Setting.StartRealCycle;
                    DateTime DateCycleStart = Convert.ToDateTime(CommonData.Setting.DateStartCurrCycle,CommonData.Setting.cultureRus);
                    TimeSpan ExpandTime = new TimeSpan(0, 0, ix10/1000);
                    DateCycleStart = DateCycleStart.Add(ExpandTime);
                    CommonData.Setting.DateEndCurrCycle = DateCycleStart.ToString(CommonData.Setting.cultureRus);
                }
                int CntCycle = CommonData.Setting.curr_cnt;
                if(CommonData.Setting.curTask == (byte)CommonData.idxTask.SEKIR) //для Пары Секир порядковый номер цикла = SerNo_cnt
                    CntCycle = CommonData.Setting.SerNo_cnt;
                // Each single quote in sRes is doubled so the text stays inside its quoted SQL
                // literal.
                CommonData.Setting.InsertRow("Table_RES_CYCLE", "ID_RESULT,ID_RES_SCN,NUM_CYCLE,NUM_CYCLE_REPEAT,DATETIME_START,DATETIME_END,STR_RESULT", 
                    CommonData.Setting.ID_Result.ToString() +  "," + CommonData.Setting.ID_Result_Scn.ToString() + "," + CommonData.Setting.CurrentCycle.ToString() + "," + CntCycle.ToString() +  ",'" + CommonData.Setting.DateStartCurrCycle +  "','" + CommonData.Setting.DateEndCurrCycle +  "','" + sRes.Replace("'", "''") +"'");

                // Walks two levels: groups under ResultItemRunning, then their parameter rows.
                // Each row's descriptor id selects the running parameter in
                // MeasParamValuesRunning.
                for (int i = 0; i < ResultItemRunning.Items.Count; i++)
                {
                    foreach (System.Windows.Forms.TreeListViewItem item in ResultItemRunning.Items[i].Items)
                    {
                        DataStruct.TDataEx d = (DataStruct.TDataEx)item.Tag;
                        CommonData.MeasParam param = (CommonData.MeasParam)CommonData.Setting.MeasParamValuesRunning[d.id_Param];
                        if (param.State != (int)CommonData.State_Param.No_Edit) //параметр присутствовал при измерении
                        {
                            SaveResultParamToDataBase(param,d);
                            SaveResultVectParamToDataBase(param,d);
                        }//параметр присутствовал при измерении
                    }//по измерительным параметрам
                }// по группам параметров
                // LastIdResScn is updated only after the commit succeeds.
                StatementParser.CommitTransaction("SaveAllResult");
                bCommitted = true;
                treeListView1.LastIdResScn = CommonData.Setting.ID_Result_Scn;
                
                //если не автомат. сохранение шаблонов 
                if (!CommonData.Setting.bUpdateScn || CommonData.Setting.No_AutoSave_ScnTemplate != 1) 
                {
                    SavePspEnd();
                    SavePrtRes();
                    SavePrtEnd();
                    CommonData.Setting.UpdatePspToFile();
                    CommonData.Setting.AddPrtResToFile();
                    // The end-of-protocol file is written only when curr_cnt has reached cntMax.
                    if (CommonData.Setting.curr_cnt == CommonData.Setting.cntMax)
                        CommonData.Setting.AddPrtEndToFile();
                }
            }
            catch
            {
                if (!bCommitted)
                {
                    StatementParser.RollBackTransaction("SaveAllResult");
                    if (bNewScn)
                    {
                        bSaveScn = true;
                        CommonData.Setting.ID_Result_Scn--;  
                    }
                }
            }
        }

        /// <summary>
        /// Writes the main value with attribute DATA, then one row for each attribute in List_Attr
        /// that the switch recognises, all keyed by the current ID_Result and the parameter id.
        /// </summary>
        private void SaveResultParamToDataBase(CommonData.MeasParam param, DataStruct.TDataEx d)
        {
            CommonData.ResultParam res = param.ResultValue.Res;
            string val = "";
            string fmt = d.Format_Param;
            // Parameters other than Mo are formatted with "0" unless type_Edit is 9, which keeps
            // Format_Param; 12.6 written with "0" becomes "13". For Mo parameters Val holds
            // objects and the first one is written through ToString.
            if (d.typeParam != (int)CommonData.typeidxParam.Mo && param.type_Edit != 9)
                fmt = "0";
            if (d.typeParam != (int)CommonData.typeidxParam.Mo) 
                val = ((float[])res.Val)[0].ToString(fmt, CommonData.Setting.cultureRus);
            else // параметр - МО
                val = ((Object[])res.Val)[0].ToString();
            CommonData.Setting.InsertRow("Table_RESULT", "ID_RESULT,ID_PARAM,ID_ATTR,VALUE", CommonData.Setting.ID_Result.ToString() +  "," + d.id_Param.ToString() + "," + ((int)CommonData.Selectedidx.DATA).ToString()+  ",'" + val.Replace("'", "''") + "'");
            foreach (DictionaryEntry dic in param.List_Attr) //сохраняем атрибуты
            {
                CommonData.MeasParam.Attr attr = (CommonData.MeasParam.Attr)(dic.Value);
                int idAtr = attr.idx;
                bool bSave = true;
                val = "";
                // COUNT, CNT_NORM and CNT_NORM_PERCENT are written as integers; MO, SKO, T_DN and
                // T_UP format their first array element with the attribute's fmt, or write an
                // empty string when the array is null. Any other attribute id writes no row.
                switch (idAtr)
                {
                    case (int)CommonData.Selectedidx.COUNT:
                        val = res.Class_All_R.ToString();
                        break;
                    case (int)CommonData.Selectedidx.CNT_NORM: 
                        val = ((int)res.Nrm_All).ToString();
                        break;
                    case (int)CommonData.Selectedidx.CNT_NORM_PERCENT:
                        val = ((int)res.Nrm_All_R).ToString();
                        break;
                    case (int)CommonData.Selectedidx.MO:
                        if(res.MO != null)
                            val = ((float[])res.MO)[0].ToString(attr.fmt, CommonData.Setting.cultureRus);
                        break;
                    case (int)CommonData.Selectedidx.SKO:
                        if(res.SKO != null)
                            val = ((float[])res.SKO)[0].ToString(attr.fmt, CommonData.Setting.cultureRus);
                        break;
                    case (int)CommonData.Selectedidx.T_DN:
                        if(res.Dopusk_Dn != null)
                            val = ((float[])res.Dopusk_Dn)[0].ToString(attr.fmt, CommonData.Setting.cultureRus);
                        break;
                    case (int)CommonData.Selectedidx.T_UP:
                        if(res.Dopusk_Up != null)
                            val = ((float[])res.Dopusk_Up)[0].ToString(attr.fmt, CommonData.Setting.cultureRus);
                        break;
                    default:
                        bSave = false;
                        break;
                }
                if (bSave)
                    CommonData.Setting.InsertRow("Table_RESULT", "ID_RESULT,ID_PARAM,ID_ATTR,VALUE", CommonData.Setting.ID_Result.ToString() +  "," + d.id_Param.ToString() + "," + idAtr.ToString()+  ",'" + val +"'");
            }//foreach - атрибуты
        }//Save performanceResult
        #endregion
		#endregion
		
	}//class
}//namespace
