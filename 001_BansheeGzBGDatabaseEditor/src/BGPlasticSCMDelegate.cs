/*
 * Editor view hosting a three-way merge wizard whose start page is replaced by a Plastic SCM start
 * page. ResetWizard either slides back to the start page with the reloading flag shown until the
 * slide finishes, or just clears that flag.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGPlasticSCMDelegate : BGPlasticSCMDelegateA
    {
        /// <summary>
        /// Wizard
        /// </summary>
        private readonly BGMerge3Wizard wizard;
        
        public BGPlasticSCMDelegate()
        {
            wizard = new BGMerge3Wizard(BGRepoWindow.Instance);
            wizard.ReplacePage(BGMerge3PageA.StateEnum.StartPage, new BGPlasticSCMPageStart(wizard));
        }

        public override void Gui()
        {
            wizard.Gui();
        }

        /// <summary>
        /// With animation, IsReloading stays true until the slide to the start page ends and the
        /// callback clears it; if the wizard is already on the start page, MoveTo runs the callback
        /// at once.
        /// </summary>
        public override void ResetWizard(bool showAnimation)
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
