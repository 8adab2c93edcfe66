/*
 * Base for merge steps on one view, reporting it as the source by name and id. Subclasses give
 * Operation and Apply.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMergeViewA : BGMergeModelA
    {
        private readonly BGMetaView view;

        public BGMetaView View
        {
            get { return view; }
        }

        public override SourceEnum Source
        {
            get { return SourceEnum.View; }
        }

        public override string SourceName
        {
            get { return view.Name; }
        }

        public override string SourceId
        {
            get { return View.Id.ToString(); }
        }

        public override int Order
        {
            // Fixed at 24, above the 10 of meta steps and the 22 of key steps.
            get { return 24; }
        }

        protected BGMergeViewA(BGRepo repo, BGRepo repo2, BGMetaView view) : base(repo, repo2)
        {
            this.view = view;
        }
    }
}
