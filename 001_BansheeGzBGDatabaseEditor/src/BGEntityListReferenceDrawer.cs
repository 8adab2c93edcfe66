/*
 * Draws an inspector field for an entity list reference. The meta comes either from a chooser row
 * or from the reference's constraint, and a button shows how many stored ids resolve to entities.
 * Clicking the button opens a popup split into a table of the chosen entities and a chooser of
 * entities of that meta. Each change goes through Set, which rewrites the serialized array of
 * string ids and applies it with undo. GetPropertyHeight must match the one or two rows that OnGUI
 * lays out.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [CustomPropertyDrawer(typeof(BGEntityListReference), true)]
    public class BGEntityListReferenceDrawer : BGMetaReferenceDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            // Entity and meta lookups below need the default repository, so it is loaded on the
            // first draw if it is not loaded yet.
            if(!BGRepo.DefaultRepoLoaded) BGRepo.Load();

            // Only a property whose type is exactly BGEntityListReference shows its own meta
            // chooser. Subclasses take their meta from MetaIdConstraint through ExtractMeta, which
            // draws a warning and stops drawing when it fails.
            var isBase = IsBase(property);

            var entityProp = property.FindPropertyRelative("entityIds");
            BGMetaEntity meta = null;
            EditorGUI.BeginProperty(position, label, property);
            try
            {
                if (isBase)
                {
                    // Changing the meta empties the stored ids, since they point at entities of
                    // the old meta.
                    meta = ShowMeta(new Rect(position) {height = EditorGUIUtility.singleLineHeight}, property, label, () => entityProp.arraySize = 0);
                }
                else if (!ExtractMeta(position, property, out meta)) return;

                
                // With no meta there is nothing to pick from, so the button below is drawn
                // disabled.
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
                        // A blank label keeps the second row's button aligned with the meta button
                        // above it.
                        rect = EditorGUI.PrefixLabel(rect, new GUIContent(" "));
                    }
                    else rect = EditorGUI.PrefixLabel(position, label);
                    

                    List<BGEntity> entityList = new List<BGEntity>();
                    if (meta != null)
                    {
                        // Ids that are empty or no longer resolve are left out of the shown list
                        // and count. They stay in the serialized array until the next Set rewrites
                        // it.
                        for (var i = 0; i < entityProp.arraySize; i++)
                        {
                            BGEntity entity = null;
                            var id = GetId(entityProp.GetArrayElementAtIndex(i).stringValue);
                            if (!id.IsEmpty) entity = meta.GetEntity(id);
                            if (entity != null) entityList.Add(entity);
                        }
                    }
                    // The caption counts only resolved entities, so three stored ids of which one
                    // was deleted show "2 entities".
                    if (GUI.Button(rect, entityList.Count == 0 ? "[None]" : entityList.Count + " entities", entityList.Count == 0 ? BGStyle.ButtonError : BGStyle.Button))
                    {
                        var height = 400;
                        var LeftSectionWidth = 320;
                        var Spacer = 18;

                        MemberInfo field = null;
                        // The reflected member is read only to check for
                        // BGAttributeReferenceListAllowDuplicates, which decides whether the same
                        // entity may be added more than once.
                        GetTargetObjectOfProperty(property, out field);
                        var attr= field.GetCustomAttributes(typeof(BGAttributeReferenceListAllowDuplicates), false);                        
                        var allowMultiple = attr!=null && attr.Length>0;
                        // When the table hands back a different list, its contents are copied into
                        // entityList. This keeps the chooser filter and OnSelect working on the
                        // same instance.
                        var table = new BGRelatedEntitiesTable(() => entityList, list =>
                        {
                            if (list != entityList)
                            {
                                entityList.Clear();
                                entityList.AddRange(list);
                            }
                            Set(entityProp, entityList);
                        }, () => LeftSectionWidth - Spacer, new BGEntityViewContext(BGEntityViewContext.ModeEnum.Table, new BGHistoryManager(null)));

                        BGMetaManagerA managerA = BGMetaManagerA.GetManager(meta.GetType());
                        
                        var choser = managerA.GetEntityChoser(meta);
                        choser.ClearValueDisabled = true;
                        // Without the duplicates attribute, entities already in the list are
                        // hidden from the chooser.
                        choser.Filter = e => allowMultiple || entityList == null || !entityList.Contains(e);
                        choser.OnSelect = e =>
                        {
                            // The check is repeated here because the filter only hides entries in
                            // the chooser and does not block a selection.
                            if (e == null || (!allowMultiple && entityList.Contains(e))) return;
                            entityList.Add(e);
                            Set(entityProp, entityList);
                            // Clearing the selection lets the same entity be picked again. ExitGUI
                            // ends the current GUI pass after the serialized data changed.
                            choser.Selected = null;
                            GUIUtility.ExitGUI();
                        };
                        var scrollPane = new BGScrollView.DefaultScrollView(choser.Gui);

                        BGFieldManagerRelationMultiple.RelationSplitPane splitPane = null;
                        
                        BGPopup2.Popup("Select values", 900, height, popup =>
                        {
                            // The popup callback runs on every redraw, so the split pane and the
                            // clear handler are built once, on the first call, and then reused.
                            if (splitPane == null)
                            {
                                table.OnClear = () =>
                                {
                                    entityList.Clear();
                                    Set(entityProp, entityList);
                                    popup.Close();
                                };

                                splitPane=new BGFieldManagerRelationMultiple.RelationSplitPane(new BGView.DefaultView(()=>BGEditorUtility.Horizontal( ()=>BGEditorUtility.Vertical(()=>table.Gui()))),
                                    new BGView.DefaultView(()=>BGEditorUtility.Vertical(()=>scrollPane.Gui())));
                                // The table width follows the left pane's current width, replacing
                                // the fixed width given at construction.
                                table.getWidth = () => (int) splitPane.GetLeftWidth() - Spacer;
                            }

                            splitPane.Gui();
                        },null,null);
                    }
                }
            }
            finally
            {
                EditorGUI.EndProperty();
            }
        }

        /// <summary>
        /// Records undo, resizes the array to the list length and writes each entity id as a
        /// string, so the serialized array mirrors entityList in the same order.
        /// </summary>
        private void Set(SerializedProperty entityProp, List<BGEntity> entityList)
        {
            Undo.RecordObject(entityProp.serializedObject.targetObject, "change entity list");
            entityProp.arraySize = entityList.Count;

            for (var i = 0; i < entityList.Count; i++)
            {
                var entity = entityList[i];
                entityProp.GetArrayElementAtIndex(i).stringValue = entity.Id.ToString();
            }

            entityProp.serializedObject.ApplyModifiedProperties();
        }


        public override float GetPropertyHeight(SerializedProperty property, GUIContent label)
        {
            if (IsBase(property))
            {
                var count = 2;
                // Two rows, the meta chooser and the list button, with one vertical spacing
                // between them.
                return EditorGUIUtility.singleLineHeight * count + EditorGUIUtility.standardVerticalSpacing * (count - 1);
            }

            return EditorGUIUtility.singleLineHeight;
        }

        private static bool IsBase(SerializedProperty property) =>
            string.Equals(property.type, nameof(BGEntityListReference));
    }
}
