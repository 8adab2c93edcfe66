/*
 * Sorts the entity rows of an editor table by one chosen field, or keeps their given index order,
 * and saves that choice per meta in the editor settings. The constructor restores the saved field
 * and direction. A header click picks a field or flips the direction, saves it, moves the
 * value-change listener and raises SortChanged. Sort orders by the field's value when its type is
 * IComparable, otherwise through a per-type sorter table. Changes to the sorted field's values
 * raise SortFieldValueChanged until Dispose unhooks the listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGEntityTableSorter : IDisposable
	{
		/// <summary>
		/// Sentinel id meaning index order; it stands for the "#" service column and is compared
		/// with == against sortFieldId.
		/// </summary>
		internal static readonly BGId IndexOrder = new BGId("5SfKk3oBuEe4UGNXnhqJuQ");
		private readonly BGMetaEntity meta;
		private BGId sortFieldId;
		private bool isSortDescending;
		/// <summary>
		/// Field sorted before the last header click, kept only so AttachListeners can unhook its
		/// handler; empty until the first click.
		/// </summary>
		private BGId previousSortField;

		public event Action SortChanged;
		public event Action SortFieldValueChanged;

		public BGEntityTableSorter(BGMetaEntity meta)
		{
			this.meta = meta;

			//restore state
			var sortField = BGSettingsEditor.Model.GetSortField(meta.Id);
			isSortDescending = BGSettingsEditor.Model.GetSortOrder(meta.Id);
			// A saved field that is empty or no longer in the meta falls back to index order.
			if (sortField.IsEmpty || !meta.HasField(sortField))
				sortFieldId = IndexOrder;
			else
				sortFieldId = sortField;
			// previousSortField is still empty here, so this only subscribes to the restored
			// field.
			AttachListeners();
		}

		/// <summary>
		/// Relations sort by the related entity's Name; no related entity gives a null key, which
		/// the default comparer puts first when ascending.
		/// </summary>
		private static object SingleRelationFilter(BGField<BGEntity> relation, BGEntity entity)
		{
			var e = relation[entity.Index];
			return e == null ? null : e.Name;
		}

		private static object MultiRelationFilter(BGField<List<BGEntity>> relation, BGEntity entity)
		{
			var coll = relation[entity.Index];
			// Only the first related entity's name counts; a null or empty list gives a null key.
			return coll == null || coll.Count == 0 ? null : coll[0].Name;
		}

		/// <summary>
		/// Nullable&lt;T&gt; does not implement IComparable, so nullable fields fail the
		/// IComparable test in Sort and come here; nulls sort first when ascending.
		/// </summary>
		private static List<BGEntity> SortNullable<T>(BGFieldCachedStructNullableA<T> fieldNullable, bool isSortDescending, List<BGEntity> data) where T : struct
		{
			T? Filter(BGEntity entity) => fieldNullable[entity.Index];
			if (!isSortDescending) return data.OrderBy(Filter).ToList();
			return data.OrderByDescending(Filter).ToList();
		}

		public BGId SortFieldId => sortFieldId;

		//special types that require non-standard sorting, maps <field type, sorter>
		private readonly Dictionary<Type, Func<BGField, bool, List<BGEntity>, List<BGEntity>>> fieldType2Sorter =
			new Dictionary<Type, Func<BGField, bool, List<BGEntity>, List<BGEntity>>>
			{
				//single relation
				{
					typeof(BGFieldRelationSingle), (field, desc, data) =>
					{
						// Sort looks sorters up by the field's exact runtime type, so a subclass
						// of these types finds no entry.
						var relation = (BGFieldRelationSingle) field;
						object Filter(BGEntity e) => SingleRelationFilter(relation, e);

						if (desc) return data.OrderByDescending(Filter).ToList();
						return data.OrderBy(Filter).ToList();
					}
				},
				//multiple relation 
				{
					typeof(BGFieldRelationMultiple), (field, desc, data) =>
					{
						var relation = (BGFieldRelationMultiple) field;
						object Filter(BGEntity e) => MultiRelationFilter(relation, e);
						if (desc) return data.OrderByDescending(Filter).ToList();
						return data.OrderBy(Filter).ToList();
					}
				},
				//many single relation 
				{
					typeof(BGFieldManyRelationsSingle), (field, desc, data) =>
					{
						var relation = (BGFieldManyRelationsSingle) field;
						object Filter(BGEntity e) => SingleRelationFilter(relation, e);
						if (desc) return data.OrderByDescending(Filter).ToList();
						return data.OrderBy(Filter).ToList();
					}
				},
				//many multiple relation 
				{
					typeof(BGFieldManyRelationsMultiple), (field, desc, data) =>
					{
						var relation = (BGFieldManyRelationsMultiple) field;
						object Filter(BGEntity e) => MultiRelationFilter(relation, e);
						if (desc) return data.OrderByDescending(Filter).ToList();
						return data.OrderBy(Filter).ToList();
					}
				},
				//View relation - read only
				{
					typeof(BGFieldViewRelationSingle), (field, desc, data) =>
					{
						var relation = (BGFieldViewRelationSingle) field;
						object Filter(BGEntity e) => SingleRelationFilter(relation, e);
						if (desc) return data.OrderByDescending(Filter).ToList();
						return data.OrderBy(Filter).ToList();
					}
				},
				//View multiple relation - read only
				{
					typeof(BGFieldViewRelationMultiple), (field, desc, data) =>
					{
						var relation = (BGFieldViewRelationMultiple) field;
						object Filter(BGEntity e) => MultiRelationFilter(relation, e);
						if (desc) return data.OrderByDescending(Filter).ToList();
						return data.OrderBy(Filter).ToList();
					}
				},
				//nullables
				{
					typeof(BGFieldBoolNullable), (field, desc, data) =>
					{
						var fieldNullable = (BGFieldBoolNullable) field;
						return SortNullable(fieldNullable, desc, data);
					}
				},
				{
					typeof(BGFieldIntNullable), (field, desc, data) =>
					{
						var fieldNullable = (BGFieldIntNullable) field;
						return SortNullable(fieldNullable, desc, data);
					}
				},
				{
					typeof(BGFieldLongNullable), (field, desc, data) =>
					{
						var fieldNullable = (BGFieldLongNullable) field;
						return SortNullable(fieldNullable, desc, data);
					}
				},
				{
					typeof(BGFieldFloatNullable), (field, desc, data) =>
					{
						var fieldNullable = (BGFieldFloatNullable) field;
						return SortNullable(fieldNullable, desc, data);
					}
				},
				{
					typeof(BGFieldDoubleNullable), (field, desc, data) =>
					{
						var fieldNullable = (BGFieldDoubleNullable) field;
						return SortNullable(fieldNullable, desc, data);
					}
				},
			};


		/// <summary>
		/// Index order reverses the caller's list in place, e.g. [A,B,C] becomes [C,B,A]; field
		/// sorts return a new list instead.
		/// </summary>
		public List<BGEntity> Sort(List<BGEntity> data)
		{
			if (sortFieldId == IndexOrder)
			{
				if (isSortDescending) data.Reverse();
			}
			else
			{
				var sortField = meta.GetField(sortFieldId, false);
				// The field was removed since it was chosen, so sorting resets to index order and
				// the list comes back unchanged.
				if (sortField == null)
					sortFieldId = IndexOrder;
				else
				{
					if (typeof(IComparable).IsAssignableFrom(sortField.ValueType))
					{
						// Keys are boxed values, ordered by the default comparer through their
						// IComparable implementation.
						object Filter(BGEntity entity) => sortField.GetValue(entity.Id);
						data = isSortDescending ? data.OrderByDescending(Filter).ToList() : data.OrderBy(Filter).ToList();
					}
					else if (fieldType2Sorter.ContainsKey(sortField.GetType()))
						data = fieldType2Sorter[sortField.GetType()](sortField, isSortDescending, data);
					else
						sortFieldId = IndexOrder;
				}
			}

			return data;
		}

		/// <summary>
		/// Returns true only when the sort state changed; an unknown column name leaves id empty
		/// and ends in false.
		/// </summary>
		public bool OnHeaderClick(BGTableView<BGEntity>.Column column)
		{
			if (column == null) return false;
			var id = BGId.Empty;
			if (column.IsServiceColumn)
			{
				if (string.Equals(column.Name, "#"))
					id = IndexOrder;
				else
					BGEditorUtility.Exit("This column does not support sorting");
			}
			else
			{
				if (column is BGIdColumnI)
					BGEditorUtility.Exit("Id column does not support sorting");
				else
				{
					var field = meta.GetField(column.Name, false);
					if (field != null)
					{
						// Same test Sort uses, so a column accepted here can be sorted there.
						BGEditorUtility.ExitIf(
							!typeof(IComparable).IsAssignableFrom(field.ValueType) &&
							!fieldType2Sorter.ContainsKey(field.GetType()),
							"This column does not support sorting (value type does not implement IComparable interface)");

						id = field.Id;
					}
				}
			}

			if (id.IsEmpty) return false;

			//remember prev
			previousSortField = sortFieldId;

			//flip order
			if (sortFieldId == id)
				isSortDescending = !isSortDescending;
			else
				sortFieldId = id;

			//save to meta settings
			BGSettingsEditor.Model.SetSortField(meta.Id, sortFieldId, isSortDescending);

			//attach listeners
			AttachListeners();

			//notify
			SortChanged?.Invoke();
			return true;
		}

		/// <summary>
		/// Returns null for unsorted columns, and an ascending or descending header style for the
		/// sorted one.
		/// </summary>
		public GUIStyle GetTableHeaderStyle(BGTableView<BGEntity>.Column column)
		{
			bool isSorted;
			if (column.IsServiceColumn)
				isSorted = SortFieldId == IndexOrder && string.Equals(column.Name, "#");
			else
			{
				var field = meta.GetField(column.Name, false);
				isSorted = field != null && field.Id == SortFieldId;
			}

			if (!isSorted) return null;

			if (!isSortDescending) return BGStyle.CellHeaderAsc;
			return BGStyle.CellHeaderDesc;
		}

		private void AttachListeners()
		{
			// Only unhooks when the previous field still exists in the meta.
			if (!previousSortField.IsEmpty && meta.HasField(previousSortField))
			{
				var prevField = meta.GetField(previousSortField, true);
				prevField.ValueChanged -= SortFieldChanged;
			}

			var field = meta.GetField(sortFieldId, false);
			if (field != null) field.ValueChanged += SortFieldChanged;
		}

		private void SortFieldChanged(object sender, BGEventArgsField e)
		{
			SortFieldValueChanged?.Invoke();
		}

		/// <summary>
		/// Unhooks only the current sort field, which is the only one AttachListeners leaves
		/// subscribed.
		/// </summary>
		public void Dispose()
		{
			if (meta.HasField(sortFieldId))
				meta.GetField(sortFieldId, true).ValueChanged -= SortFieldChanged;
		}
	}
}
