/*
 * Export and Import each walk the repo's tables, skip those the rules exclude, look up the sheet
 * by its mapped name, and pass the table and sheet to ExportMeta or ImportMeta. Both build a
 * column index from the header row and give each row and each entity a key from IdMode and
 * EntityKey; a row and an entity pair up when their keys are equal. The rules then decide whether
 * unmatched rows are added, matched ones updated and orphans removed. Export edits the sheet's
 * cell lists in place and sets Changed. Import writes values through SetCell and defers relation
 * cells until every table is loaded. The config fields are set before calling, as ForTask does.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Moves rows between the database and a BGSyncBook (the spreadsheet's cells), shared by the Excel and Google Sheets services.
    /// One sheet a table (named as the table or as the names mapping says); first row: column names. Rows are
    /// matched by the "_id" column, or as the rows mapping (id config) says: by name, by position or by a field's value.
    /// Relation cells hold the related row's id, or a field's value as the references mapping (relations config) says.
    /// </summary>
    public class BGSyncEngine
    {
        /// <summary>
        /// Column holding row ids in DefaultIdColumn mode; FromBook skips it when building fields.
        /// </summary>
        public const string IdColumn = "_id";

        public BGRepo repo;
        public BGLogger logger;
        /// <summary>
        /// Rules built from a null settings entity until ForTask or a caller replaces them.
        /// </summary>
        public BGSyncRules rules = new BGSyncRules(null);
        public BGSyncNameMapConfig nameMapConfig;
        public BGSyncIdConfig idConfig;
        public BGSyncRelationsConfig relationsConfig;
        /// <summary>
        /// When set, Export lays the sheet rows out in table order, and Import reorders table rows
        /// to match the sheet.
        /// </summary>
        public bool transferRowsOrder;
        /// <summary>
        /// When set, Import writes generated ids into empty "_id" cells, which marks the sheet
        /// Changed.
        /// </summary>
        public bool updateNewIds;
        public bool printWarnings;

        /// <summary>an engine with the settings of an Excel or Google Sheets task</summary>
        internal static BGSyncEngine ForTask(BGRepo repo, BGLogger logger, BGMergeSettingsEntity settingsEntity, BGSyncNameMapConfig nameMapConfig,
            BGSyncIdConfig idConfig, BGSyncRelationsConfig relationsConfig, bool printWarnings, bool transferRowsOrder, bool updateNewIds = false) =>
            new BGSyncEngine
            {
                repo = repo,
                logger = logger,
                rules = new BGSyncRules(settingsEntity),
                nameMapConfig = nameMapConfig,
                idConfig = idConfig,
                relationsConfig = relationsConfig,
                printWarnings = printWarnings,
                transferRowsOrder = transferRowsOrder,
                updateNewIds = updateNewIds
            };

        //================================================================================================
        //                                              Names
        //================================================================================================
        private string SheetName(BGMetaEntity meta) => nameMapConfig == null ? meta.Name : nameMapConfig.GetSheetName(meta);
        /// <summary>
        /// Without a names mapping, the column name is the field name.
        /// </summary>
        private string Header(BGField field) => nameMapConfig == null ? field.Name : nameMapConfig.GetHeader(field);

        /// <summary>
        /// Picks how rows are keyed. With no idConfig every table uses the "_id" column. NoId mode
        /// falls back to the "name" field as key, or null when the table has none.
        /// </summary>
        private BGSyncIdConfig.IdConfigEnum IdMode(BGMetaEntity meta, out BGField keyField)
        {
            keyField = null;
            var mode = idConfig == null ? BGSyncIdConfig.IdConfigEnum.DefaultIdColumn : idConfig.GetMode(meta, out keyField);
            if (mode == BGSyncIdConfig.IdConfigEnum.NoId) keyField = meta.GetField("name", false);
            return mode;
        }

        private List<BGField> Fields(BGMetaEntity meta)
        {
            var result = new List<BGField>();
            // Nested fields are excluded, so they get no column and are never read or written.
            meta.ForEachField(field => result.Add(field), field => !(field is BGFieldNested));
            return result;
        }

        private void Section(string name, Action action)
        {
            // Without a logger the action runs directly, doing the same work unlogged.
            if (logger == null) action();
            else logger.Section(name, action);
        }

        private void Warn(string message, params object[] parameters)
        {
            logger?.AppendWarning(message, parameters);
            // Warnings always go to the logger when present, and to the Unity console only when
            // printWarnings is set.
            if (printWarnings) UnityEngine.Debug.LogWarning(BGUtil.Format(message, parameters));
        }

        //================================================================================================
        //                                              Values
        //================================================================================================
        private string RelationKeyField(BGField field, out BGField keyField)
        {
            keyField = null;
            // keyField stays null unless a relations config exists and the field is a relation
            // with a known related table; callers then treat the cell as plain field text.
            if (relationsConfig == null || !(field is BGRelationI relation) || relation.RelatedMeta == null) return null;
            keyField = relationsConfig.GetKeyField(relation.RelatedMeta, idConfig);
            return null;
        }

        private string GetCell(BGField field, BGEntity entity)
        {
            // A non-null keyField means the relation cell holds the related row's key-field value
            // instead of its id.
            RelationKeyField(field, out var keyField);
            if (keyField != null)
            {
                switch (field)
                {
                    case BGFieldRelationSingle single:
                        var related = single[entity.Index];
                        // For example, a related row whose key field holds "Sword" exports as
                        // "Sword"; an empty relation exports as "".
                        return related == null ? "" : keyField.ToString(related.Index);
                    case BGFieldRelationMultiple multiple:
                        var list = multiple[entity.Index];
                        // Keys are joined in BGFieldCodec's list format, which SetCell splits
                        // again on import.
                        return list == null ? "" : BGFieldCodec.JoinList(list.ConvertAll(e => keyField.ToString(e.Index)));
                }
            }

            // Null text becomes "", so it compares equal to an empty cell.
            return field.ToString(entity.Index) ?? "";
        }

        private void SetCell(BGField field, BGEntity entity, string value)
        {
            // A null cell counts as empty, which clears the value.
            value = value ?? "";
            RelationKeyField(field, out var keyField);
            if (keyField != null && (field is BGFieldRelationSingle || field is BGFieldRelationMultiple))
            {
                var relatedMeta = ((BGRelationI) field).RelatedMeta;
                // A single relation takes the whole cell as one key; a multiple relation splits it
                // into several keys.
                var keys = field is BGFieldRelationSingle ? new List<string> { value } : BGFieldCodec.SplitList(value);
                var ids = new List<string>();
                foreach (var key in keys)
                {
                    // Empty keys are skipped, so an empty cell clears the relation.
                    if (string.IsNullOrEmpty(key)) continue;
                    var related = FindByKey(relatedMeta, keyField, key);
                    // An unknown key is reported and dropped, while the other keys in the same
                    // cell are still applied.
                    if (related == null) Warn("Table [$], field [$]: no row of [$] with [$]=[$]", field.Meta.Name, field.Name, relatedMeta.Name, keyField.Name, key);
                    else ids.Add(related.Id.ToString());
                }

                // Keys are turned into ids so FromString receives the field's own id format. A
                // single relation takes the first id found, or "" when none was found.
                value = field is BGFieldRelationSingle ? (ids.Count == 0 ? "" : ids[0]) : BGFieldCodec.JoinList(ids);
            }

            // Unchanged values are skipped, so no write happens for them.
            if (string.Equals(field.ToString(entity.Index) ?? "", value)) return;
            try
            {
                // A parse failure only warns: the old value stays and the sync carries on.
                field.FromString(entity.Index, value);
            }
            catch (Exception e)
            {
                Warn("Table [$], row [$], field [$]: can not parse [$]: $", field.Meta.Name, entity.Id, field.Name, value, e.Message);
            }
        }

        private static BGEntity FindByKey(BGMetaEntity meta, BGField keyField, string key)
        {
            BGEntity result = null;
            meta.ForEachEntity(entity =>
            {
                // Linear scan; when several rows share the key, the first one wins.
                if (result == null && string.Equals(keyField.ToString(entity.Index) ?? "", key)) result = entity;
            });
            return result;
        }

        private static string EntityKey(BGSyncIdConfig.IdConfigEnum mode, BGField keyField, BGEntity entity)
        {
            switch (mode)
            {
                // The id string, matching what ExportMeta writes to the "_id" column.
                case BGSyncIdConfig.IdConfigEnum.DefaultIdColumn:
                    return entity.Id.ToString();
                // The entity's position: export and import pair it with sheet row index minus one,
                // so sheet row 3 pairs with index 2.
                case BGSyncIdConfig.IdConfigEnum.RowIndex:
                    return entity.Index.ToString();
                default:
                    // Key-field modes use the field's text, or fall back to the id when no key
                    // field exists.
                    return keyField == null ? entity.Id.ToString() : keyField.ToString(entity.Index) ?? "";
            }
        }

        //================================================================================================
        //                                              Export
        //================================================================================================
        /// <summary>
        /// Writes the included tables' rows into the book (sheets are added or updated; other sheets stay)
        /// </summary>
        public void Export(BGSyncBook book)
        {
            repo.ForEachMeta(meta =>
            {
                // Excluded tables leave their sheets untouched.
                if (!rules.IsMetaIncluded(meta)) return;
                var sheetName = SheetName(meta);
                var sheet = book.Get(sheetName);
                if (sheet == null)
                {
                    sheet = book.Add(sheetName);
                    // A new sheet is flagged so it gets written even if no rows end up in it.
                    sheet.Changed = true;
                }

                Section("Export table " + meta.Name + " to sheet " + sheetName, () => ExportMeta(meta, sheet));
            });
        }

        private void ExportMeta(BGMetaEntity meta, BGSyncBook.Sheet sheet)
        {
            var mode = IdMode(meta, out var keyField);
            var fields = Fields(meta);
            // Transfer mode rebuilds the sheet: existing rows are cleared, so every entity becomes
            // a new row and all its fields are written.
            var transfer = rules.IsTransfer || sheet.Rows.Count == 0;

            //columns
            if (transfer && sheet.Rows.Count > 0)
            {
                sheet.Rows.Clear();
                sheet.Changed = true;
            }

            var header = sheet.Header;
            var columns = new Dictionary<string, int>();
            // When a header name repeats, its first column wins; blank header cells are ignored.
            for (var i = 0; i < header.Count; i++)
                if (!string.IsNullOrEmpty(header[i]) && !columns.ContainsKey(header[i]))
                    columns[header[i]] = i;
            // Next free column index; new columns go after the last header cell, blank ones
            // included.
            var width = header.Count;

            // Returns the existing column, or appends one and writes its header. For example, with
            // header ["_id","name"], "hp" gets index 2.
            int EnsureColumn(string name)
            {
                if (columns.TryGetValue(name, out var index)) return index;
                index = width++;
                columns[name] = index;
                sheet.Set(0, index, name);
                return index;
            }

            // Only DefaultIdColumn mode has an id column; otherwise this is -1 and no ids are
            // written.
            var idColumn = mode == BGSyncIdConfig.IdConfigEnum.DefaultIdColumn ? EnsureColumn(IdColumn) : -1;
            var fieldColumns = new List<int>();
            foreach (var field in fields) fieldColumns.Add(EnsureColumn(Header(field)));
            // Creates the header row when there are no columns, so Rows[0] can be read below.
            if (sheet.Rows.Count == 0) sheet.Set(0, 0, "");

            //existing rows by key
            var keyColumn = idColumn;
            // Other modes key rows by the key field's column, which the field loop above has
            // ensured.
            if (mode != BGSyncIdConfig.IdConfigEnum.DefaultIdColumn && keyField != null) columns.TryGetValue(Header(keyField), out keyColumn);
            var rowByKey = new Dictionary<string, int>();
            for (var row = 1; row < sheet.Rows.Count; row++)
            {
                if (sheet.IsRowEmpty(row)) continue;
                // In RowIndex mode the first data row (index 1) gets key "0", pairing with entity
                // index 0. Empty rows are skipped but still counted.
                var key = mode == BGSyncIdConfig.IdConfigEnum.RowIndex ? (row - 1).ToString() : sheet.Get(row, keyColumn) ?? "";
                // When rows repeat a key, the first row wins; later ones are left unmatched.
                if (!rowByKey.ContainsKey(key)) rowByKey[key] = row;
            }

            int added = 0, updated = 0, removed = 0;
            // Stops two entities with the same key from taking one row: the second one is treated
            // as new.
            var matchedRows = new HashSet<int>();
            var entityRows = new List<int>();
            var addMissing = rules.AddMissing(meta);
            var updateMatching = rules.UpdateMatching(meta);
            meta.ForEachEntity(entity =>
            {
                var key = EntityKey(mode, keyField, entity);
                var isNew = false;
                int row;
                if (rowByKey.TryGetValue(key, out row) && !matchedRows.Contains(row))
                {
                    matchedRows.Add(row);
                    entityRows.Add(row);
                    // With updates off, the row keeps its cells but counts as matched, so it is
                    // not an orphan.
                    if (!updateMatching) return;
                    updated++;
                }
                else
                {
                    if (!addMissing) return;
                    // New rows go after the last row; Math.Max keeps them off the header row. Each
                    // Set below grows Rows, so the next new entity takes the following index.
                    row = Math.Max(sheet.Rows.Count, 1);
                    isNew = true;
                    matchedRows.Add(row);
                    entityRows.Add(row);
                    added++;
                    // Key-field modes write the key cell here. DefaultIdColumn gets its id cell
                    // below, and RowIndex has no key cell.
                    if (keyColumn >= 0 && mode != BGSyncIdConfig.IdConfigEnum.RowIndex && mode != BGSyncIdConfig.IdConfigEnum.DefaultIdColumn) sheet.Set(row, keyColumn, key);
                }

                // The id is written for every updated and every new row.
                if (idColumn >= 0) sheet.Set(row, idColumn, entity.Id.ToString());
                // New rows get every field; updated rows get only the fields the rules include.
                for (var i = 0; i < fields.Count; i++)
                    if (isNew || rules.IsFieldIncluded(fields[i]))
                        sheet.Set(row, fieldColumns[i], GetCell(fields[i], entity));
            });

            //orphaned rows
            var keep = new List<List<string>> { sheet.Rows[0] };
            var removeOrphaned = rules.RemoveOrphaned(meta);
            var orphans = new List<List<string>>();
            for (var row = 1; row < sheet.Rows.Count; row++)
            {
                if (matchedRows.Contains(row)) continue;
                // Non-empty orphans are removed only when the rules say so. Unmatched empty rows
                // are dropped too but not counted.
                if (removeOrphaned || sheet.IsRowEmpty(row))
                {
                    if (!sheet.IsRowEmpty(row)) removed++;
                    continue;
                }

                // Kept orphans stay in their relative order.
                orphans.Add(sheet.Rows[row]);
            }

            // The sheet is rebuilt only for order transfer or removal; otherwise rows stay where
            // they are, empty ones included.
            if (transferRowsOrder || removed > 0)
            {
                if (transferRowsOrder)
                {
                    // Order transfer: header first, then rows in entity order, then the remaining
                    // orphans.
                    foreach (var row in entityRows) keep.Add(sheet.Rows[row]);
                    keep.AddRange(orphans);
                }
                else
                {
                    // Keeps the original order minus the removed and empty rows; orphans.Contains
                    // compares row lists by reference.
                    for (var row = 1; row < sheet.Rows.Count; row++)
                        if (matchedRows.Contains(row) || orphans.Contains(sheet.Rows[row]))
                            keep.Add(sheet.Rows[row]);
                }

                // Replacing the list shifts row indices, so it comes after all the index-based
                // work.
                sheet.Rows.Clear();
                sheet.Rows.AddRange(keep);
                sheet.Changed = true;
            }

            logger?.AppendLine("$ rows: added=$, updated=$, removed=$", meta.Name, added, updated, removed);
        }

        //================================================================================================
        //                                              Import
        //================================================================================================
        private class PendingValue
        {
            public BGField field;
            public BGEntity entity;
            public string value;
        }

        /// <summary>
        /// Reads the book's sheets into the included tables' rows. With updateNewIds, ids of new rows are written
        /// into empty "_id" cells (the book then needs to be written back: book.Changed).
        /// </summary>
        public void Import(BGSyncBook book)
        {
            // Relation cells from all tables, applied once every table's rows exist.
            var pending = new List<PendingValue>();
            // The whole import, relations included, runs inside one repo.Events.Batch call.
            repo.Events.Batch(() =>
            {
                repo.ForEachMeta(meta =>
                {
                    if (!rules.IsMetaIncluded(meta)) return;
                    var sheetName = SheetName(meta);
                    var sheet = book.Get(sheetName);
                    // With a missing or empty sheet the table stays unchanged, and no orphans are
                    // removed.
                    if (sheet == null || sheet.Rows.Count == 0)
                    {
                        logger?.AppendLine("Table [$]: no sheet [$], skipped", meta.Name, sheetName);
                        return;
                    }

                    Section("Import table " + meta.Name + " from sheet " + sheetName, () => ImportMeta(meta, sheet, pending));
                });

                //relations last: the rows they point to may be added by the import
                foreach (var value in pending)
                    if (!value.entity.IsDeleted)
                        SetCell(value.field, value.entity, value.value);
            });
        }

        private void ImportMeta(BGMetaEntity meta, BGSyncBook.Sheet sheet, List<PendingValue> pending)
        {
            var mode = IdMode(meta, out var keyField);

            //columns
            var header = sheet.Header;
            var columns = new Dictionary<string, int>();
            for (var i = 0; i < header.Count; i++)
                if (!string.IsNullOrEmpty(header[i]) && !columns.ContainsKey(header[i]))
                    columns[header[i]] = i;
            // The id column is looked up in every mode, so updateNewIds can write ids even when
            // rows are keyed otherwise.
            var idColumn = columns.TryGetValue(IdColumn, out var idIndex) ? idIndex : -1;
            var fields = new List<BGField>();
            var fieldColumns = new List<int>();
            foreach (var field in Fields(meta))
            {
                // Read-only fields are not imported, except the entity name field.
                if (field.ReadOnly && !(field is BGFieldEntityName)) continue;
                // Fields without a column are left untouched, and extra columns are ignored.
                if (!columns.TryGetValue(Header(field), out var column)) continue;
                fields.Add(field);
                fieldColumns.Add(column);
            }

            var keyColumn = idColumn;
            if (mode != BGSyncIdConfig.IdConfigEnum.DefaultIdColumn)
            {
                keyColumn = -1;
                // Without a key field keyColumn stays -1, every key is empty, and each row becomes
                // a new entity.
                if (keyField != null) columns.TryGetValue(Header(keyField), out keyColumn);
            }

            // Transfer clears the table first, so every sheet row becomes a new entity, taking its
            // id from the "_id" cell when one is given.
            if (rules.IsTransfer) meta.ClearEntities();

            //existing rows by key
            var entityByKey = new Dictionary<string, BGEntity>();
            meta.ForEachEntity(entity =>
            {
                var key = EntityKey(mode, keyField, entity);
                // When entities share a key, the first one wins.
                if (!entityByKey.ContainsKey(key)) entityByKey[key] = entity;
            });

            int added = 0, updated = 0, removed = 0;
            var matched = new HashSet<BGId>();
            var order = new List<BGEntity>();
            var addMissing = rules.AddMissing(meta);
            var updateMatching = rules.UpdateMatching(meta);
            for (var row = 1; row < sheet.Rows.Count; row++)
            {
                // Empty rows are skipped, but RowIndex keys still come from the raw row position.
                if (sheet.IsRowEmpty(row)) continue;
                string key;
                switch (mode)
                {
                    case BGSyncIdConfig.IdConfigEnum.RowIndex:
                        key = (row - 1).ToString();
                        break;
                    default:
                        key = keyColumn < 0 ? "" : sheet.Get(row, keyColumn) ?? "";
                        break;
                }

                BGEntity entity = null;
                var isNew = false;
                // An empty key never matches an entity, so that row is treated as new.
                if (!string.IsNullOrEmpty(key)) entityByKey.TryGetValue(key, out entity);
                // A later row repeating an already matched key is skipped with a warning; no new
                // entity is made for it.
                if (entity != null && matched.Contains(entity.Id))
                {
                    Warn("Table [$]: row $ of sheet [$] repeats the key [$], skipped", meta.Name, row + 1, sheet.Name, key);
                    continue;
                }

                if (entity == null)
                {
                    if (!addMissing) continue;
                    var id = BGId.Empty;
                    // Only DefaultIdColumn mode parses the key as an id; an unparsable one skips
                    // the row.
                    if (mode == BGSyncIdConfig.IdConfigEnum.DefaultIdColumn && !string.IsNullOrEmpty(key) && !BGId.TryParse(key, out id))
                    {
                        Warn("Table [$]: row $ of sheet [$] has invalid id [$], skipped", meta.Name, row + 1, sheet.Name, key);
                        continue;
                    }

                    // A row whose id is already taken is skipped rather than overwriting that
                    // entity.
                    if (!id.IsEmpty && meta.HasEntity(id))
                    {
                        Warn("Table [$]: row $ of sheet [$]: id [$] is used, skipped", meta.Name, row + 1, sheet.Name, key);
                        continue;
                    }

                    // An empty id gets a generated one; otherwise the sheet's id is kept, so a
                    // later import matches the same row.
                    entity = id.IsEmpty ? meta.NewEntity() : meta.NewEntity(id);
                    // Written back only when the id cell was empty and an "_id" column exists.
                    if (id.IsEmpty && idColumn >= 0 && updateNewIds) sheet.Set(row, idColumn, entity.Id.ToString());
                    added++;
                    isNew = true;
                }
                else
                {
                    // With updates off, the entity is still marked matched, so it survives orphan
                    // removal and keeps its place in the order.
                    if (!updateMatching)
                    {
                        matched.Add(entity.Id);
                        order.Add(entity);
                        continue;
                    }

                    updated++;
                }

                matched.Add(entity.Id);
                order.Add(entity);
                for (var i = 0; i < fields.Count; i++)
                {
                    var field = fields[i];
                    // Existing entities get only included fields; new ones get every mapped
                    // column.
                    if (!isNew && !rules.IsFieldIncluded(field)) continue;
                    var value = sheet.Get(row, fieldColumns[i]);
                    // Relations are queued because their targets may be added by a later table.
                    if (field is BGRelationI) pending.Add(new PendingValue { field = field, entity = entity, value = value });
                    else SetCell(field, entity, value);
                }
            }

            //orphaned rows
            if (rules.RemoveOrphaned(meta))
            {
                // Entities no sheet row matched. In transfer mode none are left, since every
                // entity was created and matched above.
                var toDelete = meta.EntitiesToList().FindAll(entity => !matched.Contains(entity.Id));
                removed = toDelete.Count;
                if (toDelete.Count > 0) meta.DeleteEntities(toDelete);
            }

            //rows order
            if (transferRowsOrder)
            {
                // Swaps each entity into the next position. Example: rows A0,B1,C2 with sheet
                // order [C,A]: swap(0,2) gives C,B,A, then swap(1,2) gives C,A,B. Unmatched
                // entities end up last.
                var position = 0;
                foreach (var entity in order)
                {
                    // Skips entities deleted since they were matched.
                    if (entity.IsDeleted) continue;
                    var index = entity.Index;
                    if (index != position) meta.SwapEntities(position, index);
                    position++;
                }
            }

            logger?.AppendLine("$ rows: added=$, updated=$, removed=$", meta.Name, added, updated, removed);
        }
    }
}
