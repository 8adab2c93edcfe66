using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Diagram add-on: keeps the layout of the tables graph (a node position for each table or view)
    /// </summary>
    [BGAddon.AddonDescriptor(Name = "Diagram", ManagerType = "BansheeGz.BGDatabase.Editor.BGAddonManagerDiagram")]
    public class BGAddonDiagram : BGAddon
    {
        /// <summary>
        /// Position of one table's node
        /// </summary>
        [Serializable]
        public class MetaData
        {
            [SerializeField] private string metaId;
            public float X;
            public float Y;

            public BGId MetaId => BGId.Parse(metaId);

            internal string MetaIdString => metaId;

            public MetaData()
            {
            }

            public MetaData(BGId metaId)
            {
                this.metaId = metaId.ToString();
            }
        }

        [Serializable]
        private class Model
        {
            public List<MetaData> metas = new List<MetaData>();
        }

        private readonly Dictionary<BGId, MetaData> id2Data = new Dictionary<BGId, MetaData>();

        /// <summary>
        /// Stored position of the table (or view) with this id, or null
        /// </summary>
        public MetaData Get(BGId metaId) => id2Data.TryGetValue(metaId, out var data) ? data : null;

        /// <summary>
        /// Stored position of the table (or view) with this id, created if missing
        /// </summary>
        public MetaData Ensure(BGId metaId)
        {
            if (id2Data.TryGetValue(metaId, out var data)) return data;
            data = new MetaData(metaId);
            id2Data.Add(metaId, data);
            Repo?.Events.FireAnyChange();
            return data;
        }

        /// <summary>
        /// Removes all stored positions
        /// </summary>
        public void Clear() => id2Data.Clear();

        public override string ConfigToString()
        {
            var model = new Model();
            foreach (var data in id2Data.Values)
            {
                // tables deleted since are dropped
                if (Repo != null && Repo.GetMeta(data.MetaId) == null && Repo.GetView(data.MetaId) == null) continue;
                model.metas.Add(data);
            }

            return JsonUtility.ToJson(model);
        }

        public override void ConfigFromString(string config)
        {
            id2Data.Clear();
            if (string.IsNullOrEmpty(config)) return;
            var model = JsonUtility.FromJson<Model>(config);
            if (model?.metas == null) return;
            foreach (var data in model.metas)
            {
                if (data == null || !BGId.TryParse(data.MetaIdString, out var id)) continue;
                id2Data[id] = data;
            }
        }
    }
}
