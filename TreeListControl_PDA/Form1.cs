/*
 * Builds the main window of a Windows CE program: a tree of scenario, cycle and template items,
 * with a toolbar, service menus and chart windows. The constructor first sets the shared number
 * and date format. It then picks icons and layout from the screen size and orientation, rebuilds
 * the toolbar with a window drop-down button, creates the tree and wires its events. Last, it runs
 * device, modem and power setup and creates two UI timers. Tree events go through
 * ChangeParamValue, which points the static Setting collections at the cycle under the selected
 * item; the load, edit and view handlers then work on those collections. Templates and results
 * come from SQLite through SELECT strings built in code, and a loaded template opens its
 * configuration through the same handler as the open-configuration menu.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;
using FTDI_Device;
using Generator;
using Meter;
using System.IO;
using System.Reflection;
using API = System.Runtime.InteropServices.API;
using System.Threading;
using CommonData;
using Microsoft.WindowsCE.Forms;

using UpDownSpinEdit;

using WaveLib;

namespace TreeListControl_PDA {
    public partial class Form1 : Form {
        private ColumnHeader columnHeader1;
        public Container components;
        public DataSet ds_Template;
        public DataSet ds_AddressCycle;
        public DataSet ds_Res_Scn;
        public DataSet ds_Table_SetResMeasParam;
        MainMenu mainMenu1;
        ToolBarButton Btn_Start;
       
        private ToolBar toolBar1;
        public TreeListView treeListView1;
        public Thread GeneratorThread;
        public Thread MeasureThread;
        public bool closeGeneratorThread = false;
        public bool closeMeasureThread = false;
        public GenManage GENERATOR = null;
        public MeterManage METER = null;
        /// <summary>
        /// Створення об'єкту для роботи із процесорами
        /// </summary>
        public SignalManager SignalManager1;
        /// <summary>
        /// Besides being a toolbar position, idxWindow (10) sets the length of the tm and deb
        /// arrays and of the constructor's local d array, and is the starting Symbol_Width, so
        /// changing it changes all of these.
        /// </summary>
        private const int idxBTN_ALARM = 9;
        private const int idxWindow = 10;
        private const int idxBTN_POWER = 11;
        private const int idxClose = 12;
        private const int cnt_Attr = 11;
        private bool bGenerator = false;
        private int StateStopMeasure;
        SoundManager sound = null;

        /// <summary>
        /// Root scenario item whose direct children are the cycles; GetIdxCurrCycle returns a
        /// position in ScnItem.Items, and that position is used as the cycle index into the
        /// Setting.arr* lists.
        /// </summary>
        TreeListViewItem ScnItem;
        TreeListViewItem CycleItemEdit;
        TreeListViewItem TemplateItemEdit;
        TreeListViewItem ResultItemEdit;
        TreeListViewItem MeasSignalItemEdit;
        TreeListViewItem MeasParamItemEdit;
        TreeListViewItem AddressInItemEdit;
        TreeListViewItem AddressOutItemEdit;

        TreeListViewItem CycleItemRunning;
        TreeListViewItem TemplateItemRunning;
        TreeListViewItem ResultItemRunning;
        TreeListViewItem ResultSignalItemRunning;
        ArrayList ResultCycleParamItemRunning;
        TreeListViewItem AddressInItemRunning;
        TreeListViewItem AddressOutItemRunning;

        bool bSaveScn = true;
        bool bUpdateTask;
        private ToolBarButton Btn_Add;
        private ToolBarButton Btn_Ins;
        private ToolBarButton Btn_Del;
        private ToolBarButton toolBarButton1;
        public int tm_power = 0;
        public int tm_power_alarm = 0;
        public long tm_start;
        public string base_msg;
        private int[] tm = new int[idxWindow];
        private ArrayList ListValue_OnOff = null;
        private ArrayList CycleIdxUsed = null;
        private Hashtable CycleStartInterval = null;
        /// <summary>
        /// Starts at 6000 but the constructor overwrites it with the store page count that
        /// GetSystemMemoryDivision reports, before the division is changed.
        /// </summary>
        public int StorePage = 6000;
        private MenuItem menuItem5;
        private MenuItem menuItem6;
        private InputPanel inputPanel1;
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

        private Panel panel_base;
        private System.Windows.Forms.Timer TimerSetNextCycle;
        private System.Windows.Forms.Timer TimerStopMeasure;
        private ToolBarButton Btn_Alarm;
        private System.Windows.Forms.MenuItem menuItem_Rotate;
        private System.Windows.Forms.ToolBarButton Btn_Close;
        private System.Windows.Forms.ImageList imageList_Main_24x24;
        /// <summary>
        /// Starts equal to idxWindow, that is 10.
        /// </summary>
        private int Symbol_Width = idxWindow;
        private System.Windows.Forms.ContextMenu Menu_Alarm;
        private System.Windows.Forms.MenuItem MenuItem_AlarmDAC;
        private System.Windows.Forms.MenuItem MenuItem_AlarmADC;
        private System.Windows.Forms.ContextMenu Menu_Window;
        private System.Windows.Forms.ToolBarButton Btn_Window;
        private Rectangle Form_Bounds;
        private System.Windows.Forms.ToolBarButton Btn_Power;
        private System.Windows.Forms.ToolBarButton toolBarButton6;
        private object batt_form = null;
        private System.Windows.Forms.Panel panel_Msg;
        public System.Windows.Forms.PictureBox pictureBox_Close;
        private System.Windows.Forms.TextBox Msg;
        private System.Windows.Forms.Label Caption;
        private bool pr_check_pwr = false;
        private int iStartTimer;
        private ArrayList ColorItem;
        private MenuItem menuItem3;
        private MenuItem menuItem4;
        private int OrderChartForm = 0;
        private ToolBarButton Btn_PasStart;
        public static IntPtr TDA9UniqueMapping;
        private ToolBarButton Btn_Prt;
        public bool bAlreadyExists = false;
        public bool bLoadProfile = false;

        public int[] deb = new int[idxWindow];
        /*************************************************/

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool GetSystemMemoryDivision(ref int lpdwStorePages, ref int lpdwRamPages, ref int lpdwPageSize);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool SetSystemMemoryDivision(int dwStorePages);

        /*************************************************/

        public Form1() {
            int[] d = new int[idxWindow];

            d[0] = Environment.TickCount;

            // Palette read by position; the trailing comments give the index of each of the first
            // seven entries, and positions 7 through 14 are all White.
            ColorItem = new ArrayList();
            ColorItem.Add(Color.LightGray); // 0
            ColorItem.Add(Color.LightGray); // 1
            ColorItem.Add(Color.LightSalmon); // 2
            ColorItem.Add(Color.BlanchedAlmond); //3
            ColorItem.Add(Color.Lavender); //4
            ColorItem.Add(Color.MintCream); //5
            ColorItem.Add(Color.LightYellow); //6
            ColorItem.Add(Color.White);
            ColorItem.Add(Color.White);
            ColorItem.Add(Color.White);
            ColorItem.Add(Color.White);
            ColorItem.Add(Color.White);
            ColorItem.Add(Color.White);
            ColorItem.Add(Color.White);
            ColorItem.Add(Color.White);

            API.Resolution.Inizialization();
            // The culture starts from en-US and is then overridden. Dates come out year first, as
            // yyyy.MM.dd, and times as HH:mm:ss. Numbers use a dot decimal point, two decimals and
            // no group separator, so 1234.5 formatted with "N" gives "1234.50".
            Setting.cultureRus = new System.Globalization.CultureInfo("en-US", true);
            Setting.cultureRus.DateTimeFormat.DateSeparator = ".";
            Setting.cultureRus.DateTimeFormat.TimeSeparator = ":";
            Setting.cultureRus.NumberFormat.NumberDecimalSeparator = ".";
            Setting.cultureRus.NumberFormat.NumberDecimalDigits = 2;
            Setting.cultureRus.NumberFormat.NumberGroupSeparator = "";
            Setting.cultureRus.DateTimeFormat.LongDatePattern = "yyyy.MM.dd";
            Setting.cultureRus.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            Setting.cultureRus.DateTimeFormat.ShortDatePattern = "yyyy.MM.dd";
            Setting.cultureRus.DateTimeFormat.ShortTimePattern = "HH:mm";

            d[1] = Environment.TickCount;

            // Must run before the toolbar, menus and panel_base are touched below, since those
            // fields are created here.
            InitializeComponent();

            d[2] = Environment.TickCount;

            // Uses the 24x24 image set when the system small icon is 24 pixels wide, and the 16x16
            // set in every other case.
            if (API.Resolution.SmallIconSize.Width == 24) toolBar1.ImageList = imageList_Main_24x24;
            else toolBar1.ImageList = imageList_Main_16x16;

            this.Font = API.Resolution.Font;
            this.AutoScaleDimensions = new SizeF(96F,96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;

            // CodeBase is a URI, whose local path gives the real folder: "file:///opt/TDA/TDA9.exe"
            // gives "/opt/TDA".
            Setting.assemblyFolder =Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            // If the path still begins with the six characters file:\, they are cut off, so
            // "file:\Program Files\App" becomes "\Program Files\App".
            if (Setting.assemblyFolder.IndexOf(@"file:\") == 0) Setting.assemblyFolder = Setting.assemblyFolder.Remove(0, 6);

            this.menuItem5.Enabled = false;

            this.Bounds = new Rectangle(0, 0, Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height);
            this.WindowState = FormWindowState.Maximized;

            inputPanel1 = new InputPanel();
            inputPanel1.EnabledChanged += new EventHandler(inputPanel1_EnabledChanged);


            // In landscape, the tree panel is docked left at TreeListWidth so the rest of the
            // screen is left for chart windows, and screens taller than 400 pixels get three chart
            // forms. In portrait, the panel fills the client area. In each case the rotate menu
            // text offers the other orientation.
            if (!API.Resolution.bScreenPortrait) {
                if (API.Resolution.szScreen.Height > 400) {
                    Setting.cnt_chart_forms = 3;
                }

                this.panel_base.Dock = DockStyle.Left;

                this.panel_base.Bounds = new Rectangle(0, 0, API.Resolution.TreeListWidth, ClientSize.Height);

                menuItem_Rotate.Text = "Разворот экрана вертикально";
            }else{
                this.panel_base.Dock = DockStyle.Fill;
                this.panel_base.BringToFront();
                this.panel_base.Bounds = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);

                menuItem_Rotate.Text = "Разворот экрана горизонтально";
            }

            int StorePages = 0, RamPages = 0, PageSize = 0;

            // The current store page count is kept in StorePage before the object store is set to
            // 2400 pages.
            GetSystemMemoryDivision(ref StorePages, ref RamPages, ref PageSize);

            StorePage = StorePages;

            SetSystemMemoryDivision(2400);

            /*************************************/

            Menu_Window = new ContextMenu();

            Btn_Window = new ToolBarButton();
            Btn_Window.DropDownMenu = Menu_Window;
            // ImageIndex 20 refers to whichever image list was assigned to toolBar1 above.
            Btn_Window.ImageIndex = 20;
            Btn_Window.Style = ToolBarButtonStyle.DropDownButton;
            Btn_Window.Tag = idxWindow;

            // Tag repeats the insert position, so idxWindow is both the toolbar index and the
            // button's identity. The neighbouring constants 9, 11 and 12 fit around this button at
            // 10.
            // Mono's ToolBar lays out only the buttons that Add gave it, not one that Insert put
            // in, so the buttons are added again in order with this one at idxWindow.
            ArrayList buttons = new ArrayList(toolBar1.Buttons);
            // ArrayList.Insert throws if idxWindow is larger than the button count, so the
            // designer toolbar needs at least ten buttons at this point.
            buttons.Insert(idxWindow, Btn_Window);
            toolBar1.Buttons.Clear();
            toolBar1.Buttons.AddRange((ToolBarButton[])buttons.ToArray(typeof(ToolBarButton)));

            /*************************************/

            Point p = new Point(0, 0);
            Size sz;


            sz = this.panel_base.ClientSize;

            sz = new Size(this.panel_base.ClientSize.Width , this.panel_base.ClientSize.Height);

            // In landscape, the tree is given the fixed TreeListWidth instead of the panel's
            // current width, matching the panel bounds set above.
            if (!API.Resolution.bScreenPortrait)  sz = new Size(API.Resolution.TreeListWidth, this.panel_base.ClientSize.Height);

            d[3] = Environment.TickCount;

            treeListView1 = new TreeListView(panel_base, sz, p);

            d[4] = Environment.TickCount;


            /*************************************/
            this.treeListView1.HeaderStyle = ColumnHeaderStyle.None;
            this.treeListView1.Name = "treeListView1";
            this.treeListView1.ShowPlusMinus = true;
            this.treeListView1.TabIndex = 0;
            this.treeListView1.SubItemEndEditing += new SubItemEndEditingEventHandler(this.treeListView1_SubItemEndEditing);
            this.treeListView1.SubItemBeginEditing += new SubItemEventHandler(this.treeListView1_SubItemBeginEditing);
            this.treeListView1.DblClicked += new SubItemEventHandler(this.treeListView1_DblClicked);
            this.treeListView1.MenuSaveAsClicked += new MenuClickEventHandler(this.treeListView1_MenuSaveAsClicked);
            this.treeListView1.MenuSaveCfgAsClicked += new MenuClickEventHandler(this.treeListView1_MenuSaveCfgAsClicked);
            this.treeListView1.MenuOpenClicked += new MenuClickEventHandler(this.treeListView1_MenuOpenClicked);
            this.treeListView1.MenuOpenCfgClicked += new MenuClickEventHandler(this.treeListView1_MenuOpenCfgClicked);
            this.treeListView1.ItemSelected += new ItemEventHandler(this.treeListView1_ItemSelected);
            this.treeListView1.BeforeViewResult += new BeforeViewResultEventHandler(this.treeListView1_BeforeViewResult);
            this.treeListView1.MenuOpenResultClicked += new MenuClickEventHandler(this.treeListView1_MenuOpenResultClicked);
            this.treeListView1.MaskOpenChangeClicked += new MaskClickEventHandler(this.treeListView1_MaskOpenChangeClicked);
            this.treeListView1.GenLevelsChangeClicked += new GenLevelsClickEventHandler(this.treeListView1_GenLevelsChangeClicked);
            this.columnHeader1 = new ColumnHeader();
            this.treeListView1.Columns.Add(columnHeader1);
            this.treeListView1.HeaderStyle = ColumnHeaderStyle.None;
            this.columnHeader1.Text = "Name";
            // The single column is as wide as the tree's client area minus the width of a vertical
            // scroll bar, so names fit without horizontal scrolling when the scroll bar appears.
            this.columnHeader1.Width = this.treeListView1.ClientSize.Width - API.APIsUser32.GetSystemMetrics(API.APIsEnums.SystemMetricsCodes.SM_CXVSCROLL);

            /***********************************/

            panel_base.Controls.Add(treeListView1);

            // These setup calls run only after the tree is built and placed in panel_base.
            Setting.Init();

            DTMF_Modem.Init();

            GetAnalyzerSettings();

            FT_Common.InitPower();

            FT_Common.SetFileMapping();

            // A Windows Forms timer ticks on the UI thread, and this one is not enabled here, so
            // the next-cycle ticks start only when other code turns it on; the period is 100 ms.
            TimerSetNextCycle = new System.Windows.Forms.Timer();
            this.TimerSetNextCycle.Tick += new System.EventHandler(this.TimerSetNextCycle_Tick);
            this.TimerSetNextCycle.Interval = 100;
            /******************************************************/

            TimerStopMeasure = new System.Windows.Forms.Timer();
            // The stop-measure timer ticks every 200 ms once enabled, and StateStopMeasure starts
            // at 0 before any tick.
            TimerStopMeasure.Enabled = false;
            StateStopMeasure = 0;
            this.TimerStopMeasure.Tick += new System.EventHandler(this.TimerStopMeasure_Tick);
            this.TimerStopMeasure.Interval = 200;

            /******************************************************/

            ResultCycleParamItemRunning = new ArrayList();
            d[5] = Environment.TickCount;
        }

        /*******************************************************/

        private void treeListView1_MaskOpenChangeClicked(object sender, MaskEventArgs e)
        {
            // WorkFreq stays 0 when parameter 17 has no value; otherwise its current value is read
            // as an integer, and int.Parse throws if the text is not a whole number.
            int WorkFreq=0;
            if(Setting.ParamValues[17]!=null)
            {
                  WorkFreq = int.Parse(((DataStruct.TDataEx)Setting.ParamValues[17]).curVal.ToString());
            }
            MaskChangeForm f = new MaskChangeForm(e.d, WorkFreq);
            if( f.ShowDialog() == DialogResult.Yes)
            {
                // A chart window is keyed as cycle index, signal id and measured-parameter id
                // joined by underscores. For example, cycle 0, signal 5 and parameter 2 give
                // "0_5_2". Only a window already open under that key is redrawn and brought
                // forward; otherwise nothing more happens.
                string dd_ID_ChartForm = Setting.curParamValues.ToString()+"_" + e.d.id_Signal.ToString()+"_"+e.d.id_measParam.ToString();
                if( Setting.ChartForms.ContainsKey(dd_ID_ChartForm) )
                {
                    ChartForm dchartForm = (ChartForm)Setting.ChartForms[dd_ID_ChartForm];
                    dchartForm.UpdateMaskOnChart();
                    dchartForm.fastChart1.RepaintDrawRegion();
                    dchartForm.BringToFront();
                }
            }

        }
        /*******************************************************/

        private void treeListView1_GenLevelsChangeClicked(object sender, GenLevelsArgs e)
        {
            GenLevelsEdit f = new GenLevelsEdit(e.d);
            if( f.ShowDialog() == DialogResult.Yes)
            {
                // On Yes, e.d is stored as the item's Tag; any other dialog result leaves the Tag
                // as it was.
                e.Item.Tag = e.d;
            }
        }
        /******************************************************/
        private void treeListView1_SubItemBeginEditing(object sender, SubItemEventArgs e) {
            // Called first so that Setting already points at the cycle that owns the item before
            // its parameters are checked below.
            ChangeParamValue(e.Item);
            e.AccessEditing = 0;

            // Items whose parent carries id_Parent 6 return here with AccessEditing 0; this cast
            // assumes the parent's Tag is a TDataEx.
            if (e.Item.Parent != null && ((DataStruct.TDataEx) e.Item.Parent.Tag).id_Parent == 6) {
                return;
            }

            // AccessEditing ends as one of three values. An item with id_Param 3 gets -1, but the
            // last check raises it to 1 whenever no scenario is running, so -1 holds only while a
            // scenario runs. For example, id_Param 3 gives -1 with bStartScn true and 1 with
            // bStartScn false.
            if (((DataStruct.TDataEx) e.Item.Tag).id_Param == 3) {
                e.AccessEditing = -1;
            } else {
                e.AccessEditing = 0;
            }

            // Before parameter 17 is edited while the template has unsaved changes, the user is
            // asked to save. Yes saves the scenario, No goes on without saving, and Cancel leaves
            // at once with editing set to 0.
            if (((DataStruct.TDataEx) e.Item.Tag).id_Param == 17 && Setting.bUpdateTemplate.State) {
                DialogResult dr = MessageBox.Show("Шаблон изменен. Сохранить?", "Внимание", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                if (dr == DialogResult.Yes) {
                    SaveScnToDataBase();
                } else if (dr == DialogResult.Cancel) {
                    e.AccessEditing = 0;
                    return;
                }
            }

            if (!Setting.bStartScn) {
                e.AccessEditing = 1;
            }
        }

        /*******************************************************/

        private void Form1_Resize(object sender, EventArgs e) {

            // The tree keeps the fixed TreeListWidth on every resize, in portrait as well as
            // landscape, and only its height follows panel_base.
            treeListView1.Bounds = new Rectangle(0, 0, API.Resolution.TreeListWidth, panel_base.Height);
        }

        /*******************************************************/

        private void treeListView1_MenuOpenResultClicked(object sender, MenuEventArgs e)
        {
            ShowMessage("Идет загрузка результатов...", "Внимание!");

            Cursor.Current = Cursors.WaitCursor;

            // Lets the notice panel paint before the slow database load below blocks the UI
            // thread.
            Application.DoEvents();

            treeListView1.BeginUpdate();

            // The event decides between loading a whole scenario run, using both its result id and
            // scenario id, and loading a single cycle result.
            if (e.IsScn)
            {
                GetResult_ScnFromDB(e.ID_Result,e.ID_Scn);
            }
            else
            {
                GetResult_CycleFromDB(e.ID_Result);
            }
            // Scrolls back to the first item after the reload; this expects the tree to hold at
            // least one item.
            treeListView1.Items[0].EnsureVisible();

            treeListView1.EndUpdate();

            Cursor.Current = Cursors.Default;

            // Hides the notice shown at the start, once loading and redrawing are finished.
            panel_Msg.Visible = false;

        }

        /*******************************************************/

        private void treeListView1_BeforeViewResult(object sender, BeforeViewResultEventArgs e)
        {
            // The event carries ds as a field, so the DataSet built here goes back to the tree
            // through the event arguments after the handler returns.
            PrepareBeforeViewResult(out e.ds, e.IsScnResult ,e.id_Res_Scn , e.numCycle);
        }

        private void PrepareBeforeViewResult(out DataSet ds, bool IsScn, int id_Res_Scn, int numCycle)
        {
            ds = new DataSet();

            string sTable = "TABLE_RES_SCN";
            // The scenario listing joins each run with its scenario's name, last-update and
            // protect columns, newest start time first.
            string SQLCommand = "Select TABLE_RES_SCN.ID_RES_SCN, TABLE_RES_SCN.ID_SCN, TABLE_RES_SCN.DATETIME_START,TABLE_SCN.NAME,TABLE_SCN.LASTUPDATES,TABLE_SCN.PROTECT  FROM TABLE_RES_SCN,TABLE_SCN WHERE TABLE_RES_SCN.ID_SCN=TABLE_SCN.ID_SCN  ORDER BY TABLE_RES_SCN.DATETIME_START DESC";


            if (!IsScn)
            {
                sTable = "TABLE_RES_CYCLE";
                // The numbers are placed directly in the SQL text. For example, id_Res_Scn 12 and
                // numCycle 3 give "...ID_RES_SCN=12 AND TABLE_RES_CYCLE.NUM_CYCLE=3 ORDER BY
                // NUM_CYCLE_REPEAT ASC", which lists that cycle's repeats in run order.
                SQLCommand = "Select * FROM TABLE_RES_CYCLE WHERE TABLE_RES_CYCLE.ID_RES_SCN="+id_Res_Scn +" AND TABLE_RES_CYCLE.NUM_CYCLE="+numCycle+" ORDER BY NUM_CYCLE_REPEAT ASC";
            }

            SQLiteEngine.StatementParser.ReturnResults(SQLCommand, ref ds, sTable);
        }
        /***********************************************************/
        private void treeListView1_ItemSelected(object sender, ItemEventArgs e)
        {

            bool bUpdate = ChangeParamValue(e.Item);
            
            // The template configuration is reopened only when the selection moved into a
            // different cycle. Charts are cleared only while no scenario is running, which is why
            // !Setting.bStartScn is passed.
            if( bUpdate ){

                OpenCfgTemplate(Convert.ToInt32( ((DataStruct.TDataEx)TemplateItemEdit.Tag).id_curVal ),!Setting.bStartScn, Setting.curParamValues);
 
                this.treeListView1.Focus();    
            }
        }
        /*******************************************************/
        private bool ChangeParamValue(TreeListViewItem item)
        {
            // A result below 0 means the item is the scenario root itself (level 0); the method
            // then returns false without changing Setting.
            int curent_Cycle = GetIdxCurrCycle(item);
            
            if (curent_Cycle < 0) return false;

            bool bUpdate = false;
            // With no cycles loaded, or when the item belongs to the cycle that is already
            // current, nothing changes and false is returned.
            if (Setting.arrParamValues.Count > 0)
            {
                if (Setting.curParamValues != curent_Cycle)
                {
                    // The index must be stored first because every lookup below reads it. Each
                    // per-cycle list in Setting is indexed by cycle, so all eight active
                    // collections move to the same cycle together, and GetAllEditItems then runs
                    // with the new index.
                    Setting.curParamValues = curent_Cycle;

                    Setting.ParamValues = (Hashtable)Setting.arrParamValues[Setting.curParamValues];

                    Setting.MeasParamValues = (Hashtable)Setting.arrMeasParamValues[Setting.curParamValues];

                    Setting.bUpdateTemplate = (UpdateState)Setting.arrbUpdateTemplate[Setting.curParamValues];

                    Setting.bUpdateResult = (UpdateState)Setting.arrbUpdateResult[Setting.curParamValues];

                    Setting.SignalValues = (ArrayList)Setting.arrSignalValues[Setting.curParamValues];

                    Setting.ResultValues = (ArrayList)Setting.arrResultValues[Setting.curParamValues];

                    Setting.Signals = (ArrayList)Setting.arrSignals[Setting.curParamValues];

                    Setting.VisibleMeasParam = (ArrayList)Setting.arrVisibleMeasParam[Setting.curParamValues];

                    GetAllEditItems(Setting.curParamValues);

                    bUpdate = true;
                }

            }


            return bUpdate;
        }
        /*******************************************************/
        public int GetIdxCurrCycle(TreeListViewItem curItem)
        {
            // во всех циклах выбранного сценария, родительским узлом является сам сценарий
            // Необходимо найти индекс самого верхнего родительского узла первого уровня
            // Для этого находим родительский узел второго уровня (узел-цикл), верхним будет узел первого уровня, родителем которого является Сценарий
            // индекс самого верхнего родительского узла первого уровня  и есть индекс текущей цикла в сценарии 
            if ((curItem).Level < 1) return -1;

            // Climbs until the item is a direct child of the scenario. For example, an item at
            // level 3 moves to its level-2 parent and then to the level-1 cycle; if that cycle is
            // the third child of ScnItem, the method returns 2.
            while ((curItem).Level > 1)
            {
                curItem = curItem.Parent;
            }
            return (ScnItem.Items.GetIndexOf(curItem));

        }
        /*******************************************************/
        private void treeListView1_MenuOpenClicked(object sender, MenuEventArgs e)
        {
            ShowMessage("Идет обновление интерфейса...", "Внимание!");

            Cursor.Current = Cursors.WaitCursor;

            Application.DoEvents();

            // IsOk is set to true before the id is checked, so the caller sees success for any
            // id_Param, including ids that match neither branch below.
            e.IsOk = true;

            // id_Param 1 reloads a whole scenario, and id_Param 3 reloads a template inside the
            // current cycle.
            if (e.d.id_Param == 1)
            {

                treeListView1.BeginUpdate();
                GetScnFromDB(e.ID_Result);
                treeListView1.EndUpdate();
            }
            else if (e.d.id_Param == 3)
            {   // Чтобы очистить таблицу SetResMeasParam
                ClearTemplateParamValues(1);

                // The template's cycle parameters are loaded right after the old values are
                // cleared, and the item records the new template id so later selections reopen the
                // same template.
                GetTemplateCycleParam(e.ID_Result);
                e.d.id_curVal = e.ID_Result;

                treeListView1.BeginUpdate();


                int WorkFreq=0;

                if(Setting.ParamValues[17]!=null)
                {
                    WorkFreq = int.Parse(((DataStruct.TDataEx)Setting.ParamValues[17]).curVal.ToString());
                }
                // The cached set is cleared so that OpenDataset reads the measured-parameter table
                // again and does not reuse the previous template's rows.
                ds_Table_SetResMeasParam = null;
                OpenDataset((int)D_Config.TABLE_SETRESMEAPARAM, WorkFreq, TemplateItemEdit);

                // Parameter 17 is read again so the three tables opened next use its value as it
                // stands after the first table has been opened.
                if(Setting.ParamValues[17]!=null)
                {
                    WorkFreq = int.Parse(((DataStruct.TDataEx)Setting.ParamValues[17]).curVal.ToString());
                }
                    
                OpenDataset((int)D_Config.TABLE_ADDRESSOUT, WorkFreq, AddressOutItemEdit);
                OpenDataset((int)D_Config.TABLE_ADDRESSIN, WorkFreq, AddressInItemEdit);
              
                OpenDataset((int)D_Config.TABLE_RESULTATT, WorkFreq, ResultItemEdit);

                treeListView1.EndUpdate();

                // A template that was just loaded counts as unchanged, so its template and result
                // flags are cleared, while the scenario is marked as changed. The template's
                // configuration is then opened with its charts cleared.
                Setting.bUpdateTemplate.State = false;
                
                Setting.bUpdateResult.State = false;
                Setting.bUpdateScn = true;
                OpenCfgTemplate(e.ID_Result, true, Setting.curParamValues);
            }

            Cursor.Current = Cursors.Default;

            panel_Msg.Visible = false;
        }

        /*******************************************************/
        private void OpenCfgTemplate(int id_template, bool clearCharts, int idx_CurrPos )
        {
             int id_Config=0;
                 
            DataSet ds_Vibl = new DataSet();
            // The template id is placed directly in the query, and only the first matching row is
            // read.
            string SQrtG = " SELECT * FROM Table_TEMPLATE WHERE ID_TEMPLATE=" + id_template.ToString();
            SQLiteEngine.StatementParser.ReturnResults(SQrtG, ref ds_Vibl, "Table_TEMPLATE");
            // An unknown template id returns here without touching the configuration or the
            // charts.
            if (ds_Vibl.Tables["Table_TEMPLATE"].Rows.Count == 0) return;

            id_Config = int.Parse(ds_Vibl.Tables["Table_TEMPLATE"].Rows[0]["ID_CONFIG"].ToString());

            // A positive ID_CONFIG is opened through the open-configuration menu handler, passing
            // on clearCharts and the cycle position. Any other value leaves the configuration
            // alone and only refreshes the chart windows.
            if (id_Config > 0)
            {
                MenuEventArgs ee = new MenuEventArgs();
                ee.ID_Result = id_Config;
                ee.clearCharts = clearCharts;
                ee.idx_CurrPos = idx_CurrPos;

                treeListView1_MenuOpenCfgClicked(this, ee);
            }
            else
            {
                Update_chart_forms();
            }
        }
    }
}
