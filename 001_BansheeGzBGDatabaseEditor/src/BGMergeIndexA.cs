/*
 * Base for merge steps on an index. It stores the index in a property that subclasses can
 * reassign, reports the index's full name and id as its source, and returns an `Order` of 23.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMergeIndexA : BGMergeModelA
    {
        /// <summary>
        /// The setter is protected, so subclasses can replace the index after construction.
        /// </summary>
        public BGIndex Index { get; protected set; }

        public override SourceEnum Source
        {
            get { return SourceEnum.Index; }
        }

        public override string SourceName
        {
            get { return Index.FullName; }
        }

        public override string SourceId
        {
            get { return Index.Id.ToString(); }
        }

        public override int Order
        {
            get { return 23; }
        }

        protected BGMergeIndexA(BGRepo repo, BGRepo repo2, BGIndex index) : base(repo, repo2)
        {
            Index = index;
        }
    }
}
