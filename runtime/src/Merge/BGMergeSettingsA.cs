using System;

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
    }
}
