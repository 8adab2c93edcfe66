/*
 * Picks the single renderer used for meta list rows; the static constructor runs Init once. A user
 * implementation of BGMetaListItemRendererI takes precedence, and the built-in coloring decorator
 * is excluded from the search. Finding more than one implementation logs a message and leaves no
 * renderer. When none is found, the coloring decorator is used only if the coloring settings load
 * as enabled.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    internal class BGMetaListItemRendererProvider
    {
        static BGMetaListItemRendererProvider()
        {
            Init();
        }

        private static BGMetaListItemRendererI renderer;

        public static void Init()
        {
            var allSubTypes = BGUtil.GetAllImplementations(typeof(BGMetaListItemRendererI),
                type => type != typeof(BGMetaListItemColoringDecorator));

            if (allSubTypes.Count != 0)
            {
                if (allSubTypes.Count > 1)
                {
                    Debug.Log(
                        @"Multiple implementations of " + nameof(BGMetaListItemRendererI) +
                        " interface found. Only one implementation per project is allowed.");
                    return;
                }

                try
                {
                    // Activator needs a public parameterless constructor. If creation throws, the
                    // exception is logged and the renderer stays null.
                    renderer = (BGMetaListItemRendererI) Activator.CreateInstance(allSubTypes[0]);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            else
            {
                BGColoringSettings.TryToLoad();
                if (BGColoringSettings.Enabled)
                {
                    renderer = new BGMetaListItemColoringDecorator();
                }
            }
        }

        /// <summary>
        /// Actual list item renderer
        /// </summary>
        public static BGMetaListItemRendererI Renderer => renderer;
    }
}
