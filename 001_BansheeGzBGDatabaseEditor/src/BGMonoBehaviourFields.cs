/*
 * Property builders for the fields of generated MonoBehaviour classes, one class per group of
 * field types, each registered by attribute for plain mode, addon-classes mode or both. Builders
 * registered only for addon mode refer to classes generated by the CodeGen addon. Every Init runs
 * the base first and then replaces Type, Getter and, where allowed, Setter with typed versions.
 * When the field lacks the needed type information, Init returns early and keeps the base
 * property.
 */
using System;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEngine.Assertions;

namespace BansheeGz.BGDatabase.Editor
{
    [BGMonoBehaviorClassesGenerator.FieldBuilderForExtensionAddon(FieldTypes = new[]
    {
        typeof(BGFieldCodedObject)
    })]
    [BGMonoBehaviorClassesGenerator.FieldBuilder(FieldTypes = new[]
    {
        typeof(BGFieldCodedObject)
    })]
    public class BGMonoBehaviorFieldCodedObject : BGMonoBehaviorField
    {
        public override void Init(BGMonoBehaviorClassesGenerator generator, BGField field)
        {
            base.Init(generator, field);

            var codedObjectField = (BGFieldCodedObject) field;

            // With no object type configured, the property keeps the default type and getter from
            // the base.
            if (string.IsNullOrEmpty(codedObjectField.ObjectType))
            {
                return;
            }

            Type = codedObjectField.ObjectType;
            var fieldProperty = GetMetaFieldPropertyName(generator, field);
            // Only the getter needs a cast. The base setter, kept when the field is writable,
            // assigns value directly.
            Getter = b => b.AppendLine("return ($) $[Entity.Index];", Type, fieldProperty);
        }

        public override object Clone() => new BGMonoBehaviorFieldCodedObject();
    }


    [BGMonoBehaviorClassesGenerator.FieldBuilderForExtensionAddon(FieldTypes = new[]
    {
        typeof(BGFieldEnum), typeof(BGFieldEnumByte), typeof(BGFieldEnumShort)
    })]
    [BGMonoBehaviorClassesGenerator.FieldBuilder(FieldTypes = new[]
    {
        typeof(BGFieldEnum), typeof(BGFieldEnumByte), typeof(BGFieldEnumShort)
    })]
    public class BGMonoBehaviorFieldEnum : BGMonoBehaviorField
    {
        // The property is typed as the field's enum. The getter casts the stored value to that
        // enum, and the setter casts value to the field's underlying type before storing it. This
        // covers the plain, byte and short enum field variants.
        public override void Init(BGMonoBehaviorClassesGenerator generator, BGField field)
        {
            base.Init(generator, field);
            var enumField = (BGFieldEnumI) field;

            Type = BGExtensionClassesFieldEnum.GetEnumTypeName(enumField.EnumType);
            var fieldProperty = GetMetaFieldPropertyName(generator, field);
            Getter = b => b.AppendLine("return ($) $.GetStoredValue(Entity.Index);", Type, fieldProperty);
            if (!generator.IsReadonly(field))
                Setter = b => b.AppendLine("$.SetStoredValue(Entity.Index, ($) value);", fieldProperty, enumField.UnderlyingType);
        }

        public override object Clone() => new BGMonoBehaviorFieldEnum();
    }

    [BGMonoBehaviorClassesGenerator.FieldBuilder(FieldTypes = new[]
    {
        typeof(BGFieldEnumList)
    })]
    [BGMonoBehaviorClassesGenerator.FieldBuilderForExtensionAddon(FieldTypes = new[]
    {
        typeof(BGFieldEnumList)
    })]
    public class BGMonoBehaviorFieldEnumList : BGMonoBehaviorField
    {
        // The property is a list of the enum type. Conversion in both directions goes through the
        // shared enum-list helpers, indexed by Entity.Index.
        public override void Init(BGMonoBehaviorClassesGenerator generator, BGField field)
        {
            base.Init(generator, field);
            var enumField = (BGFieldEnumList) field;

            var enumTypeName = BGExtensionClassesFieldEnum.GetEnumTypeName(enumField.EnumType);
            Type = BGCodeGeneratorA.GetListClass(enumTypeName);
            var fieldProperty = GetMetaFieldPropertyName(generator, field);

            Getter = b => BGExtensionClassesFieldEnumList.BuildGetter(b, enumTypeName, fieldProperty, "Entity.Index");

            if (!generator.IsReadonly(field))
                Setter = b => BGExtensionClassesFieldEnumList.BuildSetter(b, enumTypeName, fieldProperty, "Entity.Index");
        }

