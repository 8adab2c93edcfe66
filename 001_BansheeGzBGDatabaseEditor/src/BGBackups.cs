using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEditor.VersionControl;
using UnityEngine;
using Application = UnityEngine.Application;
using Environment = System.Environment;
using Object = System.Object;
using Task = System.Threading.Tasks.Task;


namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// <pre>
    /// Local database backup manager. There are 2 types of backup:
    /// • instant backups - created when user performs a save. Default number of instant backups is 3.
    /// • daily backups - created only once a day - first time a user performs a save. Default number of daily backups is 60
    /// 
    /// Instant backups are rotated on each save. Daily backups are kept for 2 monthes by default.
    /// 
    /// Backups are kept in the folder, outside the Unity Assets folder.
    /// The folder is always accessible and it path is Win: %UserName%\Documents\BGDatabaseAutoBackups\[Project-Folder]_[Data-path-hash]
    /// </pre>
    /// </summary>
    public static class BGBackups
    {
        public const int MinInstantBackups = 0;
        public const int MaxInstantBackups = 10;
        public const int DefaultInstantBackups = 3;

        public const int MinDailyBackups = 0;
        public const int MaxDailyBackups = 180;
        public const int DefaultDailyBackups = 60;

        private const String InstantFolder = "Instant";

        /// <summary>
        /// Full system path to the folder where backups are kept.
        /// Works on both windows and macos.
        /// Format: ~/Documents/BGDatabaseAutoBackups/[Project-Folder]_[Assets-Folder-Hash]
        /// Example for windows:
        ///   C:\Users\[UserName]\Documents\BGDatabaseAutoBackups\TestProject_644047758
        /// Contents of [Project-Folder]  depend on backup options selected. Let's say we have 3 instant backups and 60(default) daily backup:
        /// └── BGDatabaseAutoBackups/                   # Folder, where all the backups are kept
        ///     └── [Project-Folder]_[Assets-Folder-Hash]   # Folder, where current project backups are kept
        ///         ├── Instant0                        # Subfolder with last instant backup
        ///         ├── Instant1                        # Subfolder with last instant minus 1 backup
        ///         ├── Instant2                        # Subfolder with last instant minus 2 backup
        ///         ├── *[DateFolder]*                  # Optional. Subfolder with latest daily backup. Present only of one of usage sessions was performed on *[DateFolder]*
        ///         ├── ...
        ///         └── *[OldestDateFolder]*            # Optional. Subfolder with oldest daily backup
        /// </summary>
        public static String BackUpFolder
        {
            get
            {
                String docsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                String folder = Path.Combine(docsPath, "BGDatabaseAutoBackups");
                return folder;
            }
        }

        /// <summary>
        /// The structure is as follows:
        ///  FolderName            content
        /// ≡ .../                     files current project backups
        ///   ≡ Instant0           files from last save
        ///   ≡ Instant1           files from one save before the last
        ///   ≡ Instant2           files from two saves before the last
        ///   ≡ yyyy_M_d           daily backup
        ///   ≡ yyyy_M_d           daily backup
        ///   ≡ yyyy_M_d           daily backup
        /// </summary> 
        public static String BackUpFolderForProject
        {
            get
            {
                String folder = Path.Combine(BackUpFolder, DataPathFolder + "_" + Hash);
                return folder;
            }
        }

        /// <summary>
        /// All available backup models - both instant and daily
        /// </summary> 
        public static List<BackUpModel> Backups => GetBackUpModels(BackupsFilterEnum.All);

        private enum BackupsFilterEnum
        {
            All, DailyOnly, InstantOnly
        }

        /// <summary>
        /// Backup model - common for both daily and instant backups 
        /// </summary>
        public class BackUpModel : BGObjectI
        {
            private readonly DateTime date;
            private readonly long mainFileSize;
            private readonly DateTime mainFileCreated;
            private readonly int filesCount;
            private readonly string mainFilePath;
            private readonly int instantIndex;

            public DateTime Date => date;
            public long MainFileSize => mainFileSize;
            public int FilesCount => filesCount;
            public DateTime MainFileCreated => mainFileCreated;
            public string MainFilePath => mainFilePath;
            public int InstantIndex => instantIndex;

            /// <summary>
            /// Unique backup ID
            /// </summary>
            public BGId Id { get; private set; }

            /// <summary>
            /// Full backup folder path
            /// </summary>
            public String Folder => Path.Combine(BackUpFolderForProject, instantIndex<0 ? DateTimeToFolder(date) : InstantFolder+instantIndex  );

            public BackUpModel(DateTime date, int instantIndex, int filesCount, DateTime mainFileCreated, long mainFileSize, string mainFilePath)
            {
                this.date = date;
                this.instantIndex = instantIndex;
                this.mainFileSize = mainFileSize;
                this.filesCount = filesCount;
                this.mainFileCreated = mainFileCreated;
                this.mainFilePath = mainFilePath;

                Id = BGId.NewId;
            }
        }

        private static List<BackUpModel> GetBackUpModels(BackupsFilterEnum filter)
        {
            var res = new List<BackUpModel>();

            var folder = BackUpFolderForProject;
            if (!Directory.Exists(folder)) return res;

            var dirInfo = new DirectoryInfo(folder);
            var directories = dirInfo.GetDirectories();
            foreach (var directoryInfo in directories)
            {
                var name = directoryInfo.Name;

                var instantIndex = -1;
                DateTime date = DateTime.Now;

                //instant backup folder
                if (name.StartsWith(InstantFolder, StringComparison.Ordinal))
                {
                    // Instant folders are named "Instant" plus a non-negative number; any suffix
                    // that is missing, not an integer or negative makes the folder be skipped, so
                    // stray folders never count as backups.
                    if (filter==BackupsFilterEnum.DailyOnly) continue;
                    
                    var index = InstantFolder.Length;
                    if (name.Length <= index || !int.TryParse(name.Substring(index), out instantIndex)) continue;
                    if (instantIndex < 0) continue;
                }
                else
                {
                    if (filter==BackupsFilterEnum.InstantOnly) continue;

                    //daily backup folder
                    var strings = name.Split('_');
                    // Daily folders must be exactly "year_month_day" with integer parts in basic
                    // ranges; impossible dates such as 2023_2_30 pass this check and are rejected
                    // by the DateTime constructor below.
                    if (strings.Length != 3 || !int.TryParse(strings[0], out var year) ||
                        !int.TryParse(strings[1], out var month) ||
                        !int.TryParse(strings[2], out var day) || month < 1 || month > 12 || year <= 0 || day < 1 ||
                        day > 31) continue;

                    try
                    {
                        date = new DateTime(year, month, day);
                    }
                    catch
                    {
                        continue;
                    }
                }

                var databaseFiles = GetDatabaseFiles(directoryInfo);
                // A folder with no database files is not reported as a backup, even if it has a
                // recognised name.
                if (databaseFiles.Length == 0) continue;

                var fileName = "";
                long length = -1;
                var created = DateTime.Now;

                foreach (var fileInfo in databaseFiles)
                    if (IsMain(fileInfo.Name))
                    {
                        fileName = fileInfo.FullName;
                        length = fileInfo.Length;
                        created = fileInfo.CreationTime;
                        // An instant backup has no date in its name, so its date is taken from the
                        // main file's creation time; a daily backup keeps the date parsed from its
                        // folder name.
                        if (instantIndex >= 0)
                        {
                            date = created;
                            break;
                        }

                        break;
                    }

                // A length of -1 means no main database file was found in the folder, and it is
                // not listed.
                if (length == -1) continue;
                res.Add(new BackUpModel(date.Date, instantIndex, databaseFiles.Length, created, length, fileName));
            }

            // Newest first, by the main file's creation time. Daily pruning depends on this order,
            // because it deletes from the end of the list.
            if (res.Count > 0)
                res.Sort((m1, m2) =>
                {
                    if (m1.Id == m2.Id) return 0;
                    return m2.MainFileCreated.CompareTo(m1.MainFileCreated);
                });

            return res;
        }

        private static bool IsMain(string databaseFileName)
        {
            // The main file is matched by name without its extension against the known repository
            // paths, using an exact, case-sensitive comparison.
            var path = Path.ChangeExtension(databaseFileName, null);
            foreach (var mainDatabaseRepositoryPath in BGLoaderForRepoResources.Pathes)
                if (string.Equals(mainDatabaseRepositoryPath, path))
                    return true;
            return false;
        }

        #region Murmur3

        /// <summary>
        /// We need unique ids for folders for each project. It's hard to give database resources some truly unique names, but we can use
        /// path to project Assets folder, this way only user or database code itself can mess things up
        /// </summary>
        private class Murmur3
        {
            public static uint MurmurHash3_x86_32(byte[] data, uint length, uint seed)
            {
                // Reads the data in 4-byte blocks, little-endian on the usual platforms; length
                // must not exceed data.Length or the reads run past the array.
                var nblocks = length >> 2;
                var h1 = seed;
                var pos = 0;

                for (var i = nblocks; i > 0; i--)
                {
                    var k1 = BitConverter.ToUInt32(data, pos);

                    k1 *= 0xcc9e2d51;
                    k1 = rotl32(k1, 15);
                    k1 *= 0x1b873593;

                    h1 ^= k1;
                    h1 = rotl32(h1, 13);
                    h1 = (uint) (h1 * 5 + 0xe6546b64);

                    pos += 4;
                }

                // nblocks now holds the byte offset of the tail, meaning the 0 to 3 bytes left
                // over after the whole blocks.
                nblocks = nblocks << 2;
                uint k2 = 0;

                // The tail bytes are folded in starting from the highest one, so a 3-byte tail
                // sets bits 16, 8 and 0 of k2.
                var v = length & 3;
                if (v == 3)
                    k2 ^= (uint) data[2 + nblocks] << 16;
                if (v >= 2)
                    k2 ^= (uint) data[1 + nblocks] << 8;

                if (v >= 1)
                {
                    k2 ^= data[nblocks];
                    k2 *= 0xcc9e2d51;
                    k2 = rotl32(k2, 15);
                    k2 *= 0x1b873593;
                    h1 ^= k2;
                }

                h1 ^= length;
                h1 = fmix32(h1);

                return h1;
            }

            private static uint fmix32(uint h)
            {
                h ^= h >> 16;
                h *= 0x85ebca6b;
                h ^= h >> 13;
                h *= 0xc2b2ae35;
                h ^= h >> 16;
                return h;
            }

            private static uint rotl32(uint x, byte r)
            {
                // r must be between 1 and 31; the callers here only pass 13 and 15.
                return (x << r) | (x >> (32 - r));
            }
        }

        /// <summary>
        /// Hashing the full Assets path keeps two projects that share a folder name, for example
        /// two "Game" folders, in separate backup folders.
        /// </summary>
        private static uint Hash
        {
            get
            {
                //data path is something like  ".../ProjectFolder/Assets"
                var bytes = System.Text.Encoding.UTF8.GetBytes(Application.dataPath);
                return Murmur3.MurmurHash3_x86_32(bytes, (uint) bytes.Length, 0);
            }
        }
        #endregion

        private static String DataPathFolder
        {
            get
            {
                var info = new DirectoryInfo(Application.dataPath);
                var parent = info.Parent;
                // A data path at the file system root has no parent folder, so "Root" is used as
                // the name instead.
                if (parent == null) return "Root";
                return parent.Name;
            }
        }

        /// <summary>
        /// The folder name has no zero padding, for example 2024_3_5, and GetBackUpModels parses it
        /// back the same way.
        /// </summary>
        public static String BackUpFolderForToday => Path.Combine(BackUpFolderForProject, DateTimeToFolder(DateTime.Now.Date));

        /// <summary>
        /// Creates instant and daily backups, if they are enabled
        /// </summary> 
        public static void BackUpIfNeeded(string databaseAssetPath)
        {
            if (!File.Exists(databaseAssetPath)) return;
            
            try
            {
                var instantCount = DefaultInstantBackups;
                var dailyCount = DefaultDailyBackups;
                
                // Settings values are clamped, so an out-of-range setting such as 25 instant
                // backups becomes 10.
                if (BGSettingsEditor.Ok)
                {
                    instantCount = Mathf.Clamp(BGSettingsEditor.Model.BackUpInstant, MinInstantBackups, MaxInstantBackups);
                    dailyCount = Mathf.Clamp(BGSettingsEditor.Model.BackUpDaily, MinDailyBackups, MaxDailyBackups);
                }


                // Both counts at zero turns backups off entirely, and no project folder is
                // created.
                if (instantCount==0 && dailyCount==0) return;

                if (instantCount > 0) BackUpInstant( databaseAssetPath, instantCount);
                if (dailyCount > 0) BackUpByDays(databaseAssetPath, dailyCount);

                
            }
            catch (Exception e)
            {
                Debug.LogError("Local database backup failed! See an error below!");
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Rotation order matters. The last slot is deleted first, then folders are moved from the
        /// highest index down, so each Move goes into a name that is already free. With count 3 the
        /// steps are: delete Instant2, move 1 to 2, move 0 to 1, then fill Instant0.
        /// </summary>
        private static void BackUpInstant( string databaseAssetPath, int instantCount)
        {
            var projectFolder = EnsureProjectFolder();

            var folders = new string[instantCount];
            for (var i = 0; i < instantCount; i++) folders[i] = Path.Combine(projectFolder, InstantFolder + i);

            //delete directory Instant{count-1}
            var lastDir = folders[instantCount - 1];
            if (Directory.Exists(lastDir)) Directory.Delete(lastDir, true);

            //rename: 0->1, 1->2...{count-2}->{count-1}
            for (var i = folders.Length - 2; i >= 0; i--)
            {
                var dir = folders[i];
                if (Directory.Exists(dir)) Directory.Move(dir, folders[i + 1]);
            }

            //ensure dir0 and put files there
            var dir0 = folders[0];
            if (!Directory.Exists(dir0)) Directory.CreateDirectory(dir0);
            Copy(databaseAssetPath, dir0);

            //delete as needed
            var models = GetBackUpModels(BackupsFilterEnum.InstantOnly);
            for (var i = 0; i < models.Count; i++)
            {
                var model = models[i];
                if (model.InstantIndex >= instantCount) Directory.Delete(model.Folder, true);
            }
        }

        private static void BackUpByDays(string databaseAssetPath, int dailyCount)
        {
            
            //daily backup
            String dayFolder = BackUpFolderForToday;
            // The existence of today's folder is the marker that today's backup was done, so only
            // the first save of each day makes a daily copy.
            if (Directory.Exists(dayFolder)) return;

                EnsureProjectFolder();

                //backup only once a day
                Directory.CreateDirectory(dayFolder);
                Copy(databaseAssetPath, dayFolder);

                //remove the oldest daily backups
                var models = GetBackUpModels(BackupsFilterEnum.DailyOnly);
                if (models.Count <= dailyCount) return;
                // Models are sorted newest first, so anything from index dailyCount onward is
                // older than the kept set and gets removed.
                for (var i = models.Count - 1; i >= dailyCount; i--)
                {
                    var model = models[i];
                    Directory.Delete(model.Folder, true);
                }
        }

        /// <summary>
        /// Copies every database file found next to the asset, not only the asset itself, and
        /// overwrites same-named files in the target.
        /// </summary>
        private static void Copy(string databaseAssetPath, string targetFolder)
        {
            //resources
            var infoResources = new FileInfo(databaseAssetPath).Directory;
            var databaseFiles = GetDatabaseFiles(infoResources);
            if (databaseFiles.Length != 0)
                foreach (var databaseFile in databaseFiles)
                    databaseFile.CopyTo(Path.Combine(targetFolder, databaseFile.Name), true);

            //also, copy settings file
            if (BGSettingsEditor.Ok && !BGSettingsEditor.Model.DoNotIncludeSettings &&
                !string.IsNullOrEmpty(BGSettingsEditor.Path) && File.Exists(BGSettingsEditor.Path))
                try
                {
                    FileInfo settingsFile = new FileInfo(BGSettingsEditor.Path);
                    settingsFile.CopyTo(Path.Combine(targetFolder, settingsFile.Name), true);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
        }

        private static String EnsureProjectFolder()
        {
            String projectFolder = BackUpFolderForProject;
            // readme.txt is written only when the folder is first created. It records the Assets
            // path, because the folder name alone holds just a hash.
            if (Directory.Exists(projectFolder)) return projectFolder;

            //readme
            var projectFolderInfo = Directory.CreateDirectory(projectFolder);
            File.WriteAllText(Path.Combine(projectFolder, "readme.txt"), Application.dataPath);
            return projectFolder;
        }

        private static FileInfo[] GetDatabaseFiles(DirectoryInfo folder)
        {
            // This pattern decides which files count as database files for copying, listing and
            // finding the main file.
            return folder.GetFiles("bansheegz_database*.bytes");
        }

        /// <summary>
        /// Formats date as backup folder name
        /// </summary>
        private static string DateTimeToFolder(DateTime date)
        {
            return date.Year + "_" + date.Month + "_" + date.Day;
        }
    }
}
