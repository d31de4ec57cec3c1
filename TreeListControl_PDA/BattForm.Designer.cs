using System;
using System.Drawing;
using System.Windows.Forms;
using FTDI_Device;
using CommonData;
using Resolution = System.Runtime.InteropServices.API.Resolution;

namespace TreeListControl_PDA
{
    public class BattForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;

        public System.Windows.Forms.Panel panel_Batt;
        private System.Windows.Forms.DataGrid dataGrid1;
        private System.Windows.Forms.Panel panel_btn;
        public System.Windows.Forms.PictureBox pictureBox_Close;
        public System.Windows.Forms.PictureBox pBox_MaxMin;
        private System.Windows.Forms.ImageList imageList_MaxMin;
        public System.Windows.Forms.Label label_Caption;

        public System.Collections.ArrayList listTable;
        public DataGridTableStyle tableStyle;
        public bool bClosed;


        Form _parent;  // предок окна

        public class TBattParamToTable
        {
            string _strName;
            string _strVal;
            string _strNorm_L_H;
            string _strNorm;
            int Index;

            public TBattParamToTable(int idx)
            {             
                Index = idx;  // индекс сигнала  FT_Common.pwr_state
                _strName = FT_Common.pwr_state[Index].Name;               
                UpdateTableValue();
            }

