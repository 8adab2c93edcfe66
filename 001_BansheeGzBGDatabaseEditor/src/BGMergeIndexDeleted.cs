/*
 * Deletes an index of Repo. BGMergeMetaA.Check and CheckNotSystem run before Delete, so an index
 * refused as system or addon-owned stays in place.
 */
using System;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeIndexDeleted : BGMergeIndexA
    {
        public override OperationEnum Operation
        {
            get { return OperationEnum.Deleted; }
        }

        public BGMergeIndexDeleted(BGRepo repo2, BGIndex index) : base(index.Meta.Repo, repo2, index)
        {
        }

        public override void Apply()
        {
            BGMergeMetaA.Check(Index, "index");

            //system
            CheckNotSystem(Index);

            //delete
            Index.Delete();
        }
    }
}
