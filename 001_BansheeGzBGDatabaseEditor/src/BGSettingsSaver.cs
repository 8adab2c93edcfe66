/*
 * Autosaver for editor settings whose delay and on/off switch come from BGEditorPrefs; Attach
 * subscribes SaveRequest to BGSettingsEditor.OnChange.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSettingsSaver : BGSaverA
    {

        public BGSettingsSaver(Action refresh) : base(refresh)
        {
        }


        protected override float Delay
        {
            get { return BGEditorPrefs.SettingsAutosaveDelay; }
        }

        public override bool Autosave
        {
            get { return BGEditorPrefs.SettingsAutosave; }
        }

        public void Attach()
        {
            BGSettingsEditor.OnChange += SaveRequest;
        }

        public void Detach()
        {
            BGSettingsEditor.OnChange -= SaveRequest;
            // Flushes a pending save so detaching does not lose it.
            if (SaveInProgress) ForceSave();
        }


        public override void Save()
        {
            // Clears pending state first, then writes the settings.
            base.Save();
            BGSettingsEditor.Save();
        }
    }
}
