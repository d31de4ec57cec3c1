/*
 * Lays out a chart's axis frame, grid and labels inside a rectangle, and converts between data
 * values and pixels. SetAxisGridPoint is the entry point. It reserves a left margin for Y labels,
 * picks round grid values for X and Y with GetArrGrid or GetArrTimeGrid, and widens the caller's
 * ranges to match. It then fills point and label arrays through SetGridPoint, SetAxisPoint and
 * GetAxisLabels, in that order. DrawGrid, DrawAxis and DrawAxisLabel only replay those cached
 * arrays, and the GetPos/GetVal methods use the stored minimums and units-per-pixel.
 */
using System;
using System.Drawing;
using System.Collections;

namespace NewPocketControls
{
	/// <summary>
	/// Summary description for ChartAxisGrid.
	/// </summary>
	public class ChartAxisGrid
	{
		/// <summary>
		/// Displayed X range after SetAxisGridPoint; for X this is the range GetArrGrid widened to
		/// the grid, and GetPos/GetVal conversions measure from _min_X.
		/// </summary>
		public double _min_X;
		public double _max_X;

		/// <summary>
		/// Displayed Y range; GetArrGrid always widens it to the outermost grid values.
		/// </summary>
		public double _min_Y;
		public double _max_Y;

		private string _format_X = "0.#";
		private string _format_Y = "0.#";

		private Color _Color_Grid = Color.Silver;
		private Color _Color_Text = Color.Black;
	
		/// <summary>
		/// One polyline holding every grid line, so DrawGrid needs a single DrawLines call.
		/// </summary>
		private Point[] _grid_pts;
		private Pen _pen_grid;

		public Color Color_Grid 
		{
			get {return _Color_Grid;}
			set 
			{
				_Color_Grid = value;
				_pen_grid = new Pen(_Color_Grid);
			}
		}

		public Color Color_Text
		{
			get {return _Color_Text;}
			set 
			{
				_Color_Text = value;
				_brush_Text = new SolidBrush(_Color_Text);
				_pen_axis = new Pen(_Color_Text);
			}
		}
	
		/// <summary>
		/// Grid values in data units, in ascending order, as produced by GetArrGrid or
		/// GetArrTimeGrid.
		/// </summary>
		private ArrayList arr_X;
		private ArrayList arr_Y;

		/// <summary>
		/// One pixel point per entry of arr_X and arr_Y, in the same order: X points lie on the
		/// bottom edge and Y points on the left edge. GetAxisLabels pairs them with the values by
		/// index.
		/// </summary>
		private ArrayList arr_X_px;
		private ArrayList arr_Y_px;

		private ArrayList Labels_X_px;
		private ArrayList Labels_Y_px;
		private ArrayList Labels_X_name;
		private ArrayList Labels_Y_name;
		/// <summary>
		/// Width in pixels of the widest Y label kept by GetAxisLabels.
		/// </summary>
		private int Labels_Y_name_width;

		/// <summary>
		/// One polyline with the frame and all tick marks, built by SetAxisPoint.
		/// </summary>
		private Point[] _axis_pts;
		private Pen _pen_axis;
		private Brush _brush_Text;
		public Font _font;

		/// <summary>
		/// Data units per pixel, found by dividing the displayed range by the axis rectangle's
		/// width or height.
		/// </summary>
		public double dpx_X;
		public double dpx_Y;
		private bool _bDateTime;

		/// <summary>
		/// Used only for MeasureString; each SetAxisGridPoint call replaces it with the Graphics
		/// passed in.
		/// </summary>
		private Graphics _gr_parent;

		private Rectangle _rc_axis;
		public Rectangle rc_axis
		{
			get 
			{
				return _rc_axis;
			}
		}

