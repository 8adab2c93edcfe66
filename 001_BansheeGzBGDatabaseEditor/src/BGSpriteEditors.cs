/*
 * Routes sprite field input to one of four sprite editors. A dropped object is classified by its
 * type: an atlas, a texture or GameObject (judged through its importer), or a sprite (judged by
 * whether its file is single). A chosen file path is first tried as an atlas and otherwise judged
 * by its importer. Each route checks the field's location constraint before handing the object and
 * its path to the chosen editor's OnDrag or OnFileChosen. The order of the editors array fixes
 * which editor each property and each GetEditor index returns.
 */
using System;
using System.Linq;
using UnityEditor;
using UnityEditor.U2D;
using UnityEngine;
using UnityEngine.U2D;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGSpriteEditors
	{
		/// <summary>
		/// The properties read fixed slots of editors: Single 0, Multiple 1, SpriteAtlas 2,
		/// NoProtocol 3; reordering the array changes all of them.
		/// </summary>
		private BGSpriteEditor NoProtocolEditor
		{
			get { return editors[3]; }
		}

		private BGSpriteEditor SingleEditor
		{
			get { return editors[0]; }
		}


		private BGSpriteEditor MultipleEditor
		{
			get { return editors[1]; }
		}

		private BGSpriteEditor SpriteAtlasEditor
		{
			get { return editors[2]; }
		}

		//all sprites at single array
		private readonly BGSpriteEditor[] editors =
		{
			new BGSpriteEditorSingle(),
			new BGSpriteEditorMultiple(),
			new BGSpriteEditorSpriteAtlas(),
			new BGSpriteEditorNoProtocol(),
		};

		public void OnDragValue(BGEntityViewContext context, BGFieldUnityAssetA<Sprite> field, BGEntity entity, Object obj, BGAssetLoaderManagerA loaderManager)
		{
			// Only atlases, sprites, textures and GameObjects pass; any other type exits with its
			// full name in the message.
			BGEditorUtility.ExitIf(!(obj is SpriteAtlas) && !(obj is Sprite) && !(obj is Texture2D) && !(obj is GameObject), "Please, chose Sprite or SpriteAtlas or Texture2D object! $ type is not supported by sprite field", obj.GetType().FullName);


			//try to load
			string path = null;
			try
			{
				// The path is resolved with the field's loader before an editor is chosen, so an
				// object the loader can't address stops the drop here.
				path = loaderManager.ResolvePath(field.AssetLoader, obj);
			}
			catch (Exception e)
			{
				BGEditorUtility.Exit("This object path can not be resolved with field's loader= $. Error: $", field.AssetLoader.Name, e.Message);
			}


			//Type is known, let's find proper protocol
			BGSpriteEditor editor = null;
			try
			{
				if (obj is SpriteAtlas)
				{
					ExitIfConstraintIsInvalid((BGFieldUnitySprite) field, BGFieldUnitySprite.LocationConstraintEnum.Atlas);
					editor = SpriteAtlasEditor;
				}
				else if(obj is Texture2D || obj is GameObject)
				{
					// Textures and GameObjects, such as PSB files, are classified through the
					// importer at their asset path.
					string assetPath = GetAssetPath(obj);
					AssetImporter importer = AssetImporter.GetAtPath(assetPath);
					if (importer == null)
					{
						throw new Exception("Can not get an asset importer at path " + assetPath);
					}
					editor = GetEditorByImporter(importer, (BGFieldUnitySprite) field, assetPath);
				}
				else if (obj is Sprite)
				{
					Sprite sprite = (Sprite) obj;
					string assetPath = AssetDatabase.GetAssetPath(sprite);
					if (string.IsNullOrEmpty(assetPath))
					{
						throw new BGException("Can not find asset path for this sprite");
					}

					// A sprite whose file is not imported as Multiple is stored as a file;
					// otherwise it is stored as a folder location.
					if (IsSingleSprite(sprite))
					{
						ExitIfConstraintIsInvalid((BGFieldUnitySprite) field, BGFieldUnitySprite.LocationConstraintEnum.File);
						editor = SingleEditor;
					}
					else
					{
						ExitIfConstraintIsInvalid((BGFieldUnitySprite) field, BGFieldUnitySprite.LocationConstraintEnum.Folder);
						editor = MultipleEditor;
					}
				}
			}
			catch (Exception e)
			{
				// ExitGUIException is rethrown so Unity's GUI exit still works; other errors are
				// logged and shown through Exit.
				if (e is ExitGUIException) throw;
				Debug.LogException(e);
				BGEditorUtility.Exit(e.Message);
			}


			//now let's try to drop it to selected sprite
			editor.OnDrag(context, field, entity, loaderManager, obj, path);
		}

		/// <summary>
		/// Only TextureImporter and PSB importers are handled; any other importer leaves editor
		/// null and throws below.
		/// </summary>
		private BGSpriteEditor GetEditorByImporter(AssetImporter assetImporter, BGFieldUnitySprite spriteField, string path)
		{
			BGSpriteEditor editor = null;
			if (assetImporter is TextureImporter)
			{
				TextureImporter textureImporter = (TextureImporter)assetImporter;
				// Textures not imported as Sprite type are refused.
				if (textureImporter.textureType != TextureImporterType.Sprite)
				{
					throw new BGException("Only textures with \"Sprite\" type are supported!");
				}
				editor = GetEditorBySpriteMode(textureImporter.spriteImportMode, spriteField, path);
			}
// Psb Files
			else if (IsPsb(assetImporter))
			{
				TextureImporterSettings psbImporterSettings = GetPsbSettings(assetImporter);
				if (psbImporterSettings.textureType != TextureImporterType.Sprite)
				{
					throw new Exception("Texture type is not a sprite");
				}
				// The PSB settings keep spriteMode as an int, so it is cast to SpriteImportMode.
				editor = GetEditorBySpriteMode((SpriteImportMode)psbImporterSettings.spriteMode, spriteField, path);
			}
			if (editor == null)
			{
				throw new Exception("Can not create a sprite editor for asset importer of type " + assetImporter.GetType().FullName);
			}

			return editor;
		}

		private BGSpriteEditor GetEditorBySpriteMode(SpriteImportMode mode, BGFieldUnitySprite spriteField, string path)
		{
				BGSpriteEditor editor;
				switch (mode)
				{
					case SpriteImportMode.Single:
						ExitIfConstraintIsInvalid(spriteField, BGFieldUnitySprite.LocationConstraintEnum.File);
						// Needs at least one Sprite sub-asset at the path.
						Object obj = AssetDatabase.LoadAllAssetsAtPath(path).First(o => o is Sprite);
						if (obj == null)
						{
							throw new BGException("Can not load sprite from path $!", path);
						}
						editor = SingleEditor;
						break;
					case SpriteImportMode.Multiple:
						ExitIfConstraintIsInvalid(spriteField, BGFieldUnitySprite.LocationConstraintEnum.Folder);
						editor = MultipleEditor;
						break;
					// Other modes, such as None or Polygon, are refused.
					default:
						throw new Exception("Unsupported spriteMode=" + mode);
				}
				return editor;
		}

		public static TextureImporterSettings GetPsbSettings(AssetImporter assetImporter)
		{
			// Reads the importer's private m_TextureImporterSettings field by name.
			return BGPrivate.GetField<TextureImporterSettings>(assetImporter, "m_TextureImporterSettings");
		}

		public static bool IsPsb(AssetImporter assetImporter)
		{
			// PSB importers are matched by full type name rather than by type.
			return assetImporter.GetType().FullName == "UnityEditor.U2D.PSD.PSDImporter";
		}

		public void OnFileChosen(BGEntityViewContext context, BGFieldUnitySprite spriteField, BGEntity entity, BGAssetLoaderManagerA loaderManager, string newPath)
		{
			// An atlas is tried first; if the path loads as one, the atlas editor takes it and the
			// rest is skipped.
			SpriteAtlas spriteAtlas = loaderManager.TryToLoad<SpriteAtlas>(newPath, spriteField.AssetLoader);

			if (spriteAtlas != null)
			{
				ExitIfConstraintIsInvalid(spriteField, BGFieldUnitySprite.LocationConstraintEnum.Atlas);
				SpriteAtlasEditor.OnFileChosen(context, spriteField, entity, loaderManager, spriteAtlas, newPath);
				return;
			}

			Object asset = loaderManager.TryToLoad<Object>(newPath, spriteField.AssetLoader);
			BGEditorUtility.ExitIf(asset == null, "Can not load an asset (texture/atlas) with selected field loader [$]", spriteField.AssetLoader.GetType().Name);

			// Otherwise the asset's importer decides between the single-file and folder editors.
			if (IsSingleSprite(asset))
			{
				ExitIfConstraintIsInvalid(spriteField, BGFieldUnitySprite.LocationConstraintEnum.File);
				SingleEditor.OnFileChosen(context, spriteField, entity, loaderManager, asset, newPath);
			}
			else
			{
				ExitIfConstraintIsInvalid(spriteField, BGFieldUnitySprite.LocationConstraintEnum.Folder);
				MultipleEditor.OnFileChosen(context, spriteField, entity, loaderManager, asset, newPath);
			}
		}

		//get editor by index
		public BGSpriteEditor GetEditor(int index)
		{
			return editors[index];
		}


		//helpers
		public bool ShowNoValue(BGEntityViewContext context, BGFieldViewContext fieldContext, BGFieldUnitySprite assetField,
			BGAssetLoaderManagerA loaderManager, BGEntity entity, out Rect buttonRect)
		{
			// An empty value is drawn by the no-protocol editor with a null value.
			return NoProtocolEditor.ShowValue(context, fieldContext, assetField, loaderManager, entity, null, out buttonRect);
		}


		private static string GetAssetPath(Object obj)
		{
			string path = AssetDatabase.GetAssetPath(obj);
			if (string.IsNullOrEmpty(path))
			{
				throw new Exception("Can not get path for this asset");
			}
			return path;
		}

		private void ExitIfConstraintIsInvalid(BGFieldUnitySprite spriteField, BGFieldUnitySprite.LocationConstraintEnum constraint)
		{
			// None means no constraint, so every location passes.
			if (spriteField.LocationConstraint == BGFieldUnitySprite.LocationConstraintEnum.None)
			{
				return;
			}
			// Constraints are bit flags: if LocationConstraint has only the Atlas bit, a File
			// check ANDs to zero and exits.
			bool hasBadConstraint = (spriteField.LocationConstraint & constraint) == 0;
			BGEditorUtility.ExitIf(hasBadConstraint, "This field has location constraint, which does not allow following sprite location: " + constraint + ". You can change constraints at Configuration -> [YouTableName] -> [YouFieldName]-> Settings(gear) icon");
		}

		private bool IsSingleSprite(Object obj)
		{
			string path = GetAssetPath(obj);
			AssetImporter importer = AssetImporter.GetAtPath(path);
			if (importer is TextureImporter)
			{
				TextureImporter textureImporter = (TextureImporter)importer;
				// Any mode but Multiple, including None or Polygon, counts as single.
				return textureImporter.spriteImportMode != SpriteImportMode.Multiple;
			}
			if (IsPsb(importer))
			{
				TextureImporterSettings psbSettings = GetPsbSettings(importer);
				// For PSB files only the Single mode counts as single.
				return psbSettings.spriteMode == (int) SpriteImportMode.Single;
			}
			// Other importers can't be classified and throw.
			throw new Exception("Unsupported asset importer of type " + importer.GetType().FullName);
		}
	}
}
