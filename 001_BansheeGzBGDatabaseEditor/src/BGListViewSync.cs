#if UNITY_EDITOR
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGListViewSync : BGListView<BGSyncModel>
	{
		public BGListViewSync() : base("Jobs", null)
		{
			Provider = () => BGSettingsEditor.Model.SyncList;
		}

		protected override void ItemUi(BGSyncModel item, GUIStyle guiStyle, bool isCurrent)
		{
			var jobName = "unknown";
			try
			{
				jobName = BGAttribute.GetName(BGUtil.GetType(item.JobType));
			}
			catch (Exception)
			{
				// ignore
			}

			GUILayout.Label("[" + jobName + "] " + item.Name, guiStyle);
		}
	}
}
#endif
