/*
 * Editor window that shows one list table for a field and entity pair, reused across calls to
 * Open. Open disposes any previous table, records the field, the entity and the field's current
 * loader, and builds a table whose height follows the window. OnGUI draws only while the field and
 * entity are not deleted and the field still has the recorded loader; otherwise it asks the user
 * to reopen the window.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGUnityObjectListWindow : UnityEditor.EditorWindow
    {
        private BGFieldUnityObjectList field;
        private BGEntity entity;

        private BGUnityObjectListTable table;
        private BGAssetLoaderA loader;

        public static void Open([NotNull] BGFieldUnityObjectList field, [NotNull] BGEntity entity)
        {
            BGUnityObjectListWindow window = GetWindow<BGUnityObjectListWindow>();
            // GetWindow hands back an existing window if there is one, so its old table is
            // disposed before being replaced.
            window.table?.Dispose();

            
            window.titleContent = new GUIContent("BG:Assets list");
            window.field = field;
            window.entity = entity;
            window.loader = field.AssetLoader;
            // The height is read from the window's position each time it is asked for, so the
            // table follows resizing.
            window.table = new BGUnityObjectListTable(field, entity){HeightProvider = () => (int) window.position.height};
            window.Show();
        }

        private void OnGUI()
        {
            try
            {
                BGEditorUtility.UniformStyle(() =>
                {
                    // The reference check on the loader catches a field whose loader was replaced
                    // after the window opened.
                    if (field == null || field.IsDeleted || entity == null || entity.IsDeleted ||
                        loader != field.AssetLoader)
                    {
                        BGEditorUtility.HelpBox(
                            "Please, reopen this window, cause the context was lost",
                            UnityEditor.MessageType.Info);
                        return;
                    }

                    Gui();
                });
            }
            catch (ExitGUIException)
            {
                // Repaints, then rethrows, so Unity's own handling of ExitGUIException still runs.
                Repaint();
                throw;
            }
        }

        private void OnDestroy()
        {
            // The table is null if Open was never called for this window.
            table?.Dispose();
        }

        private void Gui()
        {
            BGEditorUtility.Horizontal(() =>
                {
                    // Header row with the field's full name, the row index and the entity's name.
                    BGEditorUtility.Label($"Field: {field.FullName}, Row #{entity.Index} {BGEditorUtility.GetEntityName(entity)}");
                    GUILayout.FlexibleSpace();
                    if (BGEditorUtility.Button("Close", 60)) Close();
                }
            );
            table.Gui();
        }
    }
}
