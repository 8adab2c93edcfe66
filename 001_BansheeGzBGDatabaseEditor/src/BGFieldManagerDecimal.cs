using System.Globalization;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerDecimal : BGFieldManagerInlinedA<decimal>
    {
        /// <summary>
        /// The engine has no decimal field, so the value is edited as invariant text; text that
        /// does not parse keeps the old value.
        /// </summary>
        protected override decimal ShowEditor(decimal value, BGFieldViewContext fieldContext)
        {
            var text = EditorGUILayout.DelayedTextField(value.ToString(CultureInfo.InvariantCulture), GetStyle(fieldContext), fieldContext.Options);
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var result) ? result : value;
        }
    }
}
