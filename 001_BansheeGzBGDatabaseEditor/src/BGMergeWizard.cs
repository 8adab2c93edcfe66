/*
 * Merge wizard with a start page and a result page, keeping typed references to both. ReplacePage
 * updates the wizard's page slot and the matching field together, so they stay in step; any other
 * page key throws.
 */
using System;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeWizard:BGMergeWizard<BGMergePageA.StateEnum>
    {
        
        public BGMergePageStart PageStart;
        public BGMergePageResult PageResult;


        public BGMergeWizard(EditorWindow window) : base(window)
        {
            PageStart = new BGMergePageStart(this);
            PageResult = new BGMergePageResult(this);
        }

        public override void ReplacePage(BGMergePageA.StateEnum t, BGMergeWizardPage page)
        {
            base.ReplacePage(t, page);
            switch (t)
            {
                case BGMergePageA.StateEnum.StartPage:
                    // The cast throws if the replacement is not of the expected page type.
                    PageStart = (BGMergePageStart) page;
                    break;
                case BGMergePageA.StateEnum.ResultPage:
                    PageResult = (BGMergePageResult) page;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("t", t, null);
            }
        }
    }
}
