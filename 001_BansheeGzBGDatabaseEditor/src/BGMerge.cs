/*
 * Describes single-property changes found by a three-way merge of a database's structure. There
 * are five classes, one each for fields, metas, indexes, keys and views, and each follows the same
 * pattern. Each holds the second repo's version of the entity and a TypeEnum naming one property.
 * The entity and both repos go to a base class. Details formats the current and the incoming value
 * of that property through BGMergeModelA.GetChange. Apply copies that one property from the stored
 * second entity onto the base's entity, and Operation always reports Changed.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	#region Field change 


	/// <summary>
	/// Change of one field property, chosen by type from seven cases: name, controller type,
	/// comment, default value, read-only flag, string formatter or config.
	/// </summary>
	public class BGMerge3FieldChanged : BGMergeFieldA
	{
		/// <summary>
		/// The second repo's version of the field; it is only read, never written.
		/// </summary>
		private readonly BGField field2;
		private readonly TypeEnum type;

		public override BGMergeModelA.OperationEnum Operation
		{
			get { return BGMergeModelA.OperationEnum.Changed; }
		}

		public override string Details
		{
			get
			{
				// Each case passes the property name, then the base entity's value, then field2's
				// value. For Name, the call is GetChange("Name", Field.Name, field2.Name).
				switch (type)
				{
					case TypeEnum.Name:
						return BGMergeModelA.GetChange("Name", Field.Name, field2.Name);
					case TypeEnum.ControllerType:
						return BGMergeModelA.GetChange("ControllerType", Field.ControllerType, field2.ControllerType);
					case TypeEnum.Comment:
						return BGMergeModelA.GetChange("Comment", Field.Comment, field2.Comment);
					case TypeEnum.DefaultValue:
						return BGMergeModelA.GetChange("DefaultValue", Field.DefaultValue, field2.DefaultValue);
					case TypeEnum.UserDefinedReadonly:
						return BGMergeModelA.GetChange("UserDefinedReadonly", Field.UserDefinedReadonly, field2.UserDefinedReadonly);
					case TypeEnum.CustomStringFormatter:
						return BGMergeModelA.GetChange("CustomStringFormatter", Field.CustomStringFormatterTypeAsString, field2.CustomStringFormatterTypeAsString);
					case TypeEnum.Config:
						// Configs are compared as the text ConfigToString produces, so Details
						// shows both whole serialized configs side by side.
						return BGMergeModelA.GetChange("Config", Field.ConfigToString(), field2.ConfigToString());
					default:
						// Reached only when type holds a number that matches no declared TypeEnum
						// value, for example one cast from an integer.
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Only field1 and the two repos go to the base. field2 is kept here and used by Details
		/// and Apply.
		/// </summary>
		public BGMerge3FieldChanged(BGField field1, BGField field2, TypeEnum type) : base(field1.Repo, field2.Repo, field1)
		{
			this.field2 = field2;
			this.type = type;
		}

		/// <summary>
		/// Only the one property named by type is written. A field that differs in three properties
		/// therefore needs three instances, one per TypeEnum value.
		/// </summary>
		public override void Apply()
		{
			switch (type)
			{
				case TypeEnum.Name:
					Field.Name = field2.Name;
					break;
				case TypeEnum.ControllerType:
					Field.ControllerType = field2.ControllerType;
					break;
				case TypeEnum.Comment:
					Field.Comment = field2.Comment;
					break;
				case TypeEnum.DefaultValue:
					Field.DefaultValue = field2.DefaultValue;
					break;
				case TypeEnum.UserDefinedReadonly:
					Field.UserDefinedReadonly = field2.UserDefinedReadonly;
					break;
				case TypeEnum.CustomStringFormatter:
					// This case copies the custom string formatter type that Details shows for it.
					Field.CustomStringFormatterTypeAsString = field2.CustomStringFormatterTypeAsString;
					break;
				case TypeEnum.Config:
					// Only text passes between the two fields. field2's config is serialized and
					// then parsed into Field, so no config object is shared between them.
					Field.ConfigFromString(field2.ConfigToString());
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}


		/// <summary>
		/// Every value needs a case in both Details and Apply. A value left out of either switch
		/// makes that member throw ArgumentOutOfRangeException.
		/// </summary>
		public enum TypeEnum
		{
			Name,
			ControllerType,
			Comment,
			DefaultValue,
			UserDefinedReadonly,
			CustomStringFormatter,
			Config
		}
	}


	#endregion

	#region Meta change


	/// <summary>
	/// Change of one meta property. There is no DefaultValue or Config case, but EmptyName and
	/// UniqueName are added.
	/// </summary>
	public class BGMerge3MetaChanged : BGMergeMetaA
	{
		/// <summary>
		/// The second repo's version of the meta; only read.
		/// </summary>
		private readonly BGMetaEntity meta2;
		private readonly TypeEnum type;

		public override BGMergeModelA.OperationEnum Operation
		{
			get { return BGMergeModelA.OperationEnum.Changed; }
		}

		public override string Details
		{
			get
			{
				switch (type)
				{
					case TypeEnum.Name:
						return BGMergeModelA.GetChange("Name", Meta.Name, meta2.Name);
					case TypeEnum.ControllerType:
						return BGMergeModelA.GetChange("ControllerType", Meta.ControllerType, meta2.ControllerType);
					case TypeEnum.Comment:
						return BGMergeModelA.GetChange("Comment", Meta.Comment, meta2.Comment);
					case TypeEnum.UserDefinedReadonly:
						return BGMergeModelA.GetChange("UserDefinedReadonly", Meta.UserDefinedReadonly, meta2.UserDefinedReadonly);
					case TypeEnum.EmptyName:
						return BGMergeModelA.GetChange("EmptyName", Meta.EmptyName, meta2.EmptyName);
					case TypeEnum.UniqueName:
						return BGMergeModelA.GetChange("UniqueName", Meta.UniqueName, meta2.UniqueName);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// meta and both repos go to the base, while meta2 stays here as the source of new values.
		/// </summary>
		public BGMerge3MetaChanged(BGMetaEntity meta, BGMetaEntity meta2, TypeEnum type) : base(meta.Repo, meta2.Repo, meta)
		{
			this.meta2 = meta2;
			this.type = type;
		}

		/// <summary>
		/// Name is written as is. The uniqueness check lives in
		/// BGMergeConflictMetaChanged.CanApply, not here.
		/// </summary>
		public override void Apply()
		{
			switch (type)
			{
				case TypeEnum.Name:
					Meta.Name = meta2.Name;
					break;
				case TypeEnum.ControllerType:
					Meta.ControllerType = meta2.ControllerType;
					break;
				case TypeEnum.Comment:
					Meta.Comment = meta2.Comment;
					break;
				case TypeEnum.UserDefinedReadonly:
					Meta.UserDefinedReadonly = meta2.UserDefinedReadonly;
					break;
				case TypeEnum.EmptyName:
					Meta.EmptyName = meta2.EmptyName;
					break;
				case TypeEnum.UniqueName:
					Meta.UniqueName = meta2.UniqueName;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// BGMergeConflictMetaChanged.Object returns these names unchanged, so renaming a value
		/// changes the text shown for meta conflicts.
		/// </summary>
		public enum TypeEnum
		{
			Name,
			ControllerType,
			Comment,
			UserDefinedReadonly,
			EmptyName,
			UniqueName
		}
	}


	#endregion

	#region Index change 


	/// <summary>
	/// Change of one index property: name, controller type, comment or config.
	/// </summary>
	public class BGMerge3IndexChanged : BGMergeIndexA
	{
		private readonly BGIndex index2;
		private readonly TypeEnum type;

		public override BGMergeModelA.OperationEnum Operation
		{
			get { return BGMergeModelA.OperationEnum.Changed; }
		}

		public override string Details
		{
			get
			{
				switch (type)
				{
					case TypeEnum.Name:
						return BGMergeModelA.GetChange("Name", Index.Name, index2.Name);
					case TypeEnum.ControllerType:
						return BGMergeModelA.GetChange("ControllerType", Index.ControllerType, index2.ControllerType);
					case TypeEnum.Comment:
						return BGMergeModelA.GetChange("Comment", Index.Comment, index2.Comment);
					case TypeEnum.Config:
						// Index configs are compared in their serialized string form.
						return BGMergeModelA.GetChange("Config", Index.ConfigToString(), index2.ConfigToString());
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public BGMerge3IndexChanged(BGIndex index1, BGIndex index2, TypeEnum type) : base(index1.Repo, index2.Repo, index1)
		{
			this.index2 = index2;
			this.type = type;
		}

		public override void Apply()
		{
			switch (type)
			{
				case TypeEnum.Name:
					Index.Name = index2.Name;
					break;
				case TypeEnum.ControllerType:
					Index.ControllerType = index2.ControllerType;
					break;
				case TypeEnum.Comment:
					Index.Comment = index2.Comment;
					break;
				case TypeEnum.Config:
					// The config travels as a string from index2 into Index.
					Index.ConfigFromString(index2.ConfigToString());
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}


		public enum TypeEnum
		{
			Name,
			ControllerType,
			Comment,
			Config
		}
	}


	#endregion

	#region Key change


	/// <summary>
	/// Change of one key property. Key names are shown in conflicts as "Key." plus these enum
	/// names.
	/// </summary>
	public class BGMerge3KeyChanged : BGMergeKeyA
	{
		private readonly BGKey key2;
		private readonly TypeEnum type;

		public override BGMergeModelA.OperationEnum Operation
		{
			get { return BGMergeModelA.OperationEnum.Changed; }
		}

		public override string Details
		{
			get
			{
				switch (type)
				{
					case TypeEnum.Name:
						return BGMergeModelA.GetChange("Name", Key.Name, key2.Name);
					case TypeEnum.ControllerType:
						return BGMergeModelA.GetChange("ControllerType", Key.ControllerType, key2.ControllerType);
					case TypeEnum.Comment:
						return BGMergeModelA.GetChange("Comment", Key.Comment, key2.Comment);
					case TypeEnum.Config:
						return BGMergeModelA.GetChange("Config", Key.ConfigToString(), key2.ConfigToString());
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// key1 and both repos go to the base; key2 supplies new values.
		/// </summary>
		public BGMerge3KeyChanged(BGKey key1, BGKey key2, TypeEnum type) : base(key1.Repo, key2.Repo, key1)
		{
			this.key2 = key2;
			this.type = type;
		}

		public override void Apply()
		{
			switch (type)
			{
				case TypeEnum.Name:
					Key.Name = key2.Name;
					break;
				case TypeEnum.ControllerType:
					Key.ControllerType = key2.ControllerType;
					break;
				case TypeEnum.Comment:
					Key.Comment = key2.Comment;
					break;
				case TypeEnum.Config:
					// The same string round trip as for field and index configs.
					Key.ConfigFromString(key2.ConfigToString());
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}


		public enum TypeEnum
		{
			Name,
			ControllerType,
			Comment,
			Config
		}
	}


	#endregion

	#region View change 


	/// <summary>
	/// Change of one view property. This is the only class with a Mappings case.
	/// </summary>
	public class BGMerge3ViewChanged : BGMergeViewA
	{
		private readonly BGMetaView view2;
		private readonly TypeEnum type;

		public override BGMergeModelA.OperationEnum Operation
		{
			get { return BGMergeModelA.OperationEnum.Changed; }
		}

		public override string Details
		{
			get
			{
				switch (type)
				{
					case TypeEnum.Name:
						return BGMergeModelA.GetChange("Name", View.Name, view2.Name);
					case TypeEnum.ControllerType:
						return BGMergeModelA.GetChange("ControllerType", View.ControllerType, view2.ControllerType);
					case TypeEnum.Comment:
						return BGMergeModelA.GetChange("Comment", View.Comment, view2.Comment);
					case TypeEnum.Config:
						return BGMergeModelA.GetChange("Config", View.ConfigToString(), view2.ConfigToString());
					case TypeEnum.Mappings:
						// Mappings are compared as the text MappingsToString builds for each view.
						return BGMergeModelA.GetChange("Mappings", View.Mappings.MappingsToString(), view2.Mappings.MappingsToString());
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public BGMerge3ViewChanged(BGMetaView view1, BGMetaView view2, TypeEnum type) : base(view1.Repo, view2.Repo, view1)
		{
			this.view2 = view2;
			this.type = type;
		}

		public override void Apply()
		{
			switch (type)
			{
				case TypeEnum.Name:
					View.Name = view2.Name;
					break;
				case TypeEnum.ControllerType:
					View.ControllerType = view2.ControllerType;
					break;
				case TypeEnum.Comment:
					View.Comment = view2.Comment;
					break;
				case TypeEnum.Config:
					View.ConfigFromString(view2.ConfigToString());
					break;
				case TypeEnum.Mappings:
					// Mappings are transferred first. ComplyFields then runs with view2 while View
					// already holds view2's mappings.
					View.Mappings.TransferFrom(view2.Mappings);
					View.ComplyFields(view2);
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}


		/// <summary>
		/// BGMergeConflictViewChanged shows these names as "View." plus the name, for example
		/// "View.Mappings".
		/// </summary>
		public enum TypeEnum
		{
			Name,
			ControllerType,
			Comment,
			Config,
			Mappings
		}
	}


	#endregion
}
