/*
 * Base class for relation field managers. It defines the field-creation contract, an OnOpen event,
 * an optional button text provider and a shared name-field lookup. Its add handler lets the user
 * pick the related meta from every meta in the repo, sorted by name, and passes that meta to
 * NewField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
	public abstract class BGFieldManagerRelationA : BGFieldManagerA, BGFieldManagerA.PopupEditorI, BGFieldManagerWithButtonI
	{
		public abstract BGField NewField(BGMetaEntity owner, string name, BGMetaEntity related);

		/// <summary>
		/// Raised by Open with the manager, the field and the entity being edited.
		/// </summary>
		public event Action<object, BGField, BGEntity> OnOpen;

		public BGButtonTextProviderI ButtonTextProvider {protected get; set; }

		public void Open(BGField field, BGEntity entity)
		{
			OnOpen?.Invoke(this, field, entity);
		}

		/// <summary>
		/// Rebuilt on each access from all metas and sorted by name. OnGui and GetRelated both read
		/// it, so a stored index maps to the same meta only while the repo's metas stay unchanged.
		/// </summary>
		private static List<BGMetaEntity> SortedMetas
		{
			get
			{
				var metas = new List<BGMetaEntity>();
				BGRepo.I.ForEachMeta(m => metas.Add(m));
				metas = metas.OrderBy(meta => meta.Name).ToList();
				return metas;
			}
		}

		public override AddHandler GetAddHandler() => new AddHandlerRelation(this);

		/// <summary>
		/// A configured name field id wins only when it is non-empty and resolves to a string
		/// field; otherwise the meta's default name field is returned.
		/// </summary>
		public static BGField<string> GetNameField(BGMetaEntity meta)
		{
			BGField<string> nameField = null;
			var idAssetField = BGSettingsEditor.Model.GetNameFieldId(meta.Id);
			if (!idAssetField.IsEmpty)
			{
				var fieldByName = meta.GetField(idAssetField, false);
				if (fieldByName is BGField<string>) nameField = (BGField<string>) fieldByName;
			}

			return nameField ?? meta.NameField;
		}

		protected class AddHandlerRelation : AddHandler
		{
			/// <summary>
			/// Index into SortedMetas; it defaults to 0, the first meta by name.
			/// </summary>
			private int relatedIndex;
			protected readonly BGFieldManagerRelationA manager;

			public AddHandlerRelation(BGFieldManagerRelationA manager)
			{
				this.manager = manager;
			}

			public override void OnGui(BGMetaEntity meta, Type fieldType)
			{
				relatedIndex = EditorGUILayout.Popup("Related", relatedIndex, SortedMetas.ConvertAll<string>(m => m.Name).ToArray(), BGStyle.Editor_MiniPopup);
			}

			public override void AddField(BGMetaEntity meta, string name, Type fieldType)
			{
				var related = GetRelated();
				manager.NewField(meta, name, related);
			}

			protected BGMetaEntity GetRelated()
			{
				var metas = SortedMetas;
				// With no metas there is nothing to relate to, so adding the field fails.
				if (metas.Count == 0) throw new BGException("Related meta is a required field!");
				var related = metas[relatedIndex];
				return related;
			}
		}
	}
}
