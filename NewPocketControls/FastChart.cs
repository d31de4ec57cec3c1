/*
 * A Windows Forms chart control that turns stored X/Y data into pixel polylines or a filled step
 * polygon. It paints them, together with axes, grid, masks and cursors, into a backing bitmap. The
 * Draw* entry points copy the data into _series_X/_series_Y, and a Smart* method either reduces it
 * to a few points per pixel column of the current view or keeps it raw. SeriesAdd or AreaSeriesAdd
 * then converts the result to Point arrays in arrSeries and calls Refresh, and OnPaint renders
 * everything. Each view change (zoom, scroll, resize, new limits) clamps the cur_* bounds through
 * ChartScale or SetAxisGridPoint, calls MaskUpdate, and rebuilds arrSeries from the stored data
 * through RepaintDrawRegion. UpdateSizeChart must run before any drawing, because it creates Img,
 * gr_Image and the plot rectangles.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace NewPocketControls
    {
    public class FastChart : System.Windows.Forms.UserControl
        {
        private const string KERNEL_DLL = "kernel32.dll";
        private const string USER32_DLL = "user32.dll";
        /// <summary>
        /// GetDC and ReleaseDC give a window DC drawn to outside the Paint event; each GetDC must
        /// be matched with ReleaseDC on the same handle. The chart does not call them: a DC
        /// wrapped by Graphics.FromHdc cannot be drawn to under Mono, so the window Graphics
        /// comes from CreateGraphics.
        /// </summary>
        [DllImport(USER32_DLL, CharSet = CharSet.Auto)]
        public static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport(USER32_DLL, CharSet=CharSet.Auto)]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        internal IntPtr hdc;
        /// <summary>
        /// Window Graphics handed to AxisGrid.SetAxisGridPoint on every bounds change;
        /// UpdateSizeChart disposes and recreates it, and Dispose releases it.
        /// </summary>
        internal Graphics gr_Form;
        /// <summary>
        /// Target of all chart drawing: a Graphics on Img when DoubleBuffer is on, otherwise a
        /// window Graphics. UpdateSizeChart and the DoubleBuffer setter recreate it, so callers
        /// must not keep a reference to it.
        /// </summary>
        internal Graphics gr_Image;
        /// <summary>
        /// Backing bitmap the size of the whole control; OnPaint copies it to the screen at (0,0)
        /// and ToJpg saves it.
        /// </summary>
        internal Bitmap Img;
        /// <summary>
        /// Shared with cursors; holds the scale (dpx_X, dpx_Y, _min_X, _min_Y) that SeriesAdd and
        /// AreaSeriesAdd read, so SetAxisGridPoint must have set it for the current view before
        /// series are built.
        /// </summary>
        public ChartAxisGrid AxisGrid;
        Pen _pen;
        SolidBrush _drawBrush;
        Rectangle _rc_control;
        Rectangle _rc_drawing;
        Rectangle _rc_axis;
        /// <summary>
        /// Pixel gaps between the control frame and the axis rectangle; they change only through
        /// SetMargin, which re-lays out the chart.
        /// </summary>
        int _marginLeft=30;
        int _marginTop=5;
        int _marginRight=5;
        int _marginBottom=30;
        /// <summary>
        /// Fixed limits of the chart: ChartScale clamps every proposed view to them, UnZoom returns
        /// to them, and SetMinMax replaces them.
        /// </summary>
        double _maximum_Y=1;
        double _maximum_X=1000;
        double _minimum_X=22;
        double _minimum_Y=0;
        /// <summary>
        /// Grid steps per axis; ChartScale keeps each visible span at least five of them wide, so
        /// with _incr_Y 0.02 the Y view cannot be narrower than 0.1.
        /// </summary>
        double _incr_Y=0.02,_incr_X=1;
        /// <summary>
        /// Diameter in pixels of the dots drawn for lone points and for Type_Series.Point.
        /// </summary>
        int _size_point=2;
        /// <summary>
        /// Line thickness in pixels. SeriesAdd produces it by adding shifted copies of each
        /// polyline, and the private DrawPoint also scales its vertical thresholds by it.
        /// </summary>
        int _series_width=1;
        string _format_X="0.#";
        string _format_Y="0.#";
        /// <summary>
        /// Scratch lists of reduced data values, not pixels, that the Smart* methods fill and hand
        /// to SeriesAdd or AreaSeriesAdd; they are cleared at the start of each build.
        /// </summary>
        public ArrayList SeriesX,SeriesY;
        
        /// <summary>
        /// Passed to every SetAxisGridPoint call; its global limits are set by the constructors,
        /// SetMinMax and SetMax_X.
        /// </summary>
        public Global_Val _global_val;
        /// <summary>
        /// Drag distance in pixels that separates a click from a zoom or scroll gesture; it drops
        /// to 10 on small screens.
        /// </summary>
        int zone_no_Zoom=20;
        /// <summary>
        /// Smallest drag along one axis, in pixels, that MouseUp treats as a scroll.
        /// </summary>
        int zone_Scroll=5;
        bool _double_buffer = true;

        /// <summary>
        /// Visible data range. Each zoom and scroll computes new bounds, lets ChartScale and
        /// SetAxisGridPoint adjust them, and stores the result here; the Smart* builders read these
        /// fields to skip data outside the view.
        /// </summary>
        public double cur_maximum_Y;
        public double cur_minimum_Y;
        public double cur_maximum_X;
        public double cur_minimum_X;

        Color _BackColorChart=Color.White;
        Color _GraphColorChart=Color.Red;
        Color _TextColorChart=Color.Black;
        /// <summary>
        /// Polylines in pixel coordinates, one Point[] per entry, that DrawSeries paints; for area
        /// types only the first entry is filled. SeriesAdd and AreaSeriesAdd rebuild it from
        /// scratch.
        /// </summary>
        ArrayList arrSeries;
        /// <summary>
        /// Optional overlays. When set they are drawn under the grid, are told about each scale
        /// change through MaskUpdate, and may widen the range found by Zoom_AutoY.
        /// </summary>
        TMASK _mask_up=null;
        TMASK _mask_dn=null;
        /// <summary>
        /// Brush for the area around the plot; it is replaced whenever BackColorChart changes.
        /// </summary>
        System.Drawing.Brush br;

        /// <summary>
        /// _pen_series draws lines, and brush_area_series fills areas and dots; the GraphColorChart
        /// setter replaces both.
        /// </summary>
        System.Drawing.Pen _pen_series=null;
        System.Drawing.Brush brush_area_series;
        //Тип графика
        private Type_Series _type_series;
        /// <summary>
        /// Last data handed to a Draw* method, kept so that RepaintDrawRegion can rebuild arrSeries
        /// after a zoom, scroll or resize. A Y value of -10e7 marks a gap.
        /// </summary>
        double []_series_X;
        double []_series_Y;
        /// <summary>
        /// Subtracted from every X by the area builders and passed to cursors along with the data.
        /// </summary>
        double _area_delta_x=0;//Смещение по X на эту величину

        bool _bDateTime_X=false;
        
        
        /// <summary>
        /// Chart cursors; the mouse handlers pass every press and move to them before any zoom
        /// handling, and DrawRegion paints them over the series.
        /// </summary>
        public Cursors cursors;

        //--------------------------------------------
        //Компоненты для формирования и отображения зума
        //--------------------------------------------
        public bool ZoomActive=false;//Был нажат клавиша Ctrl
        /// <summary>
        /// ZoomStart is set by MouseDown only while ZoomActive is true and is cleared by every
        /// MouseUp. ZoomContinue becomes true once the drag passes zone_no_Zoom, and only then does
        /// MouseUp act.
        /// </summary>
        public bool ZoomStart=false;//Был нажат левый клавиша мышки для начала
        public bool ZoomContinue=false;//Идет перетаскивание мышкой при зуме
        /// <summary>
        /// Drag rectangle in client pixels: Left/Top is the press point, and Width/Height follow
        /// the mouse only for down-right drags.
        /// </summary>
        Rectangle rc_zoom;
        Pen _pen_Zoom;
        //--------------------------------------------
        //--------------------------------------------
        public bool SmallPosition=false;
        //Время на текущий момент
        double curtime_interval;
        /// <summary>
        /// Builds the drawing objects and AxisGrid, lays out the chart at its designer size and
        /// places the two cursors.
        /// </summary>
        public FastChart()
            {
            _Font=new Font("Tahoma",8, FontStyle.Regular);
            // CreateGraphics creates the window, so the control can measure text before layout.
            gr_Form = this.CreateGraphics();
            
            // Control double buffering and the private bitmap both start enabled, matching
            // _double_buffer.
            this.DoubleBuffered=true;
            // The global limits start equal to the fixed limits, and the view starts at them too.
            _global_val._global_maximum_X=_maximum_X;
            _global_val._global_maximum_Y=_maximum_Y;
            _global_val._global_minimum_X=_minimum_X;
            _global_val._global_minimum_Y=_minimum_Y;
            cur_minimum_X=_minimum_X;
            cur_maximum_X=_maximum_X;
            cur_minimum_Y=_minimum_Y;
            cur_maximum_Y=_maximum_Y;
            SeriesX=new ArrayList();
            SeriesY=new ArrayList();
            br=new System.Drawing.SolidBrush(this._BackColorChart);
            _pen=new Pen(this._TextColorChart,1);
            _drawBrush=new SolidBrush(_TextColorChart);
            _pen_series=new Pen(_GraphColorChart);
            brush_area_series=new SolidBrush(_GraphColorChart);
            _pen_Zoom=new Pen(System.Drawing.Color.DarkSlateGray);
            this.BackColor=System.Drawing.Color.White;
            //Для хранения графика
            arrSeries=new ArrayList( 20 );
            //Инициализируем компонент
            AxisGrid=new ChartAxisGrid( gr_Form , _Font);
            cursors=new Cursors( this, AxisGrid );
            InitializeComponent();
            // Creates Img, gr_Image and the plot rectangles; OnPaint draws through gr_Image, so
            // this has to run before the first paint.
            UpdateSizeChart();
            //------------------------------------------------
            //для расположения курсоров при первоначальной инициализации
            //определяем центральные координаты
            double cX1 = (AxisGrid._max_X - AxisGrid._min_X)*0.3f + AxisGrid._min_X;
            // Cursors start at 30% and 60% of the X span and at 60% and 30% of the Y span. With an
            // axis from 22 to 1000 and from 0 to 1, cX1 is about 315.4, cX2 about 608.8, cY1 0.6
            // and cY2 0.3.
            double cX2 = (AxisGrid._max_X - AxisGrid._min_X)*0.6f+AxisGrid._min_X;
            double cY1 = (AxisGrid._max_Y - AxisGrid._min_Y)*0.6f + AxisGrid._min_Y;
            double cY2 = (AxisGrid._max_Y - AxisGrid._min_Y)*0.3f+AxisGrid._min_Y;
            //рассчитываем реальные координаты и инициализируем курсоры
            cursors.CursorsInit( cX1,cY1,cX2,cY2,false);
            //------------------------------------------------
            //Подключение к делегатам
            this.MouseDown+=new MouseEventHandler( FastChart_MouseDown);
            this.MouseMove+=new MouseEventHandler( FastChart_MouseMove );
            this.MouseUp+=new MouseEventHandler( FastChart_MouseUp );
            // Screens narrower than 400 pixels get a smaller drag threshold, so shorter drags
            // still zoom; zone_Scroll stays at 5.
            if( System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width < 400)
                SmallPosition=true;
            if( SmallPosition)
                {
                zone_no_Zoom=10;
                zone_Scroll=5;
                }
            // Starting ShiftNextTime window width; UnZoom restores the same constant when
            // DateTime_X is set.
            curtime_interval=0.0208333332;
            }
        /// <summary>
        /// Same setup as the default constructor, but with the given label font; layout stays
        /// suspended until the cursors and mouse handlers are in place.
        /// </summary>
        public FastChart( System.Drawing.Font _fnt)
            {
            this.SuspendLayout();
            _Font=_fnt;
            gr_Form = this.CreateGraphics();
            
            this.DoubleBuffered=true;
            _global_val._global_maximum_X=_maximum_X;
            _global_val._global_maximum_Y=_maximum_Y;
            _global_val._global_minimum_X=_minimum_X;
            _global_val._global_minimum_Y=_minimum_Y;
            cur_minimum_X=_minimum_X;
            cur_maximum_X=_maximum_X;
            cur_minimum_Y=_minimum_Y;
            cur_maximum_Y=_maximum_Y;
            SeriesX=new ArrayList();
            SeriesY=new ArrayList();
            br=new System.Drawing.SolidBrush(this._BackColorChart);
            _pen=new Pen(this._TextColorChart,1);
            _drawBrush=new SolidBrush(_TextColorChart);
            _pen_series=new Pen(_GraphColorChart);
            brush_area_series=new SolidBrush(_GraphColorChart);
            _pen_Zoom=new Pen(System.Drawing.Color.DarkSlateGray);
            this.BackColor=System.Drawing.Color.White;
            //Для хранения графика
            arrSeries=new ArrayList( 20 );
            //Инициализируем компонент
            AxisGrid=new ChartAxisGrid( gr_Form , _Font);
            cursors=new Cursors( this, AxisGrid );
            InitializeComponent();
            //Обновить размеры и объекты
            UpdateSizeChart();
            //------------------------------------------------
            //для расположения курсоров при первоначальной инициализации
            //определяем центральные координаты
            double cX1 = (AxisGrid._max_X - AxisGrid._min_X)*0.3f + AxisGrid._min_X;
            double cX2 = (AxisGrid._max_X - AxisGrid._min_X)*0.6f+AxisGrid._min_X;
            double cY1 = (AxisGrid._max_Y - AxisGrid._min_Y)*0.6f + AxisGrid._min_Y;
            double cY2 = (AxisGrid._max_Y - AxisGrid._min_Y)*0.3f+AxisGrid._min_Y;
            //рассчитываем реальные координаты и инициализируем курсоры
            cursors.CursorsInit( cX1,cY1,cX2,cY2,false);
            //------------------------------------------------
            //Подключение к делегатам
            this.MouseDown+=new MouseEventHandler( FastChart_MouseDown);
            this.MouseMove+=new MouseEventHandler( FastChart_MouseMove );
            this.MouseUp+=new MouseEventHandler( FastChart_MouseUp );
            if( System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width < 400)
                SmallPosition=true;
            if( SmallPosition)
                {
                zone_no_Zoom=10;
                zone_Scroll=5;
                }
            curtime_interval=0.0208333332;
            this.ResumeLayout();
            }
        /// <summary>
        /// Releases both Graphics objects whether or not disposing is true, and the designer
        /// container only when it is.
        /// </summary>
        protected override void Dispose( bool disposing )
            {
            if(gr_Image!=null)
                gr_Image.Dispose();
            if(gr_Form!=null)
                gr_Form.Dispose();
            if( disposing && components!=null)
                components.Dispose();
            base.Dispose( disposing );
            }
        #region [Component Designer code]
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Designer layout; setting Size here can raise OnResize, which runs UpdateSizeChart again.
        /// </summary>
        private void InitializeComponent()
            {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "UserControl1";
            this.Size = new System.Drawing.Size(194, 168);
            this.ResumeLayout(false);
            }
        #endregion
        /// <summary>
        /// Chooses how RepaintDrawRegion rebuilds and DrawSeries paints the stored data; setting it
        /// does not repaint by itself.
        /// </summary>
        public Type_Series TypeSeries
            {
            get{return _type_series;}
            set{_type_series=value;}
            }
        /// <summary>
        /// Offset that SmartDrawArea and SmartDrawFewArea subtract from X and that is handed to
        /// cursors; it takes effect on the next Draw* call or repaint.
        /// </summary>
        public double AreaDelta_X
            {
            get{return _area_delta_x;}
            set{_area_delta_x=value;}
            }
        public bool DoubleBuffer
            {
            get{return _double_buffer;}
            // Switching re-targets gr_Image: the bitmap when on, the window when off, so later
            // drawing goes straight to screen.
            set
                {
                _double_buffer=value;
                this.DoubleBuffered=value;
                if( gr_Image!=null)
                    gr_Image.Dispose();
                if(_double_buffer)
                    gr_Image = Graphics.FromImage(Img);
                else
                    gr_Image = this.CreateGraphics();
                }
            }
        #region [addon functions]
        /// <summary>
        /// Changes the gaps around the axis rectangle and re-lays out Img, the rectangles and
        /// AxisGrid. It does not repaint, so call RepaintDrawRegion or Refresh afterwards to show
        /// the change.
        /// </summary>
        public void SetMargin( int Left, int Right, int Top, int Bottom)
            {
            _marginLeft=Left;
            _marginTop=Top;
            _marginRight=Right;
            _marginBottom=Bottom;
            UpdateSizeChart();
            }
        #endregion

        public int MarginLeft
            {
            get{return _marginLeft;} 
            }
        public int MarginTop
            {
            get{return _marginTop;} 
            }
        public int MarginRight
            {
            get{return _marginRight;} 
            }
        public int MarginBottom
            {
            get{return _marginBottom;} 
            }
        /// <summary>
        /// Fixed limits as last set by SetMinMax, SetMax_X, ShiftNextTime or UnZoom; the visible
        /// range is held in the cur_* fields.
        /// </summary>
        public double Maximum_X
            {
            get{return _maximum_X;} 
            }
        public double Minimum_X
            {
            get{return _minimum_X;}
            }
        public double Maximum_Y
            {
            get{return _maximum_Y;} 
            }
        public double Minimum_Y
            {
            get{return _minimum_Y;} 
            }
        /// <summary>
        /// Read-only here; the increments are set only through SetMinMax.
        /// </summary>
        public double Increment_Y
            {
            get{return _incr_Y;}
            }
        public double Increment_X
            {
            get{return _incr_X;} 
            }
        /// <summary>
        /// Read at paint time, so a new size shows on the next paint without a rebuild.
        /// </summary>
        public int Size_Point
            {
            get{return _size_point;} 
            set{_size_point=value;}
            }
        /// <summary>
        /// Read by SeriesAdd when it builds the offset copies, so a new width shows only after the
        /// series is rebuilt.
        /// </summary>
        public int Series_Width
            {
            get{return _series_width;} 
            set{_series_width=value;}
            }
        /// <summary>
        /// Setting a mask makes it recompute against this chart right away; setting null only
        /// removes it from drawing and scaling.
        /// </summary>
        public TMASK Mask_Dn
            {
            get{return _mask_dn;}
            set
                {
                _mask_dn=value;
                if(_mask_dn!=null)
                    _mask_dn.MaskUpdate(this);
                }
            }
        public TMASK Mask_Up
            {
            get{return _mask_up;}
            set
                {
                _mask_up=value;
                if(_mask_up!=null)
                    _mask_up.MaskUpdate(this);
                }
            }
        /// <summary>
        /// Forwarded to AxisGrid for labels and passed to cursors when they draw; no repaint is
        /// triggered.
        /// </summary>
        public string Format_X
            {
            get{return _format_X;}
            set
                {
                _format_X=value;
                if(AxisGrid!=null)
                    AxisGrid.Format_X=value;
                }
            }
        public string Format_Y
            {
            get{return _format_Y;}
            set
                {
                _format_Y=value;
                if(AxisGrid!=null)
                    AxisGrid.Format_Y=value;
                }
            }
        /// <summary>
        /// Forwarded to AxisGrid. When true, zoom and scroll also store the current X span in
        /// curtime_interval for ShiftNextTime.
        /// </summary>
        public bool DateTime_X
            {
            get{return _bDateTime_X;}
            set
                {
                _bDateTime_X=value;
                if(AxisGrid!=null)
                    AxisGrid.bDateTime_X=value;
                }
            }
        /// <summary>
        /// Label font returned by the Font property; the constructors pass it to AxisGrid.
        /// </summary>
        Font _Font;
        #region [Property в заголовке]
        //Шрифт
        public override System.Drawing.Font Font
            {
            get{return _Font;}
            set
                {
                _Font=value;
                RepaintAllDrawRegion();
                }
            }
        //Цвет фона графика
        public Color BackColorChart
            {
            get{return _BackColorChart;}
            set
                {
                _BackColorChart=value;
                // br paints the frame area in OnPaint, while _BackColorChart clears the plot area
                // in DrawRegion, so both follow this setter.
                br=new System.Drawing.SolidBrush(_BackColorChart);
                RepaintAllDrawRegion();
                }
            }
        //Цвет графика
        public Color GraphColorChart
            {
            get{return _GraphColorChart;}
            set
                {
                _GraphColorChart=value;
                // A new pen and brush for lines, dots and areas; RepaintAllDrawRegion then
                // rebuilds and refreshes.
                _pen_series=new Pen(this.GraphColorChart);
                brush_area_series=new SolidBrush(GraphColorChart);
                RepaintAllDrawRegion();
                }
            }
        //Цвет текста шкалы графика
        public Color TextColorChart
            {
            get{return _TextColorChart;}
            set
                {
                _TextColorChart=value;
                _pen=new Pen(_TextColorChart,1);
                _drawBrush=new SolidBrush(_TextColorChart);
                // AxisGrid draws the labels, so it receives the color along with the local pen and
                // brush.
                AxisGrid.Color_Text=_TextColorChart;
                RepaintAllDrawRegion();
                }
            }
        #endregion
        //Установить ФИКСИРОВАННЫЕ границы графика, отменяет все зумы
        public void SetMinMax( double min_Y, double max_Y, double incr_Y, double min_X, double max_X, double incr_X)
            {
            // Sets the fixed limits and increments and resets the view to them, discarding any
            // zoom. AxisGrid may adjust the limits through the ref arguments, and the adjusted
            // values are the ones stored.
            _incr_X=incr_X;
            _incr_Y=incr_Y;
                _global_val._global_maximum_X=max_X;
                _global_val._global_maximum_Y=max_Y;
                _global_val._global_minimum_X=min_X;
                _global_val._global_minimum_Y=min_Y;
                this.AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref min_Y, ref max_Y, ref min_X, ref max_X, _global_val );
                this._maximum_Y=max_Y;
                this._minimum_Y=min_Y;
                this._maximum_X=max_X;
                this._minimum_X=min_X;
                cur_maximum_Y=max_Y;
                cur_minimum_Y=min_Y;
                cur_maximum_X=max_X;
                cur_minimum_X=min_X;
                MaskUpdate();
                this.Refresh();
            }
        //Установить только правую границу
        public void SetMax_X( double max_X)
            {
            // Moves only the right fixed limit. The view keeps its left edge and Y range and is
            // stretched out to the new maximum.
            _global_val._global_maximum_X=max_X;
            //-------------
            double minimum_X= cur_minimum_X;
            double minimum_Y= cur_minimum_Y;
            double maximum_Y= cur_maximum_Y;
            this.AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref minimum_Y, ref maximum_Y, ref minimum_X, ref max_X, _global_val );
            this._maximum_X=max_X;
            cur_minimum_X=minimum_X;
            cur_maximum_X=max_X;
            cur_minimum_Y=minimum_Y;
            cur_maximum_Y=maximum_Y;
            MaskUpdate();
            this.Refresh();
            }
        /// <summary>
        /// Converts data arrays to pixel polylines in arrSeries, splitting them at gap values, then
        /// adds offset copies for Series_Width and refreshes.
        /// </summary>
        public void SeriesAdd( double []X, double []Y)
            {
            // Y must be at least as long as X.
            int J=X.Length;
            arrSeries.Clear();
            System.Drawing.Point []plist;
            ArrayList plist_arr=new ArrayList( J*2 );
            // dpx_X is data units per pixel, so Tx turns a data distance into pixels: with Left
            // 30, _min_X 0 and dpx_X 0.5, an X of 10 lands at 30 + 20 = 50.
            double Tx=1.0/AxisGrid.dpx_X;
            double Ty=1.0/AxisGrid.dpx_Y;
            for(int i=0;i<J;i++)
                {
                //Отрисовка и корректировка
                if( Y[i]!=-10e7)
                    {
                    int DX = _rc_axis.Left+(int)( ( X[i]-AxisGrid._min_X )*Tx );
                    // Pixel Y grows downward, hence the subtraction from Bottom: with Bottom 136,
                    // _min_Y 0 and dpx_Y 0.01, a Y of 0.5 lands at 86.
                    int DY=_rc_axis.Bottom-(int)( (Y[i] -AxisGrid._min_Y)*Ty );
                    // Coordinates are stored as alternating X and Y ints until a gap or the end
                    // closes the polyline.
                    plist_arr.Add( DX );
                    plist_arr.Add( DY );
                    }
                else if( plist_arr.Count >0)
                    {
                    // A gap closes the current run; a leading gap or consecutive gaps add nothing,
                    // because the run is empty.
                    plist=new System.Drawing.Point[plist_arr.Count/2];
                    for(int j=0;j< plist_arr.Count/2;j++)
                        {
                        plist[j].X=(int)plist_arr[2*j];
                        plist[j].Y=(int)plist_arr[2*j+1];
                        }
                    arrSeries.Add( plist );
                    plist_arr.Clear();
                    }
                }
            // Flush the run still open at the end.
            if( plist_arr.Count >0)
                {
                plist=new System.Drawing.Point[plist_arr.Count/2];
                for(int j=0;j< plist_arr.Count/2;j++)
                    {
                    plist[j].X=(int)plist_arr[2*j];
                    plist[j].Y=(int)plist_arr[2*j+1];
                    }
                arrSeries.Add( plist );
                }
            //Создаем новую линию
            int previous=arrSeries.Count;
            // Offsets run from -cnt_s up to _series_width-cnt_s-1, skipping 0: width 1 adds
            // nothing, width 2 adds offset 1, width 3 adds -1 and 1, and width 4 adds -1, 1 and 2.
            int cnt_s=(_series_width-1)/2;
            for(int H=_series_width-cnt_s, j=-1*cnt_s;j<H;j++)
                {
                if( j==0)
                    continue;
                // For each offset, every original polyline gets one copy shifted horizontally and
                // one shifted vertically, so width 3 turns n polylines into 5n.
                for( int i=0;i<previous;i++)
                    {
                    int cnt=((System.Drawing.Point[])arrSeries[i]).Length;
                    System.Drawing.Point []plist1=new System.Drawing.Point[cnt];
                    System.Drawing.Point []plist2=new System.Drawing.Point[cnt];
                    for(int dx=0;dx<cnt;dx++)
                        {
                        plist1[dx].X=((System.Drawing.Point[])arrSeries[i])[dx].X+j;
                        plist1[dx].Y=((System.Drawing.Point[])arrSeries[i])[dx].Y;
                        plist2[dx].X=((System.Drawing.Point[])arrSeries[i])[dx].X;
                        plist2[dx].Y=((System.Drawing.Point[])arrSeries[i])[dx].Y+j;
                        }
                    arrSeries.Add( plist1 );
                    arrSeries.Add( plist2 );
                    }
                }

            this.Refresh();
            }
        public void SeriesAdd( ArrayList X, ArrayList Y)
            {
            int J=X.Count;
            arrSeries.Clear();
            System.Drawing.Point []plist;
            ArrayList plist_arr=new ArrayList( J*2 );
            double Tx=1.0/AxisGrid.dpx_X;
            double Ty=1.0/AxisGrid.dpx_Y;
            for(int i=0;i<J;i++)
                {
                // xx holds the Y value and y1 the X value.
                double xx=Convert.ToDouble( Y[i]);
                double y1=Convert.ToDouble( X[i]);
                //Отрисовка и корректировка
                if( xx!=-10e7)
                    {
                    int DX = _rc_axis.Left+(int)( ( y1-AxisGrid._min_X )*Tx );
                    int DY=_rc_axis.Bottom-(int)( (xx-AxisGrid._min_Y)*Ty );
                    plist_arr.Add( DX );
                    plist_arr.Add( DY );                        
                    }
                else if( plist_arr.Count >0)
                    {
                    plist=new System.Drawing.Point[plist_arr.Count/2];
                    for(int j=0;j< plist_arr.Count/2;j++)
                        {
                        plist[j].X=(int)plist_arr[2*j];
                        plist[j].Y=(int)plist_arr[2*j+1];
                        }
                    arrSeries.Add( plist );
                    plist_arr.Clear();
                    }
                }
            if( plist_arr.Count >0)
                {
                plist=new System.Drawing.Point[plist_arr.Count/2];
                for(int j=0;j< plist_arr.Count/2;j++)
                    {
                    plist[j].X=(int)plist_arr[2*j];
                    plist[j].Y=(int)plist_arr[2*j+1];
                    }
                arrSeries.Add( plist );
                }
            //Создаем новую линию
            int previous=arrSeries.Count;
            int cnt_s=(_series_width-1)/2;
            for(int H=_series_width-cnt_s, j=-1*cnt_s;j<H;j++)
                {
                if( j==0)
                    continue;
                for( int i=0;i<previous;i++)
                    {
                    int cnt=((System.Drawing.Point[])arrSeries[i]).Length;
                    System.Drawing.Point []plist1=new System.Drawing.Point[cnt];
                    System.Drawing.Point []plist2=new System.Drawing.Point[cnt];
                    for(int dx=0;dx<cnt;dx++)
                        {
                        plist1[dx].X=((System.Drawing.Point[])arrSeries[i])[dx].X+j;
                        plist1[dx].Y=((System.Drawing.Point[])arrSeries[i])[dx].Y;
                        plist2[dx].X=((System.Drawing.Point[])arrSeries[i])[dx].X;
                        plist2[dx].Y=((System.Drawing.Point[])arrSeries[i])[dx].Y+j;
                        }
                    arrSeries.Add( plist1 );
                    arrSeries.Add( plist2 );
                    }
                }
            this.Refresh();
            }
        /// <summary>
        /// Builds one closed step polygon in arrSeries: it rises from the axis bottom to each
        /// point's height, runs flat to the next point's X, and after the last point runs flat for
        /// one more previous-gap width before dropping back down. A gap (-10e7) keeps the height at
        /// the axis bottom.
        /// </summary>
        public void AreaSeriesAdd( double []X, double []Y,int count)
            {
            arrSeries.Clear();
            System.Drawing.Point []plist;
            // Each point adds about two vertices, plus the start and end, so the starting capacity
            // is only a hint.
            ArrayList plist_arr=new ArrayList((count+1)*2 );
            double Tx=1.0/AxisGrid.dpx_X;
            double Ty=1.0/AxisGrid.dpx_Y;
            for(int i=0;i< count;i++)
                {
                int DX = (int)( (X[i]-AxisGrid._min_X)*Tx )+_rc_axis.Left;
                int DY2=_rc_axis.Bottom;
                if( Y[i]!= -10e7 )
                    {
                    DY2=_rc_axis.Bottom-(int)( (Y[i]-AxisGrid._min_Y)*Ty );
                    }
                // The first vertex sits on the axis bottom, so the fill starts at zero height.
                if( i==0)
                    {
                    plist_arr.Add( DX );
                    plist_arr.Add( _rc_axis.Bottom );
                    }
                // Example with Left 0, _min_X 0, Tx 1, X {0,10} and pixel heights H0 and H1: the
                // vertices are (0,B), (0,H0), (10,H0), (10,H1), (20,H1), (20,B).
                plist_arr.Add( DX );
                plist_arr.Add( DY2 );
                if( i < count-1)
                    {
                    int DX1=(int)( (X[i+1]-AxisGrid._min_X)*Tx )+_rc_axis.Left;
                    // Two points in the same pixel column would give a zero-width step, so the
                    // step is widened to one pixel.
                    if( DX==DX1)
                        DX1++;
                    plist_arr.Add( DX1 );
                    plist_arr.Add( DY2 );
                    }
                else
                    {
                    // The last step reuses the previous X gap as its width and then drops to the
                    // axis bottom to close the polygon; it reads X[i-1], so count needs at least
                    // two points.
                    plist_arr.Add( DX+(int)( (X[i]-X[i-1])*Tx ));
                    plist_arr.Add( DY2 );
                    plist_arr.Add( DX+(int)( (X[i]-X[i-1])*Tx ));
                    plist_arr.Add( _rc_axis.Bottom );
                    }
                }
            // Pack the flat list into Points; only this one polygon is kept.
            plist=new System.Drawing.Point[(plist_arr.Count)/2];
            for(int j=0;j<(plist_arr.Count)/2;j++)
                {
                plist[j].X=(int)plist_arr[2*j];
                plist[j].Y=(int)plist_arr[2*j+1];
                }
            arrSeries.Add(plist);
            this.Refresh();
            }
        /// <summary>
        /// ArrayList version used by SmartDrawArea and SmartDrawFewArea; it is the same except that
        /// a lone point reuses its own X for the last step, which gives it zero width.
        /// </summary>
        public void AreaSeriesAdd( ArrayList X, ArrayList Y, int count)
            {
            arrSeries.Clear();
            System.Drawing.Point []plist;
            ArrayList plist_arr=new ArrayList((count+1)*2 );
            double Tx=1.0/AxisGrid.dpx_X;
            double Ty=1.0/AxisGrid.dpx_Y;
            for(int i=0;i< count;i++)
                {
                double xx=Convert.ToDouble(Y[i]);
                double y1=Convert.ToDouble(X[i]);
                int DX = (int)( (y1-AxisGrid._min_X)*Tx )+_rc_axis.Left;
                int DY2=_rc_axis.Bottom;
                if( xx!= -10e7 )
                    {
                    DY2=_rc_axis.Bottom-(int)( ( xx-AxisGrid._min_Y)*Ty );
                    }
                if( i==0)
                    {
                    plist_arr.Add( DX );
                    plist_arr.Add( _rc_axis.Bottom );
                    }
                plist_arr.Add( DX );
                plist_arr.Add( DY2 );
                if( i < count-1)
                    {
                    double cx1=System.Convert.ToDouble( X[i+1]);
                    int DX1=(int)( ( cx1 -AxisGrid._min_X)*Tx )+_rc_axis.Left;
                    if( DX==DX1)
                        DX1++;
                    plist_arr.Add( DX1 );
                    plist_arr.Add( DY2 );
                    }
                else
                    {
                    double cx2=System.Convert.ToDouble( i>0 ? X[i-1] : X[i]);
                    plist_arr.Add( DX+(int)( (y1-cx2)*Tx ));
                    plist_arr.Add( DY2 );
                    plist_arr.Add( DX+(int)( (y1-cx2)*Tx ));
                    plist_arr.Add( _rc_axis.Bottom );
                    }
                }
            plist=new System.Drawing.Point[(plist_arr.Count)/2];
            for(int j=0;j<(plist_arr.Count)/2;j++)
                {
                plist[j].X=(int)plist_arr[2*j];
                plist[j].Y=(int)plist_arr[2*j+1];
                }
            arrSeries.Add(plist);
            this.Refresh();
            }
        /// <summary>
        /// Slides the X view so that it ends at value and spans curtime_interval, keeping the
        /// visible Y range read back from the axis pixel edges. The fixed limits move with it:
        /// _maximum_X becomes the adjusted value and _minimum_X sits a fixed constant below, so
        /// UnZoom returns to that window.
        /// </summary>
        public void ShiftNextTime( double value)
            {
            double max_X=value;
            double min_X=value-curtime_interval;
            double minimum_Y= AxisGrid.GetValOnPosY(_rc_axis.Bottom);
            double maximum_Y= AxisGrid.GetValOnPosY(_rc_axis.Top);
            AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref minimum_Y, ref maximum_Y, ref min_X, ref max_X, _global_val );
            _maximum_X=max_X;
            _minimum_X=_maximum_X-0.0208333332;
            cur_minimum_X=min_X;
            cur_maximum_X=max_X;
            cur_minimum_Y=minimum_Y;
            cur_maximum_Y=maximum_Y;
            MaskUpdate();
            this.Refresh();
            }
        //Автоматическая настройка графика по Y
        public void Zoom_AutoY()
            {
            // Fits Y to all stored data, not just the visible part, and to the masks, plus a
            // margin, while keeping the X view. It acts only when more than two points are stored.
            if( _series_Y!=null)
                {
                if( _series_Y.Length>2)
                    {
                    double max_Value=-10e8;
                    double min_Value=10e8;
                    double min_X, max_X;
                    GetMinMaxValueSeries(ref min_Value, ref max_Value, out min_X, out max_X);
                    GetMinMaxValueMasks(ref min_X, ref max_X, ref min_Value, ref max_Value);
                    // The range is accepted only if both ends moved inside ±1e9; all-gap data
                    // gives 0..0, which passes and is widened by ChartScale to five Y increments.
                    if(max_Value>-1e9 && min_Value< 1e9)
                        {
                        // The top is padded first, and the bottom pad uses the new span: min 0 and
                        // max 10 become -1.1 to 11.
                        max_Value=max_Value+(max_Value-min_Value)/10;
                        min_Value=min_Value-(max_Value-min_Value)/10;
                        Zoom_AutoY(min_Value,max_Value);
                        }
                    }
                }
            }
        /// <summary>
        /// Applies a Y range and keeps the X view. ChartScale may trim both ranges, but its X
        /// results are not used, because SetAxisGridPoint gets cur_minimum_X and cur_maximum_X
        /// directly.
        /// </summary>
        private void Zoom_AutoY(double min_Y, double max_Y)
            {
            double min_X=cur_minimum_X;
            double max_X=cur_maximum_X;
            ChartScale( ref min_X, ref max_X, ref min_Y, ref max_Y);
            AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref min_Y, ref max_Y, ref cur_minimum_X, ref cur_maximum_X , _global_val );
            cur_minimum_Y=min_Y;
            cur_maximum_Y=max_Y;
            MaskUpdate();
            RepaintDrawRegion();
            }
        #region [DRAWING]
        /// <summary>
        /// Paints frame, axes and labels into gr_Image, then the plot region, then blits Img. With
        /// DoubleBuffer off gr_Image draws straight to the window.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
            {
            // Fill the whole control, not just the plot, so old labels are erased before the axes
            // are drawn again.
            gr_Image.FillRectangle ( br, _rc_control );
            AxisGrid.DrawAxis(gr_Image);
            AxisGrid.DrawAxisLabel( gr_Image);
            //-------------------------------------------------------
            DrawRegion();
            //-------------------------------------------------------
            e.Graphics.DrawImage( Img, 0,0) ;
            base.OnPaint( e);
            }
        /// <summary>
        /// A new size needs a new bitmap and new rectangles before the series are projected to
        /// pixels again.
        /// </summary>
        protected override void OnResize(EventArgs e)
            {
            UpdateSizeChart();
            RepaintDrawRegion();
            base.OnResize( e );
            }

        /// <summary>
        /// The Graphics objects and layout are rebuilt here as well, in the same way as in
        /// OnResize.
        /// </summary>
        protected override void OnParentChanged( EventArgs e )
            {
            UpdateSizeChart();
            RepaintDrawRegion();
            base.OnParentChanged( e );
            }
        /// <summary>
        /// Paints arrSeries into gr_Image according to _type_series; the pen argument is used only
        /// for lines, while dots and fills use brush_area_series.
        /// </summary>
        private void DrawSeries(Pen _pen)
            {
            if( _type_series==Type_Series.Line || _type_series==Type_Series.FewLine)
                for(int i=0;i<arrSeries.Count;i++)
                    {
                    // A two-point run is drawn as one segment, or as a dot when both points fall
                    // on the same pixel; a one-point run is a dot offset one pixel up and to the
                    // left.
                    if(((System.Drawing.Point[])arrSeries[i]).Length >2)//рисуем только с несколькими точками
                        gr_Image.DrawLines( _pen, (System.Drawing.Point[])arrSeries[i]) ;
                    else if(((System.Drawing.Point[])arrSeries[i]).Length >1)
                        {
                        if( ((System.Drawing.Point[])arrSeries[i])[0].X!=((System.Drawing.Point[])arrSeries[i])[1].X ||
                            ((System.Drawing.Point[])arrSeries[i])[0].Y!=((System.Drawing.Point[])arrSeries[i])[1].Y)
                            gr_Image.DrawLine(_pen, ((System.Drawing.Point[])arrSeries[i])[0].X, ((System.Drawing.Point[])arrSeries[i])[0].Y,((System.Drawing.Point[])arrSeries[i])[1].X, ((System.Drawing.Point[])arrSeries[i])[1].Y );
                        else
                            gr_Image.FillEllipse( brush_area_series, ((System.Drawing.Point[])arrSeries[i])[0].X-1, ((System.Drawing.Point[])arrSeries[i])[0].Y-1, _size_point,_size_point);
                        }
                    else
                        gr_Image.FillEllipse( brush_area_series, ((System.Drawing.Point[])arrSeries[i])[0].X-1, ((System.Drawing.Point[])arrSeries[i])[0].Y-1, _size_point,_size_point);
                    }
            // Only arrSeries[0] is filled; AreaSeriesAdd puts the whole area into that one
            // polygon.
            if(_type_series==Type_Series.Area ||_type_series==Type_Series.FewArea)
                if(arrSeries.Count >0 && ((System.Drawing.Point[])arrSeries[0]).Length>0)
                    gr_Image.FillPolygon( brush_area_series, (System.Drawing.Point[])arrSeries[0]  );
            if(_type_series==Type_Series.Point)
                for(int i=0;i<arrSeries.Count;i++)
                    {
                    for(int k=0;k<((System.Drawing.Point[])arrSeries[i]).Length;k++)
                        {
                        // Each dot is centred on its point: size 2 gives a 2x2 ellipse starting at
                        // (x-1, y-1).
                        gr_Image.FillEllipse( brush_area_series, ((System.Drawing.Point[])arrSeries[i])[k].X-(_size_point/2), ((System.Drawing.Point[])arrSeries[i])[k].Y-(_size_point/2), _size_point,_size_point);
                        }
                    }
          }
        /// <summary>
        /// Redraws only the plot rectangle of gr_Image, in the order masks, grid, series, cursors,
        /// zoom rectangle, so later items cover earlier ones.
        /// </summary>
        private void DrawRegion()
            {
            if(gr_Image==null)
                return;
            //---
            gr_Image.Clip=new Region( _rc_drawing);
            // Clear honours the clip, so only the plot area is wiped and the axes and labels
            // outside it stay.
            gr_Image.Clear( _BackColorChart);
            if(_mask_up!=null)
                    _mask_up.DrawMask( AxisGrid._font, gr_Image);
            if(_mask_dn!=null)
                    _mask_dn.DrawMask( AxisGrid._font, gr_Image);
            //-------------------------------------------
            if(_type_series==Type_Series.Area  || _type_series==Type_Series.FewArea)
                {
                // The grid is drawn under the series.
                AxisGrid.DrawGrid( gr_Image );
                //-------------------------------------------
                if(arrSeries!=null)
                    if(arrSeries.Count>0)DrawSeries(_pen_series);
                }
            else
                {
                AxisGrid.DrawGrid( gr_Image );
                //-------------------------------------------
                if(arrSeries!=null)
                    if(arrSeries.Count>0)DrawSeries(_pen_series);
                }
            //рисование курсоров
            if(cursors!=null)
                cursors.Draw(gr_Image,_format_X,_format_Y);

            // The drag rectangle is shown only while ZoomContinue is set, so a plain click leaves
            // nothing behind.
            if( ZoomContinue)
                gr_Image.DrawRectangle(_pen_Zoom, rc_zoom);

            // Drop the clip so that the next full repaint of axes and labels is not limited to the
            // plot.
            gr_Image.ResetClip();
            }
        /// <summary>
        /// Projects the stored data again at the current scale through the builder for TypeSeries;
        /// those builders end in SeriesAdd or AreaSeriesAdd, which refresh. When nothing was
        /// rebuilt, Refresh is called directly so the axes still update.
        /// </summary>
        public void RepaintDrawRegion()
            {
            bool res=false;
            if( _series_Y!=null)
                {
                if( _type_series==Type_Series.Line)
                    res=SmartDrawLine(_series_X,_series_Y);
                if( _type_series==Type_Series.Area)
                    res=SmartDrawArea(_series_X,_series_Y);
                if( _type_series==Type_Series.FewArea)
                    res=SmartDrawFewArea(_series_X,_series_Y);
                // FewLine and Point both use the raw points, with no column reduction.
                if( _type_series==Type_Series.FewLine)
                    res=SmartDrawFewPoint();
                if( _type_series==Type_Series.Point)
                    res=SmartDrawFewPoint();
                }
            if(!res)
                this.Refresh();
            }
        /// <summary>
        /// Redraws frame, axes and labels into gr_Image without touching the plot or the screen;
        /// the result appears at the next paint, or at once when gr_Image draws to the window.
        /// </summary>
        public void RepaintNonDrawRegion()
            {
            gr_Image.FillRectangle ( br, _rc_control );
            AxisGrid.DrawAxis(gr_Image);
            AxisGrid.DrawAxisLabel( gr_Image);
            }
		/// <summary>
		/// Entry point that the color and font setters call; it does the same as RepaintDrawRegion.
		/// </summary>
		public void RepaintAllDrawRegion()
			{
			RepaintDrawRegion();
			}
        #endregion
        #region [functions helpers]
        /// <summary>
        /// _rc_axis is the axis frame inside the margins; _rc_drawing starts one pixel further
        /// right and down, so the plot clip leaves out the frame's left and top edges.
        /// </summary>
        private void SetDrawingRegion()
            {
            
            // For a 194x168 control, _rc_control is (1,1,192,166), so _rc_axis is (30,5,157,131)
            // and _rc_drawing is (31,6,156,130).
            _rc_axis=new Rectangle( _marginLeft, _marginTop ,_rc_control.Width-_marginRight-_marginLeft, _rc_control.Height-_marginBottom-_marginTop );
            _rc_drawing=new Rectangle( _marginLeft+1, _marginTop+1 ,_rc_control.Width-_marginRight-_marginLeft-1, _rc_control.Height-_marginBottom-_marginTop-1 );
            }
        /// <summary>
        /// Rebuilds window Graphics, backing bitmap and layout after a size change; the size is
        /// clamped to margins plus 5 pixels so the plot rectangles never go negative.
        /// </summary>
        private void UpdateSizeChart()
            {
            //---------------
            int Y;
            int X;
            Y=this.Bounds.Height;
            X=this.Bounds.Width;
            // With the default margins the control is treated as at least 40x40 pixels.
            if(Y<_marginTop+_marginBottom+5) Y=_marginTop+_marginBottom+5;
            if(X<_marginRight+_marginLeft+5) X=_marginRight+_marginLeft+5;
            //---------------
            _rc_control=new Rectangle( 1,1, X-2,Y-2);
            // The old Graphics objects are disposed before the new ones are made, so any reference
            // to gr_Form or gr_Image kept across a resize points to a disposed object.
            if(gr_Form!=null)
                gr_Form.Dispose();
            // The window Graphics is taken again because the window handle may differ from the
            // one the constructor used.
            gr_Form = this.CreateGraphics();
            //-------------------
            if(gr_Image!=null)
                    gr_Image.Dispose();
            // Img always matches the control size, even when double buffering is off, because
            // OnPaint and ToJpg draw from it.
            Img=new Bitmap( X,Y);
            if(_double_buffer)
                gr_Image = Graphics.FromImage(Img);
            else
                gr_Image = this.CreateGraphics();
            //Установка границ
            SetDrawingRegion();
            //Если возможно установка осей
            AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref cur_minimum_Y, ref cur_maximum_Y, ref cur_minimum_X, ref cur_maximum_X, _global_val );
            // SetAxisGridPoint above receives the cur_* fields by ref, so any adjustment it makes
            // becomes the current view; the masks then follow the new scale.
            MaskUpdate();
            }
        #endregion
        #region [ EVENTS ]
        /// <summary>
        /// Ends cursor dragging, then turns a finished drag into an action. A drag down and right
        /// past zone_no_Zoom zooms to the rectangle, a drag up and left past it on both axes
        /// unzooms to the fixed limits, and a mostly vertical or horizontal drag scrolls.
        /// </summary>
        private void FastChart_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
            {
            if(cursors!=null)
                cursors.BreakCursor();
            ZoomStart= false;
            if(ZoomContinue)
                {
                ZoomContinue=false;
                // Both directions must pass zone_no_Zoom: from (100,100) with a threshold of 20, a
                // release at (130,125) zooms, but a release at (130,110) scrolls X by -30 instead.
                if( rc_zoom.Left < e.X - zone_no_Zoom && rc_zoom.Top < e.Y - zone_no_Zoom)
                    {
                    rc_zoom.Width=e.X-rc_zoom.Left;
                    rc_zoom.Height=e.Y-rc_zoom.Top;
                    Zoom();
                    }
                else if( rc_zoom.Left > e.X + zone_no_Zoom && rc_zoom.Top > e.Y + zone_no_Zoom)
                    {
                    UnZoom();
                    }
                else
                    {
                    // Example with thresholds 20 and 5: press at (100,100), release at (105,60). X
                    // moved 5, under 20, and Y moved 40, over 5, so Scroll_Y(40) runs; the X test
                    // then fails because Y moved 40.
                    if( System.Math.Abs(rc_zoom.Left - e.X) < zone_no_Zoom)
                        if( rc_zoom.Top > e.Y + zone_Scroll || rc_zoom.Top < e.Y - zone_Scroll)
                            Scroll_Y(rc_zoom.Top - e.Y);

                    // A short diagonal drag, under zone_no_Zoom but over zone_Scroll in both
                    // directions, scrolls both axes.
                    if( System.Math.Abs(rc_zoom.Top - e.Y) < zone_no_Zoom)
                        if( rc_zoom.Left > e.X + zone_Scroll || rc_zoom.Left < e.X - zone_Scroll)
                            Scroll_X(rc_zoom.Left -e.X);
                    }
                }
            return;
            }
        /// <summary>
        /// Moves any grabbed cursor. During a zoom gesture it marks the gesture as a drag once past
        /// zone_no_Zoom, and it grows the rectangle only for down-right movement.
        /// </summary>
        private void FastChart_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
            {
            if(cursors!=null)
                    {
                    cursors.ChagePosition( e.X,e.Y );
                    }
            if( ZoomStart)
                {
                if( System.Math.Abs( rc_zoom.Left - e.X) >zone_no_Zoom ||
                    System.Math.Abs( rc_zoom.Top - e.Y) > zone_no_Zoom )
                    ZoomContinue=true;
                if( rc_zoom.Left < e.X - zone_no_Zoom && rc_zoom.Top < e.Y - zone_no_Zoom)
                    {
                    rc_zoom.Width=e.X-rc_zoom.Left;
                    rc_zoom.Height=e.Y-rc_zoom.Top;
                    // DrawRegion draws the rectangle, so a repaint is needed to show its new size.
                    RepaintDrawRegion();
                    }
                }
            //---------------------------------------
            return;
            }
        /// <summary>
        /// Lets the cursors pick the one nearest the press; with ZoomActive set, it also starts a
        /// gesture at the press point with an empty rectangle.
        /// </summary>
        private void FastChart_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
            {
            if(cursors!=null)
                    {
                    cursors.GetNearestCursor( e.X, e.Y );
                    }
            if( ZoomActive)
                {
                ZoomStart=true;
                rc_zoom=new Rectangle( e.X,e.Y,0,0);
                }
            return;
            }
        #endregion
        #region [Zoom and Scroll]
        /// <summary>
        /// Applies the current view to AxisGrid again, for example after margins or formats change,
        /// then updates the masks and repaints.
        /// </summary>
        public void SetScale()
            {
            double min_X=cur_minimum_X;
            double max_X=cur_maximum_X;
            double min_Y=cur_minimum_Y;
            double max_Y=cur_maximum_Y;
            this.AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref min_Y, ref max_Y, ref min_X, ref max_X, _global_val );
            cur_minimum_X=min_X;
            cur_maximum_X=max_X;
            cur_minimum_Y=min_Y;
            cur_maximum_Y=max_Y;
            if(DateTime_X)
                curtime_interval=(max_X-min_X);
            MaskUpdate();
            RepaintDrawRegion();
            }
        /// <summary>
        /// Turns the drag rectangle into data bounds; Bottom gives the lower Y because pixel Y
        /// grows downward. ChartScale then clamps the bounds and enforces the minimum span.
        /// </summary>
        private void Zoom()
            {
            double min_X=AxisGrid.GetValOnPosX(rc_zoom.Left);
            double max_X=AxisGrid.GetValOnPosX(rc_zoom.Right);
            double min_Y =AxisGrid.GetValOnPosY(rc_zoom.Bottom);
            double max_Y =AxisGrid.GetValOnPosY(rc_zoom.Top);
            ChartScale( ref min_X, ref max_X, ref min_Y, ref max_Y);
            this.AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref min_Y, ref max_Y, ref min_X, ref max_X, _global_val );
            cur_minimum_X=min_X;
            cur_maximum_X=max_X;
            cur_minimum_Y=min_Y;
            cur_maximum_Y=max_Y;
            if(DateTime_X)
                curtime_interval=(max_X-min_X);
            MaskUpdate();
            RepaintDrawRegion();
            }
        /// <summary>
        /// Returns to the fixed limits; because they are passed by ref, AxisGrid can adjust the
        /// fixed fields themselves.
        /// </summary>
        private void UnZoom()
            {
            this.AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref _minimum_Y, ref _maximum_Y, ref _minimum_X, ref _maximum_X, _global_val );
            cur_minimum_X=_minimum_X;
            cur_maximum_X=_maximum_X;
            cur_minimum_Y=_minimum_Y;
            cur_maximum_Y=_maximum_Y;
            if(DateTime_X)
                curtime_interval=0.0208333332;
            MaskUpdate();
            RepaintDrawRegion();
            }
        /// <summary>
        /// Shifts the Y view by dpx pixels. The new bounds are the values at the axis edges moved
        /// by dpx, so a positive dpx shows lower values; the X bounds are read back from the
        /// unmoved axis edges.
        /// </summary>
        private void Scroll_Y(int dpx)
            {
            double min_X=AxisGrid.GetValOnPosX(_rc_axis.Left);
            double max_X=AxisGrid.GetValOnPosX(_rc_axis.Right);
            double min_Y =AxisGrid.GetValOnPosY(_rc_axis.Bottom+dpx);
            double max_Y =AxisGrid.GetValOnPosY(_rc_axis.Top+dpx);
            ChartScale( ref min_X, ref max_X, ref min_Y, ref max_Y);
            this.AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref min_Y, ref max_Y, ref min_X, ref max_X, _global_val );
            cur_minimum_X=min_X;
            cur_maximum_X=max_X;
            cur_minimum_Y=min_Y;
            cur_maximum_Y=max_Y;
            MaskUpdate();
            RepaintDrawRegion();
            }
        /// <summary>
        /// A positive dpx moves the view to higher X, and a mouse drag to the left gives a positive
        /// dpx, so the plot follows the drag. ChartScale clamps the result at the fixed limits.
        /// </summary>
        private void Scroll_X(int dpx)
            {
            double min_X=AxisGrid.GetValOnPosX(_rc_axis.Left+dpx);
            double max_X=AxisGrid.GetValOnPosX(_rc_axis.Right+dpx);
            double min_Y =AxisGrid.GetValOnPosY(_rc_axis.Bottom);
            double max_Y =AxisGrid.GetValOnPosY(_rc_axis.Top);
            ChartScale( ref min_X, ref max_X, ref min_Y, ref max_Y);
            this.AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref min_Y, ref max_Y, ref min_X, ref max_X, _global_val );
            cur_minimum_X=min_X;
            cur_maximum_X=max_X;
            cur_minimum_Y=min_Y;
            cur_maximum_Y=max_Y;
            if(DateTime_X)
                curtime_interval=(max_X-min_X);
            MaskUpdate();
            RepaintDrawRegion();
            }
        #endregion
        #region [Update mask]
        /// <summary>
        /// Each method that changes the scale through SetAxisGridPoint calls this afterwards, so
        /// the masks recompute against the new scale before the next draw.
        /// </summary>
        private void MaskUpdate()
            {
            if(_mask_up!=null)
                    _mask_up.MaskUpdate( this );
            if(_mask_dn!=null)
                    _mask_dn.MaskUpdate( this );
            }
        #endregion
        #region [Процедуры масштабирования]
        /// <summary>
        /// Clamps a proposed view to the fixed limits and to a minimum span of five increments per
        /// axis. For X, with limits 22..1000 and _incr_X 1, a request for 10..24 becomes 22..27:
        /// the minimum is raised, then the span is widened to five units.
        /// </summary>
        public void ChartScale( ref double min_X, ref double max_X, ref double min_Y, ref double max_Y)
            {
            if(min_X < _minimum_X) min_X=_minimum_X;
            if( max_X - min_X < 5*_incr_X) max_X=min_X+5*_incr_X;
            if( max_X > _maximum_X) max_X=_maximum_X;
            if( max_X - min_X < 5*_incr_X) min_X=max_X-5*_incr_X;
            // A Y span under five increments is centred again rather than extended: 0.40..0.42
            // with _incr_Y 0.02 becomes 0.36..0.46, which is then clamped to the limits.
            if(max_Y-min_Y <5*_incr_Y)
                { 
                double y_max=(max_Y+ min_Y)/2+2.5*_incr_Y;
                double y_min=(max_Y+ min_Y)/2-2.5*_incr_Y;
                min_Y=y_min;
                max_Y=y_max;
                }
            // Clamping after the re-centring can shorten the span again, so the span rule is
            // applied once more from each side.
            if(min_Y< _minimum_Y) min_Y=_minimum_Y;
            if(max_Y-min_Y<5*_incr_Y) max_Y=min_Y+5*_incr_Y;
            if(max_Y > _maximum_Y) max_Y=_maximum_Y;
            if(max_Y-min_Y<5*_incr_Y) min_Y=max_Y-5*_incr_Y;
            }
        #endregion
        /// <summary>
        /// Scans all stored points, skipping gaps, for the Y range and for the X range of non-gap
        /// points; -100000000 marks an X bound not yet set. If every Y is a gap, Y becomes 0..0 and
        /// X the first and last stored X.
        /// </summary>
        private void GetMinMaxValueSeries( ref double MinValue, ref double MaxValue, out double MinXValue, out double MaxXValue)
            {
            MinValue= 1000000000;
            MaxValue= -1000000000;
            MinXValue= (-100000000);
            MaxXValue=  (-100000000);
            bool bLinesIsVisible=false;
            int cnt=_series_X.Length;
            for(int i=0;i<cnt;i++)
                {
                if( _series_Y[i]!=-10e7)
                    {
                    if( MinValue >_series_Y[i])
                        MinValue = _series_Y[i];
                    if( MaxValue < _series_Y[i])
                        MaxValue=_series_Y[i];
                    // The first non-gap point sets both X bounds, and later points only widen
                    // them.
                    if( MinXValue ==  (-100000000))
                        MinXValue=_series_X[i];
                    else if( MinXValue >_series_X[i])
                        MinXValue = _series_X[i];
                    if( MaxXValue ==  (-100000000))
                        MaxXValue=_series_X[i];
                    else if( MaxXValue< _series_X[i])
                        MaxXValue = _series_X[i];
                    bLinesIsVisible=true;
                    }
                }
            if( !bLinesIsVisible && cnt>0)
                {
                MinValue=0;
                MaxValue=0;
                MinXValue=_series_X[0];
                MaxXValue=_series_X[cnt-1];
                }
            }
        /// <summary>
        /// Lets each mask widen the range, but only when the series supplied X bounds; the mask
        /// call takes the Y maximum before the minimum.
        /// </summary>
        private void GetMinMaxValueMasks( ref double Min_X, ref double Max_X, ref double MinValue, ref double MaxValue)
            {
            if(Min_X!=(-100000000) && Max_X!=(-100000000))
                {
                if(_mask_up!=null)
                    _mask_up.GetValueMask( ref Min_X, ref Max_X, ref MaxValue, ref MinValue);
                if(_mask_dn!=null)
                    _mask_dn.GetValueMask( ref Min_X, ref Max_X, ref MaxValue, ref MinValue);
                }
            }
        /// <summary>
        /// Narrows the Y view by 10% of its span at each end: 0..1 becomes 0.1..0.9, subject to the
        /// minimum span in ChartScale.
        /// </summary>
        public void Zoom_Y()
            {
            double min_X=cur_minimum_X;
            double max_X=cur_maximum_X;
            double min_Y=cur_minimum_Y+(cur_maximum_Y-cur_minimum_Y)*0.1;
            double max_Y=cur_maximum_Y-(cur_maximum_Y-cur_minimum_Y)*0.1;
            ChartScale( ref min_X, ref max_X, ref min_Y, ref max_Y);
            this.AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref min_Y, ref max_Y, ref min_X, ref max_X, _global_val );
            cur_minimum_X=min_X;
            cur_maximum_X=max_X;
            cur_minimum_Y=min_Y;
            cur_maximum_Y=max_Y;
            if(DateTime_X)
                curtime_interval=(max_X-min_X);
            MaskUpdate();
            RepaintDrawRegion();
            }
        /// <summary>
        /// Widens the Y view by 10% at each end: 0.2..0.8 becomes 0.14..0.86. ChartScale clamps at
        /// the fixed limits, so 0..1 with limits 0..1 stays as it is.
        /// </summary>
        public void UnZoom_Y()
            {
            double min_X=cur_minimum_X;
            double max_X=cur_maximum_X;
            double min_Y=cur_minimum_Y-(cur_maximum_Y-cur_minimum_Y)*0.1;
            double max_Y=cur_maximum_Y+(cur_maximum_Y-cur_minimum_Y)*0.1;
            ChartScale( ref min_X, ref max_X, ref min_Y, ref max_Y);
            this.AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref min_Y, ref max_Y, ref min_X, ref max_X, _global_val );
            cur_minimum_X=min_X;
            cur_maximum_X=max_X;
            cur_minimum_Y=min_Y;
            cur_maximum_Y=max_Y;
            if(DateTime_X)
                curtime_interval=(max_X-min_X);
            MaskUpdate();
            RepaintDrawRegion();
            }
        /// <summary>
        /// Same as Zoom_Y but on X: 100..200 becomes 110..190.
        /// </summary>
        public void Zoom_X()
            {
            double min_X=cur_minimum_X+(cur_maximum_X-cur_minimum_X)*0.1;
            double max_X=cur_maximum_X-(cur_maximum_X-cur_minimum_X)*0.1;
            double min_Y=cur_minimum_Y;
            double max_Y=cur_maximum_Y;
            ChartScale( ref min_X, ref max_X, ref min_Y, ref max_Y);
            this.AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref min_Y, ref max_Y, ref min_X, ref max_X, _global_val );
            cur_minimum_X=min_X;
            cur_maximum_X=max_X;
            cur_minimum_Y=min_Y;
            cur_maximum_Y=max_Y;
            if(DateTime_X)
                curtime_interval=(max_X-min_X);
            MaskUpdate();
            RepaintDrawRegion();
            }
        /// <summary>
        /// 100..200 becomes 90..210 before ChartScale clamps it.
        /// </summary>
        public void UnZoom_X()
            {
            double min_X=cur_minimum_X-(cur_maximum_X-cur_minimum_X)*0.1;
            double max_X=cur_maximum_X+(cur_maximum_X-cur_minimum_X)*0.1;
            double min_Y=cur_minimum_Y;
            double max_Y=cur_maximum_Y;
            ChartScale( ref min_X, ref max_X, ref min_Y, ref max_Y);
            this.AxisGrid.SetAxisGridPoint( gr_Form ,ref _rc_axis, ref _rc_drawing, ref min_Y, ref max_Y, ref min_X, ref max_X, _global_val );
            cur_minimum_X=min_X;
            cur_maximum_X=max_X;
            cur_minimum_Y=min_Y;
            cur_maximum_Y=max_Y;
            if(DateTime_X)
                curtime_interval=(max_X-min_X);
            MaskUpdate();
            RepaintDrawRegion();
            }
        /// <summary>
        /// One step is 10% of the axis width in pixels, truncated: a 157-pixel axis moves 15
        /// pixels.
        /// </summary>
        public void Scroll_Left()
            {
            int dpx=-(int)( ( _rc_axis.Width)*0.1);
            Scroll_X(dpx);
            }
        public void Scroll_Right()
            {
            int dpx=(int)( ( _rc_axis.Width)*0.1);
            Scroll_X(dpx);
            }
        /// <summary>
        /// A negative dpx shows higher Y values; see Scroll_Y.
        /// </summary>
        public void Scroll_Up()
            {
            int dpx=-(int)( (_rc_axis.Height)*0.1);
            Scroll_Y(dpx);
            }
        public void Scroll_Down()
            {
            int dpx=(int)( ( _rc_axis.Height)*0.1);
            Scroll_Y(dpx);
            }
        #region [Работа с заливкой]
        /// <summary>
        /// Stores the data as doubles, then builds the full-point area for FewArea and the
        /// column-reduced area for every other TypeSeries. The storage arrays are reused when NN
        /// equals their length and replaced otherwise.
        /// </summary>
        public void DrawArea( float []arrX , float []arrY , int NN)
            {
            int res=-1;
            if(_series_X!=null)
                res=_series_X.Length;
            if(NN!= res)
                {
                _series_X=new double[NN];
                _series_Y=new double[NN];
                }
            // CopyTo copies all of arrX, widening float to double; source arrays longer than NN
            // throw, and shorter ones leave the remaining stored values unchanged (zero in a new
            // array).
            arrX.CopyTo( _series_X,0);
            arrY.CopyTo( _series_Y, 0);
            // Cursors receive the stored arrays and the current X offset.
            this.cursors.AssignToSeries(_series_X, _series_Y, this._area_delta_x);
            bool err=false;
            if(_type_series==Type_Series.FewArea)
                err=SmartDrawFewArea(_series_X, _series_Y);
            else
                err=SmartDrawArea(_series_X, _series_Y); 
            // Builders that return true have already refreshed through AreaSeriesAdd; false means
            // nothing was built, so Refresh is called here.
            if(!err)
                this.Refresh();
            }
        /// <summary>
        /// Double overload of the method above, with the same storage, builder choice and refresh
        /// rule.
        /// </summary>
        public void DrawArea( double []arrX , double []arrY , int NN)
            {
            int res=-1;
            if(_series_X!=null)
                res=_series_X.Length;
            if(NN!= res)
                {
                _series_X=new double[NN];
                _series_Y=new double[NN];
                }
            arrX.CopyTo( _series_X,0);
            arrY.CopyTo( _series_Y, 0);
            cursors.AssignToSeries(_series_X, _series_Y, this._area_delta_x);
            bool err=false;
            if(_type_series==Type_Series.FewArea)
                err=SmartDrawFewArea(_series_X, _series_Y);
            else
                err=SmartDrawArea(_series_X, _series_Y);
            if(!err)
                this.Refresh(); 
            }
        /// <summary>
        /// Reduces the data to one value per pixel column of the current X view: the largest Y in
        /// the column, placed at the column's first X. It hands the result to AreaSeriesAdd, and
        /// returns false when there is nothing to draw (clearing arrSeries, except when the array
        /// is empty).
        /// </summary>
        private bool SmartDrawArea(double []arrX, double []arrY)
            {
            if(arrX==null || arrY==null)
                {
                arrSeries.Clear();
                return false;
                }
            double dpx_x=this.AxisGrid.dpx_X;

            int NN=arrX.Length;
            if(NN<1) return false;
            // An equal first and last X, which includes a single point, leaves no width to fill.
            if( arrX[0]==arrX[arrX.Length-1])
                {
                arrSeries.Clear();
                return false;
                }
            // All-gap data leaves nothing to fill.
            bool check=true;
            for(int i=0;i<NN;i++)
                {
                if( arrY[i]!=-10e7 )
                    {
                    check=false;
                    break;
                    }
                }
            //Все значения принимают значения -100000000
            if(check)
                {
                arrSeries.Clear();
                return false;
                }
            SeriesX.Clear();
            SeriesY.Clear();
			double min=10e8,max=-10e8;
                
            // Columns are dpx_x data units wide and counted from cur_minimum_X; tim is the current
            // column index and newX..Mnewx its range.
            double newX=cur_minimum_X;
            double Mnewx=cur_minimum_X+dpx_x;
            int cnt_points=0;
            int tim=0;
            min= 1000000000;
            max= -1000000000;
            double xmin=cur_minimum_X;
            double xmax=cur_maximum_X;
            int xxx=0;
            // Moves past points left of the view until a pair straddles xmin. With xmin 5 and X
            // {1,2,6,7}, the loop stops with d1 at 2 and d2 at 6; the step back then makes the
            // point at 2 the first one, so the area reaches the left edge.
            double d1=arrX[0]-this._area_delta_x,d2=d1;
            while(NN>1 && xxx < NN-1 && d2 < xmin && d1 < xmin)
                {
                xxx++;
                d1=arrX[xxx-1]-this._area_delta_x;
                d2=arrX[xxx]-this._area_delta_x;
                }
            if(xxx>0)
                {
                xxx--;
                d2=d1;
                SeriesX.Add(d2);
                SeriesY.Add(arrY[xxx]);
                }
            if(xxx<NN)
                {
                // Example with cur_minimum_X 0 and dpx_x 0.5: a start at 2.3 gives tim 4, which is
                // the column 2.0..2.5.
                newX=(d2-newX)/dpx_x;
                tim=(int)newX;
                }
            newX=cur_minimum_X+tim*dpx_x;
            Mnewx=cur_minimum_X+(tim+1)*dpx_x;
            
            while(xxx<NN)
                {
                d2=arrX[xxx]-_area_delta_x;
                // The first point past the right edge flushes the pending column and ends the
                // scan; points after it are not read.
                if(xxx >0 && d2>xmax)
                    {
                    if(cnt_points>0)
                        {
                        SeriesX.Add(newX);
                        SeriesY.Add(max);
                        }
                    cnt_points=0;
                    break;
                    }
                // Example with dpx_x 0.5 and points (0.1,2), (0.3,5), (0.7,1): 0.1 and 0.3 share
                // column 0 and give (0.1,5); 0.7 lies past 0.5, so that column is emitted, tim
                // moves on, and 0.7 later gives (0.7,1). Points below the column start are
                // skipped.
                if( d2>= newX)
                    {
                    if(d2 < Mnewx)
                        {
                        // The first point in a column moves newX to its own X, which becomes the
                        // emitted X.
                        if(cnt_points==0)
                            {
                            newX=d2;
                            max=(arrY[xxx]);
                            min=(arrY[xxx]);
                            }
                        else
                            {
                            if(max<arrY[xxx])max=(arrY[xxx]);
                            if(min > arrY[xxx])min=(arrY[xxx]);
                            }
                        cnt_points++;
                        xxx++;
                        }
                    else
                        {
                        // Moving to the next column does not advance xxx, so the same point is
                        // tested again against the new range; empty columns are passed one at a
                        // time.
                        if(cnt_points>0)
                            {
                            SeriesX.Add(newX);
                            SeriesY.Add(max);
                            cnt_points=0;
                            }
                        //Перевод в пределы экрана
                        tim ++;
                        newX=cur_minimum_X+tim*dpx_x;
                        Mnewx=cur_minimum_X+(tim+1)*dpx_x;
                        }
                    }
                else
                    xxx++;
                }
            if(cnt_points>0)
                {
                SeriesX.Add(newX);
                SeriesY.Add(max);
                }
            // Each occupied column contributes one point, so the polygon has about two vertices
            // per column.
            AreaSeriesAdd( this.SeriesX, this.SeriesY, SeriesY.Count);
            return true;
            }
        /// <summary>
        /// Shifts every X by _area_delta_x and passes all points to AreaSeriesAdd, with no column
        /// reduction or view clipping; it always returns true.
        /// </summary>
        private bool SmartDrawFewArea(double []arrX, double []arrY)
            {
            int NN=arrX.Length;
            SeriesX.Clear();
            SeriesY.Clear();
            for(int i=0;i<NN;i++)
                {
                SeriesX.Add(arrX[i]-_area_delta_x);
                SeriesY.Add(arrY[i]);
                }
            AreaSeriesAdd( this.SeriesX, this.SeriesY, NN);
            return true;
            }
        #endregion
        #region [Работа с линиями]

        /// <summary>
        /// Stores the data and builds raw polylines through SmartDrawFewPoint; how they are painted
        /// depends on TypeSeries. Returns false only when NN is 0.
        /// </summary>
        public bool DrawFewLine(float []arrX , float []arrY , int NN)
            {
            if(NN==0)return false;
            int res=-1;
            if(_series_X!=null)
                res=_series_X.Length;
            if(NN!= res)
                {
                _series_X=new double[NN];
                _series_Y=new double[NN];
                }
            arrX.CopyTo( _series_X,0);
            arrY.CopyTo( _series_Y, 0);
            this.cursors.AssignToSeries(_series_X, _series_Y, this._area_delta_x);
            this.SmartDrawFewPoint(); 
            return true;
        }
   
        /// <summary>
        /// Same as DrawFewLine; here too the drawing style comes from TypeSeries.
        /// </summary>
        public bool DrawPoint( float []arrX , float []arrY , int NN)
            {
            if(NN==0)return false;
            int res=-1;
            if(_series_X!=null)
                res=_series_X.Length;
            if(NN!= res)
                {
                _series_X=new double[NN];
                _series_Y=new double[NN];
                }
            arrX.CopyTo( _series_X,0);
            arrY.CopyTo( _series_Y, 0);
            this.cursors.AssignToSeries(_series_X, _series_Y, this._area_delta_x);
            this.SmartDrawFewPoint(); 
            return true;
            }
        /// <summary>
        /// Converts every stored point to pixels with no reduction; gaps still split the polylines.
        /// </summary>
        private bool SmartDrawFewPoint()
            {
            SeriesAdd( this._series_X, this._series_Y);
            return true;
            }
        /// <summary>
        /// Reduces the data per pixel column of the current X view through the private DrawPoint,
        /// usually to first, low, high and last, while columns holding a gap keep their points. It
        /// keeps one point on each side of the view so the line reaches the edges, and hands the
        /// list to SeriesAdd. Unlike the area builders, it does not subtract _area_delta_x.
        /// </summary>
        private bool SmartDrawLine(double []arrX, double []arrY)
            {
            if(arrX==null || arrY==null)
                return false;
            int NN=arrX.Length;
            if(NN<1) return false;
            SeriesX.Clear();
            SeriesY.Clear();
            double dpx_x=this.AxisGrid.dpx_X;
            double min=10e8,max=-10e8;
            double newX=cur_minimum_X;
            double Mnewx=cur_minimum_X+dpx_x;


            int cnt_points=0;
            int tim=0;
            min= 1000000000;
            max= -1000000000;
            double xmin=cur_minimum_X;
            double xmax=cur_maximum_X;
            // Starting at 1 lets the loop compare each point with the one before it. It stops at
            // the first pair not wholly left of xmin, and the step back below always happens, so
            // the first kept point is arrX[0] or the last point before the view.
            int xxx=1;
            while(NN>1 && xxx < NN && arrX[xxx] < xmin && arrX[xxx-1] < xmin)
                {
                xxx++;
                }
            if(xxx>0)
                {
                xxx--;
                SeriesX.Add(arrX[xxx]);
                SeriesY.Add(arrY[xxx]);
                }
            if(xxx<NN)
                {
                tim=(int)((arrX[xxx]-newX)/dpx_x);
                }
            newX=cur_minimum_X+tim*dpx_x;
            Mnewx=cur_minimum_X+(tim+1)*dpx_x;
            while(xxx<NN)
                {
                // The point past the right edge is emitted after the pending column, so the line
                // runs off the right side.
                if(xxx >0 && (double)arrX[xxx]>xmax)
                    {
                    if(cnt_points>0)
                        DrawPoint( NN,ref cnt_points, newX, Mnewx, min, max, xxx, _series_X, _series_Y);
                    SeriesX.Add(arrX[xxx]);
                    SeriesY.Add(arrY[xxx]);
                    cnt_points=0;
                   break;
                    }
                if(arrX[xxx]>= newX)
                    {
                    if(arrX[xxx] < Mnewx)
                        {
                        if(cnt_points==0)
                            {
                            newX=arrX[xxx];
                            max=arrY[xxx];
                            min=arrY[xxx];
                            }
                        else
                            {
                            if(max<arrY[xxx])max=arrY[xxx];
                            if(min > arrY[xxx])min=arrY[xxx];
                            }
                        cnt_points++;
                        xxx++;
                        }
                    else
                        {
                        // Same column advance as in SmartDrawArea: xxx stays where it is until the
                        // point fits the new column.
                        if(cnt_points>0)
                            DrawPoint( NN,ref cnt_points, newX, Mnewx, min, max, xxx, _series_X, _series_Y);
                        //Перевод в пределы экрана
                        tim ++;
                        newX=cur_minimum_X+tim*dpx_x;
                        Mnewx=cur_minimum_X+(tim+1)*dpx_x;
                        }
                    }
                else
                    xxx++;
                }
            if(cnt_points>0)
                DrawPoint( NN,ref cnt_points, newX, Mnewx, min, max, xxx, _series_X, _series_Y);
            // SeriesAdd converts the reduced data values to pixels and refreshes.
            SeriesAdd( this.SeriesX, this.SeriesY);
            return true;
            }
        /// <summary>
        /// Not the public DrawPoint: this overload appends the reduced form of one column to
        /// SeriesX/SeriesY and resets CountPoint. i is the index just past the column, so the
        /// column's points are arrX[i-CountPoint] to arrX[i-1]; minx is the column's first X.
        /// </summary>
        private void DrawPoint( int NN, ref int CountPoint,  double minx,double maxx, double min, double max, int i, double []arrX, double []arrY)
            {
            if( CountPoint>0)
                {
                // A gap that is the column's lowest value makes min equal -10e7, which sends the
                // column to the branch that copies points one by one.
                if( min!= -10e7 && max!=-10e7)
                    {
                    // One or two points are copied as they are.
                    if( CountPoint==1)
                        {
                        SeriesX.Add( arrX[i-1]);
                        SeriesY.Add(  arrY[i-1] );
                        }
                    else if( CountPoint==2)
                        {
                        SeriesX.Add( arrX[i-CountPoint]);
                        SeriesY.Add( arrY[i-CountPoint] );
                        SeriesX.Add(  arrX[i-1] );
                        SeriesY.Add(  arrY[i-1] );
                        }
                    else if( CountPoint>2)
                        {
                        // Example with points (10,3), (10.2,8), (10.4,1), dpx_Y 0.1 and width 1:
                        // the output is (10,3), (10.2,1), (10.2,8), (10.4,1). The low is skipped
                        // when within dpx_Y*Series_Width of the first Y, the high when within that
                        // distance of the low, and the last point when the high is within it of
                        // the last Y.
                        maxx=arrX[i-1];
                        double avg= ((double)(minx+maxx))/2;
                        SeriesX.Add( minx);
                        SeriesY.Add( arrY[i-CountPoint]);
                        if( System.Math.Abs( arrY[i-CountPoint]-min) >AxisGrid.dpx_Y*Series_Width)
                            {
                            SeriesX.Add( avg );
                            SeriesY.Add( min );
                            }
                        if( System.Math.Abs( max-min) >AxisGrid.dpx_Y*Series_Width)
                            {
                            SeriesX.Add( avg );
                            SeriesY.Add( max );
                            }
                        if( System.Math.Abs( max-arrY[i-1]) >AxisGrid.dpx_Y*Series_Width)
                            {
                            SeriesX.Add( maxx );
                            SeriesY.Add( arrY[i-1] );
                            }
                        }
                    }
                else
                    for(int H=CountPoint-1;H>=0;H--)
                        {
                        // Points are copied oldest first. When the two points before one are both
                        // gaps and idx is above 2, that point replaces the last output entry
                        // instead of being appended, so long runs of gap values add few entries.
                        int idx=i-1-H;
                        if( idx>2 && arrY[idx-1]==-10e7 && arrY[idx-2]==-10e7)
                            {
                            SeriesX[SeriesX.Count-1]=arrX[idx];
                            SeriesY[SeriesY.Count-1]=arrY[idx] ;
                            }
                        else
                            {
                            SeriesX.Add(arrX[idx]);
                            SeriesY.Add(arrY[idx] );
                            }
                        }
                // CountPoint is passed by ref, so the caller's column count is reset here.
                CountPoint=0;
                return;
                }
            // Reached only with CountPoint at 0: when i is at or past the end, the last stored
            // point is appended.
            if(i>= arrX.Length)
                {
                SeriesX.Add(arrX[i-1]);
                SeriesY.Add(arrY[i-1] );
                }
            }
        /// <summary>
        /// Stores the data and builds the column-reduced line directly, whatever TypeSeries is;
        /// later repaints after a resize, zoom or scroll rebuild according to TypeSeries. Nothing
        /// happens when NN is 0.
        /// </summary>
        public void DrawLine( ArrayList arrX , ArrayList arrY ,int NN)
            {
            if(NN==0)return;
            int res=-1;
            if(_series_X!=null)
                res=_series_X.Length;
            if(NN!= res)
                {
                _series_X=new double[NN];
                _series_Y=new double[NN];
                }
            arrX.CopyTo( _series_X,0);
            arrY.CopyTo( _series_Y, 0);
            this.cursors.AssignToSeries(_series_X, _series_Y, this._area_delta_x);
            this.SmartDrawLine(this._series_X, this._series_Y); 
            }
        /// <summary>
        /// Same as the ArrayList overload; CopyTo widens each float to double.
        /// </summary>
        public void DrawLine( float []arrX , float []arrY ,int NN)
            {
            if(NN==0)return;
            int res=-1;
            if(_series_X!=null)
                res=_series_X.Length;
            if(NN!= res)
                {
                _series_X=new double[NN];
                _series_Y=new double[NN];
                }
            arrX.CopyTo( _series_X,0);
            arrY.CopyTo( _series_Y, 0);
            this.cursors.AssignToSeries(_series_X, _series_Y, this._area_delta_x);
            this.SmartDrawLine(this._series_X, this._series_Y); 
            }
        public void DrawLine( double []arrX , double []arrY ,int NN)
            {
            if(NN==0)return;
            int res=-1;
            if(_series_X!=null)
                res=_series_X.Length;
            if(NN!= res)
                {
                _series_X=new double[NN];
                _series_Y=new double[NN];
                }
            arrX.CopyTo( _series_X,0);
            arrY.CopyTo( _series_Y, 0);
            this.cursors.AssignToSeries(_series_X, _series_Y, this._area_delta_x);
            this.SmartDrawLine(this._series_X, this._series_Y); 
            }
        #endregion
        /// <summary>
        /// Renders axes, labels and plot into gr_Image and saves Img as a JPEG at the path Name;
        /// the screen is not updated.
        /// </summary>
        public void ToJpg(string Name)
            {
            //-------------------------------------------------------
            gr_Image.FillRectangle ( br, _rc_control );
            AxisGrid.DrawAxis(gr_Image);
            AxisGrid.DrawAxisLabel( gr_Image);
            DrawRegion();
            //-------------------------------------------------------
            gr_Image.DrawImage( Img, 0,0) ;
            // Image.Save picks the encoder from the ImageFormat argument, not from the extension
            // in Name.
            Img.Save(Name, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        #region [Применам типы графиков]
        /// <summary>
        /// FewLine, the first member, is the default value of _type_series. Line and Area reduce
        /// the data per pixel column of the view; FewLine and Point use every point, and FewArea
        /// fills every point as a step area.
        /// </summary>
        public enum Type_Series
            {
            FewLine, Line, FewArea,Area, Point
            }
        #endregion
        }

    
	}
