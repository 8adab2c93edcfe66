using System;
using System.Text.Json.Serialization;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Google Sheets spreadsheet data source: one sheet a table, first row: column names.
    /// The service's address is https://sheets.googleapis.com (sign-in: Google's OAuth endpoints) unless the environment variable
    /// BG_GOOGLE_SHEETS_URL gives another base address (runs and tests point it at the stand-in, http://127.0.0.1:port).
    /// </summary>
    [BGDataSource.Descriptor(Name = "GoogleSheets", SupportSettings = true)]
    public class BGDsGoogleSheets : BGDataSource, BGNameConfigOwner
    {
        /// <summary>
        /// How the service is accessed (the order is the editor's buttons order)
        /// </summary>
        public enum DataSourceTypeEnum
        {
            /// <summary>
            /// OAuth 2.0 client: read/write with the user's tokens
            /// </summary>
            OAth2 = 0,

            /// <summary>
            /// Service account: read/write with a signed assertion (client email + private key)
            /// </summary>
            ServiceAccount = 1,

            /// <summary>
            /// API key: read only, public spreadsheets
            /// </summary>
            ApiKey = 2,

            /// <summary>
            /// Anonymous: read only, the public spreadsheet downloaded as an xlsx file
            /// </summary>
            Anonymous = 3,

            PublicSpreadSheetAPIv2 = ApiKey,
            PublicSpreadSheetAnonymous = Anonymous,
            AnonymousExport = Anonymous
        }

        /// <summary>
        /// How numbers in cells are read
        /// </summary>
        public enum ReadFormatEnum
        {
            SystemDefault,
            InvariantCulture,
            Specific,
            GoogleSheetLocale
        }

        /// <summary>
        /// How numbers are written to cells
        /// </summary>
        public enum WriteFormatEnum
        {
            SystemDefault,
            InvariantCulture,
            Specific,
            GoogleSheetLocale
        }

        public const string UrlVariable = "BG_GOOGLE_SHEETS_URL";

        public DataSourceTypeEnum DataSourceType;
        public string SpreadSheetId;
        public string ClientId;
        public string ClientSecret;
        public string ApplicationName;
        public string ClientEmail;
        public string PrivateKey;
        public string APIKey;
        public string AccessToken;
        public string RefreshToken;

        public ReadFormatEnum ReadFormat = ReadFormatEnum.InvariantCulture;
        public string ReadFormatCountry;
        public WriteFormatEnum WriteFormat = WriteFormatEnum.InvariantCulture;
        public string WriteFormatCountry;

        public BGSyncNameMapConfig nameMapConfig;
        public bool nameMapConfigEnabled;
        public BGSyncIdConfig IdConfig = new BGSyncIdConfig();
        public bool IdConfigEnabled;
        public BGSyncRelationsConfig RelationsConfig = new BGSyncRelationsConfig();
        public bool RelationsConfigEnabled;
        public BGSyncDisabledConfig DisabledConfig;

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

        [JsonIgnore] public override bool IsExportAllowed => base.IsExportAllowed && DataSourceType != DataSourceTypeEnum.ApiKey && DataSourceType != DataSourceTypeEnum.Anonymous;

        public override string Error
        {
            get
            {
                if (string.IsNullOrEmpty(SpreadSheetId)) return "Spreadsheet ID is not set";
                switch (DataSourceType)
                {
                    case DataSourceTypeEnum.OAth2:
                        if (string.IsNullOrEmpty(ClientId)) return "Client Id is not set";
                        if (string.IsNullOrEmpty(ClientSecret)) return "Client secret is not set";
                        return null;
                    case DataSourceTypeEnum.ServiceAccount:
                        if (string.IsNullOrEmpty(ClientEmail)) return "Client email is not set";
                        if (string.IsNullOrEmpty(PrivateKey)) return "Private key is not set";
                        return null;
                    case DataSourceTypeEnum.ApiKey:
                        return string.IsNullOrEmpty(APIKey) ? "API key is not set" : null;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// The service's base address
        /// </summary>
        [JsonIgnore]
        public static string ServiceUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable(UrlVariable);
                return string.IsNullOrEmpty(url) ? null : url.TrimEnd('/');
            }
        }

        /// <summary>
        /// A service instance not bound to a data source (to see which features the service has)
        /// </summary>
        [JsonIgnore] public static BGGoogleSheetServiceI NotInitiatedService => new BGGoogleSheetService(null);

        /// <summary>
        /// The service for this data source (requests are sent when it's used)
        /// </summary>
        [JsonIgnore] public BGGoogleSheetServiceI Service => new BGGoogleSheetService(this);

        /// <summary>
        /// The service for this data source; throws if the data source is not set up
        /// </summary>
        public BGGoogleSheetServiceI TryToCreateService(BGLogger logger)
        {
            var error = Error;
            if (error != null) throw new BGException("Google Sheets data source error: $", error);
            logger?.AppendLine("Google Sheets service: $, spreadsheet $", DataSourceType, SpreadSheetId);
            return new BGGoogleSheetService(this) { Logger = logger };
        }

        public BGGoogleSheetServiceI TryToCreateService() => TryToCreateService(null);
    }
}
