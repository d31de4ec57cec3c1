/*
 * Draws a crosshair cursor on the chart and keeps its position in data units, converting to pixels
 * through the ChartAxisGrid each time it draws. When bound to a series, Draw can snap the cursor's
 * Y to the series value at its X position.
 */
using System.Windows.Forms;
using System.Drawing;

namespace NewPocketControls
{
	internal class TCursor
	{
		ChartAxisGrid _axis_grid;

		Point _pos_px;
		double _pos_X;
		double _pos_Y;

		public Pen _pen_clr;
		public Brush _brush_clr;
		public Brush _brush_filltext;
		Brush _brush_text;
		Color _clr;

		bool _active;
		bool _bind;
		bool _bindUpdate;
		bool _bindAlwaysUpdate;
		double[] _series_X;
		double[] _series_Y;

		public bool SmallPosition;

		public TCursor() {}

		public TCursor(ChartAxisGrid AxisGrid, Color clr)
		{
			_axis_grid = AxisGrid;
			
			_clr = clr;
			_pen_clr = new Pen(_clr);
			_brush_clr = new SolidBrush(_clr);
			_brush_filltext = new SolidBrush(Color.White);
			_brush_text = new SolidBrush(Color.Black);

			_active = false;
			_bind = false;
			bindUpdate = false;
			// Screens narrower than 400 px get a smaller marker when the cursor is active.
			SmallPosition = Screen.PrimaryScreen.Bounds.Width < 400;
		}
		
		public Color CursorColor
		{
			get {return _clr;}
			set 
			{
				_clr = value;
				_pen_clr = new Pen(_clr);
				_brush_clr = new SolidBrush(_clr);
			}
		}

		public Point Pos
		{
			get {return _pos_px;}
		}

		public bool Active
		{
			get {return _active;}
			set {_active = value;}
		}

		public void Init(double x, double y, bool bindAlwaysUpdate)
		{
			_pos_X = x;
			_pos_Y = y;
			_bindAlwaysUpdate = bindAlwaysUpdate;
		}

		public Point pos_px
		{
			get {return _pos_px;}
			set {_pos_px = value;}
		}

		public double pos_X
		{
			get {return _pos_X;}
		}

		public double pos_Y
		{
			get {return _pos_Y;}
		}

		public bool Bind
		{
			get {return _bind;}
			// Turning binding on also sets the one-shot update flag, so the next Draw snaps to the
			// series.
			set {_bind = value; bindUpdate = value;}
		}

		public bool bindUpdate
		{
			get {return _bindUpdate;}
			set 
			{
				_bindUpdate = value;
			}
		}

		public void GetPosAxes()
		{
			_pos_X = _axis_grid.GetValOnPosX(_pos_px.X);
			_pos_Y = _axis_grid.GetValOnPosY(_pos_px.Y);
        }

        public void GetPos_px()
		{
			_pos_px.X = _axis_grid.GetPosOnValX(_pos_X);
			_pos_px.Y = _axis_grid.GetPosOnValY(_pos_Y);
		}

		double area_delta_x;
		/// <summary>
		/// Stores the series arrays as given, together with an X offset that BindToSeries adds
		/// before its lookup.
		/// </summary>
		public void AssignToSeries(double[] x, double[] y, double _area_delta_x)
		{
            _series_X = x;
			_series_Y = y;
            area_delta_x = _area_delta_x;
        }

		public void Draw(Graphics g)
		{
			// Snapping happens only when series are assigned and Bind is set. It runs once per
			// bindUpdate, or on every draw when Init requested always-update.
			if (_series_X != null && _series_Y != null && _bind)
			{
				if (_bindUpdate || _bindAlwaysUpdate)
				{
					BindToSeries();
				}
			}

			// The pixel position is rebuilt from the data values on every draw, so the cursor
			// follows any change to the axis range.
			GetPos_px();

			int x = _pos_px.X;
			int y = _pos_px.Y;

			// Keeps the crosshair 4 px inside the axis frame. The clamped pixel is written back to
			// _pos_px, but the data position is left as it is.
			if (x < _axis_grid.rc_axis.Left + 4)
			{
				x = _axis_grid.rc_axis.Left + 4;
				_pos_px.X = x;
			}

			if (x > _axis_grid.rc_axis.Right - 4)
			{
				x = _axis_grid.rc_axis.Right - 4;
				_pos_px.X = x;
			}

			if (y < _axis_grid.rc_axis.Top + 4)
			{
				y = _axis_grid.rc_axis.Top + 4;
				_pos_px.Y = y;
			}

			if (y > _axis_grid.rc_axis.Bottom - 4)
			{
				y = _axis_grid.rc_axis.Bottom - 4;
				_pos_px.Y  = y;
			}

			g.DrawLine(_pen_clr, x, _axis_grid.rc_axis.Top, x, _axis_grid.rc_axis.Bottom);
			g.DrawLine(_pen_clr, _axis_grid.rc_axis.Left, y, _axis_grid.rc_axis.Right, y);

			if (_active)
			{
				if(SmallPosition)
				{
					g.FillEllipse(_brush_clr, x - 5, y - 5, 10, 10);
				}
				else 
				{
					g.FillEllipse(_brush_clr, x - 10, y - 10, 20, 20);
				}
			}
			else
			{
				g.FillEllipse(_brush_clr, x - 3, y - 3, 6, 6);
			}
		}

		/// <summary>
		/// Finds the half-open intervals [x[i-1], x[i]) that contain the offset X and takes Y from
		/// their left point. The scan assumes ascending X and stops once X is below x[i-1]. An X
		/// equal to the last sample matches nothing, so Y stays unchanged.
		/// </summary>
		private void BindToSeries()
		{
			_bindUpdate = false;
			
			int interestCounter = 0;
			double minY = 0;
			double maxY = 0;
			
			double dX = _pos_X + area_delta_x;
			
			for (int i = 1; i < _series_X.Length; i++)
			{
				if (dX < _series_X[i-1])
				{
					break;
				}
				
				if (dX >= _series_X[i-1] && dX < _series_X[i])
				{
					if (interestCounter > 0)
					{
						interestCounter++;

						if (minY > _series_Y[i-1])
						{
							minY = _series_Y[i-1];
						}
						
						if (maxY < _series_Y[i-1])
						{
							maxY = _series_Y[i-1];
						}
					}
					else
					{
						_pos_Y = _series_Y[i-1];

						// A first match whose Y is -1e+08 is not counted, so the next matching
						// interval is treated as the first again.
						if (_pos_Y != -1e+08)
						{
							minY = _pos_Y;
							maxY = _pos_Y;
							interestCounter++;
						}
					}
				}
			}
			
			// With several matches, Y becomes the midpoint between the smallest and largest
			// matched values.
			if (interestCounter > 1)
			{
				_pos_Y = (minY + maxY) / 2;
			}
		}
	}
}