		/// <summary>
		/// Point and label arrays stay empty until SetAxisGridPoint runs, so DrawGrid draws nothing
		/// before that.
		/// </summary>
		public ChartAxisGrid(Graphics gr, Font fnt)
		{
			_font = fnt;
			_gr_parent = gr;
	
			_pen_grid = new Pen(_Color_Grid);
			_brush_Text = new SolidBrush(_Color_Text);
			_pen_axis = new Pen(_Color_Text);

			arr_X = new ArrayList();
			arr_Y = new ArrayList();

			arr_X_px = new ArrayList();
			arr_Y_px = new ArrayList();

			Labels_X_px = new ArrayList();
			Labels_Y_px = new ArrayList();
			Labels_X_name = new ArrayList();
			Labels_Y_name = new ArrayList();
			Labels_Y_name_width = 0;
		}

		public bool bDateTime_X
		{
			get {return _bDateTime;}
			set {_bDateTime = value; }
		}

		public string Format_X
		{
			get {return _format_X;}
			set {_format_X = value; }
		}

		public string Format_Y
		{
			get {return _format_Y;}
			set {_format_Y = value; }
		}

		public Color GridColor
		{
			get {return _pen_grid.Color;}
			set {_pen_grid = new Pen(value);}
		}

		
		/// <summary>
		/// Fills arr with round grid values covering min..max, roughly one per stepGrid pixels, and
		/// widens min and max to the first and last values. Example: range 0..87, span 300 px, step
		/// 30 gives countGrid 10 and _delta 8.7. The grid step becomes 10, so values 0 to 80 are
		/// added, followed by the padded end value 88.
		/// </summary>
		public void GetArrGrid(int max_px, int min_px, ref double max, ref double min, double stepGrid, ArrayList arr, double _global_min, double _global_max)
		{
			if (max > _global_max)
			{
				max = _global_max;
			}

			if (min < _global_min)
			{
				min = _global_min;
			}

			// When clamping leaves an empty or reversed range, first min and then max fall back to
			// the global limits.
			if (min >= max) 
			{
				min = _global_min;
			}

			if (min >= max) 
			{
				max = _global_max;
			}

			double delta = max - min;
			// Number of grid cells that fit at stepGrid pixels each; _delta is then the data span
			// of one cell.
			int countGrid = (int)(Math.Ceiling((max_px - min_px) / stepGrid));
			int firstGrid = 0;
			int lastGrid = 0;
			double gridVal = stepGrid;
			double _delta = Math.Abs(delta) / countGrid;

			// Picks the smallest power of ten not below _delta, then uses a fifth or a half of it
			// when _delta is that small. With 8.7 the result is 10; with 1.8 the fifth is 2. The
			// else branch starts its search at 1e-9 to handle sub-unit spans.
			if (_delta >= 1)
			{
				int i = 0;
				while (_delta > Math.Pow(10, i)) {i++;}
				gridVal = Math.Pow(10, i);
				if (_delta < gridVal / 5) {gridVal /= 5;} else
					if (_delta < gridVal / 2) {gridVal /= 2;}
				firstGrid = (int)Math.Ceiling(min / gridVal);
				// The int cast truncates toward zero, so for a negative max the extra -1 moves
				// lastGrid down. Example: -15 / 10 gives -1, then -2, so the value is -20.
				if (max >= 0)
				{
					lastGrid = (int)(max / gridVal); 
				}
				else
				{
                    lastGrid = (int)(max / gridVal) - 1;  
				}
				countGrid = firstGrid - lastGrid;
			}
			else
			{
				int i = -9;
				while (_delta > Math.Pow(10, i)) {i++;}
				gridVal = Math.Pow(10, i);
				if (_delta < gridVal / 5) {gridVal /= 5;} else
					if (_delta < gridVal / 2) {gridVal /= 2;}
				firstGrid = (int)Math.Ceiling(min / gridVal);
				if (max >= 0)
				{
					lastGrid = (int)(max / gridVal); 
				}
				else
				{
					lastGrid = (int)(max / gridVal) - 1;  
				}
				countGrid = firstGrid - lastGrid;
			}


			// If the first round value lies above min, one value is added below it in
			// fifth-of-step increments. It is the nearest one at or under min, so the range is
			// padded only to a fifth of a grid step.
			if (gridVal * firstGrid > min)
			{
				for (int i = 1; i <= 5; i++)
					if (gridVal * firstGrid - gridVal*0.2*i <= min)
					{
						arr.Add(gridVal * firstGrid - gridVal*0.2*i);
						break;
					}
			}

			for (int i = firstGrid; i <= lastGrid; i++)
			{
				arr.Add(gridVal * i);	
			}

			// Same padding above the last round value, so that the last entry reaches max.
			if (gridVal * lastGrid < max)
			{
				for (int i = 1; i <= 5; i++)
					if (gridVal * lastGrid + gridVal*0.2*i >= max)
					{
						arr.Add(gridVal * lastGrid + gridVal*0.2*i);
						break;
					}
			}

			// Passes the padded range back through the ref parameters; the caller stores it as the
			// displayed range.
			if (arr.Count > 0)
			{
				min = (double)arr[0];
				max = (double)arr[arr.Count - 1];
			}
		}


