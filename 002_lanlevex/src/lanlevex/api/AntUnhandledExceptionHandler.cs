/*
 * Holds crash reporting and download rate limiting. SetupExceptionHandler routes unhandled
 * exceptions to HandleException, which on the WPF dispatcher writes the message and stack trace to
 * a new file in the temp folder and shows an UnhandledExceptionDetails dialog. ConnectionSpeedLog
 * counts the bytes of one time window. BandwidthThrottle.DelayDownloadTime adds bytes to that
 * window and sleeps the calling thread when the count runs ahead of the allowed rate, replacing
 * the window once it is a second old.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;

namespace lanlevex.api
{
    public class AntUnhandledExceptionHandler
    {
        public static void SetupExceptionHandler()
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Each call adds another handler, so calling this twice writes two files and shows two
            // dialogs per crash.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledHandler);
        }

        static void UnhandledHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // If the thrown object is not an Exception this passes null, and the file records that
            // no details were given.
            HandleException(e.ExceptionObject as Exception);            
        }

        public static void HandleException(Exception exception)
        {
            // Invoke is synchronous, so the crashing thread waits until the dialog has closed.
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // A new GUID per crash keeps earlier reports from being overwritten.
                        String filePath = Path.Combine(Path.GetTempPath(), string.Format("lanlevex.crash_{0}.txt", Guid.NewGuid().ToString()));
                        using (StreamWriter writer = File.CreateText(filePath))
                        {
                            if (exception == null)
                            {
                                writer.WriteLine("Exception Thrown but no exception information provided");
                            }
                            else
                            {
                                writer.WriteLine(exception.Message);
                                writer.WriteLine(exception.StackTrace);
                            }

                            UnhandledExceptionDetails error = new UnhandledExceptionDetails();
                            error.Setup(exception);
                            // The dialog opens while the writer is still open, so the file is
                            // completed only after the dialog closes.
                            error.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Falls back to a plain message box if writing the file or showing the
                        // dialog fails.
                        MessageBox.Show(String.Format("Unable to display exception information because of HandleException error:\n\n{0}", ex.ToString()),
                            "Unhandled Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }));
        }
    }

    public class ConnectionSpeedLog
    {
        /// <summary>
        /// Guards Bytes, which several download threads may add to.
        /// </summary>
        public Object Lock = new object();
        public Int64 Bytes;
        public String Username = string.Empty;
        public DateTime LogStarted = DateTime.UtcNow;
    }

    class BandwidthThrottle
    {
        /// <summary>
        /// log is passed by ref so that starting a new window replaces the caller's reference too;
        /// lockObj guards that swap.
        /// </summary>
        internal static void DelayDownloadTime(ref ConnectionSpeedLog log, object lockObj, long bytes, int maxKbps)
        {
            try
            {
                double secondsRunning = 0, totalBytes = 0;

                lock (log.Lock)
                {
                    log.Bytes += bytes;
                    secondsRunning = DateTime.UtcNow.Subtract(log.LogStarted).TotalSeconds;
                    totalBytes = (double)log.Bytes;
                }

                // The window is reset after one second, but the delay below still uses the totals
                // just read.
                if (secondsRunning >= 1)
                {
                    lock (lockObj)
                    {
                        log = new ConnectionSpeedLog();
                    }
                }

                if (secondsRunning >= 0.0001)
                {
                    // maxKbps is taken as kilobytes per second: at 100 and 0.5 s this allows
                    // 51,200 bytes.
                    double desiredBytes = 1024 * maxKbps * secondsRunning;

                    if (totalBytes >= desiredBytes)
                    {
                        double difference = totalBytes - desiredBytes;

                        double diffPercentage = difference / desiredBytes;

                        // Example: 76,800 bytes in 0.5 s at 100 is 25,600 over, ratio 0.5, so the
                        // wait is 0.5 × 0.5 × 1000 = 250 ms, capped at 1000 ms.
                        double millisecondWaitEstimate = (double)secondsRunning * diffPercentage * 1000;

                        millisecondWaitEstimate = Math.Ceiling(millisecondWaitEstimate);
                        millisecondWaitEstimate = Math.Min(millisecondWaitEstimate, 1000);

                        System.Threading.Thread.Sleep((int)millisecondWaitEstimate);
                    }
                }
            }
            catch (Exception )
            {
                //#now just let the downlaod continue
            }
        }


    }
}
