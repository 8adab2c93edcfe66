/*
 * Field manager for Material assets, reporting only the mat extension.
 */
namespace BansheeGz.BGDatabase.Editor {
    // =========== UnityEngine.Material
    public class BGFieldManagerUnityMaterial : BGFieldManagerUnityAssetA<UnityEngine.Material> {
        public override string SupportedFileFormats => "mat";

    }
}
