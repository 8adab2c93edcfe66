using System.IO;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Helpers of sync jobs
    /// </summary>
    public static class BGSyncUtil
    {
        /// <summary>
        /// The file's content; the file may be open in another program (read with shared access)
        /// </summary>
        public static byte[] ReadFile(BGLogger logger, string path)
        {
            if (string.IsNullOrEmpty(path)) throw new BGException("File path is not set");
            if (!File.Exists(path)) throw new BGException("File $ does not exist", path);
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                logger?.AppendLine("Read $ bytes from $", memory.Length, path);
                return memory.ToArray();
            }
        }
    }
}
