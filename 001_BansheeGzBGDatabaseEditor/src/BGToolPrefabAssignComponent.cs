/*
 * Editor tool that works on the chosen prefab field of the current table. It either attaches a
 * BGEntityGo component to each row's prefab and points the component at that row, or strips such
 * components. Ui stores the field, the action and the generated-component option in instance
 * fields, and DoIt later reads them to run Add or Delete. GetCodeGenType builds the generated
 * class name from the code-generation settings plus the table name. The UI uses it to enable the
 * toggle, and both actions use it too.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGToolPrefabAssignComponent:BGEntityTool
    {
        private enum PrefabActionEnum
        {
            /// <summary>
            /// Add component to prefab
            /// </summary>
            Add,

            /// <summary>
            /// Remove component from prefab
            /// </summary>
            Remove
        }
	    
        /// <summary>
        /// Only Add reads this flag. Ui clears it whenever no generated type resolves.
        /// </summary>
        private bool useCodeGeneratedComponent;

        private BGFieldUnityPrefab field;
	    
        private PrefabActionEnum action = PrefabActionEnum.Add;
        public override string Title => "Prefabs tools/Manage database component";
        protected override Vector2 Size => new Vector2(400, 200);

        protected override bool RequireWindow => true;

        public override string Description =>
            "This utility iterate rows and add/remove BGEntityGo or generated database component for prefab field value";

        public override void Ui()
        {
            // Only BGFieldUnityPrefab fields are offered, and the setter casts the chosen field
            // back into field.
            ShowField(Meta, field, f => field = (BGFieldUnityPrefab) f,
                f => f is BGFieldUnityPrefab, "Prefab field");
		    
            action = (PrefabActionEnum) EditorGUILayout.EnumPopup(new GUIContent("Action"), action, BGStyle.Editor_MiniPopup);


            switch (action)
            {
                case PrefabActionEnum.Add:
                    // When no generated type resolves, the toggle is disabled and its flag
                    // cleared, so Add never asks for a missing type. The label shows either the
                    // type name or the reason it failed.
                    var type = GetCodeGenType(out var error);
                    using (BGUsingEditor.DisableGUI(type==null))
                    {
                        var text = "Use generated component (" + (type==null? error :type.FullName) + ")"; 
                        if (type == null) useCodeGeneratedComponent = false;
                        BGEditorUtility.Toggle(new GUIContent(text,text), useCodeGeneratedComponent,
                            b => useCodeGeneratedComponent = b);
                    }

                    break;
                case PrefabActionEnum.Remove:
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }	
        public override void DoIt()
        {
	        
            if (field == null)
            {
                throw new System.Exception("Field is not selected");
            }


            switch (action)
            {
                case PrefabActionEnum.Add:
                    Add();
                    break;
                case PrefabActionEnum.Remove:
                    Delete();
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            EditorUtility.DisplayDialog("Info", "Finished ok!", "ok");
        }

        private void Add()
        {
           // The type is resolved again at run time. When the flag is off, null means only the
           // base BGEntityGo is used.
           var type = useCodeGeneratedComponent? GetCodeGenType(out var error): null;
                
            Meta.ForEachEntity(entity =>
            {
                var prefab = field[entity.Index];
                // Rows with no prefab assigned are skipped.
                if (prefab == null) return;

                BGEntityGo result = null;

                //generated custom component
                if (type != null)
                {
                    // Lookup order is: an existing generated component, then any BGEntityGo, and
                    // only if neither exists a new component is added (the generated type if
                    // available). For example, a prefab that already holds a plain BGEntityGo
                    // keeps it even when the generated option is on.
                    result = prefab.GetComponent(type) as BGEntityGo;
                }

                //base component
                if (result == null) result = prefab.GetComponent<BGEntityGo>();

                //base
                if (result == null)
                {
                    if (type != null)
                    {
                        result = prefab.AddComponent(type) as BGEntityGo;
                    }
                    else
                    {
                        result = prefab.AddComponent<BGEntityGo>();
                    }
                }

                // set id
                result.Entity = entity;

                // Both the component and the prefab are marked dirty so Unity persists the changed
                // Entity reference in the prefab asset.
                EditorUtility.SetDirty(result);
                EditorUtility.SetDirty(prefab);

            });
        }

        private void Delete()
        {
            // Delete resolves the generated type regardless of the toggle, so generated components
            // are removed even when the option was off.
            var type = GetCodeGenType(out var error);
            Meta.ForEachEntity(entity =>
            {
                var prefab = field[entity.Index];
                if (prefab == null) return;

                //generated custom component (trying remove first)
                if (type != null)
                {
                    var components = prefab.GetComponents(type);
                    // DestroyImmediate with allowDestroyingAssets set to true is needed to remove
                    // components from prefab assets rather than from scene instances.
                    for (var i = components.Length - 1; i >= 0; i--)
                    {
                        var component = components[i];
                        Object.DestroyImmediate(component, true);
                    }
                }

                //base component
                var parentComponents = prefab.GetComponents<BGEntityGo>();
                // A second pass catches plain BGEntityGo components. It also catches any generated
                // ones the first pass missed because the type did not resolve.
                for (var i = parentComponents.Length - 1; i >= 0; i--)
                {
                    var component = parentComponents[i];
                    Object.DestroyImmediate(component, true);
                }

                EditorUtility.SetDirty(prefab);

            });
        }

        private System.Type GetCodeGenType(out string error)
        {
            // Code generation counts as enabled only when the settings exist with both a source
            // folder and a generator class.
            var model = BGSettingsEditor.Model.CodeGenMonoBehaviorClasses;
            var codeGenEnabled = model != null && !string.IsNullOrEmpty(model.SourceFolder) &&
                !string.IsNullOrEmpty(model.GeneratorClass);
            if (!codeGenEnabled)
            {
                error = "codegen not enabled";
                return null;
            }

            var typeName = "";
            if (!string.IsNullOrEmpty(model.Package))
            {
                typeName = model.Package + ".";
            }

            // The name is the optional Package plus a dot, then ClassesNamePrefix and the table
            // name. For example, package Game, prefix DB and table Hero give Game.DBHero.
            typeName = typeName + model.ClassesNamePrefix + Meta.Name;
                    
            var type = BGUtil.GetType(typeName);
            if (type == null)
            {
                error = "type " + typeName + " not found";
                return null;
            }

            // The resolved type must derive from BGEntityGo, because Add casts the added component
            // to it and assigns Entity.
            if (!typeof(BGEntityGo).IsAssignableFrom(type))
            {
                error = "type " + typeName + " does not extends from BGEntityGo";
                return null;
            }

            error = "";
            return type;
        }


    }
}
