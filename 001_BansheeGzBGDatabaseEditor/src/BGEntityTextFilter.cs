/*
 * Holds a search string and three toggles (name only, case sensitive, include ids), draws them in
 * one IMGUI row through Gui, and raises FilterChanged whenever any of them changes so the owning
 * view can call Filter again. Filter returns the input list unchanged when the text is empty.
 * Otherwise it keeps entities whose name matches, or whose id or any field's text from
 * BGFilterOperatorA.GetEntityValue matches. Comply does the substring test and, when ids are
 * excluded, first strips id suffixes and meta-name prefixes from relation field text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BansheeGz.BGDatabase;
using UnityEditor;


namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Quick text filter for entity view. It filters entities by field values text representation (or by name only). An entity passes if any of its fields matches
    /// </summary>
    public class BGEntityTextFilter
    {
        /// <summary>
        /// Raised after a text edit, a toggle flip or the clear button; the filter itself keeps no
        /// filtered result.
        /// </summary>
        public event Action FilterChanged;

        private bool HasValue => !string.IsNullOrEmpty(value);

        public string Value => value;

        /// <summary>
        /// Never null: the constructor ignores a null argument and the clear button resets it to
        /// "".
        /// </summary>
        private string value = "";
        private readonly GUIContent quickSearchContent, removeValueContent, byNameOnlyContent, caseSensitiveContent, includeIdsContent;
        private readonly BGMetaEntity meta;

        /// <summary>
        /// All three start false, so the default search covers every field, ignores case and leaves
        /// ids out.
        /// </summary>
        private bool filterByNameOnlyFields, caseSensitives, includeIds;

        public BGEntityTextFilter(BGMetaEntity meta, string value = "")
        {
            this.meta = meta;
            quickSearchContent = new GUIContent("Find:", "Search by all fields using fields text representation OR by name only");
            removeValueContent = new GUIContent("", "Remove quick filter value");
            byNameOnlyContent = new GUIContent("", "Search by all fields using fields text representation (off) OR by name field only (on)");
            caseSensitiveContent = new GUIContent("", "Case sensitive");
            includeIdsContent = new GUIContent("", "Include ID values into search (relations values also contain ID)");
            if (value != null) this.value = value;
        }


        public void Gui()
        {
            BGEditorUtility.Label(quickSearchContent);

            var newValue = GUILayout.TextField(value, BGStyle.Editor_textField, GUILayout.Width(120));
            // Only a real change fires the event, so repeated GUI passes without typing don't
            // trigger refiltering.
            if (!string.Equals(newValue, value))
            {
                value = newValue;
                FireEvent();
            }

            Toggle(ref filterByNameOnlyFields, byNameOnlyContent);
            Toggle(ref caseSensitives, caseSensitiveContent);
            Toggle(ref includeIds, includeIdsContent);

            // The clear button is disabled and drawn in its inactive style while there is no text.
            using (BGUsingEditor.DisableGUI(!HasValue))
            {
                if (GUILayout.Button(removeValueContent, HasValue ? BGStyle.ButtonClearFilterActive : BGStyle.ButtonClearFilter, GUILayout.Width(21)))
                {
                    value = "";
                    FireEvent();
                }
            }
        }

        /// <summary>
        /// The flag is passed by ref so one helper updates whichever of the three fields it was
        /// given.
        /// </summary>
        private void Toggle(ref bool value, GUIContent content)
        {
            var newValue = GUILayout.Toggle(value, content, BGStyle.Editor_toggle, GUILayout.Width(10));
            if (newValue != value)
            {
                value = newValue;
                FireEvent();
            }
        }

        private void FireEvent() => FilterChanged?.Invoke();

        /// <summary>
        /// Returns the same list instance when there is no text or the meta has no fields, and a
        /// new list otherwise.
        /// </summary>
        public List<BGEntity> Filter(List<BGEntity> data)
        {
            var hasValue = HasValue;
            if (!hasValue) return data;
            if (filterByNameOnlyFields) return data.Where(entity => Comply(entity.Name)).ToList();
            var fields = meta.FindFields();
            
            // The id is tested before the fields, and an entity passes on its first matching field
            // without checking the rest.
            if(fields!=null && fields.Count > 0) return data.Where(entity =>
            {
                if (includeIds)
                {
                    if (Comply(entity.Id.ToString())) return true;
                }

                foreach (var field in fields)
                {
                    var fieldValue = BGFilterOperatorA.GetEntityValue(field, entity);
                    if (Comply(fieldValue, field)) return true;
                }

                return false;
            }).ToList();

            return data;
        }

        /// <summary>
        /// Null or empty text never matches. A null field means name or id text, which is compared
        /// as is.
        /// </summary>
        private bool Comply(string entityValue, BGField field = null)
        {
            if (string.IsNullOrEmpty(entityValue)) return false;

            // Relation values carry ids in their text, so these are stripped unless ids were asked
            // for.
            if (field!=null && !includeIds)
            {
                switch (field)
                {
                    case BGFieldRelationSingle _:
                        entityValue = RemoveId(entityValue);
                        break;
                    case BGFieldRelationMultiple _:
                    {
                        // Each '|' separated segment is stripped and joined back with a trailing
                        // '|'.
                        var ids = entityValue.Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
                        if (ids.Length == 0) break;
                        entityValue = ids.Aggregate("", (current, id) => current + RemoveId(id) + "|");
                    }
                        break;
                    case BGFieldManyRelationsSingle _:
                        entityValue= RemoveMetaName(RemoveDoubleId(entityValue));
                        break;
                    case BGFieldManyRelationsMultiple _:
                    {
                        var ids = entityValue.Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
                        if (ids.Length != 0)
                        {
                            entityValue = ids.Aggregate("", (current, id) => current + RemoveMetaName(RemoveDoubleId(id) + "|"));
                        }
                    }
                        break;
                }
            }
            
            // The case-sensitive branch uses Contains, which compares ordinally. For example,
            // "Sword" matches "sw" only with case sensitivity off.
            return caseSensitives ? entityValue.Contains(value) : entityValue.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        //remove trailing id
        private static string RemoveId(string entityValue)
        {
            // The text is cut only when the '_' is neither first nor last and the part after it
            // parses to a non-empty id. For example, "Axe_<id>" becomes "Axe", while "_x" is kept.
            var index = entityValue.LastIndexOf('_');
            if (index > 0 && index<entityValue.Length-1 && !BGId.Parse(entityValue.Substring(index+1)).IsEmpty) entityValue = entityValue.Substring(0, index);
            return entityValue;
        }
        //remove trailing pair of ids
        private static string RemoveDoubleId(string entityValue)
        {
            var index = entityValue.LastIndexOf('_');
            // Needs at least 44 characters after the last '_', read as two consecutive
            // 22-character ids, and both must parse to non-empty ids.
            if (index > 0 && index<entityValue.Length-44 && !BGId.Parse(entityValue.Substring(index+1,22)).IsEmpty && !BGId.Parse(entityValue.Substring(index+1+22,22)).IsEmpty)  entityValue = entityValue.Substring(0, index);
            return entityValue;
        }

        private string RemoveMetaName(string entityValue)
        {
            // Drops everything up to and including the first '.', unless there is no dot or the
            // dot is the last character.
            var index = entityValue.IndexOf('.');
            if (index == -1 || index ==entityValue.Length-1) return entityValue;
            return entityValue.Substring(index + 1);
        }
    }
}
