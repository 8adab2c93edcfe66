/*
 * Merge filter deciding, per field id and entity id, whether a change is ignored or a conflict.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGMergeEntityChangedFilter
    {
        bool IsIgnored(BGId fieldId, BGId entityId);
        bool IsConflict(BGId fieldId, BGId entityId);
    }
}
