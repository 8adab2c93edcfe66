/*
 * Shows a list of merge changes as a table that is only for review, with a one-line help header
 * above it. The two subclasses differ only in the help text they pass to the base constructor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMerge3ChangesTable : BGMergeTableA
    {
        private List<BGMergeModelA> changes;
        public List<BGMergeModelA> Changes
        {
            get { return changes; }
            set { changes = value; }
        }

        private readonly string help;

        public BGMerge3ChangesTable(string help, List<BGMergeModelA> changes):base(null)
        {
            Changes = changes;
            this.help = help;
       
            // Sets DisableApply on each model in the list that was passed in, so the caller's own
            // model objects are changed. A null list throws here.
            foreach (var model in Changes)
                model.DisableApply = true;
            
            // Provider reads the Changes property each time it is called, so assigning Changes
            // later swaps the table rows without resetting Provider. Models in a newly assigned
            // list do not get DisableApply set.
            Provider = () => Changes;
        }

        protected override void AdditionalHeader()
        {
            BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack) {padding = new RectOffset(0, 0, 1, 1)}, () => BGEditorUtility.Label(help));
        }
    }

    public class BGMerge3AutoChangesTable : BGMerge3ChangesTable
    {
        public BGMerge3AutoChangesTable(List<BGMergeModelA> changes) : base("These changes will be applied automatically", changes)
        {
        }
    }
    
    public class BGMerge3LocalChangesTable : BGMerge3ChangesTable
    {
        public BGMerge3LocalChangesTable(List<BGMergeModelA> changes) : base("These changes are already in your local database. They are shown for review purpose only.", changes)
        {
        }
    }
}
