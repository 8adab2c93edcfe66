/*
 * Removes a language from the target repository during a merge. It deletes the locale by the
 * merged locale entity's name, through the target repository's localization addon.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>Sync DELETE operation on LOCALE entity(i.e. language was deleted)</summary>
    //==========================================================================================
    public class BGMergeLocaleDeleted : BGMergeLocaleA
    {

        public override int Order => 6;
        
        public BGMergeLocaleDeleted(BGRepo repo, BGRepo repo2, BGEntity locale) : base(repo, repo2, locale)
        {
        }

        public override OperationEnum Operation => OperationEnum.LocaleDeleted;

        public override void Apply()
        {
            var localization = Repo.Addons.Get<BGAddonLocalization>();
            // Throws when the target repository has no localization addon, so nothing is deleted.
            if (localization == null) throw new BGException("Can not retrieve localization addon");
            
            localization.Delete(Locale.Name);
        }
    }
}
