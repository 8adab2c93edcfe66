using System;
using System.Collections.Generic;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A view: a set of fields (DelegateMeta) shared by several tables. Each included table maps the
    /// view's fields to its own fields (Mappings), so code can read rows of any included table
    /// through the view. Relations (view relation fields) can point to a view.
    /// </summary>
    public class BGMetaView : BGMetaObject
    {
        private readonly BGRepo repo;
        private readonly BGRepo delegateRepo = new BGRepo();
        private readonly BGMetaRow delegateMeta;
        private readonly BGMetaViewMappings mappings = new BGMetaViewMappings();
        private bool deleted;

        public override BGRepo Repo => repo;

        public bool IsDeleted => deleted;

        /// <summary>
        /// The table (in a private database) holding the view's fields
        /// </summary>
        public BGMetaEntity DelegateMeta => delegateMeta;

        /// <summary>
        /// Which tables are included and how their fields map to the view's fields
        /// </summary>
        public BGMetaViewMappings Mappings => mappings;

        public BGMetaView(BGRepo repo, string name) : this(repo, BGId.NewId, name)
        {
        }

        public BGMetaView(BGRepo repo, BGId id, string name) : base(id, name)
        {
            this.repo = repo ?? throw new BGException("Can not create view $: repo is null", name);
            delegateRepo.Outer = repo;
            delegateMeta = new BGMetaRow(delegateRepo, id, name);
            repo.Register(this);
        }

        protected override void CheckNewName(string newName) => repo.ErrorIfMetaNameIsNotUnique(newName);

        protected override void OnNameChanged(string oldName)
        {
            delegateMeta.Name = Name;
            repo.Events.FireStructureChange(this);
        }

        /// <summary>
        /// Removes the view from its database; the view relation fields of tables and views that point to it go too
        /// </summary>
        public override void Delete()
        {
            if (deleted) return;
            repo.Unregister(this);
            deleted = true;
            foreach (var relation in RelationsInbound) ((BGField) relation).Delete();
            repo.ForEachView(view => view.DelegateMeta.FindFields(null, f => f is BGFieldViewRelationI r && r.IsRelatedTo(Id)).ForEach(f => f.Delete()));
            repo.Events.FireStructureChange(this);
        }

        /// <summary>
        /// Relation fields of the database's tables that point to this view
        /// </summary>
        public List<BGAbstractRelationI> RelationsInbound => FindRelationsInbound();

        /// <summary>
        /// Makes the view's fields the same (ids, names, types, order) as the other view's fields
        /// </summary>
        public void ComplyFields(BGMetaView other)
        {
            var otherMeta = other.DelegateMeta;
            delegateMeta.ForEachField(field =>
            {
                var otherField = otherMeta.GetField(field.Id, false);
                if (otherField == null || otherField.GetType() != field.GetType()) field.Delete();
            });
            otherMeta.ForEachField(otherField =>
            {
                var field = delegateMeta.GetField(otherField.Id, false);
                if (field == null)
                {
                    otherField.Clone(delegateMeta, otherField.Id);
                    return;
                }

                if (!string.Equals(field.Name, otherField.Name)) field.Name = otherField.Name;
                var config = otherField.ConfigToString();
                if (!string.Equals(config, field.ConfigToString())) field.ConfigFromString(config);
            });
            for (var i = 0; i < otherMeta.CountFields; i++)
            {
                var index = delegateMeta.GetFieldIndex(otherMeta.GetField(i).Id);
                if (index != i) delegateMeta.SwapFields(i, index);
            }

            repo.Events.FireStructureChange(this);
        }

        /// <summary>
        /// Throws if the view is broken: an included table is missing, or a view field has no mapped
        /// field of the same value type in an included table
        /// </summary>
        public void CheckStatus()
        {
            foreach (var metaId in mappings.IncludedMetas)
            {
                var meta = repo.GetMeta(metaId);
                if (meta == null) throw new BGException("View $: included table with id $ is not found", Name, metaId);
                delegateMeta.ForEachField(viewField =>
                {
                    var fieldId = mappings.GetMetaFieldId(metaId, viewField.Id);
                    var field = fieldId.IsEmpty ? meta.GetField(viewField.Name, false) : meta.GetField(fieldId, false);
                    if (field == null) throw new BGException("View $: table $ has no field for view field $", Name, meta.Name, viewField.Name);
                    if (field.ValueType != viewField.ValueType)
                        throw new BGException("View $: field $ has value type $, but view field $ has $", Name, field.FullName, field.ValueType.Name, viewField.Name,
                            viewField.ValueType.Name);
                }, viewField => !(viewField is BGFieldEntityName));
            }
        }

        //================================================================================================
        //                                              Config
        //================================================================================================
        /// <summary>
        /// Fields and mappings in string form
        /// </summary>
        public string ConfigToString()
        {
            var builder = new StringBuilder();
            delegateMeta.ForEachField(field =>
            {
                builder.Append(field.GetType().FullName).Append('\t').Append(field.Id).Append('\t').Append(field.Name).Append('\t')
                    .Append(Escape(field.ConfigToString())).Append('\n');
            }, field => !(field is BGFieldEntityName));
            builder.Append("#mappings\n").Append(mappings.MappingsToString());
            return builder.ToString();
        }

        public void ConfigFromString(string config)
        {
            if (string.IsNullOrEmpty(config)) return;
            var marker = config.IndexOf("#mappings\n", StringComparison.Ordinal);
            var fieldsPart = marker < 0 ? config : config.Substring(0, marker);
            var mappingsPart = marker < 0 ? null : config.Substring(marker + "#mappings\n".Length);
            delegateMeta.ForEachField(field => field.Delete(), field => !(field is BGFieldEntityName));
            foreach (var line in fieldsPart.Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = line.Split('\t');
                if (parts.Length != 4) throw new BGException("Invalid view config line: $", line);
                BGField.Create(delegateMeta, parts[0], BGId.Parse(parts[1]), parts[2], Unescape(parts[3]));
            }

            mappings.MappingsFromString(mappingsPart);
        }

        public byte[] ConfigToBytes() => Encoding.UTF8.GetBytes(ConfigToString());

        public void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null) return;
            ConfigFromString(Encoding.UTF8.GetString(config.Array, config.Offset, config.Count));
        }

        private static string Escape(string value) => value == null ? "" : "=" + value.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        private static string Unescape(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            var builder = new StringBuilder();
            for (var i = 1; i < value.Length; i++)
            {
                var c = value[i];
                if (c == '\\' && i + 1 < value.Length)
                {
                    var next = value[++i];
                    builder.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next);
                }
                else builder.Append(c);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Copy of this view (same id, name, fields and mappings) in another database
        /// </summary>
        public BGMetaView CloneTo(BGRepo targetRepo)
        {
            var clone = new BGMetaView(targetRepo, Id, Name) {System = System, Addon = Addon, Comment = Comment, ControllerType = ControllerType};
            clone.ConfigFromString(ConfigToString());
            return clone;
        }
    }

    /// <summary>
    /// The tables a view includes, and for each one the table field mapped to each view field
    /// </summary>
    public class BGMetaViewMappings
    {
        private readonly List<BGId> includedMetas = new List<BGId>();
        private readonly Dictionary<BGId, Dictionary<BGId, BGId>> meta2Mapping = new Dictionary<BGId, Dictionary<BGId, BGId>>();

        /// <summary>
        /// Ids of the included tables
        /// </summary>
        public BGId[] IncludedMetas => includedMetas.ToArray();

        public bool IsIncluded(BGId metaId) => includedMetas.Contains(metaId);

        public void Include(BGId metaId)
        {
            if (!includedMetas.Contains(metaId)) includedMetas.Add(metaId);
        }

        public void Exclude(BGId metaId)
        {
            includedMetas.Remove(metaId);
            meta2Mapping.Remove(metaId);
        }

        /// <summary>
        /// Maps the view field to the table's field (the table is included)
        /// </summary>
        public void Map(BGId metaId, BGId viewFieldId, BGId metaFieldId)
        {
            Include(metaId);
            if (!meta2Mapping.TryGetValue(metaId, out var mapping)) meta2Mapping[metaId] = mapping = new Dictionary<BGId, BGId>();
            mapping[viewFieldId] = metaFieldId;
        }

        /// <summary>
        /// The table's field mapped to the view field (Empty if none)
        /// </summary>
        public BGId GetMetaFieldId(BGId metaId, BGId viewFieldId) =>
            meta2Mapping.TryGetValue(metaId, out var mapping) && mapping.TryGetValue(viewFieldId, out var fieldId) ? fieldId : BGId.Empty;

        /// <summary>
        /// One line per included table: "metaId:viewFieldId=metaFieldId,..."
        /// </summary>
        public string MappingsToString()
        {
            var builder = new StringBuilder();
            foreach (var metaId in includedMetas)
            {
                builder.Append(metaId).Append(':');
                if (meta2Mapping.TryGetValue(metaId, out var mapping))
                {
                    var first = true;
                    foreach (var pair in mapping)
                    {
                        if (!first) builder.Append(',');
                        first = false;
                        builder.Append(pair.Key).Append('=').Append(pair.Value);
                    }
                }

                builder.Append('\n');
            }

            return builder.ToString();
        }

        public void MappingsFromString(string value)
        {
            includedMetas.Clear();
            meta2Mapping.Clear();
            if (string.IsNullOrEmpty(value)) return;
            foreach (var line in value.Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries))
            {
                var colon = line.IndexOf(':');
                if (colon < 0) throw new BGException("Invalid view mapping: $", line);
                var metaId = BGId.Parse(line.Substring(0, colon));
                Include(metaId);
                foreach (var pair in line.Substring(colon + 1).Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = pair.Split('=');
                    if (parts.Length != 2) throw new BGException("Invalid view mapping: $", pair);
                    Map(metaId, BGId.Parse(parts[0]), BGId.Parse(parts[1]));
                }
            }
        }

        /// <summary>
        /// Copies the other view's mappings into this one
        /// </summary>
        public void TransferFrom(BGMetaViewMappings other) => MappingsFromString(other.MappingsToString());
    }
}
