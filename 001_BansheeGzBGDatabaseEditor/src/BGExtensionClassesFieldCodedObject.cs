/*
 * Generates the typed property for a coded-object field. When the field names an object type, the
 * property takes that type and its getter casts the stored value at Index to it.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{

	[BGExtensionClassesGenerator.FieldBuilder(FieldTypes = new Type[] { typeof(BGFieldCodedObject) })]
	public class BGExtensionClassesFieldCodedObject : BGExtensionClassesField
	{
		public override void Init(BGField field, string name, BGExtensionClassesGenerator generator)
		{
			base.Init(field, name, generator);

			BGFieldCodedObject codedField = (BGFieldCodedObject)field;

			// An empty ObjectType leaves Type and Getter as base.Init set them, so no typed getter
			// is added.
			if (string.IsNullOrEmpty(codedField.ObjectType))
			{
				return;
			}

			Type = codedField.ObjectType;
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);

			Getter = b =>
			{
				b.AppendLine("return ($) $[Index];", Type, fieldPropertyName);
			};

		}
		public override object Clone()
		{
			return new BGExtensionClassesFieldCodedObject();
		}
	}

}
