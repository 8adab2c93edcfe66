/*
 * Generates a list property for a multiple relation that targets a view rather than a table. The
 * element type comes from the addon's meta type for the view name, not from GetMetaClass. Getter
 * and setter emit MultipleViewRelationGet and MultipleViewRelationSet calls, and the setter is
 * emitted only for writable fields.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{

	[BGExtensionClassesGenerator.FieldBuilder(FieldTypes = new Type[] { typeof(BGFieldViewRelationMultiple) })]
	public class BGExtensionClassesFieldViewRelationMultiple : BGExtensionClassesField
	{
		public override void Init(BGField field, string name, BGExtensionClassesGenerator generator)
		{
			base.Init(field, name, generator);

			BGFieldViewRelationMultiple relation = (BGFieldViewRelationMultiple)field;

			var relatedMetaClass = generator.Addon.GetMetaType(relation.View.Name);
			Type = BGCodeGenClass.GenericList(relatedMetaClass);
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);

			Getter = b =>
			{
				ConvertToList(b, fieldPropertyName, relatedMetaClass, "Index");
			};

			if (!generator.IsReadonly(field))
			{
				Setter = b =>
				{
					ConvertFromList(b, relatedMetaClass, fieldPropertyName, "Index");
				};
			}

		}

		public override object Clone()
		{
			return new BGExtensionClassesFieldViewRelationMultiple();
		}

		// Taking the index as text lets callers emit an index expression other than Index. As in
		// the table variant, metaClass comes before fieldPropertyName here but after it in
		// ConvertToList.
		public static void ConvertFromList(BGCodeGenBuilder.BuilderI b, string metaClass, string fieldPropertyName, string index)
		{
			b.AppendLine("BGCodeGenUtils.MultipleViewRelationSet<$>($, $, value);", metaClass, fieldPropertyName, index);
		}

		public static void ConvertToList(BGCodeGenBuilder.BuilderI b, string fieldPropertyName, string metaClass, string index)
		{
			b.AppendLine("BGCodeGenUtils.MultipleViewRelationGet<$>($, $);", metaClass, fieldPropertyName, index);
		}

	}

}
