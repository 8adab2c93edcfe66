// Stands in for UnityEditor.FileUtil: a unique temporary file path in the project's Temp folder.
using System;
using System.IO;

namespace UnityEditor
{
    public static class FileUtil
    {
        /// <summary>
        /// A new file path under the project's Temp folder (created if missing). The engine gives it relative to the
        /// project root, its working directory; the host's working directory may differ, so the full path is given.
        /// </summary>
        public static string GetUniqueTempPathInProject()
        {
            var temp = Path.Combine(AssetDatabase.ProjectRoot, "Temp");
            Directory.CreateDirectory(temp);
            return Path.Combine(temp, "UnityTempFile-" + Guid.NewGuid().ToString("N"));
        }
    }
}
