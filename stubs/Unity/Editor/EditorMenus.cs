// Stands in for the editor's own menu items that the database's jobs rely on: File/Save Project writes the modified assets.
namespace UnityEditor
{
    internal static class EditorMenus
    {
        /// <summary>File/Save Project: assets changed in memory (prefabs, ScriptableObjects marked dirty) are written to their files</summary>
        [MenuItem("File/Save Project")]
        private static void SaveProject()
        {
            AssetDatabase.SaveAssets();
        }
    }
}
