/*
 * Edits a reference field by showing its stored value in the ID editor. The returned value is
 * written back only when it differs from the stored one.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFieldManagerReferenceA<T> : BGFieldManagerA
    {
        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity,
            BGFieldViewContext fieldContext)
        {
            var typedField = (BGFieldReferenceA<T>)field;
            var value = typedField.GetStoredValue(entity.Index);

            var newValue = BGFieldManagerId.Show(value, fieldContext);
            if (value == newValue)
                return;

            typedField.SetStoredValue(entity.Index, newValue);
        }
    }
}
