using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.VisualBasic.FileIO;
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
        /// as it is (or the last data read is merged, with ApplyLastOnFailure) and the error is in Error and the log.
        /// With ForceAsynchronous, the source is read on a background thread and merged on the main thread in a later frame.
        /// </summary>
        public void Load()
        {
            log = new BGLiveUpdateLog(LogLevel);
            Error = null;
            var mainThread = SynchronizationContext.Current;
            if (!ForceAsynchronous || mainThread == null)
            {
                Merge(Read());
                return;
            }

            log.AppendInfo("Loading asynchronously");
            new Thread(() =>
            {
                var book = Read();
                mainThread.Post(state => Merge(book), null);
            }) {IsBackground = true}.Start();
        }

        private string LastDataPath => Path.Combine(Application.persistentDataPath, "bansheegz_liveupdate_last.xlsx");

        private BGSyncBook Read()
        {
            try
            {
                return ReadBook();
            }
            catch (Exception e)
            {
                Error = e.Message;
                log.AppendError(e.Message);
                return null;
            }
        }

        private void Merge(BGSyncBook book)
        {
            try
            {
                if (book != null && ApplyLastOnFailure)
                {
                    var workbook = BGExcelService.Open(null, true);
                    book.Sheets.ForEach(sheet => sheet.Changed = true);
                    BGExcelService.Write(book, workbook);
                    File.WriteAllBytes(LastDataPath, BGExcelService.ToBytes(workbook));
                }
                else if (book == null && ApplyLastOnFailure && File.Exists(LastDataPath))
                {
                    log.AppendWarning("Loading failed: the last data loaded ($) is applied", LastDataPath);
                    book = BGExcelService.Read(BGExcelService.Open(File.ReadAllBytes(LastDataPath), true));
                }

                if (book != null)
                {
                    Resolve(book);
                    var logger = new BGLogger(true);
                    BGSyncEngine.ForTask(Repo, logger, MergeSettings, null, null, null, false, false).Import(book);
                    log.AppendInfo(logger.Log);
                }
            }
            catch (Exception e)
            {
                Error = e.Message;
                log.AppendError(e.Message);
            }

            if (PrintLogOnLoad) Debug.Log(log.GetLog());
        }

        /// <summary>
        /// Passes each value of a table's field through the value resolver (ValueResolverType), if one is set
        /// </summary>
        private void Resolve(BGSyncBook book)
        {
            if (string.IsNullOrEmpty(ValueResolverType)) return;
            var type = BGUtil.GetType(ValueResolverType) ?? throw new BGException("Value resolver type $ is not found", ValueResolverType);
            if (!typeof(BGLiveUpdateValueResolver).IsAssignableFrom(type))
                throw new BGException("Value resolver type $ does not implement $", ValueResolverType, typeof(BGLiveUpdateValueResolver).FullName);
            var resolver = type.Create<BGLiveUpdateValueResolver>();
            foreach (var sheet in book.Sheets)
            {
                var meta = Repo.GetMeta(sheet.Name);
                if (meta == null) continue;
                var fields = sheet.Header.ConvertAll(name => meta.GetField(name, false));
                for (var row = 1; row < sheet.Rows.Count; row++)
                for (var column = 0; column < sheet.Rows[row].Count && column < fields.Count; column++)
                    if (fields[column] != null)
                        sheet.Rows[row][column] = resolver.Resolve(fields[column], sheet.Rows[row][column]);
            }
        }

        private BGSyncBook ReadBook()
        {
            var book = new BGSyncBook();
            if (SourceType == BGLiveUpdateSourceTypeEnum.WebServer)
            {
                foreach (var url in Urls.urls)
                {
                    var context = new BGLiveUpdateLoaderA.LoadContext(url.URL, log, url.HttpMethod);
                    url.HttpParameters?.ForEach(p => context.Parameters.Add(new KeyValuePair<string, string>(p.Name, p.GetValue())));
                    url.HttpHeaders?.ForEach(h => context.Headers.Add(new KeyValuePair<string, string>(h.Name, h.GetValue())));
                    var urlBook = url.URLType == BGLiveUpdateUrlTypeEnum.Json ? ReadJson(Encoding.UTF8.GetString(LoadBytes(context))) : LoadExcel(context);
                    if (url.MetaId != null) urlBook.Sheets.RemoveAll(sheet => sheet.Name != Repo.GetMeta(BGId.Parse(url.MetaId))?.Name);
                    book.Sheets.AddRange(urlBook.Sheets);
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
                case DataSourceTypeEnum.VisualizationAPI:
                    //the Visualization API can not list sheets: a sheet for each table the merge settings include, as CSV
                    var spreadsheetUrl = BGLiveUpdateDataSourceExcelExport.GetUrl(SpreadsheetId, "/gviz/tq?tqx=out:csv&sheet=");
                    Repo.ForEachMeta(meta =>
                    {
                        if (!MergeSettings.IsMetaIncluded(meta.Id)) return;
                        var context = new BGLiveUpdateLoaderA.LoadContext(spreadsheetUrl + Uri.EscapeDataString(meta.Name), log, BGLiveUpdateHttpMethodEnum.Default);
                        var sheet = book.Add(meta.Name);
                        using (var parser = new TextFieldParser(new StringReader(Encoding.UTF8.GetString(LoadBytes(context)))) {TrimWhiteSpace = false})
                        {
                            parser.SetDelimiters(",");
                            while (!parser.EndOfData) sheet.Rows.Add(new List<string>(parser.ReadFields()));
                        }
                    });
                    break;
                default:
                    throw new BGException("$ data source is not supported", DataSourceType);
            }

            log.AppendInfo("Spreadsheet $: $ sheet(s) read", SpreadsheetId, book.Sheets.Count);
            return book;
        }

        private byte[] LoadBytes(BGLiveUpdateLoaderA.LoadContext context)
        {
            BGLiveUpdateLoaderA.LoadResult<byte[]> result = null;
            new BGLiveUpdateLoaderWebClient((int) (Timeout * 1000)).LoadBinary(context, r => result = r);
            if (result.IsError) throw new BGException(result.Error);
            return result.Result;
        }

        private BGSyncBook LoadExcel(BGLiveUpdateLoaderA.LoadContext context) => BGExcelService.Read(BGExcelService.Open(LoadBytes(context), true));

        /// <summary>
        /// The tables' rows of a JSON file in the form BGJson writes (compact or row objects) as a sheet a table
        /// </summary>
        private static BGSyncBook ReadJson(string text)
        {
            var book = new BGSyncBook();
            foreach (var node in (JSON.Parse(text)["metas"] as JSONArray ?? throw new BGException("Invalid JSON: no metas")).Children)
            {
                var sheet = book.Add(node["name"]);
                if (!(node["rows"] is JSONArray rows)) continue;
                foreach (var row in rows.Children)
                {
                    if (row is JSONArray cells) sheet.Rows.Add(cells.Children.Select(cell => (string) cell).ToList());
                    else
                    {
                        if (sheet.Rows.Count == 0) sheet.Rows.Add(((JSONObject) row).Pairs.Select(pair => pair.Key).ToList());
                        sheet.Rows.Add(sheet.Header.ConvertAll(name => (string) row[name]));
                    }
                }
            }

            return book;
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
    /// Converts the values the live update add-on reads (e.g. formatted Google Sheets values) before they are merged;
    /// the add-on's ValueResolverType names the implementing class
    /// </summary>
    public interface BGLiveUpdateValueResolver
    {
        /// <summary>
        /// The value to merge into the field for the value read
        /// </summary>
        string Resolve(BGField field, string value);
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
