/*
 * Edits a BGId as a text box: the id is shown as text, and typed text replaces the value only when
 * it differs from the shown text and the BGId constructor accepts it.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    //Builtin editor
    public class BGFieldManagerId : BGFieldManagerInlinedA<BGId>
    {

        protected override BGId ShowEditor(BGId value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        public static BGId Show(BGId value, BGFieldViewContext fieldContext)
        {
            var old = value.ToString();
            var current = EditorGUILayout.TextField(old, GetStyle(fieldContext), fieldContext.Options);
            // If the BGId constructor throws on the typed text, the exception is swallowed and the
            // previous id is returned unchanged.
            try
            {
                if(current != old)  value = new BGId(current);
            }
            catch
            {
                //IGNORED
            }
            return value;
        }
    }
}
