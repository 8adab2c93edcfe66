using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Configuration pane of one table: its name, a tools menu, its properties and the tabs with
    /// its fields, keys, indexes and incoming relations. Subclasses for special tables switch off
    /// duplication, add a warning, properties or tools.
    /// </summary>
    public class BGPaneEntityMeta : BGPaneMeta
    {
        private readonly GUIContent toolsContent = new GUIContent("", "Table tools");

        private readonly BGMetaEntity meta;
        private readonly BGTableMetaFields fieldsTable;
        private readonly BGTabbedViewCompact tabs;

        /// <summary>
        /// The table this pane configures.
        /// </summary>
        protected BGMetaEntity Meta => meta;

        /// <summary>
        /// The fields table shown in the "Fields" tab.
        /// </summary>
        protected BGTableMetaFields FieldsTable => fieldsTable;

        /// <summary>
        /// Whether the tools menu offers "Duplicate table".
        /// </summary>
        protected virtual bool DuplicateSupported => true;

        /// <summary>
        /// Shown as a warning under the name when not null.
        /// </summary>
        protected virtual string Warning => null;

        public BGPaneEntityMeta(BGMetaEntity meta)
        {
            this.meta = meta;
            fieldsTable = new BGTableMetaFields(meta, false);
            tabs = new BGTabbedViewCompact(
                new[] {"Fields", "Keys", "Indexes", "Relations (incoming)"},
                new BGView[]
                {
                    fieldsTable,
                    new BGTableMetaKeys(meta),
                    new BGTableMetaIndexes(meta),
                    new BGTableMetaRelationsIn(() => meta.RelationsInbound.ConvertAll(relation => (BGObjectWithNameI) relation))
                }) {ExpandHeight = true};
        }

        public override void Gui()
        {
            BGEditorUtility.Horizontal(() =>
            {
                GUILayout.Label(BGMetaManagerA.GetManager(meta.GetType()).MetaTypeName.ToUpper(), BGStyle.Editor_label, GUILayout.ExpandWidth(false));
                NameGui();
                if (GUILayout.Button(toolsContent, BGStyle.Tools, BGEditorUtility.OptionsToolBarButton)) ShowTools();
            });

            var warning = Warning;
            if (!string.IsNullOrEmpty(warning)) BGEditorUtility.HelpBox(warning, MessageType.Warning);

            BGEditorUtility.Horizontal(AdditionalFields);

            tabs.Gui();
        }

        /// <summary>
        /// The table's name; system and add-on tables cannot be renamed. A new name is checked the
        /// same way as a new table's name, and the tables tree is rebuilt after a rename.
        /// </summary>
        private void NameGui()
        {
            using (BGUsingEditor.DisableGUI(meta.System || !string.IsNullOrEmpty(meta.Addon)))
            {
                using (BGUsingEditor.LabelWidth(40))
                {
                    var name = meta.Name;
                    var newName = EditorGUILayout.DelayedTextField("Name", name, BGStyle.Editor_textField);
                    if (string.Equals(name, newName)) return;

                    BGEditorUtility.CatchException(() =>
                    {
                        var error = CheckMetaNameCaseInsensitive(newName, meta) ?? BGUtil.CheckNameForNewMetaObject(newName);
                        if (error != null) throw new BGException(error);
                        meta.Name = newName;
                        MetaStructure?.UpdateTree();
                    }, GUIUtility.ExitGUI);
                }
            }
        }

        /// <summary>
        /// The table's own settings, drawn in one row under the name.
        /// </summary>
        protected virtual void AdditionalFields()
        {
            var emptyName = GUILayout.Toggle(meta.EmptyName, new GUIContent("Empty name", "Rows of this table have no names: the name column is hidden"), BGStyle.Editor_toggle);
            if (emptyName != meta.EmptyName) meta.EmptyName = emptyName;

            var uniqueName = GUILayout.Toggle(meta.UniqueName, new GUIContent("Unique name", "Row names must be unique within this table"), BGStyle.Editor_toggle);
            if (uniqueName != meta.UniqueName) meta.UniqueName = uniqueName;

            var singleton = GUILayout.Toggle(meta.Singleton, new GUIContent("Singleton", "This table holds one row only"), BGStyle.Editor_toggle);
            if (singleton != meta.Singleton) meta.Singleton = singleton;

            var readOnly = GUILayout.Toggle(meta.UserDefinedReadonly, new GUIContent("Readonly", "Is this table readonly. Currently, this setting affects code generator only"), BGStyle.Editor_toggle);
            if (readOnly != meta.UserDefinedReadonly) meta.UserDefinedReadonly = readOnly;

            var comment = meta.Comment;
            if (GUILayout.Button(new GUIContent("Comment", "Edit the comment"), BGStyle.Button))
            {
                BGPopup.Popup("Edit comment", 500, 300, popup =>
                {
                    var newComment = EditorGUILayout.TextArea(meta.Comment, new GUIStyle(BGStyle.Editor_textArea) {stretchHeight = true, stretchWidth = true});
                    if (!string.Equals(newComment, meta.Comment)) meta.Comment = newComment;
                });
            }

            if (!string.IsNullOrEmpty(comment)) GUILayout.Label(new GUIContent(comment, comment), BGStyle.Editor_label);
            GUILayout.FlexibleSpace();
        }

        /// <summary>
        /// Tools for the table: duplication (if supported), fields order, fields extraction, the
        /// subclass's tools and the tools of every BGMetaCustomToolProvider.
        /// </summary>
        private void ShowTools()
        {
            var menu = new GenericMenu();

            if (DuplicateSupported)
            {
                menu.AddItem(new GUIContent("Duplicate table"), false, () => BGEditorUtility.Confirm(
                    BGUtil.Format("A copy of table [$] with its fields and rows will be created. Are you sure?", meta.Name), Duplicate));
            }

            menu.AddItem(new GUIContent("Change fields order"), false, () =>
            {
                var table = new BGReorderFieldsTable(meta);
                BGPopup.Popup("Fields order [" + meta.Name + "]", 400, 500, popup => table.Gui());
            });

            menu.AddItem(new GUIContent("Fields extraction wizard"), false, () => BGFieldsExtractionWizard.Open(meta));

            AddMetaTools(menu);

            var first = true;
            foreach (var provider in BGMetaCustomToolProvider.Providers)
            {
                var tools = provider.GetTools(meta);
                if (tools == null) continue;
                foreach (var tool in tools)
                {
                    if (tool == null) continue;
                    if (first)
                    {
                        menu.AddSeparator("");
                        first = false;
                    }

                    var toolToRun = tool;
                    menu.AddItem(new GUIContent(toolToRun.Name), false, () => toolToRun.Run());
                }
            }

            menu.ShowAsContext();
        }

        /// <summary>
        /// Adds the subclass's own items to the tools menu; nothing by default.
        /// </summary>
        protected virtual void AddMetaTools(GenericMenu menu)
        {
        }

        /// <summary>
        /// Creates a table of the same type named "Name_copy" (or "Name_copy2" and so on if taken)
        /// with the same settings, a copy of every field (nested fields excepted: their tables are
        /// not copied) and a copy of every row, then selects it in the tables tree.
        /// </summary>
        private void Duplicate()
        {
            var repo = meta.Repo;
            var names = new HashSet<string>();
            repo.ForEachMeta(m => names.Add(m.Name));
            var copyName = meta.Name + "_copy";
            for (var i = 2; names.Contains(copyName); i++) copyName = meta.Name + "_copy" + i;

            var copy = BGUtil.Create<BGMetaEntity>(meta.GetType(), false, repo, copyName);
            copy.EmptyName = meta.EmptyName;
            copy.UniqueName = meta.UniqueName;
            copy.Singleton = meta.Singleton;
            copy.UserDefinedReadonly = meta.UserDefinedReadonly;
            copy.Comment = meta.Comment;

            // Fields the new table already has (its system fields) are kept and only get values.
            meta.ForEachField(field =>
            {
                if (field is BGFieldNested || copy.GetField(field.Name, false) != null) return;
                field.Clone(copy, BGId.NewId);
            });

            meta.ForEachEntity(entity =>
            {
                var newEntity = copy.NewEntity();
                copy.ForEachField(target =>
                {
                    var source = meta.GetField(target.Name, false);
                    if (source == null) return;
                    target.CopyValue(source, entity.Id, entity.Index, newEntity.Id);
                });
            });

            if (MetaStructure != null)
            {
                MetaStructure.Current = copy;
                MetaStructure.UpdateTree();
            }
        }
    }
}
