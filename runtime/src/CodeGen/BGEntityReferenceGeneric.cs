using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base of the generated row reference classes (code generation add-on, "Row reference classes postfix"): a reference
    /// bound to the table of the generated class T
    /// </summary>
    [Serializable]
    public abstract class BGEntityReference<T> : BGEntityReference where T : BGEntity
    {
        /// <summary>
        /// Id of T's table
        /// </summary>
        public abstract BGId TargetMetaId { get; }

        public override BGId MetaIdConstraint => TargetMetaId;
    }

    /// <summary>
    /// Base of the generated rows list reference classes (code generation add-on, "Rows list reference classes
    /// postfix"): a reference bound to the table of the generated class T
    /// </summary>
    [Serializable]
    public abstract class BGEntityListReference<T> : BGEntityListReference where T : BGEntity
    {
        /// <summary>
        /// Id of T's table
        /// </summary>
        public abstract BGId TargetMetaId { get; }

        public override BGId MetaIdConstraint => TargetMetaId;
    }
}
