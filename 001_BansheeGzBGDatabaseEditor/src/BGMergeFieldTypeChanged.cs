/*
 * Merge step for a field whose type differs between the two databases. It reports an `Order` of 19
 * and a "Type changed (A->B)" description built from attribute names. `Apply` replaces the local
 * field through `BGChangeFieldTypeWindow`, cloning `field2` with the local field's id.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeFieldTypeChanged : BGMergeFieldA
    {
        private readonly BGField field2;
        public override OperationEnum Operation
        {
            get { return OperationEnum.Changed; }
        }

        public override int Order
        {
            get
            {
                //so it will go before changed
                return base.Order -1;
            }
        }

        public override string Details
        {
            get
            {
                var x = BGAttribute.GetName(Field.GetType());
                var y = BGAttribute.GetName(field2.GetType());
                return "Type changed (" + x + "->" + y + ")";
            }
        }

        public BGMergeFieldTypeChanged(BGField field, BGField field2) : base(field.Meta.Repo, field2.Meta.Repo, field)
        {
            this.field2 = field2;
        }

        public override void Apply()
        {
            // The factory clones `field2` into the meta it is given, using `Field.Id`, so the new
            // field keeps the local id.
            BGChangeFieldTypeWindow.ChangeFieldType(Field, m => field2.Clone(m, Field.Id));
        }
    }
}