		/// <summary>
		/// Time variant for X values stored as OLE Automation dates (days). It works in seconds,
		/// and unlike GetArrGrid it keeps the true min and max as the end entries instead of
		/// widening to the grid.
		/// </summary>
		public void GetArrTimeGrid(int max_px, int min_px, ref double max, 
			ref double min, double stepGrid, 
			ArrayList arr)
		{
			// The step passed in is replaced by 1.2 times the width of the format string, so that
			// each tick has room for a date label.
			SizeF sz = _gr_parent.MeasureString(_format_X, _font);
			stepGrid = sz.Width * 1.2;

			double max_tmp = max;
			double min_tmp = min;

			// Days times 86400 gives seconds, so power-of-ten steps fall on whole seconds, tens of
			// seconds and so on.
			max = max_tmp * 86400;
			min = min_tmp * 86400;
			double delta = max - min;
			int countGrid = (int)(Math.Ceiling((max_px - min_px) / stepGrid));
			int firstGrid = 0;
			int lastGrid = 0;
			double gridVal = stepGrid;
			double _delta = Math.Abs(delta) / countGrid;

			if (_delta >= 1)
			{
				int i = 0;
				while (_delta > Math.Pow(10, i)) {i++;}
				gridVal = Math.Pow(10, i);
				if (_delta < gridVal / 5) {gridVal /= 5;} else
					if (_delta < gridVal / 2) {gridVal /= 2;}
				firstGrid = (int)Math.Floor(min / gridVal);
				lastGrid = (int)(max / gridVal); 
			}
			else
			{
				int i = -9;
				while (_delta > Math.Pow(10, i)) {i++;}
				gridVal = Math.Pow(10, i);
				if (_delta < gridVal / 5) {gridVal /= 5;} else
					if (_delta < gridVal / 2) {gridVal /= 2;}
				firstGrid = (int)Math.Ceiling(min / gridVal);
				lastGrid = (int)(max / gridVal); 
			}

			// When the first round value falls below min, the exact min in days is added in its
			// place, and that grid index is skipped.
			if (gridVal * firstGrid < min)
			{
				arr.Add(min_tmp);

				firstGrid++;
			}

			for (int i = firstGrid; i <= lastGrid; i++)
			{
				arr.Add(gridVal * i / 86400);	
			}

			if (gridVal * lastGrid < max)
			{
				arr.Add(max_tmp);
			}

			// Converts back to days; the range ends up as it came in.
			min /= 86400;
			max /= 86400;
		}

