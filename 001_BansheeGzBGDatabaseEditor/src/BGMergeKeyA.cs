/*
 * Base for merge steps that act on one key. It holds that key and reports it as the source by full
 * name and id. Subclasses supply Operation and Apply.
 */
using UnityEngine;


namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMergeKeyA : BGMergeModelA
    {
        private readonly BGKey key;

        public BGKey Key
        {
            get { return key; }
        }

        public override SourceEnum Source
        {
            get { return SourceEnum.Key; }
        }

        public override string SourceName
        {
            get { return key.FullName; }
        }

        public override string SourceId
        {
            get { return key.Id.ToString(); }
        }

        public override int Order
        {
            // Fixed at 22, between the 10 of meta steps and the 24 of view steps.
            get { return 22; }
        }

        protected BGMergeKeyA(BGRepo repo, BGRepo repo2, BGKey key) : base(repo, repo2)
        {
            this.key = key;
        }
    }
}
