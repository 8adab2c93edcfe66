/*
 * When merging a new localization table, copies only the entity name field and fields named after
 * a locale known to the repo's localization addon.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeLocalizationMetaAdded:BGMergeMetaAdded
    {
      public BGMergeLocalizationMetaAdded(BGRepo repo, BGMetaLocalizationA meta):base(repo, meta)
      {
          var localization = repo.Addons.Get<BGAddonLocalization>();
          FieldFilter = field => field is BGFieldEntityName || localization.Find(field.Name)!=null;
      }
    }
}
