using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Pane for the root function (the first 2 roes represent structure / graph, and the ores after things to do with sorting fields)
    /// </summary>
    public class BGPaneFilterFunctionRoot : BGPaneFilterFunctionGroup
    {
        private readonly BGTableViewFilterSortFields sortFieldsTable;
        private readonly BGFilterFunctionRoot root;

        public BGPaneFilterFunctionRoot(BGFilterFunctionRoot root, Action<BGFilterFunctionA> onStructureChanged) : base(root, onStructureChanged)        
        {
            this.root = root;
            
            sortFieldsTable = new BGTableViewFilterSortFields(root);
        }


        /// <summary>
        /// custmozie: add header line to add sort field
        /// </summary>
        protected override void OnGui()
        {
            BGEditorUtility.Horizontal(() =>
            {
                //Header - [sort fields]
                if (BGEditorUtility.Button("Add Sort Field", 0))
                {
                    BGFBFieldsList listView = new BGFBFieldsList(root.Meta, null, delegate(BGField f)
                    {
                        // The picker offers each field only once as a sort field.
                        if (root.SortFields.Find(sortField => sortField.FieldId == f.Id) != null) return false;

                        // A field is accepted if its value type is IComparable or the root reports
                        // it can sort by it.
                        if (!typeof(IComparable).IsAssignableFrom(f.ValueType) && !root.SupportAsSortField(f)) return false;

                        return true;
                    });
                    listView.OnSelect = delegate(BGDBField.FieldPath f)
                    {
                        // Null means the popup was dismissed without a choice.
                        if (f != null) root.SortFields.Add(new BGFilterFunctionRoot.SortField {FieldId = f.TargetField.Id});

                        listView.Close();
                    };

                    BGPopup.Popup("Choose a field", 400, 500, g => listView.Gui(g));
                }
            });

            //Sort list
            sortFieldsTable.Gui();
        }

    }
}
