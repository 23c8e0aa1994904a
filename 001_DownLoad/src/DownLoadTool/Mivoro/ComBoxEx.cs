using DSkin.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DownLoadTool.Mivoro
{
    /// <summary>
    /// 下载链接选择框：显示名称，返回所选项的 ID
    /// </summary>
    public class ComBoxEx : DSkinUserControl
    {
        private readonly List<string> UIDs = new List<string>();

        private ComboBox comboBox1;

        public ComBoxEx()
        {
            InitializeComponent();
        }

        public ComBoxEx(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.comboBox1 = new ComboBox
            {
                Dock = DockStyle.Fill,
                DropDownStyle = ComboBoxStyle.DropDownList,
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(40, 30, 20),
                ForeColor = Color.BurlyWood,
                Name = "comboBox1"
            };
            this.Controls.Add(this.comboBox1);
            this.Name = "ComBoxEx";
            this.Size = new Size(307, 20);
        }

        public void AddCom(string UID, string Name)
        {
            this.UIDs.Add(UID);
            this.comboBox1.Items.Add(Name);
        }

        public void SetSelectIndex(int index)
        {
            this.comboBox1.SelectedIndex = index;
        }

        /// <summary>
        /// 所选项的 ID；可在任何线程调用
        /// </summary>
        public string GetCheckedUID()
        {
            if (InvokeRequired)
            {
                return (string)Invoke(new System.Func<string>(GetCheckedUID));
            }
            int index = this.comboBox1.SelectedIndex;
            return index < 0 ? null : this.UIDs[index];
        }
    }
}
