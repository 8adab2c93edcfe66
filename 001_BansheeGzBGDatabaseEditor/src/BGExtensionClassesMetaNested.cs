/*
 * Adds static NewEntity factory methods to the generated class of a nested table, and each one
 * requires an owner typed as the owner table's generated class. They are emitted only when neither
 * the whole generator nor this meta is marked read-only.
 */
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
	[BGExtensionClassesGenerator.MetaBuilder(MetaType = typeof(BGMetaNested))]
	public class BGExtensionClassesMetaNested : BGExtensionClassesMeta
	{
		public override void Init(BGExtensionClassesGenerator generator, BGMetaEntity meta)
		{
			base.Init(generator, meta);

			var metaType = generator.GetMetaClass(meta);
			var nestedMeta = (BGMetaNested)meta;

			if (!generator.Readonly && !meta.UserDefinedReadonly)
			{
				Add(new BGCodeGenClass.Method("NewEntity", metaType,
					b =>
					{
						b.AppendLine("return ($) $.NewEntity(owner);", metaType, MetaPropertyName);
					},
					new BGCodeGenClass.MethodArg("owner", generator.GetMetaClass(nestedMeta.Owner)))
				{ isStatic = true, UseExpressionBody = true }
				);

				Add(new BGCodeGenClass.Method("NewEntity", metaType,
					b =>
					{
						b.AppendLine("return ($) $.NewEntity(owner, entityId);", metaType, MetaPropertyName);
					},
					new BGCodeGenClass.MethodArg("owner", generator.GetMetaClass(nestedMeta.Owner)),
					new BGCodeGenClass.MethodArg("entityId", "BGId")
					)
				{ isStatic = true, UseExpressionBody = true }
				);

				// This overload wraps the caller's typed Action in a NewEntityContext lambda that
				// casts each created entity to the generated class. For class Item, the emitted
				// body passes entity => callback((Item)entity).
				Add(new BGCodeGenClass.Method("NewEntity", metaType,
					b =>
					{
						b.AppendLine("return ($) $.NewEntity(owner, new BGMetaEntity.NewEntityContext(entity => callback(($)entity)));", metaType, MetaPropertyName, metaType);
					},
					new BGCodeGenClass.MethodArg("owner", generator.GetMetaClass(nestedMeta.Owner)),
					new BGCodeGenClass.MethodArg("callback", BGCodeGenClass.GenericAction(metaType))
					)
				{ isStatic = true, UseExpressionBody = true }
				);
			}

		}

		public override object Clone()
		{
			return new BGExtensionClassesMetaNested();
		}

	}
}
