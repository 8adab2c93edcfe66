/*
 * Shows the details of one plugin entry and lets the user import its package. The constructor
 * works out the installed and listed versions once, finds the folder of the installed plugin's
 * script and builds a dependency summary; Gui then draws these stored values on every frame.
 * Import checks the main package version and each dependency, then downloads the package to a
 * temporary project path and hands it to the asset database.
 */
using System;
using System.IO;
using static BansheeGz.BGDatabase.BGLiveUpdateLoaderWebClient;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPanePlugin : BGView
    {
        private readonly BGPluginsManager.PluginModel model;
        private readonly BGPluginsManager.PluginVersion installedVersion;
        private readonly BGPluginsManager.PluginVersion availableVersion;
        private readonly string pluginLocation;
        private readonly string dependencies;
        /// <summary>
        /// Strips the namespace, so "A.B.FooPlugin" gives "FooPlugin"; a name with no dot, or with
        /// a dot only at index 0, is returned whole.
        /// </summary>
        private string PluginClassName
        {
            get
            {
                var pluginClassName = model.pluginClass;
                var index = model.pluginClass.LastIndexOf('.');
                if (index > 0) pluginClassName = pluginClassName.Substring(index + 1);
                return pluginClassName;
            }
        }

        public BGPanePlugin(BGPluginsManager.PluginModel model)
        {
            this.model = model;

            installedVersion = BGPluginsManager.GetInstalled(model);
            availableVersion = BGPluginsManager.GetAvailable(model);

            if (installedVersion != null)
            {
                // Searches every folder under Assets for a file named after the plugin class. The
                // location is set only when exactly one match exists; any failure leaves it null,
                // and the location line is then hidden.
                var files = Directory.GetFiles(Application.dataPath, PluginClassName + ".cs", SearchOption.AllDirectories);
                if (files.Length == 1)
                {
                    try
                    {
                        var path = files[0];
                        var directoryInfo = new DirectoryInfo(Path.GetDirectoryName(path));
                        // A trailing Scripts folder and then an Editor folder are dropped, so
                        // ".../Foo/Editor/Scripts/FooPlugin.cs" resolves to ".../Foo", while
                        // ".../Foo/Scripts/Editor" only loses Editor.
                        if (directoryInfo.Name == "Scripts") directoryInfo = directoryInfo.Parent;
                        if (directoryInfo.Name == "Editor") directoryInfo = directoryInfo.Parent;
                        pluginLocation = BGEditorUtility.GetRelativePath(directoryInfo.FullName);
                    }
                    catch
                    {
                        //ignored
                    }
                }
            }

            // Builds a comma-separated list of dependency asset names and appends a red rich-text
            // marker after each one whose check types cannot be found; the label that draws it
            // turns rich text on.
            if (model.dependencies != null && model.dependencies.Length > 0)
            {
                dependencies = "";
                foreach (var modelDependency in model.dependencies)
                {
                    if (dependencies.Length > 0) dependencies += ", ";
                    dependencies += modelDependency.asset;
                    dependencies += IsInstalled(modelDependency) ? "" : "<color=red>[Not installed]</color>";
                }
            }
        }

        public override void Gui()
        {
            // installedVersion may be null, and UpdateAvailable then returns false, so a plugin
            // that is not installed shows no notice.
            if (availableVersion != null && availableVersion.UpdateAvailable(installedVersion))
            {
                GUILayout.Label("Update available!", BGStyle.Attention);
            }
            BGEditorUtility.HelpBox(model.description, MessageType.Info);
            BGEditorUtility.Horizontal(() =>
            {
                string status;
                GUIStyle style;
                if (installedVersion == null)
                {
                    style = new GUIStyle(BGStyle.Editor_label) {normal = {textColor = new Color(1.0f, 0.0f, 0.09f)}};
                    status = "Not installed";
                }
                else
                {
                    style = new GUIStyle(BGStyle.Editor_label) {normal = {textColor = new Color(0.0f, 0.61f, 0.13f)}};
                    status = "Installed (version " + installedVersion + ")";
                }

                BGEditorUtility.Label("Status: ");
                GUILayout.Label(status, style);
                GUILayout.FlexibleSpace();
            });

            if (pluginLocation != null) BGEditorUtility.Label("Location : " + pluginLocation);
            BGEditorUtility.Label("Last plugin version : " + model.version);
            BGEditorUtility.Label("Release date : " + model.releaseDate);

            // The required version is compared against the fixed value 1.8.12, the same value that
            // MainPackageRequireUpdate parses.
            if (!string.IsNullOrEmpty(model.requiredVersion))
            {
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("Required BGDatabase version : " + model.requiredVersion);
                    BGEditorUtility.Label(" (installed 1.8.12)");
                    if (MainPackageRequireUpdate)
                    {
                        GUILayout.Label("BGDatabase needs to be updated!", BGStyle.Attention);
                    }
                    GUILayout.FlexibleSpace();
                });
            }

            if (dependencies != null) GUILayout.Label("Dependencies : " + dependencies, new GUIStyle(BGStyle.Editor_label) {richText = true});

            BGEditorUtility.Horizontal(() =>
            {
                if (BGEditorUtility.Button("Home page")) Application.OpenURL(model.url);

                GUILayout.Space(8);
                // The import buttons appear only when the entry has a download address.
                if (!string.IsNullOrEmpty(model.downloadUrl))
                {
                    if (BGEditorUtility.Button("Import silently")) Import(false);
                    if (BGEditorUtility.Button("Import interactively")) Import(true);
                }

                GUILayout.FlexibleSpace();
            });
        }

        /// <summary>
        /// True when the fixed version 1.8.12 is lower than requiredVersion. For "1.9.0" the
        /// branches tie at 1 and major 8 is below 9, so the result is true. Text that makes parsing
        /// throw gives false, so no exception escapes into the GUI code.
        /// </summary>
        private bool MainPackageRequireUpdate
        {
            get
            {
                try
                {
                    return new BGPluginsManager.MainPackageVersion("1.8.12").CompareTo(new BGPluginsManager.MainPackageVersion(model.requiredVersion)) < 0;
                }
                catch
                {
                    return false;
                }
            }
        }

        private void Import(bool interactively)
        {
            // Import stops here when the main package is too old, and in the loop below when a
            // dependency is missing.
            if (BGEditorUtility.ShowInfo(MainPackageRequireUpdate, "BGDatabase needs to be updated before importing this plug-in!")) return;

            if (model.dependencies != null && model.dependencies.Length > 0)
            {
                foreach (var modelDependency in model.dependencies)
                {
                    if (BGEditorUtility.ShowInfo(!IsInstalled(modelDependency), "It looks like the required asset [$] is not installed! Please, install this asset before installing this plug-in", modelDependency.asset))
                        return;
                }
            }

            // The download runs synchronously on a client with a Timeout of 10000. The bytes are
            // written to a unique temporary path inside the project, and ImportPackage then
            // imports them, showing its dialog only when interactively is true. Exceptions from
            // any of these steps go to CatchException.
            BGEditorUtility.CatchException(() =>
            {
                var webClient = new MyWebClient() {Timeout = 10000};
                var bytes = webClient.DownloadData(model.downloadUrl);
                var tempPathInProject = FileUtil.GetUniqueTempPathInProject();
                File.WriteAllBytes(tempPathInProject, bytes);
                AssetDatabase.ImportPackage(tempPathInProject, interactively);
            });
        }

        /// <summary>
        /// A dependency counts as installed when its first check type resolves, or else when the
        /// optional second one does.
        /// </summary>
        private static bool IsInstalled(BGPluginsManager.DependencyModel modelDependency)
        {
            var type = BGUtil.GetType(modelDependency.classToCheck);
            if (type == null && !string.IsNullOrEmpty(modelDependency.classToCheck2)) type = BGUtil.GetType(modelDependency.classToCheck2);
            return type != null;
        }
    }
}
