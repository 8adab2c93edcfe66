/*
 * Defines a generated "Delete" unit. Its entry code reads an index from the flow through GetIndex
 * and deletes the meta's entity at that index. The locator selects lookup by index.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltDeleteV1 : BGBoltMetaAV1
    {
        public BGBoltDeleteV1(BGBoltMetaAV1.BuildContext context) : base(context, "Delete")
        {
        }

        public override Action<BGCodeGenBuilder.BuilderI> EnterMethod => Enter;

        private void Enter(BGCodeGenBuilder.BuilderI b)
        {
            b.AppendLine("var index = $(flow);", "GetIndex");
            b.AppendLine("$.GetEntity(index).Delete();", "MetaDefault");
        }

        protected override BGBoltLocatorV1 Locator => new BGBoltLocatorV1.LocateByIndex();
    }
}