            public void UpdateTableValue()
            {
                switch (Index)
                {
                    case 2:
                        if (FT_Common.I2C_Connect)
                        {
                            if (FT_Common.pwr_state[Index].State)
                                _strVal = "1";
                            else
                                _strVal = "0";
                        }
                        else
                            _strVal = Setting.strNoMeters;
                        _strNorm = "--";
                        _strNorm_L_H = "--";                        
                        break;
                    case 7:
                    case 12:
                        if (FT_Common.I2C_Connect)
                        {
                            if (FT_Common.pwr_state[Index].State)
                                _strVal = "вкл.";
                            else
                                _strVal = "откл.";
                        }
                        else
                            _strVal = Setting.strNoMeters ;
                        _strNorm = "--";
                        _strNorm_L_H = "--"; 
                        break;
                    case 1:
                        object[] val = new object[8];
                        int code = (int)FT_Common.pwr_state[1].Value;
                        for (int i = 7; i >= 0; i--)
                            val[7 - i] = (code & (1 << i)) >> (i);

                        _strVal = String.Format("{0:0}{1:0}{2:0}{3:0} {4:0}{5:0}{6:0}{7:0}", val);
                        _strNorm_L_H = "--";
                        _strNorm = "--";
                        break;
                    case 0:
                        int code1 = (int)FT_Common.pwr_state[1].Value;
                        if ((code1 & 32) == 0)
                        {
                            if (FT_Common.pwr_state[Index].Value == -100000000)
                            {
                                _strVal = Setting.strNoMeters;
                                _strNorm =Setting.strNoMeters;
                            }
                            else
                            {
                                _strVal = FT_Common.pwr_state[Index].Value.ToString("0", Setting.cultureRus) + "%";
                                if ((code1 & 64) > 0)
                                    _strNorm = Setting.strnorma;
                                else
                                    _strNorm = Setting.strNOnorma;
                            }
                        }
                        else
                        {
                            _strVal = "Внешний источник";
                            if ((code1 & 8) > 0)
                                _strNorm = "зарядка программно запрещена";
                            else
                            {
                                int code2 = code1 & 0x07;
                                switch (code2)
                                {
                                    case 0x01: _strNorm = "заряжается"; break;
                                    case 0x00:
                                    case 0x02:
                                        _strNorm = "отсутствует или t вне +5..+45,С"; break;
                                    case 0x03: _strNorm = "заряжен"; break;
                                    case 0x04:
                                    case 0x05:
                                    case 0x06:
                                        _strNorm = "неисправность при зарядке"; break;
                                    case 0x07: _strNorm = "глубоко разряжен"; break;
                                }
                            }
                        }
                        _strNorm_L_H = "--";
                        break;
                    default:
                        if (FT_Common.pwr_state[Index].Value == -100000000)
                        {
                            _strVal = Setting.strNoMeters;
                            _strNorm = Setting.strNoMeters;
                        }
                        else
                        {
                            _strVal =FT_Common.pwr_state[Index].Value.ToString("0.00", Setting.cultureRus);
                            if (!FT_Common.pwr_state[Index].IsFind)
                            {
                                _strNorm = "откл.";
                                _strVal = Setting.strNoMeters;
                            }
                            else
                            {
                                if (FT_Common.pwr_state[Index].State)
                                    _strNorm = Setting.strnorma;
                                else
                                    _strNorm = Setting.strNOnorma;
                            }
                        }
                        _strNorm_L_H = "[" + FT_Common.pwr_state[Index].NormL.ToString("0.0", Setting.cultureRus) + ","
                            + FT_Common.pwr_state[Index].NormH.ToString("0.0", Setting.cultureRus) + "]";
                        break;

                }

            }
            public string Name
            {
                get { return _strName; }
                
            }
            public string Value
            {
                get { return _strVal; }
            }
            public string NORM_L_H
            {
                get { return _strNorm_L_H; }
            }
            public string NORM
            {
                get { return _strNorm; }

            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BattForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.panel_Batt = new System.Windows.Forms.Panel();
            this.dataGrid1 = new System.Windows.Forms.DataGrid();
            this.panel_btn = new System.Windows.Forms.Panel();
            this.label_Caption = new System.Windows.Forms.Label();
            this.pBox_MaxMin = new System.Windows.Forms.PictureBox();
            this.pictureBox_Close = new System.Windows.Forms.PictureBox();
            this.imageList_MaxMin = new System.Windows.Forms.ImageList();
            this.panel_Batt.SuspendLayout();
            this.panel_btn.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Batt
            // 
            this.panel_Batt.Controls.Add(this.dataGrid1);
            this.panel_Batt.Controls.Add(this.panel_btn);
            this.panel_Batt.Location = new System.Drawing.Point(23, 16);
            this.panel_Batt.Name = "panel_Batt";
            this.panel_Batt.Size = new System.Drawing.Size(468, 287);
            // 
            // dataGrid1
            // 
            this.dataGrid1.BackgroundColor = System.Drawing.Color.White;
            this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid1.GridLineColor = System.Drawing.SystemColors.InactiveCaption;
            this.dataGrid1.Location = new System.Drawing.Point(0, 21);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.Size = new System.Drawing.Size(468, 266);
            this.dataGrid1.TabIndex = 0;
            // 
            // panel_btn
            // 
            this.panel_btn.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.panel_btn.Controls.Add(this.label_Caption);
            this.panel_btn.Controls.Add(this.pBox_MaxMin);
            this.panel_btn.Controls.Add(this.pictureBox_Close);
            this.panel_btn.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_btn.Location = new System.Drawing.Point(0, 0);
            this.panel_btn.Name = "panel_btn";
            this.panel_btn.Size = new System.Drawing.Size(468, 21);
            // 
            // label_Caption
            // 
            this.label_Caption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.label_Caption.ForeColor = System.Drawing.Color.White;
            this.label_Caption.Location = new System.Drawing.Point(3, 1);
            this.label_Caption.Name = "label_Caption";
            this.label_Caption.Size = new System.Drawing.Size(238, 18);
            this.label_Caption.Text = " Напряжения источников";
            // 
            // pBox_MaxMin
            // 
            this.pBox_MaxMin.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.pBox_MaxMin.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.pBox_MaxMin.Image = ((System.Drawing.Image)(resources.GetObject("pBox_MaxMin.Image")));
            this.pBox_MaxMin.Location = new System.Drawing.Point(427, 2);
            this.pBox_MaxMin.Name = "pBox_MaxMin";
            this.pBox_MaxMin.Size = new System.Drawing.Size(16, 16);
            this.pBox_MaxMin.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pBox_MaxMin.Click += new System.EventHandler(this.pBox_MaxMin_Click);
            // 
            // pictureBox_Close
            // 
            this.pictureBox_Close.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.pictureBox_Close.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.pictureBox_Close.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_Close.Image")));
            this.pictureBox_Close.Location = new System.Drawing.Point(449, 2);
            this.pictureBox_Close.Name = "pictureBox_Close";
            this.pictureBox_Close.Size = new System.Drawing.Size(16, 16);
            this.pictureBox_Close.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox_Close.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // imageList_MaxMin
            // 
            this.imageList_MaxMin.Images.Clear();
            this.imageList_MaxMin.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imageList_MaxMin.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            // 
            // BattForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.ControlBox = false;
            this.Controls.Add(this.panel_Batt);
            this.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "BattForm";
            this.Text = "BattForm";
            this.panel_Batt.ResumeLayout(false);
            this.panel_btn.ResumeLayout(false);
            this.ResumeLayout(false);

        }

       

        public BattForm()
        {
           
            InitializeComponent();
            
        }
        private int WinState;
        private Rectangle rc_panel_Batt;  // размеры панели до установки полноэкранного 

