/*
 * Generic multi-page wizard view keyed by an enum T whose values index a page array. Pages are
 * registered with AddPage, and MoveTo switches pages, normally through an animated slide. Which
 * page goes in the left pane and which in the right depends on whether the target comes before or
 * after the current page. Gui draws either the running transition or the current page with its
 * buttons, and runs the finish callback once the slide ends. The transition field is static, so
 * only one slide runs at a time across all wizards.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeWizard<T> : BGView where T : Enum
    {
        /// <summary>
        /// Shared by every wizard of every T; starting a move in one wizard replaces a slide in
        /// progress in another.
        /// </summary>
        private static BGWizardTransition transition;

        public bool IsReloading
        {
            get => isReloading;
            set => isReloading = value;
        }

        public EditorWindow Window => window;

        public T CurrentPage => currentPage;

        private readonly EditorWindow window;

        /// <summary>
        /// One slot per enum value, indexed by the value's numeric form; values outside 0..n-1
        /// would index out of range. For example, an enum {StartPage, ResultPage} gives two slots,
        /// 0 and 1.
        /// </summary>
        private readonly BGMergeWizardPage[] pages = new BGMergeWizardPage[Enum.GetValues(typeof(T)).Length];
        private T currentPage;
        private bool isReloading;


        public BGMergeWizard(EditorWindow window)
        {
            this.window = window;
        }


        public void AddPage(T t, BGMergeWizardPage page)
        {
            var i = FromEnum(t);
            pages[i] = page;
            page.Name = Enum.GetName(typeof(T), t);
        }

        public virtual void ReplacePage(T t, BGMergeWizardPage page)
        {
            var i = FromEnum(t);
            pages[i] = page;
            page.Name = Enum.GetName(typeof(T), t);
        }

        public override void Gui()
        {
            if (transition != null)
            {
                transition.Gui();
                // Cleanup waits for a repaint after the slide ends. The finish callback runs, the
                // transition is dropped, and ExitGui ends the current GUI pass.
                if (transition.Ended && BGEditorUtility.EventIsRepaint)
                {
                    transition.OnFinished?.Invoke();
                    transition = null;
                    BGEditorUtility.ExitGui();
                }
            }
            else ShowPageWithButtons(CurrentPageObject);
        }

        private void ShowPageWithButtons(BGMergeWizardPage page)
        {
            BGEditorUtility.Vertical(BGStyle.SplitterPaneRight, () =>
            {
                page.Gui();
                // Pages without buttons draw only their content; otherwise flexible space pushes
                // the button row to the bottom.
                if (page.Buttons is null || page.Buttons.Length == 0) return;
                GUILayout.FlexibleSpace();
                BGEditorUtility.Horizontal(() =>
                {
                    foreach (var wizardButton in page.Buttons)
                        BGLandingPage.Button(wizardButton.Name, wizardButton.OnClick);
                });
            });
        }

        /// <summary>
        /// With skipTransition, the page switches at once, any running slide is cancelled, and
        /// onFinish runs immediately. Otherwise, moving to the current page just runs onFinish,
        /// while a real move sets currentPage right away and defers onFinish to the end of the
        /// slide. E.g. going from index 1 to index 0 is toLeft, so the target draws in the first
        /// pane and the old page in the second.
        /// </summary>
        public void MoveTo(T targetPage, Action onFinish = null, bool skipTransition = false)
        {
            if (skipTransition)
            {
                transition = null;
                currentPage = targetPage;
                onFinish?.Invoke();
            }
            else
            {
                if (!Equals(currentPage, targetPage))
                {
                    var from = CurrentPageObject;
                    var to = GetPage(targetPage);
                    var toLeft = FromEnum(currentPage) > FromEnum(targetPage);
                    Action gui1, gui2;
                    if (toLeft)
                    {
                        gui1 = to.Gui;
                        gui2 = from.Gui;
                    }
                    else
                    {
                        gui1 = from.Gui;
                        gui2 = to.Gui;
                    }

                    transition = new BGWizardTransition(gui1, gui2, toLeft, () => window.position.width, window)
                    {
                        OnFinished = onFinish
                    };

                    // currentPage changes before the animation ends, so CurrentPage already
                    // reports the target during the slide.
                    currentPage = targetPage;
                }
                else onFinish?.Invoke();
            }
        }

        public bool ShowReloading()
        {
            if (!isReloading) return false;
            BGEditorUtility.Label("Database is reloaded..");
            return true;
        }

        public void ResetWizard()
        {
            // Every slot must hold a page, because ResetPage is called on each entry and an empty
            // slot would throw.
            foreach (var page in pages) page.ResetPage();
        }

        private BGMergeWizardPage CurrentPageObject => GetPage(currentPage);

        private BGMergeWizardPage GetPage(T pageEnum)
        {
            var i = FromEnum(pageEnum);
            return pages[i];
        }

        /// <summary>
        /// Returns the enum's underlying numeric value, which is used directly as the array index.
        /// </summary>
        private static int FromEnum(T pageEnum)
        {
            return Convert.ToInt32(pageEnum);
        }
    }
}
