/*
 * Adds folding states, panel and column widths and, above all, per-table accessors over
 * Id2MetaTableConfig. Getters look the table up without creating it and return a default or null
 * when it is missing. Setters go through EnsureTableConfig, which creates and stores an empty
 * BGMetaTableSettingsModel on first use, and most of them then call BGSettingsEditor.FireChange.
 * BeforeSave drops table entries whose meta no longer exists in BGRepo.I, so calling it before the
 * settings are written keeps stale ids out of them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /* ReSharper disable MergeCastWithTypeCheck */
    /* ReSharper disable once PartialTypeWithSinglePart */
    public partial class BGSettingsEditorModel
    {
        /* ReSharper disable once UnusedAutoPropertyAccessor.Global */
        public bool TBBatchFolded; // Save to config
        /* ReSharper disable once UnusedAutoPropertyAccessor.Global */
        public bool TBSelectFolded; // Save to config
        /* ReSharper disable once UnusedAutoPropertyAccessor.Global */
        public bool TBFilterFolded; // Save to config
        /* ReSharper disable once UnusedAutoPropertyAccessor.Global */
        public bool TBPageFolded; // Save to config
        /* ReSharper disable once UnusedAutoPropertyAccessor.Global */
        public string LocalizationSettings;
        /* ReSharper disable once UnusedAutoPropertyAccessor.Global */
        public string Merge2Db2;
        /* ReSharper disable once UnusedAutoPropertyAccessor.Global */
        public string Merge3Db2;
        /* ReSharper disable once UnusedAutoPropertyAccessor.Global */
        public string Merge3Db0;

        public float SceneExplorerLeftWidth = 300;

        public float ExportLeftWidth = 300;

        public float PluginsLeftWidth = 300;

        public float AddonLeftWidth = 300;
        public float SettingsLeftWidth = 300;
        public float FilterLeftWidth = 200;

        public int EntityPagerSize = 40;
        /// <summary>
        /// Defaults to Alphabetical, the enum's zero value.
        /// </summary>
        public BGSettingsEditorModel.MetaOrderEnum MetasOrder;

        public float ColumnWidthFieldId = 100;

        public float ColumnWidthFieldName = 200;
        public float ColumnWidthFieldIsSystem = 50;
        public float ColumnWidthFieldReadonly = 60;
        public float ColumnWidthFieldRequired = 50;
        public float ColumnWidthFieldIsName = 50;
        public float ColumnWidthFieldComment = 70;
        public float ColumnWidthFieldType = 150;
        public float ColumnWidthFieldAddon = 100;
        public float ColumnWidthFieldDefault = 100;
        public float ColumnWidthFieldSettings = 150;
        public float ColumnWidthRelationInId = 100;
        public float ColumnWidthRelationInName = 250;
        public float ColumnWidthRelationInFrom = 150;

        /// <summary>
        /// Lookup only; it never adds an entry, so getters leave the table untouched for metas that
        /// were never configured.
        /// </summary>
        private BGMetaTableSettingsModel GetMetaTableConfig(BGId metaId)
        {
            return BGUtil.Get(Id2MetaTableConfig, metaId);
        }
        /// <summary>
        /// When no config exists for metaId the defaultValue is returned, e.g. an unseen meta gives
        /// 40; otherwise the stored width is returned.
        /// </summary>
        public float GetColumnWidthId(BGId metaId, int defaultValue = 40)
        {
            var table = GetMetaTableConfig(metaId);
            return table?.WidthId ?? defaultValue;
        }
        public float GetColumnWidthName(BGId metaId, float defaultValue = 100f)
        {
            var table = GetMetaTableConfig(metaId);
            return table?.WidthName ?? defaultValue;
        }
        public float GetColumnWidth(BGId metaId, BGId fieldId, float defaultValue = 100f)
        {
            var table = GetMetaTableConfig(metaId);
            // Passes defaultValue down, so a missing field width and a missing table config give
            // the same result.
            return table?.GetColumnWidth(fieldId, defaultValue) ?? defaultValue;
        }
        /// <summary>
        /// Returns the stored list itself, or null when the meta has no config; callers must handle
        /// null.
        /// </summary>
        public List<BGId> GetHiddenFieldsList(BGId metaId)
        {
            var table = GetMetaTableConfig(metaId);
            return table?.HiddenFields;
        }
        public List<string> GetFieldsOrderList(BGId metaId)
        {
            var table = GetMetaTableConfig(metaId);
            return table?.OrderFields;
        }
        /// <summary>
        /// Replaces the stored order with the caller's list object, creating the table config first
        /// if needed.
        /// </summary>
        public void SetFieldsOrderList(BGId metaId, List<string> fieldsOrderList)
        {
            var table = EnsureTableConfig(metaId);
            table.OrderFields = fieldsOrderList;
            BGSettingsEditor.FireChange();
        }

        public List<string> GetPinnedColumns(BGId metaId)
        {
            var table = GetMetaTableConfig(metaId);
            return table?.PinnedColumns;
        }

        public void SetPinnedColumns(BGId metaId, List<string> pinned)
        {
            var table = EnsureTableConfig(metaId);
            table.PinnedColumns = pinned;
            BGSettingsEditor.FireChange();
        }
        public void SetColumnWidthId(BGId metaId, float value)
        {
            var table = EnsureTableConfig(metaId);
            table.WidthId = value;
            BGSettingsEditor.FireChange();
        }
        public void SetColumnWidthName(BGId metaId, float value)
        {
            var table = EnsureTableConfig(metaId);
            table.WidthName = value;
            BGSettingsEditor.FireChange();
        }
        /// <summary>
        /// Creates the table config if needed, then stores the width under fieldId inside it.
        /// </summary>
        public void SetColumnWidth(BGId metaId, BGId fieldId, float value)
        {
            var table = EnsureTableConfig(metaId);
            table.SetColumnWidth(fieldId, value);
        }
        public void AddHiddenField(BGId metaId, BGId fieldId)
        {

            var table = EnsureTableConfig(metaId);
            var hiddenFields = table.HiddenFields;
            // Checking first keeps each field id at most once, e.g. hiding the same field twice
            // leaves one entry; FireChange runs either way.
            if (!hiddenFields.Contains(fieldId)) hiddenFields.Add(fieldId);
            BGSettingsEditor.FireChange();
        }

        public void RemoveHiddenField(BGId metaId, BGId fieldId)
        {

            var table = GetMetaTableConfig(metaId);
            // Returns without creating a config when none exists, since nothing is hidden for that
            // meta.
            if (table == null) return;
            var hiddenFields = table.HiddenFields;
            hiddenFields.Remove(fieldId);
            BGSettingsEditor.FireChange();
        }

        /// <summary>
        /// Get-or-create: the new config is stored under metaId before it is returned, so later
        /// getters see the same object.
        /// </summary>
        private BGMetaTableSettingsModel EnsureTableConfig(BGId metaId)
        {
            var existing = GetMetaTableConfig(metaId);
            if (existing != null) return existing;
            existing = new BGMetaTableSettingsModel();
            Id2MetaTableConfig[metaId] = existing;
            return existing;
        }

        public bool GetFilterEnabled(BGId metaId)
        {
            var table = GetMetaTableConfig(metaId);
            // False when the meta has no config.
            return table != null && table.FilterEnabled;
        }

        public void SetFilterEnabled(BGId metaId, bool filterEnabled)
        {
            var table = EnsureTableConfig(metaId);
            table.FilterEnabled = filterEnabled;
            BGSettingsEditor.FireChange();
        }

        public BGId GetSortField(BGId metaId)
        {
            var table = GetMetaTableConfig(metaId);
            if (table == null) return BGId.Empty;
            // The sort field is persisted as text. A missing config or an empty string both yield
            // BGId.Empty, and any other string goes through BGId.Parse, which reverses the
            // ToString used in SetSortField.
            return string.IsNullOrEmpty(table.SortFieldId) ? BGId.Empty : BGId.Parse(table.SortFieldId);
        }

        public bool GetSortOrder(BGId metaId)
        {
            var table = GetMetaTableConfig(metaId);
            // False when no config exists, the same as a stored false.
            if (table == null) return false;
            return table.SortFieldOrder;
        }

        public void SetSortField(BGId metaId, BGId fieldId, bool sortOrder)
        {
            var table = EnsureTableConfig(metaId);
            // Storing the id as text lets it round-trip through GetSortField's BGId.Parse; the
            // order flag is set in the same call.
            table.SortFieldId = fieldId.ToString();
            table.SortFieldOrder = sortOrder;
            BGSettingsEditor.FireChange();
        }

        public string GetFilterValue(BGId metaId)
        {
            var table = GetMetaTableConfig(metaId);
            // Null means the meta has no config.
            return table?.Filter;
        }
        public void SetFilterValue(BGId metaId, string filter)
        {
            var table = EnsureTableConfig(metaId);
            table.Filter = filter;
            BGSettingsEditor.FireChange();
        }

        public string[] GetFilterPresets(BGId metaId)
        {
            var table = GetMetaTableConfig(metaId);
            return table?.FilterPresets;
        }
        public void SetFilterPresets(BGId metaId, string[] presets)
        {
            var table = EnsureTableConfig(metaId);
            table.FilterPresets = presets;
            BGSettingsEditor.FireChange();
        }

        public BGId GetNameFieldId(BGId metaId)
        {
            var table = GetMetaTableConfig(metaId);

            // Falls back to BGId.Empty when no config exists.
            return table?.NameFieldId ?? BGId.Empty;
        }

        public void SetNameFieldId(BGId metaId, BGId fieldId)
        {
            var table = EnsureTableConfig(metaId);
            table.NameFieldId = fieldId;
            BGSettingsEditor.FireChange();
        }
        public float GetRowHeight(BGId metaId)
        {
            var table = GetMetaTableConfig(metaId);

            // Without a config the row height is BGEditorUtility.MinRowHeight.
            return table?.RowHeight ?? BGEditorUtility.MinRowHeight;
        }

        public void SetRowHeight(BGId metaId, float rowHeight)
        {
            var table = EnsureTableConfig(metaId);
            table.RowHeight = rowHeight;
            BGSettingsEditor.FireChange();
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public bool GetEntityChooserAdvanced(BGId metaId)
        {
            var table = GetMetaTableConfig(metaId);

            // Backed by the config's ACF flag; false when no config exists.
            return table != null && table.ACF;
        }

        public void SetEntityChooserAdvanced(BGId metaId, bool advanced)
        {
            var table = EnsureTableConfig(metaId);
            table.ACF = advanced;
            BGSettingsEditor.FireChange();
        }


        public void BeforeSave()
        {
            // Keys are collected into a separate list first so that the hashtable is not modified
            // while the LINQ query is still enumerating it. A key stays only while
            // BGRepo.I.HasMeta reports its meta, e.g. the settings of a deleted table are removed
            // here.
            var badIds = new List<BGId>(Id2MetaTableConfig.Where(pair => !BGRepo.I.HasMeta(pair.Key)).Select(pair => pair.Key));
            foreach (var id in badIds)
            {
                // remove obsolete stuff (that does not exist in repository)
                Id2MetaTableConfig.Remove(id);
            }
        }
    }
}
