/*
 * Builds the ordered list of top-level metas for the editor's meta list, either straight from the
 * repository (the default list) or from a saved view that stores meta ids, separator entries and a
 * set of hidden ids. For a view, the constructor first takes the view's entries in their saved
 * order, keeping separators and dropping unknown, repeated or non-top-level metas. It then appends
 * every top-level meta the view did not mention. Flush writes the current order and hidden flags
 * back into the view and raises a settings change. Flush refuses to run when hidden metas were
 * skipped, because it rebuilds the view only from the items in the list.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor{
    public class BGMetaListModel{
        private readonly BGMetaListViewModel model;
        private readonly bool skipHidden;
        private readonly List<MetaListItemModel> metas = new List<MetaListItemModel>();
        public List<MetaListItemModel> Metas => metas;

        /// <summary>
        /// A default list has no saved view: Sort orders it from the settings, and Flush writes
        /// nothing.
        /// </summary>
        public bool IsDefault => model == null;

        public BGMetaListModel(BGMetaListViewModel model, bool skipHidden){
            this.model = model;
            this.skipHidden = skipHidden;
            //default model
            if (model == null){
                // Default list: every top-level meta, ordered by Sort instead of by a saved view.
                BGRepo.I.ForEachMeta(meta => metas.Add(new MetaListItemModel(meta)), BGMetaManagerA.IsTopLevel);
                Sort();
                return;
            }
            //custom model
            HashSet<BGMetaEntity> processedMetas = new HashSet<BGMetaEntity>();
            // The view's entries are read in their saved order; processedMetas makes the first
            // occurrence of an id win and ignores later repeats.
            if (model.Objects != null){
                foreach (string id in model.Objects){
                    if (string.IsNullOrEmpty(id)){
                        continue;
                    }
                    BGId metaId = BGId.Parse(id);
                    //separator
                    if (metaId.IsEmpty){
                        // When the entry parses to an empty id, a string starting with "S."
                        // becomes a separator, for example "S.Items" gives a separator named
                        // "Items" and a bare "S." gives "No name"; any other such entry is
                        // dropped.
                        if (id.Length >= 2 && id.StartsWith("S.", StringComparison.Ordinal)){
                            metas.Add(new MetaListItemModel(id.Length == 2 ? "No name" : id.Substring(2)));
                        }
                        continue;
                    }
                    //meta
                    
                    BGMetaEntity meta = BGRepo.I.GetMeta(metaId);
                    //no metaentity or alread processed or it is not top level
                    if (meta == null || processedMetas.Contains(meta) || !BGMetaManagerA.IsTopLevel(meta)) continue;
                    //skipHidden & IsHidden = we skip
                    bool hidden = model.IsHidden(meta);
                    if (skipHidden && hidden) continue;

                    processedMetas.Add(meta);
                    metas.Add(new MetaListItemModel(meta){Hidden = hidden});
                }
            }
            // Top-level metas missing from the view are appended after the listed entries in
            // ForEachMeta order, with Hidden left false; a custom list is not sorted.
            BGRepo.I.ForEachMeta(meta => metas.Add(new MetaListItemModel(meta)),
                meta => BGMetaManagerA.IsTopLevel(meta) && !processedMetas.Contains(meta) && !(skipHidden && model.IsHidden(meta)));
        }

        public void Flush(){
            if (!IsDefault && skipHidden) throw new Exception("Can not do it cause hidden metas was skipped");

            if (!IsDefault){
                // Objects and Hidden are replaced rather than merged, so the saved view ends up
                // matching the list exactly, separators included.
                model.Objects = new List<string>();
                model.Hidden = new List<string>();
                foreach (MetaListItemModel item in metas){
                    if (item.IsSeparator){
                        model.Objects.Add(item.SeparatorNameForModel);
                        continue;
                    }
                    string id = item.Meta.Id.ToString();
                    model.Objects.Add(id);
                    if (item.Hidden) model.Hidden.Add(id);
                }
                
                BGSettingsEditor.FireChange();
            }
        }

        /// <summary>
        /// Alphabetical uses an ordinal, case-sensitive name comparison and Physical uses
        /// Meta.Index; any other setting leaves the order as it is. Both comparers read Meta, so
        /// this suits only lists without separators, such as the default list.
        /// </summary>
        public void Sort(){
            if (BGSettingsEditor.Model.MetasOrder == BGSettingsEditorModel.MetaOrderEnum.Alphabetical){
                metas.Sort((e1, e2) => String.CompareOrdinal(e1.Meta.Name, e2.Meta.Name));
            }else if (BGSettingsEditor.Model.MetasOrder == BGSettingsEditorModel.MetaOrderEnum.Physical){
                metas.Sort((e1, e2) => e1.Meta.Index.CompareTo(e2.Meta.Index));
            }
        }

        /// <summary>
        /// Returns null when no meta item has this id; separators are never matched.
        /// </summary>
        public MetaListItemModel Get(BGId metaId) => Metas.Find(item => !item.IsSeparator && item.Meta.Id==metaId);
        

        /// <summary>
        /// One row, holding either a meta or a named separator; a separator gets a fresh id so that
        /// selection can track it like a meta row.
        /// </summary>
        public class MetaListItemModel : BGObject, BGListView<MetaListItemModel>.BGListViewItemSelectable{
            public readonly BGMetaEntity Meta;
            public string SeparatorName;
            public bool Hidden;

            public bool IsSeparator => Meta == null;

            public MetaListItemModel(BGMetaEntity meta) : base(meta.Id){
                Meta = meta;
            }

            public MetaListItemModel(string separatorName) : base(BGId.NewId){
                SeparatorName = separatorName;
            }

            /// <summary>
            /// Reverse of the constructor's parsing: a null name writes "S.", which reads back as
            /// "No name".
            /// </summary>
            public string SeparatorNameForModel => SeparatorName == null ? "S." : "S." + SeparatorName;
            public void SetHidden(bool hidden){
                Hidden = hidden;
                BGSettingsEditor.FireChange();
            }
            
            public bool CanBeSelected(MetaListItemModel t) => !IsSeparator;
        }
    }
}
