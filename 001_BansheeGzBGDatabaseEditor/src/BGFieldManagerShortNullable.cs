/*
 * Edits a nullable short cell's value with the plain short field, clamped to the short range.
 */
namespace BansheeGz.BGDatabase.Editor
{
    //nullable short
    public class BGFieldManagerShortNullable : BGFieldManagerNullableA<short>
    {
        protected override short Edit(short value, BGFieldViewContext fieldContext) {
            return BGFieldManagerShort.Show(value, fieldContext);
        }
    }
}
