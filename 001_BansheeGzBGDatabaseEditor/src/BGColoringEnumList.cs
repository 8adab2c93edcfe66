/*
 * Lists every constant of one enum type, captured once in the constructor. Provider returns that
 * same list on each call, and names come from Enum.GetName.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringEnumList : BGListView<Enum>
    {
        public BGColoringEnumList(Type enumType) : base("Enum values")
        {
            {
                Array enums = Enum.GetValues(enumType);
                var result = new List<Enum>(enums.Length);
                for (var index = 0; index < enums.Length; index++)
                {
                    result.Add((Enum) enums.GetValue(index));
                }

                Provider = () => result;
                customNameProvider = @enum => Enum.GetName(enumType, @enum);
            }
        }
    }
}
