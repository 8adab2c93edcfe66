/*
 * Narrows one meta's entity list to delta rows by comparing it with the saved repository from
 * BGDeltaManager. The toolbar selection picks added, changed, added-or-changed, or deleted rows,
 * and All leaves the list as it is. Filter also refreshes the added/updated/deleted counts that
 * Gui prints, so the label shows the figures from the latest Filter call. Both do nothing while
 * BGDeltaManager.Ok is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEntityDeltaFilter
    {
        /// <summary>
        /// The order must match the toolbar buttons, because State casts Toolbar.Current straight
        /// to this enum.
        /// </summary>
        public enum DeltaFilterEnum
        {
            All,
            Added,
            Changed,
            AddedOrChanged,
            Removed
        }

        private readonly BGMetaEntity meta;
        private readonly Action stateChanged;

        /// <summary>
        /// Filled by GetStatistics at the start of each active Filter call; they stay 0 until the
        /// first one.
        /// </summary>
        private int added, updated, deleted;
        private BGButtonGroup toolbar;

        /// <summary>
        /// Created on first access; stateChanged is handed to the button group along with the five
        /// labels.
        /// </summary>
        private BGButtonGroup Toolbar
        {
            get
            {
                if (toolbar != null) return toolbar;
                toolbar = new BGButtonGroup(new[]
                {
                    new GUIContent("All", "All rows except deleted ones"),
                    new GUIContent("A", "Added rows only"),
                    new GUIContent("C", "Changed rows only"),
                    new GUIContent("A/C", "Added or changed rows only"),
                    new GUIContent("D", "Deleted rows only")
                }, new[]
                {
                    34, 22, 22, 34, 22
                }, stateChanged);

                return toolbar;
            }
        }

        private bool FilterIsEnabled => Toolbar.Current != (int) DeltaFilterEnum.All;

        public bool On => global::BGDeltaManager.Ok;

        public DeltaFilterEnum State => (DeltaFilterEnum) Toolbar.Current;

        /// <summary>
        /// Filter treats a null result as "no saved counterpart" and then leaves the list
        /// unchanged.
        /// </summary>
        private BGMetaEntity SavedMeta
        {
            get
            {
                var savedRepo = global::BGDeltaManager.SavedRepo;
                return savedRepo[meta.Id];
            }
        }

        public BGEntityDeltaFilter(BGMetaEntity meta, Action stateChanged)
        {
            this.meta = meta;
            this.stateChanged = stateChanged;
        }

        /// <summary>
        /// Changes the caller's list in place.
        /// </summary>
        public void Filter(List<BGEntity> list)
        {
            if (!On) return;

            global::BGDeltaManager.GetStatistics(meta.Id, out added, out updated, out deleted);


            var state = State;
            if (state == DeltaFilterEnum.All) return;
            var savedMeta = SavedMeta;
            if (savedMeta == null) return;

            // Removed mode discards the live rows and fills the list with entities from the saved
            // meta that the current meta reports as deleted, so these are saved-copy objects.
            if (state == DeltaFilterEnum.Removed)
            {
                list.Clear();
                var savedEntitiesCount = savedMeta.CountEntities;
                for (var i = 0; i < savedEntitiesCount; i++)
                {
                    var savedEntity = savedMeta.GetEntity(i);
                    if (BGRepoDeltaUtils.IsDeleted(meta, savedEntity.Id)) list.Add(savedEntity);
                }
            }
            else
                for (var index = list.Count - 1; index >= 0; index--)
                {
                    // The loop runs backwards so RemoveAt does not shift rows that are still to be
                    // checked.
                    var e = list[index];
                    var id = e.Id;

                    bool remove;


                    switch (state)
                    {
                        case DeltaFilterEnum.Added:
                            remove = !BGRepoDeltaUtils.IsAdded(savedMeta, id);
                            break;
                        case DeltaFilterEnum.Changed:
                            remove = !BGRepoDeltaUtils.IsChanged(e, savedMeta.GetEntity(id));
                            break;
                        case DeltaFilterEnum.AddedOrChanged:
                            // A row is kept if it is added or changed; it is removed only when
                            // both checks fail.
                            remove = !BGRepoDeltaUtils.IsAdded(savedMeta, id) && !BGRepoDeltaUtils.IsChanged(e, savedMeta.GetEntity(id));
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("state");
                    }

                    if (remove) list.RemoveAt(index);
                }
        }


        public void Gui()
        {
            if (!On) return;

            GUILayout.Space(8);

            // For 2 added, 5 updated and 1 removed rows the label reads "Delta (2/5/1):".
            var content = new GUIContent("Delta (" + added + "/" + updated + "/" + deleted + "):", "(added/updated/removed) rows statistics. Filter is " + (FilterIsEnabled ? "enabled" : "disabled"));

            GUIStyle style;
            if (!FilterIsEnabled) style = BGStyle.Editor_label;
            else
            {
                // The shared style is copied, so turning the text red does not change Editor_label
                // for other users.
                style = new GUIStyle(BGStyle.Editor_label);
                style.normal.textColor = Color.red;
            }


            GUILayout.Label(content, style);
            Toolbar.Gui(-1);
        }
    }
}
