/*
 * Classifies one property of an object across three databases and records the outcome in a shared
 * BGMergeResult, using t0 as the reference value. Check compares the values returned by a getter.
 * Depending on which of #1 and #2 differ from #0, it adds a change, a local change or a conflict,
 * each built by its own provider. The variant with two type parameters binds the providers once to
 * functions of an enum value, so callers pass only a getter and the enum member that names the
 * property.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
        

    public abstract class BGMerger3FieldManager
    {
        /// <summary>
        /// Shared result collection that receives every change, local change and conflict produced
        /// by Check.
        /// </summary>
        protected readonly BGMergeResult result;

        protected BGMerger3FieldManager(BGMergeResult result)
        {
            this.result = result;
        }
        
        public enum ChangeCheckResultEnum : byte
        {
            NoAction,
            ChangeAdded,
            LocalChangeAdded,
            ConflictAdded,
        }

    }

    public class BGMerger3FieldManager<T> : BGMerger3FieldManager
    {
        protected readonly T t0;
        protected readonly T t1;
        protected readonly T t2;

        public BGMerger3FieldManager(BGMergeResult result, T t0, T t1, T t2)
            : base(result)
        {
            this.t0 = t0;
            this.t1 = t1;
            this.t2 = t2;
        }

        /// <summary>
        /// Values are compared with object.Equals. Worked examples: v1=5, v2=5 gives NoAction;
        /// v0=5, v1=5, v2=7 gives ChangeAdded; v0=5, v1=6, v2=5 gives LocalChangeAdded; v0=5, v1=6,
        /// v2=7 gives ConflictAdded.
        /// </summary>
        public ChangeCheckResultEnum Check(Func<T, object> getValue, Func<BGMergeModelA> changeProvider, Func<BGMergeModelA> changeLocalProvider, Func<BGMergeConflictA> conflictProvider)
        {
            //same - ignore
            var v1 = getValue(t1);
            var v2 = getValue(t2);
            if (Equals(v1, v2))
            {
                return ChangeCheckResultEnum.NoAction;
            }

            //conflict check
            var result = ChangeCheckResultEnum.NoAction;
            // With no t0 there is no reference value, so any difference between #1 and #2 is
            // recorded as a conflict.
            if (t0 != null)
            {
                var v0 = getValue(t0);
                var v0NotV1 = !Equals(v0, v1);
                var v0NotV2 = !Equals(v0, v2);
                if (v0NotV2)
                {
                    result = v0NotV1 ? ChangeCheckResultEnum.ConflictAdded : ChangeCheckResultEnum.ChangeAdded;
                }
                else if (v0NotV1)
                {
                    result = ChangeCheckResultEnum.LocalChangeAdded;
                }

            }
            else
            {
                result = ChangeCheckResultEnum.ConflictAdded;
            }


            // Only the provider for the chosen outcome is called, so models are created lazily and
            // NoAction adds nothing to the result.
            switch (result)
            {
                case ChangeCheckResultEnum.ChangeAdded:
                    this.result.Add(changeProvider());
                    break;
                case ChangeCheckResultEnum.LocalChangeAdded:
                    this.result.AddLocal(changeLocalProvider());
                    break;
                case ChangeCheckResultEnum.ConflictAdded:
                    this.result.AddConflict(conflictProvider());
                    break;
            }

            return result;

        }
    }

    /// <summary>
    /// TEnum names the property being compared, and each provider receives it to build the matching
    /// change or conflict.
    /// </summary>
    public class BGMerger3FieldManager<T, TEnum> : BGMerger3FieldManager<T> where TEnum : Enum
    {
        private readonly Func<TEnum, BGMergeModelA> changeProvider;
        private readonly Func<TEnum, BGMergeModelA> changeLocalProvider;
        private readonly Func<TEnum, BGMergeConflictA> conflictProvider;


        public BGMerger3FieldManager(BGMergeResult result, T t0, T t1, T t2, Func<TEnum, BGMergeModelA> changeProvider, Func<TEnum, BGMergeModelA> changeLocalProvider, Func<TEnum, BGMergeConflictA> conflictProvider) : base(result, t0, t1, t2)
        {
            this.changeProvider = changeProvider;
            this.changeLocalProvider = changeLocalProvider;
            this.conflictProvider = conflictProvider;
        }


        /// <summary>
        /// Wraps the enum-bound providers in closures over name and delegates to the base Check.
        /// </summary>
        public ChangeCheckResultEnum Check(Func<T, object> getValue, TEnum name)
        {
            return Check(getValue, () => changeProvider(name), () => changeLocalProvider(name), () => conflictProvider(name));
        }
    }
}
