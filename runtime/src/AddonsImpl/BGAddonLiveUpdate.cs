using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Where live update reads the updated data from (the order matches the editor's buttons)
    /// </summary>
    public enum BGLiveUpdateSourceTypeEnum
    {
        GoogleSheet,
        WebServer
    }

    /// <summary>
    /// HTTP method of a live update request (Default: plain GET without parameters and headers)
    /// </summary>
    public enum BGLiveUpdateHttpMethodEnum
    {
        Default,
        Get,
        Post
    }

    /// <summary>
    /// Format of the content a live update URL returns
    /// </summary>
    public enum BGLiveUpdateUrlTypeEnum
    {
        Json,
        Excel
    }

    /// <summary>
    /// Live update add-on: after the database is loaded, reads updated data from Google Sheets or web servers.
    /// Holds the settings of the data source, the request and the merge.
    /// </summary>
    [BGAddon.AddonDescriptor(Name = "LiveUpdate", ManagerType = "BansheeGz.BGDatabase.Editor.BGAddonManagerLiveUpdate")]
    public class BGAddonLiveUpdate : BGAddon
    {
        /// <summary>
        /// Which Google Sheets API is used to read the data
        /// </summary>
        public enum DataSourceTypeEnum
        {
            GoogleApi,
            VisualizationAPI,
            Excel
        }

        /// <summary>
        /// While true, reading rows does not start a live update load (the editor sets it while it draws)
        /// </summary>
        public static bool SuppressLoading { get; set; }

        private static readonly List<BGAddonLiveUpdate> instances = new List<BGAddonLiveUpdate>();

        static BGAddonLiveUpdate()
        {
            BGRepo.OnLoad += OnDefaultRepoLoad;
        }

        private static void OnDefaultRepoLoad(bool success)
        {
            if (!success || SuppressLoading || !BGRepo.Ok) return;
            var addon = BGRepo.I.Addons.Get<BGAddonLiveUpdate>();
            if (addon != null && !addon.ManualLoad && !(addon.InBuildOnly && Application.isEditor)) addon.Load();
        }

        /// <summary>
        /// Loads the updated data into the default database (with the settings of its live update add-on)
        /// </summary>
        public static void LoadDefault() => BGRepo.I.Addons.Get<BGAddonLiveUpdate>()?.Load();

        /// <summary>
        /// Reads the data source and merges its sheets into the database by the merge settings; on failure the data stays
        /// as it is and the error is in Error and the log
        /// </summary>
        public void Load()
        {
            log = new BGLiveUpdateLog(LogLevel);
            Error = null;
            try
            {
                var book = ReadBook();
                var logger = new BGLogger(true);
                BGSyncEngine.ForTask(Repo, logger, MergeSettings, null, null, null, false, false).Import(book);
                log.AppendInfo(logger.Log);
            }
            catch (Exception e)
            {
                Error = e.Message;
                log.AppendError(e.Message);
            }

            if (PrintLogOnLoad) Debug.Log(log.GetLog());
        }

        private BGSyncBook ReadBook()
        {
            var book = new BGSyncBook();
            if (SourceType == BGLiveUpdateSourceTypeEnum.WebServer)
            {
                foreach (var url in Urls.urls)
                {
                    if (url.URLType != BGLiveUpdateUrlTypeEnum.Excel) throw new BGException("$: only Excel content is supported", url.URL);
                    var context = new BGLiveUpdateLoaderA.LoadContext(url.URL, log, url.HttpMethod);
                    url.HttpParameters?.ForEach(p => context.Parameters.Add(new KeyValuePair<string, string>(p.Name, p.GetValue())));
                    url.HttpHeaders?.ForEach(h => context.Headers.Add(new KeyValuePair<string, string>(h.Name, h.GetValue())));
                    book.Sheets.AddRange(LoadExcel(context).Sheets);
                }

                return book;
            }

            switch (DataSourceType)
            {
                case DataSourceTypeEnum.GoogleApi:
                    book = new BGGoogleSheetService(new BGDsGoogleSheets {DataSourceType = BGDsGoogleSheets.DataSourceTypeEnum.ApiKey, SpreadSheetId = SpreadsheetId, APIKey = ApiKey}).ReadBook();
                    break;
                case DataSourceTypeEnum.Excel:
                    book = LoadExcel(new BGLiveUpdateLoaderA.LoadContext(BGLiveUpdateDataSourceExcelExport.GetUrl(SpreadsheetId), log, BGLiveUpdateHttpMethodEnum.Default));
                    break;
                default:
                    throw new BGException("$ data source is not supported: choose GoogleSheets API or Excel export", DataSourceType);
            }

            log.AppendInfo("Spreadsheet $: $ sheet(s) read", SpreadsheetId, book.Sheets.Count);
            return book;
        }

        private BGSyncBook LoadExcel(BGLiveUpdateLoaderA.LoadContext context)
        {
            BGLiveUpdateLoaderA.LoadResult<byte[]> result = null;
            new BGLiveUpdateLoaderWebClient((int) (Timeout * 1000)).LoadBinary(context, r => result = r);
            if (result.IsError) throw new BGException(result.Error);
            return BGExcelService.Read(BGExcelService.Open(result.Result, true));
        }

        /// <summary>
        /// Forgets the state of previous loads (the editor calls it when the default database is reset)
        /// </summary>
        public static void Reset()
        {
            lock (instances)
            {
                foreach (var addon in instances)
                {
                    addon.Error = null;
                    addon.log = null;
                }
            }
        }

        public override void OnAdded()
        {
            lock (instances) instances.Add(this);
        }

        public override void OnRemoved()
        {
            lock (instances) instances.Remove(this);
        }

        [Serializable]
        private class Model
        {
            public BGLiveUpdateSourceTypeEnum sourceType;
            public DataSourceTypeEnum dataSourceType;
            public string spreadsheetId;
            public string apiKey;
            public float timeout = 10;
            public bool manualLoad;
            public bool forceAsynchronous;
            public bool inBuildOnly = true;
            public bool applyLastOnFailure;
            public BGLiveUpdateLog.LogLevelEnum logLevel = BGLiveUpdateLog.LogLevelEnum.Warning;
            public bool printLogOnLoad;
            public string valueResolverType;
            public List<BGLiveUpdateUrl.Model> urls = new List<BGLiveUpdateUrl.Model>();
            public BGMergeSettingsEntity mergeSettings = new BGMergeSettingsEntity();
        }

        private Model model = new Model();
        private BGLiveUpdateUrls urls;
        private BGLiveUpdateLog log;

        /// <summary>
        /// Error of the last load attempt (null if it went well or there was none)
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Log of the last load attempt
        /// </summary>
        public BGLiveUpdateLog Log => log ?? (log = new BGLiveUpdateLog(LogLevel));

        public BGLiveUpdateSourceTypeEnum SourceType
        {
            get => model.sourceType;
            set => Set(ref model.sourceType, value);
        }

        public DataSourceTypeEnum DataSourceType
        {
            get => model.dataSourceType;
            set => Set(ref model.dataSourceType, value);
        }

        public string SpreadsheetId
        {
            get => model.spreadsheetId;
            set => Set(ref model.spreadsheetId, value);
        }

        public string ApiKey
        {
            get => model.apiKey;
            set => Set(ref model.apiKey, value);
        }

        /// <summary>
        /// The web servers' URLs (WebServer source)
        /// </summary>
        public BGLiveUpdateUrls Urls => urls ?? (urls = new BGLiveUpdateUrls(this));

        /// <summary>
        /// Timeout of a web request, in seconds
        /// </summary>
        public float Timeout
        {
            get => model.timeout;
            set => Set(ref model.timeout, value);
        }

        /// <summary>
        /// Not run automatically after load; started from code
        /// </summary>
        public bool ManualLoad
        {
            get => model.manualLoad;
            set => Set(ref model.manualLoad, value);
        }

        public bool ForceAsynchronous
        {
            get => model.forceAsynchronous;
            set => Set(ref model.forceAsynchronous, value);
        }

        /// <summary>
        /// Not run in the editor, only in builds
        /// </summary>
        public bool InBuildOnly
        {
            get => model.inBuildOnly;
            set => Set(ref model.inBuildOnly, value);
        }

        /// <summary>
        /// Does the add-on load data when the database is loaded in the editor? (not manual and not in builds only)
        /// </summary>
        public bool IsLoadingOnStartInEditor => !ManualLoad && !InBuildOnly;

        /// <summary>
        /// The last data loaded is kept and applied if loading fails
        /// </summary>
        public bool ApplyLastOnFailure
        {
            get => model.applyLastOnFailure;
            set => Set(ref model.applyLastOnFailure, value);
        }

        public BGLiveUpdateLog.LogLevelEnum LogLevel
        {
            get => model.logLevel;
            set => Set(ref model.logLevel, value);
        }

        public bool PrintLogOnLoad
        {
            get => model.printLogOnLoad;
            set => Set(ref model.printLogOnLoad, value);
        }

        /// <summary>
        /// Full name of the type that converts the values read (null for none)
        /// </summary>
        public string ValueResolverType
        {
            get => model.valueResolverType;
            set => Set(ref model.valueResolverType, value);
        }

        /// <summary>
        /// Which tables and fields the loaded data updates, and how
        /// </summary>
        public BGMergeSettingsEntity MergeSettings => model.mergeSettings;

        internal void FireChange() => Repo?.Events.FireAnyChange();

        private void Set<T>(ref T field, T value)
        {
            if (Equals(field, value)) return;
            field = value;
            FireChange();
        }

        public override string ConfigToString()
        {
            model.urls = Urls.ToModel();
            return JsonUtility.ToJson(model);
        }

        public override void ConfigFromString(string config)
        {
            model = string.IsNullOrEmpty(config) ? new Model() : JsonUtility.FromJson<Model>(config) ?? new Model();
            if (model.mergeSettings == null) model.mergeSettings = new BGMergeSettingsEntity();
            Urls.FromModel(model.urls);
        }
    }

    /// <summary>
    /// The web server URLs of the live update add-on
    /// </summary>
    public class BGLiveUpdateUrls
    {
        private readonly BGAddonLiveUpdate addon;

        /// <summary>
        /// The URLs (the editor's table reads this list)
        /// </summary>
        public readonly List<BGLiveUpdateUrl> urls = new List<BGLiveUpdateUrl>();

        public BGLiveUpdateUrls(BGAddonLiveUpdate addon)
        {
            this.addon = addon;
        }

        /// <summary>
        /// Adds a new empty URL
        /// </summary>
        public BGLiveUpdateUrl AddUrl()
        {
            var url = new BGLiveUpdateUrl(addon);
            urls.Add(url);
            addon?.FireChange();
            return url;
        }

        /// <summary>
        /// Deletes the URL with this index
        /// </summary>
        public void DeleteUrl(int index)
        {
            if (index < 0 || index >= urls.Count) return;
            urls.RemoveAt(index);
            addon?.FireChange();
        }

        internal List<BGLiveUpdateUrl.Model> ToModel() => urls.ConvertAll(url => url.ToModel());

        internal void FromModel(List<BGLiveUpdateUrl.Model> models)
        {
            urls.Clear();
            if (models == null) return;
            foreach (var model in models)
            {
                if (model == null) continue;
                var url = new BGLiveUpdateUrl(addon);
                url.FromModel(model);
                urls.Add(url);
            }
        }
    }

    /// <summary>
    /// One web server URL of the live update add-on: the address, the format of its content, the table it updates,
    /// and the HTTP method, parameters and headers of the request
    /// </summary>
    public class BGLiveUpdateUrl
    {
        /// <summary>
        /// A name/value pair whose value may come from a calc graph
        /// </summary>
        public abstract class ParameterWithGraph
        {
            internal BGLiveUpdateUrl owner;
            private string name;
            private string value;
            private BGCalcGraph graph;

            public string Name
            {
                get => name;
                set
                {
                    if (string.Equals(name, value)) return;
                    name = value;
                    owner?.FireChange();
                }
            }

            /// <summary>
            /// The value (used when there is no graph)
            /// </summary>
            public string Value
            {
                get => value;
                set
                {
                    if (string.Equals(this.value, value)) return;
                    this.value = value;
                    owner?.FireChange();
                }
            }

            /// <summary>
            /// The graph that computes the value (null for none)
            /// </summary>
            public BGCalcGraph Graph
            {
                get => graph;
                set
                {
                    if (ReferenceEquals(graph, value)) return;
                    graph = value;
                    owner?.FireChange();
                }
            }

            /// <summary>
            /// The value to send: the graph's result, or Value if there is no graph
            /// </summary>
            public string GetValue()
            {
                if (graph == null) return value;
                var context = BGCalcFlowContext.Get();
                try
                {
                    context.Graph = graph;
                    context.GraphType = BGCalcGraphTypeEnum.Graph;
                    return graph.Execute<string>(context);
                }
                finally
                {
                    BGCalcFlowContext.Return(context);
                }
            }

            internal ParameterModel ToModel() => new ParameterModel {name = name, value = value, graph = graph?.ToJsonString()};

            internal void FromModel(ParameterModel model)
            {
                name = model.name;
                value = model.value;
                graph = null;
                if (string.IsNullOrEmpty(model.graph)) return;
                graph = BGCalcGraph.ExistingGraph();
                graph.FromJsonString(model.graph);
            }
        }

        /// <summary>
        /// HTTP request parameter
        /// </summary>
        public class HttpParameter : ParameterWithGraph
        {
        }

        /// <summary>
        /// HTTP request header
        /// </summary>
        public class HttpHeader : ParameterWithGraph
        {
        }

        private readonly BGAddonLiveUpdate addon;
        private string url;
        private BGLiveUpdateUrlTypeEnum urlType;
        private string metaId;
        private BGLiveUpdateHttpMethodEnum httpMethod;
        private List<HttpParameter> httpParameters;
        private List<HttpHeader> httpHeaders;

        public BGLiveUpdateUrl(BGAddonLiveUpdate addon)
        {
            this.addon = addon;
        }

        /// <summary>
        /// The address, with protocol (e.g. http://127.0.0.1:8080/data)
        /// </summary>
        public string URL
        {
            get => url;
            set => Set(ref url, value);
        }

        public BGLiveUpdateUrlTypeEnum URLType
        {
            get => urlType;
            set => Set(ref urlType, value);
        }

        /// <summary>
        /// Id (as a string) of the table this URL updates (null for not set)
        /// </summary>
        public string MetaId
        {
            get => metaId;
            set => Set(ref metaId, value);
        }

        public BGLiveUpdateHttpMethodEnum HttpMethod
        {
            get => httpMethod;
            set => Set(ref httpMethod, value);
        }

        /// <summary>
        /// Request parameters (null if none was added)
        /// </summary>
        public List<HttpParameter> HttpParameters => httpParameters;

        /// <summary>
        /// Request headers (null if none was added)
        /// </summary>
        public List<HttpHeader> HttpHeaders => httpHeaders;

        public HttpParameter AddHttpParameter(string name, string value)
        {
            var parameter = new HttpParameter {owner = this};
            parameter.FromModel(new ParameterModel {name = name, value = value});
            (httpParameters ?? (httpParameters = new List<HttpParameter>())).Add(parameter);
            FireChange();
            return parameter;
        }

        public void RemoveHttpParameter(HttpParameter parameter)
        {
            if (httpParameters == null || !httpParameters.Remove(parameter)) return;
            FireChange();
        }

        public HttpHeader AddHttpHeader(string name, string value)
        {
            var header = new HttpHeader {owner = this};
            header.FromModel(new ParameterModel {name = name, value = value});
            (httpHeaders ?? (httpHeaders = new List<HttpHeader>())).Add(header);
            FireChange();
            return header;
        }

        public void RemoveHttpHeader(HttpHeader header)
        {
            if (httpHeaders == null || !httpHeaders.Remove(header)) return;
            FireChange();
        }

        internal void FireChange() => addon?.FireChange();

        private void Set<T>(ref T field, T value)
        {
            if (Equals(field, value)) return;
            field = value;
            FireChange();
        }

        [Serializable]
        internal class ParameterModel
        {
            public string name;
            public string value;
            public string graph;
        }

        [Serializable]
        internal class Model
        {
            public string url;
            public BGLiveUpdateUrlTypeEnum urlType;
            public string metaId;
            public BGLiveUpdateHttpMethodEnum httpMethod;
            public List<ParameterModel> parameters = new List<ParameterModel>();
            public List<ParameterModel> headers = new List<ParameterModel>();
        }

        internal Model ToModel() => new Model
        {
            url = url, urlType = urlType, metaId = metaId, httpMethod = httpMethod,
            parameters = httpParameters == null ? new List<ParameterModel>() : httpParameters.ConvertAll(p => p.ToModel()),
            headers = httpHeaders == null ? new List<ParameterModel>() : httpHeaders.ConvertAll(h => h.ToModel())
        };

        internal void FromModel(Model model)
        {
            url = model.url;
            urlType = model.urlType;
            metaId = string.IsNullOrEmpty(model.metaId) ? null : model.metaId;
            httpMethod = model.httpMethod;
            httpParameters = null;
            httpHeaders = null;
            if (model.parameters != null && model.parameters.Count > 0)
                httpParameters = model.parameters.ConvertAll(m =>
                {
                    var p = new HttpParameter {owner = this};
                    p.FromModel(m);
                    return p;
                });
            if (model.headers != null && model.headers.Count > 0)
                httpHeaders = model.headers.ConvertAll(m =>
                {
                    var h = new HttpHeader {owner = this};
                    h.FromModel(m);
                    return h;
                });
        }
    }

    /// <summary>
    /// Log of a live update load: messages at or above the chosen level are kept
    /// </summary>
    public class BGLiveUpdateLog
    {
        public enum LogLevelEnum
        {
            Error,
            Warning,
            Info
        }

        private readonly LogLevelEnum level;
        private readonly System.Text.StringBuilder builder = new System.Text.StringBuilder();

        public BGLiveUpdateLog(LogLevelEnum level)
        {
            this.level = level;
        }

        public LogLevelEnum Level => level;

        /// <summary>
        /// Was an error logged?
        /// </summary>
        public bool HasErrors { get; private set; }

        public void AppendError(string message, params object[] parameters)
        {
            HasErrors = true;
            Append(LogLevelEnum.Error, message, parameters);
        }

        public void AppendWarning(string message, params object[] parameters) => Append(LogLevelEnum.Warning, message, parameters);

        public void AppendInfo(string message, params object[] parameters) => Append(LogLevelEnum.Info, message, parameters);

        private void Append(LogLevelEnum messageLevel, string message, object[] parameters)
        {
            if (messageLevel > level) return;
            lock (builder)
            {
                builder.Append('[').Append(messageLevel).Append("] ").AppendLine(parameters == null || parameters.Length == 0 ? message : BGUtil.Format(message, parameters));
            }
        }

        /// <summary>
        /// The whole log as text
        /// </summary>
        public string GetLog()
        {
            lock (builder) return builder.ToString();
        }
    }
}
