using FluentFTP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace download
{
    public partial class Form1 : Form
    {
        List<string> fc;
        Queue<string> _downloadUrls = new Queue<string>();
        public int flag = 0;
        public Form1()
        {
            InitializeComponent();
        }
        private async void downloadFile(IEnumerable<string> urls)
        {
            lblbytes.Text = "";
            bytes_total = 0;
            lblproductname.Text = "Download Starting...";
            await Task.Delay(100);
            foreach (var url in urls)
            {
                _downloadUrls.Enqueue(url);
            }
            Task.Run(DownloadFile);
        }
        public List<string> GetFileCount()
        {
            try
            {
                var fileInfo = new List<FtpListItem>();
                string ftpHost = Properties.Settings.Default.FtpHost;
                string username = "<ftp-user>";
                string password = "<ftp-password>";
                using (var ftpClient = new FtpClient(ftpHost, new NetworkCredential(username, password)))
                {
                    try
                    {
                        ftpClient.Connect();
                        if (ftpClient.IsConnected)
                        {
                            fileInfo = ftpClient.GetListing("/var/www/html/exampleapps/catalog").ToList();
                            Console.WriteLine("File upload successful!");
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error uploading file: " + ex.Message);
                        throw;
                    }
                }
                List<string> Cfilelst = fileInfo.Select(s => s.FullName).ToList();
                return Cfilelst;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                throw;
            }
        }
        public long check_FSize(string path)
        {
            FileInfo f = new FileInfo(path);
            return f.Length;
        }
        string fpath = Environment.CurrentDirectory;
        long bytes_total = 0;
        Stopwatch sw = new Stopwatch();
        Timer timer = new Timer();
        string filepath = "";
        string furl = "";
        private void DownloadFile()
        {
            string ftpHost = Properties.Settings.Default.FtpHost;
            string username = "<ftp-user>";
            string password = "<ftp-password>";
            using (var ftpClient = new FtpClient(ftpHost, new NetworkCredential(username, password)))
            {
                try
                {
                    ftpClient.Connect();
                    if (ftpClient.IsConnected)
                    {
                        foreach (var download in _downloadUrls)
                        {
                            var filename = download.ToString().Split('/')[6];
                            progressBar1.Invoke(new MethodInvoker(() =>
                            {
                                progressBar1.Value += 1;
                            })
                             );
                            FtpStatus result = ftpClient.DownloadFile(Path.Combine(fpath, filename), download, FtpLocalExists.Overwrite, FtpVerify.Retry);
                        }
                        ftpClient.Disconnect();
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error uploading file: " + ex.Message);
                    Console.WriteLine(string.Format("Message:{0},Status:{1}", ex.Message, "0"));
                }
            }
            Environment.Exit(1);
        }
        private static double ConvertBytesToMegabytes(double bytes)
        {
            return (bytes / 1024d) / 1024d / 1024d;
        }
        public static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead("http://google.com/generate_204"))
                    return true;
            }
            catch (Exception) { return false; }
        }
        public bool Connect3(string host, int port)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://www.google.com");
            String proxyURI = WebRequest.DefaultWebProxy.GetProxy(request.Address).AbsoluteUri;
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                s.Connect(host, port);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private void Form1_Load(object sender, EventArgs e)
        {
            string msg = string.Empty;
            try
            {
                List<string> filecount = GetFileCount();
                filecount.Remove("/var/www/html/exampleapps/catalog/configmain.php");
                fc = filecount.Select(p => p).Where(f => f.Contains(".php") || f.Contains(".png")).ToList();
                progressBar1.Maximum = fc.Count();
                progressBar1.Minimum = 0;
                downloadFile(fc);
                msg = string.Format("Message:{0},Status:{1}", "Files Updated Successfull", "1");
                Console.WriteLine(msg);
            }
            catch (Exception ex)
            {
                msg = string.Format("Message:{0},Status:{1}", ex.Message, "0");
                Console.WriteLine(msg);
                Environment.Exit(1);
            }
        }
    }
    class keylog
    {
        public static void WriteToFile(string text)
        {
            string path = System.Environment.CurrentDirectory + "\\ServiceLog.txt";
            using (StreamWriter writer = new StreamWriter(path, true))
            {
                try
                {
                    writer.WriteLine(string.Format(text, DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt")));
                }
                catch { }
                writer.Close();
            }
        }
    }
}
