// Stands in for UnityEditor.SceneAsset and UnityEditor.DefaultAsset: the asset objects of a .unity file, of a folder or of a file of no known kind.
using UnityEngine;

namespace UnityEditor
{
    /// <summary>The asset of a scene file (.unity).</summary>
    public class SceneAsset : Object
    {
    }

    /// <summary>The asset of a folder, or of a file no importer knows.</summary>
    public class DefaultAsset : Object
    {
    }
}
