/*
 * Shows a 2D ray as a button that lists origin and direction, for example [1,2][0,1]. The button
 * opens a 300x100 popup with two Vector2 fields. Editing either vector stores a new Ray2D for the
 * entity and marks the field as last updated.
 */
using UnityEngine;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerRay2d : BGFieldManagerWithButtonA
    {
        protected override Vector2 PopupSize => new Vector2(300, 100);

        protected override string GetButtonText(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            // Fields that support a custom string format use it for the button label.
            if (field.CustomStringFormatSupported)
                return BGUtil.ToString(field, entity.Index);

            var typedField = (BGFieldRay2d)field;
            var ray = typedField[entity.Index];
            var origin = ray.origin;
            var direction = ray.direction;
            return BGUtil.Format("[$,$][$,$]", origin.x, origin.y, direction.x, direction.y);
        }

        protected override void PopupGui(BGEntity entity, BGField field)
        {
            var typedField = (BGFieldRay2d)field;

            var ray = typedField[entity.Index];
            var origin = ray.origin;
            var direction = ray.direction;

            var newOrigin = EditorGUILayout.Vector2Field("Origin", origin);
            var newDirection = EditorGUILayout.Vector2Field("Direction", direction);

            // The row is stored only on a change, so it is not rewritten on every GUI pass. Ray2D
            // normalizes the direction it is given.
            if (origin != newOrigin || direction != newDirection)
            {
                entityContext.SetLastUpdatedFieldId(field.Id);
                typedField[entity.Index] = new Ray2D(newOrigin, newDirection);
            }
        }
    }
}
