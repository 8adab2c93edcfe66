/*
 * Setter unit that locates the target entity by name before writing field values.
 */
using System;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltSetByNameV1 : BGBoltSetterV1
    {
        protected override BGBoltLocatorV1 Locator => new BGBoltLocatorV1.LocateByName();

        public BGBoltSetByNameV1(BuildContext context) : base(context, "SetByName")
        {
        }
    }
}
