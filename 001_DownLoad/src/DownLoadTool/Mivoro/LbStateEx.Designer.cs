namespace DownLoadTool.Mivoro
{
    partial class LbStateEx
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.dSkinLabel1 = new DSkin.Controls.DSkinLabel();
            this.dSkinLabel2 = new DSkin.Controls.DSkinLabel();
            this.SuspendLayout();
            // 
            // dSkinLabel1
            // 
            this.dSkinLabel1.AutoEllipsis = true;
            this.dSkinLabel1.AutoSize = false;
            this.dSkinLabel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.dSkinLabel1.ForeColor = System.Drawing.Color.White;
            this.dSkinLabel1.Location = new System.Drawing.Point(0, 0);
            this.dSkinLabel1.Name = "dSkinLabel1";
            this.dSkinLabel1.Size = new System.Drawing.Size(372, 14);
            this.dSkinLabel1.TabIndex = 0;
            this.dSkinLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.dSkinLabel1.Click += new System.EventHandler(this.DSkinLabel1_Click);
            this.dSkinLabel1.MouseEnter += new System.EventHandler(this.DSkinLabel1_MouseEnter);
            this.dSkinLabel1.MouseLeave += new System.EventHandler(this.DSkinLabel1_MouseLeave);
            // 
            // dSkinLabel2
            // 
            this.dSkinLabel2.AutoEllipsis = true;
            this.dSkinLabel2.AutoSize = false;
            this.dSkinLabel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.dSkinLabel2.ForeColor = System.Drawing.Color.White;
            this.dSkinLabel2.Location = new System.Drawing.Point(0, 27);
            this.dSkinLabel2.Name = "dSkinLabel2";
            this.dSkinLabel2.Size = new System.Drawing.Size(372, 14);
            this.dSkinLabel2.TabIndex = 1;
            this.dSkinLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // LbStateEx
            // 
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.dSkinLabel2);
            this.Controls.Add(this.dSkinLabel1);
            this.Name = "LbStateEx";
            this.Size = new System.Drawing.Size(372, 41);
            this.Load += LbStateEx_Load;
            this.ResumeLayout(false);

        }

        #endregion

        private DSkin.Controls.DSkinLabel dSkinLabel1;
        private DSkin.Controls.DSkinLabel dSkinLabel2;
    }
}
