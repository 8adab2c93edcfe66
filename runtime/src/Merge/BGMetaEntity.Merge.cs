using System;

namespace BansheeGz.BGDatabase
{
    public abstract partial class BGMetaEntity
    {
        // One-parameter forms, so the methods convert to Action<Action<T>> (method groups passed to the merge's Iterate helpers).

        public void ForEachField(Action<BGField> action) => ForEachField(action, null);

        public void ForEachKey(Action<BGKey> action) => ForEachKey(action, null);

        public void ForEachIndex(Action<BGIndex> action) => ForEachIndex(action, null);
    }
}
