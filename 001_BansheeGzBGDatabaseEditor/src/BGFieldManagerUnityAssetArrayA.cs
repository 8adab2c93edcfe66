/*
 * Draws and edits an entity's cell for a field whose stored string path resolves, through the
 * field's asset loader, to an array of Unity assets of type T. Edit loads the stored path and
 * draws a button showing the asset count and a preview of the first asset. The cell also accepts
 * drag-and-drop, and a click raises OnOpen and opens a details popup. Every write stores the path
 * by entity index and then re-checks it through the overridable Load. The settings action lets the
 * user swap the field's loader and edit that loader's settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor {
    /// <summary>
    /// Base field manager for fields, referencing an array of Unity assets
    /// </summary>
    public abstract class BGFieldManagerUnityAssetArrayA<T> : BGFieldManagerA, BGFieldManagerA.PopupEditorI where T : Object{
        
        /// <summary>
        /// Thresholds that ToStringSize searches from largest to smallest; entries below 1024
        /// divide by 1, so the 1 and 2 entries only choose between the singular and plural byte
        /// label.
        /// </summary>
        private static readonly KeyValuePair<long, string>[] Size2Label = new[] {
            new KeyValuePair<long, string>(1L, " Byte"),
            new KeyValuePair<long, string>(2L, " Bytes"),
            new KeyValuePair<long, string>(1024L, " KB"),
            new KeyValuePair<long, string>(1048576L, " MB"),
            new KeyValuePair<long, string>(1073741824L, " GB"),
            new KeyValuePair<long, string>(1099511627776L, " TB"),
            new KeyValuePair<long, string>(1125899906842620L, " PB"),
            new KeyValuePair<long, string>(1152921504606850000L, " EB"),
        };

        /// <summary>
        /// Comma-separated extensions handed to the loader manager's path chooser in the details
        /// popup.
        /// </summary>
        public abstract string SupportedFileFormats { get; }

        //try to ensure that resource referenced is OK, return error message, if nok
        protected abstract string CanBeResolved(Object o);

        /// <summary>
        /// Raised by Edit with this manager as sender, just before the details popup opens.
        /// </summary>
        public event Action<object, BGField, BGEntity> OnOpen;

        public void Open(BGField field, BGEntity entity) {
            OnOpen?.Invoke(this, field, entity);
        }

        /// <summary>
        /// Settings editor shared by every field of this manager: a popup lists the known loader
        /// types by name and preselects the type of the field's current loader.
        /// </summary>
        private readonly Action<BGField> EditAction = delegate(BGField field) {
            var typed = (BGFieldUnityAssetArrayA<T>)field;
            BGPopup.Popup("Choose a loader", 400, 200, delegate {
                var list = BGAssetLoaderA.LoaderTypes;
                var assetsLoaders = list.ConvertAll(BGAttribute.GetName).ToArray();
                var index = list.FindIndex(type => type == typed.AssetLoader.GetType());
                var popup = EditorGUILayout.Popup("Loader", index, assetsLoaders, BGStyle.Editor_MiniPopup);
                // Picking another type replaces the loader with a new instance of that type, and
                // ExitGUI ends this GUI pass after the change.
                if (popup != index) {
                    typed.AssetLoader = BGUtil.Create<BGAssetLoaderA>(list[popup], false);
                    GUIUtility.ExitGUI();
                }

                // The current loader's own settings are then drawn by the manager registered for
                // its type.
                BGAssetLoaderManagerA.GetManager(typed.AssetLoader.GetType()).Edit(typed.AssetLoader);
            });
        };

        public override Action<BGField> GetEditSettings() {
            return EditAction;
        }

        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext) {
            var assetField = (BGFieldUnityAssetArrayA<T>)field;

            // BeforeEdit runs on the loader before the stored path is loaded or any dropped object
            // is resolved in this cell.
            var loaderManager = BGAssetLoaderManagerA.GetManager(assetField.AssetLoader.GetType());
            loaderManager.BeforeEdit(assetField.AssetLoader);

            var path = assetField.GetStoredValue(entity.Index);
            var isEmpty = string.IsNullOrEmpty(path);

            // A null or empty stored path skips loading, and the branch below treats a null result
            // and an empty array alike.
            var value = isEmpty ? null : loaderManager.TryToLoadAll<T>(path, assetField.AssetLoader);

            bool invoked;
            Rect rect;
            if (value == null || value.Length == 0) {
                invoked = BGFieldManagerUnityAssetA<T>.ShowNotLoadedButton(path, fieldContext);
                rect = GUILayoutUtility.GetLastRect();
            } else {
                var oldWidth = fieldContext.Width;
                // Leaves a square for the preview: with width 200 and height 20 the button gets
                // 180, then a 20 by 20 rect is reserved and the preview is drawn inset by 1 pixel.
                fieldContext.Set(oldWidth - fieldContext.Height, fieldContext.Height);
                invoked = GUILayout.Button($"[{value.Length}] {path}", BGStyle.CellButton, fieldContext.Options);


                rect = GUILayoutUtility.GetLastRect();
                fieldContext.Set(fieldContext.Height, fieldContext.Height);
                GUILayoutUtility.GetRect(fieldContext.Height, fieldContext.Height, fieldContext.Options);
                var rect1 = new Rect(rect) {
                    x = rect.max.x + 1,
                    y = rect.y + 1,
                    width = rect.height - 2,
                    height = rect.height - 2
                };

                ShowValue(rect1, value[0]);
                // Restores the width that fieldContext had before this cell was drawn.
                fieldContext.Set(oldWidth, fieldContext.Height);
            }

            // The drop target is the button rect, whether or not any asset loaded.
            BGEditorUtility.DragArea(rect, delegate(Object obj) {
                // An object that is not a T can still be accepted when CanBeResolved returns null;
                // otherwise ExitIf reports the returned error.
                if (!(obj is T)) {
                    var error = CanBeResolved(obj);
                    BGEditorUtility.ExitIf(error != null, $"This object can not be assigned to this field, the error is '{error}'");
                }

                string newPath = null;
                // A loader that throws while resolving is reported through Exit with the loader's
                // name and the exception message.
                try {
                    newPath = loaderManager.ResolvePath(assetField.AssetLoader, obj);
                } catch (Exception e) {
                    BGEditorUtility.Exit("This object path can not be resolved with field's loader= $. Error: $", assetField.AssetLoader.Name, e.Message);
                }

                // The path is stored before CheckIfAvailable runs, so a path that does not load
                // stays set and only produces a message.
                context.SetLastUpdatedFieldId(field.Id);
                assetField.SetStoredValue(entity.Index, newPath);
                CheckIfAvailable(loaderManager, assetField.AssetLoader, newPath);
                GUIUtility.ExitGUI();
            });

            //show button
            if (!invoked) {
                return;
            }

            //set id of the entity and the field, that is currently edited
            context.SetLastEditRequestEntityId(entity.Id, field.Id);

            //open and draw popup content
            Open(field, entity);
            BGPopup.Popup("Asset details", 360, 200, delegate(BGPopup popup) {
                // The full project path comes from the first loaded asset; it stays null when
                // nothing loaded, which selects the "can not be found" line further down.
                var fullPath = value != null && value.Length > 0 ? AssetDatabase.GetAssetPath(value[0]) : null;
                BGEditorUtility.Horizontal(delegate {
                    var rect2 = GUILayoutUtility.GetRect(146, 146, BGEditorUtility.GetOptions(146, 146));
                    if (value != null && value.Length != 0) {
                        ShowValue(rect2, value[0]);
                    } else {
                        GUI.Label(rect2, "No value");
                    }

                    BGEditorUtility.Vertical(delegate {
                        if (BGEditorUtility.Button("Choose")) {
                            loaderManager.ChosePath(assetField.AssetLoader, SupportedFileFormats,
                                delegate(string newPath) {
                                    context.SetLastUpdatedFieldId(field.Id);
                                    assetField.SetStoredValue(entity.Index, newPath);
                                    CheckIfAvailable(loaderManager, assetField.AssetLoader, newPath);
                                });
                        }

                        // Clear is offered when assets loaded or any path is stored, including an
                        // empty one; it stores null and closes the popup.
                        if ((value != null && value.Length != 0) || path != null) {
                            if (BGEditorUtility.Button("Clear value")) {
                                context.SetLastUpdatedFieldId(field.Id);
                                assetField.SetStoredValue(entity.Index, null);
                                popup.Close();
                            }
                        }

                        if (value != null && value.Length != 0) {
                            BGEditorUtility.Label("Type:" + value.GetType().Name);
                            // Size and extension are shown only when the first asset's file exists
                            // on disk.
                            var absolutePath = BGEditorUtility.GetAbsolutePath(fullPath);
                            if (File.Exists(absolutePath)) {
                                BGEditorUtility.Label("Size:" + ToStringSize(new FileInfo(absolutePath).Length));
                                var ext = Path.GetExtension(absolutePath);
                                if (!string.IsNullOrEmpty(ext)) {
                                    BGEditorUtility.Label("Ext:" + ext);
                                }
                            }

                            if (BGEditorUtility.Button("Select in Editor")) {
                                EditorGUIUtility.PingObject(value[0]);
                            }
                        }


                        using (BGUsingEditor.LabelWidth(48)) {
                            EditorGUILayout.TextField("Loader:", assetField.AssetLoader.Name, BGStyle.Editor_textField);
                        }
                    });
                });

                if (path != null) {
                    BGEditorUtility.Vertical(delegate {
                        using (BGUsingEditor.LabelWidth(52)) {
                            EditorGUILayout.TextField("Path", path, BGStyle.Editor_textField);
                            if (!string.IsNullOrEmpty(fullPath)) {
                                EditorGUILayout.TextField("Full Path", fullPath, BGStyle.Editor_textField);
                            } else {
                                GUILayout.TextField("Asset can not be found", BGStyle.Attention);
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Reloads the new path through Load, so subclasses that override Load are checked the same
        /// way; a null or empty result only shows a message.
        /// </summary>
        private void CheckIfAvailable(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, string newPath) {
            var all = Load(loaderManager, loader, newPath);
            BGEditorUtility.ExitOkIf(all == null || all.Length == 0, "Value was set, however this asset can not be loaded as [$] asset with field loader [$] ", typeof(T), loader.GetType().Name);
        }

        /// <summary>
        /// Overridable loading step used only by CheckIfAvailable; Edit calls TryToLoadAll
        /// directly.
        /// </summary>
        public virtual T[] Load(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, string path) {
            return loaderManager.TryToLoadAll<T>(path, loader);
        }


        /// <summary>
        /// Picks the largest entry not above the value: 1536 gives 1536/1024 = "1.50 KB", 1 gives
        /// "1.00 Byte" and 500 gives "500.00 Bytes"; zero returns early and negatives fall through
        /// to "unknown".
        /// </summary>
        public static string ToStringSize(long value) {
            if (value == 0) return "0 Bytes";

            for (var index = Size2Label.Length - 1; index >= 0; index--) {
                var pair = Size2Label[index];
                if (value < pair.Key) continue;
                var size = (double)value / (pair.Key < 1024L ? 1L : pair.Key);
                return size.ToString("0.00") + pair.Value;
            }

            return "unknown";
        }

        /// <summary>
        /// Draws the first asset in both the cell and the popup; subclasses can draw something else
        /// here, as the font manager does with a mini thumbnail.
        /// </summary>
        [UsedImplicitly]
        protected virtual void ShowValue(Rect rect, T value) {
            GUI.DrawTexture(rect, AssetPreview.GetAssetPreview(value));
        }

        /// <summary>
        /// Reuses the add handler defined for the single-asset field manager.
        /// </summary>
        public override AddHandler GetAddHandler() {
            return new BGFieldManagerUnityAssetA<T>.AddHandlerAsset();
        }

    }
}
