/*
 * A numeric spin-edit control that hosts a borderless TextBox for typing and draws a spin-button
 * image at its right edge. A mouse press on that image steps Value up or down, and a 150 ms timer
 * repeats the step while the button is held. The step size depends on where the caret sits in the
 * text, so a caret on a digit steps that digit's place value. Typed keys are filtered one by one.
 * The text is parsed into Value on Enter, on focus loss and before each spin press. Value clamps
 * to Minimum..Maximum and rewrites the text with _format under a '.'-separator culture.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
namespace NewPocketControls
{
	/// <summary>
	/// Represents a NewPocketControls.UpDownSpinEdit.
	/// </summary>
	public class UpDownSpinEdit : System.Windows.Forms.Control
	{
		private System.ComponentModel.IContainer	components;
		private System.Windows.Forms.ImageList		imageList1;
		
		
		private System.Windows.Forms.Timer			timer = new System.Windows.Forms.Timer();
		private Pen									_pen;		
		private SolidBrush							_drawBrush;		
		/// <summary>
		/// Direction the timer repeats: true steps down, false steps up; set on each press of the
		/// spin image.
		/// </summary>
		private	bool								Downed;
			
		private decimal		_defIncrement	= 1;

		private decimal		_maximum		= 100;
		private decimal		_value			= 0.25M;
		private string		_format			= "0.0";
		private Color		_BackColor		= Color.White;
		
		private	TextBox		txtCtrl;
		private Rectangle	_rc;
		private Rectangle	_rcImage_dest;
		private Rectangle	_rcImage_src;
		private Rectangle	_rcText;
		/// <summary>
		/// Step applied by each press and tick; GetCurIncrement recomputes it from the caret at
		/// every spin press.
		/// </summary>
		private decimal		_curIncrement;

		/// <summary>
		/// True when _format contains 'e'; switches key filtering and step calculation to
		/// exponent-aware rules.
		/// </summary>
		private bool					_scienceFmt;

		private	CultureInfo				cultureRus;
		private decimal					_minimum	= 0;
		/// <summary>
		/// Index into imageList1: 0 idle, 1 up pressed, 2 down pressed, 3 disabled.
		/// </summary>
		private int						_currentImage;

		private string		_text;
		public	Brush		FillBrush;

		public UpDownSpinEdit()
		{
			// Every format and parse call in the control uses this culture, with '.' as the
			// decimal separator.
			cultureRus		= new System.Globalization.CultureInfo("en-US", true);
			cultureRus.DateTimeFormat.DateSeparator				= ".";
			cultureRus.NumberFormat.NumberDecimalSeparator		= ".";
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			
			_pen		= new Pen(Color.Black, 1);			
			_drawBrush	= new SolidBrush(Color.Black);
			_curIncrement	= _defIncrement;
			
			FillBrush	= new SolidBrush(_BackColor);
			
			timer.Interval	= 150;
			timer.Enabled	= false;
			timer.Tick += new System.EventHandler(this.timer_Tick);

			_rcImage_src = new Rectangle(0,0,16,16);

			this.TabStop		= true;

			txtCtrl				= new TextBox();
			txtCtrl.BorderStyle	= BorderStyle.None;
			
			this.Controls.Add(txtCtrl);
			txtCtrl.KeyPress	+= new KeyPressEventHandler(txtCtrl_KeyPress);
			txtCtrl.LostFocus	+= new EventHandler(txtCtrl_LostFocus);
		}

		/// <summary>
		/// Commits typed text before raising the control's own LostFocus, so listeners see the
		/// parsed Value.
		/// </summary>
		private void txtCtrl_LostFocus(object sender, EventArgs e)
		{
			UpdateValue();
			OnLostFocus(e);
		}
		private void txtCtrl_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			
			if (!_scienceFmt)
			{
				switch (e.KeyChar)
				{
					case '\x0008':
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						// Digits and backspace are rejected only when the caret is at 0 and a
						// minus exists, so nothing lands in front of the sign.
						e.Handled = txtCtrl.SelectionStart==0 && txtCtrl.Text.IndexOf("-")>-1;
						break;
					case '.':
						e.Handled = txtCtrl.Text.IndexOf(cultureRus.NumberFormat.NumberDecimalSeparator)>-1;
						break;
					case '-':
						// A minus is accepted only at position 0, and only if the text has none
						// yet.
						e.Handled = (txtCtrl.SelectionStart==0)?
							txtCtrl.Text.IndexOf("-")>-1:
							true;
						break;
					case '\r':
						// Enter commits the text and is marked handled, so the TextBox receives no
						// character.
						UpdateValue();
						e.Handled = true;
						break;
					default:
						e.Handled = true;
						break;
				}

				// Raises the control's own KeyPress with the already filtered arguments.
				base.OnKeyPress (e);
				return;
			}
			// else scince Fmt -1.0e+000
			int	iEin;
			int	iComma;
			// Positions of 'e' and the separator, used below to keep them from being deleted.
			iEin	= txtCtrl.Text.IndexOf("e");
			iComma	= txtCtrl.Text.IndexOf(cultureRus.NumberFormat.NumberDecimalSeparator);
			switch (e.KeyChar)
			{

				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
					if (txtCtrl.Text.Length>0)
						e.Handled = (txtCtrl.SelectionStart==0 && txtCtrl.Text[0] == '-');
				break;
				case '\x0008':	// backspase
					// Blocks deleting the exponent sign or the separator. For "1.0e+000", iComma=1
					// and iEin=3, so a caret at 2 (would delete '.') or at 5 (would delete '+') is
					// refused.
					if (txtCtrl.SelectionStart== iEin+2
						|| txtCtrl.SelectionStart==iComma+1)
						e.Handled	= true;
				break;
				case '.':	// comma
					e.Handled = txtCtrl.Text.IndexOf(cultureRus.NumberFormat.NumberDecimalSeparator)>-1;
				break;
				case '-':	// minus
					if (txtCtrl.SelectionStart==0 && txtCtrl.Text.Length>0)
						e.Handled = (txtCtrl.Text[0] == '-' );
					else
						e.Handled = true;
				break;
				case '\r':
					UpdateValue();
					e.Handled = true;
				break;
				default:
					e.Handled = true;
				break;
			}
			base.OnKeyPress (e);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources	= new ComponentResourceManager(typeof(UpDownSpinEdit));
			imageList1	= new System.Windows.Forms.ImageList();
			this.SuspendLayout();
			//
			// imageList1
			//
			imageList1.Images.Clear();
			imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("resource")));
			imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("resource1")));
			imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("resource2")));
			imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("resource3")));
			this.ResumeLayout(false);
			
		}
		#endregion



		/// <summary>
		/// Setting it resets both the default and the current step, so the next spin press uses it
		/// until the caret chooses another.
		/// </summary>
		public decimal Increment
		{
			set
			{
				_defIncrement	= value;
				_curIncrement	= value;
			}
			get{return _defIncrement;}
		}
		public decimal Minimum
		{
			set{_minimum	= value;}
			get{return _minimum;}
		}
		public decimal Maximum
		{
			set{_maximum = value;}
			get{return _maximum;}
		}
		public decimal Value
		{
			set
			{
				// Clamps before storing: with Minimum 0 and Maximum 100, assigning 120 stores 100,
				// and the text is reformatted to "100.0".
				decimal newVal	= Math.Min(Math.Max(value, this.Minimum), this.Maximum);
				_value = newVal;
				this.Text	= _value.ToString(_format, cultureRus);
			}
			get{return _value;}
		}
		public override string Text
		{
			set
			{
				_text			= value;
				txtCtrl.Text	= value;
			}
			get{return _text;}
		}
		public string Format
		{
			set
			{
				// Lowercased so "E" formats are detected; any 'e' turns on scientific handling.
				_format			= value.ToLower();
				if (_format.IndexOf("e")>-1)
				{
					_scienceFmt = true;
				}
				else
					_scienceFmt = false;
				this.Text	= _value.ToString(_format, cultureRus);
			}
			get {return _format;}
		}		
		/// <summary>
		/// Hides the base property; painting uses FillBrush, and the TextBox is recolored to match.
		/// </summary>
		public new Color BackColor
		{
			set
			{
				if (_BackColor != value)
				{
					_BackColor	= value;
					FillBrush	= new SolidBrush(_BackColor);
					txtCtrl.BackColor = _BackColor;
					Invalidate();
				}
			}
			get{return _BackColor;}
		}
		/// <summary>
		/// Hides the base property, so only calls through this type pick the disabled image and the
		/// silver outline and text color.
		/// </summary>
		public new bool Enabled
		{
			set
			{
				base.Enabled	= value;
				if (value==true)
				{
					_currentImage = 0;

					_pen.Color		= Color.Black;	
					_drawBrush.Color= Color.Black;
				}
				else
				{
					_currentImage	= 3;
					
					_pen.Color		= Color.Silver;	
					_drawBrush.Color= Color.Silver;
				}	
			Invalidate();
			}
			get{ return	base.Enabled; }
		}
		public new Font	Font
		{
		
			set
			{
				base.Font = value;
				txtCtrl.Font = value;
			}
			get{return base.Font;}	
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			// Background is filled, then base painting runs, then the border and the current spin
			// image are drawn over it.
			e.Graphics.FillRectangle(FillBrush, _rc);
			base.OnPaint (e);
			e.Graphics.DrawRectangle(_pen, _rc);

			if (imageList1 != null)
			{
				Image		imgUp	= imageList1.Images[_currentImage];
				e.Graphics.DrawImage(imgUp, _rcImage_dest, _rcImage_src, GraphicsUnit.Pixel);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// Width-1 and Height-1 keep the outline inside the control; the spin image is a square
			// of side Height-3 at the right edge.
			_rc				= new Rectangle(0,0,this.Bounds.Width-1, this.Bounds.Height-1);
			_rcImage_dest	= new Rectangle(Bounds.Width-Bounds.Height+2, 1,
											Bounds.Height - 3,
											Bounds.Height - 3); 
			this.Update_rcText();
			base.OnResize (e);
		}

		protected override void OnParentChanged(EventArgs e)
		{
			txtCtrl.Font		= this.Font;
			this.Update_rcText();
			base.OnParentChanged (e);
		}


		private void Update_rcText()
		{
			int ePos;
			// Centers the TextBox vertically; a height of 24 with a 20-pixel TextBox gives
			// (24-2-20)/2 = 1. Its width leaves room for the square button.
			ePos		= (this.Bounds.Height -2 - txtCtrl.Height) /2 ;
			if (ePos < 2)
				ePos	= 1;
			_rcText			= new Rectangle(1,ePos,
											this.Bounds.Width - this.Bounds.Height - 2,
											this.Bounds.Height - 4);
			txtCtrl.Bounds	= _rcText;

		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (imageList1 != null && this.Enabled)
			{
				Image		imgUp	= imageList1.Images[_currentImage];
				Rectangle	rcImage_pos	= new Rectangle(Bounds.Width-Bounds.Height+2, 2,
											Bounds.Height - 3,
											Bounds.Height - 3);
				if (rcImage_pos.Contains(e.X, e.Y)==true)
				{
					// Focus and commit come first, so the step applies to the shown number and
					// GetCurIncrement reads the TextBox caret.
					txtCtrl.Focus();
					this.UpdateValue();
					// Splits the square along its bottom-left to top-right diagonal: the
					// upper-left half steps up. With side 17, at 5 pixels from the left edge, Y up
					// to 12 steps up.
					if (e.Y <= rcImage_pos.Height - (e.X-rcImage_pos.X) )
					{
						_currentImage	= 1;
						Downed			= false;
						GetCurIncrement();
						OnUpper();
					}
					else
					{
						_currentImage	= 2;
						Downed			= true;
						GetCurIncrement();
						OnDown();
					}
					timer.Enabled	= true;
				}
				
				Invalidate();
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// The timer stops on any mouse release, even when the control is disabled.
			timer.Enabled	= false;
			if (imageList1 != null && this.Enabled)
			{
				Image	imgUp	= imageList1.Images[_currentImage];

				_currentImage	= 0;
				Invalidate();
			}
			base.OnMouseUp (e);
		}
		
		private void timer_Tick(object sender, EventArgs e)
		{
			if (Downed)
				OnDown();
			else
				OnUpper();
			Invalidate();
		}

		private void OnUpper()
		{
			// Goes through the Value setter, so each step clamps and reformats the text.
			Value += _curIncrement;
		}

		private void OnDown()
		{
			Value	-= _curIncrement;
		}

		private void GetCurIncrement()
		{
			// With the caret at 0 the previous step is kept.
			if (txtCtrl.SelectionStart==0)
				return;
			int iComma	= txtCtrl.Text.IndexOf(cultureRus.NumberFormat.NumberDecimalSeparator);
			if (!_scienceFmt)
			{
				if (txtCtrl.SelectionStart == txtCtrl.Text.Length)
				{
					_curIncrement	= _defIncrement;
					return;
				}
				if (iComma>-1)
				{
				
					if (txtCtrl.SelectionStart>=iComma)
					{
						// The step is the place value next to the caret. For "12.345": caret at 4
						// gives 10^(2-4) = 0.01, caret at 1 gives 10^(2-1-1) = 1.
						_curIncrement = (decimal)Math.Pow(10, iComma - txtCtrl.SelectionStart);
					}
					else
						_curIncrement = (decimal)Math.Pow(10, iComma - txtCtrl.SelectionStart -1);
				}
				else
					_curIncrement = (decimal)Math.Pow(10, txtCtrl.Text.Length - txtCtrl.SelectionStart-1);
				
			}
			else
			{
				int iEin	= txtCtrl.Text.IndexOf("e");
				// Exponent text such as "+002" parses to 2; a caret at the end steps by
				// 10^exponent.
				int iExp	= Int32.Parse(txtCtrl.Text.Substring(iEin + 1));
				if (txtCtrl.SelectionStart == txtCtrl.Text.Length)
				{
					_curIncrement = (decimal)Math.Pow(10, iExp);
					return;
				}
				if (txtCtrl.SelectionStart>=iEin)
					return;
				if (iComma>-1)
				{

					if (txtCtrl.SelectionStart>=iComma)
					{
						// The place value is scaled by the exponent: for "1.5e+002" with the caret
						// at 2, the step is 10^(1-2+2) = 10.
						_curIncrement = (decimal)Math.Pow(10, (double)(iComma - txtCtrl.SelectionStart) 
										+ iExp);
					}
					else
						_curIncrement = (decimal)Math.Pow(10, (double)(iComma - txtCtrl.SelectionStart -1)
										+ iExp);
				}
				else
					_curIncrement = (decimal)Math.Pow(10, (double)(txtCtrl.Text.Length - txtCtrl.SelectionStart - 1) 
										+ iExp);
			}
		}


		protected override void OnGotFocus(EventArgs e)
		{
			// Moves focus straight into the TextBox; base handling is not called.
			txtCtrl.Focus();
		}

		protected void UpdateValue()
		{
			try
			{
				// Parsed as float under the '.' culture, converted to decimal and assigned through
				// Value so it clamps; any parse exception restores the text from the last stored
				// value.
				this.Value	= (decimal)float.Parse(txtCtrl.Text, cultureRus);
			}
			catch
			{
				this.Text	= _value.ToString(_format, cultureRus);
			}
		}
	}
}
