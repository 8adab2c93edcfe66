/*
 * Inline cell editor for double values: ShowEditor passes the value to the static Show, which
 * draws a double field with the cell style and layout options from the view context.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerDouble : BGFieldManagerInlinedA<double>
    {
        protected override double ShowEditor(double value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        public static double Show(double value, BGFieldViewContext fieldContext)
        {
            return EditorGUILayout.DoubleField(value, GetStyle(fieldContext), fieldContext.Options);
        }
    }
}
