/*
 * Represents a conflict on one property of an index, with the index taken from databases #0, #1
 * and #2. The property is one of Name, ControllerType, Comment or Config, chosen by type. GetValue
 * reads that property for display, showing index #0 as "N/A" when it is null. ApplyInternal copies
 * the property from index #2 to index #1. CanApply checks only renames and returns the message of
 * any exception from the meta's CheckFieldName.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeConflictIndexChanged : BGMergeConflictA
    {
        private readonly BGIndex index0;
        private readonly BGIndex index1;
        private readonly BGIndex index2;
        private readonly BGMerge3IndexChanged.TypeEnum type;

        public override string Object => "Index." + type;
        public override string Value0 => GetValue(index0);
        public override string Value1 => GetValue(index1);
        public override string Value2 => GetValue(index2);

        public BGMergeConflictIndexChanged(BGIndex index0, BGIndex index1, BGIndex index2, BGMerge3IndexChanged.TypeEnum type) : base(BGMergeModelA.SourceEnum.Index)
        {
            this.index0 = index0;
            this.index1 = index1;
            this.index2 = index2;
            this.type = type;
        }

        public override string CanApply()
        {
            switch (type)
            {
                case BGMerge3IndexChanged.TypeEnum.Name:
                    try
                    {
                        // Index names go through the meta's field-name check, so a name that check
                        // rejects is reported as the reason the change cannot be applied.
                        index1.Meta.CheckFieldName(index2.Name);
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
                case BGMerge3IndexChanged.TypeEnum.Name:
                    index1.Name = index2.Name;
                    break;
                case BGMerge3IndexChanged.TypeEnum.ControllerType:
                    index1.ControllerType = index2.ControllerType;
                    break;
                case BGMerge3IndexChanged.TypeEnum.Comment:
                    index1.Comment = index2.Comment;
                    break;
                case BGMerge3IndexChanged.TypeEnum.Config:
                    // The config is transferred as text: index #2's ConfigToString output is
                    // parsed into index #1.
                    index1.ConfigFromString(index2.ConfigToString());
                    break;
                default:
                    // TypeEnum values not handled here throw, and GetValue does the same.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string GetValue(BGIndex m)
        {
            if (m == null)
            {
                return "N/A";
            }

            string result;
            switch (type)
            {
                case BGMerge3IndexChanged.TypeEnum.Name:
                    result = m.Name;
                    break;
                case BGMerge3IndexChanged.TypeEnum.ControllerType:
                    result = m.ControllerType;
                    break;
                case BGMerge3IndexChanged.TypeEnum.Comment:
                    result = m.Comment;
                    break;
                case BGMerge3IndexChanged.TypeEnum.Config:
                    result = m.ConfigToString();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }
    }

}
