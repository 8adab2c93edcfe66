/*
 * Keeps the list of known plugins and works out which are installed and whether newer versions are
 * listed. The list is read from a JSON file in the settings folder on first access. Unless forced,
 * it is refreshed from a remote address at most once per 24 hours; a successful download replaces
 * the list, stamps its read time and rewrites the file. Versions are worked out lazily for each
 * plugin id and cached in two dictionaries, which are cleared whenever a new list loads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGPluginsManager
    {
        [Serializable]
        public class PluginsList
        {
            /// <summary>
            /// Ticks of the local time at which the list was last downloaded; 0 means never
            /// stamped, and that skips the 24-hour check.
            /// </summary>
            public long readTime;
            public List<PluginModel> plugins;
        }

        [Serializable]
        public class PluginModel : BGObjectWithNameI
        {
            public string version;
            public string id;
            public string releaseDate;
            public string pluginClass;
            public string packageClass;
            public string name;
            public string description;
            public string url;
            public string downloadUrl;
            public string requiredVersion;
            public DependencyModel[] dependencies;

            /// <summary>
            /// Returns the cached id, building it from the string id only when the cached value is
            /// empty.
            /// </summary>
            public BGId Id => _id.IsEmpty ? (_id = new BGId(id)) : _id;

            [NonSerialized]
            private BGId _id = BGId.NewId;

            public string Name => name;
        }

        [Serializable]
        public class DependencyModel
        {
            public string classToCheck;
            public string classToCheck2;
            public string asset;
        }

        public class PluginVersion : IComparable<PluginVersion>
        {
            public int MajorVersion;
            public int MinorVersion;

            public bool HasValue => MajorVersion != 0 || MinorVersion != 0;
            /// <summary>
            /// Version 1.0 is never reported as an update.
            /// </summary>
            public bool First => MajorVersion == 1 && MinorVersion == 0;

            public PluginVersion(int majorVersion, int minorVersion)
            {
                MajorVersion = majorVersion;
                MinorVersion = minorVersion;
            }

            /// <summary>
            /// "2.5" parses to major 2, minor 5. Text with no dot makes Substring throw with index
            /// -1, and parts that are not numbers make Parse throw; both leave 0.0. Null or empty
            /// text also gives 0.0.
            /// </summary>
            public PluginVersion(string version)
            {
                try
                {
                    if (!string.IsNullOrEmpty(version))
                    {
                        var indexOf = version.IndexOf('.');
                        MajorVersion = int.Parse(version.Substring(0, indexOf));
                        MinorVersion = int.Parse(version.Substring(indexOf + 1, version.Length - (indexOf + 1)));
                    }
                }
                catch
                {
                    MajorVersion = 0;
                    MinorVersion = 0;
                }
            }

            public int CompareTo(PluginVersion other)
            {
                var compareTo = MajorVersion.CompareTo(other.MajorVersion);
                return compareTo != 0 ? compareTo : MinorVersion.CompareTo(other.MinorVersion);
            }

            protected bool Equals(PluginVersion other)
            {
                return MajorVersion == other.MajorVersion && MinorVersion == other.MinorVersion;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != GetType()) return false;
                return Equals((PluginVersion) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return (MajorVersion * 397) ^ MinorVersion;
                }
            }

            public static bool operator ==(PluginVersion left, PluginVersion right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(PluginVersion left, PluginVersion right)
            {
                return !Equals(left, right);
            }

            public override string ToString()
            {
                return !HasValue ? "[not known]" : MajorVersion + "." + MinorVersion;
            }

            /// <summary>
            /// True only when this listed version is known, is not 1.0 and is greater than the
            /// installed one. A null installed version means not installed and gives false. An
            /// installed 0.0 is below any known listed version, so listed 1.3 against installed 0.0
            /// gives true.
            /// </summary>
            public bool UpdateAvailable(PluginVersion installedVersion)
            {
                if (installedVersion == null) return false;
                return HasValue && !First && CompareTo(installedVersion) > 0;
            }
        }

        //Branch(e.g 1.).Major.Minor
        public class MainPackageVersion : PluginVersion, IComparable<MainPackageVersion>
        {
            /// <summary>
            /// The leading number before major and minor, and the first thing compared.
            /// </summary>
            private readonly int branch;

            public MainPackageVersion(int branch, int majorVersion, int minorVersion) : base(majorVersion, minorVersion)
            {
                this.branch = branch;
            }

            /// <summary>
            /// Any text from "beta" on, in any case, is cut off before splitting on dots, so
            /// "1.9.0beta2" gives branch 1, major 9, minor 0. Text that does not split into exactly
            /// three parts leaves 0.0.0. Parts that are not numbers make int.Parse throw to the
            /// caller.
            /// </summary>
            public MainPackageVersion(string version) : base(0, 0)
            {
                var index = version.ToLower(CultureInfo.InvariantCulture).IndexOf("beta", StringComparison.Ordinal);
                if (index != -1) version = version.Substring(0, index);
                var parts = version.Split('.');
                if (parts.Length == 3)
                {
                    branch = int.Parse(parts[0]);
                    MajorVersion = int.Parse(parts[1]);
                    MinorVersion = int.Parse(parts[2]);
                }
            }

            /// <summary>
            /// The branch decides first and equal branches fall back to major, then minor, so
            /// 1.8.12 is below 1.9.0.
            /// </summary>
            public int CompareTo(MainPackageVersion other)
            {
                var compareTo = branch.CompareTo(other.branch);
                return compareTo != 0 ? compareTo : base.CompareTo(other);
            }

            protected bool Equals(MainPackageVersion other)
            {
                return base.Equals(other) && branch == other.branch && base.Equals((PluginVersion)other);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != GetType()) return false;
                return Equals((MainPackageVersion) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return (base.GetHashCode() * 397) ^ branch;
                }
            }

            public static bool operator ==(MainPackageVersion left, MainPackageVersion right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(MainPackageVersion left, MainPackageVersion right)
            {
                return !Equals(left, right);
            }

            public override string ToString()
            {
                return branch + "." + base.ToString();
            }
        }

        private const int PluginTabIndex = 5;
        private const string Url = "https://www.vendor.example/BGDatabase/Downloads/plugins.json";
        public const string BrowUrl = "https://www.vendor.example/BGDatabase/Downloads";

        private static string LocalFilePath => Path.Combine(BGSettingsEditor.SettingsFolder, "bgdatabase-plugins.json");

        /// <summary>
        /// Null until a list is read from disk or downloaded.
        /// </summary>
        private static PluginsList cachedList;

        private static bool updating;

        /// <summary>
        /// Per-plugin caches. A stored null in the installed map records that the plugin is absent,
        /// so the type lookups are not repeated.
        /// </summary>
        private static readonly Dictionary<BGId, PluginVersion> id2AvailablePlugins = new Dictionary<BGId, PluginVersion>();
        private static readonly Dictionary<BGId, PluginVersion> id2InstalledPlugins = new Dictionary<BGId, PluginVersion>();

        public static bool Updating => updating;

        public static void DecorateTabView(BGTabbedView tabbedView)
        {
            // updateContent is passed by reference, so DecorateTab can assign it.
            tabbedView.DecorateTab(UpdateAvailable(), PluginTabIndex, ref updateContent, BGBinaryResources.BGUpdateAvailable.Texture);
        }

        /// <summary>
        /// True when any plugin in the cached list is installed and has a newer listed version; an
        /// empty or missing list gives false.
        /// </summary>
        private static bool UpdateAvailable()
        {
            if (cachedList == null || cachedList.plugins == null) return false;
            for (var i = 0; i < cachedList.plugins.Count; i++)
            {
                var model = cachedList.plugins[i];

                var version = GetInstalled(model);
                if (version == null) continue;
                var versionAvailable = GetAvailable(model);
                if (versionAvailable == null) continue;

                if (versionAvailable.UpdateAvailable(version))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool localFileChecked;

        /// <summary>
        /// Returns the cached list, or reads the local file on first access. The file is read only
        /// once, so when it is missing this stays null until a remote update succeeds.
        /// </summary>
        public static PluginsList List
        {
            get
            {
                var data = cachedList;
                if (data != null) return data;

                ReadLocal();

                return cachedList;
            }
        }


        private static GUIContent updateContent;

        /// <summary>
        /// Returns at once while an update is running. When no force is given, the network is
        /// skipped if the list was stamped less than 24 hours ago. Once a request is sent, its
        /// completion callback clears updating; the finally block here clears it only when nothing
        /// was sent or an exception was logged.
        /// </summary>
        public static void RemoteUpdate(bool force = false)
        {
            if (updating) return;

            updating = true;
            var send = true;

            try
            {
                if (!force)
                {
                    var list = List;
                    if (list != null && list.readTime > 0)
                    {
                        // readTime is stored in ticks, so new DateTime restores it; a list read 30
                        // hours ago is refreshed, while one read 3 hours ago is not.
                        var dateLocal = new DateTime(list.readTime);
                        if ((DateTime.Now - dateLocal).TotalHours < 24) send = false;
                    }
                }

                if (send) ReadRemote();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                send = false;
            }
            finally
            {
                if (!send)
                {
                    updating = false;
                }
            }
        }

        /// <summary>
        /// Parses the listed version string once per plugin id. The result is never null; a string
        /// that cannot be parsed gives 0.0.
        /// </summary>
        public static PluginVersion GetAvailable(PluginModel model)
        {
            if (id2AvailablePlugins.TryGetValue(model.Id, out var version)) return version;
            version = new PluginVersion(model.version);
            id2AvailablePlugins[model.Id] = version;
            return version;
        }

        /// <summary>
        /// Returns the installed version, worked out once per plugin id. When the plugin class is
        /// found, the version comes from BGPluginAttribute, or else from a new instance if the
        /// class derives from BGPlugin, and is 0.0 when neither yields one. When only the package
        /// class is found the result is also 0.0; when neither class is found it is null, meaning
        /// not installed.
        /// </summary>
        public static PluginVersion GetInstalled(PluginModel model)
        {
            if (id2InstalledPlugins.TryGetValue(model.Id, out var version)) return version;
            var type = BGUtil.GetType(model.pluginClass);
            if (type != null)
            {
                var attribute = BGUtil.GetAttribute<BGPluginAttribute>(type, false);
                if (attribute != null)
                {
                    version = new PluginVersion(attribute.Version);
                }
                else if (typeof(BGPlugin).IsAssignableFrom(type))
                {
                    try
                    {
                        // Creating the instance can throw, for example when there is no
                        // parameterless constructor; the failure is ignored and 0.0 is used.
                        var plugin = (BGPlugin) Activator.CreateInstance(type);
                        if (plugin != null)
                        {
                            version = new PluginVersion(plugin.Version);
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                }

                if (version == null) version = new PluginVersion(0, 0);
            }
            else
            {
                if (!string.IsNullOrEmpty(model.packageClass))
                {
                    var type1 = BGUtil.GetType(model.packageClass);
                    if (type1 != null)
                    {
                        version = new PluginVersion(0, 0);
                    }
                }
            }

            id2InstalledPlugins[model.Id] = version;
            return version;
        }

        private static void ReadLocal()
        {
            if (localFileChecked) return;
            // The flag is set before the file is read, so a failed read is not retried.
            localFileChecked = true;

            var path = LocalFilePath;
            if (!File.Exists(path)) return;

            var content = File.ReadAllText(path, Encoding.UTF8);
            if (content.Length > 0)
            {
                FromText(content);
            }
        }

        /// <summary>
        /// Replaces the cached list and clears both version caches, so versions are worked out
        /// again against the new entries.
        /// </summary>
        private static void FromText(string content)
        {
            cachedList = JsonUtility.FromJson<PluginsList>(content);
            id2InstalledPlugins.Clear();
            id2AvailablePlugins.Clear();
        }

        private static string ToText()
        {
            return JsonUtility.ToJson(cachedList);
        }

        private static void ReadRemote()
        {
            // The BG_PLUGINS_URL environment variable, when set, replaces the built-in address.
            var request = UnityWebRequest.Get(Environment.GetEnvironmentVariable("BG_PLUGINS_URL") ?? Url);
            var asyncOperation = request.SendWebRequest();
            // The callback runs after the request completes. Its finally block clears updating and
            // disposes the request on every path, including HTTP or network errors, which return
            // without touching the cache.
            asyncOperation.completed += aop =>
            {
                try
                {
                    if (request.isHttpError || request.isNetworkError) return;
                    if (!string.IsNullOrEmpty(request.error)) return;

                    var definition = request.downloadHandler.text;
                    FromText(definition);
                    if (cachedList != null)
                    {
                        // The stamp is set before saving, so after the editor reloads the file
                        // still holds the download time used by the 24-hour check.
                        cachedList.readTime = DateTime.Now.Ticks;
                        if (!Directory.Exists(BGSettingsEditor.SettingsFolder)) Directory.CreateDirectory(BGSettingsEditor.SettingsFolder);
                        File.WriteAllText(LocalFilePath, ToText(), Encoding.UTF8);
                    }
                }
                finally
                {
                    updating = false;
                    request.Dispose();
                }
            };
        }
    }
}
