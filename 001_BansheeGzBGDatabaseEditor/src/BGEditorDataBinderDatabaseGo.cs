/*
 * Draws the Unity inspector for BGDataBinderDatabaseGo. The Parameters tab shows the source method
 * and the serialized debugMode and liveUpdate properties. The Mapped tab reports how many
 * MonoBehaviour types and objects the binder's configuration has found. The serialized object is
 * refreshed before drawing and applied only when the GUI reports a change.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    [CustomEditor(typeof(BGDataBinderDatabaseGo))]
    public class BGEditorDataBinderDatabaseGo : BGEditorDataBinderGoA
    {
        private BGDataBinderDatabaseGo Binder => (BGDataBinderDatabaseGo) dataBinderGo;

        protected override void OnEnableInternal()
        {
        }

        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();
            serializedObject.Update();
            BGEditorUtility.UniformStyle(() =>
            {
                BGEditorUtility.TabPanel("Parameters", () =>
                {
                    SourceMethod(true);

                    PropertyField("debugMode");
                    PropertyField("liveUpdate");
                });


                BGEditorUtility.TabPanel("Mapped", () =>
                {
                    ShowBinderData(BGDataBinderDatabaseGo.BinderConfigMB, "MonoBehaviour");
                });
            });

            if (GUI.changed) serializedObject.ApplyModifiedProperties();
        }

        /// <summary>
        /// Counts each type visited by ForEach and adds the length of the objects Find returns for
        /// it, treating a null result as zero. Bind buttons appear only when at least one type
        /// exists; otherwise a help box explains the naming convention.
        /// </summary>
        private void ShowBinderData(BGDataBinderDatabaseGo.BinderConfigurationA binder, string name)
        {
            var typeCount = 0;
            var objectsCount = 0;
            binder.ForEach((info, type) =>
            {
                typeCount++;
                var find = binder.Find(type);
                objectsCount += find?.Length ?? 0;
            });

            BGEditorUtility.Label(name + " types: " + typeCount);
            BGEditorUtility.Label(name + " objects loaded: " + objectsCount);
            if (typeCount == 0)
            {
                BGEditorUtility.HelpBox(
                    "BGDataBinderDatabaseGo uses naming convention to find objects in opened scenes, which have BGDatabaseEntityId string field with valid database id. All fields/properties with same names and types will be injected with values from database",
                    MessageType.Info);
            }
            else
            {
                BindButtons();
            }
        }
    }
}
