namespace BansheeGz.BGDatabase.Editor
{
    public partial class BGSyncNameMapConfigEditor
    {
        private partial class MetaTreeNameMapConfig
        {
            /// <summary>
            /// Tree of tables with their fields: both can be given a sheet/header name.
            /// </summary>
            public MetaTreeNameMapConfig(BGSyncNameMapConfig mapConfig, BGSyncNameMapConfigEditor editor) : base(new TreeConfig {IncludeFields = true})
            {
                this.mapConfig = mapConfig;
                this.editor = editor;
            }
        }
    }
}
