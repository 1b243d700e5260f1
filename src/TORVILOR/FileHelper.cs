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
            return Path.ChangeExtension(path, null);
        }

        /// <summary>
        /// Writes the text (UTF-8), creating the missing folders first.
        /// </summary>
        public static void WriteTextToFile(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Copies a file of the installed data (streaming assets) to dest at once, replacing it.
        /// A missing source copies nothing.
        /// </summary>
        public static void SyncCopyStreamingAssetsToFile(string src, string dest)
        {
            if (!File.Exists(src)) return;
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(src, dest, true);
        }
    }
}
