/*
 * Generic inspector for binders that write one value into a single field or property. It draws a
 * Target tab for picking that member, a Source tab for bind timing plus subclass source settings,
 * and a Result tab that shows either the binder's error or the result with bind buttons. Member
 * choices come from a BGEditorDataBinderTargets list rebuilt each time the selector is clicked.
 * The chosen option's path, component, field name and property flag are copied onto the binder.
 * Subclasses supply TargetType and the three tab bodies, while this class records undo around
 * target changes and binding.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Base class for Single result data binders
    /// All common stuff is here.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BGEditorDataBinderSingleGoA<T> : BGEditorDataBinderGoA where T : BGDBA, new()
    {
        /// <summary>
        /// Target cast to BGDataBinderSingleGoA
        /// </summary>
        protected BGDataBinderSingleGoA<T> dataBinderSingleGo;

        /// <summary>
        /// Target field type; ie if you select SpriteRenderer.sprite, it will return typeof(Sprite)
        /// </summary>
        protected abstract Type TargetType { get; }

        /// <summary>
        /// Method for drawing result tab
        /// </summary>
        protected abstract void InspectorResult();

        /// <summary>
        /// Method for drawing source tab
        /// </summary>
        protected abstract void InspectorSource();

        /// <summary>
        /// Method for drawing Target tab
        /// </summary>
        protected abstract void InspectorTarget();


        /// <summary>
        /// Setup dataBinderSingleGo
        /// </summary>
        protected override void OnEnableInternal()
        {
            // Runs once from the base OnInspectorGUI, so this cast is done before any tab below
            // reads dataBinderSingleGo.
            dataBinderSingleGo = (BGDataBinderSingleGoA<T>) target;
        }

        #region Gui

        public override void OnInspectorGUI()
        {
            // Must come first: on the first pass it triggers OnEnableInternal, which sets
            // dataBinderSingleGo.
            base.OnInspectorGUI();

            BGEditorUtility.UniformStyle(() =>
            {
                BGEditorUtility.TabPanel("Target", () =>
                {
                    InspectorTarget();

                    //include private switch; you need it to be able to include private properties/fields
                    BGEditorUtility.EditorToggle("includePrivate", dataBinderSingleGo.IncludePrivate, b =>
                    {
                        Undo.RecordObject(dataBinderSingleGo, "includePrivate change");
                        dataBinderSingleGo.IncludePrivate = b;
                        //If target field was private and not eligible any more, reset it 
                        var field = dataBinderSingleGo.TargetAsMember;
                        if (field == null) ClearTarget();
                    });


                    //target (field/property) selector
                    if (TargetType == null) EditorGUILayout.LabelField("Field", "Select target type first", BGStyle.RedText);
                    else BGEditorUtility.WithLabel("Field/Property", () =>
                    {
                        // Reached only when TargetType is set; without it there is nothing to
                        // filter members by, and a red hint is drawn instead of this selector.
                        var member = dataBinderSingleGo.TargetAsMember;
                        var label = dataBinderSingleGo.TargetAsString;
                        var none = member == null;
                        // Uses the invalid style when no member resolves, and the label falls back
                        // to "[None]" only when TargetAsString is null. Returns unless the button
                        // was clicked this frame.
                        if (!GUILayout.Button(none ? new GUIContent(label ?? "[None]") : new GUIContent(label, label), none ? BGStyle.CellButtonInvalid : BGStyle.Button)) return;
                        var list = new BGEditorDataBinderTargets();
                        // Passing the current component, field and path lets the list mark the
                        // existing selection in the menu.
                        list.Update(((Component) dataBinderSingleGo).gameObject, TargetType, dataBinderSingleGo.IncludePrivate, dataBinderSingleGo.TargetComponent, dataBinderSingleGo.TargetFieldName, dataBinderSingleGo.Path);
                        list.ShowAsDropDownMenu(option =>
                        {
                            // Undo is recorded before any field changes, so one undo step restores
                            // the whole previous target.
                            Undo.RecordObject(dataBinderSingleGo, "target change");
                            // null comes from the "[None]" menu entry.
                            if (option == null) ClearTarget();
                            else
                            {
                                dataBinderSingleGo.Path = option.Path;
                                dataBinderSingleGo.TargetComponent = option.Component;
                                dataBinderSingleGo.TargetFieldName = option.Field;
                                dataBinderSingleGo.IsTargetProperty = option.IsProperty;
                            }
                        });
                    });
                }
                );


                BGEditorUtility.TabPanel("Source", () =>
                {
                    SourceMethod();
                    InspectorSource();
                }
                );

                BGEditorUtility.TabPanel("Result", () =>
                {
                    // With an error, only the message is shown; the result preview and bind
                    // buttons are skipped.
                    var error = dataBinderSingleGo.Error;
                    if (error != null)
                    {
                        BGEditorUtility.HelpBox(error, MessageType.Error);
                        return;
                    }

                    InspectorResult();

                    BindButtons();
                }
                );

                IgnoreErrors();
            }
            );
        }

        #endregion

        /// <summary>
        /// Reset target path to binder
        /// </summary>
        protected void ClearTarget()
        {
            // Path becomes an empty list rather than null; TargetOption and the target list treat
            // null and empty paths alike.
            dataBinderSingleGo.Path = new List<BGDataBinderGoA.PathItem>();
            dataBinderSingleGo.TargetComponent = null;
            dataBinderSingleGo.TargetFieldName = null;
            dataBinderSingleGo.IsTargetProperty = false;
        }


        protected override void BeforeBind()
        {
            // Skipped on error, which BindButtons also uses to disable the button. Otherwise the
            // target component is recorded because Bind writes into it.
            if (dataBinderSingleGo.Error != null) return;
            Undo.RecordObject(dataBinderSingleGo.TargetComponent, "before binding");
        }

        protected override void BeforeReverseBind()
        {
            // Records the binder itself rather than the target component; skipped on error like
            // BeforeBind.
            if (dataBinderSingleGo.Error != null) return;
            Undo.RecordObject(dataBinderSingleGo, "before reverse binding");
        }
    }
}
