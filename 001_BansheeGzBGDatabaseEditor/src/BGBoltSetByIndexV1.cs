/*
 * Setter unit that locates the target entity by row index before writing field values.
 */
using System;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltSetByIndexV1 : BGBoltSetterV1
    {
        protected override BGBoltLocatorV1 Locator => new BGBoltLocatorV1.LocateByIndex();

        public BGBoltSetByIndexV1(BuildContext context) : base(context, "SetByIndex")
        {
        }
    }
}
