/*
 * Draws the Unity inspector for BGDataBinderComponentsGo, a binder that writes a database value
 * into one field or property of a component class. The Target tab takes the component class as
 * text and, once it resolves, offers a sorted reflection list of that type's instance fields and
 * properties; include and exclude tags are plain text. The Source tab chooses between a database
 * cell (meta, field, entity), a text template and a calculation graph through a button group kept
 * in step with the binder's SourceType. Each edit made here records an Undo step on the binder
 * before changing it. Opening the graph editor subscribes SaveGraph to the graph's change event so
 * edits are written back as bytes, and OnDisable detaches it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [CustomEditor(typeof(BGDataBinderComponentsGo))]
    public class BGEditorDataBinderComponentsGo : BGEditorDataBinderGoA
    {
        /// <summary>
        /// Result types offered in the graph popup. Their order matters: GraphGui maps the stored
        /// GraphTypeCode to a popup index by fixed positions in this array and writes back
        /// TypeOptions[value].TypeCode, so reordering entries would show and store the wrong type.
        /// </summary>
        public static readonly BGCalcTypeCode[] TypeOptions =
        {
            BGCalcTypeCodeRegistry.String,
            BGCalcTypeCodeRegistry.Bool,
            BGCalcTypeCodeRegistry.Int,
            BGCalcTypeCodeRegistry.Float,
            BGCalcTypeCodeRegistry.Object
        };

        /// <summary>
        /// Built lazily on the first Source tab draw and dropped in OnDisable; its callback copies
        /// the selected index back into Binder.SourceType.
        /// </summary>
        private BGButtonGroup sourceButtonGroup;

        /// <summary>
        /// Casts the base editor's dataBinderGo to the concrete binder; every read and write in
        /// this editor goes through this cast.
        /// </summary>
        private BGDataBinderComponentsGo Binder => (BGDataBinderComponentsGo) dataBinderGo;

        protected override void OnEnableInternal()
        {
        }

        /// <summary>
        /// Detaches SaveGraph so a disabled editor no longer receives change events from the graph,
        /// and drops the button group so it is rebuilt on the next enable.
        /// </summary>
        protected override void OnDisable()
        {
            sourceButtonGroup = null;
            var graph = Binder.Graph;
            if (graph != null) graph.OnAnyChange -= SaveGraph;
        }


        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();

            BGEditorUtility.UniformStyle(() =>
            {
                BGEditorUtility.TabPanel("Target", () =>
                {
                    BGEditorUtility.TextField("Component class", Binder.TargetComponentClassName,
                        v =>
                        {
                            Undo.RecordObject(Binder, "Component class change");
                            Binder.TargetComponentClassName = v;
                        });
                    // The field picker appears only once the class name resolves to a type;
                    // otherwise the red label tells an empty name apart from a name that does not
                    // resolve.
                    if (Binder.TargetComponentType == null)
                        EditorGUILayout.LabelField("Field",
                            string.IsNullOrEmpty(Binder.TargetComponentClassName)
                                ? "Select component class first"
                                : "Component class can not be found",
                            BGStyle.RedText);
                    else
                        BGEditorUtility.WithLabel("Field/Property", () =>
                        {
                            var name = Binder.TargetFieldName;
                            // A name that does not resolve on the component type is marked
                            // invalid; a null name is shown as "[None]".
                            var error = Binder.TargetField == null;
                            if (GUILayout.Button(error ? new GUIContent(name ?? "[None]") : new GUIContent(name, name),
                                error ? BGStyle.CellButtonInvalid : BGStyle.Button))
                            {
                                // The option list is rebuilt on every click, so it always reflects
                                // the component type currently resolved.
                                var targets = new Targets(Binder.TargetComponentType);
                                targets.ShowAsDropDownMenu(option =>
                                {
                                    Undo.RecordObject(Binder, "target change");
                                    if (option == null)
                                        Binder.TargetFieldName = null;
                                    else
                                        Binder.TargetFieldName = option.Name;
                                });
                            }
                        });

                    BGEditorUtility.TextField("Include tag", Binder.IncludeTag, v =>
                    {
                        Undo.RecordObject(Binder, "Include tag change");
                        Binder.IncludeTag = v;
                    });
                    BGEditorUtility.TextField("Exclude tag", Binder.ExcludeTag, v =>
                    {
                        Undo.RecordObject(Binder, "Exclude tag change");
                        Binder.ExcludeTag = v;
                    });
                });
                BGEditorUtility.TabPanel("Source", () =>
                {
                    SourceMethod(true);

                    // The cast in the callback and the assignment below assume the enum's
                    // underlying values match the button positions 0, 1 and 2 (Field, Template,
                    // Graph). The label is 90 wide and each button 70.
                    if (sourceButtonGroup == null)
                        sourceButtonGroup = new BGButtonGroup(new GUIContent("Source type"), 90,
                            new[]
                            {
                                new GUIContent("Field", "Cell value"), new GUIContent("Template", "Template value"),
                                new GUIContent("Graph", "Graph value")
                            },
                            new[] {70, 70, 70},
                            () =>
                            {
                                Undo.RecordObject(Binder, "Source type change");
                                Binder.SourceType = (BGDataBinderComponentsGo.DataBinderComponentsSourceType)
                                    sourceButtonGroup.Current;
                            });

                    // Re-synced from the binder on every draw so Undo or other changes to
                    // SourceType show up in the buttons.
                    sourceButtonGroup.Current = (int) Binder.SourceType;
                    sourceButtonGroup.Gui();

                    switch (Binder.SourceType)
                    {
                        case BGDataBinderComponentsGo.DataBinderComponentsSourceType.Field:
                            FieldGui();
                            break;
                        case BGDataBinderComponentsGo.DataBinderComponentsSourceType.Template:
                            TemplateGui();
                            break;
                        case BGDataBinderComponentsGo.DataBinderComponentsSourceType.Graph:
                            GraphGui();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(Binder.SourceType));
                    }

                    // Live Update can only be toggled outside play mode.
                    using (BGUsingEditor.DisableGUI(Application.isPlaying))
                    {
                        BGEditorUtility.EditorToggle("Live Update", Binder.LiveUpdate,
                            value =>
                            {
                                Undo.RecordObject(Binder, "liveUpdate change");
                                Binder.LiveUpdate = value;
                            });
                    }
                });
                IgnoreErrors();
            });
        }

        /// <summary>
        /// Chains three pickers: a meta, then a field path inside that meta, then an entity of that
        /// meta. Changing the meta clears the dependent choices. With no metas in the repository
        /// only a help box is shown.
        /// </summary>
        private void FieldGui()
        {
            if (BGRepo.I.CountMeta == 0)
            {
                BGEditorUtility.HelpBox("There is no meta in your database");
                return;
            }

            BGEditorUtility.WithLabel("Meta", () =>
            {
                var meta = Binder.Meta;
                var found = meta != null;
                if (GUILayout.Button(found ? meta.Name : "[None]", found ? BGStyle.Button : BGStyle.ButtonError))
                {
                    // If the navigation helper handles the click, no picker is opened.
                    if (BGEntityNavigation.OnNavigationButtonPressed(meta)) return;
                    var listView = new BGFBMetasList(meta);

                    // Entity and field belong to the old meta, so both are cleared before the new
                    // meta is set; for a single-value localization meta the field id is preset to
                    // "$locale". ExitGUI then ends the current IMGUI pass, because the state
                    // changed mid-draw.
                    listView.OnSelect = newMeta =>
                    {
                        Undo.RecordObject(Binder, "meta change");
                        Binder.Entity = null;
                        Binder.Field = null;
                        Binder.Meta = newMeta;
                        listView.Close();

                        //handle localization
                        if (newMeta != null && BGLocalizationEditorUglyHacks.IsLocalizationSingleValue(newMeta))
                            Binder.FieldIdString = "$locale";
                        GUIUtility.ExitGUI();
                    };
                    BGPopup.Popup("Choose a meta", 400, 500, popup => { listView.Gui(popup); });
                }
            });

            if (Binder.Meta == null)
            {
                EditorGUILayout.LabelField("Field", "Select meta first", BGStyle.RedText);
            }
            else
            {
                BGEditorUtility.WithLabel("Field", () =>
                {
                    // The button shows the path as names, while a selection stores it as ids;
                    // choosing null clears the field.
                    var fieldPath = Binder.FieldPath;
                    var found = fieldPath != null;
                    if (GUILayout.Button(found ? fieldPath.PathAsNames : "[None]",
                        found ? BGStyle.Button : BGStyle.ButtonError))
                    {
                        var listView = new BGFBFieldsList(Binder.Meta, null, fieldPath);
                        listView.OnSelect = f =>
                        {
                            Undo.RecordObject(Binder, "field change");
                            Binder.FieldIdString = f?.PathAsIds;
                            listView.Close();
                            GUIUtility.ExitGUI();
                        };
                        BGPopup.Popup("Choose a field", 400, 500, popup => { listView.Gui(popup); });
                    }
                });
            }


            // With no meta selected, the entity row becomes a drop target: dropping an entity sets
            // both its meta and the entity, then the method returns before the normal entity
            // picker.
            if (Binder.Meta == null)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    EditorGUILayout.LabelField(
                        new GUIContent("Entity", "Click or drag to choose. You can drag ID value from main database window to this parameter to select an entity"),
                        new GUIContent("<color=red>Select meta first</color> (OR DRAG HERE)", "Click and drag the button under ID column of main window here to assign entity"),
                        new GUIStyle(BGStyle.Editor_label) {richText = true});
                    BGEntityDragNDrop.DragArea(GUILayoutUtility.GetLastRect(), newEntity =>
                    {
                        Undo.RecordObject(Binder, "entity change");
                        Binder.Meta = newEntity.Meta;
                        Binder.Entity = newEntity;

                        //handle localization
                        if (BGLocalizationEditorUglyHacks.IsLocalizationSingleValue(newEntity.Meta))
                            Binder.FieldIdString = "$locale";
                    });
                });
                return;
            }

            BGEditorUtility.Horizontal(() =>
            {
                var label = "None";
                // An empty id, or an id not found in the current meta, leaves the label "None" and
                // the button flagged as not found.
                var id = BGId.Parse(Binder.EntityIdString);
                BGEntity entity = null;
                if (!id.IsEmpty)
                {
                    entity = Binder.Meta.GetEntity(id);
                    if (entity != null) label = BGEditorUtility.GetEntityName(entity);
                }

                BGEditorUtility.Label("Entity", (int) EditorGUIUtility.labelWidth);
                if (BGEntityDragNDrop.Button(new BGEntityDragNDrop.BGButtonContext(label, entity != null,
                    newEntity =>
                    {
                        Undo.RecordObject(Binder, "entity change");
                        // A dropped entity from another meta switches the meta and clears the
                        // field; dropping null while a meta is set also counts as a change and
                        // sets the meta to null.
                        var newMeta = !Equals(Binder.Meta, newEntity?.Meta);
                        if (newMeta)
                        {
                            Binder.Meta = newEntity?.Meta;
                            Binder.Field = null;

                            //handle localization
                            if (Binder.Meta != null && BGLocalizationEditorUglyHacks.IsLocalizationSingleValue(Binder.Meta))
                                Binder.FieldIdString = "$locale";
                        }

                        Binder.Entity = newEntity;
                        GUIUtility.ExitGUI();
                    })
                ))
                {
                    // A plain click opens the chooser of the manager registered for this meta's
                    // type; that chooser only replaces the entity.
                    if (BGEntityNavigation.OnNavigationButtonPressed(entity)) return;
                    BGMetaManagerA.GetManager(Binder.Meta.GetType()).ChoseObject(Binder.Meta,
                        newEntity =>
                        {
                            Undo.RecordObject(Binder, "entity change");
                            Binder.Entity = newEntity;
                            GUIUtility.ExitGUI();
                        });
                }
            });
        }

        /// <summary>
        /// Draws a result-type popup and an Edit button that opens the graph window for the
        /// binder's graph.
        /// </summary>
        private void GraphGui()
        {
            //calculate type of result
            BGEditorUtility.Horizontal(() =>
            {
                GUILayout.Label("Graph result type", BGStyle.Editor_label,
                    GUILayout.Width(EditorGUIUtility.labelWidth));
                int current;
                // Maps the stored code to a popup position: 3 to 0, 2 to 1, 4 to 2, 5 to 3, and
                // any other code to 4, the last entry. For example, code 4 selects the third
                // option.
                switch (Binder.GraphTypeCode)
                {
                    case 3:
                        current = 0;
                        break;
                    case 2:
                        current = 1;
                        break;
                    case 4:
                        current = 2;
                        break;
                    case 5:
                        current = 3;
                        break;
                    default:
                        current = 4;
                        break;
                }

                var value = EditorGUILayout.Popup(current, TypeOptions.Select(t => t.Name).ToArray(),
                    BGStyle.Editor_MiniPopup);
                // The new type is stored only if a graph exists and the user confirms
                // ConfirmSetResultRemoval; with no graph, or on refusal, the popup change is
                // dropped and the old selection is redrawn.
                if (current != value)
                {
                    var graph = Binder.Graph;
                    if (graph != null)
                    {
                        if (!BGEditorDataBinderGraphGo.ConfirmSetResultRemoval(graph, Binder)) return;
                        Undo.RecordObject(Binder, "type change");
                        Binder.GraphTypeCode = TypeOptions[value].TypeCode;
                    }
                }
            });


            //show/edit graph
            BGEditorUtility.Horizontal(() =>
            {
                GUILayout.Label("Graph", BGStyle.Editor_label,
                    GUILayout.Width(EditorGUIUtility.labelWidth));
                if (!GUILayout.Button("Edit", BGStyle.Button)) return;

                var graph = Binder.Graph;
                if (graph != null)
                {
                    // Removing before adding keeps SaveGraph subscribed exactly once, however
                    // often Edit is clicked.
                    graph.OnAnyChange -= SaveGraph;
                    graph.OnAnyChange += SaveGraph;
                }

                // The graph is passed as a lambda so the window always reads the binder's current
                // graph rather than a captured instance.
                BGCalcWindow.OpenWindow(new BGCalcGraphViewContext(() => Binder.Graph,
                    BGCalcTypeCodeRegistry.Get(Binder.GraphTypeCode), BGCalcGraphTypeEnum.MetaField));
            });
        }
        /// <summary>
        /// Serializes the whole graph into GraphContent after every change, recording Undo first so
        /// the change can be reverted.
        /// </summary>
        private void SaveGraph()
        {
            if(Binder == null)return;//if we are destroying object then dont save graph

            Undo.RecordObject(Binder, "Before changing graph");
            Binder.GraphContent = Binder.Graph.ToBytes();
        }
        /// <summary>
        /// Writes the template only when the text actually changed; in play mode with Live Update
        /// on it rebinds at once. ExitGUI then ends the pass after the change.
        /// </summary>
        private void TemplateGui()
        {
            var value = EditorGUILayout.TextArea(Binder.Template, BGStyle.Editor_textArea, GUILayout.MinHeight(44));
            if (value != Binder.Template)
            {
                Undo.RecordObject(Binder, "template change");
                Binder.Template = value;
                if (Binder.LiveUpdate && EditorApplication.isPlaying)
                    Binder.Bind();
                GUIUtility.ExitGUI();
            }
        }

        /// <summary>
        /// Collects the public and non-public instance fields and properties of the given type as
        /// options, flagged by kind and sorted by name.
        /// </summary>
        internal class Targets
        {
            private readonly List<Option> options = new List<Option>();

            public Targets(Type type)
            {
                var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                var fields = type.GetFields(flags);
                foreach (var fieldInfo in fields) options.Add(new Option(fieldInfo.Name, false));
                var properties = type.GetProperties(flags);
                foreach (var info in properties) options.Add(new Option(info.Name, true));

                options.Sort();
            }

            internal void ShowAsDropDownMenu(Action<Option> action)
            {
                var m = new GenericMenu();
                for (var i = 0; i < options.Count; i++)
                {
                    var option = options[i];
                    // Each entry is labelled with its kind; the Option travels as menu user data
                    // and is cast back before the callback is invoked.
                    m.AddItem(new GUIContent(option.Name + " [" + (option.IsProperty ? "property" : "field") + "]"),
                        false, data => { action((Option) data); }, option);
                }

                m.ShowAsContext();
            }

            internal class Option : IComparable<Option>
            {
                public Option(string name, bool isProperty)
                {
                    Name = name;
                    IsProperty = isProperty;
                }

                public string Name { get; }

                public bool IsProperty { get; }

                /// <summary>
                /// Ordinal comparison orders by character codes, so uppercase names sort before
                /// lowercase: "Zeta" comes before "alpha".
                /// </summary>
                public int CompareTo(Option other)
                {
                    return string.CompareOrdinal(Name, other.Name);
                }
            }
        }
    }
}
