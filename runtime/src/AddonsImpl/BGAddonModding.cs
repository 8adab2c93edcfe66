using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Modding add-on: support for mods (delta files) and the data protection rules that say which
    /// rows may be added, deleted and which cells edited while delta mode is on
    /// </summary>
    [BGAddon.AddonDescriptor(Name = "Modding", ManagerType = "BansheeGz.BGDatabase.Editor.BGAddonManagerModding")]
    public class BGAddonModding : BGAddon
    {
        private bool inBuildsOnly;
        private bool enableCellProtection;
        private BGModdingRepoProtection repoProtection;

        public bool InBuildsOnly
        {
            get => inBuildsOnly;
            set
            {
                if (inBuildsOnly == value) return;
                inBuildsOnly = value;
                FireChange();
            }
        }

        /// <summary>
        /// Are the data protection rules on?
        /// </summary>
        public bool EnableCellProtection
        {
            get => enableCellProtection;
            set
            {
                if (enableCellProtection == value) return;
                enableCellProtection = value;
                FireChange();
            }
        }

        /// <summary>
        /// Data protection rules
        /// </summary>
        public BGModdingRepoProtection RepoProtection => repoProtection ?? (repoProtection = new BGModdingRepoProtection(this));

        internal void FireChange() => Repo?.Events.FireAnyChange();

        [Serializable]
        private class Model
        {
            public bool inBuildsOnly;
            public bool enableCellProtection;
            public BGModdingRepoProtection.Model protection;
        }

        public override string ConfigToString() => JsonUtility.ToJson(new Model {inBuildsOnly = inBuildsOnly, enableCellProtection = enableCellProtection, protection = RepoProtection.ToModel()});

        public override void ConfigFromString(string config)
        {
            var model = string.IsNullOrEmpty(config) ? null : JsonUtility.FromJson<Model>(config);
            inBuildsOnly = model != null && model.inBuildsOnly;
            enableCellProtection = model != null && model.enableCellProtection;
            RepoProtection.FromModel(model?.protection);
        }
    }

    /// <summary>
    /// Data protection rules of a database. A cell is protected (can not be edited in delta mode) by, in order of priority:
    /// a rule for the cell; a "high" field setting; a rule for the row; a field setting; the table's "editing disabled" flag.
    /// Rows can not be deleted if the row's rule or (without a row rule) the table's "deleting disabled" flag says so.
    /// </summary>
    public class BGModdingRepoProtection : BGRepoProtectionI
    {
        /// <summary>
        /// Field protection setting (Inherited..NotProtectedHight) and the summary of a field's rules for the table header (None..DisableElement)
        /// </summary>
        public enum FieldSettingEnum
        {
            Inherited,
            Protected,
            ProtectedHight,
            NotProtected,
            NotProtectedHight,

            None,
            EnableWhole,
            EnableElement,
            DisableWhole,
            DisableElement
        }

        /// <summary>
        /// Row and cell rules of one table (true = disabled)
        /// </summary>
        private class MetaRules
        {
            public readonly Dictionary<BGId, bool> RowEdit = new Dictionary<BGId, bool>();
            public readonly Dictionary<BGId, bool> RowDelete = new Dictionary<BGId, bool>();
            public readonly Dictionary<BGId, Dictionary<BGId, bool>> Cells = new Dictionary<BGId, Dictionary<BGId, bool>>();

            public bool IsEmpty => RowEdit.Count == 0 && RowDelete.Count == 0 && Cells.Count == 0;
        }

        private readonly BGAddonModding addon;
        private readonly Dictionary<BGId, BGModdingMetaProtection> metas = new Dictionary<BGId, BGModdingMetaProtection>();
        private readonly Dictionary<BGId, MetaRules> rules = new Dictionary<BGId, MetaRules>();

        public BGModdingRepoProtection(BGAddonModding addon)
        {
            this.addon = addon;
        }

        internal void FireChange() => addon?.FireChange();

        //================================ tables
        /// <summary>
        /// Settings of the table (null if it has none)
        /// </summary>
        public BGModdingMetaProtection Get(BGId metaId) => metas.TryGetValue(metaId, out var meta) ? meta : null;

        /// <summary>
        /// Settings of the table, created if missing
        /// </summary>
        public BGModdingMetaProtection Ensure(BGId metaId)
        {
            if (metas.TryGetValue(metaId, out var meta)) return meta;
            meta = new BGModdingMetaProtection(this, metaId);
            metas.Add(metaId, meta);
            FireChange();
            return meta;
        }

        /// <summary>
        /// Removes the settings of the table
        /// </summary>
        public void Remove(BGId metaId)
        {
            if (metas.Remove(metaId)) FireChange();
        }

        /// <summary>
        /// Can rows be added to the table in delta mode?
        /// </summary>
        public bool IsAddDisabled(BGId metaId) => Get(metaId)?.AddDisabled ?? false;

        /// <summary>
        /// Can the row be deleted in delta mode?
        /// </summary>
        public bool IsDeleteDisabled(BGId metaId, BGId entityId) => GetRowDelete(metaId, entityId) ?? Get(metaId)?.DeleteDisabled ?? false;

        /// <summary>
        /// Can the cell be edited in delta mode?
        /// </summary>
        public bool IsEditDisabled(BGId metaId, BGId fieldId, BGId entityId)
        {
            var cell = Get(metaId, fieldId, entityId);
            if (cell.HasValue) return cell.Value;
            var meta = Get(metaId);
            var fieldSetting = meta?.GetFieldEdit(fieldId) ?? FieldSettingEnum.Inherited;
            switch (fieldSetting)
            {
                case FieldSettingEnum.ProtectedHight: return true;
                case FieldSettingEnum.NotProtectedHight: return false;
            }

            var row = GetRowEdit(metaId, entityId);
            if (row.HasValue) return row.Value;
            switch (fieldSetting)
            {
                case FieldSettingEnum.Protected: return true;
                case FieldSettingEnum.NotProtected: return false;
            }

            return meta != null && meta.EditDisabled;
        }

        bool BGRepoProtectionI.Get(BGId metaId, BGId fieldId, BGId entityId) => IsEditDisabled(metaId, fieldId, entityId);

        //================================ fields
        /// <summary>
        /// Summary of the field's rules: the field's own setting (whole) or, without it, its cell rules (element)
        /// </summary>
        public FieldSettingEnum GetFieldEdit(BGId metaId, BGId fieldId)
        {
            var setting = Get(metaId)?.GetFieldEdit(fieldId) ?? FieldSettingEnum.Inherited;
            switch (setting)
            {
                case FieldSettingEnum.Protected:
                case FieldSettingEnum.ProtectedHight:
                    return FieldSettingEnum.DisableWhole;
                case FieldSettingEnum.NotProtected:
                case FieldSettingEnum.NotProtectedHight:
                    return FieldSettingEnum.EnableWhole;
            }

            if (!rules.TryGetValue(metaId, out var metaRules) || !metaRules.Cells.TryGetValue(fieldId, out var cells) || cells.Count == 0) return FieldSettingEnum.None;
            foreach (var disabled in cells.Values)
                if (disabled)
                    return FieldSettingEnum.DisableElement;
            return FieldSettingEnum.EnableElement;
        }

        //================================ cells
        /// <summary>
        /// The rule for the cell: null = no rule, true = editing disabled, false = editing enabled
        /// </summary>
        public bool? Get(BGId metaId, BGId fieldId, BGId entityId)
        {
            if (!rules.TryGetValue(metaId, out var metaRules) || !metaRules.Cells.TryGetValue(fieldId, out var cells)) return null;
            return cells.TryGetValue(entityId, out var disabled) ? disabled : (bool?) null;
        }

        /// <summary>
        /// Marks the cell as editable; true if the rules changed
        /// </summary>
        public bool AddEnabled(BGId metaId, BGId fieldId, BGId entityId) => SetCell(metaId, fieldId, entityId, false);

        /// <summary>
        /// Marks the cell as not editable; true if the rules changed
        /// </summary>
        public bool AddDisabled(BGId metaId, BGId fieldId, BGId entityId) => SetCell(metaId, fieldId, entityId, true);

        /// <summary>
        /// Removes the cell's rule; true if the rules changed
        /// </summary>
        public bool Remove(BGId metaId, BGId fieldId, BGId entityId)
        {
            if (!rules.TryGetValue(metaId, out var metaRules) || !metaRules.Cells.TryGetValue(fieldId, out var cells)) return false;
            if (!cells.Remove(entityId)) return false;
            if (cells.Count == 0) metaRules.Cells.Remove(fieldId);
            if (metaRules.IsEmpty) rules.Remove(metaId);
            FireChange();
            return true;
        }

        private bool SetCell(BGId metaId, BGId fieldId, BGId entityId, bool disabled)
        {
            var metaRules = EnsureRules(metaId);
            if (!metaRules.Cells.TryGetValue(fieldId, out var cells)) metaRules.Cells[fieldId] = cells = new Dictionary<BGId, bool>();
            if (cells.TryGetValue(entityId, out var current) && current == disabled) return false;
            cells[entityId] = disabled;
            FireChange();
            return true;
        }

        //================================ rows
        /// <summary>
        /// The row's delete rule: null = no rule, true = deleting disabled, false = deleting enabled
        /// </summary>
        public bool? GetRowDelete(BGId metaId, BGId entityId) => GetRow(metaId, entityId, r => r.RowDelete);

        public bool AddRowDelete(BGId metaId, BGId entityId, bool disabled) => SetRow(metaId, entityId, disabled, r => r.RowDelete);

        public bool RemoveRowDelete(BGId metaId, BGId entityId) => RemoveRow(metaId, entityId, r => r.RowDelete);

        /// <summary>
        /// The row's edit rule: null = no rule, true = editing disabled, false = editing enabled
        /// </summary>
        public bool? GetRowEdit(BGId metaId, BGId entityId) => GetRow(metaId, entityId, r => r.RowEdit);

        public bool AddRowEdit(BGId metaId, BGId entityId, bool disabled) => SetRow(metaId, entityId, disabled, r => r.RowEdit);

        public bool RemoveRowEdit(BGId metaId, BGId entityId) => RemoveRow(metaId, entityId, r => r.RowEdit);

        private bool? GetRow(BGId metaId, BGId entityId, Func<MetaRules, Dictionary<BGId, bool>> map)
        {
            if (!rules.TryGetValue(metaId, out var metaRules)) return null;
            return map(metaRules).TryGetValue(entityId, out var disabled) ? disabled : (bool?) null;
        }

        private bool SetRow(BGId metaId, BGId entityId, bool disabled, Func<MetaRules, Dictionary<BGId, bool>> map)
        {
            var rows = map(EnsureRules(metaId));
            if (rows.TryGetValue(entityId, out var current) && current == disabled) return false;
            rows[entityId] = disabled;
            FireChange();
            return true;
        }

        private bool RemoveRow(BGId metaId, BGId entityId, Func<MetaRules, Dictionary<BGId, bool>> map)
        {
            if (!rules.TryGetValue(metaId, out var metaRules) || !map(metaRules).Remove(entityId)) return false;
            if (metaRules.IsEmpty) rules.Remove(metaId);
            FireChange();
            return true;
        }

        private MetaRules EnsureRules(BGId metaId)
        {
            if (!rules.TryGetValue(metaId, out var metaRules)) rules[metaId] = metaRules = new MetaRules();
            return metaRules;
        }

        //================================ trim
        /// <summary>
        /// Removes the settings and rules of tables, fields and rows that no longer exist
        /// </summary>
        public void Trim()
        {
            var repo = addon?.Repo;
            if (repo == null) return;
            foreach (var metaId in new List<BGId>(metas.Keys))
            {
                var meta = repo.GetMeta(metaId);
                if (meta == null) metas.Remove(metaId);
                else metas[metaId].Trim(meta);
            }

            foreach (var metaId in new List<BGId>(rules.Keys))
            {
                var meta = repo.GetMeta(metaId);
                if (meta == null)
                {
                    rules.Remove(metaId);
                    continue;
                }

                var metaRules = rules[metaId];
                TrimRows(meta, metaRules.RowEdit);
                TrimRows(meta, metaRules.RowDelete);
                foreach (var fieldId in new List<BGId>(metaRules.Cells.Keys))
                {
                    var cells = metaRules.Cells[fieldId];
                    if (!meta.HasField(fieldId)) cells.Clear();
                    else TrimRows(meta, cells);
                    if (cells.Count == 0) metaRules.Cells.Remove(fieldId);
                }

                if (metaRules.IsEmpty) rules.Remove(metaId);
            }
        }

        private static void TrimRows(BGMetaEntity meta, Dictionary<BGId, bool> rows)
        {
            foreach (var entityId in new List<BGId>(rows.Keys))
                if (!meta.HasEntity(entityId))
                    rows.Remove(entityId);
        }

        //================================ config
        [Serializable]
        internal class Model
        {
            public List<BGModdingMetaProtection.Model> metas = new List<BGModdingMetaProtection.Model>();
            public List<RuleModel> rules = new List<RuleModel>();
        }

        /// <summary>
        /// One row or cell rule. kind: 0 = row edit, 1 = row delete, 2 = cell
        /// </summary>
        [Serializable]
        internal class RuleModel
        {
            public string metaId;
            public string fieldId;
            public string entityId;
            public int kind;
            public bool disabled;
        }

        internal Model ToModel()
        {
            var model = new Model();
            foreach (var meta in metas.Values) model.metas.Add(meta.ToModel());
            foreach (var pair in rules)
            {
                var metaId = pair.Key.ToString();
                foreach (var row in pair.Value.RowEdit) model.rules.Add(new RuleModel {metaId = metaId, entityId = row.Key.ToString(), kind = 0, disabled = row.Value});
                foreach (var row in pair.Value.RowDelete) model.rules.Add(new RuleModel {metaId = metaId, entityId = row.Key.ToString(), kind = 1, disabled = row.Value});
                foreach (var field in pair.Value.Cells)
                foreach (var cell in field.Value)
                    model.rules.Add(new RuleModel {metaId = metaId, fieldId = field.Key.ToString(), entityId = cell.Key.ToString(), kind = 2, disabled = cell.Value});
            }

            return model;
        }

        internal void FromModel(Model model)
        {
            metas.Clear();
            rules.Clear();
            if (model == null) return;
            if (model.metas != null)
                foreach (var metaModel in model.metas)
                {
                    if (metaModel == null || !BGId.TryParse(metaModel.metaId, out var metaId)) continue;
                    var meta = new BGModdingMetaProtection(this, metaId);
                    meta.FromModel(metaModel);
                    metas[metaId] = meta;
                }

            if (model.rules != null)
                foreach (var rule in model.rules)
                {
                    if (rule == null || !BGId.TryParse(rule.metaId, out var metaId) || !BGId.TryParse(rule.entityId, out var entityId)) continue;
                    var metaRules = EnsureRules(metaId);
                    switch (rule.kind)
                    {
                        case 0:
                            metaRules.RowEdit[entityId] = rule.disabled;
                            break;
                        case 1:
                            metaRules.RowDelete[entityId] = rule.disabled;
                            break;
                        case 2:
                            if (!BGId.TryParse(rule.fieldId, out var fieldId)) continue;
                            if (!metaRules.Cells.TryGetValue(fieldId, out var cells)) metaRules.Cells[fieldId] = cells = new Dictionary<BGId, bool>();
                            cells[entityId] = rule.disabled;
                            break;
                    }
                }
        }
    }

    /// <summary>
    /// Data protection settings of one table: adding, deleting and editing rows, and the fields' settings
    /// </summary>
    public class BGModdingMetaProtection
    {
        private readonly BGModdingRepoProtection owner;
        private readonly Dictionary<BGId, BGModdingRepoProtection.FieldSettingEnum> fields = new Dictionary<BGId, BGModdingRepoProtection.FieldSettingEnum>();
        private bool addDisabled;
        private bool deleteDisabled;
        private bool editDisabled;

        public BGId MetaId { get; }

        public BGModdingMetaProtection(BGModdingRepoProtection owner, BGId metaId)
        {
            this.owner = owner;
            MetaId = metaId;
        }

        /// <summary>
        /// New rows can not be added in delta mode (can not be overridden)
        /// </summary>
        public bool AddDisabled
        {
            get => addDisabled;
            set => Set(ref addDisabled, value);
        }

        /// <summary>
        /// Rows can not be deleted in delta mode (rows can override it)
        /// </summary>
        public bool DeleteDisabled
        {
            get => deleteDisabled;
            set => Set(ref deleteDisabled, value);
        }

        /// <summary>
        /// Rows can not be edited in delta mode (fields, rows and cells can override it)
        /// </summary>
        public bool EditDisabled
        {
            get => editDisabled;
            set => Set(ref editDisabled, value);
        }

        /// <summary>
        /// Is any protection on for this table?
        /// </summary>
        public bool ProtectedAny
        {
            get
            {
                if (addDisabled || deleteDisabled || editDisabled) return true;
                foreach (var setting in fields.Values)
                    if (setting == BGModdingRepoProtection.FieldSettingEnum.Protected || setting == BGModdingRepoProtection.FieldSettingEnum.ProtectedHight)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// The field's setting (Inherited if it has none)
        /// </summary>
        public BGModdingRepoProtection.FieldSettingEnum GetFieldEdit(BGId fieldId) => fields.TryGetValue(fieldId, out var setting) ? setting : BGModdingRepoProtection.FieldSettingEnum.Inherited;

        /// <summary>
        /// Sets the field's setting (Inherited removes it)
        /// </summary>
        public void SetFieldEdit(BGId fieldId, BGModdingRepoProtection.FieldSettingEnum setting)
        {
            switch (setting)
            {
                case BGModdingRepoProtection.FieldSettingEnum.Inherited:
                    if (!fields.Remove(fieldId)) return;
                    break;
                case BGModdingRepoProtection.FieldSettingEnum.Protected:
                case BGModdingRepoProtection.FieldSettingEnum.ProtectedHight:
                case BGModdingRepoProtection.FieldSettingEnum.NotProtected:
                case BGModdingRepoProtection.FieldSettingEnum.NotProtectedHight:
                    if (fields.TryGetValue(fieldId, out var current) && current == setting) return;
                    fields[fieldId] = setting;
                    break;
                default:
                    throw new BGException("Field setting $ can not be set for a field", setting);
            }

            owner.FireChange();
        }

        private void Set(ref bool field, bool value)
        {
            if (field == value) return;
            field = value;
            owner.FireChange();
        }

        internal void Trim(BGMetaEntity meta)
        {
            foreach (var fieldId in new List<BGId>(fields.Keys))
                if (!meta.HasField(fieldId))
                    fields.Remove(fieldId);
        }

        [Serializable]
        internal class Model
        {
            public string metaId;
            public bool addDisabled;
            public bool deleteDisabled;
            public bool editDisabled;
            public List<string> fieldIds = new List<string>();
            public List<int> fieldSettings = new List<int>();
        }

        internal Model ToModel()
        {
            var model = new Model {metaId = MetaId.ToString(), addDisabled = addDisabled, deleteDisabled = deleteDisabled, editDisabled = editDisabled};
            foreach (var pair in fields)
            {
                model.fieldIds.Add(pair.Key.ToString());
                model.fieldSettings.Add((int) pair.Value);
            }

            return model;
        }

        internal void FromModel(Model model)
        {
            addDisabled = model.addDisabled;
            deleteDisabled = model.deleteDisabled;
            editDisabled = model.editDisabled;
            fields.Clear();
            if (model.fieldIds == null || model.fieldSettings == null) return;
            for (var i = 0; i < model.fieldIds.Count && i < model.fieldSettings.Count; i++)
                if (BGId.TryParse(model.fieldIds[i], out var fieldId))
                    fields[fieldId] = (BGModdingRepoProtection.FieldSettingEnum) model.fieldSettings[i];
        }
    }
}
