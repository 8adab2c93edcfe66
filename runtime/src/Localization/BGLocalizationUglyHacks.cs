using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Checks the editor makes about localization objects (locale fields, localization tables, the add-on)
    /// </summary>
    public static class BGLocalizationUglyHacks
    {
        /// <summary>
        /// Is the field type a locale field type?
        /// </summary>
        public static bool IsLocaleField(Type type) => type != null && typeof(BGFieldLocaleI).IsAssignableFrom(type);

        /// <summary>
        /// Is the field a locale field?
        /// </summary>
        public static bool IsLocaleField(BGField field) => field is BGFieldLocaleI;

        /// <summary>
        /// Is the table one of the localization tables (localization tables, the settings table, the locales table)?
        /// </summary>
        public static bool IsLocalesTable(BGMetaEntity meta)
        {
            switch (meta)
            {
                case BGMetaLocalizationA _:
                case BGMetaLocalizationSettings _:
                    return true;
                case BGMetaNested nested:
                    return string.Equals(nested.Name, BGLocalizationStructure.LocaleMetaName) && nested.Owner is BGMetaLocalizationSettings;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Does the database have the localization add-on?
        /// </summary>
        public static bool HasLocalizationAddon(BGRepo repo) => repo != null && repo.Addons.Has<BGAddonLocalization>();

        /// <summary>
        /// Delta saving keeps values in the main database file only, so it can not be enabled with the localization add-on
        /// </summary>
        public static bool CanEnableDelta => !HasLocalizationAddon(BGRepo.I);
    }
}
