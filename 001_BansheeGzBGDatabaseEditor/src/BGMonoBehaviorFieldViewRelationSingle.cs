/*
 * Generates a MonoBehaviour property for a view-relation-single field. Its type is the code-gen
 * addon's meta type for the related view, the getter casts the current entity's stored value to
 * it, and a setter is emitted only for writable fields.
 */
using System;
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    [BGMonoBehaviorClassesGenerator.FieldBuilderForExtensionAddon(FieldTypes = new[] {typeof(BGFieldViewRelationSingle)})]
    public class BGMonoBehaviorFieldViewRelationSingle : BGMonoBehaviorField
    {
        public override void Init(BGMonoBehaviorClassesGenerator generator, BGField field)
        {
            base.Init(generator, field);

            var metaField = (BGFieldViewRelationSingle) field;

            var addon = BGRepo.I.Addons.Get<BGAddonCodeGen>();
            Type = addon.GetMetaTypeWithPackage(metaField.View.Name);

            var fieldProperty = GetMetaFieldPropertyName(generator, field);

            Getter = b => { b.AppendLine("return ($) $[Entity.Index];", Type, fieldProperty); };

            if (!generator.IsReadonly(field))
            {
                // The value is cast back to BGEntity before storing, reversing the getter's cast.
                Setter = b => { b.AppendLine("$[Entity.Index] = (BGEntity) value;", fieldProperty); };
            }
        }

        // Returns a fresh instance without Type, Getter or Setter, so Init must run on it again.
        public override object Clone()
        {
            return new BGMonoBehaviorFieldViewRelationSingle();
        }
    }
}
