using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A database: an ordered list of tables (metas), views and add-ons, with its events.
    /// BGRepo.I is the default database, loaded on first access by the default loaders
    /// (see BGRepo.Load); other instances are plain in-memory databases (new BGRepo()).
    /// </summary>
    public partial class BGRepo
    {
        /// <summary>
        /// Version of the runtime
        /// </summary>
        public const string Version = "1.0.0";

        /// <summary>
        /// Build date of the runtime
        /// </summary>
        public const string BuildDate = "2026-12-14";

        private readonly List<BGMetaEntity> metas = new List<BGMetaEntity>();
        private readonly Dictionary<BGId, BGMetaEntity> id2Meta = new Dictionary<BGId, BGMetaEntity>();
        private readonly Dictionary<string, BGMetaEntity> name2Meta = new Dictionary<string, BGMetaEntity>();

        private readonly List<BGMetaView> views = new List<BGMetaView>();

        /// <summary>
        /// The database a view's own database (of its fields) finds the other tables and views in, so a view's relation field finds what it relates to
        /// </summary>
        internal BGRepo Outer;

        private readonly BGRepoEvents events;
        private readonly BGAddons addons;

        public BGRepoEvents Events => events;

        public BGAddons Addons => addons;

        /// <summary>
        /// The loader this database was loaded by (null if it was not loaded by a loader)
        /// </summary>
        public BGLoaderForRepo RepoLoader { get; set; }

        /// <summary>
        /// Path of the asset this database was loaded from (null if unknown)
        /// </summary>
        public string RepoAssetPath { get; set; }

        public BGRepo()
        {
            events = new BGRepoEvents(this);
            addons = new BGAddons(this);
        }

        /// <summary>
        /// A copy of the source database (through its binary form); without copyEntities the tables
        /// of the copy have no rows.
        /// </summary>
        public BGRepo(BGRepo source, bool copyEntities) : this()
        {
            Load(source.Save());
            if (!copyEntities) ForEachMeta(meta => meta.ClearEntities());
        }

        //================================================================================================
        //                                              Metas
        //================================================================================================
        public int CountMeta => metas.Count;

        /// <summary>
        /// Table by name (null if none)
        /// </summary>
        public BGMetaEntity this[string name] => GetMeta(name);

        /// <summary>
        /// Table by id (null if none)
        /// </summary>
        public BGMetaEntity this[BGId id] => GetMeta(id);

        internal void Register(BGMetaEntity meta)
        {
            if (id2Meta.ContainsKey(meta.Id)) throw new BGException("Table with id $ already exists", meta.Id);
            ErrorIfMetaNameIsNotUnique(meta.Name);
            metas.Add(meta);
            id2Meta.Add(meta.Id, meta);
            name2Meta.Add(meta.Name, meta);
            events.FireStructureChange(meta);
        }

        internal void Unregister(BGMetaEntity meta)
        {
            metas.Remove(meta);
            id2Meta.Remove(meta.Id);
            name2Meta.Remove(meta.Name);
        }

        internal void OnMetaRenamed(BGMetaEntity meta, string oldName)
        {
            name2Meta.Remove(oldName);
            name2Meta[meta.Name] = meta;
        }

        internal int GetMetaIndex(BGId id)
        {
            for (var i = 0; i < metas.Count; i++)
                if (metas[i].Id == id)
                    return i;
            return -1;
        }

        /// <summary>
        /// Throws if a table or view with this name (compared ignoring case) exists
        /// </summary>
        public void ErrorIfMetaNameIsNotUnique(string name)
        {
            foreach (var meta in metas)
                if (string.Equals(meta.Name, name, StringComparison.OrdinalIgnoreCase))
                    throw new BGException("Table with name $ already exists", meta.Name);
            foreach (var view in views)
                if (string.Equals(view.Name, name, StringComparison.OrdinalIgnoreCase))
                    throw new BGException("View with name $ already exists", view.Name);
        }

        public bool HasMeta(BGId id) => id2Meta.ContainsKey(id);

        public bool HasMeta(string name) => name != null && name2Meta.ContainsKey(name);

        public BGMetaEntity GetMeta(BGId id) => id2Meta.TryGetValue(id, out var meta) ? meta : Outer?.GetMeta(id);

        public BGMetaEntity GetMeta(string name) => name != null && name2Meta.TryGetValue(name, out var meta) ? meta : null;

        public BGMetaEntity GetMeta(int index) => metas[index];

        public T GetMeta<T>(BGId id) where T : BGMetaEntity => GetMeta(id) as T;

        public T GetMeta<T>(string name) where T : BGMetaEntity => GetMeta(name) as T;

        /// <summary>
        /// First table passing the filter (null if none)
        /// </summary>
        public BGMetaEntity FindMeta(Predicate<BGMetaEntity> filter)
        {
            foreach (var meta in metas)
                if (filter(meta))
                    return meta;
            return null;
        }

        /// <summary>
        /// Number of rows of all tables
        /// </summary>
        public int CountEntities
        {
            get
            {
                var count = 0;
                foreach (var meta in metas) count += meta.CountEntities;
                return count;
            }
        }

        /// <summary>
        /// Row with the id in any table (null if none)
        /// </summary>
        public BGEntity GetEntity(BGId entityId)
        {
            foreach (var meta in metas)
            {
                var entity = meta.GetEntity(entityId);
                if (entity != null) return entity;
            }

            return null;
        }

        /// <summary>
        /// Runs the action for every field of every table
        /// </summary>
        public void ForEachField(Action<BGField> action, Predicate<BGField> filter = null)
        {
            foreach (var meta in metas.ToArray()) meta.ForEachField(action, filter);
        }

        /// <summary>
        /// Version of the binary format this runtime writes
        /// </summary>
        public int BinaryFormatVersion => BGRepoBinary.FormatVersion;

        public List<BGMetaEntity> FindMetas(List<BGMetaEntity> result = null, Predicate<BGMetaEntity> filter = null)
        {
            result = result ?? new List<BGMetaEntity>();
            result.Clear();
            foreach (var meta in metas)
                if (filter == null || filter(meta))
                    result.Add(meta);
            return result;
        }

        public void ForEachMeta(Action<BGMetaEntity> action, Predicate<BGMetaEntity> filter = null)
        {
            foreach (var meta in metas.ToArray())
                if (filter == null || filter(meta))
                    action(meta);
        }

        /// <summary>
        /// Swaps positions of two tables
        /// </summary>
        public void SwapMetas(int index1, int index2)
        {
            if (index1 == index2) return;
            (metas[index1], metas[index2]) = (metas[index2], metas[index1]);
            events.FireStructureChange(metas[index1]);
        }

        //================================================================================================
        //                                              Views
        //================================================================================================
        public int CountView => views.Count;

        internal void Register(BGMetaView view)
        {
            if (HasView(view.Id) || HasMeta(view.Id)) throw new BGException("View with id $ already exists", view.Id);
            ErrorIfMetaNameIsNotUnique(view.Name);
            views.Add(view);
            events.FireStructureChange(view);
        }

        internal void Unregister(BGMetaView view) => views.Remove(view);

        public bool HasView(BGId id) => GetView(id) != null;

        public bool HasView(string name) => GetView(name) != null;

        public BGMetaView GetView(BGId id)
        {
            foreach (var view in views)
                if (view.Id == id)
                    return view;
            return Outer?.GetView(id);
        }

        public BGMetaView GetView(string name)
        {
            foreach (var view in views)
                if (string.Equals(view.Name, name))
                    return view;
            return null;
        }

        public List<BGMetaView> FindViews(List<BGMetaView> result = null, Predicate<BGMetaView> filter = null)
        {
            result = result ?? new List<BGMetaView>();
            result.Clear();
            foreach (var view in views)
                if (filter == null || filter(view))
                    result.Add(view);
            return result;
        }

        public void ForEachView(Action<BGMetaView> action, Predicate<BGMetaView> filter = null)
        {
            foreach (var view in views.ToArray())
                if (filter == null || filter(view))
                    action(view);
        }

        //================================================================================================
        //                                              Content
        //================================================================================================
        /// <summary>
        /// Removes all tables, views and add-ons
        /// </summary>
        public void Clear()
        {
            events.WithEventsDisabled(() =>
            {
                foreach (var view in views.ToArray()) view.Delete();
                foreach (var meta in metas.ToArray()) meta.Delete();
                addons.Clear();
            });
            events.FireAnyChange();
        }

        /// <summary>
        /// Replaces the content of this database with the content of a database file (BGRepoBinary format)
        /// </summary>
        public void Load(byte[] content)
        {
            if (content == null) throw new BGException("Can not load database: content is null");
            Clear();
            events.WithEventsDisabled(() => new BGRepoBinary().Read(this, content));
            events.FireLoad();
            events.FireAnyChange();
        }

        /// <summary>
        /// Runs the action as one change: if it throws, the database is restored to its content
        /// before the action (add-ons, tables, rows, views) and the exception goes on.
        /// </summary>
        public void Transaction(Action action)
        {
            var snapshot = Save();
            try
            {
                events.Batch(action);
            }
            catch
            {
                events.WithEventsDisabled(() =>
                {
                    Clear();
                    new BGRepoBinary().Read(this, snapshot);
                });
                events.FireAnyChange();
                throw;
            }
        }

        /// <summary>
        /// This database in the BGRepoBinary format
        /// </summary>
        public byte[] Save() => new BGRepoBinary().Write(this);
    }
}
