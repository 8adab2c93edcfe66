using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerBool : BGFieldManagerInlinedA<bool>
    {
        protected override bool ShowEditor(bool value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        /// <summary>
        /// A toggle filling the cell; only the last column uses the closing cell style. Also used
        /// by the nullable and list editors of the same type.
        /// </summary>
        public static bool Show(bool value, BGFieldViewContext fieldContext)
        {
            return EditorGUILayout.Toggle(value, fieldContext.Last ? BGStyle.CellToggle : BGStyle.CellToggleLB, fieldContext.Options);
        }
    }
}
