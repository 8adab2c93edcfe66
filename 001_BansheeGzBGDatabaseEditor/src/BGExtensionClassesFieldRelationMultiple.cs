/*
 * Generates the list property and helper methods for a field that relates one entity to many rows
 * of another table. Init types the property as a list of the target meta's generated class and
 * emits getter and setter calls into BGCodeGenUtils. The setter is emitted only when the field is
 * not read-only. OnBuild then adds Add and Remove methods to the owning class. The many-relations
 * post-processor reuses the two static Convert helpers.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{

	[BGExtensionClassesGenerator.FieldBuilder(FieldTypes = new Type[] { typeof(BGFieldRelationMultiple) })]
	public class BGExtensionClassesFieldRelationMultiple : BGExtensionClassesField
	{
		public override void Init(BGField field, string name, BGExtensionClassesGenerator generator)
		{
			base.Init(field, name, generator);

			BGFieldRelationMultiple relation = (BGFieldRelationMultiple)field;

			var relatedMetaClass = generator.GetMetaClass(relation.To);
			Type = BGCodeGenClass.GenericList(relatedMetaClass);
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);

			Getter = b =>
			{
				ConvertToList(b, fieldPropertyName, relatedMetaClass);
			};

			if (!generator.IsReadonly(field))
			{
				Setter = b =>
				{
					ConvertFromList(b, relatedMetaClass, fieldPropertyName);
				};
			}

		}

		// The argument order differs from ConvertToList: the meta class comes first here, then the
		// field property name.
		public static void ConvertFromList(BGCodeGenBuilder.BuilderI b, string metaClass, string fieldPropertyName)
		{
			b.AppendLine("BGCodeGenUtils.MultipleRelationSet<$>($, Index, value);", metaClass, fieldPropertyName);
		}

		public static void ConvertToList(BGCodeGenBuilder.BuilderI b, string fieldPropertyName, string metaClass)
		{
			b.AppendLine("BGCodeGenUtils.MultipleRelationGet<$>($, Index);", metaClass, fieldPropertyName);
		}

		public override object Clone()
		{
			return new BGExtensionClassesFieldRelationMultiple();
		}

		// For a field named Targets this adds Targets_Add(related) and Targets_Remove(related),
		// each taking one entity of the related generated class. Unlike the setter, both are added
		// whatever the field's read-only state.
		public override void OnBuild(BGField field, BGExtensionClassesMeta clazz, BGExtensionClassesGenerator generator)
		{
			BGFieldRelationMultiple relation = (BGFieldRelationMultiple)field;

			var relatedMetaType = generator.GetMetaClass(relation.To);
			var bgUtilType = "BGCodeGenUtils";
			var fieldName = generator.GetFieldName(field);
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(fieldName);

			clazz.Add(new BGCodeGenClass.Method(fieldName + "_Add", "void", b =>
			{
				b.AppendLine("$.MultipleRelationAdd($, Index, related);", bgUtilType, fieldPropertyName);
			}, new BGCodeGenClass.MethodArg("related", relatedMetaType)));

			clazz.Add(new BGCodeGenClass.Method(fieldName + "_Remove", "void", b =>
			{
				b.AppendLine("$.MultipleRelationRemove($, Index, related);", bgUtilType, fieldPropertyName);
			}, new BGCodeGenClass.MethodArg("related", relatedMetaType)));

		}

	}

}
