/*
 * Calculated list field editor showing the list as one line of text, both in the cell and in the
 * Value tab.
 */
using System.Collections;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerCalcList : BGFieldManagerCalcA<IList>
    {
        /// <summary>
        /// Joins items with "|" and prints null items as "[null]"; a null or empty list gives
        /// "[None]". Example: {1, null, "a"} gives "1|[null]|a".
        /// </summary>
        protected override string GetValueText(IList calculatedValue)
        {
            if (calculatedValue == null || calculatedValue.Count == 0) return "[None]";
            var result = "";
            foreach (var o in calculatedValue)
            {
                if (result.Length != 0) result += "|";
                result += o == null ? "[null]" : "" + o;
            }

            return result;
        }

        protected override void ShowValue(IList value)
        {
            EditorGUILayout.TextField(GetValueText(value), BGStyle.Editor_textField);
        }
    }
}
