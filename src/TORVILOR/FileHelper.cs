using System.IO;

namespace TORVILOR
{
    public static class FileHelper
    {
        /// <summary>
        /// Drops the last extension and keeps the folders, e.g. "a/b.plist.txt" gives "a/b.plist".
        /// </summary>
        public static string GetPathWithoutExtension(string path)
        {
            int dot = path.LastIndexOf('.');
            int slash = System.Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
            return dot > slash ? path.Substring(0, dot) : path;
        }

        /// <summary>
        /// Writes the text (UTF-8), creating the missing folders first.
        /// </summary>
        public static void WriteTextToFile(string path, string text)
        {
            CreateFolderOf(path);
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Copies a file of the installed data (streaming assets) to dest at once, replacing it.
        /// A missing source copies nothing.
        /// </summary>
        public static void SyncCopyStreamingAssetsToFile(string src, string dest)
        {
            if (!File.Exists(src)) return;
            CreateFolderOf(dest);
            File.Copy(src, dest, true);
        }

        private static void CreateFolderOf(string path)
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }
    }
}
