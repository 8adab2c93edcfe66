using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Editor of one data source (right pane of Export/Import -> Data Sources). A subclass says which data source type it
    /// edits with the DS attribute; BGSplitPaneSync finds the subclasses by reflection.
    /// </summary>
    public abstract class BGPaneDs
    {
        /// <summary>
        /// The data source type the pane edits
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        public class DSAttribute : Attribute
        {
            public Type DataSourceType { get; set; }
        }

        protected BGDataSourceModel model;

        /// <summary>
        /// The edited data source
        /// </summary>
        protected BGDataSource DataSource => model?.DataSource;

        public virtual void Init(BGDataSourceModel model)
        {
            this.model = model;
        }

        public abstract void Gui();
    }
}
