/*
 * Handles a sprite stored as a whole file. Choosing or dragging a file stores its asset path in
 * the entity's row and then checks it against the field's loader. Load resolves File locations
 * through a static cache shared by all instances and asks the loader manager only on a miss.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGSpriteEditorSingle : BGSpriteEditor
	{
		private static readonly BGFieldManagerUnityAssetA<Sprite>.CacheForAsset cache = new BGFieldManagerUnityAssetA<Sprite>.CacheForAsset();

		public override void OnFileChosen(BGEntityViewContext context, BGFieldUnityAssetA<Sprite> field, BGEntity entity, BGAssetLoaderManagerA loaderManager, Object obj,
			string assetPath)
		{
			this.OnDrag(context, field, entity, loaderManager, obj, assetPath);
		}

		public override void OnDrag(BGEntityViewContext context, BGFieldUnityAssetA<Sprite> field, BGEntity entity, BGAssetLoaderManagerA loaderManager, Object obj, string assetPath)
		{
			field.SetStoredValue(entity.Index, assetPath);
			CheckIfAvailable(loaderManager, field.AssetLoader, assetPath);
		}

		public override BGSpriteWithAttributes Load(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, BGFieldUnitySprite.SpriteLocation location)
		{
			Sprite sprite = null;
			// Other location kinds, or an empty path, give a wrapper with a null sprite.
			if (location.Location == BGFieldUnitySprite.LocationEnum.File && !string.IsNullOrEmpty(location.AssetPath))
			{
				if (!cache.Get(location.FullPath, loader, out sprite))
				{
					sprite = loaderManager.TryToLoad<Sprite>(location.AssetPath, loader);
					// The result is cached even when the load returned null.
					cache.Add(loader, location.FullPath, sprite);
				}
			}
			return new BGSpriteWithAttributes(sprite, this, null, location);
		}
	}
}
