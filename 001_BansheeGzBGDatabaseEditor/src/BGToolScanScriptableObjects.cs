/*
 * Editor tool that imports ScriptableObject assets of a chosen type into the current table, one
 * row per asset, linked by the asset's BGDatabaseEntityId string field. Ui lazily lists candidate
 * types and preselects one named like the table. MapFields records which table fields have a
 * same-named field or readable property on that type. DoIt walks every asset: an empty id creates
 * a row and writes its id back into the asset, a known id updates that row, and an id with no row
 * recreates the row under that id. Mapped values are then copied, and rows with no asset can
 * optionally be deleted.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Scans scriptable objects and converts them to rows
    /// </summary>
    public class BGToolScanScriptableObjects: BGEntityTool
    {
        /// <summary>
        /// Filled on the first Ui call and not refreshed afterwards.
        /// </summary>
        private List<Type> AllTypes;
        
        private Type scriptableObjectType;

        private bool deleteRowsWithoutScriptableObject;

        private List<string> fields;
        public override string Title => "Scan ScriptableObjects";
        protected override Vector2 Size => new Vector2(500, 300);
        
        /// <summary>
        /// Index into the popup list, which has "None" at 0, so it equals the AllTypes index plus
        /// one.
        /// </summary>
        private int scriptableObjectTypeIndex;
        
        public override string Description => "This utility scans all ScriptableObject assets with given type and insert/update a row for each of them. ScriptableObject must have [BGDatabaseEntityId] string field, which will be mapped to row id.";

        public static List<Type> InjectableSOList
        {
            // A ScriptableObject subtype qualifies only if BGPrivate finds a BGDatabaseEntityId
            // field whose type is exactly string.
            get { return  BGUtil.GetAllSubTypes(typeof(ScriptableObject),type => { 
                var fieldInfo = BGPrivate.GetField(type, "BGDatabaseEntityId"); 
                return fieldInfo != null && fieldInfo.FieldType==typeof(string); }); }
        }

        /// <summary>
        /// The tool is disabled for any table that IsLocalesTable flags.
        /// </summary>
        public override bool IsEnabled(BGMetaEntity meta) { return !BGLocalizationUglyHacks.IsLocalesTable(meta); }

        public override void Ui()
        {
            if (AllTypes == null)
            {
                AllTypes = InjectableSOList;
                // Preselects the type whose short name equals the table name, so a table named
                // Weapon picks a Weapon type. The +1 skips the None slot.
                var index = AllTypes.FindIndex(type => String.Equals(Meta.Name, type.Name));
                if (index != -1)
                {
                    scriptableObjectTypeIndex = index+1;
                    scriptableObjectType = AllTypes[index];
                    MapFields();
                }
            }

            if (AllTypes.Count == 0)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("ScriptableObject type");
                    BGEditorUtility.HelpBox(
                        "You do not have any ScriptableObject with [BGDatabaseEntityId] string field in your project",
                        MessageType.Error);
                });
            }
            else
            {
                // A null first entry shows as "None" and lets the user clear the choice; MapFields
                // then sets fields to null.
                var typeList = new List<Type> {null};
                typeList.AddRange(AllTypes);

                BGEditorUtility.Popup("ScriptableObject type", scriptableObjectTypeIndex,
                    typeList.ConvertAll(t => t == null ? "None" : t.Name).ToArray(),
                    newVal =>
                    {
                        scriptableObjectTypeIndex = newVal;
                        scriptableObjectType = typeList[scriptableObjectTypeIndex];
                        MapFields();
                    });
            }

            var mappedFields = "";
            if (fields != null && fields.Count > 0)
            {
                // Joins the mapped field names with commas, for example "name,price".
                for (var i = 0; i < fields.Count; i++)
                {
                    var field = fields[i];
                    if (i != 0) mappedFields += ",";
                    mappedFields += field;
                }
            }

            if (scriptableObjectType == null)
                EditorGUILayout.LabelField("Mapped fields", "Choose ScriptableObject type first.", BGStyle.RedText);
            else if (mappedFields.Length == 0)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("Mapped fields");
                    BGEditorUtility.HelpBox(
                        "None. Name your fields exactly as ScriptableObjects fields and give them the same value type",
                        MessageType.Warning);
                });
            }
            else
            {
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("Mapped fields");
                    BGEditorUtility.HelpBox(mappedFields, MessageType.Info);
                });
            }


            BGEditorUtility.Toggle(
                new GUIContent("Delete rows which does not have corresponding ScriptableObject",
                    "Turning this toggle on will result in removing all rows, which does not have corresponding ScriptableObject."),
                deleteRowsWithoutScriptableObject, newVal => { deleteRowsWithoutScriptableObject = newVal; });
        }
        
         private void MapFields()
         {
             if (scriptableObjectType == null)
             {
                 fields = null;
                 return;
             }


             fields = new List<string>();
             Meta.ForEachField(field =>
             {
                 // A table field maps when the type has a public field or a readable public
                 // property with the same name. Value types are not compared here.
                 if (scriptableObjectType.GetField(field.Name) != null) fields.Add(field.Name);
                 else
                 {
                     var propertyInfo = scriptableObjectType.GetProperty(field.Name);
                     if (propertyInfo != null && propertyInfo.CanRead) fields.Add(field.Name);
                 }
             });

         }

         public override void DoIt()
         {
             BGEditorUtility.ExitIf(scriptableObjectType == null, "Please, choose ScriptableObject type");

             var enyError = false;
             var needToSave = false;

             var addedCount = 0;
             var updatedCount = 0;
             var deletedCount = 0;
             var existingIds = new HashSet<BGId>();
             // Shared by all assets through the ref parameter of GetId.
             FieldInfo idFieldInfo = null;

             var processed = BGEditorUtility.ForEachAssetOfType(scriptableObjectType, asset =>
             {
                 BGEntity bgEntity;

                 // i. Find existing row
                 var id = BGDataBinderDatabaseGo.GetId(asset, ref idFieldInfo);

                 // ii. New row
                 if (id.IsEmpty)
                 {
                     // An asset with an empty id gets a new row, and the row's id is written into
                     // the asset's field. The asset is then marked dirty, and a save is requested
                     // at the end.
                     addedCount++;
                     bgEntity = Meta.NewEntity();
                     id = bgEntity.Id;
                     BGPrivate.SetField(asset, "BGDatabaseEntityId", id.ToString());
                     EditorUtility.SetDirty(asset);
                     needToSave = true;
                 }

                 // iii. Add/update existing
                 else
                 {
                     bgEntity = Meta[id];
                     // The asset's id points to no row, so a new row is created under that same
                     // id, which keeps the asset link intact. It is counted as added.
                     if (bgEntity == null) //has been deleted
                     {
                         addedCount++;
                         bgEntity = Meta.NewEntity(id);
                     }
                     else updatedCount++;
                 }


                 // iv. Copy fields
                 if (fields != null)
                     foreach (var fieldName in fields)
                     {
                         // A mapped name whose table field can no longer be found is skipped.
                         var field = Meta.GetField(fieldName, false);
                         if (field != null)
                         {
                             // A field on the asset is preferred, and a readable property is used
                             // only when no such field exists. A failed SetValue is logged and
                             // flagged but does not stop the import.
                             var fieldInfo = BGPrivate.GetField(asset, fieldName);
                             if (fieldInfo != null)
                             {
                                 try
                                 {
                                     field.SetValue(bgEntity.Index, fieldInfo.GetValue(asset));
                                 }
                                 catch (Exception e)
                                 {
                                     enyError = true;
                                     Debug.LogException(e);
                                 }
                             }
                             else
                             {
                                 var propertyInfo = BGPrivate.GetProperty(asset, fieldName);
                                 if (propertyInfo != null && propertyInfo.CanRead)
                                 {
                                     try
                                     {
                                         field.SetValue(bgEntity.Index, propertyInfo.GetValue(asset, null));
                                     }
                                     catch (Exception e)
                                     {
                                         enyError = true;
                                         Debug.LogException(e);
                                     }
                                 }
                             }
                         }
                     }

                 // Every processed asset's id, new or existing, is recorded so the delete pass
                 // keeps that asset's row.
                 existingIds.Add(id);
             });      

             // When no asset of the type exists, nothing is deleted or saved, even with the delete
             // toggle on.
             if (processed > 0)
             {
                 if (deleteRowsWithoutScriptableObject)
                 {
                     // Rows whose id matched no processed asset are deleted and counted.
                     var allBgEntities = Meta.FindEntities();
                     foreach (var bgEntity in allBgEntities)
                         if (!existingIds.Contains(bgEntity.Id))
                         {
                             bgEntity.Delete();
                             deletedCount++;
                         }
                 }

                 // Assets need saving only when new ids were written into them. The table edits
                 // themselves are left for the user to save.
                 if (needToSave)
                 {
                     AssetDatabase.SaveAssets();
                     AssetDatabase.Refresh();
                 }

                 BGEditorUtility.ExitOk((enyError ? "!Check console for errors!." : "") +
                                        " Import completed. "
                                        + addedCount + " rows added, " +
                                        +updatedCount + " rows updated, " +
                                        +deletedCount + " rows deleted. " +
                                        "Review the changes in BGDatabase window and confirm the changes by pressing 'Save' or revert them by pressing 'Reload'.");
             }
             else BGEditorUtility.Exit("Can not find any assets of type $", scriptableObjectType.FullName);
         }


        
    }
}
