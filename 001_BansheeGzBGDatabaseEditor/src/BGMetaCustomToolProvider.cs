using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Implement this class to add custom tools to meta “gear” command UI 
    /// </summary>
    public abstract class BGMetaCustomToolProvider
    {
        #region  Fields
        /// <summary>
        /// Built once, on first access. Subtypes appearing later are not picked up.
        /// </summary>
        private static List<BGMetaCustomToolProvider> allProviders;

        #endregion

        #region ================== Static methods

        /// <summary>
        /// All found providers, created on first access
        /// </summary>
        public static List<BGMetaCustomToolProvider> Providers
        {
            get
            {
                if (allProviders != null) return allProviders;

                allProviders = new List<BGMetaCustomToolProvider>();
                // Every subtype found is instantiated once and shared by all metas.
                var list = BGUtil.GetAllSubTypes(typeof(BGMetaCustomToolProvider), null);
                foreach (var t in list)
                {
                    // A provider that fails to construct is skipped silently. The remaining
                    // providers still load.
                    try
                    {
                        var provider = BGUtil.Create<BGMetaCustomToolProvider>(t, true);
                        allProviders.Add(provider);
                    }
                    catch
                    {
                    }
                }

                return allProviders;
            }
        }


        #endregion

        #region ================== Instance methods :)
        protected BGMetaCustomToolProvider()
        {
        }

        /// <summary>
        /// Provide tools for given meta
        /// </summary>
        public abstract BGMetaCustomTool[] GetTools(BGMetaEntity meta);
        #endregion
    }
}
