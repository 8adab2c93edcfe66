/*
 * Handles sprites stored inside a SpriteAtlas. Dropping or choosing an atlas hands selection to
 * the base class. The picked sprite is saved as an Atlas location, built from the atlas path and
 * the sprite name with "(Clone)" removed. Load resolves atlas locations through a static cache,
 * and the nested post processor clears it after every asset import, deletion or move. The sprite
 * list comes from the atlas's packables, with folders expanded into their textures' sprites, and
 * can be cut to one sprite per source file.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEditor.U2D;
using UnityEngine;
using UnityEngine.U2D;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGSpriteEditorSpriteAtlas : BGSpriteEditorComplexA
	{
		/// <summary>
		/// Shared by all instances and emptied through ClearCache.
		/// </summary>
		private static readonly SpritesCache cache = new SpritesCache(double.MaxValue);

		protected override void DragStart(Rect rect, BGSpriteWithAttributes value)
		{
			if (value.parentObject != null) //because Sprite 'Sprite/UI/Default' is an unsaved asset in Resources
			{
				BGEditorUtility.DragStart(rect, value.parentObject);
			}
		}

		public override FilterMode GetFilterMode(Sprite sprite, Object parentObject = null)
		{
			// Bilinear is the fallback when there is no atlas or reading its texture settings
			// throws.
			FilterMode filterMode = FilterMode.Bilinear;
			try
			{
				SpriteAtlas spriteAtlas = parentObject as SpriteAtlas;
				if (spriteAtlas != null)
				{
					filterMode = BGEditorUtility.ProperFilterMode((int) spriteAtlas.GetTextureSettings().filterMode);
				}
			}
			catch
			{
				//do nothing
			}
			return filterMode;
		}

		protected override void NoSprites()
		{
			BGEditorUtility.HelpBox("It looks like your SpriteAtlas is empty." +
			                        System.Environment.NewLine + " If you are sure it's not, please, do the following: " +
			                        System.Environment.NewLine + "1) Set 'Sprite packing->mode' to 'Always enabled' in Edit->Project Settings->Editor" +
			                        System.Environment.NewLine + "2) Select you sprite atlas asset and press on 'Pack preview' in Inspector" +
			                        System.Environment.NewLine + "3) You may need to install Sprites package (via Package Manager)",
				MessageType.Warning);
		}

		protected override void SpriteSetter(Sprite sprite, string atlasPath, BGFieldUnityAssetA<Sprite> assetField, BGEntity entity, BGEntityViewContext context,
			BGAssetLoaderManagerA loaderManager)
		{
			// The location pairs the atlas path with the cleaned sprite name; its FullPath is the
			// string stored in the row.
			BGFieldUnitySprite.SpriteLocation spriteLocation = new BGFieldUnitySprite.SpriteLocation(BGFieldUnitySprite.LocationEnum.Atlas, atlasPath, GetSpriteName(sprite));

			string path = spriteLocation.FullPath;
			assetField.SetStoredValue(entity.Index, path);
			context.SetLastUpdatedFieldId(assetField.Id);

			CheckIfAvailable(loaderManager, assetField.AssetLoader, path);
		}

		protected override string GetSpriteName(Sprite sprite)
		{
			string spriteName = base.GetSpriteName(sprite);
			// For example "Hero(Clone)" becomes "Hero"; Replace removes every occurrence, not only
			// the trailing one.
			if (spriteName.EndsWith("(Clone)"))
			{
				spriteName = spriteName.Replace("(Clone)", "");
			}
			return spriteName;
		}

		protected override Sprite[] SpritesGetter(Object parent)
		{
			SpriteAtlas atlas = parent as SpriteAtlas;
			// Packables are the objects added to the atlas; a packable that is neither a Sprite
			// nor a folder, such as a texture, adds nothing here.
			Object[] result = atlas.GetPackables();
			List<Sprite> spriteList = new List<Sprite>();
			foreach (Object obj in result)
			{
				//direct sprites
				if (obj is Sprite)
				{
					spriteList.Add((Sprite)obj);
				}
				else
				{
					//folder with sprites
					string path = AssetDatabase.GetAssetPath(obj);
					if (!string.IsNullOrEmpty(path) && AssetDatabase.IsValidFolder(path))
					{
						// FindAssets searches the folder and its subfolders for textures, and
						// every sprite sub-asset of each one is collected.
						string[] guids = AssetDatabase.FindAssets("t:texture2D", new[] {path});
						foreach (string guid in guids)
						{
							string assetPath = AssetDatabase.GUIDToAssetPath(guid);
							Object[] allAssets = AssetDatabase.LoadAllAssetsAtPath(assetPath);
							foreach (Object currentObj in allAssets)
							{
								Sprite sprite = currentObj as Sprite;
								if (sprite != null)
								{
									spriteList.Add(sprite);
								}
							}
						}
					}
				}
			}
			return spriteList.ToArray();
		}

		protected override void SelectObjectInEditor(BGSpriteWithAttributes value, string path, BGAssetLoaderManagerA loaderManager, BGAssetLoaderA assetFieldAssetLoader)
		{
			// Without a parent atlas or a path there is nothing to ping.
			if (value == null || value.parentObject == null || string.IsNullOrEmpty(path))
			{
				return;
			}
			EditorGUIUtility.PingObject(value.parentObject);
		}


		public override void OnFileChosen(BGEntityViewContext context, BGFieldUnityAssetA<Sprite> field, BGEntity entity, BGAssetLoaderManagerA loaderManager, Object obj,
			string assetPath)
		{
			OnDrag(context, field, entity, loaderManager, obj, assetPath);
		}

		public override void OnDrag(BGEntityViewContext context, BGFieldUnityAssetA<Sprite> assetField, BGEntity entity, BGAssetLoaderManagerA loaderManager, Object obj, string assetPath)
		{
			SpriteAtlas spriteAtlas = obj as SpriteAtlas;
			// Only an atlas may go on, since it is passed as the parent whose sprites are offered.
			BGEditorUtility.ExitIf(spriteAtlas == null, "SpriteAtlas is null ");
			ChoseSpriteByParent(spriteAtlas, null, context, assetField, entity, loaderManager, assetPath, null);
		}

		protected override bool IsCurrent(Sprite current, string spriteName)
		{
			// The stored name has no "(Clone)", so the suffix is added back before comparing with
			// a cloned sprite's name.
			if (current != null && current.name.EndsWith("(Clone)"))
			{
				spriteName += "(Clone)";
			}

			return base.IsCurrent(current, spriteName);
		}

		protected override bool AdditionalHeader()
		{
			GUILayout.Space(4);
			// Returns true only on the pass where the toggle changed.
			bool showFirstSpriteOnlyNew = GUILayout.Toggle(BGEditorPrefs.ShowFirstSpriteOnly, new GUIContent("First only", "If sprite atlas has spritesheets, turning this toggle on will show only the first sprite from each spritesheet"), BGStyle.Editor_toggle);
			if (BGEditorPrefs.ShowFirstSpriteOnly != showFirstSpriteOnlyNew)
			{
				BGEditorPrefs.ShowFirstSpriteOnly = showFirstSpriteOnlyNew;
				return true;
			}
			return false;
		}

		protected override void AdditionalFilter(Sprite[] allSprites, List<Sprite> list)
		{
			// Filtering applies only when "First only" is on and the list has sprites.
			if (!BGEditorPrefs.ShowFirstSpriteOnly || list.Count == 0)
			{
				return;
			}
			// Groups sprites by source asset path. Sprites without a path are kept and put first.
			// A path holding one sprite keeps it, and a path holding three keeps only the first
			// after Sort.
			Dictionary<string, List<Sprite>> map = new Dictionary<string, List<Sprite>>();
			List<Sprite> noPath = new List<Sprite>();
			foreach (Sprite sprite in list)
			{
				string assetPath = AssetDatabase.GetAssetPath(sprite);
				if (string.IsNullOrEmpty(assetPath))
				{
					noPath.Add(sprite);
					continue;
				}
				List<Sprite> sprites;
				if (!map.TryGetValue(assetPath, out sprites))
				{
					sprites = new List<Sprite>();
					map[assetPath] = sprites;
				}
				sprites.Add(sprite);
			}
			list.Clear();
			list.AddRange(noPath);
			foreach (KeyValuePair<string, List<Sprite>> pair in map)
			{
				if (pair.Value.Count <= 1)
				{
					list.AddRange(pair.Value);
				}
				else
				{
					//sort, so we will get first sprite alphabetically
					BGSpriteEditorComplexA.Sort(pair.Value);
					list.Add(pair.Value[0]);
				}
			}
		}

		public override BGSpriteWithAttributes Load(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, BGFieldUnitySprite.SpriteLocation location)
		{
			Sprite sprite = null;
			SpriteAtlas spriteAtlas = null;
			if (location.Location == BGFieldUnitySprite.LocationEnum.Atlas && !string.IsNullOrEmpty(location.AssetPath))
			{
				SpritesCache.SpriteWithParent spriteWithParent;
				// On a miss the atlas is loaded and the sprite looked up by its sub-asset name;
				// both are cached together even if either is null.
				if (!cache.Get(location.FullPath, loader, out spriteWithParent))
				{
					spriteAtlas = loaderManager.TryToLoad<SpriteAtlas>(location.AssetPath, loader);
					if (spriteAtlas != null && !string.IsNullOrEmpty(location.SubAssetPath))
					{
						sprite = spriteAtlas.GetSprite(location.SubAssetPath);
					}
					cache.Add(loader, location.FullPath, spriteAtlas, sprite);
				}
				else
				{
					sprite = spriteWithParent.sprite;
					// The cached parent is cast back to SpriteAtlas.
					spriteAtlas = spriteWithParent.parent as SpriteAtlas;
				}
			}
			BGSpriteWithAttributes result = new BGSpriteWithAttributes(sprite, this, spriteAtlas, location: location);
			return result;
		}

		public static void ClearCache()
		{
			cache.Clear();
		}

		/// <summary>
		/// Unity calls OnPostprocessAllAssets after imports, deletions and moves, so cached atlases
		/// and sprites are dropped whenever assets change.
		/// </summary>
		private class PostProcessor : AssetPostprocessor
		{
			// ReSharper disable once UnusedMember.Local
			private static void OnPostprocessAllAssets(string[] importedAssets, string[] deletedAssets, string[] movedAssets, string[] movedFromAssetPaths)
			{
				ClearCache();
			}
		}
	}
}
