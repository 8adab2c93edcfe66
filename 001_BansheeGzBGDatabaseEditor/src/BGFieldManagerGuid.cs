using System;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerGuid : BGFieldManagerInlinedA<Guid>
    {
        protected override Guid ShowEditor(Guid value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        /// <summary>
        /// The guid is edited as text and applied on Enter or focus loss, so a half-typed guid is
        /// not thrown away on every keystroke. Empty text means Guid.Empty; text that is not a guid
        /// keeps the old value.
        /// </summary>
        public static Guid Show(Guid value, BGFieldViewContext fieldContext)
        {
            var text = value == Guid.Empty ? "" : value.ToString();
            var newText = EditorGUILayout.DelayedTextField(text, GetStyle(fieldContext), fieldContext.Options);
            if (string.Equals(text, newText)) return value;
            if (string.IsNullOrWhiteSpace(newText)) return Guid.Empty;
            return Guid.TryParse(newText.Trim(), out var parsed) ? parsed : value;
        }
    }
}
