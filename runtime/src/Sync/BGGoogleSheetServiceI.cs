namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Google Sheets service, first version: positional arguments, no configs
    /// </summary>
    public interface BGGoogleSheetServiceI
    {
        void Export(BGLogger logger, BGRepo repo, BGMergeSettingsEntity settingsEntity, BGMergeSettingsMeta settingsMeta, bool transferRowsOrder);

        void Import(BGLogger logger, BGRepo repo, BGMergeSettingsEntity settingsEntity, BGMergeSettingsMeta settingsMeta, bool updateNewIds, bool transferRowsOrder);

        /// <summary>
        /// Sign-in service giving OAuth tokens for the data source's client
        /// </summary>
        BGGoogleSheetRefreshTokenServiceI CreateRefreshTokenService();
    }

    /// <summary>
    /// Service with tasks and the names mapping config
    /// </summary>
    public interface BGGoogleSheetServiceV2 : BGGoogleSheetServiceI
    {
        void Export(BGGoogleSheetServiceV2ExportTask task);
        void Import(BGGoogleSheetServiceV2ImportTask task);
    }

    /// <summary>
    /// Service with rows mapping and references mapping configs
    /// </summary>
    public interface BGGoogleSheetServiceV3 : BGGoogleSheetServiceV2
    {
        void Export(BGGoogleSheetServiceV3ExportTask task);
        void Import(BGGoogleSheetServiceV3ImportTask task);
    }

    /// <summary>
    /// Service with number formats
    /// </summary>
    public interface BGGoogleSheetServiceV4 : BGGoogleSheetServiceV3
    {
        void Export(BGGoogleSheetServiceV4ExportTask task);
        void Import(BGGoogleSheetServiceV4ImportTask task);
    }

    /// <summary>
    /// Reads the structure (sheets and columns) of the spreadsheet for the import structure wizard
    /// </summary>
    public interface BGGoogleSheetDataStructureProvider
    {
        BGSyncDataStructure Extract(BGGoogleSheetDataStructureProviderContext context);
    }

    public class BGGoogleSheetDataStructureProviderContext
    {
        public BGLogger logger;
    }

    /// <summary>
    /// Reads the spreadsheet's name and locale
    /// </summary>
    public interface BGGoogleSheetSpreadsheetInfoProvider
    {
        BGSpreadsheetInfo GetInfo();
    }

    public class BGSpreadsheetInfo
    {
        public string name;
        public string locale;
    }

    /// <summary>
    /// OAuth sign-in where the person copies the code from the browser
    /// </summary>
    public interface BGGoogleSheetRefreshTokenServiceI
    {
        /// <summary>
        /// Sign-in page address
        /// </summary>
        string Url { get; }

        void Exchange(string code, out string accessToken, out string refreshToken);
    }

    /// <summary>
    /// OAuth sign-in where the browser is redirected to a local port with the code
    /// </summary>
    public interface BGGoogleSheetRefreshTokenServiceIV2 : BGGoogleSheetRefreshTokenServiceI
    {
        string GetUrl(int port);
        void Exchange(int port, string code, out string accessToken, out string refreshToken);
    }

    public class BGGoogleSheetServiceV2ExportTask
    {
        public BGLogger logger;
        public BGRepo repo;
        public BGMergeSettingsEntity modelSettingsEntity;
        public bool transferRowsOrder;
        public BGSyncNameMapConfig nameMapConfig;
    }

    public class BGGoogleSheetServiceV3ExportTask : BGGoogleSheetServiceV2ExportTask
    {
        public BGSyncIdConfig idConfig;
        public BGSyncRelationsConfig relationsConfig;
        public bool printWarnings;
    }

    public class BGGoogleSheetServiceV4ExportTask : BGGoogleSheetServiceV3ExportTask
    {
        public BGDsGoogleSheets.ReadFormatEnum ReadFormat;
        public string ReadFormatCountry;
        public BGDsGoogleSheets.WriteFormatEnum WriteFormat;
        public string WriteFormatCountry;
    }

    public class BGGoogleSheetServiceV2ImportTask
    {
        public BGLogger logger;
        public BGRepo repo;
        public BGMergeSettingsEntity modelSettingsEntity;
        public bool updateNewIds;
        public bool transferRowsOrder;
        public BGSyncNameMapConfig nameMapConfig;
    }

    public class BGGoogleSheetServiceV3ImportTask : BGGoogleSheetServiceV2ImportTask
    {
        public BGSyncIdConfig idConfig;
        public BGSyncRelationsConfig relationsConfig;
        public bool printWarnings;
    }

    public class BGGoogleSheetServiceV4ImportTask : BGGoogleSheetServiceV3ImportTask
    {
        public BGDsGoogleSheets.ReadFormatEnum ReadFormat;
        public string FloatingFormatCountry;
    }
}
