/*
 * Represents a merge conflict over an addon's configuration in databases #0, #1 and #2. Each
 * configuration is shown as a string. Applying it overwrites addon #1's configuration with addon
 * #2's serialized configuration.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeConflictAddonChanged : BGMergeConflictA
    {
        private readonly BGAddon addon0;
        private readonly BGAddon addon1;
        private readonly BGAddon addon2;


        public override string Value1 => addon1.ConfigToString();
        public override string Value2 => addon2.ConfigToString();
        /// <summary>
        /// Addon #0 may be null, in which case it is shown as "N/A". Addons #1 and #2 are read
        /// without a null check.
        /// </summary>
        public override string Value0 => addon0?.ConfigToString() ?? "N/A";
        public override string Object => "Config";

        public BGMergeConflictAddonChanged(BGAddon addon0, BGAddon addon1, BGAddon addon2) : base(BGMergeModelA.SourceEnum.Addon)
        {
            this.addon0 = addon0;
            this.addon1 = addon1;
            this.addon2 = addon2;
        }

        public override void ApplyInternal()
        {
            addon1.ConfigFromString(addon2.ConfigToString());
        }
    }
}
