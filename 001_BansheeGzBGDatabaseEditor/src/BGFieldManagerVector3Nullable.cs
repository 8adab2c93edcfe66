/*
 * Nullable Vector3 manager that reuses the plain Vector3 field's editor for its values.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerVector3Nullable : BGFieldManagerNullableA<Vector3>
	{
		protected override Vector3 Edit(Vector3 value, BGFieldViewContext fieldContext)
		{
			return BGFieldManagerVector3.Show(value, fieldContext);
		}
	}
}