        public override object Clone() => new BGMonoBehaviorFieldEnumList();
    }

    [BGMonoBehaviorClassesGenerator.FieldBuilderForExtensionAddon(FieldTypes = new[]
    {
        typeof(BGFieldNested)
    })]
    public class BGMonoBehaviorFieldNested : BGMonoBehaviorField
    {
        // The property is typed as a list of the nested table's addon class, read through
        // BGCodeGenUtils.GetNested. Only the getter is replaced, and any setter from the base
        // stays as it was.
        public override void Init(BGMonoBehaviorClassesGenerator generator, BGField field)
        {
            base.Init(generator, field);
            var nestedField = (BGFieldNested) field;
            var codeGenAddon = BGRepo.I.Addons.Get<BGAddonCodeGen>();

            var targetType = codeGenAddon.GetMetaTypeWithPackage(nestedField.NestedMeta.Name);
            var fieldProperty = GetMetaFieldPropertyName(generator, field);
            Getter = b => b.AppendLine("BGCodeGenUtils.GetNested<$>($, Entity.Index);", targetType, fieldProperty);
            Type = BGCodeGeneratorA.GetListClass(targetType);
        }

        public override object Clone() => new BGMonoBehaviorFieldNested();
    }

    [BGMonoBehaviorClassesGenerator.FieldBuilderForExtensionAddon(FieldTypes = new[]
    {
        typeof(BGFieldRelationMultiple)
    })]
    public class BGMonoBehaviorFieldRelationMultiple : BGMonoBehaviorField
    {
        // Related entities come back as a list of the target table's addon class, converted
        // through BGCodeGenUtils in both directions for the entity at Entity.Index.
        public override void Init(BGMonoBehaviorClassesGenerator generator, BGField field)
        {
            base.Init(generator, field);
            var multipleRelationField = (BGFieldRelationMultiple) field;
            var codeGenAddon = BGRepo.I.Addons.Get<BGAddonCodeGen>();

            var metaClass = codeGenAddon.GetMetaTypeWithPackage(multipleRelationField.To.Name);
            Type = BGCodeGenClass.GenericList(metaClass);
            var fieldProperty = GetMetaFieldPropertyName(generator, field);
            Getter = b => b.AppendLine("BGCodeGenUtils.MultipleRelationGet<$>($, Entity.Index);", metaClass, fieldProperty);
            if (!generator.IsReadonly(field))
                Setter = b => b.AppendLine("BGCodeGenUtils.MultipleRelationSet<$>($, Entity.Index, value);", metaClass, fieldProperty);
        }

        public override object Clone() => new BGMonoBehaviorFieldRelationMultiple();
    }

    [BGMonoBehaviorClassesGenerator.FieldBuilderForExtensionAddon(FieldTypes = new[]
    {
        typeof(BGFieldRelationSingle)
    })]
    public class BGMonoBehaviorFieldRelationSingle : BGMonoBehaviorField
    {
        // The property is typed as the target table's addon class. The getter casts the stored
        // entity, and the setter stores value unchanged.
        public override void Init(BGMonoBehaviorClassesGenerator generator, BGField field)
        {
            base.Init(generator, field);
            var singleRelationField = (BGFieldRelationSingle) field;
            var codeGenAddon = BGRepo.I.Addons.Get<BGAddonCodeGen>();

            Type = codeGenAddon.GetMetaTypeWithPackage(singleRelationField.To.Name);
            var fieldProperty = GetMetaFieldPropertyName(generator, field);
            Getter = b => b.AppendLine("return ($) $[Entity.Index];", Type, fieldProperty);
            if (!generator.IsReadonly(field))
                Setter = b => b.AppendLine("$[Entity.Index] = value;", fieldProperty);
        }

