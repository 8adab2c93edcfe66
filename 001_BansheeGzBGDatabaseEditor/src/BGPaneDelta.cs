/*
 * Settings pane for delta mode. It shows whether the delta manager loaded and lets the user turn
 * the mode on or off. It also lets the user pick or create the delta file. Enabling or disabling
 * requires the database and settings to be saved first. The mode flag is then changed, the manager
 * is loaded or unloaded, and the settings are saved.
 */
using System.IO;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneDelta : BGSettingsViewA
    {
        public override int Order => 120;

        public override string Name => "Delta Mode";

        public override void Gui()
        {
            BGEditorUtility.HelpBox("Delta mode allows to create 'delta'(difference) files, which can be used by Modding addon. See modding addon docs for more info", MessageType.Info);

            var name = "Status";
            // When the manager is not loaded, the label shows its error text in a red copy of the
            // label style instead of "Enabled".
            var value = BGDeltaManager.Ok ? "Enabled" : BGDeltaManager.Error;
            var style = !BGDeltaManager.Ok
                ? new GUIStyle(BGStyle.Editor_label)
                    {normal = {textColor = Color.red}}
                : BGStyle.Editor_label;

            EditorGUILayout.LabelField(name, value, style);

            if (BGDeltaManager.Ok)
            {
                if (BGEditorUtility.Button("Disable", 80))
                {
                    // Order on disable: check that everything is saved, clear the flag, unload the
                    // manager, then save settings so the cleared flag is persisted.
                    ExitIfNotSaved();

                    BGSettingsEditor.Model.DeltaMode = false;

                    BGDeltaManager.Unload();

                    BGSettingsEditor.Save();
                }
            }
            else
            {
                if (BGEditorUtility.Button("Enable", 80))
                {
                    ExitIfNotSaved();

                    // Enabling is guarded in order: unsaved changes, the localization check, an
                    // empty path, then a missing file. All of these run before DeltaMode is set
                    // and Load is called.
                    BGEditorUtility.ExitIf(!BGLocalizationUglyHacks.CanEnableDelta, "Localization addon is not supported.");

                    var data = BGSettingsEditor.Model;
                    BGEditorUtility.ExitIf(string.IsNullOrEmpty(data.DeltaPath), "Delta file is not set");
                    BGEditorUtility.ExitIf(!File.Exists(data.DeltaPath), "Delta file does not exist. path=" + BGSettingsEditor.Model.DeltaPath);

                    BGSettingsEditor.Model.DeltaMode = true;

                    BGDeltaManager.Load();

                    BGSettingsEditor.Save();
                }
            }

            // Path editing is greyed out while the manager is loaded, so the file cannot be
            // switched under an active delta.
            using (BGUsingEditor.DisableGUI(BGDeltaManager.Ok))
            {
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.DelayedTextField("Delta file path", BGSettingsEditor.Model.DeltaPath, s =>
                    {
                        BGSettingsEditor.Model.DeltaPath = ConvertPath(s);
                        BGSettingsEditor.FireChange();
                    });
                    // "Create" is offered only when a path is set and no file exists there yet.
                    // File.Create returns an open stream, which is disposed at once so the new
                    // empty file is not left locked.
                    var canCreate = !string.IsNullOrEmpty(BGSettingsEditor.Model.DeltaPath) && !File.Exists(BGSettingsEditor.Model.DeltaPath);
                    if (canCreate && BGEditorUtility.Button("Create new file at current location", 220)) File.Create(BGSettingsEditor.Model.DeltaPath).Dispose();
                    // Opens a save dialog under the Assets folder, with the default name
                    // "bgdatabase_delta" and the extension "bytes".
                    if (BGEditorUtility.Button("Choose", 60))
                        BGEditorUtility.SaveFile("Delta file", Application.dataPath, "bgdatabase_delta", "bytes", path =>
                        {
                            BGSettingsEditor.Model.DeltaPath = ConvertPath(path);
                            BGSettingsEditor.FireChange();
                        });
                });
            }
        }

        /// <summary>
        /// Null or empty input is returned unchanged. A path under the project folder is turned
        /// into a relative path, and any other path is kept as given.
        /// </summary>
        private string ConvertPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            if (BGEditorUtility.PathUnderProject(path)) path = BGEditorUtility.GetRelativePath(path);
            return path;
        }

        /// <summary>
        /// Used by both Enable and Disable. An unsaved database is reported first, then unsaved
        /// settings.
        /// </summary>
        private void ExitIfNotSaved()
        {
            BGEditorUtility.ExitIf(BGRepoWindow.Instance.RepoChanged, "Please, save database before changing delta mode");
            BGEditorUtility.ExitIf(BGRepoWindow.Instance.SettingsChanged, "Please, save settings before changing delta mode");
        }
    }
}
