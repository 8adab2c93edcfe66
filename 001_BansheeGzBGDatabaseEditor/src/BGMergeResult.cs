/*
 * Collects the outcome of comparing databases: changes to apply, ordinary and priority conflicts,
 * and local changes. AddConflict routes each conflict by its PriorityConflict flag, and
 * SortChanges orders changes by their Order key.
 */
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeResult
    {
        public readonly List<BGMergeModelA> changes = new List<BGMergeModelA>();
        public readonly List<BGMergeConflictA> conflicts = new List<BGMergeConflictA>();
        public readonly List<BGMergeConflictA> priorityConflicts = new List<BGMergeConflictA>();
        public readonly List<BGMergeModelA> localChanges = new List<BGMergeModelA>();

        public BGMergeResult()
        {
        }
    
        /// <summary>
        /// Keeps the caller's list reference, so later Add calls also modify that list.
        /// </summary>
        public BGMergeResult(List<BGMergeModelA> changes)
        {
            this.changes = changes;
        }

        public BGMergeResult(List<BGMergeModelA> changes, List<BGMergeConflictA> conflicts) : this(changes)
        {
            this.conflicts = conflicts;
        }

        public void Add(BGMergeModelA change)
        {
            changes.Add(change);
        }

        public void AddConflict(BGMergeConflictA conflict)
        {
            if(conflict.PriorityConflict)priorityConflicts.Add(conflict);
            else conflicts.Add(conflict);
        }
        public void AddLocal(BGMergeModelA change)
        {
            localChanges.Add(change);
        }

        public void SortChanges()
        {
            changes.Sort((m1, m2) => m1.Order.CompareTo(m2.Order));
        }
    }
}
