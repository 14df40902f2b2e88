namespace Tool.Set
{
    partial class FrmSet
    {
        private System.ComponentModel.IContainer components = null;

        public FrmSet()
        {
            InitializeComponent();
            loadData();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.flow1 = new System.Windows.Forms.FlowLayoutPanel();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.flow2 = new System.Windows.Forms.FlowLayoutPanel();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.flow3 = new System.Windows.Forms.FlowLayoutPanel();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.flow4 = new System.Windows.Forms.FlowLayoutPanel();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.uC_SoluList1 = new Tool.Set.UC_SoluList();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton4 = new System.Windows.Forms.RadioButton();
            this.checkBox16 = new System.Windows.Forms.CheckBox();
            this.checkBox31 = new System.Windows.Forms.CheckBox();
            this.checkBox34 = new System.Windows.Forms.CheckBox();
            this.checkBox32 = new System.Windows.Forms.CheckBox();
            this.checkBox33 = new System.Windows.Forms.CheckBox();
            this.checkBox36 = new System.Windows.Forms.CheckBox();
            this.checkBox38 = new System.Windows.Forms.CheckBox();
            this.checkBox29 = new System.Windows.Forms.CheckBox();
            this.checkBox30 = new System.Windows.Forms.CheckBox();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox7 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox8 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox9 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox10 = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tb_ad_left = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tb_ad_top = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tb_ad_wd = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tb_ad_ht = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textBox11 = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.domainUpDown13 = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.domainUpDown14 = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.domainUpDown15 = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.numericUpDown111 = new System.Windows.Forms.NumericUpDown();
            this.label14 = new System.Windows.Forms.Label();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.lb_ai2_border_file = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.checkBox6 = new System.Windows.Forms.CheckBox();
            this.checkBox7 = new System.Windows.Forms.CheckBox();
            this.checkBox8 = new System.Windows.Forms.CheckBox();
            this.checkBox9 = new System.Windows.Forms.CheckBox();
            this.checkBox10 = new System.Windows.Forms.CheckBox();
            this.checkBox11 = new System.Windows.Forms.CheckBox();
            this.checkBox12 = new System.Windows.Forms.CheckBox();
            this.checkBox13 = new System.Windows.Forms.CheckBox();
            this.checkBox14 = new System.Windows.Forms.CheckBox();
            this.checkBox17 = new System.Windows.Forms.CheckBox();
            this.checkBox18 = new System.Windows.Forms.CheckBox();
            this.checkBox21 = new System.Windows.Forms.CheckBox();
            this.checkBox22 = new System.Windows.Forms.CheckBox();
            this.checkBox20 = new System.Windows.Forms.CheckBox();
            this.checkBox19 = new System.Windows.Forms.CheckBox();
            this.checkBox23 = new System.Windows.Forms.CheckBox();
            this.checkBox24 = new System.Windows.Forms.CheckBox();
            this.checkBox25 = new System.Windows.Forms.CheckBox();
            this.numericUpDown2 = new System.Windows.Forms.NumericUpDown();
            this.label16 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label17 = new System.Windows.Forms.Label();
            this.numericUpDown3 = new System.Windows.Forms.NumericUpDown();
            this.label18 = new System.Windows.Forms.Label();
            this.checkBox26 = new System.Windows.Forms.CheckBox();
            this.numericUpDown4 = new System.Windows.Forms.NumericUpDown();
            this.label19 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.domainUpDown3 = new System.Windows.Forms.NumericUpDown();
            this.label21 = new System.Windows.Forms.Label();
            this.domainUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.label22 = new System.Windows.Forms.Label();
            this.domainUpDown4 = new System.Windows.Forms.NumericUpDown();
            this.label23 = new System.Windows.Forms.Label();
            this.domainUpDown2 = new System.Windows.Forms.NumericUpDown();
            this.label24 = new System.Windows.Forms.Label();
            this.domainUpDown10 = new System.Windows.Forms.NumericUpDown();
            this.label25 = new System.Windows.Forms.Label();
            this.domainUpDown9 = new System.Windows.Forms.NumericUpDown();
            this.label26 = new System.Windows.Forms.Label();
            this.domainUpDown12 = new System.Windows.Forms.NumericUpDown();
            this.label27 = new System.Windows.Forms.Label();
            this.domainUpDown11 = new System.Windows.Forms.NumericUpDown();
            this.label28 = new System.Windows.Forms.Label();
            this.domainUpDown6 = new System.Windows.Forms.NumericUpDown();
            this.label29 = new System.Windows.Forms.Label();
            this.domainUpDown5 = new System.Windows.Forms.NumericUpDown();
            this.label30 = new System.Windows.Forms.Label();
            this.domainUpDown8 = new System.Windows.Forms.NumericUpDown();
            this.label31 = new System.Windows.Forms.Label();
            this.domainUpDown7 = new System.Windows.Forms.NumericUpDown();
            this.label32 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label33 = new System.Windows.Forms.Label();
            this.domainUpDown16 = new System.Windows.Forms.NumericUpDown();
            this.label34 = new System.Windows.Forms.Label();
            this.checkBox15 = new System.Windows.Forms.CheckBox();
            this.checkBox28 = new System.Windows.Forms.CheckBox();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.label35 = new System.Windows.Forms.Label();
            this.textBox6 = new System.Windows.Forms.TextBox();
            this.label36 = new System.Windows.Forms.Label();
            this.checkBox35 = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rb_gif2vd_mp4 = new System.Windows.Forms.RadioButton();
            this.rb_gif2vd_gif = new System.Windows.Forms.RadioButton();
            this.tb_gif_fps = new System.Windows.Forms.TextBox();
            this.label37 = new System.Windows.Forms.Label();
            this.tb_gif_framecount2 = new System.Windows.Forms.TextBox();
            this.label38 = new System.Windows.Forms.Label();
            this.tb_gif_colorcount2 = new System.Windows.Forms.TextBox();
            this.label39 = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.label40 = new System.Windows.Forms.Label();
            this.checkBox27 = new System.Windows.Forms.CheckBox();
            this.cb_qj_aipz = new System.Windows.Forms.CheckBox();
            this.cb_qj_tz = new System.Windows.Forms.CheckBox();
            this.cb_qj_fzh = new System.Windows.Forms.CheckBox();
            this.cb_qj_aikx = new System.Windows.Forms.CheckBox();
            this.cb_qj_card = new System.Windows.Forms.CheckBox();
            this.cb_qj_ar = new System.Windows.Forms.CheckBox();
            this.numericUpDown5 = new System.Windows.Forms.NumericUpDown();
            this.label41 = new System.Windows.Forms.Label();
            this.numericUpDown6 = new System.Windows.Forms.NumericUpDown();
            this.label42 = new System.Windows.Forms.Label();
            this.numericUpDown7 = new System.Windows.Forms.NumericUpDown();
            this.label43 = new System.Windows.Forms.Label();
            this.numericUpDown8 = new System.Windows.Forms.NumericUpDown();
            this.label44 = new System.Windows.Forms.Label();
            this.numericUpDown9 = new System.Windows.Forms.NumericUpDown();
            this.label45 = new System.Windows.Forms.Label();
            this.cb_qiniu_download_after_upload = new System.Windows.Forms.CheckBox();
            this.cb_qiniu_domain_enable = new System.Windows.Forms.CheckBox();
            this.tb_qiniu_domain_1 = new System.Windows.Forms.TextBox();
            this.label46 = new System.Windows.Forms.Label();
            this.tb_qiniu_domain_2 = new System.Windows.Forms.TextBox();
            this.label47 = new System.Windows.Forms.Label();
            this.tb_qiniu_domain_3 = new System.Windows.Forms.TextBox();
            this.label48 = new System.Windows.Forms.Label();
            this.tb_qiniu_domain_4 = new System.Windows.Forms.TextBox();
            this.label49 = new System.Windows.Forms.Label();
            this.tb_qiniu_domain_5 = new System.Windows.Forms.TextBox();
            this.label50 = new System.Windows.Forms.Label();
            this.tb_qiniu_domain_6 = new System.Windows.Forms.TextBox();
            this.label51 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Text = "横版界面类型 (ui.style: ui-type-hor)";
            this.groupBox1.Size = new System.Drawing.Size(330, 55);
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new System.Drawing.Point(10, 24);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Text = "0";
            this.groupBox1.Controls.Add(this.radioButton1);
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(110, 24);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Text = "1";
            this.groupBox1.Controls.Add(this.radioButton3);
            this.flow1.Controls.Add(this.groupBox1);
            // 
            // groupBox2
            // 
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Text = "竖版界面类型 (ui.style: ui-type-ver)";
            this.groupBox2.Size = new System.Drawing.Size(330, 55);
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(10, 24);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Text = "0";
            this.groupBox2.Controls.Add(this.radioButton2);
            this.radioButton4.AutoSize = true;
            this.radioButton4.Location = new System.Drawing.Point(110, 24);
            this.radioButton4.Name = "radioButton4";
            this.radioButton4.Text = "1";
            this.groupBox2.Controls.Add(this.radioButton4);
            this.flow1.Controls.Add(this.groupBox2);
            // 
            // checkBox16
            // 
            this.checkBox16.Name = "checkBox16";
            this.checkBox16.AutoSize = true;
            this.checkBox16.Text = "跳过风格选择 (skip.style.1)";
            this.flow1.Controls.Add(this.checkBox16);
            // 
            // checkBox31
            // 
            this.checkBox31.Name = "checkBox31";
            this.checkBox31.AutoSize = true;
            this.checkBox31.Text = "隐藏横版风格选择菜单标题";
            this.flow1.Controls.Add(this.checkBox31);
            // 
            // checkBox34
            // 
            this.checkBox34.Name = "checkBox34";
            this.checkBox34.AutoSize = true;
            this.checkBox34.Text = "隐藏风格菜单";
            this.flow1.Controls.Add(this.checkBox34);
            // 
            // checkBox32
            // 
            this.checkBox32.Name = "checkBox32";
            this.checkBox32.AutoSize = true;
            this.checkBox32.Text = "隐藏签名页左侧面板";
            this.flow1.Controls.Add(this.checkBox32);
            // 
            // checkBox33
            // 
            this.checkBox33.Name = "checkBox33";
            this.checkBox33.AutoSize = true;
            this.checkBox33.Text = "隐藏签名页右侧面板";
            this.flow1.Controls.Add(this.checkBox33);
            // 
            // checkBox36
            // 
            this.checkBox36.Name = "checkBox36";
            this.checkBox36.AutoSize = true;
            this.checkBox36.Text = "跳过照片编辑";
            this.flow1.Controls.Add(this.checkBox36);
            // 
            // checkBox38
            // 
            this.checkBox38.Name = "checkBox38";
            this.checkBox38.AutoSize = true;
            this.checkBox38.Text = "AI 结果多选一";
            this.flow1.Controls.Add(this.checkBox38);
            // 
            // checkBox29
            // 
            this.checkBox29.Name = "checkBox29";
            this.checkBox29.AutoSize = true;
            this.checkBox29.Text = "AR 视频在服务端生成";
            this.flow1.Controls.Add(this.checkBox29);
            // 
            // checkBox30
            // 
            this.checkBox30.Name = "checkBox30";
            this.checkBox30.AutoSize = true;
            this.checkBox30.Text = "在线二维码";
            this.flow1.Controls.Add(this.checkBox30);
            this.label1.AutoSize = true;
            this.label1.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label1.Name = "label1";
            this.label1.Text = "风格选择左侧菜单字体";
            this.flow1.Controls.Add(this.label1);
            // 
            // textBox4
            // 
            this.textBox4.Name = "textBox4";
            this.textBox4.Size = new System.Drawing.Size(200, 25);
            this.flow1.Controls.Add(this.textBox4);
            this.label2.AutoSize = true;
            this.label2.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label2.Name = "label2";
            this.label2.Text = "开始按钮 左";
            this.flow1.Controls.Add(this.label2);
            // 
            // textBox7
            // 
            this.textBox7.Name = "textBox7";
            this.textBox7.Size = new System.Drawing.Size(80, 25);
            this.flow1.Controls.Add(this.textBox7);
            this.label3.AutoSize = true;
            this.label3.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label3.Name = "label3";
            this.label3.Text = "开始按钮 上";
            this.flow1.Controls.Add(this.label3);
            // 
            // textBox8
            // 
            this.textBox8.Name = "textBox8";
            this.textBox8.Size = new System.Drawing.Size(80, 25);
            this.flow1.Controls.Add(this.textBox8);
            this.label4.AutoSize = true;
            this.label4.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label4.Name = "label4";
            this.label4.Text = "开始按钮 宽";
            this.flow1.Controls.Add(this.label4);
            // 
            // textBox9
            // 
            this.textBox9.Name = "textBox9";
            this.textBox9.Size = new System.Drawing.Size(80, 25);
            this.flow1.Controls.Add(this.textBox9);
            this.label5.AutoSize = true;
            this.label5.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label5.Name = "label5";
            this.label5.Text = "开始按钮 高";
            this.flow1.Controls.Add(this.label5);
            // 
            // textBox10
            // 
            this.textBox10.Name = "textBox10";
            this.textBox10.Size = new System.Drawing.Size(80, 25);
            this.flow1.Controls.Add(this.textBox10);
            this.label6.AutoSize = true;
            this.label6.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label6.Name = "label6";
            this.label6.Text = "广告 左";
            this.flow1.Controls.Add(this.label6);
            // 
            // tb_ad_left
            // 
            this.tb_ad_left.Name = "tb_ad_left";
            this.tb_ad_left.Size = new System.Drawing.Size(80, 25);
            this.flow1.Controls.Add(this.tb_ad_left);
            this.label7.AutoSize = true;
            this.label7.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label7.Name = "label7";
            this.label7.Text = "广告 上";
            this.flow1.Controls.Add(this.label7);
            // 
            // tb_ad_top
            // 
            this.tb_ad_top.Name = "tb_ad_top";
            this.tb_ad_top.Size = new System.Drawing.Size(80, 25);
            this.flow1.Controls.Add(this.tb_ad_top);
            this.label8.AutoSize = true;
            this.label8.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label8.Name = "label8";
            this.label8.Text = "广告 宽";
            this.flow1.Controls.Add(this.label8);
            // 
            // tb_ad_wd
            // 
            this.tb_ad_wd.Name = "tb_ad_wd";
            this.tb_ad_wd.Size = new System.Drawing.Size(80, 25);
            this.flow1.Controls.Add(this.tb_ad_wd);
            this.label9.AutoSize = true;
            this.label9.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label9.Name = "label9";
            this.label9.Text = "广告 高";
            this.flow1.Controls.Add(this.label9);
            // 
            // tb_ad_ht
            // 
            this.tb_ad_ht.Name = "tb_ad_ht";
            this.tb_ad_ht.Size = new System.Drawing.Size(80, 25);
            this.flow1.Controls.Add(this.tb_ad_ht);
            this.label10.AutoSize = true;
            this.label10.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label10.Name = "label10";
            this.label10.Text = "AI 查询次数上限";
            this.flow1.Controls.Add(this.label10);
            // 
            // textBox11
            // 
            this.textBox11.Name = "textBox11";
            this.textBox11.Size = new System.Drawing.Size(80, 25);
            this.flow1.Controls.Add(this.textBox11);
            this.label11.AutoSize = true;
            this.label11.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label11.Name = "label11";
            this.label11.Text = "解码次数 (decode-times)";
            this.flow1.Controls.Add(this.label11);
            // 
            // domainUpDown13
            // 
            this.domainUpDown13.Name = "domainUpDown13";
            this.domainUpDown13.Minimum = new decimal(1);
            this.domainUpDown13.Maximum = new decimal(10);
            this.domainUpDown13.Value = new decimal(1);
            this.domainUpDown13.Size = new System.Drawing.Size(100, 25);
            this.flow1.Controls.Add(this.domainUpDown13);
            this.label12.AutoSize = true;
            this.label12.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label12.Name = "label12";
            this.label12.Text = "边框选择数量";
            this.flow1.Controls.Add(this.label12);
            // 
            // domainUpDown14
            // 
            this.domainUpDown14.Name = "domainUpDown14";
            this.domainUpDown14.Minimum = new decimal(1);
            this.domainUpDown14.Maximum = new decimal(10);
            this.domainUpDown14.Value = new decimal(2);
            this.domainUpDown14.Size = new System.Drawing.Size(100, 25);
            this.flow1.Controls.Add(this.domainUpDown14);
            this.label13.AutoSize = true;
            this.label13.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label13.Name = "label13";
            this.label13.Text = "人脸选择数量";
            this.flow1.Controls.Add(this.label13);
            // 
            // domainUpDown15
            // 
            this.domainUpDown15.Name = "domainUpDown15";
            this.domainUpDown15.Minimum = new decimal(1);
            this.domainUpDown15.Maximum = new decimal(10);
            this.domainUpDown15.Value = new decimal(3);
            this.domainUpDown15.Size = new System.Drawing.Size(100, 25);
            this.flow1.Controls.Add(this.domainUpDown15);
            this.label14.AutoSize = true;
            this.label14.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label14.Name = "label14";
            this.label14.Text = "AIGC 等待 (aigc-q, 秒)";
            this.flow1.Controls.Add(this.label14);
            // 
            // numericUpDown111
            // 
            this.numericUpDown111.Name = "numericUpDown111";
            this.numericUpDown111.Minimum = new decimal(1);
            this.numericUpDown111.Maximum = new decimal(100000);
            this.numericUpDown111.Value = new decimal(1);
            this.numericUpDown111.Size = new System.Drawing.Size(100, 25);
            this.flow1.Controls.Add(this.numericUpDown111);
            this.label15.AutoSize = true;
            this.label15.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label15.Name = "label15";
            this.label15.Text = "AI2 最终边框强制添加";
            this.flow1.Controls.Add(this.label15);
            // 
            // comboBox2
            // 
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.Items.AddRange(new object[] { "0 - 不添加", "1 - 使用合成配置的边框", "2 - 使用全局边框" });
            this.comboBox2.Size = new System.Drawing.Size(200, 25);
            this.flow1.Controls.Add(this.comboBox2);
            // 
            // lb_ai2_border_file
            // 
            this.lb_ai2_border_file.Name = "lb_ai2_border_file";
            this.lb_ai2_border_file.AutoSize = true;
            this.lb_ai2_border_file.Text = "全局边框: ..\\cache-cfg\\ai2.border.png";
            this.lb_ai2_border_file.Visible = false;
            this.flow1.Controls.Add(this.lb_ai2_border_file);
            // 
            // checkBox1
            // 
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.AutoSize = true;
            this.checkBox1.Text = "AI 照片 动画";
            this.flow2.Controls.Add(this.checkBox1);
            // 
            // checkBox2
            // 
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.AutoSize = true;
            this.checkBox2.Text = "AI 照片 白底";
            this.flow2.Controls.Add(this.checkBox2);
            // 
            // checkBox3
            // 
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.AutoSize = true;
            this.checkBox3.Text = "贴纸 动画";
            this.flow2.Controls.Add(this.checkBox3);
            // 
            // checkBox4
            // 
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.AutoSize = true;
            this.checkBox4.Text = "贴纸 白底";
            this.flow2.Controls.Add(this.checkBox4);
            // 
            // checkBox5
            // 
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.AutoSize = true;
            this.checkBox5.Text = "变形图 动画";
            this.flow2.Controls.Add(this.checkBox5);
            // 
            // checkBox6
            // 
            this.checkBox6.Name = "checkBox6";
            this.checkBox6.AutoSize = true;
            this.checkBox6.Text = "变形图 白底";
            this.flow2.Controls.Add(this.checkBox6);
            // 
            // checkBox7
            // 
            this.checkBox7.Name = "checkBox7";
            this.checkBox7.AutoSize = true;
            this.checkBox7.Text = "服装换 动画";
            this.flow2.Controls.Add(this.checkBox7);
            // 
            // checkBox8
            // 
            this.checkBox8.Name = "checkBox8";
            this.checkBox8.AutoSize = true;
            this.checkBox8.Text = "服装换 白底";
            this.flow2.Controls.Add(this.checkBox8);
            // 
            // checkBox9
            // 
            this.checkBox9.Name = "checkBox9";
            this.checkBox9.AutoSize = true;
            this.checkBox9.Text = "AI 抠像 动画";
            this.flow2.Controls.Add(this.checkBox9);
            // 
            // checkBox10
            // 
            this.checkBox10.Name = "checkBox10";
            this.checkBox10.AutoSize = true;
            this.checkBox10.Text = "AI 抠像 白底";
            this.flow2.Controls.Add(this.checkBox10);
            // 
            // checkBox11
            // 
            this.checkBox11.Name = "checkBox11";
            this.checkBox11.AutoSize = true;
            this.checkBox11.Text = "卡片 动画";
            this.flow2.Controls.Add(this.checkBox11);
            // 
            // checkBox12
            // 
            this.checkBox12.Name = "checkBox12";
            this.checkBox12.AutoSize = true;
            this.checkBox12.Text = "卡片 白底";
            this.flow2.Controls.Add(this.checkBox12);
            // 
            // checkBox13
            // 
            this.checkBox13.Name = "checkBox13";
            this.checkBox13.AutoSize = true;
            this.checkBox13.Text = "AR 动画";
            this.flow2.Controls.Add(this.checkBox13);
            // 
            // checkBox14
            // 
            this.checkBox14.Name = "checkBox14";
            this.checkBox14.AutoSize = true;
            this.checkBox14.Text = "AR 白底";
            this.flow2.Controls.Add(this.checkBox14);
            // 
            // checkBox17
            // 
            this.checkBox17.Name = "checkBox17";
            this.checkBox17.AutoSize = true;
            this.checkBox17.Text = "白边适用类型 1";
            this.flow2.Controls.Add(this.checkBox17);
            // 
            // checkBox18
            // 
            this.checkBox18.Name = "checkBox18";
            this.checkBox18.AutoSize = true;
            this.checkBox18.Text = "白边适用类型 2";
            this.flow2.Controls.Add(this.checkBox18);
            // 
            // checkBox21
            // 
            this.checkBox21.Name = "checkBox21";
            this.checkBox21.AutoSize = true;
            this.checkBox21.Text = "白边适用类型 4";
            this.flow2.Controls.Add(this.checkBox21);
            // 
            // checkBox22
            // 
            this.checkBox22.Name = "checkBox22";
            this.checkBox22.AutoSize = true;
            this.checkBox22.Text = "白边适用类型 5";
            this.flow2.Controls.Add(this.checkBox22);
            // 
            // checkBox20
            // 
            this.checkBox20.Name = "checkBox20";
            this.checkBox20.AutoSize = true;
            this.checkBox20.Text = "白边适用类型 6";
            this.flow2.Controls.Add(this.checkBox20);
            // 
            // checkBox19
            // 
            this.checkBox19.Name = "checkBox19";
            this.checkBox19.AutoSize = true;
            this.checkBox19.Text = "白边适用类型 7";
            this.flow2.Controls.Add(this.checkBox19);
            // 
            // checkBox23
            // 
            this.checkBox23.Name = "checkBox23";
            this.checkBox23.AutoSize = true;
            this.checkBox23.Text = "边框处理类型 0";
            this.flow2.Controls.Add(this.checkBox23);
            // 
            // checkBox24
            // 
            this.checkBox24.Name = "checkBox24";
            this.checkBox24.AutoSize = true;
            this.checkBox24.Text = "边框处理类型 1";
            this.flow2.Controls.Add(this.checkBox24);
            // 
            // checkBox25
            // 
            this.checkBox25.Name = "checkBox25";
            this.checkBox25.AutoSize = true;
            this.checkBox25.Text = "边框处理类型 2";
            this.flow2.Controls.Add(this.checkBox25);
            this.label16.AutoSize = true;
            this.label16.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label16.Name = "label16";
            this.label16.Text = "整体外扩像素范围";
            this.flow2.Controls.Add(this.label16);
            // 
            // numericUpDown2
            // 
            this.numericUpDown2.Name = "numericUpDown2";
            this.numericUpDown2.Minimum = new decimal(0);
            this.numericUpDown2.Maximum = new decimal(10000);
            this.numericUpDown2.Value = new decimal(0);
            this.numericUpDown2.Size = new System.Drawing.Size(100, 25);
            this.flow2.Controls.Add(this.numericUpDown2);
            this.label17.AutoSize = true;
            this.label17.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label17.Name = "label17";
            this.label17.Text = "白边颜色";
            this.flow2.Controls.Add(this.label17);
            // 
            // panel3
            // 
            this.panel3.Name = "panel3";
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Size = new System.Drawing.Size(100, 25);
            this.flow2.Controls.Add(this.panel3);
            this.label18.AutoSize = true;
            this.label18.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label18.Name = "label18";
            this.label18.Text = "白边像素宽度";
            this.flow2.Controls.Add(this.label18);
            // 
            // numericUpDown3
            // 
            this.numericUpDown3.Name = "numericUpDown3";
            this.numericUpDown3.Minimum = new decimal(0);
            this.numericUpDown3.Maximum = new decimal(10000);
            this.numericUpDown3.Value = new decimal(0);
            this.numericUpDown3.Size = new System.Drawing.Size(100, 25);
            this.flow2.Controls.Add(this.numericUpDown3);
            // 
            // checkBox26
            // 
            this.checkBox26.Name = "checkBox26";
            this.checkBox26.AutoSize = true;
            this.checkBox26.Text = "最外边使用平滑处理";
            this.flow2.Controls.Add(this.checkBox26);
            this.label19.AutoSize = true;
            this.label19.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label19.Name = "label19";
            this.label19.Text = "最外边平滑像素度";
            this.flow2.Controls.Add(this.label19);
            // 
            // numericUpDown4
            // 
            this.numericUpDown4.Name = "numericUpDown4";
            this.numericUpDown4.Minimum = new decimal(0);
            this.numericUpDown4.Maximum = new decimal(10000);
            this.numericUpDown4.Value = new decimal(0);
            this.numericUpDown4.Size = new System.Drawing.Size(100, 25);
            this.flow2.Controls.Add(this.numericUpDown4);
            this.label20.AutoSize = true;
            this.label20.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label20.Name = "label20";
            this.label20.Text = "证件字体 (card.font)";
            this.flow3.Controls.Add(this.label20);
            // 
            // textBox1
            // 
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(200, 25);
            this.flow3.Controls.Add(this.textBox1);
            this.label21.AutoSize = true;
            this.label21.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label21.Name = "label21";
            this.label21.Text = "输入文字 X";
            this.flow3.Controls.Add(this.label21);
            // 
            // domainUpDown3
            // 
            this.domainUpDown3.Name = "domainUpDown3";
            this.domainUpDown3.Minimum = new decimal(-10000);
            this.domainUpDown3.Maximum = new decimal(10000);
            this.domainUpDown3.Value = new decimal(0);
            this.domainUpDown3.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown3);
            this.label22.AutoSize = true;
            this.label22.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label22.Name = "label22";
            this.label22.Text = "输入文字 Y";
            this.flow3.Controls.Add(this.label22);
            // 
            // domainUpDown1
            // 
            this.domainUpDown1.Name = "domainUpDown1";
            this.domainUpDown1.Minimum = new decimal(-10000);
            this.domainUpDown1.Maximum = new decimal(10000);
            this.domainUpDown1.Value = new decimal(0);
            this.domainUpDown1.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown1);
            this.label23.AutoSize = true;
            this.label23.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label23.Name = "label23";
            this.label23.Text = "输入文字 宽";
            this.flow3.Controls.Add(this.label23);
            // 
            // domainUpDown4
            // 
            this.domainUpDown4.Name = "domainUpDown4";
            this.domainUpDown4.Minimum = new decimal(-10000);
            this.domainUpDown4.Maximum = new decimal(10000);
            this.domainUpDown4.Value = new decimal(0);
            this.domainUpDown4.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown4);
            this.label24.AutoSize = true;
            this.label24.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label24.Name = "label24";
            this.label24.Text = "输入文字 高";
            this.flow3.Controls.Add(this.label24);
            // 
            // domainUpDown2
            // 
            this.domainUpDown2.Name = "domainUpDown2";
            this.domainUpDown2.Minimum = new decimal(-10000);
            this.domainUpDown2.Maximum = new decimal(10000);
            this.domainUpDown2.Value = new decimal(0);
            this.domainUpDown2.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown2);
            this.label25.AutoSize = true;
            this.label25.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label25.Name = "label25";
            this.label25.Text = "文字 X";
            this.flow3.Controls.Add(this.label25);
            // 
            // domainUpDown10
            // 
            this.domainUpDown10.Name = "domainUpDown10";
            this.domainUpDown10.Minimum = new decimal(-10000);
            this.domainUpDown10.Maximum = new decimal(10000);
            this.domainUpDown10.Value = new decimal(0);
            this.domainUpDown10.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown10);
            this.label26.AutoSize = true;
            this.label26.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label26.Name = "label26";
            this.label26.Text = "文字 Y";
            this.flow3.Controls.Add(this.label26);
            // 
            // domainUpDown9
            // 
            this.domainUpDown9.Name = "domainUpDown9";
            this.domainUpDown9.Minimum = new decimal(-10000);
            this.domainUpDown9.Maximum = new decimal(10000);
            this.domainUpDown9.Value = new decimal(0);
            this.domainUpDown9.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown9);
            this.label27.AutoSize = true;
            this.label27.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label27.Name = "label27";
            this.label27.Text = "文字 宽";
            this.flow3.Controls.Add(this.label27);
            // 
            // domainUpDown12
            // 
            this.domainUpDown12.Name = "domainUpDown12";
            this.domainUpDown12.Minimum = new decimal(-10000);
            this.domainUpDown12.Maximum = new decimal(10000);
            this.domainUpDown12.Value = new decimal(0);
            this.domainUpDown12.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown12);
            this.label28.AutoSize = true;
            this.label28.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label28.Name = "label28";
            this.label28.Text = "文字 高";
            this.flow3.Controls.Add(this.label28);
            // 
            // domainUpDown11
            // 
            this.domainUpDown11.Name = "domainUpDown11";
            this.domainUpDown11.Minimum = new decimal(-10000);
            this.domainUpDown11.Maximum = new decimal(10000);
            this.domainUpDown11.Value = new decimal(0);
            this.domainUpDown11.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown11);
            this.label29.AutoSize = true;
            this.label29.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label29.Name = "label29";
            this.label29.Text = "选择文字 X";
            this.flow3.Controls.Add(this.label29);
            // 
            // domainUpDown6
            // 
            this.domainUpDown6.Name = "domainUpDown6";
            this.domainUpDown6.Minimum = new decimal(-10000);
            this.domainUpDown6.Maximum = new decimal(10000);
            this.domainUpDown6.Value = new decimal(0);
            this.domainUpDown6.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown6);
            this.label30.AutoSize = true;
            this.label30.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label30.Name = "label30";
            this.label30.Text = "选择文字 Y";
            this.flow3.Controls.Add(this.label30);
            // 
            // domainUpDown5
            // 
            this.domainUpDown5.Name = "domainUpDown5";
            this.domainUpDown5.Minimum = new decimal(-10000);
            this.domainUpDown5.Maximum = new decimal(10000);
            this.domainUpDown5.Value = new decimal(0);
            this.domainUpDown5.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown5);
            this.label31.AutoSize = true;
            this.label31.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label31.Name = "label31";
            this.label31.Text = "选择文字 宽";
            this.flow3.Controls.Add(this.label31);
            // 
            // domainUpDown8
            // 
            this.domainUpDown8.Name = "domainUpDown8";
            this.domainUpDown8.Minimum = new decimal(-10000);
            this.domainUpDown8.Maximum = new decimal(10000);
            this.domainUpDown8.Value = new decimal(0);
            this.domainUpDown8.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown8);
            this.label32.AutoSize = true;
            this.label32.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label32.Name = "label32";
            this.label32.Text = "选择文字 高";
            this.flow3.Controls.Add(this.label32);
            // 
            // domainUpDown7
            // 
            this.domainUpDown7.Name = "domainUpDown7";
            this.domainUpDown7.Minimum = new decimal(-10000);
            this.domainUpDown7.Maximum = new decimal(10000);
            this.domainUpDown7.Value = new decimal(0);
            this.domainUpDown7.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown7);
            this.label33.AutoSize = true;
            this.label33.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label33.Name = "label33";
            this.label33.Text = "视频编码 preset";
            this.flow3.Controls.Add(this.label33);
            // 
            // comboBox1
            // 
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Items.AddRange(new object[] { "ultrafast", "superfast", "veryfast", "faster", "fast", "medium", "slow", "slower", "veryslow" });
            this.comboBox1.Size = new System.Drawing.Size(200, 25);
            this.flow3.Controls.Add(this.comboBox1);
            this.label34.AutoSize = true;
            this.label34.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label34.Name = "label34";
            this.label34.Text = "视频编码 crf";
            this.flow3.Controls.Add(this.label34);
            // 
            // domainUpDown16
            // 
            this.domainUpDown16.Name = "domainUpDown16";
            this.domainUpDown16.Minimum = new decimal(0);
            this.domainUpDown16.Maximum = new decimal(51);
            this.domainUpDown16.Value = new decimal(18);
            this.domainUpDown16.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.domainUpDown16);
            // 
            // checkBox15
            // 
            this.checkBox15.Name = "checkBox15";
            this.checkBox15.AutoSize = true;
            this.checkBox15.Text = "视频保留声音";
            this.flow3.Controls.Add(this.checkBox15);
            // 
            // checkBox28
            // 
            this.checkBox28.Name = "checkBox28";
            this.checkBox28.AutoSize = true;
            this.checkBox28.Text = "视频使用遮罩";
            this.flow3.Controls.Add(this.checkBox28);
            this.label35.AutoSize = true;
            this.label35.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label35.Name = "label35";
            this.label35.Text = "录像照片比例";
            this.flow3.Controls.Add(this.label35);
            // 
            // textBox3
            // 
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new System.Drawing.Size(80, 25);
            this.flow3.Controls.Add(this.textBox3);
            this.label36.AutoSize = true;
            this.label36.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label36.Name = "label36";
            this.label36.Text = "AR 视频输出帧率";
            this.flow3.Controls.Add(this.label36);
            // 
            // textBox6
            // 
            this.textBox6.Name = "textBox6";
            this.textBox6.Size = new System.Drawing.Size(80, 25);
            this.flow3.Controls.Add(this.textBox6);
            // 
            // checkBox35
            // 
            this.checkBox35.Name = "checkBox35";
            this.checkBox35.AutoSize = true;
            this.checkBox35.Text = "模板 GIF 转视频";
            this.flow3.Controls.Add(this.checkBox35);
            // 
            // groupBox3
            // 
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Text = "GIF 转视频格式";
            this.groupBox3.Size = new System.Drawing.Size(330, 55);
            this.rb_gif2vd_mp4.AutoSize = true;
            this.rb_gif2vd_mp4.Location = new System.Drawing.Point(10, 24);
            this.rb_gif2vd_mp4.Name = "rb_gif2vd_mp4";
            this.rb_gif2vd_mp4.Text = "mp4";
            this.groupBox3.Controls.Add(this.rb_gif2vd_mp4);
            this.rb_gif2vd_gif.AutoSize = true;
            this.rb_gif2vd_gif.Location = new System.Drawing.Point(110, 24);
            this.rb_gif2vd_gif.Name = "rb_gif2vd_gif";
            this.rb_gif2vd_gif.Text = "gif";
            this.groupBox3.Controls.Add(this.rb_gif2vd_gif);
            this.flow3.Controls.Add(this.groupBox3);
            this.label37.AutoSize = true;
            this.label37.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label37.Name = "label37";
            this.label37.Text = "GIF 输出分辨率";
            this.flow3.Controls.Add(this.label37);
            // 
            // tb_gif_fps
            // 
            this.tb_gif_fps.Name = "tb_gif_fps";
            this.tb_gif_fps.Size = new System.Drawing.Size(80, 25);
            this.flow3.Controls.Add(this.tb_gif_fps);
            this.label38.AutoSize = true;
            this.label38.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label38.Name = "label38";
            this.label38.Text = "GIF 输出帧率";
            this.flow3.Controls.Add(this.label38);
            // 
            // tb_gif_framecount2
            // 
            this.tb_gif_framecount2.Name = "tb_gif_framecount2";
            this.tb_gif_framecount2.Size = new System.Drawing.Size(80, 25);
            this.flow3.Controls.Add(this.tb_gif_framecount2);
            this.label39.AutoSize = true;
            this.label39.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label39.Name = "label39";
            this.label39.Text = "GIF 输出颜色数";
            this.flow3.Controls.Add(this.label39);
            // 
            // tb_gif_colorcount2
            // 
            this.tb_gif_colorcount2.Name = "tb_gif_colorcount2";
            this.tb_gif_colorcount2.Size = new System.Drawing.Size(80, 25);
            this.flow3.Controls.Add(this.tb_gif_colorcount2);
            this.label40.AutoSize = true;
            this.label40.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label40.Name = "label40";
            this.label40.Text = "贴纸安全区";
            this.flow3.Controls.Add(this.label40);
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Minimum = new decimal(0);
            this.numericUpDown1.Maximum = new decimal(10000);
            this.numericUpDown1.Value = new decimal(0);
            this.numericUpDown1.Size = new System.Drawing.Size(100, 25);
            this.flow3.Controls.Add(this.numericUpDown1);
            // 
            // checkBox27
            // 
            this.checkBox27.Name = "checkBox27";
            this.checkBox27.AutoSize = true;
            this.checkBox27.Text = "启用贴纸安全区";
            this.flow3.Controls.Add(this.checkBox27);
            // 
            // cb_qj_aipz
            // 
            this.cb_qj_aipz.Name = "cb_qj_aipz";
            this.cb_qj_aipz.AutoSize = true;
            this.cb_qj_aipz.Text = "前景操作: AI 拍照";
            this.flow3.Controls.Add(this.cb_qj_aipz);
            // 
            // cb_qj_tz
            // 
            this.cb_qj_tz.Name = "cb_qj_tz";
            this.cb_qj_tz.AutoSize = true;
            this.cb_qj_tz.Text = "前景操作: 贴纸";
            this.flow3.Controls.Add(this.cb_qj_tz);
            // 
            // cb_qj_fzh
            // 
            this.cb_qj_fzh.Name = "cb_qj_fzh";
            this.cb_qj_fzh.AutoSize = true;
            this.cb_qj_fzh.Text = "前景操作: 服装换";
            this.flow3.Controls.Add(this.cb_qj_fzh);
            // 
            // cb_qj_aikx
            // 
            this.cb_qj_aikx.Name = "cb_qj_aikx";
            this.cb_qj_aikx.AutoSize = true;
            this.cb_qj_aikx.Text = "前景操作: AI 抠像";
            this.flow3.Controls.Add(this.cb_qj_aikx);
            // 
            // cb_qj_card
            // 
            this.cb_qj_card.Name = "cb_qj_card";
            this.cb_qj_card.AutoSize = true;
            this.cb_qj_card.Text = "前景操作: 卡片";
            this.flow3.Controls.Add(this.cb_qj_card);
            // 
            // cb_qj_ar
            // 
            this.cb_qj_ar.Name = "cb_qj_ar";
            this.cb_qj_ar.AutoSize = true;
            this.cb_qj_ar.Text = "前景操作: AR";
            this.flow3.Controls.Add(this.cb_qj_ar);
            this.label41.AutoSize = true;
            this.label41.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label41.Name = "label41";
            this.label41.Text = "网络超时 (秒)";
            this.flow4.Controls.Add(this.label41);
            // 
            // numericUpDown5
            // 
            this.numericUpDown5.Name = "numericUpDown5";
            this.numericUpDown5.Minimum = new decimal(1);
            this.numericUpDown5.Maximum = new decimal(3600);
            this.numericUpDown5.Value = new decimal(10);
            this.numericUpDown5.Size = new System.Drawing.Size(100, 25);
            this.flow4.Controls.Add(this.numericUpDown5);
            this.label42.AutoSize = true;
            this.label42.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label42.Name = "label42";
            this.label42.Text = "七牛上传超时下限 (秒)";
            this.flow4.Controls.Add(this.label42);
            // 
            // numericUpDown6
            // 
            this.numericUpDown6.Name = "numericUpDown6";
            this.numericUpDown6.Minimum = new decimal(1);
            this.numericUpDown6.Maximum = new decimal(3600);
            this.numericUpDown6.Value = new decimal(30);
            this.numericUpDown6.Size = new System.Drawing.Size(100, 25);
            this.flow4.Controls.Add(this.numericUpDown6);
            this.label43.AutoSize = true;
            this.label43.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label43.Name = "label43";
            this.label43.Text = "七牛上传超时上限 (秒)";
            this.flow4.Controls.Add(this.label43);
            // 
            // numericUpDown7
            // 
            this.numericUpDown7.Name = "numericUpDown7";
            this.numericUpDown7.Minimum = new decimal(1);
            this.numericUpDown7.Maximum = new decimal(3600);
            this.numericUpDown7.Value = new decimal(300);
            this.numericUpDown7.Size = new System.Drawing.Size(100, 25);
            this.flow4.Controls.Add(this.numericUpDown7);
            this.label44.AutoSize = true;
            this.label44.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label44.Name = "label44";
            this.label44.Text = "平台接口超时 (秒)";
            this.flow4.Controls.Add(this.label44);
            // 
            // numericUpDown8
            // 
            this.numericUpDown8.Name = "numericUpDown8";
            this.numericUpDown8.Minimum = new decimal(1);
            this.numericUpDown8.Maximum = new decimal(3600);
            this.numericUpDown8.Value = new decimal(10);
            this.numericUpDown8.Size = new System.Drawing.Size(100, 25);
            this.flow4.Controls.Add(this.numericUpDown8);
            this.label45.AutoSize = true;
            this.label45.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label45.Name = "label45";
            this.label45.Text = "下载超时 (秒)";
            this.flow4.Controls.Add(this.label45);
            // 
            // numericUpDown9
            // 
            this.numericUpDown9.Name = "numericUpDown9";
            this.numericUpDown9.Minimum = new decimal(1);
            this.numericUpDown9.Maximum = new decimal(3600);
            this.numericUpDown9.Value = new decimal(60);
            this.numericUpDown9.Size = new System.Drawing.Size(100, 25);
            this.flow4.Controls.Add(this.numericUpDown9);
            // 
            // cb_qiniu_download_after_upload
            // 
            this.cb_qiniu_download_after_upload.Name = "cb_qiniu_download_after_upload";
            this.cb_qiniu_download_after_upload.AutoSize = true;
            this.cb_qiniu_download_after_upload.Text = "七牛上传后下载缓存";
            this.flow4.Controls.Add(this.cb_qiniu_download_after_upload);
            // 
            // cb_qiniu_domain_enable
            // 
            this.cb_qiniu_domain_enable.Name = "cb_qiniu_domain_enable";
            this.cb_qiniu_domain_enable.AutoSize = true;
            this.cb_qiniu_domain_enable.Text = "使用指定七牛域名";
            this.flow4.Controls.Add(this.cb_qiniu_domain_enable);
            this.label46.AutoSize = true;
            this.label46.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label46.Name = "label46";
            this.label46.Text = "RsHost";
            this.flow4.Controls.Add(this.label46);
            // 
            // tb_qiniu_domain_1
            // 
            this.tb_qiniu_domain_1.Name = "tb_qiniu_domain_1";
            this.tb_qiniu_domain_1.Size = new System.Drawing.Size(260, 25);
            this.flow4.Controls.Add(this.tb_qiniu_domain_1);
            this.label47.AutoSize = true;
            this.label47.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label47.Name = "label47";
            this.label47.Text = "RsfHost";
            this.flow4.Controls.Add(this.label47);
            // 
            // tb_qiniu_domain_2
            // 
            this.tb_qiniu_domain_2.Name = "tb_qiniu_domain_2";
            this.tb_qiniu_domain_2.Size = new System.Drawing.Size(260, 25);
            this.flow4.Controls.Add(this.tb_qiniu_domain_2);
            this.label48.AutoSize = true;
            this.label48.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label48.Name = "label48";
            this.label48.Text = "ApiHost";
            this.flow4.Controls.Add(this.label48);
            // 
            // tb_qiniu_domain_3
            // 
            this.tb_qiniu_domain_3.Name = "tb_qiniu_domain_3";
            this.tb_qiniu_domain_3.Size = new System.Drawing.Size(260, 25);
            this.flow4.Controls.Add(this.tb_qiniu_domain_3);
            this.label49.AutoSize = true;
            this.label49.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label49.Name = "label49";
            this.label49.Text = "IovipHost";
            this.flow4.Controls.Add(this.label49);
            // 
            // tb_qiniu_domain_4
            // 
            this.tb_qiniu_domain_4.Name = "tb_qiniu_domain_4";
            this.tb_qiniu_domain_4.Size = new System.Drawing.Size(260, 25);
            this.flow4.Controls.Add(this.tb_qiniu_domain_4);
            this.label50.AutoSize = true;
            this.label50.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label50.Name = "label50";
            this.label50.Text = "SrcUpHosts";
            this.flow4.Controls.Add(this.label50);
            // 
            // tb_qiniu_domain_5
            // 
            this.tb_qiniu_domain_5.Name = "tb_qiniu_domain_5";
            this.tb_qiniu_domain_5.Size = new System.Drawing.Size(260, 25);
            this.flow4.Controls.Add(this.tb_qiniu_domain_5);
            this.label51.AutoSize = true;
            this.label51.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.label51.Name = "label51";
            this.label51.Text = "CdnUpHosts";
            this.flow4.Controls.Add(this.label51);
            // 
            // tb_qiniu_domain_6
            // 
            this.tb_qiniu_domain_6.Name = "tb_qiniu_domain_6";
            this.tb_qiniu_domain_6.Size = new System.Drawing.Size(260, 25);
            this.flow4.Controls.Add(this.tb_qiniu_domain_6);
            // 
            // flow1
            // 
            this.flow1.AutoScroll = true;
            this.flow1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flow1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flow1.Name = "flow1";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.flow1);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Text = "界面";
            this.tabControl1.Controls.Add(this.tabPage1);
            // 
            // flow2
            // 
            this.flow2.AutoScroll = true;
            this.flow2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flow2.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flow2.Name = "flow2";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.flow2);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Text = "打印动画/白边";
            this.tabControl1.Controls.Add(this.tabPage2);
            // 
            // flow3
            // 
            this.flow3.AutoScroll = true;
            this.flow3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flow3.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flow3.Name = "flow3";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.flow3);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Text = "证件/视频";
            this.tabControl1.Controls.Add(this.tabPage3);
            // 
            // flow4
            // 
            this.flow4.AutoScroll = true;
            this.flow4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flow4.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flow4.Name = "flow4";
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.flow4);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Text = "网络";
            this.tabControl1.Controls.Add(this.tabPage4);
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.uC_SoluList1);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Text = "方案管理";
            this.tabControl1.Controls.Add(this.tabPage5);
            this.uC_SoluList1.Name = "uC_SoluList1";
            // 
            // tabControl1
            // 
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // FrmSet
            // 
            this.checkBox35.CheckedChanged += new System.EventHandler((s, e) => this.update_gif2vd_enable());
            this.comboBox2.SelectedIndexChanged += new System.EventHandler((s, e) => this.update_ui_by_ai2bordertype());
            this.ClientSize = new System.Drawing.Size(1000, 640);
            this.Controls.Add(this.tabControl1);
            this.Name = "FrmSet";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "设置";
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.FlowLayoutPanel flow1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.FlowLayoutPanel flow2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.FlowLayoutPanel flow3;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.FlowLayoutPanel flow4;
        private System.Windows.Forms.TabPage tabPage5;
        private Tool.Set.UC_SoluList uC_SoluList1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton4;
        private System.Windows.Forms.CheckBox checkBox16;
        private System.Windows.Forms.CheckBox checkBox31;
        private System.Windows.Forms.CheckBox checkBox34;
        private System.Windows.Forms.CheckBox checkBox32;
        private System.Windows.Forms.CheckBox checkBox33;
        private System.Windows.Forms.CheckBox checkBox36;
        private System.Windows.Forms.CheckBox checkBox38;
        private System.Windows.Forms.CheckBox checkBox29;
        private System.Windows.Forms.CheckBox checkBox30;
        private System.Windows.Forms.TextBox textBox4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox7;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox8;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox9;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox10;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tb_ad_left;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tb_ad_top;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox tb_ad_wd;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tb_ad_ht;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox textBox11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown domainUpDown13;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.NumericUpDown domainUpDown14;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.NumericUpDown domainUpDown15;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.NumericUpDown numericUpDown111;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label lb_ai2_border_file;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.CheckBox checkBox4;
        private System.Windows.Forms.CheckBox checkBox5;
        private System.Windows.Forms.CheckBox checkBox6;
        private System.Windows.Forms.CheckBox checkBox7;
        private System.Windows.Forms.CheckBox checkBox8;
        private System.Windows.Forms.CheckBox checkBox9;
        private System.Windows.Forms.CheckBox checkBox10;
        private System.Windows.Forms.CheckBox checkBox11;
        private System.Windows.Forms.CheckBox checkBox12;
        private System.Windows.Forms.CheckBox checkBox13;
        private System.Windows.Forms.CheckBox checkBox14;
        private System.Windows.Forms.CheckBox checkBox17;
        private System.Windows.Forms.CheckBox checkBox18;
        private System.Windows.Forms.CheckBox checkBox21;
        private System.Windows.Forms.CheckBox checkBox22;
        private System.Windows.Forms.CheckBox checkBox20;
        private System.Windows.Forms.CheckBox checkBox19;
        private System.Windows.Forms.CheckBox checkBox23;
        private System.Windows.Forms.CheckBox checkBox24;
        private System.Windows.Forms.CheckBox checkBox25;
        private System.Windows.Forms.NumericUpDown numericUpDown2;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.NumericUpDown numericUpDown3;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.CheckBox checkBox26;
        private System.Windows.Forms.NumericUpDown numericUpDown4;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.NumericUpDown domainUpDown3;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.NumericUpDown domainUpDown1;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.NumericUpDown domainUpDown4;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.NumericUpDown domainUpDown2;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.NumericUpDown domainUpDown10;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.NumericUpDown domainUpDown9;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.NumericUpDown domainUpDown12;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.NumericUpDown domainUpDown11;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.NumericUpDown domainUpDown6;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.NumericUpDown domainUpDown5;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.NumericUpDown domainUpDown8;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.NumericUpDown domainUpDown7;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.NumericUpDown domainUpDown16;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.CheckBox checkBox15;
        private System.Windows.Forms.CheckBox checkBox28;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.TextBox textBox6;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.CheckBox checkBox35;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton rb_gif2vd_mp4;
        private System.Windows.Forms.RadioButton rb_gif2vd_gif;
        private System.Windows.Forms.TextBox tb_gif_fps;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.TextBox tb_gif_framecount2;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.TextBox tb_gif_colorcount2;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.CheckBox checkBox27;
        private System.Windows.Forms.CheckBox cb_qj_aipz;
        private System.Windows.Forms.CheckBox cb_qj_tz;
        private System.Windows.Forms.CheckBox cb_qj_fzh;
        private System.Windows.Forms.CheckBox cb_qj_aikx;
        private System.Windows.Forms.CheckBox cb_qj_card;
        private System.Windows.Forms.CheckBox cb_qj_ar;
        private System.Windows.Forms.NumericUpDown numericUpDown5;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.NumericUpDown numericUpDown6;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.NumericUpDown numericUpDown7;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.NumericUpDown numericUpDown8;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.NumericUpDown numericUpDown9;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.CheckBox cb_qiniu_download_after_upload;
        private System.Windows.Forms.CheckBox cb_qiniu_domain_enable;
        private System.Windows.Forms.TextBox tb_qiniu_domain_1;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.TextBox tb_qiniu_domain_2;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.TextBox tb_qiniu_domain_3;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.TextBox tb_qiniu_domain_4;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.TextBox tb_qiniu_domain_5;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.TextBox tb_qiniu_domain_6;
        private System.Windows.Forms.Label label51;
    }
}
