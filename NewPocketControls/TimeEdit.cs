/*
 * Provides a spin-edit control for a duration held as a whole number of seconds. The value is
 * shown in a borderless TextBox as zero-padded fields, each followed by the unit letter for days,
 * hours, minutes or seconds. Setting Format finds those letters, works out where they fall in the
 * rendered text, and sets the upper limit and the default step. Value clamps to 0..Maximum and
 * re-renders the text through ConvertValueToString. Typed digits overwrite characters in place
 * through UpdateText. The text is parsed back into Value by ConvertStringToValue on Enter, on
 * losing focus and before each arrow click. Clicking the drawn arrow image steps the value by the
 * unit under the caret, and a timer repeats the step until the mouse is released.
 */
namespace NewPocketControls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for TimeEdit.
	/// </summary>
	public class TimeEdit : System.Windows.Forms.Control
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList1;
		/// <summary>
		/// Drives auto-repeat while an arrow is held: OnMouseDown enables it, OnMouseUp disables
		/// it, and each tick repeats the last step.
		/// </summary>
		private System.Windows.Forms.Timer timer = new Timer();
		private Pen _pen;
		private SolidBrush _drawBrush;
		/// <summary>
		/// Step in seconds applied by each arrow press or tick: 86400, 3600, 60 or 1. Format sets
		/// it to the smallest unit present, and GetCurIncrement sets it from the caret.
		/// </summary>
		private long _curIncrement = 1;
		public  Brush  FillBrush;
		/// <summary>
		/// Direction of the running repeat: true steps down, false steps up.
		/// </summary>
		private bool Downed = false;
		private TextBox txtCtrl;
		private Rectangle _rc;
		private Rectangle _rcImage_dest;
		private Rectangle _rcImage_src;
		private Rectangle _rcText;
		/// <summary>
		/// Caret position that the Text setter restores after each rewrite, so the caret does not
		/// jump when the text is replaced.
		/// </summary>
		private int SelStart = 0;
		/// <summary>
		/// These are the letter indexes in the rendered text, or -1 when a unit is absent. The
		/// constructor assigns the default Format, which sets them.
		/// </summary>
		private int[] Intervals = new int[]{-1, -1, -1, -1}; //день, час, минуту, секунду.
		//Свойства
		long _defIncrement = 1;
		long _minimum = 0;
		long _maximum = 100;
		/// <summary>
		/// Held in seconds; the constructor's Format call clamps it and renders it, so the starting
		/// text is "00д00ч16м40с".
		/// </summary>
		long _value = 1000;
		/// <summary>
		/// Index into imageList1: 0 normal, 1 up pressed, 2 down pressed, 3 disabled.
		/// </summary>
		int _currentImage = 0;
		string _format = "{0:00}д{1:00}ч{2:00}м{3:00}с";
		string _text;
		//
		Color _BackColor = Color.White;

		#region Свойства
		/// <summary>
		/// Also applied to the inner TextBox so the typed text matches the control's font.
		/// </summary>
		public new System.Drawing.Font Font {
			get { return base.Font; }
			set { base.Font = value; txtCtrl.Font = value;}
		}

		long Increment {
			get { return _defIncrement; }
			set { _defIncrement = value; _curIncrement = value;}
		}
		/// <summary>
		/// Has no setter, so the lower bound is always 0.
		/// </summary>
		long Minimum {
			get { return _minimum; }
		}
		long Maximum {
			get { return _maximum; }
			// Re-assigning Value re-clamps the current value against the new limit and refreshes
			// the text.
			set { _maximum = value; Value = _value;}
		}
		public long Value {
			get { return _value; }
			set {
				// Clamps, then re-renders; with the default format, 9000000 becomes 8639999.
				_value = Math.Min(Math.Max(value, Minimum), Maximum);
				Text = ConvertValueToString();
			}
		}

		public override string Text {
			get { return _text; }
			set { 
				_text = value;
				txtCtrl.Text = value;
				// The caret is restored from SelStart, which UpdateText and OnMouseDown set
				// beforehand.
				txtCtrl.SelectionStart = SelStart;
			}
		}
		public string Format { get { return _format; } 
			set {
				_format = value;
				// Positions are first taken in the format string itself and are converted below to
				// positions in the rendered text.
				Intervals[0] = value.IndexOf("д");
				Intervals[1] = value.IndexOf("ч");
				Intervals[2] = value.IndexOf("м");
				Intervals[3] = value.IndexOf("с");

				int hour = 0;
				int mins = 0;
				int secs = 0;

				if(Intervals[0] > -1){
					_curIncrement = 86400;
					// "{0:00}" is six characters but renders as two, so subtracting 4 turns the
					// format index 6 into the text index 2.
					Intervals[0] -= 4; //-4 для обнуления
					if(Intervals[1] > -1){
						// Each later field is two digits plus its letter, so its letter sits three
						// characters further on: 5, 8 and 11 for the default format.
						Intervals[1] = Intervals[0] + 3; 
						hour = 23;
						_curIncrement = 3600;
					}
					if(Intervals[2] > -1){
						Intervals[2] = Intervals[1] + 3;
						mins = 59;
						_curIncrement = 60;
					}
					if(Intervals[3] > -1){
						Intervals[3] = Intervals[2] + 3;
						secs = 59;
						_curIncrement = 1;
					}
					// Days may use every digit before the letter; the lower units cap at 23, 59
					// and 59. Default: (10^2-1)*86400 + 86399 = 8639999.
					Maximum = ((long)Math.Pow(10, Intervals[0]) - 1) * 86400 + hour * 3600 + mins * 60 + secs;
					return;
				}
				if(Intervals[1] > -1){
					Intervals[1] -= 4; //-4 для обнуления
					_curIncrement = 3600;
					if(Intervals[2] > -1){
						Intervals[2] = Intervals[1] + 3;
						mins = 59;
						_curIncrement = 60;
					}
					if(Intervals[3] > -1){
						Intervals[3] = Intervals[2] + 3;
						secs = 59;
						_curIncrement = 1;
					}
					Maximum = ((long)Math.Pow(10, Intervals[1]) - 1) * 3600 + mins * 60 + secs;
					return;
				}
				if(Intervals[2] > -1){
					Intervals[2] -= 4; //-4 для обнуления
					_curIncrement = 60;
					if(Intervals[3] > -1){
						Intervals[3] = Intervals[2] + 3;
						secs = 59;
						_curIncrement = 1;
					}
					Maximum = ((long)Math.Pow(10, Intervals[2]) - 1) * 60 + secs;
					return;
				}
				if(Intervals[3] > -1){
					Intervals[3] -= 4; //-4 для обнуления
					Maximum = ((long)Math.Pow(10, Intervals[3]) - 1);
					_curIncrement = 1;
					return;
				}
				// No unit letter found, so the value is held at 0.
				Maximum = 0;
			}
		}
		/// <summary>
		/// Hides the base property; a new FillBrush is built only when the colour actually changes,
		/// and the TextBox is recoloured to match.
		/// </summary>
		public new Color BackColor {
			get{ 
				return _BackColor;
			}
			set{
				if(_BackColor != value){
					_BackColor = value;
					FillBrush = new SolidBrush(_BackColor);
					txtCtrl.BackColor = _BackColor;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Switches the arrow image and the border and text colours between the enabled and
		/// disabled looks.
		/// </summary>
		public new bool Enabled {
			get { return base.Enabled; }
			set {
				base.Enabled = value;
				if (value){
					_currentImage = 0;
					_pen.Color = Color.Black;
					_drawBrush.Color = Color.Black;
				}
				else{
					_currentImage = 3;
					_pen.Color = Color.Silver;
					_drawBrush.Color = Color.Silver;
				}
				Invalidate();
			}
		}
		#endregion
		///////////////////
		public TimeEdit()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			_pen = new Pen(Color.Black, 1f);
			_drawBrush = new SolidBrush(Color.Black);
			FillBrush = new SolidBrush(_BackColor);
			

			// 150 ms between repeated steps while an arrow is held.
			timer.Interval = 150;
			timer.Enabled  = false;
			timer.Tick += new EventHandler(timer_Tick);

			_rcImage_src = new Rectangle(0, 0, 16, 16);
			TabStop = true;

			// Создание TexrBox внутри Time
			txtCtrl = new TextBox();
			// The TextBox must exist before Format is assigned, because that setter reaches Text
			// and through it txtCtrl.
			txtCtrl.BorderStyle = BorderStyle.None;
			Controls.Add(txtCtrl);
			//Обработка событий
			txtCtrl.KeyPress += new System.Windows.Forms.KeyPressEventHandler(txtCtrl_KeyPress);
			txtCtrl.LostFocus += new System.EventHandler(txtCtrl_LostFocus);
			txtCtrl.KeyDown += new System.Windows.Forms.KeyEventHandler(txtCtrl_KeyDown);
			// Runs last: it fills Intervals, sets Maximum and the step, and renders the starting
			// text.
			Format = _format;
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeEdit));
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.Images.Clear();
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
			// 
			// TimeEdit
			// 
			this.Name = "TimeEdit";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The Delete key is marked handled so characters are not removed and the fixed field
		/// positions hold.
		/// </summary>
		private void txtCtrl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e){
			if(e.KeyCode == Keys.Delete){
				e.Handled = true;
			}
		}

		private void txtCtrl_LostFocus(object sender, System.EventArgs e)
		{
			// Commits whatever was typed, clamped, then raises this control's own LostFocus.
			Value = ConvertStringToValue();
			OnLostFocus(e);
		}

		private void txtCtrl_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Digits go to UpdateText for in-place overwrite, and Enter commits the text.
			switch(e.KeyChar){
				case '0' : {
					UpdateText(e.KeyChar);
					break;
				}
				case '1' : {
					UpdateText(e.KeyChar);
					break;
				}
				case '2' : {
					UpdateText(e.KeyChar);
					break;
				}
				case '3' : {
					UpdateText(e.KeyChar);
					break;
				}
				case '4' : {
					UpdateText(e.KeyChar);
					break;
				}
				case '5' : {
					UpdateText(e.KeyChar);
					break;
				}
				case '6' : {
					UpdateText(e.KeyChar);
					break;
				}
				case '7' : {
					UpdateText(e.KeyChar);
					break;
				}
				case '8' : {
					UpdateText(e.KeyChar);
					break;
				}
				case '9' : {
					UpdateText(e.KeyChar);
					break;
				}
				case '\r' : {
					Value = ConvertStringToValue();
					break;
				}
			}
			// Every key is marked handled, so the TextBox never inserts characters itself; only
			// UpdateText changes the text.
			e.Handled = true;
			base.OnKeyPress(e);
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

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(FillBrush, _rc);
			base.OnPaint(e);
			// Отрисовывание UpDown
			e.Graphics.DrawRectangle(_pen, _rc);
			if(imageList1 != null){
				Image image = imageList1.Images[_currentImage];
				GraphicsUnit gu = GraphicsUnit.Pixel;
				e.Graphics.DrawImage(image, _rcImage_dest, _rcImage_src, gu); 
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// One pixel is removed from each side because DrawRectangle draws one pixel beyond the
			// given size. The arrow image is a square at the right edge: a 100x20 control gets a
			// 17x17 image at x=82.
			_rc = new Rectangle(0, 0, Bounds.Width - 1, Bounds.Height - 1);
			_rcImage_dest = new Rectangle(Bounds.Width - Bounds.Height + 2, 1, Bounds.Height-3, Bounds.Height-3);
			
			Update_rcText();

			base.OnResize(e);
		}
		protected override void OnParentChanged(EventArgs e)
		{
			txtCtrl.Font = Font;
			Update_rcText();

			base.OnParentChanged(e);
		}
		void Update_rcText(){
			int font_vertical = 0;
			Rectangle rect = Bounds;
			// Centres the TextBox vertically: Height 24 with a TextBox height of 18 gives
			// (22-18)/2 = 2; any result below 2 becomes 1.
			font_vertical = ((rect.Height - 2) - txtCtrl.Height) / 2;
			if(font_vertical < 2)font_vertical = 1;

			// The width stops short of the arrow square: 100-20-2 = 78 for a 100x20 control.
			_rcText = new Rectangle(1, 
				font_vertical,
				Bounds.Width - Bounds.Height - 2,
				Bounds.Height - 4);

			txtCtrl.Bounds = _rcText;
		}

		#region Отслеживание мыши на полосе со значком
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(imageList1 != null && Enabled){
				Image image = imageList1.Images[_currentImage];
				Rectangle rect = Bounds;
				Rectangle rc_image = new Rectangle(rect.Width - Bounds.Height + 2, 
					2, 
					Bounds.Height - 3, 
					Bounds.Height - 3);
				
				// Before stepping, the caret is kept and the typed text is committed, so the step
				// applies to what the user sees.
				if(rc_image.Contains(e.X, e.Y)){
					txtCtrl.Focus();
					SelStart = txtCtrl.SelectionStart;
					Value = ConvertStringToValue();

					// Splits the square along its anti-diagonal: the upper-left half steps up. For
					// a 17-pixel square at x=82, (84,3) gives 3 <= 15, which is up; (97,15) gives
					// 15 > 2, which is down.
					if(e.Y <= (rc_image.Height - (e.X - rc_image.X))){
						_currentImage = 1;
						Downed = false;
						GetCurIncrement();
						OnUpper();
					}
					else {
						_currentImage = 2;
						Downed = true;
						GetCurIncrement();
						OnDown();
					}
					// The first step has already happened; the timer supplies the repeats.
					timer.Enabled = true;
				}//if
			
				Invalidate();
				} // if

			
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Stops the repeat and restores the normal arrow image.
			timer.Enabled = false;
			if(imageList1 != null && Enabled){
				Image image = imageList1.Images[_currentImage];
				_currentImage = 0;
				Invalidate();
			} // if
			base.OnMouseUp (e);
		}

		private void timer_Tick(object sender, System.EventArgs e)
		{
			if(Downed == true)
				OnDown();
			else OnUpper();
			Invalidate();
		}
		private void OnUpper(){
			Value += _curIncrement;
		}
		private void OnDown(){
			Value -= _curIncrement;
		}
		void GetCurIncrement(){
			// Caret at 0 keeps the previous step. With the default letters at 2, 5, 8 and 11,
			// caret 4 falls in (2,5] and gives 3600; anything past the minute letter gives 1.
			if(txtCtrl.SelectionStart == 0) return;
			if(txtCtrl.SelectionStart <= Intervals[0]) {
				_curIncrement = 86400;
				return;
			}
			else{
				if((txtCtrl.SelectionStart > Intervals[0]) && (txtCtrl.SelectionStart <= Intervals[1])){
					_curIncrement = 3600;
					return;
				}
				else{
					if((txtCtrl.SelectionStart > Intervals[1]) && txtCtrl.SelectionStart <= Intervals[2]){
						_curIncrement = 60;
						return;
					}
					else{
						_curIncrement = 1;
						return;
					}
				}
			}
		}
		#endregion
		/////////

		protected override void OnGotFocus(EventArgs e)
		{
			// Focus is forwarded so the keyboard always reaches the inner TextBox.
			txtCtrl.Focus();
		}
		#region Первоначальный вид сообщения в TextEdit
		/// <summary>
		/// Splits _value from the largest unit present downward. That unit is not wrapped, so a
		/// format that starts at hours can show more than 23 hours. The argument count matches the
		/// units present.
		/// </summary>
		string ConvertValueToString(){
			if(Intervals[0] > -1){
				// 1000 seconds gives days 0, hours 0, minutes 16 (960) and seconds 40.
				long days = _value / 86400;
				long hour  = (_value - days * 86400) / 3600;
				long mins  = (_value - days * 86400 - hour * 3600) / 60;
				long secs  = (_value - days * 86400 - hour * 3600 - mins*60);
				if(Intervals[1] > -1 && Intervals[2] > -1 && Intervals[3] > -1)
					return string.Format(_format, days, hour, mins, secs);
				else{
					if(Intervals[1] > -1 && Intervals[2] > -1)
						return string.Format(_format, days, hour, mins);
					else{
						if(Intervals[1] > -1)
							return string.Format(_format, days, hour);
						else
							return string.Format(_format, days);
					}
				}
			}
			else{
				if(Intervals[1] > -1){
					long hour  = (_value) / 3600;
					long mins  = (_value - hour * 3600) / 60;
					long secs  = (_value - hour * 3600 - mins*60);
					if(Intervals[2] > -1 && Intervals[3] > -1)
						return string.Format(_format, hour, mins, secs);
					else{
						if(Intervals[2] > -1)
							return string.Format(_format, hour, mins);
						else
							return string.Format(_format, hour);
					}
				}
				else{
					if(Intervals[2] > -1){
						long mins  = (_value) / 60;
						long secs = _value - (mins*60);
						if(Intervals[3] > -1)
							return string.Format(_format, mins, secs);
						else
							return string.Format(_format, mins);
					}
					else
						return string.Format(_format, _value);
				}
			}
		}
		#endregion
		/// UpdateText отвечает за перемещение курсора по существующим интервалам части записи о времени
		/// в строке 11д11ч11м11с предусмотрены границы для перемещения курсора.
		void UpdateText(char ch){
				// Overwrite mode: typing at the end does nothing, and SelStart is set to one past
				// the caret so the Text setter advances it.
				if(txtCtrl.SelectionStart == Text.Length) return;
				SelStart = txtCtrl.SelectionStart + 1;
				// A digit typed on a unit letter is dropped and the caret simply skips past the
				// letter.
				if(txtCtrl.SelectionStart == Intervals[0] ||txtCtrl.SelectionStart == Intervals[1] || txtCtrl.SelectionStart == Intervals[2]){
					txtCtrl.SelectionStart = txtCtrl.SelectionStart += 1;
					return;
				}
				// The final character is the last unit letter, so nothing is written there.
				if(txtCtrl.SelectionStart == Text.Length -1) return;

				if(Intervals[0] > -1){
					// Keeps hours within 00..23 when days are shown. With caret 3, '3' is refused,
					// and '2' is refused if the next digit exceeds '3'. With caret 4, a digit
					// above '3' is refused after a leading '2'.
					if((txtCtrl.SelectionStart == Intervals[0] + 1) && (ch > '2')) return;
					if((txtCtrl.SelectionStart == Intervals[0] + 1) && (ch > '1') && (Text[(txtCtrl.SelectionStart +1)] > '3')) return;
					if((txtCtrl.SelectionStart == Intervals[0] + 2) && (ch > '3') && (Text[(txtCtrl.SelectionStart - 1)] > '1')) return;
				}
				if(Intervals[1] > -1){
					// The first digit of minutes, and below it of seconds, may not exceed 5.
					if(txtCtrl.SelectionStart == Intervals[1] + 1 && ch > '5') return;
				}
				if(Intervals[2] > -1){
					if(txtCtrl.SelectionStart == Intervals[2] + 1 && ch > '5') return;
				}
				// Replaces one character; Value is not updated until Enter, loss of focus or an
				// arrow click.
				System.Text.StringBuilder text0 = new System.Text.StringBuilder(Text);
				text0[txtCtrl.SelectionStart] = ch;
				Text = text0.ToString();
		}//UpdateText
		/// Обратное преобразование значения в TextEdit ConvertStringToValue
		long ConvertStringToValue(){
			long days = 0;
			long hour = 0;
			long mins = 0;
			long secs = 0;
			if(Intervals[0] > -1){
				// Each field is the text between the previous letter and its own letter.
				// "00д00ч16м40с" gives 0 + 0 + 16*60 + 40 = 1000. long.Parse throws if a field is
				// not an integer.
				days = long.Parse(Text.Substring(0, Intervals[0])) * 86400; 
				if(Intervals[1] > -1){
					hour = long.Parse(Text.Substring((Intervals[0]+1), (Intervals[1] - Intervals[0] -1))) * 3600; 
					if(Intervals[2] > -1){
						mins = long.Parse(Text.Substring((Intervals[1]+1), (Intervals[2] - Intervals[1] -1))) * 60;
						if(Intervals[3] > -1){
							secs = long.Parse(Text.Substring((Intervals[2]+1), (Intervals[3] - Intervals[2] -1)));
						}//if (Intervals[3] > -1)
					}//if (Intervals[2] > -1)
				}//if (Intervals[1] > -1)
				return (days + hour + mins + secs);
			}
			else{
				if(Intervals[1] > -1){
					hour = long.Parse(Text.Substring(0, Intervals[1])) * 3600; 
					if(Intervals[2] > -1){
						mins = long.Parse(Text.Substring((Intervals[1]+1), (Intervals[2] - Intervals[1] -1))) * 60;
						if(Intervals[3] > -1){
							secs = long.Parse(Text.Substring((Intervals[2]+1), (Intervals[3] - Intervals[2] -1)));
						}//if (Intervals[3] > -1)
					}//if (Intervals[2] > -1)
					return (hour + mins + secs);
				}
				else{
					if(Intervals[2] > -1){
						mins = long.Parse(Text.Substring(0, Intervals[2])) * 60;
						if(Intervals[3] > -1){
							secs = long.Parse(Text.Substring((Intervals[2]+1), (Intervals[3] - Intervals[2] -1)));
						}//if (Intervals[3] > -1)
						return (mins + secs);
					}//if (Intervals[2] > -1)
					else{
						if(Intervals[3] > -1){
							secs = long.Parse(Text.Substring(0, Intervals[3]));
						}//if (Intervals[3] > -1)
						return (secs);
					}
				}
			}
		}//ConvertStringToValue
	}
}
