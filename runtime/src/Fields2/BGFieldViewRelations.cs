using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A relation to the rows of a view: it may point to rows of any table the view includes
    /// </summary>
    public interface BGFieldViewRelationI : BGAbstractRelationI
    {
        /// <summary>
        /// Id of the related view
        /// </summary>
        BGId ViewId { get; }

        /// <summary>
        /// The related view (null if it was deleted)
        /// </summary>
        BGMetaView View { get; }
    }

    /// <summary>
    /// Settings and related tables of the view relations
    /// </summary>
    internal static class BGViewRelationsUtil
    {
        /// <summary>
        /// The view's id; if the view can not be related, deletes the field being created and throws.
        /// </summary>
        internal static BGId CheckView(BGField field, BGMetaView view)
        {
            try
            {
                if (view == null) throw new BGException("Can not create relation $: related view is null", field.Name);
                return view.Id;
            }
            catch
            {
                field.Delete();
                throw;
            }
        }

        internal static List<BGMetaEntity> RelatedMetas(BGRepo repo, BGMetaView view)
        {
            var result = new List<BGMetaEntity>();
            if (view == null) return result;
            foreach (var metaId in view.Mappings.IncludedMetas)
            {
                var meta = repo.GetMeta(metaId);
                if (meta != null) result.Add(meta);
            }

            return result;
        }

        internal static bool IsIncluded(BGMetaView view, BGId metaId) => view != null && view.Mappings.IsIncluded(metaId);

        internal static BGId FromBytes(ArraySegment<byte> config) =>
            config.Array == null || config.Count < 16 ? BGId.Empty : new BGId(config.Array, config.Offset);

        internal static BGException CanNotSet(BGField field) =>
            new BGException("Related tables of view relation $ can not be set: they are the tables of its view", field.FullName);
    }

    /// <summary>
    /// Relation to one row of the tables included in a view. Settings: the view's id.
    /// </summary>
    [BGField.FieldDescriptor(Name = "viewRelationSingle", Folder = "Relations", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerViewRelationSingle")]
    public class BGFieldViewRelationSingle : BGFieldManyRelationsSingle, BGFieldViewRelationI
    {
        private BGId viewId;

        public BGId ViewId => viewId;

        public BGMetaView View => Repo.GetView(viewId);

        /// <summary>
        /// The tables included in the view (can not be set)
        /// </summary>
        public override List<BGMetaEntity> RelatedMetas
        {
            get => BGViewRelationsUtil.RelatedMetas(Repo, View);
            set => throw BGViewRelationsUtil.CanNotSet(this);
        }

        public BGFieldViewRelationSingle(BGMetaEntity meta, string name, BGMetaView view) : base(meta, name)
        {
            viewId = BGViewRelationsUtil.CheckView(this, view);
        }

        public BGFieldViewRelationSingle(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override bool IsRelatedTo(BGId metaId) => metaId == viewId || BGViewRelationsUtil.IsIncluded(View, metaId);

        protected override bool IsRelatedMeta(BGId metaId) => BGViewRelationsUtil.IsIncluded(View, metaId);

        public override string ConfigToString() => viewId.ToString();

        public override void ConfigFromString(string config)
        {
            if (!string.IsNullOrEmpty(config)) viewId = BGId.Parse(config);
        }

        public override byte[] ConfigToBytes() => viewId.ToByteArray();

        public override void ConfigFromBytes(ArraySegment<byte> config) => viewId = BGViewRelationsUtil.FromBytes(config);
    }

    /// <summary>
    /// Relation to a list of rows of the tables included in a view. Settings: the view's id and whether a row
    /// may be listed twice.
    /// </summary>
    [BGField.FieldDescriptor(Name = "viewRelationMultiple", Folder = "Relations", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerViewRelationMultiple")]
    public class BGFieldViewRelationMultiple : BGFieldManyRelationsMultiple, BGFieldViewRelationI
    {
        private BGId viewId;

        public BGId ViewId => viewId;

        public BGMetaView View => Repo.GetView(viewId);

        /// <summary>
        /// The tables included in the view (can not be set)
        /// </summary>
        public override List<BGMetaEntity> RelatedMetas
        {
            get => BGViewRelationsUtil.RelatedMetas(Repo, View);
            set => throw BGViewRelationsUtil.CanNotSet(this);
        }

        public BGFieldViewRelationMultiple(BGMetaEntity meta, string name, BGMetaView view) : base(meta, name)
        {
            viewId = BGViewRelationsUtil.CheckView(this, view);
        }

        public BGFieldViewRelationMultiple(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override bool IsRelatedTo(BGId metaId) => metaId == viewId || BGViewRelationsUtil.IsIncluded(View, metaId);

        protected override bool IsRelatedMeta(BGId metaId) => BGViewRelationsUtil.IsIncluded(View, metaId);

        /// <summary>
        /// view id, then "|duplicates" if duplicates are allowed
        /// </summary>
        public override string ConfigToString() => viewId + (AllowDuplicates ? "|duplicates" : "");

        public override void ConfigFromString(string config)
        {
            if (string.IsNullOrEmpty(config)) return;
            var parts = config.Split('|');
            viewId = BGId.Parse(parts[0]);
            SetAllowDuplicatesSilently(parts.Length > 1 && parts[1] == "duplicates");
        }

        public override byte[] ConfigToBytes()
        {
            using (var writer = new BGBinaryWriter())
            {
                writer.AddId(viewId);
                writer.AddBool(AllowDuplicates);
                return writer.ToArray();
            }
        }

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null || config.Count == 0) return;
            var reader = new BGBinaryReader(config);
            viewId = reader.ReadId();
            SetAllowDuplicatesSilently(reader.ReadBool());
        }
    }
}
