/*
 * Base type for editor add-on managers, held in a static map from add-on type to manager. The map
 * is filled on first read of Type2Manager and is read through GetManager. Subclasses supply a view
 * and may hook into repo saving.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGAddonManagerA
    {
        private static readonly Dictionary<Type, BGAddonManagerA> type2Manager =
            new Dictionary<Type, BGAddonManagerA>();

        public static Dictionary<Type, BGAddonManagerA> Type2Manager
        {
            get
            {
                // An empty map triggers loading, so if loading adds nothing, it is tried again on
                // every access.
                if (type2Manager.Count == 0)
                    BGEditorUtility
                        .LoadManagers<BGAddonManagerA, BGAddon.AddonDescriptor>(
                            BGAddon.AddonTypes, type2Manager);

                return type2Manager;
            }
        }

        
        public abstract BGView GetView();

        public static BGAddonManagerA GetManager(Type addonType) =>
            BGUtil.Get(Type2Manager, addonType);

        public virtual void Save(BGRepoSavingContext repoSavingContext)
        {
        }

        public virtual void OnBeforeSave()
        {
        }

    }
}
