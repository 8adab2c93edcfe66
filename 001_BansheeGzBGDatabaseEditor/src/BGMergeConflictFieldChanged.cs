/*
 * Represents a conflict on one property of a field, with the field taken from databases #0, #1 and
 * #2. The type value selects which property GetValue reads for display and which property
 * ApplyInternal copies from field #2 to field #1. CanApply checks only renames: it asks field #1's
 * meta to validate field #2's name and returns the exception message as the objection. For every
 * other property it returns null, meaning no objection.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeConflictFieldChanged : BGMergeConflictA
    {
        private readonly BGField field0;
        private readonly BGField field1;
        private readonly BGField field2;
        /// <summary>
        /// Decides both the label (for example "Field.Comment") and the property that is shown and
        /// copied.
        /// </summary>
        private readonly BGMerge3FieldChanged.TypeEnum type;

        public override string Object => "Field." + type;
        public override string Value0 => GetValue(field0);
        public override string Value1 => GetValue(field1);
        public override string Value2 => GetValue(field2);

        public BGMergeConflictFieldChanged(BGField field0, BGField field1, BGField field2, BGMerge3FieldChanged.TypeEnum type) : base(BGMergeModelA.SourceEnum.Field)
        {
            this.field0 = field0;
            this.field1 = field1;
            this.field2 = field2;
            this.type = type;
        }

        /// <summary>
        /// Returns null when the change can go ahead, otherwise a message. If CheckFieldName
        /// rejects field #2's name for field #1's meta, the message of the thrown exception is
        /// returned.
        /// </summary>
        public override string CanApply()
        {
            switch (type)
            {
                case BGMerge3FieldChanged.TypeEnum.Name:
                    try
                    {
                        field1.Meta.CheckFieldName(field2.Name);
                    }
                    catch (Exception e)
                    {
                        return e.Message;
                    }
                    break;
            }

            return null;
        }

        public override void ApplyInternal()
        {
            switch (type)
            {
                case BGMerge3FieldChanged.TypeEnum.Name:
                    field1.Name = field2.Name;
                    break;
                case BGMerge3FieldChanged.TypeEnum.ControllerType:
                    field1.ControllerType = field2.ControllerType;
                    break;
                case BGMerge3FieldChanged.TypeEnum.Comment:
                    field1.Comment = field2.Comment;
                    break;
                case BGMerge3FieldChanged.TypeEnum.DefaultValue:
                    field1.DefaultValue = field2.DefaultValue;
                    break;
                case BGMerge3FieldChanged.TypeEnum.UserDefinedReadonly:
                    field1.UserDefinedReadonly = field2.UserDefinedReadonly;
                    break;
                case BGMerge3FieldChanged.TypeEnum.CustomStringFormatter:
                    field1.CustomStringFormatterTypeAsString = field2.CustomStringFormatterTypeAsString;
                    break;
                case BGMerge3FieldChanged.TypeEnum.Config:
                    // The config is transferred as text: field #2's ConfigToString output is
                    // parsed into field #1 by ConfigFromString.
                    field1.ConfigFromString(field2.ConfigToString());
                    break;
                default:
                    // Any TypeEnum value not handled here throws. A new enum member therefore
                    // needs a case both here and in GetValue.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string GetValue(BGField m)
        {
            // Field #0 may be null, and display then falls back to "N/A".
            if (m == null)
            {
                return "N/A";
            }

            string result;
            switch (type)
            {
                case BGMerge3FieldChanged.TypeEnum.Name:
                    result = m.Name;
                    break;
                case BGMerge3FieldChanged.TypeEnum.ControllerType:
                    result = m.ControllerType;
                    break;
                case BGMerge3FieldChanged.TypeEnum.Comment:
                    result = m.Comment;
                    break;
                case BGMerge3FieldChanged.TypeEnum.DefaultValue:
                    result = m.DefaultValue;
                    break;
                case BGMerge3FieldChanged.TypeEnum.UserDefinedReadonly:
                    // The flag is shown through bool.ToString, giving "True" or "False".
                    result = m.UserDefinedReadonly.ToString();
                    break;
                case BGMerge3FieldChanged.TypeEnum.CustomStringFormatter:
                    result = m.CustomStringFormatterTypeAsString;
                    break;
                case BGMerge3FieldChanged.TypeEnum.Config:
                    result = m.ConfigToString();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }
    }
}
