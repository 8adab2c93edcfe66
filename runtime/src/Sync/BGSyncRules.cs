namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// What a sync run moves, from the job's merge settings (null settings: everything, in Transfer mode)
    /// </summary>
    public class BGSyncRules
    {
        private readonly BGMergeSettingsEntity settings;

        public BGSyncRules(BGMergeSettingsEntity settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Target rows of an included table are all replaced by the source rows
        /// </summary>
        public bool IsTransfer => settings == null || settings.Mode == BGMergeModeEnum.Transfer;

        public bool IsMetaIncluded(BGMetaEntity meta) => settings == null || settings.IsMetaIncluded(meta.Id);

        /// <summary>
        /// Are the field's values of matching rows updated
        /// </summary>
        public bool IsFieldIncluded(BGField field) => IsTransfer || settings.IsFieldIncluded(field);

        public bool AddMissing(BGMetaEntity meta) => IsTransfer || settings.IsAddingMissing(meta.Id);

        public bool RemoveOrphaned(BGMetaEntity meta) => IsTransfer || settings.IsRemovingOrphaned(meta.Id);

        public bool UpdateMatching(BGMetaEntity meta) => IsTransfer || settings.IsUpdatingMatching(meta.Id);
    }
}
