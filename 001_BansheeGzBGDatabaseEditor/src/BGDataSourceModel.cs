using System;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    //data source class is a monobehaviour, and so we need to serialize it: we can't just save it's type (like we do with the rest of model)
    //We need to save data source settings -> so we need a separate serializable class
    [Serializable]
    public class BGDataSourceModel : BGObjectWithNameI, ISerializationCallbackReceiver
    {
        /// <summary>
        /// A new id is made for each new model; a deserialized value replaces it.
        /// </summary>
        [SerializeField] public string DataSourceId = BGId.NewId.ToString();

        /// <summary>
        /// The data source is kept as its type name plus a config string, because the object itself
        /// is not serialized here.
        /// </summary>
        [SerializeField] private string DataSourceType;
        [SerializeField] private string Settings;

        [SerializeField] private string DataSourceName;

        public override string ToString()
        {
            return DataSourceName + ": " + DataSourceType;
        }

        public string Name
        {
            get { return DataSourceName; }
            set
            {
                // Setting the same name fires no change event.
                if (string.Equals(DataSourceName, value)) return;
                DataSourceName = value;
                BGSettingsEditor.FireChange();
            }
        }

        public BGId Id => new BGId(DataSourceId);

        public BGDataSource DataSource;

        /// <summary>
        /// With no data source the previous type and settings strings are left as they were.
        /// </summary>
        public void OnBeforeSerialize()
        {
            if (DataSource == null) return;
            // Full type name is stored so OnAfterDeserialize can create the same type again.
            DataSourceType = DataSource.GetType().FullName;
            Settings = DataSource.ConfigToString();
        }

        public void OnAfterDeserialize()
        {
            // With no stored type the data source stays null; with a type but no settings it keeps
            // its default config.
            if (string.IsNullOrEmpty(DataSourceType)) return;
            DataSource = BGEditorUtility.Create<BGDataSource>(DataSourceType);
            if (string.IsNullOrEmpty(Settings)) return;
            DataSource.ConfigFromString(Settings);
        }
    }
}
