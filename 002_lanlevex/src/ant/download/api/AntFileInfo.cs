/*
 * Describes one drive, directory or file entry, with display values worked out each time they are
 * read. Extention drives both the icon lookups through AntFileIcons and the type description
 * through FileAssociationHelper. For drives and directories it returns the type name, so all
 * entries of one kind share a single icon and description. Size turns Length into a short text
 * with units.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace ant.download.api
{
    class AntFileInfo
    {
        public enum FileType
        {
            Drive,
            Directory,
            File
        }

        public AntFileInfo.FileType Type { get; set; }
        public String Name { get; set; }
        public String FullName { get; set; }

        public long Length { get; set; }

        public ImageSource SystemIcon
        {
            get
            {
                // Each read goes through the icon cache, so only the first call per extension and
                // size does a shell lookup.
                return AntFileIcons.GetFileIcon(Extention, Type, ShellIconSize.LargeIcon);
            }
        }

        public ImageSource SystemIcon16
        {
            get
            {
                return AntFileIcons.GetFileIcon(Extention, Type, ShellIconSize.SmallIcon);                
            }
        }


        /// <summary>
        /// Returns the text from the last dot, dot included: "a.tar.gz" gives ".gz", a file name
        /// with no dot gives "", and a directory gives "Directory"; Name must be set for files.
        /// </summary>
        public String Extention
        {
            get
            {
                if (Type == FileType.File)
                {
                    if (Name.Contains('.'))
                        return Name.Substring(Name.LastIndexOf('.'));
                }
                else
                {
                    return Type.ToString();
                }

                return "";
            }
        }

        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public String Path { get; set; }

        public String SystemFileType
        {
            get
            {
                if (Type == FileType.File)
                    return FileAssociationHelper.GetFileTypeDescription(Extention);
                else
                    return Type.ToString();
            }
        }

        public String Permissions
        {
            get
            {
                // Always empty; no permissions are read.
                return String.Empty;
            }
        }

        public String Size
        {
            get
            {
                // Drives and directories have no size shown.
                if (Type != FileType.File)
                    return "-";

                string[] sizes = { "B", "KB", "MB", "GB" };
                double len = Length;
                int order = 0;
                // Divides by 1024 until below 1024 or at GB: 1536 gives "1.5 KB", while 5 TB stops
                // at GB as "5120 GB".
                while (len >= 1024 && order + 1 < sizes.Length)
                {
                    order++;
                    len = len / 1024;
                }

                // Adjust the format string to your preferences. For example "{0:0.#}{1}" would show a single decimal place, and no space.
                return String.Format("{0:0.##} {1}", len, sizes[order]);
            }
        }


    }
}
