/*
 * Field manager for GameObject asset fields that reports prefab as its only supported file format.
 */
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor{
    public class BGFieldManagerUnityPrefab : BGFieldManagerUnityAssetA<GameObject>{
        public override string SupportedFileFormats => "prefab";
    }
}
