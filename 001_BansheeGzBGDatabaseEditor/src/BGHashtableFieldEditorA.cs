/*
 * Base for the editors that edit one key or value cell of a hashtable table row by reusing a
 * regular field manager. Each editor holds a field definition plus a getter and a setter that read
 * and write the value in a table Entry. Subclasses set modified when an entry's value changes, and
 * the table can read that flag through Modified.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGHashtableFieldEditorA : IDisposable
    {
        /// <summary>
        /// A table-mode context is passed to manager.Edit, so the value is drawn the way it is
        /// drawn in a table cell.
        /// </summary>
        protected readonly BGEntityViewContext entityContext = new BGEntityViewContext(
            BGEntityViewContext.ModeEnum.Table);
        protected BGField field;
        protected readonly BGFieldManagerA manager;
        protected bool modified;
        protected Func<BGFieldHashtableValuesTable.Entry, object> getter;
        protected Action<BGFieldHashtableValuesTable.Entry, object> setter;

        public abstract void Gui(BGFieldViewContext context, BGFieldHashtableValuesTable.Entry val);

        public bool Modified
        {
            get { return modified; }
        }

        public BGFieldManagerA Manager
        {
            get { return manager; }
        }

        protected BGHashtableFieldEditorA(BGField field, BGFieldManagerA manager,
            Func<BGFieldHashtableValuesTable.Entry, object> getter,
            Action<BGFieldHashtableValuesTable.Entry, object> setter)
        {
            this.field = field;
            this.manager = manager;
            this.getter = getter;
            this.setter = setter;
        }

        /// <summary>
        /// Nothing is held by default. Subclasses that subscribe to events undo the subscriptions
        /// here.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
