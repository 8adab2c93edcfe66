/*
 * Editor managers for coded fields, whose values come from a delegate class. Edit draws each cell
 * as a button showing the computed value, or the error text in red if computing it threw. Clicking
 * the button opens a popup that reports where the delegate comes from and edits a per-cell custom
 * delegate class name. GetEditSettings edits the field-level delegate name, and subclasses can add
 * settings through OnConfigEdit. AddHandlerCoded collects a delegate name in the add-field UI,
 * checks it against BGCodedFieldDelegateI<T1>, and then calls the subclass's NewField. The
 * concrete subclasses differ only in the field type NewField constructs, and the object manager
 * also edits a type constraint.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFieldManagerCodedA<T> : BGFieldManagerA
    {
        /// <summary>
        /// Implementations only construct the field; the created instance is not kept by this
        /// class.
        /// </summary>
        protected abstract void NewField(BGMetaEntity meta, string name, Type delegateType);

        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity,
            BGFieldViewContext fieldContext)
        {
            // Both casts assume the field stores BGFieldCodedValue per cell and implements
            // BGFieldCodedI; any other field type throws InvalidCastException here.
            BGStorable<BGFieldCodedValue> storable = (BGStorable<BGFieldCodedValue>) field;
            BGFieldCodedI codedField = (BGFieldCodedI) field;

            //value
            BGFieldCodedValue storedValue = storable.GetStoredValue(entity.Index);

            // Uses the NoValue styles when the cell has no stored value, and the LB variants when
            // this is not the last field.
            GUIStyle style = storedValue == null
                ? fieldContext.Last ? BGStyle.CellButtonNoValue : BGStyle.CellButtonNoValueLB
                : fieldContext.Last
                    ? BGStyle.CellButton
                    : BGStyle.CellButtonLB;
            object value = null;
            string error = null;
            try
            {
                // GetValue may run delegate code, so an exception is caught and its message shown
                // in red instead of breaking the editor.
                value = field.GetValue(entity.Index);
            }
            catch (Exception e)
            {
                style = new GUIStyle(style) {normal = {textColor = Color.red}};
                error = e.Message ?? "unknown error";
            }

            // The same text serves as label and tooltip; a null value shows as "[null]".
            string text = error ?? (value == null ? "[null]" : value.ToString());
            if (!GUILayout.Button(new GUIContent(text, text), style, fieldContext.Options)) return;

            context.SetLastEditRequestEntityId(entity.Id, field.Id);
            BGEditorUtility.ResetKeyboardControl();

            //init
            string customDelegate = storedValue == null ? "" : storedValue.DelegateClass ?? "";
            BGPopup.Popup("Edit",
                700, 80,
                popup =>
                {
                    BGEditorUtility.Horizontal(
                        () =>
                        {
                            string fieldInfo;
                            // Without a per-cell class name, the info reports the field-level
                            // delegate instance, or that there is none.
                            if (storedValue == null || string.IsNullOrEmpty(storedValue.DelegateClass))
                            {
                                fieldInfo = codedField.DelegateInstance == null
                                    ? "no delegate."
                                    : $"inherited from field [{codedField.DelegateInstance.GetType().FullName}]";
                            }
                            else
                            {
                                fieldInfo = "custom delegate";
                            }

                            BGEditorUtility.TextField("Delegate (read-only)", fieldInfo, (s) => { });
                        }
                    );

                    BGEditorUtility.TextField("Custom delegate", customDelegate, v =>
                    {
                        customDelegate = v;
                        // Clearing the text removes the cell's stored value entirely.
                        if (string.IsNullOrEmpty(v))
                        {
                            field.ClearValue(entity.Index);
                            return;
                        }

                        // Re-reads the stored value instead of using the one captured at click
                        // time, since earlier keystrokes in this popup may have cleared or created
                        // it.
                        BGFieldCodedValue storedValue2 = storable.GetStoredValue(entity.Index);
                        if (storedValue2 == null)
                        {
                            storedValue2 = new BGFieldCodedValue(field, entity);
                            storable.SetStoredValue(entity.Index, storedValue2);
                        }

                        // The class name is stored exactly as typed; unlike AddField, nothing
                        // resolves or validates it here.
                        storedValue2.DelegateClass = v;
                    });
                });
        }

        public override Action<BGField> GetEditSettings()
        {
            return field =>
            {
                // Assumes the field is a BGFieldCodedA with this manager's T; a mismatched field
                // throws InvalidCastException.
                BGFieldCodedA<T> typed = (BGFieldCodedA<T>) field;
                string delegateTypeName = typed.DelegateClass;
                BGPopup.Popup("Edit settings",
                    500, 80,
                    popup =>
                    {
                        BGEditorUtility.TextField("Delegate full type name", delegateTypeName, s =>
                        {
                            delegateTypeName = s;
                            // Every keystroke writes straight to the field's DelegateClass; no
                            // separate apply step exists.
                            typed.DelegateClass = delegateTypeName;
                        });
                        OnConfigEdit(typed);
                    });
            };
        }

        protected virtual void OnConfigEdit(BGFieldCodedA<T> typed)
        {
        }


        public override AddHandler GetAddHandler()
        {
            // Passes the subclass's NewField so the handler constructs the matching field type.
            return new AddHandlerCoded<T>(NewField);
        }

        internal class AddHandlerCoded<T1> : AddHandler
        {
            private readonly Action<BGMetaEntity, string, Type> newField;
            /// <summary>
            /// Kept across OnGui calls until AddField reads it.
            /// </summary>
            private string delegateTypeName;

            public AddHandlerCoded(Action<BGMetaEntity, string, Type> newField)
            {
                this.newField = newField;
            }

            public override void OnGui(BGMetaEntity meta, Type fieldType)
            {
                using (BGUsingEditor.LabelWidth(160))
                {
                    BGEditorUtility.TextField(
                        new GUIContent("Full delegate class name",
                            "Full delegate class name (including namespace)"),
                        delegateTypeName,
                        s => { delegateTypeName = s; });
                }
            }

            public override void AddField(BGMetaEntity meta, string name, Type fieldType)
            {
                // An empty name yields a null delegate type, so the field is created without a
                // delegate; otherwise the trimmed name is resolved.
                Type delegateType = string.IsNullOrEmpty(delegateTypeName) ? null : BGUtil.GetType(delegateTypeName.Trim());
                if (!string.IsNullOrEmpty(delegateTypeName))
                {
                    if (delegateType == null) throw new BGException("Can not find/load delegate type $", delegateTypeName);
                    // The type must implement the delegate interface for this manager's value
                    // type; for the int manager that is BGCodedFieldDelegateI<int>.
                    if (!typeof(BGCodedFieldDelegateI<T1>).IsAssignableFrom(delegateType))
                        throw new BGException("Delegate type $ can not be casted to BGCodedFieldDelegateI with $ generic parameter",
                            delegateTypeName, typeof(T1).FullName);
                }
                // Reached only when the name is empty or it resolved to a compatible type.
                newField(meta, name, delegateType);
            }
        }
    }

    public class BGFieldManagerCodedBool : BGFieldManagerCodedA<bool>
    {
        protected override void NewField(BGMetaEntity meta, string name, Type delegateType)
        {
            new BGFieldCodedBool(meta, name, delegateType);
        }
    }


    public class BGFieldManagerCodedFloat : BGFieldManagerCodedA<float>
    {
        protected override void NewField(BGMetaEntity meta, string name, Type delegateType)
        {
            new BGFieldCodedFloat(meta, name, delegateType);
        }
    }


    public class BGFieldManagerCodedInt : BGFieldManagerCodedA<int>
    {
        protected override void NewField(BGMetaEntity meta, string name, Type delegateType)
        {
            new BGFieldCodedInt(meta, name, delegateType);
        }
    }

    public class BGFieldManagerCodedObject : BGFieldManagerCodedA<object>
    {
        protected override void NewField(BGMetaEntity meta, string name, Type delegateType)
        {
            new BGFieldCodedObject(meta, name, delegateType);
        }

        protected override void OnConfigEdit(BGFieldCodedA<object> typed)
        {
            // Assumes every field edited by this manager is a BGFieldCodedObject.
            BGFieldCodedObject typedField = (BGFieldCodedObject) typed;
            // Stores the constraint string as typed, without checking that it names a real type.
            BGEditorUtility.TextField(
                new GUIContent("Type constraint",
                    "If you set type constraint- code generator will change the type of the field from object to this type"),
                typedField.ObjectType, v => { typedField.ObjectType = v; });
        }
    }


    public class BGFieldManagerCodedString : BGFieldManagerCodedA<string>
    {
        protected override void NewField(BGMetaEntity meta, string name, Type delegateType)
        {
            new BGFieldCodedString(meta, name, delegateType);
        }
    }
}
