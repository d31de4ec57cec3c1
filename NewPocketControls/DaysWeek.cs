/*
 * Shows seven day cells in a row and keeps a byte mask in step with them: bit i set means cell i
 * is on, with bit 0 the first cell. Setting Value spreads the mask onto the per-day On flags and
 * then refreshes Text and the colors. A click toggles one cell and writes its bit back. OnResize
 * builds the cell rectangles that OnPaint and OnMouseDown read, so a resize must come before
 * either one.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NewPocketControls
{
	public struct Days
	{
		public bool On;
		public string Name;
		public Color clr;
	}


	public class DaysWeek : Control
	{
		private System.ComponentModel.IContainer components;

		Pen _pen;
		SolidBrush _drawBrush;
		SolidBrush _fillBrush;
		Rectangle _rc;
		Rectangle[] _rcImage_dest;
		Days[] _days;


		internal IntPtr hdc = IntPtr.Zero;
		internal Graphics gr;
		int dx = 0, dy = 0;
		/// <summary>
		/// Bits 0 to 6 map to days; bit 7 is stored but is never read into a day or into Text.
		/// </summary>
		private byte _value = 0;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}


		public byte Value
		{
			get
			{
				return _value;
			}
			set
			{
				// Example: 5 (binary 101) turns cells 0 and 2 on and the rest off, which gives a
				// Text of "Пн Ср ".
				_value = value;
				SetValueItem();
				UpdateText();
				UpdateColor();

				Invalidate();
			}
		}

		public new bool Enabled
		{
			get
			{
				return base.Enabled;
			}

			set
			{
				base.Enabled = value;

				if (value)
				{
					_pen.Color = Color.Black;
					_drawBrush.Color = Color.Black;
				}
				else
				{
					_pen.Color = Color.Silver;
					_drawBrush.Color = Color.Silver;
				}
				UpdateColor();
				Invalidate();
			}
		}



		public DaysWeek()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			_pen = new Pen(Color.Black, 1);
			_drawBrush = new SolidBrush(Color.Black);
			_fillBrush = new SolidBrush(Color.White);
			_days = new Days[7];

			_days[0].Name = "Пн";
			_days[1].Name = "Вт";
			_days[2].Name = "Ср";
			_days[3].Name = "Чт";
			_days[4].Name = "Пт";
			_days[5].Name = "Сб";
			_days[6].Name = "Вс";

			// Every day starts on, so the mask becomes 127 and Text lists all seven names.
			for (int i = 0; i < 7; i++)
			{
				_days[i].On = true;
				UpdateValueItem(i);
			}
			UpdateColor();
			UpdateText();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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


		protected override void OnPaint(PaintEventArgs e)
		{

			base.OnPaint(e);

			e.Graphics.FillRectangle(_fillBrush, _rc);

			SizeF szText = e.Graphics.MeasureString(_days[0].Name, Font);

			// The centering offsets are measured from the first name and first cell only, then
			// reused for every cell. Text Y is dy alone because all cells start at Y 0.
			dy = (_rcImage_dest[0].Height - (int)szText.Height) / 2;
			dx = (_rcImage_dest[0].Width - (int)szText.Width) / 2;

			for (int i = 0; i < 7; i++)
			{
				_drawBrush.Color = _days[i].clr;
				e.Graphics.DrawRectangle(_pen, _rcImage_dest[i]);
				e.Graphics.DrawString(_days[i].Name, Font, _drawBrush, _rcImage_dest[i].X + dx, dy);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			_rc = new Rectangle(0, 0, Bounds.Width - 1, Bounds.Height - 1);
			int width, i;
			width = Bounds.Width / 7;

			_rcImage_dest = new Rectangle[7];
			for (i = 0; i < 7; i++)
			{
				_rcImage_dest[i].X = i * width;
				_rcImage_dest[i].Y = 0;
				_rcImage_dest[i].Width = width;
				_rcImage_dest[i].Height = Bounds.Height - 1;
			}
			// The last cell takes the leftover width minus 2 pixels: for a width of 105, cells are
			// 15 wide and the last one is 105 - 90 - 2 = 13.
			_rcImage_dest[6].Width = Bounds.Width - (_rcImage_dest[5].X + _rcImage_dest[5].Width) - 2;
			base.OnResize(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (Enabled)
			{
				Focus();
				for (int i = 0; i < 7; i++)
				{
					if (_rcImage_dest[i].Contains(e.X, e.Y))
					{
						// Only the first cell that contains the point toggles. Text is refreshed
						// even when the click hits no cell.
						_days[i].On = !_days[i].On;
						UpdateColorItem(i);
						UpdateValueItem(i);
						break;
					}
				}
				UpdateText();
				Invalidate();
			}
			base.OnMouseDown(e);
		}

		public void UpdateColor()
		{
			for (int i = 0; i < 7; i++)
			{
				UpdateColorItem(i);
			}
		}
		public void UpdateColorItem(int i)
		{
			// On days are blue when enabled and dark gray when disabled; off days are light gray
			// either way.
			if (_days[i].On)
			{
				if (Enabled) _days[i].clr = Color.Blue;
				else _days[i].clr = Color.DarkGray;
			}
			else _days[i].clr = Color.LightGray;
		}
		void UpdateValueItem(int idx)
		{
			if (_days[idx].On)
			{
				// For idx 3 the mask is 8, so only that bit is set or cleared.
				_value |= (byte)(1 << (byte)idx);
			}
			else
			{
				_value &= (byte)~(1 << (byte)idx);
			}
		}

		void SetValueItem()
		{
			for (int i = 0; i < 7; i++)
			{
				_days[i].On = ((_value & (1 << i)) > 0);
			}
		}
		private void UpdateText()
		{
			this.Text = ConvertDayWeeks.UpdateText(_value);
		}
	}

	public static class ConvertDayWeeks
	{
		public static string UpdateText(byte Value)
		{
			// Names come out in bit order, each followed by a space, so the result ends with a
			// space. A mask of 0 gives an empty string.
			StringBuilder sb = new StringBuilder("");

			if ((Value & (1 << 0)) > 0)
			{
				sb.Append("Пн ");
			}
			if ((Value & (1 << 1)) > 0)
			{
				sb.Append("Вт ");
			}
			if ((Value & (1 << 2)) > 0)
			{
				sb.Append("Ср ");
			}
			if ((Value & (1 << 3)) > 0)
			{
				sb.Append("Чт ");
			}
			if ((Value & (1 << 4)) > 0)
			{
				sb.Append("Пт ");
			}
			if ((Value & (1 << 5)) > 0)
			{
				sb.Append("Сб ");
			}
			if ((Value & (1 << 6)) > 0)
			{
				sb.Append("Вс ");
			}
			return sb.ToString();
		}
	}
}
