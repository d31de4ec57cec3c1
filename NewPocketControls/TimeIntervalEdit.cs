/*
 * A spin-edit control that shows and edits a time interval as two durations in seconds, a start
 * and an end. It renders them into one borderless TextBox as "start-end" using the Format pattern.
 * Typed digits overwrite characters in place and are parsed back into seconds by TextToValue. A
 * square image on the right steps the value up or down, once on mouse-down and then repeatedly on
 * a timer until mouse-up. The Format setter computes the field positions, the step size and the
 * Maximum that all the other members rely on.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

namespace NewPocketControls
{
	public class TimeIntervalEdit : System.Windows.Forms.Control
	{
		//-------------------------------------------
		// здесь добавлен контрол
		private System.Windows.Forms.TextBox txtCtrl;
		//-------------------------------------------

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Holds four images. Index 0 is shown at rest, 1 while stepping up, 2 while stepping down
		/// and 3 when disabled.
		/// </summary>
		private System.Windows.Forms.ImageList imageList1;
		private System.Drawing.Pen _pen;
		private System.Drawing.SolidBrush _drawBrush;
		/// <summary>
		/// The direction the repeat timer keeps stepping in: true means down, false means up.
		/// </summary>
		private bool Downed;
 
		private System.Drawing.Rectangle _rc;//contorl boundary rect
		private System.Drawing.Rectangle _rcImage_dest;//the target rect to draw image
		private System.Drawing.Rectangle _rcImage_src;//the source rect to draw image
		private System.Drawing.Rectangle _rcText;//text boundary rect

		//-------------------------------
		//используемый таймер
		private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

		//-------------------------------
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeIntervalEdit));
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
			this.ResumeLayout(false);
		}
		//-----------------------------------
		//Свойства
		//-----------------------------------
		private const long _time_day = 86400;	//секунд в сутках
		private const long _time_hour = 3600;	//секунд в часе
		private const long _time_min = 60;		//секунд в минуте
		private const long _time_sec = 1;		//секунда

		/// <summary>
		/// The step is in seconds. Format sets it to the smallest unit present, and GetCurIncrement
		/// replaces it from the caret position before each spin click.
		/// </summary>
		private long _curIncrement = 1;			//текущий инкремент - зависит от того какой интервал в настоящий момент выделен
		public Brush FillBrush;
		private bool EditValueStart = true;		//признак того, что редактируем начало интервала
		/// <summary>
		/// The caret position that the Text setter restores after every reassignment. Setting
		/// TextBox.Text would otherwise move the caret.
		/// </summary>
		int SelStart;							//позиция курсора
		/// <summary>
		/// After Format runs, this is the index in Text where the end half begins. ShiftIdx-1 is
		/// the dash between the halves.
		/// </summary>
		int ShiftIdx;							//индекс начала единиц времени
		/// <summary>
		/// After Format runs, these are the positions of the day, hour, minute and second letters
		/// within one rendered half, not within the pattern.
		/// </summary>
		int[] Intervals = new int[] { -1, -1, -1, -1 };			//позиции разделительных символов, -1 не определены
		#region Public props

		/// <summary>
		/// Значение по умолчанию
		/// </summary>
		private long _defIncrement = 1;
		/// <summary>
		/// Текущее значение увеличения
		/// </summary>
		private long Increment
		{
			get { return _defIncrement; }
			// Sets both the stored default and the step currently in use.
			set 
			{ 
				_defIncrement = value; 
				_curIncrement = value;
			}
		}

		long _minimum = 0;
		/// <summary>
		/// Min value
		/// </summary>
		private long Minimum
		{
			get{return _minimum;}
		}

		long _maximum = 10000;
		/// <summary>
		/// Max value
		/// </summary>
		private long Maximum
		{
			get{return _maximum;}
			// Format assigns this only after it has filled Intervals, because re-assigning the
			// values below re-renders them with those positions.
			set
			{ 
				_maximum = value;
				//Обновим текущие значения, чтобы учесть возможно изменение помених границ
				ValueStart = _value_start;
				ValueEnd = _value_end;
			}
		}
		long _value_end = 1000;
		/// <summary>
		/// Новый интервал от и до
		/// </summary>
		public long ValueStart
		{
			get{return _value_start;}
			set
			{
				// Clamps to [Minimum, Maximum]. For example, with the default Maximum of 8639999,
				// a value of -5 becomes 0 and a value of 9000000 becomes 8639999.
				_value_start = System.Math.Min(System.Math.Max(value, Minimum), Maximum);
				TextStart = ConvertValueToString(_value_start);
			}
		}

		/// <summary>
		/// Новый интервал от и до
		/// </summary>
		public long ValueEnd
		{
			get{return _value_end;}
			set
			{
				_value_end = System.Math.Min(System.Math.Max(value, Minimum), Maximum);
				TextEnd = ConvertValueToString(_value_end);
			}
		}

		/// <summary>
		/// Each "{n:00}" placeholder is six characters long but renders as two digits plus its unit
		/// letter, three characters per field.
		/// </summary>
		string _format = "{0:00}д{1:00}ч{2:00}м{3:00}с";

		string _text_Start,_text_End,_text;

		Color _BackColor = Color.White;
		public new Color BackColor
		{
			get
			{
				return _BackColor;
			}
			set
			{
				// A new brush is made only when the colour actually changes. The text box
				// background is kept equal to the fill so the two read as one surface.
				if (_BackColor != value)
				{
					_BackColor = value;
					FillBrush = new System.Drawing.SolidBrush(_BackColor);
					txtCtrl.BackColor = _BackColor;//цвеи текстового поля зависит непосредственно от цвета фона
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Доступность контрола, от нее зависят цвета и картинка
		/// </summary>
		public new bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			// Picks image 0 or the disabled image 3 and greys the border pen and text brush, so
			// the next paint reflects the state.
			set
			{
				base.Enabled = value;
				if (value)
				{
					_currentImage = 0;
					_pen.Color = Color.Black;
					_drawBrush.Color = Color.Black;
				}
				else
				{
					_currentImage = 3;
					_pen.Color = Color.Silver;
					_drawBrush.Color = Color.Silver;
				}
				Invalidate();
			}
		}

		/// <summary>
		/// Шрифт контрола, передается и текстовому полю
		/// </summary>
		public new Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				txtCtrl.Font = value;
			}
		}

		private string TextStart
		{
			get
			{
				return _text_Start;
			}
			// On the first call _text_End may still be null. String concatenation treats it as
			// empty, and the ValueEnd assignment that follows completes the text.
			set
			{
				_text_Start = value;
				Text = _text_Start + "-" + _text_End;  
			}
		}

		private string TextEnd
		{
			get
			{
				return _text_End;
			}
			set
			{
				_text_End = value;
				Text = _text_Start + "-" + _text_End;  
			}
		}

		public override string Text
		{
			get
			{
				return _text;
			}
			// Writes straight through to the hosted text box, so txtCtrl must already exist before
			// anything sets Text.
			set
			{
				_text = value;
				txtCtrl.Text = value;
				txtCtrl.SelectionStart = SelStart;//позиция курсора зависит непосредственно от контрола
			}
		}

		/// <summary>
		/// Формат отображения значений
		/// </summary>
		public string Format
		{
			get
			{
				return _format;
			}
			// Default trace: "д" sits at index 6 of the pattern and at 2 in the output. The later
			// letters land at 5, 8 and 11. One half is 12 characters, the dash is at 12, and
			// ShiftIdx ends at 13.
			set
			{
				_format = value;
				Intervals[0] = value.IndexOf("д");
				Intervals[1] = value.IndexOf("ч");
				Intervals[2] = value.IndexOf("м");
				Intervals[3] = value.IndexOf("с");
				int val_00 = 0, val_01 = 0, val_02 = 0;
				if (Intervals[0] > -1)	//есть дни
				{
					// Subtracting 4 turns the pattern index into the output index, because the
					// single placeholder before the letter renders two characters instead of six.
					Intervals[0] -= 4;
					ShiftIdx = Intervals[0]+2;
					_curIncrement = _time_day;

					if (Intervals[1] > -1)	//есть часы
					{
						// Each later letter sits three characters after the previous one, two
						// digits plus the letter. Each present unit moves ShiftIdx and the step to
						// that smaller unit.
						Intervals[1] = Intervals[0] + 3;
						val_00 = 23;//макс. часы
						ShiftIdx = Intervals[1] + 2;
						_curIncrement = _time_hour;
					}

					if (Intervals[2] > -1)	//есть минуты
					{
						Intervals[2] = Intervals[1] + 3;
						val_01 = 59;//макс. минуты
						ShiftIdx = Intervals[2] + 2;
						_curIncrement = _time_min;
					}

					if (Intervals[3] > -1)	//есть секунды
					{
						Intervals[3] = Intervals[2] + 3;
						val_02 = 59;//макс. секунды
						ShiftIdx = Intervals[3] + 2;
						_curIncrement = _time_sec;
					}

					// The day digit count limits the days. Default: (10^2-1)*86400 + 23*3600 +
					// 59*60 + 59 = 8553600 + 86399 = 8639999.
					Maximum = ((long)System.Math.Pow(10, Intervals[0]) - 1)*_time_day + val_00*_time_hour + val_01*_time_min + val_02;
				}
				else if (Intervals[1] > -1)	//есть часы
				{
					Intervals[1] -= 4;
					ShiftIdx = Intervals[1]+2;
					_curIncrement = _time_hour;

					val_00 = 23;//макс. часы
					if (Intervals[2] > -1)	//есть минуты
					{
						Intervals[2] = Intervals[1] + 3;
						val_01 = 59;//макс. минуты
						ShiftIdx = Intervals[2] + 2;
						_curIncrement = _time_min;
					}

					if (Intervals[3] > -1)	//есть секунды
					{
						Intervals[3] = Intervals[2] + 3;
						val_02 = 59;//макс. секунды
						ShiftIdx = Intervals[3] + 2;
						_curIncrement = _time_sec;
					}
					Maximum = val_00*_time_hour + val_01*_time_min + val_02;
				}
				else if (Intervals[2] > -1)	//есть минуты
				{
					Intervals[2] -= 4;
					ShiftIdx = Intervals[2]+2;
					_curIncrement = _time_min;

					val_01 = 59;//макс. минуты
					if (Intervals[3] > -1)	//есть секунды
					{
						Intervals[3] = Intervals[2] + 3;
						val_02 = 59;//макс. секунды
						ShiftIdx = Intervals[3] + 2;
						_curIncrement = _time_sec;
					}
					Maximum = val_01*_time_min + val_02;
				}
				else if (Intervals[3] > -1)	//есть секунды
				{
					Intervals[3] -= 4;
					// With only seconds, the digit count sets the limit. For "{0:00}с" the
					// position is 2, so Maximum is 99.
					Maximum = (long)(System.Math.Pow(10, Intervals[3])-1);
					ShiftIdx = Intervals[3] + 2;
					_curIncrement = _time_sec;
				}
				else
				{
					// With no unit letters, Maximum 0 clamps both values to 0.
					Maximum = 0;
				}
			}
		}
		#endregion
		//-----------------------------------
		//Implementation
		//-----------------------------------
		#region Value

		long _value_start = 0;
		private int _currentImage;

		//-------------------------------------------------------
		#endregion

		#region Constructor & Destructor

		public TimeIntervalEdit()
		{
			InitializeComponent();
			_pen = new Pen(Color.Black,1);
			_drawBrush = new SolidBrush(Color.Black);
			FillBrush = new System.Drawing.SolidBrush(_BackColor);
			//инициализируем таймер
			timer.Interval = 150;
			timer.Enabled = false;
			// While the mouse is held on the spin image, each 150 ms tick repeats the last step.
			timer.Tick += new EventHandler(timer_Tick);
			_rcImage_src= new System.Drawing.Rectangle(0,0,16,16);
			this.TabStop = true;
			txtCtrl = new System.Windows.Forms.TextBox();
			txtCtrl.BorderStyle = BorderStyle.None;
			this.Controls.Add(txtCtrl);
			// This must run after txtCtrl is created. Format sets Maximum, Maximum sets the
			// values, and the values set Text, which writes to txtCtrl.
			Format = _format;

			this.txtCtrl.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCtrl_KeyPress);
			this.txtCtrl.LostFocus += new System.EventHandler(this.txtCtrl_LostFocus);

			// отменяем стандартную реакцию на кнопку Del
			this.txtCtrl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtCtrl_KeyDown);
		}
		#endregion

		#region Events

		private void txtCtrl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Blocking Delete keeps the text length fixed, so the positions in Intervals and
			// ShiftIdx stay valid.
			if (e.KeyCode.Equals(Keys.Delete))
			{
				e.Handled = true;
			}
		}

		private void txtCtrl_LostFocus(object sender, System.EventArgs e)
		{
			// Commits whatever digits were typed, then raises this control's own LostFocus event.
			TextToValue();
			OnLostFocus(e);
		}

		private void txtCtrl_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Digits overwrite the character at the caret, and Enter commits the text to the
			// values. All other keys are ignored.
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
				UpdateText(e.KeyChar);
					break;
				case '\r':
					TextToValue();
					break;
				default:
					break;
			}			
			// Marking every key handled stops the TextBox from inserting characters itself, so
			// UpdateText is the only path by which typed digits change the text.
			e.Handled = true;
			base.OnKeyPress(e);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnPaint (System.Windows.Forms.PaintEventArgs e)
		{
			// _rc is one pixel smaller than the bounds, so the border drawn after the base paint
			// stays inside the control.
			e.Graphics.FillRectangle(FillBrush,_rc);
			
			base.OnPaint (e);
			e.Graphics.DrawRectangle(_pen,_rc);
			
			if (this.imageList1!= null)
			{
				Image img = this.imageList1.Images[_currentImage];
				GraphicsUnit gu = GraphicsUnit.Pixel;
				e.Graphics.DrawImage(img, _rcImage_dest,_rcImage_src,gu);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			//Windows CE windows manager do not support non-rectangle region
			this._rc = new Rectangle(0,0,Bounds.Width-1,Bounds.Height-1);
			// The spin image is a square, about the control's height, at the right edge, drawn
			// from the 16x16 source rectangle.
			this._rcImage_dest = new System.Drawing.Rectangle(Bounds.Width-Bounds.Height+2,1,Bounds.Height-3,Bounds.Height-3);   

			Update_rcText();
			//------------------
			base.OnResize (e);
		}

		protected override void OnParentChanged(EventArgs e)
		{
			// задаем контролу шрифт
			txtCtrl.Font = this.Font;
			Update_rcText();
			//------------------
			base.OnParentChanged (e);
		}

		private void Update_rcText()
		{
			// позиционируем текст по вертикали
			Rectangle rcCtrl = this.Bounds;
			// Centres the text box vertically. Height 30 with a 19-pixel box gives (30-2-19)/2 =
			// 4. Height 24 gives 1, and any result under 2 is forced to 1.
			int offY = (rcCtrl.Height - 2 - txtCtrl.Height) / 2;
			if (offY < 2) 
				offY = 1;
			this._rcText = new System.Drawing.Rectangle(1, offY,Bounds.Width-Bounds.Height-2,Bounds.Height-4);
			txtCtrl.Bounds = this._rcText;
		}


		protected override void OnMouseDown (MouseEventArgs e)
		{
			if (this.imageList1!=null && Enabled)
			{
				Image img = this.imageList1.Images[_currentImage];
				// The hit area matches the spin image square.
				System.Drawing.Rectangle _rcUpper = new System.Drawing.Rectangle(Bounds.Width-Bounds.Height+2,2,Bounds.Height-3,Bounds.Height-3);   
				if (_rcUpper.Contains(e.X,e.Y))
				{
					txtCtrl.Focus();

					// Captures the caret so the Text setter puts it back after the value changes.
					// Its side of ShiftIdx chooses whether the start or the end value is stepped.
					SelStart = txtCtrl.SelectionStart;
					EditValueStart = SelStart < ShiftIdx;
					// Typed digits are committed first, so the step applies to what is shown.
					TextToValue();
					// Compares the point with the diagonal running from the square's lower-left to
					// its upper-right corner. The upper-left triangle steps up and the lower-right
					// steps down. For a 17-pixel square, a click 2 pixels in at y=5 gives 5 <= 15,
					// which is up.
					if (e.Y <= _rcUpper.Height-(e.X - _rcUpper.X))
					{
						_currentImage = 1;
						Downed = false;
						GetCurIncrement();
						OnUpper();
					}
					else
					{
						_currentImage = 2;
						Downed = true;
						GetCurIncrement();
						OnDown();
					}
					// One step has already been taken. The timer continues stepping until
					// OnMouseUp.
					timer.Enabled = true;
				
				
				}//end of if (_rcUpper.Contain..
				this.Invalidate();
			}
			//-----------
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp (MouseEventArgs e)
		{
			// Stops the repeat before restoring the resting image.
			timer.Enabled = false;
			if (this.imageList1!=null && Enabled)
			{
				Image img = this.imageList1.Images[_currentImage];
				//roll up the imagebox
				//---------------
				_currentImage = 0;
				Invalidate();
			}//end of if (this.imageList1!...
			//-----------
			base.OnMouseUp (e);
		}

		private void timer_Tick (object sender, System.EventArgs e)
		{
			// Repeats whichever direction the last mouse-down chose.
			if (this.Downed)
				OnDown();
			else
				OnUpper();
			Invalidate();
		}

		//-----------------------------------
		#endregion

		private void OnUpper()
		{
			// The value setters clamp the result. For example, 0 minus 3600 stays 0.
			if (EditValueStart)
				ValueStart += _curIncrement;
			else
				ValueEnd += _curIncrement;
		}
		private void OnDown()
		{
			if (EditValueStart)
				ValueStart -= _curIncrement;
			else
				ValueEnd -= _curIncrement;
		}

		/// <summary>
		/// Определение текущего расчетного инкремента
		/// </summary>
		private void GetCurIncrement()
		{
			// A caret at 0 returns early and keeps the previous step.
			int char_ct = txtCtrl.SelectionStart;
			if (char_ct == 0)	//text not initialized
				return;

			int add_shift = 0;
			if (!EditValueStart) add_shift = this.ShiftIdx;

			// In the default layout the end half is shifted by 13. For example, caret 4 is past 2
			// and no further than 5, so it selects hours. Caret 17 in the end half compares
			// against 15 and 18 and also selects hours.
			if (char_ct <= Intervals[0]+ add_shift)
			{
				_curIncrement = 86400;
			}
			else if (char_ct > Intervals[0]+ add_shift && char_ct <= Intervals[1]+ add_shift)
			{
				_curIncrement = 3600;
			}
			else if (char_ct > Intervals[1]+ add_shift && char_ct <= Intervals[2]+ add_shift)
			{
				_curIncrement = 60;
			}
			else
			{
				_curIncrement = 1;
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Focus is always forwarded to the inner text box, where editing happens.
			this.txtCtrl.Focus();
		}

		#region Методы преобразования


		private string ConvertValueToString(long _val)
		{
			long val1, val2, val3, val4;
			//сначала определяем входит ли день в диапазон
			if (Intervals[0] > -1)
			{
				// Splits seconds by division. For example, 90061 gives 1 day, 1 hour, 1 minute and
				// 1 second, which renders as "01д01ч01м01с".
				val1 = _val / _time_day;
				val2 = (_val - val1 * _time_day) / _time_hour;
				val3 = (_val - val1 * _time_day - val2 * _time_hour) / _time_min;
				val4 = (_val - val1 * _time_day - val2 * _time_hour - val3 * _time_min);

				if (Intervals[1] > -1 && Intervals[2] > -1 && Intervals[3] > -1)
					return String.Format(_format, val1, val2, val3, val4);
				else if (Intervals[1] > -1 && Intervals[2] > -1)
					return String.Format(_format, val1, val2, val3);
				else if (Intervals[1] > -1)
					return String.Format(_format, val1, val2);
				else
					return String.Format(_format, val1);
			}
			else if (Intervals[1] > -1)
			{
				// The largest unit present absorbs any overflow. With hours as the top unit, 90000
				// renders as 25 hours.
				val2 = _val / _time_hour;
				val3 = (_val - val2 * _time_hour) / _time_min;
				val4 = (_val - val2 * _time_hour - val3 * _time_min);
				
				if (Intervals[2] > -1 && Intervals[3] > -1)
					return String.Format(_format, val2, val3, val4);
				else if (Intervals[2] > -1)
					return String.Format(_format, val2, val3);
				else
					return String.Format(_format, val2);
			}
			else if (Intervals[2] > -1)
			{
				val3 = _val / _time_min;
				val4 = (_val - val3 * _time_min);
				
				if (Intervals[3] > -1)
					return String.Format(_format, val3, val4);
				else
					return String.Format(_format, val3);
	
			}
			else
			{
				return String.Format(_format, _val);
			}
		}

		/// <summary>
		/// Обновление текста
		/// </summary>
		/// <param name="ch">Текущий символ</param>
		private void UpdateText(char ch)
		{
			// Overwrite editing: the digit replaces the character at the caret. The caret at the
			// end, on the dash, on the last letter or at ShiftIdx-2 takes no input.
			if (txtCtrl.SelectionStart == Text.Length)//Курсор находится в конце строки
				return;

			if (txtCtrl.SelectionStart == this.ShiftIdx-1)//Курсор находится перед единицами
				return;

			// Set before the checks, so the reassignment at the end leaves the caret after the
			// typed digit.
			SelStart = txtCtrl.SelectionStart + 1;
			int add_shift = 0;
			if (txtCtrl.SelectionStart >= ShiftIdx)
				add_shift = this.ShiftIdx;

			// On a unit letter, the caret only moves past it and nothing is written.
			if (txtCtrl.SelectionStart == Intervals[0]+ add_shift 
				|| txtCtrl.SelectionStart == Intervals[1]+ add_shift 
				|| txtCtrl.SelectionStart == Intervals[2]+ add_shift)
			{
				txtCtrl.SelectionStart += 1;//skip time char
				return;
			}//END IF txtCtrl.SelectionStart == Intervals[0] or [1] ....

			if (txtCtrl.SelectionStart == Text.Length-1)//курсор находится перед ед. измерения 
				return;

			if (txtCtrl.SelectionStart == this.ShiftIdx-2)//курсор находится в конце строки
				return;

			if (this.Intervals[0] > -1)	//есть дни
			{
				// These checks compare against start-half positions. In the default layout, hours
				// tens above 2 are refused, as is a 2 when the units digit is above 3, and units
				// above 3 when the tens digit is 2.
				if (txtCtrl.SelectionStart == Intervals[0] +1 && ch > '2')
					return;
				
				if (txtCtrl.SelectionStart == Intervals[0] +1 && ch > '1' && Text[txtCtrl.SelectionStart+1]>'3')
					return;

				if (txtCtrl.SelectionStart == Intervals[0] +2 && ch > '3' && Text[txtCtrl.SelectionStart-1] > '1')
					return;
			}
			
			// The tens digit of minutes, or of seconds below, may be at most 5.
			if (this.Intervals[1] > -1	//есть часы
				&& txtCtrl.SelectionStart == Intervals[1] +1 + add_shift && ch > '5')
				return;

			if (this.Intervals[2] > -1	//есть минуты
				&& txtCtrl.SelectionStart == Intervals[2] +1 + add_shift && ch > '5')
				return;

			// Reassigning Text pushes the new string into the text box and restores the caret from
			// SelStart.
			StringBuilder tmpStr = new StringBuilder(Text);
			tmpStr[txtCtrl.SelectionStart] = ch;

			Text = tmpStr.ToString();
			
		}

		private long ConvertStringToValue(string txt)
		{
			long val1 = 0, val2 = 0, val3 = 0, val4 = 0;
			if (this.Intervals[0] > -1)	//есть дни
			{
				// Parses the digit runs between letters. For example, "01д02ч03м04с" gives 86400 +
				// 7200 + 180 + 4 = 93784. Int64.Parse throws if a run is not all digits.
				val1 = System.Int64.Parse(txt.Substring(0, this.Intervals[0])) * _time_day;
				if (this.Intervals[1] > -1)	//есть часы
				{
					val2 = System.Int64.Parse(txt.Substring(this.Intervals[0]+1, this.Intervals[1] - this.Intervals[0] -1)) * _time_hour;
					if (this.Intervals[2] > -1)	//есть минуты
					{
						val3 = System.Int64.Parse(txt.Substring(this.Intervals[1]+1, this.Intervals[2] - this.Intervals[1] -1)) * _time_min;
						if (this.Intervals[3] > -1)	//есть секунды
						{
							val4 = System.Int64.Parse(txt.Substring(this.Intervals[2]+1, this.Intervals[3] - this.Intervals[2] -1));
						}
					}
				}
				return val1 + val2 + val3 + val4;
			}
			else if (this.Intervals[1] > -1)	//есть часы
			{
				val2 = System.Int64.Parse(txt.Substring(0, this.Intervals[1])) * _time_hour;
				if (this.Intervals[2] > -1)	//есть минуты
				{
					val3 = System.Int64.Parse(txt.Substring(this.Intervals[1]+1, this.Intervals[2] - this.Intervals[1] -1)) * _time_min;
					if (this.Intervals[3] > -1)	//есть секунды
					{
						val4 = System.Int64.Parse(txt.Substring(this.Intervals[2]+1, this.Intervals[3] - this.Intervals[2] -1));
					}
				}
				return val2 + val3 + val4;
			}
			else if (this.Intervals[2] > -1)	//есть минуты
			{
				val3 = System.Int64.Parse(txt.Substring(0, this.Intervals[2])) * _time_min;
				if (this.Intervals[3] > -1)	//есть секунды
				{
					val4 = System.Int64.Parse(txt.Substring(this.Intervals[2]+1, this.Intervals[3] - this.Intervals[2] -1));
				}
				return val3 + val4;
			}
			else if (this.Intervals[3] > -1)	//есть секунды
			{
				val4 = System.Int64.Parse(txt.Substring(0, this.Intervals[3]));
			}
			return val4;
		}

		private void GetText()
		{
			// The start half is everything before the dash, and the end half runs from ShiftIdx to
			// the end.
			this._text_Start = Text.Substring(0, this.ShiftIdx-1);
			this._text_End = Text.Substring(this.ShiftIdx, Text.Length - this.ShiftIdx);
		}

		public void TextToValue()
		{
			// Both values pass through their setters, so they are clamped and re-rendered, which
			// normalises the text.
			GetText();
			ValueStart = ConvertStringToValue(this._text_Start);
			ValueEnd = ConvertStringToValue(this._text_End);
		}

		#endregion
	}
}
