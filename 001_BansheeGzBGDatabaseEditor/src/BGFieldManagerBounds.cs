/*
 * Shows a bounds value as a button labelled with its center and extents. The button opens a
 * 400x100 popup holding Unity's bounds editor, and changes from the popup are written back to the
 * entity's row.
 */
using UnityEditor;
using UnityEngine;

// ReSharper disable TemplateIsNotCompileTimeConstantProblem

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerBounds : BGFieldManagerWithButtonA
	{
		protected override Vector2 PopupSize
		{
			get { return new Vector2(400, 100); }
		}

		protected override string GetButtonText(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
		{
            // Fields with a custom string format use it instead of the built-in text.
            if (field.CustomStringFormatSupported)
            {
                return BGUtil.ToString(field, entity.Index);
            }

            BGFieldBounds boundsField = (BGFieldBounds) field;
			Bounds bounds = boundsField[entity.Index];
			Vector3 center = bounds.center;
			// The second triple is the extents (half the size), not the full size.
			Vector3 size = bounds.extents;
			return BGUtil.Format("[$,$,$][$,$,$]", center.x, center.y, center.z, size.x, size.y, size.z);
		}

		//show popup with Slider
		protected override void PopupGui(BGEntity entity, BGField field)
		{
			BGFieldBounds boundsField = (BGFieldBounds) field;
			Bounds bounds = boundsField[entity.Index];

			Bounds newValue = EditorGUILayout.BoundsField("Bounds", bounds);

			// Writing only on change keeps the last-updated field id from being set on every GUI
			// pass.
			if (bounds != newValue)
			{
				entityContext.SetLastUpdatedFieldId(field.Id);
				boundsField[entity.Index] = newValue;
			}
		}
	}
}
