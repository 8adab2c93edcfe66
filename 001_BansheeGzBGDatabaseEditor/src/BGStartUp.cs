/*
 * Editor start-up hook that runs when the editor loads scripts (InitializeOnLoad). It subscribes
 * to hierarchy row drawing and play mode changes, and loads the database from a custom location
 * right away. On each play mode transition it resets the default repository and the live update
 * add-on, reloads or clears the custom-location database, and notifies the repository window.
 * While the hierarchy draws, a GameObject row with BGEntityGo components gets an "E" marker, shown
 * in an error style when an entity is missing. A row with only data binders gets a "B" marker. The
 * static lists are reused as scratch buffers for every row.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEditor.Callbacks;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [InitializeOnLoad]
    public class BGStartUp
    {
        /// <summary>
        /// Width in pixels of the marker label, which sits at the right edge of the hierarchy row.
        /// </summary>
        private const int IconSize = 20;

        /// <summary>
        /// Scratch buffers filled by GetComponents for one row and cleared afterwards, so drawing a
        /// row allocates no new list.
        /// </summary>
        private static readonly List<BGEntityGo> Entities = new List<BGEntityGo>();
        private static readonly List<BGDataBinderGoA> Binders = new List<BGDataBinderGoA>();

        private static GUIStyle styleEntityGo;
        private static GUIStyle styleEntityGoSelected;
        private static GUIStyle styleEntityGoError;
        private static GUIStyle styleEntityGoErrorSelected;

        private static GUIStyle styleBinder;
        private static GUIStyle styleBinderSelected;

        static BGStartUp()
        {
            // Unsubscribing before subscribing keeps each handler registered only once, even if
            // this code runs again.
            EditorApplication.hierarchyWindowItemOnGUI -= ShowIcon;
            EditorApplication.hierarchyWindowItemOnGUI += ShowIcon;
            EditorApplication.playModeStateChanged -= PlaymodeStateChanged;
            EditorApplication.playModeStateChanged += PlaymodeStateChanged;

            BGRepoCustomLocation.LoadDatabaseFromCustomLocation();
        }

        private static void PlaymodeStateChanged(PlayModeStateChange state)
        {
            switch (state)
            {
                // Back in edit mode the repository is reset before the custom-location database is
                // reloaded, so the window is told only after fresh data is in place.
                case PlayModeStateChange.EnteredEditMode:
                    ResetRepo();
                    BGRepoCustomLocation.LoadDatabaseFromCustomLocation();
                    BGRepoWindow.EnteredEditMode();
                    break;
                // Before play starts, the window is notified while the repository is still loaded;
                // only then is the repository reset and the custom-location database cleared.
                case PlayModeStateChange.ExitingEditMode:
                    BGRepoWindow.ExitingEditMode();
                    ResetRepo();
                    BGRepoCustomLocation.ClearDatabaseFromCustomLocation();
                    break;
                case PlayModeStateChange.EnteredPlayMode:
                    BGRepoWindow.EnteredPlayMode();
                    break;
                case PlayModeStateChange.ExitingPlayMode:
                    BGRepoWindow.ExitingPlayMode();
                    break;
            }
        }

        /// <summary>
        /// Clears a loaded default repository and sets DefaultRepoResetEventsOnLoad first. Whether
        /// or not anything was loaded, it marks the repository as not loaded with a placeholder
        /// error message and resets the live update add-on.
        /// </summary>
        private static void ResetRepo()
        {
            if (BGRepo.Ok)
            {
                BGRepo.DefaultRepoResetEventsOnLoad = true;
                BGRepo.I.Clear();
            }

            BGRepo.DefaultRepoLoaded = false;
            BGRepo.DefaultRepoErrorOnLoad = "Not loaded";

            //Reset Live Update Add On
            BGAddonLiveUpdate.Reset();
        }

        private static void ShowIcon(int instanceId, Rect selectionRect)
        {
            // Nothing is drawn until the default repository is loaded, so drawing hierarchy rows
            // does not depend on an unloaded repository.
            if (!BGRepo.Ok || !BGRepo.DefaultRepoLoaded) return;

            var e = EditorUtility.InstanceIDToObject(instanceId) as GameObject;
            if (e == null) return;
            // Live update loading is suppressed while components are inspected and re-enabled at
            // the end; the early returns above happen before it is set.
            BGAddonLiveUpdate.SuppressLoading = true;

            Entities.Clear();
            e.GetComponents(Entities);

            if (Entities.Count > 0)
            {
                InitStyles();

                var selected = Selection.Contains(instanceId);


                //check should we care of entity not being loaded?
                var lazyAddon = BGRepo.I.Addons.Get<BGAddonLazyLoad>();
                // Without a lazy load add-on, a missing entity always counts as an error. With the
                // add-on, it counts only when DisconnectEntity is false.
                var lazy = true;
                if (lazyAddon != null) lazy = !lazyAddon.DisconnectEntity;


                // A single component whose Entity is null is enough to mark the whole row as an
                // error.
                var error = false;
                if (lazy)
                    for (var i = 0; i < Entities.Count; i++)
                    {
                        if (Entities[i].Entity == null)
                        {
                            error = true;
                            break;
                        }
                    }

                // The list is cleared before drawing so the static buffer holds no component
                // references between rows.
                Entities.Clear();


                // Picks one of four styles from the selected and error flags; for example, a
                // selected row with a missing entity gets styleEntityGoErrorSelected.
                var style = selected ? error ? styleEntityGoErrorSelected : styleEntityGoSelected : error ? styleEntityGoError : styleEntityGo;
                // The label occupies the last IconSize pixels of the row; a row ending at x 300
                // gives a label from x 280, width 20.
                GUI.Label(new Rect(selectionRect) {x = selectionRect.xMax - IconSize, width = IconSize}, "E", style);
            }
            else
            {
                // Binders are checked only when there are no entity components, so the "E" marker
                // takes precedence over "B".
                Binders.Clear();
                e.GetComponents(Binders);
                if (Binders.Count > 0)
                {
                    InitStyles();
                    var selected = Selection.Contains(instanceId);
                    Binders.Clear();

                    var style = selected ? styleBinderSelected : styleBinder;
                    GUI.Label(new Rect(selectionRect) {x = selectionRect.xMax - IconSize, width = IconSize}, "B", style);
                }
            }

            BGAddonLiveUpdate.SuppressLoading = false;
        }

        /// <summary>
        /// All styles are bold, size 17. The two binder styles reuse the normal and selected text
        /// colours of the entity styles.
        /// </summary>
        private static void InitStyles()
        {
            BGEditorUtility.Assign(ref styleEntityGo, () => new GUIStyle {fontStyle = FontStyle.Bold, fontSize = 17, normal = {textColor = new Color32(0, 128, 128, 255)}});
            BGEditorUtility.Assign(ref styleEntityGoSelected, () => new GUIStyle {fontStyle = FontStyle.Bold, fontSize = 17, normal = {textColor = new Color32(213, 255, 246, 255)}});
            BGEditorUtility.Assign(ref styleEntityGoError, () => new GUIStyle {fontStyle = FontStyle.Bold, fontSize = 17, normal = {textColor = new Color32(255, 42, 42, 255)}});
            BGEditorUtility.Assign(ref styleEntityGoErrorSelected, () => new GUIStyle {fontStyle = FontStyle.Bold, fontSize = 17, normal = {textColor = new Color32(255, 128, 128, 255)}});

            BGEditorUtility.Assign(ref styleBinder, () => new GUIStyle {fontStyle = FontStyle.Bold, fontSize = 17, normal = {textColor = new Color32(0, 128, 128, 255)}});
            BGEditorUtility.Assign(ref styleBinderSelected, () => new GUIStyle {fontStyle = FontStyle.Bold, fontSize = 17, normal = {textColor = new Color32(213, 255, 246, 255)}});
        }
    }
}
