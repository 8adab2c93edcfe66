/*
 * Keeps entities whose numeric field value is strictly greater than the entered value.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGFilterOperatorMoreThan : BGFilterOperatorNumericA
    {
        public override string Name
        {
            get { return "moreThan"; }
        }

        protected override bool Compare(int compareResult)
        {
            return compareResult > 0;
        }
    }
}
