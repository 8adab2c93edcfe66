/*
 * Editor pane hosting a three-way merge wizard that starts at a Plastic SCM start page, with the
 * same reset behaviour as BGPlasticSCMDelegate. When the WIP flag is set, an info notice is drawn
 * instead of the wizard.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPlasticSCMPane : BGView
    {
        /// <summary>
        /// Wizard
        /// </summary>
        private readonly BGMerge3Wizard wizard;

        public BGPlasticSCMPane()
        {
            wizard = new BGMerge3Wizard(BGRepoWindow.Instance);
            wizard.ReplacePage(BGMerge3PageA.StateEnum.StartPage, new BGPlasticSCMPageStart(wizard));
        }

        private bool WIP = false;
        
        public override void Gui()
        {
            if (WIP)
            {
                BGEditorUtility.HelpBox("This is a WIP", MessageType.Info);
            }
            else
            {
                wizard.Gui();
            }
        }

        
        /// <summary>
        /// IsReloading is set before MoveTo, so the flag is on even if the move finishes at once.
        /// The private overload clears it when the slide, or the immediate callback, completes.
        /// </summary>
        public void ResetWizard(bool showAnimation)
        {
            if (showAnimation)
            {
                wizard.IsReloading = true;
                wizard.MoveTo(BGMerge3PageA.StateEnum.StartPage, ResetWizard);
            }
            else ResetWizard();
        }

        private void ResetWizard()
        {
            wizard.IsReloading = false;
        }
    }

}
