using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A search condition on an index (the generated classes' and units' index search methods take one)
    /// </summary>
    public interface BGIndexOperatorI
    {
        /// <summary>
        /// Rows of the index's table that meet the condition, in value order
        /// </summary>
        List<BGEntity> Find(BGIndex index);
    }

    /// <summary>
    /// A condition on a range of values of type T of the indexed field
    /// </summary>
    public abstract class BGIndexOperatorRange<T> : BGIndexOperatorI
    {
        public abstract List<BGEntity> Find(BGIndex index);
    }

    /// <summary>
    /// Values between From and To; each bound is included or not as its flag says (a null bound is no bound)
    /// </summary>
    public class BGIndexOperatorBetween<T> : BGIndexOperatorRange<T>
    {
        public readonly T From;
        public readonly T To;
        public readonly bool FromInclusive;
        public readonly bool ToInclusive;

        public BGIndexOperatorBetween(T from, T to, bool fromInclusive = true, bool toInclusive = true)
        {
            From = from;
            To = to;
            FromInclusive = fromInclusive;
            ToInclusive = toInclusive;
        }

        public override List<BGEntity> Find(BGIndex index)
        {
            var result = index.FindEntities(From as IComparable, To as IComparable);
            if (!FromInclusive && From != null) result.RemoveAll(entity => Equals(index.Field.GetValue(entity.Index), From));
            if (!ToInclusive && To != null) result.RemoveAll(entity => Equals(index.Field.GetValue(entity.Index), To));
            return result;
        }
    }
}
