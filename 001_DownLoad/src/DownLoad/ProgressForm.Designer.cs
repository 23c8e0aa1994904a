using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace download
{
    [DesignerGenerated]
    public class ProgressForm : Form
    {
        private System.ComponentModel.IContainer components;
        [AccessedThroughProperty("Text1")]
        private TextBox _Text1;
        [AccessedThroughProperty("ctlprogress")]
        private Label _ctlprogress;
        private bool _AskToConfirmBeforeQuitting;

        public ProgressForm()
        {
            FormClosing += new FormClosingEventHandler(ProgressForm_FormClosing);
            AskToConfirmBeforeQuitting = false;
            InitializeComponent();
        }

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.Text1 = new TextBox();
            this.ctlprogress = new Label();
            this.SuspendLayout();
            // 
            // Text1
            // 
            this.Text1.AcceptsReturn = true;
            this.Text1.BackColor = System.Drawing.SystemColors.Window;
            this.Text1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Text1.Cursor = System.Windows.Forms.Cursors.Default;
            this.Text1.Enabled = false;
            this.Text1.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.Text1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Text1.Location = new Point(47, 27);
            this.Text1.MaxLength = 0;
            this.Text1.Multiline = true;
            this.Text1.Name = "Text1";
            this.Text1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Text1.Size = new System.Drawing.Size(414, 81);
            this.Text1.TabIndex = 1;
            this.Text1.Text = "Checking for updates...";
            // 
            // ctlprogress
            // 
            this.ctlprogress.BackColor = System.Drawing.SystemColors.Control;
            this.ctlprogress.Cursor = System.Windows.Forms.Cursors.Default;
            this.ctlprogress.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ctlprogress.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ctlprogress.Location = new Point(13, 133);
            this.ctlprogress.Name = "ctlprogress";
            this.ctlprogress.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ctlprogress.Size = new System.Drawing.Size(487, 29);
            this.ctlprogress.TabIndex = 2;
            this.ctlprogress.Text = "-";
            this.ctlprogress.TextAlign = ContentAlignment.TopCenter;
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(512, 169);
            this.Controls.Add(this.ctlprogress);
            this.Controls.Add(this.Text1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Software For Hardware";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public virtual TextBox Text1
        {
            get
            {
                return this._Text1;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._Text1 = value;
            }
        }

        public virtual Label ctlprogress
        {
            get
            {
                return this._ctlprogress;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                this._ctlprogress = value;
            }
        }

        public bool AskToConfirmBeforeQuitting
        {
            get
            {
                return this._AskToConfirmBeforeQuitting;
            }
            set
            {
                this._AskToConfirmBeforeQuitting = value;
            }
        }

        private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (AskToConfirmBeforeQuitting && Interaction.MsgBox("Are you sure you want to cancel the forced update? If you do so, you will either need to run force_cloud_update.bat again to retry the forced update or manually delete forceUpdate.ini so that users can relaunch SFH again.\r\n\r\nChoose 'Yes' to cancel or 'No' to continue.", MsgBoxStyle.YesNo, "CANCEL FORCED UPDATE?") == MsgBoxResult.No) e.Cancel = true;
        }
    }
}
