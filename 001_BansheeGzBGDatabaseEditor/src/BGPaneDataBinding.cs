/*
 * Builds the editor settings pane for data binding, with an "Overview" tab and a "Scriptable
 * Objects" tab. The overview tab finds every loaded component of each BGDataBinderGoA subtype and
 * draws one row per type plus a combined row. Each row offers bulk actions, each behind a
 * confirmation: set the source method, enable or disable, Bind and ReverseBind. The Scriptable
 * Objects tab edits two settings flags and lists the ScriptableObject types that can be injected.
 * It also runs the static BindSO. BindSO reads each asset's entity id, looks up that entity and
 * copies its values into the asset, returning a text log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneDataBinding : BGVerticalPane, BGSettingsViewI
    {
        /// <summary>
        /// Static, so one list is shared by every instance of this pane and by the static BindSO.
        /// </summary>
        private static List<Type> soTypes;
        private List<Type> binderTypes;
        private string lastLog;

        /// <summary>
        /// Filled on first read and then kept for as long as the static field lives. An empty list
        /// is not null, so an empty scan result is cached as well and is not rescanned.
        /// </summary>
        private static List<Type> SOTypes => soTypes ?? (soTypes = BGToolScanScriptableObjects.InjectableSOList);
        /// <summary>
        /// Cached per pane instance, unlike SOTypes. It holds every subtype of BGDataBinderGoA, and
        /// each one becomes its own row in the overview.
        /// </summary>
        private List<Type> BinderTypes => binderTypes ?? (binderTypes = BGUtil.GetAllSubTypes(typeof(BGDataBinderGoA), null));
        public int Order => 110;

        public string Name => "Data Binding";

        public BGPaneDataBinding()
        {
            UseScrollView = true;

            var tabbedView = new BGTabbedViewCompact(new[] { "Overview", "Scriptable Objects" },
                new BGView.DefaultView(GuiOverview),
                new BGView.DefaultView(GuiSO));
            Add(tabbedView);
        }

        private void GuiOverview()
        {
            BGEditorUtility.TabPanel("Binders in opened scenes", () =>
            {
                // Collects the binders of every type, so the final "All binders" row can act on
                // all of them at once.
                var all = new List<BGDataBinderGoA>();

                foreach (var binderType in BinderTypes)
                {
                    var binders = GetBinders(binderType);
                    if (binders != null) all.AddRange(binders);
                    // A row is drawn even for a type with no loaded binders. It then shows 0/0 and
                    // its buttons are disabled.
                    BindersRow(binderType.Name, binders);
                }

                BindersRow("All binders", all);
            });
        }

        private void BindersRow(string name, List<BGDataBinderGoA> binders)
        {
            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label(name, 180);

                // Worked example: 3 binders, of which 2 are enabled, give the label "2/3".
                var totalCount = 0;
                var enabled = 0;

                if (binders != null)
                {
                    totalCount = binders.Count;
                    foreach (var binder in binders)
                        if (binder.enabled) enabled++;
                }

                BGEditorUtility.Label(new GUIContent(enabled + "/" + totalCount, "Number of loaded binders (number of enabled binders/total count)"), 60);

                // When the list is empty, every action button below is greyed out, so the confirm
                // callbacks run only for rows that have at least one binder.
                using (BGUsingEditor.DisableGUI(totalCount == 0))
                {
                    SourceButton(BGDataBinderGoA.SourceMethodEnum.IgnoreAll, binders);
                    SourceButton(BGDataBinderGoA.SourceMethodEnum.PreAwake, binders);
                    SourceButton(BGDataBinderGoA.SourceMethodEnum.PostAwake, binders);

                    GUILayout.Space(10);

                    if (BGEditorUtility.Button("Disable", 60))
                    {
                        // The action runs only inside the Confirm callback. The captured binders
                        // list is the one found on this GUI pass.
                        BGEditorUtility.Confirm("Are you sure you want to disable " + totalCount + " binders components?", () =>
                        {
                            foreach (var binder in binders) binder.enabled = false;
                        });
                    }

                    if (BGEditorUtility.Button("Enable", 60))
                    {
                        BGEditorUtility.Confirm("Are you sure you want to enable " + totalCount + " binders components?", () =>
                        {
                            foreach (var binder in binders) binder.enabled = true;
                        });
                    }

                    GUILayout.Space(10);

                    if (BGEditorUtility.Button("Bind", 60))
                    {
                        BGEditorUtility.Confirm("Are you sure you want to execute " + totalCount + " binders Bind method? All target fields values will be replaced by database values!",
                            () =>
                            {
                                foreach (var binder in binders) binder.Bind();
                            });
                    }

                    if (BGEditorUtility.Button("Reverse Bind", 100))
                    {
                        BGEditorUtility.Confirm("Are you sure you want to execute " + totalCount + " binders ReverseBind method? All database values will be replaced by target components values!",
                            () =>
                            {
                                foreach (var binder in binders) binder.ReverseBind();
                            });
                    }
                }
            });
        }


        private void SourceButton(BGDataBinderGoA.SourceMethodEnum sourceMethod, List<BGDataBinderGoA> binders)
        {
            // Returns at once unless this button was clicked in the current GUI pass, so the guard
            // and the confirmation below run only on a click.
            if (!BGEditorUtility.Button(sourceMethod.ToString(), 60)) return;

            // Guard against a null or empty list, reporting "No binders found." before the count
            // is read.
            BGEditorUtility.ExitIf(binders == null || binders.Count == 0, "No binders found.");

            var totalCount = binders.Count;

            BGEditorUtility.Confirm("Are you sure you want to set auto-run to " + sourceMethod + " for " + totalCount + " loaded binders?", () =>
            {
                // Writes the chosen enum value (IgnoreAll, PreAwake or PostAwake) into every
                // binder in this row's list.
                foreach (var binder in binders) binder.SourceMethod = sourceMethod;
            });
        }

        private void GuiSO()
        {
            BGEditorUtility.HelpBox("This utility inject values to Scriptable Objects, which have BGDatabaseEntityId string field with valid entity id. It uses naming convention to map fields (e.g. scriptable object should have fields with the same name and type as database ones), except name field (which should be named entityName). If \"Enable SO injecting on saving\" is turned on, values are injected when database is saved", MessageType.Info);
            {
                // Each toggle writes straight into the shared settings model and then calls
                // FireChange, so the change is reported to the settings editor.
                var toggleOn = BGSettingsEditor.Model.InjectScriptableObjects;
                BGEditorUtility.Toggle("Enable SO injecting on saving", toggleOn, b =>
                {
                    BGSettingsEditor.Model.InjectScriptableObjects = b;
                    BGSettingsEditor.FireChange();
                });

                toggleOn = BGSettingsEditor.Model.SODetailedLog;
                BGEditorUtility.Toggle("Detailed log", toggleOn, b =>
                {
                    BGSettingsEditor.Model.SODetailedLog = b;
                    BGSettingsEditor.FireChange();
                });
            }

            if (SOTypes.Count == 0) BGEditorUtility.HelpBox("You do not have any ScriptableObject with required [BGDatabaseEntityId] string field", MessageType.Warning);
            else
            {
                // Builds a count followed by the full type names. Example: two types give "2
                // [Ns.A, Ns.B]".
                var s = SOTypes.Count + " [";
                for (var i = 0; i < SOTypes.Count; i++)
                {
                    var type = SOTypes[i];
                    if (i != 0) s += ", ";
                    s += type.FullName;
                }

                s += "]";
                EditorGUILayout.LabelField("Mapped classes:", s);
            }

            using (BGUsingEditor.DisableGUI(SOTypes.Count == 0))
            {
                if (BGEditorUtility.Button("Inject now!", 0))
                {
                    // Before each manual run, Invalidate is called on the auto-map registry.
                    // BindSO then asks that registry for a config for each asset.
                    BGDBAutoMapRegistry.Instance.Invalidate();
                    lastLog = BindSO();
                }
            }

            // lastLog is null until the first run, and also after a run that returned null
            // (database not loaded or no types). In those cases "N/a" is shown.
            if (string.IsNullOrEmpty(lastLog)) EditorGUILayout.LabelField("Last log:", "N/a");
            else
            {
                BGEditorUtility.Label("Last log:");
                BGEditorUtility.Log(lastLog);
            }
        }

        private List<BGDataBinderGoA> GetBinders(Type binderType)
        {
            var list = new List<BGDataBinderGoA>();

            // Unity's FindObjectsOfType returns loaded objects of this type and its subtypes, and
            // by default skips inactive ones. The result is cast to the binder base type.
            var objects = UnityEngine.Object.FindObjectsOfType(binderType);
            if (objects != null) list.AddRange(objects.Cast<BGDataBinderGoA>());

            // Always returns a list, which is empty when nothing is found.
            return list;
        }

        /// <summary>
        /// Static entry point that returns the run's log text, or null when there is nothing to do.
        /// Exceptions other than ExitGUIException are turned into a warning in the returned log.
        /// </summary>
        public static string BindSO()
        {
            if (!BGRepo.Ok)
            {
                Debug.Log("Can not bind: BGDatabase is not loaded!");
                return null;
            }

            var list = SOTypes;
            // With no mapped types, null is returned rather than an empty log, so the pane shows
            // "N/a".
            if (list.Count == 0) return null;

            var logger = new BGLogger(true);
            var detailedLog = BGSettingsEditor.Model.SODetailedLog;


            logger.AppendLine("Processed ScriptableObjects types count: " + list.Count);
            try
            {
                foreach (var type in list)
                {
                    // Declared inside the loop, so it starts as null for each type. It is passed
                    // by ref to GetId, so whatever GetId stores there carries over to the later
                    // assets of that same type.
                    System.Reflection.FieldInfo idFieldInfo = null;

                    logger.Section("Processing " + type.FullName, () =>
                    {
                        // Per-asset messages go to a sub-logger one indent deeper. It is appended
                        // after the "Found ... assets" line, so the count comes first in the
                        // output.
                        var subLogger = new BGLogger(true) { Indent = logger.Indent + 1 };

                        var found = BGEditorUtility.ForEachAssetOfType(type, asset =>
                        {
                            var id = BGDataBinderDatabaseGo.GetId(asset, ref idFieldInfo);
                            // Assets with an empty or invalid id are only logged and skipped. They
                            // are still included in the found count.
                            if (id.IsEmpty)
                            {
                                subLogger.AppendLine("ScriptableObject at path $ has empty or invalid id ", AssetDatabase.GetAssetPath(asset));
                                return;
                            }

                            var entity = BGRepo.I.GetEntity(id);
                            if (entity == null)
                            {
                                subLogger.AppendLine("ScriptableObject at path $ has id $ of non-existent entity", AssetDatabase.GetAssetPath(asset), id);
                                return;
                            }

                            // Looks up an auto-mapped config for this entity's meta and this asset
                            // type, then binds the entity's values into the asset. Its messages
                            // are sent to the sub-logger.
                            BGDBAutoMapRegistry.Instance.GetAutoMappedConfig(entity.Meta, type, true).Bind(entity, asset, detailedLog, s => subLogger.AppendLine(s));

                            // Marks the asset dirty so Unity writes the injected values to disk on
                            // the next save.
                            EditorUtility.SetDirty(asset);
                        });

                        logger.AppendLine("Found ScriptableObjects of type $ : $ assets", type.FullName, found);
                        logger.Append(subLogger);
                    });
                }

                logger.AppendLine("Finished.");
            }
            catch (Exception e)
            {
                // Unity throws ExitGUIException to end the current GUI pass. It is rethrown so it
                // is not logged as a failed injection.
                if (e is ExitGUIException) throw;

                logger.AppendWarning("Exception while binding ScriptableObjects!!! $", e.Message);
                // Other errors add a warning and are logged to the console. The log gathered so
                // far is still returned.
                Debug.LogException(e);
            }


            return logger.Log;
        }
    }
}
