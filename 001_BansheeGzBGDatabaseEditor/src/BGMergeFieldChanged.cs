/*
 * Merge step for a field whose type matches in both databases but whose settings differ. `Details`
 * lists the name, default value, comment, controller type and serialized config of both sides.
 * `Apply` copies each of these from `field2` onto the local field.
 */
using System;
using System.Text;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeFieldChanged : BGMergeFieldA
    {
        private readonly BGField field2;
        public override OperationEnum Operation
        {
            get { return OperationEnum.Changed; }
        }

        public override string Details
        {
            get
            {
                var sb = new StringBuilder();
                AddDetail(sb, "Name", Field.Name, field2.Name);
                AddDetail(sb, "DefaultValue", Field.DefaultValue, field2.DefaultValue);
                AddDetail(sb, "Comment", Field.Comment, field2.Comment);
                AddDetail(sb, "ControllerType", Field.ControllerType, field2.ControllerType);
                // The config is compared and shown in its string form.
                AddDetail(sb, "Config", Field.ConfigToString(), field2.ConfigToString());
                return sb.ToString();
            }
        }

        public BGMergeFieldChanged(BGField field, BGField field2) : base(field.Meta.Repo, field2.Meta.Repo, field)
        {
            this.field2 = field2;
        }

        public override void Apply()
        {
            // Each property is assigned only when the two strings differ. Two nulls count as
            // equal.
            if (!string.Equals(Field.Name, field2.Name)) Field.Name = field2.Name;
            if (!string.Equals(Field.DefaultValue, field2.DefaultValue)) Field.DefaultValue = field2.DefaultValue;
            if (!string.Equals(Field.Comment, field2.Comment)) Field.Comment = field2.Comment;
            if (!string.Equals(Field.ControllerType, field2.ControllerType)) Field.ControllerType = field2.ControllerType;
            // The config is copied by serializing `field2` and parsing the result into the local
            // field.
            if (!string.Equals(Field.ConfigToString(), field2.ConfigToString())) Field.ConfigFromString(field2.ConfigToString());
        }
    }
}