		/// <summary>
		/// Shrinks the axis rectangle from the left so that the wider of the min and max Y labels
		/// fits, plus 10 px. The right edge stays where it was, and the drawing rectangle is set 1
		/// px inside the new axis rectangle.
		/// </summary>
		private void CheckLeftMargin(Graphics _gr, ref Rectangle tmp_rc_axis, ref Rectangle tmp_rc_drawing, double min_Y, double max_Y)
		{
			string min_name = min_Y.ToString(_format_Y);
			string max_name = max_Y.ToString(_format_Y);

			int l_num_simb = _format_Y.IndexOf(".");
			string end_simb = "";
			if (l_num_simb > -1)
			{
				end_simb = _format_Y.Substring(l_num_simb);
			}

			// When neither label shows a decimal separator, the fractional part of the format is
			// appended, for example ".#" from "0.#". This reserves width for labels that may show
			// decimals once the grid is chosen.
			if (min_name.IndexOfAny(new char[] {',','.'}) < 0 && max_name.IndexOfAny(new char[] {',','.'}) < 0)
			{
				min_name += end_simb;
				max_name += end_simb;
			}
			
			SizeF sf_min = _gr.MeasureString(min_name, _font);
			SizeF sf_max = _gr.MeasureString(max_name, _font);
			
			int width_letf = (int)sf_min.Width + 10;
			if (width_letf < sf_max.Width + 10)
			{
				width_letf = (int)sf_max.Width + 10;
			}
			
			// Width is old Right minus the new Left, so the right edge stays fixed. If fewer than
			// 5 px are left, the width falls back to 10.
			int width_axis = tmp_rc_axis.Right - width_letf;
			if (width_axis < 5)
			{
				width_axis = 10;
			}
			
			tmp_rc_axis = new Rectangle(width_letf, tmp_rc_axis.Top, width_axis, tmp_rc_axis.Height);
			tmp_rc_drawing = new Rectangle(width_letf + 1, tmp_rc_axis.Top+1, width_axis - 1, tmp_rc_axis.Height-1);
		}

		/// <summary>
		/// Recomputes everything from the given ranges. The min and max refs come back widened for
		/// Y, and for non-date X; rc_axis and _rc_drawing come back reduced by the label margin.
		/// </summary>
		public void SetAxisGridPoint(Graphics _gr, ref Rectangle rc_axis, ref Rectangle _rc_drawing,
			ref double min_Y, ref double max_Y, ref double min_X, ref double max_X,
			Global_Val _global)
		{
			double stepGrid_Y = 30;
			double stepGrid_X = 50;

			// The margin has to be set first, because grid spacing and units-per-pixel depend on
			// the final axis width.
			CheckLeftMargin(_gr, ref rc_axis, ref _rc_drawing, min_Y, max_Y);
			
			_gr_parent = _gr;
			_rc_axis = rc_axis;

			arr_X.Clear();
			arr_Y.Clear();

			arr_X_px.Clear();
			arr_Y_px.Clear();


			dpx_X = (max_X - min_X) / _rc_axis.Width;
			dpx_Y = (max_Y - min_Y) / _rc_axis.Height;
	
			if (_bDateTime)
				GetArrTimeGrid(_rc_axis.Right, _rc_axis.Left, ref max_X, ref min_X, stepGrid_X, arr_X);
			else
				GetArrGrid(_rc_axis.Right, _rc_axis.Left, ref max_X, ref min_X, stepGrid_X, arr_X, 
					_global._global_minimum_X, _global._global_maximum_X);

			GetArrGrid(_rc_axis.Bottom, _rc_axis.Top, ref max_Y, ref min_Y, stepGrid_Y, arr_Y,
				_global._global_minimum_Y, _global._global_maximum_Y);
			
			_min_X = min_X;
			_max_X = max_X;
			_min_Y = min_Y;
			_max_Y = max_Y;

			// Computed again because the grid functions may have widened the ranges; all pixel
			// mapping below uses these values.
			dpx_X = (max_X - min_X) / _rc_axis.Width;
			dpx_Y = (max_Y - min_Y) / _rc_axis.Height;

			// Order matters: SetGridPoint fills arr_X_px and arr_Y_px, and GetAxisLabels reads
			// them.
			SetGridPoint();
					
			SetAxisPoint();
			GetAxisLabels();
		}

