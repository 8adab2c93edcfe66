using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Value types of localization tables for data binding and generated code
    /// </summary>
    public class BGDBLocaleFieldValueProvider
    {
        /// <summary>
        /// Type of the values of the table's locale fields (null if unknown)
        /// </summary>
        public static Type GetValueTypeByField(BGMetaLocalizationA meta) => meta == null ? null : BGFieldLocaleA<string>.GetValueType(meta.FieldType);
    }
}
