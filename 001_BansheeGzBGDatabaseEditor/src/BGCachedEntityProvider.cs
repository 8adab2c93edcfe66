/*
 * Caches the list a delegate returns and calls the delegate again only after RefreshRequested is
 * set; the constructor sets it, so the first Provide fills the cache. Provide refills the same
 * list instance, so holders of Result see the new contents.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCachedEntityProvider
    {
        private readonly Func<List<BGEntity>> providerDelegate;
        private readonly List<BGEntity> result = new List<BGEntity>();
        private bool refreshRequested;
        public List<BGEntity> Result => result;

        public bool RefreshRequested
        {
            // The getter is private, so outside code can request a refresh but cannot read the
            // flag.
            private get => refreshRequested;
            set => refreshRequested = value;
        }

        public bool SortFieldValueChanged { get; set; }

        public BGCachedEntityProvider(Func<List<BGEntity>> providerDelegate)
        {
            this.providerDelegate = providerDelegate;
            RefreshRequested = true;
        }


        public List<BGEntity> Provide()
        {
            if (!RefreshRequested)
                return result;

            result.Clear();
            var list = providerDelegate();

            // A null list from the delegate leaves the cache empty.
            if (list != null) result.AddRange(list);
            RefreshRequested = false;
            SortFieldValueChanged = false;

            return result;
        }
    }
}
