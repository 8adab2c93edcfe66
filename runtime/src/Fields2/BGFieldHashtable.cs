using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Field holding a Hashtable per row. Keys and values are typed by two field types (the key and value
    /// "delegates", e.g. int keys and string values): a value is written, read and shown through a temporary
    /// field of that type. Settings: the key and value field types with their own settings.
    /// </summary>
    [BGField.FieldDescriptor(Name = "hashtable", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerHashtable")]
    public class BGFieldHashtable : BGFieldStoredA<Hashtable>
    {
        private static readonly Dictionary<Type, bool> keySupport = new Dictionary<Type, bool>();
        private static readonly Dictionary<Type, bool> valueSupport = new Dictionary<Type, bool>();

        private string keyType;
        private byte[] keyConfig;
        private string valueType;
        private byte[] valueConfig;

        //delegates used to write and read values
        private BGField keyCodec;
        private BGField valueCodec;

        /// <summary>
        /// New field; keyField and valueField are field prototypes (usually of a temporary table) giving the
        /// key and value types and their settings.
        /// </summary>
        public BGFieldHashtable(BGMetaEntity meta, string name, BGField keyField, BGField valueField) : base(meta, name)
        {
            try
            {
                if (keyField == null || !IsFieldSupportedAsKey(keyField.GetType()))
                    throw new BGException("Can not create hashtable field $: key field type $ is not supported", name, keyField?.GetType().FullName);
                if (valueField == null || !IsFieldSupportedAsValue(valueField.GetType()))
                    throw new BGException("Can not create hashtable field $: value field type $ is not supported", name, valueField?.GetType().FullName);
                keyType = keyField.GetType().FullName;
                keyConfig = keyField.ConfigToBytes();
                valueType = valueField.GetType().FullName;
                valueConfig = valueField.ConfigToBytes();
            }
            catch
            {
                Delete();
                throw;
            }
        }

        public BGFieldHashtable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        //================================================================================================
        //                                              Delegates
        //================================================================================================
        /// <summary>
        /// Creates new fields of the key and value types (with their settings) in a temporary database, each
        /// in a table with one row (index 0) that can hold a key or a value.
        /// </summary>
        public void CreateKeyValueDelegates(out BGField keyField, out BGField valueField)
        {
            if (keyType == null || valueType == null) throw new BGException("Hashtable field $ has no key or value type", FullName);
            var repo = new BGRepo();
            var meta = new BGMetaRow(repo, "m") {EmptyName = true};
            keyField = BGField.Create(meta, keyType, BGId.NewId, "key", ToSegment(keyConfig), fireEvents: false);
            valueField = BGField.Create(meta, valueType, BGId.NewId, "value", ToSegment(valueConfig), fireEvents: false);
            meta.NewEntity();
        }

        private static ArraySegment<byte> ToSegment(byte[] config) => config == null ? default : new ArraySegment<byte>(config);

        private void EnsureCodecs()
        {
            if (keyCodec != null) return;
            CreateKeyValueDelegates(out keyCodec, out valueCodec);
        }

        /// <summary>
        /// Can fields of this type be used as keys (values are strings, numbers, bools, guids or enums)?
        /// </summary>
        public static bool IsFieldSupportedAsKey(Type fieldType) => IsSupported(fieldType, keySupport, IsKeyValueType);

        /// <summary>
        /// Can fields of this type be used as values (keys' types, engine structs, nullables and lists of them)?
        /// </summary>
        public static bool IsFieldSupportedAsValue(Type fieldType) => IsSupported(fieldType, valueSupport, IsValueValueType);

        /// <summary>
        /// Can the key and value be held by the delegates (key not null and of the key type, value null or of the value type)?
        /// </summary>
        public static bool IsSupported(BGField keyField, BGField valueField, object key, object value)
        {
            if (key == null || keyField == null || valueField == null) return false;
            if (!keyField.ValueType.IsInstanceOfType(key)) return false;
            return value == null || valueField.ValueType.IsInstanceOfType(value);
        }

        private static bool IsSupported(Type fieldType, Dictionary<Type, bool> cache, Func<Type, bool> valueTypeCheck)
        {
            if (fieldType == null) return false;
            lock (cache)
            {
                if (cache.TryGetValue(fieldType, out var result)) return result;
                result = IsSupportedFieldType(fieldType) && valueTypeCheck(GetValueType(fieldType));
                cache[fieldType] = result;
                return result;
            }
        }

        private static bool IsSupportedFieldType(Type fieldType) =>
            typeof(BGField).IsAssignableFrom(fieldType) && !fieldType.IsAbstract && !fieldType.ContainsGenericParameters
            && !typeof(BGFieldHashtable).IsAssignableFrom(fieldType) && !typeof(BGFieldEntityName).IsAssignableFrom(fieldType)
            && !typeof(BGFieldCodedI).IsAssignableFrom(fieldType) && !typeof(BGAbstractRelationI).IsAssignableFrom(fieldType)
            && !typeof(BGAssetLoaderA.WithLoaderI).IsAssignableFrom(fieldType) && !OverridesReadOnly(fieldType);

        /// <summary>
        /// Computed fields (coded, calculated...) override ReadOnly: their values can not be set
        /// </summary>
        private static bool OverridesReadOnly(Type fieldType)
        {
            var property = fieldType.GetProperty(nameof(ReadOnly), BindingFlags.Public | BindingFlags.Instance);
            return property != null && property.GetMethod.GetBaseDefinition().DeclaringType == typeof(BGField) && property.GetMethod.DeclaringType != typeof(BGField);
        }

        /// <summary>
        /// T of the BGField of T the type derives from
        /// </summary>
        private static Type GetValueType(Type fieldType)
        {
            for (var type = fieldType; type != null; type = type.BaseType)
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BGField<>))
                    return type.GetGenericArguments()[0];
            return null;
        }

        private static bool IsKeyValueType(Type type) =>
            type != null && (type == typeof(string) || type.IsPrimitive || type == typeof(BGId) || type == typeof(decimal) || type == typeof(Guid) || type.IsEnum || type == typeof(Enum));

        private static bool IsValueValueType(Type type)
        {
            if (type == null) return false;
            if (IsKeyValueType(type)) return true;
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null) return IsValueValueType(underlying);
            if (type.IsValueType) return type.Namespace == "UnityEngine" || type.Namespace == "System";
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsValueValueType(type.GetGenericArguments()[0]);
            return false;
        }

        //================================================================================================
        //                                              Values
        //================================================================================================
        public override bool ValuesAreEqual(Hashtable value1, Hashtable value2)
        {
            var empty1 = value1 == null || value1.Count == 0;
            var empty2 = value2 == null || value2.Count == 0;
            if (empty1 || empty2) return empty1 && empty2;
            if (value1.Count != value2.Count) return false;
            foreach (DictionaryEntry entry in value1)
            {
                if (!value2.ContainsKey(entry.Key)) return false;
                if (!ItemsAreEqual(entry.Value, value2[entry.Key])) return false;
            }

            return true;
        }

        private static bool ItemsAreEqual(object item1, object item2)
        {
            if (item1 is IList list1 && item2 is IList list2)
            {
                if (list1.Count != list2.Count) return false;
                for (var i = 0; i < list1.Count; i++)
                    if (!Equals(list1[i], list2[i]))
                        return false;
                return true;
            }

            return Equals(item1, item2);
        }

        /// <summary>
        /// Deep copy (list values are copied too)
        /// </summary>
        public override Hashtable CloneValue(Hashtable value)
        {
            if (value == null) return null;
            using (var writer = new BGBinaryWriter())
            {
                Write(writer, value);
                return Read(new BGBinaryReader(writer.ToArray()));
            }
        }

        /// <summary>
        /// int count (-1 for null), then per entry: the key (key delegate's binary form), bool has value, the value
        /// </summary>
        protected override void Write(BGBinaryWriter writer, Hashtable value)
        {
            if (value == null)
            {
                writer.AddInt(-1);
                return;
            }

            EnsureCodecs();
            writer.AddInt(value.Count);
            foreach (DictionaryEntry entry in value)
            {
                keyCodec.SetValue(0, entry.Key);
                keyCodec.WriteValue(writer, 0);
                writer.AddBool(entry.Value != null);
                if (entry.Value == null) continue;
                valueCodec.SetValue(0, entry.Value);
                valueCodec.WriteValue(writer, 0);
            }
        }

        protected override Hashtable Read(BGBinaryReader reader)
        {
            var count = reader.ReadInt();
            if (count < 0) return null;
            EnsureCodecs();
            var result = new Hashtable(count);
            for (var i = 0; i < count; i++)
            {
                keyCodec.ReadValue(reader, 0);
                var key = keyCodec.GetValue(0);
                object value = null;
                if (reader.ReadBool())
                {
                    valueCodec.ReadValue(reader, 0);
                    value = valueCodec.GetValue(0);
                }

                if (key != null) result[key] = value;
            }

            return result;
        }

        /// <summary>
        /// Keys and values (in their delegates' string forms) alternating, joined by BGFieldCodec.JoinList;
        /// entries without a value are left out.
        /// </summary>
        public override string ValueToString(Hashtable value)
        {
            if (value == null) return null;
            EnsureCodecs();
            var items = new List<string>(value.Count * 2);
            foreach (DictionaryEntry entry in value)
            {
                if (entry.Value == null) continue;
                keyCodec.SetValue(0, entry.Key);
                valueCodec.SetValue(0, entry.Value);
                items.Add(keyCodec.ToString(0) ?? "");
                items.Add(valueCodec.ToString(0) ?? "");
            }

            return BGFieldCodec.JoinList(items);
        }

        public override Hashtable ValueFromString(string value)
        {
            if (value == null) return null;
            var result = new Hashtable();
            if (value.Length == 0) return result;
            var items = BGFieldCodec.SplitList(value);
            if (items.Count % 2 != 0) throw new BGException("Can not parse hashtable value of field $: keys and values are not paired [$]", FullName, value);
            EnsureCodecs();
            for (var i = 0; i < items.Count; i += 2)
            {
                keyCodec.FromString(0, items[i]);
                valueCodec.FromString(0, items[i + 1]);
                var key = keyCodec.GetValue(0);
                if (key != null) result[key] = valueCodec.GetValue(0);
            }

            return result;
        }

        //================================================================================================
        //                                              Config
        //================================================================================================
        /// <summary>
        /// key type | key settings (base64) | value type | value settings (base64), joined by BGFieldCodec.JoinList
        /// </summary>
        public override string ConfigToString() => BGFieldCodec.JoinList(new List<string>
        {
            keyType ?? "", keyConfig == null ? "" : Convert.ToBase64String(keyConfig),
            valueType ?? "", valueConfig == null ? "" : Convert.ToBase64String(valueConfig)
        });

        public override void ConfigFromString(string config)
        {
            if (string.IsNullOrEmpty(config)) return;
            var parts = BGFieldCodec.SplitList(config);
            if (parts.Count != 4) throw new BGException("Can not parse settings of hashtable field $: [$]", FullName, config);
            SetConfig(parts[0], FromBase64(parts[1]), parts[2], FromBase64(parts[3]));
        }

        private static byte[] FromBase64(string value) => string.IsNullOrEmpty(value) ? null : Convert.FromBase64String(value);

        public override byte[] ConfigToBytes()
        {
            using (var writer = new BGBinaryWriter())
            {
                writer.AddString(keyType);
                writer.AddByteArray(keyConfig);
                writer.AddString(valueType);
                writer.AddByteArray(valueConfig);
                return writer.ToArray();
            }
        }

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null || config.Count == 0) return;
            var reader = new BGBinaryReader(config);
            SetConfig(reader.ReadString(), reader.ReadByteArray(), reader.ReadString(), reader.ReadByteArray());
        }

        private void SetConfig(string newKeyType, byte[] newKeyConfig, string newValueType, byte[] newValueConfig)
        {
            keyType = string.IsNullOrEmpty(newKeyType) ? null : newKeyType;
            keyConfig = newKeyConfig;
            valueType = string.IsNullOrEmpty(newValueType) ? null : newValueType;
            valueConfig = newValueConfig;
            keyCodec = null;
            valueCodec = null;
        }
    }
}
