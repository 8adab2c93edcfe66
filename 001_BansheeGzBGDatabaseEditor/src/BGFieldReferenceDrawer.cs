/*
 * Draws an inspector field for a field reference: a meta and a field of that meta, stored as a
 * field id string. The meta is chosen in a row or taken from MetaIdConstraint. The button shows
 * the resolved field's name and opens a popup listing the meta's fields, and choosing one writes
 * its id through ChangeField with undo. Subclasses can draw more through AdditionalProperties and
 * can change which property types count as base by overriding IsBase.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [CustomPropertyDrawer(typeof(BGFieldReference), true)]
    public class BGFieldReferenceDrawer : BGMetaReferenceDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            if(!BGRepo.DefaultRepoLoaded) BGRepo.Load();
            
            var isBase = IsBase(property);
            var fieldProp = property.FindPropertyRelative("fieldId");

            BGMetaEntity metaEntity=null;
            EditorGUI.BeginProperty(position, label, property);
            try
            {
                if (isBase)
                {
                    // Changing the meta clears the stored field id, since the old field belongs to
                    // the previous meta.
                    metaEntity = ShowMeta(new Rect(position) {height = EditorGUIUtility.singleLineHeight}, property,
                        label, () => fieldProp.stringValue = null);
                }
                else if (!ExtractMeta(position, property, out metaEntity)) return;

                
                using (BGUsingEditor.DisableGUI(metaEntity == null))
                {
                    
                    Rect rect;
                    if (isBase)
                    {
                        rect = new Rect(position)
                        {
                            y = position.y + EditorGUIUtility.singleLineHeight + EditorGUIUtility.standardVerticalSpacing,
                            height = EditorGUIUtility.singleLineHeight
                        };
                        rect = EditorGUI.PrefixLabel(rect, new GUIContent(" "));
                    }
                    else
                        rect = EditorGUI.PrefixLabel(position, label);


                    BGField field=null;
                    if (metaEntity != null)
                    {
                        var id = GetId(fieldProp.stringValue);
                        // If no field is found, field stays null and the button shows "[None]" in
                        // the error style.
                        if (!id.IsEmpty) field = metaEntity.GetField(id, false);
                    }

                    if (GUI.Button(rect, field == null ? "[None]" : field.Name, field == null ? BGStyle.ButtonError : BGStyle.Button))
                    {
                        // The list opens at the current field's path. The second callback given to
                        // Popup sets OnSelect, because the handler needs the popup in order to
                        // close it.
                        var view = new BGFBFieldsList(metaEntity, new BGDBField.FieldPath(field));
                        BGPopup.Popup("Choose a field", 400, 500, popup => { view.Gui(); }, popup =>
                        {
                            view.OnSelect = f =>
                            {
                                popup.Close();
                                // The chosen entry's TargetField is stored, and a null choice
                                // clears the id.
                                ChangeField(fieldProp, f == null ? null : f.TargetField);
                                GUIUtility.ExitGUI();
                            };
                        });
                    }

                    // This call runs inside the disabled scope, so any extra controls are also
                    // disabled while no meta is resolved.
                    AdditionalProperties(isBase, position, label, metaEntity, property, fieldProp);
                }
            }
            finally
            {
                EditorGUI.EndProperty();
            }
        }

        /// <summary>
        /// An empty hook that receives both the whole property and the field id property, so an
        /// override can draw further rows.
        /// </summary>
        protected virtual void AdditionalProperties(bool isBase, Rect position, GUIContent label, BGMetaEntity metaEntity, SerializedProperty property, SerializedProperty fieldProp)
        {
        }

        private static void ChangeField(SerializedProperty fieldProp, BGField f)
        {
            Undo.RecordObject(fieldProp.serializedObject.targetObject, "");
            fieldProp.stringValue = f?.Id.ToString();
            fieldProp.serializedObject.ApplyModifiedProperties();
        }

        public override float GetPropertyHeight(SerializedProperty property, GUIContent label)
        {
            if (IsBase(property))
            {
                var count = 2;
                return EditorGUIUtility.singleLineHeight * count + EditorGUIUtility.standardVerticalSpacing * (count - 1);
            }

            return EditorGUIUtility.singleLineHeight;
        }


        /// <summary>
        /// Virtual, so a drawer for a derived reference type can treat its own type as base and
        /// show the meta row.
        /// </summary>
        protected virtual bool IsBase(SerializedProperty property) => string.Equals(property.type, nameof(BGFieldReference));
    }
}
