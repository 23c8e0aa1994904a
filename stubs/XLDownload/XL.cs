// Stand-in for the native download engine xldl.dll (XL_Init, XL_CreateTask, XL_StartTask, XL_StopTask,
// XL_QueryTaskInfoEx, XL_UnInit), which cannot be had here. It downloads over plain HTTP into
// SavePath\FileName, keeps the unfinished data in FileName.td with FileName.td.cfg beside it (as the
// engine does) and resumes from them with a Range request.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace XLDownload
{
    public static class XL
    {
        public enum TaskStatus
        {
            Noitem = 0,
            Error = 1,
            Pause = 2,
            Download = 3,
            Complete = 4,
            Startpending = 5,
            Stoppending = 6
        }

        // Error codes as the engine names them.
        public enum TaskError
        {
            Unknown = 0,
            DiskCreate = 1,
            DiskWrite = 2,
            DiskRename = 4,
            DownInvalid = 16,
            Timeout = 64
        }

        public class DownTaskParam
        {
            public string TaskUrl;
            public string SavePath;
            public string FileName;
            public string Cookies;
            public bool IsResume;
            public bool DisableAutoRename;
            public bool IsOnlyOriginal;
            public int Reserved0;
        }

        public class TaskInfo
        {
            public TaskStatus State;
            public TaskError FailCode;
            public int Speed;
            public float Percent;
            public long TotalSize;
            public long TotalDownload;
        }

        private class Task
        {
            public DownTaskParam Param;
            public TaskStatus State = TaskStatus.Pause;
            public TaskError FailCode;
            public long TotalSize, TotalDownload;
            public int Speed;
            public volatile bool Stop;
            public Thread Thread;
        }

        private static readonly Dictionary<IntPtr, Task> Tasks = new Dictionary<IntPtr, Task>();
        private static readonly Dictionary<string, object> FileLocks = new Dictionary<string, object>();
        private static int LastHandle;

        public static bool Init()
        {
            return true;
        }

        public static bool UnInit()
        {
            lock (Tasks)
            {
                foreach (Task task in Tasks.Values)
                {
                    task.Stop = true;
                }
            }
            return true;
        }

        public static IntPtr CreateTask(DownTaskParam param)
        {
            if (param == null || string.IsNullOrEmpty(param.TaskUrl) || string.IsNullOrEmpty(param.FileName))
            {
                return IntPtr.Zero;
            }
            lock (Tasks)
            {
                IntPtr handle = (IntPtr)(++LastHandle);
                Tasks[handle] = new Task { Param = param };
                return handle;
            }
        }

        public static bool StartTask(IntPtr handle)
        {
            Task task = Find(handle);
            if (task == null)
            {
                return false;
            }
            lock (task)
            {
                if (task.Thread != null && task.Thread.IsAlive)
                {
                    return true;
                }
                task.Stop = false;
                task.State = TaskStatus.Startpending;
                task.Thread = new Thread(() => Run(task)) { IsBackground = true };
                task.Thread.Start();
            }
            return true;
        }

        public static bool StopTask(IntPtr handle)
        {
            Task task = Find(handle);
            if (task == null)
            {
                return false;
            }
            lock (task)
            {
                if (task.Thread != null && task.Thread.IsAlive)
                {
                    task.Stop = true;
                    task.State = TaskStatus.Stoppending;
                }
            }
            return true;
        }

        public static bool QueryTaskInfoEx(IntPtr handle, TaskInfo info)
        {
            Task task = Find(handle);
            if (task == null)
            {
                info.State = TaskStatus.Noitem;
                return false;
            }
            info.State = task.State;
            info.FailCode = task.FailCode;
            info.Speed = task.Speed;
            info.TotalSize = task.TotalSize;
            info.TotalDownload = task.TotalDownload;
            info.Percent = task.TotalSize > 0 ? (float)task.TotalDownload / task.TotalSize : 0f;
            return true;
        }

        private static Task Find(IntPtr handle)
        {
            lock (Tasks)
            {
                Task task;
                return Tasks.TryGetValue(handle, out task) ? task : null;
            }
        }

        private static void Run(Task task)
        {
            DownTaskParam p = task.Param;
            string file = Path.Combine(p.SavePath ?? "", p.FileName);
            string td = file + ".td", cfg = td + ".cfg";
            object fileLock;
            lock (FileLocks)
            {
                if (!FileLocks.TryGetValue(file, out fileLock))
                {
                    FileLocks[file] = fileLock = new object();
                }
            }
            // A task created again for the same file (continue after pause) waits for the old one to let go.
            lock (fileLock)
            {
                TaskError stage = TaskError.DiskCreate;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
                    long have = p.IsResume && File.Exists(td) && File.Exists(cfg) ? new FileInfo(td).Length : 0;
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(p.TaskUrl);
                    request.Timeout = request.ReadWriteTimeout = 30000;
                    if (!string.IsNullOrEmpty(p.Cookies))
                    {
                        request.Headers[HttpRequestHeader.Cookie] = p.Cookies;
                    }
                    if (have > 0)
                    {
                        request.AddRange(have);
                    }
                    stage = TaskError.DownInvalid;
                    HttpWebResponse response;
                    try
                    {
                        response = (HttpWebResponse)request.GetResponse();
                    }
                    catch (WebException ex) when (have > 0 && ex.Response is HttpWebResponse r && (int)r.StatusCode == 416)
                    {
                        // The data is already whole: only the rename was missing.
                        r.Close();
                        task.TotalSize = task.TotalDownload = have;
                        Finish(task, file, td, cfg);
                        return;
                    }
                    using (response)
                    using (Stream input = response.GetResponseStream())
                    {
                        if (response.StatusCode != HttpStatusCode.PartialContent)
                        {
                            have = 0;
                        }
                        task.TotalDownload = have;
                        task.TotalSize = response.ContentLength >= 0 ? have + response.ContentLength : 0;
                        stage = TaskError.DiskWrite;
                        File.WriteAllText(cfg, p.TaskUrl + "\n" + task.TotalSize + "\n");
                        using (FileStream output = new FileStream(td, have > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                        {
                            task.State = TaskStatus.Download;
                            byte[] buffer = new byte[65536];
                            Stopwatch clock = Stopwatch.StartNew();
                            long mark = have;
                            int n;
                            while (!task.Stop)
                            {
                                stage = TaskError.Timeout;
                                n = input.Read(buffer, 0, buffer.Length);
                                if (n <= 0)
                                {
                                    break;
                                }
                                stage = TaskError.DiskWrite;
                                output.Write(buffer, 0, n);
                                task.TotalDownload += n;
                                if (clock.ElapsedMilliseconds >= 1000)
                                {
                                    task.Speed = (int)((task.TotalDownload - mark) * 1000 / clock.ElapsedMilliseconds);
                                    mark = task.TotalDownload;
                                    clock.Restart();
                                }
                            }
                        }
                    }
                    task.Speed = 0;
                    if (task.Stop)
                    {
                        task.State = TaskStatus.Pause;
                        return;
                    }
                    if (task.TotalSize > 0 && task.TotalDownload < task.TotalSize)
                    {
                        task.FailCode = TaskError.Timeout;
                        task.State = TaskStatus.Error;
                        return;
                    }
                    task.TotalSize = task.TotalDownload;
                    Finish(task, file, td, cfg);
                }
                catch (WebException ex)
                {
                    ex.Response?.Close();
                    task.Speed = 0;
                    task.FailCode = ex.Status == WebExceptionStatus.Timeout ? TaskError.Timeout : TaskError.DownInvalid;
                    task.State = TaskStatus.Error;
                }
                catch (Exception)
                {
                    task.Speed = 0;
                    task.FailCode = stage;
                    task.State = TaskStatus.Error;
                }
            }
        }

        private static void Finish(Task task, string file, string td, string cfg)
        {
            try
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                File.Move(td, file);
                File.Delete(cfg);
                task.State = TaskStatus.Complete;
            }
            catch (Exception)
            {
                task.FailCode = TaskError.DiskRename;
                task.State = TaskStatus.Error;
            }
        }
    }
}
