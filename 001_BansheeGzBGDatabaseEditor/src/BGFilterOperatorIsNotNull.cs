/*
 * Keeps entities whose raw field value is not null, and is offered only for fields that can hold
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    ///     Is not null for collection fields or indexed entity
    /// </summary>
    public class BGFilterOperatorIsNotNull : BGFilterOperatorA
    {
        public override string Name => "isNotNull";

        public override bool Support(BGField field)
        {
            var type = field.ValueType;
            // Reference types and Nullable<T> qualify. Plain value types such as int are never
            // null, so the operator is not offered for them.
            return type.IsClass || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        public override List<BGEntity> Filter(List<BGEntity> entities, BGFilterFunction function)
        {
            return entities.FindAll(entity => function.Field.GetValue(entity.Index) != null);
        }
    }
}
