/*
 * Edits the settings for generating Flow Canvas nodes, held in
 * BGSettingsEditor.Model.CodeGenFlowCanvas, inside a scroll view. The source file and the nodes
 * category are edited through the shared BGPaneSettingsCodeGen helpers, and the generator class is
 * pinned to the Flow Canvas nodes generator.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneSettingsFlowCanvas : BGVerticalPane, BGSettingsViewI
    {
        private readonly BGScrollView.DefaultScrollView scrollView;

        public BGPaneSettingsFlowCanvas()
        {
            scrollView = new BGScrollView.DefaultScrollView(() =>
            {
                GUILayout.Space(8);

                var flowModel = BGSettingsEditor.Model.CodeGenFlowCanvas;
                BGPaneSettingsCodeGen.EditSettings("Flow Canvas nodes", flowModel, () =>
                {
                    BGPaneSettingsCodeGen.EditSourceFile(flowModel.SourceFile, s => flowModel.SourceFile = s);
                    BGSettingsEditor.TextField(new GUIContent("Nodes Category", "Nodes category for Flow Canvas nodes browser"), flowModel.UnitCategory, s => flowModel.UnitCategory = s);
                }, () =>
                {
                    // Compares first so FireChange is raised only when the stored generator name
                    // differs from the nodes generator.
                    if (String.Equals(flowModel.GeneratorClass, "BansheeGz.BGDatabase.Editor.BGFlowCanvasNodesGenerator")) return;
                    flowModel.GeneratorClass = "BansheeGz.BGDatabase.Editor.BGFlowCanvasNodesGenerator";
                    BGSettingsEditor.FireChange();
                });
            }, true, true);
            
            // The scroll view is wrapped in a view and added as this vertical pane's content.
            Add(new BGView.DefaultView(() =>
            {
                scrollView.Gui();
            }));
        }

        public int Order => 14;

        public String Name => "Flow Canvas";
    }
}
