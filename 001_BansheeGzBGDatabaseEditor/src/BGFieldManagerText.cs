using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Editor for long text fields: the cell shows the first line as a button, which opens a popup
    /// with a text area for the whole value.
    /// </summary>
    public class BGFieldManagerText : BGFieldManagerWithButtonA
    {
        /// <summary>
        /// Longest text shown on the cell button; the rest is cut off.
        /// </summary>
        private const int MaxButtonTextLength = 100;

        private Vector2 scrollPos;

        protected override Vector2 PopupSize => new Vector2(600, 400);

        protected override string GetButtonText(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var value = field.GetValue(entity.Index) as string;
            if (string.IsNullOrEmpty(value)) return "";

            // Only the first line is shown, e.g. "line1\nline2" shows "line1...".
            var text = value;
            var lineEnd = text.IndexOfAny(new[] {'\r', '\n'});
            if (lineEnd >= 0) text = text.Substring(0, lineEnd);
            if (text.Length > MaxButtonTextLength) text = text.Substring(0, MaxButtonTextLength);
            return text.Length == value.Length ? text : text + "...";
        }

        protected override bool HasValue(BGField field, BGEntity entity)
        {
            return !string.IsNullOrEmpty(field.GetValue(entity.Index) as string);
        }

        protected override void PopupGui(BGEntity entity, BGField field)
        {
            // Reads and writes the row's value each frame, so the popup follows changes made
            // elsewhere.
            BGTextAreaFieldEditor.Gui(entityContext, entity, (BGField<string>) field, ref scrollPos);
        }
    }
}
