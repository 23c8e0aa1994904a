/*
 * Drives a four-page install wizard (welcome, folder choice, extraction progress, finish),
 * switched by setting the tab control's SelectedIndex from button handlers. Starting the install
 * hands the archive path and target folder to Zip7zHelper, registers LpArcProc as a native
 * progress callback, then calls SStart. The callback reads progress from a native structure and
 * posts label, progress-bar and log updates through BeginInvoke. A state of 2 moves to the finish
 * page, whose options can launch the game or open folders before the process exits.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DownLoad.Helper;
using LoadHelper;

namespace DownLoad.Mivoro
{
    /// <summary>
    /// 安装主界面
    /// </summary>
    public partial class InstallForm : Form
    {
        [DllImport("SevenZipSharp.dll", EntryPoint = "SevenZipSetOwnerWindowEx64")]
        static extern int SevenZipSetOwnerWindowEx64(int hWnd, InstallForm.HTT lpArcProc, int dwStructSize);
        /// <summary>
        /// 游戏名称可自行修改
        /// </summary>
        readonly string GameNameT = "地下城与勇士";

        public InstallForm()
        {
            InitializeComponent();
            this.Text = GameNameT + "安装程序";
            dSkinLabel2.Text = InsertStr.String1.Replace("ress", GameNameT);
            dSkinLabel4.Text = "选定 " + GameNameT + " 要安装的文件夹";
            dSkinLabel5.Text = "Setup 将安装 " + GameNameT + " 在下列文件夹。要安装到不同的文件夹，单击[浏览(B)] 并选择其他的文件夹。 单击[安装(I)] 开始安装游戏。";
            dSkinLabel6.Text = "网络游戏 " + GameNameT + "  -------------------------------------------------------------------";
            // The default target is the download save folder; whatever TextPath holds when Install
            // is pressed becomes the extraction folder.
            this.TextPath.Text = DownHelper.LoadData.SavePath;
            dSkinLabel9.Text = GameNameT + "安装程序 安装完毕";
            // With the tab bar hidden, pages change only through the buttons, which set
            // SelectedIndex directly (0 welcome, 1 folder, 2 progress, 3 finish).
            dSkinTabBar1.Visible = false;
        }

        private void InstallForm_Load(object sender, EventArgs e)
        {

        }

        private void BTnClose1_Click(object sender, EventArgs e)
        {
            DownLoad.Forms.Visible = true;
            Close();
        }

        private void BtnNex1_Click(object sender, EventArgs e)
        {
            TabIndex.SelectedIndex = 1;
        }

        private void BtnSelectSaveFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog
            {
                Description = "请选定安装位置"
            };
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                this.TextPath.Text = dialog.SelectedPath;
            }
        }

        private void BtnStartInstall1_Click(object sender, EventArgs e)
        {
            this.TabIndex.SelectedIndex = 2;
            // Both static paths must be set before SStart reads them; the archive comes from the
            // download folder, not from TextPath.
            Zip7zHelper.ZipFileName = Path.Combine(DownHelper.LoadData.SavePath, DownHelper.LoadData.FileName);
            Zip7zHelper.ZipDriFile = this.TextPath.Text;
            // The delegate is kept in a field so it stays reachable while native code holds a
            // pointer to it; held only in a local, it could be garbage-collected mid-extraction.
            callback = new HTT(LpArcProc);
            SevenZipSetOwnerWindowEx64(0, callback, 2146);
            // A nonzero return only shows a message box; the wizard stays on the progress page.
            int err = Zip7zHelper.SStart();
            if (err != 0)
            {
                MessageBox.Show("自动安装出错，无法自动安装 程序将为您打开下载目录！");
            }
        }
        private delegate bool HTT(int hWnd, int uMsg, int nState, int lpEis);
        private HTT callback;
        unsafe private bool LpArcProc(int hWnd, int uMsg, int nState, int lpEis)
        {
            float rate;
            string str;
            string strsize;
            long TotalRaw;
            long CompletedRaw;
            IntPtr csFilenamePtr;
            string FileName;
            // lpEis is a pointer to a native structure; a zero pointer skips progress reading but
            // still lets the state check below run.
            if (lpEis != 0)
            {
                // Totals and the current file name are read at fixed byte offsets from that
                // pointer, so these offsets must match the native layout exactly.
                TotalRaw = *(long*)(lpEis + 4 + 1040);
                CompletedRaw = *(long*)(lpEis + 4 + 1040 + 8 + 8);
                csFilenamePtr = (IntPtr)(lpEis + 4 + 1040 + 8 + 8 + 8 + 4 + 4 + 4 + 2 + 8 + 8 + 8 + 8 + 513 + 3);
                FileName = Marshal.PtrToStringAnsi(csFilenamePtr);
                try
                {
                    // Example: 300 MB of 800 MB completed gives rate 0.375, shown as "37.50%" and
                    // passed to SetPg.
                    rate = (float)CompletedRaw / (float)TotalRaw;
                    strsize = StrHelper.CountSize(CompletedRaw) + "/" + StrHelper.CountSize(TotalRaw);
                    if (rate > 0)
                    {
                        SetPg(rate);
                        str = string.Format("正在安装游戏：{0:0.00%}   {1}", rate, strsize);
                        SetState1(str);
                    }
                    // Logs each extracted file's path relative to the install folder.
                    InsertState2("抽取中：" + IstallSubString(FileName, this.TextPath.Text + "\\"));
                }
                catch (Exception e)
                {

                }
            }

            // State 2 marks completion: the finish page is selected on the UI thread.
            if (nState == 2)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    this.dSkinLabel7.Text = "安装完毕";
                    this.TabIndex.SelectedIndex = 3;
                }));
                InsertState2("安装完毕");
                return true;
            }
            return true;
        }
        /// <summary>
        /// 结果状态
        /// </summary>
        private void InsertState2(string msg)
        {
            // BeginInvoke queues the append on the form's UI thread, whatever thread the native
            // callback runs on, and returns without waiting.
            this.BeginInvoke(new MethodInvoker(() =>
            {
                this.richTextBox1.AppendText(msg + "\r\n");
            }));
        }
        /// <summary>
        /// 进度条上方文本
        /// </summary>
        private void SetState1(string state1)
        {
            this.BeginInvoke(new MethodInvoker(() =>
            {
                dSkinLabel8.Text = state1;
            }));
        }
        /// <summary>
        /// 进度条
        /// </summary>
        private void SetPg(float value)
        {
            this.BeginInvoke(new MethodInvoker(() =>
            {
                // Scales 0..1 to the bar's default 0..100 range; Convert.ToInt32 rounds half to
                // even, so 0.375 becomes 38.
                this.progressBar1.Value = Convert.ToInt32(value * 100);
            }));
        }
        /// <summary>
        /// 截取字符串
        /// </summary>
        public static string IstallSubString(string Str, string SubStr)
        {
            if (string.IsNullOrEmpty(Str) || Str.Length == 0)
            {
                return "";
            }

            if (!Str.Contains(SubStr))
            {
                return "";
            }
            // Drops SubStr's length from the start: "D:\Game\data\a.pak" with "D:\Game\" yields
            // "data\a.pak".
            return Str.Substring(SubStr.Length);
        }

        private void Button4_Click(object sender, EventArgs e)
        {
            // Shows the main download window again before ending the whole process.
            DownLoad.Forms.TopLevel = true;
            DownLoad.Forms.TopLevel = false;
            DownLoad.Forms.Visible = true;
            Environment.Exit(0);
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // Each option runs in its own try, so a failure in one still lets the next run and the
            // process still exits.
            if (checkBox1.Checked)
            {
                try
                {
                    // Joins the file named by LoadData.Lnk to the chosen install folder and uses
                    // that file's folder as the working directory.
                    string Path = System.IO.Path.Combine(this.TextPath.Text, DownHelper.LoadData.Lnk);
                    StartGame(Path, System.IO.Path.GetDirectoryName(Path));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            if (this.CheckOpenGameFolder.Checked)
            {
                try
                {
                    System.Diagnostics.Process.Start("explorer.exe", this.TextPath.Text);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            if (this.CheckOpenGameZieFolder.Checked)
            {
                OpenFolderAndSelectFile(DownHelper.LoadData.SavePath, DownHelper.LoadData.FileName);
            }


            Environment.Exit(0);
        }

        //启动游戏
        private void StartGame(string gamePath, string path)
        {
            Process p = new Process();
            ProcessStartInfo info = new ProcessStartInfo(gamePath);
            p.StartInfo = info;
            // With shell execute off, gamePath is started directly as an executable rather than
            // through file associations.
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.WorkingDirectory = path;
            p.Start();
        }

        //打开下载目录
        private void OpenFolderAndSelectFile(string Path, string FileName)
        {
            try
            {
                // The "/select," argument makes Explorer open the download folder with the archive
                // highlighted.
                System.Diagnostics.Process.Start("Explorer.exe", "/select," + Path + @"\" + FileName);
            }
            catch (Exception err)
            {
                MessageBox.Show("打开下载目录失败：" + err.Message);
            }
        }
    }
}
