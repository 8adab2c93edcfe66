/*
 * Keeps entities whose field text contains the configured value, ignoring case.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFilterOperatorContains : BGFilterOperatorWithSingleValueA
    {
        public override string Name => "contains";
        public override string Description => "'Contains' operator uses string representation of field's value (the value, which is used to edit field in Excel/GoogleSheets)";

        public override bool Support(BGField field)
        {
            return true;
        }

        public override List<BGEntity> Filter(List<BGEntity> entities, BGFilterFunction function)
        {
            // An empty search value matches every entity.
            if (string.IsNullOrEmpty(value))
            {
                return entities;
            }

            return entities.FindAll(entity =>
            {
                var entityValue = GetEntityValue(function.Field, entity);
                // An empty field text never matches. Example: value "ord" matches "Sword".
                return !string.IsNullOrEmpty(entityValue) &&
                       entityValue.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
            });
        }
    }
}
