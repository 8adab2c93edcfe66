/*
 * Drives a two-pane editor view: a tree of metas and views on the left, and a detail pane on the
 * right for the selected node. Init builds the tree lazily and wires selection to SetRight; when
 * BGDeltaManager.Ok is false it also attaches add and delete handlers backed by a popup and a
 * confirmation. Callers do not rebuild the tree directly but set request flags (UpdateTree,
 * ResetRequest, Current), which Gui consumes at the start of the next pass before ending that pass
 * with ExitGUI. SelectAndNavigate finds a node's row index by a depth-first walk and scrolls to
 * it, and To and From save and restore the selected meta id through BGRepoGuiState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSplitPaneMeta : BGSplitPaneWithDelegates, BGRepoGuiState.Statable, BGPaneMeta.MetaStructureI
    {
        public event Action<BGMetaObject> OnChange;
        private BGTreeViewMeta metaTree;
        private string metaName;

        private void Init(bool force)
        {
            // Unless forced, an existing tree is kept, so its nodes and scroll position survive
            // across GUI passes.
            if (metaTree != null && !force) return;

            // Only top-level meta types whose descriptor attribute has a non-empty name are
            // offered in the add popup.
            var addableMetas = BGMetaManagerA.TopLevelMetas.FindAll(type => !string.IsNullOrEmpty(BGUtil.GetAttribute<BGMetaEntity.MetaDescriptor>(type).Name));
            var addableMetaNames = addableMetas.ConvertAll(BGAttribute.GetName).ToList();
            // The popup starts on the type named "row"; the closure below captures and updates
            // metaTypeIndex between passes.
            var metaTypeIndex = addableMetaNames.FindIndex(s => "row".Equals(s));

            // Views are appended by hand after the manager types. Both lists must stay
            // index-aligned, because the popup index picks from addableMetaNames and reads
            // addableMetas.
            addableMetas.Add(typeof(BGMetaView));
            addableMetaNames.Add("view");
            // The current scroll offset is kept so a forced rebuild does not jump; it is reapplied
            // after the handlers are attached.
            var old = metaTree == null ? Vector2.zero : metaTree.ScrollView.Position;
            metaTree = new BGTreeViewMeta(new BGTreeViewMeta.TreeConfig {IncludeViews = true, KeysNavigationSelect = SelectAndNavigate})
            {
                // The right pane is cleared before a new one is built, so a null selection leaves
                // it empty. Keyboard focus is dropped so a field in the old pane keeps no input.
                OnSelect = meta =>
                {
                    RightView.Delegate = null;
                    if (meta != null)
                        SetRight(meta);
                    GUIUtility.keyboardControl = 0;
                    if (OnChange != null)
                        OnChange(meta);
                },

                HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight - 25
            };
            // OnAdd and OnDelete are set only when BGDeltaManager.Ok is false; otherwise they stay
            // unset.
            if (!BGDeltaManager.Ok)
            {
                metaTree.OnAdd = () =>
                {
                    // Start and End bracket the name field so the focus controller can target that
                    // control.
                    var focusController = new BGTableFocusController.TransferFocus(true);
                    BGPopup.Popup("Add meta", 400, 140, popup =>
                    {
                        focusController.Start();
                        metaName = EditorGUILayout.TextField("Meta name", metaName, BGStyle.Editor_textField);
                        focusController.End();
                        metaTypeIndex = EditorGUILayout.Popup("Meta type", metaTypeIndex, addableMetaNames.ToArray(), BGStyle.Editor_MiniPopup);
                        var metaType = addableMetas[metaTypeIndex];
                        BGMetaManagerA.AddHandler addHandler = null;
                        // Views have no manager, so only entity types ask their manager for an add
                        // handler, which may draw extra options into the popup.
                        if (metaType != typeof(BGMetaView))
                        {
                            var manager = BGMetaManagerA.GetManager(metaType);
                            addHandler = manager.GetAddHandler();
                            if (addHandler != null) addHandler.OnGui();
                        }

                        BGEditorUtility.Horizontal(() =>
                        {
                            GUILayout.FlexibleSpace();
                            if (GUILayout.Button("Close", BGStyle.Button))
                            {
                                popup.Close();
                            }
                            else if (GUILayout.Button("Add", BGStyle.Button))
                            {
                                BGMetaObject meta = null;
                                try
                                {
                                    // The case-insensitive clash check runs first, then the
                                    // general naming rules. The first non-null message is thrown,
                                    // so a bad name and a failed creation share the catch below.
                                    var message = BGPaneMeta.CheckMetaNameCaseInsensitive(metaName);
                                    if (message == null) message = BGUtil.CheckNameForNewMetaObject(metaName);
                                    if (message != null) throw new Exception(message);
                                    if (metaType == typeof(BGMetaView))
                                    {
                                        meta = new BGMetaView(BGRepo.I, metaName);
                                    }
                                    else
                                    {
                                        // Without a custom handler, the entity meta is created
                                        // directly from its type.
                                        if (addHandler == null) meta = BGUtil.Create<BGMetaEntity>(metaType, false, BGRepo.I, metaName);
                                        else meta = addHandler.AddMeta(metaName);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    // ExitGUIException is Unity's signal to abort the GUI pass, so
                                    // it is rethrown rather than reported.
                                    if (exc is ExitGUIException) throw;
                                    BGEditorUtility.Exit("Unable to create: $", BGEditorUtility.GetMessage(exc));
                                }

                                popup.Close();

                                // The tree is rebuilt before selecting, so the new meta exists as
                                // a node when it is selected.
                                metaTree.Rebuild();
                                metaTree.Selected = meta;
                            }
                        });
                    });
                };
                metaTree.ScrollView.Position = old;
                metaTree.OnDelete = item =>
                {
                    // System metas and metas owned by an addon are refused before any confirmation
                    // is shown.
                    BGEditorUtility.ExitIf(item.System, "System meta can not be deleted.");
                    BGEditorUtility.ExitIf(!string.IsNullOrEmpty(item.Addon), "Meta is used by addon: $. Disable the addon to remove this meta", item.Addon);
                    string message;
                    // Entity metas can be vetoed by their manager's CanBeDeleted text and report
                    // their entity count; views need only a plain confirmation; any other kind
                    // throws.
                    switch (item)
                    {
                        case BGMetaEntity _:
                            var error = BGMetaManagerA.GetManager(item.GetType()).CanBeDeleted;
                            BGEditorUtility.ExitIf(!string.IsNullOrEmpty(error), error);
                            message = BGUtil.Format("You are about to delete [$] meta and $ entity(s) of this meta. Are you sure?", item.Name, ((BGMetaEntity) item).CountEntities.ToString());
                            break;
                        case BGMetaView _:
                            message = "You are about to delete [" + item.Name + "] view. Are you sure?";
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("item");
                    }

                    // Deletion happens only inside the confirmation callback.
                    BGEditorUtility.Confirm(message, () => { item.Delete(); });
                };
            }

            LeftView.Delegate = metaTree;
        }


        /// <summary>
        /// Only sets a flag; the rebuild, and navigation to any meta passed to Current, happen in
        /// the next Gui call.
        /// </summary>
        public void UpdateTree()
        {
            treeUpdateRequest = true;
        }

        public void ResetRequest()
        {
            resetRequest = true;
        }

        #region Meta structure change

        /// <summary>
        /// Write-only: the stored meta is selected only on the next tree update requested through
        /// UpdateTree.
        /// </summary>
        public BGMetaEntity Current
        {
            set => currentMetaRequested = value;
        }

        #endregion


        #region set/selected

        /// <summary>
        /// Entity metas get the pane their manager supplies; a BGPaneMeta is given this object as
        /// its MetaStructure. Views get a BGViewPane. Any other type leaves the right pane
        /// unchanged.
        /// </summary>
        private void SetRight(BGMetaObject metaObject)
        {
            //meta
            if (metaObject is BGMetaEntity entity)
            {
                RightView.Delegate = BGMetaManagerA.GetManager(entity.GetType()).GetMetaView(entity);
                if (RightView.Delegate is BGPaneMeta view) view.MetaStructure = this;
                return;
            }

            //view
            if (metaObject is BGMetaView viewMeta)
            {
                RightView.Delegate = new BGViewPane(viewMeta);
            }
        }

        #endregion

        #region Gui

        private bool treeUpdateRequest;
        private BGMetaEntity currentMetaRequested;

        public override void Gui()
        {
            // A pending reset runs before Init, so Init(false) finds the freshly built tree and
            // keeps it.
            if (resetRequest) Reset();
            Init(false);
            try
            {
                if (treeUpdateRequest)
                {
                    treeUpdateRequest = false;
                    metaTree.Rebuild();
                    if (currentMetaRequested != null)
                    {
                        var meta = currentMetaRequested;
                        currentMetaRequested = null;
                        SelectAndNavigate(meta);
                    }

                    // ExitGUI throws to end this pass, so the panes are drawn only on the next
                    // pass with the rebuilt tree.
                    GUIUtility.ExitGUI();
                    return;
                }

                base.Gui();
            }
            catch (BGMetaManagerA.MetaStructureChanged)
            {
                // When drawing reports a structure change, the tree is rebuilt and the rest of the
                // pass is abandoned.
                metaTree.Rebuild();
                GUIUtility.ExitGUI();
            }
        }

        #endregion

        #region width

        /// <summary>
        /// The left pane width is kept in editor settings; setting it also fires the settings
        /// change notification.
        /// </summary>
        public override float GetLeftWidth()
        {
            return BGSettingsEditor.Model.ConfigLeftWidth;
        }

        public override void SetLeftWidth(float width)
        {
            BGSettingsEditor.Model.ConfigLeftWidth = width;
            BGSettingsEditor.FireChange();
        }

        #endregion

        #region Reset

        private bool resetRequest;

        /// <summary>
        /// The selection is remembered by id, the tree is rebuilt by force, and the node with that
        /// id is reselected. The right pane is cleared if the tree is empty, nothing was selected,
        /// or that meta no longer exists.
        /// </summary>
        public override void Reset()
        {
            resetRequest = false;
            var selectedMeta = metaTree?.Selected?.Id ?? BGId.Empty;
            Init(true);
            metaTree.Rebuild();
            if (metaTree.Roots.Count > 0 && !selectedMeta.IsEmpty)
            {
                var node = metaTree.Find(meta => meta.Id == selectedMeta);
                if (node != null)
                {
                    metaTree.SetSelected(node.Model, false);
                    SetRight(node.Model);
                }
                else RightView.Delegate = null;
            }
            else RightView.Delegate = null;
        }

        #endregion

        #region state

        /// <summary>
        /// The selected id is stored as a string, or null when nothing is selected; nothing is
        /// written if the tree was never built.
        /// </summary>
        public void To(BGRepoGuiState state)
        {
            if (metaTree != null)
            {
                var selected = metaTree.Selected;
                state.ConfigCurrentMetaId = selected == null ? null : selected.Id.ToString();
            }
        }

        /// <summary>
        /// The id is looked up first as a meta, then as a view. An ExitGUIException raised while
        /// navigating is swallowed so restoring state does not abort the caller.
        /// </summary>
        public void From(BGRepoGuiState state)
        {
            Init(false);
            var metaId = state.GetId(state.ConfigCurrentMetaId);
            try
            {
                if (metaId != BGId.Empty)
                {
                    var meta = BGRepo.I.GetMeta(metaId) ?? (BGMetaObject) BGRepo.I.GetView(metaId);
                    if (meta != null) SelectAndNavigate(meta);
                }
            }
            catch (ExitGUIException)
            {
            }
        }

        #endregion

        #region scroll to

        /// <summary>
        /// The index counts rows in pre-order, each root followed by its descendants. For roots A
        /// (children A1, A2) and B, the indexes are A=0, A1=1, A2=2, B=3. Scrolling and selection
        /// happen only if the meta is found and the repo window is active.
        /// </summary>
        public void SelectAndNavigate(BGMetaObject meta)
        {
            var targetIndex = -1;
            var roots = metaTree.Roots;
            var index = 0;
            foreach (var root in roots)
            {
                if (Equals(root.Model, meta))
                {
                    targetIndex = index;
                    break;
                }

                index++;
                if (IterateChildren(root.Children, meta, ref index, ref targetIndex)) break;
            }

            if (targetIndex != -1 && BGRepoWindow.Active)
            {
                BGRepoWindow.Instance.Offset(metaTree.ScrollView, targetIndex, 0);
                metaTree.Selected = meta;
            }
        }

        /// <summary>
        /// Returns true as soon as the meta is found, which stops every level. The index is passed
        /// by ref, so counting continues across sibling subtrees.
        /// </summary>
        private bool IterateChildren(List<BGTreeNode<BGMetaObject>> children, BGMetaObject meta, ref int index, ref int targetIndex)
        {
            if (children == null || children.Count <= 0) return false;
            foreach (var child in children)
            {
                if (Equals(child.Model, meta))
                {
                    targetIndex = index;
                    return true;
                }

                index++;
                if (IterateChildren(child.Children, meta, ref index, ref targetIndex)) return true;
            }

            return false;
        }

        #endregion
    }
}