		/// <summary>
		/// Draws every vertical and horizontal grid line as one zigzag polyline. The joins between
		/// neighbouring lines run along the rectangle's edges, which DrawGrid draws over with the
		/// border.
		/// </summary>
		public void SetGridPoint()
		{
			ArrayList arr = new ArrayList();

			bool state = true;

			for (int i = 0; i < arr_X.Count; )
			{
				int X_px = _rc_axis.Left + (int)(((double)arr_X[i] - _min_X) / dpx_X);
				if (X_px < rc_axis.Left)
				{
					X_px = rc_axis.Left;
				}
				
				// For X values x0, x1, x2 the points go x0 top, x1 top, x1 bottom, x2 bottom, x2
				// top. An odd index only flips state without advancing, so it gets both a top and
				// a bottom point. Each index adds exactly one entry to arr_X_px.
				if (state)
				{
					arr.Add(new Point(X_px, _rc_axis.Top));

					if (i % 2 != 0)
					{
						state = false;
					}
					else
					{
						arr_X_px.Add(new Point(X_px, _rc_axis.Bottom));
						i++;
					}
				}
				else
				{
					arr.Add(new Point(X_px, _rc_axis.Bottom));

					if (i % 2 == 0)
					{
						state = true;
					}
					else
					{
						arr_X_px.Add(new Point(X_px, _rc_axis.Bottom));
						i++;
					}
				}
			}

			state = true; 

			// The same zigzag for Y, alternating between the right and left edges. It continues
			// the X polyline in the same array.
			for (int i = 0; i < arr_Y.Count; )
			{
				int Y_px = _rc_axis.Bottom - (int)(((double)arr_Y[i] - _min_Y) / dpx_Y);

				if (state)
				{
					arr.Add(new Point(_rc_axis.Right, Y_px));

					if (i % 2 != 0)
					{
						state = false;
					}
					else
					{
						arr_Y_px.Add(new Point(_rc_axis.Left, Y_px));
						i++;
					}
				}
				else
				{
					arr.Add(new Point(_rc_axis.Left, Y_px));

					if (i % 2 == 0)
					{
						state = true;
					}
					else
					{
						arr_Y_px.Add(new Point(_rc_axis.Left, Y_px));
						i++;
					}
				}
			}

			_grid_pts = new Point[arr.Count];
			arr.CopyTo(_grid_pts);
		}

		/// <summary>
		/// Draws nothing until SetGridPoint has built the polyline; the border rectangle is drawn
		/// with the axis pen.
		/// </summary>
		public void DrawGrid(Graphics gr)
		{
			if (_grid_pts != null)
			{
				gr.DrawLines(_pen_grid, _grid_pts);
				gr.DrawRectangle(_pen_axis, _rc_axis);
			}
		}

