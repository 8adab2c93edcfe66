/*
 * Edits a field that stores a list of Unity object paths. The cell shows a one-line summary, and
 * clicking it opens a separate list window. A settings popup edits the loader and the same type
 * constraint the single-object manager uses, validated through its CheckType. The add handler
 * collects a loader, an optional type and a subclass flag, then saves the loader in editor prefs
 * as the default for the next add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor{
    public class BGFieldManagerUnityObjectList : BGFieldManagerA{
        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext){
            BGFieldUnityObjectList assetField = (BGFieldUnityObjectList) field;
            List<string> list = assetField.GetStoredValue(entity.Index);

            // Set only for a non-empty list; it is passed on to choose the button style.
            bool resetElements = false;

            // The summary is the count, then up to five paths joined by " | ", with empty entries
            // shown as [None]. Example: seven paths a to g give "[7] a | b | c | d | e| 2
            // more...".
            StringBuilder table = new StringBuilder();
            if (list == null || list.Count == 0){
                table.Append("[None]");
            } else{
                resetElements = true;
                table.Append('[').Append(list.Count).Append("] ");
                for (int i = 0; i < 5 && i < list.Count; i++){
                    if (i != 0) table.Append(" | ");
                    string path = list[i];
                    table.Append(string.IsNullOrEmpty(path) ? "[None]" : path);
                }
                if (list.Count > 5) table.Append("| ").Append(list.Count - 5).Append(" more...");
            }

            if (!GUILayout.Button(table.ToString(), BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, resetElements), fieldContext.Options)) return;

            // Keyboard focus is cleared before the list window opens.
            BGEditorUtility.ResetKeyboardControl();

            context.SetLastEditRequestEntityId(entity.Id, field.Id);
            BGUnityObjectListWindow.Open(assetField, entity);
        }
        
        public override Action<BGField> GetEditSettings(){
            return field => {
                BGFieldUnityObjectList assetField = (BGFieldUnityObjectList) field;
                // Captured outside the popup callback, so text typed in the box survives between
                // redraws of that popup.
                string assetType = assetField.AssetType == null ? "" : assetField.AssetType.FullName;
                BGPopup.Popup("Edit loader settings", 500, 200,
                    popup => {
                        BGFieldManagerUnityAssetA<UnityEngine.Object>.EditLoader(assetField.AssetLoader.GetType(),newLoaderType => {
                            // Choosing a loader type replaces the field's loader with a new loader
                            // of that type, then ends the GUI pass.
                            assetField.AssetLoader = BGUtil.Create<BGAssetLoaderA>(newLoaderType);
                            GUIUtility.ExitGUI();
                        });
                        BGAssetLoaderManagerA.GetManager(assetField.AssetLoader.GetType()).Edit(assetField.AssetLoader);

                        if (assetType == null) assetType = assetField.AssetType == null ? "" : assetField.AssetType.FullName;
                        BGEditorUtility.Horizontal(() => {
                            assetType = EditorGUILayout.TextField(
                                new GUIContent("Asset type:", "Type constraint for field values. Must derive from UnityEngine.Object"),
                                assetType, BGStyle.Editor_textField);
                            if (BGEditorUtility.Button("Change", 60)){
                                if (string.IsNullOrEmpty(assetType))
                                    assetField.AssetType = null;
                                else{
                                    Type type = BGUtil.GetType(assetType);
                                    // The type is assigned only if CheckType raises no exception;
                                    // an empty box removes the constraint.
                                    if (!BGEditorUtility.CatchException(() => { BGFieldManagerUnityObject.CheckType(type, assetType); })) assetField.AssetType = type;
                                }

                                BGEditorUtility.ExitOk("Changed successfully");
                            }
                        });
                        assetField.AllowSubclasses = EditorGUILayout.Toggle(
                            new GUIContent("Allow subclasses",
                                "if set to true and 'Asset type' is not null, " +
                                "it indicates that subclasses of Asset type is also acceptable as field values"),
                            assetField.AllowSubclasses, BGStyle.Editor_Toggle);
                    });
            };
        }

        public override BGFieldManagerA.AddHandler GetAddHandler(){
            return new AddHandlerAsset();
        }

        /// <summary>
        /// Keeps the add dialog's state between draws and between adds.
        /// </summary>
        internal class AddHandlerAsset : AddHandler{
            private BGAssetLoaderA loader;
            private string typeName;
            private bool allowSubclasses;

            public AddHandlerAsset(){
                Reset();
            }

            /// <summary>
            /// Restores the loader from saved prefs; if creating or configuring it throws, it falls
            /// back to BGAssetLoaderResources. The type name is cleared, but allowSubclasses keeps
            /// its value.
            /// </summary>
            private void Reset(){
                try{
                    loader = BGUtil.Create<BGAssetLoaderA>(BGEditorPrefs.DefaultAssetLoader);
                    loader.ConfigFromString(BGEditorPrefs.DefaultAssetLoaderConfig);
                } catch{
                    loader = new BGAssetLoaderResources();
                }

                typeName = null;
            }

            public override void OnGui(BGMetaEntity meta, Type fieldType){
                BGFieldManagerUnityAssetA<UnityEngine.Object>.EditLoader(loader.GetType(),newLoader => {
                    loader = BGUtil.Create<BGAssetLoaderA>(newLoader);
                });
                BGAssetLoaderManagerA.GetManager(loader.GetType()).Edit(loader);
                using (BGUsingEditor.LabelWidth(130)){
                    BGEditorUtility.TextField("Asset type (optional)", typeName, s => typeName = s);
                    using (BGUsingEditor.DisableGUI(string.IsNullOrEmpty(typeName))){
                        BGEditorUtility.Toggle("Allow subclasses", allowSubclasses, b => allowSubclasses = b);
                    }
                }
            }

            /// <summary>
            /// A bad type name throws before the field is created, so no field is added in that
            /// case. After the field gets the loader and type, Save records the loader as the
            /// default and Reset rebuilds the handler's loader from the saved prefs.
            /// </summary>
            public override void AddField(BGMetaEntity meta, string name, Type fieldType){
                if (!string.IsNullOrEmpty(typeName)){
                    Type type = BGUtil.GetType(typeName);

                    BGFieldManagerUnityObject.CheckType(type, typeName);
                }

                BGAssetLoaderA.WithLoaderI field = BGUtil.Create<BGField>(fieldType, false, meta, name) as BGAssetLoaderA.WithLoaderI;

                field.AssetLoader = loader;

                if (!string.IsNullOrEmpty(typeName)){
                    BGFieldUnityObjectList assetField = (BGFieldUnityObjectList) field;

                    assetField.AssetType = BGUtil.GetType(typeName);
                    assetField.AllowSubclasses = allowSubclasses;
                }

                Save();
                Reset();
            }

            /// <summary>
            /// Failing to save prefs is ignored, so it never blocks a field that was already added.
            /// </summary>
            private void Save(){
                try{
                    BGEditorPrefs.DefaultAssetLoader = loader.GetType().FullName;
                    BGEditorPrefs.DefaultAssetLoaderConfig = loader.ConfigToString();
                } catch{
                    //ignore
                }
            }
        }
    }
}
