/*
 * Shared inspector logic for data binder components. OnEnable casts the inspected target and
 * builds the Start/Awake/Manual button group. The first OnInspectorGUI pass after enabling runs
 * the subclass hook OnEnableInternal once, guarded by a flag that OnDisable clears. The static
 * Change overloads wrap serialized edits in an Undo record followed by ApplyModifiedProperties,
 * and both the button group and the ignore-errors toggle write through them. Subclasses draw their
 * tabs with SourceMethod, IgnoreErrors and BindButtons, and can override BeforeBind and
 * BeforeReverseBind to record undo state before the binder runs.
 */
using System;
using System.Reflection;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Base class for data Binder editor.
    /// Contains common gui methods.
    /// </summary>
    public abstract class BGEditorDataBinderGoA : UnityEditor.Editor
    {
        /// <summary>
        /// Inspected binder, set in OnEnable; every GUI helper here reads it, so none of them may
        /// run before OnEnable.
        /// </summary>
        protected BGDataBinderGoA dataBinderGo;
        /// <summary>
        /// True once OnEnableInternal has run for the current enable cycle; OnDisable resets it so
        /// the next enable runs the hook again.
        /// </summary>
        private bool inited;
        private BGButtonGroup sourceButtonGroup;

        /// <summary>
        /// Fire onEnable
        /// </summary>
        protected abstract void OnEnableInternal();

        public void OnEnable()
        {
            dataBinderGo = (BGDataBinderGoA) target;

            // The button order Start, Awake, Manual must match the order of SourceMethodEnum,
            // because the selected index is written straight into enumValueIndex and is read back
            // by casting SourceMethod to int.
            sourceButtonGroup = new BGButtonGroup(
                new GUIContent("Bind on")
                , 50
                , new[] {new GUIContent("Start", "Binding will be called from Start method"), new GUIContent("Awake", "Binding will be called from Awake method"), new GUIContent("Manual", "Binding will not be called. You need to execute it from your script using Bind method")}
                , new[] {60, 60, 60}
                , () =>
                {
                    Change(serializedObject, "sourceMethod", property =>
                    {
                        property.enumValueIndex = sourceButtonGroup.Current;
                    }
                    );
                    // Ends the current GUI pass right after the serialized change, so the rest of
                    // this frame's layout is not drawn against the old state.
                    GUIUtility.ExitGUI();
                }
            ) {Current =  (int)dataBinderGo.SourceMethod};
        }

        public override void OnInspectorGUI()
        {
            // Subclasses call this first, so OnEnableInternal has run once before they touch their
            // own fields.
            if (inited) return;
            inited = true;

            OnEnableInternal();
        }

        /// <summary>
        /// Records undo on the target object once and resolves the named properties in order, so
        /// list[i] belongs to names[i]. It then lets the action edit them and applies all edits in
        /// one step.
        /// </summary>
        public static void Change(SerializedObject serializedObject, string[] names, Action<SerializedProperty[]> action)
        {
            Undo.RecordObject(serializedObject.targetObject, "entity changed");
            var list = new SerializedProperty[names.Length];
            for (var i = 0; i < names.Length; i++)
            {
                list[i] = serializedObject.FindProperty(names[i]);
            }

            action(list);
            serializedObject.ApplyModifiedProperties();
        }

        /// <summary>
        /// With nested set to true, this call neither records undo nor applies, so an enclosing
        /// Change on the same object can do both once around several edits.
        /// </summary>
        public static void Change(SerializedObject serializedObject, string name, Action<SerializedProperty> action, bool nested = false)
        {
            if (!nested) Undo.RecordObject(serializedObject.targetObject, "entity changed");
            var property = serializedObject.FindProperty(name);
            action(property);
            if (!nested) serializedObject.ApplyModifiedProperties();
        }


        /// <summary>
        /// Same pattern for a property already in hand: the action edits it, then the owning
        /// serialized object is applied.
        /// </summary>
        public static void Change(SerializedProperty property, Action action)
        {
            Undo.RecordObject(property.serializedObject.targetObject, "entity changed");
            action();
            property.serializedObject.ApplyModifiedProperties();
        }


        protected void SourceMethod(bool showManualWarning =true)
        {
            sourceButtonGroup.Gui();
            if (showManualWarning) ShowSourceManualWarning();
        }


        /// <summary>
        /// Binds only in play mode and only when the binder reports no error; otherwise it does
        /// nothing.
        /// </summary>
        protected static void BindIfRuntime(BGDataBinderGoA binder)
        {
            if (!Application.isPlaying) return;

            if (binder.Error != null) return;

            binder.Bind();
        }

        protected void ShowSourceManualWarning()
        {
            if (dataBinderGo.SourceMethod == BGDataBinderGoA.SourceMethodEnum.Manual) BGEditorUtility.HelpBox("You choose manual binding, meaning binding will not be applied automatically", MessageType.Warning);
        }


        protected void IgnoreErrors()
        {
            BGEditorUtility.EditorToggle(new GUIContent("Ignore errors", "If you toggle it on, errors for this binder will be ignored, otherwise they will be printed to a console as exceptions")
                , dataBinderGo.IgnoreErrors, b =>
                {
                    Change(serializedObject, "ignoreErrors", property =>
                    {
                        property.boolValue = b;
                    }
                    );
                    GUIUtility.ExitGUI();
                });

        }

        protected void BindButtons()
        {
            // The whole row is disabled while the binder reports an error, so none of the three
            // buttons can be pressed then.
            using (BGUsingEditor.DisableGUI(dataBinderGo.Error != null))
                BGEditorUtility.Horizontal(() =>
                {
                    if (BGEditorUtility.Button("Bind"))
                    {
                        // The hook runs before Bind so subclasses can record undo state for
                        // whatever Bind is about to change.
                        BeforeBind();
                        dataBinderGo.Bind();

                        // Marks the binder dirty and repaints scene views so the newly bound
                        // values are shown and saved.
                        EditorUtility.SetDirty(dataBinderGo);
                        SceneView.RepaintAll();
                    }

                    using (BGUsingEditor.DisableGUI(!dataBinderGo.SupportReverseBinding))
                    {
                        if (BGEditorUtility.Button("Reverse Bind"))
                        {
                            BeforeReverseBind();
                            dataBinderGo.ReverseBind();
                        }
                    }

                    if (BGEditorUtility.Button("Save database"))
                    {
                        BGEditorEntityGoDefault.Save();
                    }
                }
            );
        }

        protected virtual void BeforeBind()
        {
        }

        protected virtual void BeforeReverseBind()
        {
        }

        public void PropertyField(string name)
        {
            EditorGUILayout.PropertyField(Find(name));
        }

        public SerializedProperty Find(string name)
        {
            return serializedObject.FindProperty(name);
        }

        /// <summary>
        /// Clearing the flag makes the next OnInspectorGUI after re-enabling run OnEnableInternal
        /// again.
        /// </summary>
        protected virtual void OnDisable()
        {
            inited = false;
        }
    }
}
