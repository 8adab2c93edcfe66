/*
 * Start page of the Plastic SCM three-way merge wizard. It shows databases #0, #1 and #2 from the
 * shared singleton state and lets the user override db #2's server path and server spec (branch,
 * changeset or label); every edit marks the state outdated. Refresh calls state.Update, and the
 * page then polls state.Running on Layout events, showing a progress line until the refresh is
 * done. StartMerging checks the state and fetches the db #0 and #2 files with `cm getfile` into
 * fresh temp folders. It then points the repo providers at those files and hands off to the base
 * merge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor {

    /// <summary>
    /// That's where we do main thing: UI / info gathering / result merging 
    /// </summary>
    public class BGPlasticSCMPageStart : BGMerge3PageStart {

        //state manipulator class. 
        private static readonly BGPlasticSCMState state = BGPlasticSCMState.I;

        //some constants
        private const int FilesPopupHeight = 300;

        //Did we finished the refresh of trhe state 
        private bool stateRefreshing;
        
        //debug state: print all cm commands to the log, and shows more messages than the log prints 
        private bool debug;
        
        //contains info needed to get future db version, arranged by type: branch/chg/label
        private readonly BGButtonGroup customButtonGroup;

        /// <summary>
        /// Two tabs, "Databases" and "Log"; both use scroll views so long content stays inside the
        /// window.
        /// </summary>
        private readonly BGTabbedViewCompact tabbedView;

        private readonly BGScrollView.DefaultScrollView dbScrollView;

        private readonly BGScrollView.DefaultScrollView logScrollView;

        //styles 
        private readonly GUIStyle ErrorStyle = new GUIStyle(BGStyle.Editor_label) {
            normal = {
                textColor = Color.red
            }
        };

        private readonly GUIStyle AttentionStyle = new GUIStyle(BGStyle.Editor_label) {
            normal = {
                textColor = Color.blue
            }
        };

        /// <summary>
        /// Editor time when the last refresh started, used only to animate the dots in the progress
        /// message.
        /// </summary>
        private double updateStarted;

        /// <summary>
        /// Makes sure the automatic first refresh runs only once, on the first MyGui call.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Builds the tab views and the branch/changeset/label selector used when the db #2 server
        /// spec is overridden.
        /// </summary>
        public BGPlasticSCMPageStart(BGMerge3Wizard wizard) : base(wizard) {
            logScrollView = new BGScrollView.DefaultScrollView(ShowLog);
            dbScrollView = new BGScrollView.DefaultScrollView(ShowDatabases);


            var labels = new[] { "Databases", "Log" };
            var itemsView = new BGView[] {
                new BGView.DefaultView(dbScrollView.Gui),
                new BGView.DefaultView(logScrollView.Gui)
            };
            tabbedView = new BGTabbedViewCompact(labels, itemsView) {
                ExpandHeight = true
            };

            customButtonGroup = new BGButtonGroup(
                new[] { new GUIContent("Branch"), new GUIContent("Change set"), new GUIContent("Label") },
                new[] { 60, 80, 60 },
                () => {
                    // The button index is cast through byte to the enum, so button order must
                    // match the enum order Branch, Changeset, Label. Changing the mode marks the
                    // state outdated so merging is blocked until the next refresh.
                    state.DB2State.CustomServerAddress = (BGPlasticSCMStateDb2.CustomServerAddressEnum)(byte)customButtonGroup.Current;
                    state.Outdated = true;
                });

            //We don't use editor's settings for Repo values 
            repoProvider0.UseSettings = false;
            // Repo paths for #0 and #2 are set from the downloaded temp files in StartMerging, so
            // editor settings must not supply them.
            repoProvider2.UseSettings = false;
        }

        /// <summary>
        /// Rich text is enabled because the CLI helper writes commands into the log wrapped in
        /// &lt;b&gt; tags.
        /// </summary>
        private void ShowLog() => EditorGUILayout.TextArea(state.Log.Log, new GUIStyle(BGStyle.Editor_textArea) { richText = true }, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));

        //shows panels with information regarding databases #0, #1 and #2, where #0 is db which was used to generate main db,
        //#1 is local db and #2 is new version of the db you want to use. Also file list popup button is provided 
        private void ShowDatabases() {

            // Nothing is drawn while a refresh runs, so half-updated state is not shown.
            if (stateRefreshing) return;
            // An exception left by the refresh is consumed once here. Plastic SCM exceptions only
            // carry a message, so only other exceptions are sent to the console with a stack
            // trace, and clearing it stops repeated logging on every repaint.
            if (state.Exception != null) {
                if (state.Exception is not BGPlasticSCMException) {
                    Debug.LogException(state.Exception);
                }
                state.Exception = null;
            }

            GUILayout.Space(4);

            //state #0
            BGEditorUtility.TabPanel("Database #0", () => {
                //target db files
                BGEditorUtility.Horizontal(() => {
                    ShowFiles(state.DB0State.Files);
                    ShowLabelFlat("Change set", state.DB0State.ChangeSet + "");
                    ShowLabelFlat("Server path", state.DB0State.ServerPath);
                    GUILayout.FlexibleSpace();
                });

                // Plastic SCM branch spec format: "br:/" + branch + "@" + repo + "@" + server.
                ShowLabel("Branch", "br:/" + state.DB0State.Branch + "@" + state.DB0State.Repo + "@" + state.DB0State.Server);
            });

            //some info
            BGEditorUtility.TabPanel("Database #1", () => {
                //Local files for db#1
                BGEditorUtility.Horizontal(() => {
                    ShowFiles(state.DB1State.Files);
                    ShowLabelFlat("Local DB path", state.DB1State.Folder);
                    GUILayout.FlexibleSpace();
                });

                ShowLabel("Changed", state.DB0State.Changed ? "Yes" : "No");
            });

            //state #2
            BGEditorUtility.TabPanel("Database #2", () => {
                //target db files
                BGEditorUtility.Horizontal(() => {
                    ShowFiles(state.DB2State.Files);
                    ShowLabelFlat("Change set", state.DB2State.ChangeSet + "");
                    GUILayout.FlexibleSpace();
                });

                BGEditorUtility.Horizontal(() => {
                    //override server path
                    BGEditorUtility.LabelWithStyle("Server path", state.DB2State.ServerPathOverride ? AttentionStyle : null);
                    BGEditorUtility.Label("(");
                    // Toggling the override marks the state outdated through BoolField.
                    BoolField(state.DB2State.ServerPathOverride, "override", b => { state.DB2State.ServerPathOverride = b; });
                    BGEditorUtility.Label("):");
                    if (state.DB2State.ServerPathOverride) {
                        // With the override on, the edited text is stored as the custom server
                        // path. With it off, the same value is shown in a disabled field.
                        state.DB2State.CustomServerPath = GUILayout.TextField(state.DB2State.RealServerPath, BGStyle.Editor_textField, GUILayout.MinWidth(200));
                    } else {
                        using (BGUsingEditor.DisableGUI(true)) {
                            GUILayout.TextField(state.DB2State.RealServerPath, BGStyle.Editor_textField, GUILayout.MinWidth(200));
                        }
                    }
                    GUILayout.FlexibleSpace();
                });

                // Filled by whichever spec editor is drawn below, then shown as the Plastic SCM
                // formatted spec.
                string address = "";
                BGEditorUtility.Horizontal(() => {
                    //server address override
                    BGEditorUtility.LabelWithStyle("Server spec", state.DB2State.ServerAddressOverride ? AttentionStyle : null);
                    BGEditorUtility.Label("(");
                    BoolField(state.DB2State.ServerAddressOverride, "override", b => { state.DB2State.ServerAddressOverride = b; });
                    BGEditorUtility.Label("):");
                    using (BGUsingEditor.DisableGUI(!state.DB2State.ServerAddressOverride)) {
                        // With the override off, the button group is forced to Branch, so the
                        // default mode is always shown as branch-based.
                        customButtonGroup.Current = (byte)(!state.DB2State.ServerAddressOverride ? BGPlasticSCMStateDb2.CustomServerAddressEnum.Branch : state.DB2State.CustomServerAddress);
                        customButtonGroup.Gui();
                        if (!state.DB2State.ServerAddressOverride) {
                            address = ShowBranch();
                        } else {
                            switch (state.DB2State.CustomServerAddress) {
                                case BGPlasticSCMStateDb2.CustomServerAddressEnum.Branch:
                                    address = ShowBranch();
                                    break;
                                case BGPlasticSCMStateDb2.CustomServerAddressEnum.Changeset:
                                    TextField("Changeset", state.DB2State.CustomChangeSet, s => { state.DB2State.CustomChangeSet = s; });
                                    // Example: changeset "125", repo "proj", server "local" gives
                                    // "cs:125@proj@local". Repo and server always come from db #0.
                                    address = "cs:" + state.DB2State.CustomChangeSet + "@" + state.DB0State.Repo + "@" + state.DB0State.Server;
                                    break;
                                case BGPlasticSCMStateDb2.CustomServerAddressEnum.Label:
                                    TextField("Label", state.DB2State.CustomLabel, s => { state.DB2State.CustomLabel = s; });
                                    address = "lb:" + state.DB2State.CustomLabel + "@" + state.DB0State.Repo + "@" + state.DB0State.Server;
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                        GUILayout.FlexibleSpace();
                    }
                });

                //db2 cli address
                ShowLabel("Server spec (Plastic SCM format):", address);

                //changed/ok
                bool warn = state.DB0State.ChangeSet < state.DB2State.ChangeSet;
                // An error or an outdated state takes precedence over the changeset comparison,
                // because the changesets are then not trusted.
                bool warn1 = (state.Error != null) || state.Outdated;
                ShowLabel("Update available", warn1 ? "Fix the error first ↑" : warn ? "Yes" : "No", warn && !warn1 ? null : ErrorStyle);
            });
        }

        /// <summary>
        /// Draws the branch field and the parent-branch button, and returns the branch spec for db
        /// #2. The field shows the custom branch only when the override is on; edits always go to
        /// CustomBranch.
        /// </summary>
        private string ShowBranch() {
            TextField(new GUIContent("Branch"), state.DB2State.ServerAddressOverride ? state.DB2State.CustomBranch : state.DB2State.Branch, s => { state.DB2State.CustomBranch = s; }, 160);
            // The parent button is disabled unless the override is on and db #0's branch has a '/'
            // after position 0. For example, "/main" has its only '/' at index 0, so it has no
            // parent.
            using (BGUsingEditor.DisableGUI(!state.DB2State.ServerAddressOverride || string.IsNullOrEmpty(state.DB0State.Branch) || state.DB0State.Branch.LastIndexOf("/", StringComparison.Ordinal) <= 0)) {
                if (BGEditorUtility.Button(new GUIContent("↑", "Use parent branch (if it's available)"), width: 0)) {
                    var index = state.DB0State.Branch.LastIndexOf('/');
                    // The parent is everything before the last '/': "main/task/sub" gives "main/task".
                    state.DB2State.CustomBranch = state.DB0State.Branch.Substring(0, index);
                }
            }

            return "br:/" + state.DB2State.Branch + "@" + state.DB0State.Repo + "@" + state.DB0State.Server;
        }

        //field with bool value
        private void BoolField(bool value, string label, Action<bool> setter) {
            // State is marked outdated only when the value actually changes, not on every redraw.
            var newValue = GUILayout.Toggle(value, label, BGStyle.Editor_Toggle);
            if (newValue == value) return;
            setter(newValue);
            state.Outdated = true;
        }

        //field with String value
        private void TextField(string label, string value, Action<string> action) => TextField(new GUIContent(label), value, action);

        /// <summary>
        /// Same change-only rule as BoolField: the setter runs and the state becomes outdated only
        /// when the typed text differs.
        /// </summary>
        private void TextField(GUIContent label, string value, Action<string> action, int width = 100) {
            BGEditorUtility.Label(label);
            var newValue = GUILayout.TextField(value, BGStyle.Editor_textField, GUILayout.MinWidth(width));
            if (newValue == value) return;
            action(newValue);
            state.Outdated = true;
        }

        /// <summary>
        /// Treats an empty value on either side as a match; only two non-empty values are compared
        /// for equality.
        /// </summary>
        private bool CompareNotNull(string value1, string value2) {
            if (string.IsNullOrEmpty(value1)) return true;
            if (string.IsNullOrEmpty(value2)) return true;
            return value1 == value2;
        }

        protected override void MyGui() {
            // The flag is set before UpdateState, so the first frame already shows the refreshing
            // line instead of stale panels.
            if (!initialized) {
                stateRefreshing = true;
                initialized = true;
                UpdateState();
            }

            ShowTheState();
            if (!stateRefreshing) {
                tabbedView.Gui();
            }
        }

        /// <summary>
        /// Draws the status line and decides whether the tabs may be drawn this frame.
        /// </summary>
        private void ShowTheState() {

            //during GUI layout refreshing state is kept up to date 
            if (BGEditorUtility.EventIsLayout) stateRefreshing = state.Running;

            //we can't execute custom code during GUI layout, so, you gotta do it - wait to state to update
            if (stateRefreshing) {
                // During a refresh, Repaint is requested every frame so the dots animate and
                // state.Running keeps being polled until it turns false.
                ShowState(true);
                wizard.Window.Repaint();
                return;
            }

            ShowState(false);
        }

        private void ShowState(bool refreshing) {
            BGEditorUtility.Horizontal(() => {

                // The Refresh button and Debug toggle are disabled during a refresh, so a second
                // update cannot start on top of a running one.
                using (BGUsingEditor.DisableGUI(refreshing)) {
                    // After a refresh the asset database can change, so the current GUI pass is
                    // aborted through ExitGui rather than finished with stale controls.
                    if (BGEditorUtility.Button("Refresh state", 0)) {
                        UpdateState();
                        //cause after refresh asset database is changed and we have to abort GUI layout stage for that
                        BGEditorUtility.ExitGui();
                    }
                    // The debug flag is read only when UpdateState runs, so changing it affects
                    // the next refresh, not the current one.
                    debug = GUILayout.Toggle(debug, new GUIContent("Debug", "Print all cm commands to Unity console. More messages than the log prints can be displayed when debug is enabled."), BGStyle.Editor_toggle);
                }
                    
                BGEditorUtility.Label("State :");
                
                string message;
                GUIStyle style;
                if (refreshing) {
                    message = "refreshing, please wait";
                    style = AttentionStyle;
                    // Elapsed seconds modulo 3, rounded up, give 0 to 3 dots. Example: 4.2 s
                    // elapsed gives 4.2 % 3 = 1.2, rounded up to 2 dots.
                    int mod = Mathf.CeilToInt((float)(EditorApplication.timeSinceStartup - updateStarted) % 3);
                    message += new string('.', mod);
                } else {
                    // Priority of the status text: error first, then outdated, then ok.
                    if (state.Error != null) {
                        message = "[error]";
                        style = ErrorStyle;
                    } else {
                        if (state.Outdated) {
                            message = "[outdated] Press 'Refresh state' button to refresh the state";
                            style = ErrorStyle;
                        } else {
                            message = "[ok]";
                            style = BGStyle.Editor_label;
                        }
                    }
                }

                GUILayout.Label(message, style);

                if (refreshing) {
                    GUILayout.Label("");
                } else {
                    // The error text is also used as the tooltip, so a truncated message can still
                    // be read in full.
                    GUILayout.Label(new GUIContent(state.Error ?? "", state.Error ?? ""), state.Error != null ? ErrorStyle : BGStyle.Editor_label);
                }
                
                GUILayout.FlexibleSpace();
            });
        }

        /// <summary>
        /// The button is disabled when the list is null or empty, and then shows a count of 0.
        /// Otherwise it opens a fixed-height popup listing the file names.
        /// </summary>
        private static void ShowFiles(List<string> files) {
            BGEditorUtility.Label("Files :");
            bool enabled = files == null || files.Count == 0;
            using (BGUsingEditor.DisableGUI(enabled)) {
                if (BGEditorUtility.Button("Show files [" + (!enabled ? (files.Count + "") : "0") + "]")) {
                    var filesList = new FilesListView(files);
                    BGPopup.Popup("DB files", 400, FilesPopupHeight, popup => {
                        filesList.Gui();
                    });
                }
            }
        }

        /// <summary>
        /// One horizontal row: label, value, an optional extra control from the action, then
        /// flexible space pushing everything left.
        /// </summary>
        private static void ShowLabel(string label, string value, GUIStyle style = null, Action action = null, bool valueLabelDisabled = false) {
            BGEditorUtility.Horizontal(() => {
                ShowLabelFlat(label, value, style, valueLabelDisabled);
                action?.Invoke();
                GUILayout.FlexibleSpace();
            });
        }

        private static void ShowLabelFlat(string label, string value, GUIStyle style = null, bool valueLabelDisabled = false) {
            BGEditorUtility.Label(label + " :");

            using (BGUsingEditor.DisableGUI(valueLabelDisabled)) {
                // The value doubles as its tooltip so long paths cut off by the layout stay
                // readable.
                GUILayout.Label(new GUIContent(value, value), style ?? BGStyle.Editor_label);
            }
        }


        //refreshes the state
        private void UpdateState() {
            // Records the start time for the progress animation, then starts the shared state
            // update with the current debug flag.
            updateStarted = EditorApplication.timeSinceStartup;
            state.Update(debug);
        }


        /// <summary>
        /// Checks the state, downloads the db #0 and db #2 files into new temp folders, and only
        /// then starts the base merge.
        /// </summary>
        protected override void StartMerging() {
            string folder0=null;
            string folder2=null;
            // CatchException returns true on any failure, which aborts here before the repo paths
            // are set or merging starts. folder0 and folder2 are only used after a successful run.
            if (BGPlasticSCMException.CatchException(() => {

                              //check that all is fine
                BGPlasticSCMException.Throw(state.Running, "Please, wait until state is refreshed");
                BGPlasticSCMException.Throw(state.Outdated, "Please, update the state, cause it's outdated");
                BGPlasticSCMException.Throw(state.Error != null, "Please, fix all errors before running");
                // Equal changesets mean db #2 would be the same revision as the base, so there is
                // nothing to merge.
                BGPlasticSCMException.Throw(state.DB2State.ChangeSet == state.DB0State.ChangeSet, "Database was not changed, Db #2 changeset=Db #0 changeset=" + state.DB2State.ChangeSet);
                BGPlasticSCMException.Throw(state.DB2State.ChangeSet < state.DB0State.ChangeSet, $"Db #2 changeset [{state.DB2State.ChangeSet}] can not be less than Db #0 changeset [{state.DB0State.ChangeSet}]");
                BGPlasticSCMException.Throw(state.DB2State.ServerPathOverride && string.IsNullOrEmpty(state.DB2State.CustomServerPath), "Please, enter custom server path (it's required, because server path override option is used)");

                // Old temp folders must be cleaned before the new ones are created, since the
                // cleanup deletes every folder matching the "db_" + id naming used by
                // NewTempFolder.
                EnsureRootTempDir();
                folder0 = NewTempFolder();
                folder2 = NewTempFolder();

                // A separate helper with its own log runs in the project root, so download
                // commands are not written into the log shown on the Log tab.
                var cli = new BGPlasticSCMCliHelper(BGPlasticSCMStateDbA.ProjectRoot, new BGPlasticSCMStateLog());

                // Db #0 uses its stored server path, while db #2 uses RealServerPath, which
                // reflects any override.
                Retrieve(cli, folder0, state.DB0State.Files, state.DB0State.ChangeSet, state.DB0State.ServerPath);
                Retrieve(cli, folder2, state.DB2State.Files, state.DB2State.ChangeSet, state.DB2State.RealServerPath);
            })) return;
            
            // The merge reads the main database file from each downloaded folder.
            repoProvider0.SetRepoPath(Path.Combine(folder0, BGPlasticSCMConstants.MainDbFileName));
            repoProvider2.SetRepoPath(Path.Combine(folder2, BGPlasticSCMConstants.MainDbFileName));
            base.StartMerging();
        }

        //retrieve data from database
        private void Retrieve(BGPlasticSCMCliHelper cli, string folder, List<string> files, int cs, string serverPath) {
            //adjust path
            foreach (var file in files) {
                // Server path and file name are embedded in double-quoted command arguments, so a
                // quote in either would split the arguments and is rejected.
                if ((serverPath != null && serverPath.IndexOf('"') >= 0) || file.IndexOf('"') >= 0) throw new Exception($"Invalid characters in server path [{serverPath}] or file name [{file}]");
                string path = Path.Combine(folder, file);
                // Example: server path "/Assets/Db", file "bansheegz_database.bytes" and cs 42
                // give: cm getfile "serverpath:/Assets/Db/bansheegz_database.bytes#cs:42"
                // --file="<folder>/bansheegz_database.bytes".
                string command = $"cm getfile \"serverpath:{serverPath}/{file}#cs:{cs}\" --file=\"{path}\"";
                string response = cli.ExecuteWithStringResult(command);
                // Success is judged by `cm getfile` printing nothing; any output is treated as a
                // failure message and aborts the merge.
                if (!string.IsNullOrEmpty(response)) throw new Exception($"Can not retrieve a file from Version Control using command [{command}], response is [{response}]");
            }
        }

        //temporary folder to store downloaded db files 
        private string RootTempDir => Path.Combine(Application.temporaryCachePath, "BGDatabaseMergesTemp1111");

        //remove temporary db files
        private void EnsureRootTempDir() {

            // Creates the root temp folder if it is missing; otherwise it deletes only the db
            // folders left by earlier merges.
            var directory = RootTempDir;
            if (!Directory.Exists(directory)) {
                Directory.CreateDirectory(directory);
            } else {
                //clean db temporary folders inside
                var folders = Directory.GetDirectories(directory, "db_*", SearchOption.TopDirectoryOnly);
                foreach (var folder in folders) {

                    var directoryInfo = new DirectoryInfo(folder);
                    string folderName = directoryInfo.Name;
                    // Only names of exactly 25 characters, "db_" plus 22, are considered. The
                    // suffix must parse as a BGId once '_' is turned back into '/', so unrelated
                    // "db_" folders are kept.
                    if (folderName.Length != 25) continue;
                    if(BGId.TryParse(folderName.Substring(3, 22).Replace("_", "/"), out _)) Directory.Delete(folder, true);

                }
            }
        }

        //create new empty storage folder
        private string NewTempFolder() {

            var root = RootTempDir;
            string dir = null;
            int attempts = 0;

            // Generates names until one does not exist yet. '/' in the id is replaced with '_'
            // because it cannot appear in a folder name, and the loop gives up after more than
            // 10000 attempts.
            while (dir == null || Directory.Exists(dir)) {
                string dirName = "db_" + BGId.NewId.ToString().Replace("/", "_");
                dir = Path.Combine(root, dirName);
                if (attempts++ > 10000) throw new Exception($"Unable to create unique dir name, attempts count>10000");
            }

            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Read-only list for the files popup, which shows each name as-is at the popup's fixed
        /// height.
        /// </summary>
        private class FilesListView : BGListView<string> {
            public FilesListView(List<string> files) : base(null, () => files) {
                HeightProvider = () => FilesPopupHeight;
                CustomNameProvider = s => s;
            }
        }
    }
}
