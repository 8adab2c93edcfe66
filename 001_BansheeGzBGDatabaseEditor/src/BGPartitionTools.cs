/*
 * Converts the "dbPartition" field of each meta between the plain integer types (byte, short, int)
 * and their nullable counterparts, keeping existing references. ForEachPartitionField finds each
 * meta's dbPartition field and filters it by exact runtime type. ConvertFields then looks up a
 * converter for that type in a FieldConverterFactory and runs it. Each converter renames the old
 * field, creates a new dbPartition field of the target type, copies values shifted by one (plain n
 * becomes nullable n-1, and back), moves the new field next to the old one and deletes the old
 * one. Nullable-to-plain conversion first checks that no stored value sits at its type's maximum.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using JetBrains.Annotations;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Some partition tools
    /// </summary>
    public static class BGPartitionTools
    {
        /// <summary>
        /// Converts field types to their nullable counterparts
        /// </summary>
        public static void SimpleToNullable() => ConvertFields(SimpleFields);

        /// <summary>
        /// Converts nullable field types to their simple counterparts
        /// </summary>
        public static void NullableToSimple()
        {
            // Stops before any field is touched if a nullable partition value cannot be shifted up
            // by one.
            if (NullableFieldsHaveError()) return;
            ConvertFields(NullableFields);
        }

        /// <summary>
        /// Runs Check over each nullable partition field inside CatchException. The result is
        /// CatchException's report on whether Check threw.
        /// </summary>
        private static bool NullableFieldsHaveError() =>
            BGEditorUtility.CatchException(() =>
            {
                ForEachPartitionField(NullableFields, partitionField =>
                {
                    switch (partitionField)
                    {
                        case BGFieldByteNullable f:
                            Check(f, byte.MaxValue); // 255
                            break;
                        case BGFieldShortNullable f:
                            Check(f, short.MaxValue); // 32767
                            break;
                        case BGFieldIntNullable f:
                            Check(f, Int32.MaxValue);
                            break;
                        default:
                            // Only the three nullable types in NullableFields reach this switch,
                            // because ForEachPartitionField filters by that set.
                            throw new ArgumentOutOfRangeException(nameof(partitionField));
                    }
                });
            });

        /// <summary>
        /// Walks every entity of the field's meta and throws on the first value equal to maxValue.
        /// For example, a byte value of 255 would become 256 after the +1 shift in CopyData, which
        /// does not fit in a byte.
        /// </summary>
        private static void Check<T>([JetBrains.Annotations.NotNull] BGField<T?> field, int maxValue) where T : struct
        {
            var metaEntityCountEntities = field.Meta.CountEntities;
            for (var i = 0; i < metaEntityCountEntities; i++)
            {
                var val = (T?) field.GetValue(i);
                if (val == null) continue; // no value

                // Values are compared as int, which is why maxValue is passed as int for all three
                // types.
                var asInt = (int) Convert.ChangeType(val.Value, typeof(int));

                if (asInt == maxValue)
                    throw new Exception(
                        $"Can not convert, cause field {field.FullName} has a maximum value for type {typeof(T).FullName}, which is {maxValue}, entity # {i}." +
                        " It's not possible to keep existing data and create a valid reference, cause maximum value already used ");
            }
        }


        /// <summary>
        /// Shared converter registry, built once with all six converters.
        /// </summary>
        private static readonly FieldConverterFactory Factory = new FieldConverterFactory();


        /// <summary>
        /// Filter sets for ForEachPartitionField. Matching uses the exact runtime type, so
        /// subclasses are not included.
        /// </summary>
        private static readonly HashSet<Type> NullableFields = new HashSet<Type> {typeof(BGFieldByteNullable), typeof(BGFieldShortNullable), typeof(BGFieldIntNullable)};
        private static readonly HashSet<Type> SimpleFields = new HashSet<Type> {typeof(BGFieldByte), typeof(BGFieldShort), typeof(BGFieldInt)};

        private static void ConvertFields(HashSet<Type> hashSet)
        {
            var fieldsCount = 0;

            BGEditorUtility.CatchException(() =>
            {
                // Conversion is refused in play mode, and this exception leaves the block before
                // any field is visited.
                if (UnityEngine.Application.isPlaying)
                    throw new Exception("Exit playmode before running this script");

                ForEachPartitionField(hashSet, partitionField =>
                {
                    var converter = Factory.GetConverter(partitionField);
                    // Fields with no registered converter are skipped and not counted.
                    if (converter == null) return;
                    converter.ConvertField(partitionField);
                    fieldsCount++;
                });
            });


            // The count reflects only the fields actually passed to a converter.
            BGEditorUtility.ShowInfo(fieldsCount == 0 ? "No fields were found!" : $"Converted {fieldsCount} fields.");
        }


        /// <summary>
        /// Visits the field named "dbPartition" of each meta that has one. A null hashSet accepts
        /// every type; otherwise the field's exact runtime type must be in the set.
        /// </summary>
        private static void ForEachPartitionField(HashSet<Type> hashSet, [NotNull] Action<BGField> action)
        {
            BGRepo.I.ForEachMeta(meta =>
            {
                var partitionField = meta.GetField("dbPartition", false);
                if (partitionField == null) return;
                if (hashSet != null && !hashSet.Contains(partitionField.GetType())) return;
                action(partitionField);
            });
        }


        /// <summary>
        /// Maps a source field type to its converter. Register uses Dictionary.Add, so two
        /// converters with the same FieldType would throw.
        /// </summary>
        private class FieldConverterFactory
        {
            private readonly Dictionary<Type, FieldConverter> Type2Converter = new Dictionary<Type, FieldConverter>();

            internal FieldConverterFactory()
            {
                Register(new FieldConverterByteToNullableByte());
                Register(new FieldConverterShortToNullableShort());
                Register(new FieldConverterIntToNullableInt());

                Register(new FieldConverterNullableByteToByte());
                Register(new FieldConverterNullableShortToShort());
                Register(new FieldConverterNullableIntToInt());
            }

            private void Register([NotNull] FieldConverter converter) => Type2Converter.Add(converter.FieldType, converter);

            /// <summary>
            /// Looks up the converter by the field's runtime type; ConvertFields treats a null
            /// result as "no converter".
            /// </summary>
            internal FieldConverter GetConverter([NotNull] BGField field) => Type2Converter.Get(field.GetType());
        }

        private abstract class FieldConverter
        {
            public abstract Type FieldType { get; }


            /// <summary>
            /// Creates the replacement "dbPartition" field in the same meta and fills it from
            /// existingField.
            /// </summary>
            protected abstract BGField CreateNewField(BGField existingField);

            /// <summary>
            /// Order matters here. The old field is renamed first so the new field can take the
            /// name "dbPartition", and it is deleted only after the data is copied and the new
            /// field is placed.
            /// </summary>
            public void ConvertField(BGField existingField)
            {
                RenameField(existingField);
                var newField = CreateNewField(existingField);
                Arrange(existingField, newField);
                existingField.Delete();
            }

            /// <summary>
            /// Moves newField to the slot right after existingField by swapping neighbours.
            /// Example: with existing at 2 and new at 5, swaps (5,4) then (4,3) leave the new field
            /// at 3.
            /// </summary>
            private static void Arrange(BGField existingField, BGField newField)
            {
                var index = existingField.Index + 1;
                if (index >= newField.Index) return;
                for (var i = newField.Index; i > index; i--)
                    existingField.Meta.SwapFields(i, i - 1);
            }

            /// <summary>
            /// Tries names dbPartition0, dbPartition1, and so on up to dbPartition999, keeping the
            /// first one the setter accepts. When the setter throws, the next name is tried.
            /// </summary>
            private static void RenameField(BGField existingField)
            {
                var name = existingField.Name;
                for (var i = 0; i < 1000; i++)
                    try
                    {
                        existingField.Name = name + i;
                        break;
                    }
                    catch { }
            }
        }

        private abstract class FieldConverter<T> : FieldConverter where T : struct
        {
            /// <summary>
            /// Plain to nullable: 0 leaves the entity untouched, a positive n is stored as n-1, and
            /// a negative value is stored unchanged. Example: 1 becomes 0 and 5 becomes 4.
            /// </summary>
            protected static BGField<T?> CopyData(BGField<T> existingField, BGField<T?> newField)
            {
                for (var i = 0; i < newField.Meta.CountEntities; i++)
                {
                    var val = (int) Convert.ChangeType(existingField.GetValue(i), typeof(int));
                    if (val == 0) continue;
                    newField[i] = (T?) Convert.ChangeType(val < 0 ? val : val - 1, typeof(T));
                }

                return newField;
            }

            /// <summary>
            /// Nullable to plain: a non-negative n is stored as n+1 and a negative value unchanged.
            /// Example: 0 becomes 1 and 4 becomes 5. A value at the type's maximum would overflow,
            /// which Check rules out beforehand.
            /// </summary>
            protected static BGField<T> CopyData(BGField<T?> existingField, BGField<T> newField)
            {
                for (var i = 0; i < newField.Meta.CountEntities; i++)
                {
                    var val0 = (T?) existingField.GetValue(i);
                    var val = val0 == null ? 0 : (int) Convert.ChangeType(val0.Value, typeof(int));

                    newField[i] = (T) Convert.ChangeType(val < 0 ? val : val + 1, typeof(T));
                }

                return newField;
            }
        }


        /// <summary>
        /// Each concrete converter pairs one source field type with its target type and casts the
        /// field before copying.
        /// </summary>
        private class FieldConverterByteToNullableByte : FieldConverter<byte>
        {
            public override Type FieldType => typeof(BGFieldByte);

            protected override BGField CreateNewField(BGField existingField) => CopyData((BGFieldByte) existingField, new BGFieldByteNullable(existingField.Meta, "dbPartition"));
        }

        private class FieldConverterShortToNullableShort : FieldConverter<short>
        {
            public override Type FieldType => typeof(BGFieldShort);

            protected override BGField CreateNewField(BGField existingField) => CopyData((BGFieldShort) existingField, new BGFieldShortNullable(existingField.Meta, "dbPartition"));
        }

        private class FieldConverterIntToNullableInt : FieldConverter<int>
        {
            public override Type FieldType => typeof(BGFieldInt);

            protected override BGField CreateNewField(BGField existingField) => CopyData((BGFieldInt) existingField, new BGFieldIntNullable(existingField.Meta, "dbPartition"));
        }

        private class FieldConverterNullableByteToByte : FieldConverter<byte>
        {
            public override Type FieldType => typeof(BGFieldByteNullable);

            protected override BGField CreateNewField(BGField existingField) => CopyData((BGFieldByteNullable) existingField, new BGFieldByte(existingField.Meta, "dbPartition"));
        }

        private class FieldConverterNullableShortToShort : FieldConverter<short>
        {
            public override Type FieldType => typeof(BGFieldShortNullable);

            protected override BGField CreateNewField(BGField existingField) => CopyData((BGFieldShortNullable) existingField, new BGFieldShort(existingField.Meta, "dbPartition"));
        }

        private class FieldConverterNullableIntToInt : FieldConverter<int>
        {
            public override Type FieldType => typeof(BGFieldIntNullable);

            protected override BGField CreateNewField(BGField existingField) => CopyData((BGFieldIntNullable) existingField, new BGFieldInt(existingField.Meta, "dbPartition"));
        }
    }
}
