/*
 * Editor tool that scans a folder, and optionally its subfolders, for assets the chosen asset
 * field can reference, and adds one row per asset whose path the table does not already store. It
 * can also delete rows whose field value is null. Choosing a field picks a worker based on the
 * field's asset loader, either Resources or Addressables. DoIt collects the stored paths in
 * normalized form, then Scan walks the files and hands each one to the worker's Process. Process
 * creates rows through a factory that puts rows of a nested table under the tool's owner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGToolAsset2Row : BGEntityTool
	{
		public override string Title => "Asset to row";
		protected override Vector2 Size => new Vector2(400, 300);

		public override string Description =>
			"This utility scans selected folder to find any asset, which can be assigned to selected field and insert a row to the selected table if asset is not already present in this table as a row. Optionally remove rows with null value";

		protected override bool RequireWindow => true;

		public override bool IsEnabled(BGMetaEntity meta)
		{
			// Hidden for metas that create their own rows and for the locales table.
			return !meta.IsManagingItsOwnEntities && !BGLocalizationUglyHacks.IsLocalesTable(meta);
		}


		private bool deleteRowsWithNullValue;
		private bool includeSubfolders;


		private BGToolAsset2RowWorker worker;
		/// <summary>
		/// Static so that it is shared by every instance. Each run of Open creates a new tool, so
		/// the last chosen folder is kept, and the Resources worker reads it directly.
		/// </summary>
		public static string folder;

		public override void Ui()
		{
			// The filter lists only fields that have an asset loader and store a string. Choosing
			// any other field clears the worker, and an unsupported loader throws.
			ShowField(Meta, worker?.field, f =>
			{
				if (!(f is BGAssetLoaderA.WithLoaderI asset))
				{
					worker = null;
					return;
				}

				switch (asset.AssetLoader)
				{
					case BGAssetLoaderResources _:
						worker = new BGToolAsset2RowWorkerResources(f, Owner);
						break;
					case BGAssetLoaderAddressables _:
						worker = new BGToolAsset2RowWorkerAddressables(f, Owner);
						break;
					default:
						throw new Exception("This asset loader- [" + asset.AssetLoader.Name + "] is not supported");
				}
			}, f => f is BGAssetLoaderA.WithLoaderI &&
					f is BGStorable<string>, "Asset field");

			BGEditorUtility.Toggle(new GUIContent("Delete rows with null value",
					"Turning this toggle on will result in removing all rows, which have null value."), deleteRowsWithNullValue,
				newVal => { deleteRowsWithNullValue = newVal; });
			BGEditorUtility.Toggle(new GUIContent("Include Subfolders", "Search for assets in all subfolders."),
				includeSubfolders, newVal => { includeSubfolders = newVal; });

			BGEditorUtility.Horizontal(() =>
			{
				// expose folder value here
				using (BGUsingEditor.DisableGUI(true))
				{
					EditorGUILayout.TextField("Folder :", folder, BGStyle.Editor_textField);
				}

				if (GUILayout.Button("Choose", BGStyle.Button, GUILayout.Width(80)))
				{
					// A field must be chosen first, because the new folder is checked by the
					// current worker right after it is assigned.
					BGEditorUtility.ExitIf(worker == null, "Please, choose the field first");
					BGEditorUtility.OpenFolderInProject("Choose folder:",
						null,
						newVal =>
						{
							folder = newVal;
							worker.IsValid();
						}
					);
				}
			});
		}

		public override void DoIt()
		{
			BGEditorUtility.ExitIf(worker == null, "Please, choose the field");
			BGEditorUtility.ExitIf(folder == null, "Please, choose the folder");
			// Checked again here because the folder may have been chosen while a different field,
			// and so a different worker, was selected.
			worker.IsValid();

			var protection = BGAddonManagerModding.RepoProtection;
			BGEditorUtility.ExitIf(protection != null && protection.IsAddDisabled(Meta.Id),
				"Adding to this table is prohibited by data protection");

			var addedCount = 0;
			var meta = Meta;
			var field = worker.field;
			var fieldStorable = (BGStorable<string>) field;

			//scan entities
			var existingValues = new HashSet<string>();
			// Empty stored values are skipped, so they never block an asset from being added.
			meta.ForEachEntity(entity =>
			{
				var stored = fieldStorable.GetStoredValue(entity.Index);
				if (string.IsNullOrEmpty(stored))
				{
					return;
				}

				// Paths are normalized so separator style does not matter: "Icons/a" and "Icons\a"
				// both become "Icons*a".
				existingValues.Add(GetSafeVal(stored));
			});

			Scan(ref addedCount, field, existingValues, new DirectoryInfo(folder));

			var deleteRows = new HashSet<BGEntity>();
			if (deleteRowsWithNullValue)
			{
				// This runs after the scan, so rows just added are checked too. Rows protected
				// from deletion are kept.
				var list = meta.FindEntities();
				if (list != null)
				{
					foreach (var entity in list)
					{
						//skip protection
						if (protection != null && protection.IsDeleteDisabled(entity.MetaId, entity.Id))
						{
							continue;
						}

						if (field.GetValue(entity.Index) != null)
						{
							continue;
						}
						deleteRows.Add(entity);
					}
				}

				if (deleteRows.Count > 0)
				{
					meta.DeleteEntities(deleteRows);
				}
			}

			BGEditorUtility.ExitOk(
				"Import completed. $ rows added, $ rows deleted. Review the changes in BGDatabase window and confirm the changes by pressing 'Save' or revert them by pressing 'Reload'.",
				addedCount, deleteRows.Count
			);
		}

		private void Scan(ref int addedCount, BGField field, HashSet<string> existingValues, DirectoryInfo di)
		{
			// Only files directly inside di are read here. Unity's ".meta" sidecar files are
			// skipped.
			var fileInfos = di.GetFiles();
			foreach (var fileInfo in fileInfos)
			{
				var extension = fileInfo.Extension;
				if (string.Equals(".meta", extension))
				{
					continue;
				}

				if (worker.Process(fileInfo, existingValues))
				{
					addedCount++;
				}
			}

			// Recursion happens only when subfolders are included, and every level shares the same
			// counter and value set.
			if (!includeSubfolders)
			{
				return;
			}

			var dirInfos = di.GetDirectories();
			foreach (var directoryInfo in dirInfos)
			{
				Scan(ref addedCount, field, existingValues, directoryInfo);
			}
		}

		private static string GetSafeVal(string val)
		{
			return val.Replace('/', '*').Replace('\\', '*');
		}
		
		internal abstract class BGToolAsset2RowWorker
		{
			protected readonly BGAssetLoaderA loader;

			/// <summary>
			/// By default a row is created in the field's own meta. For a nested meta with an
			/// owner, the row is created under that owner.
			/// </summary>
			protected readonly Func<BGEntity> factory;


			public readonly BGField field;
			protected readonly BGStorable<string> fieldStorable;

			public abstract bool Process(FileInfo fileInfo, HashSet<string> existingValues);

			protected BGToolAsset2RowWorker(BGField field, BGEntity owner)
			{
				this.field = field;
				fieldStorable = (BGStorable<string>) field;

				loader = ((BGAssetLoaderA.WithLoaderI) field).AssetLoader;

				factory = () => field.Meta.NewEntity();
				if (field.Meta is BGMetaNested nested && owner != null)
				{
					factory = () => nested.NewEntity(owner);
				}
			}

			public virtual void IsValid() { }
		}

		internal class BGToolAsset2RowWorkerResources : BGToolAsset2RowWorker
		{
			private readonly MethodInfo loadMethod;

			public BGToolAsset2RowWorkerResources(BGField field, BGEntity owner) : base(field, owner)
			{
				// Load is generic and the value type is known only at run time, so Load<T>(string)
				// is closed over the field's value type by reflection.
				loadMethod = typeof(BGAssetLoaderA).GetMethod("Load", new[] {typeof(string)})
					.MakeGenericMethod(field.ValueType);
			}

			/// <summary>
			/// Walks up from di and prepends each folder name until it reaches a folder named
			/// "Resources", then returns the path below it. Example: Assets/Resources/Icons/Small
			/// gives "Icons/Small", joined with the platform separator. It returns null if
			/// Application.dataPath or the filesystem root is reached first.
			/// </summary>
			private static string GetRelativePath(DirectoryInfo di)
			{
				// traverse up until we reach the resources folder
				var path = "";
				while (di != null)
				{
					if (di.FullName.Equals(Application.dataPath))
					{
						break;
					}

					if (di.Name.Equals("Resources"))
					{
						return path;
					}

					if (path.Length > 0)
					{
						path = Path.DirectorySeparatorChar + path;
					}

					path = di.Name + path;

					di = di.Parent;
				}

				return null;
			}


			public override void IsValid()
			{
				BGEditorUtility.ExitIf(GetRelativePath(new DirectoryInfo(folder)) == null,
					"Path should be under Resources folder");
			}

			public override bool Process(FileInfo fileInfo, HashSet<string> existingValues)
			{
				var relativeDir = GetRelativePath(fileInfo.Directory);
				if (relativeDir == null)
				{
					return false;
				}

				// Resources paths carry no extension: Assets/Resources/Icons/star.png becomes
				// "Icons/star".
				var fileName = Path.GetFileNameWithoutExtension(fileInfo.Name);
				var final = Path.Combine(relativeDir, fileName);
				var pathSafe = GetSafeVal(final);

				//already has such asset
				if (existingValues.Contains(pathSafe))
				{
					return false;
				}

				// A result that is not a UnityEngine.Object, or that equals null under Unity's
				// overloaded ==, adds no row.
				var result = loadMethod.Invoke(loader, new object[] {final});
				if (!(result is Object unityObject) || unityObject == null)
				{
					return false;
				}

				var toAdd = factory();
				toAdd.Name = fileName;
				// The row is named after the file, and it stores the path as is, not the
				// normalized form.
				fieldStorable.SetStoredValue(toAdd.Index, final);

				return true;
			}
		}

		internal class BGToolAsset2RowWorkerAddressables : BGToolAsset2RowWorker
		{
			private readonly BGAssetLoaderManagerAddressables manager = new BGAssetLoaderManagerAddressables();

			public BGToolAsset2RowWorkerAddressables(BGField field, BGEntity owner) : base(field, owner)
			{
			}

			/// <summary>
			/// Converts the absolute file path to a project-relative one, loads it as the field's
			/// value type, and asks the manager for its addressable path. Any exception counts as
			/// not added.
			/// </summary>
			public override bool Process(FileInfo fileInfo, HashSet<string> existingValues)
			{
				try
				{
					var rel = BGEditorUtility.GetRelativePath(fileInfo.FullName);
					if (rel == null)
					{
						return false;
					}

					var r = AssetDatabase.LoadAssetAtPath(rel, field.ValueType);
					if (r == null)
					{
						return false;
					}

					// A null path means the asset cannot be resolved by this loader, so it is
					// skipped.
					var path = manager.ResolvePath(loader, r);
					if (path == null)
					{
						return false;
					}

					//must be resolvable && not already in List
					if (existingValues.Contains(GetSafeVal(path)))
					{
						return false;
					}

					var toAdd = factory();
					toAdd.Name = Path.GetFileNameWithoutExtension(fileInfo.FullName);
					fieldStorable.SetStoredValue(toAdd.Index, path);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}
	}
}
