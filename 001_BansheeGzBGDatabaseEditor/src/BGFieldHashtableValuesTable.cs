/*
 * Lets the user view and edit one hashtable cell (the field's value for one entity) as a paged
 * table of key/value rows. The constructor copies the supported pairs from the stored Hashtable
 * into a working list. It sorts that list by key when the key type is IComparable, and picks an
 * inline or popup editor for each column. Adding or removing rows changes only the working list
 * and sets the modified flag, and Modified also reports edits made through either cell editor. The
 * header switches between dropdown and regular window modes, and in regular mode it offers Revert
 * and Apply through the manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldHashtableValuesTable : BGTableView<BGFieldHashtableValuesTable.Entry>, IDisposable
    {
        /// <summary>
        /// Mutable row holding one pair; the column editors write edited values straight into these
        /// fields through the setter lambdas passed to GetEditor.
        /// </summary>
        public class Entry
        {
            public object Key;
            public object Value;

            public Entry(object key, object value)
            {
                Key = key;
                Value = value;
            }
        }

        /// <summary>
        /// Combines local row additions and removals with edits reported by the key and value
        /// editors.
        /// </summary>
        public bool Modified => modified || keyEditor.Modified || valueEditor.Modified;
        private readonly BGFieldManagerHashtable manager;

        public BGFieldHashtable Field => field;
        public BGEntity Entity => entity;

        private readonly BGFieldHashtable field;
        private readonly BGEntity entity;

        private bool modified;
        public List<Entry> Data => data;
        /// <summary>
        /// Working copy of the cell; it holds only pairs that passed IsSupported, so rejected pairs
        /// from the stored hashtable never appear here.
        /// </summary>
        private readonly List<Entry> data = new List<Entry>();

        private readonly BGHashtableFieldEditorA keyEditor;
        private readonly BGHashtableFieldEditorA valueEditor;
        private readonly BGPager<Entry> pager;

        public BGFieldHashtableValuesTable(BGFieldManagerHashtable manager, BGEntity entity, BGFieldHashtable field) : base("Values", null)
        {
            this.manager = manager;
            this.entity = entity;
            this.field = field;

            UseScrollView = true;

            //editors
            field.CreateKeyValueDelegates(out BGField keyDelegate, out BGField valueDelegate);
            // The delegate fields describe the key and value types; the getter/setter lambdas bind
            // each editor to Entry.Key or Entry.Value respectively.
            keyEditor = GetEditor(keyDelegate, entry => entry.Key, (entry, v) => entry.Key = v);
            valueEditor = GetEditor(valueDelegate, entry => entry.Value, (entry, v) => entry.Value = v);

            //pager
            pager = new BGPager<Entry>(() => BGUtil.IsEmpty(data) ? 0 : data.Count)
            {
                SizeGetter = () => 10,
                DisableGoButton = true
            };

            //init value data
            Hashtable hastableValue = field[entity.Index];
            // A null or empty hashtable leaves the table with no rows.
            if (hastableValue != null && hastableValue.Count > 0)
            {
                foreach (DictionaryEntry hashtableEntry in hastableValue)
                {
                    object key = hashtableEntry.Key;
                    object value = hashtableEntry.Value;
                    // Pairs whose key or value the delegates do not support are skipped rather
                    // than shown.
                    if (!BGFieldHashtable.IsSupported(keyDelegate, valueDelegate, key, value)) continue;
                    data.Add(new Entry(key, value));
                }
            }

            //sort
            try
            {
                // Sorts only when the key type is IComparable, with null keys first: keys null, 3,
                // 1 end up as null, 1, 3. Any exception while sorting is swallowed, so the table
                // still opens.
                if (typeof(IComparable).IsAssignableFrom(keyDelegate.ValueType))
                {
                    data.Sort((o1, o2) =>
                    {
                        bool k1Null = o1.Key == null;
                        bool k2Null = o2.Key == null;
                        if (k1Null && k2Null) return 0;
                        if (k1Null) return -1;
                        if (k2Null) return 1;
                        return ((IComparable) o1.Key).CompareTo(o2.Key);
                    });
                }
            }
            catch (Exception e)
            {
            }

            //columns
            Provider = () =>
            {
                // Returns only the current page; with a page size of 10, 23 entries give pages of
                // 10, 10 and 3.
                List<Entry> list = pager.Filter(data);
                return list;
            };
            Provider();
            Add(new Column("Key")
            {
                GetWidth = () => 150,
                Gui = (val, context) => keyEditor.Gui(context, val)
            });
            Add(new Column("Value")
            {
                GetWidth = () => 150,
                Gui = (val, context) => valueEditor.Gui(context, val)
            });
            // Service column that draws a remove button on every row.
            Add(new Column("D")
            {
                IsServiceColumn = true,
                GetWidth = () => BGEditorUtility.MinRowHeight,
                Gui = (val, context) =>
                {
                    if (!GUILayout.Button("", BGStyle.RemoveNullableLB, context.Options)) return;
                    modified = true;
                    data.Remove(val);
                    // Aborts the current IMGUI pass right after the list shrank, so the rest of
                    // this pass is not laid out against rows that are gone.
                    GUIUtility.ExitGUI();
                }
            });

            // New rows get default key and value from NewValue and are appended at the end without
            // re-sorting.
            OnAdd = () =>
            {
                modified = true;
                Entry entry = new Entry(NewValue(keyDelegate), NewValue(valueDelegate));
                data.Add(entry);
            };
        }

        protected override void OnHeaderDraw()
        {
            BGEditorUtility.Horizontal(() =>
            {
                //switch window
                if (HeaderButton("Switch to " + (BGFieldManagerHashtable.RegularWindowForHashtable ? "dropdown" : "regular") + " window",
                    "By default, a popup window is used, which closes once it loses focus.It works well for most of the field types, however you may want to switch to a regular window for some field type (for example for lists types)",
                    160))
                {
                    // Flips the static window-mode preference, then reopens the same cell so the
                    // new mode takes effect.
                    BGFieldManagerHashtable.RegularWindowForHashtable = !BGFieldManagerHashtable.RegularWindowForHashtable;
                    manager.Reopen(field, entity);
                }

                //revert\save ; only for regular window
                if (BGFieldManagerHashtable.RegularWindowForHashtable)
                {
                    // Revert and Apply appear only in regular window mode.
                    if (HeaderButton("Revert", null, 50)) manager.CloseWindowRevert();
                    if (HeaderButton("Apply", null, 80)) manager.CloseWindowSave();
                }
            });
        }

        private bool HeaderButton(string name, string tooltip, int width) =>
            GUILayout.Button(new GUIContent(name, tooltip ?? ""),
                new GUIStyle(BGStyle.ButtonBack) {padding = new RectOffset(2, 2, 2, 2)},
                GUILayout.Width(width), GUILayout.Height(18));

        protected override void AdditionalHeader()
        {
            BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack) {padding = new RectOffset(0, 0, 1, 1)}, () =>
            {
                pager.Gui();
                GUILayout.FlexibleSpace();
            });
        }

        public override void Gui()
        {
            // Guards against the entity or field being deleted while the window is still open.
            if (entity == null || entity.IsDeleted || field == null || field.IsDeleted)
            {
                BGEditorUtility.HelpBox("Please, re-open this window cause the context was lost", MessageType.Error);
                return;
            }

            if (BGFieldManagerHashtable.RegularWindowForHashtable)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("Current cell: " + field.FullName + ": " + BGEditorUtility.GetEntityName(entity));
                });
            }

            base.Gui();
        }

        /// <summary>
        /// Uses a popup editor when the delegate field's manager implements PopupEditorI, and an
        /// inlined editor otherwise.
        /// </summary>
        private BGHashtableFieldEditorA GetEditor(BGField field, Func<Entry, object> getter, Action<Entry, object> setter)
        {
            BGFieldManagerA manager = BGFieldManagerA.GetManager(field.GetType(), true);
            if (!(manager is BGFieldManagerA.PopupEditorI)) return new BGHashtableFieldEditorInlined(field, manager, getter, setter);
            return new BGHashtableFieldEditorPopup(field, manager, getter, setter);
        }

        public override void Dispose()
        {
            keyEditor.Dispose();
            valueEditor.Dispose();
        }

        /// <summary>
        /// Value types get their default instance (0 for int) and strings get "". Other types try a
        /// parameterless constructor and fall back to null if construction throws.
        /// </summary>
        private object NewValue(BGField field)
        {
            if (field.ValueType.IsValueType) return Activator.CreateInstance(field.ValueType);
            if (field.ValueType == typeof(string)) return "";
            try
            {
                return Activator.CreateInstance(field.ValueType);
            }
            catch (Exception e)
            {
            }

            return null;
        }
    }
}
