using System.Drawing;
using System.Windows.Forms;

namespace DownLoad.Mivoro
{
    /// <summary>
    /// 充值商城窗口
    /// </summary>
    public class FormShoping : Form
    {
        public FormShoping()
        {
            this.ClientSize = new Size(400, 300);
            this.Text = "充值商城";
        }
    }
}
