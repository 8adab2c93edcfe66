/*
 * Saves a database to JSON and loads it back. ToJson builds one root object holding the transfer
 * mode and row format. In Full mode it also holds add-ons, views and every table with its fields,
 * keys and indexes. Each table can also carry its rows, written by RowsToJson in the chosen shape.
 * Import parses the file with JSON.Parse and hands the tree to FromJson, which sends Full mode to
 * ImportFull and EntitiesOnly mode to ImportEntities. ImportFull clears the repository and
 * rebuilds it in passes (tables, fields, keys and indexes, views, rows), so that each pass can
 * look up what the earlier ones created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// What a JSON transfer carries: everything (add-ons, tables, fields, keys, indexes, views and rows)
    /// or only the rows of existing tables
    /// </summary>
    public enum BGJsonTransferModeEnum
    {
        /// <summary>
        /// Import clears the whole repository and rebuilds its structure from the file before
        /// reading rows.
        /// </summary>
        Full,
        /// <summary>
        /// Only rows are transferred; on import they replace the rows of tables that already exist,
        /// found by id or else by name.
        /// </summary>
        EntitiesOnly
    }

    /// <summary>
    /// Shape of rows in JSON: compact (an array of values in field order, after a "fields" list of names)
    /// or row objects (field name to value)
    /// </summary>
    public enum BGJsonFormatEnum
    {
        /// <summary>
        /// The first array of "rows" is a header: "_id", then field names. Each later array is one
        /// row: its id, then values in header order.
        /// </summary>
        CompactRowBased,
        /// <summary>
        /// Each row is an object with "_id" and one property per field name.
        /// </summary>
        RowBased
    }

    /// <summary>
    /// Which tables' rows a JSON transfer in EntitiesOnly mode includes
    /// </summary>
    public interface BGJsonMetaFilterI
    {
        /// <summary>
        /// On export it is asked only in EntitiesOnly mode; on import it is asked for each table
        /// found in the file.
        /// </summary>
        bool IsMetaIncluded(BGId metaId);
    }

    /// <summary>
    /// Database to/from a JSON file. Values are written in the fields' string form (ToString/FromString),
    /// settings in their string form (ConfigToString/ConfigFromString).
    /// </summary>
    public static class BGJson
    {
        /// <summary>
        /// Options read by ToJson. The format matters only when rows are written, and the filter
        /// only in EntitiesOnly mode.
        /// </summary>
        public class ExportRequest
        {
            /// <summary>
            /// Write the structure only
            /// </summary>
            public bool skipData;

            /// <summary>
            /// Leave out add-on settings (they may hold keys and passwords)
            /// </summary>
            public bool removeSensitive;

            public BGJsonFormatEnum format;
            public BGJsonTransferModeEnum mode;

            /// <summary>
            /// Tables to include in EntitiesOnly mode (null: all)
            /// </summary>
            public BGJsonMetaFilterI metaFilter;
        }

        public class ImportRequest
        {
            /// <summary>
            /// When null, FromJson uses a new BGLogger(false) instead.
            /// </summary>
            public BGLogger logger;
            /// <summary>
            /// In Full mode the structure is still rebuilt and only the rows are skipped; in
            /// EntitiesOnly mode nothing is imported.
            /// </summary>
            public bool skipData;
            /// <summary>
            /// When set, any "addons" array in the file is ignored.
            /// </summary>
            public bool removeSensitive;
            public BGJsonFormatEnum format;
            public BGJsonTransferModeEnum mode;
            public BGJsonMetaFilterI metaFilter;
        }

        //================================================================================================
        //                                              Export
        //================================================================================================
        public static void Export(BGRepo repo, string path, ExportRequest request)
        {
            // The whole text is built in memory first and then written as UTF-8, replacing any
            // existing file at the path.
            File.WriteAllText(path, ToJson(repo, request).ToString(), Encoding.UTF8);
        }

        public static JSONNode ToJson(BGRepo repo, ExportRequest request)
        {
            var root = new JSONObject();
            root["version"] = new JSONNumber(1);
            // Mode and format are written as enum names; FromJson takes the mode from the request
            // and detects each row's shape itself, so these two values are only informative.
            root["mode"] = request.mode.ToString();
            root["format"] = request.format.ToString();
            var metas = new JSONArray();
            // The array is attached before it is filled; JSONObject stores the node itself, so
            // tables added later still appear under "metas".
            root["metas"] = metas;

            if (request.mode == BGJsonTransferModeEnum.Full)
            {
                // When the add-ons are left out, the "addons" key is absent altogether, and
                // ImportFull's JSONArray type test then skips them.
                if (!request.removeSensitive)
                {
                    var addons = new JSONArray();
                    repo.Addons.ForEachAddon(addon =>
                    {
                        var node = new JSONObject();
                        node["type"] = addon.GetType().FullName;
                        node["config"] = addon.ConfigToString();
                        addons.Add(node);
                    });
                    root["addons"] = addons;
                }

                // Views come before tables in the text, but ImportFull creates them only after
                // every table and field exists.
                var views = new JSONArray();
                repo.ForEachView(view =>
                {
                    var node = new JSONObject();
                    node["type"] = view.GetType().FullName;
                    node["id"] = view.Id.ToString();
                    node["name"] = view.Name;
                    WriteCommon(node, view);
                    node["config"] = view.ConfigToString();
                    views.Add(node);
                });
                root["views"] = views;
            }

            repo.ForEachMeta(meta =>
            {
                // The filter only drops tables in EntitiesOnly mode; in Full mode every table is
                // written, so the structure stays complete.
                if (request.mode == BGJsonTransferModeEnum.EntitiesOnly && request.metaFilter != null && !request.metaFilter.IsMetaIncluded(meta.Id)) return;
                var node = new JSONObject();
                node["id"] = meta.Id.ToString();
                node["name"] = meta.Name;
                // In EntitiesOnly mode the node keeps only id, name and rows, which is all that
                // ImportEntities reads.
                if (request.mode == BGJsonTransferModeEnum.Full)
                {
                    node["type"] = meta.GetType().FullName;
                    WriteCommon(node, meta);
                    node["emptyName"] = new JSONBool(meta.EmptyName);
                    node["uniqueName"] = new JSONBool(meta.UniqueName);
                    node["singleton"] = new JSONBool(meta.Singleton);
                    node["readonly"] = new JSONBool(meta.UserDefinedReadonly);
                    node["config"] = meta.ConfigToString();
                    var fields = new JSONArray();
                    meta.ForEachField(field =>
                    {
                        var fieldNode = new JSONObject();
                        fieldNode["type"] = field.GetType().FullName;
                        fieldNode["id"] = field.Id.ToString();
                        fieldNode["name"] = field.Name;
                        WriteCommon(fieldNode, field);
                        fieldNode["readonly"] = new JSONBool(field.UserDefinedReadonly);
                        fieldNode["required"] = new JSONBool(field.Required);
                        // A null default becomes a JSON null through the implicit string
                        // conversion. On import it reads back as null, because JSONNull has a null
                        // Value.
                        fieldNode["default"] = field.DefaultValue;
                        fieldNode["config"] = field.ConfigToString();
                        fields.Add(fieldNode);
                    });
                    node["fields"] = fields;
                    var keys = new JSONArray();
                    meta.ForEachKey(key =>
                    {
                        var keyNode = new JSONObject();
                        keyNode["id"] = key.Id.ToString();
                        keyNode["name"] = key.Name;
                        WriteCommon(keyNode, key);
                        keyNode["config"] = key.ConfigToString();
                        keys.Add(keyNode);
                    });
                    node["keys"] = keys;
                    var indexes = new JSONArray();
                    meta.ForEachIndex(index =>
                    {
                        var indexNode = new JSONObject();
                        indexNode["id"] = index.Id.ToString();
                        indexNode["name"] = index.Name;
                        WriteCommon(indexNode, index);
                        // The index points to its field by id; ImportFull resolves that id with
                        // meta.GetField once all fields exist.
                        indexNode["field"] = index.Field.Id.ToString();
                        indexes.Add(indexNode);
                    });
                    node["indexes"] = indexes;
                }

                // Without data the "rows" key is omitted, and ReadRows returns at once for the
                // missing array.
                if (!request.skipData) node["rows"] = RowsToJson(meta, request.format);
                metas.Add(node);
            });
            return root;
        }

        private static JSONNode RowsToJson(BGMetaEntity meta, BGJsonFormatEnum format)
        {
            var rows = new JSONArray();
            // Nested fields are left out of the rows, so they get neither a header column nor a
            // row property.
            var fields = meta.FindFields(null, field => !(field is BGFieldNested));
            if (format == BGJsonFormatEnum.CompactRowBased)
            {
                // For fields "name" and "hp" the header is ["_id","name","hp"]. A row then reads
                // like ["<row id>","Bob","10"], with every value in its string form.
                var names = new JSONArray();
                names.Add("_id");
                foreach (var field in fields) names.Add(field.Name);
                rows.Add(names);
            }

            meta.ForEachEntity(entity =>
            {
                if (format == BGJsonFormatEnum.CompactRowBased)
                {
                    var row = new JSONArray();
                    row.Add(entity.Id.ToString());
                    // Values are always field.ToString strings, stored as JSON strings (or null),
                    // never as JSON numbers or booleans.
                    foreach (var field in fields) row.Add(field.ToString(entity.Index));
                    rows.Add(row);
                }
                else
                {
                    var row = new JSONObject();
                    row["_id"] = entity.Id.ToString();
                    foreach (var field in fields) row[field.Name] = field.ToString(entity.Index);
                    rows.Add(row);
                }
            });
            return rows;
        }

        private static void WriteCommon(JSONObject node, BGMetaObject metaObject)
        {
            node["system"] = new JSONBool(metaObject.System);
            // Addon, comment and controller are written only when not null. A missing key reads
            // back as null through the implicit string conversion, so null round-trips.
            if (metaObject.Addon != null) node["addon"] = metaObject.Addon;
            if (metaObject.Comment != null) node["comment"] = metaObject.Comment;
            if (metaObject.ControllerType != null) node["controller"] = metaObject.ControllerType;
        }

        private static void ReadCommon(JSONNode node, BGMetaObject metaObject)
        {
            metaObject.System = IsTrue(node["system"]);
            metaObject.Addon = node["addon"];
            metaObject.Comment = node["comment"];
            metaObject.ControllerType = node["controller"];
        }

        /// <summary>
        /// True only when the node's Value is "true", which matches a JSONBool true or the string
        /// "true". A missing node or any other value gives false.
        /// </summary>
        private static bool IsTrue(JSONNode node) => node != null && node.Value == "true";

        //================================================================================================
        //                                              Import
        //================================================================================================
        public static void Import(BGRepo repo, string path, ImportRequest request)
        {
            // Checked up front so a wrong path gives a BGException naming the file.
            if (!File.Exists(path)) throw new BGException("File $ does not exist", path);
            FromJson(repo, JSON.Parse(File.ReadAllText(path, Encoding.UTF8)), request);
        }

        public static void FromJson(BGRepo repo, JSONNode root, ImportRequest request)
        {
            var logger = request.logger ?? new BGLogger(false);
            // The as cast gives null both when "metas" is missing and when it is not an array, and
            // either case throws.
            var metas = root["metas"] as JSONArray ?? throw new BGException("Invalid JSON: no metas");
            repo.Events.Batch(() =>
            {
                if (request.mode == BGJsonTransferModeEnum.Full) ImportFull(repo, root, metas, request, logger);
                else ImportEntities(repo, metas, request, logger);
            });
        }

        private static void ImportFull(BGRepo repo, JSONNode root, JSONArray metas, ImportRequest request, BGLogger logger)
        {
            // Everything in the repository is dropped before the file is read, so tables not in
            // the file are gone afterwards.
            repo.Clear();
            if (!request.removeSensitive && root["addons"] is JSONArray addons)
                foreach (var node in addons.Children)
                {
                    // The add-on type is looked up by the full name that ToJson wrote.
                    var addon = BGUtil.Create<BGAddon>((string) node["type"]);
                    addon.ConfigFromString(node["config"]);
                    repo.Addons.Add(addon);
                    logger.AppendLine("Addon $ added", addon.Name);
                }

            var created = new List<KeyValuePair<BGMetaEntity, JSONNode>>();
            foreach (var node in metas.Children)
            {
                BGMetaEntity meta;
                // The static flag is set only for this Create call and reset in finally, so an
                // exception while creating a table does not leave it set for the next ones.
                BGMetaEntity.SkipNameField = true;
                try
                {
                    meta = BGUtil.Create<BGMetaEntity>((string) node["type"], true, repo, BGId.Parse(node["id"]), (string) node["name"]);
                }
                finally
                {
                    BGMetaEntity.SkipNameField = false;
                }

                ReadCommon(node, meta);
                meta.EmptyName = IsTrue(node["emptyName"]);
                meta.UniqueName = IsTrue(node["uniqueName"]);
                meta.Singleton = IsTrue(node["singleton"]);
                meta.UserDefinedReadonly = IsTrue(node["readonly"]);
                meta.ConfigFromString(node["config"]);
                // Each table is kept with its node so that the later passes read fields, keys,
                // indexes and rows in file order.
                created.Add(new KeyValuePair<BGMetaEntity, JSONNode>(meta, node));
                logger.AppendLine("Table $ created", meta.Name);
            }

            foreach (var pair in created)
            {
                var meta = pair.Key;
                if (pair.Value["fields"] is JSONArray fields)
                    foreach (var fieldNode in fields.Children)
                    {
                        // The field's settings string goes straight to creation; ReadCommon then
                        // sets the system flag again together with addon, comment and controller.
                        var field = BGField.Create(meta, fieldNode["type"], BGId.Parse(fieldNode["id"]), fieldNode["name"], (string) fieldNode["config"], IsTrue(fieldNode["system"]),
                            null, null, false);
                        ReadCommon(fieldNode, field);
                        field.UserDefinedReadonly = IsTrue(fieldNode["readonly"]);
                        field.Required = IsTrue(fieldNode["required"]);
                        field.DefaultValue = fieldNode["default"];
                    }
            }

            foreach (var pair in created)
            {
                var meta = pair.Key;
                if (pair.Value["keys"] is JSONArray keys)
                    foreach (var keyNode in keys.Children)
                    {
                        // The key settings are "unique" or another word, then '|', then
                        // comma-separated field ids. For example "unique|a,b" gives a unique key
                        // over fields a and b.
                        var config = ((string) keyNode["config"]).Split('|');
                        var keyFields = new List<BGField>();
                        // Empty entries are dropped, so a trailing comma or an empty id list adds
                        // no field.
                        foreach (var id in config[1].Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries)) keyFields.Add(meta.GetField(BGId.Parse(id)));
                        var key = new BGKey(BGId.Parse(keyNode["id"]), keyNode["name"], keyFields.ToArray()) {IsUnique = config[0] == "unique"};
                        ReadCommon(keyNode, key);
                    }

                if (pair.Value["indexes"] is JSONArray indexes)
                    foreach (var indexNode in indexes.Children)
                    {
                        var index = new BGIndex(BGId.Parse(indexNode["id"]), indexNode["name"], meta.GetField(BGId.Parse(indexNode["field"])));
                        ReadCommon(indexNode, index);
                    }
            }

            // Views are created after all tables and fields exist and before any row is read.
            if (root["views"] is JSONArray views)
                foreach (var node in views.Children)
                {
                    var view = BGUtil.Create<BGMetaView>((string) node["type"], true, repo, BGId.Parse(node["id"]), (string) node["name"]);
                    ReadCommon(node, view);
                    view.ConfigFromString(node["config"]);
                }

            if (request.skipData) return;
            // Rows come last, once every table, field, key, index and view exists.
            foreach (var pair in created) ReadRows(pair.Key, pair.Value["rows"] as JSONArray, logger);
        }

        private static void ImportEntities(BGRepo repo, JSONArray metas, ImportRequest request, BGLogger logger)
        {
            // With skipData an EntitiesOnly import changes nothing, not even clearing tables.
            if (request.skipData) return;
            foreach (var node in metas.Children)
            {
                // The TryParse result is not checked: when no table has that id, the lookup falls
                // back to the table name.
                BGId.TryParse(node["id"], out var id);
                var meta = repo.GetMeta(id) ?? repo.GetMeta((string) node["name"]);
                if (meta == null)
                {
                    logger.AppendWarning("Table $ is not found, its rows are skipped", (string) node["name"]);
                    continue;
                }

                // The filter is asked with the id of the table that was found, not the id in the
                // file.
                if (request.metaFilter != null && !request.metaFilter.IsMetaIncluded(meta.Id)) continue;
                // Existing rows are removed first, so imported rows replace them rather than
                // merge. A node without "rows" leaves the table empty.
                meta.ClearEntities();
                ReadRows(meta, node["rows"] as JSONArray, logger);
            }
        }

        /// <summary>
        /// The shape of each row is taken from the JSON itself: an array is compact and an object
        /// is row-based. A file is therefore read the same way whatever format the request names.
        /// </summary>
        private static void ReadRows(BGMetaEntity meta, JSONArray rows, BGLogger logger)
        {
            if (rows == null) return;
            List<BGField> compactFields = null;
            var count = 0;
            foreach (var row in rows.Children)
            {
                if (row is JSONArray array)
                {
                    // The first array row is the header; compactFields stays null until it is
                    // read. The loop starts at 1 to skip the "_id" column.
                    if (compactFields == null)
                    {
                        compactFields = new List<BGField>();
                        for (var i = 1; i < array.Count; i++)
                        {
                            var field = meta.GetField((string) array[i], false);
                            // An unknown field keeps a null slot so later columns stay aligned.
                            // With header ["_id","x","hp"] and no field x, column 2 still maps to
                            // hp.
                            if (field == null) logger.AppendWarning("Field $.$ is not found, its values are skipped", meta.Name, (string) array[i]);
                            compactFields.Add(field);
                        }

                        continue;
                    }

                    // Column 0 is the row id, so field i reads item i + 1. The array indexer
                    // returns null past the end, so a row shorter than the header passes null for
                    // the missing values.
                    var entity = meta.NewEntity(BGId.Parse(array[0]));
                    for (var i = 0; i < compactFields.Count; i++)
                        if (compactFields[i] != null)
                            compactFields[i].FromString(entity.Index, array[i + 1]);
                }
                else
                {
                    // In object rows "_id" gives the new row's id; unknown property names are
                    // skipped without a warning.
                    var entity = meta.NewEntity(BGId.Parse(row["_id"]));
                    foreach (var pair in ((JSONObject) row).Pairs)
                    {
                        if (pair.Key == "_id") continue;
                        var field = meta.GetField(pair.Key, false);
                        if (field == null) continue;
                        field.FromString(entity.Index, pair.Value);
                    }
                }

                // The header array is not counted, because it continues before this line.
                count++;
            }

            logger.AppendLine("Table $: $ rows imported", meta.Name, count);
        }
    }
}
