/*
 * Editor view that hosts a BGMerge3Wizard bound to the repo window instance and forwards Gui to
 * it. ResetWizard(true) sets IsReloading and moves to StartPage, passing the private reset as a
 * callback that clears IsReloading and resets the wizard.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMerge3Pane : BGView
    {
        public readonly BGMerge3Wizard wizard;

        public BGMerge3Pane()
        {
            wizard = new BGMerge3Wizard(BGRepoWindow.Instance);
        }

        public override void Gui()
        {
            wizard.Gui();
        }

        public void ResetWizard(bool showAnimation)
        {
            if (showAnimation)
            {
                wizard.IsReloading = true;
                wizard.MoveTo(BGMerge3PageA.StateEnum.StartPage, ResetWizard, false);
            }
            else ResetWizard();
        }

        private void ResetWizard()
        {
            wizard.IsReloading = false;
            wizard.ResetWizard();
        }
    }
}
