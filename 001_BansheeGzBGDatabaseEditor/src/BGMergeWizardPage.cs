/*
 * One wizard page: a drawing callback, an optional row of buttons shown at the bottom, and a name
 * set by the wizard from the page's enum key. ResetPage does nothing here; the wizard calls it on
 * every page when it is reset.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeWizardPage
    {
        public System.Action Gui
        {
            get;
            protected set;
        }

        public WizardButton[] Buttons
        {
            get;
            protected set;
        }

        /// <summary>
        /// Assigned by BGMergeWizard&lt;T&gt;.AddPage or ReplacePage and returned by ToString, so
        /// it is null until then.
        /// </summary>
        public string Name;


        public BGMergeWizardPage(System.Action gui, params WizardButton[] buttons)
        {
            Gui = gui;
            Buttons = buttons;
        }


        public override string ToString()
        {
            return Name;
        }


        public virtual void ResetPage()
        {
        }

        public class WizardButton
        {
            public readonly string Name;
            public readonly Action OnClick;

            public WizardButton(string name, Action onClick)
            {
                Name = name;
                OnClick = onClick;
            }
        }
    }
}
