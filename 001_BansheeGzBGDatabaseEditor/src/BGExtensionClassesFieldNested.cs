/*
 * Types the property for a nested field as a generic list of the nested meta's generated class.
 * Its getter is emitted as a GetNested call for the current Index, and Init assigns no setter.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{

	[BGExtensionClassesGenerator.FieldBuilder(FieldTypes = new Type[] { typeof(BGFieldNested) })]
	public class BGExtensionClassesFieldNested : BGExtensionClassesField
	{
		public override void Init(BGField field, string name, BGExtensionClassesGenerator generator)
		{
			base.Init(field, name, generator);


			BGFieldNested nested = (BGFieldNested)field;
			var targetType = generator.GetMetaClass(nested.NestedMeta);

			Getter = b =>
			{
				b.AppendLine("BGCodeGenUtils.GetNested<$>($, Index);", targetType, BGExtensionClassesFieldMeta.GetFieldPropertyName(name));
			};

			Type = BGCodeGenClass.GenericList(targetType);

		}

		public override object Clone()
		{
			return new BGExtensionClassesFieldNested();
		}
	}

}
