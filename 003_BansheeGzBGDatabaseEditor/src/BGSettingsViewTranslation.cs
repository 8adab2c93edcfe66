/*
 * Settings tab "Translation" that shows an error box when the localization addon is missing;
 * otherwise it draws each translation service's name and settings in its own pane.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSettingsViewTranslation : BGSettingsViewA
    {
        public override string Name => "Translation";
        public override int Order => 1000;


        public override void Gui()
        {
  
            if (BGRepo.I.Addons.Get<BGAddonLocalization>() == null)
            {
                BGEditorUtility.HelpBox("Localization addon is not enabled", MessageType.Error);
                return;
            }



            foreach (var service in BGTranslationServiceA.TranslationServices)
                BGEditorUtility.Vertical(BGStyle.Pane, () =>
                {
                    BGEditorUtility.Label(service.Name);
                    service.SettingsViewGui();
                });
        }
    }
}