		/// <summary>
		/// Builds the frame and tick marks as one polyline. Each tick is drawn out and back (edge,
		/// offset, edge), so the line stays on the edge. Major ticks are 10 px and minor ticks 5
		/// px. The polyline starts at the top left, goes down the left edge, then right along the
		/// bottom, and back up around the right and top edges.
		/// </summary>
		public void SetAxisPoint()
		{
			ArrayList arr = new ArrayList();
			double stepSmall_Y = 0;
			// Minor step is a fifth of the second Y interval, because the first interval may be a
			// short padded one.
			if (arr_Y.Count > 2)
			{
				stepSmall_Y = ((double)arr_Y[2] - (double)arr_Y[1])/5;
			}

			for (int i = arr_Y.Count - 1; i >= 0; i--)
			{
				if (i < arr_Y.Count - 1 && stepSmall_Y > 0)
				{
					if (i > 0)
					{
						// For inner intervals, minor ticks are counted up from arr_Y[i], and only
						// those below the next value are kept.
						for (int j = 4; j > 0; j--)
						{
							if ((double)arr_Y[i] + stepSmall_Y * j < (double)arr_Y[i + 1])
							{
								int Y_px = _rc_axis.Bottom - (int)(((double)arr_Y[i] + stepSmall_Y * j - _min_Y) / dpx_Y);	
								if (Y_px < _rc_axis.Top)
								{
									Y_px = _rc_axis.Top;
								}

								if (Y_px > _rc_axis.Bottom)
								{
									Y_px = _rc_axis.Bottom;
								}

								arr.Add(new Point(_rc_axis.Left, Y_px));
								arr.Add(new Point(_rc_axis.Left - 5, Y_px));
								arr.Add(new Point(_rc_axis.Left, Y_px));
							}
						}
					}
					else
					{
						// In the bottom interval, which may be a partial padded one, minor ticks
						// are counted down from arr_Y[1], so they line up with the full grid.
						for (int j = 1; j < 5; j++)
						{
							if ((double)arr_Y[i + 1] - stepSmall_Y * j > (double)arr_Y[i])
							{
								int Y_px = _rc_axis.Bottom - (int)(((double)arr_Y[i + 1] - stepSmall_Y * j - _min_Y) / dpx_Y);	
								if (Y_px < _rc_axis.Top)
								{
									Y_px = _rc_axis.Top;
								}

								if (Y_px > _rc_axis.Bottom)
								{
									Y_px = _rc_axis.Bottom;
								}

								arr.Add(new Point(_rc_axis.Left, Y_px));
								arr.Add(new Point(_rc_axis.Left - 5, Y_px));
								arr.Add(new Point(_rc_axis.Left, Y_px));
							}
						}
					}
				}

				int Y = 0;
				// The first and last values are pinned to the bottom and top edges, so rounding
				// never leaves the frame short.
				if (i == 0)
				{
					Y = _rc_axis.Bottom;
				}
				else if (i == arr_Y.Count - 1)
				{
					Y = _rc_axis.Top;
				}
				else
				{
					Y = _rc_axis.Bottom - (int)(((double)arr_Y[i] - _min_Y) / dpx_Y);	
				}

				if (Y < _rc_axis.Top)
				{
					Y = _rc_axis.Top;
				}

				if (Y > _rc_axis.Bottom)
				{
					Y = _rc_axis.Bottom;
				}

				arr.Add(new Point(_rc_axis.Left, Y));
				arr.Add(new Point(_rc_axis.Left - 10, Y));
				arr.Add(new Point(_rc_axis.Left, Y));
			}

			double stepSmall_X = 1;

			// Uses the larger of the first two X intervals, so that a short padded first interval
			// does not shrink the minor step.
			if (arr_X.Count > 2)
			{
				if ((double)arr_X[2] - (double)arr_X[1] > (double)arr_X[1] - (double)arr_X[0])
				{
					stepSmall_X = ((double)arr_X[2] - (double)arr_X[1])/5;
				}
				else
				{
					stepSmall_X = ((double)arr_X[1] - (double)arr_X[0])/5;
				}
			}
			else if (arr_X.Count > 1)
			{
				stepSmall_X = ((double)arr_X[1] - (double)arr_X[0])/5;
			}
			else if (arr_X.Count > 0)
			{
				stepSmall_X = (double)arr_X[0]/5;
			}
			else
			{
				stepSmall_X = 1;
			}

			for (int i = 0; i < arr_X.Count; i++)
			{
				if (i > 0 && stepSmall_X > 0)
				{
					// Inner X values place minor ticks counting back from themselves; the last
					// interval counts forward from the previous value, matching the Y logic.
					if (i < arr_X.Count - 1)
					{
						for (int j = 4; j > 0; j--)
						{
							if ((double)arr_X[i] - stepSmall_X * j > (double)arr_X[i-1])
							{
								int X_px = _rc_axis.Left + (int)(((double)arr_X[i] - stepSmall_X * j - _min_X) / dpx_X);	
								if (X_px > _rc_axis.Right)
								{
									X_px = _rc_axis.Right;
								}

								if (X_px < _rc_axis.Left)
								{
									X_px = _rc_axis.Left;
								}

								arr.Add(new Point(X_px, _rc_axis.Bottom));
								arr.Add(new Point(X_px, _rc_axis.Bottom + 5));
								arr.Add(new Point(X_px, _rc_axis.Bottom));
							}
						}
					}
					else
					{
						for (int j = 1; j < 5; j++)
						{
							if ((double)arr_X[i-1] + stepSmall_X * j < (double)arr_X[i])
							{
								int X_px = _rc_axis.Left + (int)(((double)arr_X[i-1] + stepSmall_X * j - _min_X) / dpx_X);	
								if (X_px > _rc_axis.Right)
								{
									X_px = _rc_axis.Right;
								}

								if (X_px < _rc_axis.Left)
								{
									X_px = _rc_axis.Left;
								}

								arr.Add(new Point(X_px, _rc_axis.Bottom));
								arr.Add(new Point(X_px, _rc_axis.Bottom + 5));
								arr.Add(new Point(X_px, _rc_axis.Bottom));
							}
						}
					}
				}

				int X = 0;
				if (i == 0)
				{
					X = _rc_axis.Left;
				}
				else if (i == arr_X.Count - 1)
				{
					X = _rc_axis.Right;
				}
				else
				{
					X = _rc_axis.Left + (int)(((double)arr_X[i] - _min_X) / dpx_X);	
				}

				if (X > _rc_axis.Right)
				{
					X = _rc_axis.Right;
				}

				if (X < _rc_axis.Left)
				{
					X = _rc_axis.Left;
				}

				arr.Add(new Point(X, _rc_axis.Bottom));
				arr.Add(new Point(X, _rc_axis.Bottom + 10));
				arr.Add(new Point(X, _rc_axis.Bottom));
			}

			// Closes the frame up the right edge and across the top back to the starting corner.
			arr.Add(new Point(_rc_axis.Right, _rc_axis.Bottom));
			arr.Add(new Point(_rc_axis.Right, _rc_axis.Top));
			arr.Add(new Point(_rc_axis.Left, _rc_axis.Top));

			_axis_pts = new Point[arr.Count];
			arr.CopyTo(_axis_pts);
		}

