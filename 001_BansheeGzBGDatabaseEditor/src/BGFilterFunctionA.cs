using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Functions that is used for filter.
    /// filter contains 1 or more functions
    /// each function could be nested in a function group (all functions united by OR or AND operations)
    /// </summary>
    public abstract class BGFilterFunctionA : BGObjectWithNameI
    {
        /// <summary>
        /// parent container 
        /// </summary>
        [System.NonSerialized]  public BGFilterFunctionGroup Parent;
        /// <summary>
        /// A new id is made per instance and is not serialized, so it changes on each load.
        /// </summary>
        private readonly BGId id;

        protected BGFilterFunctionA()
        {
            id = BGId.NewId;
        }

        public BGId Id => id;

        /// <summary>
        /// return root function that contanins table id ( i.e. which table (meta id) we are filtering)
        /// </summary>
        public BGFilterFunctionRoot Root => this is BGFilterFunctionRoot ? (BGFilterFunctionRoot) this : Parent.Root;

        /// <summary>
        /// is there an error with this function
        /// </summary>
        public abstract string Error { get; }

        /// <summary>
        /// nice name
        /// </summary>
        public abstract string Name { get; }
    }

}
