/*
 * Nullable Quaternion manager that reuses the plain Quaternion field's editor for its values.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerQuaternionNullable : BGFieldManagerNullableA<Quaternion>
	{
		protected override Quaternion Edit(Quaternion value, BGFieldViewContext fieldContext)
		{
			return BGFieldManagerQuaternion.Show(value, fieldContext);
		}
	}
}
