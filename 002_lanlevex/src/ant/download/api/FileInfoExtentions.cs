/*
 * Lets a FileInfo ask for its extension's shell type description, which is cached.
 */
using System.IO;

namespace ant.download.api
{
    internal static class FileInfoExtentions
    {
        public static string GetFileTypeDescription(this FileInfo file)
        {
            return FileAssociationHelper.GetFileTypeDescription(file.Extension);
        }
    }
}
