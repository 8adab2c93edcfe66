/*
 * Builds the generated property for enum fields stored as int, byte or short. Init keeps the field
 * and sets the property type to the enum's type name. It then emits a getter that casts the stored
 * value to the enum. Unless the generator marks the field read-only, it also emits a setter that
 * casts the enum back to the field's underlying type before storing it. The enum-list builder
 * reuses GetEnumTypeName.
 */
using System;
using BansheeGz.BGDatabase;
using System.Runtime.CompilerServices;

namespace BansheeGz.BGDatabase.Editor
{

	[BGExtensionClassesGenerator.FieldBuilder(FieldTypes = new Type[] { typeof(BGFieldEnum), typeof(BGFieldEnumByte), typeof(BGFieldEnumShort) })]
	public class BGExtensionClassesFieldEnum : BGExtensionClassesField, BGExtensionClassesField.CustomFieldTypeProvider
	{

		private BGFieldEnumI enumField;

		public override void Init(BGField field, string name, BGExtensionClassesGenerator generator)
		{
			base.Init(field, name, generator);

			enumField = (BGFieldEnumI)field;

			Type = GetFieldType();
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);

			Getter = b =>
			{
				b.AppendLine("return ($) $.GetStoredValue(Index);", Type, fieldPropertyName);
			};


			if (!generator.IsReadonly(field))
			{
				Setter = b =>
				{
					b.AppendLine("$.SetStoredValue(Index, ($) value);", fieldPropertyName, enumField.UnderlyingType);
				};

			}

		}

		// Reads enumField, so it only works after Init has run.
		public string GetFieldType()
		{
			return GetEnumTypeName(enumField.EnumType);
		}

		public override object Clone()
		{
			return new BGExtensionClassesFieldEnum();
		}

		public static string GetEnumTypeName(Type type)
		{
			if (type == null)
			{
				throw new BGException("Provided type is null!");
			}

			if (!type.IsEnum)
			{
				throw new BGException("Type $ is not enum!", type.FullName);
			}

			return BGCodeGeneratorA.GetTypeName(type);
		}

	}

}
