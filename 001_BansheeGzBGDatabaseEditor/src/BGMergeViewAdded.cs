/*
 * Adds a view from the other repository to Repo by cloning it there. Before cloning, it runs the
 * addon/system check, the same name-uniqueness check used for metas, and an id clash check.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeViewAdded : BGMergeViewA
    {
        public override OperationEnum Operation
        {
            get { return OperationEnum.Added; }
        }

        public BGMergeViewAdded(BGRepo repo, BGMetaView view) : base(repo, view.Repo, view)
        {
        }

        public override void Apply()
        {
            BGMergeMetaA.Check(View, "view");

            Repo.ErrorIfMetaNameIsNotUnique(View.Name);
            BGEditorUtility.Throw(Repo.HasView(View.Id), "Can not add a view: view with id $ already exists", View.Id);

            //system
            CheckNotSystem(View);

            //add view
            View.CloneTo(Repo);
        }
    }
}
