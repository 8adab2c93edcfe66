namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// What the localization calc units do with the localization add-on
    /// </summary>
    public static class BGCalcUnitLocalizationDelegateProvider
    {
        /// <summary>
        /// Access to the current locale of a database
        /// </summary>
        public interface LocalizationDelegateI
        {
            /// <summary>current locale of the database (null if none)</summary>
            string GetCurrentLocale(BGRepo repo);

            /// <summary>sets the current locale of the database</summary>
            void SetCurrentLocale(BGRepo repo, string locale);
        }

        private class AddonDelegate : LocalizationDelegateI
        {
            public string GetCurrentLocale(BGRepo repo) => GetAddon(repo).CurrentLocale;

            public void SetCurrentLocale(BGRepo repo, string locale) => GetAddon(repo).CurrentLocale = locale;

            private static BGAddonLocalization GetAddon(BGRepo repo) =>
                repo.Addons.Get<BGAddonLocalization>() ?? throw new BGException("Localization addon is not enabled");
        }

        /// <summary>
        /// The localization access the units use
        /// </summary>
        public static LocalizationDelegateI Delegate { get; } = new AddonDelegate();
    }

    /// <summary>
    /// The current locale (string output)
    /// </summary>
    public class BGCalcUnitGetCurrentLocale : BGCalcUnitA
    {
        public override string Title => "Get locale";

        protected override void Definition() =>
            ValueOutput(BGCalcTypeCodeRegistry.String, "locale", "Locale", context => BGCalcUnitLocalizationDelegateProvider.Delegate.GetCurrentLocale(Repo));
    }

    /// <summary>
    /// Sets the current locale (string input) and goes on
    /// </summary>
    public class BGCalcUnitSetCurrentLocale : BGCalcUnitA
    {
        public override string Title => "Set locale";

        protected override void Definition()
        {
            var output = ControlOutput("out", "Out");
            BGCalcValueInput localeInput = null;
            ControlInput("in", "In", context =>
            {
                BGCalcUnitLocalizationDelegateProvider.Delegate.SetCurrentLocale(Repo, localeInput.GetValue<string>(context));
                return output;
            });
            localeInput = ValueInput(BGCalcTypeCodeRegistry.String, "locale", "Locale");
        }
    }

    /// <summary>
    /// The value of a row of a localization table in the current locale (variable 1: the table id)
    /// </summary>
    public class BGCalcUnitGetLocalizedValue : BGCalcUnitDbRowBasedA
    {
        public override string Title => "Localized value [" + MetaName + "]";

        protected override void Definition()
        {
            AddSourcePort();
            var valueType = (Meta as BGMetaLocalizationA)?.ValueType ?? typeof(object);
            ValueOutput(BGCalcTypeCodes.ForType(valueType), "value", "Value", context =>
            {
                var entity = GetEntity(context);
                var locale = BGCalcUnitLocalizationDelegateProvider.Delegate.GetCurrentLocale(Repo);
                if (string.IsNullOrEmpty(locale)) throw Error("Current locale is not set");
                var field = entity.Meta.GetField(locale, false);
                if (field == null) throw Error("Table $ has no field for locale $", entity.Meta.Name, locale);
                return field.GetValue(entity.Index);
            });
        }
    }
}
