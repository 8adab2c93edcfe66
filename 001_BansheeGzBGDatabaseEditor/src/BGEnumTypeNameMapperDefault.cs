/*
 * Looks up the replacement name for an enum type: returns the NewType of the first
 * BGPaneSettingsEnums.Data item whose OldType equals oldName exactly (ordinal, case-sensitive), or
 * null when there is no data or no match.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEnumTypeNameMapperDefault : BGEnumTypeNameMapper
    {
        public string Map(string oldName)
        {
            var mappingData = BGPaneSettingsEnums.Data;
            var items = mappingData?.items;
            if (items == null)
            {
                return null;
            }

            foreach (var item in items)
            {
                if (string.Equals(oldName, item.OldType))
                {
                    return item.NewType;
                }
            }

            return null;
        }


    }
}
