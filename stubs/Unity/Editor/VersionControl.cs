// Stands in for UnityEditor.VersionControl: the editor's version-control integration, which is not connected in the host.
namespace UnityEditor.VersionControl
{
    public static class Provider
    {
        /// <summary>No version-control plugin is active in the host.</summary>
        public static bool isActive => false;
    }
}
