using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A table: an ordered list of fields (columns) and an ordered list of rows (entities), plus keys
    /// and indexes. Values are stored by the fields, indexed by the row's Index; the table keeps
    /// every field in step when rows are added, deleted or swapped.
    /// Concrete table types (BGMetaRow, BGMetaNested, ...) carry a MetaDescriptor and have two
    /// constructors: (BGRepo repo, string name) and (BGRepo repo, BGId id, string name).
    /// </summary>
    public abstract partial class BGMetaEntity : BGMetaObject, BGIndexableI
    {
        /// <summary>
        /// Describes a table type for the editor. Name is the type's display name.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        public class MetaDescriptor : BGAttribute
        {
            /// <summary>
            /// Do not offer this type in the list of table types (it is created by other means, e.g. nested tables).
            /// </summary>
            public bool SkipInList;
        }

        /// <summary>
        /// Parameters for NewEntity: the callback runs after the row is added and before events are fired.
        /// </summary>
        public class NewEntityContext
        {
            public readonly Action<BGEntity> Callback;
            public BGId Id;

            public NewEntityContext(Action<BGEntity> callback)
            {
                Callback = callback;
            }
        }

        private static List<Type> metaTypes;

        /// <summary>
        /// All table types found in the loaded assemblies (non-abstract subclasses of BGMetaEntity)
        /// </summary>
        public static List<Type> MetaTypes => metaTypes ?? (metaTypes = BGUtil.GetAllSubTypes(typeof(BGMetaEntity)));

        /// <summary>
        /// While true, new tables do not create their name field (the loader creates it with its saved id).
        /// </summary>
        [ThreadStatic] internal static bool SkipNameField;

        private readonly BGRepo repo;
        private bool deleted;

        private readonly List<BGField> fields = new List<BGField>();
        private readonly Dictionary<BGId, BGField> id2Field = new Dictionary<BGId, BGField>();
        private readonly Dictionary<string, BGField> name2Field = new Dictionary<string, BGField>();

        private readonly List<BGEntity> entities = new List<BGEntity>();
        private readonly Dictionary<BGId, BGEntity> id2Entity = new Dictionary<BGId, BGEntity>();

        private readonly List<BGKey> keys = new List<BGKey>();
        private readonly List<BGIndex> indexes = new List<BGIndex>();

        private Dictionary<BGId, EventHandler<BGEventArgsEntityUpdated>> entityUpdatedListeners;

        /// <summary>
        /// Grows on every change of rows or values (keys and indexes rebuild their lookups when it changed)
        /// </summary>
        internal int DataVersion;

        public override BGRepo Repo => repo;

        public bool IsDeleted => deleted;

        /// <summary>
        /// Position of this table inside the database
        /// </summary>
        public int Index => repo.GetMetaIndex(Id);

        /// <summary>
        /// Can rows have empty names?
        /// </summary>
        public bool EmptyName { get; set; }

        /// <summary>
        /// Must row names be unique?
        /// </summary>
        public bool UniqueName { get; set; }

        /// <summary>
        /// The table is supposed to hold exactly one row
        /// </summary>
        public bool Singleton { get; set; }

        /// <summary>
        /// Is the lazy-load add-on on and the table's content not loaded yet? This runtime loads the content of every
        /// table together with the database, so a table's content is never left to load later.
        /// </summary>
        public bool LazyLoadingEnabledAndNotLoadedYet => false;

        /// <summary>
        /// Readonly flag set by the user (affects generated code)
        /// </summary>
        public bool UserDefinedReadonly { get; set; }

        /// <summary>
        /// True for tables whose rows are created/deleted by the table itself (not by users)
        /// </summary>
        public virtual bool IsManagingItsOwnEntities => false;

        /// <summary>
        /// Display name of the table type (from its MetaDescriptor)
        /// </summary>
        public string DisplayName => BGAttribute.GetName(GetType()) ?? GetType().Name;

        public int CountFields => fields.Count;
        public int CountEntities => entities.Count;
        public int CountKeys => keys.Count;
        public int CountIndexes => indexes.Count;

        /// <summary>
        /// Built-in "name" field of the rows (null if the table has none)
        /// </summary>
        public BGFieldEntityName NameField
        {
            get
            {
                foreach (var f in fields)
                    if (f is BGFieldEntityName nameField)
                        return nameField;
                return null;
            }
        }

        /// <summary>
        /// Row by id (null if none)
        /// </summary>
        public BGEntity this[BGId entityId] => GetEntity(entityId);

        /// <summary>
        /// Row by index
        /// </summary>
        public BGEntity this[int entityIndex] => GetEntity(entityIndex);

        /// <summary>
        /// Row by name (null if none)
        /// </summary>
        public BGEntity this[string entityName] => GetEntity(entityName);

        //================================================================================================
        //                                              Constructors
        //================================================================================================
        protected BGMetaEntity(BGRepo repo, string name) : this(repo, BGId.NewId, name)
        {
        }

        protected BGMetaEntity(BGRepo repo, BGId id, string name) : base(id, name)
        {
            this.repo = repo ?? throw new BGException("Can not create table $: repo is null", name);
            repo.Register(this);
            if (!SkipNameField) new BGFieldEntityName(this);
        }

        protected override void CheckNewName(string newName)
        {
            repo.ErrorIfMetaNameIsNotUnique(newName);
        }

        protected override void OnNameChanged(string oldName)
        {
            repo.OnMetaRenamed(this, oldName);
            repo.Events.FireStructureChange(this);
        }

        //================================================================================================
        //                                              Delete
        //================================================================================================
        /// <summary>
        /// Removes the table from its database (it keeps no fields); the relation fields of other tables and views that point to this table alone go too
        /// </summary>
        public override void Delete()
        {
            if (deleted) return;
            repo.Unregister(this);
            deleted = true;
            foreach (var field in fields.ToArray()) field.OnMetaDeleted();
            fields.Clear();
            foreach (var relation in RelationsInbound) if (relation is BGRelationI) ((BGField) relation).Delete();
            repo.ForEachView(view => view.DelegateMeta.FindFields(null, f => f is BGRelationI r && r.IsRelatedTo(Id)).ForEach(f => f.Delete()));
            repo.Events.FireStructureChange(this);
        }

        //================================================================================================
        //                                              Config
        //================================================================================================
        /// <summary>
        /// Type-specific settings as a string (null if none)
        /// </summary>
        public virtual string ConfigToString() => null;

        public virtual void ConfigFromString(string config)
        {
        }

        /// <summary>
        /// Type-specific settings as bytes for the binary format (null if none)
        /// </summary>
        public virtual byte[] ConfigToBytes() => null;

        public virtual void ConfigFromBytes(ArraySegment<byte> config)
        {
        }

        //================================================================================================
        //                                              Fields
        //================================================================================================
        internal void AddField(BGField field)
        {
            if (id2Field.ContainsKey(field.Id)) throw new BGException("Field with id $ already exists in table $", field.Id, Name);
            if (name2Field.ContainsKey(field.Name)) throw new BGException("Field with name $ already exists in table $", field.Name, Name);
            fields.Add(field);
            id2Field.Add(field.Id, field);
            name2Field.Add(field.Name, field);
            field.OnEntitiesCountChanged(entities.Count);
        }

        internal void RemoveField(BGField field)
        {
            fields.Remove(field);
            id2Field.Remove(field.Id);
            name2Field.Remove(field.Name);
            foreach (var key in keys.ToArray())
                if (key.HasField(field.Id))
                    key.Delete();
            foreach (var index in indexes.ToArray())
                if (index.Field == field)
                    index.Delete();
        }

        internal void OnFieldRenamed(BGField field, string oldName)
        {
            name2Field.Remove(oldName);
            name2Field[field.Name] = field;
        }

        internal void OnFieldIdChanged(BGField field, BGId oldId)
        {
            id2Field.Remove(oldId);
            id2Field[field.Id] = field;
        }

        /// <summary>
        /// Throws if a field/key/index with this name can not be added
        /// </summary>
        public void CheckFieldName(string name)
        {
            var error = CheckName(name);
            if (error != null) throw new BGException(error);
            if (name2Field.ContainsKey(name)) throw new BGException("Field with name $ already exists in table $", name, Name);
            foreach (var key in keys)
                if (string.Equals(key.Name, name))
                    throw new BGException("Key with name $ already exists in table $", name, Name);
            foreach (var index in indexes)
                if (string.Equals(index.Name, name))
                    throw new BGException("Index with name $ already exists in table $", name, Name);
        }

        public bool HasField(string name) => name != null && name2Field.ContainsKey(name);

        public bool HasField(BGId id) => id2Field.ContainsKey(id);

        public BGField GetField(int index) => fields[index];

        public BGField GetField(string name, bool errorIfNotFound = false)
        {
            if (name != null && name2Field.TryGetValue(name, out var field)) return field;
            if (errorIfNotFound) throw new BGException("Can not find field with name $ in table $", name, Name);
            return null;
        }

        public BGField GetField(BGId id, bool errorIfNotFound = false)
        {
            if (id2Field.TryGetValue(id, out var field)) return field;
            if (errorIfNotFound) throw new BGException("Can not find field with id $ in table $", id, Name);
            return null;
        }

        public BGField<T> GetField<T>(string name, bool errorIfNotFound = true) => (BGField<T>) GetField(name, errorIfNotFound);

        public BGField<T> GetField<T>(BGId id, bool errorIfNotFound = true) => (BGField<T>) GetField(id, errorIfNotFound);

        /// <summary>
        /// First field passing the filter (null if none)
        /// </summary>
        public BGField FindField(Predicate<BGField> filter)
        {
            foreach (var field in fields)
                if (filter(field))
                    return field;
            return null;
        }

        public int GetFieldIndex(BGId id)
        {
            for (var i = 0; i < fields.Count; i++)
                if (fields[i].Id == id)
                    return i;
            return -1;
        }

        public List<BGField> FindFields(List<BGField> result = null, Predicate<BGField> filter = null) => FindAll(fields, result, filter);

        public void ForEachField(Action<BGField> action, Predicate<BGField> filter = null) => ForEach(fields, action, filter);

        /// <summary>
        /// Swaps positions of two fields
        /// </summary>
        public void SwapFields(int index1, int index2)
        {
            if (index1 == index2) return;
            (fields[index1], fields[index2]) = (fields[index2], fields[index1]);
            repo.Events.FireStructureChange(this);
        }

        //================================================================================================
        //                                              Entities
        //================================================================================================
        public BGEntity NewEntity() => NewEntity(BGId.NewId);

        public BGEntity NewEntity(NewEntityContext context) => NewEntity(context.Id.IsEmpty ? BGId.NewId : context.Id, context.Callback);

        public virtual BGEntity NewEntity(BGId id) => NewEntity(id, null);

        private BGEntity NewEntity(BGId id, Action<BGEntity> callback)
        {
            if (id2Entity.ContainsKey(id)) throw new BGException("Row with id $ already exists in table $", id, Name);
            DataVersion++;
            var entity = NewEntityInstance(id);
            entity.index = entities.Count;
            entities.Add(entity);
            id2Entity.Add(id, entity);
            foreach (var field in fields) field.OnEntityAdded(entity.index);
            callback?.Invoke(entity);
            repo.Events.FireEntityAdded(entity);
            return entity;
        }

        public bool HasEntity(BGId id) => id2Entity.ContainsKey(id);

        public BGEntity GetEntity(BGId id) => id2Entity.TryGetValue(id, out var entity) ? entity : null;

        public BGEntity GetEntity(int index) => entities[index];

        /// <summary>
        /// First row with the given name (null if none)
        /// </summary>
        public BGEntity GetEntity(string name)
        {
            var nameField = NameField;
            if (nameField == null) return null;
            for (var i = 0; i < entities.Count; i++)
                if (string.Equals(nameField[i], name))
                    return entities[i];
            return null;
        }

        public List<BGEntity> EntitiesToList(List<BGEntity> result = null)
        {
            result = result ?? new List<BGEntity>(entities.Count);
            result.Clear();
            result.AddRange(entities);
            return result;
        }

        public List<BGEntity> FindEntities(Predicate<BGEntity> filter = null, List<BGEntity> result = null, Comparison<BGEntity> sort = null)
        {
            result = result ?? new List<BGEntity>();
            result.Clear();
            foreach (var entity in entities)
                if (filter == null || filter(entity))
                    result.Add(entity);
            if (sort != null) result.Sort(sort);
            return result;
        }

        /// <summary>
        /// Index of the first row passing the filter (-1 if none)
        /// </summary>
        public int FindEntityIndex(Predicate<BGEntity> filter)
        {
            for (var i = 0; i < entities.Count; i++)
                if (filter(entities[i]))
                    return i;
            return -1;
        }

        public BGEntity FindEntity(Predicate<BGEntity> filter)
        {
            foreach (var entity in entities)
                if (filter(entity))
                    return entity;
            return null;
        }

        public void ForEachEntity(Action<BGEntity> action, Predicate<BGEntity> filter = null, Comparison<BGEntity> sort = null)
        {
            if (sort == null)
            {
                foreach (var entity in entities.ToArray())
                    if (filter == null || filter(entity))
                        action(entity);
            }
            else
                foreach (var entity in FindEntities(filter, null, sort))
                    action(entity);
        }

        /// <summary>
        /// Swaps positions of two rows (values move with the rows)
        /// </summary>
        public void SwapEntities(int index1, int index2)
        {
            if (index1 == index2) return;
            DataVersion++;
            var e1 = entities[index1];
            var e2 = entities[index2];
            entities[index1] = e2;
            entities[index2] = e1;
            e1.index = index2;
            e2.index = index1;
            foreach (var field in fields) field.OnEntitiesSwapped(index1, index2);
            repo.Events.FireEntitiesOrderChanged(this);
        }

        /// <summary>
        /// Moves count rows starting at fromIndex so that the first of them ends up at toIndex
        /// (toIndex is a position in the list after the rows are taken out)
        /// </summary>
        public void MoveEntities(int fromIndex, int toIndex, int count)
        {
            if (count <= 0 || fromIndex == toIndex) return;
            if (fromIndex < 0 || fromIndex + count > entities.Count) throw new BGException("Can not move rows: range [$..$) is out of [0..$)", fromIndex, fromIndex + count, entities.Count);
            if (toIndex < 0 || toIndex + count > entities.Count) throw new BGException("Can not move rows: target $ is out of range", toIndex);
            // bubble each row one position at a time, so every field moves its values with the rows
            if (toIndex < fromIndex)
            {
                for (var i = 0; i < count; i++)
                for (var j = fromIndex + i; j > toIndex + i; j--)
                    SwapSilently(j, j - 1);
            }
            else
            {
                for (var i = count - 1; i >= 0; i--)
                for (var j = fromIndex + i; j < toIndex + i; j++)
                    SwapSilently(j, j + 1);
            }

            repo.Events.FireEntitiesOrderChanged(this);
        }

        private void SwapSilently(int index1, int index2)
        {
            DataVersion++;
            var e1 = entities[index1];
            var e2 = entities[index2];
            entities[index1] = e2;
            entities[index2] = e1;
            e1.index = index2;
            e2.index = index1;
            foreach (var field in fields) field.OnEntitiesSwapped(index1, index2);
        }

        internal void DeleteEntity(BGEntity entity)
        {
            if (entity.IsDeleted || entity.Meta != this) return;
            foreach (var field in fields.ToArray()) field.OnBeforeEntityDeleted(entity);
            DataVersion++;
            var index = entity.Index;
            entities.RemoveAt(index);
            id2Entity.Remove(entity.Id);
            for (var i = index; i < entities.Count; i++) entities[i].index = i;
            foreach (var field in fields) field.OnEntityDeleted(index);
            entity.MarkDeleted();
            repo.Events.FireEntityDeleted(entity);
        }

        public void DeleteEntities(IEnumerable<BGEntity> toDelete)
        {
            if (toDelete == null) return;
            var list = new List<BGEntity>(toDelete);
            if (list.Count == 0) return;
            repo.Events.Batch(() =>
            {
                foreach (var entity in list) entity.Delete();
            });
        }

        /// <summary>
        /// Deletes all rows
        /// </summary>
        public void ClearEntities()
        {
            var all = EntitiesToList();
            DeleteEntities(all);
        }

        //================================================================================================
        //                                              Keys & Indexes
        //================================================================================================
        internal void AddKey(BGKey key)
        {
            CheckFieldName(key.Name);
            keys.Add(key);
        }

        internal void RemoveKey(BGKey key) => keys.Remove(key);

        internal void AddIndex(BGIndex index)
        {
            CheckFieldName(index.Name);
            indexes.Add(index);
        }

        internal void RemoveIndex(BGIndex index) => indexes.Remove(index);

        public bool HasKey(BGId id) => GetKey(id, false) != null;

        public bool HasIndex(BGId id) => GetIndex(id, false) != null;

        public BGKey GetKey(int index) => keys[index];

        public BGKey GetKey(string name, bool errorIfNotFound = true) => FindByName(keys, name, errorIfNotFound, "key");

        public BGKey GetKey(BGId id, bool errorIfNotFound = true) => FindById(keys, id, errorIfNotFound, "key");

        public List<BGKey> FindKeys(List<BGKey> result = null, Predicate<BGKey> filter = null) => FindAll(keys, result, filter);

        public void ForEachKey(Action<BGKey> action, Predicate<BGKey> filter = null) => ForEach(keys, action, filter);

        public BGIndex GetIndex(int index) => indexes[index];

        public BGIndex GetIndex(string name, bool errorIfNotFound = true) => FindByName(indexes, name, errorIfNotFound, "index");

        public BGIndex GetIndex(BGId id, bool errorIfNotFound = true) => FindById(indexes, id, errorIfNotFound, "index");

        public List<BGIndex> FindIndexes(List<BGIndex> result = null, Predicate<BGIndex> filter = null) => FindAll(indexes, result, filter);

        public void ForEachIndex(Action<BGIndex> action, Predicate<BGIndex> filter = null) => ForEach(indexes, action, filter);

        private T FindByName<T>(List<T> list, string name, bool errorIfNotFound, string kind) where T : BGMetaObject
        {
            foreach (var item in list)
                if (string.Equals(item.Name, name))
                    return item;
            if (errorIfNotFound) throw new BGException("Can not find " + kind + " with name $ in table $", name, Name);
            return null;
        }

        private T FindById<T>(List<T> list, BGId id, bool errorIfNotFound, string kind) where T : BGMetaObject
        {
            foreach (var item in list)
                if (item.Id == id)
                    return item;
            if (errorIfNotFound) throw new BGException("Can not find " + kind + " with id $ in table $", id, Name);
            return null;
        }

        private static List<T> FindAll<T>(List<T> list, List<T> result, Predicate<T> filter)
        {
            result = result ?? new List<T>();
            result.Clear();
            foreach (var item in list)
                if (filter == null || filter(item))
                    result.Add(item);
            return result;
        }

        private static void ForEach<T>(List<T> list, Action<T> action, Predicate<T> filter)
        {
            foreach (var item in list.ToArray())
                if (filter == null || filter(item))
                    action(item);
        }

        //================================================================================================
        //                                              Relations
        //================================================================================================
        /// <summary>
        /// Relation fields of all tables that point to this table
        /// </summary>
        public List<BGAbstractRelationI> RelationsInbound => FindRelationsInbound();

        //================================================================================================
        //                                              Events
        //================================================================================================
        public event EventHandler<BGEventArgsAnyEntity> AnyEntityAdded;
        public event EventHandler<BGEventArgsAnyEntity> AnyEntityDeleted;
        public event EventHandler<BGEventArgsAnyEntity> AnyEntityUpdated;
        public event EventHandler<BGEventArgsEntitiesOrder> EntitiesOrderChanged;

        public void AddEntityUpdatedListener(BGId entityId, EventHandler<BGEventArgsEntityUpdated> listener)
        {
            entityUpdatedListeners = entityUpdatedListeners ?? new Dictionary<BGId, EventHandler<BGEventArgsEntityUpdated>>();
            entityUpdatedListeners.TryGetValue(entityId, out var existing);
            entityUpdatedListeners[entityId] = existing + listener;
        }

        public void RemoveEntityUpdatedListener(BGId entityId, EventHandler<BGEventArgsEntityUpdated> listener)
        {
            if (entityUpdatedListeners == null || !entityUpdatedListeners.TryGetValue(entityId, out var existing)) return;
            existing -= listener;
            if (existing == null) entityUpdatedListeners.Remove(entityId);
            else entityUpdatedListeners[entityId] = existing;
        }

        internal void FireEntityAdded(BGEntity entity) => AnyEntityAdded?.Invoke(this, new BGEventArgsAnyEntity(entity));

        internal void FireEntityDeleted(BGEntity entity) => AnyEntityDeleted?.Invoke(this, new BGEventArgsAnyEntity(entity));

        internal void FireEntitiesOrderChanged() => EntitiesOrderChanged?.Invoke(this, new BGEventArgsEntitiesOrder(this));

        internal void FireEntityUpdated(BGEntity entity, BGId fieldId)
        {
            var args = new BGEventArgsEntityUpdated(entity, fieldId);
            AnyEntityUpdated?.Invoke(this, args);
            if (entityUpdatedListeners != null && entityUpdatedListeners.TryGetValue(entity.Id, out var listener)) listener(this, args);
        }

        //================================================================================================
        //                                              Clone
        //================================================================================================
        /// <summary>
        /// Copies this table (structure, and rows if the context says so) into another database. Returns the copy.
        /// </summary>
        public virtual BGMetaEntity CloneTo(BGCloneContextMeta context)
        {
            var targetRepo = context.Repo;
            if (targetRepo.HasMeta(Id)) throw new BGException("Can not clone table $: target database already has a table with id $", Name, Id);
            BGMetaEntity clone;
            SkipNameField = true;
            try
            {
                clone = BGUtil.Create<BGMetaEntity>(GetType(), true, targetRepo, Id, Name);
            }
            finally
            {
                SkipNameField = false;
            }

            CopyPropertiesTo(clone);
            foreach (var field in fields)
            {
                if (!(field is BGFieldEntityName) && context.FieldFilter != null && !context.FieldFilter(field)) continue;
                var fieldClone = field.CloneTo(clone, false);
                context.OnAfterFieldCreated?.Invoke(fieldClone);
            }

            if (context.CloneData)
                foreach (var entity in entities)
                {
                    if (context.EntityFilter != null && !context.EntityFilter(entity)) continue;
                    var entityClone = clone.NewEntity(entity.Id);
                    clone.ForEachField(fieldClone => fieldClone.CopyValue(GetField(fieldClone.Id), entity.Id, entity.Index, entityClone.Id));
                }

            foreach (var key in keys) key.CloneTo(clone);
            foreach (var index in indexes) index.CloneTo(clone);
            return clone;
        }

        /// <summary>
        /// Copies this table with its rows into another database
        /// </summary>
        public BGMetaEntity CloneTo(BGRepo repo) => CloneTo(new BGCloneContextMeta(repo, null, null, true));

        /// <summary>
        /// Copies this table into another database: only rows/fields passing the filters (null: all), rows only with cloneData
        /// </summary>
        public BGMetaEntity CloneTo(BGRepo repo, Predicate<BGEntity> entityFilter, Predicate<BGField> fieldFilter, bool cloneData) =>
            CloneTo(new BGCloneContextMeta(repo, entityFilter, fieldFilter, cloneData));

        protected virtual void CopyPropertiesTo(BGMetaEntity clone)
        {
            clone.System = System;
            clone.Addon = Addon;
            clone.Comment = Comment;
            clone.ControllerType = ControllerType;
            clone.EmptyName = EmptyName;
            clone.UniqueName = UniqueName;
            clone.Singleton = Singleton;
            clone.UserDefinedReadonly = UserDefinedReadonly;
            var config = ConfigToBytes();
            if (config != null) clone.ConfigFromBytes(new ArraySegment<byte>(config));
        }
    }

    /// <summary>
    /// Settings for cloning a table into another database
    /// </summary>
    public class BGCloneContextMeta
    {
        public readonly BGRepo Repo;
        public readonly Predicate<BGEntity> EntityFilter;
        public readonly Predicate<BGField> FieldFilter;
        public readonly bool CloneData;

        /// <summary>
        /// Called for each field copy right after it is created
        /// </summary>
        public Action<BGField> OnAfterFieldCreated;

        public BGCloneContextMeta(BGRepo repo, Predicate<BGEntity> entityFilter, Predicate<BGField> fieldFilter, bool cloneData)
        {
            Repo = repo;
            EntityFilter = entityFilter;
            FieldFilter = fieldFilter;
            CloneData = cloneData;
        }
    }

    /// <summary>
    /// A relation field (points from rows of its table to rows of other tables)
    /// </summary>
    public interface BGAbstractRelationI
    {
        /// <summary>
        /// Does this relation point to the table with the given id?
        /// </summary>
        bool IsRelatedTo(BGId metaId);
    }

    /// <summary>
    /// A relation to exactly one table
    /// </summary>
    public interface BGRelationI : BGAbstractRelationI
    {
        BGMetaEntity RelatedMeta { get; }
    }
}
