/*
 * Custom inspector for BGWithId and its subclasses that edits the serialized IdString and keeps
 * the component's Id in step with it. Typed text is parsed into a BGId, and a failed parse stores
 * BGId.Empty. The Copy, Paste, Clear and New id buttons set Id and the string property together.
 * Update runs at the start and ApplyModifiedProperties at the end, so string edits reach the asset
 * through the serialized property.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// The true argument also applies this editor to subclasses of BGWithId.
    /// </summary>
    [CustomEditor(typeof(BGWithId), true)]
    public class BGWithIdEditor : UnityEditor.Editor
    {
        private void OnEnable()
        {
           
        }

        public override void OnInspectorGUI()
        {
            serializedObject.Update();
            SerializedProperty idProperty = serializedObject.FindProperty("IdString");

            BGWithId idRef = (BGWithId) target;

            // Warns while the id is empty, including after a failed parse.
            if (idRef.Id.IsEmpty)
            {
                BGEditorUtility.HelpBox("Id is not valid", MessageType.Error);
            }
                
            BGEditorUtility.Horizontal(() =>
            {
                // Comparing the text before and after the field detects a user edit.
                string old = idProperty.stringValue;
                EditorGUILayout.PropertyField(idProperty);
                if (!String.Equals(old, idProperty.stringValue))
                {
                    // user edit
                    try
                    {
                        idRef.Id = new BGId(idProperty.stringValue);
                    }
                    catch
                    {
                        // Any parse exception stores Empty but keeps the typed text, so the error
                        // box shows on the next draw.
                        idRef.Id = BGId.Empty;
                    }
                }
            });
            BGEditorUtility.Horizontal(()=>{
                if (GUILayout.Button("Copy", BGStyle.Button))
                {
                    BGEditorUtility.CopyToClipboard(idRef.Id.ToString());
                }

                if (GUILayout.Button("Paste", BGStyle.Button))
                {
                    Paste(idRef, idProperty);
                }
                if (GUILayout.Button("Clear", BGStyle.Button))
                {
                    Clear(idRef, idProperty);
                }
                // The && short-circuits, so confirmation is asked only after a click.
                if (GUILayout.Button("New id", BGStyle.Button) && BGEditorUtility.Confirm("Are you sure you want to assign new id?"))
                {
                    NewId(idRef, idProperty);
                }
            });
            serializedObject.ApplyModifiedProperties();
        }

        private void Clear(BGWithId idRef, SerializedProperty idProperty)
        {
            // Both values change only when the confirmation callback runs.
            BGEditorUtility.Confirm("Are you sure you want to clear id value?", () =>
            {
                idRef.Id = BGId.Empty;
                idProperty.stringValue = BGId.Empty.ToString();
            });
        }

        private void Paste(BGWithId idRef, SerializedProperty idProperty)
        {
            string clipboardValue = BGEditorUtility.GetClipboardValue();
            // An empty parse result counts as invalid, and ExitIf stops before anything is
            // assigned.
            BGId bgId = BGId.Parse(clipboardValue);
            BGEditorUtility.ExitIf(bgId.IsEmpty, "Value in the clipboard is not a valid id value. Value= [" + (String.IsNullOrEmpty(clipboardValue)?"null":clipboardValue) + "]");
            idRef.Id = bgId;
            idProperty.stringValue = bgId.ToString();
        }


        private static void NewId(BGWithId idRef, SerializedProperty idProperty)
        {
           
            idRef.Id = BGId.NewId;
            // The string is read back from idRef.Id so it matches the freshly generated id.
            idProperty.stringValue = idRef.Id.ToString();
                    
        }
    }
}
