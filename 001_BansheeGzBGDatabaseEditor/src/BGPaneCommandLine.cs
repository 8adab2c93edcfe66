/*
 * Settings pane for typing commands, running them through BGCommandLine and showing the collected
 * output. Run gathers each line the command line reports and stores it with an ok or error flag,
 * which the result header shows in green or red. An exception is logged, and its message is added
 * after any output already gathered. "Run file" reads a script's text and runs it, putting "Run"
 * and the path into the command box.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneCommandLine : BGSettingsViewA
    {
        private string command;
        private string result;
        private bool isError;

        public override int Order => 100;

        public override string Name => "CommandLine";


        public override void Gui()
        {
            BGEditorUtility.HelpBox("This is an experimental feature currently under development", MessageType.Warning);
            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Vertical(() =>
                {
                    BGEditorUtility.Label("Commands (Press 'Save Repo' to commit, press 'Reload' to revert):");
                    command = EditorGUILayout.TextArea(command, BGStyle.Editor_textArea, GUILayout.ExpandWidth(true),
                        GUILayout.ExpandHeight(true));
                    BGEditorUtility.Horizontal(() =>
                    {
                        // Rich text is turned on so the color tags in the label take effect.
                        GUILayout.Label("Result (" + (isError ? "<color=#e22626>error</color>" : "<color=#12a81a>ok</color>")+"):",new GUIStyle(EditorStyles.label){richText = true});
                        if (!string.IsNullOrEmpty(result) &&
                            GUILayout.Button("Clear", EditorStyles.miniButton, GUILayout.Width(80))) SetResult("", false);
                        GUILayout.FlexibleSpace();
                    });

                    EditorGUILayout.TextArea(result, BGStyle.Editor_textArea, GUILayout.ExpandWidth(true),
                        GUILayout.Height(80));
                }, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
                BGEditorUtility.Vertical(() =>
                {
                    if (BGEditorUtility.Button(new GUIContent("Run", "Run commands, entered in the text field"), 100))
                        Run(command);
                    if (BGEditorUtility.Button(new GUIContent("Run file", "Run commands from a file"), 100))
                        BGEditorUtility.OpenFile("Open script", null, null,
                            path =>
                            {
                                BGEditorUtility.ExitIf(!System.IO.File.Exists(path),
                                    "Can not open file at path $: file does not exist", path);
                                command = "Run " + path;
                                Run(System.IO.File.ReadAllText(path));    
                            });
                    if (BGEditorUtility.Button(new GUIContent("Help", "Show help in browser"), 100))
                        Application.OpenURL("http://docs.example/BGDatabase/Misc/index.html#commandline");
                }, GUILayout.Width(100));
            });
        }


        private void Run(string command)
        {
            string commandResult = "";

            try
            {
                // Each reported value is added to the output followed by a newline.
                BGCommandLine.Run(command, val => commandResult += val + Environment.NewLine);
                SetResult(commandResult, false);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // Output produced before the failure stays ahead of the error message.
                commandResult += "Error: " + e.Message;
                SetResult(commandResult, true);
            }

            // ExitGUI ends the current IMGUI pass by throwing a Unity exception, so the rest of
            // this layout pass is skipped after the commands run.
            GUIUtility.ExitGUI();
        }

        private void SetResult(string commandResult, bool error)
        {
            isError = error;
            result = commandResult;
        }
    }
}
