/*
 * Numeric operator that passes an entity when the result handed to Compare is negative.
 */
namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// 'Less than' operator
    /// </summary>
    public class BGFilterOperatorLessThan : BGFilterOperatorNumericA
    {
        public override string Name => "lessThan";

        protected override bool Compare(int compareResult)
        {
            return compareResult < 0;
        }
    }
}
