/*
 * Edits and creates calc-graph variables that hold a database entity of one fixed meta. Edit takes
 * the meta from the variable's type code, labels a button with the current entity's name, and on
 * click asks that meta's manager to pick an entity, storing it through a callback. The nested add
 * handler offers the repository's meta names in a popup and creates a variable whose type code is
 * bound to the chosen meta.
 */
using System;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorEntityRuntime : BGCalcVarEditorA
    {
        public override int TypeCode => 8;

        /// <summary>
        /// A new handler is built on each read, so the meta name list is taken fresh each time the
        /// add popup asks for one.
        /// </summary>
        public override VarAddHandlerI VarAddHandler => new AddHandler();

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            var buttonTitle = "[None]";
            // The cast assumes the variable was created with an entity-runtime type code; when its
            // meta cannot be resolved, an error label replaces the button.
            var meta = ((BGCalcTypeCodeEntityRuntime) variable.TypeCode).Meta;
            if (meta == null)
            {
                GUILayout.Label("ERROR: Meta not found", BGStyle.CellLB, ctx.Options);
                return;
            }

            if (variable.Value != null)
            {
                buttonTitle = BGEditorUtility.GetEntityName((BGEntity) variable.Value);
            }

            if (!GUILayout.Button(buttonTitle, BGStyle.CellButton, ctx.Options)) return;
            // Whatever entity the manager passes to the callback is written straight to the
            // variable.
            BGMetaManagerA.GetManager(meta.GetType()).ChoseObject(meta, selected => { variable.Value = selected; });
        }


        private class AddHandler : VarAddHandlerI
        {
            private readonly string[] metaNames;
            private int metaIndex;

            public AddHandler()
            {
                // Meta names are captured once, at construction; metas added later appear only in
                // a new handler.
                var names = BGRepo.I.FindMetas(null, null).ConvertAll(m => m.Name);
                // Index 0 is a [None] placeholder, so popup index i maps to name i-1 in the order
                // FindMetas returned.
                names.Insert(0, "[None]");
                metaNames = names.ToArray();
            }


            public void Gui()
            {
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.Label("Meta", BGStyle.Editor_label);
                    metaIndex = EditorGUILayout.Popup(metaIndex, metaNames, BGStyle.Editor_MiniPopup);
                });
            }

            public void Create(BGCalcGraph graph, string newName)
            {
                // These checks throw outside the inner CatchException, so their errors reach
                // whoever called Create, such as the table's add popup.
                if (metaIndex == 0) throw new Exception("Meta is not chosen");
                var meta = BGRepo.I.GetMeta(metaNames[metaIndex]);
                if (meta == null) throw new Exception("Meta is null");

                BGEditorUtility.CatchException(() =>
                    {
                        BGCalcVar.Create(graph, newName, new BGCalcTypeCodeEntityRuntime(meta));
                    }
                );
            }
        }
    }
}
