/*
 * Builds a UI Toolkit control for editing a calculation value, choosing the control by the runtime
 * type of the type code object. Numbers, strings and BGIds become a button that opens a small
 * drop-down window holding the real input field. Entities, metas, fields and cells open chooser
 * dialogs. Vectors open an IMGUI popup, enums and sources open a context menu, and colors are
 * edited inline. New values reach the caller only through the setter callback. The initial value
 * is cast directly, so it must match the type code or be null.
 */
using System;
using System.Globalization;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEditor.UIElements;
using UnityEngine;
using UnityEngine.UIElements;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcTypeCodeControlFactory
    {
        /// <summary>
        /// A null value starts the control at a default: false, "", 0, a zero vector, Color.clear,
        /// or the "[select]" text for choosers. The delayed flag is passed on only by the byte
        /// case.
        /// </summary>
        public static VisualElement Create(BGCalcTypeCode typeCode, object value, Action<object> setter,
            bool delayed = false)
        {
            switch (typeCode)
            {
                case BGCalcTypeCodeBool _:
                    // Null becomes false, and any other value must be a boxed bool or the cast
                    // throws.
                    var b = value != null && (bool) value;
                    return CreateButton<bool>(b.ToString(), new Toggle {value = b}, (i) => setter(i));

                case BGCalcTypeCodeString _:
                    var s = value == null ? "" : (string) value;
                    var button = CreateButton<string>(s.ToString(), new TextField {value = s}, (i) => setter(i));
                    // The minimum size keeps the button clickable when its text is the empty
                    // string.
                    button.style.minWidth = 16;
                    button.style.minHeight = 18;
                    return button;

                case BGCalcTypeCodeInt _:
                    var i2 = value == null ? 0 : (int) value;
                    return CreateButton<int>(i2.ToString(), new IntegerField {value = i2}, (i) => setter(i));

                case BGCalcTypeCodeFloat _:
                    // The initial text uses the invariant culture, so 1.5 is shown as "1.5"
                    // whatever the editor locale is.
                    var i3 = value == null ? 0 : (float) value;
                    return CreateButton<float>(i3.ToString(CultureInfo.InvariantCulture), new FloatField {value = i3},
                        (i) => setter(i));

                case BGCalcTypeCodeBGId _:
                    var i4 = value == null ? "" : value.ToString();
                    // The validator makes CreateButton ignore text that BGId.TryParse rejects, so
                    // neither the setter nor the button text changes for it.
                    var button2 = CreateButton<string>(i4.ToString(), new TextField {value = i4}, (i) => setter(i),
                        f => BGId.TryParse(f, out _));
                    button2.style.minWidth = 16;
                    button2.style.minHeight = 18;
                    return button2;

                case BGCalcTypeCodeEnum _:
                    // The enum type can be null here, so an error label is returned in place of a
                    // control.
                    var enumType = (typeCode as BGCalcTypeCodeEnum).EnumType;
                    if (enumType == null)
                    {
                        return new Label("ERROR: Can not find enum type!");
                    }
                    var values = Enum.GetValues(enumType);
                    // This guard is needed because GetEnumControl reads the first value when the
                    // current value is null.
                    if (values.Length == 0)
                    {
                        return new Label("ERROR: enum does not have any values!");
                    }

                    return GetEnumControl(value, setter, values);

                case BGCalcTypeCodeEntityRuntime _:
                    var meta = (typeCode as BGCalcTypeCodeEntityRuntime).Meta;
                    if (meta == null)
                    {
                        return new Label("ERROR! no meta");
                    }

                    var buttonE = new Button {text = value == null ? "[select]" : BGEditorUtility.GetEntityName((BGEntity) value)};
                    buttonE.clickable = new Clickable(() =>
                    {
                        // The chooser comes from the manager registered for this meta's runtime
                        // type and is limited to this meta. A null pick puts the text back to
                        // "[select]".
                        BGMetaManagerA.GetManager(meta.GetType()).ChoseObject(meta,
                            entity =>
                            {
                                setter(entity);
                                buttonE.text = entity == null ? "[select]" : BGEditorUtility.GetEntityName(entity);
                            });
                    });
                    return buttonE;

                case BGCalcTypeCodeSource _:
                    // Source values are always edited as members of BGCalcUnitSourceEnum, whatever
                    // value is passed.
                    return GetEnumControl(value, setter, Enum.GetValues(typeof(BGCalcUnitSourceEnum)));

                case BGCalcTypeCodeMeta _:
                    var button4 = new Button {text = value == null ? "[select]" : ((BGMetaEntity) value).Name};
                    button4.clickable = new Clickable(() =>
                    {
                        BGCalcVarEditorMeta.SelectMeta(m =>
                        {
                            setter(m);
                            button4.text = m == null ? "[select]" : m.Name;
                        });
                    });
                    return button4;

                case BGCalcTypeCodeField _:
                    var button5 = new Button {text = value == null ? "[select]" : ((BGField) value).FullName};
                    button5.clickable = new Clickable(() =>
                    {
                        BGCalcVarEditorField.SelectField(field =>
                        {
                            setter(field);
                            button5.text = field == null ? "[select]" : field.FullName;
                        });
                    });
                    return button5;

                case BGCalcTypeCodeEntity _:
                    // The first text uses FullName, while text set after a pick comes from
                    // BGEditorUtility.GetEntityName.
                    var button6 = new Button {text = value == null ? "[select]" : ((BGEntity) value).FullName};
                    button6.clickable = new Clickable(() =>
                    {
                        BGMetaManagerA.SelectEntity(e =>
                        {
                            setter(e);
                            button6.text = e == null ? "[select]" : BGEditorUtility.GetEntityName(e);
                        });
                    });
                    return button6;

                case BGCalcTypeCodeCell _:
                    var button7 = new Button {text = value == null ? "[select]" : ((BGCalcCell) value).ToString()};
                    button7.clickable = new Clickable(() =>
                    {
                        BGCalcVarEditorCell.SelectCell(e =>
                        {
                            setter(e);
                            button7.text = e == null ? "[select]" : e.ToString();
                        });
                    });
                    return button7;

                case BGCalcTypeCodeByte _:
                    var i5 = value == null ? (byte) 0 : (byte) value;
                    // Small integer types are edited in an IntegerField and narrowed back in the
                    // setter; in C#'s default unchecked context a typed 300 is stored as byte 44.
                    return CreateButton<int>(i5.ToString(), new IntegerField {value = i5, isDelayed = delayed}, (i) => setter((byte) i));
                case BGCalcTypeCodeShort _:
                    var i6 = value == null ? (short) 0 : (short) value;
                    return CreateButton<int>(i6.ToString(), new IntegerField {value = i6}, (i) => setter((short) i));
                case BGCalcTypeCodeSByte _:
                    var i7 = value == null ? (sbyte) 0 : (sbyte) value;
                    return CreateButton<int>(i7.ToString(), new IntegerField {value = i7}, (i) => setter((sbyte) i));
                case BGCalcTypeCodeUShort _:
                    var i8 = value == null ? (ushort) 0 : (ushort) value;
                    return CreateButton<int>(i8.ToString(), new IntegerField {value = i8}, (i) => setter((ushort) i));

                case BGCalcTypeCodeVector2 _:
                    var current12 = value == null ? Vector2.zero : (Vector2) value;
                    var button12 = new Button {text = value == null ? "[0,0]" : value.ToString()};
                    button12.clickable = new Clickable(() =>
                    {
                        // current12 is captured by the closure, so reopening the popup starts from
                        // the last value set rather than the first value.
                        BGPopup.Popup("Set value", 250, 100, popup =>
                        {
                            // The popup compares against the last value set, so the setter is
                            // called only when the vector actually changes.
                            var v2 = EditorGUILayout.Vector2Field("Value", current12);
                            if (!v2.Equals(current12))
                            {
                                current12 = v2;
                                setter(v2);
                                button12.text = v2.ToString();
                            }
                        });
                    });
                    return button12;

                case BGCalcTypeCodeVector3 _:
                    var current13 = value == null ? Vector3.zero : (Vector3) value;
                    var button13 = new Button {text = value == null ? "[0,0,0]" : value.ToString()};
                    button13.clickable = new Clickable(() =>
                    {
                        BGPopup.Popup("Set value", 250, 100, popup =>
                        {
                            var v2 = EditorGUILayout.Vector3Field("Value", current13);
                            if (!v2.Equals(current13))
                            {
                                current13 = v2;
                                setter(v2);
                                button13.text = v2.ToString();
                            }
                        });
                    });
                    return button13;

                case BGCalcTypeCodeVector4 _:
                    var current14 = value == null ? Vector4.zero : (Vector4) value;
                    var button14 = new Button {text = value == null ? "[0,0,0,0]" : value.ToString()};
                    button14.clickable = new Clickable(() =>
                    {
                        BGPopup.Popup("Set value", 250, 100, popup =>
                        {
                            var v2 = EditorGUILayout.Vector4Field("Value", current14);
                            if (!v2.Equals(current14))
                            {
                                current14 = v2;
                                setter(v2);
                                button14.text = v2.ToString();
                            }
                        });
                    });
                    return button14;

                case BGCalcTypeCodeColor _:
                    // The color field is the control itself, and each change event passes the new
                    // color straight to the setter.
                    var colorField = new ColorField {value = value == null ? Color.clear : (Color) value};
                    colorField.style.width = 60;
                    colorField.RegisterCallback<ChangeEvent<Color>>(evt => { setter(evt.newValue); });
                    return colorField;
            }

            // Any type code not matched above ends here, including a null typeCode, which throws
            // on GetType.
            throw new Exception("Unsupported type code " + typeCode.GetType().FullName);
        }


        /// <summary>
        /// The button text doubles as the current selection: the menu item whose text matches it
        /// gets the check mark. A null default value shows the first value.
        /// </summary>
        private static Button GetEnumControl(object defaultValue, Action<object> setter, Array values)
        {
            var button = new Button();
            button.text = defaultValue == null ? values.GetValue(0).ToString() : defaultValue.ToString();

            button.clickable = new Clickable(() =>
            {
                var menu = new GenericMenu();
                foreach (var value in values)
                {
                    // data is the boxed enum member passed as the user data argument below, so the
                    // callback needs no loop variable capture.
                    menu.AddItem(new GUIContent(value.ToString()), button.text == value.ToString(),
                        (data) =>
                        {
                            setter((Enum) data);
                            button.text = data.ToString();
                        }, value);
                }

                menu.ShowAsContext();
            });

            return button;
        }


        /// <summary>
        /// The input field is never added to a layout here; it stays detached until a click moves
        /// it into PopupEditor. When canBeSet is set and rejects the new value, that change is
        /// dropped.
        /// </summary>
        private static Button CreateButton<T>(string buttonText, CallbackEventHandler handler, Action<T> setter,
            Func<T, bool> canBeSet = null)
        {
            var button = new Button();
            button.text = buttonText;

            handler.RegisterCallback<ChangeEvent<T>>(evt =>
            {
                if (canBeSet != null && !canBeSet(evt.newValue))
                {
                    return;
                }
                
                var newValue = evt.newValue;
                button.text = newValue == null ? "" : newValue.ToString();
                setter(evt.newValue);
            });

            // The handler must be a VisualElement, or this cast throws.
            VisualElement rootProvider = (VisualElement) handler;
            // The same field instance is shown on every click, so it keeps the last value typed
            // into it.
            button.clickable = new Clickable(() => { PopupEditor.Show(rootProvider); });

            return button;
        }


        internal class PopupEditor : EditorWindow
        {
            internal static void Show(VisualElement element)
            {
                // GetWindow can return an already open window, so its root is cleared before the
                // field is added and only one element is shown.
                var window = GetWindow<PopupEditor>(true, "", true);
                window.titleContent = GUIContent.none;
                window.rootVisualElement.Clear();
                window.rootVisualElement.Add(element);
                element.Focus();
                window.rootVisualElement.MarkDirtyRepaint();
                var mousePos = GUIUtility.GUIToScreenPoint(Event.current.mousePosition);
                // The window opens as a 180 by 26 drop-down anchored at the mouse position in
                // screen coordinates.
                window.ShowAsDropDown(new Rect(mousePos.x, mousePos.y, 2, 2), new Vector2(180, 26));
            }
        }
    }
}
