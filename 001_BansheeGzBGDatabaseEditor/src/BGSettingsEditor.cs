/*
 * Editor settings for the database are held in a static holder that loads them lazily from JSON
 * and writes them back. Load first looks for a "_settings.json" text asset next to the default
 * repo asset. Otherwise it uses a per-user file named from the repo asset GUID, and when that is
 * missing it falls back to a legacy location and then saves to the new path. The content is parsed
 * into a main model and an optional localization model, from either a type-name-to-JSON hashtable
 * or an older single-object format. Field helpers and SetColumnWidth call FireChange, which sets
 * Changed and raises OnChange, and Save serialises both models to Path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;

// ReSharper disable InconsistentNaming

namespace BansheeGz.BGDatabase.Editor
{
	#region Meta Settings
	/// <summary>
	/// Per-table editor view state, serialised with Unity's JsonUtility as part of the main
	/// settings model.
	/// </summary>
	[Serializable]
	public class BGMetaTableSettingsModel
	{
		public   bool                   FilterEnabled;
		public   string                 Filter;
		public   string                 NameField;
		public   string                 SortFieldId;
		public   bool                   SortFieldOrder;
		public   bool                   Pinned;
		public   float                  WidthId  = 40f;
		public   float                  WidthName=100f;
		public   float                  RowHeight = BGEditorUtility.MinRowHeight;
		public   BGSettingsEditorModel.HashtableId2Float Id2Width=new BGSettingsEditorModel.HashtableId2Float();

		/// <summary>
		/// Cache of the parsed NameField; NonSerialized, so only the string form is persisted.
		/// </summary>
		[NonSerialized]
		private BGId nameFieldId;

		public BGId NameFieldId
		{
			// Returns the cached id when it is set. Otherwise it parses NameField only when that
			// has exactly 22 characters, so null or any other length yields BGId.Empty without
			// throwing, and it caches the parsed value for later calls.
			get
			{
				if (!nameFieldId.IsEmpty) return nameFieldId;
				if (NameField == null || NameField.Length != 22) return BGId.Empty;
				nameFieldId = BGId.Parse(NameField);
				return nameFieldId;
			}

			set
			{
				// Keeps both forms in step: an empty id clears NameField to null, so the getter
				// then returns Empty.
				NameField = value.IsEmpty ? null : value.ToString();
				nameFieldId = value;
			}
		}

		/// <summary>
		/// Returns defaultValue when no width has been stored for the field.
		/// </summary>
		public float GetColumnWidth(BGId fieldId, float defaultValue = 100f) => BGUtil.Get(Id2Width, fieldId, defaultValue);

		public void SetColumnWidth(BGId fieldId, float value)
		{
			// Marks the settings as changed and notifies listeners; nothing is written to disk
			// until Save.
			Id2Width[fieldId] = value;
			BGSettingsEditor.FireChange();
		}

		public BGIdList      HiddenFields=new BGIdList();
		public List<string>  OrderFields =new List<string>();
		public List<string>  PinnedColumns = new List<string>();
		public string[]      FilterPresets;
		public bool          ACF;
	}
	#endregion

	public static class BGSettingsEditor
	{
		/// <summary>
		/// NotLoaded is the initial ErrorOnLoad value, so the first access through Model, Get or
		/// OkWithLoad triggers Load.
		/// </summary>
		public const   string   NotLoaded="Editor settings not loaded";
		public const   string   NotFound="Editor settings file not found";

		public static event Action OnChange;

		private static BGSettingsEditorModel     mainModel;
		/// <summary>
		/// Single cached secondary model; Get&lt;T&gt; returns it for any T other than
		/// BGSettingsEditorModel.
		/// </summary>
		private static BGEditorSettingsI localizationModel;

		[Serializable]
		public class BGHashtableString2String:BGHashtableForSerialization<string, string>
		{
		}

		/// <summary>
		/// Ok only reports the current state, while OkWithLoad retries Load first when an error is
		/// recorded.
		/// </summary>
		public static bool Ok => ErrorOnLoad==null;
		public static bool OkWithLoad
		{
			get
			{
				if (ErrorOnLoad != null) Load();
				return ErrorOnLoad==null;
			}
		}

		public static void FireChange()
		{
			Changed = true;
			OnChange?.Invoke();
		}

		public static BGSettingsEditorModel Model
		{
			get
			{
				// Retries loading on error, and if no main model results (for example when the
				// repo is not loaded) creates a default one, so this getter does not return null.
				if (ErrorOnLoad != null) Load();
				if (mainModel != null) return mainModel;
				mainModel=new BGSettingsEditorModel();
				return mainModel;
			}
		}

		public static T Get<T>() where T : class, BGEditorSettingsI
		{
			if (ErrorOnLoad != null) Load();
			var  type = typeof(T);
			if (type == typeof(BGSettingsEditorModel))
			{
				if (mainModel == null) mainModel = new BGSettingsEditorModel();
				return mainModel as T;
			}

			// The first call creates and caches a model of type T. A later call with a different T
			// gets that same instance cast with as, which can then be null.
			if (localizationModel==null) localizationModel=BGUtil.Create<T>(type);
			return localizationModel as T;
		}

		public static  string SettingsFolder
		{
			get
			{
				// Settings live under the user's Personal special folder.
				var  folder    = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				var  configDir = System.IO.Path.Combine(folder, "BGDatabaseSettings");
				return configDir;
			}
		}

		private static  string SettingsFileName
		{
			get
			{
				var  guid = RepoGuid;
				// Builds "BGS_" plus the repo GUID with a .json extension, so a GUID "abc" yields
				// "BGS_abc.json"; returns null when the GUID cannot be resolved.
				return guid==null ? null : System.IO.Path.ChangeExtension("BGS_" + guid, "json");
			}
		}

		public static  string RepoGuid
		{
			get
			{
				// Falls back to the asset at a fixed GUID when the default repo has no asset path;
				// returns null when neither a path nor a GUID is found.
				var assetPath =AssetDatabase.GetAssetPath(BGRepo.DefaultRepoAssetId);
				if (string.IsNullOrEmpty(assetPath)) assetPath = AssetDatabase.GUIDToAssetPath("3637ea689da0cff4b8d5c0fb5d609c15");
				if (string.IsNullOrEmpty(assetPath)) return null;

				var guid = AssetDatabase.AssetPathToGUID(assetPath);
				return string.IsNullOrEmpty(guid) ? null : guid;
			}
		}

		/// <summary>
		/// Callers check SettingsFileName for null first, because Path.Combine throws
		/// ArgumentNullException on a null argument.
		/// </summary>
		private static  string SettingsFilePath => System.IO.Path.Combine(SettingsFolder, SettingsFileName);

		/// <summary>
		/// Location that Save writes to: either the default-config asset file or the per-user
		/// settings file, as chosen by Load.
		/// </summary>
		public static  string Path                 { get; private set; }
		
		/// <summary>
		/// Set only by the legacy loader when the prefs path is relative; Load clears it first.
		/// </summary>
		public static  string RelativePath         { get; private set; }

		public static  bool   DefaultPathIsUsed    { get; private set; }
		
		public static  bool   Changed              { get; set; }

		public static void Load()
		{
			// Without a loaded repo, neither the default config nor the GUID-based file name can
			// be derived, so loading stops with an error.
			if (!BGRepo.Ok)
			{
				ErrorOnLoad = "Repo is not loaded";
				return;
			}

			RelativePath = null;
			string content;
			var requireSaveAfterLegacyLoad = false;


			// A settings asset next to the repo takes priority over the per-user file.
			var defaultConfig = DefaultConfig;
			if (defaultConfig != null)
			{
				content = defaultConfig.text;
				Path = BGEditorUtility.GetAbsolutePath(AssetDatabase.GetAssetPath(defaultConfig));
				DefaultPathIsUsed = true;
			}
			else
			{
				if (SettingsFileName == null)
				{
					ErrorOnLoad = NotFound;
					return;
				}
				var file = SettingsFilePath;

				if (File.Exists(file)) content = File.ReadAllText(file);
				else
				{
					// Cleared so the check after LoadLegacy reflects only errors that the legacy
					// loader itself sets.
					ErrorOnLoad = null;

					//try to load legacy settings

					content = SettingsLoaderLegacy.LoadLegacy(out _);

					if (content!=null && ErrorOnLoad==null)//and if was able to load all right the first time
					{
						requireSaveAfterLegacyLoad = true;
					}

					//if failed just create a new one
					else
					{
						// CreateFile writes an empty file and calls Load again, which now finds
						// that file. Content is then emptied so the Load(content) below also
						// resets to defaults.
						CreateFile();

						content = "";
						ErrorOnLoad = null;
					}
				}
					
				Path = file;
				DefaultPathIsUsed = false;
			}

			Load(content);

			BGColoringSettings.TryToLoad();

			// Legacy content is written once to the new per-user file, so later loads find it
			// directly.
			if (requireSaveAfterLegacyLoad) Save();
		}

		#region Default config
		/// <summary>
		/// A repo at Assets/Data/repo.asset gives Assets/Data/repo_settings; the next property adds
		/// .json to make Assets/Data/repo_settings.json.
		/// </summary>
		private static string DefaultConfigPath
		{
			get
			{
				if (BGRepo.DefaultRepoAssetId == 0) return null;
				var repoPath = AssetDatabase.GetAssetPath(BGRepo.DefaultRepoAssetId);
				if (string.IsNullOrEmpty(repoPath)) return null;

				//remove extension
				repoPath = System.IO.Path.ChangeExtension(repoPath, null);
				
				// add _setting
				return repoPath+"_settings";
			}
		}

		private static string DefaultConfigPathWithExtension
		{
			get
			{
				var configPath = DefaultConfigPath;
				if (string.IsNullOrEmpty(configPath)) return null;
				
				// add extension
				configPath = System.IO.Path.ChangeExtension(configPath, "json");

				return configPath;
			}
		}

		private static TextAsset DefaultConfig
		{
			get
			{
				var filePath = DefaultConfigPathWithExtension;
				return string.IsNullOrEmpty(filePath) ? null :AssetDatabase.LoadAssetAtPath<TextAsset>(filePath);
			}
		}
		#endregion


		public static  string ErrorOnLoad = NotLoaded;

		// localization model type
		private static readonly Type localizationModelType = BGUtil.GetType(BGLocalizationEditorUglyHacks.SettingsModelClass);


		private static BGEditorSettingsI NewLocalizationModel
		{
			get
			{
				// Returns null when the type is unknown or cannot be instantiated; exceptions are
				// swallowed so loading continues without localization settings.
				try
				{
					return localizationModelType==null?null:(BGEditorSettingsI) Activator.CreateInstance(localizationModelType);
				}
				catch
				{
					//ignore
				}

				return null;
			}
		}

		public static void Load(string settingsContent) => Load(settingsContent, ref mainModel, ref localizationModel);

		public static void Load(string settingsContent, ref BGSettingsEditorModel mainSettingsModel, ref BGEditorSettingsI localizationSettingsModel)
		{
			try
			{

              // Empty content resets both models to defaults.
              if (string.IsNullOrEmpty(settingsContent))
				{
					//reset everything
					mainSettingsModel = new BGSettingsEditorModel();
					localizationSettingsModel = NewLocalizationModel;
				}
				else
				{
					// "keys" within the first 16 characters marks the hashtable format; shorter
					// content or no match is read as the old single-object format.
					if (settingsContent.Length > 16 && settingsContent.Substring(0, 16).IndexOf("keys", StringComparison.Ordinal) != -1)
					{
						var main2Settings = JsonUtility.FromJson<BGHashtableString2String>(settingsContent) ?? new BGHashtableString2String();

						// Both models start null, so a type absent from the file stays null until
						// Model or Get creates a default lazily.
						mainSettingsModel = null;
						localizationSettingsModel = null;

						foreach (var pair in main2Settings)
						{
							// Each key is a type name and each value is that type's JSON. Unknown
							// types are logged and skipped, and every non-main type is assigned to
							// the localization model, so the last one read wins.
							var type = BGUtil.GetType(pair.Key);
							if (type == null)
							{
								Debug.Log(BGUtil.Format("Can not load settings for type $. This settings will be skipped.", pair.Key));
								continue;
							}

							var settings = JsonUtility.FromJson(pair.Value, type) as BGEditorSettingsI;
							if (type == typeof(BGSettingsEditorModel)) mainSettingsModel = settings as BGSettingsEditorModel; else localizationSettingsModel = settings;
						}
					}

					//old format
					else
					{
						mainSettingsModel = JsonUtility.FromJson<BGSettingsEditorModel>(settingsContent);

						// Localization parse failures are swallowed so the main settings still
						// load.
						try
						{
							if (localizationModelType != null)
							{
								if (!string.IsNullOrEmpty(mainSettingsModel.LocalizationSettings))
								{
									localizationSettingsModel = JsonUtility.FromJson(mainSettingsModel.LocalizationSettings, localizationModelType) as BGEditorSettingsI;
								}
								else localizationSettingsModel = NewLocalizationModel;
							}
						}
						catch
						{
							//ignore
						}
					}
				}

				// Reached only when nothing threw. An exception is logged and turned into
				// ErrorOnLoad instead, leaving Ok false, so Save refuses to write.
				ErrorOnLoad = null;
			}
			catch(Exception e)
			{
				Debug.LogException(e);
				ErrorOnLoad = BGUtil.Format("Error while loading editor settings: $", e.Message);
			}
		}

		public static string SettingsContent
		{
			get
			{
				// Null models are skipped here, but GetContent requires a non-null main model.
				mainModel?.BeforeSave(); 
				localizationModel?.BeforeSave();
				return GetContent(mainModel, localizationModel);
			}
		}

		public static string GetContent(BGSettingsEditorModel mainSettingsModel, BGEditorSettingsI localizationSettingsModel)
		{
			// Output uses the single-object format: the localization model is embedded as a JSON
			// string in LocalizationSettings (empty when absent), and the main model is
			// pretty-printed.
			mainSettingsModel.LocalizationSettings = localizationSettingsModel != null ? JsonUtility.ToJson(localizationSettingsModel) : "";
			var settings = JsonUtility.ToJson(mainSettingsModel, true);
			return settings;
		}

		public static void Save()
		{
			// Throws rather than writes when loading failed or no path is known.
			if(!Ok) throw new BGException("Editor config is not loaded: $", ErrorOnLoad);
			if(string.IsNullOrEmpty(Path)) throw new BGException("Setting file path is null");

			var dir  = System.IO.Path.GetDirectoryName(Path);
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

			File.WriteAllText(Path, SettingsContent);

			// When the asset next to the repo is used, it is re-imported so Unity picks up the new
			// text.
			if (DefaultPathIsUsed)
			{
				var asset = DefaultConfig;
				if (asset!=null) AssetDatabase.ImportAsset(AssetDatabase.GetAssetPath(asset));
			}

			Changed = false;
		}

		/// <summary>
		/// Wraps the editor text field so that the caller's action is followed by FireChange unless
		/// fireSettingChange is false; the overload and BoolField below follow the same pattern.
		/// </summary>
		public static void TextField(string message, string value, Action<string> action, bool fireSettingChange = true)
		{
			BGEditorUtility.TextField(message, value, s =>
			{
				action(s);
				if (fireSettingChange) FireChange();
			});
		}

		public static void TextField(GUIContent message, string value, Action<string> action, bool fireSettingChange = true)
		{
			BGEditorUtility.TextField(message, value, s =>
			{
				action(s);
				if (fireSettingChange) FireChange();
			});
		}

		public static void BoolField(GUIContent message, bool value, Action<bool> action, bool fireSettingChange = true)
		{
			BGEditorUtility.Toggle(message, value, s =>
			{
				action(s);
				if (fireSettingChange) FireChange();
			});
		}

		/// <summary>
		/// Creates the folder if needed, writes an empty per-user settings file, then reloads.
		/// </summary>
		public static void CreateFile()
		{
			var folder = SettingsFolder;
			if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
			File.WriteAllText(SettingsFilePath, "");
			Load();
		}


		/// <summary>
		/// Lookup order: the path stored in editor prefs under "BGS_" plus the repo GUID, then the
		/// general SettingsFile pref, then "&lt;repo name&gt;_settings.json" under the Assets
		/// folder, which is created empty and imported if missing.
		/// </summary>
		private static class SettingsLoaderLegacy
		{
			private static string SettingsFileLocationKey
			{
				get
				{
					var assetPath = AssetDatabase.GetAssetPath(BGRepo.DefaultRepoAssetId);
					if (string.IsNullOrEmpty(assetPath)) return null;

					var guid = AssetDatabase.AssetPathToGUID(assetPath);

					if (string.IsNullOrEmpty(guid)) return null;

					return "BGS_" + guid;
				}
			}

			private static  string SettingsFileLocation
			{
				get
				{
					var key = SettingsFileLocationKey;
					return string.IsNullOrEmpty(key) ? null : BGEditorPrefs.GetString(key);
				}
			}

			public  static string LoadLegacy(out string filePath)
			{
				filePath = SettingsFileLocation;
				if (string.IsNullOrEmpty(filePath))
				{
					filePath = BGEditorPrefs.SettingsFile;

					if (string.IsNullOrEmpty(filePath))
					{

						var settingsFileName = System.IO.Path.GetFileNameWithoutExtension(BGRepo.DefaultRepoAssetPath) + "_settings";
						filePath = System.IO.Path.ChangeExtension(System.IO.Path.Combine(Application.dataPath, settingsFileName), "json");
						if (!File.Exists(filePath))
						{
							File.WriteAllText(filePath, "");
							AssetDatabase.ImportAsset(System.IO.Path.Combine("Assets", System.IO.Path.ChangeExtension(settingsFileName, "json")));
						}
					}

					else if (!System.IO.Path.IsPathRooted(filePath))
					{

						// A relative prefs path is recorded and resolved against the repo asset's
						// directory, so "../cfg.json" beside Assets/Data/repo.asset becomes the
						// full path of Assets/cfg.json.
						BGSettingsEditor.RelativePath = filePath;

						if (BGRepo.DefaultRepoAssetId == 0)
						{
							BGSettingsEditor.ErrorOnLoad = "Can not identify database location- the origin of database is not known!";
							return null;
						}
						var databaseOrigin = BGEditorUtility.GetAbsolutePath(AssetDatabase.GetAssetPath(BGRepo.DefaultRepoAssetId));

						filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(databaseOrigin), filePath));
					}
				}

				// A missing file sets ErrorOnLoad and returns null, which makes Load create a
				// fresh per-user file instead.
				if (!File.Exists(filePath))
				{
					BGSettingsEditor.ErrorOnLoad = BGUtil.Format("Editor settings file does not exist at path $. You can change the path at at Settings->Main->Settings file", filePath);
					
					return null;
				}

				return File.ReadAllText(filePath);
			}
		}

	}

}
