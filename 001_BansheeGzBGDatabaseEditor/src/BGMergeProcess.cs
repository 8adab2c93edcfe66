/*
 * Declares the data passed to a custom merger, three repositories and the merge result, and an
 * abstract base for one merge conflict. A conflict shows three string values and keeps its choice
 * in a nullable bool: null means unresolved, false keeps the current value and true takes Value2.
 * Apply acts only for the true choice; it asks CanApply for a problem message, throws if one is
 * returned, and otherwise calls the subclass's ApplyInternal.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCustomMergerProcessContext
    {
        //source repo
        public BGRepo repo0;
        //repo that was changed
        public BGRepo repo1;
        //repo that was changed
        public BGRepo repo2;
        
        
        public BGMergeResult result;
    }
    
    public abstract class BGMergeConflictA
    {
        /// <summary>
        /// Readonly and set only by the constructor; the Source property exposes it.
        /// </summary>
        public readonly BGMergeModelA.SourceEnum source;
        public System.Action<BGMergeTableContext> Gui;
        public bool PriorityConflict;
        
        public abstract string Value0 { get; }
        public abstract string Value1 { get; }
        public abstract string Value2 { get; }
        public abstract string Object { get; }

        public abstract void ApplyInternal();

        protected BGMergeConflictA(BGMergeModelA.SourceEnum source)
        {
            this.source = source;
        }

        public BGMergeModelA.SourceEnum Source
        {
            get { return source; }
        }

        public virtual string Details
        {
            get { return ""; }
        }

        public bool? ResolvingValue
        {
            get { return resolveWithValue2; }
        }

        /// <summary>
        /// Calling again replaces an earlier choice; there is no way back to unresolved here.
        /// </summary>
        public virtual void Resolve(bool useValue2)
        {
            resolveWithValue2 = useValue2;
        }

        public virtual bool IsResolved
        {
            get { return resolveWithValue2 != null; }
        }

        /// <summary>
        /// Gives 1 for an unresolved conflict and 0 for a resolved one unless a subclass overrides
        /// it.
        /// </summary>
        public virtual int UnresolvedCount
        {
            get { return resolveWithValue2 == null ? 1 : 0; }
        }

        /// <summary>
        /// Null or empty means there is nothing blocking; any other string becomes the message of
        /// the exception thrown in Apply.
        /// </summary>
        public virtual string CanApply()
        {
            return null;
        }

        public virtual void Apply()
        {
            if (resolveWithValue2 == null || !resolveWithValue2.Value) return; //no need to change, we go with current
            var problems = CanApply();
            if (!string.IsNullOrEmpty(problems)) throw new System.Exception(problems);
            ApplyInternal();
        }

        //null - unresolved
        private bool? resolveWithValue2;
    }
}
