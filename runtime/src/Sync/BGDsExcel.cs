using System;
using System.Text.Json.Serialization;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Excel file (.xlsx or .xls) data source. One sheet a table: the first row holds the column names.
    /// </summary>
    [BGDataSource.Descriptor(Name = "Excel", SupportSettings = true)]
    public class BGDsExcel : BGDsFileBased, BGNameConfigOwner
    {
        public BGSyncNameMapConfig nameMapConfig;
        public bool nameMapConfigEnabled;
        public BGSyncIdConfig IdConfig = new BGSyncIdConfig();
        public bool IdConfigEnabled;
        public BGSyncRelationsConfig RelationsConfig = new BGSyncRelationsConfig();
        public bool RelationsConfigEnabled;
        public BGSyncDisabledConfig DisabledConfig;
        public BGSyncAssetsConfig AssetsConfig = new BGSyncAssetsConfig();
        public bool AssetsConfigEnabled;

        [JsonIgnore]
        public BGSyncNameMapConfig NameMapConfig
        {
            get => nameMapConfig;
            set => nameMapConfig = value;
        }

        [JsonIgnore]
        public bool NameMapConfigEnabled
        {
            get => nameMapConfigEnabled;
            set => nameMapConfigEnabled = value;
        }

        private static BGExcelServiceI service;

        /// <summary>
        /// The service reading and writing Excel files (through NPOI)
        /// </summary>
        public static BGExcelServiceI Service => service ?? (service = new BGExcelService());

        /// <summary>
        /// Is the file the xml-based format (.xlsx) rather than the binary one (.xls)
        /// </summary>
        public static bool UseXml(string path) => path == null || !path.EndsWith(".xls", StringComparison.OrdinalIgnoreCase);
    }
}
