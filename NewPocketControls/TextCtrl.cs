/*
 * Hosts a borderless TextBox inside a custom-painted control that fills its own background and
 * draws a one-pixel border around it. Text, Font, ForeColor and BackColor set on the outer control
 * are passed on to the inner box. Key and lost-focus events from the inner box are raised again on
 * the outer control, and gaining focus hands focus to the inner box. Resizing or changing parent
 * recomputes the inner box's bounds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NewPocketControls
{
	public class TextCtrl: Control
	{ 
		private System.ComponentModel.IContainer components;
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// TextCtrl
			// 
			this.ResumeLayout(false);
		}

		public override string Text {
			get { return txtCtrl.Text; }
			set { txtCtrl.Text = value; }
		}

		public new Font Font {
			get { return base.Font; }
			set {
				base.Font = value;
				txtCtrl.Font = value;
			}
		}

		public new bool Enabled {
			get { return base.Enabled; }
			set {
				base.Enabled = value;
				// Enabled only switches the border pen: black when enabled, silver when disabled.
				if (value)
					this._pen.Color = Color.Black;
				else
					_pen.Color = Color.Silver;
				Invalidate();
			}
		}

		private Color _ForeColor = Color.Black;
		private Color _BackColor = Color.White;
		/// <summary>
		/// The colors are kept in fields, not base properties, because painting and the inner box
		/// read them from here.
		/// </summary>
		public new Color ForeColor {
			get { return _ForeColor; }
			set {
				if (_ForeColor != value) {
					_ForeColor = value;
					txtCtrl.ForeColor = _ForeColor;
					Invalidate();
				}
			}
		}

		public new Color BackColor {
			get { return _BackColor; }
			set {
				if (_BackColor != value) {
					_BackColor = value;
					FillBrush = new SolidBrush(_BackColor);
					txtCtrl.BackColor = _BackColor;
					Invalidate();
				}
			}
		}

		public TextCtrl()
		{
			InitializeComponent();
			_pen = new Pen(Color.Black, 1);
			FillBrush = new SolidBrush(_BackColor);
			TabStop = true;
			
			//-- Inner TextBox --------------------------------------------------------------------------------------
			txtCtrl = new TextBox();
			txtCtrl.BorderStyle = BorderStyle.None;
			txtCtrl.ForeColor = _ForeColor;
			txtCtrl.BackColor = _BackColor;
			Controls.Add(txtCtrl);
			txtCtrl.KeyPress += new KeyPressEventHandler(txtCtrl_KeyPress);
			txtCtrl.KeyDown += new KeyEventHandler(txtCtrl_KeyDown);
			txtCtrl.LostFocus += new System.EventHandler(txtCtrl_LostFocus);
		}

		private void txtCtrl_LostFocus(object sender, EventArgs e)
		{
			//-- Pass event to custom control ---------------------------------------------------------------------
			this.OnLostFocus(e);
		}

		private void txtCtrl_KeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		private void txtCtrl_KeyPress(object sender, KeyPressEventArgs e)
		{
			Char oem = e.KeyChar;
			base.OnKeyPress(e);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private Pen _pen;

		#region "Drawing routines"
		private TextBox txtCtrl;
		private Rectangle _rc;
		private Rectangle _rcText;
		public Brush FillBrush;
		
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(FillBrush, _rc);
			base.OnPaint(e);
			// The border is drawn after the base paint so it lies over the fill.
			e.Graphics.DrawRectangle(_pen, _rc);
		}
		protected override void OnResize(EventArgs e)
		{
			// One pixel is taken off each size because DrawRectangle covers width+1 by height+1
			// pixels. A 100x20 control gives 0,0,99,19, which stays inside.
			_rc = new Rectangle(0, 0, Bounds.Width - 1, Bounds.Height - 1);
			Update_rcText();
			base.OnResize(e);
		}
		protected override void OnParentChanged(EventArgs e)
		{
			txtCtrl.Font = Font;
			Update_rcText();
			base.OnParentChanged(e);
		}
		private void Update_rcText()
		{
			int y;
			// This centres the inner box vertically. Height 24 with a box of 18 gives y=2. Height
			// 20 gives y=0, which is raised to 1.
			y = (Bounds.Height - 2 - txtCtrl.Height) / 2;
			if (y < 2) y = 1;
			_rcText =  new Rectangle(1, y, Bounds.Width - 2, Bounds.Height - 4);
			txtCtrl.Bounds = _rcText;
		}
		#endregion

		#region Controllo
		protected override void OnGotFocus(EventArgs e)
		{
			// Focus is handed to the inner box so that typing reaches it.
			txtCtrl.Focus();
		}
		#endregion

	}
}
