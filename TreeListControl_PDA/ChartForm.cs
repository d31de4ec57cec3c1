/*
 * Shows one measured parameter as a chart or a table inside a parent form, using a FastChart in
 * panel_Graph and a DataGrid or text label in panel_Table. ConstructChart, or
 * ConstructChartForHTML, picks the drawing mode from typeParam and sets the axes, caption and
 * masks, then opens or closes the chart. ViewTableGraph later redraws from the MeasParam found
 * through key_Charting, and PrepareTable refills the table rows. The icon strip in panel1 switches
 * between graph and table, cycles the cursor and zoom modes, and moves panel_Chart between the
 * parent and this form to maximize or restore it. key_Charting must be set before any lookup,
 * because MeasParamValues parses its first field.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using NewPocketControls;
using DataStruct;
using System.Runtime.InteropServices.API;

namespace TreeListControl_PDA
{
	/// <summary>
	/// The form is only a holder: its panel_Chart is what the user sees, either placed on _parent
	/// or filling this form when maximized.
	/// </summary>
	public class ChartForm : System.Windows.Forms.Form
	{
		#region Declarations
		/// <summary>
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu mainMenu1;
		public System.Windows.Forms.Panel panel_Chart;
		public System.Windows.Forms.Panel panel1;
		public System.Windows.Forms.PictureBox pictureBox_Cursors;
		public System.Windows.Forms.PictureBox Zoom_AutoY;
		public System.Windows.Forms.PictureBox pBox_Tabl;
		public System.Windows.Forms.Label label_Caption;
		public System.Windows.Forms.PictureBox pictureBox_Close;
		public System.Windows.Forms.Panel panel_Table;
		public System.Windows.Forms.Label label_txt;
		public System.Windows.Forms.DataGrid dataGrid1;
		public System.Windows.Forms.Panel panel_Graph;
		private System.Windows.Forms.ImageList imageList_Cursors_16x16;
		public System.Windows.Forms.PictureBox pictureBox_Zoom;
		private System.Windows.Forms.ImageList imageList_Zoom_16x16;
		public System.Windows.Forms.PictureBox pBox_MaxMin;
		private System.Windows.Forms.ImageList imageList_MaxMin;
		private System.Windows.Forms.ImageList imageList_Table_16x16;
		private System.Windows.Forms.ImageList imageList_Table_24x24;
		private System.Windows.Forms.ImageList imageList_Zoom_24x24;
		private System.Windows.Forms.ImageList imageList_Cursors_24x24;

		/// <summary>
		/// Created in the constructor rather than in InitializeComponent, with the chart font from
		/// Resolution, and docked to fill panel_Graph.
		/// </summary>
		public NewPocketControls.FastChart fastChart1;
		/// <summary>
		/// Row objects bound to dataGrid1; PrepareTable fills it only while the table view is
		/// selected.
		/// </summary>
		public ArrayList listTable;
		/// <summary>
		/// One style object reused across rebuilds: ReConstructTable clears its columns each time
		/// instead of making a new style.
		/// </summary>
		public DataGridTableStyle tableStyle;

		public DataStruct.TDataEx d_Charting;
		/// <summary>
		/// Built as "cycle_signal_measParam" from CommonData.Setting.curParamValues and the ids of
		/// d_Charting; for example cycle 0, signal 12 and parameter 1407 give "0_12_1407".
		/// </summary>
		public string key_Charting;
		// The tables of the chart's own cycle, the first number of its key (Setting.MeasParamValues
		// are those of the selected cycle). A chart left on a removed cycle finds nothing there.
		public Hashtable MeasParamValues {
			get {
				int cycle = int.Parse(key_Charting.Split('_')[0]);
				return cycle < CommonData.Setting.arrMeasParamValues.Count ? (Hashtable)CommonData.Setting.arrMeasParamValues[cycle] : new Hashtable();
			}
		}
		/// <summary>
		/// Lower and upper X bounds passed to SetMinMax and used for the initial cursors; the
		/// construct methods overwrite these defaults.
		/// </summary>
		public double minb = 0;
		public double maxb = 4000;

		/// <summary>
		/// Set to 1 by a construct method that accepted the typeParam and to 0 otherwise;
		/// ConstructChart opens the chart only on 1, and OpenChart resets it to 0.
		/// </summary>
		public int ChartView;

		public System.Collections.ArrayList SeriesX;
		public System.Collections.ArrayList SeriesY;

		public bool bClosed;

		/// <summary>
		/// Index of the zoom strip mode, 0 to 3 with four images, wrapped to 0 by ChangeZoom.
		/// </summary>
		int Zoom_Index;

		public int OrderCreate;
		#endregion
		/// <summary>
		/// Form that hosts panel_Chart while the chart is not maximized.
		/// </summary>
		private System.Windows.Forms.Form _parent;

		/// <summary>
		/// Builds the controls, sizes the form and panel to the parent's client area, adds the
		/// chart and lays out the icon strip for the current icon size. The chart stays empty until
		/// ConstructChart is called.
		/// </summary>
		public ChartForm(System.Windows.Forms.Form tmp_parent, System.Drawing.Rectangle ParentClientSize,DataStruct.TDataEx d)
		{
			_parent = tmp_parent;
			d_Charting = d;
			
			// Built again by the construct methods, which may move the chart onto the cycle
			// selected at that moment.
			key_Charting = CommonData.Setting.curParamValues.ToString()+"_"+this.d_Charting.id_Signal.ToString()+"_"+this.d_Charting.id_measParam.ToString();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Bounds = new Rectangle(0,0,ParentClientSize.Width,ParentClientSize.Height);

			this.panel_Chart.Bounds = new Rectangle(0,0,ParentClientSize.Width,ParentClientSize.Height);

			fastChart1 = new FastChart(Resolution.ChartFont);
			this.panel_Graph.Controls.Add(fastChart1);
			fastChart1.DoubleBuffer = true;
			fastChart1.Dock = DockStyle.Fill;

			// On a landscape screen narrower than 400 px the caption is hidden to leave room for
			// the icons; pBox_MaxMin_Click applies the same rule on restore.
			if((!Resolution.bScreenPortrait)&&(Resolution.szScreen.Width < 400)) {
				label_Caption.Visible = false;
			}
			label_Caption.Font = Resolution.ChartCaptionFont;

			// Point size 7 for typeParam 5 and the listed measurement ids, 2 for every other case,
			// including types 3 and 4 which are tested first.
			if(d.typeParam == 3 || d.typeParam == 4) {
				fastChart1.Size_Point = 2;
			}
			else if(d.typeParam == 5 
			   ||d.id_measParam == 1407
			   ||d.id_measParam == 1408
			   ||d.id_measParam == 1409
			   ||d.id_measParam == 1410
			   ||d.id_measParam == 1411
			   ||d.id_measParam == 1412
			   ||d.id_measParam == 1413
			   ||d.id_measParam == 1414
			   ||d.id_measParam == 1415
			   ||d.id_measParam == 1416
			   ||d.id_measParam == 1417
			   ||d.id_measParam == 1418
			   ||d.id_measParam == 1419

			   ||d.id_measParam == 1511
			   ||d.id_measParam == 1512
			   ||d.id_measParam == 1513

			   ||d.id_measParam == 1515
			   ||d.id_measParam == 1516
			   ||d.id_measParam == 1517
			   ||d.id_measParam == 1518
			   ||d.id_measParam == 1519
			   ||d.id_measParam == 1520
			   ||d.id_measParam == 1521
			   ||d.id_measParam == 1522
			   ||d.id_measParam == 1523
			   ||d.id_measParam == 1525
			   ||d.id_measParam == 1526

			   ||d.id_measParam == 1715
			   ||d.id_measParam == 1716
			   ||d.id_measParam == 1717
			   ||d.id_measParam == 1719

			   ||d.id_measParam == 1801
			   ||d.id_measParam == 1802
			   ||d.id_measParam == 1803

			   ||d.id_measParam == 1807
			   ||d.id_measParam == 2050
			   ||d.id_measParam == 2051
			   ||d.id_measParam == 2052
			   ||d.id_measParam == 2053
			   ||d.id_measParam == 2054
			   ||d.id_measParam == 2055
			   ||d.id_measParam == 2651
			   ||d.id_measParam == 2652
			   ||d.id_measParam == 2653
			   ||d.id_measParam == 2654
			   ||d.id_measParam == 2655
			   ||d.id_measParam == 2656
			   ||d.id_measParam == 2657
			   ||d.id_measParam == 2854
			   ||d.id_measParam == 2857
			   ||d.id_measParam == 2858
			   ||d.id_measParam == 2859
			   ||d.id_measParam == 2861
			   ||d.id_measParam == 2862
			   ||d.id_measParam == 3069
			   ||d.id_measParam == 3070
			   ||d.id_measParam == 3071
			   ||d.id_measParam == 3072)
			{
				fastChart1.Size_Point = 7;
			}
			else {
				fastChart1.Size_Point = 2;
			}
			// Leaves 30 px on two sides for the axis labels.
			fastChart1.SetMargin(30,0,0,30);

			panel1.SendToBack();
			pictureBox_Close.BringToFront();

			// Starts in graph view; ChangeTableView shows the icon for index 0.
			iTableView = 0;
			ChangeTableView();

			// Icons are laid right to left, each 2 px from the next, starting at the right edge.
			// With 16 px icons and a 384 px panel: close at 366, MaxMin at 348, table at 330, auto
			// Y at 312, the 52 px zoom strip at 258 and cursors at 240.
			pictureBox_Close.Bounds = new Rectangle(this.panel_Chart.ClientSize.Width - Resolution.SmallIconSize.Width-2,2,
				Resolution.SmallIconSize.Width,
				Resolution.SmallIconSize.Height);
			// The strip is 2 px taller than an icon on each side.
			panel1.Height = Resolution.SmallIconSize.Height+4;

			pBox_MaxMin.Bounds = new Rectangle(pictureBox_Close.Left-Resolution.SmallIconSize.Width-2,
				pictureBox_Close.Top,Resolution.SmallIconSize.Width,Resolution.SmallIconSize.Height);
			pBox_Tabl.Bounds = new Rectangle(pBox_MaxMin.Left-Resolution.SmallIconSize.Width-2,
				pictureBox_Close.Top,Resolution.SmallIconSize.Width,Resolution.SmallIconSize.Height);
			Zoom_AutoY.Bounds = new Rectangle(pBox_Tabl.Left-Resolution.SmallIconSize.Width-2,
				pictureBox_Close.Top,Resolution.SmallIconSize.Width,Resolution.SmallIconSize.Height);
			pictureBox_Zoom.Bounds =  new Rectangle(Zoom_AutoY.Left-(3*Resolution.SmallIconSize.Width+4)-2,
				pictureBox_Close.Top,3*Resolution.SmallIconSize.Width+4,Resolution.SmallIconSize.Height);
			pictureBox_Cursors.Bounds =  new Rectangle(pictureBox_Zoom.Left-Resolution.SmallIconSize.Width-2,
				pictureBox_Close.Top,Resolution.SmallIconSize.Width,Resolution.SmallIconSize.Height);

			// The caption spans the strip but for a pixel above and below: Mono draws no text in a
			// label no taller than its font's line, and an icon's 16 px is the line of Tahoma 10 in
			// the wider font a host without Tahoma gives.
			label_Caption.Bounds = new Rectangle(0,1,this.Width,Resolution.SmallIconSize.Height+2);

			// In landscape the strip is docked on top so it stays across the width when the form
			// resizes.
			if(!Resolution.bScreenPortrait) {
				panel1.Dock = DockStyle.Top;
			}

			// WinState is set directly rather than through prWindowState, which would toggle the
			// form through pBox_MaxMin_Click.
			this.WindowState = FormWindowState.Normal;
			WinState = 0;
			pBox_MaxMin.Image = imageList_MaxMin.Images[WinState];

			// Reads fastChart1.cursors, so it must run after fastChart1 is created above.
			ChangeCursors();

			// ChangeZoom sets the strip image for mode 0, the zoom on Y.
			Zoom_Index = 0;
			ChangeZoom();

			this.panel_Graph.Dock = DockStyle.Fill;

			this.panel_Table.Dock = DockStyle.Fill;

			this.dataGrid1.Dock = DockStyle.Fill;
			this.dataGrid1.Font = Resolution.TableFont;
			tableStyle = new DataGridTableStyle();
			listTable = new ArrayList();

			label_txt.Dock = DockStyle.Fill;
			label_txt.TextAlign = ContentAlignment.TopCenter;

			// Only acts for typeParam 0; label_txt was just docked to fill, so its size is the one
			// measured against.
			SetLabelFont();

			// Allocated empty here; the methods below neither read nor fill them.
			SeriesX = new ArrayList();
			SeriesY = new ArrayList();

			// Set to true by PrevCloseChart.
			bClosed = false;
		}//constructor

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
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
			// panel_Chart
			this.panel_Chart.Controls.Add(this.panel1);
			this.panel_Chart.Controls.Add(this.panel_Table);
			this.panel_Chart.Controls.Add(this.panel_Graph);
			this.panel_Chart.Location = new System.Drawing.Point(3, 3);
			this.panel_Chart.Name = "panel_Chart";
			this.panel_Chart.Size = new System.Drawing.Size(384, 187);
			this.panel_Chart.Resize += new System.EventHandler(this.panel_Chart_Resize);
			// panel1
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
			// pBox_MaxMin
			this.pBox_MaxMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pBox_MaxMin.BackColor = System.Drawing.SystemColors.WindowFrame;
			this.pBox_MaxMin.Image = ((System.Drawing.Image)(resources.GetObject("pBox_MaxMin.Image")));
			this.pBox_MaxMin.Location = new System.Drawing.Point(347, 1);
			this.pBox_MaxMin.Name = "pBox_MaxMin";
			this.pBox_MaxMin.Size = new System.Drawing.Size(16, 16);
			this.pBox_MaxMin.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pBox_MaxMin.Click += new System.EventHandler(this.pBox_MaxMin_Click);
			// pictureBox_Zoom
			this.pictureBox_Zoom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox_Zoom.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Zoom.Image")));
			this.pictureBox_Zoom.Location = new System.Drawing.Point(252, 1);
			this.pictureBox_Zoom.Name = "pictureBox_Zoom";
			this.pictureBox_Zoom.Size = new System.Drawing.Size(52, 16);
			this.pictureBox_Zoom.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Zoom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_Zoom_MouseDown);
			// pictureBox_Cursors
			this.pictureBox_Cursors.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox_Cursors.Location = new System.Drawing.Point(197, 0);
			this.pictureBox_Cursors.Name = "pictureBox_Cursors";
			this.pictureBox_Cursors.Size = new System.Drawing.Size(16, 16);
			this.pictureBox_Cursors.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Cursors.Click += new System.EventHandler(this.pictureBox_Cursors_Click);
			// Zoom_AutoY
			this.Zoom_AutoY.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.Zoom_AutoY.Image = ((System.Drawing.Image)(resources.GetObject("Zoom_AutoY.Image")));
			this.Zoom_AutoY.Location = new System.Drawing.Point(223, 1);
			this.Zoom_AutoY.Name = "Zoom_AutoY";
			this.Zoom_AutoY.Size = new System.Drawing.Size(16, 16);
			this.Zoom_AutoY.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.Zoom_AutoY.Click += new System.EventHandler(this.Zoom_AutoY_Click);
			// pBox_Tabl
			this.pBox_Tabl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pBox_Tabl.Image = ((System.Drawing.Image)(resources.GetObject("pBox_Tabl.Image")));
			this.pBox_Tabl.Location = new System.Drawing.Point(325, 2);
			this.pBox_Tabl.Name = "pBox_Tabl";
			this.pBox_Tabl.Size = new System.Drawing.Size(16, 16);
			this.pBox_Tabl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pBox_Tabl.Click += new System.EventHandler(this.pictureBox_Tabl_Click);
			// label_Caption
			this.label_Caption.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
			this.label_Caption.Location = new System.Drawing.Point(1, 1);
			this.label_Caption.Name = "label_Caption";
			this.label_Caption.Size = new System.Drawing.Size(190, 20);
			this.label_Caption.Text = "label1";
			// pictureBox_Close
			this.pictureBox_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox_Close.BackColor = System.Drawing.SystemColors.WindowFrame;
			this.pictureBox_Close.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Close.Image")));
			this.pictureBox_Close.Location = new System.Drawing.Point(365, 2);
			this.pictureBox_Close.Name = "pictureBox_Close";
			this.pictureBox_Close.Size = new System.Drawing.Size(16, 16);
			this.pictureBox_Close.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Close.Click += new System.EventHandler(this.pictureBox1_Click);
			// panel_Table
			this.panel_Table.Controls.Add(this.label_txt);
			this.panel_Table.Controls.Add(this.dataGrid1);
			this.panel_Table.Location = new System.Drawing.Point(68, 21);
			this.panel_Table.Name = "panel_Table";
			this.panel_Table.Size = new System.Drawing.Size(167, 86);
			// label_txt
			this.label_txt.Location = new System.Drawing.Point(9, 49);
			this.label_txt.Name = "label_txt";
			this.label_txt.Size = new System.Drawing.Size(141, 36);
			// dataGrid1
			this.dataGrid1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGrid1.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
			this.dataGrid1.Location = new System.Drawing.Point(9, 3);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.RowHeadersVisible = false;
			this.dataGrid1.Size = new System.Drawing.Size(150, 44);
			this.dataGrid1.TabIndex = 2;
			// panel_Graph
			this.panel_Graph.Location = new System.Drawing.Point(3, 20);
			this.panel_Graph.Name = "panel_Graph";
			this.panel_Graph.Size = new System.Drawing.Size(59, 89);
			// imageList_Cursors_16x16
			this.imageList_Cursors_16x16.Images.Clear();
			this.imageList_Cursors_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imageList_Cursors_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			this.imageList_Cursors_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
			// imageList_Zoom_16x16
			this.imageList_Zoom_16x16.ImageSize = new System.Drawing.Size(52, 16);
			this.imageList_Zoom_16x16.Images.Clear();
			this.imageList_Zoom_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
			this.imageList_Zoom_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
			this.imageList_Zoom_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
			this.imageList_Zoom_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
			// imageList_MaxMin
			this.imageList_MaxMin.Images.Clear();
			this.imageList_MaxMin.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
			this.imageList_MaxMin.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
			// imageList_Table_16x16
			this.imageList_Table_16x16.Images.Clear();
			this.imageList_Table_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
			this.imageList_Table_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
			// imageList_Table_24x24
			this.imageList_Table_24x24.ImageSize = new System.Drawing.Size(24, 24);
			this.imageList_Table_24x24.Images.Clear();
			this.imageList_Table_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
			this.imageList_Table_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
			// imageList_Zoom_24x24
			this.imageList_Zoom_24x24.ImageSize = new System.Drawing.Size(76, 24);
			this.imageList_Zoom_24x24.Images.Clear();
			this.imageList_Zoom_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
			this.imageList_Zoom_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource14"))));
			this.imageList_Zoom_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource15"))));
			this.imageList_Zoom_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource16"))));
			// imageList_Cursors_24x24
			this.imageList_Cursors_24x24.ImageSize = new System.Drawing.Size(24, 24);
			this.imageList_Cursors_24x24.Images.Clear();
			this.imageList_Cursors_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource17"))));
			this.imageList_Cursors_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource18"))));
			this.imageList_Cursors_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource19"))));
			// ChartForm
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
		#endregion

		/// <summary>
		/// 0 when panel_Chart sits on _parent, 1 when it fills this form; also the index of the
		/// MaxMin icon.
		/// </summary>
		private int WinState;
		/// <summary>
		/// The setter stores the opposite state and then calls pBox_MaxMin_Click, which toggles it.
		/// Setting 1 stores 0 and then maximizes, so WinState ends at 1; any other value stores 1
		/// and then restores, ending at 0.
		/// </summary>
		public int prWindowState {
			get {
				return WinState;
			}
			set {
				if(value == 1) {
					WinState = 0;
				}
				else {
					WinState = 1;
				}
				pBox_MaxMin_Click(this,new EventArgs());
			}
		}//prWindowState

		/// <summary>
		/// 0 for the graph view, 1 for the table view; also the index of the table icon.
		/// </summary>
		private int iTableView;
		/// <summary>
		/// Uses the same trick as prWindowState: it stores the opposite value and lets
		/// pictureBox_Tabl_Click toggle to the requested view, 1 for the table and anything else
		/// for the graph.
		/// </summary>
		public int TableView {
			get {
				return iTableView;
			}
			set {
				if(value == 1) {
					iTableView = 0;
				}
				else {
					iTableView = 1;
				}
				pictureBox_Tabl_Click(this,new EventArgs());
			}
		}//TableView

		/// <summary>
		/// Picks the largest bold Tahoma size at which the longest of three texts fits inside
		/// label_txt: the formatted maximum, the formatted minimum and the current text. It runs
		/// only for typeParam 0, the numeric type with a text label.
		/// </summary>
		public void SetLabelFont() {
			if(this.d_Charting.typeParam != 0) {
				return;
			}
			string s1,s2;

			s1 = this.d_Charting.maxVal.ToString(this.d_Charting.Format_Param,CommonData.Setting.cultureRus);
			s2 = this.d_Charting.minVal.ToString(this.d_Charting.Format_Param,CommonData.Setting.cultureRus);
			if(s2.Length > s1.Length) {
				s1 = s2;
			}
			if(this.label_txt.Text.Length > s1.Length ) {
				s1 = this.label_txt.Text;
			}

			// The text is measured on the label's own Graphics.
			Graphics graph = this.label_txt.CreateGraphics();

			// Size 5 is the fallback kept when even the smallest size does not fit.
			Font f = new Font("Tahoma",5,FontStyle.Bold);
			Font fResult = f;

			SizeF sf;

			// Sizes go up by 1 from 5 to 15, then by 5 (5, 6, … 14, 15, 20, 25 …) up to 245. The
			// first size that is too wide or too tall stops the loop, and the last one that fit is
			// used. If every size fits, f is left at the last one tried, which also fit.
			for(int i=5;i<250;) {
				f = new Font("Tahoma",i,FontStyle.Bold);
				sf = graph.MeasureString(s1,f);
				if(sf.Width < this.label_txt.Width && sf.Height < this.label_txt.Height) {
					fResult = f;
				}
				else {
					f = fResult;
					break;
				}
				if(i < 15) {
					i += 1;
				}
				else {
					i += 5;
				}
			}
			
			label_txt.Font = f;
			if(graph != null)
				graph.Dispose();
		}//SetLabelFont

		/// <summary>
		/// Moves the chart's cursors to their next state, shows the matching icon and repaints the
		/// plot.
		/// </summary>
		private void pictureBox_Cursors_Click(object sender, System.EventArgs e)
		{
			fastChart1.cursors.NextState();
			ChangeCursors();

			fastChart1.RepaintDrawRegion();
		}

		/// <summary>
		/// Toggles between the table and the graph. The zoom, auto Y and cursor icons are hidden in
		/// the table view, where they have nothing to act on. ViewTableGraph then refreshes
		/// whichever view is now visible, so the table gets its rows and the label gets its value.
		/// </summary>
		private void pictureBox_Tabl_Click(object sender, System.EventArgs e)
		{
			if(iTableView == 0) {
				//Таблица
				iTableView = 1;
				ChangeTableView();

				panel_Table.Visible = true;
				panel_Table.BringToFront();

				panel_Graph.Visible =false;

				Zoom_AutoY.Visible = false;
				pictureBox_Cursors.Visible =false;
				pictureBox_Zoom.Visible =false;

				this.ViewTableGraph();
			}
			else {
				//График
				iTableView = 0;
				ChangeTableView();

				panel_Graph.Visible = true;
				panel_Graph.BringToFront();
				panel_Table.Visible = false;

				Zoom_AutoY.Visible = true;
				pictureBox_Cursors.Visible =true;
				pictureBox_Zoom.Visible =true;

				this.ViewTableGraph();
			}

		}//pictureBox_Tabl_Click

		/// <summary>
		/// The 24 px image lists are used only when the small icon is exactly 24 px wide; any other
		/// width takes the 16 px lists.
		/// </summary>
		private void ChangeTableView() {
			if(Resolution.SmallIconSize.Width == 24) {
				pBox_Tabl.Image = imageList_Table_24x24.Images[iTableView];
			}
			else {
				pBox_Tabl.Image = imageList_Table_16x16.Images[iTableView];
			}
		}//ChangeTableView

		private void pictureBox1_Click(object sender, System.EventArgs e)
		{
			CloseChart();
		}

		/// <summary>
		/// Закрывает форму
		/// </summary>
		public void PrevCloseChart() {
			// Locks on the data item, which holds the chart_form back-reference that this method
			// clears. Moving panel_Chart back into this form with Controls.Add takes it off
			// whichever form hosts it, so it goes with this form when the form closes.
			lock(d_Charting) {
				d_Charting.chart_form = null;
				this.Controls.Add(panel_Chart);
				bClosed = true;
			}
		}


		public void CloseChart() {
			PrevCloseChart();
			// The form itself is never shown (its panel is), so it is given its window first:
			// Close raises Closing, which drops the chart from ChartForms, only on a form that has one.
			if (!IsHandleCreated) CreateHandle();
			this.Close();
		}
		/// <summary>
		/// Shows the graph view with all its icons and puts the panel in front. DoEvents lets the
		/// pending layout and paint run before the caller continues.
		/// </summary>
		public void OpenChart() {
			this.panel_Chart.Visible = true;
			this.panel_Graph.Visible = true;
			panel_Table.Visible = false;
			this.pBox_Tabl.Visible = true;

			Zoom_AutoY.Visible = true;
			pictureBox_Cursors.Visible =true;
			pictureBox_Zoom.Visible =true;

			// The form's title copies the caption set by the construct method.
			this.Text = label_Caption.Text;
			ChartView = 0;
			panel_Chart.BringToFront();
			Application.DoEvents();
		}

		/// <summary>
		/// Asks the chart to fit the Y axis to the data.
		/// </summary>
		private void Zoom_AutoY_Click(object sender, System.EventArgs e)
		{
			fastChart1.Zoom_AutoY();
		}//Zoom_AutoY_Click

		/// <summary>
		/// Redraws from the current result of the chart's parameter, and does nothing while
		/// d_Charting, its MeasParam, X or the needed values are missing. Types 1, 4, 3 and 5 draw
		/// as area, several lines, line and points. With type_Stat 0 they draw Val; with type_Stat
		/// 2 they draw the lower tolerance, or the upper one when there is no lower one. They then
		/// rebuild the table rows.
		/// </summary>
		public void ViewTableGraph() {
			if(d_Charting == null) {
				return;
			}

			CommonData.MeasParam tmpParametrs = (CommonData.MeasParam)(MeasParamValues[d_Charting.id_Param]);
			if(tmpParametrs == null) {
				return;
			}
			if(d_Charting.typeParam == 1 
				||d_Charting.typeParam == 3
				||d_Charting.typeParam == 4
				||d_Charting.typeParam == 5
				)
			{
				// X is required for every drawn series. type_Stat 2 needs at least one tolerance
				// array, and any other type_Stat needs Val.
				if(tmpParametrs.ResultValue.Res.X == null) {
					return;
				}
				if(tmpParametrs.type_Stat == 2) {
					//допуск только на средние
					if(
						tmpParametrs.ResultValue.Res.Dopusk_Dn == null
						&& tmpParametrs.ResultValue.Res.Dopusk_Up == null
						) {
						return;
					}
				}
				else {
					if(tmpParametrs.ResultValue.Res.Val == null) {
						return;
					}
				}
				if(d_Charting.typeParam == 1) {
					if(tmpParametrs.type_Stat == 0) {
						fastChart1.DrawArea(tmpParametrs.ResultValue.Res.X,
							(float[])tmpParametrs.ResultValue.Res.Val,
							tmpParametrs.ResultValue.Res.sz_X);
					}
					if(tmpParametrs.type_Stat == 2) {
						if(tmpParametrs.ResultValue.Res.Dopusk_Dn != null) {
							fastChart1.DrawArea(tmpParametrs.ResultValue.Res.X,
								tmpParametrs.ResultValue.Res.Dopusk_Dn,
								tmpParametrs.ResultValue.Res.sz_X);
						}
						else if(tmpParametrs.ResultValue.Res.Dopusk_Up != null) {
							fastChart1.DrawArea(tmpParametrs.ResultValue.Res.X,
							tmpParametrs.ResultValue.Res.Dopusk_Up,
							tmpParametrs.ResultValue.Res.sz_X);
						}
					}
					PrepareTable(tmpParametrs);
				}

				if(d_Charting.typeParam == 4) {
					if(tmpParametrs.type_Stat == 0) {
						fastChart1.DrawFewLine(tmpParametrs.ResultValue.Res.X,
							(float[])tmpParametrs.ResultValue.Res.Val,
							tmpParametrs.ResultValue.Res.sz_X);
					}
					if(tmpParametrs.type_Stat == 2) {
						if(tmpParametrs.ResultValue.Res.Dopusk_Dn != null) {
							fastChart1.DrawFewLine(tmpParametrs.ResultValue.Res.X,
								tmpParametrs.ResultValue.Res.Dopusk_Dn,
								tmpParametrs.ResultValue.Res.sz_X);
						}
						else if(tmpParametrs.ResultValue.Res.Dopusk_Up != null) {
							fastChart1.DrawFewLine(tmpParametrs.ResultValue.Res.X,
								tmpParametrs.ResultValue.Res.Dopusk_Up,
								tmpParametrs.ResultValue.Res.sz_X);
						}
					}
					PrepareTable(tmpParametrs);
				}
				if(d_Charting.typeParam == 3) {
					if(tmpParametrs.type_Stat == 0) {
						fastChart1.DrawLine(tmpParametrs.ResultValue.Res.X,
							(float[])tmpParametrs.ResultValue.Res.Val,
							tmpParametrs.ResultValue.Res.sz_X);
					}
					if(tmpParametrs.type_Stat == 2) {
						if(tmpParametrs.ResultValue.Res.Dopusk_Dn != null) {
							fastChart1.DrawLine(tmpParametrs.ResultValue.Res.X,
								tmpParametrs.ResultValue.Res.Dopusk_Dn,
								tmpParametrs.ResultValue.Res.sz_X);
						}
						else if(tmpParametrs.ResultValue.Res.Dopusk_Up != null) {
							fastChart1.DrawLine(tmpParametrs.ResultValue.Res.X,
								tmpParametrs.ResultValue.Res.Dopusk_Up,
								tmpParametrs.ResultValue.Res.sz_X);
						}
					}
					PrepareTable(tmpParametrs);
				}
				if(d_Charting.typeParam == 5) {
					if(tmpParametrs.type_Stat == 0) {
						fastChart1.DrawPoint(tmpParametrs.ResultValue.Res.X,
							(float[])tmpParametrs.ResultValue.Res.Val,
							tmpParametrs.ResultValue.Res.sz_X);
					}
					if(tmpParametrs.type_Stat == 2) {
						if(tmpParametrs.ResultValue.Res.Dopusk_Dn != null) {
							fastChart1.DrawPoint(tmpParametrs.ResultValue.Res.X,
								tmpParametrs.ResultValue.Res.Dopusk_Dn,
								tmpParametrs.ResultValue.Res.sz_X);
						}
						else if(tmpParametrs.ResultValue.Res.Dopusk_Up != null) {
							fastChart1.DrawPoint(tmpParametrs.ResultValue.Res.X,
								tmpParametrs.ResultValue.Res.Dopusk_Up,
								tmpParametrs.ResultValue.Res.sz_X);
						}
					}
					PrepareTable(tmpParametrs);
				}
			}
			else if(d_Charting.typeParam == 0) {
				//описываем числовой тип параметра
				if(tmpParametrs.State == CommonData.MeasParam.LevelStat.PARAMETER_RESULT) {
					// The label is updated only while the table panel is visible. The value
					// -100000000 in Val[0], like a null Val, shows CommonData.Setting.strNoMeters
					// instead of a number.
					if(panel_Table.Visible) {
						if(tmpParametrs.ResultValue.Res.Val == null ||
							((float[])tmpParametrs.ResultValue.Res.Val)[0] == -100000000) {
							label_txt.Text = CommonData.Setting.strNoMeters;
						}
						else {
							label_txt.Text = ((float[])tmpParametrs.ResultValue.Res.Val)[0].ToString(
							d_Charting.Format_Param,CommonData.Setting.cultureRus);
						}

						// Refits the font, because the new text may be longer than the widest text
						// measured before.
						SetLabelFont();
					}
					// The numeric type plots its history from DrawTime, with as many points as
					// DrawTime.y holds.
					if(panel_Graph.Visible) {
						fastChart1.DrawLine(tmpParametrs.DrawTime.x,
							tmpParametrs.DrawTime.y,tmpParametrs.DrawTime.y.Count);
					}
				}
			}
		}
		/// <summary>
		/// Rebuilds listTable with one row per X point, built by TGraphParamToTable from the result
		/// and a map from attribute id to number format. The rows are built only in the table view;
		/// in the graph view the list is left empty.
		/// </summary>
		public void PrepareTable(CommonData.MeasParam param) {
			bool new_ds = false;
			// When the row count changes, the grid is unbound first and bound again at the end, so
			// it picks up the new length; with the same count a Refresh is enough. In the graph
			// view the list is empty, so any nonzero sz_X causes a rebind.
			if(listTable.Count != param.ResultValue.Res.sz_X) {
				this.dataGrid1.DataSource = null;
				new_ds = true;
			}
			listTable.Clear();
			
			if(iTableView == 1) {
				Hashtable hash = new Hashtable();
				// Ids 240 and 86 always get the X-axis and value formats. 241, 242, 509 and 507
				// are added only when the parameter has them, and they are the same ids
				// ReConstructTable reads for the column headers.
				hash.Add(240,((DataStruct.TDataEx)param.d).AXIS_X_Format);
				hash.Add(86,((DataStruct.TDataEx)param.d).Format_Param);
				if(param.List_Attr[241] != null) {
					hash.Add(241,((CommonData.MeasParam.Attr)param.List_Attr[241]).fmt);
				}
				if(param.List_Attr[242] != null) {
					hash.Add(242,((CommonData.MeasParam.Attr)param.List_Attr[242]).fmt);
				}
				if(param.List_Attr[509] != null) {
					hash.Add(509,((CommonData.MeasParam.Attr)param.List_Attr[509]).fmt);
				}
				if(param.List_Attr[507] != null) {
					hash.Add(507,((CommonData.MeasParam.Attr)param.List_Attr[507]).fmt);
				}
			
				//table
				for(int _index=0;_index<param.ResultValue.Res.sz_X;_index++) {
					CommonData.TGraphParamToTable test = 
						new CommonData.TGraphParamToTable(param.ResultValue.Res,_index,hash);
					listTable.Add(test);
				}//table
			}
			if(new_ds) {
				this.dataGrid1.DataSource = this.listTable;
			}
			else {
				this.dataGrid1.Refresh();
			}
		}//PrepareTable

		/// <summary>
		/// Sets up the chart for the type of d_Charting: types 1, 4, 3 and 5 become an X/Y chart
		/// with a table, type 0 a time chart with a text label. Any other type sets ChartView to 0,
		/// which closes the form.
		/// </summary>
		public void ConstructChart(DataStruct.TDataEx d) {
			CommonData.MeasParam tmpParam = (CommonData.MeasParam)(MeasParamValues[d_Charting.id_Param]);
			//0 - Цифровое
			//1 - Спектр входного(неизмменяющегося вовремя) сигнала + допуск
			//3 - Кривая изменяющегося параметра
			if(d_Charting.typeParam == 1) {
				//Построение ГРАФИКА
				ConstructAreaLineChart(d,tmpParam,FastChart.Type_Series.Area);
				ConstructTable(d);		
			}
			else if(d_Charting.typeParam == 4) {
				ConstructAreaLineChart(d,tmpParam,FastChart.Type_Series.FewLine);
				ConstructTable(d);		
			}
			else if(d_Charting.typeParam == 3) {
				//КРивая изменяющегося параметра, Построение ГРАФИКА
				ConstructAreaLineChart(d,tmpParam,FastChart.Type_Series.Line);
				ConstructTable(d);		
			}
			else if(d_Charting.typeParam == 5) {
				ConstructAreaLineChart(d,tmpParam,FastChart.Type_Series.Point);
				ConstructTable(d);		
			}
			else if(d_Charting.typeParam == 0) {
				//Построение ГРАФИКА
				ConstructTimeChart(d,tmpParam);
				ConstructTextLabel(d);
			}
			else {
				ChartView = 0;
			}

			if(ChartView == 1) {
				//Установка цвета для текста,Осей
				//а так же цвет курсоров
				fastChart1.GraphColorChart = d_Charting.FontColor;
				Color colorCursor1 = Color.Blue;
				Color colorCursor2 = Color.Red;
				// Picks two cursor colors by the exact ARGB value of the font color. For example,
				// black 0xFF000000 gives lime and red, and red 0xFFFF0000 gives blue and green. An
				// unlisted color keeps blue and red, and neither of those equals an unlisted
				// color.
				switch((uint)d_Charting.FontColor.ToArgb()) {
					case (0xFF000000):
					case (0xFF0000FF):
					case (0xFF006600):
					case (0xFF800080):
					case (0xFF990000):
						colorCursor1 = Color.Lime;
						colorCursor2 = Color.Red;
						break;
					case (0xFFFF0000):
					case (0xFFFF9900):
						colorCursor1 = Color.Blue;
						colorCursor2 = Color.Green;
						break;
					case (0xFF3399FF):
						colorCursor1 = Color.Blue;
						colorCursor2 = Color.Lime;
						break;
				}
				
				fastChart1.cursors.Color_Cursor1 = colorCursor1;
				fastChart1.cursors.Color_Cursor2 = colorCursor2;

				// Reached only when a construct method above accepted the type and set ChartView
				// to 1.
				this.OpenChart();
			}
			else {
				CloseChart();
			}
		}//ConstructChart

		/// <summary>
		/// Создает график
		/// </summary>
		private void ConstructAreaLineChart(DataStruct.TDataEx d,
			CommonData.MeasParam tmpPar,
			FastChart.Type_Series _type_Series)
		{
			// The X range is taken from the data item, and the back-reference lets the data item
			// reach this chart.
			maxb = d.X_maxVal;
			minb = d.X_minVal;
			d.chart_form = this;
			ChartView = 1;
			this.fastChart1.TypeSeries = _type_Series;
			// d_Charting and key_Charting must be set before UpdateMaskOnChart, which finds the
			// parameter through MeasParamValues, and so through the key.
			this.d_Charting = d;
			this.key_Charting = CommonData.Setting.curParamValues.ToString()+"_"+this.d_Charting.id_Signal.ToString()+"_"+this.d_Charting.id_measParam.ToString();
			UpdateMaskOnChart();

			// Points are drawn with width 10 and every other series with width 2; the Echo_Rate_dB
			// case below sets 10 again.
			if(_type_Series == FastChart.Type_Series.Point) {
				fastChart1.Series_Width = 10;
			}
			else {
				fastChart1.Series_Width = 2;
			}
			
			
			//прорисовка формата оси
			fastChart1.Format_X = d.AXIS_X_Format;
			fastChart1.Format_Y = d.Format_Param_Graph;
			fastChart1.SetMinMax(d.minVal,d.maxVal,
				d.inc,minb,maxb,1d);

			string curPrmStr = "";
			//Добавление обозначения цифровой линии в заголовок
			if(CommonData.Setting.curParamValues > 0) {
				// A cycle other than 0 is shown in the caption counted from 1, so curParamValues 1
				// gives the prefix "Ц2 ".
				curPrmStr = "Ц" + (CommonData.Setting.curParamValues+1).ToString()+" ";
			}

			// For tolerance statistics, the caption and the Y format come from attribute 507 when
			// there is an upper norm, or from 509 when there is only a lower one.
			if(tmpPar.type_Stat == 2) {
				if(tmpPar.Norm_H != null) {
					label_Caption.Text = curPrmStr + d.Name +":допуск сверху,"
						+((CommonData.MeasParam.Attr)tmpPar.List_Attr[507]).dimension+
						"("+d.AXIS_X_Dimension+")";
					this.fastChart1.Format_Y = ((CommonData.MeasParam.Attr)tmpPar.List_Attr[507]).fmt;
				}
				else if(tmpPar.Norm_L != null) {
					label_Caption.Text = curPrmStr + d.Name +":допуск снизу,"
						+((CommonData.MeasParam.Attr)tmpPar.List_Attr[509]).dimension+
						"("+d.AXIS_X_Dimension+")";
					this.fastChart1.Format_Y = ((CommonData.MeasParam.Attr)tmpPar.List_Attr[509]).fmt;
				}
				else {
					label_Caption.Text = curPrmStr + d.Name;
				}
			}
			else {
				label_Caption.Text = curPrmStr + d.Name +"("+d.AXIS_X_Dimension+
					")_"+tmpPar.Name_Signal;
			}

			//установка начальных значений курсоров
			fastChart1.cursors.CursorsInit((maxb-minb)*0.3+minb,(d.maxVal-d.minVal)*0.6+d.minVal,
				(maxb-minb)*0.6+minb,(d.maxVal-d.minVal)*0.3+d.minVal,
				true);


			//смещение по оси
			switch(tmpPar.Signature) {
				// Only the five signatures that break out of the switch reach the id_Signal test
				// below. Each other case, the default included, sets its own value and returns.
				// Echo_Rate_dB returns without changing AreaDelta_X, so the chart keeps its
				// earlier offset.
				case "Spectr_dBm_25Hz":
					break;
				case "RG_Spectr_V_25Hz":
					break;
				case "TG_Spectr_V_25Hz":
					break;
				case "RT_Spectr_V_25Hz":
					break;
				case "SpectrPs_dBm_25Hz":
					break;
				case "SPV_Spectr_V_Hz":
					fastChart1.AreaDelta_X = 3.5;
					return;
				case "Jph_deg_Hz":
				case "Jam_prc_Hz":
					fastChart1.AreaDelta_X = 1.5;
					return;
				case "M50Hz_dB_Hz":
					fastChart1.AreaDelta_X = 25;
					return;
				case "Echo_dB":
					fastChart1.AreaDelta_X = 3.125e-4;
					return;
				case "Echo_Rate_dB":
					fastChart1.Series_Width = 10;
					return;
				default:
					//убираем смещение
					fastChart1.AreaDelta_X = 0;
					return;
			}//switch

			// For the five signatures above, signals 876 and 827 get an offset of 7.5 and any
			// other signal 12.5.
			if(tmpPar.id_Signal == 876 || tmpPar.id_Signal == 827) {
				fastChart1.AreaDelta_X = 7.5;
			}
			else {
				fastChart1.AreaDelta_X = 12.5;
			}
		}//ConstructAreaLineChart

		/// <summary>
		/// Copies the lower and upper norms of the parameter into the chart as masks, for types 1,
		/// 3, 4 and 5 only. It returns without changes when there is no data item or no parameter
		/// for the current key.
		/// </summary>
		public void UpdateMaskOnChart() {
			if(d_Charting == null) {
				return;
			}
			CommonData.MeasParam tmpPar = 
								(CommonData.MeasParam)MeasParamValues[d_Charting.id_Param];
			if(tmpPar == null) {
				return;
			}
			if(d_Charting.typeParam == 1 
			   ||d_Charting.typeParam == 3
			   ||d_Charting.typeParam == 4
			   ||d_Charting.typeParam == 5
			  )
			{
				fastChart1.Mask_Dn = (TMASK)tmpPar.Norm_L;
				fastChart1.Mask_Up = (TMASK)tmpPar.Norm_H;
			}
		}

		/// <summary>
		/// Shows the grid in place of the text label and rebuilds its columns.
		/// </summary>
		public void ConstructTable(DataStruct.TDataEx d) {
			label_txt.Visible = false;
			dataGrid1.Visible = true;
			dataGrid1.BringToFront();
			ReConstructTable(d);
			this.dataGrid1.Refresh();
		}//ConstructTable
		/// <summary>
		/// Rebuilds the grid style for the parameter. "ArrayList" is the mapping name the DataGrid
		/// uses for an ArrayList source, and each column's mapping name must match a property of
		/// the row objects in listTable.
		/// </summary>
		public void ReConstructTable(DataStruct.TDataEx d) {
			this.dataGrid1.TableStyles.Clear();
			this.tableStyle.MappingName = "ArrayList";
			this.tableStyle.GridColumnStyles.Clear();
			DataGridTextBoxColumn col1 = new DataGridTextBoxColumn();
			col1.MappingName = "x";
			col1.HeaderText = d.AXIS_X_Dimension;
			// A quarter of the grid width less 15, minus 1; a 150 px grid gives 135 / 4 = 33,
			// minus 1 = 32 px.
			col1.Width = (this.dataGrid1.Width-15)/4-1;

			DataGridTextBoxColumn col2 = new DataGridTextBoxColumn();
			// The y column header shows the upper tolerance with the dimension of attribute 507
			// when that array is not empty, and the plain dimension of the data item otherwise.
			if(((CommonData.MeasParam)MeasParamValues[d.id_Param]).ResultValue.Res.sz_Dopusk_Up > 0) {
				col2.HeaderText = "Допуск сверху,"
				+((CommonData.MeasParam.Attr)((CommonData.MeasParam)MeasParamValues[d.id_Param]).List_Attr[507]).dimension;
			}
			else if(((CommonData.MeasParam)MeasParamValues[d.id_Param]).ResultValue.Res.sz_Dopusk_Up > 0) {
				col2.HeaderText = "Допуск снизу,"
				+((CommonData.MeasParam.Attr)((CommonData.MeasParam)MeasParamValues[d.id_Param]).List_Attr[509]).dimension;
			}
			else {
				col2.HeaderText = d.Dimension;
			}
			col2.MappingName = "y";
			col2.Width = col1.Width;
			
			this.tableStyle.GridColumnStyles.Add(col1);
			this.tableStyle.GridColumnStyles.Add(col2);


			DataGridTextBoxColumn col3 = new DataGridTextBoxColumn();
			// The NORM, MO and SKO columns are added only when their arrays in the result have a
			// nonzero size; MO and SKO take their header dimensions from attributes 241 and 242.
			if(((CommonData.MeasParam)MeasParamValues[d.id_Param]).ResultValue.Res.sz_Norm > 0) {
				col3.MappingName = "NORM";
				col3.HeaderText = "отм.соотв.";
				col3.Width = (this.dataGrid1.Width-15)/4-1;
				this.tableStyle.GridColumnStyles.Add(col3);
			}

			DataGridTextBoxColumn col4 = new DataGridTextBoxColumn();
			if(((CommonData.MeasParam)MeasParamValues[d.id_Param]).ResultValue.Res.sz_MO > 0) {
				col4.MappingName = "MO";
				col4.HeaderText = "среднее,"
				+((CommonData.MeasParam.Attr)((CommonData.MeasParam)MeasParamValues[d.id_Param]).List_Attr[241]).dimension;
				col4.Width = (this.dataGrid1.Width-15)/4-1;
				this.tableStyle.GridColumnStyles.Add(col4);
			}

			DataGridTextBoxColumn col5 = new DataGridTextBoxColumn();
			if(((CommonData.MeasParam)MeasParamValues[d.id_Param]).ResultValue.Res.sz_SKO > 0) {
				col5.MappingName = "SKO";
				col5.HeaderText = "СКО,"
				+((CommonData.MeasParam.Attr)((CommonData.MeasParam)MeasParamValues[d.id_Param]).List_Attr[242]).dimension;
				col5.Width = (this.dataGrid1.Width-15)/4-1;
				this.tableStyle.GridColumnStyles.Add(col5);
			}

			this.dataGrid1.TableStyles.Add(tableStyle);
			// Binds the grid to listTable, which PrepareTable fills.
			this.dataGrid1.DataSource = this.listTable;
		}//ReConstructTable

		/// <summary>
		/// Sets up a line chart over time for the numeric type. The X axis holds OLE Automation
		/// dates, counted in days, so the window runs from 0.0208333332 day (about 30 minutes)
		/// before now up to now, and 1/(24·3600) day is one second.
		/// </summary>
		private void ConstructTimeChart(DataStruct.TDataEx d,CommonData.MeasParam tmpPar) {
			DataStruct.TDataEx tmpData = d;
			maxb = DateTime.Now.ToOADate();
			minb = this.maxb - 0.0208333332;
			fastChart1.TypeSeries = FastChart.Type_Series.Line;
			fastChart1.Series_Width = 2;
			tmpData.chart_form = this;
			ChartView = 1;
			// Makes the chart read X values as dates.
			fastChart1.DateTime_X = true;
			this.d_Charting = tmpData;
			this.key_Charting = CommonData.Setting.curParamValues.ToString()+"_"+this.d_Charting.id_Signal.ToString()+"_"+this.d_Charting.id_measParam.ToString();
			// Called after key_Charting is set, for the same reason as in ConstructAreaLineChart;
			// for typeParam 0 it changes no mask.
			UpdateMaskOnChart();
			fastChart1.Format_Y = tmpData.Format_Param_Graph;
			fastChart1.Format_X = tmpData.AXIS_X_Format;
			fastChart1.SetMinMax(tmpData.minVal,tmpData.maxVal,
				tmpData.inc,minb,maxb,1/(24.0*3600));


			string curPrmStr = "";
			//Добавление обозначения цифровой линии в заголовок
			if(CommonData.Setting.curParamValues > 0) {
				curPrmStr = "Ц" + (CommonData.Setting.curParamValues+1).ToString()+" ";
			}
			label_Caption.Text = curPrmStr + d.Name +"("+tmpData.AXIS_X_Dimension+")_"+tmpPar.Name_Signal;
		}
		/// <summary>
		/// Shows the label in place of the grid with the text for no measurement, until
		/// ViewTableGraph writes a value, and fits the font to it.
		/// </summary>
		private void ConstructTextLabel(DataStruct.TDataEx d) {
			label_txt.Text = CommonData.Setting.strNoMeters;
			label_txt.Visible = true;
			dataGrid1.Visible = false;
			label_txt.BringToFront();
			
			SetLabelFont();
		}//ConstructTextLabel

		private void pictureBox_Zoom_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// The strip has three zones measured from its left edge: the first icon width cycles the
		/// mode, the next zone up to 2·width+2 zooms in or scrolls up or left, and the rest zooms
		/// out or scrolls down or right. With 16 px icons: x below 16 cycles, 16 to 33 zooms in, 34
		/// and up zooms out.
		/// </summary>
		private void pictureBox_Zoom_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int width_1 = Resolution.SmallIconSize.Width;
			int width_2 = Resolution.SmallIconSize.Width*2+2;
			if(e.X < width_1) {
				// ChangeZoom wraps the index back to 0 after the last image.
				Zoom_Index += 1;
				ChangeZoom();
			}
			else if(e.X < width_2) {
				switch(Zoom_Index) {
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
				}//switch
			}
			else {
				switch(Zoom_Index) {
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
				}//switch
			}

		}

		Rectangle rc_panel_chart;
		/// <summary>
		/// Maximizing saves the panel bounds, moves panel_Chart into this form filled, and shows
		/// the form maximized. Restoring hides the form, moves the panel back to _parent at the
		/// saved bounds, and reapplies the caption rule of the constructor.
		/// </summary>
		private void pBox_MaxMin_Click(object sender, System.EventArgs e)
		{
			if(WinState == 0) {
				//переход в полноэкранный режим
				rc_panel_chart = panel_Chart.Bounds;
				this.Controls.Add(panel_Chart);
				panel_Chart.Dock = DockStyle.Fill;

				this.WindowState = FormWindowState.Maximized;
				WinState = 1;
				pBox_MaxMin.Image = imageList_MaxMin.Images[WinState];

				this.label_Caption.Visible = true;
				this.Show();
			}
			else {
				WinState = 0;
				this.Visible = false;

				this.WindowState = FormWindowState.Normal;
				pBox_MaxMin.Image = imageList_MaxMin.Images[WinState];

				_parent.Controls.Add(panel_Chart);
				// Under Mono, Dock None takes back the bounds from before Fill without moving the
				// panel there, and setting those same bounds again moves nothing: the panel first
				// takes the place that Fill gave it as its own, so the bounds set last move it.
				panel_Chart.Bounds = panel_Chart.Bounds;
				panel_Chart.Dock = DockStyle.None;
				panel_Chart.Bounds = rc_panel_chart;
				panel_Chart.BringToFront();

				if((!Resolution.bScreenPortrait)&&(Resolution.szScreen.Width < 400)) {
					label_Caption.Visible = false;
				}
			}
		}


		/// <summary>
		/// Shows the image for the zoom mode, wrapping Zoom_Index to 0 when it passes the last
		/// image of the list in use.
		/// </summary>
		private void ChangeZoom()
		{
			if(Resolution.SmallIconSize.Width == 24) {
				if(Zoom_Index > imageList_Zoom_24x24.Images.Count-1) {
					Zoom_Index = 0;
				}
				pictureBox_Zoom.Image =  imageList_Zoom_24x24.Images[Zoom_Index];
			}
			else {
				if(Zoom_Index > imageList_Zoom_16x16.Images.Count-1) {
					Zoom_Index = 0;
				}
				pictureBox_Zoom.Image =  imageList_Zoom_16x16.Images[Zoom_Index];
			}
		}//ChangeZoom

		/// <summary>
		/// The cursor state, cast to int, indexes the three images of the cursor list for the
		/// current icon size.
		/// </summary>
		public void ChangeCursors() {
			if(Resolution.SmallIconSize.Width == 24) {
				pictureBox_Cursors.Image = imageList_Cursors_24x24.Images[(int)fastChart1.cursors.State];
			}
			else {
				pictureBox_Cursors.Image = imageList_Cursors_16x16.Images[(int)fastChart1.cursors.State];
			}
		}

		public void ChangeSize() {
		}//ChangeSize

		/// <summary>
		/// A new panel size changes the label size, so the font is fitted again.
		/// </summary>
		private void panel_Chart_Resize(object sender, System.EventArgs e)
		{
			SetLabelFont();
		}

		/// <summary>
		/// Построение графика для HTML
		/// </summary>
		/// <param name="Signature"></param>
		public void ConstructChartForHTML(string Signature)
		{
			if(d_Charting.typeParam == 1)
			{
				ConstructAreaLineChartForHTML(Signature,FastChart.Type_Series.Area);
			}
			else if(d_Charting.typeParam == 4)
			{
				ConstructAreaLineChartForHTML(Signature,FastChart.Type_Series.FewLine);
			}
			else if(d_Charting.typeParam == 3)
			{
				ConstructAreaLineChartForHTML(Signature,FastChart.Type_Series.Line);
			}
			else if(d_Charting.typeParam == 5)
			{
				ConstructAreaLineChartForHTML(Signature,FastChart.Type_Series.Point);
			}
			else if(d_Charting.typeParam == 0)
			{
				ConstructTimeChartForHTML();
			}
			else
			{
				ChartView = 0;
			}

			if (ChartView == 1)
			{
				//Установка цвета для текста,Осей
				fastChart1.GraphColorChart = d_Charting.FontColor;
				this.OpenChart();
			}
			else
			{
				CloseChart();
			}
		}


		/// <summary>
		/// Вариант метода ConstructAreaLineChart
		/// для построения графика для HTML
		/// </summary>
		private void ConstructAreaLineChartForHTML(string Signature,
			FastChart.Type_Series _type_Series)
		{
			DataStruct.TDataEx tmpData = d_Charting;
			maxb = d_Charting.X_maxVal;
			minb = d_Charting.X_minVal;
			tmpData.chart_form = this;
			ChartView = 1;
			this.fastChart1.TypeSeries = _type_Series;
			d_Charting = tmpData;
			this.key_Charting = CommonData.Setting.curParamValues.ToString()+"_"+this.d_Charting.id_Signal.ToString()+"_"+this.d_Charting.id_measParam.ToString();

			if(_type_Series == FastChart.Type_Series.Point) {
				fastChart1.Series_Width = 10;
			}
			else {
				fastChart1.Series_Width = 2;
			}
			
			
			//прорисовка формата оси
			fastChart1.Format_X = tmpData.AXIS_X_Format;
			fastChart1.Format_Y = tmpData.Format_Param_Graph;
			fastChart1.SetMinMax(tmpData.minVal,tmpData.maxVal,
				tmpData.inc,minb,maxb,1d);


			//смещение по оси
			switch(Signature) {
				case "Spectr_dBm_25Hz":
					break;
				case "RG_Spectr_V_25Hz":
					break;
				case "TG_Spectr_V_25Hz":
					break;
				case "RT_Spectr_V_25Hz":
					break;
				case "SpectrPs_dBm_25Hz":
					break;
				case "SPV_Spectr_V_Hz":
					fastChart1.AreaDelta_X = 3.5;
					return;
				case "Jph_deg_Hz":
				case "Jam_prc_Hz":
					fastChart1.AreaDelta_X = 1.5;
					return;
				case "M50Hz_dB_Hz":
					fastChart1.AreaDelta_X = 25;
					return;
				case "Echo_dB":
					fastChart1.AreaDelta_X = 3.125e-4;
					return;
				case "Echo_Rate_dB":
					fastChart1.Series_Width = 10;
					return;
				default:
					//убираем смещение
					fastChart1.AreaDelta_X = 0;
					return;
			}//switch

			if(tmpData.id_Signal == 876 || tmpData.id_Signal == 827) {
				fastChart1.AreaDelta_X = 7.5;
			}
			else {
				fastChart1.AreaDelta_X = 12.5;
			}
		}


		/// <summary>
		/// Вариант метода ConstructTimeChart
		/// для построения графика для HTML
		/// </summary>
		private void ConstructTimeChartForHTML()
		{
			DataStruct.TDataEx tmpData = d_Charting;
			maxb = DateTime.Now.ToOADate();
			minb = this.maxb - 0.0208333332;
			fastChart1.TypeSeries = FastChart.Type_Series.Line;
			fastChart1.Series_Width = 2;
			tmpData.chart_form = this;
			ChartView = 1;
			fastChart1.DateTime_X = true;
			d_Charting = tmpData;
			this.key_Charting = CommonData.Setting.curParamValues.ToString()+"_"+this.d_Charting.id_Signal.ToString()+"_"+this.d_Charting.id_measParam.ToString();

			fastChart1.Format_Y = tmpData.Format_Param_Graph;
			fastChart1.Format_X = tmpData.AXIS_X_Format;
			fastChart1.SetMinMax(tmpData.minVal,tmpData.maxVal,
				tmpData.inc,minb,maxb,1/(24.0*3600));
		}


		/// <summary>
		/// Sets the chart masks from the given norms rather than from MeasParamValues, for types 1,
		/// 3, 4 and 5 only.
		/// </summary>
		public void UpdateMaskOnChartForHTML(TMASK Norm_H,TMASK Norm_L) 
		{
			if(d_Charting == null)
			{
				return;
			}

			if(d_Charting.typeParam == 1 
				||d_Charting.typeParam == 3
				||d_Charting.typeParam == 4
				||d_Charting.typeParam == 5
				)
			{
				fastChart1.Mask_Dn = Norm_L;
				fastChart1.Mask_Up = Norm_H;
			}
		}



	}//ChartForm
}//TreeListControl_PDA
