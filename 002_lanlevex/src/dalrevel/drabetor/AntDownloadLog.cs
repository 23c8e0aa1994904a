/*
 * Appends a line stamped with a 12-hour hh:mm:ss time to antdownload.log in the temp folder. It
 * catches every write error, so a logging failure never reaches the caller.
 */
namespace dalrevel.drabetor {
    using System;
    using System.IO;

    public class AntDownloadLog {

        public static void Log(String msg) {
            try {
                string logLine = String.Format("{0:hh:mm:ss} {1}" + Environment.NewLine, DateTime.Now, msg);
                string location = Path.Combine(Path.GetTempPath(), "antdownload.log");
                

				File.AppendAllText(location, logLine);
            } catch (Exception) {
                
            }
        }
    }
}
