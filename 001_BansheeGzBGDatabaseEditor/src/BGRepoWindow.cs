/*
 * Editor window that hosts the database editor: a top toolbar with reload, validation, help, a
 * user menu, code generation, pinned sync-job buttons, change indicators and save buttons, with a
 * tabbed view of the database below it. OnEnable calls Init, which builds the change-tracking
 * savers and the tabbed view, attaches event listeners, and requests a state restore. That restore
 * happens on the first OnGUI pass, which then aborts itself. OnBeforeSerialize copies tab state
 * into the serialized state object, so RestoreState can read it back after the window is
 * recreated. Reload shows a loading overlay and runs Load later, while the static play mode hooks
 * draw transition overlays and detach, reset and reattach listeners and savers.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Main window class
    /// </summary>
    public class BGRepoWindow : EditorWindow, ISerializationCallbackReceiver, BGWindowWithAttenuation
    {
        /// <summary>
        /// True, if window is active
        /// </summary>
        private static bool active;

        /// <summary>
        /// Previously saved repo style.
        /// </summary>
        private static GUIStyle savedStyle;

        /// <summary>
        /// Current operation
        /// </summary>
        [NonSerialized] private RequestedOperation operation = RequestedOperation.None;


        /// <summary>
        /// Views
        /// </summary>
        private BGRepoTabbedView tabbedView;

        /// <summary>
        /// State
        /// </summary>
        [SerializeField] private BGRepoGuiState state = new BGRepoGuiState();

        /// <summary>
        /// if we're listening to database events
        /// </summary>
        [NonSerialized] private bool databaseListenersAttached;

        /// <summary>
        /// if we're listening to settings events
        /// </summary>
        [NonSerialized] private bool settingsListenersAttached;

        /// <summary>
        /// detects if settings were changed, and draws an indicator
        /// </summary>
        private BGSettingsSaver settingsSaver;

        /// <summary>
        /// Detects if repo was changed, and shows and indicator, and saves the repo if needed
        /// </summary>
        private BGRepoSaver repoSaver;

        /// <summary>
        /// Some effect when an export/import button gets pressed
        /// </summary>
        private BGButtonEffect buttonEffect;

        /// <summary>
        /// is state should be restored after reset?
        /// </summary>
        private bool restoreStateRequest;

        /// <summary>
        /// Used for gui
        /// </summary>
        private static Texture2D overlayTexture;

        /// <summary>
        /// Used for attenuation
        /// </summary>
        private static Texture2D attenuateTexture;

        /// <summary>
        /// Set after the state restore aborts a GUI pass. The next OnGUI clears it, and if that
        /// event is a Repaint, it only requests another repaint and draws nothing.
        /// </summary>
        private bool hackIgnoreNextRepaint;


        /// <summary>
        /// Window state
        /// </summary>
        private WindowState playmodeState;


        /// <summary>
        /// Filled once by the static constructor with implementations of BGMenuItemRepo. It stays
        /// null if that lookup threw, which hides the Menu button.
        /// </summary>
        private static readonly List<Type> userMenuTypes;


        /// <summary>
        /// When this is Load or Save, Gui draws a full-window "Loading..." or "Saving..." overlay
        /// on top of the normal content.
        /// </summary>
        public RequestedOperation Operation
        {
            get => operation;
            set => operation = value;
        }

        /// <summary>
        /// The instance
        /// </summary>
        public static BGRepoWindow Instance
        {
            get
            {
                // GetWindow returns the open window or creates one, without focusing it. The
                // static play mode hooks check Active first, so they do not open a window that was
                // closed.
                var bgRepoWindow = GetWindow<BGRepoWindow>(null, false);
                bgRepoWindow.wantsMouseEnterLeaveWindow = true;
                return bgRepoWindow;
            }
        }

        /// <summary>
        /// True, if window is active
        /// </summary>
        public static bool Active => active;

        /// <summary>
        /// if repo was changed
        /// </summary>
        public bool RepoChanged => repoSaver.Changed;

        /// <summary>
        /// if settings were changed
        /// </summary>
        public bool SettingsChanged => settingsSaver.Changed;

        /// <summary>
        /// Title content
        /// </summary>
        private static GUIContent TitleContent =>
            new GUIContent("BGDatabase",
                BGStyle.GuiSkin == BGGuiSkin.Light
                    ? EditorGUIUtility.isProSkin
                        ? BGBinaryResourcesLight.BGWindowIconDark.Texture
                        : BGBinaryResourcesLight.BGWindowIconLight.Texture
                    : EditorGUIUtility.isProSkin
                        ? BGBinaryResourcesDark.BGWindowIconDark.Texture
                        : BGBinaryResourcesDark.BGWindowIconLight.Texture);

        /// <summary>
        /// Built lazily once and cached in a static field. ResetStyles nulls it, so the next access
        /// rebuilds it with the text color of the current skin.
        /// </summary>
        private static GUIStyle SavedStyle
        {
            get
            {
                if (savedStyle != null) return savedStyle;
                savedStyle = new GUIStyle
                {
                    stretchWidth = true,
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 11,
                    normal =
                    {
                        textColor = BGStyle.GuiSkin == BGGuiSkin.Light
                            ? new Color(0.38f, 0.38f, 0.38f)
                            : new Color(0.68f, 0.68f, 0.68f)
                    }
                };
                return savedStyle;
            }
        }

        public BGRepoTabbedView TabbedView => tabbedView;

        private static Texture2D OverlayTexture
        {
            get
            {
                // Passes the static field by ref together with a factory for a half-transparent
                // black color. ShowOverlay uses this texture to darken the whole window.
                return BGEditorUtility.Texture1X1(ref overlayTexture, () => new Color(0, 0, 0, 0.5f));
            }
        }

        /// <summary>
        /// true, if this window has focus
        /// </summary>
        public static bool HasFocus => focusedWindow == Instance;


        /// <summary>
        /// When true, OnGUI paints AttenuateTexture over the entire window on repaint events, after
        /// everything else has been drawn.
        /// </summary>
        public bool Attenuate { get; set; }

        /// <summary>
        /// attenuation texture
        /// </summary>
        private static Texture2D AttenuateTexture
        {
            get
            {
                // Uses 30% white when the GuiSkin preference is 1, which Init sets by default for
                // the pro editor skin, and 30% black otherwise.
                return BGEditorUtility.Texture1X1(ref attenuateTexture,
                    () => BGEditorPrefs.GuiSkin == 1
                        ? new Color(1, 1, 1, 0.3f)
                        : new Color(0, 0, 0, 0.3f));
            }
        }


        /// <summary>
        /// Internal
        /// </summary>
        public void OnBeforeSerialize()
        {
            // Skipped until Init has created the tabbed view. The selected tab and the state of
            // each Statable view go into the serialized state field, which RestoreState later
            // reads back.
            if (tabbedView == null) return;

            try
            {
                state.ActiveTab = tabbedView.SelectedTab;
                foreach (var view in tabbedView.Views)
                {
                    (view as BGRepoGuiState.Statable)?.To(state);
                }
            }
            catch
            {
                //ignore: window deserialization and serialization system is complicated... dunno why, but this code may result in errors
            }
        }

        /// <summary>
        /// Internal
        /// </summary>
        public void OnAfterDeserialize()
        {
        }

        /// <summary>
        /// Restores state
        /// </summary>
        private void RestoreState()
        {
            // Both the repo and the editor settings must be loaded, otherwise the saved state is
            // left unused. An ExitGUIException from one view is swallowed, so the remaining views
            // still get their state restored.
            if (!BGRepo.Ok || !BGSettingsEditor.Ok) return;

            tabbedView.SelectedTab = state.ActiveTab;
            //restoring state
            foreach (var view in tabbedView.Views)
            {
                if (!(view is BGRepoGuiState.Statable statable)) continue;
                try
                {
                    statable.From(state);
                }
                catch (ExitGUIException)
                {
                    //ok
                }
            }
        }

        private void OnLostFocus()
        {
            Repaint();
        }

        /// <summary>
        /// Calls BGPluginsManager.RemoteUpdate with false before Init builds the window's objects.
        /// </summary>
        private void OnEnable()
        {
            BGPluginsManager.RemoteUpdate(false);
            Init();
        }

        private void Init()
        {
            active = true;

            // On first use, the skin preference defaults to 1 for the pro editor skin and 0
            // otherwise. AttenuateTexture depends on this value.
            if (!BGEditorPrefs.HasGuiSkin) BGEditorPrefs.GuiSkin = EditorGUIUtility.isProSkin ? 1 : 0;
            InitStyles();

            // True only while the editor is switching into play mode but is not yet playing. It is
            // reset to false at the end of Init, so the flag covers only the construction in
            // between.
            BGUtil.IsAboutToStartInEditor = !EditorApplication.isPlaying && EditorApplication.isPlayingOrWillChangePlaymode;


            titleContent = TitleContent;

            settingsSaver = new BGSettingsSaver(Repaint);
            repoSaver = new BGRepoSaver(this, Repaint);
            wantsMouseMove = true;


            // Init can run again, from OnEnable or from Gui when tabbedView is null. Any previous
            // tabbed view is disposed before it is replaced.
            if (tabbedView != null) tabbedView.Dispose();
            tabbedView = new BGRepoTabbedView();
            minSize = new Vector2(400, 200);


            // State restore is deferred to the next OnGUI pass, where the repo and settings are
            // accessed first.
            restoreStateRequest = true;

            AttachListeners();


            BGUtil.IsAboutToStartInEditor = false;
        }

        private void OnGUI()
        {
            // Consumes the flag set by the restore branch below. A Repaint right after that
            // aborted pass is skipped, and a new repaint is queued instead.
            if (hackIgnoreNextRepaint)
            {
                hackIgnoreNextRepaint = false;
                if (BGEditorUtility.EventIsRepaint)
                {
                    Repaint();
                    return;
                }
            }

            // During a play mode transition set by ExitingEditMode or ExitingPlayMode, only the
            // overlay is drawn, until EnteredPlayMode or EnteredEditMode clears the state.
            switch (playmodeState)
            {
                case WindowState.EnteringPlayMode:
                    ShowOverlay("Entering playmode...");
                    return;
                case WindowState.EnteringEditMode:
                    ShowOverlay("Exiting playmode...");
                    return;
            }

            // The "Not loaded" error text means no load has happened yet, so a load is attempted
            // here from the GUI pass.
            if (string.Equals(BGRepo.DefaultRepoErrorOnLoad, "Not loaded"))
            {
                //hack: check if repo have been loaded later (usually when app was paused)
                BGRepo.Load();
            }

            
            bool repoOk;
            // This runs once after Init. The values read from BGRepo.I and BGSettingsEditor.Model
            // are not used; reading them is the point. Then BGDeltaManager.OnEnable runs, the
            // state is restored, and ExitGUI ends this pass. The flag set just before it makes the
            // following Repaint event get skipped.
            if (restoreStateRequest)
            {
                restoreStateRequest = false;

                //we have to access this to make.. I have no idea, but it the only way it works
                var repo = BGRepo.I;
                var settingsEditorModel = BGSettingsEditor.Model;
                global::BGDeltaManager.OnEnable();
                RestoreState();
                hackIgnoreNextRepaint = true;
                GUIUtility.ExitGUI();
            }

            // If the title content or its icon was lost, it is rebuilt from the current skin.
            if (titleContent == null || titleContent.image == null) titleContent = TitleContent;


            repoOk = BGRepo.Ok;
            
            // Only this exact "cannot load from all possible locations" error shows the landing
            // page. Any other load error goes through Gui, where ShowError prints it above the
            // tabs.
            if (!repoOk && "Can not load database from all possible locations. More info: http://www.bansheegz.com/BGDatabase/Setup/".Equals(BGRepo.DefaultRepoErrorOnLoad))
            {
                BGLandingPage.Gui();
            }
            else
            {
                Gui(repoOk);
            }

            // Drawn last, so the attenuation layer covers the landing page or the toolbar and tabs
            // alike.
            if (Attenuate && BGEditorUtility.EventIsRepaint)
            {
                GUI.DrawTextureWithTexCoords(new Rect(Vector2.zero, position.size), AttenuateTexture,
                    new Rect(0, 0, 1, 1));
            }
        }


        private void Gui(bool repoOk)
        {
            // Guards against a GUI pass arriving before OnEnable has built the savers and tabbed
            // view.
            if (tabbedView == null) Init();

            // The flag is cleared by DetachListeners and the play mode hooks. This reattaches the
            // listeners on the first pass where the repo is loaded again, for example after
            // ExitingPlayMode.
            if (!databaseListenersAttached && repoOk) AttachListeners();


            try
            {
                BGEditorUtility.UniformStyle(() =>
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        // Reload is only invoked after the user confirms that unsaved changes will
                        // be lost.
                        if (BGEditorUtility.Button("Reload", 52))
                        {
                            BGEditorUtility.Confirm("Reloading will erase all unsaved changes. Are you sure?",
                                Reload);
                        }

                        if (repoOk)
                        {
                            //some validation controls
                            BGValidation.ControlsGui(tabbedView);
                        }

                        //this text is so small, that one pixel to left or right are making big difference => using a button, but hiding it's background :)
                        var open = BGEditorUtility.Button(
                            new GUIContent("", "Press to open web documentation in your browser"), 22);
                        // The help button is drawn with empty content. On repaint, the help icon
                        // is painted inside the button's rect, scaled to fit while keeping the
                        // texture's width and height ratio.
                        if (BGEditorUtility.EventIsRepaint)
                        {
                            var textureWithSize = BGBinaryResources.BGHelp.Texture;
                            var fit = BGEditorUtility.Fit(GUILayoutUtility.GetLastRect(),
                                new Vector2(textureWithSize.width, textureWithSize.height));
                            GUI.DrawTexture(fit, textureWithSize);
                        }

                        if (open)
                        {
                            Application.OpenURL("https://docs.example/");
                        }


                        // The Menu button appears only when the implementation lookup succeeded.
                        // The menu is filled from BGMenuItemRepo items, with BGRepo.I as the
                        // target.
                        if (userMenuTypes != null)
                            if (BGEditorUtility.Button(new GUIContent("Menu", "Custom user menu"), 48))
                            {
                                var menu = new GenericMenu();
                                BGEditorUtility.AddMenuItems<BGMenuItemRepo, BGRepo>(menu, false, BGRepo.I);
                                menu.ShowAsContext();
                            }

                        // The created object is not stored. Constructing it with this window is
                        // the whole call.
                        if (repoOk) new BGRepoWindowCodeGen(this);

                        
                        BGSyncModel activeJob = null;
                        // The pinned job id is stored as a string in the editor settings. An empty
                        // or unparsable id, or a job that cannot be found, leaves activeJob null,
                        // and none of the job buttons are drawn.
                        if (repoOk && !string.IsNullOrEmpty(BGSettingsEditor.Model.PinnedSync))
                        {
                            var id = BGId.Parse(BGSettingsEditor.Model.PinnedSync);
                            if (!id.IsEmpty)
                            {
                                activeJob = BGSettingsEditor.Model.FindJob(id);
                            }

                            if (activeJob != null)
                            {
                                var canExport = false;
                                var canImport = false;
                                // If the job's data source id does not parse, both flags stay
                                // false and only Open is shown. If the data source model or its
                                // DataSource is missing, only the job's action type decides.
                                // Otherwise, both the data source and the action type must allow
                                // the direction.
                                if (BGId.TryParse(activeJob.DataSourceId, out var dsId))
                                {
                                    var dataSourceModel = BGSettingsEditor.Model.FindDataSource(dsId);
                                    if (dataSourceModel?.DataSource != null)
                                    {
                                        canExport = dataSourceModel.DataSource.IsExportAllowed &&
                                                    BGDataSource.ExportAllowed(activeJob.ActionsType);
                                        canImport = dataSourceModel.DataSource.IsImportAllowed &&
                                                    BGDataSource.ImportAllowed(activeJob.ActionsType);
                                    }
                                    else
                                    {
                                        canExport = BGDataSource.ExportAllowed(activeJob.ActionsType);
                                        canImport = BGDataSource.ImportAllowed(activeJob.ActionsType);
                                    }
                                }


                                if (BGEditorUtility.Button(
                                    new GUIContent("Open",
                                        "Open the file/spreadsheet, [" + activeJob.Name + "] job is using, in external editor"),
                                    44))
                                {
                                    BGSync.Open(activeJob);
                                }

                                if (canExport)
                                {
                                    if (BGEditorUtility.Button(
                                        new GUIContent("Export", "Export data using [" + activeJob.Name + "] job"), 54))
                                    {
                                        RunExportImport(activeJob, true);
                                    }

                                    // The index is 0 for export and 1 for import, matching the
                                    // value that RunExportImport passes to BGButtonEffect. The
                                    // field is passed by ref together with the button rect.
                                    buttonEffect?.Process(ref buttonEffect, 0, GUILayoutUtility.GetLastRect());
                                }

                                if (canImport)
                                {
                                    if (BGEditorUtility.Button(
                                        new GUIContent("Import", "Import data using [" + activeJob.Name + "] job"), 54))
                                    {
                                        RunExportImport(activeJob, false);
                                    }

                                    buttonEffect?.Process(ref buttonEffect, 1, GUILayoutUtility.GetLastRect());
                                }
                            }
                        }

                        //draw changes & save
                        string changesMsg = repoSaver.Changed ? "Repo is modified." : "";
                        // For example, if only settings changed, the label reads " Settings are
                        // modified." with a leading space. If both changed, it reads "Repo is
                        // modified. Settings are modified." If neither changed, "Saved." is drawn
                        // in SavedStyle.
                        changesMsg += settingsSaver.Changed ? " Settings are modified." : "";
                        if (!string.IsNullOrEmpty(changesMsg))
                            GUILayout.Label(changesMsg, BGStyle.Attention,
                                GUILayout.ExpandWidth(true), GUILayout.Height(19));
                        else
                            GUILayout.Label("Saved.", SavedStyle,
                                GUILayout.ExpandWidth(true), GUILayout.Height(19));

                        // This only shows an indicator with a tooltip. Delta mode itself is
                        // switched in settings.
                        if (global::BGDeltaManager.IndicatorOn)
                        {
                            GUILayout.Label(new GUIContent("Delta mode on",
                                    @"While delta mode is on, main database is considered to be readonly and all the changes are saved to a 'delta' file. See modding addon docs for more info. You can disable delta mode here: Settings->Delta mode"),
                                BGStyle.DeltaMode, GUILayout.Width(90), GUILayout.Height(19));
                        }

                        // Settings are saved before the repo. If SaveSettings throws, for instance
                        // because the settings are not loaded, SaveRepo is not reached.
                        if (repoOk && BGEditorUtility.Button("Save All", 60))
                        {
                            SaveSettings();
                            SaveRepo();
                        }

                        if (repoOk && BGEditorUtility.Button("Save settings", 94))
                        {
                            SaveSettings();
                        }

                        if (repoOk && BGEditorUtility.Button("Save Repo", 76))
                        {
                            SaveRepo();
                        }


                        // Warnings are shown only when the repo is loaded, because
                        // LiveUpdatePluginLoadingInEditor reads the addons from BGRepo.I.
                        if (repoOk) ShowWarnings();
                    });

                    BGValidation.ShowTabsErrors(tabbedView);
                    BGPluginsManager.DecorateTabView(tabbedView);
                    BGEditorUtility.Horizontal(() => { tabbedView.Toolbar(); });
                    // When a load error is displayed, the tab content is still drawn if the last
                    // tab is selected, so that tab stays usable while the others are hidden.
                    if (!ShowError() || tabbedView.SelectedTab == tabbedView.Count - 1) tabbedView.View();
                });
            }
            catch (ExitGUIException)
            {
                // Queues a repaint, then rethrows so that Unity's GUI abort still unwinds the rest
                // of OnGUI.
                Repaint();
                throw;
            }

            // Drawn after the toolbar and tabs, so the overlay sits on top of them. Load clears
            // the operation when it runs.
            switch (operation)
            {
                case RequestedOperation.Load:
                    ShowOverlay("Loading...");
                    break;
                case RequestedOperation.Save:
                    ShowOverlay("Saving...");
                    break;
            }

            // In play mode without a loaded repo, each pass requests another repaint, so the
            // window keeps polling until the repo becomes available.
            if (!repoOk && EditorApplication.isPlaying) Repaint();
        }

        /// <summary>
        /// Asks for confirmation unless that is turned off in preferences. The completion callback
        /// from BGSync.RunTask replaces any running button effect with a new one on button 0 for
        /// export or 1 for import.
        /// </summary>
        private void RunExportImport(BGSyncModel activeJob, bool isExport)
        {
            //ask if needed
            if (!BGEditorPrefs.DisableExportImportConfirmation)
            {
                if (!BGEditorUtility.Confirm((isExport ? "Export" : "Import") + " data using [" + activeJob.Name +
                                             "] job? You can disable this dialog at 'Settings -> Preferences -> Disable confirmation dialog on exporting/importing data'"))
                    return;
            }


            BGSync.RunTask(activeJob, isExport, () =>
            {
                buttonEffect?.Dispose();
                buttonEffect = new BGButtonEffect(this, isExport ? 0 : 1);
            });
        }

        /// <summary>
        /// Setting the Load operation makes the next GUI passes draw the "Loading..." overlay. Load
        /// is invoked through InvokeDelayed with a delay of 2, and an error handler passes its
        /// second argument to BGEditorUtility.Exit. Hot and keyboard control are cleared so no
        /// control keeps focus across the reload, and ExitGUI ends the current pass.
        /// </summary>
        public void Reload()
        {
            operation = RequestedOperation.Load;
            //a hack to give GUI time to render overlay...
            BGEditorUtility.InvokeDelayed(2, Load, (e, s) => { BGEditorUtility.Exit(s); });
            GUIUtility.hotControl = GUIUtility.keyboardControl = 0;
            GUIUtility.ExitGUI();
        }

        /// <summary>
        /// Builds numbered warnings, each preceded by a line break. With both checks true, the text
        /// is "\r\n1) ...\r\n2) ...". The button appears only if the counter is above zero; its
        /// tooltip holds the full text, and clicking it opens the same text in a popup.
        /// </summary>
        private void ShowWarnings()
        {
            var warning = "";
            var counter = 0;


            //self-check 1: fallback repo in use
            if (BGRepo.IsFallbackRepo)
            {
                warning += "\r\n" + ++counter +
                           ") You use default (fallback) database! There can be some issues because of it. Please, consider creating your own database by removing default database and following Setup guide https://docs.example/Setup/";
            }

            //self-check 2: liveupdate plugin is enabled, and it's configured to run at start up - it is slow, force him to stop at least at this moment
            if (LiveUpdatePluginLoadingInEditor)
            {
                warning += "\r\n" + ++counter +
                           ") You have LiveUpdate plugin enabled and configured to autorun at startup, it can slow down startup time significantly! Consider toggling 'In Builds Only' on (at addon's settings ) as soon as you are sure it works correctly";
            }


            if (counter > 0 && GUILayout.Button(new GUIContent("Attention!!", warning), BGStyle.ButtonError,
                GUILayout.Width(74), GUILayout.Height(19)))
            {
                BGPopup.Popup("Warning!", 500, 200,
                    popup => { BGEditorUtility.HelpBox(warning, MessageType.Error); });
            }
        }

        /// <summary>
        /// Darkens the whole window, then centers a 60-point bold white label. For example, a
        /// 400-wide window with a 300-wide label gives an x offset of 50. If the label is as wide
        /// as the window or wider, the offset is 0.
        /// </summary>
        private void ShowOverlay(string message)
        {
            var pos = position;
            GUI.DrawTexture(new Rect(0, 0, pos.width, pos.height), OverlayTexture);

            var style = new GUIStyle
            {
                fontSize = 60,
                fontStyle = FontStyle.Bold,
                normal = {textColor = Color.white}
            };

            var size = style.CalcSize(new GUIContent(message));
            var offset = new Vector2();
            if (pos.width <= size.x)
                offset.x = 0;
            else
                offset.x = (pos.width - size.x) * 0.5f;
            if (pos.height <= size.y)
                offset.y = 0;
            else
                offset.y = (pos.height - size.y) * 0.5f;


            GUI.Label(new Rect(offset, size), message, style);
        }

        /// <summary>
        /// True, if an error was shown
        /// </summary>
        private static bool ShowError()
        {
            // The repo error is checked first, so a settings error shows only when the repo
            // loaded. Returns true when either message was drawn.
            if (!BGRepo.Ok)
            {
                BGEditorUtility.MessageField(
                    "There was a following error, while loading database: $.", BGRepo.DefaultRepoErrorOnLoad);
                return true;
            }

            if (!BGSettingsEditor.Ok)
            {
                BGEditorUtility.MessageField(
                    "There was a following error, while loading editor config: $.", BGSettingsEditor.ErrorOnLoad);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the static active flag first, so the static hooks treat the window as closed. A
        /// save prompt appears only when a saver has changes and autosave is off. On confirmation,
        /// the repo is saved before the settings, and an ExitGUIException during the prompt is
        /// swallowed.
        /// </summary>
        private void OnDestroy()
        {
            active = false;

            //unregister
            tabbedView?.Dispose();

            DetachListeners();

            if (settingsSaver != null && repoSaver != null)
            {
                if ((settingsSaver.Changed && !settingsSaver.Autosave) || repoSaver.Changed && !repoSaver.Autosave)
                {
                    try
                    {
                        BGEditorUtility.Confirm("BGDatabase: Save all changes?", () =>
                        {
                            SaveRepo();
                            SaveSettings();
                        });
                    }
                    catch (ExitGUIException)
                    {
                        //does not matter, why this exception, since we are closing the window
                    }
                }
            }
        }


        /// <summary>
        /// Adds a Window menu entry that opens or shows the window through Instance.
        /// </summary>
        [MenuItem("Window/BGDatabase")]
        public static void Open()
        {
            Instance.Show();
        }


        public bool LiveUpdatePluginLoadingInEditor
        {
            get
            {
                // True only when the LiveUpdate addon is present and reports that it loads on
                // start in the editor. ShowWarnings uses this for its second warning.
                var o = BGRepo.I.Addons.Get<BGAddonLiveUpdate>();
                return o != null && o.IsLoadingOnStartInEditor;
            }
        }


        #region Handlers

        /// <summary>
        /// Each listener group is attached at most once, guarded by its flag. Default events are
        /// turned on before repoSaver.Attach, so the saver can track the dirty flag from the first
        /// change.
        /// </summary>
        private void AttachListeners()
        {
            if (!databaseListenersAttached)
            {
                //need that in case we have not attached listeners before and have loaded repo
                databaseListenersAttached = true;

                //we need to turn on default events before making changes, so that we figure out dirty flag setting/loosing
                BGRepo.DefaultEvents.On = true;

                //dirty flag setting/loosing
                repoSaver.Attach();
                //repaint on any change
                BGRepo.DefaultEvents.OnAnyChange += Repaint;

                //notify that repo was loaded
                BGRepo.OnLoad += OnLoad;
            }

            if (!settingsListenersAttached)
            {
                settingsListenersAttached = true;
                //repaint on change
                settingsSaver.Attach();
            }
        }

        private void DetachListeners()
        {
            // The database listeners are detached only when the repo is loaded; otherwise the flag
            // is left as it was. The play mode hooks therefore clear databaseListenersAttached
            // themselves after calling this.
            if (BGRepo.Ok && databaseListenersAttached)
            {
                BGRepo.DefaultEvents.OnAnyChange -= Repaint;
                BGRepo.OnLoad -= OnLoad;
                repoSaver?.Detach();
                databaseListenersAttached = false;
            }

            if (!BGSettingsEditor.Ok || !settingsListenersAttached) return;
            settingsSaver?.Detach();
            settingsListenersAttached = false;
        }

        /// <summary>
        /// Failed loads are ignored. BGDeltaManager.OnLoad runs even when the window is closed, but
        /// the tab views are reset only while it is active. An ExitGUIException from one view does
        /// not stop the rest.
        /// </summary>
        private void OnLoad(bool success)
        {
            if (!success) return;

            global::BGDeltaManager.OnLoad();

            if (!Active)
                return;

            //notify all tabs
            foreach (var view in tabbedView.Views)
            {
                try
                {
                    view.Reset();
                }
                catch (ExitGUIException)
                {
                }
            }
        }

        /// <summary>
        /// Matches the (sender, EventArgs) signature that the OnAnyChange event handler needs, and
        /// simply repaints.
        /// </summary>
        private void Repaint(object sender, EventArgs e)
        {
            Repaint();
        }

        #endregion


        #region Database Load/Save

        /// <summary>
        /// Clearing the operation first stops the loading overlay. The loading context makes
        /// BGSettingsEditor.Load run before OnLoad fires. If no listeners were attached,
        /// BGRepo.OnLoad has no subscriber, so OnLoad is called here directly, with success meaning
        /// there was no load error. The savers are then reset, so the freshly loaded data counts as
        /// unchanged.
        /// </summary>
        private void Load()
        {
            try
            {
                operation = RequestedOperation.None;
                GUIUtility.keyboardControl = 0;

                BGRepoCustomLocation.LoadDatabaseFromCustomLocation();

                var context = new BGRepoLoadingContext {OnBeforeFiringOnLoad = BGSettingsEditor.Load};
                BGRepo.Load(context);


                if (!databaseListenersAttached)
                {
                    OnLoad(BGRepo.DefaultRepoErrorOnLoad == null);
                }

                settingsSaver.Reset();
                repoSaver.Reset();
                AttachListeners();
                tabbedView.OnReload();
            }
            finally
            {
                Repaint();
            }
        }


        /// <summary>
        /// ExitIf aborts when the repo is not loaded. In play mode, an enabled partition addon
        /// blocks the save, and otherwise the user must confirm unless runtime warnings are
        /// disabled.
        /// </summary>
        internal void SaveRepo()
        {
            BGEditorUtility.ExitIf(!BGRepo.Ok, "Database is not loaded: $", BGRepo.DefaultRepoErrorOnLoad);
            //last chance: maybe user do not want to save reuntime changes
            if (EditorApplication.isPlaying)
            {
                var partition = BGRepo.I.Addons.Get<BGAddonPartition>();
                BGEditorUtility.ExitIf(partition != null && partition.Enabled,
                    "Saving runtime changes with partitions addon enabled is not supported, cause it may lead to unexpected results" +
                    "You may disable partition addon temporarily in addon's settings after exiting play mode");
                if (BGEditorPrefs.DisableRuntimeWarningsOnSave ||
                    BGEditorUtility.Confirm("Do you want to save runtime changes to repo?"))
                {
                    SaveRepoInternal();
                }
            }
            else
            {
                SaveRepoInternal();
            }
        }

        private void SaveRepoInternal()
        {
            // An asset id of 0 means the repo has no asset to save back to. If a custom location
            // path exists, the save goes there after an optional confirmation; otherwise the save
            // is aborted through Exit.
            if (BGRepo.DefaultRepoAssetId == 0)
            {
                var path = BGRepoCustomLocation.CustomDatabasePath;
                if (path != null)
                {
                    if (BGEditorPrefs.DisableRuntimeWarningsOnSave ||
                        BGEditorUtility.Confirm(
                            "Database origin is unknown! Do you want to save runtime changes to custom database location (" +
                            path + ")?"))
                    {
                        repoSaver.Save();
                    }
                }
                else
                {
                    BGEditorUtility.Exit(
                        "Cannot save database, cause database location is not known!");
                }
            }
            else
            {
                repoSaver.Save();
            }
        }


        private void SaveSettings()
        {
            // Unlike SaveRepo, a missing settings load throws a BGException directly instead of
            // using ExitIf.
            if (!BGSettingsEditor.Ok)
                throw new BGException("Settings are not loaded: $", BGSettingsEditor.ErrorOnLoad);
            //last chance: maybe user do not want to save reuntime changes
            if (EditorApplication.isPlaying)
            {
                if (BGEditorPrefs.DisableRuntimeWarningsOnSave ||
                    BGEditorUtility.Confirm(
                        "Do you want to save runtime changes to settings?"))
                {
                    SaveSettingsInternal();
                }
            }
            else
            {
                SaveSettingsInternal();
            }
        }

        private void SaveSettingsInternal()
        {
            try
            {
                settingsSaver.Save();
            }
            catch (Exception e)
            {
                // An ExitGUIException is rethrown so GUI control flow is kept. Any other error is
                // logged and then shown through BGEditorUtility.Exit.
                switch (e)
                {
                    case ExitGUIException _:
                        throw;
                    default:
                        Debug.LogError(e);
                        BGEditorUtility.Exit(e.Message);
                        break;
                }
            }
        }

        #endregion


        #region PlayMode

        /// <summary>
        /// Clears the "Exiting playmode..." overlay state. If the repo did not survive the
        /// transition, it is loaded again.
        /// </summary>
        public static void EnteredEditMode()
        {
            if (!Active) return;
            var window = Instance;
            window.playmodeState = WindowState.None;
            if (!BGRepo.Ok) window.Load();
            window.Repaint();
        }

        public static void EnteredPlayMode()
        {
            if (!Active) return;
            var window = Instance;
            window.playmodeState = WindowState.None;
            window.Repaint();
        }

        /// <summary>
        /// Before play mode starts, any save in progress is finished and the savers are reset. The
        /// database listeners are then detached, their flag is forced to false even if Detach
        /// skipped them, and everything is reattached, so the repo saver starts fresh against the
        /// respawned repo.
        /// </summary>
        public static void ExitingEditMode()
        {
            if (!Active) return;
            //save everything
            var window = Instance;
            window.playmodeState = WindowState.EnteringPlayMode;

            if (window.repoSaver.SaveInProgress) BGRepoSaver.SaveRepo(null);

            if (window.settingsSaver.SaveInProgress) window.settingsSaver.Save();

            //have to save these beforehand
            window.settingsSaver.Reset();
            window.repoSaver.Reset();

            //we are going to respawn repo, so let's make sure repoChecker won't be confused by this change...
            window.DetachListeners();
            window.databaseListenersAttached = false;
            window.AttachListeners();
        }

        /// <summary>
        /// Detaches the listeners without reattaching them. Gui reattaches them on the first pass
        /// where the repo is loaded. BundlesLoaded is reset even when the window is not open.
        /// </summary>
        public static void ExitingPlayMode()
        {
            if (Active)
            {
                var window = Instance;
                window.DetachListeners();
                window.databaseListenersAttached = false;
                window.settingsSaver.Reset();
                window.repoSaver.Reset();
                window.playmodeState = WindowState.EnteringEditMode;
            }

            BGAssetBundlesUtil.BundlesLoaded = false;
        }

        #endregion

        /// <summary>
        /// If the implementation lookup throws, the exception is logged and userMenuTypes stays
        /// null, which hides the Menu button.
        /// </summary>
        static BGRepoWindow()
        {
            try
            {
                userMenuTypes = BGUtil.GetAllImplementations(typeof(BGMenuItemRepo));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Clears the repo saver's changed state and repaints, so the indicator switches back to
        /// "Saved.".
        /// </summary>
        public void MarkRepoSaved()
        {
            repoSaver.MarkSaved();
            Repaint();
        }

        public static void RepaintInstance()
        {
            if (Active) Instance.Repaint();
        }

        /// <summary>
        /// Resets only the selected tab's view. Any exception, such as a selected index outside the
        /// views list, is swallowed.
        /// </summary>
        public static void ResetActiveView()
        {
            if (!Active) return;

            var tabs = Instance.tabbedView;
            try
            {
                tabs.Views[tabs.SelectedTab].Reset();
            }
            catch
            {
                //we do not care about this
            }
        }

        public static void ResetStyles()
        {
            savedStyle = null;
        }

        /// <summary>
        /// Rich text defaults to a light blue hex color on the dark skin and to "blue" otherwise.
        /// </summary>
        public static void InitStyles()
        {
            BGRichText.DefaultColor = BGStyle.GuiSkin == BGGuiSkin.Dark ? "#BBBBFF" : "blue";
        }


        /// <summary>
        /// Scrolls so that row index ends at the bottom of the visible area. For example, a
        /// 400-high window with offSet 0 leaves 326. A row offset of 360 then scrolls to 34, while
        /// an offset of 300 scrolls to 0.
        /// </summary>
        public void Offset(BGScrollView scrollView, int index, int offSet = 0)
        {
            //substracting 74 for the toolbar
            var windowHeight = position.size.y - 74 - offSet;
            //+1, cause row with id 0 start right away
            var offset = (index + 1) * BGEditorUtility.MinRowHeight;
            var dif = offset - windowHeight;
            if (dif > 0)
                scrollView.Position = new Vector2(0, dif);
            else
                scrollView.Position = new Vector2(0, 0);
        }

        /// <summary>
        /// Ignored until Init has created the tabbed view.
        /// </summary>
        public bool DoNotSyncActiveTable
        {
            set
            {
                if (tabbedView == null) return;
                tabbedView.DoNotSyncActiveTable = value;
            }
        }

        /// <summary>
        /// The cast applies before the subtraction. For example, a height of 300.7 becomes 300,
        /// minus 41 gives 259.
        /// </summary>
        public int SplitPaneHeight => (int) position.size.y - 41;


        /// <summary>
        /// Within this class, only Reload assigns Load, and Load resets the value to None. Save
        /// reaches the overlay only through the public Operation setter.
        /// </summary>
        public enum RequestedOperation
        {
            None,
            Load,
            Save
        }

        /// <summary>
        /// Set by ExitingEditMode and ExitingPlayMode, and cleared to None by EnteredPlayMode and
        /// EnteredEditMode. While it is not None, OnGUI draws only the transition overlay.
        /// </summary>
        private enum WindowState
        {
            None,
            EnteringPlayMode,
            EnteringEditMode
        }
    }
}
