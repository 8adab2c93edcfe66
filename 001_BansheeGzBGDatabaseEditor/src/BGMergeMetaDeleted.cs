/*
 * Deletes a meta of Repo. Nested metas are refused here, as are system and addon-owned ones. These
 * checks run before Delete, so a refused meta stays in place.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeMetaDeleted : BGMergeMetaA
    {
        public override OperationEnum Operation
        {
            get { return OperationEnum.Deleted; }
        }

        public BGMergeMetaDeleted(BGRepo repo2, BGMetaEntity meta) : base(meta.Repo, repo2, meta)
        {
        }

        public override void Apply()
        {
            Check(Meta, "meta");
            BGEditorUtility.Throw(Meta is BGMetaNested, "Can not add meta: nested meta do not support add/remove- merge corresponding nested field instead");

            //system
            CheckNotSystem(Meta);

            //delete
            Meta.Delete();
        }
    }
}
