using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ant.download.api;
using ffmpeglib;

namespace lanlevex.api
{
    /// <summary>
    /// The media step of the download engine (AntDownloadManager.MediaConversionHook, also run by
    /// "convert again"): converts a finished download to the format its conversion names, or, for a
    /// combine, joins it with the downloads in CombineItems once they are all finished. Runs
    /// ffmpeglib.Engine and throws with the converter's last message when it fails.
    /// </summary>
    public static class AntMediaConverter
    {
        public static void Convert(AntDownloadEntry entry)
        {
            var options = new RunOptions() { Operation = RunType.Convert };
            options.Input.Add(entry.Destination);
            bool deleteOriginals;
            string final = null;

            if (entry.Combine != null && entry.Combine.Type == MediaFormat.Combine)
            {
                // The streams are copied as they are into one file, which then takes the place of
                // this download's file when the originals are deleted.
                List<AntDownloadEntry> items = (entry.CombineItems ?? new List<string>()).Select(x => AntDownloadManager.Instance.Get(x)).ToList();
                if (items.Any(x => x == null || !x.Completed))
                {
                    return;
                }
                options.Input.AddRange(items.Select(x => x.Destination));
                options.Copy = true;
                options.Output = Path.Combine(Path.GetDirectoryName(entry.Destination), Path.GetFileNameWithoutExtension(entry.Destination) + ".combined" + Path.GetExtension(entry.Destination));
                deleteOriginals = entry.Combine.DeleteOriginalFiles;
                final = entry.Destination;
            }
            else if (entry.MediaConversion != null && entry.MediaConversion.Type != AntMediaConversionType.None)
            {
                options.RemoveVideo = true;
                options.KeepAudioBitrate = true;
                options.Output = Path.ChangeExtension(entry.Destination, entry.MediaConversion.Type.ToString());
                deleteOriginals = entry.MediaConversion.DeleteOriginalFiles;
            }
            else
            {
                return;
            }

            Result result = new Engine().Run(options);
            if (!result.Success)
            {
                throw new Exception(result.Error);
            }
            if (deleteOriginals)
            {
                foreach (string input in options.Input)
                {
                    File.Delete(input);
                }
                if (final != null)
                {
                    File.Move(options.Output, final);
                }
                // The entry names the file that is left, so it can be opened and converted again.
                entry.Destination = final ?? options.Output;
            }
        }
    }
}
