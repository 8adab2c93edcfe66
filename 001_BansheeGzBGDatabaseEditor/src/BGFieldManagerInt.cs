/*
 * Inline cell editor for int values: the static Show draws an int field with the style and layout
 * options that the view context gives.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerInt : BGFieldManagerInlinedA<int>
    {
        protected override int ShowEditor(int value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        public static int Show(int value, BGFieldViewContext fieldContext)
        {
            return EditorGUILayout.IntField(value, GetStyle(fieldContext), fieldContext.Options);
        }
    }
}
