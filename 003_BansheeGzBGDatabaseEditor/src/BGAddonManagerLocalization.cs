/*
 * Writes each current locale's localization data as part of a database save, and supplies the
 * addon's settings pane. In play mode with a custom loader, Save first loads any locale data that
 * is not yet cached, reading the .bytes files beside the main database, so that every locale is
 * loaded before saving. It then takes one repo per locale from BGLocalizationSaveManager and
 * resolves an output path that depends on the loader type. For each locale it adds either one
 * binary resource or, when the partition addon is enabled, one resource per partition to the
 * saving context. Outside play mode it also queues an unload of the localization cache after the
 * save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;


namespace BansheeGz.BGDatabase.Editor {

    public class BGAddonManagerLocalization : BGAddonManagerA {
        public override BGView GetView() {
            return new BGPaneLocalization();
        }

        /// <summary>
        /// A locale whose path cannot be resolved throws, which aborts the whole save, so no
        /// further locales are added.
        /// </summary>
        public override void Save(BGRepoSavingContext context) {
            var partitionAddon = BGRepo.I.Addons.Get<BGAddonPartition>();
            // partitionsModel stays null unless the partition addon exists and is enabled, and
            // null selects the single-file branch in the loop below.
            var partitionsModel = partitionAddon != null && partitionAddon.Enabled ? new BGPartitionsModel(BGRepo.I) : null;

            var addon = BGRepo.I.Addons.Get<BGAddonLocalization>();
            // With no localization addon nothing is added, but the cache unload at the end is
            // still queued outside play mode.
            if (addon != null) {
                var locales = addon.Locales;


                // The loader's runtime type picks the path-resolution branch in the switch below.
                var loader = BGRepo.DefaultRepoLoader;

                //in play mode for custom loader
                CheckCustomLocalizationRuntimeAllLoaded(loader, addon.Structure, locales);


                // Every key returned here must still be a current locale; unknown ones are
                // skipped, so later locales are still written.
                foreach (var localizationRepo in BGLocalizationSaveManager.Save(null)) {
                    var locale = localizationRepo.Key;
                    var repo = localizationRepo.Value;
                    //looks like locale was removed
                    if (!locales.Any(entity => string.Equals(entity.Name, locale))) continue;
                    
                    //load path
                    var path = new BGLoaderForRepo.LoadRequest(BGRepo.I.RepoAssetPath??BGRepo.DefaultRepoAssetPath
                        , BGAddonLocalization.GetLocalePaths(locale)).ToPath(loader);
                    // Stays null if the loader is none of the three handled types, which leads to
                    // the BGException below.
                    string localeDataPath = null;


                    switch (loader) {
                        case BGLoaderForRepoResources _:
                            // The path is taken relative to the folder of the main database asset
                            // and made absolute. For example, with the asset in Assets/Data, the
                            // result is the full path of Assets/Data joined with path, then given
                            // the .bytes extension.
                            localeDataPath = Path.Combine(new FileInfo(AssetDatabase.GetAssetPath(BGRepo.DefaultRepoAssetId)).Directory.FullName, path);
                            //replacetion - we need extension
                            localeDataPath = Path.ChangeExtension(localeDataPath, ".bytes");
                            break;
                        case BGLoaderForRepoStreamingAssets _:
                            //have to set full path
                            var textAsset = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(Path.Combine("Assets", "StreamingAssets"), path));
                            localeDataPath = textAsset != null ? AssetDatabase.GetAssetPath(textAsset) : Path.Combine(Application.streamingAssetsPath, path);
                            break;
                        case BGLoaderForRepoCustom _:
                            //else - parent path equal to main database
                            var parentFolderPath = BGRepo.DefaultRepoAssetId!=0
                                ? AssetDatabase.GetAssetPath(BGRepo.DefaultRepoAssetId)
                                : BGRepoCustomLocation.CustomDatabasePath;
                            
                            if (string.IsNullOrEmpty(parentFolderPath)) throw new Exception("Can not save data for " + locale + " locale: can not find main database file path!");
                            
                            localeDataPath = Path.Combine(new FileInfo(parentFolderPath).Directory.FullName, path);
                            //replacetion - we need extension
                            localeDataPath = Path.ChangeExtension(localeDataPath, ".bytes");
                            break;
                    }

                    if (string.IsNullOrEmpty(localeDataPath))
                        throw new BGException("Can not save data for locale $ - asset path is null!", locale);

                    //classic style
                    if (partitionsModel == null) {
                        // Classic style writes the whole locale repo through BGRepoBinary as one
                        // resource.
                        context.Add(new BGRepoSavingContext.SavingResource(localeDataPath, new BGRepoBinary().Write(repo), true));
                        continue;
                    }


                    //partition style
                    Save(repo, localeDataPath, partitionAddon, context, partitionsModel);
                }
            }

            // In play mode the loaded locale repos stay cached, because the unload is queued only
            // when not playing.
            if (!EditorApplication.isPlaying)
                context.AddPostProcessAction(BGLocalizationReposCache.Unload);
        }

        /// <summary>
        /// Does nothing unless the editor is playing, the loader is custom and there is at least
        /// one locale. Otherwise, for each locale missing from the cache, it reads that locale's
        /// .bytes file from the main database's folder. It then registers the bytes with the custom
        /// loader model under the request path's file name without extension.
        /// </summary>
        private static void CheckCustomLocalizationRuntimeAllLoaded(BGLoaderForRepo loader, BGLocalizationStructure structure, List<BGEntity> locales) {
            //loading only in play mode
            if (!EditorApplication.isPlaying) return;
            
            //only for custom loader
            if (!(loader is BGLoaderForRepoCustom)) return;
            
            //no locales at all
            if (BGUtil.IsEmpty(locales)) return;
            
            //In play mode we have to assure that all localization repos are loaded, because of custom loader
            //this is the path to main repo
            var parentFolderPath = BGRepo.DefaultRepoAssetId!=0
                ? AssetDatabase.GetAssetPath(BGRepo.DefaultRepoAssetId)
                : BGRepoCustomLocation.CustomDatabasePath;

            if (string.IsNullOrEmpty(parentFolderPath)) throw new Exception("Can not save data : can not find main database file path!");


            
            //check each locale - if it is loaded, if not - load it from file
            foreach (var locale in locales) {
                if(BGLocalizationReposCache.IsLoaded(locale.Name)) continue;
                // This is checked only when some locale is not loaded, so a null model goes
                // unnoticed when all locales are already cached.
                if (BGRepo.DefaultRepoCustomLoaderModel == null) throw new Exception("Can not save- BGRepo.DefaultRepoCustomLoaderModel == null ");
                
                // Uses the same path rule as the custom-loader branch in Save, so the file read
                // here is the one Save later writes.
                var path = new BGLoaderForRepo.LoadRequest(BGRepo.I.RepoAssetPath??BGRepo.DefaultRepoAssetPath, BGAddonLocalization.GetLocalePaths(locale.Name)).ToPath(loader);

                var localeDataPath = Path.Combine(new FileInfo(parentFolderPath).Directory.FullName, path);
                //replacetion - we need extension
                localeDataPath = Path.ChangeExtension(localeDataPath, ".bytes");

                // A missing locale file aborts saving with an exception that names the expected
                // path.
                if(!File.Exists(localeDataPath))
                    throw new Exception("Can not save data : file for localization data does not exist! file path=" + localeDataPath);
                
                
                //read file and fill it's loader
                BGRepo.DefaultRepoCustomLoaderModel.Add(Path.GetFileNameWithoutExtension(path), new BGRepoCustomLoaderModel.DatabaseResource(File.ReadAllBytes(localeDataPath)));
            }
        }


        /// <summary>
        /// Splits one locale repo into partitions with BGPartitionSaveProcessor, using the locale's
        /// file path as the base, and adds each partition's bytes to the context.
        /// </summary>
        private void Save(BGRepo repo, string baseAssetPath, BGAddonPartition partitionAddon, BGRepoSavingContext context, BGPartitionsModel partitionsModel) {
            var metaModelLocalizationProvider = new BGMetaPartitionModelLocalizationProvider(partitionsModel.Repo);
            new BGPartitionSaveProcessor().Save(new BGPartitionSaveContext(baseAssetPath, repo, partitionAddon, 
                partitionsModel, metaModelLocalizationProvider))
                .ForEach((path, result) => {
                    // ChangeExtension adds the dot itself: for example, "a/b.dat" becomes
                    // "a/b.bytes" and "a/b" also becomes "a/b.bytes".
                    var fullPath = Path.ChangeExtension(path, "bytes");
                    context.Add(new BGRepoSavingContext.SavingResource(fullPath, result, true));
                });
        }
    }
}
