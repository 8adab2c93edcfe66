/*
 * Unity inspector for a `BGDataBinderFieldGo` component: the user picks a target type, then a
 * meta, a field path and an entity, and the inspector shows the value the binder produces.
 * `InspectorTarget` sets the type and clears the chosen field. `InspectorSource` drives the meta,
 * field, entity and live-update controls, and the field popups are filled from `FillFields`, which
 * walks single relations recursively. Every edit records Undo on the component before mutating it,
 * and most edits end with `GUIUtility.ExitGUI` to abort the current IMGUI pass. The popup list
 * helpers close their window on the next `Gui` call after `Close` is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor {

    [CustomEditor(typeof(BGDataBinderFieldGo))]
    public class BGEditorDataBinderFieldGo : BGEditorDataBinderSingleGoA<BGDBField> {
        /// <summary>
        /// Shared height for every chooser popup opened here and for the `HeightProvider` of
        /// `BGFBFieldsList`.
        /// </summary>
        public const int DefaultListHeight = 500;
        private BGDataBinderFieldGo dataBinderFieldGo;
        /// <summary>
        /// Popup window last opened by `ShowFieldChooser`, reassigned on each popup GUI call; the
        /// convertible toggle uses it to close the open chooser before reopening it in the other
        /// mode.
        /// </summary>
        private EditorWindow fieldPopup;
        protected override Type TargetType => dataBinderFieldGo.TargetType;

        private BGMetaEntity Meta => dataBinderFieldGo.Meta;

        /// <summary>
        /// Collects the distinct `ValueType` of every field in every meta of `BGRepo.I`; the
        /// `HashSet` drops duplicates. The list is rebuilt on each access, and its order follows
        /// the set, not the repository.
        /// </summary>
        public static List<Type> Types {
            get {
                var typesSet = new HashSet<Type>();
                var repo = BGRepo.I;
                repo.ForEachMeta(m => m.ForEachField(@field => {
                    var fieldType = @field.ValueType;
                    typesSet.Add(fieldType);
                }));

                var types = typesSet.ToList();
                return types;
            }
        }

        protected override void OnEnableInternal() {
            base.OnEnableInternal();
            // The cast must happen here, because every drawing method reads `dataBinderFieldGo`
            // and would fail while it is still unset.
            dataBinderFieldGo = (BGDataBinderFieldGo)target;
        }

        /// <summary>
        /// Checks in order: a binder error stops everything, a special field is shown as read-only
        /// text, and otherwise the regular field is edited on the entity reached through the field
        /// path.
        /// </summary>
        protected override void InspectorResult() {
            var error = dataBinderFieldGo.Error;
            if (error != null) {
                BGEditorUtility.HelpBox(error, MessageType.Error);
                return;
            }

            //special field
            if (dataBinderFieldGo.IsUsingSpecialField) {
                using (BGUsingEditor.DisableGUI(true)) {
                    var valueToBind = dataBinderFieldGo.ValueToBind;
                    // A null bound value is shown as the literal text `[null]`, so an empty area
                    // is never ambiguous.
                    GUILayout.TextArea(valueToBind == null ? "[null]" : valueToBind.ToString(), BGStyle.Editor_textArea);
                }
                return;
            }

            //regular field
            var field = dataBinderFieldGo.Field;
            var entity = dataBinderFieldGo.Entity;
            var fieldPath = dataBinderFieldGo.FieldPath;

            // Nothing is drawn until both a field path and a field exist.
            if (fieldPath == null || field == null) return;

            // The path can run through relation fields, so the entity being edited can differ from
            // the component's own `Entity`.
            var targetEntity = fieldPath.GetTargetEntity(entity);

            if (targetEntity == null) {
                BGEditorUtility.HelpBox("Target entity does not exist", MessageType.Error);
                return;
            }

            var context = new BGEntityViewContext(BGEntityViewContext.ModeEnum.Editor, null);
            // The first argument is the space left after the label: for example, a 400 px
            // inspector with a 150 px label gives 400 - 150 - 54 = 196.
            var fieldContext = new BGFieldViewContext(
                (int)(EditorGUIUtility.currentViewWidth - EditorGUIUtility.labelWidth) - 54, 21, 0, 1
            );
            BGEditorUtility.Horizontal(() => {
                EditorGUILayout.LabelField(field.Name, GUILayout.Width(EditorGUIUtility.labelWidth));
                // The editor manager is chosen by the field's concrete runtime type, not by
                // `BGDBField`.
                var fieldManagerA = BGFieldManagerA.GetManager(field.GetType(), false);
                fieldManagerA.Edit(context, field, targetEntity, fieldContext);
            });
        }


        protected override void InspectorSource() {
            //meta

            var repo = BGRepo.I;
            // With no metas there is nothing to choose, so the rest of the source section is
            // skipped.
            if (repo.CountMeta == 0) {
                BGEditorUtility.HelpBox("There is no meta in your database", MessageType.Info);
                return;
            }

            BGEditorUtility.WithLabel("Meta", () => {
                var meta = dataBinderFieldGo.Meta;
                var metaIsSet = meta != null;

                var content = metaIsSet ? meta.Name : "[None]";
                var style = metaIsSet ? BGStyle.Button : BGStyle.ButtonError;

                if (!GUILayout.Button(content, style)) return;
                // A navigation press is handled first; when it reports that it consumed the click,
                // no meta popup opens.
                if (BGEntityNavigation.OnNavigationButtonPressed(meta, BGEntityNavigation.EffectOrigin.Inspector)) return;
                var listView = new BGFBMetasList(meta);
                listView.OnSelect = newMeta => {
                    // Recording before any change lets one undo step restore meta, entity and
                    // field together.
                    Undo.RecordObject(dataBinderFieldGo, "meta change");

                    // Entity and field belong to the old meta, so they are cleared before the new
                    // meta is assigned.
                    dataBinderFieldGo.Entity = null;
                    dataBinderFieldGo.Field = null;

                    dataBinderFieldGo.Meta = newMeta;

                    listView.Close();
                    // When the chosen meta is a locale meta assignable to the target type, the
                    // field is set to the special `$locale` id instead of being left empty.
                    if (newMeta != null && IsAssignableLocaleMeta(newMeta))
                        dataBinderFieldGo.FieldIdString = "$locale";
                    // The layout has just changed, so the rest of this GUI pass is aborted.
                    GUIUtility.ExitGUI();
                };
                BGPopup.Popup("Choose a meta", 400, DefaultListHeight, popup => listView.Gui(popup));
            });

            //field

            //Target is not set
            if (dataBinderFieldGo.TargetType == null) {
                // The field chooser needs a target type and then a meta; the type is checked
                // first, so the message always names the first missing step.
                EditorGUILayout.LabelField("Field", "Select target type first", BGStyle.RedText);
            } else if (dataBinderFieldGo.Meta == null) {
                EditorGUILayout.LabelField("Field", "Select meta first", BGStyle.RedText);
            } else {
                BGEditorUtility.WithLabel("Field", () => {
                    var fieldPath = dataBinderFieldGo.FieldPath;
                    var fieldIsSet = fieldPath != null;
                    var content = fieldIsSet ? fieldPath.PathAsNames : "[None]";
                    var style = fieldIsSet ? BGStyle.Button : BGStyle.ButtonError;

                    if (!GUILayout.Button(content, style)) return;
                    ShowFieldChooser();
                });
            }

            //entity

            if (dataBinderFieldGo.Meta == null) {
                // Without a meta, the only way to choose an entity is dragging one in, which also
                // sets the meta from that entity.
                BGEditorUtility.Horizontal(() => {
                    EditorGUILayout.LabelField(
                        new GUIContent("Entity",
                            "Click or drag to choose. You can drag ID value from main database window to this parameter to select an entity"),
                        new GUIContent(
                            "<color=red>Select meta first</color> (OR DRAG HERE)",
                            "Click and drag the button under ID column of main window here to assign entity"
                        ),
                        new GUIStyle(BGStyle.Editor_label) {
                            richText = true
                        }
                    );
                    // The drop zone is the rectangle of the label just drawn.
                    BGEntityDragNDrop.DragArea(GUILayoutUtility.GetLastRect(), newEntity => {
                        Undo.RecordObject(dataBinderFieldGo, "entity change");
                        dataBinderFieldGo.Meta = newEntity.Meta;
                        dataBinderFieldGo.Entity = newEntity;

                        if (IsAssignableLocaleMeta(newEntity.Meta)) {
                            dataBinderFieldGo.FieldIdString = "$locale";
                            // The function code and class are reset, so no conversion function
                            // stays attached to the `$locale` special field.
                            dataBinderFieldGo.FunctionCode = 0;
                            dataBinderFieldGo.FunctionClass = null;
                        }

                        BindIfRuntime(dataBinderFieldGo);
                        EditorApplication.RepaintHierarchyWindow();
                    });
                });
            } else {
                BGEditorUtility.Horizontal(() => {
                    var content = "None";

                    // The entity is resolved from the stored id string; an empty id, or an id not
                    // found in `Meta`, leaves the button text as `None`.
                    var id = BGId.Parse(dataBinderFieldGo.EntityIdString);
                    BGEntity entity = null;
                    if (!id.IsEmpty) {
                        entity = Meta.GetEntity(id);
                        if (entity != null) content = BGEditorUtility.GetEntityName(entity);
                    }

                    BGEditorUtility.Label("Entity", (int)EditorGUIUtility.labelWidth);

                    if (BGEntityDragNDrop.Button(new BGEntityDragNDrop.BGButtonContext(
                        content, //text
                        entity != null, //something selected
                        //process new entity
                        newEntity => {
                            Undo.RecordObject(dataBinderFieldGo, "entity change");

                            // Static `Equals` tolerates null on both sides. The field is cleared
                            // only when the meta really changes, so dropping another entity of the
                            // same meta keeps the chosen field.
                            var metaChanged = !Equals(dataBinderFieldGo.Meta, newEntity?.Meta);
                            if (metaChanged) {
                                dataBinderFieldGo.Meta = newEntity?.Meta;
                                dataBinderFieldGo.Field = null;

                                if (dataBinderFieldGo.Meta != null && IsAssignableLocaleMeta(dataBinderFieldGo.Meta)) {
                                    dataBinderFieldGo.FieldIdString = "$locale";
                                    dataBinderFieldGo.FunctionCode = 0;
                                    dataBinderFieldGo.FunctionClass = null;
                                }
                            }

                            dataBinderFieldGo.Entity = newEntity;
                            EditorApplication.RepaintHierarchyWindow();
                            GUIUtility.ExitGUI();
                        }
                    ))) {
                        //clicked
                        if (BGEntityNavigation.OnNavigationButtonPressed(entity, BGEntityNavigation.EffectOrigin.Inspector)) return;
                        // Clicking opens the object chooser of the manager for the meta's concrete
                        // type; the chosen entity is stored and rebound at runtime.
                        BGMetaManagerA.GetManager(Meta.GetType()).ChoseObject(Meta, computedEntity => {
                            Undo.RecordObject(dataBinderFieldGo, "entity change");
                            dataBinderFieldGo.Entity = computedEntity;
                            BindIfRuntime(dataBinderFieldGo);
                            EditorApplication.RepaintHierarchyWindow();
                            GUIUtility.ExitGUI();
                        });
                    }
                });
            }

            //liveUpdate
            if (dataBinderFieldGo.Field is BGFieldCalcI) {
                // Calc fields get a notice instead of the toggle, so `LiveUpdate` cannot be
                // switched on for them here.
                BGEditorUtility.Label("LiveUpdate is not supported for calc field yet");
            } else {
                // The toggle is greyed out in play mode, so live update is only edited outside
                // play.
                using (BGUsingEditor.DisableGUI(Application.isPlaying)) {
                    BGEditorUtility.EditorToggle("Live Update", dataBinderFieldGo.LiveUpdate,
                        value => {
                            Undo.RecordObject(dataBinderFieldGo, "liveUpdate change");
                            dataBinderFieldGo.LiveUpdate = value;
                        });
                }
            }

            // Runs after all the navigation buttons above are drawn, so it handles an effect any
            // of them queued during this pass.
            BGEntityNavigation.ProcessEffect(BGEntityNavigation.EffectOrigin.Inspector);
        }


        /// <summary>
        /// The editor preference picks the chooser. The table mode returns a field path together
        /// with an optional conversion function; the list mode returns only a path and clears any
        /// function.
        /// </summary>
        private void ShowFieldChooser() {
            if (BGEditorPrefs.ShowFBConvertable) {
                var table = new BGFBFieldsTable(dataBinderFieldGo.Meta, dataBinderFieldGo.TargetType,
                    dataBinderFieldGo.FieldPath,
                    ShowConvertibleToggle
                );

                table.OnSelect = t => {
                    Undo.RecordObject(dataBinderFieldGo, "field change");

                    // Picking nothing clears both the field id and the function; otherwise the
                    // path is stored as ids, not names.
                    dataBinderFieldGo.FieldIdString = t == null ? null : t.field.PathAsIds;
                    dataBinderFieldGo.AssignFunction(t == null ? null : t.function);

                    table.Close();
                    BindIfRuntime(dataBinderFieldGo);
                    EditorApplication.RepaintHierarchyWindow();
                    GUIUtility.ExitGUI();
                };

                BGPopup.Popup("Choose a field", 600, DefaultListHeight, popup => {
                    // The window reference is refreshed on every popup GUI call, so
                    // `ShowConvertibleToggle` can close whichever chooser is open.
                    fieldPopup = popup;
                    table.Gui(popup);
                });
            } else {
                var listView = new BGFBFieldsList(dataBinderFieldGo.Meta, dataBinderFieldGo.TargetType,
                    dataBinderFieldGo.FieldPath) {
                    AdditionalGui = ShowConvertibleToggle
                };

                listView.OnSelect = t => {
                    Undo.RecordObject(dataBinderFieldGo, "field change");

                    dataBinderFieldGo.FieldIdString = t == null ? null : t.PathAsIds;
                    dataBinderFieldGo.AssignFunction(null);

                    listView.Close();
                    BindIfRuntime(dataBinderFieldGo);
                    EditorApplication.RepaintHierarchyWindow();
                    GUIUtility.ExitGUI();
                };

                BGPopup.Popup("Choose a field", 400, DefaultListHeight, popup => {
                    fieldPopup = popup;
                    listView.Gui(popup);
                });
            }
        }

        private void ShowConvertibleToggle() {
            BGEditorUtility.Toggle(new GUIContent("Show convertible fields",
                    "Include all fields, which can be converted to a target type." +
                    "Currently only toString function is supported, which can be used to convert any value to string" +
                    "Custom functions are also support, custom function should extend BGFBFuntion class"),
                BGEditorPrefs.ShowFBConvertable,
                b => {
                    BGEditorPrefs.ShowFBConvertable = b;
                    // Switching modes closes the open chooser and immediately opens the other
                    // kind, so the toggle's effect is visible at once.
                    if (fieldPopup != null) fieldPopup.Close();
                    ShowFieldChooser();
                });
        }

        protected override void InspectorTarget() {
            BGEditorUtility.WithLabel("Type", () => {
                var value = dataBinderFieldGo.TargetTypeString;
                var isSet = !string.IsNullOrEmpty(value);
                var content = isSet ? value : "[None]";
                var style = isSet ? BGStyle.Button : BGStyle.ButtonError;

                if (!GUILayout.Button(content, style)) return;
                var listView = new BGFBTypesList(Types, TargetType);
                listView.OnSelect = t => {
                    Undo.RecordObject(dataBinderFieldGo, "type change");

                    // A new type can make the chosen field incompatible, so the field is dropped
                    // and the base target data cleared as well.
                    dataBinderFieldGo.TargetType = t;
                    dataBinderFieldGo.Field = null;

                    ClearTarget();

                    listView.Close();
                    GUIUtility.ExitGUI();
                };
                BGPopup.Popup("Choose a type", 400, DefaultListHeight, popup => listView.Gui(popup));
            });
        }

        internal bool IsAssignableLocaleMeta(BGMetaEntity meta) =>
            BGLocalizationEditorUglyHacks.IsAssignableFrom(TargetType, meta);

        /// <summary>
        /// Starts the walk at level 0 with an empty relation path.
        /// </summary>
        public static void FillFields(
            BGMetaEntity meta,
            Type targetType,
            List<BGDBField.FieldPath> fieldList
        ) => GatherFields(meta, targetType, fieldList, 0, new List<BGFieldRelationSingle>());

        private static void GatherFields(
            BGMetaEntity meta,
            Type targetType,
            List<BGDBField.FieldPath> fieldList,
            int level,
            List<BGFieldRelationSingle> basePath
        ) {
            // Depth limit: levels 0, 1 and 2 are gathered. For example, with `A` related to `B`
            // related to `C`, fields of `C` are listed, but a further hop from `C` is not
            // followed.
            if (level >= 3) return;


            // The second lambda limits which fields are visited. Relation fields pass even when
            // they are not assignable, so the walk can go through them; they are added to the list
            // only if their own value type fits.
            meta.ForEachField(field => {
                // A null target type means every field qualifies. Otherwise the target type
                // must accept the field's value type, so the check reads
                // target.IsAssignableFrom(ValueType), not the other way round.
                if (targetType == null || IsAssignableFrom(targetType, field))
                    fieldList.Add(new BGDBField.FieldPath(field, basePath));


                // Each single relation recurses into its target meta with a fresh copy of the path
                // plus this relation, so sibling branches never share one list.
                switch (field) {
                    case BGFieldRelationSingle relationSingle: {
                        GatherFields(
                            relationSingle.To, targetType, fieldList, level + 1,
                            new List<BGFieldRelationSingle>(basePath) { relationSingle }
                        );
                    }
                        break;
                }
            }, field => targetType == null
                        || IsAssignableFrom(targetType, field)
                        || field is BGFieldRelationSingle);


            // Special fields are appended for every meta visited, at each depth, using the current
            // relation path.
            BGLocalizationEditorUglyHacks.DataBinderFillSpecialFields(meta, basePath, fieldList);
        }

        /// <summary>
        /// True when a value of the field's type can be stored in the target type; for example, a
        /// `string`-valued field fits an `object` target.
        /// </summary>
        private static bool IsAssignableFrom(Type targetType, BGField field) =>
            targetType.IsAssignableFrom(field.ValueType);
    }

    /// <summary>
    /// A popup list that cannot close its own window directly: `Close` only sets a flag, and the
    /// window is closed on the next `Gui` call it receives.
    /// </summary>
    abstract class BGFBCloseableList<T> : BGListView<T> {
        private bool closeRequested;

        protected BGFBCloseableList(string name, Func<List<T>> provider, T selected)
            : base(name, provider, selected) { }

        public void Close() => closeRequested = true;

        public void Gui(EditorWindow window) {
            if (closeRequested) {
                window.Close();
                return;
            }

            Gui();
        }
    }

    class BGFBFieldsList : BGFBCloseableList<BGDBField.FieldPath> {
        public Action AdditionalGui;

        /// <summary>
        /// Filter keeps paths whose display names contain the typed text, ignoring case.
        /// </summary>
        private readonly BGFBFilter<BGDBField.FieldPath> filter =
            new BGFBFilter<BGDBField.FieldPath>((type, s) => type.PathAsNames.IndexOf(s,
                    StringComparison.OrdinalIgnoreCase) !=
                -1);


        /// <summary>
        /// Lists every field path compatible with the target type, following single relations via
        /// `FillFields`.
        /// </summary>
        public BGFBFieldsList(BGMetaEntity meta, Type targetType, BGDBField.FieldPath selected)
            : base("Field", null, selected) {
            CustomNameProvider = FieldPathNameProvider;

            var fieldsList = new List<BGDBField.FieldPath>();

            BGEditorDataBinderFieldGo.FillFields(meta, targetType, fieldsList);

            // The full list is built once in the constructor; the provider only re-filters it on
            // each call.
            Provider = () => filter.DoFilter(fieldsList);

            Selected = selected;
            HeightProvider = () => BGEditorDataBinderFieldGo.DefaultListHeight;
        }

        /// <summary>
        /// Lists the meta's own fields with no relation prefix, optionally narrowed by the
        /// predicate.
        /// </summary>
        public BGFBFieldsList(BGMetaEntity meta, BGDBField.FieldPath selected,
            Predicate<BGField> fieldsFilter = null) : base("Field", null,
            selected) {
            CustomNameProvider = FieldPathNameProvider;

            var fieldsList = new List<BGDBField.FieldPath>();

            meta.ForEachField(field => fieldsList.Add(new BGDBField.FieldPath(field, null)), fieldsFilter);

            Provider = () => filter.DoFilter(fieldsList);

            Selected = selected;
            HeightProvider = () => BGEditorDataBinderFieldGo.DefaultListHeight;
        }

        private static string FieldPathNameProvider(BGDBField.FieldPath t) =>
            t != null ? t.PathAsNames : "None";

        public override void Gui() {
            using (BGUsingEditor.DisableGUI(Selected == null)) {
                // Clearing sets `Selected` to null; the button is disabled while nothing is
                // selected.
                if (GUILayout.Button("Clear value", BGStyle.Button)) Selected = null;
            }

            BGEditorUtility.Horizontal(() => {
                filter.Gui();

                // Optional extra controls drawn beside the filter, such as the convertible-fields
                // toggle.
                AdditionalGui?.Invoke();
            });
            base.Gui();
        }
    }
}
