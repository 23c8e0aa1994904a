/*
 * Looks up an image for a file extension, drive or directory and keeps it in a static cache keyed
 * by extension and icon size. For files it asks IconTools for the extension's icon and falls back
 * to packaged images when none is returned. For other types it uses the icon of the folder that
 * holds the calling assembly. Any exception makes the lookup return null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;

using System.Drawing;

namespace ant.download.api
{
    class AntFileIcons
    {
        /// <summary>
        /// Keys look like ".txt_LargeIcon", or "Directory_SmallIcon" for non-files, because
        /// AntFileInfo passes its type name as the extension; the cache is shared by every caller.
        /// </summary>
        static Dictionary<String, ImageSource> _fileIcons = new Dictionary<string, ImageSource>();

        public static ImageSource GetFileIcon(String extention, AntFileInfo.FileType type, ShellIconSize size)
        {
            try
            {
                string dictKey = String.Format("{0}_{1}", extention, size);
                if (_fileIcons.ContainsKey(dictKey))
                {
                    return _fileIcons[dictKey];
                }

                Icon icon = null;
                if (type == AntFileInfo.FileType.File)
                {
                    icon = IconTools.GetIconForExtension(extention, size);

                    if (icon == null)
                    {
                        //Return a default icon

                        //Try to handle for exe or dll
                        if (extention == ".dll" || extention == ".exe")
                        {
                            // The fallback images are returned before the cache insert, so they
                            // are built again on each call for that extension.
                            return new BitmapImage(new Uri("/;component/Images/ExeIcon.png", UriKind.Relative));
                        }
                        //Return the generic icon
                        return new BitmapImage(new Uri("/;component/Images/DefaultFile.png", UriKind.Relative));
                    }
                }
                else
                {
                    // Drives and directories all get the icon of this one folder, so every drive
                    // or every directory shows the same picture.
                    FileInfo fi = new FileInfo(Assembly.GetCallingAssembly().Location);
                    icon = IconTools.GetIconForFile(fi.Directory.FullName, size);
                }

                ImageSource ret = IconUtilities.ToImageSource(icon);
                // Add runs only after ContainsKey failed above, so the key is new here unless
                // another caller inserted it first.
                _fileIcons.Add(dictKey, ret);
                return ret;
            }
            catch (Exception)
            {
                // Callers must handle a null image.
                return null;
            }
        }

    }
}
