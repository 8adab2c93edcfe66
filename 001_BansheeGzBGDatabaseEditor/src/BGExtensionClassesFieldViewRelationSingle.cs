/*
 * Generates a single-relation property whose type is the addon's meta type for the referenced
 * view. The getter casts the stored value to that type. The setter is emitted only for writable
 * fields and casts the incoming value to BGEntity before assigning it at Index.
 */
using System;
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{

	[BGExtensionClassesGenerator.FieldBuilder(FieldTypes = new Type[] { typeof(BGFieldViewRelationSingle) })]
	public class BGExtensionClassesFieldViewRelationSingle : BGExtensionClassesField
	{
		public override void Init(BGField field, string name, BGExtensionClassesGenerator generator)
		{
			base.Init(field, name, generator);

			BGFieldViewRelationSingle relation = (BGFieldViewRelationSingle)field;

			Type = generator.Addon.GetMetaType(relation.View.Name);
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);

			Getter = b =>
			{
				b.AppendLine("return ($) $[Index];", Type, fieldPropertyName);
			};


			if (!generator.IsReadonly(field))
			{
				Setter = b =>
				{
					b.AppendLine("$[Index] = (BGEntity) value;", fieldPropertyName);
				};

			}
		}

		public override object Clone()
		{
			return new BGExtensionClassesFieldViewRelationSingle();
		}
	}

}
