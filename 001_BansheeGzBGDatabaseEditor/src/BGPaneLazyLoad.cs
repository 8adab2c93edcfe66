/*
 * Settings pane for the lazy-load addon, shown with its description and help link by the shared
 * addon pane. When the addon is enabled, the pane shows toggles for disconnecting entities and for
 * enabling in builds, and each toggle writes straight to the addon. If the addon's repo has the
 * localization addon, the pane shows only a notice instead.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneLazyLoad : BGAddonPane<BGAddonLazyLoad>
    {

        protected override string Description => "Lazyload addon deters table content loading (rows, fields, keys, indexes) unless it's queried";
        
        protected override string HelpUrl => "http://www.database-docs.example/BGDatabase/Addons/LazyLoad/";
        protected override void GuiEnabled(BGAddonLazyLoad addon)
        {
            // The early return hides both toggles, so their stored values are left as they are.
            if (BGLocalizationUglyHacks.HasLocalizationAddon(addon.Repo))
            {
                GUILayout.Label("Lazyload addon is temporarily disabled for localization addon users!", BGStyle.Attention);
                return;
            }

            BGEditorUtility.Toggle("Disconnect Entities", addon.DisconnectEntity, b => addon.DisconnectEntity = b);
            BGEditorUtility.HelpBox("'Disconnect Entities' means, that while the rows for BGEntityGo objects in the scene are not loaded, no error checks are performed for them, cause error checks trigger loading. Errors icons are shown in the Hierarchy view next to the GameObject name.", MessageType.Info);
            BGEditorUtility.Toggle("Enable In Build (not recommended)", addon.EnabledForPlayMode, b => addon.EnabledForPlayMode = b);
            BGEditorUtility.HelpBox("'Enable In Build' means, that lazy-loading will also work in the build. This is not recommended", MessageType.Info);
            
        }

    }
}
