/*
 * Settings pane for the localization addon. It shows a description, asks for confirmation before
 * disabling, and while enabled shows where locales are managed plus a button opening a page about
 * data binders on mobile platforms.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneLocalization : BGAddonPane<BGAddonLocalization>
    {
        protected override string Description => "Addon adds support for localizable data";
        protected override string HelpUrl => "http://www.bansheegz.com/BGLocalization/";

        /// <summary>
        /// Returns false, keeping the addon enabled, when the user declines the warning that all
        /// localization data will be removed.
        /// </summary>
        protected override bool Disable()
        {
            if (!BGEditorUtility.Confirm(
                "Disabling this addon will remove ALL localization related data!! Are you sure???")) return false;

            return true;
        }

        protected override void GuiEnabled(BGAddonLocalization addon)
        {
            BGEditorUtility.HelpBox("You can manage your locales at Database->Localization", MessageType.Info);

            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("If you use data binders and target Mobile OS (Android/IOS), please, read ");
                var show = BGEditorUtility.Button("this", 80);
                // FlexibleSpace pushes the label and button to the left of the row.
                GUILayout.FlexibleSpace();

                if (show)
                {
                    Application.OpenURL(
                        "www.bansheegz.com/BGDatabase/DataBinding/index.html#codeStripping");
                }
            });
        }
    }
}
