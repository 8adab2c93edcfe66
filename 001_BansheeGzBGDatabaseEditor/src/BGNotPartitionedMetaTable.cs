/*
 * Editor table that lists the repo's metas that are not yet partitioned and accept a partitioning
 * field. Each row has an Enable button whose context menu adds a field named "dbPartition" of the
 * chosen type. After a field is added, the list is rebuilt from the repo and OnRebuild is raised
 * so listeners can refresh. Column widths are kept in fields that each column reads and writes.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGNotPartitionedMetaTable : BGTableView<BGMetaEntity>
	{
		public event Action OnRebuild;
		public BGNotPartitionedMetaTable() : base(null, null)
		{
			// The table height follows the window's split pane minus five minimum row heights.
			this.HeightProvider = (() => BGRepoWindow.Instance.SplitPaneHeight - BGEditorUtility.MinRowHeight * 5);
			this.Add(new BGTableView<BGMetaEntity>.ColumnString("Meta", (BGMetaEntity meta) => meta.Name, null)
			{
				GetWidth = (() => this.metaNameWidth),
				SetWidth = delegate(float w)
				{
					this.metaNameWidth = w;
				}
			});
			this.Add(new BGTableView<BGMetaEntity>.ColumnString("Meta Type", (BGMetaEntity meta) => BGMetaManagerA.GetManager(meta.GetType()).MetaTypeName.ToUpper(), null)
			{
				GetWidth = (() => this.metaTypeWidth),
				SetWidth = delegate(float w)
				{
					this.metaTypeWidth = w;
				}
			});
			// The menu lists Relation first, then the nullable types, then the non-nullable ones,
			// with separators between the groups.
			this.Add(new BGTableView<BGMetaEntity>.ColumnWithButton("Enable", () => BGStyle.CellButton, (BGMetaEntity model) => "Enable", delegate(BGMetaEntity meta)
			{
				GenericMenu genericMenu = new GenericMenu();
				genericMenu.AddDisabledItem(new GUIContent("Select field type:"));
				genericMenu.AddItem(new GUIContent(BGPartitionFieldTypeEnum.Relation.ToString()), false, delegate
				{
					this.AddPartition(meta, BGPartitionFieldTypeEnum.Relation);
				});
				genericMenu.AddSeparator("");
				genericMenu.AddItem(new GUIContent(BGPartitionFieldTypeEnum.IntNullable.ToString()), false, delegate
				{
					this.AddPartition(meta, BGPartitionFieldTypeEnum.IntNullable);
				});
				genericMenu.AddItem(new GUIContent(BGPartitionFieldTypeEnum.ShortNullable.ToString()), false, delegate
				{
					this.AddPartition(meta, BGPartitionFieldTypeEnum.ShortNullable);
				});
				genericMenu.AddItem(new GUIContent(BGPartitionFieldTypeEnum.ByteNullable.ToString()), false, delegate
				{
					this.AddPartition(meta, BGPartitionFieldTypeEnum.ByteNullable);
				});
				genericMenu.AddSeparator("");
				genericMenu.AddItem(new GUIContent(BGPartitionFieldTypeEnum.Int.ToString()), false, delegate
				{
					this.AddPartition(meta, BGPartitionFieldTypeEnum.Int);
				});
				genericMenu.AddItem(new GUIContent(BGPartitionFieldTypeEnum.Short.ToString()), false, delegate
				{
					this.AddPartition(meta, BGPartitionFieldTypeEnum.Short);
				});
				genericMenu.AddItem(new GUIContent(BGPartitionFieldTypeEnum.Byte.ToString()), false, delegate
				{
					this.AddPartition(meta, BGPartitionFieldTypeEnum.Byte);
				});
				genericMenu.ShowAsContext();
			})
			{
				GetWidth = (() => this.enableWidth),
				SetWidth = delegate(float w)
				{
					this.enableWidth = w;
				}
			});
			// Filled before Provider is set; Provider returns the same list instance, so later
			// Rebuild calls change the shown rows in place.
			this.Rebuild();
			this.Provider = (() => this.metas);
		}
		private void AddPartition(BGMetaEntity meta, BGPartitionFieldTypeEnum fieldType)
		{
			// Uses the meta's own repo to find the DbPartition meta, which the Relation case needs
			// as its target.
			BGMetaEntity partitionMeta = BGAddonPartition.GetPartitionMeta(meta.Repo);
			BGEditorUtility.ExitIf(partitionMeta == null, "Can not get $ meta", new object[]
			{
				"DbPartition"
			});
			switch (fieldType)
			{
			case BGPartitionFieldTypeEnum.Relation:
				// The constructed field is not kept; calling the constructor with meta and the
				// name is the step that adds the field.
				new BGFieldRelationSingle(meta, "dbPartition", partitionMeta);
				break;
			case BGPartitionFieldTypeEnum.Byte:
				new BGFieldByte(meta, "dbPartition");
				break;
			case BGPartitionFieldTypeEnum.Short:
				new BGFieldShort(meta, "dbPartition");
				break;
			case BGPartitionFieldTypeEnum.Int:
				new BGFieldInt(meta, "dbPartition");
				break;
			case BGPartitionFieldTypeEnum.ByteNullable:
				new BGFieldByteNullable(meta, "dbPartition");
				break;
			case BGPartitionFieldTypeEnum.ShortNullable:
				new BGFieldShortNullable(meta, "dbPartition");
				break;
			case BGPartitionFieldTypeEnum.IntNullable:
				new BGFieldIntNullable(meta, "dbPartition");
				break;
			default:
				throw new ArgumentOutOfRangeException("fieldType");
			}
			// Rebuilds first, so OnRebuild listeners see the updated list.
			this.Rebuild();
			// Copied to a local before the null check, so the handler checked is the one invoked.
			Action onRebuild = this.OnRebuild;
			if (onRebuild == null)
			{
				return;
			}
			onRebuild();
		}
		/// <summary>
		/// Clears the list and refills it from BGRepo.I (not meta.Repo, as AddPartition uses). A
		/// not-partitioned meta is kept only if SupportPartitioningField accepts it.
		/// </summary>
		public void Rebuild()
		{
			this.metas.Clear();
			new BGMetaPartitionModelProvider().ForEachNotPartitionedMeta(BGRepo.I, delegate(BGMetaEntity meta)
			{
				if (!BGAddonPartition.SupportPartitioningField(meta))
				{
					return;
				}
				this.metas.Add(meta);
			});
		}
		private readonly List<BGMetaEntity> metas = new List<BGMetaEntity>();
		/// <summary>
		/// Starting widths in pixels; the columns' SetWidth callbacks overwrite them when resized.
		/// </summary>
		private float metaNameWidth = 200f;
		private float metaTypeWidth = 80f;
		private float enableWidth = 60f;
	}
}
