using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base of merge settings objects (the settings and their per-table parts): a change event fired when a value changes.
    /// </summary>
    [Serializable]
    public abstract class BGMergeSettingsA
    {
        /// <summary>
        /// Fired after any value of these settings is changed.
        /// </summary>
        [field: NonSerialized] public event Action OnChange;

        protected void FireChange() => OnChange?.Invoke();

        /// <summary>
        /// Assigns the value and fires the change event if it differs.
        /// </summary>
        protected void Set<T>(ref T field, T value)
        {
            if (Equals(field, value)) return;
            field = value;
            FireChange();
        }

        //the per-table settings list helpers shared by the settings classes

        /// <summary>
        /// Per-table settings of the table in the list (null if none).
        /// </summary>
        protected static T FindMetaSettings<T>(List<T> list, BGId metaId, Func<T, string> metaIdOf) where T : BGMergeSettingsA
        {
            if (list == null) return null;
            var id = metaId.ToString();
            foreach (var settings in list)
                if (string.Equals(metaIdOf(settings), id))
                    return settings;
            return null;
        }

        /// <summary>
        /// Adds per-table settings to the list (created if null), forwarding their change events.
        /// </summary>
        protected T AddMetaSettings<T>(ref List<T> list, T settings) where T : BGMergeSettingsA
        {
            settings.OnChange += FireChange;
            (list ?? (list = new List<T>())).Add(settings);
            FireChange();
            return settings;
        }

        /// <summary>
        /// Removes per-table settings (if not null) from the list.
        /// </summary>
        protected void RemoveMetaSettings<T>(List<T> list, T settings) where T : BGMergeSettingsA
        {
            if (settings == null) return;
            list.Remove(settings);
            settings.OnChange -= FireChange;
            FireChange();
        }

        /// <summary>
        /// Calls the action for these settings and then for each per-table settings object of the list.
        /// </summary>
        protected void ForEachSettingIn<T>(List<T> list, Action<BGMergeSettingsA> action) where T : BGMergeSettingsA
        {
            action(this);
            if (list == null) return;
            foreach (var settings in list.ToArray()) action(settings);
        }
    }
}
