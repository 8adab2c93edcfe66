/*
 * Generates a public static property that lazily resolves an index object by its id. The object is
 * cached in a private static backing field, the same way field-meta properties cache fields.
 * AddGetMethods adds a static FindEntitiesByIndex<Name> method that delegates to this property.
 * The range operator's type argument is the type generated for the indexed field.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    //index field generation
    public class BGExtensionClassesIndex : BGCodeGenClass.Property
    {
        public BGExtensionClassesIndex(BGIndex index)
        {
            IsPublic = true;
            IsStatic = true;
            var name = index.Name;
            // Uses the same underscore naming as field-meta properties, so generated code reaches
            // the index as _Name.
            ProperyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);
            Type = typeof(BGIndex).FullName;

            var indexName = "_edeht3sdad33_" + name;


            PreBuild = builder => builder.AppendLine("private static $ $;", Type, indexName);

            Getter = builder =>
            {
                // The index id is split into two ulongs, emitted as UL literals.
                index.Id.ToULongKeys(out var part1, out var part2);
                builder.AppendLine(
                    "$ ?? ($ = BGCodeGenUtils.GetIndex($, new BGId($UL, $UL), () => $ = null));", indexName,
                    indexName, "MetaDefault", part1, part2, indexName);
            };
        }

        public static void AddGetMethods(BGExtensionClassesMeta classesMeta, BGExtensionClassesGenerator generator,
            BGIndex index)
        {
            var metaClass = generator.GetMetaClass(index.Meta);
            var returnType = BGCodeGenClass.GenericList(metaClass);

            var field = index.Field;
            // A builder is fetched here only to learn whether the field reports a custom generated
            // type.
            var fieldClass = BGExtensionClassesMeta.GetFieldBuilder(field.GetType(), field, generator.GetFieldName(field), generator);
            
            string fieldType;
            // A custom provider's type takes precedence; otherwise the field's value type is used.
            // That type becomes the type argument of BGIndexOperatorRange.
            if (fieldClass is BGExtensionClassesField.CustomFieldTypeProvider customFieldTypeProvider)
                fieldType = customFieldTypeProvider.GetFieldType();
            else
                fieldType = BGCodeGeneratorA.GetValueType(field.ValueType);
            
            var args = new BGCodeGenClass.MethodArg[2];
            args[0] = new BGCodeGenClass.MethodArg("indexOperator", BGCodeGenClass.Generic("BGIndexOperatorRange", fieldType));
            // result defaults to null and is passed through unchanged to the index lookup.
            args[1] = new BGCodeGenClass.MethodArg("result", returnType) {DefaultValue = "null"};
            // "public static List<EntityClassName> FindEntitiesByIndexIndexName(BGIndexOperatorRange<float?> indexOperator, List<EntityClassName> result = null)
       
            classesMeta.Add(new BGCodeGenClass.Method("FindEntitiesByIndex" + index.Name, returnType,
                b => b.AppendLine("return $.FindEntitiesByIndex$(result, indexOperator);",
                    BGExtensionClassesFieldMeta.GetFieldPropertyName(index.Name), "<" + metaClass + ">"), args)
            {
                isStatic = true
            });
        }
    }
}
