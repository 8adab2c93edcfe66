/*
 * Shows an editor window for one BGEntity, with a label and a value editor on each row for its
 * fields. OpenWindow reuses or creates the window and assigns Entity, which rebuilds the scroll
 * view and a list of field and manager pairs in the meta's field order. Each OnGUI first checks
 * that the entity and its meta still exist and are not deleted. It then draws the toolbar and,
 * unless the toolbar closed the window, the fields. The scroll view calls ShowFieldsInternal to
 * draw its contents, and a new view and field context are built for each pass.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEntityEditWindow : EditorWindow
    {
        public int FieldValueWidth
        {
            // This is the view width minus the label width minus 42, with a minimum of 60. With a
            // 400 view and 150 label it gives 208. With a 200 view and 150 label the result of 8
            // is raised to 60.
            get { return Math.Max((int) (EditorGUIUtility.currentViewWidth - EditorGUIUtility.labelWidth) - 42, 60); }
        }

        public BGEntityViewContext Context
        {
            get
            {
                return new BGEntityViewContext(BGEntityViewContext.ModeEnum.Editor, null);
            }
        }

        public BGFieldViewContext FieldContext
        {
            get
            {
                return new BGFieldViewContext(FieldValueWidth, BGEditorUtility.MinRowHeight, 0, 1);
            }
        }

        public GUILayoutOption[] LabelOptions
        {
            get
            {
                // The label column is 4 pixels wider than EditorGUIUtility.labelWidth and one row
                // high.
                return new GUILayoutOption[] {GUILayout.Width(EditorGUIUtility.labelWidth + 4), GUILayout.Height(BGEditorUtility.MinRowHeight),};
            }
        }

        public static void OpenWindow(BGEntity entity)
        {
            // GetWindow returns an open window of this type if one exists, so opening another
            // entity retargets the same window.
            var window = GetWindow<BGEntityEditWindow>();
            window.Entity = entity;
            window.titleContent = new GUIContent("BGDatabase:EntityEditor");
            window.Show();
        }

        private BGEntity Entity
        {
            set
            {
                // The setter expects a non-null entity because it reads entity.Meta. Clearing
                // managers first keeps the previous entity's fields from lingering.
                scrollView = new BGScrollView.DefaultScrollView(ShowFieldsInternal, false, false);
                entity = value;
                managers.Clear();
                entity.Meta.ForEachField(field => managers.Add(Tuple.Create(field, BGFieldManagerA.GetManager(field.GetType(), false))));
            }
        }

        private void OnGUI()
        {
            BGEditorUtility.WindowLayout(null, () =>
            {
                // If the entity or its meta was deleted after opening, only a warning is shown.
                if (entity == null || entity.IsDeleted || entity.Meta == null || entity.Meta.IsDeleted)
                {
                    BGEditorUtility.HelpBox("Please, re-open this window, cause the context was lost", MessageType.Warning);
                    return;
                }

                Gui();
            });
        }

        private void OnDestroy()
        {
            scrollView = null;
        }

        private void Gui()
        {
            // Toolbar returns true after Close, so fields are not drawn for a closed window or a
            // deleted entity.
            if (Toolbar())
            {
                return;
            }

            ShowFields();
        }

        private void ShowFields()
        {
            GUILayout.Space(2);
            BGEditorUtility.TabPanel("[" + entity.Meta.Name + "] fields", () => scrollView.Gui());
        }

        private void ShowFieldsInternal()
        {
            var context = Context;
            var fieldContext = FieldContext;
            var labelOptions = LabelOptions;

            for (int index = 0; index < managers.Count; ++index)
            {
                var (field, manager) = managers[index];
                // The name field is skipped when the table has no names.
                if (entity.Meta.EmptyName && field is BGFieldEntityName)
                {
                    continue;
                }

                BGEditorUtility.Horizontal(() =>
                {
                    // The first list entry gets the CellHeader style. If that entry is the skipped
                    // name field, no row uses it.
                    GUILayout.Label(field.Name, index == 0 ? BGStyle.CellHeader : BGStyle.CellHeaderLRB, labelOptions);
                    manager.Edit(context, field, entity, fieldContext);
                });
            }
        }

        private BGScrollView.DefaultScrollView scrollView;
        private readonly List<Tuple<BGField, BGFieldManagerA>> managers = new List<Tuple<BGField, BGFieldManagerA>>();
        private BGEntity entity;

        private bool Toolbar()
        {
            // The lambda's return only leaves the lambda, so a captured flag reports the close to
            // Gui.
            var closeRequested = false;
            BGEditorUtility.Horizontal(() =>
            {
                if (BGEditorUtility.Button(new GUIContent("Delete row", "Delete this entity"), 80))
                {
                    entity.Delete();
                    Close();
                    closeRequested = true;
                    return;
                }

                BGEditorUtility.Label("Id: ");
                // The returned text is not read back, so edits here do not change the Id.
                EditorGUILayout.TextField(entity.Id.ToString() ?? "", BGStyle.Editor_textField);

                GUILayout.FlexibleSpace();
                if (BGEditorUtility.Button(new GUIContent("Navigate", "Navigate to current entity in main database window"), 70))
                {
                    BGEntityNavigation.Navigate(entity.Meta, entity, BGEntityNavigation.EffectOrigin.Buttons, null);
                }

                if (BGEditorUtility.Button(new GUIContent("Close", "Close popup editor (this window)"), 50))
                {
                    Close();
                    closeRequested = true;
                    return;
                }
            });
            return closeRequested;
        }
    }
}
