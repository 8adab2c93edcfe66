/*
 * Base for the three-way merge wizard's pages. Its constructor calls the abstract Page, MyGui and
 * MyButtons, so overrides run before the subclass constructor body, then registers the page under
 * its StateEnum value.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using UnityEngine.Serialization;

namespace BansheeGz.BGDatabase.Editor
{
	#region Wizard page with change capabilities


	public abstract class BGMerge3PageA : BGMergeWizardPage
	{
		protected readonly BGMerge3Wizard wizard;

		public BGMerge3PageA(BGMerge3Wizard wizard) : base(null, null)
		{
			this.wizard = wizard;
			wizard.AddPage(Page, this);

			Gui = MyGui;
			Buttons = MyButtons();
		}

		public abstract StateEnum Page { get; }
		protected abstract WizardButton[] MyButtons();
		protected abstract void MyGui();

		public enum StateEnum
		{
			StartPage,
			PriorityConflictsPage,
			AutoChangesPage,
			ConflictsPage,
			ResultPage
		}
	}


	#endregion
}
