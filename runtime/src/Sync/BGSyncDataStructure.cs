using System;
using System.Collections.Generic;
using System.Globalization;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Structure read from a spreadsheet for the import structure wizard: one table a sheet, one field a column.
    /// The wizard edits names, types and the disabled flags, creates the tables and fields, and may then load the rows
    /// with the merge settings and names mapping this structure gives (GetSetting, NameConfig).
    /// </summary>
    public class BGSyncDataStructure
    {
        /// <summary>
        /// A sheet: the table it goes to
        /// </summary>
        public class BGSyncMetaData
        {
            public readonly BGSyncDataStructure structure;
            public string sheetName;
            public string metaName;
            public bool disabled;
            public readonly List<BGSyncFieldData> fields = new List<BGSyncFieldData>();

            public BGSyncMetaData(BGSyncDataStructure structure, string sheetName)
            {
                this.structure = structure;
                this.sheetName = sheetName;
                metaName = sheetName;
            }

            /// <summary>
            /// The disabled config the flags are saved to (the data source's; may be null)
            /// </summary>
            public BGSyncDisabledConfig DisabledConfig => structure.DisabledConfig;

            /// <summary>
            /// Sets the flag and saves it to the disabled config (if any)
            /// </summary>
            public void SetDisabled(bool value)
            {
                disabled = value;
                var config = DisabledConfig;
                if (config == null) return;
                if (value)
                {
                    if (config.IgnoreTables == null) config.IgnoreTables = new List<string>();
                    if (!config.IgnoreTables.Contains(metaName)) config.IgnoreTables.Add(metaName);
                }
                else config.IgnoreTables?.Remove(metaName);
            }

            /// <summary>
            /// Error of the table's name or of any enabled field (null if none)
            /// </summary>
            public string Error
            {
                get
                {
                    var error = BGMetaObject.CheckName(metaName);
                    if (error != null) return error;
                    foreach (var other in structure.metas)
                        if (other != this && !other.disabled && string.Equals(other.metaName, metaName))
                            return "Duplicate table name " + metaName;
                    return null;
                }
            }

            public string ErrorIncludingFields
            {
                get
                {
                    if (disabled) return null;
                    var error = Error;
                    if (error != null) return error;
                    foreach (var fieldData in fields)
                    {
                        if (fieldData.disabled) continue;
                        error = fieldData.Error;
                        if (error != null) return "field [" + fieldData.headerName + "]: " + error;
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// A column: the field it goes to
        /// </summary>
        public class BGSyncFieldData
        {
            public readonly BGSyncMetaData Meta;
            public readonly string headerName;
            public string fieldName;
            public Type fieldType;
            public bool disabled;

            /// <summary>
            /// The field manager's add handler (an editor object) creating the field, null: BGField.Create
            /// </summary>
            public object addHandler;

            /// <summary>
            /// Tries the add handler on a scratch database
            /// </summary>
            public Action addHandlerTest;

            public BGSyncFieldData(BGSyncMetaData meta, string headerName)
            {
                Meta = meta;
                this.headerName = headerName;
                fieldName = headerName;
            }

            public string Error
            {
                get
                {
                    var error = BGMetaObject.CheckName(fieldName);
                    if (error != null) return error;
                    if (fieldType == null) return "field type is not set";
                    foreach (var other in Meta.fields)
                        if (other != this && !other.disabled && string.Equals(other.fieldName, fieldName))
                            return "duplicate field name " + fieldName;
                    var meta = BGRepo.I.GetMeta(Meta.metaName);
                    var existing = meta?.GetField(fieldName, false);
                    if (existing != null && existing.GetType() != fieldType) return "existing field " + fieldName + " has another type " + existing.GetType().Name;
                    if (addHandlerTest != null)
                        try
                        {
                            addHandlerTest();
                        }
                        catch (Exception e)
                        {
                            return e.Message;
                        }

                    return null;
                }
            }
        }

        public readonly List<BGSyncMetaData> metas = new List<BGSyncMetaData>();

        private BGSyncDisabledConfig disabledConfig;

        /// <summary>
        /// The data source's disabled config: setting it applies its flags to the tables and fields
        /// </summary>
        public BGSyncDisabledConfig DisabledConfig
        {
            get => disabledConfig;
            set
            {
                disabledConfig = value;
                if (value == null) return;
                foreach (var meta in metas)
                {
                    if (value.IsTableDisabled(meta.metaName)) meta.disabled = true;
                    foreach (var fieldData in meta.fields)
                        if (value.IsFieldDisabled(meta.metaName, fieldData.fieldName))
                            fieldData.disabled = true;
                }
            }
        }

        public int ErrorsCount
        {
            get
            {
                var count = 0;
                foreach (var meta in metas)
                    if (meta.ErrorIncludingFields != null)
                        count++;
                return count;
            }
        }

        /// <summary>
        /// Applies a names mapping: sheets and columns mapped to existing tables and fields get their names
        /// </summary>
        public void SetNamesConfig(BGSyncNameMapConfig config, BGRepo repo)
        {
            if (config == null) return;
            repo.ForEachMeta(meta =>
            {
                var sheetName = config.GetSheetName(meta);
                var metaData = metas.Find(m => string.Equals(m.sheetName, sheetName));
                if (metaData == null) return;
                metaData.metaName = meta.Name;
                meta.ForEachField(field =>
                {
                    var header = config.GetHeader(field);
                    var fieldData = metaData.fields.Find(f => string.Equals(f.headerName, header));
                    if (fieldData != null) fieldData.fieldName = field.Name;
                });
            });
        }

        /// <summary>
        /// Names mapping of the (created) tables whose names differ from the sheet names or columns; null if none
        /// </summary>
        public BGSyncNameMapConfig NameConfig
        {
            get
            {
                var config = new BGSyncNameMapConfig();
                var any = false;
                foreach (var metaData in metas)
                {
                    if (metaData.disabled) continue;
                    var meta = BGRepo.I.GetMeta(metaData.metaName);
                    if (meta == null) continue;
                    if (!string.Equals(metaData.sheetName, meta.Name))
                    {
                        config.EnsureMetaMap(meta.Id.ToString()).Name = metaData.sheetName;
                        any = true;
                    }

                    foreach (var fieldData in metaData.fields)
                    {
                        if (fieldData.disabled || string.Equals(fieldData.headerName, fieldData.fieldName)) continue;
                        var targetField = meta.GetField(fieldData.fieldName, false);
                        if (targetField == null) continue;
                        config.EnsureMetaMap(meta.Id.ToString()).EnsureFieldMap(targetField.Id.ToString()).Name = fieldData.headerName;
                        any = true;
                    }
                }

                return any ? config : null;
            }
        }

        /// <summary>
        /// Merge settings loading the rows of the enabled sheets into their tables (enabled fields only), other tables untouched
        /// </summary>
        public BGMergeSettingsEntity GetSetting(BGRepo repo)
        {
            var settings = new BGMergeSettingsEntity
            {
                Mode = BGMergeModeEnum.Synchronization,
                AddMissing = true,
                UpdateMatching = true,
                RemoveOrphaned = false
            };
            repo.ForEachMeta(meta =>
            {
                var metaData = metas.Find(m => !m.disabled && string.Equals(m.metaName, meta.Name));
                if (metaData == null)
                {
                    var excluded = settings.Ensure(meta.Id, false);
                    return;
                }

                if (!metaData.fields.Exists(f => f.disabled)) return;
                var metaSettings = settings.Ensure(meta.Id, true);
                metaSettings.RemoveOrphaned = false;
                metaSettings.UseIncludedFields = true;
                foreach (var fieldData in metaData.fields)
                {
                    if (fieldData.disabled) continue;
                    var field = meta.GetField(fieldData.fieldName, false);
                    if (field != null) metaSettings.AddField(field.Id);
                }
            });
            return settings;
        }

        /// <summary>
        /// The structure of a spreadsheet's cells: existing tables' fields keep their types, new columns get a type from their values
        /// </summary>
        public static BGSyncDataStructure FromBook(BGSyncBook book, BGLogger logger)
        {
            var result = new BGSyncDataStructure();
            foreach (var sheet in book.Sheets)
            {
                if (sheet.Rows.Count == 0) continue;
                var metaData = new BGSyncMetaData(result, sheet.Name);
                result.metas.Add(metaData);
                var meta = BGRepo.I.GetMeta(sheet.Name);
                var header = sheet.Header;
                for (var column = 0; column < header.Count; column++)
                {
                    var name = header[column];
                    if (string.IsNullOrEmpty(name) || string.Equals(name, BGSyncEngine.IdColumn)) continue;
                    var fieldData = new BGSyncFieldData(metaData, name);
                    var existing = meta?.GetField(name, false);
                    //a new table gets the name field of every row table: its "name" column goes there
                    fieldData.fieldType = existing != null ? existing.GetType()
                        : meta == null && string.Equals(name, BGFieldEntityName.NameFieldName) ? typeof(BGFieldEntityName) : GuessType(sheet, column);
                    metaData.fields.Add(fieldData);
                }

                logger?.AppendLine("Sheet [$]: $ columns", sheet.Name, metaData.fields.Count);
            }

            return result;
        }

        private static Type GuessType(BGSyncBook.Sheet sheet, int column)
        {
            bool allInt = true, allFloat = true, allBool = true, any = false;
            for (var row = 1; row < sheet.Rows.Count; row++)
            {
                var value = sheet.Get(row, column);
                if (string.IsNullOrEmpty(value)) continue;
                any = true;
                if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)) allInt = false;
                if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) allFloat = false;
                if (!bool.TryParse(value, out _)) allBool = false;
            }

            if (!any) return typeof(BGFieldString);
            if (allInt) return typeof(BGFieldInt);
            if (allFloat) return typeof(BGFieldFloat);
            if (allBool) return typeof(BGFieldBool);
            return typeof(BGFieldString);
        }
    }
}
