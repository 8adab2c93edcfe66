/*
 * Editor view that shows only an info box saying the merge succeeded.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMerge3ResultPane : BGView
    {
        public BGMerge3ResultPane()
        {
        }

        public override void Gui()
        {
            BGEditorUtility.HelpBox("MERGED SUCCESSFULLY", MessageType.Info);
        }
    }
}
