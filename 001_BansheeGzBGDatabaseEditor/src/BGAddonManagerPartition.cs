/*
 * Provides the editor pane for the partition add-on and saves its partitions as resources whose
 * paths get the "bytes" extension.
 */
using System.IO;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGAddonManagerPartition : BGAddonManagerA
	{
		public override BGView GetView()
		{
			return new BGPanePartition();
		}
		public static void SaveRepo(BGAddonPartition addonPartitioning, string basicPath, BGRepoSavingContext context)
		{
			BGPartitionSaveModel model = addonPartitioning.Save(basicPath);
			model.ForEach(delegate(string path, byte[] bytes)
			{
				// For example "a/b.json" becomes "a/b.bytes", and a path with no extension gets
				// ".bytes" appended.
				string path2 = Path.ChangeExtension(path, "bytes");
				context.Add(new BGRepoSavingContext.SavingResource(path2, bytes));
			});
		}
	}
}