        public override object Clone() => new BGMonoBehaviorFieldRelationSingle();
    }

    [BGMonoBehaviorClassesGenerator.FieldBuilderForExtensionAddon(FieldTypes = new[]
    {
        typeof(BGFieldUnityScriptableObject)
    })]
    [BGMonoBehaviorClassesGenerator.FieldBuilder(FieldTypes = new[]
    {
        typeof(BGFieldUnityScriptableObject)
    })]
    public class BGMonoBehaviorFieldSO : BGMonoBehaviorField
    {
        public override void Init(BGMonoBehaviorClassesGenerator generator, BGField field)
        {
            base.Init(generator, field);
            var scriptableObjectField = (BGFieldUnityScriptableObject) field;
            
            // Types that are missing or do not derive from ScriptableObject keep the base
            // property.
            if (scriptableObjectField.ScriptableObjectType == null ||
                !scriptableObjectField.ScriptableObjectType.IsSubclassOf(typeof(UnityEngine.ScriptableObject)))
            {
                return;
            }

            // FullName includes the namespace, so the cast needs no extra import. Nested types
            // have their '+' separator replaced with '.'.
            Type = scriptableObjectField.ScriptableObjectType.FullName.Replace('+', '.');
            var fieldProperty = GetMetaFieldPropertyName(generator, field);
            Getter = b => b.AppendLine("return ($) $[Entity.Index];", Type, fieldProperty);
        }

        public override object Clone() => new BGMonoBehaviorFieldSO();
    }
    
    [BGMonoBehaviorClassesGenerator.FieldBuilder(FieldTypes = new[]
    {
        typeof(BGFieldUnityObject)
    })]
    [BGMonoBehaviorClassesGenerator.FieldBuilderForExtensionAddon(FieldTypes = new[]
    {
        typeof(BGFieldUnityObject)
    })]
    public class BGMonoBehaviorFieldUnityObject : BGMonoBehaviorField
    {
        public override void Init(BGMonoBehaviorClassesGenerator generator, BGField field)
        {
            base.Init(generator, field);
            var unityObjectField = (BGFieldUnityObject) field;

            // With no asset type set, the property keeps the base type and getter.
            if (unityObjectField.AssetType == null)
            {
                return;
            }
            // GetTypeName produces the type's name as used in the generated code. The getter then
            // casts the stored object to it.
            Type = BGCodeGeneratorA.GetTypeName(unityObjectField.AssetType);
            var fieldProperty = GetMetaFieldPropertyName(generator, field);
            Getter = b => b.AppendLine("return ($) $[Entity.Index];", Type, fieldProperty);
        }

        public override object Clone() => new BGMonoBehaviorFieldUnityObject();
    }
    
    [BGMonoBehaviorClassesGenerator.FieldBuilderForExtensionAddon(FieldTypes = new[]
    {
        typeof(BGFieldViewRelationMultiple)
    })]
    public class BGMonoBehaviorFieldViewRelationMultiple : BGMonoBehaviorField
    {
        // The property is a list of the view's addon class. Values are converted to and from that
        // list by the shared view-relation helpers at Entity.Index.
        public override void Init(BGMonoBehaviorClassesGenerator generator, BGField field)
        {
            base.Init(generator, field);
            var fieldViewRelationMultiple = (BGFieldViewRelationMultiple) field;
            var codeGenAddon = BGRepo.I.Addons.Get<BGAddonCodeGen>();

            var metaClass = codeGenAddon.GetMetaTypeWithPackage(fieldViewRelationMultiple.View.Name);
            Type = BGCodeGenClass.GenericList(metaClass);
            var fieldProperty = GetMetaFieldPropertyName(generator, field);
            Getter = b => BGExtensionClassesFieldViewRelationMultiple.ConvertToList(b, fieldProperty, metaClass, "Entity.Index");
            if (!generator.IsReadonly(field))
                Setter = b => BGExtensionClassesFieldViewRelationMultiple.ConvertFromList(b, metaClass, fieldProperty, "Entity.Index");
        }

        public override object Clone() => new BGMonoBehaviorFieldViewRelationMultiple();
    }
}
