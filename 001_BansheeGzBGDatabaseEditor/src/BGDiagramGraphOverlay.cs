/*
 * An IMGUI strip drawn over the diagram with a right-aligned settings button. The button opens a
 * popup whose "Show minimap" toggle adds or removes the graph's minimap.
 */
using BansheeGz.BGDatabase.Editor;
using UnityEngine;
using UnityEngine.UIElements;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDiagramGraphOverlay : IMGUIContainer
    {
        private readonly BGDiagramGraph graph;
        private readonly BGDiagramWindow diagramWindow;
        /// <summary>
        /// The toggle state lives only here and starts false, matching a graph that begins without
        /// a minimap.
        /// </summary>
        private bool showMiniMap;

        public BGDiagramGraphOverlay(BGDiagramGraph graph)
        {
            this.graph = graph;
            onGUIHandler = OnGUIHandler;
        }


        private void OnGUIHandler()
        {
            BGEditorUtility.Horizontal(() =>
            {
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("", BGStyle.Settings))
                {
                    BGPopup.Popup("Diagram Settings",300,200,popup =>
                    {
                        // The callback both stores the new state and applies it. AddMiniMap and
                        // RemoveMiniMap do nothing if the graph is already in that state.
                        BGEditorUtility.Toggle("Show minimap",showMiniMap,b =>
                        {
                            showMiniMap = b;
                            if (showMiniMap)
                            {
                                graph.AddMiniMap();
                            }
                            else
                            {
                                graph.RemoveMiniMap();
                            }

                        });
                    });
                }
                
            });
        }
    }
}
