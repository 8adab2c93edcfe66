/*
 * Base for IMGUI editors of calculation variables, one subclass per integer type code. Get builds
 * a shared registry on first use by creating every subclass through reflection. It then looks up
 * the editor for a code. Subclasses can also supply a custom handler for adding variables.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGCalcVarEditorA
    {
        /// <summary>
        /// The map is filled once, on the first Get call. Two subclasses that report the same
        /// TypeCode make Dictionary.Add throw.
        /// </summary>
        private static readonly Dictionary<int, BGCalcVarEditorA> Code2Editor = new Dictionary<int, BGCalcVarEditorA>();

        public abstract void Edit(BGCalcVar variable, BGFieldViewContext options);
        public abstract int TypeCode { get; }

        public virtual bool CustomAddHandler => false;

        public static BGCalcVarEditorA Get(int typeCode)
        {
            if (Code2Editor.Count == 0)
            {
                var types = BGUtil.GetAllSubTypes(typeof(BGCalcVarEditorA));
                foreach (var type in types)
                {
                    // Every subclass needs a public parameterless constructor for
                    // Activator.CreateInstance.
                    var editor = (BGCalcVarEditorA) Activator.CreateInstance(type);
                    Code2Editor.Add(editor.TypeCode, editor);
                }
            }

            return BGUtil.Get(Code2Editor, typeCode);
        }

        public virtual VarAddHandlerI VarAddHandler => null;

        public interface VarAddHandlerI
        {
            void Gui();
            void Create(BGCalcGraph graph, string newName);
        }
    }
}
