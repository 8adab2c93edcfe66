/*
 * Generates Bolt getter-unit code for single-value localization tables, adding an output that
 * reads the current locale's value at the unit's row. Definition declares the output and Build
 * emits the flow method behind it, so both use the same LocaleField and LocaleMethod constants.
 */
namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Bolt support
    /// </summary>
    public class BGLocalizationBolt : BGBoltV1.CustomProcessorI
    {
        public const string LocaleField = "Locale";
        public const string LocaleMethod = "GetLocale";

        public void Definition(BGBoltV1 bolt, BGCodeGenBuilder.BuilderI builderI)
        {
            // A null value type means the table has no locale value type to expose, and the unit
            // is left unchanged.
            var type = BGDBLocaleFieldValueProvider.GetValueTypeByField((BGMetaLocalizationSingleValue) ((BGBoltMetaAV1) bolt).Context.Meta);
            if (type == null) return;

            if (bolt is BGBoltGetterV1)
            {
                BGBoltV1.NewOutput(builderI, LocaleField, type.FullName, LocaleMethod);
            }
        }

        public void Build(BGBoltV1 bolt)
        {
            var type = BGDBLocaleFieldValueProvider.GetValueTypeByField((BGMetaLocalizationSingleValue) ((BGBoltMetaAV1) bolt).Context.Meta);
            if (type == null) return;

            if (bolt is BGBoltGetterV1)
            {
                bolt.AddOutput(LocaleField);

                bolt.AddFlowMethod(LocaleMethod, type.FullName, b =>
                {
                    // Placeholders fill in order, first MetaDefault and then the value type name;
                    // GetIndex(flow) supplies the row index inside the generated unit.
                    b.AppendLine("return $.GetField<$>(BGAddonLocalization.DefaultRepoCurrentLocale)[GetIndex(flow)];",
                        "MetaDefault", type.FullName);
                });
            }
        }
    }
}
