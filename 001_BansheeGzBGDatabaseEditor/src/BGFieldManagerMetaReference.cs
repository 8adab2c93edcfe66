/*
 * Edits a meta reference field through a popup. The row's button shows the referenced meta's name
 * or "No value". Each Open builds a fresh MetasList of the repo's metas, and closing the popup
 * drops it. Inside the popup the list offers a clear button, a name filter and the list view.
 * Picking a meta writes it into the field at the entity's index and closes the popup. A predicate
 * assigned to customFilter after construction removes non-matching metas from the list's backing
 * store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    //Builtin editor to work with meta reference fields

    public class BGFieldManagerMetaReference : BGFieldManagerWithButtonA
    {
        /// <summary>
        /// Exists only between Open and OnClose, so PopupGui relies on Open having created it.
        /// </summary>
        protected MetasList list;
        protected override Vector2 PopupSize => new Vector2(300, 500);

        protected override string GetButtonText(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var typedField = (BGFieldMetaReference) field;
            var value = typedField[entity.Index];
            return value != null ? value.Name : "No value";
        }
        protected override bool HasValue(BGField field, BGEntity entity)
        {
            var typedField = (BGFieldMetaReference) field;
            var value = typedField[entity.Index];
            return value != null;
        }

        protected override void PopupGui(BGEntity entity, BGField field)
        {
            var fieldTyped = (BGFieldMetaReference) field;
            var value = fieldTyped[entity.Index];
            
            // Assigned on every GUI pass, so the highlight follows the field's stored value.
            list.Selected = value;
            // The handler is attached once per list. Because Open makes a new list each time, the
            // closure captures the field and entity of the current popup.
            if (list.OnSelect == null)
                list.OnSelect = meta =>
                {
                    fieldTyped[entity.Index] = meta;
                    popup.Close();
                };
            list.Gui();
        }

        public override void Open(BGField field, BGEntity entity)
        {
            base.Open(field, entity);
            // The list height matches the popup's 500-pixel height.
            list = new MetasList(field.Repo,(int)PopupSize.y);
        }

        protected override void OnClose(EditorWindow popup)
        {
            base.OnClose(popup);
            list = null;
        }
        
        protected class MetasList : BGListView<BGMetaEntity>
        {
            private string filter;
            
            //Optional, removes metas which do not pass the filter
            [PublicAPI][CanBeNull] internal Predicate<BGMetaEntity> customFilter
            {
                set
                {
                    // Walks backwards so RemoveAt does not shift items that have not been checked
                    // yet. Removed metas are never restored, and a second predicate only narrows
                    // the list further.
                    for (var i = allMetas.Count - 1; i >= 0; i--)
                    {
                        var meta = allMetas[i];
                        if (value(meta)) continue;
                        allMetas.RemoveAt(i);
                    }
                }
            }
            
            private readonly List<BGMetaEntity> allMetas = new List<BGMetaEntity>();
            private readonly BGTableFocusController.TransferFocus focus = new BGTableFocusController.TransferFocus(true);
            public MetasList(BGRepo repo, int height) : base(null,null)
            {
                ExitGuiOnSelect = false;
                HeightProvider = () => height;
                repo.FindMetas(allMetas);
                // With no filter, the backing list itself is returned. Otherwise a new list holds
                // the metas whose names contain the filter, ignoring case; for example, "it"
                // matches "Items" and "Units".
                Provider = () =>
                {
                    if (string.IsNullOrEmpty(filter)) return allMetas;
                    IEnumerable<BGMetaEntity> stream = allMetas;
                    if(!string.IsNullOrEmpty(filter)) 
                        stream = stream.Where(m => m.Name.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase)!=-1);
                    return stream.ToList();
                };
            }

            public override void Gui()
            {
                if(BGEditorUtility.Button("Clear value")) Selected=null;
                
                //filter box
                BGEditorUtility.Horizontal(() =>
                {
                    var label = "Filter";
                    var enabled = !string.IsNullOrEmpty(filter);
                    GUIStyle style;
                    // The label turns red while a filter is typed, showing that the list is
                    // narrowed.
                    if (enabled)
                    {
                        // Styles are copied before recoloring so the shared BGStyle.Editor_label
                        // keeps its color.
                        style = new GUIStyle(BGStyle.Editor_label);
                        style.normal.textColor = Color.red;
                    }
                    else style = BGStyle.Editor_label;
                    GUILayout.Label(label,style, GUILayout.Width(60));
                    // The text field is wrapped between Start and End so the focus controller can
                    // act on it.
                    focus.Start();
                    filter = GUILayout.TextField(filter, BGStyle.Editor_textField);
                    focus.End();
                });
                
                base.Gui();
            }
            
        }

     
    }
}
