using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Configuration pane of one view: its name, comment, the view's fields, the tables the
    /// view includes and which field of each table every view field reads.
    /// </summary>
    public class BGViewPane : BGView
    {
        private readonly BGMetaView view;
        private readonly BGTableMetaFields fieldsTable;
        private Vector2 includedScroll;

        public BGViewPane(BGMetaView view)
        {
            this.view = view;
            // The view's fields live in its delegate table; the fields table is told it shows a
            // view, so field types can not be changed there.
            fieldsTable = new BGTableMetaFields(view.DelegateMeta, true);
        }

        public override void Gui()
        {
            BGEditorUtility.Horizontal(() =>
            {
                GUILayout.Label("VIEW", BGStyle.Editor_label, GUILayout.ExpandWidth(false));
                NameGui();
            });

            BGEditorUtility.Horizontal(() =>
            {
                var comment = view.Comment;
                if (GUILayout.Button(new GUIContent("Comment", "Edit the comment"), BGStyle.Button))
                {
                    BGPopup.Popup("Edit comment", 500, 300, popup =>
                    {
                        var newComment = EditorGUILayout.TextArea(view.Comment, new GUIStyle(BGStyle.Editor_textArea) {stretchHeight = true, stretchWidth = true});
                        if (!string.Equals(newComment, view.Comment)) view.Comment = newComment;
                    });
                }

                if (!string.IsNullOrEmpty(comment)) GUILayout.Label(new GUIContent(comment, comment), BGStyle.Editor_label);
                GUILayout.FlexibleSpace();
            });

            IncludedGui();

            GUILayout.Label("Fields", BGStyle.Editor_label);
            fieldsTable.Gui();
        }

        /// <summary>
        /// A new name is checked the same way as a new table's name.
        /// </summary>
        private void NameGui()
        {
            using (BGUsingEditor.LabelWidth(40))
            {
                var name = view.Name;
                var newName = EditorGUILayout.DelayedTextField("Name", name, BGStyle.Editor_textField);
                if (string.Equals(name, newName)) return;

                BGEditorUtility.CatchException(() =>
                {
                    var error = BGPaneMeta.CheckMetaNameCaseInsensitive(newName) ?? BGUtil.CheckNameForNewMetaObject(newName);
                    if (error != null) throw new Exception(error);
                    view.Name = newName;
                }, GUIUtility.ExitGUI);
            }
        }

        /// <summary>
        /// The tables the view includes, each with an Exclude button and, for every view field, a
        /// popup choosing the table's field of the same type that the view field reads. A table
        /// is included from the popup below; its fields are then mapped by equal name and type.
        /// </summary>
        private void IncludedGui()
        {
            var mappings = view.Mappings;
            var included = new List<BGId>(mappings.IncludedMetas);
            GUILayout.Label("Included tables [" + included.Count + "]", BGStyle.Editor_label);

            var viewFields = new List<BGField>();
            view.DelegateMeta.ForEachField(field => viewFields.Add(field), field => !(field is BGFieldEntityName));

            includedScroll = EditorGUILayout.BeginScrollView(includedScroll, GUILayout.MaxHeight(200));
            foreach (var metaId in included)
            {
                var meta = view.Repo.GetMeta(metaId);
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.Label(meta == null ? "[" + metaId + "] (not found)" : meta.Name, BGStyle.Editor_label);
                    GUILayout.FlexibleSpace();
                    if (GUILayout.Button("Exclude", BGStyle.Button))
                    {
                        mappings.Exclude(metaId);
                        BGEditorUtility.ExitGui();
                    }
                });
                if (meta == null) continue;

                using (BGUsingEditor.LabelWidth(150))
                {
                    foreach (var viewField in viewFields) MappingGui(meta, viewField);
                }
            }

            EditorGUILayout.EndScrollView();

            // Tables not yet included, sorted by name; index 0 means none chosen.
            var candidates = new List<BGMetaEntity>();
            view.Repo.ForEachMeta(meta =>
            {
                if (!mappings.IsIncluded(meta.Id)) candidates.Add(meta);
            });
            candidates.Sort((m1, m2) => string.Compare(m1.Name, m2.Name, StringComparison.Ordinal));
            var options = new List<string> {"[none]"};
            options.AddRange(candidates.ConvertAll(meta => meta.Name));
            var chosen = EditorGUILayout.Popup("Include table", 0, options.ToArray(), BGStyle.Editor_MiniPopup);
            if (chosen <= 0) return;

            var newMeta = candidates[chosen - 1];
            mappings.Include(newMeta.Id);
            foreach (var viewField in viewFields)
            {
                var metaField = newMeta.GetField(viewField.Name, false);
                if (metaField != null && metaField.GetType() == viewField.GetType()) mappings.Map(newMeta.Id, viewField.Id, metaField.Id);
            }

            BGEditorUtility.ExitGui();
        }

        /// <summary>
        /// Popup of the table's fields with the view field's type ("[none]" first).
        /// </summary>
        private void MappingGui(BGMetaEntity meta, BGField viewField)
        {
            var mappings = view.Mappings;
            var candidates = new List<BGField>();
            meta.ForEachField(field => candidates.Add(field), field => field.GetType() == viewField.GetType());

            var options = new List<string> {"[none]"};
            options.AddRange(candidates.ConvertAll(field => field.Name));

            var mappedId = mappings.GetMetaFieldId(meta.Id, viewField.Id);
            var index = candidates.FindIndex(field => field.Id == mappedId) + 1;
            var newIndex = EditorGUILayout.Popup(viewField.Name, index, options.ToArray(), BGStyle.Editor_MiniPopup);
            if (newIndex == index) return;

            mappings.Map(meta.Id, viewField.Id, newIndex == 0 ? BGId.Empty : candidates[newIndex - 1].Id);
        }
    }
}
