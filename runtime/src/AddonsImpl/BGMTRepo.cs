using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Multi-threaded environment: a copy of some tables of a database (rows and values of the supported fields).
    /// Every table guards its rows with a lock; when updates are not multi-threaded, all updates share one lock.
    /// Tables and fields are addressed by index (as the generated code does).
    /// </summary>
    public class BGMTRepo
    {
        private readonly List<BGMTMeta> metas = new List<BGMTMeta>();
        private readonly Dictionary<BGId, BGMTMeta> id2Meta = new Dictionary<BGId, BGMTMeta>();
        internal readonly object UpdateLock = new object();

        /// <summary>
        /// Updates (set, add, delete) are refused
        /// </summary>
        public bool ReadOnly { get; }

        /// <summary>
        /// Updates of different tables may run at the same time
        /// </summary>
        public bool MultithreadedUpdates { get; }

        public BGMTRepo(BGRepo source, List<BGMetaEntity> included, bool readOnly, bool multithreadedUpdates)
        {
            ReadOnly = readOnly;
            MultithreadedUpdates = multithreadedUpdates;
            foreach (var meta in included)
            {
                var mtMeta = new BGMTMeta(this, meta, metas.Count);
                metas.Add(mtMeta);
                id2Meta.Add(meta.Id, mtMeta);
            }

            foreach (var mtMeta in metas) mtMeta.CopyValues(source.GetMeta(mtMeta.Id));
        }

        /// <summary>
        /// Table by index
        /// </summary>
        public BGMTMeta this[int index] => metas[index];

        /// <summary>
        /// Table by id (null if the table is not in the environment)
        /// </summary>
        public BGMTMeta this[BGId metaId] => id2Meta.TryGetValue(metaId, out var meta) ? meta : null;

        public int CountMetas => metas.Count;

        public void ForEachMeta(Action<BGMTMeta> action)
        {
            foreach (var meta in metas) action(meta);
        }
    }

    /// <summary>
    /// One table of the multi-threaded environment
    /// </summary>
    public class BGMTMeta
    {
        private readonly List<BGMTField> fields = new List<BGMTField>();
        private readonly List<BGMTRow> rows = new List<BGMTRow>();
        private readonly Dictionary<BGId, BGMTRow> id2Row = new Dictionary<BGId, BGMTRow>();
        private readonly object rowsLock = new object();

        public BGMTRepo Repo { get; }
        public BGId Id { get; }
        public string Name { get; }

        /// <summary>
        /// Index of the table in the environment
        /// </summary>
        public int Index { get; }

        internal BGMTMeta(BGMTRepo repo, BGMetaEntity meta, int index)
        {
            Repo = repo;
            Id = meta.Id;
            Name = meta.Name;
            Index = index;
            meta.ForEachField(field => fields.Add(BGMTFieldFactory.Create(this, field, fields.Count)), field => BGMTFieldFactory.IsSupported(field.GetType()));
        }

        internal object Lock => Repo.MultithreadedUpdates ? rowsLock : Repo.UpdateLock;

        internal void CopyValues(BGMetaEntity meta)
        {
            if (meta == null) return;
            meta.ForEachEntity(entity =>
            {
                var row = new BGMTRow(entity.Id, fields.Count);
                foreach (var field in fields) row.Values[field.Index] = field.CopyFrom(entity);
                rows.Add(row);
                id2Row.Add(row.Id, row);
            });
        }

        //------------------------------------ fields
        public int CountFields => fields.Count;

        public BGMTField GetField(int index) => fields[index];

        public void ForEachField(Action<BGMTField> action)
        {
            foreach (var field in fields) action(field);
        }

        //------------------------------------ rows
        public int CountEntities
        {
            get
            {
                lock (Lock) return rows.Count;
            }
        }

        /// <summary>
        /// Row by index (null if out of range)
        /// </summary>
        public BGMTEntity? this[int entityIndex]
        {
            get
            {
                lock (Lock) return entityIndex < 0 || entityIndex >= rows.Count ? (BGMTEntity?) null : new BGMTEntity(this, rows[entityIndex]);
            }
        }

        /// <summary>
        /// Row by id (null if not found)
        /// </summary>
        public BGMTEntity? this[BGId entityId]
        {
            get
            {
                lock (Lock) return id2Row.TryGetValue(entityId, out var row) ? new BGMTEntity(this, row) : (BGMTEntity?) null;
            }
        }

        /// <summary>
        /// Calls the action for each row (that passes the filter), in the sort order if given. Works on a copy of the rows list.
        /// </summary>
        public void ForEachEntity(Action<BGMTEntity> action, Predicate<BGMTEntity> filter = null, Comparison<BGMTEntity> sort = null)
        {
            foreach (var entity in FindEntities(filter, null, sort)) action(entity);
        }

        /// <summary>
        /// The first row that passes the filter (null if none)
        /// </summary>
        public BGMTEntity? FindEntity(Predicate<BGMTEntity> filter)
        {
            foreach (var entity in Snapshot())
                if (filter == null || filter(entity))
                    return entity;
            return null;
        }

        /// <summary>
        /// Rows that pass the filter, in the sort order if given (result is cleared and filled if given)
        /// </summary>
        public List<BGMTEntity> FindEntities(Predicate<BGMTEntity> filter = null, List<BGMTEntity> result = null, Comparison<BGMTEntity> sort = null)
        {
            if (result == null) result = new List<BGMTEntity>();
            else result.Clear();
            foreach (var entity in Snapshot())
                if (filter == null || filter(entity))
                    result.Add(entity);
            if (sort != null) result.Sort(sort);
            return result;
        }

        /// <summary>
        /// Adds rows with default values; returns the index of the first one
        /// </summary>
        public int NewEntities(int numberOfEntities = 1)
        {
            CheckUpdatable();
            lock (Lock)
            {
                var first = rows.Count;
                for (var i = 0; i < numberOfEntities; i++)
                {
                    var row = new BGMTRow(BGId.NewId, fields.Count);
                    foreach (var field in fields) row.Values[field.Index] = field.DefaultStoredValue();
                    rows.Add(row);
                    id2Row.Add(row.Id, row);
                }

                return first;
            }
        }

        internal void Delete(BGMTRow row)
        {
            CheckUpdatable();
            lock (Lock)
            {
                if (row.Deleted) return;
                row.Deleted = true;
                rows.Remove(row);
                id2Row.Remove(row.Id);
            }
        }

        internal object GetStored(BGMTRow row, int fieldIndex)
        {
            lock (Lock) return row.Values[fieldIndex];
        }

        internal void SetStored(BGMTRow row, int fieldIndex, object value)
        {
            CheckUpdatable();
            lock (Lock)
            {
                if (row.Deleted) throw new BGException("Can not set a value: row $ of table $ is deleted", row.Id, Name);
                row.Values[fieldIndex] = value;
            }
        }

        internal int IndexOf(BGMTRow row)
        {
            lock (Lock) return rows.IndexOf(row);
        }

        private List<BGMTEntity> Snapshot()
        {
            lock (Lock)
            {
                var result = new List<BGMTEntity>(rows.Count);
                foreach (var row in rows) result.Add(new BGMTEntity(this, row));
                return result;
            }
        }

        private void CheckUpdatable()
        {
            if (Repo.ReadOnly) throw new BGException("Table $ of the multi-threaded environment is read-only", Name);
        }
    }

    /// <summary>
    /// Row storage of the multi-threaded environment
    /// </summary>
    internal class BGMTRow
    {
        public readonly BGId Id;
        public readonly object[] Values;
        public bool Deleted;

        public BGMTRow(BGId id, int fieldsCount)
        {
            Id = id;
            Values = new object[fieldsCount];
        }
    }

    /// <summary>
    /// A row of the multi-threaded environment (values are read and set by field index)
    /// </summary>
    public readonly struct BGMTEntity : IEquatable<BGMTEntity>
    {
        private readonly BGMTMeta meta;
        private readonly BGMTRow row;

        internal BGMTEntity(BGMTMeta meta, BGMTRow row)
        {
            this.meta = meta;
            this.row = row;
        }

        public BGMTMeta Meta => meta;

        public BGId Id => row.Id;

        public bool IsDeleted => row.Deleted;

        /// <summary>
        /// Current index of the row in its table (-1 if deleted)
        /// </summary>
        public int Index => meta.IndexOf(row);

        public T Get<T>(int fieldIndex) => (T) meta.GetField(fieldIndex).FromStored(meta.GetStored(row, fieldIndex));

        public void Set<T>(int fieldIndex, T value) => meta.SetStored(row, fieldIndex, meta.GetField(fieldIndex).ToStored(value));

        public void Delete() => meta.Delete(row);

        public bool Equals(BGMTEntity other) => ReferenceEquals(row, other.row);

        public override bool Equals(object obj) => obj is BGMTEntity other && Equals(other);

        public override int GetHashCode() => row == null ? 0 : row.GetHashCode();

        public override string ToString() => meta == null ? "" : meta.Name + "[" + row.Id + "]";
    }
}
