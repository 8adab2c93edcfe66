/*
 * Edits the sync jobs and data sources kept in the editor settings model, in a split pane. The
 * left side is a compact two-tab view listing jobs and data sources. Picking an item builds a
 * right-side view for it: a job editor created from the stored job type name, or a data source
 * pane found through an attribute-built type map. Adds go through popups and deletes through
 * confirmations; both change the settings lists, fire a change and repaint the window. The
 * selected items and the active tab are written to a GUI state object and read back from it.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSplitPaneSync : BGSplitPaneWithDelegates, BGRepoGuiState.Statable
    {
        /// <summary>
        /// Maps each data source type to the pane type that edits it. It is filled lazily by
        /// DataSource2Editor.
        /// </summary>
        private static readonly Dictionary<Type, Type> dataSource2Editor = new Dictionary<Type, Type>();

        public static Dictionary<Type, Type> DataSource2Editor
        {
            get
            {
                // Scanning happens whenever the map is empty, so if no pane subtype carries the
                // attribute, every access scans again. If two panes name the same data source
                // type, the one visited later wins.
                if (dataSource2Editor.Count == 0)
                    BGEditorUtility.ForEachWithAttribute<BGPaneDs.DSAttribute>(BGUtil.GetAllSubTypes(typeof(BGPaneDs)),
                        (type, attribute) => { dataSource2Editor[attribute.DataSourceType] = type; });
                return dataSource2Editor;
            }
        }


        private static Type GetEditor(Type datasourceType)
        {
            // The dictionary indexer throws KeyNotFoundException when no pane is registered for
            // the type.
            return DataSource2Editor[datasourceType];
        }

        /// <summary>
        /// Job editor currently shown on the right. It is replaced on each job selection.
        /// </summary>
        private BGSyncI jobManager;
        private string newJobName;

        /// <summary>
        /// Index into BGSync.Jobs for the add popup. As a field it keeps the last choice between
        /// popups.
        /// </summary>
        private int newJobIndex;
        private BGListViewSync jobsList;
        /// <summary>
        /// The right-side view built for the current job, kept so that switching tabs can show it
        /// again without rebuilding it.
        /// </summary>
        private BGView selectedJob;

        private BGPaneDs dsPane;
        private string newDsName;
        private int newDsIndex;
        private BGListViewDs dsList;
        private BGView selectedDs;

        private BGTabbedView tabbedView;

        public BGSplitPaneSync()
        {
            Init();
        }

        /// <summary>
        /// The left pane width is stored in the settings model, so it persists with the editor
        /// settings.
        /// </summary>
        public override float GetLeftWidth()
        {
            return BGSettingsEditor.Model.ExportLeftWidth;
        }

        public override void SetLeftWidth(float width)
        {
            BGSettingsEditor.Model.ExportLeftWidth = width;
            BGSettingsEditor.FireChange();
        }


        /// <summary>
        /// Init replaces both lists, so the selections are read first and set back on the new lists
        /// afterwards.
        /// </summary>
        public override void Reset()
        {
            var selected = jobsList.Selected;
            var dsSelected = dsList.Selected;

            Init();
            jobsList.Selected = selected;
            dsList.Selected = dsSelected;
        }

        private void Init()
        {
            #region Jobs init

            jobsList = new BGListViewSync
            {
                OnSelect = model => { SetSelectedJob(model?.Id ?? BGId.Empty); }
            };

            jobsList.OnAdd = () =>
            {
                var transferFocus = new BGTableFocusController.TransferFocus(true);
                BGPopup.Popup("Add a job", 400, 110,
                    popup =>
                    {
                        transferFocus.Start();
                        newJobName = EditorGUILayout.TextField("Name", newJobName, BGStyle.Editor_textField);
                        transferFocus.End();

                        newJobIndex = EditorGUILayout.Popup("Job Type", newJobIndex,
                            BGSync.Jobs.ConvertAll(BGAttribute.GetName).ToArray(), BGStyle.Editor_MiniPopup);

                        // The popup body runs on every GUI pass and leaves early until Add is
                        // clicked.
                        if (!GUILayout.Button("Add", BGStyle.Button)) return;

                        var model = new BGSyncModel
                        {
                            JobType = BGSync.Jobs[newJobIndex].FullName, SyncName = newJobName
                        };

                        BGSettingsEditor.Model.SyncList.Add(model);
                        BGSettingsEditor.FireChange();

                        popup.Close();

                        BGRepoWindow.RepaintInstance();

                        // Selecting the new job right away shows its editor on the right.
                        jobsList.Selected = model;
                    });
            };

            jobsList.OnDelete = model =>
            {
                BGEditorUtility.Confirm("Are you sure you want to delete the job [" + model.Name + "] ?", () =>
                {
                    BGSettingsEditor.Model.SyncList.Remove(model);
                    BGSettingsEditor.FireChange();

                    BGRepoWindow.RepaintInstance();

                    // Selection, right view and the remembered job view are all reset, so
                    // switching tabs cannot bring back the deleted job's view.
                    jobsList.Selected = null;

                    RightView.Delegate = null;
                    selectedJob = null;
                });
            };

            #endregion

            #region DS init

            dsList = new BGListViewDs
            {
                OnSelect = model => { SetSelectedDs(model?.Id ?? BGId.Empty); }
            };

            dsList.OnAdd = () =>
            {
                var transferFocus = new BGTableFocusController.TransferFocus(true);
                BGPopup.Popup("Add a data source", 400, 110,
                    popup =>
                    {
                        transferFocus.Start();
                        newDsName = EditorGUILayout.TextField("Name", newDsName, BGStyle.Editor_textField);
                        transferFocus.End();

                        newDsIndex = EditorGUILayout.Popup("DataSource Type", newDsIndex,
                            BGDataSource.DataSources.ConvertAll(BGAttribute.GetName).ToArray(),
                            BGStyle.Editor_MiniPopup);

                        if (!GUILayout.Button("Add", BGStyle.Button)) return;

                        var model = new BGDataSourceModel
                        {
                            Name = newDsName,
                            DataSource = BGUtil.Create<BGDataSource>(BGDataSource.DataSources[newDsIndex])
                        };

                        BGSettingsEditor.Model.DataSourceList.Add(model);
                        BGSettingsEditor.FireChange();

                        popup.Close();

                        BGRepoWindow.RepaintInstance();

                        dsList.Selected = model;
                    });
            };

            dsList.OnDelete = model =>
            {
                BGEditorUtility.Confirm("Are you sure you want to delete data source [" + model.Name + "] ?", () =>
                {
                    BGSettingsEditor.Model.DataSourceList.Remove(model);
                    BGSettingsEditor.FireChange();

                    BGRepoWindow.RepaintInstance();

                    dsList.Selected = null;

                    RightView.Delegate = null;
                    selectedDs = null;
                });
            };

            #endregion

            tabbedView = new BGTabbedViewCompact(new[] {"Jobs", "Data Sources"},
                new BGView[]
                    {new BGView.DefaultView(jobsList.Gui), new BGView.DefaultView(dsList.Gui)})
            {
                ExpandHeight = true
            };

            // Switching tabs swaps the right view to the view remembered for that tab, which is
            // null if nothing is selected there.
            tabbedView.OnChange += () =>
            {
                RightView.Delegate = tabbedView.SelectedTab == 0 ? selectedJob : selectedDs;
            };

            LeftView.Delegate = tabbedView;
        }

        /// <summary>
        /// Builds the right-side view for a data source: a header with its error text, its name and
        /// its allowed actions, followed by the type-specific pane.
        /// </summary>
        private void SetSelectedDs(BGId id)
        {
            var model = FindDs(id);

            RightView.Delegate = null;
            selectedDs = null;

            // When the id matches no model, or the model has no data source, the right view stays
            // empty.
            if (model?.DataSource == null) return;


            // The pane type comes from the attribute map; an unregistered data source type throws
            // here.
            dsPane = BGUtil.Create<BGPaneDs>(GetEditor(model.DataSource.GetType()));
            RightView.Delegate = new BGView.DefaultView(() =>
            {
                BGEditorUtility.Vertical(() =>
                {
                    EditorGUILayout.LabelField(model.DataSource == null ? "Model's datasource is null" : model.DataSource.Error,
                        new GUIStyle { fontStyle = FontStyle.Bold, normal = { textColor = Color.red } });

                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Label("Name");
                        var newName = GUILayout.TextField(model.Name ?? "", BGStyle.Editor_textField,
                            GUILayout.Width(200));
                        // The name is written back and a change fired only when the text differs,
                        // not on every repaint.
                        if (!BGUtil.AreEqual(newName, model.Name))
                        {
                            model.Name = newName;
                            BGSettingsEditor.FireChange();
                        }

                        GUILayout.Space(12);

                        BGEditorUtility.Label("Allowed actions");
                        var newActionsType =
                            (BGDataSource.ActionsTypeEnum)
                            EditorGUILayout.EnumPopup(model.DataSource.ActionsType, BGStyle.Editor_MiniPopup,
                                GUILayout.Width(90));
                        if (newActionsType != model.DataSource.ActionsType)
                        {
                            model.DataSource.ActionsType=newActionsType;
                            BGSettingsEditor.FireChange();
                        }

                        GUILayout.FlexibleSpace();
                    });

                    dsPane.Gui();
                });
            });

            // Remembered so that the Data Sources tab can show this view again after a tab switch.
            selectedDs = RightView.Delegate;

            dsPane.Init(model);
            
            // Clearing keyboard focus stops a text field of the previously shown item from keeping
            // focus in the new view.
            GUIUtility.keyboardControl = 0;
        }

        private void SetSelectedJob(BGId id)
        {
            var model = BGSettingsEditor.Model.FindJob(id);
            if (model == null)
            {
                RightView.Delegate = null;
                selectedJob = null;
                return;
            }

            // Matched by full name, so a stored type name that no longer resolves logs an error
            // and leaves the right view empty.
            var type = BGSync.Jobs.Find(type => String.Equals(type.FullName, model.JobType));
            if (type == null)
            {
                RightView.Delegate = null;
                selectedJob = null;
                Debug.LogError("Can not find job type " + model.JobType);
                return;
            }

            jobManager = BGUtil.Create<BGSync>(type);


            RightView.Delegate = new BGScrollView.DefaultScrollView(jobManager.Gui, false, false);
            selectedJob = RightView.Delegate;
            // Init receives the model after the view is assigned; the view only draws on a later
            // GUI pass.
            jobManager.Init(model);

            GUIUtility.keyboardControl = 0;
            // ExitGUI ends the current GUI pass by throwing ExitGUIException, so nothing more is
            // laid out this pass against the old view. The restore methods below catch that
            // exception.
            GUIUtility.ExitGUI();
        }


        private static BGDataSourceModel FindDs(BGId id)
        {
            // Returns null when no data source has this id.
            return BGSettingsEditor.Model.DataSourceList.Find(model => model.Id == id);
        }

        #region GUI save state

        public void To(BGRepoGuiState state)
        {
            // A null selection stores a null id string.
            if (jobsList != null) state.SyncCurrentId = jobsList.Selected?.Id.ToString();
            if (dsList != null) state.DatasourceCurrentMetaId = dsList.Selected?.Id.ToString();
            if (tabbedView != null) state.JobsSelected = tabbedView.SelectedTab == 0;
        }

        public void From(BGRepoGuiState state)
        {
            // Init always sets tabbedView, so a null here means nothing was built yet.
            if (tabbedView == null) return;

            tabbedView.SelectedTab = state.JobsSelected ? 0 : 1;
            // The other tab's list is restored first and the active tab's list last. Both
            // selection handlers set RightView.Delegate, so the handler that runs last decides
            // which view stays on the right.
            if (tabbedView.SelectedTab == 0)
            {
                fromDs(state);
                FromJobs(state);
                return;
            }

            FromJobs(state);
            fromDs(state);
        }

        private void fromDs(BGRepoGuiState state)
        {
            if (dsList == null) return;

            var id = state.GetId(state.DatasourceCurrentMetaId);
            try
            {
                // An empty id leaves the current selection untouched. Setting Selected can lead
                // into selection code that calls ExitGUI, and the catch lets the restore continue.
                if (id != BGId.Empty) dsList.Selected = FindDs(id);
            }
            catch (ExitGUIException)
            {
            }
        }

        private void FromJobs(BGRepoGuiState state)
        {
            if (jobsList == null) return;

            var id = state.GetId(state.SyncCurrentId);
            try
            {
                // Job selection ends in GUIUtility.ExitGUI, whose ExitGUIException is swallowed
                // here so From can go on to restore the other list.
                if (id != BGId.Empty) jobsList.Selected = BGSettingsEditor.Model.FindJob(id);
            }
            catch (ExitGUIException)
            {
            }
        }

        #endregion
    }
}
