/*
 * Handles enum fields stored as short, and NewField constructs a BGFieldEnumShort from meta, name
 * and enum type.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerEnumShort : BGFieldManagerEnumAbstract<short> {
        protected override void NewField(BGMetaEntity meta, string name, Type enumType) {
            new BGFieldEnumShort(meta, name, enumType);
        }
    }
}
