/*
 * Edits a database field that stores a Unity object as a path string, where the path names either
 * a whole file or a named sub-asset inside a main asset. Edit draws a button or a preview for the
 * stored value and accepts drag-and-drop; a click opens either the inherited file popup or a
 * chooser over the main asset's representations. Values are resolved through the field's loader
 * manager: plain paths go through the inherited cache, and sub-asset locations check the static
 * complexCache first. After a value is stored, CheckIfAvailable reloads it and reports when it
 * cannot be resolved. AssetType and AllowSubclasses decide which objects are accepted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor{
    public class BGFieldManagerUnityObject : BGFieldManagerUnityAssetA<UnityEngine.Object>{
        
        /// <summary>
        /// Static, so one instance serves every manager of this type; the location-based Load
        /// consults it before loading anything.
        /// </summary>
        private static readonly BGUnityObjectCache complexCache = new BGUnityObjectCache();
        
        /// <summary>
        /// Text buffer for the type-name box in OnConfigEdit; it stays null until the first draw,
        /// which fills it from the field's current AssetType.
        /// </summary>
        private string assetType;

        public override string SupportedFileFormats => "";

        /// <summary>
        /// The caption starts as the raw stored path and is refined only when the path resolves; an
        /// empty path shows [None]. A resolved object gets a preview with drag and click handling,
        /// while an unresolved one gets a plain button. Both paths accept drops, and a click opens
        /// one of two pickers.
        /// </summary>
        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext){
            string buttonCaption;
            BGFieldUnityObject assetField = (BGFieldUnityObject) field;
            BGAssetLoaderManagerA loaderManager = BGAssetLoaderManagerA.GetShared(assetField.AssetLoader);
            loaderManager.BeforeEdit(assetField.AssetLoader);

            string path = assetField.GetStoredValue(entity.Index);
            BGObjectWithAttributes valueWithAttributes = null;
            if (!string.IsNullOrEmpty(path)){
                buttonCaption = path;
                // A non-null wrapper can still hold a null obj, because file locations are wrapped
                // even when loading fails.
                valueWithAttributes = LoadWithAttributes(loaderManager, assetField.AssetLoader, path);
                if (valueWithAttributes != null){
                    buttonCaption = loaderManager.GetButtonValue(buttonCaption, valueWithAttributes.obj, assetField.AssetLoader);
                    if (valueWithAttributes.location.Location == BGFieldUnityObject.AssetLocationEnum.Asset &&
                        BGEditorPrefs.SubAssets == 1){ //1: subasset name only
                        buttonCaption = valueWithAttributes.location.SubAssetPath;
                    }
                }
            } else{
                buttonCaption = "[None]";
            }

            bool buttonPressed = false;
            Rect buttonRect;
            // The preview lambda assigns buttonRect, so the drag area below covers the same
            // rectangle in both branches.
            if (valueWithAttributes != null && valueWithAttributes.obj != null){
                BGEditorUtility.ButtonWithPreview(fieldContext, out buttonRect,
                    () => {
                        buttonPressed = GUILayout.Button(buttonCaption, GetButtonStyle(valueWithAttributes, assetField, fieldContext), fieldContext.Options);
                        buttonRect = GUILayoutUtility.GetLastRect();
                    },
                    newRect => {
                        GUI.Label(new Rect(newRect){height = fieldContext.Height}, "", BGSpriteEditor.GetBackStyle());
                        Rect r = BGEditorUtility.AddPadding(newRect, 2);
                        ShowValue(r, valueWithAttributes.obj);
                        // For a sub-asset, dragging carries its main asset rather than the
                        // sub-asset itself.
                        BGEditorUtility.DragStart(r, valueWithAttributes.parentObject != null
                            ? valueWithAttributes.parentObject
                            : valueWithAttributes.obj);
                        DetectMouseClick(valueWithAttributes.obj, loaderManager,path, assetField, entity, r);
                    });
            } else{
                buttonPressed = ShowNotLoadedButton(path, fieldContext);
                buttonRect = GUILayoutUtility.GetLastRect();
            }
            BGEditorUtility.DragArea<UnityEngine.Object>(buttonRect, obj => OnDragValue(context, assetField, entity, obj, loaderManager));

            // Everything below runs only on the frame the button is clicked.
            if (!buttonPressed) return;

            context.SetLastEditRequestEntityId(entity.Id, field.Id);

            Open(field, entity);

            // A value with no parent is a whole file or is unresolved, so the plain popup is used.
            // A sub-asset reopens the chooser on its main asset, with its own name passed as the
            // current value.
            if (valueWithAttributes == null || valueWithAttributes.obj == null ||
                valueWithAttributes.parentObject == null){
                Popup(context, entity, assetField, valueWithAttributes?.obj, path, loaderManager);
            } else{
                ShowComplexPopup(assetField, loaderManager, entity, context, valueWithAttributes.location.AssetPath,
                    valueWithAttributes.location.SubAssetPath);
            }
        }

        /// <summary>
        /// An empty path gives null. A File location is loaded as a plain path and wrapped with a
        /// null parent. Any other location goes to the location-based Load, which returns null when
        /// the main asset or the named sub-asset is missing.
        /// </summary>
        private BGObjectWithAttributes LoadWithAttributes(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, string path){
            if (string.IsNullOrEmpty(path)) return null;

            BGFieldUnityObject.AssetLocation location = new BGFieldUnityObject.AssetLocation(path);
            if (location.Location == BGFieldUnityObject.AssetLocationEnum.File){
                UnityEngine.Object file = Load(loaderManager, loader, path);
                return new BGObjectWithAttributes(file, null, location);
            }

            return Load(loaderManager, loader, location);
        }

        /// <summary>
        /// Scene assets and unresolvable paths abort with a message. An object of the accepted type
        /// is stored directly. One of the wrong type opens the chooser on its path, so a fitting
        /// sub-asset can be picked instead.
        /// </summary>
        protected override void OnDragValue(BGEntityViewContext context, BGFieldUnityAssetA<UnityEngine.Object> field,
            BGEntity entity, UnityEngine.Object obj, BGAssetLoaderManagerA loaderManager){
            if (obj is SceneAsset) BGEditorUtility.Exit("Unity scenes are not supported, cause they are not Unity assets!");

            BGFieldUnityObject assetField = (BGFieldUnityObject) field;

            string path = null;
            try{
                path = loaderManager.ResolvePath(field.AssetLoader, obj);
            } catch (Exception e){
                BGEditorUtility.Exit("This object path can not be resolved with field's loader= $. Error: $",
                    field.AssetLoader.Name, e.Message);
            }

            bool valueIsAcceptable = CanBeAssigned(assetField, obj) == null;

            if (valueIsAcceptable){
                string assetPath = AssetDatabase.GetAssetPath(obj);
                UnityEngine.Object mainAsset = AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(assetPath);
                // If the dropped object is not the main asset at its asset path, it is a
                // sub-asset. Example: a sub-asset named Idle resolved to path P is stored as the
                // FullPath of (Asset, P, "Idle"); a main asset stores just P.
                if (!Equals(mainAsset, obj)){
                    BGFieldUnityObject.AssetLocation location = new BGFieldUnityObject.AssetLocation(BGFieldUnityObject.AssetLocationEnum.Asset, path, obj.name);
                    field.SetStoredValue(entity.Index, location.FullPath);
                } else{
                    field.SetStoredValue(entity.Index, path);
                }

                context.SetLastUpdatedFieldId(field.Id);
                
                CheckIfAvailable(loaderManager, field.AssetLoader, path, assetField);

                // Ends the current GUI pass right after the stored value changes.
                GUIUtility.ExitGUI();
                return;
            }

            ShowComplexPopup(assetField, loaderManager, entity, context, path, null);
        }

        /// <summary>
        /// A chosen path whose object exists but fails the type check is routed to the sub-asset
        /// chooser. Otherwise the path is stored as is, including a path that loads nothing. The
        /// popup is closed and availability is reported.
        /// </summary>
        protected override void OnFileChosen(EditorWindow popup, BGEntityViewContext context, BGFieldUnityAssetA<UnityEngine.Object> assetField, BGEntity entity,
            BGAssetLoaderManagerA loaderManager, string newPath){
            BGFieldUnityObject field = (BGFieldUnityObject) assetField;
            UnityEngine.Object existing = loaderManager.TryToLoad<UnityEngine.Object>(newPath, assetField.AssetLoader);

            //if existing object and [assigning object doesn't fit the field] - we need complex info to be able to set value in a right way
            if (existing != null && CanBeAssigned(field, existing) != null){
                ShowComplexPopup(field, loaderManager, entity, context, newPath, null);
                return;
            }

            context.SetLastUpdatedFieldId(assetField.Id);
            assetField.SetStoredValue(entity.Index, newPath);

            if (popup != null) popup.Close();

            CheckIfAvailable(loaderManager, field.AssetLoader, newPath, field);
        }

        /// <summary>
        /// Exits if the main asset at assetPath cannot be loaded or has no representations.
        /// Candidates are filtered by exact type, or by subclass when AllowSubclasses is set; a
        /// null AssetType accepts all of them. Picking one stores an Asset location built from
        /// assetPath and the picked object's name.
        /// </summary>
        private void ShowComplexPopup(BGFieldUnityObject assetField, BGAssetLoaderManagerA loaderManager, BGEntity entity,
            BGEntityViewContext context, string assetPath, string currentValue){
            Type expectedType = assetField.AssetType;

            UnityEngine.Object existing = loaderManager.TryToLoad<UnityEngine.Object>(assetPath, assetField.AssetLoader);
            BGEditorUtility.ExitIf(existing == null, "Can not find main asset with path(address):"+assetPath);
            // Representations are looked up through the AssetDatabase path of the loaded main
            // asset, not through the loader's own path or address.
            UnityEngine.Object[] assets = AssetDatabase.LoadAllAssetRepresentationsAtPath(AssetDatabase.GetAssetPath(existing));
            BGEditorUtility.ExitIf(assets == null || assets.Length == 0, "Can not find any object to assign to this field");
            
            List<UnityEngine.Object> objects = new List<UnityEngine.Object>();
            for (int i = 0; i < assets.Length; i++){
                UnityEngine.Object o = assets[i];
                if (expectedType == null || expectedType == o.GetType() ||
                    (assetField.AllowSubclasses && o.GetType().IsSubclassOf(expectedType)))
                    objects.Add(o);
            }
            BGEditorUtility.ExitIf(objects.Count == 0, "Can not find any object to assign to this field. Accepted type=" +
                                                        (expectedType == null ? "Not known" : expectedType.FullName));

            string stored = assetField.GetStoredValue(entity.Index);
            BGObjectWithAttributes valueWithAttributes = LoadWithAttributes(loaderManager, assetField.AssetLoader, stored);
            BGTableFocusController.TransferFocus transferFocus = new BGTableFocusController.TransferFocus(true);
            // The first callback draws the regular file popup beside the chooser, using the
            // currently stored value.
            BGUnityObjectChooser.Show(objects, assetPath, currentValue,
                popup => PopupGui(context, assetField, entity, valueWithAttributes?.obj, stored, loaderManager, popup, transferFocus),
                selectedObject => {
                    BGFieldUnityObject.AssetLocation location = new BGFieldUnityObject.AssetLocation(BGFieldUnityObject.AssetLocationEnum.Asset, assetPath, selectedObject.name);
                    string locationString = location.FullPath;

                    assetField.SetStoredValue(entity.Index, locationString);
                    context.SetLastUpdatedFieldId(assetField.Id);

                    CheckIfAvailable(loaderManager, assetField.AssetLoader, locationString, assetField);
                });
        }

        /// <summary>
        /// The cache is keyed by path and loader. The loaded object is added even when null.
        /// </summary>
        public override UnityEngine.Object Load(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, string path){
            if (string.IsNullOrEmpty(path)) return null;
            if (cache.Get(path, loader, out UnityEngine.Object value)) return value;

            UnityEngine.Object obj = loaderManager.TryToLoad<UnityEngine.Object>(path, loader);
            cache.Add(loader, path, obj);
            return obj;
        }

        
        /// <summary>
        /// Loads the main asset, then all objects at the same asset path, and matches the sub-asset
        /// by name. Returns null when either load fails or no name matches.
        /// </summary>
        public BGObjectWithAttributes Load(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, BGFieldUnityObject.AssetLocation location){
            string path = location.FullPath;
            if (complexCache.Get(path, loader, out BGObjectWithAttributes value)) return value;

            BGObjectWithAttributes result = null;

            UnityEngine.Object mainAsset = loaderManager.TryToLoad<UnityEngine.Object>(location.AssetPath, loader);
            if (mainAsset != null){
                UnityEngine.Object[] all = loaderManager.TryToLoadAll<UnityEngine.Object>(location.AssetPath, loader);
                if (all != null){
                    foreach (UnityEngine.Object o in all){
                        // Matching is by name only, so when several objects share a name, the
                        // first one in the loaded array is used.
                        if (string.Equals(o.name, location.SubAssetPath)){
                            result = new BGObjectWithAttributes(o, mainAsset, location);
                            cache.Add(loader, path, o);
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// With no field available, the failure message names UnityEngine.Object as the expected
        /// type.
        /// </summary>
        protected override void CheckIfAvailable(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, string newPath){
            CheckIfAvailable(loaderManager, loader, newPath, null);
        }
        
        private void CheckIfAvailable(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, string newPath, BGFieldUnityObject assetField){
            BGObjectWithAttributes obj = LoadWithAttributes(loaderManager, loader, newPath);
            // The value is already stored at this point; this only reports that it does not
            // resolve and does not undo it.
            BGEditorUtility.ExitOkIf(obj == null || obj.obj == null,
                "Value was set, however chosen asset can not be resolved as [$] object with chosen field loader [$] ",
                assetField == null || assetField.AssetType == null ? "UnityEngine.Object" : assetField.AssetType.FullName, loader.GetType().Name);
        }

        /// <summary>
        /// Returns null when o is acceptable, otherwise a message explaining why. Example: with
        /// AssetType Texture and o a Texture2D, the types differ. Without AllowSubclasses it
        /// returns the "only" message; with it, Texture2D is a subclass of Texture and null is
        /// returned. A null AssetType accepts anything.
        /// </summary>
        protected override string CanBeAssigned(BGFieldUnityAssetA<UnityEngine.Object> assetField, UnityEngine.Object o){
            BGFieldUnityObject field = (BGFieldUnityObject) assetField;
            Type expectedType = field.AssetType;
            if (expectedType == null) return null;

            if (expectedType != o.GetType()){
                if (!field.AllowSubclasses)
                    return "Assets of type " + o.GetType().FullName +
                           " can not be assigned to this field. This field accepts type " + expectedType.FullName +
                           " only";
                if (!o.GetType().IsSubclassOf(expectedType))
                    return "Assets of type " + o.GetType().FullName +
                           " can not be assigned to this field. This field accepts type " + expectedType.FullName +
                           " and all it's subclasses only";
            }

            return null;
        }

        /// <summary>
        /// Sub-assets get arrow-button styles, with invalid variants when the field rejects the
        /// object; Last chooses between each style and its LB variant. Whole files use the plain
        /// overload.
        /// </summary>
        protected GUIStyle GetButtonStyle(BGObjectWithAttributes value, BGFieldUnityAssetA<UnityEngine.Object> assetField, 
            BGFieldViewContext fieldContext){
            if (value.parentObject != null){
                BGFieldUnityObject field = (BGFieldUnityObject) assetField;
                if (!field.CanBeAssigned(value.obj))
                    return fieldContext.Last ? BGStyle.CellButtonWithArrowInvalid : BGStyle.CellButtonWithArrowInvalidLB;
                return fieldContext.Last ? BGStyle.CellButtonWithArrow : BGStyle.CellButtonWithArrowLB;
            }
            
                
            return GetButtonStyle(value.obj, assetField, fieldContext);
        }

        protected override GUIStyle GetButtonStyle(UnityEngine.Object value, BGFieldUnityAssetA<UnityEngine.Object> assetField, 
            BGFieldViewContext fieldContext){
            BGFieldUnityObject field = (BGFieldUnityObject) assetField;
            if (!field.CanBeAssigned(value))
                return fieldContext.Last ? BGStyle.CellButtonInvalid : BGStyle.CellButtonInvalidLB;

            return base.GetButtonStyle(value, assetField, fieldContext);
        }

        /// <summary>
        /// Clicking Change with an empty box removes the type constraint. Otherwise the name is
        /// resolved and assigned only if CheckType throws nothing inside CatchException.
        /// </summary>
        protected override void OnConfigEdit(BGFieldUnityAssetA<UnityEngine.Object> typed){
            BGFieldUnityObject field = (BGFieldUnityObject) typed;


            if (assetType == null) assetType = field.AssetType == null ? "" : field.AssetType.FullName;
            BGEditorUtility.Horizontal(() => {
                assetType = EditorGUILayout.TextField(
                    new GUIContent("Asset type:", "Type constraint for field values. Must derive from UnityEngine.Object"),
                    assetType, BGStyle.Editor_textField);
                if (BGEditorUtility.Button("Change", 60)){
                    if (string.IsNullOrEmpty(assetType))
                        field.AssetType = null;
                    else{
                        Type type = BGUtil.GetType(assetType);
                        if (!BGEditorUtility.CatchException(() => { CheckType(type, assetType); })) field.AssetType = type;
                    }

                    BGEditorUtility.ExitOk("Changed successfully");
                }
            });
            field.AllowSubclasses = EditorGUILayout.Toggle(
                new GUIContent("Allow subclasses",
                    "if set to true and 'Asset type' is not null, " +
                    "it indicates that subclasses of Asset type is also acceptable as field values"),
                field.AllowSubclasses, BGStyle.Editor_Toggle);
        }

        /// <summary>
        /// IsSubclassOf is false for the type itself, so UnityEngine.Object is rejected, along with
        /// any type that does not derive from it.
        /// </summary>
        public static void CheckType(Type type, string typeName){
            if (type == null) throw new BGException("Can not find type $", typeName);

            if (!type.IsSubclassOf(typeof(UnityEngine.Object))){
                throw new BGException("Type $ is not a subclass of UnityEngine.Object type!", typeName);
            }
        }

        public override BGFieldManagerA.AddHandler GetAddHandler(){
            return new AddHandlerAssetObject();
        }

        /// <summary>
        /// Adds an optional type constraint on top of the base asset add handler. BeforeAdd
        /// validates the name before the field is created, and OnAdd applies it afterwards. Reset
        /// clears the type name but keeps the Allow subclasses flag.
        /// </summary>
        private class AddHandlerAssetObject : AddHandlerAsset{
            private string typeName;
            private bool allowSubclasses;

            protected override void Reset(){
                base.Reset();
                typeName = null;
            }

            public override void OnGui(BGMetaEntity meta, Type fieldType){
                base.OnGui(meta, fieldType);
                using (BGUsingEditor.LabelWidth(130)){
                    BGEditorUtility.TextField("Asset type (optional)", typeName, s => typeName = s);
                    // The toggle has no effect without a type name, so it is disabled while the
                    // name is empty.
                    using (BGUsingEditor.DisableGUI(string.IsNullOrEmpty(typeName))){
                        BGEditorUtility.Toggle("Allow subclasses", allowSubclasses, b => allowSubclasses = b);
                    }
                }
            }

            protected override void BeforeAdd(){
                if (string.IsNullOrEmpty(typeName)) return;

                Type type = BGUtil.GetType(typeName);

                CheckType(type, typeName);
            }

            protected override void OnAdd(BGAssetLoaderA.WithLoaderI field){
                if (string.IsNullOrEmpty(typeName)) return;

                BGFieldUnityObject f = (BGFieldUnityObject) field;

                f.AssetType = BGUtil.GetType(typeName);
                f.AllowSubclasses = allowSubclasses;
            }
        }

        /// <summary>
        /// obj is the resolved object and may be null for a File location. parentObject is the main
        /// asset for a sub-asset and null for a file. location is the parsed stored path.
        /// </summary>
        public class BGObjectWithAttributes{
            public readonly UnityEngine.Object obj;
            public readonly UnityEngine.Object parentObject;
            public readonly BGFieldUnityObject.AssetLocation location;

            public BGObjectWithAttributes(UnityEngine.Object obj, UnityEngine.Object parentObject,
                BGFieldUnityObject.AssetLocation location){
                this.obj = obj;
                this.parentObject = parentObject;
                this.location = location;
            }
        }
    }
}
