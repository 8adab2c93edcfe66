/*
 * Top-level filter for the meta identified by MetaId. It adds a display name and an ordered list
 * of sort fields to the group logic and is stored as JSON through Unity's JsonUtility. Filter
 * first runs the inherited condition tree, then orders the result by each sort field in turn.
 * Fields that are not IComparable, such as relations and nullable numbers, are sorted through key
 * functions from GetSortProvider. The serialization callbacks keep each sort field's id and its
 * string copy in step, and ToString renders the whole filter as WHERE ... ORDER BY text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Contains list of filter functions associated with meta
    /// </summary>
    [Serializable]
    public class BGFilterFunctionRoot : BGFilterFunctionGroup, ISerializationCallbackReceiver
    {
        [Serializable]
        public class SortField : BGObjectI
        {
            /// <summary>
            /// String copy of FieldId. OnBeforeSerialize writes it before saving, and
            /// OnAfterDeserialize reads it back into FieldId after loading.
            /// </summary>
            public string FieldIdString;
            public BGId FieldId;
            public bool Descending;
            public BGId Id => FieldId;


            public SortField()
            {
            }

            /// <summary>
            /// Copies field by field; a null source leaves the defaults.
            /// </summary>
            public SortField(SortField other)
            {
                if (other == null)
                {
                    return;
                }

                FieldIdString = other.FieldIdString;
                FieldId = other.FieldId;
                Descending = other.Descending;
            }
        }


        //serializable
        public BGId MetaId;
        public string DName;
        public List<SortField> SortFields = new List<SortField>();


        public BGFilterFunctionRoot()
        {
        }

        public BGFilterFunctionRoot(BGId metaId)
        {
            MetaId = metaId;
        }

        /// <summary>
        /// Looked up in the repository on every access, so it can be null, and the code below
        /// checks for that.
        /// </summary>
        public BGMetaEntity Meta => BGRepo.I.GetMeta(MetaId);
        public bool HasSortField => SortFields.Count > 0;

        public override string Name => "Root " + base.Name;

        public string DisplayName => string.IsNullOrEmpty(DName) ? "[no name]" : DName;


        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }

        /// <summary>
        /// MetaId is always taken from the argument, whatever the JSON held, and Setup then
        /// restores the parent links of the deserialized tree.
        /// </summary>
        public static BGFilterFunctionRoot FromJson(string json, BGId metaId)
        {
            var f = JsonUtility.FromJson<BGFilterFunctionRoot>(json);
            f.MetaId = metaId;
            f.Setup();
            return f;
        }

        /// <summary>
        /// <inheritdoc/>
        /// sort if needed
        /// </summary>
        public override List<BGEntity> Filter(List<BGEntity> entities)
        {
            var res = base.Filter(entities);
            // Sorting is skipped when the result is empty or no sort fields are set.
            if (res.Count == 0 || SortFields.Count == 0)
            {
                return res;
            }

            //sort
            var meta = Meta;
            if (meta == null)
            {
                return res;
            }

            //remove non-existing sort fields
            for (var i = SortFields.Count - 1; i >= 0; i--)
            {
                // Walks backwards so that RemoveAt does not shift entries not yet visited. Fields
                // that no longer exist, or that are neither IComparable nor handled by
                // GetSortProvider, are removed from the stored list itself, not just skipped for
                // this call.
                var sortField = SortFields[i];
                if (!meta.HasField(sortField.FieldId))
                {
                    SortFields.RemoveAt(i);
                    continue;
                }

                var @field = meta.GetField(sortField.FieldId);

                if (!typeof(IComparable).IsAssignableFrom(@field.ValueType) && !SupportAsSortField(@field))
                {
                    SortFields.RemoveAt(i);
                }
            }

            if (SortFields.Count == 0)
            {
                return res;
            }

            //collect orders
            var firstSortField = SortFields[0];

            // The first sort field sets the main order, and later ones only break ties. Example:
            // [Name ASC, Level DESC] becomes OrderBy(Name).ThenByDescending(Level).
            var firstField = meta.GetField(firstSortField.FieldId);

            IOrderedEnumerable<BGEntity> orderedList;
            // Comparable values are compared directly. Other fields use a key from
            // GetSortProvider, which the pruning above guarantees is not null.
            if (typeof(IComparable).IsAssignableFrom(firstField.ValueType))
            {
                orderedList =
                    firstSortField.Descending ? res.OrderByDescending(entity => firstField.GetValue(entity.Id)) :
                    res.OrderBy(entity => firstField.GetValue(entity.Id));
            }
            else
            {
                var provider = GetSortProvider(firstField);
                orderedList = firstSortField.Descending ? res.OrderByDescending(provider) : res.OrderBy(provider);
            }

            //collect sortings
            for (var i = 1; i < SortFields.Count; i++)
            {
                var sortField = SortFields[i];
                // field is declared inside the loop body, so each lambda captures its own field.
                // The ordering is deferred until ToList below.
                var field = meta.GetField(sortField.FieldId);
                if (typeof(IComparable).IsAssignableFrom(field.ValueType))
                {
                    orderedList = sortField.Descending
                        ? orderedList.ThenByDescending(entity => field.GetValue(entity.Id))
                        : orderedList.ThenBy(entity => field.GetValue(entity.Id));
                }
                else
                {
                    var provider = GetSortProvider(field);
                    orderedList = sortField.Descending
                        ? orderedList.ThenByDescending(provider)
                        : orderedList.ThenBy(provider);
                }
            }

            // Runs the deferred ordering chain once and returns a new list.
            var sorted = orderedList.ToList();
            return sorted;
        }

        public void OnBeforeSerialize()
        {
            if (SortFields.Count == 0)
            {
                return;
            }

            // Writes each id as text so that the string form is what gets saved.
            foreach (var sortField in SortFields)
            {
                sortField.FieldIdString = sortField.FieldId.ToString();
            }
        }

        public void OnAfterDeserialize()
        {
            if (SortFields.Count == 0)
            {
                return;
            }

            // Rebuilds each FieldId from its saved string.
            foreach (var sortField in SortFields)
            {
                sortField.FieldId = new BGId(sortField.FieldIdString);
            }
        }

        public override string ToString()
        {
            // A filter with an error is shown only as that error text.
            var error = Error;
            if (error != null)
            {
                return "Error: " + error;
            }

            var res = base.ToString();
            if (!string.IsNullOrEmpty(res))
            {
                res = "WHERE " + res;
            }

            if (SortFields.Count == 0)
            {
                return res;
            }

            // Example: condition "(f1)" with Name descending and Level gives "WHERE (f1) ORDER BY
            // Name DESC, Level ASC". With no conditions, the text starts with " ORDER BY".
            res += " ORDER BY ";
            var meta = Meta;
            for (var i = 0; i < SortFields.Count; i++)
            {
                var sortField = SortFields[i];
                // A missing meta or field is printed as "error".
                var field = meta?.GetField(sortField.FieldId, false);
                if (i != 0)
                {
                    res += ", ";
                }

                res += field == null ? "error" : field.Name;
                res += sortField.Descending ? " DESC" : " ASC";
            }

            return res;
        }

        /// <summary>
        /// Because the base CopyFrom calls this virtual Clear, copying into a root also drops its
        /// old sort fields before the new ones are added.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            SortFields.Clear();
        }

        public void CopyFrom(BGFilterFunctionRoot source)
        {
            base.CopyFrom(source);
            if (source != null)
            {
                this.MetaId = source.MetaId;
                foreach (var sortField in source.SortFields)
                {
                    SortFields.Add(new SortField(sortField));
                }
            }

            // Runs even for a null source, so the parent links of whatever tree remains are
            // rebuilt.
            Setup();
        }

        public bool SupportAsSortField(BGField field)
        {
            return GetSortProvider(field) != null;
        }

        /// <summary>
        /// Relation fields sort by the related entity's Name; multi-value ones use the first
        /// related entity, or null when there is none. Nullable bool and numeric fields sort by
        /// their raw values. Any other field gives null, which SupportAsSortField turns into false.
        /// </summary>
        private Func<BGEntity, object> GetSortProvider(BGField field)
        {
            switch (field)
            {
                case BGFieldRelationSingle typed:
                    return entity => typed[entity.Index]?.Name;
                case BGFieldRelationMultiple typed:
                {
                    return entity =>
                    {
                        var value = typed[entity.Index];
                        return value == null || value.Count == 0 ? null : value[0].Name;
                    };
                }
                case BGFieldManyRelationsSingle typed:
                    return entity => typed[entity.Index]?.Name;
                case BGFieldManyRelationsMultiple typed:
                {
                    return entity =>
                    {
                        var value = typed[entity.Index];
                        return value == null || value.Count == 0 ? null : value[0].Name;
                    };
                }
                case BGFieldBoolNullable _:
                case BGFieldIntNullable _:
                case BGFieldLongNullable _:
                case BGFieldFloatNullable _:
                case BGFieldDoubleNullable _:
                    return entity => field.GetValue(entity.Index);
            }

            return null;
        }
    }
}
