namespace DownLoad.Mivoro
{
    partial class InstallForm
    {
        private DSkin.Controls.DSkinTabBar dSkinTabBar1;
        private DSkin.Controls.DSkinTabItem dSkinTabItem1;
        private DSkin.Controls.DSkinTabItem dSkinTabItem2;
        private DSkin.Controls.DSkinTabItem dSkinTabItem3;
        private DSkin.Controls.DSkinTabItem dSkinTabItem4;
        private DSkin.Controls.DSkinTabItem dSkinTabItem5;
        private DSkin.Controls.DSkinTabControl TabIndex;
        private DSkin.Controls.DSkinTabPage dSkinTabPage1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button BTnClose1;
        private DSkin.Controls.DSkinTabPage dSkinTabPage2;
        private DSkin.Controls.DSkinTabPage dSkinTabPage3;
        private DSkin.Controls.DSkinTabPage asdfasdf;
        private DSkin.Controls.DSkinTabPage dSkinTabPage5;
        private DSkin.Controls.DSkinLabel dSkinLabel1;
        private DSkin.Controls.DSkinLabel dSkinLabel2;
        private DSkin.Controls.DSkinLabel dSkinLabel4;
        private DSkin.Controls.DSkinLabel dSkinLabel3;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button BtnSelectSaveFolder;
        private System.Windows.Forms.TextBox TextPath;
        private DSkin.Controls.DSkinLabel dSkinLabel5;
        private System.Windows.Forms.Button BtnStartInstall1;
        private DSkin.Controls.DSkinLabel dSkinLabel6;
        private DSkin.Controls.DSkinLabel dSkinLabel7;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private DSkin.Controls.DSkinLabel dSkinLabel8;
        private System.Windows.Forms.Button button4;
        private DSkin.Controls.DSkinLabel dSkinLabel10;
        private DSkin.Controls.DSkinLabel dSkinLabel9;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button BtnOk;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.CheckBox CheckOpenGameZieFolder;
        private System.Windows.Forms.CheckBox CheckOpenGameFolder;
        private System.Windows.Forms.Button BtnNex1;

        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallForm));
            this.TabIndex = new DSkin.Controls.DSkinTabControl();
            this.dSkinTabPage1 = new DSkin.Controls.DSkinTabPage();
            this.dSkinLabel2 = new DSkin.Controls.DSkinLabel();
            this.dSkinLabel1 = new DSkin.Controls.DSkinLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.BTnClose1 = new System.Windows.Forms.Button();
            this.BtnNex1 = new System.Windows.Forms.Button();
            this.dSkinTabPage2 = new DSkin.Controls.DSkinTabPage();
            this.dSkinLabel6 = new DSkin.Controls.DSkinLabel();
            this.BtnStartInstall1 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.BtnSelectSaveFolder = new System.Windows.Forms.Button();
            this.TextPath = new System.Windows.Forms.TextBox();
            this.dSkinLabel5 = new DSkin.Controls.DSkinLabel();
            this.dSkinLabel4 = new DSkin.Controls.DSkinLabel();
            this.dSkinLabel3 = new DSkin.Controls.DSkinLabel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.dSkinTabPage3 = new DSkin.Controls.DSkinTabPage();
            this.button4 = new System.Windows.Forms.Button();
            this.dSkinLabel8 = new DSkin.Controls.DSkinLabel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.dSkinLabel7 = new DSkin.Controls.DSkinLabel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.asdfasdf = new DSkin.Controls.DSkinTabPage();
            this.CheckOpenGameZieFolder = new System.Windows.Forms.CheckBox();
            this.CheckOpenGameFolder = new System.Windows.Forms.CheckBox();
            this.dSkinLabel10 = new DSkin.Controls.DSkinLabel();
            this.dSkinLabel9 = new DSkin.Controls.DSkinLabel();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.BtnOk = new System.Windows.Forms.Button();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.dSkinTabPage5 = new DSkin.Controls.DSkinTabPage();
            this.dSkinTabBar1 = new DSkin.Controls.DSkinTabBar();
            this.dSkinTabItem1 = new DSkin.Controls.DSkinTabItem();
            this.dSkinTabItem2 = new DSkin.Controls.DSkinTabItem();
            this.dSkinTabItem3 = new DSkin.Controls.DSkinTabItem();
            this.dSkinTabItem4 = new DSkin.Controls.DSkinTabItem();
            this.dSkinTabItem5 = new DSkin.Controls.DSkinTabItem();
            this.TabIndex.SuspendLayout();
            this.dSkinTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.dSkinTabPage2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.dSkinTabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.asdfasdf.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.SuspendLayout();
            // 
            // TabIndex
            // 
            this.TabIndex.BitmapCache = false;
            this.TabIndex.Borders.AllWidth = 0;
            this.TabIndex.Borders.BottomWidth = 0;
            this.TabIndex.Borders.LeftWidth = 0;
            this.TabIndex.Borders.RightWidth = 0;
            this.TabIndex.Borders.TopWidth = 0;
            this.TabIndex.Controls.Add(this.dSkinTabPage1);
            this.TabIndex.Controls.Add(this.dSkinTabPage2);
            this.TabIndex.Controls.Add(this.dSkinTabPage3);
            this.TabIndex.Controls.Add(this.asdfasdf);
            this.TabIndex.Controls.Add(this.dSkinTabPage5);
            this.TabIndex.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabIndex.HoverBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))))};
            this.TabIndex.ItemBackgroundImage = null;
            this.TabIndex.ItemBackgroundImageHover = null;
            this.TabIndex.ItemBackgroundImageSelected = null;
            this.TabIndex.ItemSize = new System.Drawing.Size(96, 1);
            this.TabIndex.Location = new System.Drawing.Point(0, 0);
            this.TabIndex.Name = "TabIndex";
            this.TabIndex.NormalBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))))};
            this.TabIndex.PageImagePosition = DSkin.Controls.ePageImagePosition.Left;
            this.TabIndex.SelectedBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.White};
            this.TabIndex.Size = new System.Drawing.Size(495, 326);
            this.TabIndex.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.TabIndex.TabIndex = 12;
            this.TabIndex.UpdownBtnArrowNormalColor = System.Drawing.Color.Black;
            this.TabIndex.UpdownBtnArrowPressColor = System.Drawing.Color.Gray;
            this.TabIndex.UpdownBtnBackColor = System.Drawing.Color.White;
            this.TabIndex.UpdownBtnBorderColor = System.Drawing.Color.Black;
            // 
            // dSkinTabPage1
            // 
            this.dSkinTabPage1.BackColor = System.Drawing.Color.Transparent;
            this.dSkinTabPage1.Controls.Add(this.dSkinLabel2);
            this.dSkinTabPage1.Controls.Add(this.dSkinLabel1);
            this.dSkinTabPage1.Controls.Add(this.pictureBox1);
            this.dSkinTabPage1.Controls.Add(this.BTnClose1);
            this.dSkinTabPage1.Controls.Add(this.BtnNex1);
            this.dSkinTabPage1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dSkinTabPage1.Location = new System.Drawing.Point(0, 1);
            this.dSkinTabPage1.Name = "dSkinTabPage1";
            this.dSkinTabPage1.Size = new System.Drawing.Size(495, 325);
            this.dSkinTabPage1.TabIndex = 0;
            this.dSkinTabPage1.TabItemImage = null;
            this.dSkinTabPage1.Text = "dSkinTabPage1";
            // 
            // dSkinLabel2
            // 
            this.dSkinLabel2.AutoSize = false;
            this.dSkinLabel2.BackColor = System.Drawing.Color.White;
            this.dSkinLabel2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinLabel2.Location = new System.Drawing.Point(170, 84);
            this.dSkinLabel2.Name = "dSkinLabel2";
            this.dSkinLabel2.Size = new System.Drawing.Size(320, 133);
            this.dSkinLabel2.TabIndex = 7;
            this.dSkinLabel2.Text = "这个向导将指引你完成 ffffffff 的安装过程\r\n\r\n在安装之前，建议先关闭其他所有应用程序。这将允许“安装程序”更新指定的系统文件，而不需要重新启动你的计算机。\r\n\r\n单击[下一步(N)]继续。";
            this.dSkinLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dSkinLabel1
            // 
            this.dSkinLabel1.AutoSize = false;
            this.dSkinLabel1.BackColor = System.Drawing.Color.White;
            this.dSkinLabel1.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinLabel1.Location = new System.Drawing.Point(170, 35);
            this.dSkinLabel1.Name = "dSkinLabel1";
            this.dSkinLabel1.Size = new System.Drawing.Size(320, 27);
            this.dSkinLabel1.TabIndex = 6;
            this.dSkinLabel1.Text = "欢迎使用 地下城与勇士 安装向导";
            this.dSkinLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(495, 289);
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            // 
            // BTnClose1
            // 
            this.BTnClose1.Location = new System.Drawing.Point(393, 295);
            this.BTnClose1.Name = "BTnClose1";
            this.BTnClose1.Size = new System.Drawing.Size(90, 24);
            this.BTnClose1.TabIndex = 2;
            this.BTnClose1.Text = "取消";
            this.BTnClose1.UseVisualStyleBackColor = true;
            this.BTnClose1.Click += new System.EventHandler(this.BTnClose1_Click);
            // 
            // BtnNex1
            // 
            this.BtnNex1.Location = new System.Drawing.Point(292, 295);
            this.BtnNex1.Name = "BtnNex1";
            this.BtnNex1.Size = new System.Drawing.Size(90, 24);
            this.BtnNex1.TabIndex = 1;
            this.BtnNex1.Text = "下一步(n) >";
            this.BtnNex1.UseVisualStyleBackColor = true;
            this.BtnNex1.Click += new System.EventHandler(this.BtnNex1_Click);
            // 
            // dSkinTabPage2
            // 
            this.dSkinTabPage2.BackColor = System.Drawing.Color.Transparent;
            this.dSkinTabPage2.Controls.Add(this.dSkinLabel6);
            this.dSkinTabPage2.Controls.Add(this.BtnStartInstall1);
            this.dSkinTabPage2.Controls.Add(this.groupBox1);
            this.dSkinTabPage2.Controls.Add(this.dSkinLabel5);
            this.dSkinTabPage2.Controls.Add(this.dSkinLabel4);
            this.dSkinTabPage2.Controls.Add(this.dSkinLabel3);
            this.dSkinTabPage2.Controls.Add(this.pictureBox2);
            this.dSkinTabPage2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dSkinTabPage2.Location = new System.Drawing.Point(0, 1);
            this.dSkinTabPage2.Name = "dSkinTabPage2";
            this.dSkinTabPage2.Size = new System.Drawing.Size(495, 325);
            this.dSkinTabPage2.TabIndex = 1;
            this.dSkinTabPage2.TabItemImage = null;
            this.dSkinTabPage2.Text = "dSkinTabPage2";
            // 
            // dSkinLabel6
            // 
            this.dSkinLabel6.Enabled = false;
            this.dSkinLabel6.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinLabel6.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(96)))), ((int)(((byte)(96)))));
            this.dSkinLabel6.Location = new System.Drawing.Point(3, 255);
            this.dSkinLabel6.Name = "dSkinLabel6";
            this.dSkinLabel6.Size = new System.Drawing.Size(497, 18);
            this.dSkinLabel6.TabIndex = 13;
            this.dSkinLabel6.Text = "网络游戏 地下城与勇士  -------------------------------------------------------------------";
            // 
            // BtnStartInstall1
            // 
            this.BtnStartInstall1.Location = new System.Drawing.Point(313, 295);
            this.BtnStartInstall1.Name = "BtnStartInstall1";
            this.BtnStartInstall1.Size = new System.Drawing.Size(90, 24);
            this.BtnStartInstall1.TabIndex = 12;
            this.BtnStartInstall1.Text = "安装(I)";
            this.BtnStartInstall1.UseVisualStyleBackColor = true;
            this.BtnStartInstall1.Click += new System.EventHandler(this.BtnStartInstall1_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.BtnSelectSaveFolder);
            this.groupBox1.Controls.Add(this.TextPath);
            this.groupBox1.Location = new System.Drawing.Point(3, 126);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(489, 78);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "目标文件夹";
            // 
            // BtnSelectSaveFolder
            // 
            this.BtnSelectSaveFolder.Location = new System.Drawing.Point(406, 29);
            this.BtnSelectSaveFolder.Name = "BtnSelectSaveFolder";
            this.BtnSelectSaveFolder.Size = new System.Drawing.Size(77, 24);
            this.BtnSelectSaveFolder.TabIndex = 1;
            this.BtnSelectSaveFolder.Text = "浏览(B)...";
            this.BtnSelectSaveFolder.UseVisualStyleBackColor = true;
            this.BtnSelectSaveFolder.Click += new System.EventHandler(this.BtnSelectSaveFolder_Click);
            // 
            // TextPath
            // 
            this.TextPath.Location = new System.Drawing.Point(6, 30);
            this.TextPath.Name = "TextPath";
            this.TextPath.Size = new System.Drawing.Size(394, 21);
            this.TextPath.TabIndex = 0;
            // 
            // dSkinLabel5
            // 
            this.dSkinLabel5.AutoSize = false;
            this.dSkinLabel5.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinLabel5.Location = new System.Drawing.Point(8, 71);
            this.dSkinLabel5.Name = "dSkinLabel5";
            this.dSkinLabel5.Size = new System.Drawing.Size(480, 49);
            this.dSkinLabel5.TabIndex = 9;
            this.dSkinLabel5.Text = "Setup 将安装 地下城与勇士 在下列文件夹。要安装到不同的文件夹，单击[浏览(B)] 并选择其他的文件夹。 单击[安装(I)] 开始安装游戏。";
            // 
            // dSkinLabel4
            // 
            this.dSkinLabel4.BackColor = System.Drawing.Color.White;
            this.dSkinLabel4.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinLabel4.Location = new System.Drawing.Point(167, 31);
            this.dSkinLabel4.Name = "dSkinLabel4";
            this.dSkinLabel4.Size = new System.Drawing.Size(139, 18);
            this.dSkinLabel4.TabIndex = 8;
            this.dSkinLabel4.Text = "选定 XXXX要安装的位置";
            // 
            // dSkinLabel3
            // 
            this.dSkinLabel3.BackColor = System.Drawing.Color.White;
            this.dSkinLabel3.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinLabel3.Location = new System.Drawing.Point(167, 3);
            this.dSkinLabel3.Name = "dSkinLabel3";
            this.dSkinLabel3.Size = new System.Drawing.Size(105, 24);
            this.dSkinLabel3.TabIndex = 7;
            this.dSkinLabel3.Text = "选定安装位置";
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.White;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(0, -1);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(495, 54);
            this.pictureBox2.TabIndex = 6;
            this.pictureBox2.TabStop = false;
            // 
            // dSkinTabPage3
            // 
            this.dSkinTabPage3.BackColor = System.Drawing.Color.Transparent;
            this.dSkinTabPage3.Controls.Add(this.button4);
            this.dSkinTabPage3.Controls.Add(this.dSkinLabel8);
            this.dSkinTabPage3.Controls.Add(this.progressBar1);
            this.dSkinTabPage3.Controls.Add(this.richTextBox1);
            this.dSkinTabPage3.Controls.Add(this.dSkinLabel7);
            this.dSkinTabPage3.Controls.Add(this.pictureBox3);
            this.dSkinTabPage3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dSkinTabPage3.Location = new System.Drawing.Point(0, 1);
            this.dSkinTabPage3.Name = "dSkinTabPage3";
            this.dSkinTabPage3.Size = new System.Drawing.Size(495, 325);
            this.dSkinTabPage3.TabIndex = 2;
            this.dSkinTabPage3.TabItemImage = null;
            this.dSkinTabPage3.Text = "dSkinTabPage3";
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(404, 295);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(90, 24);
            this.button4.TabIndex = 16;
            this.button4.Text = "取消";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.Button4_Click);
            // 
            // dSkinLabel8
            // 
            this.dSkinLabel8.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinLabel8.Location = new System.Drawing.Point(3, 59);
            this.dSkinLabel8.Name = "dSkinLabel8";
            this.dSkinLabel8.Size = new System.Drawing.Size(60, 18);
            this.dSkinLabel8.TabIndex = 13;
            this.dSkinLabel8.Text = "进度：0%";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(3, 83);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(489, 18);
            this.progressBar1.TabIndex = 11;
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(3, 104);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(489, 167);
            this.richTextBox1.TabIndex = 10;
            this.richTextBox1.Text = "";
            // 
            // dSkinLabel7
            // 
            this.dSkinLabel7.BackColor = System.Drawing.Color.White;
            this.dSkinLabel7.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinLabel7.Location = new System.Drawing.Point(176, 18);
            this.dSkinLabel7.Name = "dSkinLabel7";
            this.dSkinLabel7.Size = new System.Drawing.Size(153, 18);
            this.dSkinLabel7.TabIndex = 9;
            this.dSkinLabel7.Text = "游戏正在安装中 请稍后.......";
            // 
            // pictureBox3
            // 
            this.pictureBox3.BackColor = System.Drawing.Color.White;
            this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new System.Drawing.Point(-1, -2);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(495, 54);
            this.pictureBox3.TabIndex = 7;
            this.pictureBox3.TabStop = false;
            // 
            // asdfasdf
            // 
            this.asdfasdf.BackColor = System.Drawing.Color.Transparent;
            this.asdfasdf.Controls.Add(this.CheckOpenGameZieFolder);
            this.asdfasdf.Controls.Add(this.CheckOpenGameFolder);
            this.asdfasdf.Controls.Add(this.dSkinLabel10);
            this.asdfasdf.Controls.Add(this.dSkinLabel9);
            this.asdfasdf.Controls.Add(this.checkBox1);
            this.asdfasdf.Controls.Add(this.BtnOk);
            this.asdfasdf.Controls.Add(this.pictureBox4);
            this.asdfasdf.Dock = System.Windows.Forms.DockStyle.Fill;
            this.asdfasdf.Location = new System.Drawing.Point(0, 1);
            this.asdfasdf.Name = "asdfasdf";
            this.asdfasdf.Size = new System.Drawing.Size(495, 325);
            this.asdfasdf.TabIndex = 3;
            this.asdfasdf.TabItemImage = null;
            this.asdfasdf.Text = "dSkinTabPage4";
            // 
            // CheckOpenGameZieFolder
            // 
            this.CheckOpenGameZieFolder.AutoSize = true;
            this.CheckOpenGameZieFolder.BackColor = System.Drawing.Color.White;
            this.CheckOpenGameZieFolder.Location = new System.Drawing.Point(280, 242);
            this.CheckOpenGameZieFolder.Name = "CheckOpenGameZieFolder";
            this.CheckOpenGameZieFolder.Size = new System.Drawing.Size(108, 16);
            this.CheckOpenGameZieFolder.TabIndex = 14;
            this.CheckOpenGameZieFolder.Text = "打开安装包目录";
            this.CheckOpenGameZieFolder.UseVisualStyleBackColor = false;
            // 
            // CheckOpenGameFolder
            // 
            this.CheckOpenGameFolder.AutoSize = true;
            this.CheckOpenGameFolder.BackColor = System.Drawing.Color.White;
            this.CheckOpenGameFolder.Location = new System.Drawing.Point(280, 220);
            this.CheckOpenGameFolder.Name = "CheckOpenGameFolder";
            this.CheckOpenGameFolder.Size = new System.Drawing.Size(108, 16);
            this.CheckOpenGameFolder.TabIndex = 13;
            this.CheckOpenGameFolder.Text = "打开客户端目录";
            this.CheckOpenGameFolder.UseVisualStyleBackColor = false;
            // 
            // dSkinLabel10
            // 
            this.dSkinLabel10.AutoSize = false;
            this.dSkinLabel10.BackColor = System.Drawing.Color.White;
            this.dSkinLabel10.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinLabel10.Location = new System.Drawing.Point(172, 69);
            this.dSkinLabel10.Name = "dSkinLabel10";
            this.dSkinLabel10.Size = new System.Drawing.Size(320, 123);
            this.dSkinLabel10.TabIndex = 12;
            this.dSkinLabel10.Text = "游戏已经安装完毕 若您在登录游戏时遇见任何问题 可点击下载器界面的[联系客服]按钮\r\n\r\n单击[完成(N)] 退出安装程序";
            this.dSkinLabel10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dSkinLabel9
            // 
            this.dSkinLabel9.AutoSize = false;
            this.dSkinLabel9.BackColor = System.Drawing.Color.White;
            this.dSkinLabel9.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinLabel9.Location = new System.Drawing.Point(172, 36);
            this.dSkinLabel9.Name = "dSkinLabel9";
            this.dSkinLabel9.Size = new System.Drawing.Size(320, 27);
            this.dSkinLabel9.TabIndex = 11;
            this.dSkinLabel9.Text = "地下城与勇士安装程序 安装完毕";
            this.dSkinLabel9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.BackColor = System.Drawing.Color.White;
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Location = new System.Drawing.Point(280, 198);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(72, 16);
            this.checkBox1.TabIndex = 10;
            this.checkBox1.Text = "启动游戏";
            this.checkBox1.UseVisualStyleBackColor = false;
            // 
            // BtnOk
            // 
            this.BtnOk.Location = new System.Drawing.Point(262, 294);
            this.BtnOk.Name = "BtnOk";
            this.BtnOk.Size = new System.Drawing.Size(120, 25);
            this.BtnOk.TabIndex = 9;
            this.BtnOk.Text = "完成(N)";
            this.BtnOk.UseVisualStyleBackColor = true;
            this.BtnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // pictureBox4
            // 
            this.pictureBox4.BackColor = System.Drawing.Color.White;
            this.pictureBox4.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
            this.pictureBox4.Location = new System.Drawing.Point(0, 0);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(495, 289);
            this.pictureBox4.TabIndex = 8;
            this.pictureBox4.TabStop = false;
            // 
            // dSkinTabPage5
            // 
            this.dSkinTabPage5.BackColor = System.Drawing.Color.Transparent;
            this.dSkinTabPage5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dSkinTabPage5.Location = new System.Drawing.Point(0, 1);
            this.dSkinTabPage5.Name = "dSkinTabPage5";
            this.dSkinTabPage5.Size = new System.Drawing.Size(495, 325);
            this.dSkinTabPage5.TabIndex = 4;
            this.dSkinTabPage5.TabItemImage = null;
            this.dSkinTabPage5.Text = "dSkinTabPage5";
            // 
            // dSkinTabBar1
            // 
            this.dSkinTabBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.dSkinTabBar1.EnabledLayoutContent = true;
            this.dSkinTabBar1.Items.AddRange(new DSkin.DirectUI.DuiBaseControl[] {
            this.dSkinTabItem1,
            this.dSkinTabItem2,
            this.dSkinTabItem3,
            this.dSkinTabItem4,
            this.dSkinTabItem5});
            this.dSkinTabBar1.Location = new System.Drawing.Point(0, 326);
            this.dSkinTabBar1.Name = "dSkinTabBar1";
            this.dSkinTabBar1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.dSkinTabBar1.Size = new System.Drawing.Size(495, 25);
            this.dSkinTabBar1.TabControl = this.TabIndex;
            this.dSkinTabBar1.TabIndex = 11;
            this.dSkinTabBar1.Text = "dSkinTabBar1";
            // 
            // dSkinTabItem1
            // 
            this.dSkinTabItem1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinTabItem1.HoverColor = System.Drawing.Color.Empty;
            this.dSkinTabItem1.Location = new System.Drawing.Point(0, 0);
            this.dSkinTabItem1.Name = "dSkinTabItem1";
            this.dSkinTabItem1.PressColor = System.Drawing.Color.Empty;
            this.dSkinTabItem1.Size = new System.Drawing.Size(100, 50);
            this.dSkinTabItem1.TabPage = null;
            this.dSkinTabItem1.Text = "1";
            this.dSkinTabItem1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dSkinTabItem2
            // 
            this.dSkinTabItem2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinTabItem2.HoverColor = System.Drawing.Color.Empty;
            this.dSkinTabItem2.Location = new System.Drawing.Point(100, 0);
            this.dSkinTabItem2.Name = "dSkinTabItem2";
            this.dSkinTabItem2.PressColor = System.Drawing.Color.Empty;
            this.dSkinTabItem2.Size = new System.Drawing.Size(100, 50);
            this.dSkinTabItem2.TabPage = null;
            this.dSkinTabItem2.Text = "2";
            this.dSkinTabItem2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dSkinTabItem3
            // 
            this.dSkinTabItem3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinTabItem3.HoverColor = System.Drawing.Color.Empty;
            this.dSkinTabItem3.Location = new System.Drawing.Point(200, 0);
            this.dSkinTabItem3.Name = "dSkinTabItem3";
            this.dSkinTabItem3.PressColor = System.Drawing.Color.Empty;
            this.dSkinTabItem3.Size = new System.Drawing.Size(100, 50);
            this.dSkinTabItem3.TabPage = null;
            this.dSkinTabItem3.Text = "3";
            this.dSkinTabItem3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dSkinTabItem4
            // 
            this.dSkinTabItem4.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinTabItem4.HoverColor = System.Drawing.Color.Empty;
            this.dSkinTabItem4.Location = new System.Drawing.Point(300, 0);
            this.dSkinTabItem4.Name = "dSkinTabItem4";
            this.dSkinTabItem4.PressColor = System.Drawing.Color.Empty;
            this.dSkinTabItem4.Size = new System.Drawing.Size(100, 50);
            this.dSkinTabItem4.TabPage = null;
            this.dSkinTabItem4.Text = "4";
            this.dSkinTabItem4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dSkinTabItem5
            // 
            this.dSkinTabItem5.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinTabItem5.HoverColor = System.Drawing.Color.Empty;
            this.dSkinTabItem5.Location = new System.Drawing.Point(400, 0);
            this.dSkinTabItem5.Name = "dSkinTabItem5";
            this.dSkinTabItem5.PressColor = System.Drawing.Color.Empty;
            this.dSkinTabItem5.Size = new System.Drawing.Size(100, 50);
            this.dSkinTabItem5.TabPage = null;
            this.dSkinTabItem5.Text = "5";
            this.dSkinTabItem5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // InstallForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(495, 351);
            this.Controls.Add(this.TabIndex);
            this.Controls.Add(this.dSkinTabBar1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "InstallForm";
            this.Text = "InstallForm";
            this.Load += new System.EventHandler(this.InstallForm_Load);
            this.TabIndex.ResumeLayout(false);
            this.dSkinTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.dSkinTabPage2.ResumeLayout(false);
            this.dSkinTabPage2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.dSkinTabPage3.ResumeLayout(false);
            this.dSkinTabPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.asdfasdf.ResumeLayout(false);
            this.asdfasdf.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
