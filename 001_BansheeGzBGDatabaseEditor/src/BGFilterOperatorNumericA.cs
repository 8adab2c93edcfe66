/*
 * Base for numeric comparison filters. The entered string is parsed into the field's own numeric
 * type and each entity's value is compared with it, and the subclass decides from the sign of the
 * result whether the entity passes. Nullable fields are unwrapped to their inner type for support
 * checks and parsing, and entities whose value is null are dropped. GetError tries the same parse,
 * so bad input can be reported before Filter would throw.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFilterOperatorNumericA : BGFilterOperatorWithSingleValueA
    {
        protected abstract bool Compare(int compareResult);

        /// <summary>
        /// Parsers for every supported field type. Parsing into the exact field type matters
        /// because CompareTo on a boxed number throws when it is given a boxed value of another
        /// numeric type. The parse methods use the current culture.
        /// </summary>
        private static readonly Dictionary<Type, Func<string, object>> Type2Provider = new Dictionary<Type, Func<string, object>>
        {
            {typeof(int), value => int.Parse(value)},
            {typeof(double), value => double.Parse(value)},
            {typeof(short), value => short.Parse(value)},
            {typeof(decimal), value => decimal.Parse(value)},
            {typeof(sbyte), value => sbyte.Parse(value)},
            {typeof(long), value => long.Parse(value)},
            {typeof(byte), value => byte.Parse(value)},
            {typeof(ulong), value => ulong.Parse(value)},
            {typeof(ushort), value => ushort.Parse(value)},
            {typeof(uint), value => uint.Parse(value)},
            {typeof(float), value => float.Parse(value)},
        };

        public override bool Support(BGField field)
        {
            var type = GetFieldType(field);
            if (!Type2Provider.ContainsKey(type)) return false;
            return true;
        }

        public override string GetError(BGFilterFunction function)
        {
            var type = GetFieldType(function.Field);
            if (!Type2Provider.ContainsKey(type)) return "Field type " + type.FullName + " is not supported";
            try
            {
                Type2Provider[type].Invoke(value);
                return null;
            }
            catch
            {
                return "Not valid value " + value;
            }
        }

        /// <summary>
        /// Unwraps Nullable&lt;T&gt;, so an int? field is checked and parsed as int.
        /// </summary>
        private static Type GetFieldType(BGField field)
        {
            var type = field.ValueType;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) type = type.GetGenericArguments()[0];
            return type;
        }

        public override List<BGEntity> Filter(List<BGEntity> entities, BGFilterFunction function)
        {
            var field = function.Field;
            var type = field.ValueType;
            var isNullable = false;
            // Nullable int, float, long and double get a typed comparer below; -1 marks any other
            // nullable type.
            var typeConst = -1;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                type = type.GetGenericArguments()[0];
                isNullable = true;
                if (typeof(int) == type) typeConst = 0;
                else if (typeof(float) == type) typeConst = 1; 
                else if (typeof(long) == type) typeConst = 2; 
                else if (typeof(double) == type) typeConst = 3; 
            }

            // Throws if value does not parse for the type, which is the case GetError checks for
            // first.
            var parsedValue = Type2Provider[type].Invoke(value);
            // Nullable short, byte, decimal and the like are compared through IComparable on the
            // boxed inner value; a null value never passes.
            if (isNullable && typeConst == -1) return entities.FindAll(entity =>
            {
                var fieldValue = field.GetValue(entity.Id);
                return fieldValue != null && Compare(((IComparable) fieldValue).CompareTo(parsedValue));
            });

            if (isNullable)
            {
                return entities.FindAll(entity =>
                {
                    var fieldValue = field.GetValue(entity.Id);
                    if (fieldValue == null) return false;
                    int compare;
                    switch (typeConst)
                    {
                        // A boxed int? unboxes to Nullable<int>; a field value of 5 against the
                        // value "3" compares to 1, which moreThan accepts.
                        case 0: compare = Comparer<int>.Default.Compare(((Nullable<int>) fieldValue).Value, (int) parsedValue); break;
                        case 1: compare = Comparer<float>.Default.Compare(((Nullable<float>) fieldValue).Value, (float) parsedValue); break;
                        case 2: compare = Comparer<long>.Default.Compare(((Nullable<long>) fieldValue).Value, (long) parsedValue); break;
                        case 3: compare = Comparer<double>.Default.Compare(((Nullable<double>) fieldValue).Value, (double) parsedValue); break;
                        default: compare = -1; break;
                    }

                    return Compare(compare);
                });
            }

            // Non-nullable fields; a float field of 2.5 against "2" gives a CompareTo result of 1,
            // which is positive.
            return entities.FindAll(entity => Compare(((IComparable) field.GetValue(entity.Id)).CompareTo(parsedValue)));
        }
    }
}
