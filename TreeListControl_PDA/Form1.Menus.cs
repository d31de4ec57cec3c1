/*
 * Handles the main form's menu commands and the screen work around them for a handheld measuring
 * application. It loads a profile while the toolbar is locked, opens the template, configuration,
 * result and import/export dialogs, compacts the SQLite database, and rotates the screen before
 * restarting the program. ResetGenerator programs the hardware over I2C for the current signal
 * step and then works out end times for the step and the signal from timing fields shared in
 * CommonData.Setting. Battery and chart panels are docked into the main form and listed by caption
 * in the window menu; other helpers clear per-slot parameter collections, set chart ranges, show a
 * centred message panel and read the form bounds from an ini file.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Threading;
using System.Data;
using System.Text;
using System.IO;
using System.Collections.Generic;

using SQLiteEngine;

using Generator;
using API = System.Runtime.InteropServices.API;
using Meter;
using CommonData;
using DataStruct;
using Microsoft.WindowsCE.Forms;
using FTDI_Device;
using TreeListControl_PDA;

namespace TreeListControl_PDA
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Disables every toolbar button while LoadProfile runs, then enables them again only if
        /// LoadProfile returned true. Btn_Close is enabled either way, so the user can still leave
        /// after a failed load. CheckTask runs only after bLoadProfile has been cleared.
        /// </summary>
        private void ProcessLoadProfile(bool bOpnDataBase)
        {
            // Запрещаем кнопки
            for (int i = 0; i < toolBar1.Buttons.Count; i++)
            {
                toolBar1.Buttons[i].Enabled = false;
            }

            // bLoadProfile stays true for the whole load and is reset to false before CheckTask is
            // called.
            bLoadProfile = true;

            ShowMessage("Идет загрузка приложения...", "Внимание!");
            Cursor.Current = Cursors.WaitCursor;
            // DoEvents lets the message panel and the wait cursor paint before LoadProfile blocks
            // the UI thread.
            Application.DoEvents();
            bool bRet = LoadProfile(bOpnDataBase);
            Cursor.Current = Cursors.Default;
            // The message panel is hidden whatever the load result was.
            panel_Msg.Visible = false;

            treeListView1.Focus(); // Чтобы екранная клавиатура была не видна - задействуется active_control

            for (int i = 0; i < toolBar1.Buttons.Count; i++)
            {
                // On a failed load the buttons stay disabled, because they take the value of bRet.
                toolBar1.Buttons[i].Enabled = bRet;
            }
            Btn_Close.Enabled = true;

            bLoadProfile = false;

            CheckTask();
        }

        /// <summary>
        /// Opens the template dialog against NodeTemplate. Only a Yes result applies the choice, so
        /// OK or Cancel change nothing. On Yes it sets the active scenario and then reloads the
        /// profile.
        /// </summary>
        private void menuItem4_Click_1(object sender, EventArgs e)
        {
            Form DialogWin = new DialogForm("Шаблоны", 2, CommonData.Setting.NodeTemplate, "", 1);

            if (DialogWin.ShowDialog() == DialogResult.Yes)
            {
                // устанавливаем активный сценарий
                SetActiveScn();

                // Passes false as bOpnDataBase, so LoadProfile is not asked to open the database
                // again.
                ProcessLoadProfile(false);

                Focus();
            }
        }

        /// <summary>
        /// Opens the configuration dialog against NodeConfig. An OK result only gives focus back to
        /// the main form; this handler takes no other action.
        /// </summary>
        private void menuItem4_Click_2(object sender, EventArgs e)
        {
            Form DialogWin = new DialogForm("Конфигурации", 2, CommonData.Setting.NodeConfig, "", 2);

            if (DialogWin.ShowDialog() == DialogResult.OK)
            {
                Focus();
            }
        }

        private void menuItem5_Click(object sender, EventArgs e)
        {
            DataSet ds;

            // Fills ds through the out parameter, and that DataSet is the data the result dialog
            // shows.
            PrepareBeforeViewResult(out ds, true, -1, -1);
            DialogResultForm childForm = new DialogResultForm(ds, 0, true);
            childForm.BringToFront();
            if (childForm.ShowDialog() == DialogResult.OK)
            {
                Focus();
            }
        }

        /// <summary>
        /// Imports templates. The database is closed before the dialog so the file can be copied
        /// over TCP. It is reopened after the dialog closes, and only then is the template node
        /// list read again.
        /// </summary>
        private void mItem_ImpTemplate_Click(object sender, EventArgs e)
        {
            // Закрытие базы перед копированием по TCP
            StatementParser.CloseDataBase();

            ImpExpForm ImpExpWin = new ImpExpForm(1);
            ImpExpWin.ShowDialog();

            OpenDataBase();
            CommonData.Setting.GetNodeTemplate();
        }

        /// <summary>
        /// Runs SQLite VACUUM, which rebuilds the database file to reclaim unused pages and can
        /// take a while. The wait cursor is set and DoEvents called first so the cursor is shown
        /// during the call.
        /// </summary>
        private void menuItem1_Click_1(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            string request = "VACUUM";
            StatementParser.UpdateSQLite(request);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Works like the template import but with dialog mode 0. After the database is reopened it
        /// reloads both the template and the scenario node lists.
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e)
        {
            // Закрытие базы перед копированием по TCP
            StatementParser.CloseDataBase();

            ImpExpForm ImpExpWin = new ImpExpForm(0);
            ImpExpWin.ShowDialog();

            OpenDataBase();

            CommonData.Setting.GetNodeTemplate();
            CommonData.Setting.GetNodeScn();
        }

        /// <summary>
        /// Finds the panel whose caption equals the clicked menu item's text and raises it. Charts
        /// are checked before the battery panel. With duplicate captions, the first chart found in
        /// the ChartForms enumeration wins and the search stops there.
        /// </summary>
        private void menuItem_Window_Click(object sender, EventArgs e)
        {
            string str = ((MenuItem)sender).Text;

            foreach (DictionaryEntry de in CommonData.Setting.ChartForms)
            {
                if (((ChartForm)de.Value).label_Caption.Text == str)
                {
                    ((ChartForm)de.Value).panel_Chart.BringToFront();
                    return;
                }
            }

            if (batt_form != null)
            {
                if (str == ((BattForm)batt_form).label_Caption.Text)
                {
                    ((BattForm)batt_form).panel_Batt.BringToFront();
                }
            }

            Application.DoEvents();
        }

        /// <summary>
        /// Sets up the hardware for the current step of the running signal and then sets the step's
        /// and signal's end times. The hardware part runs only when both timers are valid. It stops
        /// sound or the codec when needed, switches on load power, stops the generator and replays
        /// the I2C command list. It then sets sync output and overload relays, writes generator
        /// data and restarts the codec and sound. The timing part always runs and reads and
        /// advances the shared sync start fields.
        /// </summary>
        private void ResetGenerator()
        {
            // Each slot receives an Environment.TickCount checkpoint as a stage of the method is
            // reached.
            int[] tm = new int[15]; // для оптимизации точек запуска в цикле

            tm[0] = Environment.TickCount;

            // SignalManager1.idxSignal must be a valid index into SignalsRunning, and
            // currStepPhase a valid index into that signal's StepPhase list.
            Signal parSignals = (Signal)CommonData.Setting.SignalsRunning[SignalManager1.idxSignal];
            TStepPhase parStep = (TStepPhase)parSignals.StepPhase[parSignals.currStepPhase];
            // Starts at 0, and that value is written to addres_stop_sg to stop the generator. It
            // later becomes 1 or 2 depending on Met_Max_L, and the new value is written only when
            // bOverloading is set.
            int bStop_Signal_Gen = 0;

            // A negative step timer or a non-positive signal timer skips all hardware programming,
            // but the timing section after this block still runs.
            if (parStep.Timer_ms > -1 && parSignals.Timer_s > 0)
            {
                tm[1] = Environment.TickCount;

                // Sound is stopped only when it is enabled and its sample rate or ADC block size
                // differs from the analyzer parameters. The same test restarts it later. Invoke
                // runs StopSound on the form's UI thread.
                if (CommonData.Setting.bNoSound == 0)
                {
                    if (sound.Fs_Hz != (int)CommonData.Setting.Analyzer_param.Fs_Hz ||
                        sound.szADC != CommonData.Setting.Analyzer_param.M_ADC_sz)
                    {
                        Invoke(new EventHandler(this.StopSound));
                    }
                }

                // With bResetCodec the DAC is stopped and the FTDI buffers are cleared before the
                // I2C sequence. The read path is reset and the DAC restarted near the end of the
                // method.
                if (parStep.bResetCodec)
                {
                    FT_Common.StopDAC();
                    FT_Common.CmdClearFTDI();
                }

                tm[2] = Environment.TickCount;
                // при первом включении надо питание включить
                if (CommonData.Setting.Analyzer_param.type_Obj == 1)
                {
                    // Reads register 7 of ExtDevice and sets bit 0x2 only if it is clear, so the
                    // load is switched on and the 300 ms wait taken just once. For example, 0x05
                    // becomes 0x07, while 0x07 is left alone.
                    int bPwrSG = FT_Common.GetI2C_Value((int)Tda9_I2C_Devices.Devices.ExtDevice, 7);

                    // коммутация нагрузки
                    if ((bPwrSG & 0x2) == 0)
                    {
                        bPwrSG = bPwrSG | 0x2;
                        FT_Common.SetI2C_Value((int)Tda9_I2C_Devices.Devices.ExtDevice, 7, bPwrSG);

                        FT_Common.pwr_state[idxClose].State = true;
                        Thread.Sleep(300);
                    }

                    tm[3] = Environment.TickCount;
                }

                // прекращение формирования сигнала для ревизионных измерения уровня
                FT_Common.SetI2C_Value((int)Tda9_I2C_Devices.Devices.TDA9Control, (int)TDA9_I2C_AD.addres_stop_sg,
                                       bStop_Signal_Gen);

                tm[4] = Environment.TickCount;
                // Replays I2C_Command in list order. DevAddress -1 is a pause of Val milliseconds.
                // Writes to addres_RAM_pwr_wr on TDA9Control or on device 95 go through
                // CmdSetRelay, and every other entry goes through SetI2C_Value.
                for (int i = 0; i < CommonData.Setting.Analyzer_param.I2C_Command.Count; i++)
                {
                    TI2C_Cmd item = (TI2C_Cmd)CommonData.Setting.Analyzer_param.I2C_Command[i];

                    if (item.DevAddress == -1)
                    {
                        Thread.Sleep(item.Val);
                    }
                    else
                    {
                        if ((item.DevAddress == (int)Tda9_I2C_Devices.Devices.TDA9Control &&
                             item.RegAddress == (int)TDA9_I2C_AD.addres_RAM_pwr_wr) ||
                            (item.DevAddress == 95 &&
                             item.RegAddress == (int)TDA9_I2C_AD.addres_RAM_pwr_wr))
                        {
                            // высчитывание задержки включения фантомного питания - Рижский проект, Терминал
                            if (item.DevAddress == 95 &&
                                item.RegAddress == (int)TDA9_I2C_AD.addres_RAM_pwr_wr &&
                                item.Val == (int)TDA9_U.on_pwr &&
                                parSignals.id_Signal == 269 && parStep.numPhase == 1)
                            {
                                // Measures the time since CODEC_timeStart_ms, which is taken just
                                // before StartDAC further down whenever a step has bResetCodec.
                                int tm_stop = Environment.TickCount;
                                CommonData.Setting.Delta_CODEC_timeStart_ms = tm_stop - CommonData.Setting.CODEC_timeStart_ms;
                            }

                            FT_Common.CmdSetRelay(item.DevAddress, item.RegAddress, item.Val);
                        }
                        else
                        {
                            FT_Common.SetI2C_Value(item.DevAddress, item.RegAddress, item.Val);
                        }
                    }
                }

                // включение синхросигнала
                if (parStep.Gen_On == true)
                {
                    // dat starts at 255 and drops by 53 to 202 when even the loudest component is
                    // below -20 dBm. For example, main tone -30, signal -25 and file -40 give a
                    // maximum of -25, so 202 is written to AD9520_OUT4.
                    int dat = 0xff; // マイナス 10dB

                    // Takes the maximum of the main tone, signal and file levels, so one component
                    // at -20 dBm or above keeps the full value.
                    float _sig_level_dBm = Math.Max(parStep.Gen_L[(int)TGenIndex.main_tone], parStep.Gen_L[(int)TGenIndex.signal]);
                    _sig_level_dBm = Math.Max(parStep.Gen_File_L_dBm, _sig_level_dBm);

                    if (_sig_level_dBm < -20)
                        dat = dat - 53;

                    FT_Common.SetI2C_Value((int)Tda9_I2C_Devices.Devices.Ext1Control,
                                    (int)Tda9_Ext1_I2C_AD.AD9520_OUT4, dat);

                }
                // Установка уровня выходного сигнала

                // перегрузка входа больши 2 В
                if (parStep.Met_Max_L == 2)
                {
                    // Met_Max_L 2 writes 20 to addr_reset_max, bypasses LPF2 and picks stop code
                    // 1. Any other value writes 0 and picks stop code 2, and then only Met_Max_L 1
                    // bypasses LPF2.
                    FT_Common.SetI2C_Value((int)Tda9_I2C_Devices.Devices.Ext1Control,
                                    (int)Tda9_Ext1_I2C_AD.addr_reset_max, 20);
                    FT_Common.CmdSetRelayK6((int)Tda9_I2C_Devices.Devices.TDA9Control,
                                    (int)TDA9_I2C_AD.addr_bypass_LPF2, (int)TDA9_U.bypass);
                    bStop_Signal_Gen = 1;
                }
                else
                {
                    // Stop code 2 is kept for every Met_Max_L other than 2, including 1.
                    bStop_Signal_Gen = 2;
                    FT_Common.SetI2C_Value((int)Tda9_I2C_Devices.Devices.Ext1Control,
                                    (int)Tda9_Ext1_I2C_AD.addr_reset_max, 0);


                    // перегрузка входа больши 3.5 В
                    if (parStep.Met_Max_L == 1)
                    {
                        FT_Common.CmdSetRelayK6((int)Tda9_I2C_Devices.Devices.TDA9Control,
                                        (int)TDA9_I2C_AD.addr_bypass_LPF2, (int)TDA9_U.bypass);
                    }
                    else
                    {
                        FT_Common.CmdSetRelayK6((int)Tda9_I2C_Devices.Devices.TDA9Control,
                                        (int)TDA9_I2C_AD.addr_bypass_LPF2, (int)TDA9_U.non_bypass);
                    }

                }

                // The stop code chosen above reaches the hardware only for steps with
                // bOverloading; otherwise the 0 written earlier stays in effect.
                if (parStep.bOverloading)
                {
                    FT_Common.SetI2C_Value((int)Tda9_I2C_Devices.Devices.TDA9Control,
                                  (int)TDA9_I2C_AD.addres_stop_sg, bStop_Signal_Gen);
                }

                tm[5] = Environment.TickCount;

                if (parStep.bResetCodec)
                {
                    // Read position, FIFO and FTDI buffers are reset, and tmp_pr is zeroed, before
                    // the DAC starts again, so nothing from the previous step is read.
                    FT_Common.RestartRead();
                    FT_Common.CmdResetFIFO();
                    FT_Common.CmdClearFTDI();
                    CommonData.Setting.tmp_pr = 0;
                }

                tm[6] = Environment.TickCount;

                // Generator data is written only when the generator is on for this step and the
                // full DAC buffer size is positive.
                if (parStep.Gen_On &&
                    (CommonData.Setting.Analyzer_param.G_DAC_byte_full_sz > 0))
                {
                    GENERATOR.Writing(CommonData.Setting.Analyzer_param.G_DAC_byte_full_sz);
                }

                tm[7] = Environment.TickCount;
                if (CommonData.Setting.bNoSound == 0)
                {
                    if (sound.Fs_Hz != (int)CommonData.Setting.Analyzer_param.Fs_Hz ||
                        sound.szADC != CommonData.Setting.Analyzer_param.M_ADC_sz)
                    {
                        Invoke(new EventHandler(this.StartSound));
                    }
                }

                tm[8] = Environment.TickCount;
                // CODEC_timeStart_ms is recorded just before StartDAC. It is the reference for
                // Delta_CODEC_timeStart_ms in a later step.
                if (parStep.bResetCodec)
                {
                    // коммутация нагрузки
                    CommonData.Setting.CODEC_timeStart_ms = Environment.TickCount;
                    FT_Common.StartDAC();
                    tm[9] = Environment.TickCount;

                    // RestartPlay runs on the UI thread through Invoke, and only when sound is
                    // enabled.
                    if (CommonData.Setting.bNoSound == 0)
                        Invoke(new EventHandler(this.RestartPlay));

                    tm[idxWindow] = Environment.TickCount;
                }

                // Alarms are reset as the last step of hardware programming.
                FT_Common.ResetAlarm();
            }

            // tm_start is the fallback base for every end time below. ShowMessage also writes this
            // field.
            tm_start = Environment.TickCount;
            tm[11] = Environment.TickCount;

            // When the signal has changed and a sync start exists, the sync start is first pulled
            // back to no later than now. Both end times are then based on it, and it is advanced
            // by the signal length so the next signal starts where this one ends. Example: sync
            // 10000, tm_start 10500, Timer_ms 2000, Timer_s 5 give step end 12000, signal end
            // 15000 and a new sync 15000.
            if (SignalManager1.bChangeSignal)
            {
                if (CommonData.Setting.SyncSignal_timeStart_ms > 0)
                {
                    tm[12] = Environment.TickCount;

                    if (CommonData.Setting.SyncSignal_timeStart_ms > tm_start)
                    {
                        CommonData.Setting.SyncSignal_timeStart_ms = tm_start;
                    }

                    parStep.TimerEnd_ms = CommonData.Setting.SyncSignal_timeStart_ms + parStep.Timer_ms;
                    SignalManager1.TimeEnd_ms = CommonData.Setting.SyncSignal_timeStart_ms + parSignals.Timer_s * 1000;

                    CommonData.Setting.SyncSignal_timeStart_ms += parSignals.Timer_s * 1000;
                }
                else
                {
                    // Without a sync start, both end times count from now.
                    parStep.TimerEnd_ms = tm_start + parStep.Timer_ms;
                    SignalManager1.TimeEnd_ms = tm_start + parSignals.Timer_s * 1000;
                }

                // With bSaveSyncPhase_timeStart the next phase is chained to this step's end;
                // otherwise 0 makes the next phase count from its own start.
                if (CommonData.Setting.bSaveSyncPhase_timeStart)
                    CommonData.Setting.SyncPhase_timeStart_ms = parStep.TimerEnd_ms;
                else
                    CommonData.Setting.SyncPhase_timeStart_ms = 0;
            }
            else
            {
                // Для ТДА важно, чтобы последовательные фазы шли без задержки, для АКПО наоборот
                if (CommonData.Setting.SyncPhase_timeStart_ms > 0)
                {
                    // Chains phases back to back. For example, SyncPhase 12000 and Timer_ms 3000
                    // give a step end of 15000, and SyncPhase moves to 15000.
                    parStep.TimerEnd_ms = CommonData.Setting.SyncPhase_timeStart_ms + parStep.Timer_ms;
                    CommonData.Setting.SyncPhase_timeStart_ms += parStep.Timer_ms;
                }
                else
                {
                    parStep.TimerEnd_ms = tm_start + parStep.Timer_ms;
                }

                // Довшение таймера отображения сигнала, чтобы было определено нижнее положение зоны признания
                if (SignalManager1.TimeEnd_ms < parStep.TimerEnd_ms + 20000)
                {
                    // Keeps the signal end at least 20 s past the step end. For example, step end
                    // 15000 with signal end 20000 raises the signal end to 35000.
                    SignalManager1.TimeEnd_ms = parStep.TimerEnd_ms + 20000;
                }
            }

            // For this signal the measured codec delay is replaced by the step timer.
            if (parSignals.id_Signal == 272) // костыль для 10.35.1-01 Tone Generator Start
                CommonData.Setting.Delta_CODEC_timeStart_ms = parStep.Timer_ms;

            // && binds tighter than ||, so either task and signal pair qualifies. The inner block
            // then also needs phase 3 and bPassiveStart, and it sets the next sync start to this
            // phase's end.
            if (CommonData.Setting.curTask == 8 && parSignals.id_Signal == 821 || // 7.17.1-01 Mains Hum
                CommonData.Setting.curTask == 3 && parSignals.id_Signal == 870)   // Assessment Of Signal Strength Over In-Use State Power Frequency at Testing Station
                if (parStep.numPhase == 3 && CommonData.Setting.bPassiveStart)
                {
                    CommonData.Setting.SyncSignal_timeStart_ms = (long)(tm_start + parStep.Timer_ms);
                    // критическая (в 95 баллы) ошибка - нет синхросигнала и совпадает с дефектом уровень фона, поэтому вывод в результаты
                    Meter.Calc.SetResult("State_Signal", "", "передача синхросигнала", null);
                }
        }

        /// <summary>
        /// After a Yes answer, turns the screen 90 degrees further in the cycle 0, 90, 180, 270, 0.
        /// It then closes this form and starts the executable from the assembly folder. A No answer
        /// changes nothing.
        /// </summary>
        private void menuItem_Rotate_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Требуется перезагрузка программы.\n Продолжить?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                switch ((int)SystemSettings.ScreenOrientation)
                {
                    case (int)ScreenOrientation.Angle0:
                        {
                            SystemSettings.ScreenOrientation = ScreenOrientation.Angle90;
                            break;
                        }
                    case (int)ScreenOrientation.Angle90:
                        {
                            SystemSettings.ScreenOrientation = ScreenOrientation.Angle180;
                            break;
                        }
                    case (int)ScreenOrientation.Angle180:
                        {
                            SystemSettings.ScreenOrientation = ScreenOrientation.Angle270;
                            break;
                        }
                    case (int)ScreenOrientation.Angle270:
                        {
                            SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
                            break;
                        }
                }

                // CodeBase is a URI string. Uri.LocalPath turns it into a file path, and its
                // directory is kept.
                String AssemblyPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);

                string appName = AssemblyPath + "\\TDA9.exe";

                // The form is closed before the new process is started.
                Close();

                System.Diagnostics.Process.Start(appName, "");
            }
        }

        private void Menu_Alarm_Popup(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Allows one battery panel at a time: if one exists it is only raised. Otherwise, in
        /// portrait the panel takes the bottom 38% of panel_base and the tree is shortened by that
        /// much. In landscape it fills the width to the right of panel_base. A window-menu item
        /// with the panel caption is added, and BattForm_Closing removes it.
        /// </summary>
        private void ShowBattForm()
        {
            if (batt_form != null)
            {
                ((BattForm)batt_form).panel_Batt.BringToFront();
                return;
            }

            Rectangle Rect;
            if (API.Resolution.bScreenPortrait)
                Rect = new Rectangle(0, 0,
                                     panel_base.ClientSize.Width, panel_base.ClientSize.Height);
            else
                Rect = new Rectangle(0, 0,
                                     ClientSize.Width - panel_base.Bounds.Width - 2, panel_base.ClientSize.Height);


            BattForm childForm = new BattForm(this, Rect);
            batt_form = childForm;

            childForm.Closing += BattForm_Closing;

            if (API.Resolution.bScreenPortrait)
            {
                Controls.Add(childForm.panel_Batt);

                // Example: a client height of 400 and a bottom of 420 give a panel height of 152
                // at top 268.
                childForm.panel_Batt.Bounds = new Rectangle(0, (int)(panel_base.Bounds.Bottom - panel_base.ClientSize.Height * 0.38), panel_base.ClientSize.Width, (int)(panel_base.ClientSize.Height * 0.38));

                ((Control)treeListView1).Height = panel_base.ClientSize.Height - childForm.panel_Batt.Height;

                // Scrolls the selected row back into view after the tree gets shorter.
                if (treeListView1.SelectedItems.Count > 0)
                    treeListView1.EnsureVisible(treeListView1.SelectedItems[0]);

                ((Control)treeListView1).Update();
            }
            else
            {
                // In landscape the tree keeps its size; the panel starts 2 px right of panel_base
                // and is 2 px shorter than its client height.
                Controls.Add(childForm.panel_Batt);

                ((BattForm)batt_form).panel_Batt.Bounds = new Rectangle(panel_base.Bounds.Right + 2, panel_base.Bounds.Top + 2,
                                                                       ClientSize.Width - panel_base.Bounds.Width - 2, panel_base.ClientSize.Height - 2);
            }

            ((BattForm)batt_form).panel_Batt.BringToFront();

            // The menu item is matched to the panel by caption text in menuItem_Window_Click and
            // BattForm_Closing.
            MenuItem mItem = new MenuItem();
            mItem.Text = childForm.label_Caption.Text;
            mItem.Click += menuItem_Window_Click;
            Menu_Window.MenuItems.Add(mItem);

            Application.DoEvents();
        }

        /// <summary>
        /// Runs under a lock on batt_form. It calls PrevCloseBatt if the panel is not yet closed,
        /// and in portrait it restacks the charts and gives the tree back its height. It removes
        /// the matching window-menu item and clears batt_form, so ShowBattForm can create a new
        /// panel.
        /// </summary>
        private void BattForm_Closing(object sender, CancelEventArgs e)
        {
            if (batt_form == null)
                return;

            lock (batt_form)
            {
                if (!((BattForm)sender).bClosed)
                    ((BattForm)sender).PrevCloseBatt();


                // Takes the first chart in enumeration order only to read its panel height, which
                // is multiplied by the chart count below.
                ChartForm objChartForm = null;
                foreach (DictionaryEntry de in CommonData.Setting.ChartForms)
                {
                    objChartForm = (ChartForm)de.Value;
                    break;
                }

                if (API.Resolution.bScreenPortrait)
                {
                    // Stacks charts upward from the bottom, each 38% of the height. For example,
                    // height 400 and bottom 420 put the first chart at 268 and the second at 116.
                    int i = 0;
                    foreach (DictionaryEntry de in CommonData.Setting.ChartForms)
                    {
                        ((ChartForm)de.Value).panel_Chart.Top = (int)(panel_base.Bounds.Bottom - panel_base.ClientSize.Height * 0.38 * (i + 1));
                        i++;
                    }

                    if (CommonData.Setting.ChartForms.Count > 0)
                        ((Control)treeListView1).Height = panel_base.ClientSize.Height - objChartForm.panel_Chart.Height * CommonData.Setting.ChartForms.Count;
                    else
                    {
                        // With no charts left, the tree fills panel_base, minus the soft input
                        // panel height when that panel is enabled.
                        bool bEnableInput = false;
                        int nHeight = 0;
                        bEnableInput = inputPanel1.Enabled;
                        nHeight = inputPanel1.Bounds.Height;

                        if (bEnableInput)
                            ((Control)treeListView1).Height = panel_base.ClientSize.Height - nHeight;
                        else
                            ((Control)treeListView1).Height = panel_base.ClientSize.Height;
                    }

                    ((Control)treeListView1).Update();
                }
                // Only the first menu item with this caption is removed.
                string delCaption = ((BattForm)sender).label_Caption.Text;

                for (int ii = 0; ii < Menu_Window.MenuItems.Count; ii++)
                {
                    if (Menu_Window.MenuItems[ii].Text == delCaption)
                    {
                        Menu_Window.MenuItems.Remove(Menu_Window.MenuItems[ii]);
                        break;
                    }
                }


                batt_form = null;
            }

            Application.DoEvents();
        }

        /// <summary>
        /// Resets tm_start, shows the text and keeps it as the base for UpdateShowMessage. While a
        /// scenario runs, the call counter is put in front of the caption. The panel is centred on
        /// the form but never placed less than 50 px from the left or top edge. For example, a form
        /// width of 240 and a panel width of 200 give x = 20, which is raised to 50.
        /// </summary>
        private void ShowMessage(string msg, string Capt)
        {
            tm_start = Environment.TickCount;

            Msg.Text = msg;
            base_msg = Msg.Text;


            if (CommonData.Setting.bStartScn)
            {
                Caption.Text = " Вызов №" + Convert.ToString(CommonData.Setting.curr_cnt) + " " + Capt;
            }
            else
                Caption.Text = " " + Capt;

            // Центрирование msg
            int x, y;
            Rectangle r = Bounds;

            x = (r.Width - panel_Msg.Width) / 2;
            y = (Bounds.Height - panel_Msg.Height) / 2;

            if (x < 50)
                x = 50;
            if (y < 50)
                y = 50;

            panel_Msg.Bounds = new Rectangle(x, y, panel_Msg.Width, panel_Msg.Height);
            panel_Msg.Visible = true;
            panel_Msg.BringToFront();
        }

        private void UpdateShowMessage(string msg)
        {
            // Each call replaces the previously added line, because it always starts again from
            // base_msg.
            Msg.Text = base_msg + "\r\n" + msg;
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {

        }

        private void pictureBox_Close_Click(object sender, EventArgs e)
        {
            panel_Msg.Visible = false;
        }

        private void Msg_GotFocus(object sender, EventArgs e)
        {
            panel_Msg.BringToFront();
        }

        /// <summary>
        /// Clears the current slot of the per-slot collections. Parameters whose typeUpdate is at
        /// least type are removed; for example, type 1 removes entries with 1 or 2 and keeps 0. The
        /// keys are collected first because a Hashtable cannot be changed while it is being
        /// enumerated. The other collections of the slot are emptied as well.
        /// </summary>
        public void ClearTemplateParamValues(int type)
        {
            int curParamValues = CommonData.Setting.curParamValues;

            if (CommonData.Setting.arrParamValues[curParamValues] != null)
            {
                ArrayList id_Param = new ArrayList();

                foreach (DictionaryEntry de in (Hashtable)CommonData.Setting.arrParamValues[curParamValues])
                {
                    if (((TDataEx)de.Value).typeUpdate >= type)
                    {
                        id_Param.Add(de.Key);
                    }
                }

                for (int i = 0; i < id_Param.Count; i++)
                {
                    ((Hashtable)CommonData.Setting.arrParamValues[curParamValues]).Remove(id_Param[i]);
                }
            }

            ((Hashtable)CommonData.Setting.arrMeasParamValues[curParamValues]).Clear();
            ((ArrayList)CommonData.Setting.arrSignalValues[curParamValues]).Clear();
            ((ArrayList)CommonData.Setting.arrSignals[curParamValues]).Clear();
            ((ArrayList)CommonData.Setting.arrVisibleMeasParam[curParamValues]).Clear();
            ((ArrayList)CommonData.Setting.arrResultValues[curParamValues]).Clear();

            if (ds_Template != null)
            {
                ds_Template.Clear();
            }

            // Points the shared current-collection fields back at this slot's objects, so later
            // code works on the instances just cleared. The two update states are enum values read
            // from the slot.
            CommonData.Setting.ParamValues = (System.Collections.Hashtable)CommonData.Setting.arrParamValues[CommonData.Setting.curParamValues];
            CommonData.Setting.MeasParamValues = (System.Collections.Hashtable)CommonData.Setting.arrMeasParamValues[CommonData.Setting.curParamValues];

            CommonData.Setting.bUpdateTemplate = (CommonData.UpdateState)CommonData.Setting.arrbUpdateTemplate[CommonData.Setting.curParamValues];
            CommonData.Setting.bUpdateResult = (CommonData.UpdateState)CommonData.Setting.arrbUpdateResult[CommonData.Setting.curParamValues];

            CommonData.Setting.SignalValues = (ArrayList)CommonData.Setting.arrSignalValues[CommonData.Setting.curParamValues];
            CommonData.Setting.ResultValues = (ArrayList)CommonData.Setting.arrResultValues[CommonData.Setting.curParamValues];

            CommonData.Setting.Signals = (ArrayList)CommonData.Setting.arrSignals[CommonData.Setting.curParamValues];
            CommonData.Setting.VisibleMeasParam = (ArrayList)CommonData.Setting.arrVisibleMeasParam[CommonData.Setting.curParamValues];
        }

        // удаление графиков
        public void ClearChartForms()
        {
            // Charts are copied to a separate list first, so CloseChart is not called inside the
            // enumeration of ChartForms.
            ArrayList as_Key = new ArrayList();

            as_Key.Clear();
            foreach (DictionaryEntry de in CommonData.Setting.ChartForms)
            {
                as_Key.Add(de.Value);
            }

            for (int i = 0; i < as_Key.Count; i++)
            {
                ((ChartForm)as_Key[i]).CloseChart();
            }
        }

        // Закрытие первого графика
        public void CloseFirstChart()
        {
            // Closes the chart with the lowest OrderCreate, which means the one created first.
            // Callers must make sure at least one chart exists.
            ChartForm objChartForm = null;
            foreach (DictionaryEntry de in CommonData.Setting.ChartForms)
            {
                if (objChartForm == null)
                {
                    objChartForm = (ChartForm)de.Value;
                    continue;
                }
                else if (objChartForm.OrderCreate > ((ChartForm)de.Value).OrderCreate)
                {
                    objChartForm = (ChartForm)de.Value;
                }
            }

            objChartForm.CloseChart();
        }

        private void menuItem3_Click_1(object sender, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("Версия ПО V1.20 от 10.07.2012", "О программе...");
        }

        /// <summary>
        /// Parameter 17 selects the trigger mode, and only the listed modes start a new Calc cycle.
        /// Each chart is then bound to its measured parameter, first by id_Param. If that fails, it
        /// is matched by a key built from the cycle, signal and parameter. Echo charts get their
        /// axis range from that parameter.
        /// </summary>
        private void InitCycleMeasParam()
        {
            int trg_auto = Convert.ToInt32(((TDataEx)CommonData.Setting.ParamValues[17]).curVal);

            CommonData.Setting.UpdateResultCycle = true;
            switch (trg_auto)
            {
                case 1: case 2: case 3: case 10: case 11: case 12: case 13: case 14:
                    Calc.InitCycle();
                    break;
            }

            foreach (DictionaryEntry de in CommonData.Setting.ChartForms)
            {
                ChartForm objChartForm = (ChartForm)de.Value;

                // ищем по id_Param
                MeasParam mp = (MeasParam)CommonData.Setting.MeasParamValues[objChartForm.d_Charting.id_Param];

                if (mp == null)
                {

                    // ищем по id_Sig_id_Param - подключение вторых окон ONU
                    string id_ = (string)de.Key;
                    TDataEx curMacro = null;
                    foreach (DictionaryEntry de1 in CommonData.Setting.MeasParamValues)
                    {
                        MeasParam mp1 = (MeasParam)de1.Value;
                        curMacro = (TDataEx)mp1.d;

                        // Keys look like cycle_signal_param; for example, cycle 2, signal 15 and
                        // parameter 4 give "2_15_4". On a match the chart and the parameter are
                        // linked both ways.
                        if (id_ == CommonData.Setting.CurrentCycle.ToString() + "_" + curMacro.id_Signal + "_" + curMacro.id_measParam)
                        {
                            // Для отображения при нескольких окон на одном канале модуляции
                            curMacro.chart_form = objChartForm;
                            objChartForm.d_Charting = curMacro;

                            mp = mp1;
                            break;
                        }
                    }
                }

                if (mp != null)
                {
                    if (mp.Signature == "Echo_Rate_dB" || mp.Signature == "Echo_dB")
                    {
                        TDataEx op = (TDataEx)mp.d;
                        objChartForm.fastChart1.SetMinMax(op.minVal, op.maxVal, op.inc, op.X_minVal, op.X_maxVal, objChartForm.fastChart1.Increment_X);
                    }
                }
            }
        }

        #region  Результаты сеанса
        /// <summary>
        /// Acts only for a Results_Seans parameter and when a result record has been chosen
        /// (ID_Result_Scn of 0 or more).
        /// </summary>
        private void ViewResultsSeans(TDataEx op)
        {
            if (((MeasParam)CommonData.Setting.MeasParamValues[op.id_Param]).Signature != "Results_Seans"
                || CommonData.Setting.ID_Result_Scn < 0)
                return;

            treeListView1.ViewResultsSeans(op);
        }
        #endregion

        /// <summary>
        /// After a Yes from the mask editor, reloads datasets 13 and 14 for the object type in
        /// parameter 17, or type 0 if it is absent. BeginUpdate and EndUpdate wrap the reload so
        /// the tree redraws once at the end.
        /// </summary>
        private void menuItem4_Click_3(object sender, EventArgs e)
        {
            MaskEditForm mef = new MaskEditForm();

            if (mef.ShowDialog() == DialogResult.Yes)
            {
                int id_Type_Obj = 0;
                if (CommonData.Setting.ParamValues[17] != null)
                {
                    id_Type_Obj = int.Parse(((TDataEx)CommonData.Setting.ParamValues[17]).curVal.ToString());
                }

                ShowMessage("Идет обновление интерфейса...", "Внимание!");
                Cursor.Current = Cursors.WaitCursor;
                Application.DoEvents();

                treeListView1.BeginUpdate();
                OpenDataset(13, id_Type_Obj, TemplateItemEdit);
                OpenDataset(14, id_Type_Obj, TemplateItemEdit);
                treeListView1.EndUpdate();

                Cursor.Current = Cursors.Default;

                panel_Msg.Visible = false;
            }
        }

        /// <summary>
        /// Updates the X range of the first measured parameter whose signature and signal both
        /// match, and refreshes its chart if one is attached. Later matches are ignored because the
        /// loop breaks.
        /// </summary>
        private void UpdateChartMaxValue(Signal sg, float minval, float maxval, string str_param)
        {
            foreach (DictionaryEntry de in CommonData.Setting.MeasParamValues)
            {
                MeasParam mp = (MeasParam)de.Value;

                if (mp.Signature == str_param &&
                    sg.id_Signal == mp.id_Signal)
                {
                    TDataEx op = (TDataEx)mp.d;
                    op.X_maxVal = maxval;
                    op.X_minVal = minval;

                    // вывод окна при первом подключении
                    ChartForm ch = (ChartForm)op.chart_form;
                    if (ch != null)
                    {
                        ch.fastChart1.SetMinMax(op.minVal, op.maxVal, op.inc, op.X_minVal, op.X_maxVal, ch.fastChart1.Increment_X);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the ini file from the assembly folder. Any line containing // is skipped, and
        /// every other line is split at commas into one flat token list. FORM_BOUNDS is followed by
        /// x, y, width and height. FORMMSG_BOUNDS values are parsed and then discarded. Without a
        /// valid result the form covers the primary screen's working area.
        /// </summary>
        private void OpenIniFile()
        {
            string iniFileName = CommonData.Setting.assemblyFolder + "\\TDA9.ini";

            int form_x = 0, form_y = 0, form_w = 0, form_h = 0;

            if (File.Exists(iniFileName))
            {
                // FORM_BOUNDS
                // 0
                // 
                // 480
                // 272
                // FORMMSG_BOUNDS
                // 0
                // 240
                // 480
                // 272

                ArrayList prm = new ArrayList();
                using (StreamReader sr = new StreamReader(iniFileName, System.Text.Encoding.Default))
                {
                    string strLine;
                    int idx;

                    string text_test = sr.ReadToEnd();

                    // Collapses doubled line breaks, but a run of three becomes two, because
                    // Replace does not rescan its own output.
                    text_test = text_test.Replace("\r\n\r\n", "\r\n");

                    while (text_test.Length > 0)
                    {
                        idx = text_test.IndexOf("\r\n");
                        if (idx >= 0)
                        {
                            strLine = text_test.Substring(0, idx);

                            text_test = text_test.Remove(0, idx + 2);
                        }
                        else
                        {
                            strLine = text_test;
                            text_test = text_test.Remove(0, text_test.Length);
                        }

                        idx = strLine.IndexOf("//");
                        if (idx > -1)
                            continue;

                        // Example: "FORM_BOUNDS,0,0,480,272" gives the tokens FORM_BOUNDS, 0, 0,
                        // 480 and 272. The last one is added when no comma is left.
                        do
                        {
                            idx = strLine.IndexOf(",");
                            if (idx > -1)
                            {
                                prm.Add(strLine.Substring(0, idx));
                                strLine = strLine.Remove(0, idx + 1);
                            }
                            else
                            {
                                prm.Add(strLine);
                            }
                        } while (idx > 0);
                    }
                }

                for (int ii = 0; ii < prm.Count; ii++)
                {
                    // Matches the marker anywhere inside a token. The next four tokens are trimmed
                    // and parsed with int.Parse, which throws on non-numeric text.
                    if (prm[ii].ToString().IndexOf("FORM_BOUNDS") >= 0)
                    {
                        ii++;
                        if (ii < prm.Count)
                            form_x = int.Parse(prm[ii].ToString().Trim());

                        ii++;
                        if (ii < prm.Count)
                            form_y = int.Parse(prm[ii].ToString().Trim());

                        ii++;
                        if (ii < prm.Count)
                            form_w = int.Parse(prm[ii].ToString().Trim());

                        ii++;
                        if (ii < prm.Count)
                            form_h = int.Parse(prm[ii].ToString().Trim());
                    }

                    if (ii < prm.Count && prm[ii].ToString().IndexOf("FORMMSG_BOUNDS") >= 0)
                    {
                        ii++;
                        if (ii < prm.Count)
                        {
                            int error1 = int.Parse(prm[ii].ToString().Trim());
                        }

                        ii++;
                        if (ii < prm.Count)
                        {
                            int error2 = int.Parse(prm[ii].ToString().Trim());
                        }

                        ii++;
                        if (ii < prm.Count)
                        {
                            int error3 = int.Parse(prm[ii].ToString().Trim());
                        }

                        ii++;
                        if (ii < prm.Count)
                        {
                            int error4 = int.Parse(prm[ii].ToString().Trim());
                        }
                    }
                }


            }

            // Example: 0, 0, 480 and 272 are used as they stand, while a width or height of 0 or a
            // negative x or y falls back to the screen working area.
            if (form_w > 0 && form_h > 0 && form_x >= 0 && form_y >= 0)
            {
                Form_Bounds = new Rectangle(form_x, form_y, form_w, form_h);
            }
            else
            {
                Form_Bounds = new System.Drawing.Rectangle(0, 0,
                                                     System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
            }
            Bounds = Form_Bounds;
        }

    }
}
