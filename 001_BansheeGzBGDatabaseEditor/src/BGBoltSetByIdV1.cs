/*
 * Setter unit that locates the target entity by Id string before writing field values.
 */
using System;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltSetByIdV1 : BGBoltSetterV1
    {
        protected override BGBoltLocatorV1 Locator => new BGBoltLocatorV1.LocateById();

        public BGBoltSetByIdV1(BuildContext context) : base(context, "SetById")
        {
            
        }
    }
}
