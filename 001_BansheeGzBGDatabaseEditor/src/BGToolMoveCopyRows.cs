/*
 * Copies or moves rows from the table shown in the active editor view into another table the user
 * picks, following a user-built map from source fields to target fields. Each time the tool is
 * drawn, Ui reads the current selection, resets the target and the mapping when the source table
 * changes or a table is deleted, and lets the user pick a target table, which triggers AutoMap. Ui
 * also lets the user add field pairs by hand, and the nested MappedFieldsTable lists those pairs
 * and removes them. DoIt checks the chosen tables and field pairs again, creates one target row
 * per source row and copies every mapped value. In move mode it then deletes the source rows that
 * data protection allows it to delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor {
   public class BGToolMoveCopyRows : BGEntityTool {
      /// <summary>
      /// Label width shared by the button groups and the form rows.
      /// </summary>
      private static readonly int FieldWidth = 120;
      /// <summary>
      /// Only editable while Move is chosen. When it is false in move mode, the target rows reuse
      /// the source row IDs.
      /// </summary>
      private bool assignNewIdsOnMove;
      /// <summary>
      /// Index 0 is Copy and index 1 is Move. DoIt treats Current == 1 as move mode.
      /// </summary>
      private BGButtonGroup modeButtonGroup = new BGButtonGroup(new GUIContent("Mode"), FieldWidth, new[] {new GUIContent("Copy"), new GUIContent("Move")},
                                                                new int[] {100, 100});
      /// <summary>
      /// Index 0 limits the rows to the current selection. Any other index takes every row of the
      /// source table.
      /// </summary>
      private BGButtonGroup whichRowsButtonGroup = new BGButtonGroup(new GUIContent("Which rows"), FieldWidth, new[] {new GUIContent("Selected Only"), new GUIContent("All")},
                                                                     new int[] {100, 100});

      /// <summary>
      /// Keys are fields of sourceMeta and values are fields of targetMeta. The pickers in Ui hide
      /// source fields and target fields that are already used, so each field appears in at most
      /// one pair. DoIt checks that every pair still belongs to these two metas.
      /// </summary>
      private readonly Dictionary<BGField, BGField> sourceField2Target = new Dictionary<BGField, BGField>();
      private BGMetaEntity sourceMeta;
      private BGMetaEntity targetMeta;

      /// <summary>
      /// Created lazily, the first time both metas are known.
      /// </summary>
      private MappedFieldsTable mappedFieldsTable;
      /// <summary>
      /// Pending choice from the two field pickers. It is cleared after a pair is added and
      /// whenever the mapping is reset.
      /// </summary>
      private BGField fromField, toField;

      public override string Title {
         get { return "Move or copy rows between tables"; }
      }

      public override string Description {
         get { return "This tool moves/copy rows between different tables"; }
      }

      protected override Vector2 Size {
         get { return new Vector2(500f, 600f); }
      }

      protected override bool RequireWindow => true;

      public override void Ui() {
         string error = null;
         // SelectionChanged only repaints, so a new selection in the table redraws this tool.
         var tableEntities = BGEntitySelection.RetrieveFromActiveTable(ref error, SelectionChanged);
         // Dropping sourceMeta here makes the next successful read count as a change of meta.
         if (error != null || tableEntities?.EntitySelection == null) {
            sourceMeta = null;
            ClearAllTarget();
            ShowError(error ?? "Can not obtain entities selection");
            return;
         }

         var selection = tableEntities.EntitySelection;
         var newSourceMeta = selection.Meta;
         if (newSourceMeta == null) {
            ShowError("Can not retrieve source meta: please- refresh this window");
            return;
         }


         //reset meta choice on selection change if meta changed
         if ((object) newSourceMeta != sourceMeta || sourceMeta.IsDeleted) {
            sourceMeta = newSourceMeta;
            ClearAllTarget();
         }

         //reset meta choice if it was deleted
         if (targetMeta?.IsDeleted ?? false) ClearAllTarget();

         BGEditorUtility.Horizontal(() => {
            BGEditorUtility.Label("Source meta", FieldWidth);
            BGEditorUtility.Label(sourceMeta.Name);
         });
         BGEditorUtility.Horizontal(() => {
            BGEditorUtility.Label("Target meta", FieldWidth);
            if (GUILayout.Button(targetMeta == null ? "None" : targetMeta.Name, targetMeta == null ? BGStyle.ButtonError : BGStyle.Button)) {
               // The filter hides the source meta, so a table can never be chosen as its own
               // target.
               var listView = new BGFBMetasList(targetMeta, m => !Equals(m, sourceMeta));
               // Any choice first clears the old mapping. A non-null meta is then auto-mapped,
               // while a null choice leaves the tool with no target.
               listView.OnSelect = (newMeta) => {
                  if (newMeta == null) {
                     ClearAllTarget();
                  } else {
                     ClearAllTarget();
                     targetMeta = newMeta;
                     AutoMap();
                  }

                  listView.Close();
               };

               BGPopup.Popup("Choose a meta", 400f, 500f, popup => listView.Gui(popup));
            }
         }); //BGEditorUtility.Horizontal

         // These checks come after the picker, so the user can still switch away from a table that
         // cannot be used.
         if (targetMeta is BGMetaNested) {
            ShowError("Can not copy/move entities to nested meta, cause parent entity is required field for nested meta and it can not be inferred");
            return;
         }

         if (targetMeta != null && BGLocalizationEditorUglyHacks.ExcludedFromRowsCopyMove(targetMeta)) {
            ShowError("Can not copy/move entities to this meta");
            return;
         }

         modeButtonGroup.Gui();
         whichRowsButtonGroup.Gui();

         BGEditorUtility.Horizontal(() => {
            BGEditorUtility.Label("Selected entities", FieldWidth);
            BGEditorUtility.Label(selection.Count + "/" + (sourceMeta != null ? sourceMeta.CountEntities + "" : "???"));
         });

         // Disabled unless Move (index 1) is chosen, because copying always assigns new IDs.
         using (BGUsingEditor.DisableGUI(modeButtonGroup.Current != 1)) {
            assignNewIdsOnMove = EditorGUILayout.Toggle(new GUIContent("Assign new IDs on move", "If set to true, IDs will not be copied on move, new ones will be assigned"),
               assignNewIdsOnMove, BGStyle.Editor_toggle);
         }

         if (sourceMeta != null && targetMeta != null) {
            if (mappedFieldsTable == null) mappedFieldsTable = new MappedFieldsTable(this);
            BGEditorUtility.Horizontal(() => {
               BGEditorUtility.Label("Mapped fields", 96);
               BGEditorUtility.Label(sourceField2Target.Count + "/" + sourceMeta.CountFields);
               // Source fields that are already mapped are hidden from this picker.
               ShowField(sourceMeta, fromField, f => {
                  fromField = f;
               }, f => !sourceField2Target.ContainsKey(f), "Source field", 60);

               //If there is no from field, we should disable to field selection
               using (BGUsingEditor.DisableGUI(fromField == null)) {
                  // This picker hides target fields already used by another pair and fields that
                  // are incompatible with the chosen source field.
                  ShowField(targetMeta, toField, f => {
                     toField = f;
                  }, f => !sourceField2Target.ContainsValue(f) && IsCompatible(fromField, f), "Target field", 60);
               }

               //If there is no from field or no to field, we should disable to pair adding
               using (BGUsingEditor.DisableGUI(fromField == null || toField == null)) {
                  if (BGEditorUtility.Button("Add mapping", 100)) {
                     Map(fromField, toField);
                     ClearFieldsChoice();
                     // The set of rows in the mapping table changed, so the current GUI pass is
                     // abandoned instead of drawn with stale layout.
                     BGEditorUtility.ExitGui(); //since we changed structure
                  }
               }

               GUILayout.FlexibleSpace();
            }); //end BGEditorUtility.Horizontal
            mappedFieldsTable.Gui();
         } //if (sourceMeta != null && targetMeta != null)
      }


      private void ClearAllTarget() {
         targetMeta = null;
         ClearMapping();
      }

      private void ClearFieldsChoice() {
         fromField = null;
         toField = null;
      }

      private void ClearMapping() {
         ClearFieldsChoice();
         sourceField2Target.Clear();
      }


      /// <summary>
      /// Maps the two name fields directly, without the compatibility check. It then pairs the
      /// remaining source fields with target fields of the same name that pass IsCompatible. For
      /// example, a source int "price" and string "title" against a target int "price" and int
      /// "title" map only "price", because the runtime types of the "title" fields differ.
      /// </summary>
      private void AutoMap() {
         //reset pairs
         ClearMapping();

         if (sourceMeta == null || targetMeta == null) return;

         //name fields
         Map(sourceMeta.NameField, targetMeta.NameField);

         sourceMeta.ForEachField(field => {
            var targetField = targetMeta.GetField(field.Name, false);
            if (targetField == null) return;

            if (!IsCompatible(field, targetField))
               return;

            Map(field, targetField);
         }, f => !(f is BGFieldEntityName)); //skip name fields
      }

      private void Map(BGField sourceField, BGField targetField) {
         sourceField2Target[sourceField] = targetField;
      }

      private void UnMap(BGField sourceField) {
         sourceField2Target.Remove(sourceField);
      }


      /// <summary>
      /// The checks run in order. Any two string-based fields are compatible at once, and a nested
      /// source field never is. Fields excluded by localization are rejected, and anything else
      /// must have the exact same runtime type before the loader and type-specific details are
      /// compared.
      /// </summary>
      private bool IsCompatible(BGField sourceField, BGField targetField) {

         switch (sourceField) {
            case BGFieldStringA _ when targetField is BGFieldStringA:
               return true;
            case BGFieldNested _:
               return false;
         }

         //backdoor for localization
         if (BGLocalizationEditorUglyHacks.ExcludedFromBatchUpdate(sourceField) ||
             BGLocalizationEditorUglyHacks.ExcludedFromBatchUpdate(targetField))
            return false;

         //everything else should match base types
         if (sourceField.GetType() != targetField.GetType()) return false;

         // The cast cannot fail, because both fields were shown above to have the same runtime
         // type.
         if (sourceField is BGAssetLoaderA.WithLoaderI loaderSource) {
            var loaderTarget = (BGAssetLoaderA.WithLoaderI) targetField;
            if (loaderSource.AssetLoader.GetType() != loaderTarget.AssetLoader.GetType())
               return false;
         }

         switch (sourceField) {
            case BGFieldUnityObject uoSource:
               var uoTarget = (BGFieldUnityObject) targetField;
               // The asset type and subclass flag are compared only when at least one side
               // restricts its asset type.
               if (uoSource.AssetType != null || uoTarget.AssetType != null) {
                  if (uoSource.AssetType != uoTarget.AssetType) return false;
                  if (uoSource.AllowSubclasses != uoTarget.AllowSubclasses) return false;
               }

               break;

            case BGFieldEnumI enumSource:
               var enumTarget = (BGFieldEnumI) targetField;
               if (enumSource.EnumType != enumTarget.EnumType) return false;
               break;

            case BGRelationI relationSource:
               var relationTarget = (BGRelationI) targetField;
               if (!Equals(relationSource.RelatedMeta, relationTarget.RelatedMeta)) return false;
               break;

            // The target must accept every meta the source relates to, and it may accept more. For
            // example, a source relating to {A, B} fits a target relating to {A, B, C}, but not
            // the reverse.
            case BGManyTablesRelationI relationManySource: //many relations field
               var relationManyTarget = (BGManyTablesRelationI) targetField;
               var relationMetas = relationManyTarget.RelatedMetas;
               if (!relationManySource.RelatedMetas.All(relationMetas.Contains)) return false;
               break;
            case BGFieldUnityObjectList llSource:
               var llTarget = (BGFieldUnityObjectList) targetField;
               if (llSource.AssetType != null || llTarget.AssetType != null) {
                  if (llSource.AssetType != llTarget.AssetType) return false;
                  if (llSource.AllowSubclasses != llTarget.AllowSubclasses) return false;
               }

               break;
         }

         return true;
      }

      private void ShowError(string error) {
         BGEditorUtility.HelpBox(error, MessageType.Error);
      }

      private void SelectionChanged() {
         Repaint();
      }

      /// <summary>
      /// Repeats the checks from Ui, because the tables or the mapping may have changed since the
      /// form was last drawn.
      /// </summary>
      public override void DoIt() {
         BGEditorUtility.ExitIf(sourceMeta == null, "Source meta is not chosen");
         BGEditorUtility.ExitIf(targetMeta == null, "Target meta is not chosen");
         BGEditorUtility.ExitIf(targetMeta is BGMetaNested,
            "Can not move/copy entities to nested meta");
         BGEditorUtility.ExitIf(BGLocalizationEditorUglyHacks.ExcludedFromRowsCopyMove(targetMeta),
            "Can not move/copy entities to this meta");

         var repoProtection = BGAddonManagerModding.RepoProtection;
         BGEditorUtility.ExitIf(repoProtection != null && repoProtection.IsAddDisabled(targetMeta.Id),
            "Data protection prohibits adding rows to target meta");

         // Guards against fields that were deleted, or that belong to other tables, since the
         // mapping was built.
         foreach (var pair in sourceField2Target) {
            BGEditorUtility.ExitIf(pair.Key.IsDeleted, "Unexpected error: pair.Key.IsDeleted");
            BGEditorUtility.ExitIf(pair.Value.IsDeleted, "Unexpected error: pair.Value.IsDeleted");
            BGEditorUtility.ExitIf(!Equals(pair.Key.Meta, sourceMeta), "Unexpected error: !Equals(pair.Key.Meta, sourceMeta)");
            BGEditorUtility.ExitIf(!Equals(pair.Value.Meta, targetMeta), "Unexpected error: !Equals(pair.Value.Meta, targetMeta)");
         }



         BGEntitySelection selection = null;
         // For "Selected Only", the selection is read again from the active table. It must contain
         // at least one row.
         if (whichRowsButtonGroup.Current == 0) {
            string error = null;
            var tableEntities = BGEntitySelection.RetrieveFromActiveTable(ref error, SelectionChanged);
            if (tableEntities!=null) selection = tableEntities.EntitySelection;
            BGEditorUtility.ExitIf(error != null, error);
            BGEditorUtility.ExitIf(selection == null, "Can not obtain entity selection");
            BGEditorUtility.ExitIf(selection.Selected.Count == 0, "You chose to move/copy only selected entities, but there are no selected entities");
         }

         // For example, mapping 3 of 5 fields asks for confirmation, and cancelling leaves both
         // tables untouched.
         if (sourceField2Target.Count < sourceMeta.CountFields) {
            if (!BGEditorUtility.Confirm("You mapped only " + sourceField2Target.Count + " fields out of " + sourceMeta.CountFields + ". " +
                                         "Unmapped fields values will not be copied! Are you sure?")) {
               return;
            }
         }

         // A null selection means "All", so every row of the source table is taken.
         var entities = sourceMeta.FindEntities(e => selection == null || selection.IsSelected(e), null, null);
         BGEditorUtility.ExitIf(entities.Count == 0, "No source entities");



         var moveMode = modeButtonGroup.Current == 1;
         // Old IDs are kept only in move mode with the new-ID option off. Copy mode always creates
         // new IDs.
         bool useOldIds = moveMode && !assignNewIdsOnMove;
         List<BGEntity> targetEntities = new List<BGEntity>();
         // targetEntities[i] is created for entities[i]. The copy loop below depends on this
         // parallel order.
         foreach (var entity in entities) {
            targetEntities.Add(useOldIds ? targetMeta.NewEntity(entity.Id) : targetMeta.NewEntity());
         }


         foreach (var pair in sourceField2Target) {
            var sourceField = pair.Key;
            var targetField = pair.Value;

            for (var i = 0; i < entities.Count; i++) {
               var sourceEntity = entities[i];
               var targetEntity = targetEntities[i];
               // The value is read from the source row by its ID and index, then written to the
               // new target row by its ID.
               targetField.CopyValue(sourceField, sourceEntity.Id, sourceEntity.Index, targetEntity.Id);
            }
         }

         // Rows that protection forbids deleting stay in the source table, so they end up in both
         // tables. The result message still counts them as moved.
         if (moveMode){
            var toDelete = new List<BGEntity>(entities);
            if (repoProtection != null) {
               toDelete.RemoveAll(entity => repoProtection.IsDeleteDisabled(entity.MetaId, entity.Id));
            }
            sourceMeta.DeleteEntities(toDelete);
            // The deleted rows may still be selected, so the selection is cleared.
            selection?.Clear();
         }

         BGEditorUtility.ExitOk(entities.Count + " entities " + (moveMode ? "moved." : "copied."));
      }

      /// <summary>
      /// Lists the mapped source fields with their targets. The delete button removes a pair and
      /// resets the pending field choice.
      /// </summary>
      private class MappedFieldsTable : BGTableView<BGField> {
         private readonly BGToolMoveCopyRows tool;

         public MappedFieldsTable(BGToolMoveCopyRows tool) : base("Mapped fields") {
            this.tool = tool;
            // Builds a fresh list of the keys each time it is called, so the table always shows
            // the current mapping.
            Provider = () => tool.sourceField2Target.Keys.ToList();

            UseScrollView = true;
            Add(new ColumnString("Source field", field => field.Name) {GetWidth = () => 200});
            // Finds the target field by looking up the row's source field in the mapping.
            Add(new ColumnString("Target field", field => BGUtil.Get(tool.sourceField2Target, field).Name) {GetWidth = () => 200});
            Add(new ColumnWithButton("D", () => BGStyle.ButtonDelete, field => "",
                                     field => {
                                        tool.UnMap(field);
                                        tool.ClearFieldsChoice();
                                        BGEditorUtility.ExitGui(); //since we changed structure
                                     }) {GetWidth = () => BGEditorUtility.MinRowHeight});
         }
      }
   }
}
