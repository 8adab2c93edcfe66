/*
 * FlowCanvas counterpart of the Bolt support. Getter nodes of single-value localization tables get
 * a Locale output that returns the current locale's value at the located row. Definition binds the
 * output to the locator's keyed function name, and Build adds that GetLocale method taking the
 * locator's value input. The two must therefore agree on LocaleMethod and the locator.
 */
namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// FlowCanvas support
    /// </summary>
    public class BGLocalizationFlowCanvas : BGFlowCanvasMetaAV1.FlowCanvasCustomMetaProcessorI
    {
        public const string LocaleField = "Locale";
        public const string LocaleMethod = "GetLocale";

        public void Definition(BGFlowCanvasMetaAV1 flowCanvas, BGCodeGenBuilder.BuilderI builderI)
        {
            var type = BGDBLocaleFieldValueProvider.GetValueTypeByField((BGMetaLocalizationSingleValue) flowCanvas.Context.Meta);
            if (type == null) return;

            // Only getter nodes carry a locator; other node kinds get no Locale output or method.
            if (flowCanvas is BGFlowCanvasGetterV1 getter)
            {
                var locator = getter.Locator;
                BGFlowCanvasV1.NewOutput(builderI, LocaleField, type.FullName, locator.FunctionWithKeyParameter(LocaleMethod));
            }
        }

        public void Build(BGFlowCanvasMetaAV1 flowCanvas)
        {
            var type = BGDBLocaleFieldValueProvider.GetValueTypeByField((BGMetaLocalizationSingleValue) flowCanvas.Context.Meta);
            if (type == null) return;

            if (flowCanvas is BGFlowCanvasGetterV1 getter)
            {
                var locator = getter.Locator;
                flowCanvas.Add(new BGCodeGenClass.Method(LocaleMethod, type.FullName, b =>
                    {
                        // Placeholders fill in order: MetaDefault, value type, GetIndex, then the
                        // locator's field name. The row index is therefore GetIndex applied to the
                        // locator input passed as the method argument.
                        b.AppendLine(
                            "return $.GetField<$>(BGAddonLocalization.DefaultRepoCurrentLocale)[$($)];",
                            "MetaDefault", type.FullName, "GetIndex", locator.FieldName);
                    }, new BGCodeGenClass.MethodArg(locator.FieldName, BGUtil.Format("ValueInput<$>", locator.FieldType))
                ));
            }
        }
    }
}
