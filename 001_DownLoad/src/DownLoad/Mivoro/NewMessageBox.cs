using System;
using System.Drawing;
using System.Windows.Forms;

namespace DownLoad.Mivoro
{
    /// <summary>
    /// 提示框：确定返回 DialogResult.Yes；IsShowOkAndExit 为 true 时还有取消按钮
    /// </summary>
    public class NewMessageBox : Form
    {
        private Label LabMsg;

        private Button BtOK;

        private Button BtCancel;

        public string Msg { get; set; }

        public bool IsShowOkAndExit { get; set; }

        public NewMessageBox()
        {
            this.LabMsg = new Label { Location = new Point(12, 12), Size = new Size(296, 100), TextAlign = ContentAlignment.MiddleCenter };
            this.BtOK = new Button { Name = "BtOK", Text = "确定", Location = new Point(70, 120), Size = new Size(80, 26), DialogResult = DialogResult.Yes };
            this.BtCancel = new Button { Name = "BtCancel", Text = "取消", Location = new Point(170, 120), Size = new Size(80, 26), DialogResult = DialogResult.Cancel };
            this.Controls.AddRange(new Control[] { this.LabMsg, this.BtOK, this.BtCancel });
            this.AcceptButton = this.BtOK;
            this.ClientSize = new Size(320, 158);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "提示";
        }

        /// <summary>
        /// 模态显示；可在任何线程调用，会切换到 owner 的线程
        /// </summary>
        public DialogResult NewShowDialog(IWin32Window owner)
        {
            Control control = owner as Control;
            if (control != null && control.InvokeRequired)
            {
                return (DialogResult)control.Invoke(new Func<DialogResult>(() => this.NewShowDialog(owner)));
            }
            this.LabMsg.Text = this.Msg;
            this.BtCancel.Visible = this.IsShowOkAndExit;
            if (!this.IsShowOkAndExit)
            {
                this.BtOK.Left = 120;
            }
            return this.ShowDialog(owner);
        }
    }
}
