/*
 * Calculated string field editor: the Value tab shows the text, or "[None]" for null, and for
 * non-null text a Copy button puts it on the clipboard.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerCalcString : BGFieldManagerCalcA<string>
    {
        protected override void ShowValue(string value)
        {
            if (value == null)
                EditorGUILayout.TextField("[None]", BGStyle.Editor_textField);
            else
                BGEditorUtility.Horizontal(() =>
                {
                    EditorGUILayout.TextField(value, BGStyle.Editor_textField);
                    if (BGEditorUtility.Button("Copy", 50)) BGEditorUtility.CopyToClipboard(value);
                });
        }

    }
}
