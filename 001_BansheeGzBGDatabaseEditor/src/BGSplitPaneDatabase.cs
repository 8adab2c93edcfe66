/*
 * Splits the database window in two, with the list of metas on the left and an entity view for the
 * selected meta on the right. Choosing a meta in the list pushes the current table into
 * BGEntityNavigation's back history (unless IgnoreNavigation is set), disposes the old right view,
 * builds a new one through SetRight and raises OnChange. Select handles outside requests: it
 * climbs a nested meta up to its top owner, selects that owner in the list, then selects the
 * entity or opens a nested table. The left width is kept in BGSettingsEditor, and To/From/Reset
 * save and restore the selected meta and the right view's own state.
 */
using System;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSplitPaneDatabase : BGSplitPaneWithDelegates, BGRepoGuiState.Statable
    {
        #region exception

        /// <summary>
        /// Caught in Gui, where the right view is cleared and the current GUI pass is exited.
        /// </summary>
        public class MetaNotFoundException : Exception
        {
            public MetaNotFoundException() { }
        }

        #endregion

        public event Action<BGMetaEntity> OnChange;


        private BGListViewMeta typesList;

        public BGSplitPaneDatabase()
        {
            typesList = new BGListViewMeta { OnSelect = meta =>
            {
                if (!BGEntityNavigation.IgnoreNavigation)
                {
                    // History is recorded before Dispose below, because it needs the live table.
                    // Only BGTableEntities views are stored, and the forward history is cleared.
                    var existingView = RightView.Delegate as BGTableEntities;
                    if (existingView!=null)  //save the state
                    {
                        BGEntityNavigation.ClearForward();
                        BGEntityNavigation.AddBack(existingView);
                    }
                }

                // The old view is always dropped, so selecting a separator or a model with no meta
                // leaves the right side empty.
                RightView.Delegate?.Dispose();
                RightView.Delegate = null;
                if (meta?.Meta!=null) SetRight(meta.Id);

                // Clearing keyboard focus keeps a control of the previous view from keeping it.
                GUIUtility.keyboardControl = 0;
                if (meta?.Meta != null) OnChange?.Invoke(meta.Meta);
            } };
            LeftView.Delegate = typesList;
        }

        /// <param name="meta">meta to select. Can be any meta</param>
        /// <param name="entity">Can be null</param>
        /// <param name="owner">Can be null</param>
        public void Select(BGMetaEntity meta, BGEntity entity = null, BGEntity owner = null)
        {
            //if it's nested we need to find the top owner level, because view is never for nested meta
            BGMetaEntity metaToSelect;
            BGEntity entityToSelect;
            if (meta is BGMetaNested)
            {
                // A nested meta needs an entity or an owner to know which nested table to show.
                if (entity == null && owner == null) throw new Exception("Can not select a nested entity without entity object");
                entityToSelect = entity;
                metaToSelect = meta;
                // Follows Owner until the meta is no longer nested, capped at 1000 steps. For
                // example, nested C owned by nested B owned by A resolves to A in two steps.
                for (int depth = 0; depth < 1000; depth++)// this is done to prevent infinite cycles
                {
                    if(!(metaToSelect is BGMetaNested n)) break;
                    metaToSelect = n.Owner;
                }
            }
            else
            {
                metaToSelect = meta;
                entityToSelect = entity;
            }

            var metas = typesList.Provider();
            // Separators are skipped. If the top meta is not in the list, nothing is selected and
            // OnChange is not raised.
            var index = metas.FindIndex(model => !model.IsSeparator && model.Meta.Id == metaToSelect.Id);
            if (index == -1) return;
            try
            {
                // When that meta's table is already shown, IgnoreNavigation stops the reselection
                // from pushing a duplicate history entry. The finally block resets the flag even
                // when ExitGUIException is swallowed.
                if (Equals(metaToSelect, typesList.Selected?.Meta) && RightView.Delegate is BGTableEntities tableEntities && tableEntities.Meta != null && tableEntities.Meta.Id == metaToSelect.Id) BGEntityNavigation.IgnoreNavigation = true;
                typesList.SelectAndNavigate(metaToSelect);

            }
            catch (ExitGUIException) { }
            finally
            {
                BGEntityNavigation.IgnoreNavigation = false;
            }

            if(entityToSelect!=null)
            {
                if(RightView.Delegate!=null)
                {
                    var view = (BGTableEntities)RightView.Delegate;
                    // The entity is selected in place when the table is for its meta. Otherwise a
                    // nested entity gets a BGTableNested built from OwnerRelation indexed by the
                    // entity's Index, and any other entity gets a fresh table for its meta.
                    if (view.Meta.Id == entityToSelect.MetaId)
                        view.Select(entityToSelect);
                    else
                    {
                        //if entity is nested, then we need nested table
                        if (entityToSelect.Meta is BGMetaNested nestedMeta)
                        {
                            var nestedView = new BGTableNested(view.Context, nestedMeta.OwnerRelation[entityToSelect.Index], nestedMeta.OwnerRelation);
                            RightView.Delegate = nestedView;
                            nestedView.Select(entityToSelect);
                        }
                        else
                        {
                            SetRight(entityToSelect.MetaId);
                            view = (BGTableEntities)RightView.Delegate;
                            view.Select(entityToSelect);
                        }
                    
                    }
                }
            }else if (owner != null)
            {
                // With only an owner given, the nested table for that owner opens with no row
                // selected.
                if(meta is BGMetaNested nestedMeta && RightView.Delegate!=null)
                {
                    var view = (BGTableEntities) RightView.Delegate;
                    var nestedView = new BGTableNested(view.Context, owner, nestedMeta.OwnerRelation);
                    RightView.Delegate = nestedView;
                }
                
            }

            // Receives the meta that was passed in, which may be nested, not the top meta shown in
            // the list.
            OnChange?.Invoke(meta);
        }


        private void SetRight(BGId metaId)
        {
            RightView.Delegate?.Dispose();
            var meta = BGRepo.I.GetMeta(metaId);
            // A view is built only for a meta that the repo still holds and that is not deleted;
            // otherwise the right side is null. Gui relies on this by passing BGId.Empty.
            RightView.Delegate = meta != null && meta.Repo.HasMeta(meta.Id) && !meta.IsDeleted
                ? BGMetaManagerA.GetManager(meta.GetType()).GetEntityView(meta, new BGEntityViewContext(BGEntityViewContext.ModeEnum.Table, null, RightView))
                : null;
        }

        public override float GetLeftWidth() => BGSettingsEditor.Model.DatabaseLeftWidth;

        public override void SetLeftWidth(float width)
        {
            BGSettingsEditor.Model.DatabaseLeftWidth = width;
            BGSettingsEditor.FireChange();
        }

        /// <summary>
        /// The right view's state is captured before the rebuild and restored onto the new view, so
        /// Reset keeps its state when both views are Statable.
        /// </summary>
        public override void Reset()
        {
            var state = RightView.Delegate is BGRepoGuiState.Statable ? new BGRepoGuiState() : null;
            if (state != null) ((BGRepoGuiState.Statable) RightView.Delegate).To(state);

            if (typesList != null)
            {
                if (typesList.Selected != null) SetRight(typesList.Selected.Id);
                typesList.Reset();
            }

            RightView.Delegate?.Reset();

            if (state != null)
            {
                if (RightView.Delegate is BGRepoGuiState.Statable statable) statable.From(state);
            }
        }

        public override void Gui()
        {
            try
            {
                base.Gui();
            }
            catch (MetaNotFoundException)
            {
                SetRight(BGId.Empty);
                BGEditorUtility.ExitGui();
            }
        }

        #region Implementation of BGRepoGuiState.Statable

        public void To(BGRepoGuiState state)
        {
            // Stores null when nothing is selected.
            if (typesList!=null) state.DatabaseCurrentMetaId = typesList.Selected?.Id.ToString();

            //save right view state
            if (RightView.Delegate is BGRepoGuiState.Statable statable) statable.To(state);
        }

        public void From(BGRepoGuiState state)
        {
            var metaId = state.GetId(state.DatabaseCurrentMetaId);
            try
            {
                // An empty or unknown id leaves the selection unchanged. ExitGUIException from
                // selecting is swallowed so the right view's state is still restored below.
                if (metaId != BGId.Empty && typesList != null)
                {
                    var model = typesList.FindMetaModel(metaId);
                    if (model != null)
                    {
                        typesList.Selected = model;
                    }
                }
            }
            catch (ExitGUIException) { }

            if (RightView.Delegate is BGRepoGuiState.Statable statable) statable.From(state);
        }

        #endregion
    }
}
