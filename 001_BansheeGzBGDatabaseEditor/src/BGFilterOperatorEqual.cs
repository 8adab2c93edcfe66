/*
 * Keeps entities whose field text equals the configured value, ignoring case.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// filter operator
    /// </summary>
    public class BGFilterOperatorEqual : BGFilterOperatorWithSingleValueA
    {
        public override string Name => "equal";


        public override bool Support(BGField field)
        {
            return true;
        }

        public override List<BGEntity> Filter(List<BGEntity> entities, BGFilterFunction function)
        {
            // string.Equals treats two nulls as equal. Example: "sword" matches "Sword".
            return entities.FindAll(entity => { return string.Equals(value, GetEntityValue(function.Field, entity), StringComparison.OrdinalIgnoreCase); });
        }
    }
}
