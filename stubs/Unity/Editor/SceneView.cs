// Stands in for UnityEditor.SceneView: the editor's scene views; the host draws no scene view, so there is none to repaint.
namespace UnityEditor
{
    public class SceneView : EditorWindow
    {
        /// <summary>repaints every open scene view (the host has none)</summary>
        public static void RepaintAll()
        {
        }
    }
}
