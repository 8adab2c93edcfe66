/*
 * Supplies the shared editing widgets that coloring panes use for one BGColoringModelCell:
 * priority, enum-based colors, relation-based colors, a provider class name and a color graph.
 * Field choices are stored as id strings and resolved against the given meta on every GUI pass, so
 * a choice made in the popup shows on the next repaint. The enum and relation sub-panes are cached
 * between passes and rebuilt only when the settings object, the enum type or the related meta
 * changes. Changes that affect rendering call BGColoringWindow.InitAll so the renderers pick them
 * up.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGColoringCellPane : BGView
    {
        /// <summary>
        /// Kept only so the sub-panes can size themselves to the window's current height.
        /// </summary>
        private readonly BGColoringWindow window;

        /// <summary>
        /// Cached between GUI passes; ShowEnumGui replaces it when its model or enumType no longer
        /// match.
        /// </summary>
        private BGColoringEnumSplitPane enumSplitPane;
        /// <summary>
        /// Cached like enumSplitPane; replaced when its model or related meta id no longer match.
        /// </summary>
        private BGColoringRelationSplitPane relationSplitPane;

        protected BGColoringCellPane(BGColoringWindow window)
        {
            this.window = window;
        }

        protected static void ShowPriority(BGColoringModelCell settings)
        {
            using (BGUsingEditor.LabelWidth(80))
            {
                var priority = EditorGUILayout.IntField("Priority", settings.Priority, BGStyle.Editor_textField,
                    GUILayout.Width(140));
                // Only a real change is written, so InitAll does not run on every repaint.
                if (settings.Priority != priority)
                {
                    settings.Priority = priority;
                    BGColoringWindow.InitAll();
                }
            }
        }

        protected void ShowEnumGui(BGColoringModelCell settings, BGMetaEntity meta)
        {
            BGField enumField = null;
            BGId id;

            // A missing or unparseable id leaves enumField null, which shows as "[Not set]" below.
            if (BGId.TryParse(settings.EnumModelNotNull.EnumFieldId, out id))
            {
                enumField = meta.GetField(id);
            }


            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Enum field");
                // A non-enum field is still shown by name, but with the error style, so a field
                // whose type changed stays visible.
                if (GUILayout.Button(enumField == null ? "[Not set]" : enumField.Name,
                    enumField is BGFieldEnumI ? BGStyle.Button : BGStyle.ButtonError))
                {
                    BGColoringFieldChooser fieldChooser = null;
                    BGPopup.Popup("Choose a field",
                        240, 300,
                        popup =>
                        {
                            // The popup callback runs on each of its GUI passes; the captured
                            // chooser is built only on the first pass and reused afterwards.
                            if (fieldChooser == null)
                            {
                                fieldChooser = new BGColoringFieldChooser(meta,
                                        f => f is BGFieldEnumI)
                                    {
                                        HeightProvider = () => 300,
                                        OnSelect = f =>
                                        {
                                            // Stores the id as a string, or null when no field is
                                            // chosen; this is the form BGId.TryParse reads back at
                                            // the top of this method.
                                            settings.EnumModelNotNull.EnumFieldId =
                                                (f == null ? null : (object) f.Id)?.ToString();
                                            popup.Close();
                                        }
                                    }
                                    ;
                            }

                            fieldChooser.Gui();
                        });
                }

                GUILayout.FlexibleSpace();
            });

            if (enumField != null)
            {
                BGFieldEnumI enumFieldCast = enumField as BGFieldEnumI;
                if (enumFieldCast != null)
                {
                    // A new pane is needed when the cell or the enum type differs, because the
                    // list holds a snapshot of that enum's constants.
                    if (enumSplitPane == null || enumSplitPane.model != settings ||
                        enumSplitPane.enumType != enumFieldCast.EnumType
                    )
                    {
                        // The height getter reads the window on each call, so the pane follows
                        // resizes.
                        enumSplitPane = new BGColoringEnumSplitPane(settings, enumFieldCast.EnumType)
                        {
                            HeightGetter = () => window.position.height
                        };
                    }

                    enumSplitPane.Gui();
                }
                else
                {
                    BGEditorUtility.HelpBox("Field [" + enumField.Name + "] is not an enum field!", MessageType.Warning);
                }
            }
            else
            {
                BGEditorUtility.HelpBox("Enum field is not set!", MessageType.Warning);
            }
        }

        /// <summary>
        /// Mirrors ShowEnumGui, but for single relation fields and a pane built for the related
        /// meta.
        /// </summary>
        protected void ShowRelationGui(BGColoringModelCell settings, BGMetaEntity meta)
        {
            BGField relationField = null;
            BGId id;

            // Uses the same scheme as the enum field: a stored id string resolved against this
            // meta on every pass.
            if (BGId.TryParse(settings.RelationModelNotNull.RelationFieldId, out id))
            {
                relationField = meta.GetField(id);
            }


            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Relation field");
                if (GUILayout.Button(relationField == null ? "[Not set]" : relationField.Name,
                    relationField is BGFieldRelationSingle ? BGStyle.Button : BGStyle.ButtonError))
                {
                    BGColoringFieldChooser fieldChooser = null;
                    BGPopup.Popup("Choose a field",
                        240, 300,
                        popup =>
                        {
                            if (fieldChooser == null)
                            {
                                fieldChooser = new BGColoringFieldChooser(meta,
                                        f => f is BGFieldRelationSingle)
                                    {
                                        HeightProvider = () => 300,
                                        OnSelect = f =>
                                        {
                                            // Stores null or the chosen field's id string,
                                            // matching what BGId.TryParse expects above.
                                            settings.RelationModelNotNull.RelationFieldId =
                                                (f == null ? null : (object) f.Id)?.ToString();
                                            popup.Close();
                                        }
                                    }
                                    ;
                            }

                            fieldChooser.Gui();
                        });
                }

                GUILayout.FlexibleSpace();
            });

            if (relationField != null)
            {
                BGFieldRelationSingle relationFieldCast = relationField as BGFieldRelationSingle;
                if (relationFieldCast != null)
                {
                    // Compared by related meta id, so a relation retargeted to another table
                    // rebuilds the pane.
                    if (relationSplitPane == null || relationSplitPane.model != settings ||
                        relationSplitPane.meta.Id != relationFieldCast.RelatedMeta.Id
                    )
                    {
                        relationSplitPane = new BGColoringRelationSplitPane(settings, relationFieldCast.RelatedMeta)
                        {
                            HeightGetter = () => window.position.height
                        };
                    }

                    relationSplitPane.Gui();
                }
                else
                {
                    BGEditorUtility.HelpBox("Field [" + relationField.Name + "] is not a singleRelation field!",
                        MessageType.Warning);
                }
            }
            else
            {
                BGEditorUtility.HelpBox("Relation field is not set!", MessageType.Warning);
            }
        }

        /// <summary>
        /// Provider names a type by a string; the string is resolved here only for the status
        /// check, not when it is entered.
        /// </summary>
        protected void ShowProviderGui(BGColoringModelCell settings)
        {
            BGEditorUtility.Horizontal(() =>
            {
                using (BGUsingEditor.LabelWidth(100))
                {
                    // Every edit of the class name re-initializes the renderers right away.
                    BGEditorUtility.TextField("Provider class", settings.Provider, value =>
                    {
                        settings.Provider = value;
                        BGColoringWindow.InitAll();
                    });
                }

                // Check status only reports and changes no settings. It resolves the name with
                // BGUtil.GetType and tests whether the type implements BGCellColorProvider.
                if (BGEditorUtility.Button("Check status", 120))
                {
                    string content;
                    if (string.IsNullOrEmpty(settings.Provider))
                    {
                        content = "ERROR!" + Environment.NewLine + "1) Type is not set" + Environment.NewLine +
                                  "2) BGCellColorProvider interface is NOT implemented ";
                    }
                    else
                    {
                        Type type = BGUtil.GetType(settings.Provider);
                        if (type == null)
                        {
                            content = "ERROR!" + Environment.NewLine + "1) Type is not found" + Environment.NewLine +
                                      "2)BGCellColorProvider interface is NOT implemented ";
                        }
                        else if (typeof(BGCellColorProvider).IsAssignableFrom(type))
                        {
                            content = "OK!" + Environment.NewLine + "1) Type is found!" + Environment.NewLine +
                                      "2) BGCellColorProvider interface is IMPLEMENTED!";
                        }
                        else
                        {
                            content = "ERROR!" + Environment.NewLine + "1) Type is found!" + Environment.NewLine +
                                      "2) BGCellColorProvider interface is NOT implemented!";
                        }
                    }

                    BGEditorUtility.ShowInfo(content, true);
                }
            });
        }
        
        protected void ShowGraphGui(BGColoringModelCell settings)
        {
            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Graph", 80);
                if (BGEditorUtility.Button("Edit", 80))
                {
                    BGCalcGraph graph;
                    // A missing graph model or a blank stored string starts a new graph with the
                    // color type code; otherwise the stored JSON is loaded into an existing graph.
                    if (settings.GraphModel == null || string.IsNullOrWhiteSpace(settings.GraphModel.Graph))
                    {
                        graph = BGCalcGraph.NewGraph(BGCalcTypeCodeRegistry.Color);
                    }
                    else
                    {
                        graph = BGCalcGraph.ExistingGraph();
                        graph.FromJsonString(settings.GraphModel.Graph);
                    }

                    var context = new BGCalcGraphViewContext(graph, BGCalcTypeCodeRegistry.Color);

                    // The callback given to the graph window writes the graph back as JSON and
                    // re-initializes the renderers; nothing is stored unless it runs.
                    BGCalcWindow.OpenWindow(context,
                        () =>
                        {
                            settings.GraphModelNotNull.Graph = graph.ToJsonString();
                            BGColoringWindow.InitAll();
                        }
                    );
                }

                GUILayout.FlexibleSpace();
            });
        }
    }
}
