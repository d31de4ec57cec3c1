/*
 * Hosts one chart window for a single measured parameter (a TDataEx): it shows the values either
 * as a FastChart plot or as a DataGrid table, or, for text-type parameters, as one large label
 * over a time chart. A caller first builds the form, then calls ConstructChart (or
 * ConstructChartForHTML); these set the axis ranges, series type, caption and mask on fastChart1
 * and then open the chart or close the form. Later data updates go through ViewTableGraph, which
 * reads the current values from Setting.MeasParamValues and redraws the plot and, through
 * PrepareTable, the table rows. The header icons switch between plot and table, step the cursor
 * mode, cycle zoom/scroll modes and toggle maximized state. The d_Charting.chart_form
 * back-reference ties the form to its data item; PrevCloseChart clears it under a lock on that
 * item.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices.API;
using System.Runtime.InteropServices;
using CommonData;
using DataStruct;
using NewPocketControls;



namespace TreeListControl_PDA
{
	public class ChartForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		public Panel panel_Chart;
		public Panel panel1;
		public PictureBox pictureBox_Cursors;
		public PictureBox Zoom_AutoY;
		public PictureBox pBox_Tabl;
		public Label label_Caption;
		public PictureBox pictureBox_Close;
		public Panel panel_Table;
		public Label label_txt;
		public DataGrid dataGrid1;
		public Panel panel_Graph;
		private ImageList imageList_Cursors_16x16;
		public PictureBox pictureBox_Zoom;
		private ImageList imageList_Zoom_16x16;
		public PictureBox pBox_MaxMin;
		private ImageList imageList_MaxMin;
		private ImageList imageList_Table_16x16;
		private ImageList imageList_Table_24x24;
		private ImageList imageList_Zoom_24x24;
		private ImageList imageList_Cursors_24x24;

		/// <summary>
		/// The plot control; it is created in the constructor, not in InitializeComponent, because
		/// its font comes from Resolution.ChartFont.
		/// </summary>
		public FastChart fastChart1;
		/// <summary>
		/// Rows bound to dataGrid1; PrepareTable fills it only while the table view is shown and
		/// leaves it empty otherwise.
		/// </summary>
		public ArrayList listTable;
		public DataGridTableStyle tableStyle;

		/// <summary>
		/// The data item this form charts; every redraw looks up its MeasParam by
		/// d_Charting.id_Param.
		/// </summary>
		public TDataEx d_Charting;
		/// <summary>
		/// Built as curParamValues_idSignal_idMeasParam, e.g. 2, 5 and 7 give "2_5_7"; it is
		/// rebuilt whenever d_Charting is reassigned.
		/// </summary>
		public string key_Charting;

		/// <summary>
		/// X-axis range passed to SetMinMax; for time charts both ends are OLE Automation dates
		/// (days).
		/// </summary>
		public double minb;
		public double maxb = 4000;
		/// <summary>
		/// Set to 1 by the Construct methods when a chart was built; ConstructChart closes the form
		/// when it stays 0.
		/// </summary>
		public int ChartView;
		public ArrayList SeriesX;
		public ArrayList SeriesY;
		/// <summary>
		/// Set by PrevCloseChart so other code can tell the form has been detached from its data
		/// item.
		/// </summary>
		public bool bClosed;
		/// <summary>
		/// Zoom/scroll mode 0 to 3; it picks both the pictureBox_Zoom image and the action of the
		/// mouse-down handler.
		/// </summary>
		private int Zoom_Index;
		private Form _parent;
		/// <summary>
		/// 0 for normal, 1 for maximized; it also indexes imageList_MaxMin.
		/// </summary>
		private int WinState;
		/// <summary>
		/// Bounds saved before maximizing so pBox_MaxMin_Click can restore them.
		/// </summary>
		private Rectangle rc_panel_chart;
		/// <summary>
		/// 0 while the plot is shown, 1 while the table is shown; it also indexes the table image
		/// lists.
		/// </summary>
		private int iTableView;
		public int OrderCreate = 0;
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Designer layout; the image lists filled here are indexed by Zoom_Index (four images), by
		/// cursor state (three) and by WinState and iTableView (two each), so those values must
		/// stay within these counts.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartForm));
			this.mainMenu1 = new MainMenu();
			this.panel_Chart = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pBox_MaxMin = new System.Windows.Forms.PictureBox();
			this.pictureBox_Zoom = new System.Windows.Forms.PictureBox();
			this.pictureBox_Cursors = new System.Windows.Forms.PictureBox();
			this.Zoom_AutoY = new System.Windows.Forms.PictureBox();
			this.pBox_Tabl = new System.Windows.Forms.PictureBox();
			this.label_Caption = new System.Windows.Forms.Label();
			this.pictureBox_Close = new System.Windows.Forms.PictureBox();
			this.panel_Table = new System.Windows.Forms.Panel();
			this.label_txt = new System.Windows.Forms.Label();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.panel_Graph = new System.Windows.Forms.Panel();
			this.imageList_Cursors_16x16 = new System.Windows.Forms.ImageList();
			this.imageList_Zoom_16x16 = new System.Windows.Forms.ImageList();
			this.imageList_MaxMin = new System.Windows.Forms.ImageList();
			this.imageList_Table_16x16 = new System.Windows.Forms.ImageList();
			this.imageList_Table_24x24 = new System.Windows.Forms.ImageList();
			this.imageList_Zoom_24x24 = new System.Windows.Forms.ImageList();
			this.imageList_Cursors_24x24 = new System.Windows.Forms.ImageList();
			this.panel_Chart.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel_Table.SuspendLayout();
			this.SuspendLayout();
			//
			// panel_Chart
			//
            this.panel_Chart.Controls.Add(panel1);
			this.panel_Chart.Controls.Add(panel_Table);
			this.panel_Chart.Controls.Add(panel_Graph);
			this.panel_Chart.Location = new System.Drawing.Point(3, 3);
			this.panel_Chart.Name = "panel_Chart";
			this.panel_Chart.Size = new System.Drawing.Size(384, 187);
			this.panel_Chart.Resize += new EventHandler(this.panel_Chart_Resize);
			//
			// panel1
			//
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.pBox_MaxMin);
			this.panel1.Controls.Add(this.pictureBox_Zoom);
			this.panel1.Controls.Add(this.pictureBox_Cursors);
			this.panel1.Controls.Add(this.Zoom_AutoY);
			this.panel1.Controls.Add(this.pBox_Tabl);
			this.panel1.Controls.Add(this.label_Caption);
			this.panel1.Controls.Add(this.pictureBox_Close);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(384, 20);
			//
			// pBox_MaxMin
			//
			this.pBox_MaxMin.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.pBox_MaxMin.BackColor = System.Drawing.SystemColors.WindowFrame;
			this.pBox_MaxMin.Image = ((System.Drawing.Image)(resources.GetObject("pBox_MaxMin.Image")));
			this.pBox_MaxMin.Location = new System.Drawing.Point(347, 1);
			this.pBox_MaxMin.Name = "pBox_MaxMin";
			this.pBox_MaxMin.Size = new System.Drawing.Size(16, 16);
			this.pBox_MaxMin.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pBox_MaxMin.Click += new System.EventHandler(this.pBox_MaxMin_Click);
			//
			// pictureBox_Zoom
			//
			this.pictureBox_Zoom.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.pictureBox_Zoom.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Zoom.Image")));
			this.pictureBox_Zoom.Location = new System.Drawing.Point(252, 1);
			this.pictureBox_Zoom.Name = "pictureBox_Zoom";
			this.pictureBox_Zoom.Size = new System.Drawing.Size(52, 16);
			this.pictureBox_Zoom.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Zoom.MouseDown += new MouseEventHandler(this.pictureBox_Zoom_MouseDown);
			//
			// pictureBox_Cursors
			//
			this.pictureBox_Cursors.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.pictureBox_Cursors.Location = new System.Drawing.Point(197, 0);
			this.pictureBox_Cursors.Name = "pictureBox_Cursors";
			this.pictureBox_Cursors.Size = new System.Drawing.Size(16, 16);
			this.pictureBox_Cursors.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Cursors.Click += new EventHandler(this.pictureBox_Cursors_Click);
			//
			// Zoom_AutoY
			//
			this.Zoom_AutoY.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.Zoom_AutoY.Image = ((System.Drawing.Image)(resources.GetObject("Zoom_AutoY.Image")));
			this.Zoom_AutoY.Location = new System.Drawing.Point(223, 1);
			this.Zoom_AutoY.Name = "Zoom_AutoY";
			this.Zoom_AutoY.Size = new System.Drawing.Size(16, 16);
			this.Zoom_AutoY.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.Zoom_AutoY.Click += new EventHandler(this.Zoom_AutoY_Click);
			//
			// pBox_Tabl
			//
			this.pBox_Tabl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.pBox_Tabl.Image = ((System.Drawing.Image)(resources.GetObject("pBox_Tabl.Image")));
			this.pBox_Tabl.Location = new System.Drawing.Point(325, 2);
			this.pBox_Tabl.Name = "pBox_Tabl";
			this.pBox_Tabl.Size = new System.Drawing.Size(16, 16);
			this.pBox_Tabl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pBox_Tabl.Click += new EventHandler(this.pictureBox_Tabl_Click);
			//
			// label_Caption
			//
			this.label_Caption.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
			this.label_Caption.Location = new System.Drawing.Point(1, 1);
			this.label_Caption.Name = "label_Caption";
			this.label_Caption.Size = new System.Drawing.Size(190, 20);
			this.label_Caption.Text = "label1";
			//
			// pictureBox_Close
			//
			this.pictureBox_Close.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.pictureBox_Close.BackColor = System.Drawing.SystemColors.WindowFrame;
			this.pictureBox_Close.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Close.Image")));
			this.pictureBox_Close.Location = new System.Drawing.Point(365, 2);
			this.pictureBox_Close.Name = "pictureBox_Close";
			this.pictureBox_Close.Size = new System.Drawing.Size(16, 16);
			this.pictureBox_Close.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Close.Click += new EventHandler(this.pictureBox1_Click);
			//
			// panel_Table
			//
			this.panel_Table.Controls.Add(this.label_txt);
			this.panel_Table.Controls.Add(this.dataGrid1);
			this.panel_Table.Location = new System.Drawing.Point(68, 21);
			this.panel_Table.Name = "panel_Table";
			this.panel_Table.Size = new System.Drawing.Size(167, 86);
			//
			// label_txt
			//
			this.label_txt.Location = new System.Drawing.Point(9, 49);
			this.label_txt.Name = "label_txt";
			this.label_txt.Size = new System.Drawing.Size(141, 36);
			//
			// dataGrid1
			//
			this.dataGrid1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGrid1.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
			this.dataGrid1.Location = new System.Drawing.Point(9, 3);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.RowHeadersVisible = false;
			this.dataGrid1.Size = new System.Drawing.Size(150, 44);
			this.dataGrid1.TabIndex = 2;
			//
			// panel_Graph
			//
			this.panel_Graph.Location = new System.Drawing.Point(3, 20);
			this.panel_Graph.Name = "panel_Graph";
			this.panel_Graph.Size = new System.Drawing.Size(59, 89);
			//
			// imageList_Cursors_16x16
			//
			this.imageList_Cursors_16x16.Images.Clear();
			this.imageList_Cursors_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imageList_Cursors_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			this.imageList_Cursors_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
			//
			// imageList_Zoom_16x16
			//
			this.imageList_Zoom_16x16.ImageSize = new System.Drawing.Size(52, 16);
			this.imageList_Zoom_16x16.Images.Clear();
			this.imageList_Zoom_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
			this.imageList_Zoom_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
			this.imageList_Zoom_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
			this.imageList_Zoom_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
			//
			// imageList_MaxMin
			//
			this.imageList_MaxMin.Images.Clear();
			this.imageList_MaxMin.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
			this.imageList_MaxMin.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
			//
			// imageList_Table_16x16
			//
			this.imageList_Table_16x16.Images.Clear();
			this.imageList_Table_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
			this.imageList_Table_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
			//
			// imageList_Table_24x24
			//
			this.imageList_Table_24x24.ImageSize = new System.Drawing.Size(24, 24);
			this.imageList_Table_24x24.Images.Clear();
			this.imageList_Table_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
			this.imageList_Table_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
			//
			// imageList_Zoom_24x24
			//
			this.imageList_Zoom_24x24.ImageSize = new System.Drawing.Size(76, 24);
			this.imageList_Zoom_24x24.Images.Clear();
			this.imageList_Zoom_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
			this.imageList_Zoom_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource14"))));
			this.imageList_Zoom_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource15"))));
			this.imageList_Zoom_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource16"))));
			//
			// imageList_Cursors_24x24
			//
			this.imageList_Cursors_24x24.ImageSize = new System.Drawing.Size(24, 24);
			this.imageList_Cursors_24x24.Images.Clear();
			this.imageList_Cursors_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource17"))));
			this.imageList_Cursors_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource18"))));
			this.imageList_Cursors_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource19"))));
			//
			// ChartForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(404, 193);
			this.ControlBox = false;
			this.Controls.Add(this.panel_Chart);
			this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChartForm";
			this.panel_Chart.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel_Table.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Sizes the form to the parent's client area, creates the chart, lays out the header icons
		/// right to left and starts in normal, plot view with zoom mode 0.
		/// </summary>
		public ChartForm(Form tmp_parent, Rectangle ParentClientSize, TDataEx d)
		{
			this._parent = tmp_parent;

			d_Charting = d;
			key_Charting = Setting.curParamValues + "_" + 
				d_Charting.id_Signal + "_" + 
				d_Charting.id_measParam;

			// d_Charting must be set before this call, because the panel_Chart Resize handler
			// wired here calls SetLabelFont, which reads d_Charting.
			InitializeComponent();
			//
			// Подгоняем размеры окон
			//
			this.Bounds = new Rectangle(0, 0, ParentClientSize.Width, ParentClientSize.Height);
			this.panel_Chart.Bounds = new Rectangle(0, 0,
				ParentClientSize.Width, ParentClientSize.Height);
            // FastChart is added into panel_Graph and docked to fill it, so it follows the panel's
            // size.
            fastChart1 = new NewPocketControls.FastChart(Resolution.ChartFont);
			this.panel_Graph.Controls.Add(fastChart1);
			fastChart1.DoubleBuffer = true;
			this.fastChart1.Dock = DockStyle.Fill;
			// On a landscape screen narrower than 400 pixels the caption is hidden to leave room
			// for the icons.
			if(!Resolution.bScreenPortrait && Resolution.szScreen.Width < 400)
				label_Caption.Visible = false;
			label_Caption.Font = Resolution.ChartCaptionFont;

			//
			// размер точки на графике результата
			//
			if(d.typeParam == (int)Setting.e_TypeParam.Line || d.typeParam == (int)Setting.e_TypeParam.FewLine)
			{
				// Line and FewLine charts use 2-pixel points; Point charts and the listed
				// id_measParam values use 7; every other type falls back to 2.
				fastChart1.Size_Point = 2;
			}
			else if(d.typeParam == (int)Setting.e_TypeParam.Point || 
				d.id_measParam == 1407 || d.id_measParam == 1408 || 
				d.id_measParam == 1409 || d.id_measParam == 1410 || 
				d.id_measParam == 1411 || d.id_measParam == 1412 || 
				d.id_measParam == 1413 || d.id_measParam == 1414 || 
				d.id_measParam == 1415 || d.id_measParam == 1416 || 
				d.id_measParam == 1417 || d.id_measParam == 1418 || 
				d.id_measParam == 1419 || d.id_measParam == 1511 || 
				d.id_measParam == 1512 || d.id_measParam == 1513 || 
				d.id_measParam == 1515 || d.id_measParam == 1516 || 
				d.id_measParam == 1517 || d.id_measParam == 1518 || 
				d.id_measParam == 1519 || d.id_measParam == 1520 || 
				d.id_measParam == 1521 || d.id_measParam == 1522 || 
				d.id_measParam == 1523 || d.id_measParam == 1525 || 
				d.id_measParam == 1526 || d.id_measParam == 1715 || 
				d.id_measParam == 1716 || d.id_measParam == 1717 || 
				d.id_measParam == 1719 || d.id_measParam == 1801 || 
				d.id_measParam == 1802 || d.id_measParam == 1803 || 
				d.id_measParam == 1807 || d.id_measParam == 2050 || 
				d.id_measParam == 2051 || d.id_measParam == 2052 || 
				d.id_measParam == 2053 || d.id_measParam == 2054 || 
				d.id_measParam == 2055 || d.id_measParam == 2651 || 
				d.id_measParam == 2652 || d.id_measParam == 2653 || 
				d.id_measParam == 2654 || d.id_measParam == 2655 || 
				d.id_measParam == 2656 || d.id_measParam == 2657 || 
				d.id_measParam == 2854 || d.id_measParam == 2857 || 
				d.id_measParam == 2858 || d.id_measParam == 2859 || 
				d.id_measParam == 2861 || d.id_measParam == 2862 || 
				d.id_measParam == 3069 || d.id_measParam == 3070 || 
				d.id_measParam == 3071 || d.id_measParam == 3072)
			{
				fastChart1.Size_Point = 7;
			}
			else
			{
				fastChart1.Size_Point = 2;
			}
			// Margins are set once here; the Construct methods later change only the ranges and
			// formats.
			fastChart1.SetMargin(30, 0, 0, 30);

			//
			// Создаем панели
			//
			this.panel1.SendToBack();
			// panel1 was sent to the back just above, and WinForms docks back-most controls first,
			// so the Top-docked header claims its strip before the Fill-docked panels take the
			// rest.
			this.pictureBox_Close.BringToFront();

			//
			// устанавливаем нргументы по умолчанию
			//
			this.iTableView = 0;
			//
			// устанавливаем условия для отрисовки графика
			//
			ChangeTableView();

			this.panel_Chart.Dock = DockStyle.Fill;
			this.ControlBox = true;
			//
			// размещение иконок
			//
			this.pictureBox_Close.Bounds = new Rectangle(
				this.panel_Chart.ClientSize.Width - Resolution.SmallIconSize.Width - 2,
				2,
				Resolution.SmallIconSize.Width,
				Resolution.SmallIconSize.Height);
			// The header is made 4 pixels taller than the icons, leaving 2 pixels above and below
			// each one.
			this.panel1.Height = Resolution.SmallIconSize.Height + 4;

			// Each icon is placed one icon width plus a 2-pixel gap left of the previous one,
			// starting from the close box at the right edge; with 16-pixel icons in a 384-wide
			// panel the close box sits at 366, MaxMin at 348 and the table icon at 330.
			this.pBox_MaxMin.Bounds = new Rectangle(
				this.pictureBox_Close.Left - Resolution.SmallIconSize.Width - 2,
				this.pictureBox_Close.Top,
				Resolution.SmallIconSize.Width,
				Resolution.SmallIconSize.Height);
			this.pBox_Tabl.Bounds = new Rectangle(
				this.pBox_MaxMin.Left - Resolution.SmallIconSize.Width - 2,
				this.pictureBox_Close.Top,
				Resolution.SmallIconSize.Width,
				Resolution.SmallIconSize.Height);
			this.Zoom_AutoY.Bounds = new Rectangle(
				this.pBox_Tabl.Left - Resolution.SmallIconSize.Width - 2,
				this.pictureBox_Close.Top,
				Resolution.SmallIconSize.Width,
				Resolution.SmallIconSize.Height);
			// The zoom strip is three icons wide plus two gaps, 3*16+4 = 52 pixels for 16-pixel
			// icons; pictureBox_Zoom_MouseDown splits clicks by these same thirds.
			this.pictureBox_Zoom.Bounds = new Rectangle(
				this.Zoom_AutoY.Left - 3 * Resolution.SmallIconSize.Width - 2 * 2 - 2,
				this.pictureBox_Close.Top,
				3 * Resolution.SmallIconSize.Width + 2 * 2,
				Resolution.SmallIconSize.Height);
			this.pictureBox_Cursors.Bounds = new Rectangle(
				this.pictureBox_Zoom.Left - Resolution.SmallIconSize.Width - 2,
				this.pictureBox_Close.Top,
				Resolution.SmallIconSize.Width,
				Resolution.SmallIconSize.Height);
			// The caption takes whatever width is left left of the cursor icon.
			this.label_Caption.Bounds = new Rectangle(
				0, 1,
				this.pictureBox_Cursors.Left - 1, Resolution.SmallIconSize.Height);

			// WinState and the MaxMin image start in normal state; ChangeSize and
			// pBox_MaxMin_Click keep them in step afterwards.
			WinState = 0;
			this.WindowState = FormWindowState.Normal;
			this.pBox_MaxMin.Image = imageList_MaxMin.Images[WinState];

			this.MdiParent = this._parent;

			// ChangeCursors reads fastChart1.cursors.State, so it needs fastChart1 to exist
			// already.
			ChangeCursors();
			Zoom_Index = 0;
			ChangeZoom();
			//
			// Графики неразрушимы
			//
			this.panel_Graph.Dock = DockStyle.Fill;
			this.panel_Table.Dock = DockStyle.Fill;
			this.dataGrid1.Dock = DockStyle.Fill;
			dataGrid1.Font = Resolution.TableFont;
			dataGrid1.CaptionVisible = false;

			// tableStyle and listTable are reused; ReConstructTable rebuilds the columns and
			// PrepareTable refills the rows.
			tableStyle = new DataGridTableStyle();
			listTable = new ArrayList();

			label_txt.Dock = DockStyle.Fill;
			label_txt.TextAlign = ContentAlignment.TopCenter;
			// Runs only for text-type parameters; for them it fits the label font to the docked
			// label size.
			SetLabelFont();
			SeriesX = new ArrayList();
			SeriesY = new ArrayList();
			bClosed = false;
		}
		/// <summary>
		/// Picks the largest bold Tahoma size at which the longest of the formatted min value, the
		/// formatted max value and the current label text fits inside label_txt; other parameter
		/// types are left unchanged.
		/// </summary>
		public void SetLabelFont()
		{
			if(d_Charting.typeParam != (int)Setting.e_TypeParam.Text)
				return;

			//
			// максимальная строка для заполнения таблички
			//
			string max_str;
			// Both limits are formatted the way values will be shown, so the font is sized for the
			// widest value the label may show.
			max_str = d_Charting.maxVal.ToString(
				d_Charting.Format_Param, Setting.cultureRus);
			string min_str;
			min_str = d_Charting.minVal.ToString(
				d_Charting.Format_Param, Setting.cultureRus);
			if(min_str.Length > max_str.Length)
				max_str = min_str;
			if(label_txt.Text.Length > max_str.Length)
				max_str = label_txt.Text;

			IntPtr hdc;
			// Measures with a Graphics made from the label's device context; the context is
			// released with ReleaseDC after the Graphics is disposed.
			hdc = APIsGdi.GetDC(label_txt.Handle);
			Graphics g;
			g = System.Drawing.Graphics.FromHdc(hdc);

			Font fnt = new Font("Tahoma", 5, FontStyle.Bold);
			Font lstfnt = fnt;
			SizeF sfSize;
			// Sizes step by 1 up to 15 and by 5 after that: 5, 6 … 14, 15, 20, 25 … 245.
			for(int i = 5; i < 250; 
				i = (i < 15) ? i+1 : i+5)
			{
				fnt = new Font("Tahoma", i, FontStyle.Bold);
				sfSize = g.MeasureString(max_str,  fnt);
				// Both width and height must fit strictly inside the label; the first size that
				// fails ends the search.
				if(sfSize.Width < label_txt.Width && 
					sfSize.Height < label_txt.Height)
				{
					lstfnt = fnt;
				}
				else
				{
					// Falls back to the last size that fit; if even size 5 fails, the starting
					// size-5 font is kept.
					fnt = lstfnt;
					break;
				}
			}

			// If every size up to 245 fits, the loop ends without a break and the last measured
			// font is kept.
			label_txt.Font = fnt;
			if(g!=null) g.Dispose();
			APIsGdi.ReleaseDC(label_txt.Handle, hdc);
		}
		/// <summary>
		/// Steps the chart's cursor mode, shows the matching icon and repaints so the cursors
		/// appear or disappear at once.
		/// </summary>
		private void pictureBox_Cursors_Click(object sender, EventArgs e)
		{
			fastChart1.cursors.NextState();
			ChangeCursors();
			fastChart1.RepaintDrawRegion();
		}
		/// <summary>
		/// Toggles between table and plot; in table view the zoom, auto-Y and cursor icons are
		/// hidden because they act only on the plot.
		/// </summary>
		private void pictureBox_Tabl_Click(object sender, EventArgs e)
		{
			if(iTableView == 0)
			{
				iTableView = 1;
				ChangeTableView();
				this.panel_Table.Visible = true;
				this.panel_Table.BringToFront();
				this.panel_Graph.Visible = false;
				this.Zoom_AutoY.Visible = false;
				this.pictureBox_Cursors.Visible = false;
				this.pictureBox_Zoom.Visible = false;
				// Redraws straight away so PrepareTable fills the rows now that iTableView is 1.
				ViewTableGraph();
			}
			else
			{
				iTableView = 0;
				ChangeTableView();
				this.panel_Graph.Visible = true;
				this.panel_Graph.BringToFront();
				this.panel_Table.Visible = false;
				this.Zoom_AutoY.Visible = true;
				this.pictureBox_Cursors.Visible = true;
				this.pictureBox_Zoom.Visible = true;
				ViewTableGraph();
			}
		}
		/// <summary>
		/// Chooses the 24- or 16-pixel image set from the current icon size, indexed by iTableView.
		/// </summary>
		private void ChangeTableView()
		{
			if(Resolution.SmallIconSize.Width == 24)
				pBox_Tabl.Image = imageList_Table_24x24.Images[iTableView];
			else
				pBox_Tabl.Image = imageList_Table_16x16.Images[iTableView];
		}
		private void pictureBox1_Click(object sender, EventArgs e)
		{
			CloseChart();
		}
		/// <summary>
		/// Detaches the form from its data item under a lock on that item, so code locking the same
		/// item does not see a half-closed chart; it does not close the window.
		/// </summary>
		public void PrevCloseChart()
		{
			lock(d_Charting)
			{
				d_Charting.chart_form = null;
				bClosed = true;
			}
		}
		/// <summary>
		/// Detaches first, then closes, so d_Charting.chart_form no longer points at a closed form.
		/// </summary>
		public void CloseChart()
		{
			PrevCloseChart();
			Close();
		}
		/// <summary>
		/// Resets to plot view with all plot icons shown and copies the caption into the window
		/// title; DoEvents lets the panels repaint before the caller continues.
		/// </summary>
		public void OpenChart()
		{
			this.panel_Chart.Visible = true;
			this.panel_Graph.Visible = true;
			this.panel_Table.Visible = false;
			this.pBox_Tabl.Visible = true;
			this.Zoom_AutoY.Visible = true;
			this.pictureBox_Cursors.Visible = true;
			this.pictureBox_Zoom.Visible = true;
			this.Text = this.label_Caption.Text;
			ChartView = 0;
			this.panel_Chart.BringToFront();
			Application.DoEvents();
		}
		/// <summary>
		/// Delegates automatic Y scaling to the chart.
		/// </summary>
		private void Zoom_AutoY_Click(object sender, EventArgs e)
		{
			fastChart1.Zoom_AutoY();
		}
		/// <summary>
		/// Redraws from the current values of the parameter; it returns quietly when the data item,
		/// its MeasParam or the needed arrays are missing.
		/// </summary>
		public void ViewTableGraph()
		{
			if(d_Charting == null)
				return;
			//
			// достаем указатель на измеряемый параметр относящийся к графику
			//
			MeasParam tmpPar = (MeasParam)Setting.MeasParamValues[d_Charting.id_Param];
			// No MeasParam is registered under this id, so there is nothing to draw.
			if(tmpPar == null)
				return;
			if(d_Charting.typeParam == (int)Setting.e_TypeParam.Area		|| 
				d_Charting.typeParam == (int)Setting.e_TypeParam.Line	 	|| 
				d_Charting.typeParam == (int)Setting.e_TypeParam.FewLine	|| 
				d_Charting.typeParam == (int)Setting.e_TypeParam.Point)
			{
				//
				// проверяем достаточность оперативной памяти 
				// для отображения данного графика
				//
				if(tmpPar.ResultValue.Res.X == null)
					return;

				//
				// проверяем наличии реальных данных 
				// при наличии отображаем
				//
				if(tmpPar.type_Stat != (int)MEGAOHM_GOST.StatisticTypes.DOPUSK)
				{
					// Result statistics need Val; tolerance statistics need at least one of
					// Dopusk_Dn and Dopusk_Up, checked in the other branch.
					if(tmpPar.ResultValue.Res.Val == null)
						return;
				}
				else
				{	// проверяем наличие данных - допуска
					if(tmpPar.ResultValue.Res.Dopusk_Dn == null &&
						tmpPar.ResultValue.Res.Dopusk_Up == null)
						return;
				}
				if(d_Charting.typeParam == (int)Setting.e_TypeParam.Area)
				{
					if(tmpPar.type_Stat == (int)MEGAOHM_GOST.StatisticTypes.RESULTS)
						fastChart1.DrawArea((float[])tmpPar.ResultValue.Res.X, 
							(float[])tmpPar.ResultValue.Res.Val, 
							tmpPar.ResultValue.Res.sz_X);
					if(tmpPar.type_Stat == (int)MEGAOHM_GOST.StatisticTypes.DOPUSK)
					{
						// For tolerance data the lower bound wins when both are present; the upper
						// bound is drawn only when the lower is null.
						if(tmpPar.ResultValue.Res.Dopusk_Dn != null)
						{
							fastChart1.DrawArea((float[])tmpPar.ResultValue.Res.X, 
								(float[])tmpPar.ResultValue.Res.Dopusk_Dn, 
								tmpPar.ResultValue.Res.sz_X);
						}
						else if(tmpPar.ResultValue.Res.Dopusk_Up != null)
						{
							fastChart1.DrawArea((float[])tmpPar.ResultValue.Res.X, 
								(float[])tmpPar.ResultValue.Res.Dopusk_Up, 
								tmpPar.ResultValue.Res.sz_X);
						}
					}
					// The table is refilled on each redraw; when the plot is shown PrepareTable
					// only clears the rows.
					PrepareTable(tmpPar);
				}
				if(d_Charting.typeParam == (int)Setting.e_TypeParam.FewLine)
				{
					if(tmpPar.type_Stat == (int)MEGAOHM_GOST.StatisticTypes.RESULTS)
						fastChart1.DrawFewLine((float[])tmpPar.ResultValue.Res.X, 
							(float[])tmpPar.ResultValue.Res.Val, 
							tmpPar.ResultValue.Res.sz_X);
					if(tmpPar.type_Stat == (int)MEGAOHM_GOST.StatisticTypes.DOPUSK)
					{
						if(tmpPar.ResultValue.Res.Dopusk_Dn != null)
						{
							fastChart1.DrawFewLine((float[])tmpPar.ResultValue.Res.X, 
								(float[])tmpPar.ResultValue.Res.Dopusk_Dn, 
								tmpPar.ResultValue.Res.sz_X);
						}
						else if(tmpPar.ResultValue.Res.Dopusk_Up != null)
						{
							fastChart1.DrawFewLine((float[])tmpPar.ResultValue.Res.X, 
								(float[])tmpPar.ResultValue.Res.Dopusk_Up, 
								tmpPar.ResultValue.Res.sz_X);
						}
					}
					PrepareTable(tmpPar);
				}
				if(d_Charting.typeParam == (int)Setting.e_TypeParam.Line)
				{
					if(tmpPar.type_Stat == (int)MEGAOHM_GOST.StatisticTypes.RESULTS)
						fastChart1.DrawLine((float[])tmpPar.ResultValue.Res.X, 
							(float[])tmpPar.ResultValue.Res.Val, 
							tmpPar.ResultValue.Res.sz_X);
					if(tmpPar.type_Stat == (int)MEGAOHM_GOST.StatisticTypes.DOPUSK)
					{
						if(tmpPar.ResultValue.Res.Dopusk_Dn != null)
						{
							fastChart1.DrawLine((float[])tmpPar.ResultValue.Res.X, 
								(float[])tmpPar.ResultValue.Res.Dopusk_Dn, 
								tmpPar.ResultValue.Res.sz_X);
						}
						else if(tmpPar.ResultValue.Res.Dopusk_Up != null)
						{
							fastChart1.DrawLine((float[])tmpPar.ResultValue.Res.X, 
								(float[])tmpPar.ResultValue.Res.Dopusk_Up, 
								tmpPar.ResultValue.Res.sz_X);
						}
					}
					PrepareTable(tmpPar);
				}
				if(d_Charting.typeParam == (int)Setting.e_TypeParam.Point)
				{
					if(tmpPar.type_Stat == (int)MEGAOHM_GOST.StatisticTypes.RESULTS)
						fastChart1.DrawPoint((float[])tmpPar.ResultValue.Res.X, 
							(float[])tmpPar.ResultValue.Res.Val, 
							tmpPar.ResultValue.Res.sz_X);
					if(tmpPar.type_Stat == (int)MEGAOHM_GOST.StatisticTypes.DOPUSK)
					{
						if(tmpPar.ResultValue.Res.Dopusk_Dn != null)
						{
							fastChart1.DrawPoint((float[])tmpPar.ResultValue.Res.X, 
								(float[])tmpPar.ResultValue.Res.Dopusk_Dn, 
								tmpPar.ResultValue.Res.sz_X);
						}
						else if(tmpPar.ResultValue.Res.Dopusk_Up != null)
						{
							fastChart1.DrawPoint((float[])tmpPar.ResultValue.Res.X, 
								(float[])tmpPar.ResultValue.Res.Dopusk_Up, 
								tmpPar.ResultValue.Res.sz_X);
						}
					}
					PrepareTable(tmpPar);
				}
			}
			else if(d_Charting.typeParam == (int)Setting.e_TypeParam.Text)
			{
				// Text parameters redraw only when the MeasParam state is Show_Text.
				if(tmpPar.State == (int)MEGAOHM_GOST.e_State.Show_Text)
				{
					//
					// проверяем наличии реальных данных
					// при наличии отображаем
					//
					if(this.panel_Table.Visible)
					{
						// A null array or a first value of -1e+08f shows Setting.strNoMeters
						// instead of a number; the font is refitted since the text length may
						// change.
						if(tmpPar.ResultValue.Res.Val == null || 
							((float[])tmpPar.ResultValue.Res.Val)[0] == -1e+08f)
							this.label_txt.Text = Setting.strNoMeters;
						else
							this.label_txt.Text = ((float[])tmpPar.ResultValue.Res.Val)[0].ToString(
								d_Charting.Format_Param, Setting.cultureRus);
						SetLabelFont();
					}

					// The time chart plots the DrawTime x/y lists, using the y count as the point
					// count.
					if(this.panel_Graph.Visible)
					{
						fastChart1.DrawLine(tmpPar.DrawTime.x, 
							tmpPar.DrawTime.y, 
							tmpPar.DrawTime.y.Count);
					}
				}
			}
		}
		/// <summary>
		/// Rebuilds listTable with one TGraphParamToTable row per X point; the column formats are
		/// passed keyed by attribute id.
		/// </summary>
		public void PrepareTable(MeasParam param)
		{
			bool bEqual;
			// Despite its name this is true when the row count changes; e.g. 0 rows held and sz_X
			// = 64 gives true.
			bEqual = (listTable.Count != param.ResultValue.Res.sz_X);
			if(bEqual)
			{
				// When the row count changes the grid is unbound first and rebound at the end so
				// it rebuilds its rows; with an unchanged count a Refresh is enough.
				dataGrid1.DataSource = null;
			}

			// Rows are built only in table view; in plot view the list stays empty.
			listTable.Clear();
			if(iTableView == 1)
			{
				// Keys 240 and 86 always get the axis and value formats; 241, 242, 509 and 507 are
				// added only when the parameter has that attribute.
				Hashtable hash_fmt = new Hashtable();
				hash_fmt.Add(240, ((TDataEx)param.d).AXIS_X_Format);
				hash_fmt.Add(86, ((TDataEx)param.d).Format_Param);
				if(param.List_Attr[241] != null)
					hash_fmt.Add(241, ((MeasParam.Attr)param.List_Attr[241]).fmt);
				if(param.List_Attr[242] != null)
					hash_fmt.Add(242, ((MeasParam.Attr)param.List_Attr[242]).fmt);
				if(param.List_Attr[509] != null)
					hash_fmt.Add(509, ((MeasParam.Attr)param.List_Attr[509]).fmt);
				if(param.List_Attr[507] != null)
					hash_fmt.Add(507, ((MeasParam.Attr)param.List_Attr[507]).fmt);
				for(int i = 0; i < param.ResultValue.Res.sz_X; i++)
				{
					TGraphParamToTable tmpTable;
					tmpTable = new TGraphParamToTable(
						param.ResultValue.Res, i, hash_fmt);
					listTable.Add(tmpTable);
				}
			}

			if(bEqual)
				dataGrid1.DataSource = listTable;
			else
				dataGrid1.Refresh();
		}
		/// <summary>
		/// Configures the chart for the data item's type, then either opens the form (ChartView 1)
		/// or closes it; text types get a time chart plus a value label, the other four types a
		/// plot plus a table.
		/// </summary>
		public void ConstructChart(TDataEx d)
		{
			// The type is taken from d_Charting, not from the argument d; the Construct methods
			// then assign d to d_Charting.
			MeasParam tmpPar = (MeasParam)Setting.MeasParamValues[d_Charting.id_Param];

			if(d_Charting.typeParam == (int)Setting.e_TypeParam.Area)
			{
				ConstructAreaLineChart(d, tmpPar, FastChart.Type_Series.Area);
				ConstructTable(d);
			}
			else if(d_Charting.typeParam == (int)Setting.e_TypeParam.FewLine)
			{
				ConstructAreaLineChart(d, tmpPar, FastChart.Type_Series.FewLine);
				ConstructTable(d);
			}
			else if(d_Charting.typeParam == (int)Setting.e_TypeParam.Line)
			{
				ConstructAreaLineChart(d, tmpPar, FastChart.Type_Series.Line);
				ConstructTable(d);
			}
			else if(d_Charting.typeParam == (int)Setting.e_TypeParam.Point)
			{
				ConstructAreaLineChart(d, tmpPar, FastChart.Type_Series.Point);
				ConstructTable(d);
			}
			else if(d_Charting.typeParam == (int)Setting.e_TypeParam.Text)
			{
				this.ConstructTimeChart(d, tmpPar);
				this.ConstructTextLabel(d);
			}
			else
				ChartView = 0;

			// The chart takes the item's colour and the cursor colours are picked to go with it;
			// colours outside the listed cases keep blue and red.
			if(ChartView == 1)
			{
				fastChart1.GraphColorChart = d_Charting.FontColor;
				Color graph_clr1 = Color.Blue;
				Color graph_clr2 = Color.Red;
				// ToArgb returns an int; the uint cast lets the case labels be written with the
				// alpha byte set, which is above int's range.
				switch((uint)d_Charting.FontColor.ToArgb())
				{
					case 0xFF000000:
					case 0xFF0000FF:
					case 0xFF006600:
					case 0xFF800080:
					case 0xFF990000:
						graph_clr1 = Color.Lime;
						graph_clr2 = Color.Red;
						break;
					case 0xFF3399FF:
						graph_clr1 = Color.Blue;
						graph_clr2 = Color.Lime;
						break;
					case 0xFFFF0000:
					case 0xFFFF9900:
						graph_clr1 = Color.Blue;
						graph_clr2 = Color.Green;
						break;
				}
				fastChart1.cursors.Color_Cursor1 = graph_clr1;
				fastChart1.cursors.Color_Cursor2 = graph_clr2;

				OpenChart();
			}
			else
			{
				CloseChart();
			}
		}
		/// <summary>
		/// Sets ranges, series style, formats, caption, cursors and X step for a plot of d, and
		/// links d back to this form.
		/// </summary>
		private void ConstructAreaLineChart(TDataEx d, MeasParam tmpPar, FastChart.Type_Series _type_Series)
		{
			// Устанавливаем параметры графика
			this.maxb = d.X_maxVal;
			this.minb = d.X_minVal;
			d.chart_form = this;
			ChartView = 1;
			fastChart1.TypeSeries = _type_Series;
			d_Charting = d;
			key_Charting = Setting.curParamValues + "_" + 
				d_Charting.id_Signal + "_" + 
				d_Charting.id_measParam;

			// Called after d_Charting is reassigned, since it reads the masks for d_Charting.
			UpdateMaskOnChart();

			// Point series are drawn 10 wide and the others 2; the Echo_Rate_dB case below
			// overrides this to 10.
			if( _type_Series == FastChart.Type_Series.Point )
				fastChart1.Series_Width = 10;
			else
				fastChart1.Series_Width = 2;
			fastChart1.Format_X = d.AXIS_X_Format;
			fastChart1.Format_Y = d.Format_Param_Graph;
			// Y runs from d.minVal to d.maxVal with step d.inc, X over [minb, maxb] with X step 1.
			fastChart1.SetMinMax(d.minVal, d.maxVal, d.inc,
				this.minb, this.maxb, 1);

			// Подпись графика
			String group = "";
			// A group prefix is added only when curParamValues is above 0; e.g. 2 gives "Ц3 ".
			if (Setting.curParamValues > 0)
				group = "Ц" + Convert.ToString(Setting.curParamValues+1) + " ";
			// For tolerance statistics the caption and Y format come from attribute 507 when
			// Norm_H is set, otherwise from 509 when Norm_L is set.
			if(tmpPar.type_Stat == (int)MEGAOHM_GOST.StatisticTypes.DOPUSK)
			{
				if(tmpPar.Norm_H != null)
				{
					label_Caption.Text = group + d.Name +
						":допуск сверху," +
						((MeasParam.Attr)(tmpPar.List_Attr[507])).dimension + 
						"(" + d.AXIS_X_Dimension + ")";
					fastChart1.Format_Y = ((MeasParam.Attr)(tmpPar.List_Attr[507])).fmt;
				}
				else if(tmpPar.Norm_L != null)
				{
					label_Caption.Text = group + d.Name +
						":допуск снизу," +
						((MeasParam.Attr)(tmpPar.List_Attr[509])).dimension + 
						"(" + d.AXIS_X_Dimension + ")";
					fastChart1.Format_Y = ((MeasParam.Attr)(tmpPar.List_Attr[509])).fmt;
				}
				else
				{
					label_Caption.Text = group + d.Name;
				}
			}
			else
			{
				label_Caption.Text = group + d.Name + "(" + d.AXIS_X_Dimension + ")_" + 
					tmpPar.Name_Signal;
			}
			// Places the two cursors at 30% and 60% of the X range and 60% and 30% of the Y range;
			// e.g. X 0..1000 and Y -10..10 give (300, 2) and (600, -4).
			fastChart1.cursors.CursorsInit(
				(this.maxb - this.minb) * 0.3 + this.minb,
				(d.maxVal - d.minVal) * 0.6 + d.minVal,
				(this.maxb - this.minb) * 0.6 + this.minb,
				(d.maxVal - d.minVal) * 0.3 + d.minVal,
				true);

			// The X step drawn by area series is chosen by signal signature, with two signal ids
			// getting a smaller step for the spectrum signatures; unknown signatures use 0.
			switch(tmpPar.Signature)
			{
				case "Spectr_dBm_25Hz":
				case "RG_Spectr_V_25Hz":
				case "TG_Spectr_V_25Hz":
				case "RT_Spectr_V_25Hz":
				case "SpectrPs_dBm_25Hz":
					if(tmpPar.id_Signal == 876 || tmpPar.id_Signal == 827)
						fastChart1.AreaDelta_X = 7.5;
					else
						fastChart1.AreaDelta_X = 12.5;
					break;
				case "SPV_Spectr_V_Hz":
					fastChart1.AreaDelta_X = 3.5;
					break;
				case "Jph_deg_Hz":
				case "Jam_prc_Hz":
					fastChart1.AreaDelta_X = 1.5;
					break;
				case "M50Hz_dB_Hz":
					fastChart1.AreaDelta_X = 25;
					break;
				case "Echo_dB":
					fastChart1.AreaDelta_X = 0.0003125;
					break;
				case "Echo_Rate_dB":
					// Echo_Rate_dB changes only the width and leaves AreaDelta_X as it was before
					// this call.
					fastChart1.Series_Width = 10;
					break;
				default:
					fastChart1.AreaDelta_X = 0;
					break;
			}
		}
		/// <summary>
		/// Copies the lower and upper norm masks of the parameter onto the chart for the four plot
		/// types; text charts keep their masks.
		/// </summary>
		public void UpdateMaskOnChart()
		{
			if(d_Charting == null)
				return;

			MeasParam tmpPar = (MeasParam)Setting.MeasParamValues[d_Charting.id_Param];
			if(tmpPar == null)
				return;
			if(d_Charting.typeParam == (int)Setting.e_TypeParam.Area		|| 
				d_Charting.typeParam == (int)Setting.e_TypeParam.Line	 	|| 
				d_Charting.typeParam == (int)Setting.e_TypeParam.FewLine	|| 
				d_Charting.typeParam == (int)Setting.e_TypeParam.Point)
			{
				fastChart1.Mask_Dn = (TMASK)tmpPar.Norm_L;
				fastChart1.Mask_Up = (TMASK)tmpPar.Norm_H;
			}
		}
		/// <summary>
		/// Shows the grid instead of the text label and rebuilds its columns for d.
		/// </summary>
		public void ConstructTable(TDataEx d)
		{
			this.label_txt.Visible = false;
			this.dataGrid1.Visible = true;
			this.dataGrid1.BringToFront();
			ReConstructTable(d);
			this.dataGrid1.Refresh();
		}
		/// <summary>
		/// Maps an "x" and a "y" column, then adds NORM, MO and SKO columns only when the result
		/// holds data for them; MappingName "ArrayList" binds the style to listTable.
		/// </summary>
		public void ReConstructTable(TDataEx d)
		{
			this.dataGrid1.TableStyles.Clear();
			tableStyle.MappingName = "ArrayList";
			tableStyle.GridColumnStyles.Clear();
			DataGridTextBoxColumn fromTableStyle = new DataGridTextBoxColumn();
			fromTableStyle.MappingName = "x";
			fromTableStyle.HeaderText = d.AXIS_X_Dimension;
			// Each column takes a quarter of the grid width minus 15 pixels, minus 1; e.g. a
			// 150-wide grid gives (135/4)-1 = 32.
			fromTableStyle.Width = (this.dataGrid1.Width - 15) / 4 - 1;

			DataGridTextBoxColumn fromTableStyle1 = new DataGridTextBoxColumn();
			// The value header uses attribute 507's dimension when sz_Dopusk_Up is positive,
			// otherwise d.Dimension.
			if(((MeasParam)Setting.MeasParamValues[d.id_Param]).ResultValue.Res.sz_Dopusk_Up > 0)
				fromTableStyle1.HeaderText = "Допуск сверху," + 
				((MeasParam.Attr)((MeasParam)Setting.MeasParamValues[d.id_Param]).List_Attr[507]).dimension;
			else if(((MeasParam)Setting.MeasParamValues[d.id_Param]).ResultValue.Res.sz_Dopusk_Up > 0)
				fromTableStyle1.HeaderText = "Допуск снизу," + 
					((MeasParam.Attr)((MeasParam)Setting.MeasParamValues[d.id_Param]).List_Attr[509]).dimension;
			else
				fromTableStyle1.HeaderText = d.Dimension;
			fromTableStyle1.MappingName = "y";
			fromTableStyle1.Width = fromTableStyle.Width;

			tableStyle.GridColumnStyles.Add(fromTableStyle);
			tableStyle.GridColumnStyles.Add(fromTableStyle1);

			if(((MeasParam)Setting.MeasParamValues[d.id_Param]).ResultValue.Res.sz_Norm > 0)
			{
				DataGridTextBoxColumn fromTableStyle2 = new DataGridTextBoxColumn();
				fromTableStyle2.MappingName = "NORM";
				fromTableStyle2.HeaderText = "отм.соотв.";
				fromTableStyle2.Width = (this.dataGrid1.Width - 15) / 4 - 1;
				tableStyle.GridColumnStyles.Add(fromTableStyle2);
			}
			if(((MeasParam)Setting.MeasParamValues[d.id_Param]).ResultValue.Res.sz_MO > 0)
			{
				DataGridTextBoxColumn fromTableStyle3 = new DataGridTextBoxColumn();
				fromTableStyle3.MappingName = "MO";
				fromTableStyle3.HeaderText = "среднее," + 
					((MeasParam.Attr)((MeasParam)Setting.MeasParamValues[d.id_Param]).List_Attr[241]).dimension;
				fromTableStyle3.Width = (this.dataGrid1.Width - 15) / 4 - 1;
				tableStyle.GridColumnStyles.Add(fromTableStyle3);
			}
			if(((MeasParam)Setting.MeasParamValues[d.id_Param]).ResultValue.Res.sz_SKO > 0)
			{
				DataGridTextBoxColumn fromTableStyle4 = new DataGridTextBoxColumn();
				fromTableStyle4.MappingName = "SKO";
				fromTableStyle4.HeaderText = "СКО," + 
					((MeasParam.Attr)((MeasParam)Setting.MeasParamValues[d.id_Param]).List_Attr[242]).dimension;
				fromTableStyle4.Width = (this.dataGrid1.Width - 15) / 4 - 1;
				tableStyle.GridColumnStyles.Add(fromTableStyle4);
			}
			// The style is added after its columns are complete, and the data source is set last
			// so the grid binds with the new columns.
			this.dataGrid1.TableStyles.Add(tableStyle);
			this.dataGrid1.DataSource = listTable;
		}
		/// <summary>
		/// Sets up a rolling time chart for text parameters: X is OLE Automation dates ending now.
		/// </summary>
		private void ConstructTimeChart(TDataEx d, MeasParam tmpPar)
		{
			//
			// Устанавливаем параметры графика
			//
			this.maxb = DateTime.Now.ToOADate();
			// OLE Automation dates count days, so 0.0208333332 days is about 30 minutes of
			// history.
			this.minb = maxb - 0.0208333332;
			fastChart1.TypeSeries = FastChart.Type_Series.Line;
			fastChart1.Series_Width = 2;
			d.chart_form = this;
			ChartView = 1;
			fastChart1.DateTime_X = true;
			d_Charting = d;
			key_Charting = Setting.curParamValues + "_" + 
				d_Charting.id_Signal + "_" + 
				d_Charting.id_measParam;

			UpdateMaskOnChart();

			fastChart1.Format_Y = d.Format_Param_Graph;
			fastChart1.Format_X = d.AXIS_X_Format;
			// 24*60*60/10 is integer division giving 8640, so the X step is 1/8640 day, i.e. 10
			// seconds.
			fastChart1.SetMinMax(d.minVal, d.maxVal, d.inc,
				this.minb, this.maxb, 1.0/(24*60*60/10));

			//
			// Подпись графика
			//
			String group = "";
			if (Setting.curParamValues > 0)
				group = "Ц" + Convert.ToString(Setting.curParamValues+1) + " ";
			label_Caption.Text = group + d.Name + "(" + d.AXIS_X_Dimension + ")_" + tmpPar.Name_Signal;
		}
		/// <summary>
		/// Starts the text view with the "no reading" text and refits the font for it.
		/// </summary>
		private void ConstructTextLabel(TDataEx d)
		{
			this.label_txt.Text = Setting.strNoMeters;
			this.label_txt.Visible = true;
			this.dataGrid1.Visible = false;
			this.label_txt.BringToFront();
			SetLabelFont();
		}
		private void pictureBox_Zoom_Click(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Splits the zoom strip into three zones: the left icon cycles the mode, the middle zone
		/// zooms in or scrolls up/left, the right zone zooms out or scrolls down/right.
		/// </summary>
		private void pictureBox_Zoom_MouseDown(object sender, MouseEventArgs e)
		{
			// With 16-pixel icons, X below 16 cycles the mode, 16 to 33 is the middle zone and 34
			// or more the right zone.
			int ZoomWidth = Resolution.SmallIconSize.Width;
			int ScrollWidth = Resolution.SmallIconSize.Width * 2 + 2;
			if(e.X < ZoomWidth)
			{
				Zoom_Index ++;
				ChangeZoom();
				return;
			}
			else if(e.X < ScrollWidth)
			{
				// Modes 0 and 1 zoom Y and X, 2 scrolls vertically and 3 horizontally; ChangeZoom
				// keeps Zoom_Index in 0..3.
				switch(Zoom_Index)
				{
					case 0:
						fastChart1.Zoom_Y();
						break;
					case 1:
						fastChart1.Zoom_X();
						break;
					case 2:
						fastChart1.Scroll_Up();
						break;
					case 3:
						fastChart1.Scroll_Left();
						break;
				}
				return;
			}
			else
			{
				switch(Zoom_Index)
				{
					case 0:
						fastChart1.UnZoom_Y();
						break;
					case 1:
						fastChart1.UnZoom_X();
						break;
					case 2:
						fastChart1.Scroll_Down();
						break;
					case 3:
						fastChart1.Scroll_Right();
						break;
				}
				return;
			}
		}
		/// <summary>
		/// Toggles between maximized and normal, saving the bounds before maximizing and restoring
		/// them after returning to normal; the icon always follows WinState.
		/// </summary>
		private void pBox_MaxMin_Click(object sender, EventArgs e)
		{
			if(WinState == 0)
			{	// переход с обычного режима на MDI
				this.rc_panel_chart = this.Bounds;
				this.WinState = 1;
				this.WindowState = FormWindowState.Maximized;
				this.pBox_MaxMin.Image = imageList_MaxMin.Images[WinState];
			}
			else
			{	// переход с MDI на обычный экран
				this.WinState = 0;
				this.pBox_MaxMin.Image = imageList_MaxMin.Images[WinState];
				this.WindowState = FormWindowState.Normal;
				this.Bounds = this.rc_panel_chart;
			}
		}
		/// <summary>
		/// Wraps Zoom_Index to 0 once it passes the last image, so the mode cycles 0, 1, 2, 3, 0;
		/// the image set follows the icon size.
		/// </summary>
		private void ChangeZoom()
		{
			if(Resolution.SmallIconSize.Width == 24)
			{
				if(Zoom_Index > imageList_Zoom_24x24.Images.Count - 1)
					Zoom_Index = 0;
				pictureBox_Zoom.Image = imageList_Zoom_24x24.Images[Zoom_Index];
			}
			else
			{
				if(Zoom_Index > imageList_Zoom_16x16.Images.Count - 1)
					Zoom_Index = 0;
				pictureBox_Zoom.Image = imageList_Zoom_16x16.Images[Zoom_Index];
			}
		}
		/// <summary>
		/// The cursor icon index is the chart's cursor state, which must stay below the three
		/// images in each list.
		/// </summary>
		public void ChangeCursors()
		{
			if(Resolution.SmallIconSize.Width == 24)
				pictureBox_Cursors.Image = imageList_Cursors_24x24.Images[fastChart1.cursors.State];
			else
				pictureBox_Cursors.Image = imageList_Cursors_16x16.Images[fastChart1.cursors.State];
		}
		/// <summary>
		/// Brings WinState and its icon back in step when the window state was changed from
		/// outside, then refreshes the chart.
		/// </summary>
		public void ChangeSize()
		{
			if(this.WindowState == FormWindowState.Maximized && WinState == 0)
			{
				WinState = 1;
				this.pBox_MaxMin.Image = imageList_MaxMin.Images[WinState];
			}
			if(this.WindowState == FormWindowState.Normal && WinState == 1)
			{
				WinState = 0;
				this.pBox_MaxMin.Image = imageList_MaxMin.Images[WinState];
			}

			fastChart1.Refresh();
		}
		/// <summary>
		/// Refits the text label font whenever the chart panel changes size.
		/// </summary>
		private void panel_Chart_Resize(object sender, EventArgs e)
		{
			SetLabelFont();
		}
		/// <summary>
		/// The setter stores the opposite state and then runs the click handler, which flips it, so
		/// the form ends in the requested state: 1 ends maximized, any other value ends normal.
		/// </summary>
		public int prWindowState
		{
			set
			{
				if(value == 1)
					WinState = 0;
				else
					WinState = 1;
				pBox_MaxMin_Click(this, new EventArgs());
			}
			get
			{
				return WinState;
			}
		}
		/// <summary>
		/// Same trick as prWindowState: setting 1 ends in table view, any other value in plot view,
		/// with icons and redraw done by the click handler.
		/// </summary>
		public int TableView
		{
			set
			{
				if(value == 1)
					iTableView = 0;
				else
					iTableView = 1;
				pictureBox_Tabl_Click(this, new EventArgs());
			}
			get
			{
				return iTableView;
			}
		}
        /// <summary>
        /// Like ConstructChart but for the HTML path: the caller passes the signature, and no
        /// caption, mask, cursor colours or table are set up.
        /// </summary>
        public void ConstructChartForHTML(string Signature)
        {
            if (d_Charting.typeParam == (int)Setting.e_TypeParam.Area)
            {
                ConstructAreaLineChartForHTML(Signature, FastChart.Type_Series.Area);
            }
            else if (d_Charting.typeParam == (int)Setting.e_TypeParam.FewLine)
            {
                ConstructAreaLineChartForHTML(Signature, FastChart.Type_Series.FewLine);
            }
            else if (d_Charting.typeParam == (int)Setting.e_TypeParam.Line)
            {
                ConstructAreaLineChartForHTML(Signature, FastChart.Type_Series.Line);
            }
            else if (d_Charting.typeParam == (int)Setting.e_TypeParam.Point)
            {
                ConstructAreaLineChartForHTML(Signature, FastChart.Type_Series.Point);
            }
            else if (d_Charting.typeParam == (int)Setting.e_TypeParam.Text)
            {
                this.ConstructTimeChartForHTML();
            }
            else
                ChartView = 0;

            if (ChartView == 1)
            {
                fastChart1.GraphColorChart = d_Charting.FontColor;
               
                OpenChart();
            }
            else
            {
                CloseChart();
            }
        }
        /// <summary>
        /// Works on the current d_Charting and the given signature; the range, width and X-step
        /// rules match ConstructAreaLineChart.
        /// </summary>
        private void ConstructAreaLineChartForHTML(string Signature, FastChart.Type_Series _type_Series)
        {
            TDataEx d = this.d_Charting;
            // Устанавливаем параметры графика
            this.maxb = d.X_maxVal;
            this.minb = d.X_minVal;
            d.chart_form = this;
            ChartView = 1;
            fastChart1.TypeSeries = _type_Series;
            d_Charting = d;
            key_Charting = Setting.curParamValues + "_" +
                d_Charting.id_Signal + "_" +
                d_Charting.id_measParam;

            if (_type_Series == FastChart.Type_Series.Point)
                fastChart1.Series_Width = 10;
            else
                fastChart1.Series_Width = 2;
            fastChart1.Format_X = d.AXIS_X_Format;
            fastChart1.Format_Y = d.Format_Param_Graph;
            fastChart1.SetMinMax(d.minVal, d.maxVal, d.inc,
                this.minb, this.maxb, 1);
            switch (Signature)
            {
                case "Spectr_dBm_25Hz":
                case "RG_Spectr_V_25Hz":
                case "TG_Spectr_V_25Hz":
                case "RT_Spectr_V_25Hz":
                case "SpectrPs_dBm_25Hz":
                    if (d.id_Signal == 876 || d.id_Signal == 827)
                        fastChart1.AreaDelta_X = 7.5;
                    else
                        fastChart1.AreaDelta_X = 12.5;
                    break;
                case "SPV_Spectr_V_Hz":
                    fastChart1.AreaDelta_X = 3.5;
                    break;
                case "Jph_deg_Hz":
                case "Jam_prc_Hz":
                    fastChart1.AreaDelta_X = 1.5;
                    break;
                case "M50Hz_dB_Hz":
                    fastChart1.AreaDelta_X = 25;
                    break;
                case "Echo_dB":
                    fastChart1.AreaDelta_X = 0.0003125;
                    break;
                case "Echo_Rate_dB":
                    fastChart1.Series_Width = 10;
                    break;
                default:
                    fastChart1.AreaDelta_X = 0;
                    break;
            }
        }
        /// <summary>
        /// Same 30-minute window and 10-second step as ConstructTimeChart, without mask or caption.
        /// </summary>
        private void ConstructTimeChartForHTML()
        {
            TDataEx d = d_Charting;
            //
            // Устанавливаем параметры графика
            //
            this.maxb = DateTime.Now.ToOADate();
            this.minb = maxb - 0.0208333332;
            fastChart1.TypeSeries = FastChart.Type_Series.Line;
            fastChart1.Series_Width = 2;
            d.chart_form = this;
            ChartView = 1;
            fastChart1.DateTime_X = true;
            d_Charting = d;
            key_Charting = Setting.curParamValues + "_" +
                d_Charting.id_Signal + "_" +
                d_Charting.id_measParam;

            fastChart1.Format_Y = d.Format_Param_Graph;
            fastChart1.Format_X = d.AXIS_X_Format;
            fastChart1.SetMinMax(d.minVal, d.maxVal, d.inc,
                this.minb, this.maxb, 1.0 / (24 * 60 * 60 / 10));

        }
        /// <summary>
        /// Takes the masks from the caller instead of from the MeasParam; text charts are left
        /// unchanged.
        /// </summary>
        public void UpdateMaskOnChartForHTML(TMASK Norm_H, TMASK Norm_L)
        {
            if (d_Charting == null)
                return;

            if (d_Charting.typeParam == (int)Setting.e_TypeParam.Area ||
                d_Charting.typeParam == (int)Setting.e_TypeParam.Line ||
                d_Charting.typeParam == (int)Setting.e_TypeParam.FewLine ||
                d_Charting.typeParam == (int)Setting.e_TypeParam.Point)
            {
                fastChart1.Mask_Dn = Norm_L;
                fastChart1.Mask_Up = Norm_H;
            }
        }
	}

}
