/*
 * Main form of a PDA tree-list application that builds its user interface in code, wires tree-list
 * events to handlers, and lets the user open and edit scenarios, templates and results from a
 * database. The constructor sets up a shared number and date culture, the toolbar, a separate
 * pop-up window for messages, the tree list and two timers. The handlers keep the per-cycle
 * working state in CommonData.Setting pointed at the cycle that owns the selected tree item.
 * ChangeParamValue does this switch and must run before a handler reads the *ItemEdit fields or
 * ParamValues. Loading goes through CommonData.Setting.StatementParser, and opening a template
 * also opens the configuration linked to it through OpenCfgTemplate.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using FTDI_Device;
using Meter;
using Generator;
using System.IO;
using FastChart;
using System.Data;
using System.Globalization;
using SQLiteEngine;
using TreeListControl_PDA;
using System.Reflection;
using CommonData;
using DataStruct;
using System.Runtime.InteropServices.API;


namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{
        
        #region Объявление переменных
        /// <summary>
        /// Toolbar button indices. idxWindow is used as Btn_Window's insert position and Tag, and
        /// it also sets the size of the local tick-count array in the constructor.
        /// </summary>
        const int idxBTN_ALARM = 9;
        const int idxWindow = 10;
        const int idxBTN_POWER = 11;
        const int idxClose = 12;
        const int cnt_Attr = 11;
        private System.Windows.Forms.ColumnHeader columnHeader1;

        public System.ComponentModel.Container components;
        /// <summary>
        /// Таблица с настройками воздействия
        /// </summary>
        public System.Data.DataSet ds_Template;

        /// <summary>
        /// Таблица с настройками адресов циклов управляющего воздействия
        /// </summary>
        public System.Data.DataSet ds_AddressCycle;

        /// <summary>
        /// Таблица с результатами сценария (опрошенными значениями и проявлениями)
        /// </summary>
        public System.Data.DataSet ds_Res_Scn;

        /// <summary>
        /// Таблица параметров обработки сигналов для cycle и template
        /// </summary>
        public System.Data.DataSet ds_Table_SetResMeasParam;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.ToolBarButton Btn_Start;

        private System.Windows.Forms.ToolBar toolBar1;
        public System.Windows.Forms.TreeListView treeListView1;
        public System.Threading.Thread GeneratorThread;
        public System.Threading.Thread MeasureThread;
        public bool closeGeneratorThread;
        public bool closeMeasureThread;
        public Generator.GenManage GENERATOR;
        public Meter.MeterManage METER;

        public SignalManager SignalManager1;
        private bool bGenerator;
        private int StateStopMeasure;

        WaveLib.SoundManager sound;

        /// <summary>
        /// Root scenario item. GetIdxCurrCycle returns a level-1 item's position among
        /// ScnItem.Items, and that position indexes the parallel arr* lists in CommonData.Setting,
        /// so each child of ScnItem stands for one cycle.
        /// </summary>
        private System.Windows.Forms.TreeListViewItem ScnItem;
        /// <summary>
        /// Items of the cycle now being edited. ChangeParamValue refreshes them through
        /// GetAllEditItems after switching cycles, and the template-open path loads datasets into
        /// them.
        /// </summary>
        private System.Windows.Forms.TreeListViewItem CycleItemEdit;
        private System.Windows.Forms.TreeListViewItem TemplateItemEdit;
        private System.Windows.Forms.TreeListViewItem ResultItemEdit;
        private System.Windows.Forms.TreeListViewItem MeasSignalItemEdit;
        private System.Windows.Forms.TreeListViewItem MeasParamItemEdit;
        private System.Windows.Forms.TreeListViewItem AddressInItemEdit;
        private System.Windows.Forms.TreeListViewItem AddressOutItemEdit;

        private System.Windows.Forms.TreeListViewItem CycleItemRunning;
        private System.Windows.Forms.TreeListViewItem TemplateItemRunning;
        private System.Windows.Forms.TreeListViewItem ResultItemRunning;
        private System.Windows.Forms.TreeListViewItem ResultSignalItemRunning;
        /// <summary>
        /// Created in the constructor, so it is never null when other members use it.
        /// </summary>
        private System.Collections.ArrayList ResultCycleParamItemRunning;


        private System.Windows.Forms.TreeListViewItem AddressInItemRunning;
        private System.Windows.Forms.TreeListViewItem AddressOutItemRunning;


        private bool bUpdateTask;
        #endregion
        private System.Windows.Forms.ToolBarButton Btn_Add;
        private System.Windows.Forms.ToolBarButton Btn_Ins;
        private System.Windows.Forms.ToolBarButton Btn_Del;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        public int tm_power;
        public int tm_power_alarm;

        public long tm_start;
        public string base_msg;

        private System.Collections.ArrayList ListValue_OnOff;
        private System.Collections.ArrayList CycleIdxUsed;
        private System.Collections.Hashtable CycleStartInterval;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.Form FormMsg;
        private Rectangle FormMsg_Bounds;
        private System.Windows.Forms.ToolBarButton toolBarButton2;
        private System.Windows.Forms.ToolBarButton Btn_Service;
        private System.Windows.Forms.ContextMenu Menu_Service;
        private System.Windows.Forms.MenuItem mItem_Copy;
        private System.Windows.Forms.MenuItem mItem_ImpTemplate;

        private System.Windows.Forms.MenuItem mItem_Scn;
        private System.Windows.Forms.MenuItem mItem_Template;
        private System.Windows.Forms.MenuItem mItem_Config;
        private System.Windows.Forms.MenuItem mItem_Result;
        private System.Windows.Forms.ImageList imageList_Main_16x16;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Panel panel_base;
        private System.Windows.Forms.Timer TimerSetNextCycle;
        private System.Windows.Forms.Timer TimerStopMeasure;
        private System.Windows.Forms.ToolBarButton Btn_Alarm;
        private System.Windows.Forms.MenuItem menuItem_Rotate;
        private System.Windows.Forms.ToolBarButton Btn_Close;
        private System.Windows.Forms.ImageList imageList_Main_24x24;
        private System.Windows.Forms.ContextMenu Menu_Alarm;
        private System.Windows.Forms.MenuItem MenuItem_AlarmDAC;
        private System.Windows.Forms.MenuItem MenuItem_AlarmADC;
        private System.Windows.Forms.ContextMenu Menu_Window;
        private System.Windows.Forms.ToolBarButton Btn_Window;
        private Rectangle Form_Bounds;
        private System.Windows.Forms.ToolBarButton Btn_Power;
        private System.Windows.Forms.ToolBarButton toolBarButton6;
        private object batt_form;
        private System.Windows.Forms.Panel panel_Msg;
        public System.Windows.Forms.PictureBox pictureBox_Close;
        private System.Windows.Forms.TextBox Msg;
        private System.Windows.Forms.Label Caption;
        private bool pr_check_pwr;
        private int iStartTimer;

        #region таймеры разных функций 
        /// <summary>
        /// Starts true.
        /// </summary>
        private bool bSaveScn = true;
        int[] tm = new int[10];
        public int StorePage = 6000;
        int Symbol_Width = 10;
        public int[] deb = new int[10];
        #endregion

        /// <summary>
        /// Background colours filled by position in the constructor, so insertion order gives each
        /// entry its meaning.
        /// </summary>
        private System.Collections.ArrayList ColorItem;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        int OrderChartForm = 0;
        private System.Windows.Forms.ToolBarButton Btn_PasStart;
        public static IntPtr TDA9UniqueMapping;
        private System.Windows.Forms.ToolBarButton Btn_Prt;
        public bool bAlreadyExists;
        public bool bLoadProfile;

        public Form1()
        {
            bLoadProfile = false;
            bAlreadyExists = false;

            // d stores Environment.TickCount at six stages of construction (d[0] to d[5]). The
            // array has idxWindow = 10 slots.
            int[] d = new int[idxWindow];
            d[0] = Environment.TickCount;
            // 16 colours are added in a fixed order. Any code that reads ColorItem by index
            // depends on this order.
            this.ColorItem = new System.Collections.ArrayList();
            ColorItem.Add(Color.LightGray); //кривая
            ColorItem.Add(Color.LightGray); //цикл
            ColorItem.Add(Color.LightSalmon); //блок
            //Цвета фона расчитанных параметров (блок)
            ColorItem.Add(System.Drawing.Color.BlanchedAlmond);

            //Цвета фона рассчитанных параметров (цикл)
            ColorItem.Add(System.Drawing.Color.Lavender);

            ColorItem.Add(System.Drawing.Color.MintCream);
            ColorItem.Add(System.Drawing.Color.LightYellow);

            //Цвета фона параметров сигнала (цикл)
            ColorItem.Add(System.Drawing.Color.White);

            //Цвета фона параметров сигнала (цикл)
            ColorItem.Add(System.Drawing.Color.White);

            ColorItem.Add(System.Drawing.Color.White);
            ColorItem.Add(System.Drawing.Color.White);
            ColorItem.Add(System.Drawing.Color.White);
            ColorItem.Add(System.Drawing.Color.White);
            ColorItem.Add(System.Drawing.Color.White);
            ColorItem.Add(System.Drawing.Color.White);
            ColorItem.Add(System.Drawing.Color.White);

            OrderChartForm = 0;


            // Must run before InitializeComponent, because SmallIconSize, Font and TreeListWidth
            // are read from Resolution right after it.
            Resolution.Inizialization();

            #region Инициализация региональных настроек
            // One shared culture stored in CommonData.Setting. It starts from en-US and then has
            // its separators and patterns replaced. For example, with group separator "" and 2
            // decimal digits, 1234.5 formatted with "N" gives "1234.50".
            CommonData.Setting.cultureRus = new CultureInfo("en-US", true);

            //Разделитель в дате
            CommonData.Setting.cultureRus.DateTimeFormat.DateSeparator = @".";

            //Разделитель во времени
            CommonData.Setting.cultureRus.DateTimeFormat.TimeSeparator = @":";


            //Знак разделения числа на дробную и целую части.
            CommonData.Setting.cultureRus.NumberFormat.NumberDecimalSeparator = ".";

            //Количество дробных цифр
            CommonData.Setting.cultureRus.NumberFormat.NumberDecimalDigits = 2;

            //Строка, которая является разделителем групп цифр чисел.
            CommonData.Setting.cultureRus.NumberFormat.NumberGroupSeparator = "";

            // Long and short date patterns are both year.month.day with dots, so dates read the
            // same in either form. Times use 24-hour hours.
            CommonData.Setting.cultureRus.DateTimeFormat.LongDatePattern = "yyyy.MM.dd";
            CommonData.Setting.cultureRus.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            CommonData.Setting.cultureRus.DateTimeFormat.ShortDatePattern = "yyyy.MM.dd";
            CommonData.Setting.cultureRus.DateTimeFormat.ShortTimePattern = "HH:mm";

            #endregion

            d[1] = Environment.TickCount;


            // Creates the designer controls (toolBar1, panel_base, panel_Msg, menus, image lists),
            // so it must come before any of them is used below.
            InitializeComponent();

            d[2] = Environment.TickCount;


            // Picks the toolbar image list to match the icon size: a width of 24 selects the 24x24
            // list, and any other width selects the 16x16 list.
            if (Resolution.SmallIconSize.Width == 24)
            {
                toolBar1.ImageList = this.imageList_Main_24x24;
            }
            else
            {
                toolBar1.ImageList = this.imageList_Main_16x16;
            }

            this.Font = Resolution.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi; ;


            #region Папка, где расположена программа
                // CodeBase is a URI, so GetDirectoryName leaves a "file:\" prefix. Removing its 6
                // characters turns "file:\Program Files\App" into "\Program Files\App".
                CommonData.Setting.assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
                if (CommonData.Setting.assemblyFolder.IndexOf(@"file:\") == 0)
                {
                    CommonData.Setting.assemblyFolder = CommonData.Setting.assemblyFolder.Remove(0, 6);
                }
            #endregion

            // Runs before FormMsg_Bounds is read below. The zero checks that follow give default
            // coordinates if no position was set.
            OpenIniFile();

            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.ControlBox = true;
            this.IsMdiContainer = true;
            this.WindowState = FormWindowState.Normal;
            this.FormBorderStyle = FormBorderStyle.Sizable;

            this.Resize += new System.EventHandler(this.Form1_Resize);

            menuItem5.Enabled = true; //меню помощь
            menuItem_Rotate.Visible = false;

            //Создали окно для сообщений
            FormMsg = new Form();

            // panel_Msg is moved to the origin and then reparented into FormMsg, which is given
            // exactly the panel's size.
            panel_Msg.Bounds = new Rectangle(0, 0, panel_Msg.Width, panel_Msg.Height);
            panel_Msg.Visible = true;
            int Mx = FormMsg_Bounds.X;
            int My = FormMsg_Bounds.Y;
            // Each axis falls back on its own: a stored position (0,120) becomes (400,120), and
            // (0,0) becomes (400,300).
            if (Mx == 0)
            {
                Mx = 400;
            }
            if (My == 0)
            {
                My = 300;
            }

            FormMsg.Bounds = new Rectangle(Mx, My, panel_Msg.Width, panel_Msg.Height);
            // FormMsg.Tag is the bool that FormMsg_FormClosing checks. While it is false, closing
            // the window only hides it.
            FormMsg.Tag = false;
            FormMsg.Visible = false;

            panel_Msg.Parent = FormMsg;

            FormMsg.TopMost = true;
            FormMsg.FormBorderStyle = FormBorderStyle.FixedDialog;

            FormMsg.FormClosing += new FormClosingEventHandler(this.FormMsg_FormClosing);
            FormMsg.MaximizeBox = false;
            FormMsg.MinimizeBox = false;

            pictureBox_Close.Visible = false;
            Caption.Visible = false;


            //пункт меню "Окно"
            Menu_Window = new ContextMenu();
            Btn_Window = new ToolBarButton();
            Btn_Window.DropDownMenu = Menu_Window;
            Btn_Window.ImageIndex = 20;
            Btn_Window.Style = ToolBarButtonStyle.DropDownButton;
            Btn_Window.Tag = idxWindow;
            toolBar1.Buttons.Insert(idxWindow, Btn_Window);


            Point pt_treelist = new Point(0, 0);
            APIsUser32.GetSystemMetrics(APIsEnums.SystemMetricsCodes.SM_CYMENUSIZE);

            //Создание дерева объектов в левой части программы
            Size size_treelist = new Size(Resolution.TreeListWidth, this.panel_base.ClientSize.Height);
            d[3] = Environment.TickCount;


            // The tree list is hosted in panel_base at (0,0). Its width is
            // Resolution.TreeListWidth and its height is the panel's client height.
            treeListView1 = new TreeListView(panel_base, size_treelist, pt_treelist);
            d[4] = Environment.TickCount;


            treeListView1.HeaderStyle = ColumnHeaderStyle.None; //Убираем заголовок (шапку имена колон, размер курсора мышки)
            treeListView1.Name = "treeListView1";
            treeListView1.ShowPlusMinus = true;
            treeListView1.TabIndex = 0;


            // Editing, double-click, open/save, selection and result-view events of the tree list
            // are all routed to Form1 handlers, several of which appear below.
            treeListView1.SubItemEndEditing += new System.Windows.Forms.SubItemEndEditingEventHandler(this.treeListView1_SubItemEndEditing);
            treeListView1.SubItemBeginEditing += new System.Windows.Forms.SubItemEventHandler(this.treeListView1_SubItemBeginEditing);
            treeListView1.DblClicked += new System.Windows.Forms.SubItemEventHandler(this.treeListView1_DblClicked);

            //пользователь выбрал пункт сохранения БД как ...
            treeListView1.MenuSaveAsClicked += new System.Windows.Forms.MenuClickEventHandler(this.treeListView1_MenuSaveAsClicked);
            treeListView1.MenuSaveCfgAsClicked += new System.Windows.Forms.MenuClickEventHandler(this.treeListView1_MenuSaveCfgAsClicked);

            treeListView1.MenuOpenClicked += new System.Windows.Forms.MenuClickEventHandler(this.treeListView1_MenuOpenClicked);
            treeListView1.MenuOpenCfgClicked += new System.Windows.Forms.MenuClickEventHandler(this.treeListView1_MenuOpenCfgClicked);

            treeListView1.ItemSelected += new System.Windows.Forms.ItemEventHandler(this.treeListView1_ItemSelected);
            treeListView1.BeforeViewResult += new System.Windows.Forms.BeforeViewResultEventHandler(this.treeListView1_BeforeViewResult);
            treeListView1.MenuOpenResultClicked += new System.Windows.Forms.MenuClickEventHandler(this.treeListView1_MenuOpenResultClicked);
            treeListView1.MaskOpenChangeClicked += new System.Windows.Forms.MaskClickEventHandler(this.treeListView1_MaskOpenChangeClicked);
            treeListView1.GenLevelsChangeClicked += new System.Windows.Forms.GenLevelsClickEventHandler(this.treeListView1_GenLevelsChangeClicked);
            // A single column whose width is the client width minus the vertical scrollbar width,
            // so the column still fits when the scrollbar appears.
            columnHeader1 = new ColumnHeader();

            //1. Добавление колонки
            treeListView1.Columns.Add(columnHeader1);

            //2. Убирают шапку (Name (название столбца)|индексы/курсор мышки размер)
            treeListView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;

            columnHeader1.Text = "Name";
            columnHeader1.Width = treeListView1.ClientSize.Width - APIsUser32.GetSystemMetrics(APIsEnums.SystemMetricsCodes.SM_CXVSCROLL); ;


            panel_base.Controls.Add(treeListView1);
            // These initialisers run after the tree list is placed in the panel and before the
            // power devices are listed.
            CommonData.Setting.Init();
            CommonData.DTMF_Modem.Init();
            GetAnalyzerSettings();

            FT_Common.InitPower(); //Наполняем списков какие можем заюзать FTDI устройств

            //Pos(x,y),  Size(width,height)
            panel_base.Bounds = new Rectangle(0, 0, size_treelist.Width + 1, this.ClientSize.Height);
            panel_base.Dock = DockStyle.Left;

            // TimerSetNextCycle ticks every 100 ms but is not enabled here.
            TimerSetNextCycle = new System.Windows.Forms.Timer();
            TimerSetNextCycle.Tick += new EventHandler(this.TimerSetNextCycle_Tick);

            TimerSetNextCycle.Interval = 100;

            // TimerStopMeasure starts disabled with a 200 ms interval, and its state counter
            // StateStopMeasure starts at 0.
            TimerStopMeasure = new System.Windows.Forms.Timer();
            TimerStopMeasure.Enabled = false;
            StateStopMeasure = 0;
            TimerStopMeasure.Tick += new EventHandler(this.TimerStopMeasure_Tick);
            TimerStopMeasure.Interval = 200;

            ResultCycleParamItemRunning = new ArrayList();
            d[5] = Environment.TickCount;

        }



        /// <summary>
        /// When Tag is true the close goes ahead. Otherwise the close is cancelled and the window
        /// is only hidden, so the same FormMsg instance stays available for later messages.
        /// </summary>
        private void FormMsg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if ((bool)FormMsg.Tag)
            {
                e.Cancel = false;
                return;
            }
            FormMsg.Visible = false;
            e.Cancel = true;

        }




        /// <summary>
        /// Reads parameter 17 of the current cycle as an integer, using 0 if that parameter is
        /// absent, and passes it to the mask dialog. int.Parse throws if curVal is not an integer
        /// string.
        /// </summary>
        void treeListView1_MaskOpenChangeClicked(object sender, MaskEventArgs e)
        {
            int pr_DecOct = 0;
            if (CommonData.Setting.ParamValues[17] != null)
            {
                pr_DecOct = int.Parse(((TDataEx)CommonData.Setting.ParamValues[17]).curVal.ToString());
            }

            MaskChangeForm frm = new MaskChangeForm(e.d, pr_DecOct);

            if (frm.ShowDialog() == DialogResult.Yes)
            {
                // Нужно перерисовать

                string keyChart = CommonData.Setting.curParamValues.ToString() + "_" + e.d.id_Signal.ToString() + "_" + e.d.id_measParam.ToString();
                if (CommonData.Setting.ChartForms.ContainsKey(keyChart))
                {
                    ChartForm curChartForm = (ChartForm)CommonData.Setting.ChartForms[keyChart];
                    curChartForm.UpdateMaskOnChart();
                    curChartForm.fastChart1.RepaintDrawRegion();
                    curChartForm.BringToFront();
                }
            }

        }


        /// <summary>
        /// Opens the generator-levels dialog on e.d. On Yes, that object is stored back as the
        /// item's Tag, so the item holds what the dialog edited.
        /// </summary>
        void treeListView1_GenLevelsChangeClicked(object sender, GenLevelsArgs e)
        {
            GenLevelsEdit frm = new GenLevelsEdit(e.d);
            if (frm.ShowDialog() == DialogResult.Yes)
            {
                e.Item.Tag = e.d;
            }


        }


        /// <summary>
        /// First switches the shared state to the item's cycle. The value left in AccessEditing
        /// then depends on the branch taken. Items whose parent is tagged with the result table
        /// keep 0. A template item gets -1, and other items get 0. For parameter 17 with an unsaved
        /// template, Yes saves the scenario, Cancel keeps 0 and returns, and No carries on. If no
        /// scenario is running, the value is finally set to 1, which overrides the -1. Every Tag
        /// read here must be a TDataEx, or the cast throws.
        /// </summary>
        private void treeListView1_SubItemBeginEditing(object sender, SubItemEventArgs e)
        {
            ChangeParamValue(e.Item);
            e.AccessEditing = 0;
            //Нельзя менять нижние наборы параметров (для разности)
            if (e.Item.Parent != null)
                if (((TDataEx)e.Item.Parent.Tag).id_Parent == (int)CommonData.IdTablesDB.ID_TABLE_RESULT)
                {
                    return;
                }

            if (((TDataEx)e.Item.Tag).id_Param == (int)CommonData.IdTablesDB.ID_TEMPLATE)
            {
                e.AccessEditing = -1;
            }
            else
            {
                e.AccessEditing = 0;
            }

            if (((TDataEx)e.Item.Tag).id_Param == 17)
            {
                if (CommonData.Setting.bUpdateTemplate.State)
                {
                    DialogResult ss = MessageBox.Show("Шаблон изменен. Сохранить?", "Внимание", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    if (ss == DialogResult.Yes)
                    {
                        SaveScnToDataBase();
                    }
                    else if (ss == DialogResult.Cancel)
                    {
                        e.AccessEditing = 0;
                        return;
                    }
                }
            }

            if (!CommonData.Setting.bStartScn)
            {
                e.AccessEditing = 1;
            }
        }

        /// <summary>
        /// Only the tree list's height tracks the form. Its width stays Resolution.TreeListWidth.
        /// </summary>
        private void Form1_Resize(object sender, System.EventArgs e)
        {
            treeListView1.Bounds = new System.Drawing.Rectangle(0, 0, Resolution.TreeListWidth, panel_base.Height);
        }

        /// <summary>
        /// DoEvents lets the message window and wait cursor paint before the slow database load.
        /// e.IsScn chooses between loading a whole scenario result and loading one cycle result.
        /// </summary>
        void treeListView1_MenuOpenResultClicked(object sender, System.Windows.Forms.MenuEventArgs e)
        {
            ShowMessage("Идет загрузка результатов...", "Внимание!");
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            treeListView1.BeginUpdate();

            if (e.IsScn)
            {
                GetResult_ScnFromDB(e.ID_Result, e.ID_Scn);
            }
            else
            {
                GetResult_CycleFromDB(e.ID_Result);
            }

            // Scrolls back to the first item, so the tree must hold at least one item after
            // loading.
            treeListView1.Items[0].EnsureVisible();
            treeListView1.EndUpdate();
            Cursor.Current = Cursors.Default;
            FormMsg.Visible = false;
        }

        /// <summary>
        /// Fills the event's DataSet by reference through the out parameter, so the tree list
        /// receives the rows directly.
        /// </summary>
        void treeListView1_BeforeViewResult(object sender, System.Windows.Forms.BeforeViewResultEventArgs e)
        {
            PrepareBeforeViewResult(out e.ds, e.IsScnResult, e.id_Res_Scn, e.numCycle);
        }

        /// <summary>
        /// Always returns a new DataSet. For scenarios it holds every scenario result joined with
        /// its scenario, newest start first. Otherwise it holds the cycle-result rows for one run
        /// and cycle number, in repeat order. For example, id_Res_Scn 7 and numCycle 3 select
        /// ID_RES_SCN=7 AND NUM_CYCLE=3.
        /// </summary>
        private void PrepareBeforeViewResult(out DataSet ds, bool IsScn, int id_Res_Scn, int numCycle)
        {
            ds = new DataSet();

            string tableName = "TABLE_RES_SCN";
            string sSQL = @"Select TABLE_RES_SCN.ID_RES_SCN, TABLE_RES_SCN.ID_SCN, TABLE_RES_SCN.DATETIME_START,TABLE_SCN.NAME,TABLE_SCN.LASTUPDATES,TABLE_SCN.PROTECT " +
                            @" FROM TABLE_RES_SCN,TABLE_SCN WHERE TABLE_RES_SCN.ID_SCN=TABLE_SCN.ID_SCN " +
                            @" ORDER BY TABLE_RES_SCN.DATETIME_START DESC";
            if (!IsScn)
            {
                tableName = "TABLE_RES_CYCLE";
                sSQL = "Select * FROM TABLE_RES_CYCLE WHERE TABLE_RES_CYCLE.ID_RES_SCN=" + id_Res_Scn.ToString() + " AND TABLE_RES_CYCLE.NUM_CYCLE=" + numCycle.ToString() + " ORDER BY NUM_CYCLE_REPEAT ASC";
            }
            CommonData.Setting.StatementParser.ReturnResults(sSQL, ref ds, tableName);
        }




        /// <summary>
        /// The configuration is reopened only when the selection moves to a different cycle.
        /// TemplateItemEdit has already been refreshed by ChangeParamValue, and charts are cleared
        /// only while no scenario is running.
        /// </summary>
        private void treeListView1_ItemSelected(object sender, System.Windows.Forms.ItemEventArgs e)
        {
            if (ChangeParamValue(e.Item))
            {
                OpenCfgTemplate(Convert.ToInt32(((TDataEx)TemplateItemEdit.Tag).id_curVal), !CommonData.Setting.bStartScn, CommonData.Setting.curParamValues);
                treeListView1.Focus();
            }




        }

        /// <summary>
        /// Returns false when the item is the root, when it is not found under ScnItem, when no
        /// cycles are loaded, or when it belongs to the current cycle. Otherwise it points every
        /// working reference in CommonData.Setting at the same index in its arr* list, so those
        /// lists must have the same length and order as ScnItem's children. For example, selecting
        /// a level-3 item under the second cycle while curParamValues is 0 switches everything to
        /// index 1 and returns true. Selecting it again returns false.
        /// </summary>
        private bool ChangeParamValue(TreeListViewItem item)
        {
            int iidx_CurrCycle = GetIdxCurrCycle(item);
            if (iidx_CurrCycle < 0)
                return false;

            bool ret = false;
            if ((CommonData.Setting.arrParamValues.Count > 0) && (CommonData.Setting.curParamValues != iidx_CurrCycle))
            {
                CommonData.Setting.curParamValues = iidx_CurrCycle;
                CommonData.Setting.ParamValues = (Hashtable)CommonData.Setting.arrParamValues[CommonData.Setting.curParamValues];
                CommonData.Setting.MeasParamValues = (Hashtable)CommonData.Setting.arrMeasParamValues[CommonData.Setting.curParamValues];

                CommonData.Setting.bUpdateTemplate = (CommonData.UpdateState)CommonData.Setting.arrbUpdateTemplate[CommonData.Setting.curParamValues];
                CommonData.Setting.bUpdateResult = (CommonData.UpdateState)CommonData.Setting.arrbUpdateResult[CommonData.Setting.curParamValues];

                CommonData.Setting.SignalValues = (ArrayList)CommonData.Setting.arrSignalValues[CommonData.Setting.curParamValues];
                CommonData.Setting.ResultValues = (ArrayList)CommonData.Setting.arrResultValues[CommonData.Setting.curParamValues];

                CommonData.Setting.Signals = (ArrayList)CommonData.Setting.arrSignals[CommonData.Setting.curParamValues];
                CommonData.Setting.VisibleMeasParam = (ArrayList)CommonData.Setting.arrVisibleMeasParam[CommonData.Setting.curParamValues];

                GetAllEditItems(CommonData.Setting.curParamValues);
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// Walks up to the item's level-1 ancestor and returns its position under ScnItem. A
        /// level-0 item gives -1, and so does an ancestor that is not among ScnItem.Items.
        /// </summary>
        public int GetIdxCurrCycle(TreeListViewItem curItem)
        {
            if (curItem.Level < 1) return -1;
            while (curItem.Level > 1)
                curItem = curItem.Parent;
            return ScnItem.Items.GetIndexOf(curItem);
        }



        void treeListView1_MenuOpenClicked(object sender, System.Windows.Forms.MenuEventArgs e)
        {
            ShowMessage("Идет обновление интерфейса...", "Внимание!");
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            // The result is reported as successful before loading starts. For id_Param values
            // other than scenario and template, only the message is shown and then hidden.
            e.IsOk = true;
            if (e.d.id_Param == (int)CommonData.IdTablesDB.ID_SCN)
            {
                treeListView1.BeginUpdate();

                GetScnFromDB(e.ID_Result);

                treeListView1.EndUpdate();


            }

            else if (e.d.id_Param == (int)CommonData.IdTablesDB.ID_TEMPLATE)
            {
                // Clears the template parameter values (at level 1), loads the parameters of the
                // chosen template, and records its id on the tree item's data.
                ClearTemplateParamValues(1);
                GetTemplateCycleParam(e.ID_Result);
                e.d.id_curVal = e.ID_Result;

                treeListView1.BeginUpdate();
                
                // Set to null so that the signal-processing parameters are loaded again for the
                // new template.
                ds_Table_SetResMeasParam = null; //загрузку еще не проводили
                int pr_DecOct = 0;
                if (CommonData.Setting.ParamValues[17] != null)
                {
                    pr_DecOct = int.Parse(((TDataEx)CommonData.Setting.ParamValues[17]).curVal.ToString());
                }
                OpenDataset((int)CommonData.IdTablesDB.ID_TEMPLATE, pr_DecOct, TemplateItemEdit);

                // Parameter 17 is read again after the template dataset is opened, so the address
                // and result datasets use the value that loading the template put into
                // ParamValues.
                if (CommonData.Setting.ParamValues[17] != null)
                {
                    pr_DecOct = int.Parse(((TDataEx)CommonData.Setting.ParamValues[17]).curVal.ToString());
                }

                //Закачка в реакцию
                OpenDataset((int)CommonData.IdTablesDB.ID_ADDRESSOUTCYCLE, pr_DecOct, AddressOutItemEdit);
                //Закачка в реакцию
                OpenDataset((int)CommonData.IdTablesDB.ID_ADDRESSINCYCLE, pr_DecOct, AddressInItemEdit);
                //Результат
                OpenDataset((int)CommonData.IdTablesDB.ID_TABLE_RESULT, pr_DecOct, ResultItemEdit);
                treeListView1.EndUpdate();
                // The freshly loaded template and results are marked unchanged, and the scenario
                // is marked updated. The linked configuration is then opened with its charts
                // cleared.
                CommonData.Setting.bUpdateTemplate.State = false;
                CommonData.Setting.bUpdateResult.State = false;
                CommonData.Setting.bUpdateScn = true;


                OpenCfgTemplate((int)e.ID_Result, true, CommonData.Setting.curParamValues);


            }

            Cursor.Current = Cursors.Default;
            FormMsg.Visible = false;
        }

        /// <summary>
        /// Looks up the template row and returns at once, with no chart update, if it does not
        /// exist. A positive ID_CONFIG is opened through the same handler as the menu command,
        /// using a synthetic MenuEventArgs that carries clearCharts and the cycle position. With
        /// ID_CONFIG 0 or below, the chart windows are only refreshed, and only when parameter 17
        /// is present.
        /// </summary>
        void OpenCfgTemplate(int id_template, bool clearCharts, int idx_CurrPos)
        {
            DataSet Ex_ds = new DataSet();
            string SelExp = " SELECT * FROM Table_TEMPLATE WHERE ID_TEMPLATE=" + id_template.ToString();
            CommonData.Setting.StatementParser.ReturnResults(SelExp, ref Ex_ds, @"Table_TEMPLATE");
            int Id_config = 0;
            if (Ex_ds.Tables["Table_TEMPLATE"].Rows.Count == 0)
            {
                return;
            }
            Id_config = int.Parse(Ex_ds.Tables["Table_TEMPLATE"].Rows[0]["ID_CONFIG"].ToString());
            if (Id_config > 0)
            {
                MenuEventArgs e1 = new MenuEventArgs();
                e1.ID_Result = Id_config;
                e1.clearCharts = clearCharts;
                e1.idx_CurrPos = idx_CurrPos;
                treeListView1_MenuOpenCfgClicked(this, e1);
            }
            else
            {
                if (CommonData.Setting.ParamValues[17] != null)
                {
                    //Обновление шаблона - обновляем интерфейс
                    Update_chart_forms();
                }
            }
        }





    }
}
