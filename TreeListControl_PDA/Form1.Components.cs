/*
 * Builds the main window's toolbar, drop-down menus, image lists and hidden message panel, then
 * starts the program. Main shows a wait form while Form1 is built and stops if another instance is
 * detected. Form1_Load then loads settings, creates the generator and meter, and hooks meter ADC
 * events to sound.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonData;

namespace TreeListControl_PDA
{
	public partial class Form1 : Form
	{
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.imageList_Main_16x16 = new System.Windows.Forms.ImageList();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.Btn_Start = new System.Windows.Forms.ToolBarButton();
			this.Btn_PasStart = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.Btn_Add = new System.Windows.Forms.ToolBarButton();
			this.Btn_Ins = new System.Windows.Forms.ToolBarButton();
			this.Btn_Del = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.Btn_Prt = new System.Windows.Forms.ToolBarButton();
			this.Btn_Service = new System.Windows.Forms.ToolBarButton();
			this.Menu_Service = new System.Windows.Forms.ContextMenu();
			this.mItem_Copy = new System.Windows.Forms.MenuItem();
			this.mItem_Scn = new System.Windows.Forms.MenuItem();
			this.mItem_Template = new System.Windows.Forms.MenuItem();
			this.mItem_Config = new System.Windows.Forms.MenuItem();
			this.mItem_Result = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mItem_ImpTemplate = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.Btn_Alarm = new System.Windows.Forms.ToolBarButton();
			this.Menu_Alarm = new System.Windows.Forms.ContextMenu();
			this.MenuItem_AlarmDAC = new System.Windows.Forms.MenuItem();
			this.MenuItem_AlarmADC = new System.Windows.Forms.MenuItem();
			this.Btn_Power = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
			this.Btn_Close = new System.Windows.Forms.ToolBarButton();
			this.menuItem_Rotate = new System.Windows.Forms.MenuItem();
			this.panel_base = new System.Windows.Forms.Panel();
			this.imageList_Main_24x24 = new System.Windows.Forms.ImageList();
			this.panel_Msg = new System.Windows.Forms.Panel();
			this.pictureBox_Close = new System.Windows.Forms.PictureBox();
			this.Msg = new System.Windows.Forms.TextBox();
			this.Caption = new System.Windows.Forms.Label();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.panel_Msg.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList_Main
			// 
			this.imageList_Main_16x16.Images.Clear();
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource14"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource15"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource16"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource17"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource18"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource19"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource20"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource21"))));
			this.imageList_Main_16x16.Images.Add(((System.Drawing.Image)(resources.GetObject("resource22"))));
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.Add(this.Btn_Start);
			this.toolBar1.Buttons.Add(this.Btn_PasStart);
			this.toolBar1.Buttons.Add(this.toolBarButton1);
			this.toolBar1.Buttons.Add(this.Btn_Add);
			this.toolBar1.Buttons.Add(this.Btn_Ins);
			this.toolBar1.Buttons.Add(this.Btn_Del);
			this.toolBar1.Buttons.Add(this.toolBarButton2);
			this.toolBar1.Buttons.Add(this.Btn_Prt);
			this.toolBar1.Buttons.Add(this.Btn_Service);
			this.toolBar1.Buttons.Add(this.Btn_Alarm);
			this.toolBar1.Buttons.Add(this.Btn_Power);
			this.toolBar1.Buttons.Add(this.toolBarButton6);
			this.toolBar1.Buttons.Add(this.Btn_Close);
			this.toolBar1.ImageList = this.imageList_Main_16x16;
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// Btn_Start
			// 
			this.Btn_Start.ImageIndex = 0;
			this.Btn_Start.Tag = 0;
			this.Btn_Start.ToolTipText = "Старт/Стоп сценария";
			// 
			// Btn_PasStart
			// 
			this.Btn_PasStart.ImageIndex = 21;
			this.Btn_PasStart.Tag = 21;
			this.Btn_PasStart.ToolTipText = "Пассивный старт";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButton1.Tag = -1;
			// 
			// Btn_Add
			// 
			this.Btn_Add.ImageIndex = 3;
			this.Btn_Add.Tag = 3;
			this.Btn_Add.ToolTipText = "Добавить цикл";
			// 
			// Btn_Ins
			// 
			this.Btn_Ins.ImageIndex = 4;
			this.Btn_Ins.Tag = 4;
			this.Btn_Ins.ToolTipText = "Вставить цикл";
			// 
			// Btn_Del
			// 
			this.Btn_Del.ImageIndex = 5;
			this.Btn_Del.Tag = 5;
			this.Btn_Del.ToolTipText = "Удалить цикл";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButton2.Tag = -1;
			// 
			// Btn_Prt
			// 
			this.Btn_Prt.ImageIndex = 22;
			this.Btn_Prt.Tag = "14";
			this.Btn_Prt.ToolTipText = "Просмотр протокола";
			// 
			// Btn_Service
			// 
			this.Btn_Service.DropDownMenu = this.Menu_Service;
			this.Btn_Service.ImageIndex = 6;
			this.Btn_Service.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.Btn_Service.Tag = 6;
			this.Btn_Service.ToolTipText = "Управление БД";
			// 
			// Menu_Service
			// 
			this.Menu_Service.MenuItems.Add(this.mItem_Copy);
			this.Menu_Service.MenuItems.Add(this.mItem_Scn);
			this.Menu_Service.MenuItems.Add(this.mItem_Template);
			this.Menu_Service.MenuItems.Add(this.mItem_Config);
			this.Menu_Service.MenuItems.Add(this.mItem_Result);
			this.Menu_Service.MenuItems.Add(this.menuItem2);
			this.Menu_Service.MenuItems.Add(this.mItem_ImpTemplate);
			this.Menu_Service.MenuItems.Add(this.menuItem6);
			this.Menu_Service.MenuItems.Add(this.menuItem5);
			this.Menu_Service.MenuItems.Add(this.menuItem1);
			this.Menu_Service.MenuItems.Add(this.menuItem4);
			this.Menu_Service.MenuItems.Add(this.menuItem3);
			// 
			// mItem_Copy
			// 
			this.mItem_Copy.Text = "Резервное копирование БД";
			this.mItem_Copy.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// mItem_Scn
			// 
			this.mItem_Scn.Text = "Управление сценариями в БД";
			this.mItem_Scn.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// mItem_Template
			// 
			this.mItem_Template.Text = "Управление шаблонами в БД";
			this.mItem_Template.Click += new System.EventHandler(this.menuItem4_Click_1);
			// 
			// mItem_Config
			// 
			this.mItem_Config.Text = "Управление конфигурациями в БД";
			this.mItem_Config.Click += new System.EventHandler(this.menuItem4_Click_2);
			// 
			// mItem_Result
			// 
			this.mItem_Result.Text = "Удаление результатов из БД";
			this.mItem_Result.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Экспорт сценариев";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// mItem_ImpTemplate
			// 
			this.mItem_ImpTemplate.Text = "Экспорт шаблонов";
			this.mItem_ImpTemplate.Click += new System.EventHandler(this.mItem_ImpTemplate_Click);
			// 
			// menuItem5
			// 
            this.menuItem5.Text = "Экспорт результатов в HTML-протокол";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click_1);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Сжатие БД";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click_1);
			// 
			// menuItem4
			// 
			this.menuItem4.Text = "Редактор масок";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click_3);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "О программе...";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click_1);
			// 
			// Btn_Alarm
			// 
			this.Btn_Alarm.DropDownMenu = this.Menu_Alarm;
			this.Btn_Alarm.ImageIndex = 7;
			this.Btn_Alarm.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.Btn_Alarm.Tag = 7;
			this.Btn_Alarm.ToolTipText = "Ошибки ЦАП/АЦП";
			// 
			// Menu_Alarm
			// 
			this.Menu_Alarm.MenuItems.Add(this.MenuItem_AlarmDAC);
			this.Menu_Alarm.MenuItems.Add(this.MenuItem_AlarmADC);
			this.Menu_Alarm.Popup += new System.EventHandler(this.Menu_Alarm_Popup);
			// 
			// MenuItem_AlarmDAC
			// 
			this.MenuItem_AlarmDAC.Text = "Ошибок ЦАП: 0";
			// 
			// MenuItem_AlarmADC
			// 
			this.MenuItem_AlarmADC.Text = "Ошибок АЦП: 0";
			// 
			// Btn_Power
			// 
			this.Btn_Power.ImageIndex = idxClose;
			this.Btn_Power.Tag = 11;
			// 
			// toolBarButton6
			// 
			this.toolBarButton6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButton6.Tag = -1;
			// 
			// Btn_Close
			// 
			this.Btn_Close.ImageIndex = 11;
			this.Btn_Close.Tag = idxClose;
			this.Btn_Close.ToolTipText = "Выход";
			// 
			// menuItem_Rotate
			// 
			this.menuItem_Rotate.Text = "Разворот экрана";
			this.menuItem_Rotate.Click += new System.EventHandler(this.menuItem_Rotate_Click);
			// 
			// panel_base
			// 
			this.panel_base.Location = new System.Drawing.Point(3, 30);
			this.panel_base.Name = "panel_base";
			this.panel_base.Size = new System.Drawing.Size(234, 403);
			// 
			// imageList_Main_24x24
			// 
			this.imageList_Main_24x24.ImageSize = new System.Drawing.Size(24, 24);
			this.imageList_Main_24x24.Images.Clear();
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource23"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource24"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource25"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource26"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource27"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource28"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource29"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource30"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource31"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource32"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource33"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource34"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource35"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource36"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource37"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource38"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource39"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource40"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource41"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource42"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource43"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource44"))));
			this.imageList_Main_24x24.Images.Add(((System.Drawing.Image)(resources.GetObject("resource45"))));
			// 
			// panel_Msg
			// 
			this.panel_Msg.Controls.Add(this.pictureBox_Close);
			this.panel_Msg.Controls.Add(this.Msg);
			this.panel_Msg.Controls.Add(this.Caption);
			this.panel_Msg.Location = new System.Drawing.Point(200, 160);
			this.panel_Msg.Name = "panel_Msg";
			this.panel_Msg.Size = new System.Drawing.Size(238, 100);
			this.panel_Msg.Visible = false;
			// 
			// pictureBox_Close
			// 
			this.pictureBox_Close.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.pictureBox_Close.BackColor = System.Drawing.SystemColors.WindowFrame;
			this.pictureBox_Close.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Close.Image")));
			this.pictureBox_Close.Location = new System.Drawing.Point(219, 3);
			this.pictureBox_Close.Name = "pictureBox_Close";
			this.pictureBox_Close.Size = new System.Drawing.Size(16, 16);
			this.pictureBox_Close.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox_Close.Click += new System.EventHandler(this.pictureBox_Close_Click);
			// 
			// Msg
			// 
			this.Msg.BackColor = System.Drawing.SystemColors.Control;
			this.Msg.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.Msg.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			this.Msg.Location = new System.Drawing.Point(0, 20);
			this.Msg.Multiline = true;
			this.Msg.Name = "Msg";
			this.Msg.ReadOnly = true;
			this.Msg.Size = new System.Drawing.Size(238, 80);
			this.Msg.TabIndex = 1;
			this.Msg.Text = "textBox1";
			this.Msg.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.Msg.GotFocus += new System.EventHandler(this.Msg_GotFocus);
			// 
			// Caption
			// 
			this.Caption.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.Caption.Dock = System.Windows.Forms.DockStyle.Top;
			this.Caption.ForeColor = System.Drawing.Color.White;
			this.Caption.Location = new System.Drawing.Point(0, 0);
			this.Caption.Name = "Caption";
			this.Caption.Size = new System.Drawing.Size(238, 20);
			this.Caption.Text = "label1";
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "Экспорт результатов в другую БД";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.ControlBox = false;
			this.Controls.Add(this.panel_Msg);
			this.Controls.Add(this.panel_base);
			this.Controls.Add(this.toolBar1);
			this.Font = new Font("Tahoma", 9, FontStyle.Regular);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.Text = "TDA-9";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
			this.panel_Msg.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		[STAThread]
		static void Main()
		{
            FormWait WaitForm = new FormWait();
            WaitForm.Location = new Point((Screen.PrimaryScreen.Bounds.Width - WaitForm.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - WaitForm.Height) / 2);
            WaitForm.Show();
            // Pumps messages so the wait form paints before the slow Form1 construction blocks the
            // thread.
            Application.DoEvents();
            
            Form1 Form = new Form1();
            Form.CheckAlreadyStartProgramm();
            WaitForm.Close();
            if (Form.bAlreadyExists)
            {
                MessageBox.Show("TDA-9 уже запущена!", "Ошибка!");
                Form.Close();
                return;
            }
            Application.Run(Form);
        }

		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Averages ten zeros and rounds, e.g. 73 px gives 7.3 + 0.5 = 7.8, truncated to 7.
			Symbol_Width = (int) ((treeListView1.gr.MeasureString("0000000000", treeListView1.Font).Width)/10 + 0.5);
			
            Visible = true;

			GetTechCode();
			GetKeyCode();
            ProcessLoadProfile(true);

			GENERATOR = new Generator.GenManage();
			METER = new Meter.MeterManage();

			METER.GetADCMeasured += new Meter.MeterManage.GetADCHandler(METER_GetADCMeasured);
			
			if (CommonData.Setting.bNoSound==0)
			{
				sound = new WaveLib.SoundManager();
			}
			
			bGenerator = true;
			
			this.Text = this.Text +" "+CommonData.Setting.CaptionText;
		}
		
		private void METER_GetADCMeasured(object sender)
		{
			if (CommonData.Setting.bNoSound==0)
			{
				// The flag check matches Form1_Load, where sound is created only when bNoSound is
				// 0.
				lock (sound)
				{
					sound.Play();
				}
			}
		}
	}
}
