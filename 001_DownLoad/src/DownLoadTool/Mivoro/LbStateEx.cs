/*
 * Shows two lines of download status: a top label and a bottom label, each set from any thread
 * through SetState1 or SetState2. The top label doubles as a link once its text is one of the two
 * "点我打开目录" messages. While it shows one of them, hovering underlines it and shows a hand cursor,
 * and a click opens Explorer on the saved file named by DownHelper.LoadData.
 */
using DSkin.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Forms;

namespace DownLoadTool.Mivoro
{
    public partial class LbStateEx : DSkinUserControl
    {
        public LbStateEx()
        {
            InitializeComponent();
        }

        public LbStateEx(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Invoke is synchronous, so a worker thread calling this waits until the UI thread has
        /// written the text.
        /// </summary>
        public void SetState1(string state)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() =>
                {
                    dSkinLabel1.Text = state;
                }));
            }
            else
            {
                dSkinLabel1.Text = state;
            }
        }
        public void SetState2(string state)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() =>
                {
                    dSkinLabel2.Text = state;
                }));
            }
            else
            {
                dSkinLabel2.Text = state;
            }
        }

        /// <summary>
        /// Load runs after construction, so any SetState1 text set before the control loads is
        /// replaced here.
        /// </summary>
        private void LbStateEx_Load(object sender, EventArgs e)
        {
            dSkinLabel1.Text = "初始化完毕";
            dSkinLabel1.ForeColor = Color.BurlyWood;
            dSkinLabel2.ForeColor = Color.BurlyWood;
        }

        /// <summary>
        /// The exact string comparison means any other text, even one differing by a space, keeps
        /// the label inert.
        /// </summary>
        private void DSkinLabel1_MouseEnter(object sender, EventArgs e)
        {
            string state = dSkinLabel1.Text;
            if (state== "下载完毕 点我打开目录" || state == "安装完毕 点我打开目录")
            {
                dSkinLabel1.Font = new Font("宋体", 9, FontStyle.Underline);
                dSkinLabel1.Cursor = Cursors.Hand;
            }
        }

        private void DSkinLabel1_MouseLeave(object sender, EventArgs e)
        {
            string state = dSkinLabel1.Text;
            if (state == "下载完毕 点我打开目录" || state == "安装完毕 点我打开目录")
            {
                dSkinLabel1.Font = new Font("宋体", 9, FontStyle.Bold);
                dSkinLabel1.Cursor = Cursors.Default;
            }
        }
        private void DSkinLabel1_Click(object sender, EventArgs e)
        {
            Console.WriteLine("单击");
            if (dSkinLabel1.Text == "下载完毕 点我打开目录"
                || dSkinLabel1.Text == "安装完毕 点我打开目录")
            {
                // SavePath and FileName are read at click time, so they must still describe the
                // finished file when the user clicks.
                OpenFolderAndSelectFile(DownLoad.Helper.DownHelper.LoadData.SavePath, DownLoad.Helper.DownHelper.LoadData.FileName);
            }
        }
        private void OpenFolderAndSelectFile(string Path, string FileName)
        {
            try
            {
                // The "/select," switch opens the folder with the file highlighted, for example
                // "D:\x\下载目录" and "a.zip" give "/select,D:\x\下载目录\a.zip".
                System.Diagnostics.Process.Start("Explorer.exe", "/select," + Path + "\\" + FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

    }
}
