/*
 * Describes one saved import or export job: its type, serialized settings, data source id and
 * options, and the entity and meta merge settings it uses. Changes to those merge settings are
 * forwarded to BGSettingsEditor.FireChange, through the constructor's subscriptions and, after
 * Unity deserialization, through subscriptions on each individual setting.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /* ReSharper disable InconsistentNaming */
    [Serializable]
    public class BGSyncModel : BGObjectWithNameI, ISerializationCallbackReceiver
    {
        public string JobType;
        public string Settings;
        public string SyncName;

        /// <summary>
        /// Every new instance gets a fresh id, which deserialization overwrites with the stored
        /// one; Id rebuilds a BGId from this string on each access.
        /// </summary>
        public string SyncId = BGId.NewId.ToString();

        public string DataSourceId;
        public bool UpdateIdsOnImport = true;
        public bool TransferRowsOrder;
        public bool PrintWarnings;

        public BGDataSource.ActionsTypeEnum ActionsType;

        public BGMergeSettingsEntity SettingsEntity = new BGMergeSettingsEntity();
        public BGMergeSettingsMeta SettingsMeta = new BGMergeSettingsMeta();

        /* ReSharper disable MemberCanBePrivate.Global */
        /* ReSharper disable once UnusedAutoPropertyAccessor.Global */
        public string Log { get; set; }
        /* ReSharper disable once UnusedAutoPropertyAccessor.Global */
        public string LastRunTime { get; set; }
        /* ReSharper disable once UnusedAutoPropertyAccessor.Global */
        public int WarningCount { get; set; }

        public BGSyncModel()
        {
            SettingsEntity.OnChange += FireChangeEvent;
            SettingsMeta.OnChange += FireChangeEvent;
        }

        /// <summary>
        /// Static, so the subscribed handler keeps no reference to this model.
        /// </summary>
        private static void FireChangeEvent()
        {
            BGSettingsEditor.FireChange();
        }

        public string Name => SyncName;

        public BGId Id => new BGId(SyncId);

        public override string ToString()
        {
            return SyncName + ": " + JobType;
        }

        public void OnBeforeSerialize()
        {
            //nothing
        }

        /// <summary>
        /// Runs after Unity has filled the fields; attaches the handler to each setting that
        /// ForEachSetting visits in both merge settings objects.
        /// </summary>
        public void OnAfterDeserialize()
        {
            SettingsEntity.ForEachSetting(settings =>
            {
                settings.OnChange += FireChangeEvent;
            });
            SettingsMeta.ForEachSetting(settings =>
            {
                settings.OnChange += FireChangeEvent;
            });
        }
    }
}
