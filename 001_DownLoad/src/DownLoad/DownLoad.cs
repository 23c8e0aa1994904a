/*
 * Runs a fixed-size skinned window that fetches the account's list of download links from Server,
 * lets the user pick one and a save folder, then starts, pauses and resumes a task through XL
 * while a one-second polling loop mirrors the task status onto the start button, the two-line
 * status label and the progress bar. Control flows from Form1_Load to DownInt on a background
 * thread, and from the start button to GetDownLoadData and then DownStart. The state these steps
 * share lives in DownHelper.DownInfos, DownHelper.LoadData and DownHelper.Param. Each started task
 * is saved encrypted to download\data.dt so LoadDownData can offer to resume it at the next
 * launch, and a finished download marked for install is extracted with progress reported through
 * the LpArcProc callback.
 */
using DownLoad.Mivoro;
using DownLoad.Helper;
using DownLoad.Helper.DownDir;
using DownLoad.Helper.Web;
using DownLoadTool.Mivoro;
using LoadHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using XLDownload;

namespace DownLoad
{
    /// <summary>
    /// Main window; background threads reach its controls through Invoke or BeginInvoke, and its
    /// DownState drives what the single start button does.
    /// </summary>
    public class DownLoad : DSkin.Forms.DSkinForm
    {
        /// <summary>
        /// Opens DownSets.IndexUrl through IExplore when that setting is non-empty.
        /// </summary>
        private DSkin.Controls.DSkinButton BtStartIndexUrl;

        /// <summary>
        /// Starts Checked; its Click handler plays the music when Checked reads false and pauses it
        /// otherwise.
        /// </summary>
        private DSkin.Controls.DSkinCheckBox BgmCheck;

        /// <summary>
        /// Asks Server for the selected link and opens the returned DownLoadUrl through the shell
        /// instead of downloading it here.
        /// </summary>
        private DSkin.Controls.DSkinButton BtIEDown;

        private DSkin.Controls.DSkinButton BtStartQQ;

        /// <summary>
        /// Opens FormShoping as a modal dialog.
        /// </summary>
        private DSkin.Controls.DSkinButton BtMoneyMain;

        private DSkin.Controls.DSkinButton dSkinButton2;

        private DSkin.Controls.DSkinButton BtMiNiMzie;

        private DSkin.Controls.DSkinButton BtExit;

        /// <summary>
        /// Receives Percent * 100 from SetPG, so its value runs over the same range as a 0 to 1
        /// fraction scaled to whole percent.
        /// </summary>
        private DSkin.Controls.DSkinProgressBar ProgValue;

        /// <summary>
        /// Its Tag caches the last DownStates drawn, which SetDownState uses to skip redrawing an
        /// unchanged state.
        /// </summary>
        private DSkin.Controls.DSkinButton BtDownStart;

        /// <summary>
        /// Holds one entry per DownLink (ID and DownName); GetCheckedUID supplies the ID sent to
        /// Server when a download is requested.
        /// </summary>
        private ComBoxEx comBoxEx1;

        /// <summary>
        /// PathText is the save folder used for the existing-file check, the task parameters and
        /// the saved resume record; it can be changed only while DownState is 开始.
        /// </summary>
        private TextPathEx textPathEx1;

        /// <summary>
        /// SetState1 and SetState2 set its two text lines; the polling loop writes both every
        /// second during a download.
        /// </summary>
        private LbStateEx LabDownState;

        /// <summary>
        /// Backing field for DownState; it is written only through SetDownState so the button
        /// images stay in step with it.
        /// </summary>
        private DownStates _DownState;

        /// <summary>
        /// Thread running SetSendStateTh; it is never joined, it stops once SendGo is cleared.
        /// </summary>
        private Thread THSetSendState;

        /// <summary>
        /// Set in the constructor, so it refers to the most recently constructed window.
        /// </summary>
        public static DownLoad Forms;

        /// <summary>
        /// Plays BGM.mp3 once PlayMp3 has downloaded it; BgmCheck_Click pauses and resumes it.
        /// </summary>
        private readonly ClsMCI clsMCI = new ClsMCI();

        /// <summary>
        /// Loop flag for SetSendStateTh: set before the animation thread starts and cleared by any
        /// SetSendState call with start false.
        /// </summary>
        private bool SendGo = false;

        /// <summary>
        /// Keeps the delegate handed to SevenZipSetOwnerWindowEx64 referenced by the form, so the
        /// garbage collector cannot reclaim it while native code can still call it back.
        /// </summary>
        private DownLoad.HTT lpArcProcHold;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Reads return the cached state; writes go through SetDownState so the button look and the
        /// path selector follow every change.
        /// </summary>
        private DownStates DownState
        {
            get
            {
                return this._DownState;
            }
            set
            {
                this.SetDownState(value);
            }
        }

        public DownLoad()
        {
            // Stored before the controls are built so the static reference is available as soon as
            // construction starts.
            DownLoad.Forms = this;
            // With no default proxy, WebRequest calls that do not set their own proxy connect
            // directly rather than through the system proxy.
            WebRequest.DefaultWebProxy = null;
            this.InitializeComponent();
            Rs.Int();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Starts disabled so the button cannot be pressed before DownInt has loaded the link
            // list.
            this.DownState = DownStates.禁止;
            // XL.Init is tried a second time before giving up; on a second failure the message
            // asks for a restart, DownInt never runs and the button stays disabled.
            if (!XL.Init())
            {
                if (!XL.Init())
                {
                    this.ShowMsg("下载引擎初始化失败请重启本程序或重启电脑", false);
                    return;
                }
            }
            // The server call and JSON parsing run off the UI thread so the window stays
            // responsive during start-up.
            Thread thread = new Thread(new ThreadStart(this.DownInt))
            {
                IsBackground = true
            };
            thread.Start();
        }

