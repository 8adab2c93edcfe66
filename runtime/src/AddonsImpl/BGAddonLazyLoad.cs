using System;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Lazy load add-on: settings for loading table content only when it is queried
    /// </summary>
    [BGAddon.AddonDescriptor(Name = "LazyLoad", ManagerType = "BansheeGz.BGDatabase.Editor.BGAddonManagerLazyLoad")]
    public class BGAddonLazyLoad : BGAddon
    {
        [Serializable]
        private class Model
        {
            public bool disconnectEntity;
            public bool enabledForPlayMode;
        }

        private Model model = new Model();

        /// <summary>
        /// While rows of BGEntityGo objects are not loaded, no error checks are done for them
        /// </summary>
        public bool DisconnectEntity
        {
            get => model.disconnectEntity;
            set
            {
                if (model.disconnectEntity == value) return;
                model.disconnectEntity = value;
                Repo?.Events.FireAnyChange();
            }
        }

        /// <summary>
        /// Lazy loading also works in builds
        /// </summary>
        public bool EnabledForPlayMode
        {
            get => model.enabledForPlayMode;
            set
            {
                if (model.enabledForPlayMode == value) return;
                model.enabledForPlayMode = value;
                Repo?.Events.FireAnyChange();
            }
        }

        public override string ConfigToString() => JsonUtility.ToJson(model);

        public override void ConfigFromString(string config) => model = string.IsNullOrEmpty(config) ? new Model() : JsonUtility.FromJson<Model>(config) ?? new Model();
    }
}
