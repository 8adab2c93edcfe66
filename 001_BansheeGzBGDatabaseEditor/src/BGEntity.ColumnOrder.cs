/*
 * Keeps a per-entity column order for the entity table, saved as a list of id strings in the
 * editor settings model, and applies it. Sort compares columns by id in three tiers: positions
 * from the saved list come first, then service columns by fixed position, then regular fields in
 * the order ForEachField visits them. The nested FieldsTable shows the same ordering as a list of
 * names. Its move buttons swap the selected entry with a neighbour, save the whole list and invoke
 * OnChange so the owner can redraw.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

#pragma warning disable 1591

namespace BansheeGz.BGDatabase.Editor
{
	public class BGEntityColumnOrder
	{
		//service column IDs
		internal static readonly BGId
			IdId                   = new BGId("0j5h6+Lwn0ewQ8jLDSdB5g"),
			DeleteId               = new BGId("9lphVHAqxUWBt2frnu7DwQ"),
			ValidId                = new BGId("gF/JHCtLxkSlRuwSLY5shQ"),
			IndexId                = new BGId("euWR8mIRgkGT8YGvjtG+eA"),
			SelectedId             = new BGId("ytYyC/RwDEK4LJkx9IFlZw"),
			PopupEditorId          = new BGId("7mKO5CjaxEqSwNpDbat99A"),
			DataProtectionEditId   = new BGId("Fj2aEAE+q0e/KEb6nPZiwA");

		//i don't like to use BGId as a key, this is a special case.
		private static readonly Dictionary<BGId, int> ServiceId2Position = new Dictionary<BGId, int>
		{
			{IdId, -8},
			{SelectedId, -7},			
			{DeleteId, 8},
			{DataProtectionEditId, 9},
			{ValidId, -4},
			{PopupEditorId, -3},
			{IndexId, -2},
		};

		private readonly BGMetaEntity meta;

		private FieldsTable table;
		/// <summary>
		/// True when a saved order exists for this entity.
		/// </summary>
		public bool On => !BGUtil.IsEmpty(BGSettingsEditor.Model.GetFieldsOrderList(meta.Id));

		public Action OnChange { get; set; }

		public BGEntityColumnOrder(BGMetaEntity meta)
		{
			this.meta = meta;
		}

		public void Gui()
		{
			BGEditorUtility.HelpBox("Choose the column and move it up or down", MessageType.Info);

			BGEditorUtility.Assign(ref table, () => new FieldsTable(this) {HeightProvider = () => 500});
			table.Gui();
		}

		/// <summary>
		/// Maps each saved id string to its index in the list; a repeated id keeps its last index
		/// because the indexer overwrites.
		/// </summary>
		private static Dictionary<BGId, int> GetFieldPositions(List<string> list)
		{
			var dictionary = new Dictionary<BGId, int>();
			for (var i = 0; i < list.Count; i++)
			{
				dictionary[BGId.Parse(list[i])] = i;
			}

			return dictionary;
		}

		/// <summary>
		/// Index of each field in meta iteration order, used as the last tie-breaker; Add throws if
		/// two fields share an id.
		/// </summary>
		private static Dictionary<BGId, int> GetFieldsIndexes(BGMetaEntity meta)
		{
			var id2FieldPos = new Dictionary<BGId, int>();
			var index       = 0;
			meta.ForEachField(field => id2FieldPos.Add(field.Id, index++));
			return id2FieldPos;
		}

		public void Sort(List<BGTableView<BGEntity>.Column> columns)
		{
			// A missing saved list is treated as empty, so ordering falls back to service
			// positions and field order.
			var id2Pos = GetFieldPositions(BGSettingsEditor.Model.GetFieldsOrderList(meta.Id) ?? new List<string>());

			var id2FieldPos = GetFieldsIndexes(meta);

			columns.Sort((o1, o2) => CompareById(id2Pos, id2FieldPos, GetColumnId(meta, o1), GetColumnId(meta, o2)));
		}

		/// <summary>
		/// Service columns are recognised by their short Name, and an unknown one throws. The Id
		/// column needs both the name "Id" and BGIdColumnI, so a regular field named Id is looked
		/// up as a field. A name with no matching field yields BGId.Empty.
		/// </summary>
		internal static BGId GetColumnId(BGMetaEntity meta, BGTableView<BGEntity>.Column column)
		{
			if (column.IsServiceColumn)
			{
				switch (column.Name)
				{
					case "#":
						return IndexId;
					case "Ok":
						return ValidId;
					case "D":
						return DeleteId;
					case "S":
						return SelectedId;
					case "F":
						return PopupEditorId;
					case "E":
						return DataProtectionEditId;
					default:
						throw new BGException("Unknown service column: $", column.Name);
				}
			}

			if (string.Equals(column.Name, "Id") && column is BGIdColumnI) return IdId;

			var field = meta.GetField(column.Name, false);

			return field?.Id ?? BGId.Empty;
		}
		
		/// <summary>
		/// Example: saved list [F2, Selected] with columns F1, F2, Selected, Delete. F2 (0) sorts
		/// before Selected (1), and both sort before the unsaved ones. Then F1 against Delete (8)
		/// returns -Sign(8) = -1, so F1 sorts before Delete.
		/// </summary>
		private static int CompareById(Dictionary<BGId, int> id2Pos, Dictionary<BGId, int> id2FieldPos, BGId o1Id,
			BGId o2Id)
		{
			if (o1Id == o2Id) return 0; //to be sure that we don't compare with itself

			//search for positions first
			if (!id2Pos.TryGetValue(o1Id, out var o1Pos)) o1Pos = -1;
			if (!id2Pos.TryGetValue(o2Id, out var o2Pos)) o2Pos = -1;

			bool positionFound1 = o1Pos != -1, positionFound2 = o2Pos != -1;

			if (positionFound1 && positionFound2) return o1Pos.CompareTo(o2Pos);

			if (positionFound1) return -1;

			if (positionFound2) return 1;

			//check if they are service columns
			if (!ServiceId2Position.TryGetValue(o1Id, out o1Pos)) o1Pos = -1;
			if (!ServiceId2Position.TryGetValue(o2Id, out o2Pos)) o2Pos = -1;

			bool serviceColumn1 = o1Pos != -1, serviceColumn2 = o2Pos != -1;

			if (serviceColumn1 && serviceColumn2) return o1Pos.CompareTo(o2Pos);
			// A service column against a regular field is decided by the sign of its fixed
			// position, e.g. IndexId (-2) returns -1 and sorts first.
			if (serviceColumn1) return Math.Sign(o1Pos);
			if (serviceColumn2) return -Math.Sign(o2Pos);

			return id2FieldPos.Get(o1Id).CompareTo(id2FieldPos.Get(o2Id));
		}

		#region nested types

		private class FieldsTable : BGTableView<BGObjectWithNameI>
		{
			private readonly BGEntityColumnOrder columnOrder;

			private readonly List<BGObjectWithNameI> fieldsList = new List<BGObjectWithNameI>();

			private BGObjectWithNameI selected;

			public FieldsTable(BGEntityColumnOrder columnOrder)
			{
				this.columnOrder = columnOrder;
				UseScrollView    = true;

				// Rebuilt on every call with fresh WannaBeField instances: five service entries,
				// then the real fields, then the delete entry. It is re-sorted only when a saved
				// order exists.
				Provider = () =>
				{
					var meta = columnOrder.meta;

					fieldsList.Clear();

					fieldsList.Add(new WannaBeField(IdId, "_id"));
					fieldsList.Add(new WannaBeField(ValidId, "_isValid (may be hidden)"));
					fieldsList.Add(new WannaBeField(IndexId, "_index"));
					fieldsList.Add(new WannaBeField(SelectedId, "_selected"));
					fieldsList.Add(new WannaBeField(PopupEditorId, "_popupEditor (may be hidden)"));

					meta.ForEachField(field => fieldsList.Add(field));

					fieldsList.Add(new WannaBeField(DeleteId, "_deleteButton"));

					var list = BGSettingsEditor.Model.GetFieldsOrderList(meta.Id);

					if (list == null || list.Count <= 0) return fieldsList;

					var id2Pos      = GetFieldPositions(list);
					var id2FieldPos = GetFieldsIndexes(meta);

					fieldsList.Sort((o1, o2) => CompareById(id2Pos, id2FieldPos, o1.Id, o2.Id));
					return fieldsList;
				};

				Add(new ColumnString("Name", field => field.Name)
				{
					GetWidth = () => 240
				});
				// Clicking the selected row clears the selection and clicking another row selects
				// it, so at most one entry is selected.
				Add(new ColumnBool("Selected", field => Equals(selected, field), (field, val) => selected = Equals(selected, field) ? null : field)
				{
					GetWidth = () => 60
				});
			}

			protected override void AdditionalHeader()
			{
				BGEditorUtility.Horizontal(BGStyle.TableBack, () =>
				{
					if (BGEditorUtility.Button("Move up", 80))
					{
						BGEditorUtility.ExitIf(selected == null, "Please, choose a column first");
						MoveColumn(selected, true);
					}

					if (BGEditorUtility.Button("Move down", 82))
					{
						BGEditorUtility.ExitIf(selected == null, "Please, choose a column first");
						MoveColumn(selected, false);
					}

					if (BGEditorUtility.Button("Reset to default", 110))
					{
						// An empty list turns On off and restores the default ordering.
						BGSettingsEditor.Model.SetFieldsOrderList(columnOrder.meta.Id, new List<string>());
						columnOrder.OnChange?.Invoke();
					}

					GUILayout.FlexibleSpace();
				});
			}

			private void MoveColumn(BGObjectWithNameI field, bool up)
			{
				// Index -1 (selection not in the list) fails both move checks, so nothing is
				// saved.
				var list  = Provider();
				var index = list.IndexOf(field);

				var canMoveUp   = up && index > 0;
				var canMoveDown = up == false && index < list.Count - 1 && index >= 0;

				if (canMoveUp) Swap(list, index, index - 1);
				else if (canMoveDown) Swap(list, index, index + 1);
				else return;

				//remove dups
				var toSave = new List<string>();
				foreach (var it in list)
				{
					var s = it.Id.ToString();
					if (toSave.Contains(s)) continue;

					toSave.Add(s);
				}

				BGSettingsEditor.Model.SetFieldsOrderList(columnOrder.meta.Id, toSave);
				columnOrder.OnChange?.Invoke();
				// Ends the current GUI pass right after the change so the rest of it is not drawn
				// from stale state.
				GUIUtility.ExitGUI();
			}

			private void Swap(List<BGObjectWithNameI> list, int index1, int index2)
			{
				(list[index1], list[index2]) = (list[index2], list[index1]);
			}
		}

		/// <summary>
		/// Stands in for a service column in the order list. Equality is by id only, which lets the
		/// freshly rebuilt instances from Provider match the stored selection in Equals and
		/// IndexOf.
		/// </summary>
		internal class WannaBeField : BGObjectWithNameI
		{
			private readonly BGId    id;

			private readonly string name;

			public WannaBeField(BGId id, string name)
			{
				this.id   = id;
				this.name = name;
			}

			public BGId Id => id;

			public string Name => name;

			#region equals

			protected bool Equals(WannaBeField other)
			{
				return id.Equals(other.id);
			}

			public override bool Equals(object obj)
			{
				if (obj is null) return false;

				if (ReferenceEquals(this, obj)) return true;


				if (obj.GetType() != GetType()) return false;


				return Equals((WannaBeField) obj);
			}

			public override int GetHashCode()
			{
				return id.GetHashCode();
			}


			public static bool operator ==(WannaBeField left, WannaBeField right)
			{
				return Equals(left, right);
			}

			public static bool operator !=(WannaBeField left, WannaBeField right)
			{
				return !Equals(left, right);
			}

			#endregion
		}
		#endregion
	}
}
