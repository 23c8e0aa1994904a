/*
 * Stores one on/off flag as the presence of an empty marker file in the temp folder. IsEnabled
 * checks whether the file exists, and SetEnabled creates or deletes it. SetEnabled does nothing
 * when already in the requested state and ignores file errors.
 */
using System;
using System.IO;

namespace lanlevex.BO
{
    public class LanleVexIE
    {
        public static string EnabledFile
        {
            get
            {
                return Path.Combine(Path.GetTempPath(), "lanleVexIE.enabled");
            }
        }
        public static bool IsEnabled
        {
            get
            {
                return File.Exists(EnabledFile);
            }
        }
        public static void SetEnabled(bool enabled)
        {
            try
            {
                if (enabled == IsEnabled)
                    return;

                if (enabled)
                {
                    // The stream is disposed at once, leaving an empty file whose existence alone
                    // is the flag.
                    using (File.Create(EnabledFile, 4096, FileOptions.None))
                    {

                    }


                }
                else
                {
                    File.Delete(EnabledFile);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