		/// <summary>
		/// Works out the text and position of each label, and drops the end labels that would
		/// overlap their neighbours. X labels all use the format string's measured width, so every
		/// X label gets the same slot.
		/// </summary>
		public void GetAxisLabels()
		{
			Labels_X_name.Clear();
			Labels_Y_name.Clear();
			Labels_Y_name_width = 0;
			
			Labels_X_px.Clear();
			Labels_Y_px.Clear();

			string Name_X;
			string Name_Y;

			// For dates, the value in days is turned into a DateTime and formatted with _format_X.
			SizeF textSize_X = _gr_parent.MeasureString(_format_X, _font);

			for (int i = 0; i < arr_X_px.Count; i++)
			{
				if (bDateTime_X)
				{
					Name_X = (DateTime.FromOADate((double)arr_X[i])).ToString(_format_X);
				}
				else
				{
					Name_X = ((double)arr_X[i]).ToString(_format_X);
				}

				int pos_x = ((Point)arr_X_px[i]).X - (int)textSize_X.Width / 2;
				
				if (pos_x + textSize_X.Width > _rc_axis.Right)
				{
					pos_x = _rc_axis.Right - (int)textSize_X.Width - 1;
				}

				// The first X label is kept only if its right end falls before the left end of the
				// second label's centred slot.
				if (i == 0 && arr_X_px.Count > 2)
				{
					if (pos_x + (int)textSize_X.Width < ((Point)arr_X_px[i+1]).X - (int)textSize_X.Width / 2)
					{
						Labels_X_name.Add(Name_X);
						Labels_X_px.Add(new Point(pos_x, ((Point)arr_X_px[i]).Y + 10));
					}
				}
				else if (i > 0 && i == arr_X_px.Count - 1)
				{
					// The last X label was shifted left to fit inside the right edge, so it is
					// kept only if it starts past half a label width after the previous tick.
					if (pos_x > ((Point)arr_X_px[i-1]).X + (int)textSize_X.Width / 2)
					{
						Labels_X_name.Add(Name_X);
						Labels_X_px.Add(new Point(pos_x, ((Point)arr_X_px[i]).Y + 10));
					}
				}
				else
				{
					Labels_X_name.Add(Name_X);
					Labels_X_px.Add(new Point(pos_x, ((Point)arr_X_px[i]).Y + 10));
				}
			}

			for (int i = 0; i < arr_Y_px.Count; i++)
			{
				Name_Y = ((double)arr_Y[i]).ToString(_format_Y);

				SizeF textSize_Y = _gr_parent.MeasureString(Name_Y, _font);

				// Centres the label on its tick, 1 px higher, and keeps it from rising above the
				// top edge. Its X position right-aligns it 10 px left of the axis.
				int pos_y = ((Point)arr_Y_px[i]).Y - (int)textSize_Y.Height / 2 - 1;
				if (pos_y < _rc_axis.Top)
				{
					pos_y = _rc_axis.Top;
				}

				// The bottom Y label is kept only if it sits below the second label's centre band;
				// the top label only if it ends above the previous tick.
				if (i == 0 && arr_Y_px.Count > 2)
				{
					if (pos_y > ((Point)arr_Y_px[i+1]).Y + (int)textSize_Y.Height / 2)
					{
						Labels_Y_name.Add(Name_Y);
						Labels_Y_px.Add(new Point(((Point)arr_Y_px[i]).X -(int)textSize_Y.Width-10, pos_y));
						if (Labels_Y_name_width < (int)textSize_Y.Width)
						{
							Labels_Y_name_width = (int)textSize_Y.Width;
						}
					}
				}
				else if (i > 0 && i == arr_Y_px.Count - 1)
				{
					if (pos_y + (int)textSize_Y.Height + 1 < ((Point)arr_Y_px[i-1]).Y)
					{
						Labels_Y_name.Add(Name_Y);
						Labels_Y_px.Add(new Point(((Point)arr_Y_px[i]).X - (int)textSize_Y.Width-10, pos_y));
						if (Labels_Y_name_width < (int)textSize_Y.Width)
						{
							Labels_Y_name_width = (int)textSize_Y.Width;
						}
					}
				}
				else
				{
					Labels_Y_name.Add(Name_Y);
					Labels_Y_px.Add(new Point(((Point)arr_Y_px[i]).X - (int)textSize_Y.Width-10, pos_y));
					if (Labels_Y_name_width < (int)textSize_Y.Width)
					{
						Labels_Y_name_width = (int)textSize_Y.Width;
					}
				}
			}
		}
		
