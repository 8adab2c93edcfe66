/*
 * Describes conflicts where one property of a key, meta or view has versions numbered 0, 1 and 2.
 * Value0 to Value2 show each version's value as text, or "N/A" when that version is null. CanApply
 * returns null when the change may go ahead, or otherwise the message of the exception a
 * validation threw. ApplyInternal copies the property from version 2 onto version 1. The
 * meta-order conflict carries no per-property values and hands its work to
 * BGMergeMetaOrderChanged.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	#region Key change conflicts


	public class BGMergeConflictKeyChanged : BGMergeConflictA
	{
		/// <summary>
		/// GetValue accepts null for any of these. CanApply and ApplyInternal dereference key1 and
		/// key2, so those two must be set when they run.
		/// </summary>
		private readonly BGKey key0, key1, key2;
		private readonly BGMerge3KeyChanged.TypeEnum type;

		public override string Object
		{
			// Enum ToString gives the bare name, so type Config yields "Key.Config".
			get { return "Key." + type; }
		}

		public override string Value0
		{
			get { return GetValue(key0); }
		}

		public override string Value1
		{
			get { return GetValue(key1); }
		}

		public override string Value2
		{
			get { return GetValue(key2); }
		}

		public BGMergeConflictKeyChanged(BGKey key0, BGKey key1, BGKey key2, BGMerge3KeyChanged.TypeEnum type) : base(BGMergeModelA.SourceEnum.Key)
		{
			this.key0 = key0;
			this.key1 = key1;
			this.key2 = key2;
			this.type = type;
		}

		/// <summary>
		/// Only a Name change is validated; every other type returns null at once.
		/// </summary>
		public override string CanApply()
		{
			switch (type)
			{
				case BGMerge3KeyChanged.TypeEnum.Name:
					try
					{
						// key2's name is checked through key1's meta with CheckFieldName. Any
						// exception it throws is caught and its message is returned.
						key1.Meta.CheckFieldName(key2.Name);
					}
					catch (Exception e)
					{
						return e.Message;
					}

					break;
			}

			return null;
		}

		/// <summary>
		/// Writes the property named by type from key2 onto key1. Config is passed as serialized
		/// text.
		/// </summary>
		public override void ApplyInternal()
		{
			switch (type)
			{
				case BGMerge3KeyChanged.TypeEnum.Name:
					key1.Name = key2.Name;
					break;
				case BGMerge3KeyChanged.TypeEnum.ControllerType:
					key1.ControllerType = key2.ControllerType;
					break;
				case BGMerge3KeyChanged.TypeEnum.Comment:
					key1.Comment = key2.Comment;
					break;
				case BGMerge3KeyChanged.TypeEnum.Config:
					key1.ConfigFromString(key2.ConfigToString());
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Returns "N/A" for a null key. Otherwise it returns the property named by type, with the
		/// config given as ConfigToString text.
		/// </summary>
		private string GetValue(BGKey m)
		{
			if (m == null) return "N/A";
			string result;
			switch (type)
			{
				case BGMerge3KeyChanged.TypeEnum.Name:
					result = m.Name;
					break;
				case BGMerge3KeyChanged.TypeEnum.ControllerType:
					result = m.ControllerType;
					break;
				case BGMerge3KeyChanged.TypeEnum.Comment:
					result = m.Comment;
					break;
				case BGMerge3KeyChanged.TypeEnum.Config:
					result = m.ConfigToString();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			return result;
		}
	}


	#endregion

	#region Meta change conflicts


	public class BGMergeConflictMetaChanged : BGMergeConflictA
	{
		private readonly BGMetaEntity meta0, meta1, meta2;
		private readonly BGMerge3MetaChanged.TypeEnum type;

		public override string Object
		{
			// Unlike the key and view conflicts, no prefix is added, so the text is for example
			// just "UniqueName".
			get { return type.ToString(); }
		}

		public override string Value0
		{
			get { return GetValue(meta0); }
		}

		public override string Value1
		{
			get { return GetValue(meta1); }
		}

		public override string Value2
		{
			get { return GetValue(meta2); }
		}

		public BGMergeConflictMetaChanged(BGMetaEntity meta0, BGMetaEntity meta1, BGMetaEntity meta2, BGMerge3MetaChanged.TypeEnum type) : base(BGMergeModelA.SourceEnum.Meta)
		{
			this.meta0 = meta0;
			this.meta1 = meta1;
			this.meta2 = meta2;
			this.type = type;
		}


		public override string CanApply()
		{
			switch (type)
			{
				case BGMerge3MetaChanged.TypeEnum.Name:
					try
					{
						// Uniqueness is checked against the BGRepo.I instance, not meta1's repo. A
						// thrown message becomes the result.
						BGRepo.I.ErrorIfMetaNameIsNotUnique(meta2.Name);
					}
					catch (Exception e)
					{
						return e.Message;
					}

					break;
			}

			return null;
		}

		public override void ApplyInternal()
		{
			switch (type)
			{
				case BGMerge3MetaChanged.TypeEnum.Name:
					meta1.Name = meta2.Name;
					break;
				case BGMerge3MetaChanged.TypeEnum.ControllerType:
					meta1.ControllerType = meta2.ControllerType;
					break;
				case BGMerge3MetaChanged.TypeEnum.Comment:
					meta1.Comment = meta2.Comment;
					break;
				case BGMerge3MetaChanged.TypeEnum.UserDefinedReadonly:
					meta1.UserDefinedReadonly = meta2.UserDefinedReadonly;
					break;
				case BGMerge3MetaChanged.TypeEnum.EmptyName:
					meta1.EmptyName = meta2.EmptyName;
					break;
				case BGMerge3MetaChanged.TypeEnum.UniqueName:
					meta1.UniqueName = meta2.UniqueName;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Values that are not already strings are converted with ToString. A null meta shows
		/// "N/A".
		/// </summary>
		private string GetValue(BGMetaEntity m)
		{
			if (m == null) return "N/A";
			string result;
			switch (type)
			{
				case BGMerge3MetaChanged.TypeEnum.Name:
					result = m.Name;
					break;
				case BGMerge3MetaChanged.TypeEnum.ControllerType:
					result = m.ControllerType;
					break;
				case BGMerge3MetaChanged.TypeEnum.Comment:
					result = m.Comment;
					break;
				case BGMerge3MetaChanged.TypeEnum.UserDefinedReadonly:
					result = (m.UserDefinedReadonly).ToString();
					break;
				case BGMerge3MetaChanged.TypeEnum.EmptyName:
					result = (m.EmptyName).ToString();
					break;
				case BGMerge3MetaChanged.TypeEnum.UniqueName:
					result = (m.UniqueName).ToString();
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}

			return result;
		}
	}

	#endregion

	#region Meta order change conflicts


	/// <summary>
	/// Conflict over the order of metas as a whole. All three values are empty strings, and
	/// CanApply is not overridden here, so the base decides whether it applies.
	/// </summary>
	public class BGMergeConflictMetaOrder : BGMergeConflictA
	{
		private readonly BGRepo repo1;
		private readonly BGRepo repo2;

		public BGMergeConflictMetaOrder(BGRepo repo1, BGRepo repo2) : base(BGMergeModelA.SourceEnum.Metas)
		{
			this.repo1 = repo1;
			this.repo2 = repo2;
		}

		public override string Value0
		{
			get { return ""; }
		}

		public override string Value1
		{
			get { return ""; }
		}

		public override string Value2
		{
			get { return ""; }
		}

		public override string Object
		{
			get { return "Order"; }
		}

		public override string Details
		{
			get { return "metas order changed"; }
		}

		public override void ApplyInternal()
		{
			// A new BGMergeMetaOrderChanged is built from the two repos and applied immediately.
			new BGMergeMetaOrderChanged(repo1, repo2).Apply();
		}
	}

	#endregion

	#region View change conflicts


	public class BGMergeConflictViewChanged : BGMergeConflictA
	{
		private readonly BGMetaView view0, view1, view2;
		private readonly BGMerge3ViewChanged.TypeEnum type;

		/// <summary>
		/// Produces text such as "View.Name" or "View.Mappings".
		/// </summary>
		public override string Object
		{
			get { return "View." + type; }
		}

		public override string Value0
		{
			get { return GetValue(view0); }
		}

		public override string Value1
		{
			get { return GetValue(view1); }
		}

		public override string Value2
		{
			get { return GetValue(view2); }
		}

		public BGMergeConflictViewChanged(BGMetaView view0, BGMetaView view1, BGMetaView view2, BGMerge3ViewChanged.TypeEnum type) : base(BGMergeModelA.SourceEnum.View)
		{
			this.view0 = view0;
			this.view1 = view1;
			this.view2 = view2;
			this.type = type;
		}

		public override string CanApply()
		{
			switch (type)
			{
				case BGMerge3ViewChanged.TypeEnum.Name:
					try
					{
						// The view's new name is checked with the meta-name uniqueness rule in
						// view1's repo. The exception message is returned when the check fails.
						view1.Repo.ErrorIfMetaNameIsNotUnique(view2.Name);
					}
					catch (Exception e)
					{
						return e.Message;
					}

					break;
			}

			return null;
		}

		public override void ApplyInternal()
		{
			switch (type)
			{
				case BGMerge3ViewChanged.TypeEnum.Name:
					view1.Name = view2.Name;
					break;
				case BGMerge3ViewChanged.TypeEnum.ControllerType:
					view1.ControllerType = view2.ControllerType;
					break;
				case BGMerge3ViewChanged.TypeEnum.Comment:
					view1.Comment = view2.Comment;
					break;
				case BGMerge3ViewChanged.TypeEnum.Config:
					view1.ConfigFromString(view2.ConfigToString());
					break;
				// As in BGMerge3ViewChanged.Apply, the mappings are transferred before
				// ComplyFields is called with view2.
				case BGMerge3ViewChanged.TypeEnum.Mappings:
					view1.Mappings.TransferFrom(view2.Mappings);
					view1.ComplyFields(view2);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Returns "N/A" for a null view. Config and mappings are shown through their string forms.
		/// </summary>
		private string GetValue(BGMetaView m)
		{
			if (m == null) return "N/A";
			string result;
			switch (type)
			{
				case BGMerge3ViewChanged.TypeEnum.Name:
					result = m.Name;
					break;
				case BGMerge3ViewChanged.TypeEnum.ControllerType:
					result = m.ControllerType;
					break;
				case BGMerge3ViewChanged.TypeEnum.Comment:
					result = m.Comment;
					break;
				case BGMerge3ViewChanged.TypeEnum.Config:
					result = m.ConfigToString();
					break;
				case BGMerge3ViewChanged.TypeEnum.Mappings:
					result = m.Mappings.MappingsToString();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			return result;
		}
	}

	#endregion
}
