/*
 * Adapts the generic entity table to localization metas. How entities are added depends on whether
 * the meta manages its own entities, the header draws a translation panel, and locale fields get a
 * column that adds a translate button beside the normal editor. One BGTranslationUi is shared by
 * the header and every translation column, which read its source and destination locales each time
 * they draw.
 */
using System;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableLocalization : BGTableEntities
    {
        private readonly BGTranslationUi translation;
        private readonly Action OnAdd;

        public BGTableLocalization(BGMetaLocalizationA meta, BGEntityViewContext context) : base(meta, context)
        {
            // For a meta that manages its own entities, OnAdd stays null so AddEntity does
            // nothing, and batch operations are disabled.
            if (meta.IsManagingItsOwnEntities)
            {
                OnAdd = null;
                BatchNotAllowed = true;
            }
            else
            {
                OnAdd = () => NewEntity().Name = BGEditorUtility.GenerateEntityName(meta);
            }


            // ColumnProvider hands this instance to each translation column, so it has to exist
            // before columns are built.
            translation = new BGTranslationUi(meta);

            Reset();
        }


        public override BGEntity NewEntity()
        {
            return Meta.NewEntity();
        }

        public override void AddEntity() => OnAdd?.Invoke();

        public override void AddColumns()
        {
            base.AddColumns();
            // For self-managing metas, only the first service column named "D" is removed; the
            // break also stops the loop before the shifted indexes after Delete are reused.
            if (Meta.IsManagingItsOwnEntities)
            {
                for (var n = 0; n < renderer.ColumnCount; n++)
                {
                    var c = renderer.GetColumn(n).column;
                    if (c.IsServiceColumn && string.Equals(c.Name, "D"))
                    {
                        renderer.Delete(n);
                        break;
                    }
                }
            }
        }

        public override void OnHeaderDraw()
        {
            translation.Gui();
        }


        public override BGColumnEntityIdWithMenu.MenuOption[] GetIdMenuOptions()
        {
            return new[]
            {
                new BGColumnEntityIdWithMenu.MenuOption(
                    new GUIContent("Add LocalizationGo and assign id"),
                    id => ForEachSelectedObject(
                        go =>
                        {
                            // The component type is looked up by name at run time, and ExitIf
                            // aborts with a message if it can't be loaded.
                            var types = BGUtil.GetType("BansheeGz.BGDatabase.BGLocalizationGo");
                            BGEditorUtility.ExitIf(types == null, "Can not load BansheeGz.BGDatabase.BGLocalizationGo type");
                            var entityGo = (BGLocalizationGoA) go.AddComponent(types);
                            entityGo.EntityId = id;
                            // Marks the object as changed so the editor keeps the newly added
                            // component.
                            UnityEditor.EditorUtility.SetDirty(go);
                        })
                )
            };
        }


        public override BGTableView<BGEntity>.Column ColumnProvider(BGField field, BGFieldManagerA editor)
        {
            // Only fields implementing BGFieldLocaleI get the translation column; all other fields
            // use the base column.
            return field is BGFieldLocaleI
                ? new ColumnWithTranslation(field, translation, editor, Context)
                : base.ColumnProvider(field, editor);
        }

        private class ColumnWithTranslation : BGTableView<BGEntity>.Column, BGFieldColumnI
        {
            private readonly BGField field;

            public BGField Field => field;


            public ColumnWithTranslation(BGField field, BGTranslationUi translation, BGFieldManagerA editor, BGEntityViewContext Context) : base(field.Name)
            {
                this.field = field;

                // For example, a string field with comment "note" shows "Field[String] : note",
                // and with no comment it shows "Field[String] ".
                Tooltip = () => "Field[" + field.ValueType.Name + "] " + (string.IsNullOrEmpty(field.Comment) ? "" : ": " + field.Comment);


                Gui = (o, context) =>
                {
                    var drawn = false;

                    var locale = translation.SourceLocale;
                    var locales = translation.DestinationLocales;

                    // The button path needs a column wider than 30, a string value, a source
                    // locale and at least one destination locale; otherwise the plain editor draws
                    // at full width.
                    if (context.Width > 30 && field.ValueType == typeof(string) && locale != null && locales != null && locales.Count > 0)
                    {
                        // out1 marks the source-locale field, and in1 marks a destination-locale
                        // field that isn't the source.
                        var out1 = string.Equals(locale.Name, field.Name);
                        var in1 = !out1 && locales.Any(entity => string.Equals(entity.Name, field.Name));
                        if (out1 || in1)
                        {
                            // The editor is given 19 pixels less width to make room for the 19x19
                            // button, so a 120-wide cell leaves 101 for the editor.
                            var newContext = new BGFieldViewContext(context.Width - 19, context.Height, context.ColumnIndex, context.ColumnsCount);
                            editor.Edit(Context, field, o, newContext);
                            drawn = true;

                            BGEditorUtility.Assign(ref translateInContent, () => new GUIContent("", "Translate to this locale using source locale"));
                            BGEditorUtility.Assign(ref translateOutContent, () => new GUIContent("", "Translate to all destination locales using this locale"));

                            var style = @out1 ? BGStyleLocalization.TranslationOut : BGStyleLocalization.TranslationIn;
                            if (GUILayout.Button(@out1 ? translateOutContent : translateInContent, style, BGEditorUtility.GetOptions(19, 19)))
                            {
                                // The source-locale button passes null to translate into every
                                // destination, while a destination button passes only this field's
                                // name.
                                translation.Translate(o.Id, @out1 ? null : field.Name);
                            }
                        }
                    }

                    if (!drawn) editor.Edit(Context, field, o, context);
                };
            }

            /// <summary>
            /// Static, so every column shares these two contents, which are created once on first
            /// draw.
            /// </summary>
            private static GUIContent translateOutContent;
            private static GUIContent translateInContent;
        }
    }
}
