/*
 * Decides for each (field, entity) pair whether a merged entity update is skipped. A pair is
 * applied only if it was registered with AddTarget and the conflicts object reports no conflict
 * for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BansheeGz.BGDatabase.Editor
{
    //control which entity/field updates are applied 
    public class BGMergeEntityChangedFilterDefault : BGMergeEntityChangedFilter
    {
        private readonly BGMergeConflictEntitiesChanged conflicts;
        private readonly HashSet<Tuple<BGId, BGId>> targets = new HashSet<Tuple<BGId, BGId>>();

        public BGMergeEntityChangedFilterDefault(BGMergeConflictEntitiesChanged conflicts)
        {
            this.conflicts = conflicts;
        }

        public bool IsIgnored(BGId fieldId, BGId entityId)
        {
            // Because of the short-circuit, an unregistered pair is ignored without asking the
            // conflicts object. Tuple compares by value, so adding the same pair twice keeps one
            // entry.
            return !targets.Contains(Tuple.Create(fieldId, entityId)) || IsConflict(fieldId, entityId);
        }

        public bool IsConflict(BGId fieldId, BGId entityId)
        {
            return conflicts.IsConflict(fieldId, entityId);
        }


        public void AddTarget(BGId fieldId, BGId entityId)
        {
            targets.Add(Tuple.Create(fieldId, entityId));
        }
    }
}
