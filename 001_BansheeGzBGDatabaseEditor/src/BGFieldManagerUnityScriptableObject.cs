/*
 * Edits and validates fields that hold ScriptableObject assets, offered for files with the asset
 * extension. CanBeAssigned checks each value against an optional type constraint stored on the
 * field. OnConfigEdit is where that constraint and its subclass flag are set, so both methods read
 * the same field state. The typed class name stays in newTargetClass between GUI passes until Set
 * is pressed.
 */
using System;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerUnityScriptableObject : BGFieldManagerUnityAssetA<ScriptableObject>
    {
        private string newTargetClass;

        public override string SupportedFileFormats => "asset";

        protected override void ShowValue(Rect rect, ScriptableObject value)
        {
            GUI.DrawTexture(rect, AssetPreview.GetMiniThumbnail(value));
        }

        /// <summary>
        /// Returns null to accept the object and a message to reject it. With no constraint,
        /// anything is accepted. An exact type match is accepted before the subclass test, because
        /// IsSubclassOf is false for the type itself. Example: with constraint Base, a Derived
        /// value is rejected unless AllowSubclasses is true.
        /// </summary>
        protected override string CanBeAssigned(BGFieldUnityAssetA<ScriptableObject> assetField, Object o)
        {
            var field = (BGFieldUnityScriptableObject) assetField;
            var constraint = field.ScriptableObjectType;
            if (constraint == null) return null;

            if (constraint == o.GetType()) return null;

            var allowSubclasses = field.AllowSubclasses;
            if (!allowSubclasses) return $"ScriptableObject type should be =\"{constraint.FullName}\"";

            return !o.GetType().IsSubclassOf(constraint) ? $"ScriptableObject type should be =\"{constraint.FullName}\" or be its subclass" : null;
        }

        protected override void OnConfigEdit(BGFieldUnityAssetA<ScriptableObject> typed)
        {
            var typedField = ((BGFieldUnityScriptableObject) (object) typed);
            EditorGUILayout.LabelField(new GUIContent("Target class:", "Type constraint for field values"),
                new GUIContent(typedField.ScriptableObjectType != null ? typedField.ScriptableObjectType.FullName : "[not set]"));

            BGEditorUtility.Horizontal(
                () =>
                {
                    newTargetClass = EditorGUILayout.TextField(
                        new GUIContent("New target class:", "Enter full class name, derived from ScriptableObject, to be a target of this field. Only objects with this type (or subclasses if AllowSubclasses=true) would be allowed to be set as values"),
                        newTargetClass);
                    if (BGEditorUtility.Button("Set", 50))
                    {
                        // The checks run in this order: empty text, then a name BGUtil.GetType
                        // cannot resolve, then a type not derived from ScriptableObject. Each one
                        // reports through ExitIf before the type would be stored.
                        if (string.IsNullOrEmpty(newTargetClass))
                            BGEditorUtility.ExitIf(true, "Please, enter full class name (with namespace), for example MyNamespace.MyClass");

                        var type = BGUtil.GetType(newTargetClass);
                        if (type == null) BGEditorUtility.ExitIf(true, "Can not find type $. Please, enter full class name (with namespace), for example MyNamespace.MyClass", newTargetClass);
                        if (!type.IsSubclassOf(typeof(ScriptableObject))) BGEditorUtility.ExitIf(true, "Type should be a subclass of ScriptableObject");
                        typedField.ScriptableObjectType = type;
                    }
                }
            );
            // The toggle is drawn on every pass, whether or not a target class is set.
            typedField.AllowSubclasses = EditorGUILayout.Toggle(
                new GUIContent("Allow subclasses", "if set to true and 'Target class' is not null, it indicates that subclasses of target class is also acceptable as field values"),
                typedField.AllowSubclasses, BGStyle.Editor_Toggle);
        }
    }
}