		/// <summary>
		/// Needs SetAxisPoint to have run; unlike DrawGrid it does not check for a missing
		/// polyline.
		/// </summary>
		public void DrawAxis(Graphics gr)
		{
			gr.DrawLines(_pen_axis, _axis_pts);
		}

		public void DrawAxisLabel(Graphics gr)
		{
			for (int i = 0; i < Labels_X_name.Count; i++)
			{
				gr.DrawString(Labels_X_name[i].ToString(), _font, 
					_brush_Text, ((Point)Labels_X_px[i]).X, 
					((Point)Labels_X_px[i]).Y);
			}

			for (int i = 0; i < Labels_Y_name.Count; i++)
			{
				gr.DrawString(Labels_Y_name[i].ToString(), _font, 
					_brush_Text, ((Point)Labels_Y_px[i]).X,
					((Point)Labels_Y_px[i]).Y);
			}
		}

		/// <summary>
		/// Value to pixel. Example: Left 40, _min_X 0, dpx_X 0.5, so x = 10 maps to 60. The int
		/// cast truncates.
		/// </summary>
		public int GetPosOnValX(double x)
		{
			int xAxes = _rc_axis.Left + (int)((x - _min_X) / dpx_X);
			return xAxes;
		}

		public int GetPosOnValY(double y)
		{
			int yAxes = _rc_axis.Bottom - (int)((y - _min_Y) / dpx_Y);
			return yAxes;
		}

		/// <summary>
		/// Pixel to value, the inverse of GetPosOnValX. Because of truncation, a round trip can
		/// move up to one pixel.
		/// </summary>
		public double GetValOnPosX(int x)
		{
			double val = (x - _rc_axis.Left) * dpx_X + _min_X;
			return val;
		}

		public double GetValOnPosY(int y)
		{
			double val = (_rc_axis.Bottom - y) * dpx_Y + _min_Y;
			return val;
		}
	}
}
