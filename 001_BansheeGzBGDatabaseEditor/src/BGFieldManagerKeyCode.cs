/*
 * Edits KeyCode fields through the shared enum editor base class.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerKeyCode : BGFieldManagerEnumA<KeyCode>
    { }
}
