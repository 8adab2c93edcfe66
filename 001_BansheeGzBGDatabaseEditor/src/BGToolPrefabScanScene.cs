/*
 * Editor tool that adds a row to the current table for each prefab behind GameObjects in the
 * loaded scenes, when that prefab's asset path is not yet stored in the chosen prefab field. It
 * first collects the stored path of every existing row. It then resolves each scene object's
 * source prefab to a path, using the loader manager that matches the field's asset loader. One set
 * both filters out paths already stored and removes duplicates among the scene objects.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGToolPrefabScanScene:BGEntityTool
    {
        private BGFieldUnityPrefab field;
        public override string Title => "Prefabs tools/Scan opened scene prefabs";
        protected override Vector2 Size => new Vector2(400, 200);

        protected override bool RequireWindow => true;

        public override string Description =>
            "This utility scans opened scene prefabs and add a row for each found prefab if the row for this prefab does not exists";

        public override void Ui()
        {
            ShowField(Meta, field, f => field = (BGFieldUnityPrefab) f,
                f => f is BGFieldUnityPrefab, "Prefab field");
        }

        public override void DoIt()
        {
            if (field == null)
            {
                throw new System.Exception("Field is not selected");
            }
	        
	        

            BGAssetLoaderManagerA bgAssetLoaderManagerA;
            // Only Resources and Addressables loaders are supported; any other loader throws
            // before any row is added.
            switch (field.AssetLoader)
            {
                case BGAssetLoaderResources _:
                    bgAssetLoaderManagerA = new BGAssetLoaderManagerResources();
                    break;
                case BGAssetLoaderAddressables _:
                    bgAssetLoaderManagerA = new BGAssetLoaderManagerAddressables();
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            var processed = new HashSet<string>();
            Meta.ForEachEntity(entity =>
            {
                string value = field.GetStoredValue(entity.Index);
                processed.Add(value);
            });

            var allPrefabs  = Object.FindObjectsOfType<GameObject>();
            var added = 0;
            foreach (var entity in allPrefabs)
            {
                var prefab = PrefabUtility.GetCorrespondingObjectFromSource(entity);
                if (prefab == null) continue;
                var path = bgAssetLoaderManagerA.ResolvePath(field.AssetLoader, prefab);
                if(path==null)continue;
                // HashSet.Add returns false for a path already stored or already added in this
                // pass, so two instances of one prefab yield a single row.
                if(!processed.Add(path))continue;
		 
                var bgEntity = Meta.NewEntity();
                field.SetStoredValue(bgEntity.Index, path);
                added++;
            }

            EditorUtility.DisplayDialog("Info", $"Finished ok! Added {added} rows", "ok");
        }
    }
}
