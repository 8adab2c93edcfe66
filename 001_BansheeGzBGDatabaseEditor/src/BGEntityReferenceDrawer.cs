/*
 * Draws an inspector field for a single entity reference, stored as an entity id string and a meta
 * id string. The meta comes from a chooser row or from MetaIdConstraint, and the button shows the
 * resolved entity's name and opens the meta manager's entity picker. An entity can also be dropped
 * onto the button. A drop from another meta switches the stored meta as well, unless a meta
 * constraint forbids it. ChangeEntity is the shared write path that records undo and applies the
 * id.
 */
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [CustomPropertyDrawer(typeof(BGEntityReference), true)]
    public class BGEntityReferenceDrawer : BGMetaReferenceDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            if(!BGRepo.DefaultRepoLoaded) BGRepo.Load();
            
            // Unlike the other drawers, this one uses StartsWith, so any property type name
            // beginning with BGEntityReference gets the meta chooser row.
            var isBase = IsBase(property);
            var entityProp = property.FindPropertyRelative("entityId");
            BGMetaEntity meta=null;
            EditorGUI.BeginProperty(position, label, property);
            try
            {
                if (isBase)
                {
                    // Changing the meta clears the stored entity id, which would not match the new
                    // meta.
                    meta = ShowMeta(new Rect(position) {height = EditorGUIUtility.singleLineHeight}, property, label,
                        () => entityProp.stringValue = null);
                } else  if(!ExtractMeta(position, property, out meta)) return;

                
                using (BGUsingEditor.DisableGUI(meta == null))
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
                    else rect = EditorGUI.PrefixLabel(position, label);
                    
                    BGEntity entity = null;
                    if (meta != null)
                    {
                        // An id that no longer resolves leaves entity null, so the button shows
                        // "[None]" in the error style.
                        BGId id = GetId(entityProp.stringValue);
                        if(!id.IsEmpty) entity = meta.GetEntity(id);
                    }

                    if (GUI.Button(rect, entity == null ? "[None]" : BGEditorUtility.GetEntityName(entity), entity == null ? BGStyle.ButtonError : BGStyle.Button))
                    {
                        // The button is disabled while meta is null, so meta is set whenever a
                        // click reaches this line.
                        var managerA = BGMetaManagerA.GetManager(meta.GetType());
                        managerA.ChoseObject(meta, newEntity =>
                        {
                            ChangeEntity(entityProp, newEntity);
                        });
                    }

                    // The GUI is re-enabled for the drag area so an entity can be dropped even
                    // when no meta is set yet. The previous state is restored afterwards.
                    var enabled = GUI.enabled;
                    GUI.enabled = true;
                    // The drop area covers the button drawn above.
                    BGEntityDragNDrop.DragArea(rect,newEntity =>
                    {
                        // When there is no meta, or the dropped entity belongs to a different
                        // meta, both metaId and entityId must be written.
                        var dif = meta == null || meta.Id != newEntity.MetaId;
                        if (dif)
                        {
                            MemberInfo field = null;
                            var entityReference = GetTargetObjectOfProperty(property, out field) as BGEntityReference;

                            // A non-empty MetaIdConstraint blocks entities of other metas. The
                            // user sees an info message and nothing is written.
                            if (!entityReference.MetaIdConstraint.IsEmpty && newEntity.MetaId != entityReference.MetaIdConstraint)
                            {
                                BGEditorUtility.ShowInfo("Can not assign this entity, cause it has wrong meta");
                                return;
                            }

                           
                            Undo.RecordObject(entityProp.serializedObject.targetObject, "");
                            entityProp.stringValue = newEntity.Id.ToString();
                            property.FindPropertyRelative("metaId").stringValue = newEntity.MetaId.ToString();
                            entityProp.serializedObject.ApplyModifiedProperties();
                        }
                        else ChangeEntity(entityProp, newEntity);

                    });

                    GUI.enabled = enabled;
                }
            }
            finally
            {
                EditorGUI.EndProperty();
            }
        }

        /// <summary>
        /// A null entity clears the stored id, because the null-conditional yields null.
        /// </summary>
        internal static void ChangeEntity(SerializedProperty entityProp, BGEntity e)
        {
            Undo.RecordObject(entityProp.serializedObject.targetObject, "");
            entityProp.stringValue = e?.Id.ToString();
            entityProp.serializedObject.ApplyModifiedProperties();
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

        private static bool IsBase(SerializedProperty property) =>
            property.type.StartsWith(nameof(BGEntityReference));
    }
}
