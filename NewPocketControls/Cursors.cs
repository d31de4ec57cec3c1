using System;
using System.Drawing;

namespace NewPocketControls
{
	/// <summary>
	/// The pair of measuring cursors of a FastChart. State 0 hides them, 1 shows them free, 2
	/// binds them to the series (NextState steps through the three). The stylus picks the nearer
	/// cursor on press, drags it and lets it go on release. Their values, and the difference
	/// between them, are written in the top left corner of the plot.
	/// </summary>
	public class Cursors
	{
		FastChart _chart;
		ChartAxisGrid _axis_grid;
		TCursor _cursor1;
		TCursor _cursor2;

		public int State;

		public Cursors(FastChart chart, ChartAxisGrid AxisGrid)
		{
			_chart = chart;
			_axis_grid = AxisGrid;
			_cursor1 = new TCursor(AxisGrid, Color.Blue);
			_cursor2 = new TCursor(AxisGrid, Color.Green);
			State = 0;
		}

		public Color Color_Cursor1
		{
			get {return _cursor1.CursorColor;}
			set {_cursor1.CursorColor = value;}
		}

		public Color Color_Cursor2
		{
			get {return _cursor2.CursorColor;}
			set {_cursor2.CursorColor = value;}
		}

		/// <summary>
		/// Positions in pixels of the chart; setting one moves the cursor to the values there.
		/// </summary>
		public Point Pos_Cursor1
		{
			get {return _cursor1.pos_px;}
			set {_cursor1.pos_px = value; _cursor1.GetPosAxes();}
		}

		public Point Pos_Cursor2
		{
			get {return _cursor2.pos_px;}
			set {_cursor2.pos_px = value; _cursor2.GetPosAxes();}
		}

		public bool Bind
		{
			get {return _cursor1.Bind;}
			set {_cursor1.Bind = value; _cursor2.Bind = value;}
		}

		/// <summary>
		/// Places the cursors at axis values. bindAlwaysUpdate makes bound cursors follow the
		/// series on every drawing (new data), not only after a move.
		/// </summary>
		public void CursorsInit(double x1, double y1, double x2, double y2, bool bindAlwaysUpdate)
		{
			_cursor1.Init(x1, y1, bindAlwaysUpdate);
			_cursor2.Init(x2, y2, bindAlwaysUpdate);
			_cursor1.GetPos_px();
			_cursor2.GetPos_px();
		}

		public void AssignToSeries(double[] x, double[] y, double dx)
		{
			_cursor1.AssignToSeries(x, y, dx);
			_cursor2.AssignToSeries(x, y, dx);
		}

		public void NextState()
		{
			State = (State + 1) % 3;
			Bind = State == 2;
		}

		/// <summary>
		/// Activates the cursor nearer to the point pressed, if it lies within 20 pixels (10 on a
		/// small screen) of the cursor's centre; otherwise the press is left to the zoom.
		/// </summary>
		public void GetNearestCursor(int x, int y)
		{
			if (State == 0)
			{
				return;
			}

			int zone = _cursor1.SmallPosition ? 10 : 20;
			double d1 = Distance(_cursor1.pos_px, x, y);
			double d2 = Distance(_cursor2.pos_px, x, y);
			TCursor nearest = d1 <= d2 ? _cursor1 : _cursor2;
			if (Math.Min(d1, d2) <= zone)
			{
				nearest.Active = true;
				_chart.Refresh();
			}
		}

		/// <summary>
		/// Drags the active cursor to the point; a bound cursor then snaps to the series at that X.
		/// </summary>
		public void ChagePosition(int x, int y)
		{
			TCursor active = _cursor1.Active ? _cursor1 : (_cursor2.Active ? _cursor2 : null);
			if (active == null)
			{
				return;
			}

			active.pos_px = new Point(x, y);
			active.GetPosAxes();
			active.bindUpdate = active.Bind;
			_chart.Refresh();
		}

		public void BreakCursor()
		{
			if (_cursor1.Active || _cursor2.Active)
			{
				_cursor1.Active = false;
				_cursor2.Active = false;
				_chart.Refresh();
			}
		}

		/// <summary>
		/// Draws both crosshairs and, on a white box, one line per cursor in its colour
		/// ("X; Y") and the difference between them in black ("dX; dY"). X is a date when the
		/// chart's X axis shows dates; its difference is then a time span.
		/// </summary>
		public void Draw(Graphics g, string fmtX, string fmtY)
		{
			if (State == 0)
			{
				return;
			}

			_cursor1.Draw(g);
			_cursor2.Draw(g);

			double dX = _cursor2.pos_X - _cursor1.pos_X;
			string[] lines = {
				FormatX(_cursor1.pos_X, fmtX) + "; " + _cursor1.pos_Y.ToString(fmtY),
				FormatX(_cursor2.pos_X, fmtX) + "; " + _cursor2.pos_Y.ToString(fmtY),
				"d: " + (_chart.DateTime_X ? TimeSpan.FromDays(Math.Abs(dX)).ToString() : dX.ToString(fmtX))
					+ "; " + (_cursor2.pos_Y - _cursor1.pos_Y).ToString(fmtY)};

			Font font = _axis_grid._font;
			float width = 0;
			float height = 0;
			foreach (string s in lines)
			{
				SizeF sz = g.MeasureString(s, font);
				width = Math.Max(width, sz.Width);
				height = Math.Max(height, sz.Height);
			}

			int left = _axis_grid.rc_axis.Left + 2;
			int top = _axis_grid.rc_axis.Top + 2;
			g.FillRectangle(_cursor1._brush_filltext, left, top, (int)width + 4, (int)height * lines.Length + 2);
			using (Brush black = new SolidBrush(Color.Black))
			{
				Brush[] brushes = {_cursor1._brush_clr, _cursor2._brush_clr, black};
				for (int i = 0; i < lines.Length; i++)
				{
					g.DrawString(lines[i], font, brushes[i], left + 2, top + 1 + i * (int)height);
				}
			}
		}

		private string FormatX(double x, string fmtX)
		{
			if (_chart.DateTime_X)
			{
				return DateTime.FromOADate(x).ToString(fmtX);
			}
			return x.ToString(fmtX);
		}

		private static double Distance(Point p, int x, int y)
		{
			return Math.Sqrt((double)(p.X - x) * (p.X - x) + (double)(p.Y - y) * (p.Y - y));
		}
	}
}
