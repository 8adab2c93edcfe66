/*
 * Base for merge wizard pages, each registering itself with the wizard when constructed.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMergePageA : BGMergeWizardPage
    {
        public enum StateEnum
        {
            StartPage,
            ResultPage
        }
        protected readonly BGMergeWizard wizard;

        public abstract StateEnum Page { get; }


        protected abstract WizardButton[] MyButtons();
        protected abstract void MyGui();

        public BGMergePageA(BGMergeWizard wizard) : base(null, null)
        {
            this.wizard = wizard;

            //add to manager
            wizard.AddPage(Page, this);

            Gui = MyGui;
            Buttons = MyButtons();
        }
    }

}
