/*
 * Manages a Hashtable-valued entity field in the database editor. For creating the field, it lets
 * the user choose a key field type and a value field type. In a cell, it shows a summary button.
 * Editing happens either in the base popup or in a separate dockable HashtableWindow, depending on
 * a static setting that is saved in editor prefs. Edits go into a BGFieldHashtableValuesTable.
 * When the window closes, OnClose copies the table's pairs into a new Hashtable, or clears the
 * value. Then the table is disposed. CloseWindowRevert skips that copy by detaching the window
 * from its manager before closing it.
 */
using System;
using System.Collections;
using System.Text;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerHashtable : BGFieldManagerWithButtonA
    {
        /// <summary>
        /// Shared by every instance. It is read from prefs once, and the property setter writes it
        /// back.
        /// </summary>
        private static bool regularTable = BGEditorPrefs.RegularWindowForHashtable;
        private BGFieldHashtableValuesTable table;

        internal static bool RegularWindowForHashtable
        {
            get { return regularTable; }
            set 
            { 
                regularTable = value;
                BGEditorPrefs.RegularWindowForHashtable = value;
            }
        }

        protected override string WindowKey
        {
            get { return "BGZ.D.WPLS"; }
        }

        protected override Vector2 PopupSize
        {
            get
            {
                return new Vector2(350, 300);
            }
        }

        private class AddHandlerHashtable : AddHandler
        {
            /// <summary>
            /// Created on the first OnGui. AddField reads them, so OnGui must have run before a
            /// field is added.
            /// </summary>
            private BGFieldChooser keyChooser;
            private BGFieldChooser valueChooser;

            public override void OnGui(BGMetaEntity meta, Type fieldType)
            {
                if (keyChooser == null)
                {
                    keyChooser = new BGFieldChooser(meta,BGFieldHashtable.IsFieldSupportedAsKey);
                    valueChooser = new BGFieldChooser(meta,BGFieldHashtable.IsFieldSupportedAsValue);
                }

                BGEditorUtility.Horizontal(delegate
                {
                    BGEditorUtility.Label("Key", 60);
                    keyChooser.Gui(null, null, null, true);
                });

                BGEditorUtility.Horizontal(delegate
                {
                    BGEditorUtility.Label("Value", 60);
                    valueChooser.Gui(null, null, null, true);
                });
            }

            public override void AddField(BGMetaEntity meta, string name, Type fieldType)
            {

                // The key and value fields are built in a throwaway repo and meta named "m", which
                // serve only as hosts for the definitions passed to the BGFieldHashtable
                // constructor.
                var repo = new BGRepo();
                var tempMeta = new BGMetaRow(repo, "m");

                new BGFieldHashtable(meta, name, GetField(tempMeta, "key", keyChooser), GetField(tempMeta, "value", valueChooser));
            }

            private static BGField GetField(BGMetaRow meta, string name, BGFieldChooser fieldChooser)
            {
                var fieldType = fieldChooser.FieldType;
                // Adding stops with an exception if no type was chosen for the key or the value.
                if (fieldType == null) throw new BGException("Please, choose field type for a $!", name);

                // If the chosen type has its own add handler, that handler creates the field.
                // Otherwise the field is created directly from its type.
                if (fieldChooser.OnAddHandler != null)
                {
                    fieldChooser.OnAddHandler.AddField(meta, name, fieldType);
                }
                else
                {
                    BGUtil.Create<BGField>(fieldType, false, meta, name);
                }

                // ReSharper disable once PossibleNullReferenceException
                return meta.GetField(name, true);
            }

        }

        public override AddHandler GetAddHandler()
        {
            return new AddHandlerHashtable();
        }

        public override string SettingsToString(BGField field)
        {
            var fieldHashtable = (BGFieldHashtable) field;
            BGField keyField, valueField;
            // The key and value field definitions are rebuilt from the hashtable field, and the
            // summary reports only their value types.
            fieldHashtable.CreateKeyValueDelegates(out keyField, out valueField);

            return "Key=" + keyField.ValueType + ", value=" + valueField.ValueType;
        }

        protected override string GetButtonText(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            //string from object
            if (field.CustomStringFormatSupported)
            {
                return BGUtil.ToString(field, entity.Index);
            }

            //own string
            var typedField = (BGFieldHashtable) field;
            var value = typedField[entity.Index];
            return GetButtonText(value);
        }

        /// <summary>
        /// Gives "no value" for a null or empty table. Otherwise it gives "[count]: k=v | k=v ...".
        /// </summary>
        private static string GetButtonText(Hashtable value)
        {
            if (value == null || value.Count == 0) return "no value";
            var sb = new StringBuilder(string.Format("[{0}]: ", value.Count));
            var index = 0;
            foreach (DictionaryEntry o in value)
            {
                if (index != 0) sb.Append(" | ");
                sb
                    .Append(o.Key)
                    .Append("=")
                    .Append(o.Value)
                    ;
                //can be very long text
                if (index++ >= 10) break;
            }
            if (value.Count > 10) sb.Append("...");
            return sb.ToString();
        }

        protected override bool HasValue(BGField field, BGEntity entity)
        {
            var value = ((BGFieldHashtable)field)[entity.Index];
            return value != null && value.Count > 0;
        }

        public override void Open(BGField field, BGEntity entity)
        {
            base.Open(field, entity);
            // In popup mode, dropping the old table makes PopupGui build a fresh one for the newly
            // opened entity.
            if (!regularTable) DisposeTable();
        }

        protected override void Popup(BGField field, BGEntity entity)
        {
            if (regularTable)
            {
                popup = HashtableWindow.Open(this, field, entity);
            }
            else
            {
                base.Popup(field, entity);
            }
        }

        protected override void PopupGui(BGEntity entity, BGField field)
        {
            // Built lazily on the first draw and kept until DisposeTable. Until then, edits
            // collect in the table and not in the field.
            if (table == null) table = new BGFieldHashtableValuesTable(this, entity, (BGFieldHashtable) field);
            table.Gui();
        }

        protected override void OnClose(EditorWindow window)
        {
            base.OnClose(window);
            // Only a table with changes writes back, and only if neither the field nor the entity
            // has been deleted while the window was open.
            if (table != null && table.Modified)
            {
                var field = table.Field;
                var entity = table.Entity;
                if (field != null && entity != null && !field.IsDeleted && !entity.IsDeleted)
                {
                    // Records which field the entity context last updated; the field's id is
                    // passed in.
                    entityContext.SetLastUpdatedFieldId(field.Id);

                    var data = table.Data;
                    if (data == null || data.Count == 0)
                    {
                        field.ClearValue(entity.Index);
                    }
                    else
                    {
                        var hashtable = new Hashtable();
                        foreach (var pair in data)
                        {
                            // Entries with a null key or a null value are skipped, so half-filled
                            // rows are dropped. If that leaves nothing, the value is cleared
                            // rather than set to an empty Hashtable.
                            if (pair.Key == null||pair.Value == null) continue;
                            hashtable[pair.Key] = pair.Value;
                        }
                        if (hashtable.Count == 0)
                        {
                            field.ClearValue(entity.Index);
                        }
                        else
                        {
                            field[entity.Index] = hashtable;
                        }
                    }

                }
            }
            // The table is disposed whether or not anything was saved, so the next opening starts
            // from the stored value.
            DisposeTable();
        }

        private void DisposeTable()
        {
            if (table == null) return;
            table.Dispose();
            table = null;
        }

        /// <summary>
        /// Closing a HashtableWindow runs OnDestroy, which calls OnClose through ReleaseMe, so the
        /// pending edits are saved.
        /// </summary>
        public void CloseWindowSave()
        {
            if (popup != null)
            {
                popup.Close();
                DisposeTable();
            }
        }

        public void CloseWindowRevert()
        {
            if (popup != null)
            {
                var window = popup as HashtableWindow;
                if (window != null)
                {
                    // With manager cleared, ReleaseMe skips OnClose, so the table's edits are
                    // thrown away instead of written back.
                    window.manager = null;
                }
                popup.Close();
                DisposeTable();
            }
        }

        /// <summary>
        /// Closes any open window and drops the table before opening again, so the popup is rebuilt
        /// for the given field and entity.
        /// </summary>
        internal void Reopen(BGFieldHashtable field, BGEntity entity)
        {
            if (popup != null)
            {
                popup.Close();
            }
            DisposeTable();

            Popup(field, entity);
        }

        /// <summary>
        /// A dockable editor window for regular-table mode. Only one is tracked, through the static
        /// lastWindow.
        /// </summary>
        private class HashtableWindow : EditorWindow
        {
            private static HashtableWindow lastWindow;

            internal BGFieldManagerHashtable manager;
            private BGField field;
            private BGEntity entity;

            public static HashtableWindow Open(BGFieldManagerHashtable manager, BGField field,
                BGEntity entity)
            {
                if (lastWindow != null)
                {
                    // GetWindow below can hand back the same window again. Releasing it first
                    // saves the previous field's edits before the window is bound to the new
                    // context.
                    if (HasOpenInstances<HashtableWindow>())
                    {
                        lastWindow.ReleaseMe();
                    }
                }

                lastWindow = GetWindow<HashtableWindow>("BGDatabase: Hashtable");
                lastWindow.manager = manager;
                lastWindow.field = field;
                lastWindow.entity = entity;

                lastWindow.Show();
                return lastWindow;
            }

            void OnGUI()
            {
                BGEditorUtility.WindowLayout(null, delegate
                {
                    // manager is null after a revert or a release, and possibly after the editor
                    // reloads its scripts.
                    if (manager == null)
                    {
                        BGEditorUtility.HelpBox(
                            "Please, re-open this window cause the context was lost",
                            MessageType.Error);
                        return;
                    }
                    manager.PopupGui(entity, field);
                });
            }

            private void OnDestroy()
            {
                ReleaseMe();
            }

            /// <summary>
            /// Saves edits through the manager's OnClose if a manager is still attached, then
            /// unbinds everything. A second call does nothing because manager is already null.
            /// </summary>
            private void ReleaseMe()
            {
                if (manager != null) manager.OnClose(lastWindow);
                manager = null;
                field = null;
                entity = null;
                lastWindow = null;
            }
        }
    }
}
