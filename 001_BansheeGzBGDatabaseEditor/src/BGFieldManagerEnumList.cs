using BansheeGz.BGDatabase;
#if UNITY_EDITOR

using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerEnumList : BGFieldManagerEnumListA<int>
    {
    }
}
#endif
