/*
 * Shows a small editor window where the user pastes an authorization code copied from the browser;
 * pressing Go closes the window and passes the code to the callback given to ShowUp.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    internal class BGOath2WindowOOB : EditorWindow
    {
        private string token;
        private Action<string> tokenAction;

        public BGOath2WindowOOB()
        {
            titleContent.text = "Oath token Request";
        } 

        public static void ShowUp(Action<string> tokenAction)
        {
            var window = GetWindow<BGOath2WindowOOB>();
            // GetWindow returns the already open instance if there is one, so a second ShowUp
            // replaces the callback of the first.
            window.tokenAction = tokenAction;
            window.ShowPopup();
        }

        private void OnGUI()
        {
            BGEditorUtility.WindowLayout("Google token", () =>
            {
                BGEditorUtility.HelpBox("Copy and paste the token from your browser to the input field below and press on 'Go!' button. [WARNING] you are using OOB deprecated flow to be discontinued on 10/22. Please, upgrade to the latest versions of BGDatabase asset and GoogleSheets plugin", MessageType.Warning);
                // The typed text is kept in the token field, so it survives the repaints between
                // keystrokes.
                token = EditorGUILayout.TextField("Request Token (copy from browser)", token, BGStyle.Editor_textField);
                
                //'Go' button
                if (!GUILayout.Button("Go!", BGStyle.Button)) return;
                
                BGEditorUtility.ExitIf(string.IsNullOrEmpty(token),"Please, copy the value from the browser and paste here");
                // The window is closed before the callback runs, so whatever the callback does
                // happens with this window already gone.
                Close();
                tokenAction(token);
            });
        }
    }
}
