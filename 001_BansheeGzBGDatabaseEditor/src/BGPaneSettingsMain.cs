/*
 * Draws the database editor's main settings pane. It shows status and version rows, a panel for
 * the loaded database file, a panel for the per-user editor settings file with export and import
 * tools, and a form for creating a project database while only the fallback database is loaded.
 * The constructor builds a single scroll view whose content lambda calls DatabaseFile,
 * SettingsFile and CreateNewGuiInternal in that order, and Gui must build the two status label
 * styles before it draws that scroll view. The chosen loader index and the typed folders live in
 * fields, so they persist from one redraw to the next. Pressing Create writes an empty database
 * file for the chosen loader and imports it as an asset. It then writes an empty settings file
 * named after the asset GUID, reloads BGRepo and creates the editor settings file.
 */
using System;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Every decision in this pane comes from the static state of BGRepo and BGSettingsEditor, read
    /// again on each draw; the pane itself stores only styles, form input and the scroll view.
    /// </summary>
    public class BGPaneSettingsMain : BGSettingsViewA
    {
        /// <summary>
        /// Bold green and red label styles for the status row. They stay null until Gui assigns
        /// them, which is why Gui must run its Assign calls before scrollView.Gui() draws the
        /// status row.
        /// </summary>
        private GUIStyle okStyle;
        private GUIStyle errorStyle;
        public const string PaneMain = "Main";

        public override int Order => 0;
        public override string Name => PaneMain;

        /// <summary>
        /// File name used for new databases under the Resources and Custom loaders, and in the
        /// existing-file check for Custom folders; the StreamingAssets loader takes its full path
        /// from BGLoaderForRepoStreamingAssets.AssetPath.
        /// </summary>
        public const string RepoFileName = "bansheegz_database.bytes";
        /// <summary>
        /// Folder for the Resources loader, either typed into the form or chosen with the Choose
        /// button. Because the text field accepts any text, the folder is validated again when
        /// Create is pressed.
        /// </summary>
        private string newRepoResourcesFolder;
        /// <summary>
        /// Folder for the Custom loader, kept the same way as the Resources folder and checked
        /// again by ExitIfNewRepoCustomPathInvalid at creation time.
        /// </summary>
        private string newRepoCustomFolder;

        private string newRepoCustomFile;
        private BGScrollView.DefaultScrollView scrollView;

        public BGPaneSettingsMain()
        {
            // The lambda is the whole content of the pane. It reads repository and settings state
            // on every call, so the status, errors and panels change as soon as that state
            // changes.
            scrollView = new BGScrollView.DefaultScrollView(() =>
                                                            {
                                                                BGEditorUtility.Horizontal(() =>
                                                                                           {
                                                                                               BGEditorUtility.Label("Status: ");
                                                                                               // The status is "Ok!" only when both the database
                                                                                               // and the editor settings loaded; a failure in
                                                                                               // either one shows "Error".
                                                                                               if (BGRepo.Ok && BGSettingsEditor.Ok)
                                                                                               {
                                                                                                   GUILayout.Label("Ok!", okStyle);
                                                                                               }
                                                                                               else
                                                                                               {
                                                                                                   GUILayout.Label("Error", errorStyle);
                                                                                               }

                                                                                               GUILayout.FlexibleSpace();
                                                                                           }
                                                                );

                                                                BGEditorUtility.Horizontal(() =>
                                                                                           {
                                                                                               BGEditorUtility.Label("Version: " + BGRepo.Version);
                                                                                               GUILayout.Space(4);
                                                                                               BGEditorUtility.Label("Build: " + BGRepo.BuildDate);
                                                                                               GUILayout.Space(4);
                                                                                               // The binary format version is read through
                                                                                               // BGRepo.I, so it appears only when both loads
                                                                                               // succeeded, under the same condition as the status
                                                                                               // row.
                                                                                               if (BGRepo.Ok && BGSettingsEditor.Ok)
                                                                                               {
                                                                                                   BGEditorUtility.Label("Binary format version: " + BGRepo.I.BinaryFormatVersion);
                                                                                               }

                                                                                               GUILayout.FlexibleSpace();
                                                                                           }
                                                                );

                                                                // The database error and the settings error are
                                                                // checked separately, so when both loads failed the
                                                                // two messages appear together.
                                                                if (!BGRepo.Ok)
                                                                {
                                                                    BGEditorUtility.MessageField("Database can not be loaded: $", new[] {BGRepo.DefaultRepoErrorOnLoad});
                                                                }

                                                                if (!BGSettingsEditor.Ok)
                                                                {
                                                                    BGEditorUtility.MessageField("Editor config can not be loaded: $", new[] {BGSettingsEditor.ErrorOnLoad});
                                                                }


                                                                DatabaseFile();
                                                                SettingsFile();
                                                                // A 160-wide Create button is passed as a function
                                                                // rather than drawn here, so CreateNewGui can draw
                                                                // it at the bottom of its form and act on its return
                                                                // value.
                                                                CreateNewGuiInternal(() => BGEditorUtility.Button("Create", 160));
                                                            }
            );
        }

        /// <summary>
        /// Shows the creation form only when both loads succeeded and the loaded database is the
        /// fallback. For example, when the database is fine but is the fallback, the form appears.
        /// When the database failed to load, nothing is drawn from here, even though CreateNewGui
        /// also has a "Database not loaded" case.
        /// </summary>
        private void CreateNewGuiInternal(Func<bool> func)
        {
            if (!BGRepo.Ok || !BGSettingsEditor.Ok)
            {
                return;
            }

            if (!BGRepo.IsFallbackRepo)
            {
                return;
            }

            CreateNewGui(func);
        }

        private void SettingsFileTools()
        {
            // The tool row appears only when both the database and the settings loaded, because
            // each export reads BGSettingsEditor.SettingsContent.
            if (!BGRepo.Ok || !BGSettingsEditor.Ok)
            {
                return;
            }


            BGEditorUtility.Horizontal(() =>
                                       {
                                           BGEditorUtility.Label("Tools: ", 80);

                                           NewButton("Export for sharing", "[FOR SHARING/DEBUGGING ONLY] Save settings file content in JSON format WITHOUT sensitive data. WARNING: created file CAN NOT be used for importing data using 'Import (load)' button, it's meant for debugging ONLY",
                                                     () => BGEditorUtility.SaveFile("Create safe settings file", null, "bansheegz_safe_db_settings", "json", path =>
                                                                                                                                                            {
                                                                                                                                                                // For the shareable export, the current settings
                                                                                                                                                                // text is parsed again into the local model and
                                                                                                                                                                // editorSettings variables. The masking below is
                                                                                                                                                                // applied to those objects, and only GetContent of
                                                                                                                                                                // them is written out.
                                                                                                                                                                var settingsContent = BGSettingsEditor.SettingsContent;
                                                                                                                                                                BGSettingsEditorModel model = null;
                                                                                                                                                                BGEditorSettingsI editorSettings = null;
                                                                                                                                                                BGSettingsEditor.Load(settingsContent, ref model, ref editorSettings);
                                                                                                                                                                // When there is no model, or its data source list is
                                                                                                                                                                // null or empty, nothing is masked and the parsed
                                                                                                                                                                // content is written as is.
                                                                                                                                                                if (model != null && model.DataSourceList != null && model.DataSourceList.Count > 0)
                                                                                                                                                                {
                                                                                                                                                                    {
                                                                                                                                                                        foreach (var dataSourceModel in model.DataSourceList)
                                                                                                                                                                        {
                                                                                                                                                                            // Masks credentials by data source type: a
                                                                                                                                                                            // file-based source loses its path, and a
                                                                                                                                                                            // BGDsGoogleSheets source has every credential and
                                                                                                                                                                            // identifier field shown here replaced with
                                                                                                                                                                            // "[sensitive]". Any other data source type is
                                                                                                                                                                            // written unchanged.
                                                                                                                                                                            switch (dataSourceModel.DataSource)
                                                                                                                                                                            {
                                                                                                                                                                                case BGDsFileBased bgDsFileBased:
                                                                                                                                                                                    bgDsFileBased.Path = "[sensitive]";
                                                                                                                                                                                    break;
                                                                                                                                                                                case BGDsGoogleSheets bgDsGoogleSheets:
                                                                                                                                                                                    bgDsGoogleSheets.AccessToken = "[sensitive]";
                                                                                                                                                                                    bgDsGoogleSheets.ApplicationName = "[sensitive]";
                                                                                                                                                                                    bgDsGoogleSheets.ClientEmail = "[sensitive]";
                                                                                                                                                                                    bgDsGoogleSheets.ClientId = "[sensitive]";
                                                                                                                                                                                    bgDsGoogleSheets.ClientSecret = "[sensitive]";
                                                                                                                                                                                    bgDsGoogleSheets.PrivateKey = "[sensitive]";
                                                                                                                                                                                    bgDsGoogleSheets.RefreshToken = "[sensitive]";
                                                                                                                                                                                    bgDsGoogleSheets.SpreadSheetId = "[sensitive]";
                                                                                                                                                                                    bgDsGoogleSheets.APIKey = "[sensitive]";
                                                                                                                                                                                    break;
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }

                                                                                                                                                                // The masked model is serialized back to settings
                                                                                                                                                                // text with the parsed editor settings, and the
                                                                                                                                                                // result overwrites the file at the path chosen in
                                                                                                                                                                // the save dialog.
                                                                                                                                                                var content = BGSettingsEditor.GetContent(model, editorSettings);
                                                                                                                                                                File.WriteAllText(path, content);
                                                                                                                                                            }
                                                                                                                     )
                                           );

                                           // Unlike the shareable export, this one writes
                                           // BGSettingsEditor.SettingsContent unchanged, sensitive
                                           // fields included, so its output can be loaded again
                                           // with Import.
                                           NewButton("Export (save as)", "Save settings file content in JSON format at custom location",
                                                     () => BGEditorUtility.SaveFile("Create settings file", null, "bansheegz_db_settings", "json", path => File.WriteAllText(path, BGSettingsEditor.SettingsContent))
                                           );
                                           // Import first asks for confirmation, then opens a file
                                           // dialog. Only after both does it check that the file
                                           // exists, load its full text as the settings, and call
                                           // FireChange.
                                           NewButton("Import (load)", "Load settings from existing JSON settings file",
                                                     () => BGEditorUtility.Confirm("Are you sure? All current settings will be erased", () =>
                                                                                                                                        BGEditorUtility.OpenFile("Load settings file", null, "json", path =>
                                                                                                                                                                                                     {
                                                                                                                                                                                                         BGEditorUtility.ExitIf(!File.Exists(path), "Can not open file, cause it does not exist");
                                                                                                                                                                                                         BGSettingsEditor.Load(File.ReadAllText(path));
                                                                                                                                                                                                         // FireChange is called after Load, so any change
                                                                                                                                                                                                         // notification goes out only once the imported
                                                                                                                                                                                                         // settings are in place.
                                                                                                                                                                                                         BGSettingsEditor.FireChange();
                                                                                                                                                                                                     }
                                                                                                                                        )
                                                                               )
                                           );
                                       }
            );
        }

        private void SettingsFile()
        {
            BGEditorUtility.TabPanel("Settings file", () =>
                                                      {
                                                          BGEditorUtility.HelpBox("Settings file is the file, which contains different settings for editing data in Unity Editor, like export/import jobs, datasources, column widths etc. This file is not shared among users, each user has his own settings file.");
                                                          // The file path and tools are shown only when the
                                                          // settings loaded. When the settings failed but the
                                                          // database loaded, a create action is offered
                                                          // instead. When the database failed too, the user is
                                                          // told to fix the database first.
                                                          if (BGSettingsEditor.Ok)
                                                          {
                                                              using (BGUsingEditor.LabelWidth(200))
                                                              {
                                                                  // The project-relative path is preferred, and the
                                                                  // full Path is shown only when RelativePath is null.
                                                                  EditorGUILayout.TextField("Editor settings file:", BGSettingsEditor.RelativePath == null ? BGSettingsEditor.Path : BGSettingsEditor.RelativePath, BGStyle.Editor_textField);
                                                                  // This is a substring test on the full path, so any
                                                                  // path containing "Resources" anywhere (for example
                                                                  // a folder named "OldResources") shows the warning.
                                                                  if (BGSettingsEditor.Path != null && BGSettingsEditor.Path.Contains("Resources"))
                                                                  {
                                                                      BGEditorUtility.HelpBox("It looks like your settings file is under Unity resources folder. Settings file may have sensitive information, so it's recommended to move it outside of Resources folder. Delete exising settings file (or move to different location), press Reload button and choose new custom location", MessageType.Warning);
                                                                  }
                                                              }

                                                              SettingsFileTools();
                                                          }
                                                          else if (BGRepo.Ok)
                                                          {
                                                              BGEditorUtility.Horizontal(() =>
                                                                                         {
                                                                                             // GetRect reserves a square of one minimum row
                                                                                             // height on every event so the layout stays stable,
                                                                                             // while the texture is drawn only during the Repaint
                                                                                             // event.
                                                                                             var rect = GUILayoutUtility.GetRect(BGEditorUtility.MinRowHeight, BGEditorUtility.MinRowHeight, BGEditorUtility.OptionsMinRect);
                                                                                             if (BGEditorUtility.EventIsRepaint)
                                                                                             {
                                                                                                 GUI.DrawTexture(rect, BGBinaryResources.BGUpdateAvailable.Texture);
                                                                                             }
                                                                                             BGEditorUtility.Label("Choose an action to fix settings", 200);
                                                                                             if (BGEditorUtility.Button("Create at custom location"))
                                                                                             {
                                                                                                 // CreateFile is run through CatchException, so a
                                                                                                 // failure while creating the settings file is
                                                                                                 // handled there instead of escaping the GUI
                                                                                                 // callback.
                                                                                                 BGEditorUtility.CatchException(BGSettingsEditor.CreateFile);
                                                                                             }
                                                                                         }
                                                              );
                                                          }
                                                          else
                                                          {
                                                              BGEditorUtility.Label("Database was not loaded properly. Fix database error first");
                                                          }
                                                      }
            );


            BGEditorUtility.Horizontal(() =>
                                       {
                                           BGEditorUtility.Label("Learn more about how database files are resolved");

                                           // The button result is stored and acted on only after
                                           // FlexibleSpace, so the row's layout calls finish
                                           // before the documentation page is opened.
                                           var pressed = BGEditorUtility.Button("here", 80);

                                           GUILayout.FlexibleSpace();

                                           if (pressed)
                                           {
                                               Application.OpenURL("http://www.docs.example/Setup/");
                                           }
                                       }
            );

            GUILayout.FlexibleSpace();
        }

        private void DatabaseFile()
        {
            BGEditorUtility.TabPanel("Database file", () =>
                                                      {
                                                          BGEditorUtility.HelpBox("Database file with all data. This file is shared among all users of your project. It can be placed under 1) StreamingAssets folder. 2) Resources folders 3) In custom file. ");

                                                          if (BGRepo.Ok)
                                                          {
                                                              // The label names the loader that loaded the
                                                              // database, for example "Database path
                                                              // (Resources):", or uses "Unknown" when
                                                              // DefaultRepoLoader is null.
                                                              var repoName = "Database path (" + (BGRepo.DefaultRepoLoader != null ? BGRepo.DefaultRepoLoader.Name : "Unknown") + "):";
                                                              // An asset id of 0 means there is no asset to look
                                                              // up, so "Unknown" is shown; any other id is
                                                              // resolved to its project path through
                                                              // AssetDatabase.
                                                              var assetPath = BGRepo.DefaultRepoAssetId != 0 ? AssetDatabase.GetAssetPath(BGRepo.DefaultRepoAssetId) : "Unknown";
                                                              // The label width is measured from the label text
                                                              // itself, so loader names of different lengths are
                                                              // never cut off in the text field.
                                                              var width = (int) BGStyle.Editor_textField.CalcSize(new GUIContent(repoName)).x;
                                                              using (BGUsingEditor.LabelWidth(width))
                                                              {
                                                                  EditorGUILayout.TextField(repoName, assetPath, BGStyle.Editor_textField);
                                                              }

                                                              // A database that loaded successfully can still be
                                                              // the fallback one, and the warning points the user
                                                              // to the creation form.
                                                              if (BGRepo.IsFallbackRepo)
                                                              {
                                                                  BGEditorUtility.HelpBox("You are using default (fallback) repo. Please, choose 'Create new database' tab and create your own database!", MessageType.Warning);
                                                              }
                                                          }
                                                          else
                                                          {
                                                              EditorGUILayout.LabelField("Database is not loaded");
                                                          }
                                                      }
            );
            GUILayout.Space(4);
        }

        public void CreateNewGui(Func<bool> button)
        {
            //database presense
            BGEditorUtility.Vertical(BGStyle.Pane, () =>
                                                   {
                                                       // The reason is chosen in order. A failed load gives
                                                       // "Database not loaded", a loaded fallback gives the
                                                       // fallback message, and a loaded project database
                                                       // gives null, which shows the "already created" note
                                                       // instead of the form.
                                                       var newRepoReason = !BGRepo.Ok
                                                                                   ? "Database not loaded"
                                                                                   : BGRepo.IsFallbackRepo
                                                                                       ? "You are using default (fallback) repo."
                                                                                       : null;
                                                       if (newRepoReason != null)
                                                       {
                                                           using (BGUsingEditor.LabelWidth(220))
                                                           {
                                                               //new repo
                                                               BGEditorUtility.Vertical(BGStyle.Pane, () =>
                                                                                                      {
                                                                                                          BGEditorUtility.HelpBox(newRepoReason + ". Fill in the form below and press on Create button", MessageType.Warning);
                                                                                                          // The popup index selects an entry of allLoaders, so
                                                                                                          // 0 is Resources, 1 is StreamingAssets and 2 is
                                                                                                          // Custom. The same numbers are used by the three
                                                                                                          // switch statements below.
                                                                                                          repoLoaderIndex = EditorGUILayout.Popup("Loader", repoLoaderIndex, allLoaders, BGStyle.Editor_MiniPopup);
                                                                                                          switch (repoLoaderIndex)
                                                                                                          {
                                                                                                              case 0: // Resources
                                                                                                                  BGEditorUtility.Horizontal(() =>
                                                                                                                                             {
                                                                                                                                                 newRepoResourcesFolder = EditorGUILayout.TextField(new GUIContent("Database folder (under Resources)", "Should be directly under Resources folder"), newRepoResourcesFolder
                                                                                                                                                                                                    , BGStyle.Editor_textField);
                                                                                                                                                 if (BGEditorUtility.Button("Choose", 100))
                                                                                                                                                 {
                                                                                                                                                     // A folder picked in the dialog goes through the
                                                                                                                                                     // Resources check before it is stored in
                                                                                                                                                     // newRepoResourcesFolder.
                                                                                                                                                     BGEditorUtility.OpenFolderInProject("New Repo", null, s =>
                                                                                                                                                                                                           {
                                                                                                                                                                                                               ExitIfNewRepoResourcesPathInvalid(s);
                                                                                                                                                                                                               newRepoResourcesFolder = s;
                                                                                                                                                                                                           }
                                                                                                                                                     );
                                                                                                                                                 }
                                                                                                                                             }
                                                                                                                  );
                                                                                                                  break;
                                                                                                              // StreamingAssets needs no input, because its file
                                                                                                              // location is fixed by
                                                                                                              // BGLoaderForRepoStreamingAssets.AssetPath.
                                                                                                              case 1: //StreamingAssets
                                                                                                                  break;
                                                                                                              case 2: //custom
                                                                                                                  BGEditorUtility.Horizontal(() =>
                                                                                                                                             {
                                                                                                                                                 newRepoCustomFolder = EditorGUILayout.TextField(new GUIContent("Database folder (under project folder)", "Should be under project folder"), newRepoCustomFolder
                                                                                                                                                                                                 , BGStyle.Editor_textField);
                                                                                                                                                 if (BGEditorUtility.Button("Choose", 100))
                                                                                                                                                 {
                                                                                                                                                     BGEditorUtility.OpenFolderInProject("New Repo", null, s =>
                                                                                                                                                                                                           {
                                                                                                                                                                                                               ExitIfNewRepoCustomPathInvalid(s);
                                                                                                                                                                                                               newRepoCustomFolder = s;
                                                                                                                                                                                                           }
                                                                                                                     );
                                                                                                                 }
                                                                                                             }
                                                                                                     );
                                                                                                     // The Custom loader needs a manual load at runtime,
                                                                                                     // so this warning is shown under the folder field
                                                                                                     // whenever Custom is selected.
                                                                                                     BGEditorUtility.HelpBox("When custom loader is used- database is not loaded automatically in runtime and needs to be loaded manually from C# script!", MessageType.Warning);
                                                                                                     break;
                                                                                                 // Only indexes 0 to 2 are supported; any other value
                                                                                                 // of repoLoaderIndex throws here, before the Create
                                                                                                 // button is drawn.
                                                                                                 default: throw new BGException("Unsupported loader: " + repoLoaderIndex);
                                                                                             }


                                                                                             // The Create button is drawn on every pass, and
                                                                                             // everything below runs only in the pass where it
                                                                                             // reports a click.
                                                                                             if (!button.Invoke()) return;
                                                                                             BGEditorUtility.ExitIf(Application.isPlaying, "Exit playmode before creating database");


                                                                                             // The folders are validated again at creation time,
                                                                                             // because they may have been typed in instead of
                                                                                             // picked. StreamingAssets has no input, so case 1
                                                                                             // has nothing to check.
                                                                                             switch (repoLoaderIndex)
                                                                                             {
                                                                                                 case 0:
                                                                                                     ExitIfNewRepoResourcesPathInvalid(newRepoResourcesFolder);
                                                                                                     break;
                                                                                                 case 2:
                                                                                                     ExitIfNewRepoCustomPathInvalid(newRepoCustomFolder);
                                                                                                     break;
                                                                                             }


                                                                                             // Only the Custom case sets registerMeta and
                                                                                             // loadCustomLocation. For the other loaders they
                                                                                             // stay null, and the ?.Invoke calls below skip them.
                                                                                             string repoFile = null;
                                                                                             Action registerMeta = null;
                                                                                             Action loadCustomLocation = null;
                                                                                             switch (repoLoaderIndex)
                                                                                             {
                                                                                                 case 0:
                                                                                                     // For example, the folder "Assets/Resources" gives
                                                                                                     // "Assets/Resources/bansheegz_database.bytes", which
                                                                                                     // is then made absolute for the file writes.
                                                                                                     var path = Path.Combine(newRepoResourcesFolder, RepoFileName);
                                                                                                     repoFile = BGEditorUtility.GetAbsolutePath(path);

                                                                                                     break;
                                                                                                 case 1:
                                                                                                     repoFile = BGEditorUtility.GetAbsolutePath(BGLoaderForRepoStreamingAssets.AssetPath);
                                                                                                     // The StreamingAssets folder may not exist in a new
                                                                                                     // project, so its directory is created before the
                                                                                                     // database file is written into it.
                                                                                                     var directory = Path.GetDirectoryName(repoFile);
                                                                                                     if (!Directory.Exists(directory))
                                                                                                     {
                                                                                                         Directory.CreateDirectory(directory);
                                                                                                     }

                                                                                                     break;
                                                                                                 case 2:
                                                                                                     var path1 = Path.Combine(newRepoCustomFolder, RepoFileName);
                                                                                                     repoFile = BGEditorUtility.GetAbsolutePath(path1);

                                                                                                     // For the Custom loader a .meta file with a fixed
                                                                                                     // asset GUID is prepared. It is written next to the
                                                                                                     // database file before the import, so Unity takes
                                                                                                     // that GUID instead of generating a new one.
                                                                                                     registerMeta = () =>
                                                                                                                    {
                                                                                                                        var metaData = "fileFormatVersion: 2" + Environment.NewLine +
                                                                                                                                       "guid: 3637ea689da0cff4b8d5c0fb5d609c15";

                                                                                                                        File.WriteAllText(repoFile + ".meta", metaData);
                                                                                                                    };
                                                                                                     // Loading from the custom location is deferred until
                                                                                                     // after the asset import, because it needs the file
                                                                                                     // to be registered first.
                                                                                                     loadCustomLocation = BGRepoCustomLocation.LoadDatabaseFromCustomLocation;
                                                                                                     break;
                                                                                             }

                                                                                             // The database file is written with empty content,
                                                                                             // replacing any file already at that path.
                                                                                             File.WriteAllText(repoFile, "");
                                                                                             
                                                                                             // The order matters: the meta file is written, then
                                                                                             // the asset is imported, then the custom location is
                                                                                             // loaded. The import also gives the file the GUID
                                                                                             // that the settings file name is built from.
                                                                                             registerMeta?.Invoke();
                                                                                             var relativePath = BGEditorUtility.GetRelativePath(repoFile);
                                                                                             AssetDatabase.ImportAsset(relativePath);

                                                                                             loadCustomLocation?.Invoke();

                                                                                             // The settings file is created on a best-effort
                                                                                             // basis. If creating the folder or writing the file
                                                                                             // throws, the exception is swallowed and the
                                                                                             // database is still loaded below.
                                                                                             try
                                                                                             {
                                                                                                 if (!Directory.Exists(BGSettingsEditor.SettingsFolder))
                                                                                                 {
                                                                                                     Directory.CreateDirectory(BGSettingsEditor.SettingsFolder);
                                                                                                 }


                                                                                                 // The settings file is named after the database
                                                                                                 // asset's GUID. For example, a GUID g gives "BGS_g",
                                                                                                 // and since that name has no extension,
                                                                                                 // ChangeExtension turns it into "BGS_g.json" inside
                                                                                                 // SettingsFolder.
                                                                                                 var guid = AssetDatabase.AssetPathToGUID(relativePath);
                                                                                                 var settingsFile = Path.ChangeExtension(Path.Combine(BGSettingsEditor.SettingsFolder, "BGS_" + guid), "json");

                                                                                                 File.WriteAllText(settingsFile, "");
                                                                                             }
                                                                                             catch (Exception)
                                                                                             {
                                                                                                 // ignored
                                                                                             }


                                                                                             // The new database is loaded first, and only then is
                                                                                             // the editor settings file created.
                                                                                             BGRepo.Load();
                                                                                             BGSettingsEditor.CreateFile();
                                                                                         }
                                          );
                                                           }
                                                       }
                                                       else
                                                       {
                                                           // When a database already exists, only this note is
                                                           // shown, and neither the loader form nor the Create
                                                           // button is drawn.
                                                           BGEditorUtility.HelpBox("Your own database for your project is already created. Choose 'Database files' tab for more information'");
                                                       }
                                                   }
            );
        }

        /// <summary>
        /// The order of these names must match the case numbers 0, 1 and 2 used in CreateNewGui.
        /// </summary>
        private static readonly string[] allLoaders = {"Resources", "StreamingAssets", "Custom"};

        /// <summary>
        /// The index starts at 0, so Resources is the loader selected by default.
        /// </summary>
        private int repoLoaderIndex;

        public override void Gui()
        {
            // The styles are assigned before the scroll view is drawn, because its status row uses
            // okStyle and errorStyle. Both are copies of Editor_label that differ only in text
            // color.
            BGEditorUtility.Assign(ref okStyle, () => new GUIStyle(BGStyle.Editor_label) {normal = {textColor = new Color(0, 0.72f, 0)}, fontStyle = FontStyle.Bold});
            BGEditorUtility.Assign(ref errorStyle, () => new GUIStyle(BGStyle.Editor_label) {normal = {textColor = new Color(0.72f, 0, 0)}, fontStyle = FontStyle.Bold});

            scrollView.Gui();
        }

        private void NewButton(string buttonText, string description, Action action)
        {
            // The description becomes the button's tooltip, and the action runs in the same GUI
            // pass as the click.
            if (GUILayout.Button(new GUIContent(buttonText, description), BGStyle.Button))
            {
                action();
            }
        }

        /// <summary>
        /// The last segment of the chosen folder must be exactly "Resources", compared
        /// case-sensitively. For example, "Assets/Resources" passes and "Assets/Resources/Data"
        /// fails; an empty or null path fails first with "Repo folder is not set".
        /// </summary>
        private static void ExitIfNewRepoResourcesPathInvalid(string path)
        {
            BGEditorUtility.ExitIf(string.IsNullOrEmpty(path), "Repo folder is not set");
            BGEditorUtility.ExitIf(!"Resources".Equals(new DirectoryInfo(path).Name), "You need to choose Resources directory");
        }

        private static void ExitIfNewRepoCustomPathInvalid(string path)
        {
            // A Custom folder must be non-empty and must not be named Resources or
            // StreamingAssets. It also must not already contain bansheegz_database.bytes. For
            // example, "Assets/Data" passes unless Assets/Data/bansheegz_database.bytes already
            // exists. Play mode is checked first.
            BGEditorUtility.ExitIf(Application.isPlaying, "Exit play mode before creating a database!");
            BGEditorUtility.ExitIf(string.IsNullOrEmpty(path), "Repo folder is not set");
            var folderName = new DirectoryInfo(path).Name;
            BGEditorUtility.ExitIf("Resources".Equals(folderName), "Database folder for custom loader can not be Resources folder! Choose another folder");
            BGEditorUtility.ExitIf("StreamingAssets".Equals(folderName), "Database folder for custom loader can not be StreamingAssets folder! Choose another folder");
            BGEditorUtility.ExitIf(File.Exists(Path.Combine(path, RepoFileName)), "Database file bansheegz_database.bytes already exists under selected folder " + path + "! Backup and remove existing file");
        }

        private static void ExitIfNewSettingsPathInvalid(string path)
        {
            // A settings path passes when it is non-empty and the directory it would be written
            // into already exists; the file itself does not need to exist.
            BGEditorUtility.ExitIf(string.IsNullOrEmpty(path), "Settings path is not set");
            BGEditorUtility.ExitIf(!Directory.Exists(Path.GetDirectoryName(path)), "Folder for a settings file does not exist");
        }
    }
}
