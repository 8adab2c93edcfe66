/*
 * Shows a ray as a button whose text lists its origin and direction. The button opens a 300x100
 * popup with two Vector3 fields. A change to either vector stores a new Ray for the entity and
 * marks the field as last updated.
 */
using UnityEngine;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerRay : BGFieldManagerWithButtonA
    {
        protected override Vector2 PopupSize => new Vector2(300, 100);

        protected override string GetButtonText(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            // When the field supports a custom string format, that format supplies the button text
            // instead of the fixed bracket layout.
            if (field.CustomStringFormatSupported)
                return BGUtil.ToString(field, entity.Index);

            var typedField = (BGFieldRay)field;
            var ray = typedField[entity.Index];
            var origin = ray.origin;
            var direction = ray.direction;
            return BGUtil.Format("[$,$,$][$,$,$]", origin.x, origin.y, origin.z, direction.x, direction.y,
                direction.z);
        }

        protected override void PopupGui(BGEntity entity, BGField field)
        {
            var typedField = (BGFieldRay)field;

            var ray = typedField[entity.Index];
            var origin = ray.origin;
            var direction = ray.direction;

            var newOrigin = EditorGUILayout.Vector3Field("Origin", origin);
            var newDirection = EditorGUILayout.Vector3Field("Direction", direction);

            // The value is written only on a change, so the last-updated marker does not move on
            // every GUI pass. Unity's Ray constructor normalizes the direction, so the stored
            // direction comes back with unit length.
            if (origin != newOrigin || direction != newDirection)
            {
                entityContext.SetLastUpdatedFieldId(field.Id);
                typedField[entity.Index] = new Ray(newOrigin, newDirection);
            }
        }
    }
}