        public BattForm(Form tmp_parent, Rectangle ParentClientSize)
        {
            _parent = tmp_parent;
            InitializeComponent();
            this.Bounds = new Rectangle(0, 0, ParentClientSize.Width, ParentClientSize.Height);
            panel_Batt.Bounds = new Rectangle(0, 0, ParentClientSize.Width, ParentClientSize.Height);

            pictureBox_Close.BringToFront();
            pictureBox_Close.Bounds = new Rectangle(
                panel_Batt.ClientSize.Width - Resolution.SmallIconSize.Width - 2, 2,
                Resolution.SmallIconSize.Width, Resolution.SmallIconSize.Height);

            pBox_MaxMin.Bounds = new Rectangle(
                                pictureBox_Close.Left - Resolution.SmallIconSize.Width - 2, pictureBox_Close.Top,
                                Resolution.SmallIconSize.Width, Resolution.SmallIconSize.Height);

            panel_btn.Height = Resolution.SmallIconSize.Height + 4;
            label_Caption.Bounds = new Rectangle(0, 1, pBox_MaxMin.Left - 1, Resolution.SmallIconSize.Height);

            this.WindowState = FormWindowState.Normal;

            WinState = 0;
            pBox_MaxMin.Image = imageList_MaxMin.Images[WinState];

            dataGrid1.Dock = DockStyle.Fill;
            dataGrid1.Font = Resolution.TableFont ;
            // непередаваемый стиль колонки
            tableStyle = new DataGridTableStyle();
            // таблица, в которой данные ------------------------------------
            listTable = new System.Collections.ArrayList();


            bClosed = false;
            ReConstructTable();
            PrepareTable();
  

        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {            
            CloseBatt();
        }
        // скрывает окно интерфейса, но не закрывает (гасить преобразователь не нужно)
        public void PrevCloseBatt()
        {      
            this.Controls.Add(panel_Batt);
            bClosed = true;
        }

        // полностью закрывает окно интерфейса 
        public void CloseBatt()
        {
            PrevCloseBatt();
            // The form itself is never shown (its panel is), so it is given its window first:
            // Close raises Closing, which clears Form1's batt_form, only on a form that has one.
            if (!IsHandleCreated) CreateHandle();
            this.Close();
        }

   
        /// <summary>
        /// Первый вывод таблицы на экран
        /// </summary>
        public void PrepareTable()
        {
        
            listTable.Clear();
       
            for (int i = 0; i < 17; i++)
            {
                TBattParamToTable t = new TBattParamToTable(i);
                listTable.Add(t);
            }
            
            dataGrid1.DataSource = listTable;
            dataGrid1.Refresh();
        }

        /// <summary>
        /// Вывод очередного обновления в таблице
        /// </summary>
        public void UpdateTable()
        {
            for (int i = 0; i < 17; i++)
            {
                ((TBattParamToTable)(listTable[i])).UpdateTableValue();
            }
            dataGrid1.DataSource = listTable;
            dataGrid1.Refresh();
        }

        public void ReConstructTable()
        {
            dataGrid1.TableStyles.Clear();
          
            tableStyle.MappingName = "ArrayList";
           
            tableStyle.GridColumnStyles.Clear();
            //
            DataGridTextBoxColumn vlDgCol = new DataGridTextBoxColumn();
            vlDgCol.MappingName = "Name";
            vlDgCol.HeaderText = "Наименование";
            vlDgCol.Width = (dataGrid1.Width - 15) / 4-1 ;
            DataGridTextBoxColumn vlDgCol1 = new DataGridTextBoxColumn();
            vlDgCol1.MappingName = "Value";
            vlDgCol1.HeaderText = "Значение";
            vlDgCol1.Width = vlDgCol.Width;
                        
            tableStyle.GridColumnStyles.Add(vlDgCol);
            tableStyle.GridColumnStyles.Add(vlDgCol1);
            //
            vlDgCol1 = new DataGridTextBoxColumn();
            vlDgCol1.MappingName = "NORM_L_H";
            vlDgCol1.HeaderText = "Допуск";
            vlDgCol1.Width = (dataGrid1.Width - 15) / 4-1 ;
            tableStyle.GridColumnStyles.Add(vlDgCol1);
            //
            vlDgCol1 = new DataGridTextBoxColumn();
            vlDgCol1.MappingName = "NORM";
            vlDgCol1.HeaderText = "Состояние";
            vlDgCol1.Width = (dataGrid1.Width -15 ) / 4 - 1 ;
            tableStyle.GridColumnStyles.Add(vlDgCol1);

            this.dataGrid1.TableStyles.Add(tableStyle);

            dataGrid1.DataSource = null;
        }

        private void pBox_MaxMin_Click(object sender, EventArgs e)
        {
            if (WinState == 0)
            {

                rc_panel_Batt = panel_Batt.Bounds;
                Controls.Add(panel_Batt);
                // запомнили старые размеры
                panel_Batt.Dock = DockStyle.Fill;
                WindowState = FormWindowState.Maximized;
                WinState = 1;
                pBox_MaxMin.Image = imageList_MaxMin.Images[WinState];
                Show();
            }
            else
            {
                WinState = 0;
                Visible = false;
                WindowState = FormWindowState.Normal;
                pBox_MaxMin.Image = imageList_MaxMin.Images[WinState];
                _parent.Controls.Add(panel_Batt);
                panel_Batt.Dock = DockStyle.None;  // восстановление старых размеров
                panel_Batt.Bounds = rc_panel_Batt;
                panel_Batt.BringToFront();
            }
        }

        
       
    }
}
