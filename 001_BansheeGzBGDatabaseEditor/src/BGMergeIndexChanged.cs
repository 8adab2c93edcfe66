/*
 * Describes and applies a change to an index present in both repositories. Index belongs to Repo
 * and index2 to Repo2, as the constructor takes them from each index's meta. Details sets four
 * properties of the two side by side, and Apply makes Index match index2.
 */
using System.Text;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeIndexChanged : BGMergeIndexA
    {
        //target index
        private readonly BGIndex index2;

        public override OperationEnum Operation
        {
            get { return OperationEnum.Changed; }
        }

        public BGMergeIndexChanged(BGIndex index, BGIndex index2) : base(index.Meta.Repo, index2.Meta.Repo, index)
        {
            this.index2 = index2;
        }

        public override string Details
        {
            get
            {
                var builder = new StringBuilder();
                AddDetail(builder, "Name", Index.Name, index2.Name);
                AddDetail(builder, "Comment", Index.Comment, index2.Comment);
                AddDetail(builder, "ControllerType", Index.ControllerType, index2.ControllerType);
                AddDetail(builder, "Config", Index.ConfigToString(), index2.ConfigToString());

                return builder.ToString();
            }
        }

        public override void Apply()
        {
            // Each property is assigned only when it differs, so an unchanged property sees no
            // setter call.
            if (!string.Equals(Index.Name, index2.Name))
                Index.Name = index2.Name;

            if (!string.Equals(Index.Comment, index2.Comment))
                Index.Comment = index2.Comment;

            if (!string.Equals(Index.ControllerType, index2.ControllerType))
                Index.ControllerType = index2.ControllerType;

            // The config is compared and copied in string form: ConfigToString on both sides, then
            // ConfigFromString with index2's text.
            if (!string.Equals(Index.ConfigToString(), index2.ConfigToString()))
                Index.ConfigFromString(index2.ConfigToString());
        }
    }
}
