/*
 * Represents a conflict where a field's type differs between databases. Each side is shown by its
 * type's attribute name, and field #0 appears as "N/A" when null. Applying it runs
 * BGChangeFieldTypeWindow.ChangeFieldType on field #1, replacing it with a clone of field #2 made
 * for the given meta and keeping field #1's id.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeConflictFieldTypeChanged : BGMergeConflictA
    {
        private readonly BGField field0;
        private readonly BGField field1;
        private readonly BGField field2;

        public override string Object => "Field.Type";

        public override string Value0 => field0 != null ? BGAttribute.GetName(field0.GetType()): "N/A";
        public override string Value1 => BGAttribute.GetName(field1.GetType());
        public override string Value2 => BGAttribute.GetName(field2.GetType());

        public BGMergeConflictFieldTypeChanged(BGField field0, BGField field1, BGField field2) : base(BGMergeModelA.SourceEnum.Field)
        {
            this.field0 = field0;
            this.field1 = field1;
            this.field2 = field2;
            // Every conflict of this kind is flagged as a priority conflict.
            PriorityConflict = true;
        }

        public override void ApplyInternal()
        {
            BGChangeFieldTypeWindow.ChangeFieldType(field1, m => field2.Clone(m, field1.Id));
        }
    }
}
