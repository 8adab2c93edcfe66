/*
 * Keeps entities whose raw field value is null; it is the inverse of isNotNull and uses the same
 * Support rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    ///     Is null for collection fields or indexed entity
    /// </summary>
    public class BGFilterOperatorIsNull : BGFilterOperatorA
    {
        public override string Name => "isNull";

        public override bool Support(BGField field)
        {
            var type = field.ValueType;
            // Accepts only reference types and Nullable<T>, since other value types can never be
            // null.
            return type.IsClass || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        public override List<BGEntity> Filter(List<BGEntity> entities, BGFilterFunction function)
        {
            return entities.FindAll(entity => function.Field.GetValue(entity.Index) == null);
        }
    }
}
