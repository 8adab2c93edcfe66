/*
 * Database fields that point to scene objects carrying a BGWithId component, keeping one id per
 * row and turning it into loaded objects through StoredToValue. The shared base stores a single id
 * per row: an empty id for new rows, the id string or null as text, and one id in binary. Its
 * subclasses differ only in what an id resolves to: the first matching object, all matching
 * objects, or the BGEntityGo on them. Lookups go through BGWithId.Get and GetAll, so results
 * depend on which objects are loaded at the time. The multi-value list field instead stores a list
 * of ids and expands each one to every matching object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base of fields referencing scene objects: stores the id of a BGWithId component and resolves
    /// it to loaded objects.
    /// </summary>
    public abstract class BGFieldReferenceA<T> : BGFieldCachedA<T, BGId>
    {
        protected BGFieldReferenceA(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGFieldReferenceA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// New rows start with the empty id, which BGWithId.Get resolves to null and GetAll to an
        /// empty list.
        /// </summary>
        protected override BGId NewRowStoredValue() => BGId.Empty;

        public override string ToString(int entityIndex)
        {
            var stored = GetStoredValue(entityIndex);
            // The empty id has a null string form, and FromString maps null back to BGId.Empty, so
            // an unset reference survives a round trip through text.
            return stored.IsEmpty ? null : stored.ToString();
        }

        /// <summary>
        /// Null or empty text becomes BGId.Empty; any other text goes to BGId.Parse, so malformed
        /// text fails there instead of being stored.
        /// </summary>
        public override void FromString(int entityIndex, string value) => SetStoredValue(entityIndex, string.IsNullOrEmpty(value) ? BGId.Empty : BGId.Parse(value));

        /// <summary>
        /// Resolves text straight to a value without touching row storage, using the same
        /// empty-or-parse rule as FromString.
        /// </summary>
        public override T ValueFromString(string value) => StoredToValue(string.IsNullOrEmpty(value) ? BGId.Empty : BGId.Parse(value));

        protected override void WriteStored(BGBinaryWriter writer, BGId value) => writer.AddId(value);

        protected override BGId ReadStored(BGBinaryReader reader) => reader.ReadId();

        /// <summary>
        /// Id of the object holding the component (adds nothing: the object must have a BGWithId)
        /// </summary>
        protected static BGId IdOf(Component component)
        {
            // A null component gives the empty id rather than an exception, so assigning null
            // clears the reference.
            if (component == null) return BGId.Empty;
            var withId = component.GetComponent<BGWithId>();
            // An object without BGWithId throws rather than storing an empty id, which would
            // resolve to nothing.
            if (withId == null) throw new BGException("Object $ has no BGWithId component", component.name);
            return withId.Id;
        }
    }

    /// <summary>
    /// Reference to a scene object (its BGWithId component)
    /// </summary>
    [BGField.FieldDescriptor(Name = "objectReference", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerReferenceToUnityObject")]
    public class BGFieldReferenceToUnityObject : BGFieldReferenceA<BGWithId>
    {
        public BGFieldReferenceToUnityObject(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldReferenceToUnityObject(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The first loaded object whose id matches; null when none match or the id is empty.
        /// </summary>
        protected override BGWithId StoredToValue(BGId stored) => BGWithId.Get(stored);

        /// <summary>
        /// A null value stores the empty id, clearing the reference.
        /// </summary>
        protected override BGId ValueToStored(BGWithId value) => value == null ? BGId.Empty : value.Id;

        public override string ValueToString(BGWithId value) => value == null ? null : value.Id.ToString();
    }

    /// <summary>
    /// Reference to all scene objects with the same id
    /// </summary>
    [BGField.FieldDescriptor(Name = "objectListReference", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerReferenceToUnityObjectList")]
    public class BGFieldReferenceToUnityObjectList : BGFieldReferenceA<List<BGWithId>>
    {
        public BGFieldReferenceToUnityObjectList(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldReferenceToUnityObjectList(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// GetAll returns a new list, so the value is never null; it is empty when nothing matches.
        /// </summary>
        protected override List<BGWithId> StoredToValue(BGId stored) => BGWithId.GetAll(stored);

        /// <summary>
        /// Only the first item's id is stored. For example, items with ids A and B store A and read
        /// back as every object with id A.
        /// </summary>
        protected override BGId ValueToStored(List<BGWithId> value) => value == null || value.Count == 0 ? BGId.Empty : value[0].Id;

        public override string ValueToString(List<BGWithId> value) => value == null || value.Count == 0 ? null : value[0].Id.ToString();
    }

    /// <summary>
    /// Reference to a scene object bound to a row (deprecated: use objectReference)
    /// </summary>
    [BGField.FieldDescriptor(Name = "entityGoReference", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerReferenceToEntityGo",
        DeprecatedNote = "Use objectReference field instead")]
    public class BGFieldReferenceToEntityGo : BGFieldReferenceA<BGEntityGo>
    {
        public BGFieldReferenceToEntityGo(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldReferenceToEntityGo(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override BGEntityGo StoredToValue(BGId stored)
        {
            var withId = BGWithId.Get(stored);
            // Finds the BGWithId first, then the BGEntityGo on the same object; null if either is
            // missing.
            return withId == null ? null : withId.GetComponent<BGEntityGo>();
        }

        /// <summary>
        /// Goes through IdOf, so a BGEntityGo whose object lacks BGWithId throws.
        /// </summary>
        protected override BGId ValueToStored(BGEntityGo value) => IdOf(value);

        public override string ValueToString(BGEntityGo value) => value == null ? null : IdOf(value).ToString();
    }

    /// <summary>
    /// Reference to all scene objects bound to rows with the same id (deprecated: use objectListReference)
    /// </summary>
    [BGField.FieldDescriptor(Name = "entityGoListReference", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerReferenceToEntityGoList",
        DeprecatedNote = "Use objectListReference field instead")]
    public class BGFieldReferenceToEntityGoList : BGFieldReferenceA<List<BGEntityGo>>
    {
        public BGFieldReferenceToEntityGoList(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldReferenceToEntityGoList(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override List<BGEntityGo> StoredToValue(BGId stored)
        {
            var result = new List<BGEntityGo>();
            foreach (var withId in BGWithId.GetAll(stored))
            {
                // Objects with the id but no BGEntityGo are skipped, so the result can be shorter
                // than GetAll's.
                var entityGo = withId.GetComponent<BGEntityGo>();
                if (entityGo != null) result.Add(entityGo);
            }

            return result;
        }

        /// <summary>
        /// Same first-item rule as the object list field; IdOf throws if that item's object has no
        /// BGWithId.
        /// </summary>
        protected override BGId ValueToStored(List<BGEntityGo> value) => value == null || value.Count == 0 ? BGId.Empty : IdOf(value[0]);

        public override string ValueToString(List<BGEntityGo> value) => value == null || value.Count == 0 ? null : IdOf(value[0]).ToString();
    }

    /// <summary>
    /// References to scene objects by a list of ids (each id may match many objects)
    /// </summary>
    [BGField.FieldDescriptor(Name = "objectReferenceListMV", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerReferenceListMV")]
    public class BGFieldReferenceListMV : BGFieldCachedA<List<BGWithId>, List<BGId>>
    {
        public BGFieldReferenceListMV(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldReferenceListMV(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override List<BGWithId> StoredToValue(List<BGId> stored)
        {
            // A null stored list gives a null value, while an empty list gives an empty value, so
            // the two stay distinct.
            if (stored == null) return null;
            var result = new List<BGWithId>();
            // Each id expands to every matching object, so ids [A, B] with two objects for A and
            // one for B give three objects.
            foreach (var id in stored) result.AddRange(BGWithId.GetAll(id));
            return result;
        }

        protected override List<BGId> ValueToStored(List<BGWithId> value)
        {
            if (value == null) return null;
            var result = new List<BGId>();
            // Null items are skipped and repeated ids are kept once in first-seen order; objects
            // with ids A, A, B store [A, B].
            foreach (var withId in value)
                if (withId != null && !result.Contains(withId.Id))
                    result.Add(withId.Id);
            return result;
        }

        /// <summary>
        /// New rows hold null, not an empty list.
        /// </summary>
        protected override List<BGId> NewRowStoredValue() => null;

        /// <summary>
        /// Copies the list so the clone and the original never share one instance.
        /// </summary>
        protected override List<BGId> CloneStoredValue(List<BGId> value) => value == null ? null : new List<BGId>(value);

        protected override bool StoredValuesAreEqual(List<BGId> value1, List<BGId> value2)
        {
            // Null equals only null, and lists are compared in order, so [A, B] and [B, A] differ.
            if (value1 == null || value2 == null) return value1 == value2;
            if (value1.Count != value2.Count) return false;
            for (var i = 0; i < value1.Count; i++)
                if (value1[i] != value2[i])
                    return false;
            return true;
        }

        public override string ToString(int entityIndex)
        {
            var stored = GetStoredValue(entityIndex);
            // Ids are joined with commas; an empty list gives "" and a null list gives null.
            return stored == null ? null : string.Join(",", stored.ConvertAll(id => id.ToString()));
        }

        public override void FromString(int entityIndex, string value) => SetStoredValue(entityIndex, Parse(value));

        private static List<BGId> Parse(string value)
        {
            // Null text stays null, but "" gives an empty list because empty entries are removed.
            if (value == null) return null;
            var result = new List<BGId>();
            // Empty entries are dropped, so "A,,B" yields two ids.
            foreach (var part in value.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries)) result.Add(BGId.Parse(part));
            return result;
        }

        /// <summary>
        /// Goes through ValueToStored, so the text drops null items and repeated ids.
        /// </summary>
        public override string ValueToString(List<BGWithId> value) => value == null ? null : string.Join(",", ValueToStored(value).ConvertAll(id => id.ToString()));

        public override List<BGWithId> ValueFromString(string value) => StoredToValue(Parse(value));

        /// <summary>
        /// The binary form is an id array written by AddArray and read back by ReadArray with
        /// ReadId.
        /// </summary>
        protected override void WriteStored(BGBinaryWriter writer, List<BGId> value) => writer.AddArray(value, writer.AddId);

        protected override List<BGId> ReadStored(BGBinaryReader reader) => reader.ReadArray(reader.ReadId);
    }
}
