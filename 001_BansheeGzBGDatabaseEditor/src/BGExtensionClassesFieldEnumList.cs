/*
 * Builds a list-typed property for enum-list fields. The element type comes from GetEnumTypeName,
 * so a missing or non-enum type throws BGException during Init. The property type is the list
 * class of that element type. Getter and setter delegate to two static helpers that emit
 * BGCodeGenUtils calls with the enum type, the field property name and an index expression.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{

	[BGExtensionClassesGenerator.FieldBuilder(FieldTypes = new Type[] { typeof(BGFieldEnumList) })]
	public class BGExtensionClassesFieldEnumList : BGExtensionClassesField
	{

		public override void Init(BGField field, string name, BGExtensionClassesGenerator generator)
		{
			base.Init(field, name, generator);

			BGFieldEnumList enumField = (BGFieldEnumList)field;

			var enumTypeName = BGExtensionClassesFieldEnum.GetEnumTypeName(enumField.EnumType);
			Type = BGCodeGeneratorA.GetListClass(enumTypeName);
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);

			Getter = builder =>
			{
				BuildGetter(builder, enumTypeName, fieldPropertyName, "Index");
			};

			if (!generator.IsReadonly(field))
			{
				Setter = builder =>
				{
					BuildSetter(builder, enumTypeName, fieldPropertyName, "Index");
				};
			}

		}

		public override object Clone()
		{
			return new BGExtensionClassesFieldEnumList();
		}

		// The index is passed as source text, so callers can emit an index expression other than
		// Index.
		public static void BuildGetter(BGCodeGenBuilder.BuilderI builder, string enumTypeName, string fieldPropertyName, string index)
		{
			builder.AppendLine("BGCodeGenUtils.EnumListGet<$>($, $);", enumTypeName, fieldPropertyName, index);
		}

		public static void BuildSetter(BGCodeGenBuilder.BuilderI builder, string enumTypeName, string fieldPropertyName, string index)
		{
			builder.AppendLine("BGCodeGenUtils.EnumListSet<$>($, $, value);", enumTypeName, fieldPropertyName, index);
		}
	}

}
