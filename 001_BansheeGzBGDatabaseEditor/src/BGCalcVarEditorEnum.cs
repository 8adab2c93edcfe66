/*
 * Edits and creates calc-graph variables of any enum type. Edit shows the current value in an enum
 * popup, so the stored value must already be an Enum. The nested add handler collects a type name
 * as free text and, on Create, resolves it and checks that it is an enum before building a
 * variable with an enum type code for that type.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorEnum : BGCalcVarEditorA
    {
        public override int TypeCode => 7;

        public override bool CustomAddHandler => true;

        public override VarAddHandlerI VarAddHandler => new AddHandler();

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = EditorGUILayout.EnumPopup((Enum) variable.Value, BGStyle.CellPopup, ctx.Options);
        }

        private class AddHandler : VarAddHandlerI
        {
            private string enumTypeAsString;

            public void Gui()
            {
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.Label("Enum type", BGStyle.Editor_label);
                    enumTypeAsString = EditorGUILayout.TextField(enumTypeAsString, BGStyle.Editor_textField);
                });
            }

            public void Create(BGCalcGraph graph, string newName)
            {
                // The checks run in order (empty text, unresolvable name, non-enum type) and throw
                // outside the inner CatchException, so the message reaches the caller.
                if (string.IsNullOrEmpty(enumTypeAsString)) throw new Exception("enum type can not be empty");
                var type = BGUtil.GetType(enumTypeAsString);
                if (type == null) throw new Exception("can not load type with name " + enumTypeAsString);
                if (!type.IsEnum) throw new Exception("type with name " + enumTypeAsString + " is not enum!");
                BGCalcTypeCode typeCode = new BGCalcTypeCodeEnum(type);

                BGEditorUtility.CatchException(() =>
                    {
                        BGCalcVar.Create(graph, newName, typeCode);

                    }
                );
            }
        }
    }
}
