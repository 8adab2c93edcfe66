/*
 * Hosts the diagram graph for a diagram addon in an editor window. OpenWindow gets or creates the
 * window and calls Init. Init clears the root element, releases any previous graph, builds a new
 * graph stretched to the window and puts a background behind it. OnEnable swaps the content for a
 * red re-open message, so a window enabled without a following Init shows that notice instead of a
 * graph.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDiagramWindow : EditorWindow
    {
        public static void OpenWindow(BGAddonDiagram addon)
        {
            if (BGEditorUtility.ShowInfo(addon == null, "Can not open a graph, cause the diagram addon is null. Try to reload BGDatabase window")) return;

            var wnd = GetWindow<BGDiagramWindow>();
            wnd.Init(addon);
            wnd.Show();
        }

        private bool invalidContent = false;

        private BGDiagramGraph graph;
        private void OnEnable() { MarkWindowObsolete();}

        private void Init(BGAddonDiagram addon)
        {
            invalidContent = false;

            titleContent = new GUIContent("BGDatabase:Diagram");

            rootVisualElement.Clear();

            // Releases the previous graph before the field is overwritten by the new one.
            Release();

            graph = new BGDiagramGraph(addon);
            rootVisualElement.Add(graph);
            graph.StretchToParentSize();

            var background = new BGGraphBackground(new Color(1f, 1f, 1f, 0.1f), new Color(1f, 1f, 1f, 0.1f), new Color32(32, 32, 32, 255), 100);
            graph.Add(background);
            background.SendToBack();

            rootVisualElement.MarkDirtyRepaint();
        }

        private void Release() => graph?.Release();

        private void MarkWindowObsolete()
        {
            invalidContent = true;

            rootVisualElement.Clear();

            var label = new Label("Please, re-open this window, cause the context was lost!") {style = {color = new StyleColor(Color.red), fontSize = 22} };
            rootVisualElement.Add(label);

            rootVisualElement.MarkDirtyRepaint();


        }

    }
}
