/*
 * Represents a conflict on a single cell: one field's value for one entity, with the field and
 * entity taken from databases #0, #1 and #2. Values are shown through each field's ToString at the
 * entity's index. The db#0 value appears as "N/A" when its field or entity is null. Applying
 * copies the db#2 value into the db#1 cell.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeConflictEntityChanged : BGMergeConflictA
    {
        private readonly BGField field0;
        private readonly BGField field1;
        private readonly BGField field2;
        private readonly BGEntity entity0;
        private readonly BGEntity entity1;
        private readonly BGEntity entity2;


        public BGField Field1 => field1;

        public BGField Field2 => field2;
        public BGEntity Entity1 => entity1;
        public BGEntity Entity2 => entity2;
        public BGField Field0 => field0;
        public BGEntity Entity0 => entity0;


        public BGMergeConflictEntityChanged(BGField field0, BGField field1, BGField field2, BGEntity entity0, BGEntity entity1, BGEntity entity2) : base(BGMergeModelA.SourceEnum.Entity)
        {
            this.field0 = field0;
            this.field1 = field1;
            this.field2 = field2;
            this.entity0 = entity0;
            this.entity1 = entity1;
            this.entity2 = entity2;
        }

        public override string Value0 => field0 != null && entity0 != null ? field0.ToString(entity0.Index): "N/A";
        public override string Value1 => field1.ToString(entity1.Index);
        public override string Value2 => field2.ToString(entity2.Index);
        public override string Object => "Field[" + field1.Name + "]";

        public override void ApplyInternal()
        {
            // Reads from field2 at entity2's id and index and writes to entity1's id in field1, so
            // the two entities do not need to be at the same row position.
            field1.CopyValue(field2, entity2.Id, entity2.Index, entity1.Id);
        }
    }
}
