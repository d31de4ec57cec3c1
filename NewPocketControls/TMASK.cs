using System;
using System.Drawing;

namespace NewPocketControls
{
	/// <summary>
	/// A norm curve (mask) over a chart: szMask points X[i], Y[i]. An upper mask (Up_Mask) shades
	/// the zone above the curve, a lower one the zone below it. MetPar copies the points into a
	/// result for the norm check; FastChart draws the mask behind its series.
	/// </summary>
	public class TMASK
	{
		public string Name;
		public int szMask;
		public double[] X;
		public double[] Y;
		public Color Color_Mask;
		public bool Up_Mask;

		// Точки маски на экране, пересчитываются в MaskUpdate
		Point[] _pts_px;
		Rectangle _rc_axis;

		/// <summary>
		/// listX and listY hold the values joined with ';' (a trailing ';' is allowed), written in
		/// the culture given. Only the first count points are taken, and no more than the lists
		/// hold. Example: "0;1000.5;" and "-10;-3;" with count 2 give the points (0; -10) and
		/// (1000.5; -3).
		/// </summary>
		public TMASK(string name, string listX, string listY, int count, Color clr, bool up, IFormatProvider culture)
		{
			Name = name;
			Color_Mask = clr;
			Up_Mask = up;

			string[] str_X = listX.Split(';');
			string[] str_Y = listY.Split(';');
			int cnt = 0;
			while (cnt < count && cnt < str_X.Length && cnt < str_Y.Length
				&& str_X[cnt].Trim().Length > 0 && str_Y[cnt].Trim().Length > 0)
			{
				cnt++;
			}

			szMask = cnt;
			X = new double[szMask];
			Y = new double[szMask];
			for (int i = 0; i < szMask; i++)
			{
				X[i] = double.Parse(str_X[i], culture);
				Y[i] = double.Parse(str_Y[i], culture);
			}
		}

		/// <summary>
		/// Converts the points to pixels on the chart's current axes. The shaded polygon runs from
		/// the top (upper mask) or the bottom (lower mask) of the axis under the first point,
		/// along the curve, and back to that edge under the last point. Pixels are kept within
		/// 30000 of the axis so that far points stay drawable.
		/// </summary>
		public void MaskUpdate(FastChart chart)
		{
			ChartAxisGrid grid = chart.AxisGrid;
			_rc_axis = grid.rc_axis;
			if (szMask < 1 || grid.dpx_X == 0 || grid.dpx_Y == 0)
			{
				_pts_px = null;
				return;
			}

			int edge = Up_Mask ? _rc_axis.Top : _rc_axis.Bottom;
			_pts_px = new Point[szMask + 2];
			for (int i = 0; i < szMask; i++)
			{
				double x = _rc_axis.Left + (X[i] - grid._min_X) / grid.dpx_X;
				double y = _rc_axis.Bottom - (Y[i] - grid._min_Y) / grid.dpx_Y;
				_pts_px[i + 1] = new Point((int)Math.Max(-30000, Math.Min(30000, x)),
					(int)Math.Max(-30000, Math.Min(30000, y)));
			}
			_pts_px[0] = new Point(_pts_px[1].X, edge);
			_pts_px[szMask + 1] = new Point(_pts_px[szMask].X, edge);
		}

		/// <summary>
		/// Shades the zone beyond the curve and writes the mask name in its far corner: top right
		/// for an upper mask, bottom right for a lower one. The caller clips to the plot.
		/// </summary>
		public void DrawMask(Font font, Graphics g)
		{
			if (_pts_px == null)
			{
				return;
			}

			using (Brush brush = new SolidBrush(Color_Mask))
			using (Pen pen = new Pen(Color_Mask))
			{
				g.FillPolygon(brush, _pts_px);
				g.DrawLines(pen, _pts_px);
			}

			if (Name != null && Name.Length > 0)
			{
				SizeF sz = g.MeasureString(Name, font);
				int right = Math.Min(_pts_px[szMask + 1].X, _rc_axis.Right);
				int y = Up_Mask ? _rc_axis.Top + 2 : _rc_axis.Bottom - (int)sz.Height - 2;
				using (Brush black = new SolidBrush(Color.Black))
					g.DrawString(Name, font, black, right - sz.Width - 2, y);
			}
		}

		/// <summary>
		/// Widens Max_Y and Min_Y to the mask values over Min_X..Max_X: the points inside that
		/// range and the curve where it crosses either end. The X range is left as it is.
		/// </summary>
		public void GetValueMask(ref double Min_X, ref double Max_X, ref double Max_Y, ref double Min_Y)
		{
			for (int i = 0; i < szMask; i++)
			{
				if (X[i] >= Min_X && X[i] <= Max_X)
				{
					Widen(Y[i], ref Max_Y, ref Min_Y);
				}

				if (i > 0 && X[i] != X[i - 1])
				{
					double[] ends = {Min_X, Max_X};
					foreach (double x in ends)
					{
						if ((x - X[i - 1]) * (x - X[i]) < 0)
						{
							Widen(Y[i - 1] + (x - X[i - 1]) * (Y[i] - Y[i - 1]) / (X[i] - X[i - 1]), ref Max_Y, ref Min_Y);
						}
					}
				}
			}
		}

		private static void Widen(double y, ref double Max_Y, ref double Min_Y)
		{
			if (Max_Y < y)
			{
				Max_Y = y;
			}

			if (Min_Y > y)
			{
				Min_Y = y;
			}
		}
	}
}
