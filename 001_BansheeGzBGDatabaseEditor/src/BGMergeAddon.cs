/*
 * Merge entries for addons. The base keeps the first repository's addon, reports it as an Addon
 * source and sorts it with order 1. The changed entry pairs it with the second repository's addon,
 * shows the two config strings as the difference, and applies by loading the second config into
 * the first addon.
 */
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMergeAddonA : BGMergeModelA
    {
        private readonly BGAddon addon;

        public BGAddon Addon => addon;

        public override SourceEnum Source => SourceEnum.Addon;

        public override string SourceName => addon.Name;

        public override int Order => 1;

        protected BGMergeAddonA(BGRepo repo, BGRepo repo2, BGAddon addon) : base(repo, repo2)
        {
            this.addon = addon;
        }
    }


    public class BGMergeAddonChanged : BGMergeAddonA
    {
        public override OperationEnum Operation => OperationEnum.Changed;
        private readonly BGAddon addon2;

        public BGMergeAddonChanged(BGRepo repo, BGRepo repo2, BGAddon addon, BGAddon addon2) : base(repo, repo2, addon)
        {
            this.addon2 = addon2;
        }

        public override string Details
        {
            get
            {
                var buffer = new System.Text.StringBuilder();
                AddDetail(buffer, "Config", Addon.ConfigToString(), addon2.ConfigToString());
                return buffer.ToString();
            }
        }

        public override void Apply()
        {
            // The transfer goes through the serialized config string, so the first addon's
            // settings are replaced by whatever the second one serializes.
            Addon.ConfigFromString(addon2.ConfigToString());
        }
    }
}
