/*
 * Writes and reads JSON config files so that a failed write still leaves a usable copy.
 * WriteAllTextSafe writes a temp file and swaps it in with File.Replace, keeping the previous
 * contents as path.backup. LoadConfig falls back to that backup when the main file is missing or
 * will not parse. SaveConfig and LoadJson wrap these with JSON.NET, turning errors into a log
 * entry or a default value.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace lanlevex.BO
{
    public static class FileExtensions
    {
        public static void WriteAllTextSafe(string path, string contents)
        {
            // The temp file sits beside the target because File.Replace needs both files on the
            // same volume.
            string tempPath = Path.Combine(Path.GetDirectoryName(path), Guid.NewGuid().ToString());
            string backupPath = path + ".backup";

            // remove before our file becomes the new one
            if (File.Exists(backupPath))
            {
                File.Delete(backupPath);
            }

            byte[] contentsBytes = Encoding.UTF8.GetBytes(contents);
            if (File.Exists(path))
            {
                using (FileStream fs = File.Create(tempPath, 4096, FileOptions.WriteThrough))
                    fs.Write(contentsBytes, 0, contentsBytes.Length);
                // One call moves the temp file over path and renames the old contents to
                // backupPath.
                File.Replace(tempPath, path, backupPath);
            }
            else
            {
                // On the very first write no backup exists, so LoadConfig has nothing to fall back
                // to if this file later breaks.
                using (FileStream fs = File.Create(path, 4096, FileOptions.WriteThrough))
                    fs.Write(contentsBytes, 0, contentsBytes.Length);
            }
        }
        /// <summary>
        /// Returns default when both the main file and its backup fail. A .backup path is refused
        /// outright, so backups are reached only through their main file.
        /// </summary>
        public static T LoadConfig<T>(string path)
        {
            // never open backup up files instead open the original file
            if (path.ToLower().EndsWith(".backup"))
                return default(T);

            T deserialized = LoadJson<T>(path);
            if (deserialized != null)
            {
                return deserialized;
            }

            // if it doesnt exists that means something failed to load
            string backupFile = path + ".backup";
            if (!File.Exists(backupFile))
                return default(T);

            return LoadJson<T>(backupFile);
        }
        public static void SaveConfig(string path, object toSave)
        {
            try
            {
                string json = JsonConvert.SerializeObject(toSave, Formatting.Indented);
                WriteAllTextSafe(path, json);
            }
            catch (Exception e)
            {
                // Errors are logged at Info level and swallowed, so callers cannot tell that a
                // save failed.
                LoggingBO.Instance.Log(string.Format("Error writing config '{0}', {1}", path, e.ToString()), LoggingType.LogLevel.Info);
            }
        }
        public static T LoadJson<T>(string path)
        {
            try
            {
                string contents;
                using (StreamReader r = new StreamReader(path))
                {
                    contents = r.ReadToEnd();
                    var loaded = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(contents);
                    // JSON text of null deserialises to null and is reported as default, the same
                    // as a read or parse error caught below.
                    if (loaded == null)
                        return default(T);

                    return loaded;
                }
            }
            catch (Exception)
            {
            }

            return default(T);
        }
    }
}
