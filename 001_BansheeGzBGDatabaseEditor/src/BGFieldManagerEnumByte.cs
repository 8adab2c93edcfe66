using System;
using BansheeGz.BGDatabase;
#if UNITY_EDITOR
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerEnumByte : BGFieldManagerEnumAbstract<byte>
    {
        protected override void NewField(BGMetaEntity meta, string name, Type enumType)
        {
            new BGFieldEnumByte(meta, name, enumType);
        }
    }
}
#endif
