/*
 * Shows a Rect as a button labelled [x,y][width,height] and edits it in a 300x100 popup with one
 * RectField. The value is written back only when the popup returns a different rect. In that case
 * the field is also marked as last updated.
 */
using UnityEngine;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerRect : BGFieldManagerWithButtonA
    {
        protected override Vector2 PopupSize => new Vector2(300, 100);

        protected override string GetButtonText(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            // When the field supports a custom string format, that format replaces the bracket
            // label.
            if (field.CustomStringFormatSupported)
                return BGUtil.ToString(field, entity.Index);

            var typedField = (BGFieldRect)field;
            var rect = typedField[entity.Index];
            return BGUtil.Format("[$,$][$,$]", rect.x, rect.y, rect.width, rect.height);
        }

        protected override void PopupGui(BGEntity entity, BGField field)
        {
            var typedField = (BGFieldRect)field;

            var rect = typedField[entity.Index];
            var newRect = EditorGUILayout.RectField("Rect", rect);

            if (rect != newRect)
            {
                entityContext.SetLastUpdatedFieldId(field.Id);
                typedField[entity.Index] = newRect;
            }
        }
    }
}
