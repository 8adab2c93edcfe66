/*
 * Reshapes the generic merge result for two repositories so that localization data is reported
 * through localization-specific models, and reads or writes per-locale binary files next to a repo
 * file. Process checks the localization addon on both sides. If only one side has it, localization
 * models are stripped and a single addon added or deleted model goes to the front. If both sides
 * have it, locale and system models are stripped, then locale, locale-meta and localization-meta
 * differences are appended. OnSave writes one file per locale beside the saved file, and OnLoad
 * loads those locale repos back for file-loaded repos.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor{
    public class BGCustomMergerLocalization : BGMerger.CustomMergerI{

        /// <summary>
        /// Matches entities by Name instead of by reference or Id, so locales from two different
        /// repos pair up when their names are equal.
        /// </summary>
        private class NameComparer:IEqualityComparer<BGEntity>{
            public bool Equals(BGEntity e, BGEntity e2){
                return string.Equals(e.Name, e2.Name);
            }

            public int GetHashCode(BGEntity e){
                return e.Name.GetHashCode();
            }
        }


        public void Process(BGRepo repo, BGRepo repo2, List<BGMergeModelA> result){
            var localization = repo.Addons.Get<BGAddonLocalization>();
            var localization2 = repo2.Addons.Get<BGAddonLocalization>();

            if (localization == null && localization2 == null) return;
            
            // Exactly one side has the addon, so the single addon-level model inserted at index 0
            // stands for the whole change; both flags are set to drop localization metas and
            // localized fields as well.
            if (localization == null || localization2 == null){
                RemoveLocalizationData(true, true, result);
                
                if (localization == null) result.Insert(0, new BGMergeLocalizationAdded(repo, repo2, localization2));
                else result.Insert(0, new BGMergeLocalizationDeleted(repo, repo2, localization));
            } else{
                // Removal runs before the three appending steps, so the models those steps add are
                // not filtered out again; metas and localized fields are kept here because
                // ReplaceLocalizationMeta rewrites them.
                RemoveLocalizationData(false, false, result);
                LocaleAddedRemoved(repo, repo2, result, localization, localization2);
                LocaleDataChanges(repo, repo2, result, localization, localization2);
                ReplaceLocalizationMeta(repo, repo2, result, localization, localization2);
            }

        }

        /// <summary>
        /// The backward walk keeps RemoveAt from shifting unvisited indexes, and models appended at
        /// the end are never revisited. Generic entity added and changed models for localization
        /// metas are dropped, then recomputed per matching meta pair below.
        /// </summary>
        private void ReplaceLocalizationMeta(BGRepo repo, BGRepo repo2, List<BGMergeModelA> result,
            BGAddonLocalization localization, BGAddonLocalization localization2){

            //remove and replace
            for (var n = result.Count - 1; n >= 0; n--){
                var model = result[n];
                if (model == null) continue;
                BGMergeMetaAdded metaAdded;
                BGMergeEntityChanged changed;
                BGMergeEntityAdded added;
                if ((metaAdded = model as BGMergeMetaAdded) != null){
                    if (metaAdded.Meta is BGMetaLocalizationA meta){
                        result.RemoveAt(n);
                        //inform user that meta was added
                        result.Add(new BGMergeLocalizationMetaAdded(repo, meta));
                    }
                } else if ((changed = model as BGMergeEntityChanged) != null){
                    if (changed.Meta is BGMetaLocalizationA){
                        result.RemoveAt(n);
                    }
                } else if ((added = model as BGMergeEntityAdded) != null){
                    if (added.Meta is BGMetaLocalizationA) result.RemoveAt(n);
                }
            }

            //add meta if necessary
            BGMerger.ForEachMatchingMeta(repo, repo2, (meta, meta2) => {
                if (meta is BGMetaLocalizationA meta1O && meta2 is BGMetaLocalizationA meta2O){
                    var added = new List<BGEntity>();
                    var entities = new List<BGEntity>();
                    var entities2 = new List<BGEntity>();

                    // Entities pair by Id via meta2O.GetEntity, and equality compares fields
                    // looked up by name in the other meta. The first unmatched callback collects
                    // additions, the second (deletions) is ignored, and differing pairs are
                    // collected in parallel.
                    BGMerger.Iterate(new BGMerger.IteratorForEntities(meta1O).ForEach,
                        new BGMerger.IteratorForEntities(meta2O).ForEach, t => t.Id, meta2O.GetEntity,
                        (t, t2) => BGMerger.AreEqual(t, t2, (m, field) => m.GetField(field.Name, false)),
                        t => added.Add(t), t => { }, (t, t2) => {
                            entities.Add(t);
                            entities2.Add(t2);
                        });

                    // entities[i] and entities2[i] always describe the same Id, so one change
                    // model per meta pair carries both lists.
                    if (entities.Count > 0)
                        result.Add(new BGMergeLocalizationEntityChanged(meta1O, meta2O, entities, entities2));

                    //entity added
                    if (added.Count > 0) result.Add(new BGMergeLocalizationEntityAdded(meta1O, meta2O, added));
                }
            });
        }

        /// <summary>
        /// Locales are compared by name only, so a renamed locale shows up as one deletion plus one
        /// addition. For example, {en, de} against {en, fr} yields fr added and de deleted.
        /// </summary>
        private static void LocaleAddedRemoved(BGRepo repo, BGRepo repo2, List<BGMergeModelA> result,
            BGAddonLocalization localization, BGAddonLocalization localization2){

            var locales = localization.Locales;
            var locales2 = localization2.Locales;
            
            var removed = locales.Except(locales2, new NameComparer());
            var added = locales2.Except(locales, new NameComparer());
            foreach (var entity in added){
                result.Add(new BGMergeLocaleAdded(repo, repo2, entity));
            }

            foreach (var entity in removed){
                result.Add(new BGMergeLocaleDeleted(repo, repo2, entity));
            }
        }

        
        /// <summary>
        /// Returns without any models when either side lacks a locales meta; fields are matched by
        /// Id and count as equal only if both config string and name match.
        /// </summary>
        private static void LocaleDataChanges(BGRepo repo, BGRepo repo2, List<BGMergeModelA> result,
            BGAddonLocalization localization, BGAddonLocalization localization2){
            var localeMeta = localization.LocalesMeta;
            var localeMeta2 = localization2.LocalesMeta;
            if (localeMeta == null || localeMeta2 == null) return;

            //Merge 'normal' fields
            BGMerger.Iterate(localeMeta.ForEachField, localeMeta2.ForEachField, t => t.Id, fieldId => localeMeta2.GetField(fieldId, false), (t, t2) =>
                    string.Equals(t.ConfigToString(), t2.ConfigToString()) && string.Equals(t.Name, t2.Name), t => {
                    
                    // System fields, fields owned by an addon and the entity-name field are never
                    // reported as added or deleted.
                    if (t.System || !string.IsNullOrEmpty(t.Addon) || t is BGFieldEntityName) return;
                    
                    result.Add(new BGMergeFieldAdded(repo, t));
                }, t => {
                    if (t.System || !string.IsNullOrEmpty(t.Addon) || t is BGFieldEntityName) return;
                    result.Add(new BGMergeFieldDeleted(repo2, t));
                }, (t, t2) => {
                    if (t is BGFieldEntityName) return;  //that's handled elsewhere
                    result.Add(new BGMergeFieldChanged(t, t2));
                });


            
            
            //Check entities
            //Merge locales as entities (not fields)
            var entities = new List<BGEntity>();
            var entities2 = new List<BGEntity>();

            // Locale entities are matched by Name rather than Id, and the lookup scans localeMeta2
            // with FindEntity for each entity.
            BGMerger.Iterate(new BGMerger.IteratorForEntities(localeMeta).ForEach,
                new BGMerger.IteratorForEntities(localeMeta2).ForEach, t => t.Name,
                entityName => localeMeta2.FindEntity(entity => string.Equals(entityName, entity.Name)),
                (t, t2) => BGMerger.AreEqual(t, t2, null), t => { }, t => { },
                (t, t2) => {//only changed, because ids are same, partitions cannot be added/deleted, ignore add/delete
                    entities.Add(t);
                    entities2.Add(t2);
                });
            
            if (entities.Count > 0)  result.Add(new BGMergeLocaleEntityChanged(localeMeta, localeMeta2, entities, entities2));
            
            
        }

        /// <summary>
        /// Locale fields, localization addon models and system data are always removed;
        /// localization metas and localized fields are removed only when their flag is set. The
        /// walk runs backward so that removals do not skip entries.
        /// </summary>
        private void RemoveLocalizationData(bool removeMetas, bool removeLocalizedFields, List<BGMergeModelA> result){
            for (var n = result.Count - 1; n >= 0; n--){
                var model = result[n];

                var removeModel = removeMetas && (model as BGMergeMetaA)?.Meta is BGMetaLocalizationA;
                if (model is BGMergeFieldA mergeFieldA && mergeFieldA.Field is BGFieldLocaleI) removeModel = true;
                if (removeLocalizedFields && model is BGMergeFieldA mergeFieldA2 &&
                    mergeFieldA2.Field is BGFieldLocalizedI)
                    removeModel = true;
                if (model is BGMergeAddonA mergeAddonA && mergeAddonA.Addon is BGAddonLocalization) removeModel = true;
                if (!removeModel)
                    if (IsSystemData(model))
                        removeModel = true;
                if (removeModel) result.RemoveAt(n);
            }
        }


        /// <summary>
        /// Returns true for entity or field models whose meta is named "Localization" or "Locale".
        /// For field models meta2 stays null, so only the field's own meta is checked.
        /// </summary>
        private bool IsSystemData(BGMergeModelA model){

            var isEM = model is BGMergeEntityA;
            var isFM = model is BGMergeFieldA;

            if (isEM || isFM){
                BGMetaEntity meta = null;
                BGMetaEntity meta2 = null;

                if (isEM){
                    var em = (BGMergeEntityA) model;
                    meta = em.Meta;
                    meta2 = em.Meta2;
                } else if (isFM){
                    meta = ((BGMergeFieldA) model).Field.Meta;
                }

                if ("Localization".Equals(meta.Name) || "Locale".Equals(meta.Name)) return true;
                if (meta2 != null)
                    if ("Localization".Equals(meta2.Name) || "Locale".Equals(meta2.Name))
                        return true;
            }
            return false;
        }

        public void OnSave(string path, BGRepo repo){
            if (repo.Addons.Get<BGAddonLocalization>() == null) return;
            if (!File.Exists(path)) return;  //if add asset (file is saved by Unity default mechanism) 
            
            List<string> paths = null;
            // A null list means the file lies outside the project, so nothing gets imported
            // afterwards.
            if (BGEditorUtility.PathUnderProject(path)) paths = new List<string>();
            
            var repos = BGLocalizationSaveManager.Save(repo);
            foreach (var pair in repos){
                var locale = pair.Key;
                var localeRepo = pair.Value;

                // For example, path "Assets/db.bytes" and locale "en" give "Assets/db" +
                // "_locale_en", then "Assets/db_locale_en.bytes".
                var path2 = Path.ChangeExtension(Path.ChangeExtension(path, null) + "_locale_" + locale, "bytes");

                var bytes = new BGRepoBinary().Write(localeRepo);
                File.WriteAllBytes(path2, bytes);
                paths?.Add(BGEditorUtility.GetRelativePath(path2));
            }

            // Imports run only after every locale file has been written.
            if (paths != null) foreach (var path2 in paths) AssetDatabase.ImportAsset(path2);
            
        }
        
        

        public void OnLoad(BGRepo repo){
            
            if (repo.Addons.Get<BGAddonLocalization>() == null) return;

            // Only repos loaded from a file have a base path to locate the locale files, so any
            // other loader leaves locale data unloaded.
            if (!(repo.RepoLoader is BGLoaderForRepoFile fileLoder)) return;
            
            var structure = new BGLocalizationStructure(repo);

            //load localization repos
            var localeEntities = structure.Locales;
            // Each locale entity's repo is loaded from the main file's path, marked as not main,
            // with partitions loaded empty.
            foreach (var localeEntity in localeEntities)
                BGLocalizationReposCache.Load(structure, new BGLocalizationLoadingContext(localeEntity.Name) {
                    BasePath = fileLoder.FilePath, NotMain = true,
                    PushFieldsConfig = new BGLocalizationLoadingContext.PushFieldValuesConfig{
                        LoadPartitionsMode = BGLocalizationLoadingContext.LoadPartitionsModeEnum.EmptyPartitions
                    }
                });
        }
    }
}
