namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Partitions of a locale database (see BGLocalizationReposCache): its tables are the localization tables of
    /// the main database (same ids), so their rows follow the partitions of those tables; other tables stay in the
    /// main locale file.
    /// </summary>
    public class BGMetaPartitionModelLocalizationProvider : BGMetaPartitionModelProvider
    {
        private readonly BGRepo mainRepo;

        /// <param name="mainRepo">the main database (the one the partitions model is built on)</param>
        public BGMetaPartitionModelLocalizationProvider(BGRepo mainRepo)
        {
            this.mainRepo = mainRepo ?? throw new BGException("Main database is null");
        }

        public override BGId? GetSourceMetaId(BGMetaEntity meta) => mainRepo.GetMeta(meta.Id) is BGMetaLocalizationA ? meta.Id : (BGId?) null;
    }
}
