using System;

namespace BansheeGz.BGDatabase
{
    public partial class BGRepo
    {
        // One-parameter forms, so the methods convert to Action<Action<T>> (method groups passed to the merge's Iterate helpers).

        public void ForEachMeta(Action<BGMetaEntity> action) => ForEachMeta(action, null);

        public void ForEachView(Action<BGMetaView> action) => ForEachView(action, null);
    }
}
