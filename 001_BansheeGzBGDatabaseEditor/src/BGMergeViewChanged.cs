/*
 * Makes a view of Repo match its counterpart view2 in Repo2. Details compares name, comment,
 * controller type and the set of included meta ids. Apply checks both views, copies differing
 * names and texts, and then always runs the mapping and field transfer from view2.
 */
using System;
using System.Linq;
using System.Text;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeViewChanged : BGMergeViewA
    {
        private readonly BGMetaView view2;

        public override OperationEnum Operation
        {
            get { return OperationEnum.Changed; }
        }

        public BGMergeViewChanged(BGMetaView view, BGMetaView view2) : base(view.Repo, view2.Repo, view)
        {
            this.view2 = view2;
        }

        public override string Details
        {
            get
            {
                var builder = new StringBuilder();
                AddDetail(builder, "Name", View.Name, view2.Name);
                AddDetail(builder, "Comment", View.Comment, view2.Comment);
                AddDetail(builder, "ControllerType", View.ControllerType, view2.ControllerType);

                var included = IdToString(View.Mappings.IncludedMetas);
                var included2 = IdToString(view2.Mappings.IncludedMetas);
                AddDetail(builder, "IncludedMetas", included, included2);

                return builder.ToString();
            }
        }

        private static string IdToString(BGId[] ids)
        {
            // Ids are sorted as strings, so the same set in another order yields the same text.
            // For example, ids y, x and x, y both give "x, y", and an empty array gives an empty
            // string.
            var strings = ids.Select(id => id.ToString()).ToList();
            strings.Sort();
            var builder = new StringBuilder();
            foreach (var s in strings)
            {
                if (builder.Length != 0) builder.Append(", ");
                builder.Append(s);
            }

            return builder.ToString();
        }

        public override void Apply()
        {
            BGMergeMetaA.Check(View, "view");
            // Both views are checked, so a system or addon-owned view on either side stops the
            // change.
            BGMergeMetaA.Check(view2, "view");

            if (!string.Equals(View.Name, view2.Name))
                View.Name = view2.Name;

            if (!string.Equals(View.Comment, view2.Comment))
                View.Comment = view2.Comment;

            if (!string.Equals(View.ControllerType, view2.ControllerType))
                View.ControllerType = view2.ControllerType;

            // Unlike the properties above, TransferFrom and ComplyFields run with no equality
            // check every time Apply runs.
            View.Mappings.TransferFrom(view2.Mappings);
            View.ComplyFields(view2);
        }
    }
}
