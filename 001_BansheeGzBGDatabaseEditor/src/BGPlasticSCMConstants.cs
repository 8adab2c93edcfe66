namespace BansheeGz.BGDatabase.Editor {
    /// <summary>
    /// These values must match the key names that cm prints and the names of the database files in
    /// the repository.
    /// </summary>
    public static class BGPlasticSCMConstants {
        //keys of cm command output that are used/parsed
        public static string RevisionHeadChangeset = "RevisionHeadChangeset";
        public static string ServerPath = "ServerPath";
        public static string RevisionChangeset = "RevisionChangeset";
        //generic database file name
        public static string MainDbFileName = "bansheegz_database.bytes";
        //bansheeGz db file prefix/suffix
        public static string DbFilePrefix = "bansheegz_database";
        public static string DbFileExtension = ".bytes";
    }
}
