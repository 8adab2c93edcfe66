/*
 * Nullable Vector4 manager that reuses the plain Vector4 field's editor for its values.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerVector4Nullable : BGFieldManagerNullableA<Vector4>
	{
		protected override Vector4 Edit(Vector4 value, BGFieldViewContext fieldContext)
		{
			return BGFieldManagerVector4.Show(value, fieldContext);
		}
	}
}
