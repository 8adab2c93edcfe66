using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Events of one database. Nothing is fired while On is false (the default), so a database
    /// used without listeners pays nothing for them. Inside Batch single events are collected and
    /// one OnBatchUpdate is fired at the end; inside WithEventsDisabled nothing is fired.
    /// </summary>
    public class BGRepoEvents
    {
        private readonly BGRepo repo;
        private int batchLevel;
        private int disabledLevel;
        private bool batchHadChanges;
        private bool batchStructureChange;

        /// <summary>
        /// Are events fired?
        /// </summary>
        public bool On { get; set; }

        /// <summary>
        /// Is a batch in progress?
        /// </summary>
        public bool IsInBatch => batchLevel > 0;

        /// <summary>
        /// Any change
        /// </summary>
        public event EventHandler<BGEventArgsAnyChange> OnAnyChange;

        /// <summary>
        /// Fired once at the end of Batch
        /// </summary>
        public event EventHandler<BGEventArgsBatch> OnBatchUpdate;

        /// <summary>
        /// A table, field, key, index or view was added, deleted or changed
        /// </summary>
        public event EventHandler<BGEventArgsMeta> OnRepoStructureChange;

        /// <summary>
        /// Fired after the database content was replaced (loaded)
        /// </summary>
        public event Action OnLoad;

        public BGRepoEvents(BGRepo repo)
        {
            this.repo = repo;
        }

        private bool Active => On && disabledLevel == 0;

        /// <summary>
        /// Runs the action, firing one OnBatchUpdate afterwards instead of single events.
        /// </summary>
        public void Batch(Action action)
        {
            batchLevel++;
            try
            {
                action();
            }
            finally
            {
                batchLevel--;
                if (batchLevel == 0)
                {
                    var hadChanges = batchHadChanges;
                    var structure = batchStructureChange;
                    batchHadChanges = false;
                    batchStructureChange = false;
                    if (hadChanges && Active)
                    {
                        OnBatchUpdate?.Invoke(repo, new BGEventArgsBatch(structure));
                        OnAnyChange?.Invoke(repo, BGEventArgsAnyChange.Instance);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the action with all events off
        /// </summary>
        public void WithEventsDisabled(Action action)
        {
            disabledLevel++;
            try
            {
                action();
            }
            finally
            {
                disabledLevel--;
            }
        }

        /// <summary>
        /// Fires OnAnyChange (used after changes made around the API)
        /// </summary>
        public void FireAnyChange()
        {
            if (!Active) return;
            if (IsInBatch)
            {
                batchHadChanges = true;
                return;
            }

            OnAnyChange?.Invoke(repo, BGEventArgsAnyChange.Instance);
        }

        internal void FireLoad()
        {
            OnLoad?.Invoke();
        }

        /// <summary>
        /// Structure change of a table/view/field/key/index
        /// </summary>
        public void FireStructureChange(BGMetaObject metaObject)
        {
            if (!Active) return;
            if (IsInBatch)
            {
                batchHadChanges = true;
                batchStructureChange = true;
                return;
            }

            OnRepoStructureChange?.Invoke(repo, new BGEventArgsMeta(metaObject));
            OnAnyChange?.Invoke(repo, BGEventArgsAnyChange.Instance);
        }

        internal void FireEntityAdded(BGEntity entity)
        {
            if (!Active) return;
            if (IsInBatch)
            {
                batchHadChanges = true;
                return;
            }

            entity.Meta.FireEntityAdded(entity);
            OnAnyChange?.Invoke(repo, BGEventArgsAnyChange.Instance);
        }

        internal void FireEntityDeleted(BGEntity entity)
        {
            if (!Active) return;
            if (IsInBatch)
            {
                batchHadChanges = true;
                return;
            }

            entity.Meta.FireEntityDeleted(entity);
            OnAnyChange?.Invoke(repo, BGEventArgsAnyChange.Instance);
        }

        internal void FireEntitiesOrderChanged(BGMetaEntity meta)
        {
            if (!Active) return;
            if (IsInBatch)
            {
                batchHadChanges = true;
                return;
            }

            meta.FireEntitiesOrderChanged();
            OnAnyChange?.Invoke(repo, BGEventArgsAnyChange.Instance);
        }

        /// <summary>
        /// A value of the field was changed for one row (entity is null: for many rows)
        /// </summary>
        internal void FireFieldValueChanged(BGField field, BGEntity entity)
        {
            if (!Active) return;
            if (IsInBatch)
            {
                batchHadChanges = true;
                return;
            }

            field.FireValueChangedEvent(entity);
            if (entity != null) field.Meta.FireEntityUpdated(entity, field.Id);
            OnAnyChange?.Invoke(repo, BGEventArgsAnyChange.Instance);
        }
    }
}