        private void DownInt()
        {
            // Starts the dot animation; it runs until the next SetSendState call with start false.
            this.SetSendState("正在初始化请稍后", true);
            try
            {
                string text = Server.DownInt(DownHelper.AccountName);
                // The result is kept in DownHelper.DownInfos because the click handlers and
                // PlayMp3 read DownSets from it later.
                DownHelper.DownInfos = JsonConvert.DeserializeObject<DownInfo>(text);
                DownInfo downInfos = DownHelper.DownInfos;
                // An exact, case-sensitive match on "ok"; any other IntState is shown as the
                // message text and the button stays disabled.
                if (downInfos.IntState == "ok")
                {
                    // An empty list leaves the state at 禁止, so nothing can be started until links
                    // exist.
                    if (downInfos.DownInfoList.Count == 0)
                    {
                        this.SetSendState("请先到控制台添加下载链接", false);
                        this.ShowMsg("请先到控制台添加下载链接", false);
                        return;
                    }
                    // Sorts ascending by DownNameAdd, so the combo box lists the links in that
                    // order rather than the order the server sent.
                    downInfos.DownInfoList.Sort((DownServer.ServerV8._4.ConsoleHelper.DownLink a, DownServer.ServerV8._4.ConsoleHelper.DownLink b) => a.DownNameAdd.CompareTo(b.DownNameAdd));
                    foreach (DownServer.ServerV8._4.ConsoleHelper.DownLink current in downInfos.DownInfoList)
                    {
                        // Each AddCom call is marshalled separately because comBoxEx1 belongs to
                        // the UI thread and this method runs on a background thread.
                        base.Invoke(new MethodInvoker(delegate
                        {
                            this.comBoxEx1.AddCom(current.ID, current.DownName);
                        }));
                    }
                    base.Invoke(new MethodInvoker(delegate
                    {
                        // Selects the first entry so GetCheckedUID has a value even if the user
                        // never opens the list.
                        this.comBoxEx1.SetSelectIndex(0);
                    }));
                    // Music download gets its own thread so a slow BGM link does not delay
                    // enabling the button.
                    Thread thread = new Thread(new ThreadStart(this.PlayMp3))
                    {
                        IsBackground = true
                    };
                    thread.Start();
                    this.SetSendState("初始化完毕点击开始下载游戏........", false);
                    // Set before LoadDownData so a declined resume prompt leaves the button ready
                    // to start a new download.
                    this.DownState = DownStates.开始;
                    if (downInfos.DownSets.StartText != null && downInfos.DownSets.StartText.Length != 0)
                    {
                        this.ShowMsg(downInfos.DownSets.StartText, false);
                    }
                    // Runs only after a successful init, so a resume offer appears only once
                    // DownInfos and the combo box are filled.
                    this.LoadDownData();
                    if (downInfos.DownSets.GameName != null && downInfos.DownSets.GameName.Length > 0)
                    {
                        base.BeginInvoke(new MethodInvoker(delegate
                        {
                            this.Text = downInfos.DownSets.GameName;
                        }));
                    }
                }
                else
                {
                    this.ShowMsg(downInfos.IntState, false);
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as a network error, bad JSON or a missing list, clears
                // the status text and leaves the state at 禁止.
                this.SetSendState("", false);
        this.ShowMsg("下载器初始化失败：" + ex.Message, false);
            }
        }

        private void PlayMp3()
        {
            // Music is fetched only when Bgm is set and contains "http" in any letter case;
            // otherwise nothing plays.
            if (DownHelper.DownInfos.DownSets.Bgm != null && DownHelper.DownInfos.DownSets.Bgm.ToLower().Contains("http"))
            {
                DownHttp downHttp = new DownHttp();
                string text = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BGM.mp3");
                try
                {
                    // An old BGM.mp3 in the program folder is deleted first so the download always
                    // writes a fresh copy.
                    if (File.Exists(text))
                    {
                        File.Delete(text);
                    }
                    downHttp.Download(DownHelper.DownInfos.DownSets.Bgm, text);
                    base.Invoke(new MethodInvoker(delegate
                    {
            // The MCI player is given the relative name, so it resolves against the process's
            // current directory rather than BaseDirectory.
            this.clsMCI.FileName = "BGM.mp3";
            this.clsMCI.Play();
        }));
                }
                catch (Exception ex)
                {
                    this.ShowMsg("音乐链接播放错误:" + ex.Message, false);
                }
            }
        }

        /// <summary>
        /// With OK_EXIT true the box offers two choices; callers treat DialogResult.Yes as
        /// confirmation and any other result as cancel.
        /// </summary>
        private DialogResult ShowMsg(string MSG, bool OK_EXIT = false)
        {
            NewMessageBox newMessageBox = new NewMessageBox();
            newMessageBox.Msg = MSG;
            newMessageBox.IsShowOkAndExit = OK_EXIT;
            DialogResult result = newMessageBox.NewShowDialog(this);
            return result;
        }

        private void BtExit_Click(object sender, EventArgs e)
        {
            // Ends the process at once without raising FormClosing, so the XL.UnInit call in
            // DownLoad_FormClosing is not reached from this button.
            Environment.Exit(0);
        }

        private void BtMiNiMzie_Click(object sender, EventArgs e)
        {
            base.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// With start true, launches a new animation thread for msg; with start false, stops the
        /// animation and posts msg as the final text.
        /// </summary>
        private void SetSendState(string msg = "", bool start = false)
        {
            if (start)
            {
                this.THSetSendState = new Thread(() => this.SetSendStateTh(msg))
                {
                    IsBackground = true
                };
                this.SendGo = true;
                this.THSetSendState.Start();
                return;
            }
            this.SendGo = false;
            // BeginInvoke makes this callable from any thread without waiting for the UI.
            base.BeginInvoke(new MethodInvoker(delegate
            {
                this.LabDownState.SetState1(msg);
            }));
        }

        /// <summary>
        /// Cycles the text through 1 to 5 trailing dots and back to none every 500 ms; for msg
        /// "Wait" it shows "Wait.", "Wait..", "Wait...", "Wait....", "Wait.....", then "Wait"
        /// again.
        /// </summary>
        private void SetSendStateTh(string msg)
        {
            string StrState = msg;
            while (this.SendGo)
            {
                if (StrState == msg.ToString())
                {
                    StrState += ".";
                }
                else if (StrState == msg + ".")
                {
                    StrState += ".";
                }
                else if (StrState == msg + "..")
                {
                    StrState += ".";
                }
                else if (StrState == msg + "...")
                {
                    StrState += ".";
                }
                else if (StrState == msg + "....")
                {
                    StrState += ".";
                }
                else
                {
                    StrState = msg;
                }
                // Invoke blocks until the label is updated, so each tick lasts at least the update
                // plus the 500 ms sleep.
                base.Invoke(new MethodInvoker(delegate
                {
                    this.LabDownState.SetState1(StrState);
                }));
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// The button acts according to DownState: 开始 requests a new download on a background
        /// thread, 暂停 stops the current task, 继续 builds a fresh task from DownHelper.Param and
        /// starts it, and 禁止 does nothing.
        /// </summary>
        private void BtDownStart_Click(object sender, EventArgs e)
        {
            switch (this.DownState)
            {
                case DownStates.开始:
                    {
                        Thread thread = new Thread(new ThreadStart(this.GetDownLoadData))
                        {
                            IsBackground = true
                        };
                        thread.Start();
                        break;
                    }
                case DownStates.暂停:
                    XL.StopTask(DownHelper.LoadData.Task);
                    break;
                case DownStates.继续:
                    // A new handle replaces LoadData.Task; the running DownStart loop reads
                    // loadData.Task on each pass, so it picks up the replacement without
                    // restarting.
                    DownHelper.LoadData.Task = XL.CreateTask(DownHelper.Param);
                    XL.StartTask(DownHelper.LoadData.Task);
                    break;
            }
        }

        private void GetDownLoadData()
        {
            this.SetSendState("正在请求下载地址请稍后", true);
            // Disabling the button first keeps a second click from starting a parallel request
            // while this one runs.
            this.DownState = DownStates.禁止;
            try
            {
                string text = Server.GetDownLoadData(DownHelper.AccountName, this.comBoxEx1.GetCheckedUID());
                Console.WriteLine(text);
                // Replaces DownHelper.LoadData wholesale, so values restored earlier by
                // LoadDownData are dropped for a new request.
                DownHelper.LoadData = JsonConvert.DeserializeObject<DownLoadData>(text);
                DownLoadData loadData = DownHelper.LoadData;
                // Unlike DownInt, State is compared case-insensitively here, so "OK" also counts
                // as success.
                if (loadData.State.ToLower() == "ok")
                {
                    this.SetSendState("准备下载中...", false);
                    Console.WriteLine(loadData.DownLoadUrl);
                    // A null FileName yields the folder path itself, which File.Exists reports as
                    // absent, so the download proceeds without a prompt.
                    string path = Path.Combine(this.textPathEx1.PathText, loadData.FileName ?? "");
                    if (File.Exists(path))
                    {
                        DialogResult dialogResult = this.ShowMsg("您要下载的文件已经存在!\n\n点击确定删除文件重新下载\n\n点击取消打开文件所在目录", true);
                        // Yes deletes the file and continues; a failed delete is reported, but the
                        // download still goes ahead.
                        if (dialogResult == DialogResult.Yes)
                        {
                            try
                            {
                                File.Delete(path);
                            }
                            catch (Exception ex)
                            {
                                this.ShowMsg(ex.Message, false);
                            }
                        }
                        else
                        {
                            // Declining opens the folder with the file selected and returns the
                            // button to 开始 without downloading.
                            this.OpenFolderAndSelectFile(this.textPathEx1.PathText, loadData.FileName);
                            this.DownState = DownStates.开始;
                            this.LabDownState.SetState1("初始化完毕点击开始下载游戏........");
                            return;
                        }
                    }
                    // DownStart runs on this same background thread and keeps it busy until the
                    // task ends or fails.
                    this.DownStart();
                    return;
                }
                // Any non-ok State returns the button to 开始 before the reason is handled.
                this.SetSendState("初始化完毕点击开始下载游戏........", false);
                this.DownState = DownStates.开始;
                // For the membership-expired text, ShopUrl is opened instead of showing a message;
                // errors from starting it are ignored.
                if (loadData.State.Contains("下载器会员已到期"))
                {
                    try
                    {
                        if (loadData.ShopUrl != null && loadData.ShopUrl.Length > 0)
                        {
                            Process.Start(loadData.ShopUrl);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    this.ShowMsg(loadData.State, false);
                }
            }
            catch (Exception ex2)
            {
                this.SetSendState("初始化完毕点击开始下载游戏........", false);
                this.DownState = DownStates.开始;
                this.ShowMsg("Error:" + ex2.Message, false);
            }
        }

        /// <summary>
        /// Offers to resume the task recorded by SaveTaskData; every failure, from a missing key to
        /// bad JSON or a failed decrypt, is swallowed and no prompt appears.
        /// </summary>
        private void LoadDownData()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "download\\data.dt");
            if (File.Exists(path))
            {
                try
                {
                    string strInfo = File.ReadAllText(path);
                    // The key string must match the one SaveTaskData passes to TextEncrypt, or the
                    // decrypted text will not parse as JSON.
                    strInfo = PublicClass.TextDecrypt(strInfo, "ENCRYPTION_KEY_PLACEHOLDER");
                    JObject jObject = new JObject();
                    jObject = JObject.Parse(strInfo);
                    string text = jObject["FileName"].ToString();
                    string text2 = jObject["SavePath"].ToString();
                    string path2 = Path.Combine(text2, text + ".td");
                    string path3 = Path.Combine(text2, text + ".td.cfg");
                    // Resume is offered only when both FileName.td and FileName.td.cfg still exist
                    // in SavePath.
                    if (File.Exists(path2) && File.Exists(path3))
                    {
                        string text3 = jObject["Url"].ToString();
                        if (text3.Contains("http"))
                        {
                            // Writes into the existing DownHelper.LoadData, so that object must
                            // already be non-null here; otherwise the exception is swallowed and
                            // no resume is offered.
                            DownHelper.LoadData.DownLoadUrl = text3;
                            DownHelper.LoadData.FileName = text;
                            this.textPathEx1.SetPathText(text2);
                            DownHelper.LoadData.Install = jObject["install"].ToString();
                            DownHelper.LoadData.Lnk = jObject["lnk"].ToString();
                            DownHelper.LoadData.LnkName = jObject["lnkName"].ToString();
                            DownHelper.LoadData.LoadCookie = jObject["CK"].ToString();
                            DialogResult dialogResult = this.ShowMsg("您有一个未下载完成的任务\n点击确定继续下载\n点击取消删除任务", true);
                            // Yes rebuilds the task with IsResume set; any other answer deletes
                            // the two partial files while data.dt itself stays.
                            if (dialogResult == DialogResult.Yes)
                            {
                                XL.DownTaskParam downTaskParam = new XL.DownTaskParam
                    {
                                    TaskUrl = text3,
                                    SavePath = text2,
                                    FileName = text,
                                    IsResume = true,
                                    DisableAutoRename = false,
                                    IsOnlyOriginal = false,
                                    Reserved0 = 10,
                                    Cookies = DownHelper.LoadData.LoadCookie
                                };
                                DownHelper.Param = downTaskParam;
                                DownHelper.LoadData.Task = XL.CreateTask(downTaskParam);
                                // IsNewTask false tells DownStart to use the task just created
                                // instead of creating another from the current path.
                                DownHelper.LoadData.IsNewTask = false;
                                // DownStart blocks while it polls, so it gets its own thread
                                // rather than running on the UI thread inside the Load path.
                                Thread thread = new Thread(new ThreadStart(this.DownStart))
                                {
                                    IsBackground = true
                                };
                                thread.Start();
                            }
                            else
                            {
                                File.Delete(path2);
                                File.Delete(path3);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Creates the task if needed, records it, starts it, then polls once a second until the
        /// status is Noitem, Error or Complete; Pause and Stoppending keep the loop running so a
        /// resume from the button is picked up.
        /// </summary>
        private void DownStart()
        {
            if (DownHelper.LoadData.IsNewTask)
            {
                this.LabDownState.SetState1("创建下载任务中...");
                XL.DownTaskParam downTaskParam = new XL.DownTaskParam
                    {
                    TaskUrl = DownHelper.LoadData.DownLoadUrl,
                    SavePath = this.textPathEx1.PathText,
                    FileName = DownHelper.LoadData.FileName,
                    IsResume = true,
                    DisableAutoRename = false,
                    IsOnlyOriginal = false,
                    Reserved0 = 10,
                    Cookies = DownHelper.LoadData.LoadCookie
                };
                DownHelper.Param = downTaskParam;
                DownHelper.LoadData.Task = XL.CreateTask(downTaskParam);
            }
            // The resume record is written before starting, so an interrupted download can be
            // offered again at the next launch; it also sets LoadData.SavePath, which the Complete
            // branch relies on.
            this.SaveTaskData();
            DownLoadData loadData = DownHelper.LoadData;
            // If the start fails the button returns to 开始 and no polling happens.
            if (!XL.StartTask(loadData.Task))
            {
                this.ShowMsg("下载任务启动失败，请重试", false);
                this.SetSendState("初始化完毕点击开始下载游戏........", false);
                this.DownState = DownStates.开始;
                return;
            }
            XL.TaskInfo taskInfo = new XL.TaskInfo();
            bool flag = true;
            while (flag)
            {
                // Reads loadData.Task on every pass, so a task handle replaced by the 继续 button is
                // the one queried.
                XL.QueryTaskInfoEx(loadData.Task, taskInfo);
                switch (taskInfo.State)
                {
                    case XL.TaskStatus.Noitem:
                        this.DownState = DownStates.开始;
                        this.LabDownState.SetState1("下载出错：" + taskInfo.FailCode.ToString());
                        flag = false;
                        break;
                    case XL.TaskStatus.Error:
                        this.DownState = DownStates.开始;
                        this.LabDownState.SetState1("下载出错：" + taskInfo.FailCode.ToString());
                        flag = false;
                        break;
                    case XL.TaskStatus.Pause:
                        this.DownState = DownStates.继续;
                        this.LabDownState.SetState1("下载已暂停");
                        break;
                    case XL.TaskStatus.Download:
                        // While downloading the button shows 暂停, so the next click pauses the
                        // task.
                        this.DownState = DownStates.暂停;
                        // Zero speed with zero percent is treated as still connecting, so a 0.0%
                        // line is not shown before data arrives.
                        if (taskInfo.Speed == 0 && taskInfo.Percent == 0f)
                        {
                            this.LabDownState.SetState1("正在连接资源请稍后.....");
                        }
                        else
                        {
                            // Percent is a fraction: 0.4567 formats as "45.7%", and the speed is
                            // passed through StrHelper.CountSize.
                            this.LabDownState.SetState1(string.Format("进度：{0:0.0%} 下载速度：{1}/S", taskInfo.Percent, StrHelper.CountSize(taskInfo.Speed)));
                        }
                        string downSurplusTime = StrHelper.GetDownSurplusTime(taskInfo.TotalSize, taskInfo.TotalDownload, taskInfo.Speed);
                        string text = StrHelper.CountSize(taskInfo.TotalDownload) + "/" + StrHelper.CountSize(taskInfo.TotalSize) + " " + downSurplusTime;
                        this.LabDownState.SetState2(text);
                        break;
                    case XL.TaskStatus.Complete:
                        this.DownState = DownStates.禁止;
                        flag = false;
                        // Only the exact value "是" triggers installing; any other value just
                        // reports the finished download.
                        if (DownHelper.LoadData.Install == "是")
                        {
                            // Installing runs on the UI thread through Invoke, so this loop waits
                            // until setup of the install has returned.
                            base.Invoke(new MethodInvoker(delegate
                            {
                                // InstallType 1 hands over to InstallForm and hides this window;
                                // any other value extracts the archive with Zip7zHelper.
                                if (DownHelper.LoadData.InstallType == 1)
                                {
                                    Mivoro.InstallForm mivoro = new Mivoro.InstallForm();
                                    mivoro.StartPosition = FormStartPosition.CenterParent;
                                    mivoro.Show();
                                    base.Visible = false;
                                    return;
                                }
                                // The archive is SavePath joined with FileName, and it is
                                // extracted into SavePath itself.
                                Zip7zHelper.ZipFileName = Path.Combine(DownHelper.LoadData.SavePath, DownHelper.LoadData.FileName);
                                Zip7zHelper.ZipDriFile = DownHelper.LoadData.SavePath;
                                // The delegate is stored in a field before being passed to native
                                // code so it stays alive for later callbacks.
                                this.lpArcProcHold = new DownLoad.HTT(this.LpArcProc);
                                DownLoad.SevenZipSetOwnerWindowEx64(0, this.lpArcProcHold, 2146);
                                int num = Zip7zHelper.SStart();
                                // A non-zero result from SStart is treated as failure: the message
                                // adds Zip7zHelper.Error when set, and the download folder is
                                // opened.
                                if (num != 0)
                                {
                                    string text2 = "自动安装出错，无法自动安装 程序将为您打开下载目录！";
                                    if (Zip7zHelper.Error.Length > 0)
                                    {
                                        text2 = text2 + "\r\n\r\n错误代码： " + Zip7zHelper.Error;
                                    }
                                    this.ShowMsg(text2, false);
                                    this.OpenFolderAndSelectFile(DownHelper.LoadData.SavePath, DownHelper.LoadData.FileName);
                                }
                            }));
                        }
                        else
                        {
                            this.DownState = DownStates.开始;
                            this.LabDownState.SetState1("下载完毕 点我打开目录");
                            this.LabDownState.SetState2("");
                        }
                        break;
                    case XL.TaskStatus.Startpending:
                        this.DownState = DownStates.暂停;
                        this.LabDownState.SetState1("下载任务启动中请稍后.......");
                        break;
                    case XL.TaskStatus.Stoppending:
                        this.DownState = DownStates.继续;
                        this.LabDownState.SetState1("暂停中...");
                        break;
                }
                // Runs after every status, including the one that ends the loop, so the bar shows
                // the last reported percent.
                this.SetPG(taskInfo.Percent);
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Registers LpArcProc with the native library; the callback gets its address and state
        /// arguments as 32-bit ints.
        /// </summary>
        [DllImport("SevenZipSharp.dll", EntryPoint = "SevenZipSetOwnerWindowEx64")]
        private static extern int SevenZipSetOwnerWindowEx64(int hWnd, DownLoad.HTT lpArcProc, int dwStructSize);

        /// <summary>
        /// Reads two 64-bit counts at fixed byte offsets from lpEis and an ANSI string further on,
        /// turns them into progress and an entry name, and on nState 2 takes the finishing branch;
        /// it always returns true.
        /// </summary>
        private unsafe bool LpArcProc(int hWnd, int uMsg, int nState, int lpEis)
        {
            if (lpEis != 0)
            {
                long num = *(long*)(lpEis + 4 + 1040);
                long num2 = *(long*)(lpEis + 4 + 1040 + 8 + 8);
                IntPtr ptr = (IntPtr)(lpEis + 4 + 1040 + 8 + 8 + 8 + 4 + 4 + 4 + 2 + 8 + 8 + 8 + 8 + 513 + 3);
                string text = Marshal.PtrToStringAnsi(ptr);
                try
                {
                    // The second count over the first gives the fraction: 50 of 200 yields 0.25,
                    // shown as 25.00% with the bar at 25; for 0 of 0 the ratio is NaN, which fails
                    // the > 0 test.
                    float num3 = (float)num2 / (float)num;
                    string text2 = StrHelper.CountSize(num2) + "/" + StrHelper.CountSize(num);
                    if (num3 > 0f)
                    {
                        this.SetPG(num3);
                        string text3 = string.Format("正在安装游戏：{0:0.00%}   {1}", num3, text2);
                        this.LabDownState.SetState1(text3);
                    }
                    // Shows the entry path with the SavePath prefix removed, or an empty name when
                    // the path does not contain it.
                    this.LabDownState.SetState2("抽取中：" + DownLoad.IstallSubString(text, DownHelper.LoadData.SavePath + "\\"));
                }
                catch (Exception)
                {
                }
            }
            if (nState == 2)
            {
                this.DownState = DownStates.开始;
                this.LabDownState.SetState1("安装完毕 点我打开目录");
                // The shortcut target and the started program are both the Lnk value joined to
                // SavePath; the desktop shortcut is named LnkName.
                string lnkPath = Path.Combine(DownHelper.LoadData.SavePath, DownHelper.LoadData.Lnk);
                Shortcut.CreateDesktopShortcut(lnkPath, DownHelper.LoadData.LnkName, "", "");
                this.OpenFolderAndSelectFile(DownHelper.LoadData.SavePath, DownHelper.LoadData.FileName);
                this.StartGame("", lnkPath, Path.GetDirectoryName(lnkPath));
            }
            return true;
        }

        /// <summary>
        /// With UseShellExecute false, gamePath must name something that can be started directly as
        /// a process; it runs in the given working directory with LoginInfo as its arguments.
        /// </summary>
        private void StartGame(string LoginInfo, string gamePath, string path)
        {
            Process process = new Process();
            ProcessStartInfo processStartInfo = new ProcessStartInfo(gamePath, LoginInfo);
            process.StartInfo = processStartInfo;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.WorkingDirectory = path;
            process.Start();
        }

        /// <summary>
        /// Percent is a 0 to 1 fraction; Convert.ToInt32 rounds half to even, so 0.456 becomes 46
        /// and 0.125 becomes 12. BeginInvoke lets any thread call this.
        /// </summary>
        private void SetPG(float Percent)
        {
            base.BeginInvoke(new MethodInvoker(delegate
            {
                this.ProgValue.Value = Convert.ToInt32(Percent * 100f);
            }));
        }

        /// <summary>
        /// Checks Contains rather than StartsWith, then always cuts the first SubStr.Length
        /// characters: "D:\G\a.dat" with "D:\G\" gives "a.dat", and a path without SubStr gives "".
        /// </summary>
        public static string IstallSubString(string Str, string SubStr)
        {
            if (!Str.Contains(SubStr))
            {
                return "";
            }
            return Str.Substring(SubStr.Length);
        }

        /// <summary>
        /// Writes the keys LoadDownData reads back (Url, FileName, SavePath, install, lnk, lnkName,
        /// CK), encrypted with the same key string; any failure, such as a missing download folder,
        /// is swallowed.
        /// </summary>
        private void SaveTaskData()
        {
            JObject jObject = new JObject();
            DownLoadData loadData = DownHelper.LoadData;
            try
            {
                // Stores the chosen folder on LoadData as well, because the install path and
                // LpArcProc read SavePath from there rather than from the text box.
                DownHelper.LoadData.SavePath = this.textPathEx1.PathText;
                jObject.Add("Url", loadData.DownLoadUrl);
                jObject.Add("FileName", loadData.FileName);
                jObject.Add("SavePath", this.textPathEx1.PathText);
                jObject.Add("install", loadData.Install);
                jObject.Add("lnk", loadData.Lnk);
                jObject.Add("lnkName", loadData.LnkName);
                jObject.Add("CK", loadData.LoadCookie);
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "download\\data.dt");
                string contents = PublicClass.TextEncrypt(jObject.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
                File.WriteAllText(path, contents);
            }
            catch (Exception)
            {
            }
        }

        private void DownLoad_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs XL.UnInit before the process exits; this is the only path in this form that
            // calls it.
            XL.UnInit();
            Environment.Exit(0);
        }

        private void OpenFolderAndSelectFile(string Path, string FileName)
        {
            try
            {
                // The "/select," form opens the folder with the file highlighted; folder and name
                // are joined with a single backslash.
                Process.Start("Explorer.exe", "/select," + Path + "\\" + FileName);
            }
            catch (Exception ex)
            {
                this.ShowMsg(ex.Message, false);
            }
        }

        private void BtStartIndexUrl_Click(object sender, EventArgs e)
        {
            string indexUrl = DownHelper.DownInfos.DownSets.IndexUrl;
            if (indexUrl != null && indexUrl.Length > 0)
            {
                Process.Start("IExplore", indexUrl);
            }
        }

        private void BtStartQQ_Click(object sender, EventArgs e)
        {
            string qQ = DownHelper.DownInfos.DownSets.QQ;
            if (qQ != null && qQ.Length > 0)
            {
                // The QQ value is escaped with Uri.EscapeDataString before being placed in the
                // query string.
                Process.Start("http://wpa.qq.com/msgrd?V=3&uin=" + Uri.EscapeDataString(qQ));
            }
        }

        private void BtMoneyMain_Click(object sender, EventArgs e)
        {
            Mivoro.FormShoping mivoro = new Mivoro.FormShoping();
            mivoro.StartPosition = FormStartPosition.CenterParent;
            mivoro.ShowDialog();
        }

        private void BgmCheck_Click(object sender, EventArgs e)
        {
            if (!this.BgmCheck.Checked)
            {
                this.clsMCI.Play();
                return;
            }
            this.clsMCI.Puase();
        }

        /// <summary>
        /// Makes the same server request as GetDownLoadData but synchronously on the UI thread, and
        /// matches State exactly against "ok" before opening DownLoadUrl through the shell.
        /// </summary>
        private void BtIEDown_Click(object sender, EventArgs e)
        {
            try
            {
                string text = Server.GetDownLoadData(DownHelper.AccountName, this.comBoxEx1.GetCheckedUID());
                JObject jObject = JObject.Parse(text);
                string text2 = jObject["State"].ToString();
                if (text2 == "ok")
                {
                    Process.Start(jObject["DownLoadUrl"].ToString());
                }
                else
                {
                    this.ShowMsg(text2, false);
                }
            }
            catch (Exception ex)
            {
                this.ShowMsg(ex.Message, false);
            }
        }

        /// <summary>
        /// The field is always updated, but the button is redrawn only when the state differs from
        /// the one cached in Tag; this matters because DownStart sets the state on every one-second
        /// poll.
        /// </summary>
        private void SetDownState(DownStates state)
        {
            this._DownState = state;
            if (this.BtDownStart.Tag != null && state == (DownStates)this.BtDownStart.Tag) return;
            // Tag is updated before the redraw is marshalled, so a repeat call that arrives before
            // the redraw runs is skipped as well.
            this.BtDownStart.Tag = state;
            if (this.BtDownStart.InvokeRequired)
            {
                base.BeginInvoke(new MethodInvoker(delegate
                {
                    this.SetDownState_(state);
                }));
                return;
            }
            this.SetDownState_(state);
        }

        /// <summary>
        /// Each state sets all three button images; only 开始 lets the user change the save folder,
        /// and only 禁止 disables the button.
        /// </summary>
        private void SetDownState_(DownStates states)
        {
            switch (states)
            {
                case DownStates.开始:
                    this.BtDownStart.NormalImage = Rs.DownStart_1;
                    this.BtDownStart.HoverImage = Rs.DownStart_2;
                    this.BtDownStart.PressedImage = Rs.DownStart_3;
                    this.BtDownStart.Enabled = true;
                    this.textPathEx1.SetSelectPathEnabled(true);
                    return;
                case DownStates.暂停:
                    this.BtDownStart.NormalImage = Rs.DownSuspend_1;
                    this.BtDownStart.HoverImage = Rs.DownSuspend_2;
                    this.BtDownStart.PressedImage = Rs.DownSuspend_3;
                    this.BtDownStart.Enabled = true;
                    this.textPathEx1.SetSelectPathEnabled(false);
                    return;
                case DownStates.继续:
                    this.BtDownStart.NormalImage = Rs.DownContinue_1;
                    this.BtDownStart.HoverImage = Rs.DownContinue_2;
                    this.BtDownStart.PressedImage = Rs.DownContinue_3;
                    this.BtDownStart.Enabled = true;
                    this.textPathEx1.SetSelectPathEnabled(false);
                    return;
                case DownStates.禁止:
                    this.BtDownStart.NormalImage = Rs.DownProhibit;
                    this.BtDownStart.HoverImage = Rs.DownProhibit;
                    this.BtDownStart.PressedImage = Rs.DownProhibit;
                    this.BtDownStart.Enabled = false;
                    this.textPathEx1.SetSelectPathEnabled(false);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Disposes the component container that owns the custom label, path box and combo box
        /// before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and positions the controls, loads their images from the form's resources, and
        /// wires the Click, Load and FormClosing handlers; BgmCheck starts Checked and the window
        /// has no control box and cannot be resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(DownLoad));
            this.BtStartIndexUrl = new DSkin.Controls.DSkinButton();
            this.BgmCheck = new DSkin.Controls.DSkinCheckBox();
            this.BtIEDown = new DSkin.Controls.DSkinButton();
            this.BtStartQQ = new DSkin.Controls.DSkinButton();
            this.BtMoneyMain = new DSkin.Controls.DSkinButton();
            this.dSkinButton2 = new DSkin.Controls.DSkinButton();
            this.BtMiNiMzie = new DSkin.Controls.DSkinButton();
            this.BtExit = new DSkin.Controls.DSkinButton();
            this.ProgValue = new DSkin.Controls.DSkinProgressBar();
            this.BtDownStart = new DSkin.Controls.DSkinButton();
            this.LabDownState = new DownLoadTool.Mivoro.LbStateEx(this.components);
            this.textPathEx1 = new DownLoadTool.Mivoro.TextPathEx(this.components);
            this.comBoxEx1 = new DownLoadTool.Mivoro.ComBoxEx(this.components);
            base.SuspendLayout();
            this.BtStartIndexUrl.ButtonBorderColor = System.Drawing.Color.Empty;
            this.BtStartIndexUrl.ButtonBorderWidth = 1;
            this.BtStartIndexUrl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtStartIndexUrl.DialogResult = System.Windows.Forms.DialogResult.None;
            this.BtStartIndexUrl.HoverColor = System.Drawing.Color.Empty;
            this.BtStartIndexUrl.HoverImage = (System.Drawing.Image)componentResourceManager.GetObject("BtStartIndexUrl.HoverImage");
            this.BtStartIndexUrl.Location = new System.Drawing.Point(183, 16);
            this.BtStartIndexUrl.Name = "BtStartIndexUrl";
            this.BtStartIndexUrl.NormalImage = (System.Drawing.Image)componentResourceManager.GetObject("BtStartIndexUrl.NormalImage");
            this.BtStartIndexUrl.PressColor = System.Drawing.Color.Empty;
            this.BtStartIndexUrl.PressedImage = (System.Drawing.Image)componentResourceManager.GetObject("BtStartIndexUrl.PressedImage");
            this.BtStartIndexUrl.Radius = 10;
            this.BtStartIndexUrl.ShowButtonBorder = true;
            this.BtStartIndexUrl.Size = new System.Drawing.Size(70, 21);
            this.BtStartIndexUrl.TabIndex = 28;
            this.BtStartIndexUrl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.BtStartIndexUrl.TextPadding = 0;
            this.BtStartIndexUrl.Click += new System.EventHandler(this.BtStartIndexUrl_Click);
            this.BgmCheck.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.BgmCheck.Checked = true;
            this.BgmCheck.CheckFlagColor = System.Drawing.Color.Maroon;
            this.BgmCheck.CheckFlagColorDisabled = System.Drawing.Color.Black;
            this.BgmCheck.CheckRectBackColorDisabled = System.Drawing.Color.Black;
            this.BgmCheck.CheckRectBackColorHighLight = System.Drawing.Color.Black;
            this.BgmCheck.CheckRectBackColorNormal = System.Drawing.Color.Black;
            this.BgmCheck.CheckRectBackColorPressed = System.Drawing.Color.Black;
            this.BgmCheck.CheckRectColor = System.Drawing.Color.Maroon;
            this.BgmCheck.CheckRectColorDisabled = System.Drawing.Color.Maroon;
            this.BgmCheck.CheckRectWidth = 14;
            this.BgmCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.BgmCheck.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BgmCheck.ForeColor = System.Drawing.Color.BurlyWood;
            this.BgmCheck.InnerPaddingWidth = 2;
            this.BgmCheck.InnerRectInflate = 3;
            this.BgmCheck.Location = new System.Drawing.Point(138, 18);
            this.BgmCheck.Name = "BgmCheck";
            this.BgmCheck.Size = new System.Drawing.Size(50, 19);
            this.BgmCheck.SpaceBetweenCheckMarkAndText = 3;
            this.BgmCheck.TabIndex = 32;
            this.BgmCheck.Text = "音乐";
            this.BgmCheck.TextColorDisabled = System.Drawing.Color.Gray;
            this.BgmCheck.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
            this.BgmCheck.Click += new System.EventHandler(this.BgmCheck_Click);
            this.BtIEDown.ButtonBorderColor = System.Drawing.Color.Empty;
            this.BtIEDown.ButtonBorderWidth = 1;
            this.BtIEDown.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtIEDown.DialogResult = System.Windows.Forms.DialogResult.None;
            this.BtIEDown.HoverColor = System.Drawing.Color.Empty;
            this.BtIEDown.HoverImage = (System.Drawing.Image)componentResourceManager.GetObject("BtIEDown.HoverImage");
            this.BtIEDown.Location = new System.Drawing.Point(387, 16);
            this.BtIEDown.Name = "BtIEDown";
            this.BtIEDown.NormalImage = (System.Drawing.Image)componentResourceManager.GetObject("BtIEDown.NormalImage");
            this.BtIEDown.PressColor = System.Drawing.Color.Empty;
            this.BtIEDown.PressedImage = (System.Drawing.Image)componentResourceManager.GetObject("BtIEDown.PressedImage");
            this.BtIEDown.Radius = 10;
            this.BtIEDown.ShowButtonBorder = true;
            this.BtIEDown.Size = new System.Drawing.Size(70, 21);
            this.BtIEDown.TabIndex = 31;
            this.BtIEDown.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.BtIEDown.TextPadding = 0;
            this.BtIEDown.Click += new System.EventHandler(this.BtIEDown_Click);
            this.BtStartQQ.ButtonBorderColor = System.Drawing.Color.Empty;
            this.BtStartQQ.ButtonBorderWidth = 1;
            this.BtStartQQ.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtStartQQ.DialogResult = System.Windows.Forms.DialogResult.None;
            this.BtStartQQ.HoverColor = System.Drawing.Color.Empty;
            this.BtStartQQ.HoverImage = (System.Drawing.Image)componentResourceManager.GetObject("BtStartQQ.HoverImage");
            this.BtStartQQ.Location = new System.Drawing.Point(319, 16);
            this.BtStartQQ.Name = "BtStartQQ";
            this.BtStartQQ.NormalImage = (System.Drawing.Image)componentResourceManager.GetObject("BtStartQQ.NormalImage");
            this.BtStartQQ.PressColor = System.Drawing.Color.Empty;
            this.BtStartQQ.PressedImage = (System.Drawing.Image)componentResourceManager.GetObject("BtStartQQ.PressedImage");
            this.BtStartQQ.Radius = 10;
            this.BtStartQQ.ShowButtonBorder = true;
            this.BtStartQQ.Size = new System.Drawing.Size(70, 21);
            this.BtStartQQ.TabIndex = 30;
            this.BtStartQQ.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.BtStartQQ.TextPadding = 0;
            this.BtStartQQ.Click += new System.EventHandler(this.BtStartQQ_Click);
            this.BtMoneyMain.ButtonBorderColor = System.Drawing.Color.Empty;
            this.BtMoneyMain.ButtonBorderWidth = 1;
            this.BtMoneyMain.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtMoneyMain.DialogResult = System.Windows.Forms.DialogResult.None;
            this.BtMoneyMain.HoverColor = System.Drawing.Color.Empty;
            this.BtMoneyMain.HoverImage = (System.Drawing.Image)componentResourceManager.GetObject("BtMoneyMain.HoverImage");
            this.BtMoneyMain.Location = new System.Drawing.Point(251, 16);
            this.BtMoneyMain.Name = "BtMoneyMain";
            this.BtMoneyMain.NormalImage = (System.Drawing.Image)componentResourceManager.GetObject("BtMoneyMain.NormalImage");
            this.BtMoneyMain.PressColor = System.Drawing.Color.Empty;
            this.BtMoneyMain.PressedImage = (System.Drawing.Image)componentResourceManager.GetObject("BtMoneyMain.PressedImage");
            this.BtMoneyMain.Radius = 10;
            this.BtMoneyMain.ShowButtonBorder = true;
            this.BtMoneyMain.Size = new System.Drawing.Size(70, 21);
            this.BtMoneyMain.TabIndex = 29;
            this.BtMoneyMain.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.BtMoneyMain.TextPadding = 0;
            this.BtMoneyMain.Click += new System.EventHandler(this.BtMoneyMain_Click);
            this.dSkinButton2.ButtonBorderWidth = 1;
            this.dSkinButton2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.dSkinButton2.DialogResult = System.Windows.Forms.DialogResult.None;
            this.dSkinButton2.HoverColor = System.Drawing.Color.Empty;
            this.dSkinButton2.HoverImage = null;
            this.dSkinButton2.Location = new System.Drawing.Point(462, 19);
            this.dSkinButton2.Name = "dSkinButton2";
            this.dSkinButton2.NormalImage = (System.Drawing.Image)componentResourceManager.GetObject("dSkinButton2.NormalImage");
            this.dSkinButton2.PressColor = System.Drawing.Color.Empty;
            this.dSkinButton2.PressedImage = null;
            this.dSkinButton2.Radius = 10;
            this.dSkinButton2.ShowButtonBorder = true;
            this.dSkinButton2.Size = new System.Drawing.Size(18, 18);
            this.dSkinButton2.TabIndex = 27;
            this.dSkinButton2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.dSkinButton2.TextPadding = 0;
            this.dSkinButton2.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.BtMiNiMzie.ButtonBorderWidth = 1;
            this.BtMiNiMzie.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtMiNiMzie.DialogResult = System.Windows.Forms.DialogResult.None;
            this.BtMiNiMzie.HoverColor = System.Drawing.Color.Empty;
            this.BtMiNiMzie.HoverImage = null;
            this.BtMiNiMzie.Location = new System.Drawing.Point(483, 19);
            this.BtMiNiMzie.Name = "BtMiNiMzie";
            this.BtMiNiMzie.NormalImage = (System.Drawing.Image)componentResourceManager.GetObject("BtMiNiMzie.NormalImage");
            this.BtMiNiMzie.PressColor = System.Drawing.Color.Empty;
            this.BtMiNiMzie.PressedImage = null;
            this.BtMiNiMzie.Radius = 10;
            this.BtMiNiMzie.ShowButtonBorder = true;
            this.BtMiNiMzie.Size = new System.Drawing.Size(18, 18);
            this.BtMiNiMzie.TabIndex = 26;
            this.BtMiNiMzie.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.BtMiNiMzie.TextPadding = 0;
            this.BtMiNiMzie.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.BtMiNiMzie.Click += new System.EventHandler(this.BtMiNiMzie_Click);
            this.BtExit.ButtonBorderWidth = 1;
            this.BtExit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtExit.DialogResult = System.Windows.Forms.DialogResult.None;
            this.BtExit.HoverColor = System.Drawing.Color.Empty;
            this.BtExit.HoverImage = null;
            this.BtExit.Location = new System.Drawing.Point(504, 19);
            this.BtExit.Name = "BtExit";
            this.BtExit.NormalImage = (System.Drawing.Image)componentResourceManager.GetObject("BtExit.NormalImage");
            this.BtExit.PressColor = System.Drawing.Color.Empty;
            this.BtExit.PressedImage = null;
            this.BtExit.Radius = 10;
            this.BtExit.ShowButtonBorder = true;
            this.BtExit.Size = new System.Drawing.Size(18, 18);
            this.BtExit.TabIndex = 25;
            this.BtExit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.BtExit.TextPadding = 0;
            this.BtExit.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.BtExit.Click += new System.EventHandler(this.BtExit_Click);
            this.ProgValue.AutoSize = false;
            this.ProgValue.BackgroundImage = (System.Drawing.Image)componentResourceManager.GetObject("ProgValue.BackgroundImage");
            this.ProgValue.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ProgValue.ForeColor = System.Drawing.Color.Red;
            this.ProgValue.ForeColors = new System.Drawing.Color[]
            {
                System.Drawing.Color.FromArgb(200, 200, 200)
            };
            this.ProgValue.ForeColorsAngle = 90f;
            this.ProgValue.ForeImage = (System.Drawing.Image)componentResourceManager.GetObject("ProgValue.ForeImage");
            this.ProgValue.Location = new System.Drawing.Point(176, 103);
            this.ProgValue.Name = "ProgValue";
            this.ProgValue.Size = new System.Drawing.Size(303, 18);
            this.ProgValue.TabIndex = 34;
            this.ProgValue.Text = "0%";
            this.ProgValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.BtDownStart.ButtonBorderColor = System.Drawing.Color.Empty;
            this.BtDownStart.ButtonBorderWidth = 1;
            this.BtDownStart.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtDownStart.DialogResult = System.Windows.Forms.DialogResult.None;
            this.BtDownStart.HoverColor = System.Drawing.Color.Empty;
            this.BtDownStart.HoverImage = (System.Drawing.Image)componentResourceManager.GetObject("BtDownStart.HoverImage");
            this.BtDownStart.Location = new System.Drawing.Point(482, 96);
            this.BtDownStart.Name = "BtDownStart";
            this.BtDownStart.NormalImage = (System.Drawing.Image)componentResourceManager.GetObject("BtDownStart.NormalImage");
            this.BtDownStart.PressColor = System.Drawing.Color.Empty;
            this.BtDownStart.PressedImage = (System.Drawing.Image)componentResourceManager.GetObject("BtDownStart.PressedImage");
            this.BtDownStart.Radius = 10;
            this.BtDownStart.ShowButtonBorder = true;
            this.BtDownStart.Size = new System.Drawing.Size(46, 33);
            this.BtDownStart.TabIndex = 33;
            this.BtDownStart.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.BtDownStart.TextPadding = 0;
            this.BtDownStart.Click += new System.EventHandler(this.BtDownStart_Click);
            this.LabDownState.BackColor = System.Drawing.Color.Transparent;
            this.LabDownState.BitmapCache = false;
            this.LabDownState.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LabDownState.Location = new System.Drawing.Point(181, 135);
            this.LabDownState.Name = "LabDownState";
            this.LabDownState.RightBottom = (System.Drawing.Image)componentResourceManager.GetObject("LabDownState.RightBottom");
            this.LabDownState.Size = new System.Drawing.Size(307, 36);
            this.LabDownState.TabIndex = 37;
            this.textPathEx1.BackColor = System.Drawing.Color.Transparent;
            this.textPathEx1.BitmapCache = false;
            this.textPathEx1.Location = new System.Drawing.Point(181, 68);
            this.textPathEx1.Name = "textPathEx1";
            this.textPathEx1.RightBottom = (System.Drawing.Image)componentResourceManager.GetObject("textPathEx1.RightBottom");
            this.textPathEx1.Size = new System.Drawing.Size(302, 21);
            this.textPathEx1.TabIndex = 36;
            this.comBoxEx1.BackColor = System.Drawing.Color.Transparent;
            this.comBoxEx1.BitmapCache = false;
            this.comBoxEx1.Location = new System.Drawing.Point(181, 42);
            this.comBoxEx1.Name = "comBoxEx1";
            this.comBoxEx1.RightBottom = (System.Drawing.Image)componentResourceManager.GetObject("comBoxEx1.RightBottom");
            this.comBoxEx1.Size = new System.Drawing.Size(307, 20);
            this.comBoxEx1.TabIndex = 35;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = (System.Drawing.Image)componentResourceManager.GetObject("$this.BackgroundImage");
            base.CanResize = false;
            base.CaptionShowMode = DSkin.TextShowModes.None;
            base.ClientSize = new System.Drawing.Size(542, 187);
            base.ControlBox = false;
            base.Controls.Add(this.LabDownState);
            base.Controls.Add(this.textPathEx1);
            base.Controls.Add(this.comBoxEx1);
            base.Controls.Add(this.ProgValue);
            base.Controls.Add(this.BtDownStart);
            base.Controls.Add(this.BtStartIndexUrl);
            base.Controls.Add(this.BgmCheck);
            base.Controls.Add(this.BtIEDown);
            base.Controls.Add(this.BtStartQQ);
            base.Controls.Add(this.BtMoneyMain);
            base.Controls.Add(this.dSkinButton2);
            base.Controls.Add(this.BtMiNiMzie);
            base.Controls.Add(this.BtExit);
            base.DoubleClickMaximized = false;
            base.DrawIcon = false;
            base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
            base.Name = "DownLoad";
            this.Text = "高速下载器";
            base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DownLoad_FormClosing);
            base.Load += new System.EventHandler(this.Form1_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Callback signature passed to SevenZipSetOwnerWindowEx64; lpEis carries an address as an
        /// int and is 0 when there is no data to read.
        /// </summary>
        private delegate bool HTT(int hWnd, int uMsg, int nState, int lpEis);
    }
}
