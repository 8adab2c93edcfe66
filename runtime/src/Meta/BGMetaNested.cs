using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A table whose rows belong to rows of another table (the owner). It is created by a
    /// BGFieldNested field of the owner table, gets the same name as that field, and points to the
    /// owner with a system single relation field (OwnerRelation).
    /// </summary>
    [BGMetaEntity.MetaDescriptor(Name = "nested", SkipInList = true, ManagerType = "BansheeGz.BGDatabase.Editor.BGMetaManagerNested")]
    public class BGMetaNested : BGMetaEntity
    {
        /// <summary>
        /// Name of the relation field pointing to the owner row
        /// </summary>
        public const string OwnerRelationName = "owner";

        private BGId ownerRelationId;

        /// <summary>
        /// Id of the relation field pointing to the owner row
        /// </summary>
        public BGId OwnerRelationId => ownerRelationId;

        /// <summary>
        /// The relation field pointing to the owner row
        /// </summary>
        public BGFieldRelationSingle OwnerRelation => (BGFieldRelationSingle) GetField(ownerRelationId, false);

        /// <summary>
        /// The owner table
        /// </summary>
        public BGMetaEntity Owner => OwnerRelation?.RelatedMeta;

        public BGMetaNested(BGRepo repo, BGId id, string name) : base(repo, id, name)
        {
        }

        /// <summary>
        /// New nested table of the owner table, with its owner relation
        /// </summary>
        public BGMetaNested(BGRepo repo, string name, BGMetaEntity owner) : base(repo, name)
        {
            var relation = new BGFieldRelationSingle(this, OwnerRelationName, owner) {System = true, Required = true};
            ownerRelationId = relation.Id;
        }

        /// <summary>
        /// The owner row of the nested row (null if none)
        /// </summary>
        public BGEntity GetOwner(BGEntity nestedEntity) => OwnerRelation?[nestedEntity.Index];

        /// <summary>
        /// New row of the owner row (the owner relation is set silently, before the row-added events fire)
        /// </summary>
        public BGEntity NewEntity(BGEntity owner) => NewEntity(owner, new NewEntityContext(null));

        public BGEntity NewEntity(BGEntity owner, BGId entityId) => NewEntity(owner, new NewEntityContext(null) {Id = entityId});

        public BGEntity NewEntity(BGEntity owner, NewEntityContext context) =>
            NewEntity(new NewEntityContext(entity =>
            {
                Repo.Events.WithEventsDisabled(() => OwnerRelation[entity.Index] = owner);
                context.Callback?.Invoke(entity);
            }) {Id = context.Id});

        /// <summary>
        /// The nested rows of the owner row
        /// </summary>
        public System.Collections.Generic.List<BGEntity> GetNested(BGEntity owner) =>
            OwnerRelation?.GetRelatedIn(owner.Id) ?? new System.Collections.Generic.List<BGEntity>();

        public override string ConfigToString() => ownerRelationId.ToString();

        public override void ConfigFromString(string config)
        {
            if (!string.IsNullOrEmpty(config)) ownerRelationId = BGId.Parse(config);
        }

        public override byte[] ConfigToBytes() => ownerRelationId.ToByteArray();

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null || config.Count < 16) return;
            ownerRelationId = new BGId(config.Array, config.Offset);
        }
    }
}
