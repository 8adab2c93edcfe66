using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// One command offered for a meta: Name labels it and Run executes it. The meta is fixed when
    /// the tool is constructed.
    /// </summary>
    public abstract class BGMetaCustomTool
    {
        #region  Fields
        private readonly BGMetaEntity meta;
        #endregion

        #region ================== Instance methods :)

        /// <summary>
        /// Label text
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Run command
        /// </summary>
        public abstract void Run();

        /// <summary>
        /// Tool meta
        /// </summary>
        public BGMetaEntity Meta => meta;

        /// <param name="meta"></param>
        public BGMetaCustomTool(BGMetaEntity meta)
        {
            // Stored read-only, so a tool stays bound to this meta.
            this.meta = meta;
        }
        #endregion
    }
}
