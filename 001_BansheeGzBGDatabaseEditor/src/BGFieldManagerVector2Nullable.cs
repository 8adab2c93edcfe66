/*
 * Nullable Vector2 manager that reuses the plain Vector2 field's editor for its values.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerVector2Nullable : BGFieldManagerNullableA<Vector2>
	{
		protected override Vector2 Edit(Vector2 value, BGFieldViewContext fieldContext)
		{
			return BGFieldManagerVector2.Show(value, fieldContext);
		}
	}
}
