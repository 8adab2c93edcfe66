#if UNITY_EDITOR
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerEnum : BGFieldManagerEnumAbstract<int>
    {
        protected override void NewField(BGMetaEntity meta, string name, Type enumType)
        {
            new BGFieldEnum(meta, name, enumType);
        }
    }
    public abstract class BGFieldManagerEnumAbstract<T> : BGFieldManagerA where T : struct , IComparable, IConvertible, IFormattable
    {
        internal class AddHandlerEnum : AddHandler
        {
            protected Action<BGMetaEntity, string, Type> newField;
            private readonly Type underlyingType;
            private string enumTypeName;

            public AddHandlerEnum(Action<BGMetaEntity, string, Type> newField, Type underlyingType)
            {
                this.newField = newField;
                this.underlyingType = underlyingType;
            }

            public override void OnGui(BGMetaEntity meta, Type fieldType)
            {
                using (BGUsingEditor.LabelWidth(130))
                {
                    BGEditorUtility.TextField(new GUIContent("Full Enum type name", "Full enum type name (including namespace)"), enumTypeName, delegate(string s) { enumTypeName = s; });
                }
            }
            
            public override void AddField(BGMetaEntity meta, string name, Type fieldType)
            {

                if (string.IsNullOrEmpty(enumTypeName)) throw new BGException("Enum type name is empty!");

                var trim = enumTypeName.Trim();
                var type = BGUtil.GetType(trim);
                
                if(type==null)  throw new BGException("Can not find/load type $", enumTypeName);

                var error = BGFieldEnumA<int>.GetErrorForEnumType(type, underlyingType);
                
                if (!string.IsNullOrEmpty(error))
                {
                    throw new BGException(error);
                }

                newField(meta, name,type);
            }
        }
        protected abstract void NewField(BGMetaEntity meta, string name, Type enumType);


        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var enumField = (BGFieldEnumA<T>)field;

            if (BGUtil.HasAttribute<FlagsAttribute>(enumField.EnumType, true))
            {
                ShowFlagged(enumField, entity, fieldContext);
                return;
            }
            
            //get enum value from the field
            var oldValue = enumField[entity.Index];
            
            //generate editable value
            var newValue = EditorGUILayout.EnumPopup(oldValue, fieldContext.Last ? BGStyle.CellPopup : BGStyle.CellPopupLB, fieldContext.Options);

            //did we changed anything? set them
            if (!Equals(oldValue, newValue))
            {
                context.SetLastUpdatedFieldId(field.Id);
                enumField[entity.Index] = newValue;
            }
        }

        private void ShowFlagged(BGFieldEnumA<T> enumField, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var defaultEnum = (Enum)Enum.Parse(enumField.EnumType, "0");
            
            var values = Enum.GetValues(enumField.EnumType);

            var value = "";
            var fieldValue = enumField[entity.Index];
            foreach (var value1 in values)
            {
                var e = (Enum) value1;
                if (!Equals(e, defaultEnum) && fieldValue.HasFlag(e))
                {
                    if (value.Length != 0) value += " | ";
                    value += Enum.GetName(enumField.EnumType, e);
                }
            }
            
            var enumValue = true;
            if (value.Length == 0)
            {
                value = Enum.GetName(enumField.EnumType, defaultEnum) ?? "[N/A]";
                enumValue = false;
            }

            //view button
            if (!GUILayout.Button(value, BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, enumValue), fieldContext.Options))
            {
                return;
            }
            
            //show selection popup
            var table = new BGEnumTable(enumField.EnumType, delegate
            {
                //collect selected enums
                var value1 = enumField[entity.Index];
                var result = new List<Enum>();
                foreach (var value2 in values)
                {
                    var e = (Enum) value2;
                    if (value1.HasFlag(e)) result.Add(e);
                }

                //exclude default
                if (result.Count > 1) result.Remove(defaultEnum);
                return result;
            }, delegate(List<Enum> enums)
            {
                //save enums back to field 
                Enum newEnumValue;
                if (enums == null)
                {
                    newEnumValue = defaultEnum;
                }
                else
                {
                    newEnumValue = defaultEnum;

                    switch (enumField)
                    {
                        case BGFieldEnumA<int> unused:
                        {
                            foreach (var o in enums)
                            {
                                var oldValue = Convert.ToInt32(newEnumValue);
                                var newValue = Convert.ToInt32(o);
                                oldValue = oldValue | newValue;
                                newEnumValue = (Enum) Enum.Parse(enumField.EnumType, oldValue.ToString());
                            }
                        }
                            break;
                        case BGFieldEnumA<short> unused:
                        {
                            foreach (var o in enums)
                            {
                                var oldValue = Convert.ToInt16(newEnumValue);
                                var newValue = Convert.ToInt16(o);
                                oldValue = (short) (oldValue | newValue);
                                newEnumValue = (Enum) Enum.Parse(enumField.EnumType, oldValue.ToString());
                            }
                        }
                            break;
                        case BGFieldEnumA<byte> unused:
                        {
                            foreach (var o in enums)
                            {
                                var oldValue = Convert.ToByte(newEnumValue);
                                var newValue = Convert.ToByte(o);
                                oldValue = (byte) (oldValue | newValue);
                                newEnumValue = (Enum) Enum.Parse(enumField.EnumType, oldValue.ToString());
                            }
                        }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("enumField");
                    }
                }

                enumField[entity.Index] = newEnumValue;
            }, delegate(Enum enumToCheck) { return object.Equals(defaultEnum, enumToCheck); });

            BGPopup.Popup("Select enum values", 270, 400, delegate(BGPopup popup)
            {
                if (BGEditorUtility.Button("Clear value"))
                {
                    enumField[entity.Index] = defaultEnum;
                    BGEditorUtility.ExitGui();
                }

                table.Gui(popup);
            });
        }

        public override Action<BGField> GetEditSettings()
        {
            return delegate(BGField field)
            {
                var enumField = (BGFieldEnumA<T>) field;
                var enumTypeName = enumField.EnumType.FullName;
                BGPopup.Popup("Edit settings", 500, 200,
                    delegate(BGPopup popup)
                    {
                        BGEditorUtility.TextField("Enum full type name", enumTypeName, delegate(string s) { enumTypeName = s; });
                        
                        if(!BGEditorUtility.Button("Change enum type", 120)) return;
                        
                        
                        popup.CloseIf(string.IsNullOrEmpty(enumTypeName), "Please, enter new enum type");
                        popup.CloseIf(string.Equals(enumTypeName,enumField.EnumType.FullName), "Enum type already set to $", enumTypeName);

                        var type = BGUtil.GetType(enumTypeName);
                        var error = BGFieldEnumA<T>.GetErrorForEnumType(type, enumField.UnderlyingType);
                        popup.CloseIf(!string.IsNullOrEmpty(error), error);

                        try
                        {
                            enumField.EnumType = type;
                        }
                        catch (Exception e)
                        {
                            BGEditorUtility.Exit(e.Message);
                        }
                        popup.Close();
                    });
            };
        }

        public override AddHandler GetAddHandler()
        {
            return new AddHandlerEnum(NewField,typeof(T));
        }
    }
}
#endif
