/*
 * Adjusts a merge result so that partitioning of a database is merged as a whole. It compares the
 * partition addon and the "DbPartition"/"DbPartitionVertical" metas across the local, remote and
 * remote-local repositories. When the addon exists on only one remote side, it drops every
 * partition-addon change and inserts a single added or deleted change. When both remote sides have
 * the addon, a differing horizontal or vertical flag becomes a change, a local change, or a
 * conflict, depending on the local state. New changes are put at the front of the list.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergerPartition : BGCustomMergerI
    {


        public void Check(BGCustomMergerProcessContext context)
        {
        }

        public void Process(BGCustomMergerProcessContext context)
        {
            // localRepo may be null and is accessed with ?. or after null checks. remoteRepo and
            // remoteLocalRepo are dereferenced directly and must be non-null.
            var localRepo = context.repo0;
            var remoteRepo = context.repo1;
            var remoteLocalRepo = context.repo2;
            var result = context.result;
            var changes = result.changes;
            var localAddon = localRepo?.Addons.Get<BGAddonPartition>();
            var remoteAddon = remoteRepo.Addons.Get<BGAddonPartition>();
            var remoteLocalAddon = remoteLocalRepo.Addons.Get<BGAddonPartition>();
            
            //no partitions at all
            if (remoteAddon == null && remoteLocalAddon == null) return;

            //partition added or removed
            if(remoteAddon == null || remoteLocalAddon == null)
            {
                //As result of partition addon added or removed, we can have partition metas added (in the mine or theirs)
                //But in this case we can just skip processing - all metas will be inited automatically during save/load
                RemovePartitionData(result.changes);
                
                
                // Both candidates are built, but at most one is inserted. "added" carries the
                // remote-local addon, and "removed" carries the remote addon.
                var added = new BGMergePartitionAdded(remoteRepo, remoteLocalRepo, remoteLocalAddon);
                var removed = new BGMergePartitionDeleted(remoteRepo, remoteLocalRepo, remoteAddon);
                
                //no local
                if(localRepo == null)
                {
                    // remote does not have partitioning
                    if(remoteAddon==null) result.changes.Insert(0, added);
                    else result.changes.Insert(0, removed);
                    
                }
                else if(remoteAddon == null && localAddon == null) result.changes.Insert(0, added);
                else if(remoteAddon != null && localAddon != null) result.changes.Insert(0, removed);
                
                // With a local repo, a mixed state inserts nothing: the local addon present while
                // the remote one is missing, or the reverse. Because the partition-addon changes
                // were removed above, no partition change remains in that case.
                return;
            }
            
            
            // Without a local partition addon, both local flags are false whatever metas exist
            // locally.
            var localHasPartition = localAddon != null && localRepo.HasMeta("DbPartition");
            var localHasPartitionVertical = localAddon != null && localRepo.HasMeta("DbPartitionVertical");
            var remoteHasPartition = remoteRepo.HasMeta("DbPartition");
            var remoteLocalHasPartition = remoteLocalRepo.HasMeta("DbPartition");
            var remoteHasPartitionVertical = remoteRepo.HasMeta("DbPartitionVertical");
            var remoteLocalHasPartitionVertical = remoteLocalRepo.HasMeta("DbPartitionVertical");

            //Horizontal 
            var localDisableChange = new BGMergePartitionHorizontalDisabled(remoteRepo, remoteLocalRepo, remoteAddon);
            var localEnableChange = new BGMergePartitionHorizontalEnabled(remoteRepo, remoteLocalRepo, remoteAddon);

            //Vertical
            var localDisableVerticalChange = new BGMergePartitionVerticalDisabled(remoteRepo, remoteLocalRepo, remoteAddon);
            // With a local repo and the remote flag set but the remote-local flag unset, the
            // result depends on the local state. No local addon gives a conflict wrapping the
            // disabled change. A local flag that is set puts the disabled change in front.
            // Otherwise the enabled change is added as local. With the remote flag unset and the
            // remote-local flag set, the outcomes mirror this: a conflict with the enabled change,
            // a local disabled change, or the enabled change in front. Vertical follows the same
            // table.
            var localEnableVerticalChange = new BGMergePartitionVerticalEnabled(remoteRepo, remoteLocalRepo, remoteAddon);
            
            // no local and something changed (above we're checking that one of them is not null)
            if (localRepo==null)
            {
                //horizontal was added or deleted
                if (remoteHasPartition != remoteLocalHasPartition)
                {
                    // Without a local repo, the remote side's flag alone picks the change. Because
                    // each insert goes to index 0, a vertical change lands ahead of a horizontal
                    // one when both apply.
                    if(remoteHasPartition)result.changes.Insert(0, localDisableChange);
                    else result.changes.Insert(0, localEnableChange);
                }

                //vertical was added or deleted - same
                if (remoteHasPartitionVertical != remoteLocalHasPartitionVertical)
                {
                    if(remoteHasPartitionVertical) result.changes.Insert(0, localDisableVerticalChange);
                    else result.changes.Insert(0, localEnableVerticalChange);
                }

                return;
            }
            
            //horizontal case
            if (remoteHasPartition != remoteLocalHasPartition)
            {
                //they enabled
                if (remoteHasPartition)
                {
                    //I removed - it's conflict
                    if (localAddon == null) result.AddConflict(new BGMergePartitionConflict(localDisableChange));
                    else if (localHasPartition) result.changes.Insert(0, localDisableChange);
                    else  result.AddLocal(localEnableChange);
                }
                //they disabled
                else
                {
                    //local removed - conflict, likely
                    if (localAddon == null) result.AddConflict(new BGMergePartitionConflict(localEnableChange));
                    else if (localHasPartition) 
                        result.AddLocal(localDisableChange);
                    else result.changes.Insert(0, localEnableChange);
                }
            }

            
            //Vertical
            if (remoteHasPartitionVertical != remoteLocalHasPartitionVertical)
            {
                //Vertical enabled
                if (remoteHasPartitionVertical)
                {
                    //I removed - it's conflict, probably
                    if (localAddon == null) result.AddConflict(new BGMergePartitionConflict(localDisableVerticalChange));
                    else if (localHasPartitionVertical) 
                        result.changes.Insert(0, localDisableVerticalChange);
                    else result.AddLocal(localEnableVerticalChange);
                }
                //disabled
                else
                {
                    //I removed - it's conflict, probably
                    if (localAddon == null) result.AddConflict(new BGMergePartitionConflict(localEnableVerticalChange));
                    else if(localHasPartitionVertical) 
                        result.AddLocal(localDisableVerticalChange);
                    else result.changes.Insert(0, localEnableVerticalChange);
                }
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt never shifts an element that has not been visited yet. Only
        /// addon changes whose addon is a BGAddonPartition are removed.
        /// </summary>
        private void RemovePartitionData(List<BGMergeModelA> result)
        {
            //Just walk backwards
            for (var i = result.Count-1; i>=0; i--)
            {
                var change = result[i];
                if(change is BGMergeAddonA change1 &&change1.Addon is BGAddonPartition)
                    result.RemoveAt(i);
            }
        }


        
        public void OnSave(string path, BGRepo repo)
        {
        }

        public void OnLoad(BGRepo repo)
        {
        }


        /// <summary>
        /// Clones a meta into repo, then recurses into the nested meta of every BGFieldNested
        /// field. The whole nested hierarchy ends up in the target repo, parents before children.
        /// </summary>
        internal static void Clone(BGMetaEntity meta, BGRepo repo)
        {
            meta.CloneTo(repo);
            meta.ForEachField(@field =>
            {
                var nested = (BGFieldNested) @field;
                Clone(nested.NestedMeta, repo);

            }, field => field is BGFieldNested);
        }
    }
}
