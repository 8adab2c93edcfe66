/*
 * Edits the value of a nullable long cell with the plain long manager's field.
 */
namespace BansheeGz.BGDatabase.Editor
{
    //nullable long
    public class BGFieldManagerLongNullable : BGFieldManagerNullableA<long>
    {
        protected override long Edit(long value, BGFieldViewContext fieldContext) {
            return BGFieldManagerLong.Show(value, fieldContext);
        }
    }
}
