/*
 * Draws a drop-down picker built from a borderless text box, a hidden list box and an arrow image
 * painted at the right edge. A mouse press on the arrow square calls lstPopup. lstPopup sizes the
 * list from CountStr and the item count, then grows the control downward, or upward when the list
 * would pass the parent's bottom edge, and shows the list inside it. While bPop is set, the closed
 * bounds stay saved in _rc_ctrl through the resizes that opening causes, and closing restores
 * them. Choosing a row copies its text into the text box, and losing list focus or a double-click
 * closes the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Globalization;

namespace NewPocketControls
{
	public class ComBox : System.Windows.Forms.Control
	{
		private const string KERNEL_DLL="coredll.dll";
		private const string USER32_DLL="coredll.dll";

		[DllImport(USER32_DLL,CharSet=CharSet.Auto)]
		public static extern IntPtr GetDC(IntPtr hWnd);

		/// <summary>
		/// The pen draws the border; the Enabled setter turns the pen and brush black or silver.
		/// </summary>
		private System.Drawing.Pen _pen;
		private System.Drawing.SolidBrush _drawBrush;


		private bool Downed;
		private TextBox txtCtrl;
		private ListBox lstCtrl;
		private System.Drawing.Rectangle _rc_ctrl;
		/// <summary>
		/// _rc is the drawn border in client coordinates; when the list opens upward, it is shifted
		/// down by the list height.
		/// </summary>
		private System.Drawing.Rectangle _rc;
		private System.Drawing.Rectangle _rcImage_dest;
		private System.Drawing.Rectangle _rcImage_src;
		private System.Drawing.Rectangle _rcText;
		/// <summary>
		/// Only the size of _rc_lst is used; set_rc_list sets it.
		/// </summary>
		private System.Drawing.Rectangle _rc_lst;

		private CultureInfo cultureRus;

		internal IntPtr hdc;
		private Graphics gr;
		/// <summary>
		/// bPop is true while the list is wanted open, and bPopUp is true when the list sits above
		/// the box.
		/// </summary>
		private bool bPop;
		private bool bPopUp;

		private string _text="";
		private System.Drawing.Color _BackColor=Color.White;
		/// <summary>
		/// Default number of visible list rows, read by set_rc_list.
		/// </summary>
		private int _cnt_str=8;

		public override string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text=value;
				// Keeps the stored text and the visible text box in step;
				// lstCtrl_SelectedIndexChanged sets it on each new row.
				txtCtrl.Text=value;
			}
		}

		public System.Drawing.Color BackColor
		{
			get
			{
				return _BackColor;
			}
			set
			{
				if(_BackColor!=value)
				{
					_BackColor=value;
					// A new brush is made so that OnPaint fills with the new color.
					FillBrush  =new System.Drawing.SolidBrush(_BackColor);
					txtCtrl.BackColor=_BackColor;
					lstCtrl.BackColor=_BackColor;
					Invalidate();
				}
			}
		}

		private int _currentImage;
		public Brush FillBrush;

		/// <summary>
		///	количество выводимых строк в списке
		/// </summary>
		public int CountStr
		{
			get
			{
				return _cnt_str;
			}
			set
			{
				_cnt_str=value;
			}
		}


		/// <summary>
		/// источник данных - список объектов
		/// </summary>
		public object DataSource

		{
			get
			{
				return lstCtrl.DataSource;
			}
			set
			{
				lstCtrl.DataSource=value;
			}
		}
		/// <summary>
		/// These properties pass straight through to the hidden list, so selection and binding
		/// follow ListBox rules.
		/// </summary>
		public object SelectedValue
		{
			get
			{
				return lstCtrl.SelectedValue;
			}
			set
			{
				lstCtrl.SelectedValue =value;
			}
		}
		public object SelectedItem
		{
			get
			{
				return lstCtrl.SelectedItem;
			}
			set
			{
				lstCtrl.SelectedItem =value;
			}
		}

		public ListBox.ObjectCollection Items
		{
			get
			{
				return lstCtrl.Items;
			}
		}

		public int SelectedIndex
		{
			get
			{
				return lstCtrl.SelectedIndex;
			}
			set
			{
				lstCtrl.SelectedIndex=value;
			}
		}
		public string DisplayMember
		{
			get
			{
				return lstCtrl.DisplayMember;
			}
			set
			{
				lstCtrl.DisplayMember=value;
			}
		}
		public string ValueMember
		{
			get
			{
				return lstCtrl.ValueMember;
			}
			set
			{
				lstCtrl.ValueMember=value;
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
				base.Enabled=value;
				// Image index 0 is the normal arrow and 2 the disabled one, as positions in
				// imageList1.
				if(value)
				{
					_currentImage=0;
					_pen.Color=Color.Black;
					_drawBrush.Color=Color.Black;

				}
				else
				{
					_currentImage=2;
					_pen.Color=Color.Silver;
					_drawBrush.Color=Color.Silver;
				}

				Invalidate();
			}
		}

		public new Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font=value;
				// The list font also sets the row height measured in set_rc_list.
				txtCtrl.Font=value;
				lstCtrl.Font =value;
			}
		}
		/// <summary>
		/// создаются ... управляющие компоненты
		///		1. текстовое поле, в котором котображается выбранный элемент
		///		2. список элементов не отбражаемый в начале
		///		3. метод вывода рядом с текстовым полем кнопки
		///		и прорисовка её символов.
		/// </summary>
		public ComBox()
		{
			cultureRus  =new CultureInfo("en-US",true);
			cultureRus.DateTimeFormat.DateSeparator=".";
			cultureRus.NumberFormat.NumberDecimalSeparator=".";

			InitializeComponent();
			_pen=new Pen(Color.Black,1.0F);
			_drawBrush=new SolidBrush(Color.Black);

			FillBrush=new System.Drawing.SolidBrush(_BackColor);


			// Takes the top-left 16 by 16 pixels of each arrow image, which OnPaint scales into
			// _rcImage_dest.
			_rcImage_src=new Rectangle(0,0,16,16);
			TabStop=true;
			//
			//	txtCtrl
			//
			txtCtrl=new TextBox();
			txtCtrl.BorderStyle=BorderStyle.None;
			txtCtrl.ReadOnly=false;
			txtCtrl.Text="";
			txtCtrl.TabStop=false;
			Controls.Add(txtCtrl);
			txtCtrl.KeyPress +=new KeyPressEventHandler(txtCtrl_KeyPress);
			txtCtrl.KeyDown +=new KeyEventHandler(txtCtrl_KeyDown);
			txtCtrl.LostFocus+=new EventHandler(txtCtrl_LostFocus);
			//
			//	lstCtrl
			//
			lstCtrl=new ListBox();
			lstCtrl.Visible=false;
			lstCtrl.LostFocus+=new EventHandler(lstCtrl_LostFocus);
			// A double-click uses the focus-loss handler, so it closes the list and reports focus
			// loss.
			lstCtrl.DoubleClick+=new EventHandler(lstCtrl_LostFocus);
			lstCtrl.SelectedIndexChanged+=new EventHandler(lstCtrl_SelectedIndexChanged);
			Controls.Add(lstCtrl);

			// This drawing surface, the list's own Graphics, is used only to measure row height for
			// the list. It is made when the list first opens: under Mono a window made for the list
			// before the control has a parent never shows.
		}


		private void txtCtrl_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Marking every key press handled keeps typed characters out of the text box, so the
			// text changes only through the list; the press is still raised on this control.
			e.Handled=true;
			base.OnKeyPress(e);
		}

		private void lstCtrl_SelectedIndexChanged(object sender, EventArgs e)
		{
			Text=lstCtrl.Text.ToString();
		}

		private void txtCtrl_LostFocus(object sender, EventArgs e)
		{
			// While the list is open, focus moving from the text box to the list is not reported
			// as this control losing focus.
			if(!bPop)
			{
				OnLostFocus(e);
			}
		}

		private void txtCtrl_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode==System.Windows.Forms.Keys.Delete)
			{
				e.Handled=true;
			}

		}

		private void lstCtrl_LostFocus(object sender, EventArgs e)
		{
			lstPopup(false);

			OnLostFocus(e);
		}



		/// 

		/// Clean up any resources being used.
		/// 

		protected override void Dispose( bool disposing )
		{
			if( disposing && components!=null)
			{
				components.Dispose();
			}
			if(disposing)
			{
				// gr is created only when the list first opens, so it may still be null.
				if(gr!=null)
				{
					gr.Dispose();
					gr=null;
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The background is filled first and the border and arrow are drawn over it;
			// _currentImage picks the normal, pressed or disabled art.
			e.Graphics.FillRectangle(FillBrush,_rc);

			base.OnPaint(e);

			e.Graphics.DrawRectangle(_pen,_rc);
			if(this.imageList1!=null)
			{
				Image img=(Image)this.imageList1.Images[_currentImage];
				GraphicsUnit unit=GraphicsUnit.Pixel;
				e.Graphics.DrawImage(img,_rcImage_dest,_rcImage_src,unit);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// While the list is open, Bounds includes the list, so the saved closed bounds are
			// kept.
			if(!bPop)
			{
				_rc_ctrl=new Rectangle(Bounds.X,Bounds.Y,Bounds.Width,Bounds.Height);
			}

			if(!bPopUp)
			{
				// Closed layout: the arrow is a square as tall as the control at its right edge.
				// Example: a 100 by 20 control puts the arrow at x 80, 20 by 20.
				_rc=new Rectangle(0,0,_rc_ctrl.Width-1,_rc_ctrl.Height-1);
				_rcImage_dest=new Rectangle(_rc_ctrl.Width-_rc_ctrl.Height,0,_rc_ctrl.Height,_rc_ctrl.Height);

			}
			else
			{
				// Opened upward: the list takes the top, so the border and arrow move down by the
				// list height.
				_rc=new Rectangle(0,_rc_lst.Height,_rc_ctrl.Width-1,_rc_ctrl.Height-1);
				_rcImage_dest=new Rectangle(_rc_ctrl.Width-_rc_ctrl.Height,_rc_lst.Height,_rc_ctrl.Height,_rc_ctrl.Height);

			}

			Update_rcText();
			base.OnResize (e);
		}

		protected override void OnParentChanged(EventArgs e)
		{
			txtCtrl.Font=this.Font;
			lstCtrl.Font=this.Font;
			Update_rcText();
			base.OnParentChanged (e);
		}

		private void Update_rcText()
		{
			// Centres the text box in the closed part. Example: height 24 and text box 16 give
			// (24-2-16)/2 = 3; results under 2 become 1.
			int top=(_rc_ctrl.Height-2-txtCtrl.Height)/2;
			if(top<2)
			{
				top=1;
			}

			if(bPopUp)
			{
				top=top+_rc_lst.Height;
			}

			// The width leaves room for the arrow square plus two pixels.
			_rcText=new Rectangle(1,top,_rc_ctrl.Width-_rc_ctrl.Height-2,_rc_ctrl.Height-4);

			txtCtrl.Bounds=_rcText;
		}


		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(this.Enabled)
			{
				_currentImage=1;
				System.Drawing.Point pt=new Point(e.X,e.Y);


				// Only a press inside the arrow square toggles the list; any press shows the
				// pressed image.
				if(_rcImage_dest.Contains(pt.X,pt.Y))
				{
					if(lstCtrl.Visible)
					{
						lstPopup(false);
					}
					else
					{
						lstPopup(true);
					}
				}
			}
			this.Invalidate();
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			_currentImage=0;
			this.Invalidate();

			base.OnMouseUp (e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			this.txtCtrl.Focus();
		}

		public void Clear()
		{
			lstCtrl.Items.Clear();
		}

		public void Add(object itm)
		{
			lstCtrl.Items.Add(itm);
		}
		private void set_rc_list()
		{
			// Uses CountStr rows, capped by the item count, each as tall as one measured character
			// plus 2 pixels. Example: 8 rows of 13-pixel text give 8 × 15 = 120; an empty list
			// gives 0.
			int count=_cnt_str;
			if(count>lstCtrl.Items.Count)
			{
				count=lstCtrl.Items.Count;
			}
			if(gr==null) gr=lstCtrl.CreateGraphics();
			int top=count* ((int)gr.MeasureString("0",lstCtrl.Font).Height+2);

			_rc_lst=new Rectangle(0,0,_rc.Width,top);
		}
		public void lstPopup(bool view)
		{
			// bPop is set before any resize so that OnResize keeps the closed bounds.
			bPop=view;
			if(view)
			{
				if(!lstCtrl.Visible)				{

					set_rc_list();

					// With no value selected, the list starts at the item equal to the shown text,
					// or else at the first row.
					if(SelectedValue ==null)
					{
						int ind=lstCtrl.Items.IndexOf(Text);
					if(ind>-1)
						{
							lstCtrl.SelectedIndex=ind;
						}
						else if(lstCtrl.Items.Count>0)
						{
							lstCtrl.SelectedIndex =0;
						}
					}

					// CheckLimits changes the height, so it runs after set_rc_list and before the
					// list is shown.
					CheckLimits();

					lstCtrl.Visible=true;

				}
				lstCtrl.BringToFront();
				lstCtrl.Focus();
			}
			else
			{
				// bPopUp is cleared before the bounds are restored, so the resize that follows
				// lays out the closed part at the top.
				bPopUp=false;
				if(lstCtrl.Visible)
				{
					lstCtrl.Visible=false;
					Bounds=_rc_ctrl;

				}
			}
		}


		private void CheckLimits()
		{
			// Needs Parent. If the list below would pass the parent's bottom edge, the control
			// grows and moves up by the list height and the list sits at its top. bPopUp is set
			// first because the Height change triggers OnResize, which reads it.
			if(Bounds.Y+Height+_rc_lst.Height>Parent.Height)
			{
				bPopUp=true;
				Height+=_rc_lst.Height;

				Top=Top-_rc_lst.Height;

				lstCtrl.Bounds=new Rectangle(0,0,_rc_lst.Width,_rc_lst.Height);
			}
			else
			{
				bPopUp=false;
				Height+=_rc_lst.Height;
				// Otherwise the list goes directly under the closed part.
				lstCtrl.Bounds=new Rectangle(0,_rc_ctrl.Height,_rc_lst.Width,_rc_lst.Height);
			}

		}

		#region Component Designer generated code
		/// 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// 
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;


		/// <summary>
		/// Loads the three arrow images that _currentImage selects: 0 normal, 1 pressed, 2
		/// disabled.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof(ComBox));
			this.imageList1=new System.Windows.Forms.ImageList();
			this.SuspendLayout();
			//
			//	imageList1
			//
			this.imageList1.Images.Clear();
			this.imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("resource")));
			this.imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("resource1")));
			this.imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("resource2")));
			this.ResumeLayout(false);
		}
		#endregion
	}
}
