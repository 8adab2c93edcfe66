/*
 * Configures a generated property that reads and writes the current row's value through the static
 * field-meta property indexed by Index. The setter is omitted when the generator treats the field
 * as read-only. Clone returns a fresh default instance, and OnBuild is an empty hook for
 * subclasses.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    //action for generating property for each field in generated classes
    public class BGExtensionClassesField : BGCodeGenClass.Property, ICloneable
    {

        public virtual void Init(BGField field, string name, BGExtensionClassesGenerator generator)
        {
            Comment = field.Comment;

            var type = BGCodeGeneratorA.GetValueType(field.ValueType);

            IsPublic = true;
            ProperyName = name;
            Type = type;

            var metaClassName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);

            // When the addon is read-only or the field is final read-only, no setter is emitted
            // and the property is get-only.
            if (!generator.IsReadonly(field))
                Setter = builder => builder.AppendLine("$[Index] = value;", metaClassName);

            Getter = builder => builder.AppendLine("return $[Index];", metaClassName);
        }

        public virtual object Clone()
        {
            return new BGExtensionClassesField();
        }
        public virtual void OnBuild(BGField field, BGExtensionClassesMeta clazz, BGExtensionClassesGenerator generator)
        {
        }
        /// <summary>
        /// Lets a builder report a generated type that differs from the field's value type; index
        /// method generation reads it.
        /// </summary>
        public interface CustomFieldTypeProvider
        {
            string GetFieldType();
        }
    }
}
