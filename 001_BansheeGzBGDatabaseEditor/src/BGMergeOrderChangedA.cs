/*
 * Reorders objects in the first repository to follow their order in the second repository, with
 * subclasses supplying lookup, counting and swapping.
 */
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMergeOrderChangedA<T> : BGMergeModelA where T : BGObject, BGIndexableI
    {
        public override string SourceName
        {
            get => "";
        }

        public override int Order => 40;

        public override OperationEnum Operation => OperationEnum.OrderChanged;

        protected BGMergeOrderChangedA(BGRepo repo, BGRepo repo2) : base(repo, repo2)
        {
        }

        public override void Apply()
        {
            int count = Count2;
            // Target position in the first repository; it advances only for objects found there,
            // so missing ones leave no gap.
            int index = 0;
            for (int i = 0; i < count; i++)
            {
                T source2 = Get2(i);
                T destination = Get(source2.Id);
                if (destination == null) continue;

                int index2 = destination.Index;
                // For example, second order B,A against first A,B swaps 1 and 0 once, after which
                // A already sits at 1.
                if (index2 != index && index2 != -1) SwapObjects(index2, index);

                index++;
            }

        }

        protected abstract void SwapObjects(int index, int index2);
        protected abstract T Get(BGId id);
        protected abstract T Get2(int index);
        protected abstract int Count2 { get; }
    }
}
