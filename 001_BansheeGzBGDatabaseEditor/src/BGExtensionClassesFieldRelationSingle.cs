/*
 * Generates the property for a single relation. Its type is the target meta's generated class, and
 * the getter casts the stored entity at Index to that class. A plain assignment setter is emitted
 * unless the field is read-only.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{

	[BGExtensionClassesGenerator.FieldBuilder(FieldTypes = new Type[] { typeof(BGFieldRelationSingle) })]
	public class BGExtensionClassesFieldRelationSingle : BGExtensionClassesField, BGExtensionClassesField.CustomFieldTypeProvider
	{
		private BGFieldRelationSingle relation;
		private BGExtensionClassesGenerator generator;

		public override void Init(BGField field, string name, BGExtensionClassesGenerator generator)
		{
			base.Init(field, name, generator);

			this.generator = generator;
			relation = (BGFieldRelationSingle)field;

			Type = generator.GetMetaClass(relation.To);
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);

			Getter = b =>
			{
				b.AppendLine("return ($) $[Index];", Type, fieldPropertyName);
			};


			if (!generator.IsReadonly(field))
			{
				Setter = b =>
				{
					b.AppendLine("$[Index] = value;", fieldPropertyName);
				};

			}
		}

		// Uses relation and generator stored by Init, so calling it before Init throws a null
		// reference.
		public string GetFieldType()
		{
			return generator.GetMetaClass(relation.To);
		}

		public override object Clone()
		{
			return new BGExtensionClassesFieldRelationSingle();
		}
	}

}
