/*
 * Deletes a view of Repo once Check and CheckNotSystem have passed, so a refused view stays in
 * place.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeViewDeleted : BGMergeViewA
    {
        public override OperationEnum Operation
        {
            get { return OperationEnum.Deleted; }
        }

        public BGMergeViewDeleted(BGRepo repo2, BGMetaView view) : base(view.Repo, repo2, view)
        {
        }

        public override void Apply()
        {
            BGMergeMetaA.Check(View, "view");

            //system
            CheckNotSystem(View);

            //delete
            View.Delete();
        }
    }
}
